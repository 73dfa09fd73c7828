/*
 * Target image formats; Jpeg is 0, Default is an alias of it, converted through
 * UTScreenShotConvertFormatConverter.
 */
using System.ComponentModel;
using DorriTia.CustomAttributes;

namespace DorriTia.Unreal
{
    [TypeConverter(typeof(UTScreenShotConvertFormatConverter))]
    public enum UTScreenShotConvertFormat
    {
        [UIExposedSetting]
        Jpeg,
        [Description("Default setting: Jpeg.")]
        Default = Jpeg
    }
}
