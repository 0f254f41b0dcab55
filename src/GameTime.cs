/// <summary>
/// The server-synchronised clock, for scripts that do not import DorvaDex.AbstractManagers; the
/// same clock as DorvaDex.AbstractManagers.GameTime.
/// </summary>
public static class GameTime {
	public static long seconds {
		get { return DorvaDex.AbstractManagers.GameTime.seconds; }
	}
}
