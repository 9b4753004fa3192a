/*
 * Wraps a Graphics so that each drawing call lands shifted by one fixed offset, letting a page
 * draw at its usual coordinates while it is dragged; measuring is not shifted, since it has no
 * position.
 */
using System.Drawing;

namespace iPhoneUI
{
    /// <summary>
    /// Draws on a Graphics with every call shifted by an offset, such as a page's drag delta.
    /// </summary>
    public class Canvas
    {
        private readonly Graphics m_graphics;
        private readonly Point m_offset;

        public Canvas(Graphics graphics)
            : this(graphics, Point.Empty)
        {
        }

        public Canvas(Graphics graphics, Point offset)
        {
            m_graphics = graphics;
            m_offset = offset;
        }

        /// <summary>
        /// Rectangle is a struct, so Offset changes only this copy: with offset (-40, 0), (10, 20,
        /// 30, 30) comes back as (-30, 20, 30, 30) and the caller's rectangle is untouched.
        /// </summary>
        private Rectangle Shift(Rectangle rectangle)
        {
            rectangle.Offset(m_offset);
            return rectangle;
        }

        public void AlphaBlend(IImage image, Rectangle destinationBounds)
        {
            m_graphics.AlphaBlend(image, Shift(destinationBounds));
        }

        public void AlphaBlend(Image image, byte sourceConstantAlpha, Rectangle destRect, Rectangle srcRect)
        {
            // Only the destination moves; srcRect is in the image's own pixels and stays as given.
            m_graphics.AlphaBlend(image, sourceConstantAlpha, Shift(destRect), srcRect);
        }

        public void AlphaBlend(Image image, byte sourceConstantAlpha, int x, int y)
        {
            m_graphics.AlphaBlend(image, sourceConstantAlpha, x + m_offset.X, y + m_offset.Y);
        }

        public void DrawString(string text, Font font, Brush brush, int x, int y)
        {
            m_graphics.DrawString(text, font, brush, x + m_offset.X, y + m_offset.Y);
        }

        public void DrawRectangle(Pen pen, Rectangle rectangle)
        {
            m_graphics.DrawRectangle(pen, Shift(rectangle));
        }

        public SizeF MeasureString(string text, Font font)
        {
            return m_graphics.MeasureString(text, font);
        }
    }
}
