/*
 * Computes the GFA, CFA and NFA areas of the floor data held by DrxFloorManager and stores them on
 * the floor element. A caller first passes the context and validation flag to set, since init, run
 * and computeAreas read mContext. init then counts progress steps, run resets the second progress
 * bar and calls computeAreas before the base run, and end writes the floor data back as element
 * parameters. computeAreas totals each area from its selection list or, when that area has no
 * selection, from the other two, sets percentages relative to GFA, and for non-German standards in
 * edit mode rebuilds per-level formula lists.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.DrxEnums;
using Jalranix.DrxData;
using Jalranix.DrxUi;
using Jalranix.DrxUtils;

using Jalranix.PrilavelData;

namespace Jalranix.DrxDataManagers
{
	/// <summary>
	/// This class is used to compute the data related to Floor Area
	/// </summary>
	public class DrxAlgorithmFloorAreaCompute
						: DrxAlgorithmStandard
	{
		/// <summary>
		/// The calculation context
		/// </summary>
		protected DrxFloorAreaCalculationContext mContext;

		/// <summary>
		/// Whether we should validate the data or not
		/// </summary>
		protected bool mbValidateData;

		/// <summary>
		/// Default constructor
		/// </summary>
		public DrxAlgorithmFloorAreaCompute()
		{
			// If anything here throws, the partly built object is disposed before the exception is
			// rethrown, so the caller never receives it.
			try
			{
				mbValidateData = false;
			}
			catch
			{
				Dispose();
				throw;
			}
		}

        /// <summary>
        /// Gets the calculation context
        /// </summary>
        public DrxFloorAreaCalculationContext Context
        {
            get
            {
                // Returns the context last stored by set, or null if set has not been called,
                // since the constructor leaves mContext unassigned.
                return mContext;
            }
        }

		/// <summary>
		/// Initializes the algorithm
		/// This is the first function to be called.
		/// </summary>
		/// <returns></returns>
		public override ResultStatus init()
		{
			// Both values are fetched from the manager singleton on each call; init, run and end
			// each fetch them again instead of keeping them in fields.
			DrxFloorData floorData = DrxFloorManager.instance().FloorAreaData;
			Element floorElement = DrxFloorManager.instance().FloorAreaValid;

			// The base initialization runs first, so the steps added below increase whatever value
			// mStepNumber holds after it.
			base.init();

			// With no floor element no steps are added, and in edit mode run then skips the
			// computation. floorData is read below without a null check, so it must be present
			// whenever the element is.
			if(floorElement != null)
			{
				// Each area taken from a selection list costs one step, matching the single
				// makeStep call after its selection loop in computeAreas. When validating, GFA and
				// CFA add one more step per selection entry, and NFA adds exactly one.
				if(floorData.GFAData.UseSelection == YesNo.kYes)
				{
					if(mbValidateData)
					{
						mStepNumber += floorData.GFASelectionData.size();
					}
					++mStepNumber;
				}
				if(floorData.CFAData.UseSelection == YesNo.kYes)
				{
					if(mbValidateData)
					{
						mStepNumber += floorData.CFASelectionData.size();
					}
					++mStepNumber;
				}
				if(floorData.NFAData.UseSelection == YesNo.kYes)
				{
					if(mbValidateData)
					{
						++mStepNumber;
					}
					++mStepNumber;
				}

				// Except for the German standards, add two more steps
				// for each area that is not computed from a selection list
				DrxAreaCalculationOptionsData aOptionsData =
						DrxAreaCalculationInternationalizationManager.instance().
											AreaCalculationOptionsData;
				// A missing options object is treated like any non-German standard, both here and
				// in computeAreas.
				if(
					(aOptionsData == null) ||
					((aOptionsData.CurrentStandard != (int)AreaCalculationStandard.kDeu) &&
						(aOptionsData.CurrentStandard != (int)AreaCalculationStandard.kDeuDIN277_2016))
				  )
				{
					// Worked example, non-German edit mode with validation on: GFA from a
					// selection of 3 entries adds 3 + 1 = 4, and CFA and NFA not from selection
					// add 2 each, giving 8 steps on top of the base count. The 2 per derived area
					// match the two makeStep calls that each derived section of the per-level
					// formula code makes.
					if(mContext.FloorAreaCalculationType ==
						FloorAreaCalculationType.kForEdit)
					{
						if(floorData.GFAData.UseSelection == YesNo.kNo)
						{
							mStepNumber +=2;
						}
						if(floorData.CFAData.UseSelection == YesNo.kNo)
						{
							mStepNumber +=2;
						}
						if(floorData.NFAData.UseSelection == YesNo.kNo)
						{
							mStepNumber +=2;
						}
					}
				}
			}

			return ResultStatus.kOk;
		}

		/// <summary>
		/// Internal run method
		/// </summary>
		/// <returns></returns>
		public override ResultStatus run()
		{
			DrxLogManager.instance().WriteLine("DrxAlgorithmFloorAreaCompute::run");

			DrxFloorData floorData = DrxFloorManager.instance().FloorAreaData;
			Element floorElement = DrxFloorManager.instance().FloorAreaValid;

			// Only edit mode requires a floor element: without one it returns at once. Other
			// calculation types compute even with no element, in which case init added no steps of
			// its own.
			if(
				floorElement == null &&
				(mContext.FloorAreaCalculationType ==
						FloorAreaCalculationType.kForEdit)
			  )
			{
				return ResultStatus.kOk;
			}
			else
			{
				// The bar is sized with the step count from init before any makeStep call in
				// computeAreas advances it.
				resetProgressBar2
								(
									mStepNumber,
									DrxUiConvertAreas.progressOperationString(EProgressOperations.kComputeWallSection)
								);

				// computeAreas runs before base.run, so whatever the base run does sees the areas
				// already totalled.
				computeAreas();

				ResultStatus computeStatus = base.run();

				completeProgressBar2();
			}

			return ResultStatus.kOk;
		}

		/// <summary>
		/// Ends the computation
		/// This is the last function to be called.
		/// </summary>
		/// <returns></returns>
		public override ResultStatus end()
		{
			DrxPersistencyContext persistencyContext = null;

			DrxFloorData floorData = DrxFloorManager.instance().FloorAreaData;
			Element floorElement = DrxFloorManager.instance().FloorAreaValid;

			// The base end runs before saving, and the save happens only in edit mode with both
			// floor data and floor element present.
			base.end();

			if(
				(
					mContext.FloorAreaCalculationType ==
						FloorAreaCalculationType.kForEdit
				) &&
				(floorData != null) &&
				(floorElement != null)
			  )
			{
				// The persistency context targets the parameters of the floor element and is
				// disposed by the using block once setParameters returns.
				using(DrxPersistencyContext persistencyContext2 =
							new DrxPersistencyContext(PersistencyType.kElementParameters))
				{
					persistencyContext = persistencyContext2;
					persistencyContext.Element = floorElement;
					floorData.setParameters(persistencyContext);
				}
			}

			return ResultStatus.kOk;
		}

        /// <summary>
        /// Sets the context
        /// </summary>
        public void set(DrxFloorAreaCalculationContext context, bool bValidateData)
        {
			// Both fields are read later by init, run and computeAreas, so this must be called
			// before init.
			mContext = context;
			mbValidateData = bValidateData;

			// The same context is forwarded to each custom algorithm that is a
			// DrxAlgorithmDeuFloorAreaCompute; other entries give null from the as-cast and are
			// skipped.
			for(int i = 0; i < mAlgorithmCustomArray.Size; ++i)
			{
				DrxAlgorithm aBase = mAlgorithmCustomArray.op_Subscript(i);
				DrxAlgorithmDeuFloorAreaCompute deuAlgo =
								aBase as DrxAlgorithmDeuFloorAreaCompute;
				if(deuAlgo != null)
				{
					deuAlgo.set(context);
				}
			}

			// A second pass does the same for DrxAlgorithmDeuFloorAreaComputeDIN277_2016 entries;
			// the validation flag is passed to neither kind.
			for(int i = 0; i < mAlgorithmCustomArray.Size; ++i)
			{
				DrxAlgorithm aBase = mAlgorithmCustomArray.op_Subscript(i);
				DrxAlgorithmDeuFloorAreaComputeDIN277_2016 deuAlgo =
								aBase as DrxAlgorithmDeuFloorAreaComputeDIN277_2016;
				if(deuAlgo != null)
				{
					deuAlgo.set(context);
				}
			}
        }

		/// <summary>
		/// Computes the floor areas
		/// </summary>
		protected ResultStatus computeAreas()
		{

			// The status returned is the last one assigned: kOk, then validateData's result when
			// validating, then each DrxUtil.getLevel result from the per-level sections.
			ResultStatus computeStatus = ResultStatus.kOk;

            DrxFloorData floorData = DrxFloorManager.instance().FloorAreaData;
            // Without floor data nothing is logged, reset or computed, and kFail is returned.
            if (floorData == null)
            {
                return ResultStatus.kFail;
            }

            // The three resets come before any totals, so each addArea call below accumulates from
            // the reset value rather than from an earlier run.
            DrxLogManager.instance().WriteLine("DrxAlgorithmFloorAreaCompute::computeAreas");

            //Reset the computations
            floorData.GFAData.reset();
            floorData.CFAData.reset();
            floorData.NFAData.reset();

            //
            //Validate computed values from Selection and resets their state
            //if needed
            //
            if (mbValidateData)
            {
                // Validation receives this algorithm and runs after the resets but before any
                // selection totals are added.
                computeStatus = floorData.validateData(this, false);
            }

            //
            //Computes the values coming from the selection lists
            //
            if (floorData.GFAData.UseSelection == YesNo.kYes)
            {
                // The GFA total is the signed sum of its selection: an entry with Sign kYes adds
                // its area and any other value subtracts it. For example, entries of 120 (kYes)
                // and 15 (kNo) give 120 - 15 = 105. Entries that are not DrxFloorAreaGFAData are
                // skipped.
                for (int x = 0; x < floorData.GFASelectionData.size(); ++x)
                {
                    DrxFloorAreaGFAData itemNow =
                                        floorData.GFASelectionData.getAt(x) as DrxFloorAreaGFAData;
                    if (itemNow != null)
                    {
                        float Sign;
                        if (itemNow.Sign == YesNo.kYes)
                        {
                            Sign = 1.0f;
                        }
                        else
                        {
                            Sign = -1.0f;
                        }
                        floorData.GFAData.addArea(itemNow.Area * Sign);
                    }
                }
                // Each selection section advances progress once through makeStep and makeStep2,
                // matching the single step init counted for it.
                makeStep();
                makeStep2();
            }

            if (floorData.CFAData.UseSelection == YesNo.kYes)
            {
                // CFA entries carry no sign and are always added.
                for (int x = 0; x < floorData.CFASelectionData.size(); ++x)
                {
                    DrxFloorAreaCFAData itemNow =
                                        floorData.CFASelectionData.getAt(x) as DrxFloorAreaCFAData;
                    if (itemNow != null)
                    {
                        floorData.CFAData.addArea(itemNow.Area);
                    }
                }
                makeStep();
                makeStep2();
            }

            if (floorData.NFAData.UseSelection == YesNo.kYes)
            {
                for (int x = 0; x < floorData.NFASelectionData.size(); ++x)
                {
                    PrilavelRoomData itemNow =
                                floorData.NFASelectionData.getAt(x) as PrilavelRoomData;
                    if (itemNow != null)
                    {
                        // NFA adds each room's area indexed by AreaCalculationType.kReal; entries
                        // that are not PrilavelRoomData are skipped by the as-cast.
                        floorData.NFAData.addArea(itemNow[AreaCalculationType.kReal]);
                    }
                }
                makeStep();
                makeStep2();
            }

            //
            //Compute the mutual exclusive values
            //
            if (floorData.GFAData.UseSelection == YesNo.kNo)
            {
                // Areas without a selection are derived from the other two in a fixed order, GFA
                // first: when both GFA and CFA are derived, the CFA call receives GFAData after
                // the GFA call has updated it, and the NFA call sees both.
                floorData.GFAData.addAreas(floorData.CFAData, floorData.NFAData, true);
            }
            if (floorData.CFAData.UseSelection == YesNo.kNo)
            {
                floorData.CFAData.addAreas(floorData.GFAData, floorData.NFAData, false);
            }
            if (floorData.NFAData.UseSelection == YesNo.kNo)
            {
                floorData.NFAData.addAreas(floorData.GFAData, floorData.CFAData, false);
            }

            //
            //Computes the percentages
            //
            if (DrxUtilDb.compare(floorData.GFAData.Area, 0.0) != CompareStatus.kEquals)
            {
                // Reached only when DrxUtilDb.compare finds the GFA area not equal to zero, which
                // keeps the divisions from dividing by zero; otherwise all three percentages are
                // left untouched here. Example: GFA 200, CFA 30 and NFA 150 give 1.0, 0.15 and
                // 0.75.
                floorData.GFAData.Percent = 1.0;
                floorData.CFAData.Percent = floorData.CFAData.Area / floorData.GFAData.Area;
                floorData.NFAData.Percent = floorData.NFAData.Area / floorData.GFAData.Area;
            }

            //
            //Computes the formula lists
            //
            if (floorData.GFAData.UseSelection == YesNo.kNo)
            {
                // Only derived areas refresh their selection list's formula data from the newly
                // computed total; areas taken from a selection leave their lists unchanged here.
                floorData.GFASelectionData.updateFormulaData(floorData.GFAData.Area);
            }
            if (floorData.CFAData.UseSelection == YesNo.kNo)
            {
                floorData.CFASelectionData.updateFormulaData(floorData.CFAData.Area);
            }
            if (floorData.NFAData.UseSelection == YesNo.kNo)
            {
                floorData.NFASelectionData.updateFormulaData(floorData.NFAData.Area);
            }

            //
            //Except for the German standards, build the formula lists
            //per level when computing from solid walls
            //
            DrxAreaCalculationOptionsData aOptionsData =
                    DrxAreaCalculationInternationalizationManager.instance().
                                        AreaCalculationOptionsData;
            // Same standard test as in init; init counts two steps for each derived area for
            // exactly these sections.
            if
            (
                (aOptionsData == null) ||
                ((aOptionsData.CurrentStandard != (int)AreaCalculationStandard.kDeu) &&
                    (aOptionsData.CurrentStandard != (int)AreaCalculationStandard.kDeuDIN277_2016))
            )
            {
                if (mContext.FloorAreaCalculationType ==
                                    FloorAreaCalculationType.kForEdit)
                {
                    // One entry per level, keyed by Level.UniqueId. The GFA, CFA and NFA sections
                    // below fill it in turn; the CFA and NFA sections clear it first.
                    Dictionary<string, object> levelAreaDico = new Dictionary<string, object>();

                    // The samples are the first entry of each area's own selection list and only
                    // supply name, comment or category text for the per-level entries created
                    // below.
                    DrxFloorAreaGFAData sampleGfaData = null;
                    DrxFloorAreaCFAData sampleCfaData = null;
                    PrilavelRoomData sampleNFAData = null;
                    // aLevel is filled by DrxUtil.getLevel through ref and declared once, so the
                    // NFA loops of the GFA and CFA sections share it.
                    Level aLevel = null;

                    //GFA
                    if (floorData.GFAData.UseSelection == YesNo.kNo)
                    {
                        // bSample records that the list had an entry, even if the as-cast of that
                        // entry then yields null.
                        bool bSample = false;
                        if (floorData.GFASelectionData.size() > 0)
                        {
                            sampleGfaData = floorData.GFASelectionData.getAt(0) as DrxFloorAreaGFAData;
                            bSample = true;
                        }

                        //Reset the current formulae
                        floorData.GFAFormulaData.removeAll();

                        //Retain all the things we need about the CFA
                        for (int x = 0; x < floorData.CFASelectionData.size(); ++x)
                        {
                            // Derived GFA per level is the CFA plus the NFA of that level: each
                            // CFA entry with a level adds its area to the entry keyed by
                            // Level.UniqueId, which is created, named from the sample and appended
                            // to the formula list on first sight. Entries without a level are left
                            // out.
                            DrxFloorAreaCFAData itemNow =
                                            floorData.CFASelectionData.getAt(x) as DrxFloorAreaCFAData;
                            if ((itemNow != null) && (itemNow.Level != null))
                            {
                                DrxFloorAreaGFAData gfaData;
                                if (levelAreaDico.ContainsKey(itemNow.Level.UniqueId))
                                {
                                    gfaData = levelAreaDico[itemNow.Level.UniqueId] as DrxFloorAreaGFAData;
                                }
                                else
                                {
                                    gfaData = DrxFloorAreaGFAData.createInstance();
                                    levelAreaDico.Add(itemNow.Level.UniqueId, gfaData);
                                    gfaData.Level = itemNow.Level;

                                    if (sampleGfaData != null)
                                    {
                                        gfaData.Name = sampleGfaData.Name;
                                        gfaData.Comment = sampleGfaData.Comment;
                                    }
                                    floorData.GFAFormulaData.add(gfaData);
                                }
                                if (gfaData != null)
                                {
                                    gfaData.Area = itemNow.Area + gfaData.Area;
                                }
                            }
                        }
                        makeStep();
                        makeStep2();

                        //Retain all the things we need about the NFA
                        for (int x = 0; x < floorData.NFASelectionData.size(); ++x)
                        {
                            PrilavelRoomData itemNow =
                                        floorData.NFASelectionData.getAt(x) as PrilavelRoomData;
                            if (itemNow != null)
                            {
                                if (itemNow.Element != null)
                                {
                                    // The room's level comes from its element; rooms without an
                                    // element are skipped, and the area is added only while aLevel
                                    // is not null. Example: on one level, CFA 20 and a room of 80
                                    // give a GFA formula entry of 100.
                                    computeStatus =
                                        DrxUtil.getLevel(itemNow.Element, ref aLevel);

                                    if (aLevel != null)
                                    {
                                        DrxFloorAreaGFAData gfaData;
                                        if (levelAreaDico.ContainsKey(aLevel.UniqueId))
                                        {
                                            gfaData = levelAreaDico[aLevel.UniqueId] as DrxFloorAreaGFAData;
                                        }
                                        else
                                        {
                                            gfaData = DrxFloorAreaGFAData.createInstance();
                                            levelAreaDico.Add(aLevel.UniqueId, gfaData);
                                            gfaData.Level = aLevel;

                                            if (sampleGfaData != null)
                                            {
                                                gfaData.Name = sampleGfaData.Name;
                                                gfaData.Comment = sampleGfaData.Comment;
                                            }
                                            floorData.GFAFormulaData.add(gfaData);
                                        }
                                        if (gfaData != null)
                                        {
                                            gfaData.Area = itemNow.RealArea + gfaData.Area;
                                        }
                                    }
                                }
                            }
                        }
                        makeStep();
                        makeStep2();

                        //If there's still nothing
                        if ((floorData.GFAFormulaData.size() == 0) && (bSample))
                        {
                            // When neither CFA nor NFA produced any level but the GFA selection
                            // was not empty, one entry for the sample's level is added, with name
                            // and comment copied and no area added in this method, so the formula
                            // list does not stay empty.
                            DrxFloorAreaGFAData gfaData = DrxFloorAreaGFAData.createInstance();
                            levelAreaDico.Add(sampleGfaData.Level.UniqueId, gfaData);
                            gfaData.Level = sampleGfaData.Level;

                            if (sampleGfaData != null)
                            {
                                gfaData.Name = sampleGfaData.Name;
                                gfaData.Comment = sampleGfaData.Comment;
                            }
                            floorData.GFAFormulaData.add(gfaData);
                        }
                    }
                    else
                    {
                        // With GFA taken from a selection, its selection entries themselves are
                        // added to the formula list, skipping any that are not
                        // DrxFloorAreaGFAData. This branch makes no makeStep calls, matching init,
                        // which counts no per-level steps for it.
                        for (int x = 0; x < floorData.GFASelectionData.size(); ++x)
                        {
                            DrxFloorAreaGFAData itemNow =
                                            floorData.GFASelectionData.getAt(x) as DrxFloorAreaGFAData;
                            if (itemNow != null)
                            {
                                floorData.GFAFormulaData.add(itemNow);
                            }
                        }
                    }

                    //CFA
                    if (floorData.CFAData.UseSelection == YesNo.kNo)
                    {
                        // Derived CFA per level mirrors the GFA section with different signs: the
                        // signed GFA area minus the rooms' real area.
                        bool bSample = false;
                        if (floorData.CFASelectionData.size() > 0)
                        {
                            sampleCfaData = floorData.CFASelectionData.getAt(0) as DrxFloorAreaCFAData;
                            bSample = true;
                        }

                        //Reset the current formulae
                        floorData.CFAFormulaData.removeAll();
                        // The dictionary still holds the GFA section's objects; without clearing
                        // it, a shared level key would return a GFA object, the as
                        // DrxFloorAreaCFAData cast would yield null, and that level's area would
                        // be dropped.
                        levelAreaDico.Clear();

                        //Retain all the things we need about the GFA
                        for (int x = 0; x < floorData.GFASelectionData.size(); ++x)
                        {
                            DrxFloorAreaGFAData itemNow =
                                            floorData.GFASelectionData.getAt(x) as DrxFloorAreaGFAData;
                            if ((itemNow != null) && (itemNow.Level != null))
                            {
                                DrxFloorAreaCFAData gfaData;
                                if (levelAreaDico.ContainsKey(itemNow.Level.UniqueId))
                                {
                                    gfaData = levelAreaDico[itemNow.Level.UniqueId] as DrxFloorAreaCFAData;
                                }
                                else
                                {
                                    gfaData = DrxFloorAreaCFAData.createInstance();
                                    levelAreaDico.Add(itemNow.Level.UniqueId, gfaData);
                                    gfaData.Level = itemNow.Level;

                                    if (sampleCfaData != null)
                                    {
                                        gfaData.Name = sampleCfaData.Name;
                                        gfaData.Comment = sampleCfaData.Comment;
                                    }
                                    floorData.CFAFormulaData.add(gfaData);
                                }
                                if (gfaData != null)
                                {
                                    // A GFA entry with Sign kNo is subtracted and any other value
                                    // is added. Example: a level GFA of 100 (kYes) and a room of
                                    // 80 give a CFA entry of 100 - 80 = 20.
                                    if (YesNo.kNo == itemNow.Sign)
                                    {
                                        gfaData.Area = gfaData.Area - itemNow.Area;
                                    }
                                    else
                                    {
                                        gfaData.Area = gfaData.Area + itemNow.Area;
                                    }
                                }
                            }
                        }
                        makeStep();
                        makeStep2();

                        //Retain all the things we need about the NFA
                        for (int x = 0; x < floorData.NFASelectionData.size(); ++x)
                        {
                            PrilavelRoomData itemNow =
                                        floorData.NFASelectionData.getAt(x) as PrilavelRoomData;
                            if (itemNow != null)
                            {
                                if (itemNow.Element != null)
                                {
                                    computeStatus =
                                        DrxUtil.getLevel(itemNow.Element, ref aLevel);

                                    if (aLevel != null)
                                    {
                                        DrxFloorAreaCFAData gfaData;
                                        if (levelAreaDico.ContainsKey(aLevel.UniqueId))
                                        {
                                            gfaData = levelAreaDico[aLevel.UniqueId] as DrxFloorAreaCFAData;
                                        }
                                        else
                                        {
                                            gfaData = DrxFloorAreaCFAData.createInstance();
                                            levelAreaDico.Add(aLevel.UniqueId, gfaData);
                                            gfaData.Level = aLevel;

                                            if (sampleCfaData != null)
                                            {
                                                gfaData.Name = sampleCfaData.Name;
                                                gfaData.Comment = sampleCfaData.Comment;
                                            }
                                            floorData.CFAFormulaData.add(gfaData);
                                        }
                                        if (gfaData != null)
                                        {
                                            // Room areas are always subtracted, by real area, from
                                            // the level's CFA entry.
                                            gfaData.Area = gfaData.Area - itemNow.RealArea;
                                        }
                                    }
                                }
                            }
                        }
                        makeStep();
                        makeStep2();

                        //If there's still nothing
                        if ((floorData.CFAFormulaData.size() == 0) && (bSample))
                        {
                            DrxFloorAreaCFAData gfaData = DrxFloorAreaCFAData.createInstance();
                            levelAreaDico.Add(sampleCfaData.Level.UniqueId, gfaData);
                            gfaData.Level = sampleCfaData.Level;

                            if (sampleCfaData != null)
                            {
                                gfaData.Name = sampleCfaData.Name;
                                gfaData.Comment = sampleCfaData.Comment;
                            }
                            floorData.CFAFormulaData.add(gfaData);
                        }
                    }
                    else
                    {
                        for (int x = 0; x < floorData.CFASelectionData.size(); ++x)
                        {
                            DrxFloorAreaCFAData itemNow =
                                            floorData.CFASelectionData.getAt(x) as DrxFloorAreaCFAData;
                            if (itemNow != null)
                            {
                                floorData.CFAFormulaData.add(itemNow);
                            }
                        }
                    }

                    //NFA
                    if (floorData.NFAData.UseSelection == YesNo.kNo)
                    {
                        if (floorData.NFASelectionData.size() > 0)
                        {
                            // Unlike the GFA and CFA sections, no flag is kept: the fallback below
                            // depends only on the formula list being empty.
                            sampleNFAData = floorData.NFASelectionData.getAt(0) as PrilavelRoomData;
                        }

                        //Reset the current formulae
                        floorData.NFAFormulaData.removeAll();
                        // Cleared for the same reason as in the CFA section, since its keys map to
                        // CFA objects that would not cast to PrilavelRoomData.
                        levelAreaDico.Clear();

                        //Retain all the things we need about the GFA
                        for (int x = 0; x < floorData.GFASelectionData.size(); ++x)
                        {
                            DrxFloorAreaGFAData itemNow =
                                            floorData.GFASelectionData.getAt(x) as DrxFloorAreaGFAData;
                            if ((itemNow != null) && (itemNow.Level != null))
                            {
                                PrilavelRoomData nfaData;
                                if (levelAreaDico.ContainsKey(itemNow.Level.UniqueId))
                                {
                                    nfaData = levelAreaDico[itemNow.Level.UniqueId] as PrilavelRoomData;
                                }
                                else
                                {
                                    // Each NFA entry is a new PrilavelRoomData whose Element is
                                    // the level itself, so the level is reached through Element
                                    // rather than a Level property.
                                    nfaData = new PrilavelRoomData();
                                    levelAreaDico.Add(itemNow.Level.UniqueId, nfaData);
                                    nfaData.Element = itemNow.Level;

                                    if ((sampleNFAData != null) && (sampleNFAData.CategoryData != null))
                                    {
                                        nfaData.CategoryData.Name = sampleNFAData.CategoryData.Name;
                                        nfaData.CategoryData.Comments = sampleNFAData.CategoryData.Comments;
                                    }
                                    floorData.NFAFormulaData.add(nfaData);
                                }
                                if (nfaData != null)
                                {
                                    float Sign;
                                    if (itemNow.Sign == YesNo.kYes)
                                    {
                                        Sign = 1.0f;
                                    }
                                    else
                                    {
                                        Sign = -1.0f;
                                    }
                                    // NFA per level is the signed GFA total minus the CFA total:
                                    // with GFA 100 (kYes) and CFA 20 on one level, RealArea ends
                                    // at 100 - 20 = 80.
                                    nfaData.RealArea = nfaData.RealArea + (itemNow.Area*Sign);
                                }
                            }
                        }
                        makeStep();
                        makeStep2();

                        //Retain all the things we need about the CFA
                        for (int x = floorData.CFASelectionData.size() - 1; x >= 0; --x)
                        {
                            // The CFA list is walked from last to first; levels seen only here are
                            // appended in reverse selection order, while each level's total is
                            // unchanged apart from floating-point rounding.
                            DrxFloorAreaCFAData itemNow =
                                        floorData.CFASelectionData.getAt(x) as DrxFloorAreaCFAData;
                            if ((itemNow != null) && (itemNow.Level != null))
                            {
                                PrilavelRoomData nfaData;
                                if (levelAreaDico.ContainsKey(itemNow.Level.UniqueId))
                                {
                                    nfaData = levelAreaDico[itemNow.Level.UniqueId] as PrilavelRoomData;
                                }
                                else
                                {
                                    nfaData = new PrilavelRoomData();
                                    levelAreaDico.Add(itemNow.Level.UniqueId, nfaData);
                                    nfaData.Element = itemNow.Level;

                                    if (sampleNFAData != null)
                                    {
                                        nfaData.CategoryData.Name = sampleNFAData.CategoryData.Name;
                                        nfaData.CategoryData.Comments = sampleNFAData.CategoryData.Comments;
                                    }
                                    floorData.NFAFormulaData.add(nfaData);
                                }
                                if (nfaData != null)
                                {
                                    nfaData.RealArea = nfaData.RealArea - itemNow.Area;
                                }
                            }
                        }
                        makeStep();
                        makeStep2();

                        //If there's still nothing
                        if (floorData.NFAFormulaData.size() <= 0)
                        {
                            // With no level found, the sample room itself is appended instead of a
                            // new per-level entry.
                            floorData.NFAFormulaData.add(sampleNFAData);
                        }
                    }
                    else
                    {
                        // When NFA comes from a selection, the selection rooms are added to the
                        // formula list directly, skipping entries that are not PrilavelRoomData.
                        for (int x = 0; x < floorData.NFASelectionData.size(); ++x)
                        {
                            PrilavelRoomData itemNow =
                                            floorData.NFASelectionData.getAt(x) as PrilavelRoomData;
                            if (itemNow != null)
                            {
                                floorData.NFAFormulaData.add(itemNow);
                            }
                        }
                    }
                }
            }
            return computeStatus;
		}
    }
}
