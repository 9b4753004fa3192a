/*
 * Lists the snap positions a widget can use: Top, Bottom, Fill, None.
 */
namespace iPhoneUI.Widgets
{
	public enum SnapStyle
	{
		Top,
		Bottom,
		Fill,
		None
	}
}
