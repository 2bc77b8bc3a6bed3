/*
 * Builds a list of command ids by reading the Id of each command's static Instance, and every call
 * returns a new list in the order written here.
 */
using System;
using System.Collections.Generic;

namespace IxlaRia.RhinoCommands
{
    /// <summary>
    /// Holds only the static Get method, and nothing is cached, so each call reads every command's
    /// Instance again.
    /// </summary>
    static class AFCommandIds
    {
    #region Methods

    /// <summary>
    /// Each entry dereferences &lt;Command&gt;.Instance, so every listed command must already have
    /// been constructed: RCIxlaRia.Instance, for example, stays null until its constructor stores
    /// it, and reading .Id through a null Instance throws NullReferenceException.
    /// </summary>
    internal static List<Guid> Get()
    {
        // RCIxlaRiaBake and RCIxlaRiaClose are not among these entries, so their ids are never
        // part of the result.
        return new List<Guid>
        {
            RCIxlaRia.Instance.Id,
            RCAttributeAdd.Instance.Id,
            RCAttributeMove.Instance.Id,
            RCAttributeRemove.Instance.Id,
            RCAttributeRename.Instance.Id,
            RCAttributeUpdateValues.Instance.Id,
            RCCategories.Instance.Id,
            RCCategoriesExport.Instance.Id,
            RCCategoriesImport.Instance.Id,
            RCCategoryDelete.Instance.Id,
            RCCategoryNew.Instance.Id,
            RCCategoryRename.Instance.Id,
            RCDataSetAddTo.Instance.Id,
            RCDataSetChangeColor.Instance.Id,
            RCDataSetClose.Instance.Id,
            RCDataSetCloseAll.Instance.Id,
            RCDataSetCloseAllButThis.Instance.Id,
            RCDataSetExportCSV.Instance.Id,
            RCDataSetImportCSV.Instance.Id,
            RCDataSetDelete.Instance.Id,
            RCDataSetNew.Instance.Id,
            RCDataSetOpen.Instance.Id,
            RCDataSetRemoveFrom.Instance.Id,
            RCDataSetRename.Instance.Id,        
            RCDataSetTracking.Instance.Id,
            RCElementAdd.Instance.Id,
            RCElementCopy.Instance.Id,
            RCElementRemove.Instance.Id,
            RCElementRename.Instance.Id,
            RCHiddenSelect.Instance.Id,
            RCPropertyAdd.Instance.Id,
            RCPropertyRemove.Instance.Id,
            RCPropertyRename.Instance.Id,
            RCPropertyTypeDelete.Instance.Id,
            RCPropertyTypeNew.Instance.Id,
            RCPropertyTypeRename.Instance.Id,
            RCPropertyUpdateValue.Instance.Id,
            RCExportSchema.Instance.Id,
            RCImportSchema.Instance.Id,
            RCPreferences.Instance.Id
        };
    }

    #endregion
    }
}
