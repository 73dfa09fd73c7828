/*
 * Tests UnrealTournamentClassCache over a temporary engine 1 game folder. MakeCache writes a
 * marker exe and two text packages under System, and each test then builds the cache and checks
 * class lists, meta classes, the saved XML, the text dump, refused input and declarations that
 * cross file read windows. WriteCache captures the text dump through a MemoryStream and splits it
 * into lines. Each test makes its own TempFolder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using DorriTia.Unreal;
using Xunit;

namespace DorriTia.Tests
{
    public class ClassCacheTests
    {
        private static UnrealTournamentClassCache MakeCache(TempFolder temp)
        {
            // With System/UnrealTournament.exe present the folder counts as a UT game;
            // GameFolderTests shows IsValidGameFolder is false without it.
            temp.Write(@"System/UnrealTournament.exe", "game marker");
            // Engine.u mixes keyword case, a tab and the expands keyword, so the parsing checked
            // below has to accept each of them; MyMod.u chains FasterMutator through FastMutator
            // up to Engine's Mutator.
            temp.Write(@"System/Engine.u", "class Actor extends Object;\nClass\tInfo Extends Actor;\nclass Mutator expands Info;\n");
            temp.Write(@"System/MyMod.u", "class FastMutator extends Mutator;\nclass FasterMutator extends FastMutator;\nclass ModData extends Object;\n");
            return new UnrealTournamentClassCache(new UnrealTournamentGame(temp.Path));
        }

        private static string[] WriteCache(UnrealTournamentClassCache cache)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                StreamWriter writer = new StreamWriter(memory);
                cache.WriteCache(writer);
                // StreamWriter buffers its text, so without Flush the memory could still be empty
                // when ToArray reads it.
                writer.Flush();
                // RemoveEmptyEntries drops the empty piece after the final newline, so lines[0] is
                // the first line written.
                return Encoding.UTF8.GetString(memory.ToArray()).Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        [Fact]
        public void BuildsCacheFromSystemPackages()
        {
            using (TempFolder temp = new TempFolder())
            {
                UnrealTournamentClassCache cache = MakeCache(temp);
                List<string> processed = new List<string>();
                // FilePreProcess is raised for each package file, so processed records what
                // BuildCache visited; only the two .u files are expected, not the exe.
                cache.FilePreProcess += delegate(object sender, UnrealTournamentClassCache.FileEventArgs e) { processed.Add(Path.GetFileName(e.FilePath)); };
                // The file does not exist yet; the asserts below show the loaded meta classes
                // still include Engine.Actor and Engine.Mutator.
                cache.LoadMetaClasses(Path.Combine(temp.Path, "MetaClasses.xml"));
                cache.BuildCache();

                Assert.Equal(new string[] { "Engine.u", "MyMod.u" }, processed.OrderBy(name => name));
                // GetClasses takes the package name in any case, so "mymod" finds the classes of
                // MyMod.u.
                Assert.Equal(new string[] { "FasterMutator", "FastMutator", "ModData" }, cache.GetClasses("mymod").OrderBy(name => name));
                // Engine.Actor and Engine.Mutator are both listed: the nearest ancestor wins.
                Assert.Equal("Engine.Mutator", cache.GetMetaClass("FasterMutator"));
                // Info's parent is Actor, so its meta class is Engine.Actor; ModData extends only
                // Object and gets null, as does a class the cache never read.
                Assert.Equal("Engine.Actor", cache.GetMetaClass("Info"));
                Assert.Null(cache.GetMetaClass("ModData"));
                Assert.Null(cache.GetMetaClass("Unknown"));

                string xmlFile = Path.Combine(temp.Path, "ClassCache.xml");
                cache.SaveCache(xmlFile);
                // SaveCache writes one class element per class with name, parentClass and package
                // attributes, and package keeps the file's own case, MyMod.
                XElement fast = XElement.Load(xmlFile).Elements("class").Single(c => (string)c.Attribute("name") == "FastMutator");
                Assert.Equal("Mutator", (string)fast.Attribute("parentClass"));
                Assert.Equal("MyMod", (string)fast.Attribute("package"));

                string[] lines = WriteCache(cache);
                // The dump opens with the root object, then writes each class as its ancestor
                // chain joined by " => ", root first.
                Assert.Equal("object", lines[0]);
                Assert.Contains("object => Actor => Info", lines);
                Assert.Contains("object => Actor => Info => Mutator => FastMutator => FasterMutator", lines);
            }
        }

        [Fact]
        public void RefusesFilesOutsideSystemAndAMissingSystemFolder()
        {
            using (TempFolder temp = new TempFolder())
            {
                UnrealTournamentClassCache cache = MakeCache(temp);
                // Other.u lies at the folder root, outside System, so ProcessFile throws and adds
                // nothing.
                string outside = temp.Write(@"Other.u", "class Outside extends Object;\n");
                Assert.Throws<UTApplicationInvalidOperationException>(() => cache.ProcessFile(outside));
                Assert.Empty(cache.GetClasses("Other"));

                // With System deleted, BuildCache has no package folder to scan and throws rather
                // than building an empty cache.
                Directory.Delete(Path.Combine(temp.Path, "System"), true);
                Assert.Throws<InvalidUnrealDirectoryException>(() => cache.BuildCache());
            }
        }

        [Fact]
        public void SavedMetaClassesLoadAgain()
        {
            using (TempFolder temp = new TempFolder())
            {
                UnrealTournamentClassCache cache = MakeCache(temp);
                string file = Path.Combine(temp.Path, "MetaClasses.xml");
                cache.LoadMetaClasses(file);
                cache.BuildCache();

                // A longer file is replaced whole, not written over.
                File.WriteAllText(file, new string('x', 5000));
                cache.SaveMetaClasses(file);

                // A second cache reads the saved file; any of the 5000 x's left after the XML
                // would make it invalid XML, so FastMutator resolving to Engine.Mutator shows the
                // file was replaced.
                UnrealTournamentClassCache loaded = MakeCache(temp);
                loaded.LoadMetaClasses(file);
                loaded.BuildCache();
                Assert.Equal("Engine.Mutator", loaded.GetMetaClass("FastMutator"));
                // The saved file also keeps meta classes beyond the two Engine ones.
                Assert.Contains("<string>UWindow.UWindowLookAndFeel</string>", File.ReadAllText(file));
            }
        }

        [Fact]
        public void FindsEachDeclarationOnceAcrossReadWindows()
        {
            using (TempFolder temp = new TempFolder())
            {
                UnrealTournamentClassCache cache = MakeCache(temp);
                // Across file offset 1526, where the first read once stopped short.
                temp.Write(@"System/Straddle.u", Package(1514, "class Straddle extends Actor;"));
                // Within the 512 bytes carried from one read window to the next.
                temp.Write(@"System/Overlap.u", Package(1100, "class Overlap extends Actor;"));
                // The last read is short: bytes of the read before it must not extend its declaration.
                byte[] tail = new byte[1636];
                // Tail is 1636 bytes: Extra; lies at 612 to 617, and the 24 declaration bytes fill
                // 1612 to 1635, ending on the file's last byte with no semicolon.
                Encoding.ASCII.GetBytes("Extra;").CopyTo(tail, 612);
                Encoding.ASCII.GetBytes("class Tail extends Actor").CopyTo(tail, 1612);
                temp.Write(@"System/Tail.u", tail);
                cache.BuildCache();

                // Straddle must be found exactly once, and under its own package.
                Assert.Equal(new string[] { "Straddle" }, cache.GetClasses("Straddle"));
                // The Overlap chain is written once, not once for each read window that held it.
                Assert.Single(WriteCache(cache), line => line == "object => Actor => Overlap");
                // ActorExtra would mean the unterminated Tail declaration had been joined to the
                // Extra; bytes read earlier.
                Assert.DoesNotContain("ActorExtra", cache.GetClasses());
            }
        }

        /// <summary>
        /// Zero-filled package of offset + declaration length + 3000 bytes with the declaration at
        /// offset; Package(1514, "class Straddle extends Actor;") puts its 29 bytes at 1514 to 1542
        /// of a 4543-byte file.
        /// </summary>
        private static byte[] Package(int offset, string declaration)
        {
            byte[] bytes = new byte[offset + declaration.Length + 3000];
            Encoding.ASCII.GetBytes(declaration).CopyTo(bytes, offset);
            return bytes;
        }
    }
}
