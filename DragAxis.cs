/*
 * Drag axes as combinable flags; Horizontal | Vertical (3) means both.
 */
using System;

namespace iPhoneUI
{
	[Flags]
	enum DragAxis
	{
		None = 0x00,
		Horizontal = 0x01,
		Vertical = 0x02
	}
}
