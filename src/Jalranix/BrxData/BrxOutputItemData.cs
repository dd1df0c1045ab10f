/*
 * Holds the data for one row of an output table (a name, a description, a function and an owned
 * array of quantities), plus a typed array container for such rows and a set of flags recording
 * which optional columns are chosen. Items order and look up by name alone, against another item
 * or a plain string, so a table column can be searched by its text. Both constructors run init, so
 * every item starts with its own empty, unsorted quantity array flagged for unique items.
 */
using System;
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxData
{
	/// <summary>
	/// Template class to define an item for an output table
	/// </summary>

	public class BrxOutputItemData : BrxIData
	{
		protected string msName;
		protected string msDescription;
		protected string msFunction;

		protected BrxQuantityDataArray mQuantityDataArray;
				
		public BrxOutputItemData(string name)
		{
			msName = name;
			init();
		}

		public BrxOutputItemData(string name, string description, string function)
		{
			msName = name;
			msDescription = description;
			msFunction = function;
			init();
		}

        /// <summary>
        /// Compares names with String.Compare. For example, an item named "Wall" against the string
        /// "Wall" gives 0. Any other object type, including null, yields -1. The context argument
        /// is not used.
        /// </summary>
        public virtual int CompareTo(object obj, int context)
		{
			BrxOutputItemData storeyValue = obj as BrxOutputItemData;

			if (storeyValue != null)
				return String.Compare(msName, storeyValue.msName);

            String name = obj as String;

            if (name != null) // make table column searchable by name
                return String.Compare(msName, name);

			return -1;
		}

        public virtual int CompareTo(object obj)
        {
            return CompareTo(obj, 0);
        }

        /// <summary>
        /// Every item reports the same id, 1, whatever the context.
        /// </summary>
        public virtual object getDataId(int context)
		{
			return 1;
		}

        /// <summary>
        /// The requested data type is not used. The new item has an empty name, description and
        /// function, and its own fresh quantity array from init.
        /// </summary>
        public virtual object createNew(NewDataType newDataType)
		{
			String emptyString = "";
			return new BrxOutputItemData(emptyString, emptyString, emptyString);
		}

        /// <summary>
        /// Copies only the name and the quantities, so description and function keep their current
        /// values. The target array is emptied first, so the source's entries replace the old ones
        /// rather than joining them. A source that is not a BrxOutputItemData leaves the item
        /// unchanged.
        /// </summary>
        public virtual void copyFrom(object obj, int context)
		{
			BrxOutputItemData source = obj as BrxOutputItemData;

			if (source != null)
			{
				msName = source.msName;

				mQuantityDataArray.removeAll();
				mQuantityDataArray.copyFrom(source.mQuantityDataArray, context);
			}
		}

		public String Name
		{
			get
			{
				return msName;
			}

			set
			{
				msName = value;
			}
		}

		public String Description
		{
			get
			{
				return msDescription;
			}

			set
			{
				msDescription = value;
			}
		}

		public String Function
		{
			get
			{
				return msFunction;
			}

			set
			{
				msFunction = value;
			}
		}

		/// <summary>
		/// The setter swaps in the caller's array object, so the item then refers to that array
		/// instead of the one made by init.
		/// </summary>
		public BrxQuantityDataArray QuantityDataArray
		{
			get
			{
				return mQuantityDataArray;
			}

			set
			{
				mQuantityDataArray = value;
			}
		}

		/// <summary>
		/// Called by both constructors. It replaces any existing array, so calling it again
		/// discards the current quantities.
		/// </summary>
		protected void init()
		{
			BrxQuantityDataArray quantityDataArray = new BrxQuantityDataArray();
			mQuantityDataArray = quantityDataArray;
			quantityDataArray.Context = 5;
			mQuantityDataArray.IsSorted = false;
			mQuantityDataArray.UniqueItems = true;
		}
	}

	public class BrxOutputItemDataArray : BrxArray
	{
		public BrxOutputItemDataArray() : base()
		{
		}

		/// <summary>
		/// Resources are released only when called with disposing set to true, not from a
		/// finalizer, and the base class always runs its own cleanup afterwards.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				releaseResources();

			base.Dispose(disposing);
		}

		private void releaseResources()
		{
		}
	}

    // Used to store the selection of invisible columns.
    public class BrxInvisibleColumnsData
    {
        /// <summary>
        /// Each flag marks whether that optional column is added to the output. The parameterless
        /// constructor sets all of them to false.
        /// </summary>
        protected bool mbAddFamilyAndType;
        protected bool mbAddStructural;
        protected bool mbAddStructuralUsage;
        protected bool mbAddFunction;
        protected bool mbAddHaveSubelements;

        public BrxInvisibleColumnsData(bool bAddFamilyAndType, bool bAddStructural, bool bAddStructuralUsage, bool bAddFunction, bool bAddHaveSubelements)
        {
            mbAddFamilyAndType = bAddFamilyAndType;
            mbAddStructural = bAddStructural;
            mbAddStructuralUsage = bAddStructuralUsage;
            mbAddFunction = bAddFunction;
            mbAddHaveSubelements = bAddHaveSubelements;
        }

        public BrxInvisibleColumnsData()
		{
            mbAddHaveSubelements = false;
            mbAddFunction = false;
            mbAddStructuralUsage = false;
            mbAddStructural = false;
            mbAddFamilyAndType = false;
		}

        public bool AddFamilyAndType
		{
			get
			{
				return mbAddFamilyAndType;
			}

			set
			{
				mbAddFamilyAndType = value;
			}
		}

        public bool AddStructural
        {
            get
            {
                return mbAddStructural;
            }

            set
            {
                mbAddStructural = value;
            }
        }

        public bool AddStructuralUsage
        {
            get
            {
                return mbAddStructuralUsage;
            }

            set
            {
                mbAddStructuralUsage = value;
            }
        }

        public bool AddFunction
		{
			get
			{
				return mbAddFunction;
			}

			set
			{
				mbAddFunction = value;
			}
		}

        public bool AddHaveSubelements
        {
            get
            {
                return mbAddHaveSubelements;
            }

            set
            {
                mbAddHaveSubelements = value;
            }
        }
    }
}
