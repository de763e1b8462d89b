/*
 * Tests LinkedPartUpdater and LockFile directly on folders of graphic files. The tests cover
 * copying an edited linked part into every file that embeds it, progress reporting, and locking a
 * folder against a second updater. They also cover remembering the process id of the last lock
 * holder and detecting reference cycles.
 */
namespace LPUpdateHelper.Tests
{
    using System;
    using System.Collections.Generic;
    using Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate;
    using Welbetor.IA.iPCS.Platform.View.Graphic.Common.LPUpdateHelper;
    using Xunit;

    public class LinkedPartUpdaterTests
    {
        /// <summary>
        /// This is the content X is expected to have after WriteChain. Finding it in a parent file
        /// shows that the parent's copy was refreshed.
        /// </summary>
        const string NewX = "<Circle Radius=\"5\" />";

        [Fact]
        public void UpdateAllParentLinkedPartsRewritesEveryLinkedPartThatEmbedsTheEditedOne()
        {
            using (EdfFolder folder = new EdfFolder())
            using (LinkedPartUpdater updater = new LinkedPartUpdater(folder.Path))
            {
                // The assertions below expect this chain to have B embed X, A embed B, and C stay
                // outside the chain.
                folder.WriteChain();
                string c = folder.Read("C");

                IList<Uri> updated = updater.UpdateAllParentLinkedParts(new Uri(folder.FileOf("X")));

                // Order matters: B, the direct parent, is expected before A, which reaches X only
                // through B.
                Assert.Equal(new[] { new Uri(folder.FileOf("B")), new Uri(folder.FileOf("A")) }, updated);
                Assert.Contains(NewX, folder.Read("B"));
                Assert.Contains(NewX, folder.Read("A"));
                // C is expected to be untouched byte for byte.
                Assert.Equal(c, folder.Read("C"));
            }
        }

        [Fact]
        public void UpdateAllParentLinkedPartsOfAnUnknownLinkedPartChangesNoFile()
        {
            using (EdfFolder folder = new EdfFolder())
            using (LinkedPartUpdater updater = new LinkedPartUpdater(folder.Path))
            {
                folder.WriteChain();
                string b = folder.Read("B");

                // A linked part that no file embeds yields an empty list, and no file is
                // rewritten.
                Assert.Empty(updater.UpdateAllParentLinkedParts(new Uri(folder.FileOf("Unknown"))));
                Assert.Equal(b, folder.Read("B"));
            }
        }

        [Fact]
        public void UpdateAllParentLinkedPartsReportsItsProgress()
        {
            using (EdfFolder folder = new EdfFolder())
            using (LinkedPartUpdater updater = new LinkedPartUpdater(folder.Path))
            {
                folder.WriteChain();
                List<int> progress = new List<int>();
                List<string> messages = new List<string>();

                // The callback receives a percentage and a message for each step of the run.
                IList<Uri> updated = updater.UpdateAllParentLinkedParts(
                    new Uri(folder.FileOf("X")),
                    (value, message) => { progress.Add(value); messages.Add(message); });

                // Exactly five reports are expected, rising from 0 to 100.
                Assert.Equal(new[] { 0, 5, 10, 30, 100 }, progress);
                Assert.All(messages, message => Assert.False(string.IsNullOrEmpty(message)));
                // The third report is expected to name the path of the edited file.
                Assert.Contains(folder.FileOf("X"), messages[2]);
                Assert.Equal(new[] { new Uri(folder.FileOf("B")), new Uri(folder.FileOf("A")) }, updated);
            }
        }

        [Fact]
        public void ASecondLockOnTheSameFolderCollidesUntilTheFirstIsReleased()
        {
            using (EdfFolder folder = new EdfFolder())
            using (LinkedPartUpdater first = new LinkedPartUpdater(folder.Path))
            using (LinkedPartUpdater second = new LinkedPartUpdater(folder.Path))
            {
                first.Lock();
                // Both updaters share one folder, so while the first holds the lock the second is
                // expected to fail at once with CollisionException.
                Assert.Throws<CollisionException>(() => second.Lock());

                first.Unlock();
                // Once the first releases the lock, the second can take it.
                second.Lock();
                second.Unlock();
            }
        }

        [Fact]
        public void ALockFindsThePidThatThePreviousLockOfTheFolderLeft()
        {
            using (EdfFolder folder = new EdfFolder())
            {
                // Adding one gives a process id other than this process's own id.
                int otherPid = System.Diagnostics.Process.GetCurrentProcess().Id + 1;
                // The lock file holds the holder's process id as the four bytes from BitConverter.
                // Writing it here makes it look as if another process took the last lock.
                System.IO.File.WriteAllBytes(folder.Path + @"\LinkedPartUpdateLockFile.lock", BitConverter.GetBytes(otherPid));
                LockFile first = new LockFile(folder.Path);
                first.Lock();
                first.Unlock();
                LockFile second = new LockFile(folder.Path);
                second.Lock();
                second.Unlock();

                // The first lock found the other id, so it reports a different previous user. The
                // second lock found the id the first left on unlocking, which is this process's.
                Assert.False(first.IsSamePreviousUser());
                Assert.True(second.IsSamePreviousUser());
            }
        }

        [Fact]
        public void CyclicReferencesAreReportedWhileUpdatingAndRefusedWhenValidating()
        {
            using (EdfFolder folder = new EdfFolder())
            using (LinkedPartUpdater updater = new LinkedPartUpdater(folder.Path))
            {
                folder.Write("X", "<Graphic><Circle /></Graphic>");
                folder.Write("A", "<Graphic><LinkedPart Name=\"B\" /><LinkedPart Name=\"X\" /></Graphic>");
                // A and B embed each other and both embed X, so working outward from X runs into a
                // cycle.
                folder.Write("B", "<Graphic><LinkedPart Name=\"A\" /><LinkedPart Name=\"X\" /></Graphic>");
                List<string> found = new List<string>();
                updater.LinkedPartCyclicRefFound += (sender, args) => found.Add(args.Message);

                // Starting from X, the update is expected to finish and report the cycle through
                // LinkedPartCyclicRefFound.
                updater.UpdateAllParentLinkedParts(new Uri(folder.FileOf("X")));

                Assert.NotEmpty(found);
                // Starting from A, which lies on the cycle, the update is expected to throw
                // instead.
                Assert.Throws<CyclicReferenceException>(() => updater.UpdateAllParentLinkedParts(new Uri(folder.FileOf("A"))));
            }
        }
    }
}
