/*
 * Non-generic shortcut for test classes whose class fixture is the plain GenericTestFixture; both
 * constructor arguments pass through unchanged.
 */
using Xunit.Abstractions;

namespace MileZo.TestingFramework
{
    public abstract class GenericTestBase : GenericTestBase<GenericTestFixture>
    {
        protected GenericTestBase(GenericTestFixture unitTestFixture, ITestOutputHelper testOutputHelper)
            : base(unitTestFixture, testOutputHelper)
        {}
    }
}
