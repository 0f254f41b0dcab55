/// <summary>
/// Base of a named log channel; each channel is an empty subclass of its own.
/// </summary>
public class _Log<T> where T : _Log<T> {
}
