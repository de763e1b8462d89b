namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    using System.Collections.Generic;

    /// <summary>
    /// A linked part and the linked parts embedded in it.
    /// </summary>
    public class Node
    {
        #region Member variables

        /// <summary>
        /// Linked part name.
        /// </summary>
        string name;

        /// <summary>
        /// Update flag.
        /// </summary>
        bool isUpdateRequired;

        /// <summary>
        /// Embedded linked parts.
        /// </summary>
        List<Node> children = new List<Node>();

        #endregion Member variables

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Linked part name.</param>
        public Node(string name)
        {
            this.name = name;
        }

        #endregion Constructor

        #region Accessor

        /// <summary>
        /// Linked part name.
        /// </summary>
        public string Name
        {
            get { return this.name; }
        }

        /// <summary>
        /// True when the copy of this linked part, or of one embedded in it, is out of date.
        /// </summary>
        public bool IsUpdateRequired
        {
            get { return this.isUpdateRequired; }
            set { this.isUpdateRequired = value; }
        }

        /// <summary>
        /// Embedded linked parts.
        /// </summary>
        public List<Node> Children
        {
            get { return this.children; }
        }

        #endregion Accessor
    }
}
