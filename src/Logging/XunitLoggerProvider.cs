/*
 * Logger provider that caches one XunitTestLogger per category name. Every logger gets the shared
 * output accessor and a delegate to the latest options. Option changes therefore reach existing
 * loggers without rebuilding them, and each write goes to whatever helper the calling flow holds.
 */
using System;
using System.Collections.Concurrent;
using Xunit.Abstractions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using MileZo.TestingFramework.Logging.Accessors;

namespace MileZo.TestingFramework.Logging
{    
    public sealed class XunitLoggerProvider : ILoggerProvider
    {
        private readonly ITestOutputHelperAccessor _testOutputHelperAccessor;
        private readonly IDisposable? _onChangeToken;
        private XunitLoggersLoggerConfiguration _currentConfig;
        private readonly ConcurrentDictionary<string, XunitTestLogger> _loggers =
            new ConcurrentDictionary<string, XunitTestLogger>(StringComparer.OrdinalIgnoreCase);

        public XunitLoggerProvider(IOptionsMonitor<XunitLoggersLoggerConfiguration> config,ITestOutputHelperAccessor testOutputHelperAccessor)
        {
            _testOutputHelperAccessor = testOutputHelperAccessor;
            _currentConfig = config.CurrentValue;
            // Swaps the stored config on each change. Loggers read it through GetCurrentConfig on
            // every call.
            _onChangeToken = config.OnChange(updatedConfig => _currentConfig = updatedConfig);
        }

        public ILogger CreateLogger(string categoryName)
        {
            // The dictionary ignores case, so "App" and "app" share one logger.
            return _loggers.GetOrAdd(categoryName, name => new XunitTestLogger(name, GetCurrentConfig, _testOutputHelperAccessor));
        }

        private XunitLoggersLoggerConfiguration GetCurrentConfig() => _currentConfig;

        public void Dispose()
        {
            _loggers.Clear();
            _onChangeToken?.Dispose();
        }
    }
}
