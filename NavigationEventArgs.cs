/*
 * Carries the name of the target page with the Navigate event.
 */
using System;

namespace iPhoneUI
{
    public class NavigationEventArgs : EventArgs
    {
        public readonly string Target;

        public NavigationEventArgs(string target)
        {
            Target = target;
        }
    }
}
