// Stand-in for the ELVONO chat SDK's scroll list data source (ELVONO.UI.Components.Extentions; SDK not
// available here). The game only holds one (ChatViewContents) and calls nothing on it.
namespace ELVONO.UI.Components.Extentions {
	public interface ICustomScrollRectDataSource {
	}
}
