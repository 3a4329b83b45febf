using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Welvitor.OfficeAddin.Net.Utils
{
    public static class Utilities
    {
        /// <summary>The embedded resource whose name ends with the suffix, as text.</summary>
        public static string ReadString(string resourceSuffix)
        {
            using (var reader = new StreamReader(OpenResource(resourceSuffix)))
                return reader.ReadToEnd();
        }

        internal static Stream OpenResource(string resourceSuffix)
        {
            var assembly = typeof(Utilities).Assembly;
            // Ordinal, so case-sensitive. First throws InvalidOperationException when no resource
            // name ends with the suffix; when several do, the first in manifest order wins.
            return assembly.GetManifestResourceStream(assembly.GetManifestResourceNames().First(n => n.EndsWith(resourceSuffix, StringComparison.Ordinal)));
        }
    }

    public static class ImageUtilities
    {
        /// <summary>The embedded image whose name ends with the suffix.</summary>
        public static Bitmap ReadBitmap(string resourceSuffix)
        {
            // The stream stays open, because a Bitmap made from a stream needs that stream for as
            // long as the bitmap lives.
            return new Bitmap(Utilities.OpenResource(resourceSuffix));
        }

        /// <summary>The image as an OLE picture, as Office's command bars take it.</summary>
        public static stdole.IPictureDisp ImageToPictureDisp(Image image)
        {
            return (stdole.IPictureDisp)PictureConverter.ToPictureDisp(image);
        }

        /// <summary>
        /// This class is never instantiated. It derives from AxHost only to reach AxHost's
        /// protected static picture converter.
        /// </summary>
        private sealed class PictureConverter : AxHost
        {
            private PictureConverter() : base(string.Empty)
            {
            }

            public static object ToPictureDisp(Image image)
            {
                return GetIPictureDispFromPicture(image);
            }
        }
    }
}
