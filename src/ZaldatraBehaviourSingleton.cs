using DorvaDex;

/// <summary>
/// The same scene singleton as DorvaDex.SynapseBehaviourSingleton, under the name some scripts use.
/// </summary>
public class ZaldatraBehaviourSingleton<T> : SynapseBehaviourSingleton<T> where T : ZaldatraBehaviourSingleton<T> {
}
