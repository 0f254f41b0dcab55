/// <summary>
/// Internal contract for handlers that expose one parameterless Exit method.
/// </summary>
internal interface IEscapeButtonHandler
{
	void Exit();
}
