/*
 * Holds the settings of one building-book calculation type: detail level, considered height/width,
 * output format and template, the consider and sketch flags, the export-to-schedule flags and
 * category bits, a selection filter and the building data. copyFrom duplicates them between
 * instances, and setParameters and getParameters write and read them in one fixed sequence through
 * a parameter buffer. A schedule context is handed to the building data instead. createProperties
 * builds titled property groups, setDataToDialog fills them and getDataFromDialog reads them back,
 * all three finding each group and property by the same resource strings, so createProperties has
 * to run first. A static default instance is swapped out by recreateDefaultData and registered as
 * the working data of the dictionary this type names.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using Jalranix.BrxEnums;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxParameters;
using Jalranix.BrxDataManagers;

namespace Jalranix.BrxData
{
	/// <summary>
	/// Fixed GUID that gives the class a stable identity for COM interop.
	/// </summary>
	[
	Guid( "C253A076-86A9-4845-8055-AC99E409364B" )
	]
	public class BrxBuildingBookCalculationTypeData : BrxDictionaryItemData, BrxProperties.BrxIDataProperties, BrxParameters.BrxIExtensibleStorage
	{
		/// <summary>
		/// Stored as its int value in the parameter buffer, so the numeric values must stay stable:
		/// kExcel is 0 and kCSV is 1.
		/// </summary>
		public enum EOutputFormat
		{
			/// <summary>
			/// Sentinel for "no format"; it sits below the real values so kExcel starts at 0.
			/// </summary>
			kInvalid = -1,

			kExcel,
			kCSV,

			/// <summary>
			/// Count of real formats (2), placed after the last real value.
			/// </summary>
			kSize
		}

		/// <summary>
		/// Only Path is set from the dialog, and only the Excel template list feeds it; DisplayName
		/// and Path both go into the buffer.
		/// </summary>
		private BrxFileInfo mOutputTemplate;
		private EOutputFormat mOutputFormat;
		private ViewDetailLevel mDetailLevel;
		private BuildingBookConsideredHeightWidth mConsideredHeightWidth;
		/// <summary>
		/// One bit per filter category plus one more at EFilterCategory.kNbr; its Bits are
		/// persisted, but no property in this class reads or writes individual bits.
		/// </summary>
		private readonly BrxBitFlag mExportToSchedule = new BrxBitFlag((uint)EFilterCategory.kNbr + 1);
		/// <summary>
		/// The flag the "export to schedule" check box edits, separate from the bit set above.
		/// </summary>
		private bool mbExportToSchedule;
		private readonly BrxSelectionFilterData mSelectionFilter = new BrxSelectionFilterData();
		private bool mbConsiderExistingParts;
		private bool mbConsiderWallWrap;
		private bool mbConsiderStructuralDeck;
		private readonly BrxBuildingData mBuildingData = new BrxBuildingData();
		private readonly BrxExtensibleStorageDataHandler mBuildingExtensibleStorageDataHandler = new BrxExtensibleStorageDataHandler();
		/// <summary>
		/// Neither this flag nor mbUiUpdated is written by setParameters, so a buffer read leaves
		/// both as they were.
		/// </summary>
		private bool mbCalculationUpdated;
		private bool mbReverseDoorStop;
		private bool mbIncludeSketch;
		/// <summary>
		/// Per-category bits reached through the indexer below; the bit at kNbr is read separately
		/// when the filter is formatted as text.
		/// </summary>
		private readonly BrxBitFlag mExportToScheduleCategoryFilter = new BrxBitFlag((uint)EFilterCategory.kNbr + 1);
		private bool mbExportToScheduleCategoryFilterHideCategoriesNotIncludedAtSelection;
		private bool mbExportToScheduleCategoryFilterHideCategoriesNotChecked;
		private bool mbUiUpdated;

		/// <summary>
		/// Public and static, so every user sees the instance that recreateDefaultData last
		/// installed.
		/// </summary>
		public static BrxBuildingBookCalculationTypeData mDefaultData = new BrxBuildingBookCalculationTypeData();

		/// <summary>
		/// Copies every setting when obj is the same type; any other object, or null, is ignored
		/// entirely, and even the base part is then left unchanged.
		/// </summary>
		public override void copyFrom( object obj, int context )
		{
			BrxBuildingBookCalculationTypeData data = obj as BrxBuildingBookCalculationTypeData;
			if ( data != null )
			{
				this.msName = data.msName;
				this.mDetailLevel = data.mDetailLevel;
				this.mConsideredHeightWidth = data.mConsideredHeightWidth;
				this.mOutputFormat = data.mOutputFormat;
				this.mOutputTemplate = data.mOutputTemplate;
				// The bit sets are readonly, so their contents are assigned into the existing
				// instances instead of replacing them.
				this.mExportToSchedule.op_Assign( data.mExportToSchedule );
				this.mbExportToSchedule = data.mbExportToSchedule;
				this.mSelectionFilter.copyFrom( data.mSelectionFilter, context );
				// Reads the source through BuildingData rather than the field, so the source's
				// storage load runs before its building data is copied.
				this.mBuildingData.copyFrom( data.BuildingData, context );
				this.mbCalculationUpdated = data.mbCalculationUpdated;
				this.mbConsiderExistingParts = data.mbConsiderExistingParts;
				this.mbConsiderWallWrap = data.mbConsiderWallWrap;
				this.mbConsiderStructuralDeck = data.mbConsiderStructuralDeck;
				this.mbReverseDoorStop = data.mbReverseDoorStop;
				this.mbIncludeSketch = data.mbIncludeSketch;
				this.mbUiUpdated = data.mbUiUpdated;
				this.mExportToScheduleCategoryFilter.op_Assign( data.mExportToScheduleCategoryFilter );
				this.mbExportToScheduleCategoryFilterHideCategoriesNotIncludedAtSelection = data.mbExportToScheduleCategoryFilterHideCategoriesNotIncludedAtSelection;
				this.mbExportToScheduleCategoryFilterHideCategoriesNotChecked = data.mbExportToScheduleCategoryFilterHideCategoriesNotChecked;

				// The base copy runs last, after every field of this type has been taken over.
				base.copyFrom( obj, context );
			}
		}

		public override object createNew( NewDataType newDataType )
		{
			BrxBuildingBookCalculationTypeData data = new BrxBuildingBookCalculationTypeData();

			if ( data == null )
				return null;

			return data;
		}

		/// <summary>
		/// Appends the name and a separator only when str is already non-null; pass "" to get
		/// output, since null stays null.
		/// </summary>
		public override void toString( ref string str )
		{
			if ( str != null )
			{
				str += msName;
				str += ", ";
			}
		}

		/// <summary>
		/// Must match the dictionary key recreateDefaultData looks up, or the default would
		/// register with a different dictionary.
		/// </summary>
		public override string dictionaryName()
		{
			return "JALRANIX_DICTIONARY_BUILDINGBOOK_CALCULATION_TYPE";
		}

		/// <summary>
		/// The export to the schedule (kSchedule, BrxAlgorithmExportToSchedule): the calculated
		/// building data hands its elements' quantities on. In a buffer (the calculation types
		/// stored with the project, BrxDictionaryData): the type's id, name and settings, as
		/// getParameters reads them.
		/// </summary>
		public override ResultStatus setParameters( BrxPersistencyContext context )
		{
			// Schedule export goes through the BuildingData property, which may first load the
			// building data from storage; nothing else of this type is written then.
			if ( context != null && context.Type == PersistencyType.kSchedule )
				return BuildingData.setParameters( context );
			BrxParameterBufferData buffer = context?.BufferData;
			if ( buffer == null )
				return base.setParameters( context );
			// The handle goes first, and getParameters reads it first; every later write here must
			// match the read sequence there one for one.
			getHandle().setParameters( context );
			buffer.addParameter( msName );
			buffer.addParameter( (int)mDetailLevel );
			buffer.addParameter( (int)mConsideredHeightWidth );
			buffer.addParameter( (int)mOutputFormat );
			// A null template is written as two empty strings, and getParameters turns them into a
			// BrxFileInfo with empty name and path, never null.
			buffer.addParameter( mOutputTemplate?.DisplayName ?? "" );
			buffer.addParameter( mOutputTemplate?.Path ?? "" );
			buffer.addParameter( mExportToSchedule.Bits );
			buffer.addParameter( mbExportToSchedule );
			buffer.addParameter( mbConsiderExistingParts );
			buffer.addParameter( mbConsiderWallWrap );
			buffer.addParameter( mbConsiderStructuralDeck );
			buffer.addParameter( mbReverseDoorStop );
			buffer.addParameter( mbIncludeSketch );
			buffer.addParameter( mExportToScheduleCategoryFilter.Bits );
			buffer.addParameter( mbExportToScheduleCategoryFilterHideCategoriesNotIncludedAtSelection );
			buffer.addParameter( mbExportToScheduleCategoryFilterHideCategoriesNotChecked );
			return mSelectionFilter.setParameters( context );
		}

		/// <summary>
		/// Reads the values in the order setParameters wrote them and stops at the first read that
		/// does not return kOk.
		/// </summary>
		public override ResultStatus getParameters( BrxPersistencyContext context )
		{
			BrxParameterBufferData buffer = context?.BufferData;
			if ( buffer == null )
				return base.getParameters( context );
			// The locals start from the current values, so an enum whose read is skipped after a
			// failure is cast back unchanged.
			int detailLevel = (int)mDetailLevel, heightWidth = (int)mConsideredHeightWidth, outputFormat = (int)mOutputFormat;
			string templateName = null, templatePath = null;
			ResultStatus status = getHandle().getParameters( context );
			// Fields passed by ref, such as the name and the flags, are overwritten as each read
			// succeeds, so a failure part way leaves the earlier fields new and the later ones
			// old.
			if ( status == ResultStatus.kOk ) status = buffer.getParameter( ref msName );
			if ( status == ResultStatus.kOk ) status = buffer.getParameter( ref detailLevel );
			if ( status == ResultStatus.kOk ) status = buffer.getParameter( ref heightWidth );
			if ( status == ResultStatus.kOk ) status = buffer.getParameter( ref outputFormat );
			if ( status == ResultStatus.kOk ) status = buffer.getParameter( ref templateName );
			if ( status == ResultStatus.kOk ) status = buffer.getParameter( ref templatePath );
			// The Bits object itself is handed over, so the buffer fills the existing bit set in
			// place.
			if ( status == ResultStatus.kOk ) status = buffer.getParameter( mExportToSchedule.Bits );
			if ( status == ResultStatus.kOk ) status = buffer.getParameter( ref mbExportToSchedule );
			if ( status == ResultStatus.kOk ) status = buffer.getParameter( ref mbConsiderExistingParts );
			if ( status == ResultStatus.kOk ) status = buffer.getParameter( ref mbConsiderWallWrap );
			if ( status == ResultStatus.kOk ) status = buffer.getParameter( ref mbConsiderStructuralDeck );
			if ( status == ResultStatus.kOk ) status = buffer.getParameter( ref mbReverseDoorStop );
			if ( status == ResultStatus.kOk ) status = buffer.getParameter( ref mbIncludeSketch );
			if ( status == ResultStatus.kOk ) status = buffer.getParameter( mExportToScheduleCategoryFilter.Bits );
			if ( status == ResultStatus.kOk ) status = buffer.getParameter( ref mbExportToScheduleCategoryFilterHideCategoriesNotIncludedAtSelection );
			if ( status == ResultStatus.kOk ) status = buffer.getParameter( ref mbExportToScheduleCategoryFilterHideCategoriesNotChecked );
			if ( status == ResultStatus.kOk ) status = mSelectionFilter.getParameters( context );
			// These assignments run even after a failed read. For example, if reading the detail
			// level fails, the enums keep their old values but the template is still replaced by
			// one with empty name and path.
			mDetailLevel = (ViewDetailLevel)detailLevel;
			mConsideredHeightWidth = (BuildingBookConsideredHeightWidth)heightWidth;
			mOutputFormat = (EOutputFormat)outputFormat;
			// A template that was never read (null) becomes an empty BrxFileInfo, so
			// mOutputTemplate is non-null after any buffered read.
			mOutputTemplate = new BrxFileInfo( templateName ?? "", templatePath ?? "" );
			return status;
		}

		public override ResultStatus updateElementReferences( BrxElementIdClonedArray elementIdClonedArray )
		{
			if ( elementIdClonedArray != null )
			{
				return ResultStatus.kOk;
			}

			return ResultStatus.kInvalidInput;
		}

		// Methods for creation of UI
		public virtual ResultStatus createProperties( BrxPropertiesContext context )
		{
			// Running index handed to each property as it is created, so properties are numbered
			// in creation order across all groups.
			int iIndex = 0;

			BrxPropertyArray cGroup = null;

			if ( context == null )
				return ResultStatus.kInvalidInput;

			BrxPropertyArrayArray propertyArrayArray = context.Properties;
			if ( propertyArrayArray == null )
				return ResultStatus.kInvalidInput;

			BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager( Modules.kBuildingBookInternational );
			if ( resourceManager == null )
				return ResultStatus.kInvalidInput;

			// Standard
			propertyArrayArray.createPropertyArray( ref cGroup, BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropGroupStandard ), 0 );
			// If the Standard group is not created the counter stays at 0, and every later
			// property gets an index one lower than usual.
			if ( cGroup != null )
			{
				++iIndex;
				BrxPropertyString.createProperty( BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_Standard ), cGroup, 0, false );
			}

			// Selection filter
			mSelectionFilter.createProperties( propertyArrayArray );

			// Range
			int iPropertyArrayArraySize = propertyArrayArray.size();
			// Inserted at the current size, after the Standard group and whatever groups the
			// selection filter added, so groups show in creation order.
			propertyArrayArray.createPropertyArray( ref cGroup, BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropGroupRange ), iPropertyArrayArraySize );
			if ( cGroup != null )
			{
				using ( BrxArray detailLevels = new BrxArray() )
				{
					BrxUiConvertBuildingBook.detailLevels( detailLevels );
					int iAppendString = iIndex;
					++iIndex;
					BrxPropertyStringList.createProperty( BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropDetailLevel ), cGroup, iAppendString, detailLevels, false );

					using ( BrxArray heightWidths = new BrxArray() )
					{
						BrxUiConvertBuildingBook.consideredHeightWidths( heightWidths );
						int iAppendStringHeightWidth = iIndex;
						++iIndex;
						BrxPropertyStringList.createProperty( BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropConsideredHeightWidth ), cGroup, iAppendStringHeightWidth, heightWidths, false );

						int iAppendString0 = iIndex;
						++iIndex;
						BrxPropertyCheckBox.createProperty( BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropConsiderExistingParts ), cGroup, iAppendString0, false );

						int iAppendString1 = iIndex;
						++iIndex;
						BrxPropertyCheckBox.createProperty( BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropReverseDoorStop ), cGroup, iAppendString1, false );

						int iAppendString2 = iIndex;
						++iIndex;
						BrxPropertyCheckBox.createProperty( BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropConsiderWallWrap ), cGroup, iAppendString2, false );

						int iAppendString3 = iIndex;
						++iIndex;
						BrxPropertyCheckBox.createProperty( BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropConsiderStructuralDeck ), cGroup, iAppendString3, false );
					}
				}
			}

			// Export to schedule
			iPropertyArrayArraySize = propertyArrayArray.size();
			// Created with an extra true argument that the other groups don't pass; the group
			// holds the export check box and the category-filter button.
			propertyArrayArray.createPropertyArray( ref cGroup, true, BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropGroupExportToSchedule ), iPropertyArrayArraySize );
			if ( cGroup != null )
			{
				int iAppendString = iIndex;
				++iIndex;
				BrxPropertyCheckBox.createProperty( BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropExportToSchedule ), cGroup, iAppendString, false );

				int iAppendString0 = iIndex;
				++iIndex;
				BrxPropertyStringButton.createProperty( BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropExportToSchedule_CategoryFilter ), cGroup, iAppendString0, "...", true );
			}

			// Output
			iPropertyArrayArraySize = propertyArrayArray.size();
			// The status from creating this group is what the method returns, unless the template
			// lookup below replaces it; failures in earlier groups only skip those groups.
			ResultStatus resultStatus = propertyArrayArray.createPropertyArray( ref cGroup, BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropGroupOutput ), iPropertyArrayArraySize );
			if ( cGroup != null )
			{
				using ( BrxArray outputTemplates = new BrxArray() )
				{
					using ( BrxArray outputFormats = new BrxArray() )
					{
						BrxUiConvertBuildingBook.outputFormats( outputFormats );
						int iAppendString0 = iIndex;
						++iIndex;
						BrxPropertyStringList.createProperty( BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropOutputFormat ), cGroup, iAppendString0, outputFormats, false );
					
						// Template files are fetched only when the group doesn't hold the Output
						// property yet, as on a freshly created group.
						if ( cGroup.@get( BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropOutput ) ) == null )
						{
							resultStatus = BrxBuildingBookManager.instance().getOutputTemplateFiles( outputTemplates );
						}

						int iAppendString = iIndex;
						++iIndex;
						
						if ( BrxPropertyMultiple.createProperty( BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropOutput ), cGroup, iAppendString ) is BrxPropertyMultiple propertyMultiple )
						{
							// With no template files found, the Excel list gets a single "no
							// template" entry so it is never empty.
							if ( outputTemplates.size() <= 0 )
							{
								outputTemplates.add( resourceManager.getString( "EXCEL_NoTemplate" ) );
							}

							BrxPropertyStringList.createProperty( "Template_Excel", propertyMultiple.Properties, 0, outputTemplates, false );

							// The same array is cleared and reused, so the CSV list only ever
							// offers its "no template" entry.
							outputTemplates.removeAll();
							outputTemplates.add( resourceManager.getString( "CSV_NoTemplate" ) );
							BrxPropertyStringList.createProperty( "Template_CSV", propertyMultiple.Properties, 1, outputTemplates, false );

							propertyMultiple.setCurrentProperty( "Template_Excel" );
						}


						// Uses the counter without increasing it, as this is the last property.
						// With all groups created, indices run from 0 for Standard up to 11 here.
						BrxPropertyCheckBox.createProperty( BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropOutputIncludeSketch ), cGroup, iIndex, false );
					}
				}
			}

			return resultStatus;
		}

		/// <summary>
		/// Writes the member values into the groups createProperties made; the counterpart of
		/// getDataFromDialog.
		/// </summary>
		public virtual ResultStatus setDataToDialog( BrxPropertiesContext context )
		{
			BrxPropertyArray propertyArray = null;

			if ( context == null )
				return ResultStatus.kInvalidInput;

			BrxPropertyArrayArray propertyArrayArray = context.Properties;
			if ( propertyArrayArray == null )
				return ResultStatus.kInvalidInput;

			// The values are added to the properties the first time the type is shown (context.Add).
			bool bAdd = context.Add;
			propertyArrayArray.beginSetingData( this, bAdd );
			mSelectionFilter.setDataToDialog( propertyArrayArray, bAdd );

			using ( BrxPropertyParameters properties = new BrxPropertyParameters() )
			{
				propertyArrayArray.getPropertyArray( ref propertyArray, BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropGroupRange ) );
				if ( propertyArray != null )
				{
					// One parameters object is reused: each set call loads a value, and the
					// following setPropertyValue applies it to the property named by the resource
					// string.
					properties.setStringValue( BrxUiConvertBuildingBook.detailLevelToString( mDetailLevel ), bAdd, false, false );
					BrxPropertyBase.setPropertyValue( BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropDetailLevel ), propertyArray, properties );

					properties.setStringValue( BrxUiConvertBuildingBook.consideredHeightWidthToString( mConsideredHeightWidth ), bAdd, false, false );
					BrxPropertyBase.setPropertyValue( BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropConsideredHeightWidth ), propertyArray, properties );

					properties.setValue( mbConsiderExistingParts, bAdd, false, false, null );
					BrxPropertyBase.setPropertyValue( BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropConsiderExistingParts ), propertyArray, properties );

					properties.setValue( mbReverseDoorStop, bAdd, false, false, null );
					BrxPropertyBase.setPropertyValue( BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropReverseDoorStop ), propertyArray, properties );

					properties.setValue( mbConsiderWallWrap, bAdd, false, false, null );
					BrxPropertyBase.setPropertyValue( BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropConsiderWallWrap ), propertyArray, properties );

					properties.setValue( mbConsiderStructuralDeck, bAdd, false, false, null );
					BrxPropertyBase.setPropertyValue( BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropConsiderStructuralDeck ), propertyArray, properties );
				}

				propertyArrayArray.getPropertyArray( ref propertyArray, BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropGroupOutput ) );
				if ( propertyArray != null )
				{
					properties.setStringValue( BrxUiConvertBuildingBook.outputFormatToString( mOutputFormat ), bAdd, false, false );
					BrxPropertyBase.setPropertyValue( BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropOutputFormat ), propertyArray, properties );

					// The template goes only into the Excel list and only when a path is set; with
					// an empty path the list keeps what it already shows.
					if ( propertyArray.@get( BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropOutput ) ) is BrxPropertyMultiple propertyMultiple && !string.IsNullOrEmpty( mOutputTemplate.Path ) )
					{
						properties.setStringValue( mOutputTemplate.Path, bAdd, false, false );
						BrxPropertyBase.setPropertyValue( "Template_Excel", propertyMultiple.Properties, properties );
					}

					properties.setValue( mbIncludeSketch, bAdd, false, false, null );
					BrxPropertyBase.setPropertyValue( BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropOutputIncludeSketch ), propertyArray, properties );
				}

				propertyArrayArray.getPropertyArray( ref propertyArray, BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropGroupExportToSchedule ) );
				if ( propertyArray != null )
				{
					properties.setValue( mbExportToSchedule, bAdd, false, false, null );
					BrxPropertyBase.setPropertyValue( BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropExportToSchedule ), propertyArray, properties );

					// The category filter is shown as the text built from the bit set, on a
					// text-with-button property.
					properties.setTextButtonValue( getSelectedScheduleCategorieFilterAsString(), bAdd, false, false, true, true );
					BrxPropertyBase.setPropertyValue( BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropExportToSchedule_CategoryFilter ), propertyArray, properties );
				}
			}

			return ResultStatus.kOk;
		}

		/// <summary>
		/// Each member changes only when its property read returns kOk; otherwise it keeps its
		/// value. A missing group skips all of its members.
		/// </summary>
		public virtual ResultStatus getDataFromDialog( BrxPropertiesContext context )
		{
			// Load dialog data into member variables
			BrxPropertyArray propertyArray = null;
			// str and bProperty are shared by all reads, so each successful read overwrites the
			// previous value.
			string str = null;
			bool bProperty = true;

			if ( context == null )
				return ResultStatus.kInvalidInput;

			BrxPropertyArrayArray propertyArrayArray = context.Properties;
			if ( propertyArrayArray == null )
				return ResultStatus.kInvalidInput;

			propertyArrayArray.beginGettingData( this );

			mSelectionFilter.getDataFromDialog( propertyArrayArray );

			propertyArrayArray.getPropertyArray( ref propertyArray, BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropGroupRange ) );
			if ( propertyArray != null )
			{
				if ( BrxPropertyStringList.getPropertyValue( ref str, BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropDetailLevel ), propertyArray ) == ResultStatus.kOk )
				{
					mDetailLevel = BrxUiConvertBuildingBook.stringToDetailLevel( str );
				}

				// Passes the detail level to the body manager whenever the range group exists,
				// even if the read above failed and the old level remained.
				BrxBodyManager.instance().DetailLevel = mDetailLevel;

				if ( BrxPropertyStringList.getPropertyValue( ref str, BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropConsideredHeightWidth ), propertyArray ) == ResultStatus.kOk )
				{
					mConsideredHeightWidth = BrxUiConvertBuildingBook.stringToConsideredHeightWidth( str );
				}

				if ( BrxPropertyCheckBox.getPropertyValue( ref bProperty, BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropConsiderExistingParts ), propertyArray ) == ResultStatus.kOk )
				{
					mbConsiderExistingParts = bProperty;
				}

				if ( BrxPropertyCheckBox.getPropertyValue( ref bProperty, BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropReverseDoorStop ), propertyArray ) == ResultStatus.kOk )
				{
					mbReverseDoorStop = bProperty;
				}

				if ( BrxPropertyCheckBox.getPropertyValue( ref bProperty, BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropConsiderWallWrap ), propertyArray ) == ResultStatus.kOk )
				{
					mbConsiderWallWrap = bProperty;
				}

				if ( BrxPropertyCheckBox.getPropertyValue( ref bProperty, BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropConsiderStructuralDeck ), propertyArray ) == ResultStatus.kOk )
				{
					mbConsiderStructuralDeck = bProperty;
				}
			}

			propertyArrayArray.getPropertyArray( ref propertyArray, BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropGroupOutput ) );
			if ( propertyArray != null )
			{
				if ( BrxPropertyStringList.getPropertyValue( ref str, BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropOutputFormat ), propertyArray ) == ResultStatus.kOk )
				{
					mOutputFormat = BrxUiConvertBuildingBook.stringToOutputFormat( str );
				}

				if ( propertyArray.@get( BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropOutput ) ) is BrxPropertyMultiple propertyMultiple )
				{
					str = string.Empty;
					
					ResultStatus outputTemplateExport = BrxPropertyStringList.getPropertyValue( ref str, "Template_Excel", propertyMultiple.Properties );
					// kNotModified is accepted as well, so the Excel list's current entry is
					// written to Path even when the user left it unchanged, including the "no
					// template" text.
					if ( ( outputTemplateExport == ResultStatus.kNotModified ) ||
						 ( outputTemplateExport == ResultStatus.kOk ) )
					{
						mOutputTemplate.Path = str;
					}
				}

				if ( BrxPropertyCheckBox.getPropertyValue( ref bProperty, BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropOutputIncludeSketch ), propertyArray ) == ResultStatus.kOk )
				{
					mbIncludeSketch = bProperty;
				}
			}

			// Only the check box is read from this group; the category bits are changed through
			// the indexer, not here.
			propertyArrayArray.getPropertyArray( ref propertyArray, BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropGroupExportToSchedule ) );
			if ( propertyArray != null )
			{
				if ( BrxPropertyCheckBox.getPropertyValue( ref bProperty, BrxUiStringResources.getString( BrxUiStringResources.EStrings.kBuildingBookType_PropExportToSchedule ), propertyArray ) == ResultStatus.kOk )
				{
					mbExportToSchedule = bProperty;
				}
			}

			// Reports kOk whenever the context and its property array exist, whatever the
			// individual reads returned.
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Changes no member: it returns kOk only when the modified property's grandparent has a
		/// data grid view, and kInvalidInput in every other case.
		/// </summary>
		public virtual ResultStatus onPropertyModified( BrxPropertyBase propertyModified, BrxPropertiesContext context )
		{
			if ( propertyModified == null )
				return ResultStatus.kInvalidInput;

			if ( propertyModified.Parent == null )
				return ResultStatus.kInvalidInput;

			if ( propertyModified.Parent.Parent == null )
				return ResultStatus.kInvalidInput;

			if ( propertyModified.Parent.Parent.DataGridView != null )
			{
				return ResultStatus.kOk;
			}

			return ResultStatus.kInvalidInput;
		}

		public virtual ResultStatus highlight( object obj )
		{
			return ResultStatus.kNotImplementedYet;
		}

		/// <summary>
		/// Removes this type's building storage entity; if the handler's id resolves to no element,
		/// nothing is deleted and kOk is returned.
		/// </summary>
		public virtual ResultStatus deleteExtensibleStorage()
		{
			ResultStatus resultStatus = ResultStatus.kOk;

			Element cBuildingElement = mBuildingExtensibleStorageDataHandler.StorageElemId.getElement();
			if ( cBuildingElement != null )
			{
				resultStatus = BrxExtensibleStorageManager.instance().deleteEntity( cBuildingElement );
			}

			return resultStatus;
		}

		/// <summary>
		/// Clears arr and marks it unsorted, leaving it empty; a null array is ignored.
		/// fillOutputTypes below does the same.
		/// </summary>
		public void fillOutputFormats( BrxUtils.BrxArray arr )
		{
			if ( arr != null )
			{
				arr.removeAll();
				arr.IsSorted = false;
			}
		}

		public void fillOutputTypes( BrxUtils.BrxArray arr )
		{
			if ( arr != null )
			{
				arr.removeAll();
				arr.IsSorted = false;
			}
		}

		/// <summary>
		/// Builds a fresh default through createNew and makes it the calculation-type dictionary's
		/// working data.
		/// </summary>
		public static ResultStatus recreateDefaultData()
		{
			if ( mDefaultData == null )
				return ResultStatus.kInvalidInput;

			BrxBuildingBookCalculationTypeData data = mDefaultData.createNew( NewDataType.kNewInstance ) as BrxBuildingBookCalculationTypeData;
			if ( data == null )
				return ResultStatus.kInvalidInput;

			// The static is replaced before the dictionary lookup, so on a missing dictionary the
			// method returns kInvalidInput but the new default is already installed.
			mDefaultData = data;

			BrxDictionaryBaseData buildingBookDictionary = BrxDictionaryManager.instance().getDictionary( "JALRANIX_DICTIONARY_BUILDINGBOOK_CALCULATION_TYPE" );
			if ( buildingBookDictionary == null )
				return ResultStatus.kInvalidInput;

			buildingBookDictionary.setWorkWithData( data );

			return ResultStatus.kOk;
		}

		// Properties
		public EOutputFormat OutputFormat
		{
			get => mOutputFormat;
			set => mOutputFormat = value;
		}

		public BrxFileInfo OutputTemplate
		{
			get => mOutputTemplate;
			set => mOutputTemplate = value;
		}

		public ViewDetailLevel DetailLevel
		{
			get => mDetailLevel;
			set => mDetailLevel = value;
		}
		
		public BuildingBookConsideredHeightWidth ConsideredHeightWidth
		{
			get => mConsideredHeightWidth;
			set => mConsideredHeightWidth = value;
		}

		/// <summary>
		/// Loads lazily: as long as the handler's DataGetParameters is false, each access runs a
		/// load with a new element-parameters context, which is disposed right after.
		/// </summary>
		public BrxBuildingData BuildingData
		{
			get
			{
				if ( !mBuildingExtensibleStorageDataHandler.DataGetParameters )
				{
					using ( BrxPersistencyContext context = new BrxPersistencyContext( PersistencyType.kElementParameters ) )
					{
						mBuildingExtensibleStorageDataHandler.getParameters( context );
					}
				}

				return mBuildingData;
			}
		}

		public BrxSelectionFilterData SelectionFilter => mSelectionFilter;

		public bool ExportToSchedule
		{
			// MarshalAs U1 has bool cross interop as a single byte; the same holds for every bool
			// property below.
			[return: MarshalAs( UnmanagedType.U1 )]
			get => mbExportToSchedule;
			[param: MarshalAs( UnmanagedType.U1 )]
			set => mbExportToSchedule = value;
		}



		public bool CalculationUpdated
		{
			[return: MarshalAs( UnmanagedType.U1 )]
			get => mbCalculationUpdated;
			[param: MarshalAs( UnmanagedType.U1 )]
			set => mbCalculationUpdated = value;
		}

		public bool UiUpdated
		{
			[return: MarshalAs( UnmanagedType.U1 )]
			get => mbUiUpdated;
			[param: MarshalAs( UnmanagedType.U1 )]
			set => mbUiUpdated = value;
		}

		public bool ConsiderExistingParts
		{
			[return: MarshalAs( UnmanagedType.U1 )]
			get => mbConsiderExistingParts;
			[param: MarshalAs( UnmanagedType.U1 )]
			set => mbConsiderExistingParts = value;
		}

		public bool ConsiderWallWrap
		{
			[return: MarshalAs( UnmanagedType.U1 )]
			get => mbConsiderWallWrap;
			[param: MarshalAs( UnmanagedType.U1 )]
			set => mbConsiderWallWrap = value;
		}

		public bool ConsiderStructuralDeck
		{
			[return: MarshalAs( UnmanagedType.U1 )]
			get => mbConsiderStructuralDeck;
			[param: MarshalAs( UnmanagedType.U1 )]
			set => mbConsiderStructuralDeck = value;
		}

		public bool ReverseDoorStop
		{
			[return: MarshalAs( UnmanagedType.U1 )]
			get => mbReverseDoorStop;
			[param: MarshalAs( UnmanagedType.U1 )]
			set => mbReverseDoorStop = value;
		}

		public bool IncludeSketch 
		{
			[return: MarshalAs( UnmanagedType.U1 )]
			get => mbIncludeSketch;
			[param: MarshalAs( UnmanagedType.U1 )]
			set => mbIncludeSketch = value;
		}

		/// <summary>
		/// IndexerName exposes the indexer as ExportToScheduleCategoryFilter to languages that use
		/// a named property instead of an indexer.
		/// </summary>
		[IndexerName( "ExportToScheduleCategoryFilter" )]
		public bool this[EFilterCategory filterCategory]
		{
			[return: MarshalAs( UnmanagedType.U1 )]
			get
			{
				// Only categories 0 through 36 inclusive reach the bit set; for example category 5
				// reads bit 5, while 40 or a negative value reads false, and writes to them are
				// ignored.
				if ( filterCategory >= 0 && (int)filterCategory <= 36 )
					return mExportToScheduleCategoryFilter.isModified( (uint)filterCategory );

				return false;
			}
			[param: MarshalAs( UnmanagedType.U1 )]
			set
			{
				if ( filterCategory >= 0 && (int)filterCategory <= 36 )
					mExportToScheduleCategoryFilter.setModified( (uint)filterCategory, value );
			}
		}

		public bool ExportToScheduleCategoryFilterHideCategoriesNotIncludedAtSelection
		{
			[return: MarshalAs( UnmanagedType.U1 )]
			get => mbExportToScheduleCategoryFilterHideCategoriesNotIncludedAtSelection;
			[param: MarshalAs( UnmanagedType.U1 )]
			set => mbExportToScheduleCategoryFilterHideCategoriesNotIncludedAtSelection = value;
		}

		public bool ExportToScheduleCategoryFilterHideCategoriesNotChecked
		{
			[return: MarshalAs( UnmanagedType.U1 )]
			get => mbExportToScheduleCategoryFilterHideCategoriesNotChecked;
			[param: MarshalAs( UnmanagedType.U1 )]
			set => mbExportToScheduleCategoryFilterHideCategoriesNotChecked = value;
		}

		public string getSelectedScheduleCategorieFilterAsString()
		{
			// The second argument is whether the bit at EFilterCategory.kNbr is set in the same
			// flag set. That bit is passed separately to the formatter rather than read as one of
			// the categories.
			return BrxBuildingbookUtil.getSelectedCategorieAsString( mExportToScheduleCategoryFilter, mExportToScheduleCategoryFilter.isSetFlag( ( uint )EFilterCategory.kNbr ) );
		}

		/// <summary>
		/// Returns kInvalidInput when the data grid is not a BrxUiPropertyListView and kOk
		/// otherwise; the parameters object is only created and disposed.
		/// </summary>
		private ResultStatus updateOutputProperties( BrxPropertyArrayArray propertyArrayArray, [MarshalAs( UnmanagedType.U1 ) ]bool bFirstTime )
		{
			if ( propertyArrayArray == null )
				return ResultStatus.kInvalidInput;

			BrxUiPropertyListView dataGrid = propertyArrayArray.DataGridView as BrxUiPropertyListView;

			using ( BrxPropertyParameters reportProperty = new BrxPropertyParameters() )
			{
				if ( dataGrid == null )
					return ResultStatus.kInvalidInput;
			}

			return ResultStatus.kOk;
		}

		private ResultStatus fillOutputTemplateProperties( ref BrxArray stringList )
		{
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Each member is disposed in the finally block of the step before, so an exception in one
		/// step still lets the remaining members be disposed.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose( [MarshalAs( UnmanagedType.U1 ) ]bool disposing )
		{
			if ( disposing )
			{
				try
				{
				}
				finally
				{
					{
						// Order: base, category filter, storage handler, building data, selection
						// filter, and last the export-to-schedule bit set.
						try
						{ 
							base.Dispose( true ); 
						}
						finally
						{
							{
								try
								{ 
									mExportToScheduleCategoryFilter.Dispose();
								}
								finally
								{
									{
										try
										{ 
											( mBuildingExtensibleStorageDataHandler as IDisposable ).Dispose();
										}
										finally
										{
											{
												try
												{ 
													( mBuildingData as IDisposable ).Dispose(); 
												}
												finally
												{
													{
														try
														{ 
															mSelectionFilter.Dispose();
														}
														finally
														{
															{
																try
																{ 
																	mExportToSchedule.Dispose();
																}
																finally
																{
																	;
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}

				return;
			}

			// Without disposing only the base is told, and the members are left alone.
			base.Dispose( false );
		}
	}
}
