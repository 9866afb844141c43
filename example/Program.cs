// Plays the POS host: sets its log (to the console) and operations into PluginContext, loads the
// plug-in, and unloads it when standard input closes. It checks and passes no licence.
// Arguments: TERMINAL GROUP [RESTAURANT DEPARTMENT_CODE COMPANY]
using System;
using Resto.Front.Api;

namespace Example
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            PluginContext.Log = new HostLog(Console.Out);
            PluginContext.Operations = new HostOperations(
                new Terminal { Id = Guid.NewGuid(), Name = args[0] },
                new TerminalsGroup { Id = Guid.NewGuid(), Name = args[1] },
                args.Length < 5 ? null : new Restaurant
                    { Name = args[2], DepartmentCode = args[3], CompanyName = args[4], DepartmentId = Guid.NewGuid() });

            var plugin = new Plugin.EntryPoint();
            Console.In.ReadToEnd();
            plugin.Dispose();
        }
    }
}
