using System.Drawing;

namespace iPhoneUI
{
    public static class ImageExtensions
    {
        /// <summary>
        /// The part of the image that lands in clip when the image is stretched over ownerBounds.
        /// </summary>
        public static Rectangle ScaleSourceRectangle(this Image image, Rectangle ownerBounds, Rectangle clip)
        {
            double scaleX = (double)image.Width / ownerBounds.Width;
            double scaleY = (double)image.Height / ownerBounds.Height;

            return Rectangle.FromLTRB(
                (int)((clip.Left - ownerBounds.Left) * scaleX),
                (int)((clip.Top - ownerBounds.Top) * scaleY),
                (int)((clip.Right - ownerBounds.Left) * scaleX),
                (int)((clip.Bottom - ownerBounds.Top) * scaleY));
        }

        /// <summary>
        /// The image's width and height in pixels.
        /// </summary>
        public static Size Size(this IImage image)
        {
            ImageInfo info;
            image.GetImageInfo(out info);
            return new Size((int)info.Width, (int)info.Height);
        }
    }
}
