using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

using DorriTia.Unreal;

namespace BelbeVan.UTINTGenerator
{
    class Program
    {
        private enum ReturnCode : int
        {
            Success = 0,
            UnspecifiedError = 1,
            InvalidSwitch = 2,
            WrongDirectory = 3,
            FileNotFound = 4,
            FileNotScript = 5,
            SystemFolderMissing = 6,
            ProcessingError = 7
        }

        protected class LoggingHelper
        {
            private StreamWriter log;

            public LoggingHelper(StreamWriter log)
            {
                this.log = log;
            }

            public void FilePreProcess(object sender, UnrealTournamentClassCache.FileEventArgs e)
            {
                Program.Log(true, this.log, " Caching classes in '" + Path.GetFileName(e.FilePath) + "'");
            }
        }

        static int Main(string[] args)
        {
            string exeName = Path.GetFileName(Assembly.GetExecutingAssembly().Location);
            string appName = Assembly.GetExecutingAssembly().GetName().Name;
            string exeDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string inputPath = null;
            bool verbose = false;
            bool logging = false;
            bool needUsage = false;
            ReturnCode exitCode = ReturnCode.Success;
            List<string> errorMessages = new List<string>();
            StreamWriter log = null;

            Console.WriteLine(exeName);

            try
            {
                foreach (string arg in args)
                {
                    if (arg.StartsWith("/") || arg.StartsWith("-"))
                    {
                        // Is a switch
                        if (arg.Length == 2)
                        {
                            // All switches are one char long :)
                            switch (arg.Substring(1).ToUpper())
                            {
                                case "V": // Verbose(v)
                                    verbose = true;
                                    break;

                                case "L": // Log(l)
                                    logging = true;
                                    break;

                                case "?": // Show help(?)
                                    needUsage = true;
                                    break;

                                default: // Unknown switch(error)(*)
                                    exitCode = ReturnCode.InvalidSwitch;
                                    errorMessages.Add("Invalid switch '" + arg + "'.");
                                    break;
                            }
                        }
                        else
                        {
                            // All switches are only one char, so other sized switches 
                            // are invalid
                            exitCode = ReturnCode.InvalidSwitch;
                            errorMessages.Add("Invalid switch '" + arg + "'.");
                        }
                    }
                    else
                    {
                        if (inputPath == null)
                        {
                            inputPath = arg == "" || arg == null ? arg : Path.GetFullPath(arg);
                        }
                    }
                }

                if (!needUsage)
                {
                    if (logging)
                    {
                        log = OpenLogFile();
                        if (log == null)
                        {
                            throw new Exception("Error opening log file.");
                        }
                        Log(false, log, "*** " + exeName + " Started ***");
                        Log(true, log, "Logging mode ON.");
                    }

                    if (verbose)
                    {
                        Log(true, log, "Verbose mode ON.");
                    }

                    if (exitCode == 0)
                    {
                        // No errors reported, do your thang here!
                        if (String.IsNullOrEmpty(inputPath))
                        {
                            inputPath = exeDirectory;
                        }

                        inputPath = inputPath.Replace("/", "\\");
                        if (inputPath.EndsWith("\\"))
                        {
                            inputPath = inputPath.Substring(0, inputPath.Length - 1);
                        }

                        UnrealTournamentGame utGame = new UnrealTournamentGame(inputPath);
                        if (!utGame.IsValidGameFolder())
                        {
                            // Maybe its a class directory?
                            utGame = new UnrealTournamentGame(Path.GetDirectoryName(inputPath));
                        }

                        UnrealTournamentClassCache classCache;
                        if (utGame.IsValidGameFolder())
                        {
                            exitCode = ProcessGameDir(log, verbose, exeDirectory, utGame, ref errorMessages, out classCache);
                        }
                        else
                        {
                            exitCode = ReturnCode.WrongDirectory;
                            errorMessages.Add("You must run this application from the Unreal Tournament system folder.");
                        }
                    }
                }

                if (errorMessages.Count > 0 && exitCode == 0)
                {
                    exitCode = ReturnCode.UnspecifiedError;
                }

                if (exitCode != 0)
                {
                    foreach (string message in errorMessages)
                    {
                        Console.WriteLine(message);
                        Log(false, log, message);
                    }
                }

                if (exitCode != 0 || needUsage)
                {
                    // if errors OR needs usage, show usage...
                    Console.WriteLine("");
                    Console.WriteLine("USAGE: {0} ([/?] | [/V] [/L] <UnrealTouranment system path>)", exeName);
                    Console.WriteLine("\t /?: Show this help text");
                    Console.WriteLine("\t /V: Verbose mode");
                    Console.WriteLine("\t /L: Write a log file");
                    Console.WriteLine("\t System path is only required if {0} is run outside of", exeName);
                    Console.WriteLine("\t the UT system folder.");
                }
            }
            catch (Exception ex)
            {
                // catch all errors...
                exitCode = ReturnCode.UnspecifiedError;
                Console.WriteLine("Exception: " + ex.ToString());
                Log(false, log, ex.ToString());
            }
            finally
            {
                if (log != null)
                {
                    log.Flush();
                    log.Close();
                    log.Dispose();
                }
            }
#if DEBUG
            Console.Write("[Press any key to continue...]");
            Console.Read();
#endif

            return (int)exitCode;
        }

        private static Program.ReturnCode ProcessGameDir(StreamWriter log, bool verbose, string exeDirectory, UnrealTournamentGame game, ref List<string> errorMessages, out UnrealTournamentClassCache cache)
        {
            cache = null;
            Program.ReturnCode returnCode = Program.ReturnCode.UnspecifiedError;
            try
            {
                Program.LoggingHelper helper = new Program.LoggingHelper(log);
                cache = new UnrealTournamentClassCache(game);
                cache.FilePreProcess += new UnrealTournamentClassCache.FilePreProcessHandler(helper.FilePreProcess);

                cache.LoadMetaClasses(Path.Combine(exeDirectory, "MetaClasses.xml"));
                cache.BuildCache();

                Console.WriteLine();
                Log(true, log, "Checking for missing int files...");
                Console.WriteLine();

                string uSystemDir = game.GetFolder(UTGameFolders.System);

                StringBuilder sbUContent = new StringBuilder();
                foreach (string uFile in Directory.GetFiles(uSystemDir, "*.u"))
                {
                    string intFile = Path.ChangeExtension(uFile, ".int");

                    if (!File.Exists(intFile))
                    {
                        Log(true, log, "'" + Path.GetFileName(intFile) + "' not found...");
                        foreach (string className in cache.GetClasses(Path.GetFileNameWithoutExtension(uFile)))
                        {
                            string metaClass = cache.GetMetaClass(className);
                            if (!string.IsNullOrEmpty(metaClass))
                            {
                                if (verbose)
                                {
                                    Program.Log(true, log, String.Format(" Found class '{0}' (metaclass '{1}').", className, metaClass));
                                }
                                if (sbUContent.Length == 0)
                                {
                                    sbUContent.AppendFormat(";INT file generated by {0} (http://utils.example)\n", Path.GetFileName(Assembly.GetExecutingAssembly().GetName().Name));
                                    sbUContent.AppendLine("; Type in a description and remove the ';' before any object lines you want UT to recognize.\n");
                                    sbUContent.AppendLine("[Public]");
                                }
                                sbUContent.AppendFormat(";Object=(Name={0},Class=Class,MetaClass={1},Description=\"{0}\");\n", className, metaClass);
                            }
                        }

                        if (sbUContent.Length > 0)
                        {
                            File.WriteAllText(intFile, sbUContent.ToString());
                            Program.Log(true, log, string.Format(" '{0}' generated; edit contents to expose desired classes to UT.", Path.GetFileName(intFile)));
                            sbUContent = new StringBuilder();
                        }
                        else
                        {
                            Program.Log(true, log, string.Format(" No eligable classes found in '{0}'.", Path.GetFileName(uFile)));
                        }
                    }
                }

                cache.SaveCache(Path.Combine(exeDirectory, "ClassCache.xml"));
                cache.SaveMetaClasses(Path.Combine(exeDirectory, "MetaClasses.xml"));
                returnCode = Program.ReturnCode.Success;
            }

            catch (InvalidUnrealDirectoryException ex)
            {
                errorMessages.Add(ex.Message);
                returnCode = Program.ReturnCode.SystemFolderMissing;
            }
            catch (Exception ex)
            {
                Program.Log(false, log, ex.ToString());
                errorMessages.Add(ex.Message);
                returnCode = Program.ReturnCode.ProcessingError;
            }

            return returnCode;
        }

        private static Program.ReturnCode Process(string pathToProcess, ref List<string> errorMessages)
        {
            return Process(pathToProcess, ref errorMessages, false);
        }
        private static Program.ReturnCode Process(string pathToProcess, ref List<string> errorMessages, bool ignoreExistingInt)
        {
            Program.ReturnCode returnCode = Program.ReturnCode.UnspecifiedError;

            try
            {
                if (File.Exists(pathToProcess))
                {
                    // Its a file...

                    if (!Path.GetExtension(pathToProcess).Equals(".u", StringComparison.OrdinalIgnoreCase))
                    {
                        errorMessages.Add("File is not a .u script file!");
                        returnCode = ReturnCode.FileNotScript;
                    }
                }

                else if (Directory.Exists(pathToProcess))
                {
                    // Its a folder...
                    foreach (string file in Directory.GetFiles(pathToProcess, "*.u"))
                    {
                        returnCode = Process(file, ref errorMessages, true);
                        if (returnCode != Program.ReturnCode.Success)
                        {
                            break;
                        }
                    }
               }
            }

            catch (Exception ex)
            {
                errorMessages.Add(ex.Message);
                returnCode = Program.ReturnCode.ProcessingError;
            }
            return returnCode;
        }

        static void backupFile(string file)
        {
            if (!File.Exists(file))
                return;

            int backupNum = 0;
            string backupDir = Assembly.GetExecutingAssembly().Location;
            backupDir = Path.GetDirectoryName(backupDir);
            string fileName = Path.GetFileNameWithoutExtension(file);
            string extension = Path.GetExtension(file);
            string backupFile = Path.Combine(backupDir, string.Format("{0}.{1}{2}", fileName, ++backupNum, extension));
            while (File.Exists(backupFile))
            {
                backupFile = Path.Combine(backupDir, string.Format("{0}.{1}{2}", fileName, ++backupNum, extension));
            }
            File.Copy(file, backupFile);
        }

        static StreamWriter OpenLogFile()
        {
            int logNum = 0;
            string exeDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string exeName = Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location);
            string logFile = Path.Combine(exeDir, exeName + ".log");

            if (File.Exists(logFile))
            {
                FileInfo fi = new FileInfo(logFile);
                if (fi.Length > (1000 * 250))
                {
                    string backupFile;
                    do
                    {
                        backupFile = Path.Combine(exeDir, string.Format("{0}.{1}.log", exeName, ++logNum));
                    }
                    while (File.Exists(backupFile));
                    File.Move(logFile, backupFile);
                }
            }

            return File.AppendText(logFile);
        }

        static void Log(bool logConsole, StreamWriter sr, string message)
        {
            if (logConsole)
            {
                Console.WriteLine(message);
            }

            if (sr == null)
            {
                return;
            }

            sr.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message);
        }
    }
}
