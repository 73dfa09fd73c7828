/*
 * Abstract base for per-game settings that serialize to XML; XmlInclude lets UT3GameSettings
 * round-trip through base-typed members. A static constructor scans the executing assembly once
 * for every type assignable to this class and keeps that list.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;

namespace DorriTia.Unreal
{
    [Serializable]
    [XmlInclude(typeof(UT3GameSettings))]
    public abstract class UTGameSettings
    {
        /// <summary>
        /// This is the type of the associated UT Game class that will
        /// be created to manage retrieval of data from the game itself.
        /// </summary>
        [XmlIgnore()]
        [NonSerialized()]
        public readonly Type GameClassType;

        public static string EngineType = UnrealEngineGame.EngineType;

        public virtual string GetEngineType()
        {
            return EngineType;
        }

        private static List<Type> _SettingsTypes;

        protected UTGameSettings()
        {
        }

        #region static properties

        static UTGameSettings()
        {
            _SettingsTypes = new List<Type>();

            // IsAssignableFrom also matches this class and the abstract UT2GameSettings, so the
            // list is not limited to creatable types.
            foreach (Type type in Assembly.GetExecutingAssembly().GetTypes())
            {
                if (typeof(UTGameSettings).IsAssignableFrom(type))
                {
                    _SettingsTypes.Add(type);
                }
            }

            _SettingsTypes.TrimExcess();
        }

        public static Type[] SettingsTypes
        {
            // Each call returns a new array, so callers cannot alter the cached list.
            get { return _SettingsTypes.ToArray(); }
        }

        #endregion
    }


    [Serializable]
    public abstract class UT2GameSettings : UTGameSettings
    {
        protected UT2GameSettings()
            : base()
        {
        }
    }
}
