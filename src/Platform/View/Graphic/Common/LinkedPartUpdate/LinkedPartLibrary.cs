namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;

    /// <summary>
    /// Reads and rewrites the .edf files of a linked part folder.
    /// An .edf file is XML: each LinkedPart child of its root is a copy of the root's nodes of the linked part it names.
    /// </summary>
    class LinkedPartLibrary : ILinkedPartQuery, ILinkedPartUpdate
    {
        #region Member variables

        /// <summary>
        /// Element of an embedded linked part copy.
        /// </summary>
        const string LinkedPartTag = "LinkedPart";

        /// <summary>
        /// Linked part folder.
        /// </summary>
        readonly string linkedPartFolder;

        /// <summary>
        /// Graphic updates not yet committed, by full path.
        /// </summary>
        readonly Dictionary<string, XDocument> pendingGraphics = new Dictionary<string, XDocument>();

        #endregion Member variables

        #region Events

        /// <summary>
        /// Fired when a linked part file is rewritten.
        /// </summary>
        public event LinkedPartIconRefreshedEventHandler LinkedPartIconRefreshed;

        /// <summary>
        /// Fired when an embedded linked part has no file.
        /// </summary>
        public event LinkedPartErrHandler OnUpdateError;

        #endregion Events

        #region Constructor

        /// <summary>
        /// Constructor; reads nothing.
        /// </summary>
        /// <param name="linkedPartFolder">Linked part folder.</param>
        public LinkedPartLibrary(string linkedPartFolder)
        {
            this.linkedPartFolder = linkedPartFolder;
        }

        #endregion Constructor

        #region ILinkedPartQuery Members

        /// <summary>
        /// Full paths of every linked part in the folder, sorted.
        /// </summary>
        /// <returns>Linked part paths.</returns>
        public string[] RetrieveAllLinkedParts()
        {
            string[] paths = Directory.GetFiles(Path.GetFullPath(this.linkedPartFolder), "*.edf", Util.SearchOptions);
            Array.Sort(paths, StringComparer.Ordinal);
            return paths;
        }

        /// <summary>
        /// The linked parts embedded in a file, through the copies as they stand in it.
        /// </summary>
        /// <param name="lpFullPath">Full path of the linked part.</param>
        /// <returns>Tree of the linked part and its update info.</returns>
        public Node RetrieveLinkedPartInfo(string lpFullPath)
        {
            return this.RetrieveInfo(lpFullPath, false);
        }

        /// <summary>
        /// The linked parts embedded in a file, through the current files of the embedded linked parts.
        /// </summary>
        /// <param name="lpFullPath">Full path of the linked part.</param>
        /// <returns>Tree of the linked part and its update info.</returns>
        public Node RetrieveNestedLinkedPartInfo(string lpFullPath)
        {
            return this.RetrieveInfo(lpFullPath, true);
        }

        /// <summary>
        /// The linked parts embedded in a graphic file, with their update flags.
        /// </summary>
        /// <param name="edfFilePath">Full path of the graphic file.</param>
        /// <param name="topLpNames">Linked part names, in file order.</param>
        /// <param name="updateReqd">Update flags, in the same order.</param>
        public void RetrieveTopLevelLinkedParts(string edfFilePath, out List<string> topLpNames, out List<bool> updateReqd)
        {
            List<Node> children = this.RetrieveInfo(edfFilePath, false).Children;
            topLpNames = children.ConvertAll(child => child.Name);
            updateReqd = children.ConvertAll(child => child.IsUpdateRequired);
        }

        /// <summary>
        /// Drops every pending graphic update.
        /// </summary>
        public void ClearCache()
        {
            this.pendingGraphics.Clear();
        }

        #endregion ILinkedPartQuery Members

        #region ILinkedPartUpdate Members

        /// <summary>
        /// Refreshes the out-of-date copies in a linked part file and saves it if anything changed.
        /// </summary>
        /// <param name="lpName">Linked part name.</param>
        public void UpdateLinkedPart(string lpName)
        {
            string path;
            if (!Util.Exists(this.linkedPartFolder, lpName, out path))
            {
                throw new LinkedPartException("Linked part not found: " + lpName, null);
            }

            XDocument document = Load(path);
            if (this.Refresh(document.Root, lpName))
            {
                document.Save(path);
                if (this.LinkedPartIconRefreshed != null)
                {
                    this.LinkedPartIconRefreshed(new LinkedPartIconRfrhEvtArgs(new Uri(path)));
                }
            }
        }

        /// <summary>
        /// Refreshes the out-of-date copies in a graphic file, held as a pending update.
        /// </summary>
        /// <param name="edfFilePath">Full path of the graphic file.</param>
        public void UpdateEDFFile(string edfFilePath)
        {
            string path = Path.GetFullPath(edfFilePath);
            XDocument document;
            if (!this.pendingGraphics.TryGetValue(path, out document))
            {
                document = Load(path);
            }

            this.Refresh(document.Root, path);
            this.pendingGraphics[path] = document;
        }

        /// <summary>
        /// Writes (commit) or drops (rollback) the pending update of a graphic file.
        /// </summary>
        /// <param name="edfFullName">Full path of the graphic file.</param>
        /// <param name="commit">True to write the pending update.</param>
        /// <returns>False if no update of that file is pending.</returns>
        public bool CommitEdfUpdate(string edfFullName, bool commit)
        {
            string path = Path.GetFullPath(edfFullName);
            XDocument document;
            if (!this.pendingGraphics.TryGetValue(path, out document))
            {
                return false;
            }

            if (commit)
            {
                document.Save(path);
            }

            this.pendingGraphics.Remove(path);
            return true;
        }

        #endregion ILinkedPartUpdate Members

        #region Private Methods

        /// <summary>
        /// Loads an .edf file.
        /// </summary>
        /// <param name="path">File path.</param>
        /// <returns>The file's XML.</returns>
        /// <exception cref="LinkedPartException">If the file is missing or not XML.</exception>
        static XDocument Load(string path)
        {
            try
            {
                return XDocument.Load(path);
            }
            catch (Exception e) when (e is IOException || e is XmlException || e is UnauthorizedAccessException)
            {
                throw new LinkedPartException("Cannot read linked part file: " + path, e);
            }
        }

        /// <summary>
        /// Root of the current file of a linked part.
        /// </summary>
        /// <param name="lpName">Linked part name.</param>
        /// <returns>The root, or null if the linked part has no file.</returns>
        XElement CurrentRoot(string lpName)
        {
            string path;
            return Util.Exists(this.linkedPartFolder, lpName, out path) ? Load(path).Root : null;
        }

        /// <summary>
        /// Whether a copy differs from the linked part's current root nodes.
        /// </summary>
        /// <param name="copy">Linked part copy.</param>
        /// <param name="current">Current root of the linked part, or null if it has no file.</param>
        /// <returns>True if the copy is out of date.</returns>
        static bool IsStale(XElement copy, XElement current)
        {
            return current != null && !copy.Nodes().SequenceEqual(current.Nodes(), XNode.EqualityComparer);
        }

        /// <summary>
        /// Builds the tree of a linked part or graphic file.
        /// </summary>
        /// <param name="path">File path.</param>
        /// <param name="nested">True to take the children of each copy from the linked part's current file.</param>
        /// <returns>Tree of the file and its update info.</returns>
        Node RetrieveInfo(string path, bool nested)
        {
            Node root = new Node(Path.GetFileNameWithoutExtension(path));
            this.AddChildren(root, Load(path).Root, nested, new List<string> { root.Name });
            return root;
        }

        /// <summary>
        /// Adds a node for each linked part copy under an element.
        /// </summary>
        /// <param name="parent">Node to add to; its update flag is set when a child requires update.</param>
        /// <param name="element">Element holding the copies.</param>
        /// <param name="nested">True to take the children of each copy from the linked part's current file.</param>
        /// <param name="branch">Linked part names from the root down to the parent.</param>
        void AddChildren(Node parent, XElement element, bool nested, List<string> branch)
        {
            foreach (XElement copy in element.Elements(LinkedPartTag))
            {
                string name = (string)copy.Attribute("Name");
                XElement current = this.CurrentRoot(name);
                Node child = new Node(name);
                child.IsUpdateRequired = IsStale(copy, current);

                XElement source = nested ? current : copy;
                if (source != null && !(nested && branch.Contains(name, StringComparer.OrdinalIgnoreCase)))
                {
                    branch.Add(name);
                    this.AddChildren(child, source, nested, branch);
                    branch.RemoveAt(branch.Count - 1);
                }

                parent.Children.Add(child);
                parent.IsUpdateRequired |= child.IsUpdateRequired;
            }
        }

        /// <summary>
        /// Replaces each out-of-date linked part copy under the root with the linked part's current root nodes.
        /// </summary>
        /// <param name="root">Root of the file to refresh.</param>
        /// <param name="owner">Name of the file, for the error message.</param>
        /// <returns>True if any copy was replaced.</returns>
        bool Refresh(XElement root, string owner)
        {
            bool changed = false;
            foreach (XElement copy in root.Elements(LinkedPartTag))
            {
                string name = (string)copy.Attribute("Name");
                XElement current = this.CurrentRoot(name);
                if (current == null)
                {
                    if (this.OnUpdateError != null)
                    {
                        this.OnUpdateError(this, new LinkedPartErrorEventArgs("Linked part " + name + " embedded in " + owner + " has no file."));
                    }
                }
                else if (IsStale(copy, current))
                {
                    copy.ReplaceNodes(current.Nodes());
                    changed = true;
                }
            }

            return changed;
        }

        #endregion Private Methods
    }
}
