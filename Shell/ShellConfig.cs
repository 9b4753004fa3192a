using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;

namespace iPhoneUI.Shell
{
    /// <summary>
    /// The shell file: the host, the pages, and the images, fonts and scale that widgets use. The
    /// layout is given for 320x480 and scaled to the form; image names are relative to the shell
    /// file's folder.
    /// </summary>
    public class ShellConfig : Config
    {
        private static string s_folder;
        private static double s_scaleX = 1;
        private static double s_scaleY = 1;

        public ShellConfig(string path) : base(Load(path))
        {
            s_folder = Path.GetDirectoryName(Path.GetFullPath(path));
        }

        private static XmlNode Load(string path)
        {
            XmlDocument document = new XmlDocument();
            document.Load(path);
            return document.DocumentElement;
        }

        public HostConfig HostConfig
        {
            get { return new HostConfig(GetNode().SelectSingleNode("host")); }
        }

        public PageConfig GetPage(string name)
        {
            return GetList(n => new PageConfig(n), "page").First(p => p.Name == name);
        }

        public void SetConfiguration(int width, int height)
        {
            s_scaleX = width / 320.0;
            s_scaleY = height / 480.0;
        }

        public static int ScaleX(int x)
        {
            return (int)(x * s_scaleX);
        }

        public static int ScaleY(int y)
        {
            return (int)(y * s_scaleY);
        }

        public static Size ScaleSize(Size size)
        {
            return new Size(ScaleX(size.Width), ScaleY(size.Height));
        }

        public static Bitmap CreateImage(string name)
        {
            return new Bitmap(Path.Combine(s_folder, name));
        }

        private static IImagingFactory s_imagingFactory;

        /// <summary>
        /// Loads the image through the imaging library, which keeps its per-pixel alpha.
        /// </summary>
        public static IImage CreatePerPixelAlphaImage(string name)
        {
            if (s_imagingFactory == null)
                s_imagingFactory = (IImagingFactory)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("327ABDA8-072B-11D3-9D7B-0000F81EF32E")));

            IImage image;
            s_imagingFactory.CreateImageFromFile(Path.Combine(s_folder, name), out image);
            return image;
        }

        public static Font CreateFont(float size, FontStyle style)
        {
            return new Font(FontFamily.GenericSansSerif, size, style);
        }
    }
}
