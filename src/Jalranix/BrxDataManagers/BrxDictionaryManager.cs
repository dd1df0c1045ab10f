using System;
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxDataManagers
{
	#region BrxDictionaryManager class

	/// <summary>
	/// This is a singleton class. A dictionary (BrxDictionaryBaseData-derived) can be registered by this dictionary
	/// manager. Doing so, through the BrxDictionaryManager::instance, one can get an instance of any dictionary
	/// previously registered.
	/// </summary>
	public class BrxDictionaryManager : IDisposable
	{
		#region Methods

		/// <summary>
		/// Unique instance of the dictionary manager.
		/// </summary>
		public static BrxDictionaryManager instance()
		{
			// Created lazily on first call. No lock guards creation.
			if (mInstance == null)
			{
				mInstance = new BrxDictionaryManager();
			}
			return mInstance;
		}

		/// <summary>
		/// Find a registered dictionary based on its name.
		/// @param dictionaryName The name of the dictionary.
		/// @param bOpenDictionary true to open the dictionary.
		/// </summary>
		public BrxDictionaryBaseData getDictionary(string dictionaryName, bool bOpenDictionary)
		{
			if (dictionaryName == null)
			{
				return null;
			}

			// Null for a name that was never registered. A registered dictionary is opened only if
			// it is not open yet and opening was asked for.
			BrxDictionaryBaseData dictionary = mDictionaries.get(dictionaryName) as BrxDictionaryBaseData;
			if (dictionary != null)
			{
				if (!dictionary.Opened)
				{
					if (bOpenDictionary)
					{
						dictionary.open();
					}
				}
			}

			return dictionary;
		}

		/// <summary>
		/// Find a registered dictionary based on its name.
		/// @param dictionaryName The name of the dictionary.
		/// </summary>
		public BrxDictionaryBaseData getDictionary(string dictionaryName)
		{
			return getDictionary(dictionaryName, true);
		}

		/// <summary>
		/// Check if the dictionary (passed by name) has been registered.
		/// @param dictionaryName The name of the dictionary.
		/// </summary>
		public bool isCreated(string dictionaryName)
		{
			if (dictionaryName == null)
			{
				return false;
			}

			BrxDictionaryBaseData dictionary = mDictionaries.get(dictionaryName) as BrxDictionaryBaseData;
			if (dictionary != null)
			{
				Culture culture = Culture.kInvalid;
				// Asks about a single culture, starting from Undefined.
				return dictionary.isCreated(true, ref culture);
			}
			return false;
		}

		/// <summary>
		/// Reset all registered dictionaries.
		/// </summary>
		public void reset()
		{
			for (int i = 0, size = mDictionaries.size(); i < size; i++)
			{
				BrxDictionaryBaseData dictionary = mDictionaries.getAt(i) as BrxDictionaryBaseData;
				if (dictionary != null)
				{
					dictionary.reset();
				}
			}
		}

		/// <summary>
		/// Register a dictionary deriving from BrxDictionaryBaseData.
		/// </summary>
		public ResultStatus registerDictionary(BrxDictionaryBaseData dictionary)
		{
			if (dictionary == null)
			{
				return ResultStatus.kInvalidInput;
			}
			// For extensible-storage dictionaries the parameter definition is resolved, and
			// created if absent, at registration. Its status replaces the status of the add.
			ResultStatus resultStatus = mDictionaries.add(dictionary);

			BrxDictionaryData extensibleStorageDictionary = dictionary as BrxDictionaryData;
			if (extensibleStorageDictionary != null)
			{
				resultStatus = extensibleStorageDictionary.checkParameterDefinition(true);
			}

			return resultStatus;
		}
		#endregion

		#region Protected Class Member

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The manager owns the registered dictionaries and disposes them with itself.
				mDictionaries.Dispose();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion

		#region Class Member
		private readonly BrxArray mDictionaries = new BrxArray();
		static BrxDictionaryManager mInstance = null;
		#endregion
	}
	#endregion
}
