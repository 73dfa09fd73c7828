/*
 * Converts an image file loaded through System.Drawing into another image format, writing it
 * either to a file path or to a caller's stream. It also keeps output file names matching the
 * chosen format. ConvertBMP loads the source as a Bitmap and passes the output path through
 * SetFormatExtension, which takes the standard extension from GetFormatExtension, then saves. Any
 * exception is reported as a false result rather than thrown.
 */
using System;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;

namespace DorriTia.Utilities
{
    public class GraphicUtilities
    {
        private GraphicUtilities() { }

        /// <summary>
        /// Converts a Bitmap to another Image type
        /// </summary>
        public static bool ConvertBMP(string inputBitmapFullPath, string outputFullPath, ImageFormat imgFormat)
        {
            try
            {
                // The Bitmap is disposed after saving, so the source file is not left open.
                using (Bitmap bmp = new Bitmap(inputBitmapFullPath))
                {
                    // The path is corrected before saving, so the file is written under the
                    // corrected name. The caller does not see the new name, because outputFullPath
                    // is passed to ConvertBMP by value.
                    SetFormatExtension(ref outputFullPath, imgFormat);
                    bmp.Save(outputFullPath, imgFormat);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool ConvertBMP(string inputBitmapFullPath, ref Stream stream, ImageFormat imgFormat)
        {
            try
            {
                using (Bitmap bmp = new Bitmap(inputBitmapFullPath))
                {
                    // Writes at the stream's current position and leaves the stream to the caller,
                    // who must rewind it before reading the image back.
                    bmp.Save(stream, imgFormat);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static void SetFormatExtension(ref string filePath, ImageFormat imgFormat)
        {
            // Lowercasing makes the test case-insensitive. With Jpeg, photo.JPEG is kept while
            // photo.png becomes photo.jpg. A path with no extension gets one added, and a format
            // not listed below leaves the path unchanged.
            string ext = Path.GetExtension(filePath).ToLower();

            if (imgFormat == ImageFormat.Jpeg)
            {
              if (ext != ".jpg" && ext != ".jpeg")
                  filePath = Path.ChangeExtension(filePath, GetFormatExtension(imgFormat));
            }
            else if (imgFormat == ImageFormat.Icon)
            {
                if (ext != ".ico")
                    filePath = Path.ChangeExtension(filePath, GetFormatExtension(imgFormat));
            }
            else if (imgFormat == ImageFormat.Tiff)
            {
                if (ext != ".tif" && ext != ".tiff")
                    filePath = Path.ChangeExtension(filePath, GetFormatExtension(imgFormat));
            }
            else if (imgFormat == ImageFormat.MemoryBmp)
            {
                // MemoryBmp takes the same .bmp extension as Bmp.
                if (ext != ".bmp")
                    filePath = Path.ChangeExtension(filePath, GetFormatExtension(imgFormat));
            }
            else if (imgFormat == ImageFormat.Wmf)
            {
                if (ext != ".wmf")
                    filePath = Path.ChangeExtension(filePath, GetFormatExtension(imgFormat));
            }
            else if (imgFormat == ImageFormat.Png)
            {
                if (ext != ".png")
                    filePath = Path.ChangeExtension(filePath, GetFormatExtension(imgFormat));
            }
            else if (imgFormat == ImageFormat.Gif)
            {
                if (ext != ".gif")
                    filePath = Path.ChangeExtension(filePath, GetFormatExtension(imgFormat));
            }
            else if (imgFormat == ImageFormat.Exif)
            {
                if (ext != ".exif")
                    filePath = Path.ChangeExtension(filePath, GetFormatExtension(imgFormat));
            }
            else if (imgFormat == ImageFormat.Emf)
            {
                if (ext != ".emf")
                    filePath = Path.ChangeExtension(filePath, GetFormatExtension(imgFormat));
            }
            else if (imgFormat == ImageFormat.Bmp)
            {
                if (ext != ".bmp")
                    filePath = Path.ChangeExtension(filePath, GetFormatExtension(imgFormat));
            }
        }

        public static string GetFormatExtension(ImageFormat imgFormat)
        {
          // Jpeg and Tiff get the short forms .jpg and .tif. Any other format gives null, which
          // SetFormatExtension never reaches because it calls this only for the formats listed
          // here.
          if (imgFormat == ImageFormat.Jpeg)
              return ".jpg";
          else if (imgFormat == ImageFormat.Icon)
              return ".ico";
          else if (imgFormat == ImageFormat.Tiff)
              return ".tif";
          else if (imgFormat == ImageFormat.MemoryBmp)
              return ".bmp";
          else if (imgFormat == ImageFormat.Wmf)
              return ".wmf";
          else if (imgFormat == ImageFormat.Png)
              return ".png";
          else if (imgFormat == ImageFormat.Gif)
              return ".gif";
          else if (imgFormat == ImageFormat.Exif)
              return ".exif";
          else if (imgFormat == ImageFormat.Emf)
              return ".emf";
          else if (imgFormat == ImageFormat.Bmp)
              return ".bmp";

          return null;
        }
    }
}
