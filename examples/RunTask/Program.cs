// Does the host's part of a task: runs an AML task file against the SharePoint plug-in.
// Usage: RunTask <task file>
using System;
using System.Linq;
using AutoMate.Core;
using AutoMate.Core.Actions;
using AutoMate.Plugins.SharePoint.Actions;

namespace RunTask
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: RunTask <task file>");
                return 2;
            }
            var action = ActionCatalog.Load(typeof(SharePointAction).Assembly).Single();
            var runner = new TaskRunner(action);
            int step = 0;
            foreach (var p in runner.ReadSteps(args[0]))
            {
                var result = runner.Describe(p);
                Console.WriteLine("{0}. {1}", ++step, result.Description);
            }
            return 0;
        }
    }
}
