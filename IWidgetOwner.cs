using System.Drawing;


namespace iPhoneUI
{
	/// <summary>
	/// Host for widgets. It provides page navigation, redraw of a region, and scaling from a
	/// 320x480 layout.
	/// </summary>
	public interface IWidgetOwner
	{
		void GotoPage(string page);
		/// <summary>
		/// Asks for the given rectangle to be redrawn.
		/// </summary>
		void Update(Rectangle rectangle);
		int Width { get; }

		//
		// Summary:
		//     Converts the size from 320x480 coordinate system to device coordinates.
		//
		// Parameters:
		//   size:
		//     The Size to Scale
		//
		// Returns:
		//     The scaled size.
		Size ScaleSize(Size size);

		//
		// Summary:
		//     Converts the size from 320x480 coordinate system to device coordinates.
		//
		// Parameters:
		//   x:
		//     The x-coordinate to scale.
		//
		// Returns:
		//     The scaled x-coordinate.
		int ScaleX(int x);

		//
		// Summary:
		//     Converts the size from 320x480 coordinate system to device coordinates.
		//
		// Parameters:
		//   y:
		//     The y-coordinate to scale.
		//
		// Returns:
		//     The scaled y-coordinate.
		int ScaleY(int y);
	}
}
