using TMPro;
using UnityEngine;

/// <summary>
/// Reveals the text of a TextMeshPro label a few characters per second, like a typewriter; the
/// typing restarts whenever the component is enabled.
/// </summary>
public class TextMeshTyper : MonoBehaviour
{
	[SerializeField] private TMP_Text textMesh;
	[SerializeField] private float charactersPerSecond = 30f;

	private float visible;

	private int Length { get { return textMesh == null || textMesh.text == null ? 0 : textMesh.text.Length; } }

	private void Awake()
	{
		if (textMesh == null)
		{
			textMesh = GetComponent<TMP_Text>();
		}
	}

	private void OnEnable()
	{
		visible = 0;
		Show();
	}

	private void Update()
	{
		if (!IsTextDone())
		{
			visible += Time.deltaTime * charactersPerSecond;
			Show();
		}
	}

	public bool IsTextDone()
	{
		return visible >= Length;
	}

	public void FinishTyping()
	{
		visible = Length;
		Show();
	}

	private void Show()
	{
		if (textMesh != null)
		{
			textMesh.maxVisibleCharacters = Mathf.Min((int)visible, Length);
		}
	}
}
