// Stands in for Serilog.Sinks.Xamarin's AndroidLog sink: on a device it writes to logcat; here
// each event goes to stderr.
using System;
using System.IO;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting.Display;

namespace Serilog
{
    public static class LoggerConfigurationAndroidExtensions
    {
        private const string DefaultOutputTemplate = "{Timestamp:HH:mm:ss.fff} [{Level:u3}] {Message:lj}{NewLine}{Exception}";

        public static LoggerConfiguration AndroidLog(
            this LoggerSinkConfiguration sinkConfiguration,
            LogEventLevel restrictedToMinimumLevel = LevelAlias.Minimum,
            string outputTemplate = DefaultOutputTemplate,
            IFormatProvider formatProvider = null)
        {
            // On a device the sink writes each event to logcat at a priority that matches its
            // level. Here the level shows only as text in the formatted line.
            return sinkConfiguration.Sink(new StderrSink(new MessageTemplateTextFormatter(outputTemplate, formatProvider)), restrictedToMinimumLevel);
        }

        private sealed class StderrSink : ILogEventSink
        {
            private readonly MessageTemplateTextFormatter _formatter;

            public StderrSink(MessageTemplateTextFormatter formatter)
            {
                _formatter = formatter;
            }

            public void Emit(LogEvent logEvent)
            {
                var text = new StringWriter();
                _formatter.Format(logEvent, text);
                Console.Error.Write(text.ToString());
            }
        }
    }
}
