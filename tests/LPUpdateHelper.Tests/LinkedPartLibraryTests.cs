/*
 * Tests the linked part query and updater from LinkedPartUpdateFactory against throwaway folders
 * of graphic files. In these files a LinkedPart element names another file and holds a copy of its
 * content. Each test writes files, makes one factory call, and checks the Node tree, the file text
 * or the exception.
 */
namespace LPUpdateHelper.Tests
{
    using System.Collections.Generic;
    using Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate;
    using Xunit;

    public class LinkedPartLibraryTests
    {
        [Fact]
        public void OnlyACopyThatDiffersFromItsLinkedPartsFileIsStale()
        {
            using (EdfFolder folder = new EdfFolder())
            {
                folder.Write("X", "<Graphic><Circle Radius=\"5\" /></Graphic>");
                folder.Write("Y", "<Graphic>\n  <Line />\n  <Rect />\n</Graphic>");
                // G holds three copies. X's copy has Radius 3 where file X has 5. The copy under
                // "y" matches Y except for the case of the name and Y's line breaks. Ghost names
                // no file at all.
                string g = folder.Write(
                    "G",
                    "<Graphic><LinkedPart Name=\"X\"><Circle Radius=\"3\" /></LinkedPart><LinkedPart Name=\"y\"><Line /><Rect /></LinkedPart><LinkedPart Name=\"Ghost\" /></Graphic>");

                Node node = LinkedPartUpdateFactory.GetLinkedPartQuery(folder.Path).RetrieveLinkedPartInfo(g);

                Assert.Equal("G", node.Name);
                // One stale child is enough for the test to expect the parent to need an update.
                Assert.True(node.IsUpdateRequired);
                Assert.Equal(new[] { "X", "y", "Ghost" }, node.Children.ConvertAll(child => child.Name));
                // Only X is expected to be stale. The copy under "y" counts as matching Y, and
                // Ghost, with no file to compare against, is not reported.
                Assert.Equal(new[] { true, false, false }, node.Children.ConvertAll(child => child.IsUpdateRequired));
            }
        }

        [Fact]
        public void NestedRetrievalFollowsTheCurrentFilesAndEndsAtACycle()
        {
            using (EdfFolder folder = new EdfFolder())
            {
                string a = folder.Write("A", "<Graphic><LinkedPart Name=\"B\" /></Graphic>");
                // B points back at A through the lowercase name "a", which closes the cycle A, B,
                // A.
                folder.Write("B", "<Graphic><LinkedPart Name=\"a\" /></Graphic>");

                Node node = LinkedPartUpdateFactory.GetLinkedPartQuery(folder.Path).RetrieveNestedLinkedPartInfo(a);

                Node b = Assert.Single(node.Children);
                Node cycle = Assert.Single(b.Children);
                Assert.Equal("a", cycle.Name);
                // The walk is expected to stop at the repeated file rather than expand it again.
                Assert.Empty(cycle.Children);
            }
        }

        [Fact]
        public void AnUpdateThatChangesNothingWritesNothing()
        {
            using (EdfFolder folder = new EdfFolder())
            {
                folder.Write("X", "<Graphic><Circle /></Graphic>");
                // B's copy under X is already identical to file X.
                folder.Write("B", "<Graphic><LinkedPart Name=\"X\"><Circle /></LinkedPart></Graphic>");
                string before = folder.Read("B");
                ILinkedPartUpdate update = LinkedPartUpdateFactory.GetLinkedPartUpdater(folder.Path);
                List<LinkedPartIconRfrhEvtArgs> refreshed = new List<LinkedPartIconRfrhEvtArgs>();
                update.LinkedPartIconRefreshed += refreshed.Add;

                update.UpdateLinkedPart("B");

                // Comparing the raw text shows that B was not rewritten, not even reformatted.
                Assert.Equal(before, folder.Read("B"));
                Assert.Empty(refreshed);
            }
        }

        [Fact]
        public void AFileThatIsMissingOrNotXmlThrowsLinkedPartException()
        {
            using (EdfFolder folder = new EdfFolder())
            {
                // The unclosed Graphic element makes this file not well-formed XML.
                string broken = folder.Write("Broken", "<Graphic>");

                Assert.Throws<LinkedPartException>(() => LinkedPartUpdateFactory.GetLinkedPartQuery(folder.Path).RetrieveLinkedPartInfo(broken));
                // "Missing" was never written, so the updater has no file to load.
                Assert.Throws<LinkedPartException>(() => LinkedPartUpdateFactory.GetLinkedPartUpdater(folder.Path).UpdateLinkedPart("Missing"));
            }
        }
    }
}
