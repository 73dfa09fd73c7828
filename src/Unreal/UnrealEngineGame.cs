/*
 * Models installed Unreal Engine games from three engine generations and works out which folder
 * each kind of content file belongs in. UnrealEngineGame holds the install directory, a game name
 * taken from that directory, and identification lists; each concrete game's SetGameInfo fills
 * these in from both of its constructors. Engine subclasses map a folder enum value or a file
 * extension to a path, and the UT3 branch reads every path from a UT3GameSettings object. Static
 * helpers build short-lived instances through nonpublic constructors to read default directories,
 * or read registry values to create a game for a folder that exists. UTUIGameList keeps UI entries
 * whose names must be unique regardless of case.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DorriTia.Utilities;

namespace DorriTia.Unreal
{
    /// <summary>
    /// Structure to hold a game item.
    /// </summary>
    public struct UTUIGameItem
    {
        /// <summary>
        /// Key of the entry in UTUIGameList; Add trims it and compares it without regard to case.
        /// </summary>
        public string _GameName;
        /// <summary>
        /// Engine-type string that SettingsType matches against the public static EngineType field
        /// of each registered settings type.
        /// </summary>
        public string _GameType;

        /// <summary>
        /// Initializes a new instance of the <see cref="UTUIGameItem"/> struct.
        /// </summary>
        /// <param name="gameName">Name of the game.</param>
        /// <param name="settingsType">Settings type.</param>
        public UTUIGameItem(string gameName, UTGameSettings settingsType)
        {
            // An empty engine type from the settings object falls back to the UT3 settings type,
            // so _GameType is never left empty. For example, a settings object whose GetEngineType
            // returns "" yields UT3GameSettings.EngineType.
            _GameName = gameName;
            _GameType = settingsType.GetEngineType();
            if (string.IsNullOrEmpty(_GameType))
            {
                _GameType = UT3GameSettings.EngineType;
            }
        }

        /// <summary>
        /// Gets the type of the settings.
        /// </summary>
        /// <value>The type of the settings.</value>
        public Type SettingsType
        {
            // Resolves the type by reflection on each call rather than caching it. The loop does
            // not stop at the first hit, so if several types share an EngineType value the last
            // one listed wins; null means no type matched.
            get
            {
                Type theType = null;
                System.Reflection.FieldInfo staticField;
                string gameType;

                foreach (Type x in UTGameSettings.SettingsTypes)
                {
                    // Types without a public static field named EngineType are skipped; a field
                    // whose value is not a string reads as null and never matches.
                    staticField = x.GetField("EngineType",
                        System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);

                    if (staticField != null)
                    {
                        gameType = staticField.GetValue(null) as string;
                        // The match ignores case, so "ut3 engine" finds a type whose EngineType is
                        // "UT3 Engine".
                        if (string.Equals(gameType, _GameType, StringComparison.OrdinalIgnoreCase))
                        {
                            theType = x;
                        }
                    }
                }
                return theType;
            }
        }

    }


    /// <summary>
    /// List of game entries that rejects a second entry whose trimmed name equals an existing one
    /// regardless of case.
    /// </summary>
    public class UTUIGameList : List<UTUIGameItem>
    {

        /// <summary>
        /// The engine-type names offered for new games; it currently holds only the UT3 engine
        /// string.
        /// </summary>
        private static string[] _GameTypes = new string[] { UnrealEngine3Game.EngineType };

        public static string[] GameTypes
        {
            get { return _GameTypes; }
        }

        /// <summary>
        /// Hides List.Add instead of overriding it, so the duplicate check runs only when the list
        /// is used through a UTUIGameList reference; calls through List&lt;UTUIGameItem&gt; or
        /// IList skip it.
        /// </summary>
        public new void Add(UTUIGameItem newItem)
        {
            // The struct arrives as a copy, so trimming changes only the value that gets stored. "
            // UT3 " is stored as "UT3" and then collides with an existing "ut3".
            newItem._GameName = newItem._GameName.Trim();
            foreach (UTUIGameItem o in this)
            {
                // Linear scan, so each Add costs time in proportion to the list length.
                if (string.Equals(o._GameName, newItem._GameName, StringComparison.OrdinalIgnoreCase))
                {
                    throw new UTDuplicateGameException(newItem._GameName);
                }
            }
            base.Add(newItem);
        }
    }



    /// <summary>
    /// Base for one installed game. Concrete types fill the identification lists and UCC flags in
    /// SetGameInfo, engine subclasses map folders and extensions, and the static helpers create
    /// instances by reflection.
    /// </summary>
    public abstract class UnrealEngineGame
    {
        public static string EngineType;

        #region all overridable class members

        /// <summary>
        /// Install directory with every separator normalised to the platform separator by the
        /// Directory setter.
        /// </summary>
        protected string utDirectory;
        /// <summary>
        /// Each game object holds its own values, set by its game type's constructors, so games of
        /// several types can be used side by side.
        /// </summary>
        protected string[] filesThatIDGame;
        /// <summary>
        /// Each entry is a registry path under HKEY_LOCAL_MACHINE whose last segment is the value
        /// name; FindFolder splits it at the final backslash.
        /// </summary>
        protected string[] registryEntriesToCheck;
        /// <summary>
        /// Bit mask tested by IsUCCCommandSupported; zero means no UCC command is reported as
        /// supported.
        /// </summary>
        protected uint uccFlags;
        /// <summary>
        /// Filled by the Directory setter from the last path segment only while it is empty; a
        /// SetGameInfo that runs after the base constructor overwrites it.
        /// </summary>
        protected string gameName;
        /// <summary>
        /// Shared by all instances and filled lazily on the first IsVista read.
        /// </summary>
        protected static bool? isVista = null;

        /// <summary>
        /// Settings class that goes with this game type; the UT3 branch returns UT3GameSettings and
        /// the older games return UTGameSettings.
        /// </summary>
        public abstract Type GameSettingType
        {
            get;
        }

        /// <summary>
        /// Install location assumed when nothing else is known; GetDefaultGameDirectory reads it
        /// from an instance built without a directory.
        /// </summary>
        public abstract string DefaultGameDirectory
        {
            get;
        }

        /// <summary>
        /// Path of a standard game folder, optionally inside a mod; each engine decides which
        /// folders and mods it accepts.
        /// </summary>
        public abstract string GetFolder(UTGameFolders folder, string mod);

        /// <summary>
        /// Folder where files with the given extension belong; a leading dot is accepted by every
        /// engine implementation.
        /// </summary>
        public abstract string GetFolder(string fileExt, string mod);

        /// <summary>
        /// Folder a file should be unpacked into, which may differ from GetFolder when a mod lacks
        /// that folder.
        /// </summary>
        public abstract string GetExtractLocation(string fileExt, string mod);

        /// <summary>
        /// Requires a public constructor on the type that takes a single string directory; a null
        /// type throws instead of reaching Activator.
        /// </summary>
        protected static UnrealEngineGame CreateInstance(Type type, string gameDirectory)
        {
            if (type == null)
            {
                throw new UTApplicationException("type is null");
            }
            return (UnrealEngineGame)Activator.CreateInstance(type, gameDirectory);
        }

        #endregion

        #region all static/derived methods are here

        /// <summary>
        /// Discards the instance built to read the default directory.
        /// </summary>
        public static string GetDefaultGameDirectory(Type t)
        {
            UnrealEngineGame game;
            return GetDefaultGameDirectory(t, out game);
        }

        /// <summary>
        /// Passing true lets Activator use the protected parameterless constructor, so no directory
        /// has to exist; the game types' protected constructors still run SetGameInfo.
        /// </summary>
        public static string GetDefaultGameDirectory(Type t, out UnrealEngineGame game)
        {
            game = (UnrealEngineGame)Activator.CreateInstance(t, true);
            return game.DefaultGameDirectory;
        }

        /// <summary>
        /// Treats any Windows version whose major number is 6 or higher as Vista or later; for
        /// example 6.1 and 10.0 both give true.
        /// </summary>
        public static bool IsVista
        {
            get
            {
                if (!isVista.HasValue)
                {
                    isVista = Environment.OSVersion.Version.Major >= 6;
                }
                return isVista.Value;
            }
        }

        /// <summary>
        /// Convenience overloads that pass a null mod, which every engine treats as the base game.
        /// </summary>
        public virtual string GetFolder(UTGameFolders folder)
        {
            return GetFolder(folder, null);
        }

        public virtual string GetFolder(string fileExt)
        {
            return GetFolder(fileExt, null);
        }

        public virtual string GetExtractLocation(string fileExt)
        {
            return GetExtractLocation(fileExt, null);
        }

        /// <summary>
        /// Returns true as soon as any identification file exists under Directory, for example
        /// Directory\System\UT2004.exe for UT2004; a null or empty list throws because an empty
        /// list could never confirm a folder.
        /// </summary>
        public virtual bool IsValidGameFolder()
        {
            if (filesThatIDGame == null || filesThatIDGame.Length == 0)
            {
                throw new InvalidOperationException("File lookup list is invalid.");
            }
            bool retval = false;
            foreach (string checkFile in filesThatIDGame)
            {
                retval = System.IO.File.Exists(System.IO.Path.Combine(Directory, checkFile));
                if (retval)
                {
                    break;
                }
            }
            return retval;
        }

        /// <summary>
        /// Tries each registry entry in order and returns a game for the first value that names an
        /// existing folder, or null if none does. "SOFTWARE\Unreal Technology\Installed
        /// Apps\UT2004\Folder" opens subkey "...\UT2004" read-only and reads its value "Folder".
        /// </summary>
        protected static UnrealEngineGame FindFolder(Type type, string[] registryEntriesToCheck)
        {
            foreach (string checkRegEntry in registryEntriesToCheck)
            {
                // Entries without any backslash have no value name and are skipped.
                int i = checkRegEntry.LastIndexOf("\\");
                if (i != -1)
                {
                    string subKey = checkRegEntry.Substring(0, i);
                    string valueName = checkRegEntry.Substring(i + 1);
                    using (Microsoft.Win32.RegistryKey localMachine = Microsoft.Win32.Registry.LocalMachine)
                    {
                        using (Microsoft.Win32.RegistryKey folderKey = localMachine.OpenSubKey(
                            subKey, false))
                        {
                            if (folderKey != null)
                            {
                                string folderPath = (string)folderKey.GetValue(valueName);
                                // A missing value reads as null, and Directory.Exists returns
                                // false for null, so such entries are passed over.
                                if (System.IO.Directory.Exists(folderPath))
                                {
                                    return CreateInstance(type, folderPath);
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        public static UnrealEngineGame FindFolder(bool searchAllDrives)
        {
            throw new InvalidOperationException("Method is not implemented.");
        }

        #endregion

        #region Game Settings and Metadata

        /// <summary>
        /// Rejects a directory that does not exist before storing it, so Directory always names a
        /// folder that existed when the object was built through this constructor.
        /// </summary>
        public UnrealEngineGame(string gameDirectory)
        {
            if (!System.IO.Directory.Exists(gameDirectory))
            {
                throw new InvalidUnrealDirectoryException();
            }
            Directory = gameDirectory;
        }

        /// <summary>
        /// Used with reflection when only static-like data such as default directories is needed;
        /// Directory stays unset.
        /// </summary>
        protected UnrealEngineGame()
        {
        }

        public string Directory
        {
            get
            {
                return utDirectory;
            }
            set
            {
                // Expects a non-null value. "C:/Games/UT2004" is stored as "C:\Games\UT2004" on
                // Windows.
                utDirectory = value.Replace(System.IO.Path.AltDirectorySeparatorChar, System.IO.Path.DirectorySeparatorChar);
                // gameName is filled only while empty, from the last path segment:
                // "C:\Games\UT2004\" gives "UT2004". A game type's constructor that sets gameName
                // takes precedence.
                if (string.IsNullOrEmpty(gameName))
                {
                    string temp = utDirectory;
                    if (temp.EndsWith(new string(System.IO.Path.DirectorySeparatorChar, 1)))
                    {
                        temp = temp.Substring(0, temp.Length - 1);
                    }
                    // A value with no separator at all, such as "UT2004", leaves gameName
                    // unchanged.
                    int i = temp.LastIndexOfAny(
                        new char[] { 
                            System.IO.Path.DirectorySeparatorChar, 
                            System.IO.Path.AltDirectorySeparatorChar });
                    if (i != -1)
                    {
                        gameName = temp.Substring(i + 1);
                    }
                }
            }
        }

        public string GameName
        {
            get
            {
                return gameName;
            }
        }

        /// <summary>
        /// True when the command's enum value shares any bit with uccFlags. UT2004 sets 0xFFFF, so
        /// any command with a bit among the low sixteen passes; UT3 sets 0 and UT2003 sets nothing,
        /// so both always return false.
        /// </summary>
        public bool IsUCCCommandSupported(UTUccCommand command)
        {
            return (uccFlags & (uint)command) != 0;
        }

        /// <summary>
        /// Runs ucc.exe from the game's System folder with the command name as first argument, then
        /// the optional file and mod parameters separated by spaces. UTUccCommand.none returns
        /// without starting anything, and uccFlags is not consulted here.
        /// </summary>
        public void RunUCCCommand(UTUccCommand command, string actionFileParam, string modParams, Forms.GenericViewer viewer)
        {
            if (command == UTUccCommand.none)
            {
                return;
            }
            System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();
            psi.FileName = System.IO.Path.Combine(utDirectory, "system\\ucc.exe");
            // The working directory is the folder holding ucc.exe, so relative paths in the
            // arguments resolve against System.
            psi.WorkingDirectory = System.IO.Path.GetDirectoryName(psi.FileName);
            StringBuilder sb = new StringBuilder();
            // The "g" format gives the enum member name, so the command-line verb is spelled
            // exactly like the enum member.
            sb.Append(command.ToString("g"));
            if (!string.IsNullOrEmpty(actionFileParam))
            {
                sb.Append(" ");
                sb.Append(actionFileParam);
            }
            if (!string.IsNullOrEmpty(modParams))
            {
                sb.Append(" ");
                sb.Append(modParams);
            }
            psi.Arguments = sb.ToString();
            viewer.RunProcess(psi, "UCC");
        }

        /// <summary>
        /// Decides whether a folder looks like a mod by checking for a Maps or System subfolder. A
        /// bare name is resolved under the install directory; a path must lie under it.
        /// </summary>
        public virtual bool IsModFolder(string folderNameToCheck)
        {
            int i = folderNameToCheck.LastIndexOfAny(
                new char[] { 
                    System.IO.Path.DirectorySeparatorChar, 
                    System.IO.Path.AltDirectorySeparatorChar,
                    System.IO.Path.PathSeparator,
                    System.IO.Path.VolumeSeparatorChar
                });
            bool retval = false;
            // No separator, path separator or volume character means a bare folder name.
            if (i == -1)
            {
                // Standard game folder names such as "Maps" or "textures" are never mods, whatever
                // they contain.
                foreach (string s in Enum.GetNames(typeof(UTGameFolders)))
                {
                    if (string.Compare(folderNameToCheck,  s, true) == 0)
                    {
                        return false;
                    }
                }
                folderNameToCheck = System.IO.Path.Combine(utDirectory, folderNameToCheck) + System.IO.Path.DirectorySeparatorChar;
            }
            else if (!folderNameToCheck.StartsWith(utDirectory, StringComparison.CurrentCultureIgnoreCase))
            {
                // A path outside the install directory throws rather than returning false. The
                // prefix test ignores case using the current culture.
                throw new InvalidUnrealDirectoryException();
            }
            // One of the two subfolders is enough. For "MyMod", C:\UT2004\MyMod\Maps existing
            // makes it a mod even without System.
            foreach (string possibleName in new string[2] { "Maps", "System" })
            {
                string testName = System.IO.Path.Combine(folderNameToCheck, possibleName);
                if (System.IO.Directory.Exists(testName))
                {
                    retval = true;
                    break;
                }
            }
            return retval;
        }

        /// <summary>
        /// Builds a new list on every read by scanning the install directory's immediate
        /// subfolders; the result holds bare folder names, not paths.
        /// </summary>
        public virtual List<string> ModFolders
        {
            get
            {
                List<string> retval = new List<string>();
                foreach (string sDirectory in System.IO.Directory.GetDirectories(utDirectory))
                {
                    if (IsModFolder(sDirectory))
                    {
                        // GetDirectories returns full paths, so the text after the last separator
                        // is the folder name.
                        retval.Add(sDirectory.Substring(sDirectory.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1));
                    }
                }
                return retval;
            }
        }

        #endregion

    }

    /// <summary>
    /// Unreal Engine 1 games keep content in fixed top-level folders and support no mods.
    /// </summary>
    public abstract class UnrealEngine1Game : UnrealEngineGame
    {
        public static string EngineType = "UT Engine";

        public UnrealEngine1Game(string gameDirectory)
            : base(gameDirectory)
        {
        }

        protected UnrealEngine1Game()
        {
        }

        /// <summary>
        /// Any non-empty mod throws. Only the six listed folders exist for this engine;
        /// StaticMeshes, ForceFeedback and any other value throw ArgumentException.
        /// </summary>
        public override string GetFolder(UTGameFolders folder, string mod)
        {
            if (!string.IsNullOrEmpty(mod))
            {
                throw new UTApplicationInvalidOperationException("Mods are not support in Unreal 1 engine games.");
            }
            string retval = null;
            switch (folder)
            {
                case UTGameFolders.Cache:
                case UTGameFolders.Maps:
                case UTGameFolders.Textures:
                case UTGameFolders.Sounds:
                case UTGameFolders.Music:
                case UTGameFolders.System:
                    // The folder's enum name becomes the path segment, so Maps gives
                    // Directory\Maps.
                    retval = System.IO.Path.Combine(Directory, folder.ToString("g"));
                    break;
                case UTGameFolders.StaticMeshes:
                case UTGameFolders.ForceFeedback:
                default:
                    throw new ArgumentException(folder.ToString("g") + " is not supported for unreal engine 1 games.");
            }
            return retval;
        }

        /// <summary>
        /// Maps four extensions to top-level folders. ".UNR" and "unr" both give Directory\Maps; an
        /// unknown extension returns null rather than throwing.
        /// </summary>
        public override string GetFolder(string fileExt, string mod)
        {
            if (!string.IsNullOrEmpty(mod))
            {
                throw new UTApplicationInvalidOperationException("Mods are not support in Unreal 1 engine games.");
            }
            string retval = null;
            if (fileExt == null)
            {
                throw new ArgumentNullException("fileExt");
            }
            if (fileExt.Length == 0)
            {
                throw new ArgumentException("file extension cannot be blank.");
            }
            // Strips one leading dot only, so "..unr" is left as ".unr" and is not recognised.
            if (fileExt.StartsWith("."))
            {
                fileExt = fileExt.Substring(1);
            }
            switch (fileExt.ToLower())
            {
                case "unr":
                    retval = UTGameFolders.Maps.ToString("g");
                    break;
                case "umx":
                    retval = UTGameFolders.Music.ToString("g");
                    break;
                case "uax":
                    retval = UTGameFolders.Sounds.ToString("g");
                    break;
                case "utx":
                    retval = UTGameFolders.Textures.ToString("g");
                    break;
            }
            if (retval != null)
            {
                retval = System.IO.Path.Combine(Directory, retval);
            }
            return retval;
        }

        public override string GetExtractLocation(string fileExt, string mod)
        {
            throw new Exception("The method or operation is not implemented.");
        }

    }

    /// <summary>
    /// Unreal Engine 2 games use the same folder names at the top level and inside each mod folder.
    /// </summary>
    public abstract class UnrealEngine2Game : UnrealEngineGame
    {
        public static string EngineType = "UT2 Engine";

        public UnrealEngine2Game(string gameDirectory)
            : base(gameDirectory)
        {
        }

        protected UnrealEngine2Game()
        {
        }

        /// <summary>
        /// A named mod must already exist as a subfolder of the install directory; the returned
        /// path itself is not checked. Cache with mod "MyMod" gives Directory\MyMod\Cache.
        /// </summary>
        public override string GetFolder(UTGameFolders folder, string mod)
        {
            if (!string.IsNullOrEmpty(mod) && !System.IO.Directory.Exists(System.IO.Path.Combine(Directory, mod)))
            {
                throw new InvalidUnrealModFolderException();
            }
            string retval = null;
            if (string.IsNullOrEmpty(mod))
            {
                retval = System.IO.Path.Combine(Directory, folder.ToString("g"));
            }
            else
            {
                retval = System.IO.Path.Combine(Directory, mod);
                retval = System.IO.Path.Combine(retval, folder.ToString("g"));
            }
            return retval;
        }

        /// <summary>
        /// Maps an extension to its folder, inside the mod when one is given. ".UT2" with mod
        /// "MyMod" gives Directory\MyMod\Maps. Unlike the engine 1 version, an unknown extension
        /// throws.
        /// </summary>
        public override string GetFolder(string fileExt, string mod)
        {
            string retval = null;
            if (fileExt == null)
            {
                throw new ArgumentNullException("fileExt");
            }
            if (fileExt.Length == 0)
            {
                throw new ArgumentException("file extension cannot be blank.");
            }
            // The mod check comes after the argument checks, so a null or blank extension is
            // reported first.
            if (!string.IsNullOrEmpty(mod) && !System.IO.Directory.Exists(System.IO.Path.Combine(Directory, mod)))
            {
                throw new InvalidUnrealModFolderException();
            }
            if (fileExt.StartsWith("."))
            {
                fileExt = fileExt.Substring(1);
            }
            switch (fileExt.ToLower())
            {
                case "ukx":
                    retval = UTGameFolders.Animations.ToString("g");
                    break;
                case "ifr":
                    retval = UTGameFolders.ForceFeedback.ToString("g");
                    break;
                case "ut2":
                    retval = UTGameFolders.Maps.ToString("g");
                    break;
                case "ogg":
                    retval = UTGameFolders.Music.ToString("g");
                    break;
                case "uax":
                    retval = UTGameFolders.Sounds.ToString("g");
                    break;
                case "usx":
                    retval = UTGameFolders.StaticMeshes.ToString("g");
                    break;
                // Compiled script packages and localisation files share the System folder.
                case "u":
                case "int":
                    retval = UTGameFolders.System.ToString("g");
                    break;
                case "utx":
                    retval = UTGameFolders.Textures.ToString("g");
                    break;
                default:
                    throw new UTApplicationException("File extension not recognized.");
            }
            if (retval != null)
            {
                if (string.IsNullOrEmpty(mod))
                {
                    retval = System.IO.Path.Combine(Directory, retval);
                }
                else
                {
                    string s = retval;
                    retval = System.IO.Path.Combine(Directory, mod);
                    retval = System.IO.Path.Combine(retval, s);
                }
            }
            return retval;
        }

        /// <summary>
        /// With a mod, uses the mod's own folder for the extension when it exists and otherwise
        /// falls back to the base game's folder. For "ogg" with mod "M" and no M\Music folder, the
        /// result is Directory\Music.
        /// </summary>
        public override string GetExtractLocation(string fileExt, string mod)
        {
            string dir = null;
            if (string.IsNullOrEmpty(mod))
            {
                dir = GetFolder(fileExt);
            }
            else
            {
                if (!System.IO.Directory.Exists(System.IO.Path.Combine(Directory, mod)))
                {
                    throw new InvalidUnrealModFolderException();
                }
                // GetFolder repeats the mod existence check, which holds because it was just
                // verified.
                dir = GetFolder(fileExt, mod);
                if (!System.IO.Directory.Exists(dir))
                {
                    dir = GetFolder(fileExt);
                }
            }
            return dir;
        }
    }

    /// <summary>
    /// Unreal Engine 3 games, whose folders are all resolved through a UT3GameSettings object
    /// instead of being built from Directory.
    /// </summary>
    public abstract class UnrealEngine3Game : UnrealEngineGame
    {
        /// <summary>
        /// Engine-type string that UTUIGameItem falls back to and UTUIGameList offers.
        /// </summary>
        public static string EngineType = "UT3 Engine";

        /// <summary>
        /// Per-user folder assumed by default, read by GetDefaultUserDirectory on an instance built
        /// without settings.
        /// </summary>
        public abstract string DefaultUserDirectory
        {
            get;
        }

        public override Type GameSettingType
        {
            get
            {
                return typeof(UT3GameSettings);
            }
        }

        /// <summary>
        /// Source of every folder path this class returns; null on instances made through the
        /// parameterless constructor.
        /// </summary>
        protected UT3GameSettings m_UT3Settings;
        /// <summary>
        /// Static, so one list is shared by every UT3-branch instance and the last SetGameInfo to
        /// run decides its contents.
        /// </summary>
        protected static string[] userFilesThatIDGame = null;

        public UT3GameSettings Config
        {
            get
            {
                return m_UT3Settings;
            }
            set
            {
                m_UT3Settings = value;
            }
        }

        private UnrealEngine3Game(string gameDirectory)
        {
            m_UT3Settings = new UT3GameSettings(true);
        }
        
        /// <summary>
        /// A null argument is replaced by a new default settings object, so instances built this
        /// way always have settings. Directory is not assigned here.
        /// </summary>
        public UnrealEngine3Game(UT3GameSettings ut3GameSettings)
        {
            m_UT3Settings = ut3GameSettings == null ? new UT3GameSettings() : ut3GameSettings;
        }

        protected UnrealEngine3Game()
        {
        }

        /// <summary>
        /// Built through the nonpublic parameterless constructor, so the instance has no settings
        /// and the property must not depend on them.
        /// </summary>
        public static string GetDefaultUserDirectory(Type t)
        {
            UnrealEngine3Game game = (UnrealEngine3Game)Activator.CreateInstance(t, true);
            return game.DefaultUserDirectory;
        }

        /// <summary>
        /// Engine 1 and 2 folders have no direct UT3 counterpart except Cache, which maps to
        /// UserCache; every other value throws UTApplicationNotSupportedException.
        /// </summary>
        public override string GetFolder(UTGameFolders folder, string mod)
        {
            // assume we are converting from 1 or 2 engine folders...
            if (folder == UTGameFolders.Cache)
            {
                return GetFolder(UT3GameFolders.UserCache, mod);
            }
            throw new UTApplicationNotSupportedException();
        }

        /// <summary>
        /// Maps four extensions to UT3 user folders taken from the settings: upk to UserPackages, u
        /// to UserScript, ut3 to UserCustomMaps and int to UserLocalizationINT. Anything else
        /// throws.
        /// </summary>
        public override string GetFolder(string fileExt, string mod)
        {
            string retval = null;
            if (fileExt == null)
            {
                throw new ArgumentNullException("fileExt");
            }
            if (fileExt.Length == 0)
            {
                throw new ArgumentException("file extension cannot be blank.");
            }
            if (fileExt.StartsWith("."))
            {
                fileExt = fileExt.Substring(1);
            }
            switch (fileExt.ToLower())
            {
                case "upk":
                    retval = GetFolder(UT3GameFolders.UserPackages, mod);
                    break;
                case "u":
                    retval = GetFolder(UT3GameFolders.UserScript, mod);
                    break;
                case "ut3":
                    retval = GetFolder(UT3GameFolders.UserCustomMaps, mod);
                    break;
                case "int":
                    retval = GetFolder(UT3GameFolders.UserLocalizationINT, mod);
                    break;
                default:
                    throw new UTApplicationException("File extension not recognized.");
            }
            return retval;
        }

        /// <summary>
        /// UT3 has no mod fallback, so the extract location is the extension's folder itself.
        /// </summary>
        public override string GetExtractLocation(string fileExt, string mod)
        {
            return GetFolder(fileExt, mod);
        }

        public string GetFolder(UT3GameFolders folder)
        {
            return GetFolder(folder, null);
        }

        public string GetFolder(UT3GameFolders folder, string mod)
        {
            return GetFolder(folder, mod, m_UT3Settings);
        }

        /// <summary>
        /// Every UT3 folder lookup ends here with the settings object's file path for that folder;
        /// settings must not be null.
        /// </summary>
        static string GetFolder(UT3GameFolders folder, string mod, UT3GameSettings settings)
        {
            return settings.GetFilePath(folder);
        }

        /// <summary>
        /// Guesses the extension of a cache file. A small file containing the text "class
        /// &lt;name&gt; extends " is script and gets ".u"; otherwise a cache name starting with 2
        /// to 5 letters or digits and a dash gets ".ut3", and anything else ".upk". A missing file
        /// returns null.
        /// </summary>
        public string DetermineCacheFileExtention(string filePath, string cacheName) 
        {
            string retval = null;
            if (!System.IO.File.Exists(filePath))
            {
                return retval;
            }
            System.Diagnostics.Trace.WriteLine("Determining cache extension for file " + System.IO.Path.GetFileName(filePath));
            // Unindent runs in the finally block, so the trace indentation stays balanced even if
            // reading throws.
            System.Diagnostics.Trace.Indent();
            try
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(filePath);
                // Only files from 1 byte to just under 10 KB are scanned; empty or larger files go
                // straight to the name test.
                if (fi.Length < 10 * 1024 && fi.Length > 0)
                {
                    DorriTia.Utilities.ByteMatch.BoyerMoore bmClass = new DorriTia.Utilities.ByteMatch.BoyerMoore(
                        DorriTia.Utilities.ByteUtilities.CharArrayToByteArray("class ".ToCharArray()));
                    // Includes the trailing space, so "extendsFoo" does not count as a match.
                    byte[] extendsToken = DorriTia.Utilities.ByteUtilities.CharArrayToByteArray("extends ".ToCharArray());
                    int read = 0, iIndex = 0, startIndex = 0, endIndex = 0;
                    int count = 0;

                    // A 1536-byte window: the first 512 bytes carry over from the previous pass so
                    // a match split across two reads is still found, and the rest takes new data.
                    byte[] byteRead = new byte[2 * 512 + 512];
                    using (System.IO.FileStream fs = new System.IO.FileStream(fi.FullName, System.IO.FileMode.Open,
                        System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                    {
                        // Runs until a match is found, a read returns fewer bytes than asked for,
                        // or 10 KB has been counted. A 3000-byte file takes 1536, then 1024, then
                        // 440 bytes, and the short third read ends the loop.
                        do
                        {
                            // The first read fills from offset 0 with up to 1536 bytes; later
                            // reads fill offsets 512 to 1535, right after the 512 bytes kept from
                            // the last pass.
                            if (read == 0)
                            {
                                startIndex = 0;
                                endIndex = byteRead.Length;
                            }
                            else
                            {
                                startIndex = 512;
                                endIndex = 2 * 512;
                            }

                            // Asks for endIndex bytes from startIndex, so the second and later
                            // reads use the 1024 bytes from offset 512 up to the end of the
                            // buffer.
                            if ((read = fs.Read(byteRead, startIndex, endIndex)) == 0)
                            {
                                break;
                            }
                            iIndex += read;
                            count += read;
                            // A short last read leaves bytes of the pass before in the window;
                            // they are cleared, not scanned again.
                            Array.Clear(byteRead, startIndex + read, endIndex - read);

                            // Applied to the whole window before matching, because the tokens are
                            // searched for in lowercase bytes.
                            DorriTia.Utilities.ByteUtilities.ForceLowerCase(ref byteRead,
                                new byte[] { (byte)'A', (byte)'C', (byte)'D', (byte)'E', (byte)'L', (byte)'N', (byte)'T', (byte)'X' });

                            foreach (int iResult in bmClass.BoyerMooreMatch(byteRead))
                            {
                                if (iResult < byteRead.Length)
                                {
                                    // Finds the space that ends the class name. For "class Foo
                                    // extends Bar" the pattern sits at 0, the search starts at 6,
                                    // and the space is at 9.
                                    iIndex = Array.IndexOf<byte>(byteRead, (byte)' ', iResult + bmClass.Pattern.Length);
                                    if (iIndex != -1)
                                    {
                                        int j = 0;
                                        // start matching at the white space char
                                        for (; j < extendsToken.Length; j++)
                                        {
                                            // Pre-increment steps past the space first. In the
                                            // example, bytes 10 to 17 must spell "extends " for j
                                            // to reach 8.
                                            iIndex++;
                                            if (iIndex >= byteRead.Length || byteRead[iIndex] != extendsToken[j])
                                            {
                                                break;
                                            }
                                        }
                                        // Every byte of "extends " matched in order, so the file
                                        // is treated as UnrealScript source.
                                        if (j >= extendsToken.Length)
                                        {
                                            retval = ".u";
                                            // Leaves only the match loop; the do-while then ends
                                            // because retval is set.
                                            break;
                                        }
                                    }
                                }
                            }
                            // Copies the last 512 bytes of the window to the front so the next
                            // pass can continue from them.
                            for (int i = 1024; i < byteRead.Length; i++)
                            {
                                byteRead[i - 1024] = byteRead[i];
                            }
                        } while (retval == null && read == endIndex && count < 10 * 1024);
                    }
                }
                if (retval == null)
                {
                    // The dash test recognises map names with a short prefix, for example
                    // "DM-Deck" gives ".ut3" while "MyPackage" gives ".upk"; cacheName must not be
                    // null.
                    System.Text.RegularExpressions.Regex rx = 
                        new System.Text.RegularExpressions.Regex("^[A-Za-z0-9]{2,5}-");
                    if (rx.IsMatch(cacheName))
                    {
                        retval = ".ut3";
                    }
                    else
                    {
                        retval = ".upk";
                    }
                }
                System.Diagnostics.Trace.WriteLine(string.Format("File extension is {0}",retval));
            }
            finally
            {
                System.Diagnostics.Trace.Unindent();
            }
            return retval;
        }

        string GetPathFromMacro(string path) 
        {
            return GetPathFromMacro(path, m_UT3Settings);
        }

        /// <summary>
        /// Expands a leading macro such as "$(UT3GameFolders.GameBin)" or "$(GameBin)" into the
        /// folder the settings give. "$(GameBin)/UT3.exe" becomes the GameBin path followed by
        /// "\UT3.exe". Paths that do not start with "$", or whose first segment names no folder,
        /// come back with only their slashes changed.
        /// </summary>
        static string GetPathFromMacro(string path, UT3GameSettings settings)
        {
            // Slashes are converted first so the split below sees every segment.
            string retval = path.Replace("/", "\\");
            if (retval.StartsWith("$"))
            {
                bool foundValue = false;
                string[] pieces = retval.Split('\\');
                string comparison;
                foreach (UT3GameFolders folder in Enum.GetValues(typeof(UT3GameFolders)))
                {
                    comparison = folder.ToString("g");
                    // Both macro spellings are compared without regard to case against each
                    // UT3GameFolders member name.
                    if (string.Equals(pieces[0], "$(UT3GameFolders." + comparison + ")", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(pieces[0], "$(" + comparison + ")", StringComparison.OrdinalIgnoreCase))
                    {
                        pieces[0] = GetFolder(folder, null, settings);
                        foundValue = !string.IsNullOrEmpty(pieces[0]);
                        if (foundValue)
                        {
                            break;
                        }
                        // A recognised macro that resolves to an empty path throws instead of
                        // producing a path with an empty first segment.
                        throw new UTApplicationException(string.Format("Could not decode macro path '{0}'.", path));
                    }
                }
                retval = string.Join("\\", pieces);
            }
            return retval;
        }

        /// <summary>
        /// Same rule as the base version, true when any identification file exists, but paths come
        /// from the settings. Without settings, macros are resolved against a new
        /// UT3GameSettings(true) and plain names are looked for under Directory\Binaries.
        /// </summary>
        public override bool IsValidGameFolder()
        {
            if (filesThatIDGame == null || filesThatIDGame.Length == 0)
            {
                throw new InvalidOperationException("File lookup list is invalid.");
            }
            bool retval = false;
            string checkFile;
            foreach (string s in filesThatIDGame)
            {
                if (s.StartsWith("$"))
                {
                    if (m_UT3Settings == null)
                    {
                        checkFile = GetPathFromMacro(s, new UT3GameSettings(true));
                    }
                    else
                    {
                        checkFile = GetPathFromMacro(s);
                    }
                }
                else
                {
                    if (m_UT3Settings == null)
                    {
                        checkFile = System.IO.Path.Combine(Directory, @"Binaries\" + s);
                    }
                    else
                    {
                        checkFile = System.IO.Path.Combine(GetFolder(UT3GameFolders.GameBin), s);
                    }
                }
                retval = System.IO.File.Exists(checkFile);
                if (retval)
                {
                    break;
                }
            }
            return retval;
        }

        /// <summary>
        /// Checks the per-user folder instead of the install folder. Both the shared static list
        /// and the settings must be present, and plain names are taken relative to the UserBase
        /// folder.
        /// </summary>
        public bool IsValidUserFolder()
        {

            if (userFilesThatIDGame == null || userFilesThatIDGame.Length == 0)
            {
                throw new InvalidOperationException("File lookup list is invalid.");
            }
            if (m_UT3Settings == null)
            {
                throw new UTApplicationException("Settings object must be set to use this method.");
            }
            bool retval = false;
            string checkFile;
            foreach (string s in userFilesThatIDGame)
            {
                if (s.StartsWith("$"))
                {
                    checkFile = GetPathFromMacro(s);
                }
                else
                {
                    checkFile = System.IO.Path.Combine(GetFolder(UT3GameFolders.UserBase), s);
                }
                retval = System.IO.File.Exists(checkFile);
                if (retval)
                {
                    break;
                }
            }
            return retval;
        }

    }

    /// <summary>
    /// UT3 game: identified by UT3.exe in the game binaries folder and UTGame.ini in the user
    /// config folder.
    /// </summary>
    public class UnrealTournament3Game : UnrealEngine3Game
    {
        private void SetGameInfo()
        {
            // The macros are expanded through the settings when IsValidGameFolder runs, so the
            // lists stay valid whatever paths the settings hold.
            filesThatIDGame = new string[] { "$(UT3GameFolders.GameBin)\\UT3.exe" };

            // Assigns the shared static list, so creating any instance of this type sets it for
            // the whole UT3 branch.
            userFilesThatIDGame = new string[] { "$(UT3GameFolders.UserConfig)\\UTGame.ini" };

            // No UCC commands are reported as supported for UT3.
            uccFlags = 0;
            gameName = "UT3";
        }

        public UnrealTournament3Game(UT3GameSettings ut3GameSettings)
            : base(ut3GameSettings)
        {
            SetGameInfo();
        }

        protected UnrealTournament3Game()
        {
            SetGameInfo();
        }

        /// <summary>
        /// Program Files folder followed by "Unreal Tournament 3"; the result depends on the
        /// machine's Program Files location.
        /// </summary>
        public override string DefaultGameDirectory
        {
            get
            {
                return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"Unreal Tournament 3");
            }
        }

        /// <summary>
        /// The Personal special folder (the user's documents) followed by "My Games\Unreal
        /// Tournament 3".
        /// </summary>
        public override string DefaultUserDirectory
        {
            get
            {
                return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"My Games\Unreal Tournament 3");
            }
        }

    }

    /// <summary>
    /// UT2004 game: recognised by either the full or demo executable in System, with an HKLM
    /// registry value for finding the install.
    /// </summary>
    public class UnrealTournament2004Game : UnrealEngine2Game
    {
        public override Type GameSettingType
        {
            get
            {
                return typeof(UTGameSettings);
            }
        }

        private void SetGameInfo()
        {
            // Either executable is enough, so demo installs are accepted too.
            filesThatIDGame = new string[] { @"System\UT2004.exe", @"System\ut2004demo.exe" };
            registryEntriesToCheck = new string[] { 
                "SOFTWARE\\Unreal Technology\\Installed Apps\\UT2004\\Folder" 
            };

            // Every command with a bit among the low sixteen counts as supported.
            uccFlags = 0xFFFF;
            gameName = "UT2004";
        }

        public UnrealTournament2004Game(string gameDirectory)
            : base(gameDirectory)
        {
            SetGameInfo();
        }

        protected UnrealTournament2004Game()
        {
            SetGameInfo();
        }

        public override string DefaultGameDirectory
        {
            get
            {
                return @"C:\UT2004";
            }
        }
    }

    /// <summary>
    /// UT2003 game, recognised like UT2004 but with its own executables and registry entry;
    /// uccFlags stays 0.
    /// </summary>
    public class UnrealTournament2003Game : UnrealEngine2Game
    {
        public override Type GameSettingType
        {
            get
            {
                return typeof(UTGameSettings);
            }
        }

        private void SetGameInfo()
        {
            filesThatIDGame = new string[] { @"System\UT2003.exe", @"System\ut2003demo.exe" };
            registryEntriesToCheck = new string[] { 
                "SOFTWARE\\Unreal Technology\\Installed Apps\\UT2003\\Folder" 
            };
            gameName = "UT2003";
        }

        public UnrealTournament2003Game(string gameDirectory)
            : base(gameDirectory)
        {
            SetGameInfo();
        }

        protected UnrealTournament2003Game()
        {
            SetGameInfo();
        }

        public override string DefaultGameDirectory
        {
            get
            {
                return @"C:\UT2003";
            }
        }
    }

    /// <summary>
    /// Original UT game, recognised by System\UnrealTournament.exe; it sets no registry entries and
    /// no UCC flags.
    /// </summary>
    public class UnrealTournamentGame : UnrealEngine1Game
    {
        public override Type GameSettingType
        {
            get
            {
                return typeof(UTGameSettings);
            }
        }

        private void SetGameInfo()
        {
            filesThatIDGame = new string[] { @"System\UnrealTournament.exe" };
            gameName = "UT";
        }

        public UnrealTournamentGame(string gameDirectory)
            : base(gameDirectory)
        {
            SetGameInfo();
        }

        protected UnrealTournamentGame()
        {
            SetGameInfo();
        }

        public override string DefaultGameDirectory
        {
            get
            {
                return "c:\\UnrealTournament";
            }
        }
    }


    /// <summary>
    /// Base error type; any message given to its constructors is shown with an "Internal Error: "
    /// prefix, while the parameterless constructor adds no prefix.
    /// </summary>
    public class UTApplicationException : Exception
    {
        public UTApplicationException()
        {
        }
        public UTApplicationException(string message)
            : base("Internal Error: " + message)
        {
        }
        public UTApplicationException(string message, Exception inner)
            : base("Internal Error: " + message, inner)
        {
        }
    }

    /// <summary>
    /// Thrown when a game directory is missing or outside the install directory. The default
    /// message reads "Internal Error: Directory does not exist."
    /// </summary>
    public class InvalidUnrealDirectoryException : UTApplicationException
    {
        public InvalidUnrealDirectoryException()
            : base("Directory does not exist.")
        {
        }
        public InvalidUnrealDirectoryException(string message)
            : base(message)
        {
        }
        public InvalidUnrealDirectoryException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Derives from InvalidOperationException, not UTApplicationException, so a catch for
    /// UTApplicationException does not catch it and its message gets no prefix.
    /// </summary>
    public class UTApplicationInvalidOperationException : InvalidOperationException
    {
        public UTApplicationInvalidOperationException()
        {
        }
        public UTApplicationInvalidOperationException(string message)
            : base(message)
        {
        }
        public UTApplicationInvalidOperationException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Thrown when a named mod subfolder does not exist. The default message reads "Internal Error:
    /// Mod Directory does not exist."
    /// </summary>
    public class InvalidUnrealModFolderException : UTApplicationException
    {
        public InvalidUnrealModFolderException()
            : base("Mod Directory does not exist.")
        {
        }
        public InvalidUnrealModFolderException(string message)
            : base(message)
        {
        }
        public InvalidUnrealModFolderException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Derives from NotSupportedException and sits outside the UTApplicationException family.
    /// </summary>
    public class UTApplicationNotSupportedException : NotSupportedException
    {
        public UTApplicationNotSupportedException()
            : base()
        {
        }
        public UTApplicationNotSupportedException(string message)
            : base(message)
        {
        }
        public UTApplicationNotSupportedException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    public class UTDuplicateGameException : UTApplicationException
    {
        /// <summary>
        /// The placeholder takes either "that name" or a quoted game name.
        /// </summary>
        private const string DEFAULT_MSG = "Game settings with {0} already exist.";

        public UTDuplicateGameException()
            : base(string.Format(DEFAULT_MSG, "that name"))
        {
        }
        public UTDuplicateGameException(Exception inner)
            : base(string.Format(DEFAULT_MSG, "that name"), inner)
        {
        }
        /// <summary>
        /// For "UT3" the message reads "Internal Error: Game settings with the name 'UT3' already
        /// exist."
        /// </summary>
        public UTDuplicateGameException(string gameName)
            : base(string.Format(DEFAULT_MSG, "the name '" + gameName + "'"))
        {
        }
        public UTDuplicateGameException(string gameName, Exception inner)
            : base(string.Format(DEFAULT_MSG, "the name '" + gameName + "'"), inner)
        {
        }
    }

}
