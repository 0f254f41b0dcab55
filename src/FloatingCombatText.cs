/*
 * Shows a number or a label that floats above a combat element and fades out. FloatingCombatText
 * clones the positive or the negative template under its own transform and passes the value on.
 * FloatingTextDigit formats the value and punches its scale. Each frame it then faces the main
 * camera, rises, fades, and finally destroys itself.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FloatingCombatText : MonoBehaviour
{
    [SerializeField]
    public FloatingTextDigit textTemplatePositive;
    [SerializeField]
    public FloatingTextDigit textTemplateNegative;
    public Image icon;
    private FloatingTextDigit text;

    public void Initialize(float num, Sprite s = null, bool isPercent = false, string skillName = "")
    {
        // Mathf.Sign returns 1 for zero, so a zero value uses the positive template.
        if (Mathf.Sign(num) == 1f)
        {
            this.text = Object.Instantiate<FloatingTextDigit>(this.textTemplatePositive);
        }
        else
        {
            this.text = Object.Instantiate<FloatingTextDigit>(this.textTemplateNegative);
        }

        this.text.transform.SetParent(this.transform);
        this.text.transform.Identity();
        this.text.transform.localScale = Vector3.one * 2f;
        this.text.gameObject.SetActive(true);
        // The space keeps the skill name apart from the number; with an empty name, the text
        // starts with a space.
        this.text.Initialize(num, isPercent, skillName + " ");
    }

    public void Initialize(string skillName)
    {
        this.text = Object.Instantiate<FloatingTextDigit>(this.textTemplatePositive);
        this.text.transform.SetParent(this.transform);
        this.text.transform.Identity();
        this.text.transform.localScale = Vector3.one * 2f;
        this.text.gameObject.SetActive(true);
        this.text.Initialize(skillName);
    }

    public void AppendText(string message)
    {
        text.AppendText(message);
    }

    public void SetColor(Color color)
    {
        this.text.SetColor(color);
    }
}

public class FloatingTextDigit : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI text;
    public float floatExpiration = 2f;
    public float floatDuration = 5f;
    [SerializeField]
    private float floatSpeed = 1f;

    public void Initialize(float damage, bool isPercent = false, string skillText = "")
    {
        if (!isPercent)
        {
            this.text.text = skillText + damage.ToString();
        }
        else
        {
            // Percent values lose their sign and are scaled by 100, so -0.25 shows as 25% after
            // the skill text; plain values keep their minus sign.
            this.text.text = skillText + (Mathf.Abs(damage) * 100f).ToString() + "%";
        }
        // Zero marks the timer as not started; the first Update then sets it to the current time
        // plus floatDuration.
        this.floatExpiration = 0;
        iTween.PunchScale(this.gameObject, 1.2f * Vector3.one, 0.5f);
    }

    public void Initialize(string message)
    {
        this.text.text = message;
        floatExpiration = 0;
        iTween.PunchScale(this.gameObject, 1.2f * Vector3.one, 0.5f);
    }

    public void AppendText(string message)
    {
        this.text.text += "\n" + message;
    }

    public void SetColor(Color color)
    {
        this.text.color = color;
    }

    private void Update()
    {
        if (Camera.main)
        {
            base.transform.rotation = Camera.main.transform.rotation;
        }

        if (this.floatExpiration == 0f)
        {
            this.floatExpiration = Time.time + this.floatDuration;
        }

        // Destroy takes effect at the end of the frame, so the rest of this Update still runs once
        // more, with zero alpha.
        if (this.floatExpiration <= Time.time)
        {
            this.floatExpiration = Time.time;
            Destroy(this.gameObject);
        }

        // Alpha is twice the remaining fraction: with floatDuration 5, it stays at or above 1 for
        // the first 2.5 s and then falls linearly to 0.
        float num = (this.floatExpiration - Time.time) / this.floatDuration * 2f;
        this.text.color = new Color(this.text.color.r, this.text.color.g, this.text.color.b, num);

        base.transform.position += Vector3.up * this.floatSpeed * Time.deltaTime;
    }
}
