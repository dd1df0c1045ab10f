/*
 * An element array of room quantity data whose copy replaces its own content with new copies of
 * each source item rather than the source's items.
 */
using System.Runtime.ExceptionServices;
using Autodesk.Revit.DB;

namespace Jalranix.RrxData {
	public class RrxRoomQuantityDataArray : Jalranix.RrxUtils.RrxArray {

	    public RrxRoomQuantityDataArray() {
	    }

	    [HandleProcessCorruptedStateExceptions]
	    protected override void Dispose(bool disposing) { 
			if (disposing) {
	            try {
	            }
	            finally {
	                base.Dispose(disposing);                
	            }
			}
			else
                base.Dispose(disposing);                
		}
	    
		public override void copyFrom(object obj, int context) {
			RrxRoomQuantityDataArray dataArray = obj as RrxRoomQuantityDataArray;
			if (dataArray == null)
				return;

			// Clearing first makes the copy replace the content instead of appending; source
			// entries that are not RrxRoomQuantityData are skipped.
			removeAll();
			for (int i = 0, numData = dataArray.size(); i < numData; i++) {
				RrxRoomQuantityData objData = dataArray.getAt(i) as RrxRoomQuantityData;
				if (objData == null)
					continue;
				RrxRoomQuantityData data = new RrxRoomQuantityData();
				if (data == null)
					continue;
				data.copyFrom(objData, context);
				add(data);
			}
		}

	}

}
