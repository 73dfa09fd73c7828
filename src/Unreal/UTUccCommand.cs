/*
 * Bit flags for UCC commands, one power of two per command from analyzecontent at 1 up to help at
 * 0x10000, so several commands combine in one value. All works out to 0xFFFF: every command bit
 * except help, and none contributes no bits.
 */
using System;

namespace DorriTia.Unreal
{
    /// <summary> Represents UCC commands and their accepted flags.<BR />
    /// All commands are lower case.
    /// </summary>
    [Flags]
    public enum UTUccCommand
    {
        none = 0x00,
        analyzecontent = 0x0001,
        batchexport = 0x0002,
        compress = 0x0004,
        conform = 0x0008,
        datarip = 0x0010,
        decompress = 0x0020,
        dxtconvert = 0x0040,
        exportcache = 0x0080,
        make = 0x0100,
        mapconvert = 0x0200,
        master = 0x0400,
        mastermd5 = 0x0800,
        packageflag = 0x1000,
        pkg = 0x2000,
        server = 0x4000,
        umodunpack = 0x8000,
        help = 0x10000,
        All = none | analyzecontent | batchexport | compress | conform | datarip | decompress | dxtconvert | exportcache |
              make | mapconvert | master | mastermd5 | packageflag | pkg | server | umodunpack
    }
}
