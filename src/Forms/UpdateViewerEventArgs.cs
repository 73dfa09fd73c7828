/*
 * Carries lines for a viewer and whether they are appended to its text or replace it.
 */
using System;

namespace DorriTia.Forms
{
    public class UpdateViewerEventArgs : EventArgs
    {
        public readonly bool bAppend;
        public readonly string[] lines;

        public UpdateViewerEventArgs(string[] lines, bool bAppend)
        {
            this.bAppend = bAppend;
            this.lines = lines;
        }
    }
}
