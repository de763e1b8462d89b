/*
 * Drives GRElementWorkerTool against temporary .edf folders and checks what it reports and writes.
 * Most tests use WriteChain: X was edited, B holds an old copy of X, and A holds B with that old
 * copy, so B and A are stale while C and X are not. The tests cover the search and its flags, the
 * children-first update, how flags spread and clear, a graphic's linked part list, pending graphic
 * updates, and the error for a missing linked part.
 */
namespace LPUpdateHelper.Tests
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Welbetor.IA.iPCS.Platform.View.Graphic.Common.LPUpdateHelper;
    using Xunit;

    public class GRElementWorkerToolTests
    {
        /// <summary>
        /// Content of X after its edit; a refreshed copy of X contains it.
        /// </summary>
        const string NewX = "<Circle Radius=\"5\" />";

        [Fact]
        public void SearchAllLinkedPartsFindsEveryLinkedPartWithItsUpdateFlag()
        {
            using (EdfFolder folder = new EdfFolder())
            {
                folder.WriteChain();
                GRElementWorkerTool tool = new GRElementWorkerTool(folder.Path);
                List<string> searched = new List<string>();
                tool.LinkedPartSearching += (sender, e) => searched.Add(e.LinkedPartPath);

                tool.SearchAllLinkedParts();

                // Search events come in ordinal path order, one per file.
                Assert.Equal(new[] { "A", "B", "C", "X" }.Select(folder.FileOf), searched);
                GRElement top = tool.RetrieveLinkedPartTop();
                Assert.True(top.IsUpdateRequired);
                Assert.Equal(new[] { "A", "B", "C", "X" }, top.Children.Select(child => child.Name));
                // A is flagged though its copy of B matches B's file, because the copy of X nested
                // inside it differs from X's file.
                Assert.Equal(new[] { true, true, false, false }, top.Children.Select(child => child.IsUpdateRequired));
                // The lookup ignores case: "b" returns the very node of B.
                Assert.Same(top.Children[1], tool.RetrieveLinkedPartTree("b"));
                Assert.Equal(top.Children, tool.GetLinkedPartList());
            }
        }

        [Fact]
        public void SearchAllLinkedPartsGoesOnPastAFileThatIsNotXml()
        {
            using (EdfFolder folder = new EdfFolder())
            {
                // An unclosed root element, so this file fails to parse and is left out of the
                // list.
                folder.Write("Broken", "<Graphic>");
                folder.Write("C", "<Graphic />");
                GRElementWorkerTool tool = new GRElementWorkerTool(folder.Path);

                tool.SearchAllLinkedParts();

                Assert.Equal("C", Assert.Single(tool.GetLinkedPartList()).Name);
            }
        }

        [Fact]
        public void UpdateAllLinkedPartsUpdatesTheStaleOnesChildrenFirst()
        {
            using (EdfFolder folder = new EdfFolder())
            {
                folder.WriteChain();
                string c = folder.Read("C");
                GRElementWorkerTool tool = new GRElementWorkerTool(folder.Path);
                List<string> updating = new List<string>();
                tool.LinkedPartUpdating += (sender, e) => updating.Add(e.LinkedParthPath);
                tool.SearchAllLinkedParts();

                tool.UpdateAllLinkedParts();

                // B is rewritten before A, the only two stale files; C and X raise no event.
                Assert.Equal(new[] { "B", "A" }, updating);
                Assert.Equal(2, tool.SuccessfulUpdateCount);
                Assert.Contains(NewX, folder.Read("A"));
                Assert.Equal(c, folder.Read("C"));
            }
        }

        [Fact]
        public void UpdateFlagsReachTheLinkedPartsThatEmbedOne()
        {
            using (EdfFolder folder = new EdfFolder())
            {
                folder.WriteChain();
                GRElementWorkerTool tool = new GRElementWorkerTool(folder.Path);
                tool.SearchAllLinkedParts();
                GRElement a = tool.RetrieveLinkedPartTree("A");

                // Starts from no flags at all, so the next assertion shows only what setting X's
                // flag spreads.
                tool.ClearUpdateRequiredFlag();
                Assert.DoesNotContain(tool.GetLinkedPartList(), lp => lp.IsUpdateRequired);

                tool.SetUpdateRequiredFlag(tool.RetrieveLinkedPartTree("X"), true);
                // Flags in A, B, C, X order: X itself and A and B, which embed it (A through B),
                // are set; C is not.
                Assert.Equal(new[] { true, true, false, true }, tool.GetLinkedPartList().Select(lp => lp.IsUpdateRequired));
                Assert.True(a.Children[0].IsUpdateRequired);

                // Clearing under A also clears A's own flag.
                tool.ClearChildrenIsUpdateRequiredFlag(a);
                Assert.False(a.IsUpdateRequired);
                Assert.False(a.Children[0].IsUpdateRequired);
            }
        }

        [Fact]
        public void SetUpdateRequiredFlagToUpperFolderMarksTheFoldersAboveAndNotifies()
        {
            using (EdfFolder folder = new EdfFolder())
            {
                GRElement project = new GRElement("Project", ElementType.PjtFolder, false);
                GRElement station = new GRElement("Station", ElementType.StnFolder, false);
                project.Add(station);
                List<string> changed = new List<string>();
                project.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

                new GRElementWorkerTool(folder.Path).SetUpdateRequiredFlagToUpperFolder(station);

                Assert.True(station.IsUpdateRequired);
                Assert.True(project.IsUpdateRequired);
                // The project folder raises one change notification, named after the flag.
                Assert.Equal(new[] { "IsUpdateRequired" }, changed);
            }
        }

        [Fact]
        public void GetGraphicChildLinkedPartsListsTheGraphicsLinkedPartsWithTheirFlags()
        {
            using (EdfFolder folder = new EdfFolder())
            {
                folder.WriteChain();
                // The copy of X is empty and so differs from X's file; the copy of C matches C's
                // single Line.
                string graphic = folder.Write("G", "<Graphic><LinkedPart Name=\"X\" /><LinkedPart Name=\"C\"><Line /></LinkedPart></Graphic>");

                IList<GRElement> lps = new GRElementWorkerTool(folder.Path).GetGraphicChildLinkedParts(graphic);

                Assert.Equal(new[] { "X", "C" }, lps.Select(lp => lp.Name));
                Assert.Equal(new[] { true, false }, lps.Select(lp => lp.IsUpdateRequired));
            }
        }

        [Fact]
        public void CommitEdfUpdateWritesOrDropsThePendingGraphicUpdate()
        {
            using (EdfFolder folder = new EdfFolder())
            {
                folder.WriteChain();
                // The graphic lies beside the linked part folder, not in it, so it is not a linked
                // part of its own.
                string graphic = Path.Combine(Path.GetDirectoryName(folder.Path), "G.edf");
                File.WriteAllText(graphic, "<Graphic><LinkedPart Name=\"X\" /></Graphic>");
                string before = File.ReadAllText(graphic);
                GRElementWorkerTool tool = new GRElementWorkerTool(folder.Path);

                // Nothing is pending before UpdateGraphic, so commit reports false.
                Assert.False(tool.CommitEdfUpdate(graphic, true));

                tool.UpdateGraphic(graphic);
                Assert.True(tool.CommitEdfUpdate(graphic, false));
                // The rollback dropped the pending update, so there is nothing left to commit and
                // the file is unchanged.
                Assert.False(tool.CommitEdfUpdate(graphic, true));
                Assert.Equal(before, File.ReadAllText(graphic));

                tool.UpdateGraphic(graphic);
                // ClearCache drops the pending update just as a rollback does.
                tool.ClearCache();
                Assert.False(tool.CommitEdfUpdate(graphic, true));

                tool.UpdateGraphic(graphic);
                Assert.True(tool.CommitEdfUpdate(graphic, true));
                Assert.Contains(NewX, File.ReadAllText(graphic));
            }
        }

        [Fact]
        public void OnUpdateErrorNamesAnEmbeddedLinkedPartThatHasNoFile()
        {
            using (EdfFolder folder = new EdfFolder())
            {
                folder.Write("X", "<Graphic><Circle Radius=\"5\" /></Graphic>");
                // Ghost has no file; X's copy is empty and stale.
                folder.Write("A", "<Graphic><LinkedPart Name=\"Ghost\"><Line /></LinkedPart><LinkedPart Name=\"X\" /></Graphic>");
                GRElementWorkerTool tool = new GRElementWorkerTool(folder.Path);
                List<string> errors = new List<string>();
                tool.OnUpdateError += (sender, args) => errors.Add(args.Message);
                tool.SearchAllLinkedParts();

                tool.UpdateAllLinkedParts();

                // One error, naming the missing linked part.
                Assert.Contains("Ghost", Assert.Single(errors));
                // The Ghost copy is kept as it was, while the X copy beside it is still refreshed.
                Assert.Contains("<Line />", folder.Read("A"));
                Assert.Contains(NewX, folder.Read("A"));
            }
        }
    }
}
