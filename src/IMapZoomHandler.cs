/// <summary>
/// Handler that is passed a map zoom distance change as a float.
/// </summary>
public interface IMapZoomHandler
{
	void ZoomDistanceChange(float zoom);
}
