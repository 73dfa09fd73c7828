using System;

namespace DorriTia.CustomAttributes
{
    /// <summary>
    /// Holds the .NET custom date format string of a time stamp setting.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DateFormatStringAttribute : Attribute
    {
        private readonly string format;

        public DateFormatStringAttribute(string format)
        {
            this.format = format;
        }

        public string Format
        {
            get { return this.format; }
        }
    }
}
