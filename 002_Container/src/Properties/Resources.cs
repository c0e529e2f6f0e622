using System.Drawing;
using System.IO;

namespace Container.Properties
{
    /// <summary>
    /// Pictures embedded in the Container assembly from 002_Container/Resources (blank
    /// placeholders). Each read makes a new object, as designer-generated resources do.
    /// </summary>
    internal static class Resources
    {
        internal static Icon ObladexForEvernote
        {
            get
            {
                using (Stream stream = GetResourceStream("ObladexForEvernote.ico"))
                {
                    return new Icon(stream);
                }
            }
        }

        internal static Bitmap AboutPageIcon3
        {
            get
            {
                // Copied, because a Bitmap read from a stream needs the stream for its lifetime.
                using (Stream stream = GetResourceStream("AboutPageIcon3.png"))
                using (Image image = Image.FromStream(stream))
                {
                    return new Bitmap(image);
                }
            }
        }

        private static Stream GetResourceStream(string fileName)
        {
            return typeof(Resources).Assembly.GetManifestResourceStream("Container.Resources." + fileName);
        }
    }
}
