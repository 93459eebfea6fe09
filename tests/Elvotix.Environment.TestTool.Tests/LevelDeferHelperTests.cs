/*
 * Checks how LevelDeferHelper handles nest. The enter callback runs only when the first handle
 * opens, and the exit callback runs only when the last open handle is disposed.
 */
using System.Collections.Generic;
using Elvotix.Environment.TestTool.Common.Primitives;
using Xunit;

namespace Elvotix.Environment.TestTool.Tests
{
    public class LevelDeferHelperTests
    {
        [Fact]
        public void First_defer_enters_and_only_the_last_open_handle_exits()
        {
            var calls = new List<string>();
            var helper = new LevelDeferHelper(() => calls.Add("enter"), () => calls.Add("exit"));

            var outer = helper.Defer();
            var inner = helper.Defer();
            inner.Dispose();
            // A second Dispose of the same handle must not count again and close the outer level
            // early.
            inner.Dispose();
            Assert.Equal(new[] { "enter" }, calls);

            outer.Dispose();
            // A new Defer after every handle has closed starts a fresh level, which enters and
            // exits again.
            helper.Defer().Dispose();
            Assert.Equal(new[] { "enter", "exit", "enter", "exit" }, calls);
        }
    }
}
