/*
 * ILogger that writes one line per enabled entry to xUnit output. Each line holds the local time
 * as HH:mm:ss:fff, the level in brackets, and the formatted message. The level filter is read from
 * the config delegate on every call, and the output helper is looked up through the accessor on
 * every write.
 */
using System;
using Xunit.Abstractions;
using Microsoft.Extensions.Logging;
using MileZo.TestingFramework.Logging.Accessors;

namespace MileZo.TestingFramework.Logging
{
    public class XunitTestLogger : ILogger
    {
        private readonly ITestOutputHelper? _outputHelper;
        private readonly string _name;
        private readonly Func<XunitLoggersLoggerConfiguration> _getCurrentConfig;
        private readonly ITestOutputHelperAccessor _testOutputHelperAccessor;


        private ITestOutputHelper OutputHelper => _outputHelper ?? _testOutputHelperAccessor.GetCurrentOutput();

        public XunitTestLogger(string name, Func<XunitLoggersLoggerConfiguration> getCurrentConfig, ITestOutputHelperAccessor testOutputHelperAccessor)
        {
            _name = name ?? throw new ArgumentNullException(nameof(name));
            _getCurrentConfig = getCurrentConfig ?? throw new ArgumentNullException(nameof(getCurrentConfig));
            _testOutputHelperAccessor = testOutputHelperAccessor ?? throw new ArgumentNullException(nameof(testOutputHelperAccessor));
        }
        

        /// <summary>
        /// Builds a standalone logger that uses its own accessor and the static default config,
        /// outside of dependency injection. The accessor's storage is static, so this SetOutput
        /// also changes the output for the current flow as seen by every other accessor.
        /// </summary>
        public static XunitTestLogger Create(ITestOutputHelper testOutputHelper, string name = null)
        {
            var testOutputHelperAccessor = new DefaultTestOutputHelperAccessor();
            testOutputHelperAccessor.SetOutput( testOutputHelper);
            
            name = name ?? string.Empty;
            return new XunitTestLogger(name,() => XunitLoggersLoggerConfiguration.Instance,testOutputHelperAccessor);
        }

        
        

        public IDisposable BeginScope<TState>(TState state)
        {
            return null;
        }

        /// <summary>
        /// A null config falls back to Instance. A level is written only if it is in
        /// LogLevelSwitch.
        /// </summary>
        public bool IsEnabled(LogLevel logLevel) => (_getCurrentConfig() ?? XunitLoggersLoggerConfiguration.Instance).LogLevelSwitch.Contains(logLevel);

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            if (!IsEnabled(logLevel))
            {
                return;
            }
           
            // For example, a warning at 14:03:07.052 prints "14:03:07:052 [Warning] text". The
            // exception is seen only through the formatter and is not written on its own.
            OutputHelper.WriteLine($"{DateTime.Now:HH:mm:ss:fff} [{logLevel}] {formatter(state,exception)}");
        }
    }
}
