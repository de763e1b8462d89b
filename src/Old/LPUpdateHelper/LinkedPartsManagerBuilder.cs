namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LPUpdateHelper
{
    using System;
    using System.Collections.Generic;
    using Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate;

    /// <summary>
    /// Linked Parts Manager usable for building.
    /// </summary>
    class LinkedPartsManagerBuilder : ILinkedPartsManager
    {
        #region Member variables

        /// <summary>
        /// Keyed by upper-cased name, so lookups ignore case and each name maps to one shared
        /// element. The capacity of 500 only presizes the table.
        /// </summary>
        IDictionary<string, GRElement> elementTable = new Dictionary<string, GRElement>(500);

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
        public LinkedPartsManagerBuilder()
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
            // The root and every element below are replaced by the table's element of that name,
            // so a part used under several parents becomes one element with several parents.
            this.mngTop = this.GetTrueGRElement(top);
            if (top.Children.Count > 0)
            {
                this.CreateSubTree(this.mngTop, top);
            }
        }

        private void CreateSubTree(GRElement aParent, GRElement subTreeInfo)
        {
            foreach (GRElement ele in subTreeInfo.Children)
            {
                GRElement child = this.GetTrueGRElement(ele);

                // Flags only rise here: any flagged occurrence marks the shared element, and an
                // unflagged one never clears it.
                if (ele.IsUpdateRequired && !child.IsUpdateRequired)
                {
                    child.IsUpdateRequired = true;
                }

                // Add ignores repeats, so a shared element's children are merged from every
                // occurrence without duplicate links.
                aParent.Add(child);
                if (ele.Children.Count > 0)
                {
                    this.CreateSubTree(child, ele);
                }
            }
        }

        /// <summary>
        /// Clears all management information.
        /// </summary>
        public void ClearManagementInformation()
        {
            // Links are cut on every element before the table is emptied, so an element still held
            // by a caller no longer points into the old tree.
            foreach (GRElement elm in this.elementTable.Values)
            {
                elm.Children.Clear();
                elm.Parents.Clear();
            }
            this.elementTable.Clear();
        }

        private GRElement GetTrueGRElement(GRElement aGRElem)
        {
            GRElement element = this.GetElement(aGRElem.Name);
            if (element == null)
            {
                // Copies name, type and flag only; CreateSubTree adds the links. The first
                // occurrence's casing is kept.
                element = new GRElement(aGRElem.Name, aGRElem.ElmType, aGRElem.IsUpdateRequired);
                this.elementTable[aGRElem.Name.ToUpper()] = element;
            }

            return element;
        }

        /// <summary>
        /// Retrieves linked part instance from linked part name.
        /// </summary>
        /// <param name="lpName">Linked part name.</param>
        /// <returns>Linked part instance.</returns>
        private GRElement GetElement(string lpName)
        {
            // ToUpper uses the current culture here and on insert, so matching follows that
            // culture's case rules. A null name throws.
            string upperLinkedPartName = lpName.ToUpper();
            GRElement element = null;

            if (!this.elementTable.TryGetValue(upperLinkedPartName, out element))
            {
                // A miss is traced and returns null; callers test for null.
                Logger.Instance.Trace("linked part not found: " + lpName);
            }

            return element;
        }

        /// <summary>
        /// Retrieves linked part tree.
        /// </summary>
        /// <param name="lpName">Linked part name.</param>
        /// <returns>Linked part instance.</returns>
        public GRElement GetLinkedPartTree(string lpName)
        {
            return this.GetElement(lpName);
        }

        /// <summary>
        /// Clear all flags that indicate whether update is required or not.
        /// </summary>
        public void ClearAllUpdateRequiredFlags()
        {
            // Clears every tracked element, folders and the root included.
            foreach (KeyValuePair<string, GRElement> ele in elementTable)
            {
                ele.Value.IsUpdateRequired = false;
            }
        }

        /// <summary>
        /// Sets the update required flag.
        /// </summary>
        /// <param name="lpName">Linked part name.</param>
        /// <param name="isUpdateRequired">Flag that indicates whether update is required or not.</param>
        public void SetUpdateRequiredFlag(string lpName, bool isUpdateRequired)
        {
            GRElement elem = this.GetElement(lpName);
            if (elem == null)
            {
                return;
            }

            elem.IsUpdateRequired = isUpdateRequired;
            // Then pushes the same value up to every ancestor.
            SetUpdateRequiredFlag(elem, isUpdateRequired);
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

            // Each parent is checked for cycles below it before being set; a parent inside a cycle
            // is left unchanged and its siblings are still processed.
            foreach (GRElement ele in aGRElem.Parents)
            {
                //親方向に対して更新要求フラグの再設定
                try
                {
                    // 循環参照があった場合は、処理の中断（重複処理を防注意
                    this.ValidateLinkedPartChildren(ele);
                    ele.IsUpdateRequired = isUpdateRequired;
                    SetUpdateRequiredFlag(ele, isUpdateRequired);

                }
                catch (CyclicReferenceException)
                {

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

            foreach (GRElement gre in this.elementTable.Values)
            {
                // Only LinkPart entries; folders and the root are left out.
                if (gre.ElmType == ElementType.LinkPart)
                {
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
            // Leaves end the walk without entering the branch set, so a leaf shared by many
            // parents is never reported. If this throws, entries stay in the set until the next
            // validation clears it.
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

            // Only LinkPart children are followed; folders below a part are not searched for
            // cycles.
            foreach (GRElement child in target.Children)
            {
                if (child.ElmType == ElementType.LinkPart)
                {
                    // Traverse child elements.
                    this.CheckCyclicReferencingInChildren(child);
                }
            }

            // To enable another element use same element, remove target from table.
            this.currentLinkedPartBranch.Remove(target.Name);

        }
        #endregion Validation
    }
}
