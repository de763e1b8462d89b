namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LPUpdateHelper
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate;

    using Node = Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate.Node;

    /// <summary>
    /// GRElementWorker tool class
    /// </summary>
    public class GRElementWorkerBuilder : IDisposable
    {
        #region Member variables

        /// <summary>
        /// Lock and Unlock only forward to this object, which is created on the top linked part
        /// folder.
        /// </summary>
        private LockFile lockFile;

        /// <summary>
        /// The LPManager
        /// </summary>
        internal ILinkedPartsManager theLPManager;

        /// <summary>
        /// The LinkedPartUpdateManager.
        /// </summary>
        internal LinkedPartUpdateLibAccess lpUpdateLib;

        protected string linkedPartFolder;

        /// <summary>
        /// Linked part nodes that have been found.
        /// </summary>
        protected IList<Node> linkedPartsNodesFound = new List<Node>();

        #endregion Member variables

        #region Events

        public event LinkedPartSearchingEventHandler LinkedPartSearching;

        public event LinkedPartUpdatingEventHandler LinkedPartUpdating;

        internal event LinkedPartIconRefreshedEventHandler LinkedPartIconChanged;

        internal event LinkedPartErrHandler LinkedPartCyclicRefFound;

        #endregion Events

        #region Constructor

        /// <summary>
        /// Initializes a new instance of GRElementWorker class
        /// </summary>
        /// <param name="linkedPartFolder">The top linked part folder.</param>
        public GRElementWorkerBuilder(string linkedPartFolder)
        {
            this.lpUpdateLib = new LinkedPartUpdateLibAccess(linkedPartFolder);
            this.lockFile = new LockFile(linkedPartFolder);
            // This virtual call runs before linkedPartFolder is assigned below and before any
            // derived constructor body, so an override must not depend on either.
            this.theLPManager = this.CreateLinkedPartsManager();

            this.linkedPartFolder = linkedPartFolder;

            // Re-raises the library's icon change notices as this class's internal event.
            this.lpUpdateLib.LinkedPartIconChanged += this.lpUpdateLib_OnLinkedPartIconChanged;
        }
        #endregion Constructor

        #region Public Methods

        private void lpUpdateLib_OnLinkedPartIconChanged(LinkedPartIconRfrhEvtArgs e)
        {
            if (LinkedPartIconChanged != null)
            {
                LinkedPartIconChanged(e);
            }
        }

        /// <summary>
        /// Linked part manager builder
        /// </summary>
        /// <returns>Linked part manager builder instance</returns>
        internal virtual ILinkedPartsManager CreateLinkedPartsManager()
        {
            return new LinkedPartsManagerBuilder();
        }

        /// <summary>
        /// Initializes graphic elements.
        /// </summary>
        public void Initialize()
        {
            // Drops the manager's current tree; the next search rebuilds it.
            this.theLPManager.ClearManagementInformation();
        }

        /// <summary>
        /// lock
        /// </summary>
        public void Lock()
        {
            this.lockFile.Lock();
        }

        /// <summary>
        /// Unlock
        /// </summary>
        public void Unlock()
        {
            this.lockFile.Unlock();
        }

        /// <summary>
        /// Search all linked parts.
        /// </summary>
        public virtual void SearchAllLinkedParts()
        {
            // Order matters: cache and found nodes are cleared, every listed part is searched, and
            // only then is the tree built from the accumulated nodes.
            this.InitializeLinkedPartSearch();
            this.RetrieveAllLinkedParts();
            this.FinalizeLinkedPartSearch();
        }

        /// <summary>
        /// LPを検索する一覧の取得。
        /// </summary>
        /// <returns></returns>
        public string[] RetrieveLinkedPartsSearchList()
        {
            return this.lpUpdateLib.RetrieveAllLinkedParts();
        }

        /// <summary>
        /// LPの検索初期処理。
        /// </summary>
        public void InitializeLinkedPartSearch()
        {
            // Clearing both keeps nodes from an earlier search out of the next tree.
            this.lpUpdateLib.ClearCache();
            this.linkedPartsNodesFound.Clear();
        }

        /// <summary>
        /// Search the linked part.
        /// </summary>
        /// <param name="lpName">Linked part name.</param>
        public virtual void SearchLinkedPart(string lpName)
        {
            // A LinkedPartException for one part is logged at info level and the part is left out,
            // so the rest of the search goes on. A null node is skipped as well.
            try
            {
                this.FireLinkedPartSearching(lpName);
                Logger.Instance.Trace("Searching linked part: " + lpName);
                Node lpNode = this.lpUpdateLib.RetrieveNestedLinkedPartInfo(lpName);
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

        /// <summary>
        /// LPの検索終了処理。
        /// </summary>
        public void FinalizeLinkedPartSearch()
        {
            // The root takes the last segment of the folder path: a folder path ending in Parts
            // gives a root named Parts.
            string name = new DirectoryInfo(this.linkedPartFolder).Name;
            // The root starts as not needing an update and is marked if any found part needs one.
            GRElement top = new GRElement(name, ElementType.LptFolder, false);

            foreach (Node node in this.linkedPartsNodesFound)
            {
                if (node != null)
                {
                    GRElement elm = new GRElement(node);

                    if (elm.IsUpdateRequired)
                    {
                        top.IsUpdateRequired = true;
                    }

                    // Add skips only the same instance, and each node makes a new element, so two
                    // nodes with the same name both become children here.
                    top.Add(elm);
                }
            }

            // Passed by ref so the base implementation can also null the caller's variable after
            // releasing the tree.
            this.CreateManagementInformation(ref top);
        }

        /// <summary>
        /// The builder manager copies the tree into its own elements, so the temporary tree is
        /// unlinked afterwards. The tool override keeps it because its manager uses it directly.
        /// </summary>
        protected virtual void CreateManagementInformation(ref GRElement top)
        {
            this.theLPManager.CreateManagementInformation(top);
            this.ReleaseGRElement(top);
            top = null;
        }

        /// <summary>
        /// Search all linked parts.
        /// </summary>
        protected void RetrieveAllLinkedParts()
        {
            Logger.Instance.Trace("Start Search linked parts");

            string[] lpList = this.RetrieveLinkedPartsSearchList();

            if (lpList != null)
            {
                foreach (string lpName in lpList)
                {
                    this.SearchLinkedPart(lpName);
                }
            }

            Logger.Instance.Trace("End Search linked parts");
        }

        /// <summary>
        /// Post-order unlinking: leaves lose their parent links, and inner elements lose their
        /// child lists once their children are handled.
        /// </summary>
        private void ReleaseGRElement(GRElement subTop)
        {
            if (subTop.Children.Count == 0)
            {
                subTop.Parents.Clear();
                return;
            }

            foreach (GRElement ele in subTop.Children)
            {
                this.ReleaseGRElement(ele);
            }

            // Cleared only after the loop, since changing the list inside foreach would throw.
            subTop.Children.Clear();
        }

        /// <summary>
        /// Updates the parent linked parts.
        /// </summary>
        /// <param name="aLinkedPartName">Linked part name.</param>
        public void UpdateParentLinkedPart(string aLinkedPartName)
        {
            // An unknown name returns without touching any flags.
            GRElement aLinkedPart = this.theLPManager.GetLinkedPartTree(aLinkedPartName);
            if (aLinkedPart == null)
            {
                return;
            }

            // All flags are cleared first, so only this part and the parents marked from it are
            // updated.
            this.theLPManager.ClearAllUpdateRequiredFlags();
            this.theLPManager.SetUpdateRequiredFlag(aLinkedPartName, true);
            this.UpdateAllLinkedParts();
        }

        /// <summary>
        /// Updates all linked parts.
        /// </summary>
        public virtual void UpdateAllLinkedParts()
        {
            // Starts at the manager's root; only LinkPart elements are ever updated, so a folder
            // root is only walked through.
            this.UpdateMyChildren(this.theLPManager.Top);
        }

        /// <summary>
        /// Depth first, children before parent, so a part is updated only after the parts it
        /// contains. Children without children of their own are never visited, so leaves are not
        /// updated.
        /// </summary>
        private void UpdateMyChildren(GRElement aParent)
        {
            if (!aParent.HasChildren)
            {
                return;
            }

            foreach (GRElement child in aParent.Children)
            {
                if (child.HasChildren)
                {
                    try
                    {
                        // The cycle check runs before descending, so a cyclic branch is skipped
                        // instead of recursing without end.
                        this.theLPManager.ValidateLinkedPartChildren(child);
                        this.UpdateMyChildren(child);
                    }
                    catch (CyclicReferenceException ex)
                    {
                        // With no subscriber the cycle goes unreported and the loop moves on to
                        // the next child.
                        if (this.LinkedPartCyclicRefFound != null)
                        {
                            string errMsg = string.Format(Resources.LphCyclicRefEventMsg, child.Name) + ex.Message;
                            this.LinkedPartCyclicRefFound(
                                this,
                                new LinkedPartErrorEventArgs(errMsg));
                        }
                    }
                }
            }

            // 更新要求状態、かつLPのみ更新
            if (aParent.ElmType == ElementType.LinkPart && aParent.IsUpdateRequired)
            {
                // Fired before the attempt, so listeners also see parts whose update then fails.
                this.FireLinkedPartUpdating(aParent.Name);
                try
                {
                    this.lpUpdateLib.UpdateLinkedPart(aParent);
                    // Cleared only after a successful update; a LinkedPartException leaves the
                    // flag set.
                    aParent.IsUpdateRequired = false;
                }
                catch (LinkedPartException e)
                {
                }
            }
        }

        /// <summary>
        /// Updates the linked parts.
        /// </summary>
        /// <param name="aLinkedPartName">Linked part name.</param>
        public void UpdateThisLinkedPart(string aLinkedPartName)
        {
            // Unknown names stop here, which also ends the recursion for children the manager does
            // not track.
            GRElement aLinkedPart = this.theLPManager.GetLinkedPartTree(aLinkedPartName);
            if (aLinkedPart == null)
            {
                return;
            }

            this.UpdateThisLinkedPart(aLinkedPart);
        }

        /// <summary>
        /// Children are looked up by name, so the manager's element is updated rather than this
        /// child instance. Runs whatever the update flags say and leaves them unchanged. Elements
        /// without children are not updated.
        /// </summary>
        private void UpdateThisLinkedPart(GRElement target)
        {
            if (!target.HasChildren)
            {
                return;
            }

            foreach (GRElement child in target.Children)
            {
                this.UpdateThisLinkedPart(child.Name);
            }

            try
            {
                this.lpUpdateLib.UpdateLinkedPart(target);
            }
            catch (LinkedPartException e)
            {
            }
        }

        /// <summary>
        /// Validate the childrens of linked part.
        /// </summary>
        /// <param name="aLinkedPartName">Linked part name.</param>
        public void ValidateLinkedPartChildren(string aLinkedPartName)
        {
            GRElement aLinkedPart = this.theLPManager.GetLinkedPartTree(aLinkedPartName);
            if (aLinkedPart == null)
            {
                return;
            }

            this.theLPManager.ValidateLinkedPartChildren(aLinkedPart);
        }

        /// <summary>
        /// Notify of linked part searching.
        /// </summary>
        /// <param name="linkedPartPath">Linked part path.</param>
        protected void FireLinkedPartSearching(string linkedPartPath)
        {
            this.OnLinkedPartSearching(new LinkedPartSearchingEventArgs(linkedPartPath));
        }

        /// <summary>
        /// Fire LinkedPartSearching event.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnLinkedPartSearching(LinkedPartSearchingEventArgs e)
        {
            if (LinkedPartSearching != null)
            {
                LinkedPartSearching(this, e);
            }
        }

        /// <summary>
        /// Notify of updating linked parts.
        /// </summary>
        /// <param name="linkedPartPath">Linked part path being updated.</param>
        protected void FireLinkedPartUpdating(string linkedPartPath)
        {
            this.OnLinkedPartUpdating(new LinkedPartUpdatingEventArgs(linkedPartPath));
        }

        /// <summary>
        /// Fire LinkedPartUpdating event.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnLinkedPartUpdating(LinkedPartUpdatingEventArgs e)
        {
            if (LinkedPartUpdating != null)
            {
                LinkedPartUpdating(this, e);
            }
        }

        public void Dispose()
        {
            // Dispose only clears the library cache; SuppressFinalize stops the finalizer from
            // running it a second time.
            this.lpUpdateLib.ClearCache();
            GC.SuppressFinalize(this);
        }

        ~GRElementWorkerBuilder()
        {
            this.Dispose();
        }
        #endregion Public Methods
    }
}
