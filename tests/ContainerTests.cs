/*
 * Exercises the service container that GenericTestBase builds: registrations added through
 * OnConfigureServices, configuration values, per-call scopes, building unregistered classes, and
 * logging into test output. The output is wrapped in a RecordingOutputHelper so tests can assert
 * on the exact lines written.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Xunit;
using Xunit.Abstractions;

namespace MileZo.TestingFramework.Tests
{
    public class ContainerTests : GenericTestBase
    {
        public class Registered
        {
        }

        public class ScopedThing
        {
        }

        /// <summary>
        /// Not registered itself, but its only constructor needs Registered, which is.
        /// </summary>
        public class NotRegistered
        {
            public NotRegistered(Registered registered)
            {
            }
        }

        /// <summary>
        /// Depends on NotRegistered, which is never registered, so it cannot be built from
        /// registered services alone.
        /// </summary>
        public class NeedsNotRegistered
        {
            public NeedsNotRegistered(NotRegistered notRegistered)
            {
            }
        }

        private readonly RecordingOutputHelper _output;

        /// <summary>
        /// Wraps the runner's output in a recorder and passes it to the private constructor, which
        /// keeps a typed reference for assertions.
        /// </summary>
        public ContainerTests(GenericTestFixture fixture, ITestOutputHelper output)
            : this(fixture, new RecordingOutputHelper(output))
        {
        }

        private ContainerTests(GenericTestFixture fixture, RecordingOutputHelper output)
            : base(fixture, output)
        {
            _output = output;
            OnConfigureServices += services =>
            {
                services.AddSingleton<Registered>();
                // Scoped, so each scope gives its own instance; the scope test relies on this.
                services.AddScoped<ScopedThing>();
            };
        }

        private void Log(string message)
        {
            GetService<ILogger<ContainerTests>>().LogInformation(message);
        }

        [Fact]
        public void ResolvesRegisteredServiceAndReadsConfiguration()
        {
            Assert.NotNull(GetService<Registered>());
            Assert.Equal("from tests", Configuration["Sample:Name"]);
        }

        [Fact]
        public async Task ScopedServiceProviderGivesEachCallItsOwnScope()
        {
            ScopedThing first = null, second = null;
            ScopedServiceProvider(provider => first = provider.GetRequiredService<ScopedThing>());
            await ScopedServiceProvider(provider =>
            {
                second = provider.GetRequiredService<ScopedThing>();
                return Task.CompletedTask;
            });

            Assert.NotNull(first);
            Assert.NotNull(second);
            Assert.NotSame(first, second);
        }

        [Fact]
        public void TryGetServiceBuildsUnregisteredClassFromRegisteredServices()
        {
            Assert.NotNull(TryGetService<NotRegistered>());

            // Expected to fail with exactly one inner exception whose message names NotRegistered
            // by its full type name, since that constructor argument is not a registered service.
            var error = Assert.Throws<AggregateException>(() => TryGetService<NeedsNotRegistered>());
            Assert.Contains(typeof(NotRegistered).FullName, Assert.Single(error.InnerExceptions).Message);
        }

        [Fact]
        public void ContainerLoggerWritesToTestOutput()
        {
            Log("hello");

            // The timestamp is hours, minutes, seconds and milliseconds joined by colons, for
            // example "14:03:27:051 [Information] hello".
            Assert.Matches(@"^\d{2}:\d{2}:\d{2}:\d{3} \[Information\] hello$", Assert.Single(_output.Lines));
        }

        [Fact]
        public void EachTestOnASharedFixtureLogsToItsOwnOutput()
        {
            // Builds one fixture and two instances on it, to check that sharing the fixture does
            // not send one instance's log lines to the other's output.
            var fixture = new GenericTestFixture();
            var first = new ContainerTests(fixture, TestOutputHelper);
            first.Log("first");
            var second = new ContainerTests(fixture, TestOutputHelper);
            second.Log("second");

            Assert.EndsWith("first", Assert.Single(first._output.Lines));
            Assert.EndsWith("second", Assert.Single(second._output.Lines));
        }
    }
}
