/*
 * Names a single drag direction, or None for no direction.
 */
namespace iPhoneUI
{
	enum DragDirection
	{
		None,
		Up,
		Down,
		Left,
		Right
	}
}
