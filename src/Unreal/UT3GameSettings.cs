/*
 * Holds the folder paths used for Unreal Tournament 3 as a serializable dictionary keyed by
 * UT3GameFolders. The paths are either derived from a program directory and a user directory, by
 * default under Program Files and the user's documents folder, or left as empty strings. They are
 * read and replaced one folder at a time. The class also reports the UT3 engine type and names the
 * game class to create.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using DorriTia.Collections;

namespace DorriTia.Unreal
{
    /// <summary>
    /// Game settings structure for Unreal Tournament 3.
    /// </summary>
    [Serializable]
    public class UT3GameSettings : UTGameSettings
    {
        /// <summary>
        /// Returns this class's static EngineType, which hides the base one, so callers holding a
        /// base UTGameSettings reference get the UT3 value.
        /// </summary>
        public override string GetEngineType()
        {
            return EngineType;
        }

        #region static properties

        /// <summary>
        /// Hides the base field with the UT3 game class; it is excluded from both XML and binary
        /// serialization.
        /// </summary>
        [XmlIgnore()]
        [NonSerialized()]
        public readonly new Type GameClassType = typeof(UnrealTournament3Game);

        /// <summary>
        /// This string dictionary stores contains all folder settings that
        /// are unique to UT3.
        /// </summary>
        [XmlElement("Folders")]
        public SerializableDictionary<UT3GameFolders, string> m_Folders = new SerializableDictionary<UT3GameFolders, string>();

        [XmlIgnore()]
        [NonSerialized()]
        public static new string EngineType = UnrealEngine3Game.EngineType;

        #endregion

        #region constructors

        public UT3GameSettings()
            : this(false)
        {
        }

        public UT3GameSettings(bool loadDefaultUT3Folders)
            : base()
        {
            // With false, every UT3GameFolders value maps to an empty string; with true, only the
            // keys set in SetBaseDirectories are filled.
            if (loadDefaultUT3Folders)
            {
                string programDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Unreal Tournament 3");
                // The trailing backslash is trimmed from UserBase in SetBaseDirectories.
                string userDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "My Games\\Unreal Tournament 3\\");
                this.SetBaseDirectories(programDir, userDir);
            }
            else
            {
                //Initialize path to empty string
                foreach (UT3GameFolders folder in Enum.GetValues(typeof(UT3GameFolders)))
                {
                    this.m_Folders[folder] = string.Empty;
                }
            }
        }


        #endregion

        #region methods

        public string GetFilePath(UT3GameFolders folder)
        {
            string path = null;

            // An absent key leaves path null, so this returns null rather than throwing.
            m_Folders.TryGetValue(folder, out path);

            return path;
        }

        public void SetFilePath(UT3GameFolders folder, string path)
        {
            m_Folders[folder] = path;
        }


        /// <summary>
        /// Base entries have trailing backslashes trimmed; the other entries come from Path.Combine
        /// on the raw input, which copes with either form. Example: programDir "D:\UT3\" gives
        /// GameBase "D:\UT3" and GameBin "D:\UT3\Binaries". A null argument throws here.
        /// </summary>
        public void SetBaseDirectories(string programDir, string userDir)
        {
            this.m_Folders[UT3GameFolders.GameBase] = programDir.TrimEnd(new char[] { '\\' });
            this.m_Folders[UT3GameFolders.GameBin] = Path.Combine(programDir, "Binaries");
            this.m_Folders[UT3GameFolders.GameUTGame] = Path.Combine(programDir, "UTGame");
            this.m_Folders[UT3GameFolders.GameEngineConfig] = Path.Combine(programDir, "Engine\\Config");
            this.m_Folders[UT3GameFolders.GameUTGameConfig] = Path.Combine(programDir, "UTGame\\Config");
            this.m_Folders[UT3GameFolders.GamePackages] = Path.Combine(programDir, "UTGame\\CookedPC");

            this.m_Folders[UT3GameFolders.UserBase] = userDir.TrimEnd(new char[] { '\\' });
            this.m_Folders[UT3GameFolders.UserUTGame] = Path.Combine(userDir, "UTGame");
            this.m_Folders[UT3GameFolders.UserCache] = Path.Combine(userDir, "UTGame\\Cache");
            this.m_Folders[UT3GameFolders.UserConfig] = Path.Combine(userDir, "UTGame\\Config");
            this.m_Folders[UT3GameFolders.UserScreenShot] = Path.Combine(userDir, "UTGame\\ScreenShots");
            this.m_Folders[UT3GameFolders.UserPackages] = Path.Combine(userDir, "UTGame\\Published\\CookedPC");
            this.m_Folders[UT3GameFolders.UserCustomMaps] = Path.Combine(userDir, "UTGame\\Published\\CookedPC\\CustomMaps");
            this.m_Folders[UT3GameFolders.UserScript] = Path.Combine(userDir, "UTGame\\Published\\CookedPC\\Script");
            this.m_Folders[UT3GameFolders.UserLocalizationINT] = Path.Combine(userDir, "UTGame\\Published\\CookedPC\\Localization\\INT");
        }

        #endregion

    }
}
