/*
 * Keeps named game settings in a dictionary keyed case-insensitively, plus the name of the current
 * game. The parameterless and bool constructors seed a built-in "UT3" entry and make it current,
 * and Remove refuses to drop it. New entries are created by reflection from a settings type, and
 * Merge adds any games from a UI list that are missing here. Clone and GetUIGameList build
 * separate objects from the same entries.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using DorriTia.Collections;

namespace DorriTia.Unreal
{
    [Serializable]
    public class UTGameList
    {
        public UTGameList()
            : this(false)
        {
        }

        public UTGameList(bool loadDefaultUT3Folders)
        {
            // The field initializer has already created the case-insensitive dictionary by the
            // time this runs.
            m_Games.Add("UT3", new UT3GameSettings(loadDefaultUT3Folders));
            m_CurrentGame = "UT3";
        }

        public UTGameList(UTGameList source)
        {
            // Replaces the initializer's dictionary with a new one holding source's entries under
            // the same comparer, so later adds or removes on either list leave the other's keys
            // alone.
            m_Games = new SerializableDictionary<string, UTGameSettings>(source.m_Games, StringComparer.OrdinalIgnoreCase);
            m_CurrentGame = source.m_CurrentGame;
        }

        [XmlElement("Games")]
        public SerializableDictionary<string, UTGameSettings> m_Games = new SerializableDictionary<string, UTGameSettings>(StringComparer.OrdinalIgnoreCase);

        [XmlAttribute("Version")]
        public int Version
        {
            // Always 1; the empty setter lets XmlSerializer write and read the attribute without
            // changing the value.
            get { return 1; }
            set { }
        }

        public int Count
        {
            get { return m_Games.Count; }
        }

        private string m_CurrentGame;

        [XmlElement("CurrentGame")]
        public string CurrentGame
        {
            get { return m_CurrentGame; }
            set
            {
                // The lookup ignores case, but the name is stored as passed, so "ut3" is kept as
                // "ut3".
                if (m_Games.ContainsKey(value))
                {
                    m_CurrentGame = value;
                }
                else
                {
                    throw new UTApplicationInvalidOperationException(String.Format("Could not set current game to '{0}' because that game does not exist in the collection!", value));
                }
            }
        }

        public UTGameSettings CurrentGameSettings
        {
            // Goes through the indexer, so a null current name gives null and a missing one
            // throws.
            get { return this[m_CurrentGame]; }
        }

        public UTGameSettings Add(string gameName)
        {
            return Add(gameName, typeof(UT3GameSettings));
        }

        public UTGameSettings Add(string gameName, Type utGameSettingsType)
        {
            if (gameName == null)
            {
                throw new ArgumentNullException("gameName");
            }

            if (utGameSettingsType == null)
            {
                throw new ArgumentNullException("utGameSettingsType");
            }

            if (gameName.Length == 0)
            {
                throw new ArgumentException("gameName cannot be blank.");
            }

            // Abstract types, and UTGameSettings itself, pass this check; Activator.CreateInstance
            // then throws for them, as it does for a type with no public parameterless
            // constructor.
            if (!typeof(UTGameSettings).IsAssignableFrom(utGameSettingsType))
            {
                throw new ArgumentException("Invalid settings type; must be a subclass of UTGameSettings.");
            }

            if (m_Games.ContainsKey(gameName))
            {
                throw new UTDuplicateGameException(gameName);
            }
            else
            {
                UTGameSettings utGame = (UTGameSettings)Activator.CreateInstance(utGameSettingsType);
                m_Games.Add(gameName, utGame);
                return utGame;
            }           
        }

        public void Remove(string gameName)
        {
            if (!m_Games.ContainsKey(gameName))
            {
                throw new UTApplicationInvalidOperationException(String.Format("Could not remove game '{0}' because it does not exist in the collection!", gameName));
            }
            else
            {
                // Compared ignoring case, so "ut3" is refused as well.
                if (!String.Equals(gameName, "UT3", StringComparison.OrdinalIgnoreCase))
                {
                    m_Games.Remove(gameName);
                }
                else
                {
                    throw new UTApplicationInvalidOperationException("Cannot remove built in game 'UT3'");
                }
            }
        }

        public bool Contains(string gameName)
        {
            return (this.m_Games.ContainsKey(gameName));
        }

        public void Merge(UTUIGameList gameList)
        {
            foreach (UTUIGameItem item in gameList)
            {
                // Names already present keep their existing settings; the UI item's type is used
                // only for new names, and Add's checks may throw partway through the loop.
                if (!m_Games.ContainsKey(item._GameName))
                {
                    Add(item._GameName, item.SettingsType);
                }
            }
        }

        public string[] Games
        {
            get
            {
                // A snapshot copy; changing the array does not change the list.
                string[] games = new string[m_Games.Keys.Count];
                m_Games.Keys.CopyTo(games, 0);
                return games;
            }
        }

        /// <summary>
        /// This is a helper function used to access the UTGameSettings for the
        /// specified game.
        /// </summary>
        public UTGameSettings this[string gameName]
        {
            get 
            {
                // Null returns null instead of throwing, unlike an unknown name.
                if (gameName == null)
                {
                    return null;
                }
                else
                {
                    if (!m_Games.ContainsKey(gameName))
                    {
                        throw new UTApplicationInvalidOperationException(String.Format("Game list does not contain game '{0}'.", gameName));
                    }
                    else
                    {
                        return m_Games[gameName]; 
                    }
                }
            }
        }

        public UTGameList Clone()
        {
            return new UTGameList(this);
        }

        public UTUIGameList GetUIGameList()
        {
            UTUIGameList list = new UTUIGameList();

            foreach (KeyValuePair<string, UTGameSettings> item in m_Games)
            {
                // One UI item per entry, in the dictionary's enumeration order.
                list.Add(new UTUIGameItem(item.Key, item.Value));
            }

            return list;
        }
    }
}
