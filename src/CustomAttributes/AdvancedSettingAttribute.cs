using System;

namespace DorriTia.CustomAttributes
{
    /// <summary>
    /// Marks a setting as advanced (true) or basic (false).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class AdvancedSettingAttribute : Attribute
    {
        private readonly bool isAdvanced;

        public AdvancedSettingAttribute(bool isAdvanced)
        {
            this.isAdvanced = isAdvanced;
        }

        public bool IsAdvanced
        {
            get { return this.isAdvanced; }
        }
    }
}
