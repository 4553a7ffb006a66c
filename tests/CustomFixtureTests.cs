/*
 * A fixture subclass counts calls to the RootServiceProviderInitCompleted hook and keeps the
 * provider it receives. The test then checks that the base builds the root provider once and hands
 * the hook that same instance.
 */
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using Xunit.Abstractions;

namespace MileZo.TestingFramework.Tests
{
    public class CountingFixture : GenericTestFixture
    {
        public int InitCount { get; private set; }

        public ServiceProvider BuiltProvider { get; private set; }

        protected override void RootServiceProviderInitCompleted(ServiceProvider serviceProvider)
        {
            InitCount++;
            BuiltProvider = serviceProvider;
        }
    }

    public class CustomFixtureTests : GenericTestBase<CountingFixture>
    {
        private readonly CountingFixture _fixture;

        public CustomFixtureTests(CountingFixture fixture, ITestOutputHelper output)
            : base(fixture, output)
        {
            _fixture = fixture;
        }

        [Fact]
        public void InitCompletedRunsOnceWithTheBuiltProvider()
        {
            // Reading ServiceProvider twice must give the same object, and the hook must have run
            // exactly once.
            var provider = ServiceProvider;

            Assert.Same(provider, ServiceProvider);
            Assert.Same(provider, _fixture.BuiltProvider);
            Assert.Equal(1, _fixture.InitCount);
        }
    }
}
