using System.Collections.Generic;
using Xunit.Abstractions;

namespace MileZo.TestingFramework.Tests
{
    /// <summary>
    /// Records every line written, and passes it on to the test's own output.
    /// </summary>
    public class RecordingOutputHelper : ITestOutputHelper
    {
        private readonly ITestOutputHelper _inner;

        public RecordingOutputHelper(ITestOutputHelper inner)
        {
            _inner = inner;
        }

        public List<string> Lines { get; } = new List<string>();

        public void WriteLine(string message)
        {
            Lines.Add(message);
            _inner.WriteLine(message);
        }

        public void WriteLine(string format, params object[] args)
        {
            WriteLine(string.Format(format, args));
        }
    }
}
