namespace DorriTia.Unreal
{
    /// <summary> Represents the different versions of Unreal Tournament supported. </summary>
    public enum UTGameTypes
    {
        /// <summary>
        /// Listed newest first; the first member has value 0.
        /// </summary>
        UT3,
        UT2004,
        UT2003,
        UT,
        Unreal
    }
}
