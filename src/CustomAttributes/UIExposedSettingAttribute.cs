using System;

namespace DorriTia.CustomAttributes
{
    /// <summary>
    /// Marks an enum member that the user interface offers as a choice.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class UIExposedSettingAttribute : Attribute
    {
    }
}
