// Stand-in for the ELVONO chat SDK's Arabic text shaper (ELVONO.UI.ArabicSupport.ArabicFixer; SDK not
// available here). Shaping only matters for drawing glyphs, and nothing is drawn here, so the text is kept.
namespace ELVONO.UI.ArabicSupport {
	public static class ArabicFixer {
		public static string Fix(string text) {
			return text;
		}
	}
}
