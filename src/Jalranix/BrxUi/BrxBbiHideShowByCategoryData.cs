/*
 * Data for one row of the hide/show-by-category property grid: a category name, flags for showing
 * quantity ids and material ids, a tree level, a filter category and a list of child rows.
 * createProperties defines the grid's three columns in the GraphicalSelectionGroup property array.
 * setDataToDialog writes this row and then each child row recursively. getDataFromDialog, also run
 * from onPropertyModified, reads only the two flags back. Rows sort by category name, while their
 * data id is the filter category.
 */
using Jalranix.BrxData;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;
using System;
using System.Runtime.InteropServices;

namespace Jalranix.BrxUi
{
	public class BrxBbiHideShowByCategoryData : BrxIDataProperties, IDisposable
	{
		/// <summary>
		/// Shared default instance; the row array uses it as its default data.
		/// </summary>
		public static BrxBbiHideShowByCategoryData mDefaultData = new BrxBbiHideShowByCategoryData();

		/// <summary>
		/// Row text shown in the tree column, and the key CompareTo orders by.
		/// </summary>
		private string msSelectionCategory;

		private bool mbShowQuantityID;

		private bool mbShowMaterialID;

		/// <summary>
		/// Tree depth handed to beginSetingData when the row is written to the grid.
		/// </summary>
		private int mnLevel;

		private BrxBbiHideShowByCategoryDataArray mSubelements;

		/// <summary>
		/// Returned, as an int, by getDataId.
		/// </summary>
		private EFilterCategory mFilterCategory;

		public string SelectionCategory
		{
			get
			{
				return this.msSelectionCategory;
			}
			set
			{
				this.msSelectionCategory = value;
			}
		}

		public EFilterCategory FilterCategory
		{
			get
			{
				return this.mFilterCategory;
			}
			set
			{
				this.mFilterCategory = value;
			}
		}

		public bool ShowQuantityID
		{
			get
			{
				return this.mbShowQuantityID;
			}
			set
			{
				this.mbShowQuantityID = value;
			}
		}

		public bool ShowMaterialID
		{
			get
			{
				return this.mbShowMaterialID;
			}
			set
			{
				this.mbShowMaterialID = value;
			}
		}

		public BrxBbiHideShowByCategoryDataArray Subelements
		{
			get
			{
				return this.mSubelements;
			}
			set
			{
				this.mSubelements = value;
			}
		}

		public int Level
		{
			get
			{
				return this.mnLevel;
			}
			set
			{
				this.mnLevel = value;
			}
		}

		public BrxBbiHideShowByCategoryData()
		{
			this.msSelectionCategory = string.Empty;
			this.mbShowQuantityID = false;
			this.mbShowMaterialID = false;
			this.mnLevel = 0;
			BrxBbiHideShowByCategoryDataArray brxBbiHideShowByCategoryDataArray = new BrxBbiHideShowByCategoryDataArray();
			this.mSubelements = brxBbiHideShowByCategoryDataArray;
			// A new row starts with an empty category, both flags off, level 0 and an empty child
			// array marked unsorted.
			brxBbiHideShowByCategoryDataArray.IsSorted = false;
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.Destructor();
			}
		}

		/// <summary>
		/// Dispose(true) runs the cleanup, and finalization is then suppressed.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		public virtual int CompareTo(object obj, int context)
		{
			// Only context -1 compares by category; any other context gives -10 instead of an
			// ordering.
			if (context == -1)
			{
				return this.CompareTo(obj);
			}
			return -10;
		}

		public virtual int CompareTo(object obj)
		{
			// A row with a null category sorts first, even against another null; an object that is
			// not a row, or a row with a null category, sorts after this one; otherwise
			// string.Compare orders the names, so Doors comes before Walls.
			if (this.msSelectionCategory == null)
			{
				return -1;
			}
			BrxBbiHideShowByCategoryData brxBbiHideShowByCategoryData = obj as BrxBbiHideShowByCategoryData;
			if (brxBbiHideShowByCategoryData == null)
			{
				return 1;
			}
			if (brxBbiHideShowByCategoryData.msSelectionCategory == null)
			{
				return 1;
			}
			return string.Compare(this.msSelectionCategory, brxBbiHideShowByCategoryData.msSelectionCategory);
		}

		public virtual object getDataId(int context)
		{
			return (int)this.mFilterCategory;
		}

		public virtual object createNew(NewDataType newDataType)
		{
			return null;
		}

		public virtual void copyFrom(object obj, int context)
		{
		}

		public virtual ResultStatus createProperties(BrxPropertiesContext context)
		{
			BrxPropertyArray brxPropertyArray = null;
			if (context == null)
			{
				return ResultStatus.kInvalidInput;
			}
			if (context.Properties == null)
			{
				return ResultStatus.kInvalidInput;
			}
			// The result of creating the property array is returned even when the columns below
			// are not added.
			ResultStatus result = context.Properties.createPropertyArray(ref brxPropertyArray, "GraphicalSelectionGroup", 0);
			if (brxPropertyArray != null)
			{
				BrxUiStringResources.EStrings strID = BrxUiStringResources.EStrings.kBuildingBookHideShowByCategory_Category;
				// Columns are indexed 0 for the category tree and 1 and 2 for the two check boxes,
				// and none of them is sortable.
				BrxPropertyTreeGrid brxPropertyTreeGrid = BrxPropertyTreeGrid.createProperty(BrxUiStringResources.getString(strID), brxPropertyArray, 0, false);
				brxPropertyTreeGrid.Sortable = false;
				strID = BrxUiStringResources.EStrings.kBuildingBookHideShowByCategory_ShowQID;
				BrxPropertyCheckBox showQidCheckBox = BrxPropertyCheckBox.createProperty(BrxUiStringResources.getString(strID), brxPropertyArray, 1, true);
				showQidCheckBox.Sortable = false;
				strID = BrxUiStringResources.EStrings.kBuildingBookHideShowByCategory_ShowMaterialID;
				BrxPropertyCheckBox showMaterialIdCheckBox = BrxPropertyCheckBox.createProperty(BrxUiStringResources.getString(strID), brxPropertyArray, 2, true);
				showMaterialIdCheckBox.Sortable = false;
			}
			return result;
		}

		public virtual ResultStatus setDataToDialog(BrxPropertiesContext context)
		{
			BrxPropertyParameters brxPropertyParameters = new BrxPropertyParameters();
			try
			{
				if (context == null)
				{
					return ResultStatus.kInvalidInput;
				}
				if (context.Properties == null)
				{
					return ResultStatus.kInvalidInput;
				}
				BrxPropertyArray brxPropertyArray = null;
				// beginSetingData gets this row, the add flag and the row's level before any value
				// is set.
				context.Properties.beginSetingData(this, context.Add, this.mnLevel);
				context.Properties.getPropertyArray(ref brxPropertyArray, "GraphicalSelectionGroup");
				if (brxPropertyArray != null)
				{
					brxPropertyParameters.setStringValue(this.msSelectionCategory, context.Add, true, false);
					// kAdd is set only while the category value is written and is cleared before
					// the flags, so only that first value carries it.
					brxPropertyParameters[PropertyParametersStatus.kAdd] = true;
					BrxPropertyBase.setPropertyValue(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookHideShowByCategory_Category), brxPropertyArray, brxPropertyParameters);
					brxPropertyParameters[PropertyParametersStatus.kAdd] = false;
					brxPropertyParameters.setValue(this.mbShowQuantityID, context.Add, false, false, null);
					BrxPropertyBase.setPropertyValue(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookHideShowByCategory_ShowQID), brxPropertyArray, brxPropertyParameters);
					brxPropertyParameters.setValue(this.mbShowMaterialID, context.Add, false, false, null);
					BrxPropertyBase.setPropertyValue(BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookHideShowByCategory_ShowMaterialID), brxPropertyArray, brxPropertyParameters);
					// Children are written after their parent through the same context, each at
					// its own Level, so a tree of rows is written depth first.
					if (this.mSubelements != null && this.mSubelements.size() > 0)
					{
						brxPropertyParameters.setStringValue("", true, true, true);
						int subelementIndex = 0;
						int subelementCount = this.mSubelements.size();
						if (0 < subelementCount)
						{
							do
							{
								BrxBbiHideShowByCategoryData brxBbiHideShowByCategoryData = this.mSubelements.getAt(subelementIndex) as BrxBbiHideShowByCategoryData;
								if (brxBbiHideShowByCategoryData != null)
								{
									brxBbiHideShowByCategoryData.setDataToDialog(context);
								}
								subelementIndex++;
							}
							while (subelementIndex < subelementCount);
						}
					}
				}
			}
			finally
			{
				brxPropertyParameters.Dispose();
			}
			// kOk is returned even when the property array is not found and nothing is written.
			return ResultStatus.kOk;
		}

		public virtual ResultStatus getDataFromDialog(BrxPropertiesContext context)
		{
			BrxHandle brxHandle = new BrxHandle(true);
			try
			{
				if (context.Properties == null)
				{
					return ResultStatus.kInvalidInput;
				}
				BrxPropertyArray brxPropertyArray = null;
				context.Properties.beginGettingData(this);
				context.Properties.getPropertyArray(ref brxPropertyArray, "GraphicalSelectionGroup");
				if (brxPropertyArray != null)
				{
					BrxPropertyCheckBox.getPropertyValue(ref this.mbShowQuantityID, BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookHideShowByCategory_ShowQID), brxPropertyArray);
					BrxPropertyCheckBox.getPropertyValue(ref this.mbShowMaterialID, BrxUiStringResources.getString(BrxUiStringResources.EStrings.kBuildingBookHideShowByCategory_ShowMaterialID), brxPropertyArray);
				}
			}
			finally
			{
				brxHandle.Dispose();
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// A flag edited in the grid is read back into this row's data, which the dialog writes to
		/// the options.
		/// </summary>
		public virtual ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context)
		{
			ResultStatus result;
			// A null property gives kInvalidInput without reading anything.
			if (propertyModified == null)
			{
				result = ResultStatus.kInvalidInput;
			}
			else
			{
				result = this.getDataFromDialog(context);
			}
			return result;
		}

		public virtual ResultStatus highlight(object obj)
		{
			return ResultStatus.kNotImplementedYet;
		}

		private void Destructor()
		{
		}
	}
}
