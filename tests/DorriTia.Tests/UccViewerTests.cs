/*
 * Tests GenericViewer on its own and fed by UCC. A copy of the stubs/UT2004 folder answers make by
 * writing its command and each parameter, and the viewer shows output in its first child control.
 * WaitForText pumps Windows messages on the test thread so the viewer's timer can run. The finally
 * block calls ForceClose on the viewer.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DorriTia.Forms;
using DorriTia.Unreal;
using Xunit;

namespace DorriTia.Tests
{
    public class UccViewerTests
    {
        private static string UccChecks(string folder)
        {
            UnrealTournament2004Game game = new UnrealTournament2004Game(folder);
            // The copied install supports make but not help.
            return game.IsUCCCommandSupported(UTUccCommand.make) + " " + game.IsUCCCommandSupported(UTUccCommand.help);
        }

        private static string ViewerText(GenericViewer viewer)
        {
            return viewer.Controls[0].Text;
        }

        /// <summary>Lets the viewer's timer run until its text holds the expected line.</summary>
        private static string WaitForText(GenericViewer viewer, string expected)
        {
            // Polls every 20 ms for up to 20 seconds and returns the text either way, so a missing
            // line fails the caller's assert instead of hanging the test.
            Stopwatch watch = Stopwatch.StartNew();
            while (!ViewerText(viewer).Contains(expected) && watch.Elapsed.TotalSeconds < 20)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return ViewerText(viewer);
        }

        [Fact]
        public void RunsUccCommandInTheViewer()
        {
            using (TempFolder temp = new TempFolder())
            {
                // A copy of the stand-in install, with its run bit and its system link.
                string stub = AppDomain.CurrentDomain.BaseDirectory;
                // Walks up from the test's base folder to the first ancestor holding stubs/UT2004.
                while (!Directory.Exists(Path.Combine(stub, @"stubs/UT2004")))
                {
                    stub = Path.GetDirectoryName(stub);
                }
                // WaitForExit lets the copy finish before the folder is used.
                Process.Start("cp", "-a \"" + Path.Combine(stub, @"stubs/UT2004") + "\" \"" + temp.Path + "\"").WaitForExit();
                string folder = Path.Combine(temp.Path, "UT2004");
                Assert.Equal("True False", FreshDomain.Run(UccChecks, folder));

                UnrealTournament2004Game game = new UnrealTournament2004Game(folder);
                GenericViewer viewer = new GenericViewer();
                try
                {
                    // Command none leaves the viewer hidden, while make shows it and streams the
                    // output in.
                    game.RunUCCCommand(UTUccCommand.none, "-silent", null, viewer);
                    Assert.False(viewer.Visible);

                    game.RunUCCCommand(UTUccCommand.make, "-silent", "-mod=Test", viewer);
                    Assert.True(viewer.Visible);
                    string text = WaitForText(viewer, "parameter '-mod=Test'");
                    // Lines arrive in order: the command name, then each parameter as passed.
                    Assert.Contains("command 'make'" + Environment.NewLine + "UCC stand-in: parameter '-silent'" + Environment.NewLine + "UCC stand-in: parameter '-mod=Test'", text);

                    // The viewer does not wait for a process that has not written yet.
                    Stopwatch watch = Stopwatch.StartNew();
                    // RunProcess has to return at once; the line written 3 seconds later still
                    // reaches the text, ending with a newline.
                    viewer.RunProcess(new ProcessStartInfo("sh", "-c \"sleep 3; echo late\""));
                    Assert.InRange(watch.Elapsed.TotalSeconds, 0, 2);
                    Assert.EndsWith("late" + Environment.NewLine, WaitForText(viewer, "late"));
                }
                finally
                {
                    viewer.ForceClose();
                }
            }
        }

        [Fact]
        public void ViewerShowsPushedLinesAndLogsAndHidesOnClose()
        {
            using (TempFolder temp = new TempFolder())
            {
                GenericViewer viewer = new GenericViewer();
                viewer.Show();

                // With true each line is appended plus a newline; with false the text is replaced
                // and the last line gets no newline.
                viewer.Form_UpdateViewer(this, new UpdateViewerEventArgs(new string[] { "one", "two" }, true));
                viewer.Form_UpdateViewer(this, new UpdateViewerEventArgs(new string[] { "three" }, true));
                Assert.Equal("one" + Environment.NewLine + "two" + Environment.NewLine + "three" + Environment.NewLine, ViewerText(viewer));
                viewer.Form_UpdateViewer(this, new UpdateViewerEventArgs(new string[] { "four", "five" }, false));
                Assert.Equal("four" + Environment.NewLine + "five", ViewerText(viewer));

                viewer.IsLogViewer = true;
                viewer.StreamReader = new StreamReader(temp.Write("game.log", "log line\n"), Encoding.ASCII);
                // As a log viewer it reads from StreamReader, and the log line follows five
                // directly, since the replacing update left no newline.
                Assert.EndsWith("five" + "log line" + Environment.NewLine, WaitForText(viewer, "log line"));
                viewer.StreamReader.Close();
                viewer.StreamReader = null;

                // Close only hides the form and keeps it alive; ForceClose disposes it.
                viewer.Close();
                Assert.False(viewer.Visible);
                Assert.False(viewer.IsDisposed);
                viewer.ForceClose();
                Assert.True(viewer.IsDisposed);
            }
        }
    }
}
