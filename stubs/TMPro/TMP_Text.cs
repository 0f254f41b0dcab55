// Stand-in for TextMesh Pro's TMPro.TMP_Text, TextMeshProUGUI, TextMeshPro and TextAlignmentOptions (package
// not available here): a UI graphic that stores its text and settings; nothing is laid out or drawn.
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro {
	public enum TextAlignmentOptions {
		TopLeft = 257,
		Top = 258,
		TopRight = 260,
		TopJustified = 264,
		TopFlush = 272,
		TopGeoAligned = 288,
		Left = 513,
		Center = 514,
		Right = 516,
		Justified = 520,
		Flush = 528,
		CenterGeoAligned = 544,
		BottomLeft = 1025,
		Bottom = 1026,
		BottomRight = 1028,
		BottomJustified = 1032,
		BottomFlush = 1040,
		BottomGeoAligned = 1056,
		BaselineLeft = 2049,
		Baseline = 2050,
		BaselineRight = 2052,
		BaselineJustified = 2056,
		BaselineFlush = 2064,
		BaselineGeoAligned = 2080,
		MidlineLeft = 4097,
		Midline = 4098,
		MidlineRight = 4100,
		MidlineJustified = 4104,
		MidlineFlush = 4112,
		MidlineGeoAligned = 4128,
		CaplineLeft = 8193,
		Capline = 8194,
		CaplineRight = 8196,
		CaplineJustified = 8200,
		CaplineFlush = 8208,
		CaplineGeoAligned = 8224
	}

	[Flags]
	public enum FontStyles {
		Normal = 0,
		Bold = 1,
		Italic = 2,
		Underline = 4,
		LowerCase = 8,
		UpperCase = 16,
		SmallCaps = 32,
		Strikethrough = 64,
		Superscript = 128,
		Subscript = 256,
		Highlight = 512
	}

	public enum TextOverflowModes {
		Overflow = 0,
		Ellipsis = 1,
		Masking = 2,
		Truncate = 3,
		ScrollRect = 4,
		Page = 5,
		Linked = 6
	}

	public abstract class TMP_Text : MaskableGraphic {
		static readonly Regex s_Tags = new Regex("<[^>]*>");
		static readonly Regex s_Placeholder = new Regex(@"\{(\d)(?::(\d))?\}");

		[SerializeField] protected string m_text = string.Empty;
		[SerializeField] protected float m_fontSize = 36;
		[SerializeField] protected bool m_enableAutoSizing;
		[SerializeField] protected float m_fontSizeMin = 18;
		[SerializeField] protected float m_fontSizeMax = 72;
		[SerializeField] protected FontStyles m_fontStyle = FontStyles.Normal;
		[SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
		[SerializeField] protected bool m_enableWordWrapping = true;
		[SerializeField] protected TextOverflowModes m_overflowMode = TextOverflowModes.Overflow;
		[SerializeField] protected bool m_isRichText = true;
		[SerializeField] protected int m_maxVisibleCharacters = 99999;
		[SerializeField] protected bool m_isRightToLeft;

		public virtual string text {
			get { return m_text; }
			set {
				if (m_text == value) {
					return;
				}
				m_text = value;
				SetVerticesDirty();
				SetLayoutDirty();
			}
		}

		public void SetText(string sourceText) {
			SetText(sourceText, true);
		}

		public void SetText(string sourceText, bool syncTextInputBox) {
			text = sourceText;
		}

		public void SetText(string sourceText, float arg0) {
			SetText(sourceText, arg0, 0, 0);
		}

		public void SetText(string sourceText, float arg0, float arg1) {
			SetText(sourceText, arg0, arg1, 0);
		}

		public void SetText(string sourceText, float arg0, float arg1, float arg2) {
			float[] args = { arg0, arg1, arg2 };
			text = s_Placeholder.Replace(sourceText ?? string.Empty, m => {
				int index = m.Groups[1].Value[0] - '0';
				float v = index < args.Length ? args[index] : 0;
				int decimals = m.Groups[2].Success ? m.Groups[2].Value[0] - '0' : 0;
				return v.ToString("F" + decimals, CultureInfo.InvariantCulture);
			});
		}

		public void SetText(StringBuilder sourceText) {
			text = sourceText?.ToString();
		}

		/// <summary>
		/// With rich text on, every &lt;...&gt; run is removed, even one that TMP would not read as
		/// a tag and would keep. For example, 'a&lt;b&gt;c&lt;/b&gt;' gives 'ac'.
		/// </summary>
		public string GetParsedText() {
			return m_isRichText ? s_Tags.Replace(m_text ?? string.Empty, string.Empty) : m_text;
		}

		/// <summary>
		/// This setter and the ones below only store the value. In TMP they also mark vertices and
		/// layout dirty, which only the text setter does here.
		/// </summary>
		public float fontSize {
			get { return m_fontSize; }
			set { m_fontSize = value; }
		}

		public bool enableAutoSizing {
			get { return m_enableAutoSizing; }
			set { m_enableAutoSizing = value; }
		}

		public float fontSizeMin {
			get { return m_fontSizeMin; }
			set { m_fontSizeMin = value; }
		}

		public float fontSizeMax {
			get { return m_fontSizeMax; }
			set { m_fontSizeMax = value; }
		}

		public FontStyles fontStyle {
			get { return m_fontStyle; }
			set { m_fontStyle = value; }
		}

		public TextAlignmentOptions alignment {
			get { return m_textAlignment; }
			set { m_textAlignment = value; }
		}

		public bool enableWordWrapping {
			get { return m_enableWordWrapping; }
			set { m_enableWordWrapping = value; }
		}

		public TextOverflowModes overflowMode {
			get { return m_overflowMode; }
			set { m_overflowMode = value; }
		}

		public bool richText {
			get { return m_isRichText; }
			set { m_isRichText = value; }
		}

		public int maxVisibleCharacters {
			get { return m_maxVisibleCharacters; }
			set { m_maxVisibleCharacters = value; }
		}

		public bool isRightToLeftText {
			get { return m_isRightToLeft; }
			set { m_isRightToLeft = value; }
		}

		/// <summary>
		/// Empty here, whereas TMP regenerates the mesh and text info in this call.
		/// </summary>
		public virtual void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) {
		}
	}

	public class TextMeshProUGUI : TMP_Text {
	}

	public class TextMeshPro : TMP_Text {
	}
}
