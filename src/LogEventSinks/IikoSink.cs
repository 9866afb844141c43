using System;
using Resto.Front.Api;
using Serilog.Core;
using Serilog.Events;

namespace Plugin.LogEventSinks
{
    public class IikoSink : ILogEventSink
    {
        private readonly IFormatProvider _formatProvider;

        public IikoSink(IFormatProvider formatProvider)
        {
            _formatProvider = formatProvider;
        }

        /// <summary>
        /// Maps Serilog levels onto the POS log: Error and Fatal to Error, Information to Info,
        /// everything else, including Debug and Verbose, to Warn.
        /// </summary>
        public void Emit(LogEvent logEvent)
        {
            var message = logEvent.RenderMessage(_formatProvider);

            if (logEvent.Level >= LogEventLevel.Error)
            {
                // Keeps the exception attached when one exists so the POS log records its details.
                if (logEvent.Exception is not null)
                {
                    PluginContext.Log.Error(message, logEvent.Exception);
                    return;
                }

                PluginContext.Log.Error(message);
                return;
            }

            if (logEvent.Level == LogEventLevel.Information)
            {
                PluginContext.Log.Info(message);
                return;
            }

            PluginContext.Log.Warn(message);
        }
    }
}
