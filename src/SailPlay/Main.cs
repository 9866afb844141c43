using System;
using System.Collections.Generic;
using Serilog;

namespace Plugin.SailPlay
{
    public static class Main
    {
        /// <summary>
        /// Needs the logger and PluginContext to be initialized first; the subscriptions are
        /// disposed by EntryPoint, newest first, when the plugin stops.
        /// </summary>
        public static void Run(Stack<IDisposable> subscriptions, string projectName, string releaseType,
            string releaseVersion)
        {
            Log.Information("Run {ProjectName} {ReleaseType} {ReleaseVersion} on terminal {TerminalName}",
                projectName,
                releaseType,
                releaseVersion,
                PluginContext.Operations.GetHostTerminal()?.Name);
        }

        public static void Stop()
        {
            Log.Information("Stop");
        }
    }
}
