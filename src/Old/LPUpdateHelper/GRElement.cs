namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LPUpdateHelper
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Design;
    using System.ComponentModel;
    using Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate;

    using Node = Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate.Node;

    /// <summary>
    /// Graphic Element.
    /// </summary>
    public class GRElement : INotifyPropertyChanged
    {
        /// <summary>
        /// Graphic element name.
        /// </summary>
        string name;

        /// <summary>
        /// Element type.
        /// </summary>
        ElementType elementType;

        /// <summary>
        /// Update flag.
        /// </summary>
        bool isUpdateRequired;

        /// <summary>
        /// Parent graphic element.
        /// </summary>
        List<GRElement> parents;

        /// <summary>
        /// Children graphic elements.
        /// </summary>
        List<GRElement> children;

        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Graphic element name.</param>
        /// <param name="elmType">Element type.</param>
        /// <param name="isUpdate">Update flag.</param>
        public GRElement(string name, ElementType elmType, bool isUpdate)
        {
            this.name = name;
            this.elementType = elmType;
            this.isUpdateRequired = isUpdate;

            // Both lists start empty rather than null; HasChildren and the recursive walks read
            // Count without a null check.
            this.parents = new List<GRElement>();
            this.children = new List<GRElement>();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="node"></param>
        public GRElement(Node node)
        {
            this.name = node.Name;
            // Every element built from a Node is typed LinkPart, whatever the node holds.
            this.elementType = ElementType.LinkPart;
            this.isUpdateRequired = node.IsUpdateRequired;
            this.parents = new List<GRElement>();
            this.children = new List<GRElement>();

            // A null Children list on the node keeps the empty list from above, so the element
            // becomes a leaf.
            if (node.Children != null)
            {
                // Converts the whole subtree recursively; each child is linked back to this
                // element and can raise this element's update flag.
                this.children = node.Children.ConvertAll<GRElement>(NodeToElement);
            }
        }
        #endregion Constructor

        #region Private Method
        /// <summary>
        /// The child's subtree is built before the flag test, so an update needed anywhere below
        /// rises through every level to the root of the Node tree. The field is set directly, so
        /// PropertyChanged is not raised.
        /// </summary>
        private GRElement NodeToElement(Node node)
        {
            GRElement element = new GRElement(node);

            if (element.isUpdateRequired)
            {
                this.isUpdateRequired = true;
            }

            // Only the back link is made here; the forward link comes from ConvertAll's result
            // being assigned to children.
            element.parents.Add(this);
            return element;
        }

        #endregion Private Method

        #region property
        /// <summary>
        /// Element Type.
        /// </summary>
        public ElementType ElmType
        {
            get
            {
                return this.elementType;
            }
            set
            {
                this.elementType = value;
            }
        }

        /// <summary>
        /// Graphic element name.
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
            private set
            {
                this.name = value;
            }
        }

        /// <summary>
        /// Update flag.
        /// </summary>
        public bool IsUpdateRequired
        {
            get
            {
                return this.isUpdateRequired;
            }
            set
            {
                this.isUpdateRequired = value;
                // Raised on every assignment, even when the value does not change.
                this.OnPropertyChanged("IsUpdateRequired");
            }
        }

        /// <summary>
        /// Children graphic elements.
        /// </summary>
        public List<GRElement> Children
        {
            get
            {
                return this.children;
            }
            // Replacing the list does not touch the Parents of the old or new children.
            set
            {
                this.children = value;
            }
        }

        /// <summary>
        /// Parent graphic elements.
        /// </summary>
        public List<GRElement> Parents
        {
            // Returns the live list, so callers that clear or add to it change this element's
            // links.
            get
            {
                return this.parents;
            }
        }

        /// <summary>
        /// Has children.
        /// </summary>
        public bool HasChildren
        {
            get
            {
                return this.children.Count > 0;
            }
        }
        #endregion property

        /// <summary>
        /// children getter.
        /// </summary>
        /// <returns>Children graphic elements.</returns>
        public IEnumerable<GRElement> GetChildren()
        {
            return this.children;
        }

        /// <summary>
        /// parents getter.
        /// </summary>
        /// <returns>Parent graphic elements.</returns>
        public IEnumerable<GRElement> GetParents()
        {
            return this.parents;
        }

        /// <summary>
        /// Add the child graphic elements.
        /// </summary>
        /// <param name="ele">Child graphic element.</param>
        public void Add(GRElement ele)
        {
            // Keeps both sides of the link in step and ignores a repeat. Adding the same child
            // twice leaves one entry in each list. Contains compares by reference, since this
            // class does not override Equals.
            if (!ele.parents.Contains(this))
            {
                ele.parents.Add(this);
            }

            if (!this.children.Contains(ele))
            {
                this.children.Add(ele);
            }
        }

        /// <summary>
        /// PropertyChangedEventHandler.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// PropertyChanged
        /// </summary>
        /// <param name="name"></param>
        public void OnPropertyChanged(string name)
        {
            // The delegate is copied first, so a handler removed between the check and the call
            // cannot cause a null invocation.
            PropertyChangedEventHandler temp = this.PropertyChanged;
            if (temp != null)
            {
                temp(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
