/*
 * Draws images onto a Graphics through native GDI calls. Two overloads alpha-blend a
 * System.Drawing Image at one constant opacity, and the third draws an IImage into a destination
 * rectangle. Each borrows device-context handles with GetHdc for the length of the native call and
 * releases them afterwards, because a Graphics whose handle is held cannot do its own drawing in
 * between.
 */
using System;
using System.Diagnostics;
using System.Drawing;

namespace iPhoneUI
{
    public static class GraphicsAlphaExtensions
    {
        /// <summary>
        /// Blends the whole image with its top-left corner at (x, y) and no scaling: the source and
        /// destination sizes are both the image size.
        /// </summary>
        public static void AlphaBlend(this Graphics graphics, Image image, byte sourceConstantAlpha, int x, int y)
        {    
            Debug.Assert(image != null);

            // The source device context comes from a Graphics opened on the image itself. Its
            // handle is released before the using block disposes it.
            using (Graphics g = Graphics.FromImage(image))
            {
                // Per pixel alpha does work, but the image must be 32bppPArgb
                BlendFunction blendFunction = new BlendFunction
                {
                    BlendOp = NativeMethods.AC_SRC_OVER,
                    BlendFlags = 0,
                    SourceConstantAlpha = sourceConstantAlpha,
                    AlphaFormat = 0
                };

                // With AlphaFormat 0 only SourceConstantAlpha counts: 255 copies the image opaque,
                // 0 leaves the destination unchanged, and 128 mixes about half of each. Handles
                // are taken destination first and released in the same order after the call.
                IntPtr hdc = graphics.GetHdc();
                IntPtr hdcsrc = g.GetHdc();

                NativeMethods.AlphaBlend(hdc, x, y, image.Width, image.Height, hdcsrc, 0, 0, image.Width, image.Height, blendFunction);

                graphics.ReleaseHdc(hdc);
                g.ReleaseHdc(hdcsrc);
            }
        }

        /// <summary>
        /// Same blend, but copies the srcRect part of the image into destRect, so differing sizes
        /// stretch or shrink that part.
        /// </summary>
        public static void AlphaBlend(this Graphics graphics, Image image, byte sourceConstantAlpha,
            Rectangle destRect,
            Rectangle srcRect)
        {
            Debug.Assert(image != null);

            using (Graphics g = Graphics.FromImage(image))
            {
                // Per pixel alpha does work, but the image must be 32bppPArgb
                BlendFunction blendFunction = new BlendFunction
                {
                    BlendOp = NativeMethods.AC_SRC_OVER,
                    BlendFlags = 0,
                    SourceConstantAlpha = sourceConstantAlpha,
                    AlphaFormat = 0
                };

                IntPtr hdc = graphics.GetHdc();
                IntPtr hdcsrc = g.GetHdc();

                NativeMethods.AlphaBlend(hdc,
                    destRect.X, destRect.Y, destRect.Width, destRect.Height,
                    hdcsrc,
                    srcRect.X, srcRect.Y, srcRect.Width, srcRect.Height,
                    blendFunction);

                graphics.ReleaseHdc(hdc);
                g.ReleaseHdc(hdcsrc);
            }
        }

        public static void AlphaBlend(this Graphics graphics, IImage image, Rectangle destinationBounds)
        {
            Debug.Assert(image != null);

            // Turns width and height into right and bottom edges, the form passed to Draw. For
            // example, bounds (10, 20, 100, 50) become X 10, Y 20, Width 110, Height 70. The
            // rectangle is a value parameter, so the caller's copy is unchanged.
            destinationBounds.Width += destinationBounds.X;
            destinationBounds.Height += destinationBounds.Y;

            IntPtr hdc = graphics.GetHdc();

            // No source rectangle is given, only the device context and the edge rectangle.
            image.Draw(hdc, ref destinationBounds, IntPtr.Zero);

            graphics.ReleaseHdc(hdc);
        }
    }
}
