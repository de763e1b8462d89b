namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LPUpdateHelper
{
    using System;
    using System.Collections.Generic;
    using Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate;

    /// <summary>
    /// Linked Parts Manager usable for tool.
    /// </summary>
    class LinkedPartsManagerTool : ILinkedPartsManager
    {
        #region Member variables

        /// <summary>
        /// Holds only the root's direct children, keyed by upper-cased name; nested occurrences are
        /// separate elements resolved here by name.
        /// </summary>
        IDictionary<string, GRElement> topLevelLinkedPartsTable = new Dictionary<string, GRElement>(500);

        GRElement mngTop;

        /// <summary>
        /// Manages current graphic element branch by linked parts.
        /// </summary>
        protected Dictionary<string, bool> currentLinkedPartBranch;

        #endregion Member variables

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public LinkedPartsManagerTool()
        {
            this.currentLinkedPartBranch = new Dictionary<string, bool>();
        }
        #endregion Constructor

        #region ILinkedPartsManager Members

        /// <summary>
        /// top
        /// </summary>
        public GRElement Top
        {
            get { return this.mngTop; }
        }

        /// <summary>
        /// Creates management infomration. 
        /// </summary>
        /// <param name="top"></param>
        public void CreateManagementInformation(GRElement top)
        {
            // The passed tree is kept as is, not copied, so its elements become the managed ones.
            this.mngTop = top;
            // The table must exist before CreateSubTree, which resolves every element against it.
            this.CreateTopLevelLinkedPartsTable(this.mngTop);
            this.CreateSubTree(this.mngTop);
        }

        private void CreateTopLevelLinkedPartsTable(GRElement mngTop)
        {
            this.topLevelLinkedPartsTable.Clear();

            IList<GRElement> removeList = new List<GRElement>();
            // The root flag is recomputed from the kept children: children A(false), B(true),
            // a(true) give A and B kept, a removed, root true from B.
            mngTop.IsUpdateRequired = false;
            foreach (GRElement ele in mngTop.Children)
            {
                // 同名LPが存在する場合、IsUpdateRequired情報は保持しておく。
                // またuniqueでもない場合は、削除対象と見做す
                string upperEleName = ele.Name.ToUpper();
                if (!this.topLevelLinkedPartsTable.ContainsKey(upperEleName))
                {
                    // The first child with a given name, ignoring case, wins; later ones go to
                    // removeList and their flags do not affect the root.
                    this.topLevelLinkedPartsTable[upperEleName] = ele;
                    if (ele.IsUpdateRequired)
                    {
                        mngTop.IsUpdateRequired = true;
                    }
                }
                else
                {
                    // 同名LPが存在する場合、削除対象に追加。
                    removeList.Add(ele);
                }
            }

            // 同名LPを削除する。
            if (removeList.Count > 0)
            {
                // Removed after the loop, since changing Children inside foreach would throw.
                foreach (GRElement ele in removeList)
                {
                    mngTop.Children.Remove(ele);
                }
            }
        }

        /// <summary>
        /// Post-order walk of the whole tree. Each nested occurrence found in the table adds its
        /// parent to the top-level element's Parents, so the top-level entry records every part
        /// that contains it. A parent holding the same part twice is recorded twice.
        /// </summary>
        private void CreateSubTree(GRElement parent)
        {
            foreach (GRElement ele in parent.Children)
            {
                this.CreateSubTree(ele);

                // ツールではTOPはダミーインスタンスなのでAdd処理しない。
                string upperEleName = ele.Name.ToUpper();
                GRElement treeInfo = null;
                if (!this.topLevelLinkedPartsTable.TryGetValue(upperEleName, out treeInfo))
                {
                    Logger.Instance.Trace("linked part not found: " + upperEleName);
                }
                // 親がtopではない場合、TOPに登録済のLP情報があれば、Addする。
                else if (parent != this.mngTop)
                {
                    treeInfo.Parents.Add(parent);
                }
            }
        }

        /// <summary>
        /// Clears all management information.
        /// </summary>
        public void ClearManagementInformation()
        {
            // Resets to the no-tree state: every lookup and flag method below does nothing while
            // mngTop is null.
            this.mngTop = null;
            this.topLevelLinkedPartsTable.Clear();
        }

        /// <summary>
        /// Retrieves linked part tree.
        /// </summary>
        /// <param name="lpName">Linked part name.</param>
        /// <returns>Linked part instance.</returns>
        public GRElement GetLinkedPartTree(string lpName)
        {
            string upperLinkedPartName = lpName.ToUpper();
            GRElement target = null;
            // With no root the table is not searched and null is returned without a trace.
            if (this.mngTop != null && !this.topLevelLinkedPartsTable.TryGetValue(upperLinkedPartName, out target))
            {
                Logger.Instance.Trace("linked part not found: " + lpName);
            }

            return target;
        }

        /// <summary>
        /// Clear all flags that indicate whether update is required or not.
        /// </summary>
        public void ClearAllUpdateRequiredFlags()
        {
            if (this.mngTop != null)
            {
                foreach (GRElement linkedPart in this.mngTop.Children)
                {
                    // Goes through the name lookup, so each part's recorded parents are cleared
                    // too, and the root flag may be cleared.
                    SetUpdateRequiredFlag(linkedPart.Name, false);
                }
            }
        }

        /// <summary>
        /// Sets the update required flag.
        /// </summary>
        /// <param name="lpName">Linked part name.</param>
        /// <param name="isUpdateRequired">Flag that indicates whether update is required or not.</param>
        public void SetUpdateRequiredFlag(string lpName, bool isUpdateRequired)
        {
            string upperLinkedPartName = lpName.ToUpper();
            if (this.mngTop != null)
            {
                GRElement target = null;
                if (this.topLevelLinkedPartsTable.TryGetValue(upperLinkedPartName, out target))
                {
                    target.IsUpdateRequired = isUpdateRequired;
                    SetUpdateRequiredFlag(target, isUpdateRequired);
                    // The root follows the value only for a part used inside another linked part
                    // and not itself an LptFolder. Setting false this way clears the root flag
                    // whatever other parts hold.
                    if (target.ElmType != ElementType.LptFolder && this.ContainsLinkedPartParents(target))
                    {
                        this.mngTop.IsUpdateRequired = isUpdateRequired;
                    }
                }
            }
        }

        /// <summary>
        /// True if any recorded parent is a LinkPart; the root is an LptFolder, so sitting directly
        /// under it does not count.
        /// </summary>
        private bool ContainsLinkedPartParents(GRElement linkedPart)
        {
            bool isExist = false;
            foreach (GRElement parentLink in linkedPart.Parents)
            {
                if (parentLink.ElmType == ElementType.LinkPart)
                {
                    isExist = true;
                    break;
                }
            }

            return isExist;
        }

        /// <summary>
        /// Sets the update required flag for all parents.
        /// </summary>
        /// <param name="aGRElem">target element.</param>
        /// <param name="isUpdateRequired">Flag that indicates whether update is required or not.</param>
        private void SetUpdateRequiredFlag(GRElement aGRElem, bool isUpdateRequired)
        {
            if (aGRElem.Parents.Count == 0)
            {
                return;
            }

            // Propagates upward but never sets the root; the caller decides the root flag. A
            // parent is set before its cycle check, so a parent in a cycle is still set but
            // nothing above it is.
            foreach (GRElement ele in aGRElem.Parents)
            {
                // TOPへは伝播させない。当該LPのIRを上記該当箇所で付与済。
                if (ele != this.mngTop)
                {
                    // すでに見たElemなら、再帰呼び出ししない。
                    ele.IsUpdateRequired = isUpdateRequired;

                    try
                    {
                        this.ValidateLinkedPartChildren(ele);
                        SetUpdateRequiredFlag(ele, isUpdateRequired);
                    }
                    catch (CyclicReferenceException)
                    {
                    }
                }
            }

        }

        /// <summary>
        /// Get all linked part list.
        /// </summary>
        /// <returns>Linked part list.</returns>
        public IList<GRElement> GetLinkedPartList()
        {
            IList<GRElement> linkedParts = new List<GRElement>();

            if (this.mngTop != null)
            {
                foreach (GRElement gre in this.mngTop.Children)
                {
                    // Returns the root's children after duplicate removal, whatever their type.
                    linkedParts.Add(gre);
                }
            }

            return linkedParts;
        }
        #endregion ILinkedPartsManager Members

        #region Validation

        /// <summary>
        /// Validate linked part children.
        /// </summary>
        /// <param name="target">Target linked part.</param>
        public void ValidateLinkedPartChildren(GRElement target)
        {
            // clear temp dict each time.
            this.currentLinkedPartBranch.Clear();

            // then start check circular referencing.
            this.CheckCyclicReferencingInChildren(target);
        }

        /// <summary>
        /// Check circular referencing in chilren elements.
        /// </summary>
        /// <param name="target">Target element.</param>
        /// <exception cref="CyclicReferenceException">If circular referencing found.</exception>
        private void CheckCyclicReferencingInChildren(GRElement target)
        {
            // Leaves end the walk without entering the branch set. If this throws, entries stay in
            // the set until the next validation clears it.
            if (!target.HasChildren)
            {
                return;
            }

            // check if target lp is already listed in current branch table.
            if (this.currentLinkedPartBranch.ContainsKey(target.Name))
            {
                // Collision.
                throw new CyclicReferenceException(
                    string.Format(
                        Resources.LphCyclicExceptionMsg,
                        target.Name));
            }

            // This is to keep oder of LP register, because searching worked in depth-frirst search ('OK').
            this.currentLinkedPartBranch.Add(target.Name, false);

            // Children are followed through the top-level element of the same name, which holds
            // the full subtree; a child name missing from the table is not followed.
            foreach (GRElement child in target.Children)
            {
                if (child.ElmType == ElementType.LinkPart)
                {
                    GRElement temp = null;

                    // Traverse child elements.

                    if (this.topLevelLinkedPartsTable.TryGetValue(child.Name.ToUpper(), out temp))
                    {
                        this.CheckCyclicReferencingInChildren(temp);
                    }
                }
            }

            // To enable another element use same element, remove target from table.
            this.currentLinkedPartBranch.Remove(target.Name);

        }
        #endregion Validation
    }
}
