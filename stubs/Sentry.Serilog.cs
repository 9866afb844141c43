// Stand-in for the Sentry.Serilog package, which is not served here: a Serilog sink that hands
// on to the Sentry SDK. It starts the SDK with the options; an event at or above
// MinimumEventLevel is sent to Sentry as an event, one below that and at or above
// MinimumBreadcrumbLevel becomes a breadcrumb; disposing the sink flushes and closes the SDK.
using System;
using Sentry.Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Sentry.Serilog
{
    public class SentrySerilogOptions : SentryOptions
    {
        public LogEventLevel MinimumBreadcrumbLevel { get; set; }
        public LogEventLevel MinimumEventLevel { get; set; }
    }

    public sealed class SentrySink : ILogEventSink, IDisposable
    {
        private readonly SentrySerilogOptions _options;
        private readonly IDisposable _sdk;

        public SentrySink(SentrySerilogOptions options)
        {
            _options = options;
            _sdk = SentrySdk.Init(options);
        }

        public void Emit(LogEvent logEvent)
        {
            var message = logEvent.RenderMessage();
            var level = ToSentryLevel(logEvent.Level);

            if (logEvent.Level >= _options.MinimumEventLevel)
            {
                var sentryEvent = new SentryEvent(logEvent.Exception) { Message = message, Level = level };
                foreach (var property in logEvent.Properties)
                {
                    sentryEvent.SetExtra(property.Key,
                        property.Value is ScalarValue scalar ? scalar.Value : property.Value.ToString());
                }

                SentrySdk.CaptureEvent(sentryEvent);
                return;
            }

            if (logEvent.Level >= _options.MinimumBreadcrumbLevel)
            {
                // Breadcrumb levels bear the same names as event levels.
                SentrySdk.AddBreadcrumb(message,
                    level: (BreadcrumbLevel)Enum.Parse(typeof(BreadcrumbLevel), level.ToString()));
            }
        }

        public void Dispose() => _sdk.Dispose();

        private static SentryLevel ToSentryLevel(LogEventLevel level) => level switch
        {
            LogEventLevel.Fatal => SentryLevel.Fatal,
            LogEventLevel.Error => SentryLevel.Error,
            LogEventLevel.Warning => SentryLevel.Warning,
            LogEventLevel.Information => SentryLevel.Info,
            _ => SentryLevel.Debug
        };
    }
}

namespace Serilog
{
    public static class SentrySinkExtensions
    {
        public static LoggerConfiguration Sentry(this LoggerSinkConfiguration loggerConfiguration,
            Action<SentrySerilogOptions> configure)
        {
            var options = new SentrySerilogOptions();
            configure(options);
            return loggerConfiguration.Sink(new SentrySink(options));
        }
    }
}
