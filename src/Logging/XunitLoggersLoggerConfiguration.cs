/*
 * Options for the levels XunitTestLogger writes. By default every level except None is on.
 * Instance serves as the fallback when no configured value exists.
 */
using System.Collections.Generic;
using Microsoft.Extensions.Logging;

namespace MileZo.TestingFramework.Logging
{
    public sealed class XunitLoggersLoggerConfiguration
    {
        public static XunitLoggersLoggerConfiguration Instance = new XunitLoggersLoggerConfiguration();

        public SortedSet<LogLevel> LogLevelSwitch { get; set; } =
            new (){LogLevel.Trace, LogLevel.Debug,LogLevel.Information,LogLevel.Warning,LogLevel.Error,LogLevel.Critical};
        
    }
}
