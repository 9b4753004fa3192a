using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using iPhoneUI.Shell;
using iPhoneUI.Widgets;

namespace iPhoneUI
{
    public static class WidgetFactory
    {
        /// <summary>
        /// The widget with its snap style and properties set before it gets its owner, so its
        /// OnSetOwner reads them.
        /// </summary>
        public static Widget CreateWidget(IWidgetOwner owner, WidgetConfig config)
        {
            Widget widget = (Widget)config.CreateInstance();
            widget.SnapStyle = config.SnapStyle;
            widget.SetOwner(owner);
            return widget;
        }

        /// <summary>
        /// Top widgets stack down from the top of the bounds and Bottom widgets up from its
        /// bottom, each the bounds' width and its own height; Fill takes the space left between
        /// them; None stays where it is.
        /// </summary>
        public static void PlaceWidget(Rectangle bounds, IEnumerable<Widget> placed, Widget widget)
        {
            int top = placed.Where(w => w.SnapStyle == SnapStyle.Top).Select(w => w.ClientArea.Bottom).DefaultIfEmpty(bounds.Top).Max();
            int bottom = placed.Where(w => w.SnapStyle == SnapStyle.Bottom).Select(w => w.ClientArea.Top).DefaultIfEmpty(bounds.Bottom).Min();
            int height = widget.Size.Height;

            if (widget.SnapStyle == SnapStyle.Top)
                widget.ClientArea = new Rectangle(bounds.X, top, bounds.Width, height);
            else if (widget.SnapStyle == SnapStyle.Bottom)
                widget.ClientArea = new Rectangle(bounds.X, bottom - height, bounds.Width, height);
            else if (widget.SnapStyle == SnapStyle.Fill)
                widget.ClientArea = new Rectangle(bounds.X, top, bounds.Width, bottom - top);
        }
    }
}
