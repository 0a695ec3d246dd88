/*
 * Checks small helpers: dictionary merging, turning an object's properties into strings,
 * whitespace tests on strings, AsyncLazy's run-once and retry-after-failure behaviour, and the
 * Clock behind IClock.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Evritro.IdentityModel.Extensions;
using Xunit;

namespace Evritro.IdentityModel.Tests
{
    public class HelperTests
    {
        [Fact]
        public void MergeLetsExplicitValuesWin()
        {
            var explicitValues = new Dictionary<string, string> { { "a", "1" } };
            var additional = new Dictionary<string, string> { { "a", "2" }, { "b", "3" } };

            // For a duplicate key, the explicit value 1 beats the additional value 2. A null
            // explicit dictionary returns the additional instance itself.
            Assert.Equal(new Dictionary<string, string> { { "a", "1" }, { "b", "3" } }, explicitValues.Merge(additional));
            Assert.Same(additional, ((IDictionary<string, string>)null).Merge(additional));
        }

        [Fact]
        public void ObjectToDictionaryLeavesOutNullAndEmptyProperties()
        {
            // The int 1234 becomes the string 1234. The empty scope and the null acr are both left
            // out.
            var dictionary = new { username = "alice", pin = 1234, scope = "", acr = (string)null }.ObjectToDictionary();

            Assert.Equal(new Dictionary<string, string> { { "username", "alice" }, { "pin", "1234" } }, dictionary);
        }

        [Fact]
        public void WhitespaceCountsAsMissing()
        {
            Assert.True("x".IsPresent());
            Assert.False(" \t".IsPresent());
            Assert.False(((string)null).IsPresent());
            Assert.True(" ".IsMissing());
            Assert.True(((string)null).IsMissing());
            Assert.False("x".IsMissing());
        }

        [Fact]
        public async Task AsyncLazyRunsTheFactoryOnceForAllAwaiters()
        {
            var runs = 0;
            var lazy = new AsyncLazy<int>(async () =>
            {
                await Task.Yield();
                return Interlocked.Increment(ref runs);
            });

            // Two awaits run in parallel, and both get 1, so the factory ran once for both.
            var results = await Task.WhenAll(Task.Run(async () => await lazy), Task.Run(async () => await lazy));

            Assert.Equal(new[] { 1, 1 }, results);
            Assert.Equal(1, await lazy);
        }

        [Fact]
        public async Task AsyncLazyRunsTheFactoryAgainAfterAFailure()
        {
            var runs = 0;
            var lazy = new AsyncLazy<int>(async () =>
            {
                await Task.Yield();
                // The counter makes only the first run throw, so the test can tell a cached
                // failure from a retry.
                if (Interlocked.Increment(ref runs) == 1)
                {
                    throw new InvalidOperationException("first run fails");
                }
                return runs;
            });

            await Assert.ThrowsAsync<InvalidOperationException>(async () => await lazy);
            // The failure was not cached: the second await runs the factory again (runs becomes
            // 2), and the third gets that cached 2 without running it again.
            Assert.Equal(2, await lazy);
            Assert.Equal(2, await lazy);
        }

        [Fact]
        public void ClockGivesTheCurrentUtcTime()
        {
            var before = DateTimeOffset.UtcNow;
            var now = ((IClock)new Clock()).UtcNow;

            Assert.InRange(now, before, DateTimeOffset.UtcNow);
            // The offset must be zero, not just the instant inside the range.
            Assert.Equal(TimeSpan.Zero, now.Offset);
        }
    }
}
