/*
 * Plays the clipName sound through the audio manager whenever the sibling Button is clicked; with
 * no Button, the component removes itself at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioButtonHookup : MonoBehaviour
{
    [SerializeField]
    protected string clipName = AudioKeys.UI_GENERAL;

    private void Start()
    {
        Button component = gameObject.GetComponent<Button>();
        if (!component)
        {
            Destroy(this);
        }
        else
        {
            component.onClick.AddListener(OnClickCallback);
        }
    }

    private void OnClickCallback()
    {
        Managers.Audio.PlaySound(clipName);
    }
}
