/*
 * Checks through the builder that one search and update pass over the WriteChain folder rewrites
 * only the stale linked parts, children before the ones that embed them, and that UnixTime gives
 * the seconds since 1970.
 */
namespace LPUpdateHelper.Tests
{
    using System;
    using System.Collections.Generic;
    using Welbetor.IA.iPCS.Platform.View.Graphic.Common.LPUpdateHelper;
    using Xunit;

    public class GRElementWorkerBuilderTests
    {
        [Fact]
        public void UpdateAllLinkedPartsBringsEveryStaleLinkedPartUpToDateChildrenFirst()
        {
            using (EdfFolder folder = new EdfFolder())
            using (GRElementWorkerBuilder builder = new GRElementWorkerBuilder(folder.Path))
            {
                folder.WriteChain();
                string c = folder.Read("C");
                List<string> updating = new List<string>();
                builder.LinkedPartUpdating += (sender, e) => updating.Add(e.LinkedParthPath);

                builder.SearchAllLinkedParts();
                builder.UpdateAllLinkedParts();

                // B holds the stale copy of X and A embeds B, so B must come first; names are
                // compared ignoring case.
                Assert.Equal(new[] { "B", "A" }, updating, StringComparer.OrdinalIgnoreCase);
                Assert.Contains("<Circle Radius=\"5\" />", folder.Read("A"));
                Assert.Equal(c, folder.Read("C"));
            }
        }

        [Fact]
        public void UnixTimeCountsTheSecondsSince1970()
        {
            long before = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            uint now = UnixTime.GetCurrentTime();
            // Bounds are read just before and after the call, so a second boundary passing in
            // between still fits the range.
            Assert.InRange(now, before, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        }
    }
}
