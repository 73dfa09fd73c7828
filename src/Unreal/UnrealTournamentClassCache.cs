/*
 * Builds an in-memory tree of class declarations by scanning the *.u files in a game's System
 * folder, and answers name, package and metaclass queries from it. BuildCache hands each file to
 * ProcessFile, which raises FilePreProcess, finds declarations of a class extending or expanding a
 * parent in the raw bytes, and passes each to AddClass with the file's base name as package. All
 * nodes share one case-insensitive nodeLookup dictionary rooted at an "object" node, and each node
 * is a WinForms TreeNode, so parentage is tree membership. GetMetaClass climbs that parentage
 * against a list LoadMetaClasses must fill first; SaveCache writes XML and WriteCache writes " =>
 * " joined paths.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using DorriTia.Utilities;
using System.Runtime.CompilerServices;

namespace DorriTia.Unreal
{
    /// <summary>
    /// Nodes accumulate across BuildCache and ProcessFile calls, since nothing clears nodeLookup;
    /// only the event accessors take a lock.
    /// </summary>
    public class UnrealTournamentClassCache
    {
        /// <summary>
        /// Supplies the System folder for ValidFile and BuildCache; its runtime type decides
        /// whether LoadMetaClasses appends the built-in list.
        /// </summary>
        private UnrealEngineGame game;
        /// <summary>
        /// Root of the tree, created with no package, so its FullClassName is ".object"; WriteCache
        /// starts only from here.
        /// </summary>
        private CacheTreeNode objectNode;
        /// <summary>
        /// Every node keyed by class name ignoring case, so "Actor" and "actor" share one node.
        /// Parents referenced before their own declaration also live here, with a null package.
        /// </summary>
        private Dictionary<string, CacheTreeNode> nodeLookup = new Dictionary<string, CacheTreeNode>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Fully qualified Package.Class names, matched ignoring case in GetMetaClass; empty until
        /// LoadMetaClasses runs.
        /// </summary>
        private List<string> metaClasses = new List<string>();
        /// <summary>
        /// Never reassigned in this class, so CacheMode always reports Binary.
        /// </summary>
        private CacheModeType cacheMode = CacheModeType.Binary;

        /// <summary>
        /// True only when the System folder path is set, the file exists and its path text begins
        /// with that folder path, compared ordinally ignoring case.
        /// </summary>
        private bool ValidFile(string filePath)
        {
            string path = game.GetFolder(UTGameFolders.System);
            return (!string.IsNullOrEmpty(path) && System.IO.File.Exists(filePath) &&
                    filePath.StartsWith(path, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Seeding the lookup with the root means declarations extending Object, in any casing,
        /// attach under objectNode instead of creating a new parent.
        /// </summary>
        public UnrealTournamentClassCache(UnrealEngineGame game)
        {
            this.game = game;
            objectNode = new CacheTreeNode("object");
            this.nodeLookup.Add("object", objectNode);
        }

        public CacheModeType CacheMode { get { return this.cacheMode; } }

        /// <summary>
        /// Writes metaClasses as an XML-serialized List&lt;string&gt;, creating or overwriting the
        /// file; it returns true or throws, never false.
        /// </summary>
        public bool SaveMetaClasses(string filePath)
        {
            using (System.IO.FileStream stream = System.IO.File.Create(filePath))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(List<string>));
                serializer.Serialize(stream, this.metaClasses);
                stream.Close();
            }

            return true;
        }

        /// <summary>
        /// Replaces the list: it is cleared first, so a missing file leaves it empty apart from
        /// built-in entries. A file that is not a serialized List&lt;string&gt; makes Deserialize
        /// throw; otherwise the result is always true.
        /// </summary>
        public bool LoadMetaClasses(string filePath)
        {
            this.metaClasses.Clear();
            if (System.IO.File.Exists(filePath))
            {
                using (System.IO.FileStream stream = System.IO.File.OpenRead(filePath))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(List<string>));
                    this.metaClasses.AddRange((List<string>)serializer.Deserialize(stream));
                    stream.Close();
                }
            }
            //this is needed because there are some classes that do not inherit from none,
            //but are treated as metaclasses.
            if (game is UnrealEngine1Game)
            {
                // These are appended after the file's entries on every load. Casing differs
                // between entries such as BotPack and Botpack, which GetMetaClass ignores.
                this.metaClasses.Add("Botpack.ASMapList");
                this.metaClasses.Add("BotPack.Bot");
                this.metaClasses.Add("Botpack.CTFMapList");
                this.metaClasses.Add("Botpack.DOMMapList");
                this.metaClasses.Add("Botpack.TDKMapList");
                this.metaClasses.Add("Botpack.TDMmaplist");
                this.metaClasses.Add("Botpack.TournamentGameInfo");
                this.metaClasses.Add("Botpack.TournamentPlayer");
                this.metaClasses.Add("Botpack.TournamentWeapon");
                this.metaClasses.Add("BotPack.VoiceBoss");
                this.metaClasses.Add("BotPack.VoiceFemale");
                this.metaClasses.Add("BotPack.VoiceMale");
                this.metaClasses.Add("Core.Commandlet");
                this.metaClasses.Add("Engine.Actor");
                this.metaClasses.Add("Engine.AudioSubsystem");
                this.metaClasses.Add("Engine.Console");
                this.metaClasses.Add("Engine.GameInfo");
                this.metaClasses.Add("Engine.Mutator");
                this.metaClasses.Add("Engine.NetDriver");
                this.metaClasses.Add("Engine.RenderDevice");
                this.metaClasses.Add("Engine.Weapon");
                this.metaClasses.Add("RocketArena.ArenaGame");
                this.metaClasses.Add("RocketArena.RAMapList");
                this.metaClasses.Add("RocketArena.RAVoice");
                this.metaClasses.Add("RocketArena.RAVoice");
                this.metaClasses.Add("UMenu.UMenuModMenuItem");
                this.metaClasses.Add("UnrealShare.Bots");
                this.metaClasses.Add("UnrealShare.SinglePlayer");
                this.metaClasses.Add("UnrealShare.UnrealiPlayer");
                this.metaClasses.Add("UTBrowser.UTBrowserServerListWindow");
                this.metaClasses.Add("UTMenu.UTExtraKeyBindings");
                this.metaClasses.Add("UWindow.UWindowLookAndFeel");
            }

            return true;
        }

        /// <summary>
        /// All names, with no package filter.
        /// </summary>
        public List<string> GetClasses()
        {
            return this.GetClasses(null);
        }
        
        /// <summary>
        /// A null or empty package returns every key, including the root and parent-only nodes that
        /// have no package yet; otherwise only classes whose package equals it ignoring case. Order
        /// follows dictionary enumeration and is not sorted.
        /// </summary>
        public List<string> GetClasses(string package)
        {
            List<string> classes = new List<string>();
            foreach (KeyValuePair<string, CacheTreeNode> nodeEntry in this.nodeLookup)
            {
                if (string.IsNullOrEmpty(package) ||
                    string.Equals(package, nodeEntry.Value.PackageName, StringComparison.OrdinalIgnoreCase))
                {
                    classes.Add(nodeEntry.Key);
                }
            }
            classes.TrimExcess();
            return classes;
        }

        /// <summary>
        /// Returns null when className is unknown or no node from it up to the root has a
        /// FullClassName in metaClasses. The class itself is tested first, then each ancestor, and
        /// the list's own spelling is returned.
        /// </summary>
        public string GetMetaClass(string className)
        {
            string metaClass = null;

            CacheTreeNode curNode = null;
            if (this.nodeLookup.TryGetValue(className, out curNode))
            {
                // Example: MyBot in MyPkg.u extending Bot in BotPack.u, with the built-in list
                // loaded: "MyPkg.MyBot" matches nothing, the parent's "BotPack.Bot" matches, so
                // "BotPack.Bot" is returned. Package-less nodes test as ".Name" and never match a
                // qualified entry.
                while (metaClass == null && curNode != null)
                {
                    foreach (string mc in this.metaClasses)
                    {
                        if (string.Equals(mc, curNode.FullClassName, StringComparison.OrdinalIgnoreCase))
                        {
                            metaClass = mc;
                            break;
                        }
                    }

                    // A node with no parent, such as the root, yields null and ends the climb.
                    curNode = curNode.Parent;
                }
            }

            return metaClass;
        }

        /// <summary>
        /// Registers a name under its parent, creating either node on first sight. Later
        /// declarations of an existing name change neither package nor parent, so repeated calls,
        /// as from overlapping scan windows, leave the tree as it was.
        /// </summary>
        private void AddClass(string name, string parent, string fileName)
        {
            CacheTreeNode classNode, parentNode;
            if (this.nodeLookup.TryGetValue(name, out classNode))
            {
                // Only fills a package left null by an earlier parent-only reference; a second
                // file declaring the same name does not overwrite it.
                if (classNode.PackageName == null)
                {
                    classNode.PackageName = fileName;
                }
            }
            else
            {
                classNode = new CacheTreeNode(name, fileName);
                this.nodeLookup.Add(name, classNode);
            }

            if (!this.nodeLookup.TryGetValue(parent, out parentNode))
            {
                // A parent not yet declared gets a package-less placeholder that its later
                // declaration completes; until its chain reaches "object" its subtree hangs
                // outside the root.
                parentNode = new CacheTreeNode(parent);
                this.nodeLookup.Add(parent, parentNode);
            }

            // The first declaration keeps the node's place, as it keeps the package.
            if (classNode.Parent == null)
            {
                // Adding to the collection sets classNode.Parent, which GetMetaClass, SaveCache
                // and WriteCache all read.
                parentNode.Nodes.Add(classNode);
            }
        }

        /// <summary>
        /// Writes one class element per lookup entry inside a cache root, overwriting the file,
        /// with parentClass and package omitted when unknown. Example: Actor extending Object,
        /// found in Engine.u, gives name="Actor" parentClass="object" package="Engine". Returns
        /// true or throws.
        /// </summary>
        public bool SaveCache(string filePath)
        {
            using (System.IO.StreamWriter file = new System.IO.StreamWriter(filePath, false))
            {
                using (System.Xml.XmlTextWriter xmlFile = new System.Xml.XmlTextWriter(file))
                {
                    xmlFile.Formatting = System.Xml.Formatting.Indented;
                    xmlFile.Indentation = 3;
                    xmlFile.IndentChar = ' ';

                    xmlFile.WriteStartElement("cache");

                    foreach (KeyValuePair<string, CacheTreeNode> nodeEntry in this.nodeLookup)
                    {
                        // Entries with an empty key are left out; ProcessFile itself never adds
                        // one, since it requires both names to be non-empty.
                        if (!string.IsNullOrEmpty(nodeEntry.Key))
                        {
                            xmlFile.WriteStartElement("class");
                            xmlFile.WriteAttributeString("name", nodeEntry.Value.ClassName);
                            if (nodeEntry.Value.Parent != null)
                            {
                                xmlFile.WriteAttributeString("parentClass", nodeEntry.Value.Parent.ClassName);
                            }
                            if (nodeEntry.Value.PackageName != null)
                            {
                                xmlFile.WriteAttributeString("package", nodeEntry.Value.PackageName);
                            }
                            xmlFile.WriteEndElement();
                        }
                    }

                    xmlFile.WriteEndElement();
                }
            }
            return true;
        }

        /// <summary>
        /// Writes one line per node reachable from objectNode, each parent before its children, as
        /// FullPath text such as "object =&gt; Actor =&gt; Pawn". TreeNode.FullPath needs the node
        /// to belong to a TreeView, so the root is placed in a new one whose PathSeparator sets the
        /// joins. Nodes whose chain never reaches Object are not written.
        /// </summary>
        public void WriteCache(System.IO.StreamWriter stream)
        {
            TreeView treeView = new TreeView();
            treeView.PathSeparator = " => ";
            treeView.Nodes.Add(objectNode);
            if (!this.WriteCache(stream, objectNode))
            {
                throw new UTApplicationException("could not build cache.");
            }
        }

        /// <summary>
        /// Pre-order recursion: the node's own line first, then each child's subtree; it stops at
        /// the first child that reports failure and passes that result up.
        /// </summary>
        private bool WriteCache(System.IO.StreamWriter stream, TreeNode node)
        {
            bool success = true;
            stream.WriteLine(node.FullPath);

            foreach (TreeNode childNode in node.Nodes)
            {
                success = success && this.WriteCache(stream, childNode);
                if (!success) { break; }
            }

            return success;
        }

        /// <summary>
        /// Scans only the *.u files directly in the System folder, not subfolders. A null or
        /// missing path makes Directory.Exists false and throws InvalidUnrealDirectoryException.
        /// Existing nodes are kept, so a second run over unchanged files leaves the tree as it was.
        /// </summary>
        public void BuildCache()
        {
            //NOTE: cache building is done from the System folder.

            string path = game.GetFolder(UTGameFolders.System);

            if (System.IO.Directory.Exists(path))
            {
                string[] filePaths = System.IO.Directory.GetFiles(path, "*.u");
                foreach (string filePath in filePaths)
                {
                    this.ProcessFile(filePath);
                }
            }
            else
            {
                throw new InvalidUnrealDirectoryException("Could not find UT system folder.");
            }
        }

        /// <summary>
        /// Carries the full path given to ProcessFile, raised before the file is opened.
        /// </summary>
        public class FileEventArgs : EventArgs
        {
            string fullFilePath;
            public string FilePath
            {
                get
                {
                    return this.fullFilePath;
                }
            }

            public FileEventArgs(string fullFilePath)
            {
                this.fullFilePath = fullFilePath;
            }
        }

        /// <summary>
        /// Handler signature for FilePreProcess.
        /// </summary>
        public delegate void FilePreProcessHandler(object sender, FileEventArgs e);

        /// <summary>
        /// Backing delegate for FilePreProcess; the public accessors lock the instance while adding
        /// or removing handlers.
        /// </summary>
        private event FilePreProcessHandler m_OnFilePreProcess = null;
        public event FilePreProcessHandler FilePreProcess
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_OnFilePreProcess += value;
                
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_OnFilePreProcess -= value;
                
            }
        }

        /// <summary>
        /// Calls subscribers synchronously on the caller's thread; an exception from a handler
        /// leaves ProcessFile before any reading.
        /// </summary>
        protected virtual void OnFilePreProcess(FileEventArgs e)
        {
            if (this.m_OnFilePreProcess != null)
            {
                this.m_OnFilePreProcess(this, e);
            }
        }

        /// <summary>
        /// Reads the file in overlapping windows and, in each, tries a parse at the window start
        /// and after every marker byte, accepting the class token, a name of letters, digits and
        /// underscores, extends or expands, then a parent name. Files failing ValidFile throw
        /// UTApplicationInvalidOperationException before the event is raised.
        /// </summary>
        public void ProcessFile(string filePath)
        {
            //NOTE: We only need to process files in the system folder of a UT game,
            //      and the class hierarchy is arranged so that selected subclasses are
            //      defined before all of their subclasses, so we should be able to
            //      start parsing at the beginning instead of the end of a script.
            //      Note that selected subclasses will be arranged by package and not
            //      necessairly be in the order that they are declared in their package,
            //      but it should still be all right.

            if (!this.ValidFile(filePath))
            {
                throw new UTApplicationInvalidOperationException("File is not in the UT system folder!");
            }

            this.OnFilePreProcess(new FileEventArgs(filePath));

            // Byte forms of the three keywords, each ending in a space, matched against lineBuf
            // only.
            byte[] startToken = ByteUtilities.CharArrayToByteArray("class ".ToCharArray());
            byte[] extendsToken = ByteUtilities.CharArrayToByteArray("extends ".ToCharArray());
            byte[] expandsToken = ByteUtilities.CharArrayToByteArray("expands ".ToCharArray());

            // Bytes that EatMatchingBytes passes over before a candidate class token.
            byte[] spaceBytes = new byte[] { 0x09, 0x20, 0x00, 0x0D, 0x0A };
            // The upper-case side lists exactly the letters of class, extends and expands plus a
            // tab, paired by position with lower-case letters and a space; it is applied to
            // lineBuf only, so names are later copied from buffer with their own case.
            byte[] toUpperBytes = ByteUtilities.CharArrayToByteArray("ACDELNPSTX\t".ToCharArray());
            byte[] toLowerBytes = ByteUtilities.CharArrayToByteArray("acdelnpstx ".ToCharArray());

            // Built once per file for the class token; its matches decide where parse attempts
            // begin.
            ByteMatch.BoyerMoore bm = new ByteMatch.BoyerMoore(startToken);

            // Both hold one 1536-byte window; lineBuf is the rewritten copy that parsing reads,
            // buffer keeps the bytes as read at the same offsets.
            byte[] lineBuf = new byte[1536];
            byte[] buffer = new byte[1536];
            int pos = 0;
            int readIn = 0;
            // Used only to tell the first read from later ones.
            long totalBytesRead = 0;

            int readOffset, readLen;

            using (System.IO.FileStream file = new System.IO.FileStream(filePath,
                System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
            {
                do
                {
                    // The first read fills the whole window; later reads put 1024 new bytes after
                    // the 512 carried over from the previous window's end. For a 3000-byte file
                    // the reads return 1536, 1024 and 440 bytes, and the short last read ends the
                    // loop after that window is scanned.
                    if (totalBytesRead == 0)
                    {
                        readOffset = 0;
                        readLen = 1536;
                    }
                    else
                    {
                        // The 512-byte overlap lets a declaration skipped by the length checks at
                        // a window's end be parsed whole in the next window if it fits there;
                        // declarations inside the overlap are parsed twice, which AddClass
                        // tolerates.
                        readOffset = 512;
                        readLen = 1024;
                    }

                    readIn = file.Read(buffer, readOffset, readLen);
                    // An empty read at end of file stops before scanning; the previous window
                    // already covered the carried bytes.
                    if (readIn == 0) { break; }
                    // A short last read leaves bytes of the read before behind it; they are cleared,
                    // not scanned again.
                    Array.Clear(buffer, readOffset + readIn, readLen - readIn);
                    totalBytesRead += readIn;
                    //copy everything into a line buffer and use that instead.
                    Array.Copy(buffer, lineBuf, lineBuf.Length);
                    // Only the copy is rewritten; buffer must stay as read because names are taken
                    // from it at lineBuf's offsets.
                    ByteUtilities.ReplaceBytes(ref lineBuf, toUpperBytes, toLowerBytes);

                    // The byte before each class-token match is overwritten with 0x0A so the loop
                    // below can find it. A match at offset 0 has no byte before it and is covered
                    // by the pass that starts at 0. IndexOf also stops at 0x0A bytes already in
                    // the data, each giving an extra attempt.
                    foreach (int ch in bm.BoyerMooreMatch(lineBuf))
                    {
                        //mark each initial space for parsing for processed classes.
                        if (ch > 0) { lineBuf[ch - 1] = 0x0A; }
                    }

                    pos = 0;

                    // Sentinel -2 makes the first pass start at offset 0 without a search; each
                    // later pass starts just after the next 0x0A beyond the previous one, and the
                    // loop ends when none is left.
                    for (int start = -2; start != -1; )
                    {
                        if (start == -2)
                        {
                            start = 0;
                        }
                        else
                        {
                            start = Array.IndexOf<byte>(lineBuf, 0x0A, start + 1);
                            if (start == -1) { break; } //no more markers for initial spaces.
                            pos = start + 1;
                        }

                        // A marker in the last byte leaves nothing to parse.
                        if (pos >= lineBuf.Length) { continue; }

                        ByteUtilities.EatMatchingBytes(lineBuf, ref pos, spaceBytes);

                        // Requires room for the token and at least one more byte; a declaration
                        // cut off here depends on the next window's overlap.
                        if ((pos + startToken.Length) >= lineBuf.Length) { continue; }

                        //ensure there is a 'class' declaration

                        if (!ByteUtilities.MatchBytes(lineBuf, pos, startToken)) { continue; }

                        pos += startToken.Length;
                        ByteUtilities.EatWhiteSpace(lineBuf, ref pos, true);

                        // matchLen stays 0 unless a terminating byte is found, so a name that runs
                        // to the window end or hits a disallowed byte is dropped.
                        int matchLen = 0;
                        int matchStart = pos;

                        //read rest of class/package name
                        for (; pos < lineBuf.Length; ++pos)
                        {
                            // Only CheckWhiteSpace ends a class name; any byte outside letters,
                            // digits and underscore abandons this attempt.
                            if (ByteUtilities.CheckWhiteSpace(lineBuf, pos, 1, true))
                            {
                                matchLen = pos - matchStart;
                                break;
                            }
                            else if ((lineBuf[pos] < 0x41 || lineBuf[pos] > 0x5a) &&		//A-Z
                                     (lineBuf[pos] < 0x61 || lineBuf[pos] > 0x7a) &&		//a-z
                                     (lineBuf[pos] < 0x30 || lineBuf[pos] > 0x39) &&		//0-9
                                    lineBuf[pos] != 0x5f)									//_
                            {
                                //invalid character;  skip to next line.
                                break;
                            }
                        }

                        if (matchLen <= 0) { continue; }

                        StringBuilder parentClass = new StringBuilder(64);
                        StringBuilder className = new StringBuilder(matchLen);

                        for (int i = 0; i < matchLen; i++)
                        {
                            // Characters come from buffer, not lineBuf, to keep the script's own
                            // casing; each byte becomes one char.
                            className.Append((char)buffer[matchStart + i]);
                        }

                        ByteUtilities.EatWhiteSpace(lineBuf, ref pos, true);
                        // Same room check for the longer tokens; extends and expands are both
                        // eight bytes.
                        if ((pos + extendsToken.Length) >= lineBuf.Length) { continue; }

                        // Either keyword is accepted; anything else abandons the attempt without
                        // adding the class.
                        if (ByteUtilities.MatchBytes(lineBuf, pos, extendsToken))
                        {
                            pos += extendsToken.Length;
                        }
                        else if (ByteUtilities.MatchBytes(lineBuf, pos, expandsToken))
                        {
                            pos += expandsToken.Length;
                        }
                        else
                        {
                            continue;
                        }

                        ByteUtilities.EatWhiteSpace(lineBuf, ref pos, true);

                        matchLen = 0;
                        matchStart = pos;

                        //read rest of parent class/package name
                        for (; pos < lineBuf.Length; ++pos)
                        {
                            // Unlike the class name, the parent name may also end at byte 0x3B
                            // with nothing between them.
                            if (ByteUtilities.CheckWhiteSpace(lineBuf, pos, 1, true) ||
                                lineBuf[pos] == 0x3B)
                            {
                                matchLen = pos - matchStart;
                                break;
                            }
                            else if ((lineBuf[pos] < 0x41 || lineBuf[pos] > 0x5a) &&		//A-Z
                                     (lineBuf[pos] < 0x61 || lineBuf[pos] > 0x7a) &&		//a-z
                                     (lineBuf[pos] < 0x30 || lineBuf[pos] > 0x39) &&		//0-9
                                    lineBuf[pos] != 0x5f)									//_
                            {
                                //invalid character;  skip to next line.
                                break;
                            }
                        }

                        if (matchLen <= 0) { continue; }

                        for (int i = 0; i < matchLen; i++)
                        {
                            parentClass.Append((char)buffer[matchStart + i]);
                        }

                        //add the class. names should not be empty, unless the script has invalid syntax.
                        if (className.Length > 0 && parentClass.Length > 0)
                        {
                            // The package is the base file name, so a file ending in
                            // System\UnrealShare.u files its classes under UnrealShare.
                            this.AddClass(className.ToString(), parentClass.ToString(),
                                System.IO.Path.GetFileNameWithoutExtension(filePath));
                        }
                    }

                    //this might not be worthwhile.
                    for (int i = 1024; i < 1536; i++) { buffer[i - 1024] = buffer[i]; }
                }
                while (readIn == readLen);
            }
        }

        /// <summary>Represents a node in the cache tree</summary>
        private class CacheTreeNode : TreeNode
        {
            /// <summary>
            /// The name is kept in TreeNode.Text and the package in Tag, so FullPath in WriteCache
            /// is built from class names.
            /// </summary>
            public CacheTreeNode(string className, string packageName)
            {
                this.ClassName = className;
                this.PackageName = packageName;
            }

            /// <summary>
            /// For the root and for parents not yet declared; the package stays null until AddClass
            /// fills it.
            /// </summary>
            public CacheTreeNode(string className)
            {
                this.ClassName = className;
                this.PackageName = null;
            }

            public string ClassName
            {
                get
                {
                    return this.Text;
                }
                set
                {
                    this.Text = value;
                }
            }

            /// <summary>
            /// Text of the containing node, or null for a node with no CacheTreeNode parent.
            /// </summary>
            public string ParentClassName
            {
                get
                {
                    return this.Parent == null ? null : this.Parent.Text;
                }
            }

            /// <summary>
            /// Reads as null when Tag holds anything other than a string.
            /// </summary>
            public string PackageName
            {
                get
                {
                    return this.Tag as string;
                }
                set
                {
                    this.Tag = value;
                }
            }

            /// <summary>
            /// Hides TreeNode.Parent with a typed version; top-level nodes, including objectNode
            /// inside WriteCache's TreeView, give null, which ends GetMetaClass's climb.
            /// </summary>
            public new CacheTreeNode Parent
            {
                get
                {
                    return base.Parent as CacheTreeNode;
                }
            }

            /// <summary>
            /// Package and class joined by a dot, the form metaClasses holds; a null package gives
            /// a leading dot, for example ".object" for the root.
            /// </summary>
            public string FullClassName
            {
                get
                {
                    return this.PackageName + "." + this.ClassName;
                }
            }
        }

        /// <summary>
        /// Only member is Binary, the value CacheMode always returns.
        /// </summary>
        public enum CacheModeType
        {
            Binary = 0
        }
    }
}
