/*
 * Writes an image to a file as JPEG at the highest quality, 100, by picking the JPEG encoder from
 * the installed GDI+ encoders and passing it one quality parameter.
 */
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;
using System.Linq;

namespace VFD_Setup
{
    internal static class BitmapExtensions
    {
        /// <summary>
        /// Saves the image as a JPEG at quality 100.
        /// </summary>
        public static void SaveJPG100(Image img, string path)
        {
            ImageCodecInfo jpeg = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);
            EncoderParameters parameters = new EncoderParameters(1);
            parameters.Param[0] = new EncoderParameter(Encoder.Quality, 100L);
            // File.Create replaces any file already at path.
            using (FileStream file = File.Create(path))
                img.Save(file, jpeg, parameters);
        }
    }
}
