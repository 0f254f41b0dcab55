/// <summary>
/// The options the debug panel's Options tab shows (DebugController opens it with
/// SRDebug.Instance.ShowDebugPanel(DefaultTabs.Options)). Changing one raises PropertyChanged.
/// </summary>
public class SROptions {
	public static readonly SROptions Current = new SROptions();

	public event SROptionsPropertyChanged PropertyChanged;

	/// <summary>
	/// Runs the automated UI exerciser (AutoRunManager).
	/// </summary>
	public bool AutoRun {
		get { return Managers.AutoRun != null && Managers.AutoRun.IsRunning; }
		set {
			if (Managers.AutoRun == null || Managers.AutoRun.IsRunning == value) {
				return;
			}
			Managers.AutoRun.IsRunning = value;
			if (PropertyChanged != null) {
				PropertyChanged(this, "AutoRun");
			}
		}
	}
}
