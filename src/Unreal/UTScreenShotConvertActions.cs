/*
 * Bit flags for what happens to a screenshot: Convert is 1, Move is 2 and RenameUsingTimestamp is
 * 4, with named combinations built from them. UIExposedSetting sits on the three combination
 * members only.
 */
using DorriTia.CustomAttributes;
using System;
using System.ComponentModel;

namespace DorriTia.Unreal
{
    [Flags]
    public enum UTScreenShotConvertActions
    {
        [Description("Convert bitmap.")]
        Convert = 0x01,
        [Description("Move image to destination folder.")]
        Move = 0x02,
        [Description("Renames image based on the timestamp.")]
        RenameUsingTimestamp = 0x04,
        /// <summary>
        /// Value 3, Convert plus Move.
        /// </summary>
        [UIExposedSetting, Description("Convert bitmap and move to destination folder.")]
        ConvertAndMove = 0x03,
        /// <summary>
        /// Equal to Convert at value 1, so the two names are the same value.
        /// </summary>
        [UIExposedSetting, Description("Convert bitmap and leave in ScreenShots folder.")]
        ConvertAndLeave = 0x01,
        [UIExposedSetting, Description("Leave as bitmap and move to destination folder.")]
        NoConvertAndMove = Move,
        /// <summary>
        /// Evaluates to 7, all three single flags; the extra Convert adds nothing.
        /// </summary>
        [Description("Default settings: Convert bitmap, rename based on the timestamp, and move to destination folder.")]
        Default = ConvertAndMove | RenameUsingTimestamp | Convert
    }
}
