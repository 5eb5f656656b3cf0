// Does the host's part of a task: runs an AML task file against the SharePoint plug-in, on the
// SharePoint stand-in started for the site URL and account given on the command line.
// Usage: RunTask <task file> <site url> <user name> <password>
using System;
using System.Linq;
using AutoMate.Core;
using AutoMate.Core.Actions;
using AutoMate.Plugins;
using AutoMate.Plugins.SharePoint.Actions;
using SharePointStandIn;

namespace RunTask
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.Error.WriteLine("usage: RunTask <task file> <site url> <user name> <password>");
                return 2;
            }
            using (Farm.Start(args[1], args[2], args[3]))
            {
                var runner = new TaskRunner(ActionCatalog.Load(typeof(SharePointAction).Assembly).Single());
                int step = 0;
                foreach (var result in runner.RunTask(args[0]))
                {
                    Console.WriteLine("{0}. {1}", ++step, result.Description);
                    foreach (var dataset in result.Datasets)
                    {
                        Console.WriteLine("   dataset '{0}', {1} row(s): {2}", dataset.Key, dataset.Value.Rows.Count, string.Join(" | ", dataset.Value.Columns));
                        foreach (var row in dataset.Value.Rows)
                            Console.WriteLine("     {0}", string.Join(" | ", row.Values));
                    }
                    foreach (var variable in result.Variables)
                        Console.WriteLine("   variable '{0}' = {1}", variable.Key, variable.Value);
                    if (result.Error is ActivityException failure)
                        Console.WriteLine("   error {0}: {1}", failure.Code, failure.Message);
                    else if (result.Error != null)
                        Console.WriteLine("   error: {0}", result.Error.Message);
                }
            }
            return 0;
        }
    }
}
