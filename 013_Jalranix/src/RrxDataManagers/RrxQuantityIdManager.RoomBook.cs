using System.Collections.Generic;
using Autodesk.Revit.DB;

using Jalranix.RrxData;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxDataManagers
{
    /// <summary>
    /// The room book's share of the quantity id manager: showing and hiding the quantity ids and
    /// the finish symbols (material tags) in the active view. Written from the toggle commands,
    /// its only callers: the decompiled part came without it.
    /// </summary>
    public partial class RrxQuantityIdManager
    {
        /// <summary>
        /// Hides the quantity id tags (bFinishSymbols false) or the finish symbols of the quantity
        /// ids (true) in the active view when any of them is shown, else shows them all again.
        /// </summary>
        public ResultStatus toggleHide(bool bFinishSymbols)
        {
            RrxContext context = RrxContext.currentContext();
            View view = context == null || context.document() == null ? null : context.document().ActiveView;
            if (view == null)
                return ResultStatus.kInvalidInput;
            checkIdsCache();
            List<ElementId> ids = new List<ElementId>();
            for (int index = 0; index < mIdsCache.Count; index++)
            {
                RrxQuantityIdData data = mIdsCache[index];
                if (data == null)
                    continue;
                if (!bFinishSymbols)
                {
                    if (data.TagElement != null)
                        ids.Add(data.TagElement.Id);
                    continue;
                }
                for (int tag = 0; tag < data.MaterialTags.size(); tag++)
                {
                    RrxFinishMaterialData materialData = data.MaterialTags.getAt(tag) as RrxFinishMaterialData;
                    if (materialData == null)
                        continue;
                    foreach (object item in materialData.MaterialTags)
                    {
                        RrxElementId id = item as RrxElementId;
                        if (id != null && id.ElementId != null && id.ElementId != ElementId.InvalidElementId)
                            ids.Add(id.ElementId);
                    }
                }
            }
            if (ids.Count == 0)
                return ResultStatus.kNotFound;
            bool anyShown = ids.Exists(id => !view.IsHidden(id));
            using (Transaction transaction = new Transaction(context.document(), bFinishSymbols ? "Toggle finish symbols" : "Toggle quantity ids"))
            {
                transaction.Start();
                if (anyShown)
                    view.HideElements(ids);
                else
                    view.UnhideElements(ids);
                transaction.Commit();
            }
            return ResultStatus.kOk;
        }
    }
}
