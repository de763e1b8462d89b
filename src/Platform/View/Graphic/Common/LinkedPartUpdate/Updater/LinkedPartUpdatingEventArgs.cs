/*
 * Event arguments that carry the path of a linked part being updated; the path is fixed at
 * construction and exposed read-only.
 */
using System;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LPUpdateHelper
{
    public delegate void LinkedPartUpdatingEventHandler(object sender, LinkedPartUpdatingEventArgs e);

    public class LinkedPartUpdatingEventArgs : EventArgs
    {
        string linkedPartPath;

        public LinkedPartUpdatingEventArgs(string linkedPartPath)
        {
            this.linkedPartPath = linkedPartPath;
        }
        public string LinkedParthPath
        {
            get { return linkedPartPath; }
        }
    }
}
