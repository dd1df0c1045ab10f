using System;
using Jalranix.DrxData;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;

namespace Jalranix.DrxDataManagers
{
	#region DrxDictionaryManager class

	/// <summary>
	/// This is a singleton class. A dictionary (DrxDictionaryBaseData-derived) can be registered by this dictionary
	/// manager. Doing so, through the DrxDictionaryManager::instance, one can get an instance of any dictionary
	/// previously registered.
	/// </summary>
	public class DrxDictionaryManager : IDisposable
	{
		#region Methods

		/// <summary>
		/// Unique instance of the dictionary manager.
		/// </summary>
		public static DrxDictionaryManager instance()
		{
			// Created lazily on first call. No lock guards creation.
			if (mInstance == null)
			{
				mInstance = new DrxDictionaryManager();
			}
			return mInstance;
		}

		/// <summary>
		/// Find a registered dictionary based on its name.
		/// @param dictionaryName The name of the dictionary.
		/// @param bOpenDictionary true to open the dictionary.
		/// </summary>
		public DrxDictionaryBaseData getDictionary(string dictionaryName, bool bOpenDictionary)
		{
			if (dictionaryName == null)
			{
				return null;
			}

			// Null for a name that was never registered. A registered dictionary is opened only if
			// it is not open yet and opening was asked for.
			DrxDictionaryBaseData dictionary = mDictionaries.get(dictionaryName) as DrxDictionaryBaseData;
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
		public DrxDictionaryBaseData getDictionary(string dictionaryName)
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

			DrxDictionaryBaseData dictionary = mDictionaries.get(dictionaryName) as DrxDictionaryBaseData;
			if (dictionary != null)
			{
				return dictionary.isCreated();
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
				DrxDictionaryBaseData dictionary = mDictionaries.getAt(i) as DrxDictionaryBaseData;
				if (dictionary != null)
				{
					dictionary.reset();
				}
			}
		}

		/// <summary>
		/// Register a dictionary deriving from DrxDictionaryBaseData.
		/// </summary>
		public ResultStatus registerDictionary(DrxDictionaryBaseData dictionary)
		{
			if (dictionary == null)
			{
				return ResultStatus.kInvalidInput;
			}
			ResultStatus resultStatus = mDictionaries.add(dictionary);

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
		private readonly DrxArray mDictionaries = new DrxArray();
		static DrxDictionaryManager mInstance = null;
		#endregion
	}
	#endregion
}
