/*
 * Names the game-side and user-side folders, six under the game and nine under the user, each
 * given a display label through Description and an AdvancedSetting flag. Members have no explicit
 * values, so declaration order fixes them at 0 through 14.
 */
using DorriTia.Utilities;
using System.ComponentModel;

namespace DorriTia.Unreal
{
    public enum UT3GameFolders
    {
        /// <summary>
        /// GameBase and UserBase are the only members with AdvancedSetting(false); every other
        /// member has true.
        /// </summary>
        [Description("Game Folder"), CustomAttributes.AdvancedSetting(false)]
        GameBase,
        [Description("Game System Folder"), CustomAttributes.AdvancedSetting(true)]
        GameBin,
        [Description("Game Main Folder"), CustomAttributes.AdvancedSetting(true)]
        GameUTGame,
        [Description("Engine Config Folder"), CustomAttributes.AdvancedSetting(true)]
        GameEngineConfig,
        [Description("Game Config Folder"), CustomAttributes.AdvancedSetting(true)]
        GameUTGameConfig,
        [Description("Game Packages Folder"), CustomAttributes.AdvancedSetting(true)]
        GamePackages,
        /// <summary>
        /// Members from here on are the user side, starting at value 6.
        /// </summary>
        [Description("User Folder"), CustomAttributes.AdvancedSetting(false)]
        UserBase,
        [Description("User Game Folder"), CustomAttributes.AdvancedSetting(true)]
        UserUTGame,
        [Description("User Cache Folder"), CustomAttributes.AdvancedSetting(true)]
        UserCache,
        [Description("User Config Folder"), CustomAttributes.AdvancedSetting(true)]
        UserConfig,
        [Description("User Screenshots Folder"), CustomAttributes.AdvancedSetting(true)]
        UserScreenShot,
        [Description("User Packages Folder"), CustomAttributes.AdvancedSetting(true)]
        UserPackages,
        [Description("User Maps Folder"), CustomAttributes.AdvancedSetting(true)]
        UserCustomMaps,
        [Description("User Scripts Folder"), CustomAttributes.AdvancedSetting(true)]
        UserScript,
        [Description("User Localization Folder"), CustomAttributes.AdvancedSetting(true)]
        UserLocalizationINT
    }
}
