/// <summary>
/// The same input module as SynapseInputModule, under the name some scripts use; its statics are
/// SynapseInputModule's.
/// </summary>
public class ZaldatraInputModule : SynapseInputModule {
}
