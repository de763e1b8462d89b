/*
 * Declares the element kinds, a delegate for linked-part search events, and the contract for a
 * manager that builds management information from a top GRElement, finds linked-part trees by
 * name, tracks their update-required flags and validates children.
 */
using System.Collections.Generic;
using System.Collections;
using Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate;
using Welbetor.IA.iPCS.Platform.View.Graphic.Common.LPUpdateHelper;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LPUpdateHelper
{
    /// <summary>
    /// None is the first member, so it is the default value of an ElementType.
    /// </summary>
    public enum ElementType
    {
        None,
        PjtFolder,
        StnFolder,
        LptFolder,
        Folder,
        LinkPart,
        Graphic
    }
    public delegate void LinkedPartSearchingEventHandler(object sender, LinkedPartSearchingEventArgs e);

    interface ILinkedPartsManager
    {
        GRElement Top { get; }

        void CreateManagementInformation(GRElement top);

        void ClearManagementInformation();

        GRElement GetLinkedPartTree(string lpName);

        void ClearAllUpdateRequiredFlags();

        void SetUpdateRequiredFlag(string lpName, bool isUpdateRequired);

        IList<GRElement> GetLinkedPartList();

        void ValidateLinkedPartChildren(GRElement target);
    }
}
