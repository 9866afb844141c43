/*
 * Runs the plug-in's EntryPoint against a host made of HostLog over an in-memory StringWriter and
 * HostOperations, then reads the POS log back line by line. The EntryPoint tests set the static
 * PluginContext before constructing it and dispose it before asserting, so both start and stop
 * output are present.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Plugin.Extensions;
using Resto.Front.Api;
using Sentry;
using Serilog;
using Xunit;

namespace Plugin.Tests
{
    // One class, so that no two tests share the host's PluginContext or Serilog's logger at once.
    public class EntryPointTests
    {
        private readonly StringWriter _posLog = new StringWriter();

        /// <summary>
        /// Splitting on Environment.NewLine matches what WriteLine appends, and RemoveEmptyEntries
        /// drops the empty piece after the final newline, so "INFO a" followed by a newline gives
        /// one line, not two.
        /// </summary>
        private string[] Lines => _posLog.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

        private void SetHost(IOperationService operations)
        {
            PluginContext.Log = new HostLog(_posLog);
            PluginContext.Operations = operations;
        }

        private static HostOperations Till(Restaurant restaurant) => new HostOperations(
            new Terminal { Id = Guid.NewGuid(), Name = "Till 1" },
            new TerminalsGroup { Id = Guid.NewGuid(), Name = "Main hall" },
            restaurant);

        private static Restaurant Cafe => new Restaurant
            { Name = "Cafe", DepartmentCode = "D-01", CompanyName = "Cafe Ltd", DepartmentId = Guid.NewGuid() };

        [Fact]
        public void StartAndStopWriteToThePosLogInOrder()
        {
            SetHost(Till(Cafe));

            new EntryPoint().Dispose();

            var lines = Lines;
            Assert.Equal(4, lines.Length);
            // Serilog renders string values in quotes, so the terminal appears as "Till 1" inside
            // the line, and the pattern anchors only the start.
            Assert.Matches("^INFO Run .*Till 1", lines[0]);
            Assert.Equal($"WARN Start project:\"{Consts.ProjectName}\", version:\"{Consts.ReleaseVersion}\", env:\"{Consts.ReleaseType}\"", lines[1]);
            Assert.Equal("INFO Stop", lines[2]);
            Assert.Equal("INFO Plugin stopped.", lines[3]);
        }

        [Fact]
        public void StartFailureGoesToThePosLogAndStopStillEnds()
        {
            // A null service makes Main.Run's GetHostTerminal call throw, because ?. guards only a
            // null terminal. The test expects that failure as the first, ERROR line, with the stop
            // line still last.
            SetHost(null);

            new EntryPoint().Dispose();

            Assert.StartsWith("ERROR ", Lines.First());
            Assert.Equal("INFO Plugin stopped.", Lines.Last());
        }

        [Fact]
        public void StartWithoutRestaurantStillLogsTheStart()
        {
            SetHost(Till(null));

            new EntryPoint().Dispose();

            Assert.Contains(Lines, line => line.StartsWith("WARN Start project:"));
            Assert.DoesNotContain(Lines, line => line.StartsWith("ERROR"));
        }

        [Fact]
        public void ErrorsGoToSentryWithTheHostTagsAndEarlierLinesAsBreadcrumbs()
        {
            SetHost(Till(Cafe));
            var plugin = new EntryPoint();
            var sent = new List<SentryEvent>();
            // Returning null discards the event, so nothing is sent, while the list keeps each
            // event after the scope has added its tags, extras and breadcrumbs.
            SentrySdk.ConfigureScope(scope => scope.AddEventProcessor(sentryEvent =>
            {
                sent.Add(sentryEvent);
                return null;
            }));

            Log.Information("crumb");
            Log.Error(new InvalidOperationException("boom"), "failed");
            plugin.Dispose();

            var error = Assert.Single(sent);
            Assert.Equal(SentryLevel.Error, error.Level);
            Assert.Equal("failed", error.Message.Message);
            Assert.Equal("boom", error.Exception.Message);
            Assert.Equal("Till 1", error.Tags["TerminalName"]);
            // The sink copies each Serilog property into Extra, unwrapping scalar values, so
            // ProjectName compares equal to the plain string.
            Assert.Equal(Consts.ProjectName, error.Extra["ProjectName"]);
            Assert.Contains(error.Breadcrumbs, breadcrumb => breadcrumb.Message == "crumb");
        }

        [Fact]
        public void IikoSinkMapsLevelsOntoThePosLog()
        {
            SetHost(null);
            var exception = new InvalidOperationException("boom");

            using (var logger = new LoggerConfiguration().MinimumLevel.Debug().WriteTo.IikoSink().CreateLogger())
            {
                logger.Error(exception, "failed");
                logger.Error("error");
                logger.Information("info");
                logger.Debug("debug");
                logger.Fatal(exception, "fatal");
            }

            // An exception is appended after a space, Debug lands as WARN and Fatal as ERROR.
            // MinimumLevel.Debug lets the debug call through, giving five lines for five calls.
            Assert.Equal(new[] { "ERROR failed " + exception, "ERROR error", "INFO info", "WARN debug", "ERROR fatal " + exception }, Lines);
        }
    }
}
