using System;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Globalization;
using System.Xml.Serialization;

using DorriTia.Collections;

namespace DorriTia.Unreal
{
    /// <summary>
    /// Type converter for <see cref="UTScreenShotConvertFormat"/> so that we can serialize more generic type.
    /// </summary>
    public class UTScreenShotConvertFormatConverter : TypeConverter
    {
       

        #region TypeConverter overrides

        /// <summary>
        /// This code determines what it can convert FROM, ImageFormat
        /// </summary>
        /// <param name="context">The context of the conversion that we can use to query more information about the type being converted.</param>
        /// <param name="sourceType">The type that we are converting from.</param>
        /// <returns>Indicates whether the conversion is possible, based on the source type.</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // The types ConvertFrom handles directly; others report whatever the base converter
            // reports.
            if (sourceType == typeof(ImageFormat) || sourceType == typeof(string) ||
                sourceType == typeof(short) || sourceType == typeof(int) || sourceType == typeof(long))
            {
                return true;
            }

            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// This code determines what it can convert TO, ImageFormat
        /// </summary>
        /// <param name="context">The context of the conversion that we can use to query more information about the type being converted.</param>
        /// <param name="destinationType">The type that we are converting to.</param>
        /// <returns>Indicates whether the conversion is possible, based on the destination type.</returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(ImageFormat))
            {
                return true;
            }

            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Converts the specified object to the UTScreenShotConvertFormat enum.
        /// </summary>
        /// <param name="context">The context of the conversion that we can use to query more information about the type being converted.</param>
        /// <param name="culture">Includes information about the language and region to use to help guide the conversion.</param>
        /// <param name="value">The value to convert.</param>
        /// <returns>The value specified in this method converted to the object that the converter is designed to perform the conversion of.</returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            if (value.GetType() == typeof(ImageFormat))
            {
                ImageFormat imageFormat = (ImageFormat)value;

                // Compared by Guid so any ImageFormat instance for JPEG matches, not only the
                // static ImageFormat.Jpeg object.
                if(imageFormat.Guid == ImageFormat.Jpeg.Guid)
                {
                    return UTScreenShotConvertFormat.Jpeg;
                }

                // Every other ImageFormat, such as Png, is rejected here rather than passed to the
                // base converter.
                throw new NotSupportedException("Specified ImageFormat object is not supported by this converter.");
            }

            if (value.GetType() == typeof(string))
            {
                // Enum.Parse is case-sensitive and throws ArgumentException for an unknown name; a
                // numeric string such as "7" parses even if no member has that value.
                return (UTScreenShotConvertFormat)Enum.Parse(typeof(UTScreenShotConvertFormat), (string)value);
            }

            // Each value is unboxed to its own type before the cast to the enum.
            if (value.GetType() == typeof(short))
            {
                return (UTScreenShotConvertFormat)(short)value;
            }

            if (value.GetType() == typeof(int))
            {
                return (UTScreenShotConvertFormat)value;
            }

            if (value.GetType() == typeof(long))
            {
                return (UTScreenShotConvertFormat)(long)value;
            }

            // Any other type goes to the base, which throws NotSupportedException for types it
            // cannot convert.
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Converts the UTScreenShotConvertFormat enum to the specified type.
        /// </summary>
        /// <param name="context">The context of the conversion that we can use to query more information about the type being converted.</param>
        /// <param name="culture">A CultureInfo object. If a null reference is passed, the thread's current culture is assumed.</param>
        /// <param name="value">The value to convert.</param>
        /// <param name="destinationType">A Type object.</param>
        /// <returns>An object that represents the converted value.</returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == null)
            {
                throw new ArgumentNullException("destinationType");
            }
            // Values that are not UTScreenShotConvertFormat fall through to the base converter.
            if (value is UTScreenShotConvertFormat)
            {
                UTScreenShotConvertFormat screenFormat = (UTScreenShotConvertFormat)value;

                if (destinationType == typeof(ImageFormat))
                {
                    switch (screenFormat)
                    {
                        case UTScreenShotConvertFormat.Jpeg:
                            {
                                return ImageFormat.Jpeg;
                            }
                        default:
                            {
                                // Only Jpeg has an ImageFormat mapping; every other member throws.
                                throw new NotSupportedException("Specified enum value is not supported by this converter.");
                            }
                    }
                }

                if (destinationType == typeof(String))
                {
                    // The "g" format gives the member name, or the number when the value is not a
                    // defined member.
                    return screenFormat.ToString("g");
                }

                if (destinationType == typeof(short))
                {
                    return (short)screenFormat;
                }

                if (destinationType == typeof(int))
                {
                    return (int)screenFormat;
                }

                if (destinationType == typeof(long))
                {
                    return (long)screenFormat;
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        #endregion

        /// <summary>
        /// True only for a non-null ImageFormat whose Guid is JPEG's; null gives false.
        /// </summary>
        private bool IsValidImageFormat(ImageFormat imageFormat)
        {
            bool bValid = false;

            if (imageFormat != null)
            {
                if (imageFormat.Guid == ImageFormat.Jpeg.Guid)
                {
                    bValid = true;
                }
            }
            return bValid;
        }
    }


    /// <summary>
    /// A default instance has a null format; reading ConvertedImageFormat then yields JPEG and
    /// stores it.
    /// </summary>
    public struct UTScreenShotConvertOptions
    {
        public UTScreenShotConvertActions _Actions;

        private System.Drawing.Imaging.ImageFormat _ConvertedImageFormat;

        public System.Drawing.Imaging.ImageFormat ConvertedImageFormat
        {
            get
            {
                // A null passed to the constructor or setter also reads back as JPEG.
                if (_ConvertedImageFormat == null)
                {
                    _ConvertedImageFormat = ImageFormat.Jpeg;
                }

                return _ConvertedImageFormat;
            }

            set { _ConvertedImageFormat = value; }
        }

        public string _ConvertOutputDirectory;
        
        public UTTimeStampFormat _TimeStampFormat;
        public bool _ForceUniqueNames;
        public bool _OverwriteExistingFile;

        #region constructors

        /// <summary>
        /// Defaults to the YYYYMMDD_HHMMSS time stamp, forced unique names and no overwriting of
        /// existing files.
        /// </summary>
        public UTScreenShotConvertOptions(UTScreenShotConvertActions actions, ImageFormat convertedImageFormat, string convertOutputDirectory)
            : this(actions, convertedImageFormat, convertOutputDirectory, UTTimeStampFormat.YYYYMMDD_HHMMSS, true, false)
        {
        }

        public UTScreenShotConvertOptions(UTScreenShotConvertActions actions, ImageFormat convertedImageFormat, string convertOutputDirectory, UTTimeStampFormat timeStampFormat, bool forceUniqueNames, bool overwriteExistingFile)
        {
            _Actions = actions;
            _ConvertedImageFormat = convertedImageFormat;
            _ConvertOutputDirectory = convertOutputDirectory;
            _TimeStampFormat = timeStampFormat;
            _ForceUniqueNames = forceUniqueNames;
            _OverwriteExistingFile = overwriteExistingFile;
        }

        #endregion
    }
}
