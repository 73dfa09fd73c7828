/*
 * Tests how the three game types recognise their folders and map folder kinds, file extensions and
 * mods to paths. Each EngineNChecks helper builds a game and reports validity, GameName and UCC
 * support as one space-separated string. The tests run these through FreshDomain.Run, so they work
 * in a new AppDomain apart from the games the test itself makes. The later asserts use games built
 * in the test's own domain over the same TempFolder, whose files change as the test goes on.
 */
using System;
using System.IO;
using DorriTia.Unreal;
using Xunit;

namespace DorriTia.Tests
{
    public class GameFolderTests
    {
        /// <summary>
        /// Checks the same game object before and after the exe is written; System must already
        /// exist, since WriteAllText makes no folders.
        /// </summary>
        private static string Engine1Checks(string folder)
        {
            UnrealTournamentGame game = new UnrealTournamentGame(folder);
            bool without = game.IsValidGameFolder();
            File.WriteAllText(Path.Combine(folder, @"System/UnrealTournament.exe"), "marker");
            return without + " " + game.IsValidGameFolder() + " " + game.GameName;
        }

        private static string Engine2Checks(string folder)
        {
            UnrealTournament2004Game game = new UnrealTournament2004Game(folder);
            return game.IsValidGameFolder() + " " + game.GameName + " " + game.IsUCCCommandSupported(UTUccCommand.make);
        }

        private static string Engine3Checks(string folder)
        {
            UT3GameSettings settings = new UT3GameSettings();
            // Only the user base gets a trailing backslash here;
            // EngineThreeFoldersComeFromItsSettings shows GetFilePath returns both bases without
            // one.
            settings.SetBaseDirectories(Path.Combine(folder, "Game"), Path.Combine(folder, "User") + "\\");
            UnrealTournament3Game game = new UnrealTournament3Game(settings);
            // Both checks are false before any file exists; the game becomes valid with
            // Game/Binaries/UT3.exe and the user folder with User/UTGame/Config/UTGame.ini.
            string before = game.IsValidGameFolder() + " " + game.IsValidUserFolder();
            Directory.CreateDirectory(Path.Combine(folder, @"Game/Binaries"));
            File.WriteAllText(Path.Combine(folder, @"Game/Binaries/UT3.exe"), "marker");
            Directory.CreateDirectory(Path.Combine(folder, @"User/UTGame/Config"));
            File.WriteAllText(Path.Combine(folder, @"User/UTGame/Config/UTGame.ini"), "[ini]");
            return before + " " + game.IsValidGameFolder() + " " + game.IsValidUserFolder() + " " + game.GameName + " " + game.IsUCCCommandSupported(UTUccCommand.make);
        }

        [Fact]
        public void DetectsGamesAndLaysOutTheirFolders()
        {
            using (TempFolder temp = new TempFolder())
            {
                // Engine 1: no mods.
                Directory.CreateDirectory(Path.Combine(temp.Path, "System"));
                // System exists but holds no exe yet, so the first check fails and the second
                // passes.
                Assert.Equal("False True UT", FreshDomain.Run(Engine1Checks, temp.Path));
                UnrealTournamentGame ut = new UnrealTournamentGame(temp.Path);
                Assert.Equal(Path.Combine(temp.Path, "Maps"), ut.GetFolder(UTGameFolders.Maps));
                // GetFolder accepts a folder kind or a file extension, and the .unr map extension
                // leads to the same Maps folder.
                Assert.Equal(Path.Combine(temp.Path, "Maps"), ut.GetFolder(".unr"));
                // Engine 1 has no mods, so asking for a mod's folder throws.
                Assert.Throws<UTApplicationInvalidOperationException>(() => ut.GetFolder(UTGameFolders.Maps, "MyMod"));

                // Engine 2: folders by extension, mods.
                temp.Write(@"System/UT2004.exe", "marker");
                // UT2004.exe makes the same folder a valid UT2004 game as well, one that supports
                // UCC make.
                Assert.Equal("True UT2004 True", FreshDomain.Run(Engine2Checks, temp.Path));
                UnrealTournament2004Game ut2004 = new UnrealTournament2004Game(temp.Path);
                // Extensions match with or without the dot and in any case: UT2, u and .int all
                // resolve, while txt throws as unknown.
                Assert.Equal(Path.Combine(temp.Path, "Maps"), ut2004.GetFolder("UT2"));
                Assert.Equal(Path.Combine(temp.Path, "System"), ut2004.GetFolder("u"));
                Assert.Equal(Path.Combine(temp.Path, "System"), ut2004.GetFolder(".int"));
                Assert.Throws<UTApplicationException>(() => ut2004.GetFolder("txt"));

                Directory.CreateDirectory(Path.Combine(temp.Path, @"MyMod/System"));
                Directory.CreateDirectory(Path.Combine(temp.Path, @"Plain/Other"));
                Directory.CreateDirectory(Path.Combine(temp.Path, @"Maps/System"));
                // Only MyMod counts: Plain has no System subfolder, and Maps is refused even
                // though it has one.
                Assert.True(ut2004.IsModFolder("MyMod"));
                Assert.False(ut2004.IsModFolder("Plain"));
                Assert.False(ut2004.IsModFolder("Maps"));
                Assert.Contains("MyMod", ut2004.ModFolders);
                Assert.DoesNotContain("Plain", ut2004.ModFolders);
                // GetExtractLocation sends code packages into the mod's System folder but maps to
                // the shared Maps folder, and a mod folder that doesn't exist throws.
                Assert.Equal(Path.Combine(temp.Path, @"MyMod/System"), ut2004.GetExtractLocation("u", "MyMod"));
                Assert.Equal(Path.Combine(temp.Path, "Maps"), ut2004.GetExtractLocation("ut2", "MyMod"));
                Assert.Throws<InvalidUnrealModFolderException>(() => ut2004.GetExtractLocation("u", "NoMod"));

                // A missing folder throws at construction, while a folder that only lacks the
                // marker exe just makes IsValidGameFolder false.
                Assert.Throws<InvalidUnrealDirectoryException>(() => new UnrealTournament2004Game(Path.Combine(temp.Path, "Missing")));

                // Each game type keeps its own identifying files, UCC commands and name.
                File.Delete(Path.Combine(temp.Path, @"System/UnrealTournament.exe"));
                Assert.False(ut.IsValidGameFolder());
                Assert.True(ut2004.IsValidGameFolder());
                // Name and make support for both games in one string: engine 1 gives UT False,
                // UT2004 gives UT2004 True.
                Assert.Equal("UT False UT2004 True", ut.GameName + " " + ut.IsUCCCommandSupported(UTUccCommand.make) + " " + ut2004.GameName + " " + ut2004.IsUCCCommandSupported(UTUccCommand.make));
            }
        }

        [Fact]
        public void EngineThreeFoldersComeFromItsSettings()
        {
            using (TempFolder temp = new TempFolder())
            {
                // The six words are validity before the files, validity after them, then the name
                // and make support from Engine3Checks.
                Assert.Equal("False False True True UT3 False", FreshDomain.Run(Engine3Checks, temp.Path));

                UT3GameSettings settings = new UT3GameSettings();
                string user = Path.Combine(temp.Path, "User") + "\\";
                // Both bases end in a backslash this time, and GetFilePath returns each without
                // it.
                settings.SetBaseDirectories(Path.Combine(temp.Path, "Game") + "\\", user);
                Assert.Equal(Path.Combine(temp.Path, "Game"), settings.GetFilePath(UT3GameFolders.GameBase));
                Assert.Equal(Path.Combine(temp.Path, "User"), settings.GetFilePath(UT3GameFolders.UserBase));

                UnrealTournament3Game game = new UnrealTournament3Game(settings);
                // UT3 folders all lie under the user base: upk in CookedPC, .u in its Script
                // subfolder, UT3 maps in CustomMaps, int in Localization\INT and the cache in
                // UTGame\Cache.
                Assert.Equal(Path.Combine(user, @"UTGame\Published\CookedPC"), game.GetFolder("upk"));
                Assert.Equal(Path.Combine(user, @"UTGame\Published\CookedPC\Script"), game.GetFolder(".u"));
                Assert.Equal(Path.Combine(user, @"UTGame\Published\CookedPC\CustomMaps"), game.GetFolder("UT3"));
                Assert.Equal(Path.Combine(user, @"UTGame\Published\CookedPC\Localization\INT"), game.GetExtractLocation("int"));
                Assert.Equal(Path.Combine(user, @"UTGame\Cache"), game.GetFolder(UTGameFolders.Cache));
                // An engine 2 extension throws as unknown, while the Maps folder kind throws
                // UTApplicationNotSupportedException instead.
                Assert.Throws<UTApplicationException>(() => game.GetFolder("ut2"));
                Assert.Throws<UTApplicationNotSupportedException>(() => game.GetFolder(UTGameFolders.Maps));
            }
        }

        [Fact]
        public void DeterminesEngineThreeCacheFileExtension()
        {
            using (TempFolder temp = new TempFolder())
            {
                UnrealTournament3Game game = new UnrealTournament3Game(new UT3GameSettings());
                // A class header with extends, in any keyword case, marks a script package; a bare
                // class Foo; does not.
                string script = temp.Write("script.bin", "\0\0Class Foo Extends Bar;\0");
                string other = temp.Write("other.bin", "\0\0class Foo;\0");
                // A header across the end of the first read window.
                byte[] edge = new byte[3000];
                // The 22-byte header spans offsets 1521 to 1542 of the 3000 bytes.
                System.Text.Encoding.ASCII.GetBytes("class Foo extends Bar;").CopyTo(edge, 1521);
                Assert.Equal(".u", game.DetermineCacheFileExtention(temp.Write("edge.bin", edge), "Pack"));
                Assert.Equal(".u", game.DetermineCacheFileExtention(script, "Pack"));
                // Without a header the package name decides: DM-Deck is expected as a .ut3 map,
                // Pack as a .upk package.
                Assert.Equal(".ut3", game.DetermineCacheFileExtention(other, "DM-Deck"));
                Assert.Equal(".upk", game.DetermineCacheFileExtention(other, "Pack"));
                // A missing file gives null rather than an exception.
                Assert.Null(game.DetermineCacheFileExtention(Path.Combine(temp.Path, "missing.bin"), "DM-Deck"));
            }
        }
    }
}
