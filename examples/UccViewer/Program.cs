using System;
using System.IO;
using System.Windows.Forms;

using DorriTia.Forms;
using DorriTia.Unreal;

namespace DorriTia.Examples.UccViewer
{
    /// <summary>
    /// Example of the DorriTia library: runs UCC's make command of a UT2004 install and shows its
    /// output in a GenericViewer until the window is closed.
    /// </summary>
    class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            // The game folder is the argument, or the stand-in install when run from the checkout.
            string gameFolder = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine("stubs", "UT2004"));

            UnrealTournament2004Game game = new UnrealTournament2004Game(gameFolder);
            if (!game.IsValidGameFolder() || !game.IsUCCCommandSupported(UTUccCommand.make))
            {
                Console.WriteLine("'{0}' is not a UT2004 folder that can run UCC make.", gameFolder);
                return 1;
            }

            GenericViewer viewer = new GenericViewer();
            viewer.Text = "UCC make - " + game.GameName;
            // Closing the viewer only hides it, so the message loop ends when it is hidden.
            viewer.VisibleChanged += delegate(object sender, EventArgs e)
            {
                if (!viewer.Visible)
                {
                    Application.ExitThread();
                }
            };

            game.RunUCCCommand(UTUccCommand.make, "-silent", "-mod=Example", viewer);
            Application.Run();
            viewer.ForceClose();
            return 0;
        }
    }
}
