/*
 * Tests screenshot conversion: GraphicUtilities turning a bitmap file into another format, written
 * to a file or to a stream, its extension helpers, and the type converter that maps
 * UTScreenShotConvertFormat to and from ImageFormat, names and numbers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using DorriTia.Unreal;
using DorriTia.Utilities;
using Xunit;

namespace DorriTia.Tests
{
    public class ScreenshotTests
    {
        [Fact]
        public void ConvertsBitmapsToTheChosenFormat()
        {
            using (TempFolder temp = new TempFolder())
            {
                string input = Path.Combine(temp.Path, "shot.bmp");
                using (Bitmap bitmap = new Bitmap(8, 8))
                {
                    using (Graphics graphics = Graphics.FromImage(bitmap))
                    {
                        graphics.FillRectangle(Brushes.Red, 0, 0, 4, 8);
                    }
                    bitmap.Save(input, ImageFormat.Bmp);
                }

                // The default options convert to JPEG; the target is given as x.bmp, yet the
                // output appears as x.jpg, since the extension is set from the format.
                ImageFormat format = new UTScreenShotConvertOptions().ConvertedImageFormat;
                Assert.True(GraphicUtilities.ConvertBMP(input, Path.Combine(temp.Path, "x.bmp"), format));
                byte[] jpeg = File.ReadAllBytes(Path.Combine(temp.Path, "x.jpg"));
                // FF D8 is the JPEG start-of-image marker.
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, new byte[] { jpeg[0], jpeg[1] });

                Stream stream = new MemoryStream();
                Assert.True(GraphicUtilities.ConvertBMP(input, ref stream, ImageFormat.Png));
                // 0x89 is the first byte of the PNG signature.
                Assert.Equal(0x89, ((MemoryStream)stream).ToArray()[0]);

                // A missing input makes ConvertBMP return false rather than throw, and no output
                // file is left behind.
                Assert.False(GraphicUtilities.ConvertBMP(Path.Combine(temp.Path, "missing.bmp"), Path.Combine(temp.Path, "y.jpg"), ImageFormat.Jpeg));
                Assert.False(File.Exists(Path.Combine(temp.Path, "y.jpg")));
            }
        }

        [Fact]
        public void FormatExtensionsFollowTheFormat()
        {
            string path = @"shots\a.jpeg";
            // A .jpeg path keeps its extension for Jpeg, a JPEG extension already, but switching
            // to Png rewrites it; GetFormatExtension itself gives .jpg.
            GraphicUtilities.SetFormatExtension(ref path, ImageFormat.Jpeg);
            Assert.Equal(@"shots\a.jpeg", path);
            GraphicUtilities.SetFormatExtension(ref path, ImageFormat.Png);
            Assert.Equal(@"shots\a.png", path);
            Assert.Equal(".jpg", GraphicUtilities.GetFormatExtension(ImageFormat.Jpeg));
        }

        [Fact]
        public void ConverterMapsJpegAndRefusesOtherFormats()
        {
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(UTScreenShotConvertFormat));
            Assert.IsType<UTScreenShotConvertFormatConverter>(converter);
            Assert.True(converter.CanConvertFrom(typeof(ImageFormat)));
            // Jpeg is member 0, so its name, the ImageFormat and 0 as int, short or long all
            // convert to it.
            foreach (object value in new object[] { ImageFormat.Jpeg, "Jpeg", 0, (short)0, 0L })
            {
                Assert.Equal(UTScreenShotConvertFormat.Jpeg, converter.ConvertFrom(value));
            }
            Assert.Same(ImageFormat.Jpeg, converter.ConvertTo(UTScreenShotConvertFormat.Jpeg, typeof(ImageFormat)));
            Assert.Equal("Jpeg", converter.ConvertTo(UTScreenShotConvertFormat.Jpeg, typeof(string)));
            Assert.Equal(0L, converter.ConvertTo(UTScreenShotConvertFormat.Jpeg, typeof(long)));
            // Only Jpeg is mapped: PNG in and member 1 out both throw NotSupportedException.
            Assert.Throws<NotSupportedException>(() => converter.ConvertFrom(ImageFormat.Png));
            Assert.Throws<NotSupportedException>(() => converter.ConvertTo((UTScreenShotConvertFormat)1, typeof(ImageFormat)));
        }
    }
}
