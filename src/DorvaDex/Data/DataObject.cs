namespace DorvaDex.Data
{
	/// <summary>
	/// Base of every item shown by the data lists. An instance converts to true, null to false.
	/// </summary>
	public abstract class DataObject
	{
		public static implicit operator bool(DataObject o) {
			return !ReferenceEquals(o, null);
		}
	}
}
