/*
 * Command-line tool: it builds an updater over the linked part folder, prints each
 * cyclic-reference message the updater raises, then walks the updates for the edited file,
 * printing each progress report and the local path of each URI it yields.
 */
namespace LPUpdateExample
{
    using System;
    using System.IO;
    using Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate;
    using Welbetor.IA.iPCS.Platform.View.Graphic.Common.LPUpdateHelper;

    /// <summary>
    /// Updates the linked parts that embed an edited linked part.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            // Any argument count other than two prints the usage line and exits with code 1.
            if (args.Length != 2)
            {
                Console.WriteLine("usage: LPUpdateExample <linked part folder> <edited linked part file>");
                return 1;
            }

            LinkedPartUpdater updater = new LinkedPartUpdater(Path.GetFullPath(args[0]));
            updater.LinkedPartCyclicRefFound += delegate(object sender, LinkedPartErrorEventArgs e)
            {
                Console.WriteLine(e.Message);
            };

            updater.Lock();
            try
            {
                // GetFullPath makes a relative argument absolute, which the Uri constructor needs
                // for a file path.
                Uri edited = new Uri(Path.GetFullPath(args[1]));
                foreach (Uri updated in updater.UpdateAllParentLinkedParts(edited, (progress, message) => Console.WriteLine(progress + "% " + message)))
                {
                    Console.WriteLine("updated: " + updated.LocalPath);
                }
            }
            finally
            {
                // These run in finally, so unlocking and disposal happen even if the update loop
                // throws.
                updater.Unlock();
                updater.Dispose();
            }

            return 0;
        }
    }
}
