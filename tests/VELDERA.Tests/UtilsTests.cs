/*
 * Checks that DeepCopy builds a separate object graph whose child points back at the copied root,
 * and that the time stamp matches UTC Unix seconds while TZ names a non-UTC zone.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace VELDERA.Tests
{
    public class UtilsTests : TestPlayer
    {
        public class Node
        {
            public string name;
            public Node parent;
            public List<Node> children = new List<Node>();
        }

        [Fact]
        public void DeepCopyCopiesListsAndBackReferences()
        {
            Node root = new Node { name = "root" };
            root.children.Add(new Node { name = "child", parent = root });
            Node copy = Utils.Instance.DeepCopy(root);
            Assert.NotSame(root, copy);
            Assert.Single(copy.children);
            Assert.NotSame(root.children, copy.children);
            Assert.Equal("child", copy.children[0].name);
            // The child must point at the copy rather than the original root, so the back
            // reference is rebuilt inside the new graph.
            Assert.Same(copy, copy.children[0].parent);
        }

        [Fact]
        public void TimeStampIsUnixSecondsWhateverTheTimeZone()
        {
            string tz = Environment.GetEnvironmentVariable("TZ");
            try
            {
                Environment.SetEnvironmentVariable("TZ", "Asia/Shanghai");
                // Drops the cached local zone so the new TZ value takes effect.
                TimeZoneInfo.ClearCachedData();
                long stamp = long.Parse(TimeUtil.Instance.GetTimeStamp());
                // The two-second margin allows for a second boundary falling between the two
                // reads.
                Assert.InRange(stamp - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -2, 2);
            }
            finally
            {
                // Restores the earlier value, even null, and clears the cache again so later tests
                // see the original zone.
                Environment.SetEnvironmentVariable("TZ", tz);
                TimeZoneInfo.ClearCachedData();
            }
        }
    }
}
