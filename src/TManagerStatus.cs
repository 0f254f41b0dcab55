/// <summary>
/// Lifecycle state of an AbstractManager. The managers spell the same states several ways, so the
/// spellings are aliases of one value: a manager counts as ready when its status is Started.
/// </summary>
public enum TManagerStatus {
	None = 0,
	Initializing = 1,
	Started = 2,
	STARTED = Started,
	STATUS_STARTED = Started,
	INITIALIZED = Started,
	Starting = Started,
	Shutdown = 3,
	SHUTDOWN = Shutdown,
	STATUS_SHUTDOWN = Shutdown,
	Disabled = Shutdown
}
