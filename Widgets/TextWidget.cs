using System.Drawing;

namespace iPhoneUI.Widgets
{
    /// <summary>
    /// A widget that draws text in its Font and ForeColor.
    /// </summary>
    public abstract class TextWidget : Widget
    {
        private Font m_font;

        /// <summary>
        /// Replacing the font disposes the old one.
        /// </summary>
        public Font Font
        {
            get { return m_font; }
            set
            {
                SafeDisposer.SafeDispose(m_font);
                m_font = value;
            }
        }

        public Color ForeColor { get; set; }

        /// <summary>
        /// The x at which the text, drawn in the font, is centred in the widget.
        /// </summary>
        protected int CenterString(string text, Font font, Canvas canvas)
        {
            return CenterOn((int)canvas.MeasureString(text, font).Width, Location.X + Size.Width / 2);
        }

        protected override void OnDispose()
        {
            SafeDisposer.SafeDispose(m_font);
            base.OnDispose();
        }
    }
}
