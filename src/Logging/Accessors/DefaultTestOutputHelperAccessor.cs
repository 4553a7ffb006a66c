/*
 * Keeps the current xUnit output helper in a static AsyncLocal, so each async flow sees the helper
 * set on it or inherited from the flow that started it. Loggers call GetCurrentOutput on every
 * write. When no helper is set, it returns a no-op helper so logging still works.
 */
using System;
using Xunit.Abstractions;
using System.Threading;

namespace MileZo.TestingFramework.Logging.Accessors
{
    internal class DefaultTestOutputHelperAccessor : ITestOutputHelperAccessor
    {
        /// <summary>
        /// Static, so every accessor instance reads and writes the same per-flow value.
        /// </summary>
        private static readonly AsyncLocal<TestOutputHolder> OUTPUT_CURRENT = new ();

        /// <summary>
        /// Empty when the current flow has no holder.
        /// </summary>
        public string HolderId => OUTPUT_CURRENT.Value?.HolderId ?? string.Empty;

        private class TestOutputHolder
        {
            public ITestOutputHelper Output;
            public string HolderId { get; } = Guid.NewGuid().ToString();
        }
        
        public class NullTestOutputHelper: ITestOutputHelper
        {
            public static NullTestOutputHelper Instance { get; }

            static NullTestOutputHelper()
            {
                Instance = new NullTestOutputHelper();
            }

            public void WriteLine(string message)
            {
                    
            }
            
            public void WriteLine(string format, params object[] args)
            {
                
            }
        }
        
        public void SetOutput(ITestOutputHelper value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            // Each call creates a new holder, so later clearing only reaches flows that inherited
            // this particular holder.
            OUTPUT_CURRENT.Value = new TestOutputHolder()
            {
                Output = value
            };
        }


        public void DisposeCurrentWorkContext()
        {
            var holder = OUTPUT_CURRENT.Value;
            if (holder != null)
            {
                // Nulling Output on the shared holder also silences other flows that captured it,
                // not just the current one.
                holder.Output = null;
                OUTPUT_CURRENT.Value = null;
            }
        }

        public ITestOutputHelper GetCurrentOutput()
        {
            return OUTPUT_CURRENT.Value?.Output ?? NullTestOutputHelper.Instance;
        }

        public string AccessorId { get; } = Guid.NewGuid().ToString();
    }

    
}
