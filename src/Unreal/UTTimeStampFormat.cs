/*
 * Timestamp patterns, each carrying its format string; Default shares value 0 with the only
 * pattern.
 */
using System.ComponentModel;
using DorriTia.CustomAttributes;

namespace DorriTia.Unreal
{
    public enum UTTimeStampFormat
    {
        [UIExposedSetting, DateFormatString("yyyyMMdd_HHmmss")]
        YYYYMMDD_HHMMSS,
        [Description("Default setting: yyyyMMdd_HHmmss.")]
        Default = YYYYMMDD_HHMMSS
    }
}
