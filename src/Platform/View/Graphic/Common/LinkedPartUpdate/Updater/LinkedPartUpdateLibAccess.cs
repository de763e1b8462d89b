using System;
using System.Collections.Generic;
using Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate;
using Welbetor.IA.iPCS.Platform.View.Graphic.Common.LPUpdateHelper;
namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LPUpdateHelper
{
    /// <summary>
    /// Wraps the query and update objects that the factory returns for one linked-part folder. It
    /// raises their error and icon events again from itself, so listeners subscribe only here.
    /// </summary>
    class LinkedPartUpdateLibAccess
    {
        private readonly string linkedPartDirectory;

        internal event LinkedPartErrHandler OnUpdateError;
        internal event LinkedPartIconRefreshedEventHandler LinkedPartIconChanged;

        private ILinkedPartQuery _lpQuery = null;
        private ILinkedPartUpdate _lpUpdate = null;

        public LinkedPartUpdateLibAccess(String lpFolderPath)
        {
            _lpQuery = LinkedPartUpdateFactory.GetLinkedPartQuery(lpFolderPath);
            _lpUpdate = LinkedPartUpdateFactory.GetLinkedPartUpdater(lpFolderPath);
            this._lpUpdate.LinkedPartIconRefreshed += new LinkedPartIconRefreshedEventHandler(_lpUpdate_OnLPIconRefreshed);
            this.linkedPartDirectory = lpFolderPath;
            _lpUpdate.OnUpdateError += new LinkedPartErrHandler(OnLinkedPartError);
        }

        /// <summary>
        /// Passes the inner updater's icon event on to outside listeners. The null check skips the
        /// call when nobody is subscribed.
        /// </summary>
        void _lpUpdate_OnLPIconRefreshed(LinkedPartIconRfrhEvtArgs e)
        {
            if (LinkedPartIconChanged != null)
            {
                LinkedPartIconChanged(e);
            }
        }

        //Provides a list of all available LP's
        public String[] RetrieveAllLinkedParts()
        {
            return _lpQuery.RetrieveAllLinkedParts();
        }

        /// <summary>
        /// Retrieves the LP Tree
        /// </summary>
        /// <param name="lpFullPath">LP Name</param>
        /// <returns>Tree of the LP and it's update info</returns>
        public Node RetrieveLinkedPartInfo(String lpFullPath)
        {
            return _lpQuery.RetrieveLinkedPartInfo(lpFullPath);
        }

        /// <summary>
        /// Searches the LP Tree to find embedded LP's
        /// </summary>
        /// <param name="lpFullPath">LP Name</param>
        /// <returns>Tree of the LP and it's update info</returns>
        public Node RetrieveNestedLinkedPartInfo(String lpFullPath)
        {
            return _lpQuery.RetrieveNestedLinkedPartInfo(lpFullPath);
        }

        //Retrieves the Top level LP's from the EDF file
        public void RetrieveTopLevelLinkedParts(String edfFilePath, out List<String> topLpNames, out List<Boolean> updateReqd)
        {
            _lpQuery.RetrieveTopLevelLinkedParts(edfFilePath, out topLpNames, out updateReqd);
        }

        /// <summary>
        /// Updates the LP and all it's embedded LP's to the caller
        /// Individual LP updates happen as and when update required flag is set for each LP 
        /// omitting the need to commit to an EDF update or not. 
        /// Hence this function can be used for the Linked parts updation once the edit mode has expired
        /// </summary>
        /// <param name="aGRElem">LinkedPart element</param>
        public void UpdateLinkedPart(GRElement aGRElem)
        {
            try
            {
                _lpUpdate.UpdateLinkedPart(aGRElem.Name);
                // The flag is cleared only after the update call returns. If the call throws, the
                // element stays marked as needing an update.
                aGRElem.IsUpdateRequired = false;
            }
            catch (LinkedPartException exp)
            {
                Logger.Instance.Info(exp.Message, exp);
                // The exception is rethrown after logging so the caller still sees the failure. A
                // bare throw keeps the original stack trace.
                throw;
            }
        }

        /// <summary>
        /// This method is used to Update the Linked Parts whenever graphics file is 
        /// added for the first time to.
        /// </summary>
        public void UpdateGraphic(String edfFilePath)
        {
            _lpUpdate.UpdateEDFFile(edfFilePath);
        }

        //Requests an update commit to the LP's embedded in the EDF file
        public Boolean CommitEdfUpdate(String edfFullName, Boolean commit)
        {
            return _lpUpdate.CommitEdfUpdate(edfFullName, commit);
        }

        //Clears the cache of all the LP's
        internal void ClearCache()
        {
            // The query side and the update side each keep their own cache, and both are cleared
            // here.
            _lpQuery.ClearCache();
            _lpUpdate.ClearCache();
        }

        void OnLinkedPartError(object sender, LinkedPartErrorEventArgs args)
        {
            if (OnUpdateError != null)
            {
                // The sender becomes this wrapper instead of the inner updater, so handlers never
                // get the inner object.
                OnUpdateError(this,args);
            }
        }

    }
}
