using System;
using System.Collections.Generic;
using System.IO;
using Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate;
using Welbetor.IA.iPCS.Platform.View.Graphic.Common.LPUpdateHelper;


namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LPUpdateHelper
{
    public delegate void FeedbackProgress(int progress, String message);

    /// <summary>
    /// Runs one update pass for a linked part and its parents through a worker rooted at one
    /// folder. It collects the parts changed during the pass. Dispose releases the worker.
    /// </summary>
    public class LinkedPartUpdater : IDisposable
    {
        public event LinkedPartErrHandler LinkedPartCyclicRefFound;

        GRElementWorkerBuilder aWorker;
        /// <summary>
        /// Filled by the worker's icon-changed event and cleared at the start of each pass. The
        /// same list instance is returned to callers, so its contents change on the next pass.
        /// </summary>
        List<Uri> updatedLinkedParts;
        private string linkedPartFolder;

        public LinkedPartUpdater(String linkedPartFolder)
        {
            this.aWorker = new GRElementWorkerBuilder(linkedPartFolder);
            updatedLinkedParts = new List<Uri>();
            this.linkedPartFolder = linkedPartFolder;

            aWorker.LinkedPartIconChanged += new LinkedPartIconRefreshedEventHandler(aWorker_LinkedPartIconChanged);
            aWorker.LinkedPartCyclicRefFound += new LinkedPartErrHandler(aWorker_LinkedPartCyclicRefFound);
        }

        private void aWorker_LinkedPartCyclicRefFound(object sender, LinkedPartErrorEventArgs args)
        {
            if (LinkedPartCyclicRefFound != null)
                LinkedPartCyclicRefFound(sender, args);
        }

        void aWorker_LinkedPartIconChanged(LinkedPartIconRfrhEvtArgs e)
        {
            // Each icon refresh appends its part, and duplicates are not filtered here.
            updatedLinkedParts.Add(e.LinkedPartUnderUpdate);
        }

        public void Lock()
        {
            this.aWorker.Lock();
        }

        public void Unlock()
        {
            this.aWorker.Unlock();
        }

        /// <summary>
        /// Updates all the linked parts which are references of the given linkedPart
        /// The searching of All Parent Linked parts read the from the graphic-files to find if the
        /// current LinkedPart is a reference or not. While actual update of the parent linked parts 
        /// happens with no reference to the actual graphics files.
        /// </summary>
        /// <param name="aLinkedPartName"> LinkedPart file name as given by the user. </param>
        /// <returns>List of updated linkedparts</returns>
        public IList<Uri> UpdateAllParentLinkedParts(Uri aLinkedPartName)
        {
            // The worker works with bare part names, so a path ending in Pump.lp gives Pump.
            String linkedPartName = System.IO.Path.GetFileNameWithoutExtension(aLinkedPartName.LocalPath);
            // Each pass starts by initializing the worker before any search.
            aWorker.Initialize();

            Logger.Instance.Trace("LinkedPartUpdater::UpdateAllParentLinkedParts Start of updating " + linkedPartName);
            // beforeStart times the whole pass. start is reset for each phase and only feeds the
            // trace lines.
            DateTime beforeStart = System.DateTime.Now;

            DateTime start = System.DateTime.Now;

            this.aWorker.SearchAllLinkedParts();

            TimeSpan elapsed = System.DateTime.Now - start;

            Logger.Instance.Trace("LinkedPartUpdater::UpdateAllParentLinkedParts, Time taken for Searching: " + elapsed.TotalMilliseconds);

            // The list is cleared after the search, so icon events raised while searching are
            // dropped. It then holds only parts touched by validation and the updates.
            updatedLinkedParts.Clear();
            start = System.DateTime.Now;

            // Validating first
            this.aWorker.ValidateLinkedPartChildren(linkedPartName);

            this.aWorker.UpdateThisLinkedPart(linkedPartName);
            
            elapsed = System.DateTime.Now - start;

            Logger.Instance.Trace("LinkedPartUpdater::UpdateAllParentLinkedParts, Time taken for UpdateThisLinkedPart ( " + linkedPartName + " ): " + elapsed.TotalMilliseconds);

            start = System.DateTime.Now;

            this.aWorker.UpdateParentLinkedPart(linkedPartName);            
            
            elapsed = System.DateTime.Now - start;

            Logger.Instance.Trace("LinkedPartUpdater::UpdateAllParentLinkedParts, Time taken for UpdateParentLinkedPart ( " + linkedPartName + " ): " + elapsed.TotalMilliseconds);

            String pathofLp = String.Empty;
            // The part's own full path is resolved from the folder and removed. The returned list
            // then holds only other parts that were changed.
            Util.Exists(linkedPartFolder, linkedPartName, out pathofLp);
            Uri aUri = new Uri(pathofLp);
            updatedLinkedParts.Remove(aUri);

            elapsed = System.DateTime.Now - beforeStart;

            Logger.Instance.Trace("LinkedPartUpdater::UpdateAllParentLinkedParts, Total time taken for Updating ( " + linkedPartName + " ): " + elapsed.TotalMilliseconds);

            return updatedLinkedParts;
        }

        /// <summary>
        /// Updates all the linked parts which are references of the given linkedPart
        /// The searching of All Parent Linked parts read the from the graphic-files to find if the
        /// current LinkedPart is a reference or not. While actual update of the parent linked parts 
        /// happens with no reference to the actual graphics files.
        /// </summary>
        /// <param name="aLinkedPartName"> LinkedPart file name as given by the user. </param>
        /// <param name="ReportProgress"> This is a callback function that reports progress. </param>
        /// <returns>List of updated linkedparts</returns>

        public IList<Uri> UpdateAllParentLinkedParts(Uri aLinkedPartName, FeedbackProgress ReportProgress)
        {
            // Runs the same pass as the overload above, with progress reported at 0, 5, 10, 30 and
            // 100 percent. ReportProgress is called without a null check, so it must be supplied.
            String linkedPartName = System.IO.Path.GetFileNameWithoutExtension(aLinkedPartName.LocalPath);
            ReportProgress(0, Resources.LphProgressInitializing);
            aWorker.Initialize();

            Logger.Instance.Trace("LinkedPartUpdater::UpdateAllParentLinkedParts Start of updating " + linkedPartName);
            DateTime beforeStart = System.DateTime.Now;

            DateTime start = System.DateTime.Now;

            ReportProgress(5, Resources.LphProgressSearching);

            this.aWorker.SearchAllLinkedParts();

            TimeSpan elapsed = System.DateTime.Now - start;

            Logger.Instance.Trace("LinkedPartUpdater::UpdateAllParentLinkedParts, Time taken for Searching: " + elapsed.TotalMilliseconds);

            updatedLinkedParts.Clear();
            start = System.DateTime.Now;

            ReportProgress(10, String.Format(Resources.LphProgressUpdating, aLinkedPartName.LocalPath));

            this.aWorker.ValidateLinkedPartChildren(linkedPartName);

            this.aWorker.UpdateThisLinkedPart(linkedPartName);

            elapsed = System.DateTime.Now - start;

            Logger.Instance.Trace("LinkedPartUpdater::UpdateAllParentLinkedParts, Time taken for UpdateThisLinkedPart ( " + linkedPartName + " ): " + elapsed.TotalMilliseconds);

            start = System.DateTime.Now;

            ReportProgress(30, Resources.LphProgressUpdatingParents);

            this.aWorker.UpdateParentLinkedPart(linkedPartName);

            elapsed = System.DateTime.Now - start;

            Logger.Instance.Trace("LinkedPartUpdater::UpdateAllParentLinkedParts, Time taken for UpdateParentLinkedPart ( " + linkedPartName + " ): " + elapsed.TotalMilliseconds);

            // 100 is reported before the part's own path is removed. The remaining steps only
            // touch the in-memory list.
            ReportProgress(100, Resources.LphProgressDone);
            String pathofLp = String.Empty;
            Util.Exists(linkedPartFolder, linkedPartName, out pathofLp);
            Uri aUri = new Uri(pathofLp);
            updatedLinkedParts.Remove(aUri);

            elapsed = System.DateTime.Now - beforeStart;

            Logger.Instance.Trace("LinkedPartUpdater::UpdateAllParentLinkedParts, Total time taken for Updating ( " + linkedPartName + " ): " + elapsed.TotalMilliseconds);


            return updatedLinkedParts;
        }


        #region IDisposable Members

        public void Dispose()
        {
            this.aWorker.Dispose();
            // Stops the finalizer from disposing the worker a second time after an explicit
            // Dispose.
            GC.SuppressFinalize(this);
        }

        ~LinkedPartUpdater()
        {
            // Releases the worker when callers never call Dispose. This runs on the finalizer
            // thread.
            this.Dispose();
        }

        #endregion
    }
}
