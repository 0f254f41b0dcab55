// Stand-in for Unity's UnityEngine.TextAsset (engine not available here): a text file shipped with the game.
namespace UnityEngine {
	public class TextAsset : Object {
		readonly string m_Text;

		public TextAsset() : this("") {
		}

		public TextAsset(string text) {
			m_Text = text ?? "";
		}

		public string text => m_Text;
		public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(m_Text);

		public override string ToString() {
			return m_Text;
		}
	}
}
