// Stand-in for the SRDebugger debug panel (SRDebug.Instance, SRDebugger.DefaultTabs; library not available
// here): it keeps whether the panel is shown, and shows nothing.
namespace SRDebugger {
	public enum DefaultTabs {
		SystemInformation,
		Options,
		Console,
		Profiler,
		BugReporter
	}
}

namespace SRDebugger.Services {
	public interface IDebugService {
		bool IsDebugPanelVisible { get; }
		void ShowDebugPanel(DefaultTabs tab);
		void HideDebugPanel();
	}
}

public static class SRDebug {
	public static SRDebugger.Services.IDebugService Instance { get; } = new DebugService();

	sealed class DebugService : SRDebugger.Services.IDebugService {
		public bool IsDebugPanelVisible { get; private set; }

		public void ShowDebugPanel(SRDebugger.DefaultTabs tab) {
			IsDebugPanelVisible = true;
		}

		public void HideDebugPanel() {
			IsDebugPanelVisible = false;
		}
	}
}
