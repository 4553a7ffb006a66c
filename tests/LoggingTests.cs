/*
 * Drives the logging setup directly, without a test base: one test registers it in a fresh
 * container and filters levels, the other builds a standalone logger. Both record output lines so
 * the assertions see exactly what was written.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using MileZo.TestingFramework.Logging;
using MileZo.TestingFramework.Logging.Accessors;
using Xunit;
using Xunit.Abstractions;

namespace MileZo.TestingFramework.Tests
{
    public class LoggingTests
    {
        private readonly RecordingOutputHelper _output;

        public LoggingTests(ITestOutputHelper output)
        {
            _output = new RecordingOutputHelper(output);
        }

        [Fact]
        public void LevelRemovedFromLogLevelSwitchIsSilenced()
        {
            using var provider = new ServiceCollection()
                                 .AddXunitLogging(config => config.LogLevelSwitch.Remove(LogLevel.Warning))
                                 .BuildServiceProvider();
            // The accessor gets the recorder before the logger writes anything, so every line
            // reaches it.
            provider.GetRequiredService<ITestOutputHelperAccessor>().SetOutput(_output);
            var logger = provider.GetRequiredService<ILogger<LoggingTests>>();

            // Warning was removed from the switch, so only the information line should be written.
            logger.LogWarning("hidden");
            logger.LogInformation("shown");

            Assert.EndsWith("[Information] shown", Assert.Single(_output.Lines));
        }

        [Fact]
        public void CreateWritesToTheGivenHelper()
        {
            XunitTestLogger.Create(_output, "standalone").LogError("failed");

            Assert.EndsWith("[Error] failed", Assert.Single(_output.Lines));
        }
    }
}
