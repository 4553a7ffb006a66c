/*
 * Registers a Greeter in the test's service container, then checks that it greets the name read
 * from configuration and that a text file kept beside the project can be read. Output goes both to
 * the test output and through a logger resolved from the container.
 */
using System.IO;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Xunit;
using Xunit.Abstractions;

namespace MileZo.TestingFramework.Example
{
    public class Greeter
    {
        public string Greet(string name) => $"Hello, {name}!";
    }

    public class GreeterTests : GenericTestBase
    {
        public GreeterTests(GenericTestFixture fixture, ITestOutputHelper output)
            : base(fixture, output)
        {
            // The handler is attached in the constructor, so the registration exists before the
            // test body first resolves Greeter.
            OnConfigureServices += services => services.AddSingleton<Greeter>();
        }

        [Fact]
        public void GreetsTheConfiguredName()
        {
            var name = Configuration["Greeting:Name"];
            WriteLine($"Configured name: {name}");

            var greeting = GetService<Greeter>().Greet(name);
            GetService<ILogger<GreeterTests>>().LogInformation(greeting);

            using var files = new ProjectRootFileProvider("example");
            using var reader = new StreamReader(files.GetFileInfo("greeting.txt").CreateReadStream());
            var text = reader.ReadToEnd().Trim();
            WriteLine($"greeting.txt: {text}");

            // Passes only when the configured Greeting:Name value is the name this literal
            // expects.
            Assert.Equal("Hello, MileZo!", greeting);
            Assert.StartsWith("Files next to the project", text);
        }
    }
}
