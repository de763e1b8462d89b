namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LPUpdateHelper
{
    using System;
    using System.Collections.Generic;
    using Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate;

    using Node = Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate.Node;

    /// <summary>
    /// GRElementWorker tool class
    /// </summary>
    public class GRElementWorkerTool : GRElementWorkerBuilder
    {
        #region Member variables

        /// <summary>
        /// Count of linked parts that was sucessfuly updated.
        /// </summary>
        int successfulUpdateCount;
        #endregion Member variables

        #region GRELementEvents
        /// <summary>
        /// Fired when error occurs while updating graphic elements.
        /// </summary>
        public event LinkedPartErrHandler OnUpdateError;

        #endregion GRELementEvents

        #region Constructor

        /// <summary>
        /// Initializes a new instance of GRElementWorker class
        /// </summary>
        /// <param name="linkedPartFolder">The top linked part folder.</param>
        public GRElementWorkerTool(string linkedPartFolder)
            : base(linkedPartFolder)
        {
            // Library update errors are re-raised as this class's OnUpdateError.
            this.lpUpdateLib.OnUpdateError += this.OnLinkedPartError;
        }
        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Linked part manager tool
        /// </summary>
        /// <returns>Linked part manager tool instance</returns>
        internal override ILinkedPartsManager CreateLinkedPartsManager()
        {
            // Called from the base constructor, before this constructor's body runs.
            return new LinkedPartsManagerTool();
        }

        protected override void CreateManagementInformation(ref GRElement top)
        {
            // Unlike the base version, the tree is not released: LinkedPartsManagerTool keeps it
            // as its root and indexes its children directly.
            this.theLPManager.CreateManagementInformation(top);
        }


        /// <summary>
        /// Clear all graphic files managed by LP update module.
        /// </summary>
        public void ClearCache()
        {
            this.lpUpdateLib.ClearCache();
        }

        /// <summary>
        /// Explicitly register edf file to be managed by LP update module
        /// Note that EDF updated is not committed with this method.
        /// </summary>
        /// <param name="edfFullPath">Full path to the edf file to be managed.</param>
        public void UpdateGraphic(string edfFullPath)
        {
            this.lpUpdateLib.UpdateGraphic(edfFullPath);
        }

        /// <summary>
        /// Commit edfileUpdate operation
        /// </summary>
        /// <param name="edfFullName">Full path to the edf file wich edit commit/rollback</param>
        /// <param name="commit">true if commit edfileUpdate operation; false if rollback</param>
        /// <returns></returns>
        public bool CommitEdfUpdate(string edfFullName, bool commit)
        {
            return this.lpUpdateLib.CommitEdfUpdate(edfFullName, commit);
        }
        /// <summary>
        /// Retrieves the linked part tree.
        /// </summary>
        /// <param name="linkedPart">Linked part name.</param>
        /// <returns>Linked part tree.</returns>
        public GRElement RetrieveLinkedPartTree(string linkedPart)
        {
            return this.theLPManager.GetLinkedPartTree(linkedPart);
        }

        /// <summary>
        /// Retrieves the top of the linked part tree.
        /// </summary>
        /// <returns>Top element.</returns>
        public GRElement RetrieveLinkedPartTop()
        {
            return this.theLPManager.Top;
        }

        /// <summary>
        /// Updates all linked parts.
        /// </summary>
        public override void UpdateAllLinkedParts()
        {
            // The full update list is built before any update runs, so flags cleared during the
            // loop do not change which parts are visited.
            this.InitializeLinkedPartsUpdate();

            IEnumerator<GRElement> iter = this.RetrieveLinkedPartsUpdateList();

            while (iter.MoveNext())
            {
                try
                {
                    // An exception for one part is logged and the loop goes on;
                    // SuccessfulUpdateCount counts only parts that finish.
                    this.UpdateLinkedPart(iter.Current);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(ex.Message, ex);
                }
            }

            this.FinalizeLinkedPartsUpdate();
        }

        /// <summary>
        /// Initializes the linked parts update.
        /// </summary>
        public void InitializeLinkedPartsUpdate()
        {
            // Reset on each run, so SuccessfulUpdateCount reports only the latest run.
            this.successfulUpdateCount = 0;
        }

        /// <summary>
        /// Retrieves the linked parts to update.
        /// </summary>
        /// <returns>Linked parts to update.</returns>
        public IEnumerator<GRElement> RetrieveLinkedPartsUpdateList()
        {
            IList<GRElement> updateList = new List<GRElement>();
            this.GetLinkedPartUpdateList(this.theLPManager.Top, updateList);
            return updateList.GetEnumerator();
        }

        /// <summary>
        /// Post-order collection: nested parts are added before the parts that contain them, which
        /// is the order the update loop follows. Only elements with children are considered.
        /// </summary>
        private void GetLinkedPartUpdateList(GRElement parent, IList<GRElement> updateList)
        {
            if (parent.HasChildren)
            {
                // Looked up by name, so the flag test and the added entry use the manager's
                // element, not this occurrence in the tree.
                GRElement parentLp = this.theLPManager.GetLinkedPartTree(parent.Name);
                foreach (GRElement child in parent.Children)
                {
                    if (child.HasChildren)
                    {
                        // A child whose tracked element is already listed is not descended into
                        // again, so a part shared by several parents is not walked twice.
                        if (!updateList.Contains(this.theLPManager.GetLinkedPartTree(child.Name)))
                        {
                            this.GetLinkedPartUpdateList(child, updateList);
                        }
                    }
                }

                if (parentLp != null && parentLp.ElmType == ElementType.LinkPart && parentLp.IsUpdateRequired)
                {
                    updateList.Add(parentLp);
                }
            }
        }

        /// <summary>
        /// Updates the linked part.
        /// </summary>
        /// <param name="linkedPart">Linked part.</param>
        public void UpdateLinkedPart(GRElement linkedPart)
        {
            // The cycle check throws CyclicReferenceException before the library is called; flags
            // and the count change only after the update returns.
            this.FireLinkedPartUpdating(linkedPart.Name);
            this.theLPManager.ValidateLinkedPartChildren(linkedPart);

            // Update.
            this.lpUpdateLib.UpdateLinkedPart(linkedPart);

            linkedPart.IsUpdateRequired = false;
            // Clears flags on the whole subtree below, not only on this element.
            this.ClearChildrenIsUpdateRequiredFlag(linkedPart);

            this.successfulUpdateCount++;
        }

        /// <summary>
        /// Finalizes the linked parts update.
        /// </summary>
        public void FinalizeLinkedPartsUpdate()
        {
        }

        /// <summary>
        /// Clears the update required flag of the element and its children.
        /// </summary>
        /// <param name="parent">Parent element.</param>
        public void ClearChildrenIsUpdateRequiredFlag(GRElement parent)
        {
            // Recursive with no cycle check; UpdateLinkedPart validates for cycles before it calls
            // this.
            parent.IsUpdateRequired = false;
            foreach (GRElement child in parent.Children)
            {
                this.ClearChildrenIsUpdateRequiredFlag(child);
            }
        }

        /// <summary>
        /// Gets the linked parts under the top.
        /// </summary>
        /// <returns>Linked part list.</returns>
        public IList<GRElement> GetLinkedPartList()
        {
            return this.theLPManager.GetLinkedPartList();
        }

        /// <summary>
        /// Sets the update required flag of the linked part.
        /// </summary>
        /// <param name="lpElem">Linked part.</param>
        /// <param name="isUpdateRequired">Update required flag.</param>
        public void SetUpdateRequiredFlag(GRElement lpElem, bool isUpdateRequired)
        {
            this.theLPManager.SetUpdateRequiredFlag(lpElem.Name, isUpdateRequired);
        }

        /// <summary>
        /// Clears all update required flags.
        /// </summary>
        public void ClearUpdateRequiredFlag()
        {
            this.theLPManager.ClearAllUpdateRequiredFlags();
        }

        /// <summary>
        /// Gets the top level linked parts used in the graphic.
        /// </summary>
        /// <param name="fullPath">Full path of the graphic.</param>
        /// <returns>Linked parts.</returns>
        public IList<GRElement> GetGraphicChildLinkedParts(string fullPath)
        {
            IList<GRElement> retVal = new List<GRElement>();

            List<string> lpList;
            List<bool> lpUpdateList;
            // Read as parallel lists: the flag at index i belongs to the name at index i. If
            // either list is null the result is empty.
            this.lpUpdateLib.RetrieveTopLevelLinkedParts(fullPath, out lpList, out lpUpdateList);

            if (lpList != null && lpUpdateList != null)
            {
                for (int i = 0; i < lpList.Count; i++)
                {
                    string lpName = lpList[i];
                    GRElement elm = new GRElement(lpName, ElementType.LinkPart, lpUpdateList[i]);
                    if (elm != null)
                    {
                        retVal.Add(elm);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Sets update required flag for all upper folder.
        /// </summary>
        /// <param name="aFolder">Folder.</param>
        public void SetUpdateRequiredFlagToUpperFolder(GRElement aFolder)
        {
            // Only the four folder types are marked, so the walk never climbs through a linked
            // part.
            if (aFolder.ElmType == ElementType.Folder ||
                aFolder.ElmType == ElementType.LptFolder ||
                aFolder.ElmType == ElementType.PjtFolder ||
                aFolder.ElmType == ElementType.StnFolder)
            {
                // An already marked folder returns at once; this stops repeated walks above it and
                // ends the climb on cyclic parent links.
                if (!aFolder.IsUpdateRequired)
                {
                    aFolder.IsUpdateRequired = true;
                    if (aFolder.Parents.Count != 0)
                    {
                        foreach (GRElement parent in aFolder.Parents)
                        {
                            if (!parent.IsUpdateRequired)
                            {
                                this.SetUpdateRequiredFlagToUpperFolder(parent);
                            }
                        }
                    }
                }
            }
        }
        #endregion Public Methods

        #region Accessor

        /// <summary>
        /// Count of linked parts that was sucessfuly updated.
        /// </summary>
        public int SuccessfulUpdateCount
        {
            get { return this.successfulUpdateCount; }
        }

        /// <summary>
        /// Search the linked part.
        /// </summary>
        /// <param name="lpName">Linked part name.</param>
        public override void SearchLinkedPart(string lpName)
        {
            try
            {
                this.FireLinkedPartSearching(lpName);
                Logger.Instance.Trace("Searching linked part: " + lpName);
                // Unlike the base search, this calls RetrieveLinkedPartInfo rather than
                // RetrieveNestedLinkedPartInfo.
                Node lpNode = this.lpUpdateLib.RetrieveLinkedPartInfo(lpName);
                if (lpNode != null)
                {
                    this.linkedPartsNodesFound.Add(lpNode);
                }
            }
            catch (LinkedPartException e)
            {
                Logger.Instance.Info(e.Message, e);
            }
        }
        #endregion Accessor

        #region Private Methods

        private void OnLinkedPartError(object sender, LinkedPartErrorEventArgs args)
        {
            if (this.OnUpdateError != null)
            {
                this.OnUpdateError(this, args);
            }
        }

        #endregion Private Methods
    }
}
