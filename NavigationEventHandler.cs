/*
 * Declares the callback signature for navigation events.
 */
namespace iPhoneUI
{
	public delegate void NavigationEventHandler(object sender, NavigationEventArgs args);
}
