/*
 * Contract for storing the output helper that loggers write to and reading it back.
 */
using Xunit.Abstractions;

namespace MileZo.TestingFramework.Logging.Accessors
{
    public interface ITestOutputHelperAccessor
    {
        void SetOutput(ITestOutputHelper value);
        ITestOutputHelper GetCurrentOutput();
    }
}
