/*
 * Keeps static registries for localised resources: one assembly slot per module, a
 * culture-by-module table of BrxResourceManager objects created on first request, the startup and
 * project cultures, and the module display names used for {MODULE} replacement. Most lookup
 * overloads fetch the module's registered assembly and funnel into the three-argument
 * getResourceManager. That overload records the assembly, builds the table if it is empty, maps
 * kInvalid to kFirst and creates the cell's manager once. All state is static, so every caller
 * shares the same cached managers until reset clears them.
 */
using Jalranix.BrxEnums;
using System;
using System.Reflection;
using System.Resources;
using System.Runtime.Versioning;

namespace Jalranix.BrxDataManagers
{
    public class BrxResourceManagerProvider
    {

        /// <summary>
        /// The UI culture is captured on the first call and reused afterwards, so later UI culture
        /// changes do not reach this method; reset leaves it in place as well.
        /// </summary>
        public static BrxResourceManager getStartupResourceManager(Modules module)
        {
            checkAssemblies();

            // Throws if the module value is not below the 13 slots that checkAssemblies creates.
            Assembly assembly = ResourceAssemblies[(int)module];

            if (mStartupUICulture == Culture.kInvalid)
                mStartupUICulture = BrxLocalisation.getUiCulture();

            return getResourceManager(module, assembly, mStartupUICulture);
        }

        /// <summary>
        /// Once a cell holds a manager it is returned as is, so the assembly given here only
        /// matters for the first request for each culture and module pair.
        /// </summary>
        public static BrxResourceManager getResourceManager(Modules module, System.Reflection.Assembly assembly, Culture culture)
        {
            setResourceAssembly(module, assembly);

            BrxResourceManager pData;
            string pNameSpace = getNameSpaceForModule(module);

            checkResourceManagers();
            culture = culture != Culture.kInvalid ? culture : Culture.kFirst;

            // Culture must be at most Culture.kLast and module below Modules.kSize, or the list
            // indexing throws.
            pData = ResourceManagers[(int)culture][(int)module];

            if (pData == null)
            {
                pData = new BrxResourceManager(pNameSpace, assembly, culture);
                ResourceManagers[(int)culture][(int)module] = pData;
            }

            return pData;
        }
        /// <summary>
        /// Resolves the current UI culture on each call, so a change of UI culture selects a
        /// different cached cell.
        /// </summary>
        public static BrxResourceManager getResourceManager(Modules module, System.Reflection.Assembly assembly)
        {
            setResourceAssembly(module, assembly);
            return getResourceManager(module, assembly, BrxLocalisation.getUiCulture());
        }
        /// <summary>
        /// Relies on setResourceAssembly having registered the module's assembly; the slot's value,
        /// possibly null, is handed on unchanged.
        /// </summary>
        public static BrxResourceManager getResourceManager(Modules module, Culture culture)
        {
            checkAssemblies();

            Assembly assembly = ResourceAssemblies[(int)module];

            return getResourceManager(module, assembly, culture);
        }
        public static BrxResourceManager getResourceManager(Modules module)
        {
            checkAssemblies();

            Assembly assembly = ResourceAssemblies[(int)module];

            return getResourceManager(module, assembly, BrxLocalisation.getUiCulture());
        }
        /// <summary>
        /// Any module other than kBrxBase_Project shows a message box and returns null, so callers
        /// must check the result.
        /// </summary>
        public static BrxResourceManager getProjectResourceManager(Modules module, System.Reflection.Assembly assembly, Culture culture)
        {
            if (module != Modules.kBrxBase_Project)
            {
                System.Windows.Forms.MessageBox.Show("BrxResourceManagerProvider::getProjectResourceManager(); invalid project resource module!");
                return null;
            }

            return getResourceManager(module, assembly, culture);
        }
        /// <summary>
        /// Uses the project culture, which stays kInvalid until setProjectCulture accepts a value;
        /// the core overload then maps kInvalid to kFirst.
        /// </summary>
        public static BrxResourceManager getProjectResourceManager(Modules module)
        {
            checkAssemblies();

            Assembly assembly = ResourceAssemblies[(int)module];

            return getProjectResourceManager(module, assembly, mProjectCulture);
        }
        public static BrxResourceManager getProjectResourceManager(Modules module, System.Reflection.Assembly assembly)
        {
            return getProjectResourceManager(module, assembly, mProjectCulture);
        }
        public static bool isProjectResourceManager(Modules module)
        {
            return (module == Modules.kBrxBase_Project);
        }

        /// <summary>
        /// Modules without a mapping get an empty base name, so the BrxResourceManager created for
        /// them has no ResourceManager and its string lookups report kNotFound.
        /// </summary>
        public static string getNameSpaceForModule(Modules module)
        {
            if (Modules.kBrxBase == module)
                return "Jalranix.BrxUi";
            else if (Modules.kBrxBase_Project == module)
                return "Jalranix.BrxPrj";
            else if (Modules.kAreaCalculationInternational == module)
                return "Jalranix.BrxUi.ResAreaCalculation";
            else if (Modules.kAreaCalculationInternational_Excel == module)
                return "Jalranix.BrxUi.ResAreaCalculationExcel";
            else if (Modules.kRoomQuantities == module)
                return "Jalranix.BrxUi.ResRoomQuantities";
            else if (Modules.kWinderStair == module)
                return "Jalranix.BrxUi.ResWinderStair";
            else if (Modules.kBaseUi == module)
                return "Jalranix.BrxBaseUi";
            else if (Modules.kBuildingBookInternational == module)
                return "Jalranix.BrxUi.ResBuildingBook";
            else if (Modules.kBuildingBookInternational_Excel == module)
                return "Jalranix.BrxUi.ResBuildingBookExcel";
            else if (Modules.kBuildingPartQuantities == module)
                return "Jalranix.BrxUi.ResBuildingPartQuantities";

            return string.Empty;
        }

        /// <summary>
        /// Emptying the outer table makes checkResourceManagers rebuild it with null cells, and
        /// emptying the names makes the next placeholder replacement reload them; registered
        /// assemblies, the current project and the startup culture are kept.
        /// </summary>
        public static void reset()
        {
            ResourceManagers.Clear();
            mProjectCulture = Culture.kInvalid;

            ModuleNames.Clear();
        }

        public static Culture getProjectCulture()
        {
            return mProjectCulture;
        }
        /// <summary>
        /// Only kFirst or kGerman are stored; any other value is ignored, so only reset returns
        /// it to kInvalid.
        /// </summary>
        public static void setProjectCulture(Culture culture)
        {
            if (culture == Culture.kFirst || culture == Culture.kGerman)
                mProjectCulture = culture;
        }

        public static Assembly getResourceAssembly(Modules module)
        {
            checkAssemblies();
            return ResourceAssemblies[(int)module];
        }

        // this can only be called once
        public static void setResourceAssembly(Modules module, Assembly assembly)
        {
            // A slot is filled only while it is empty and only with a non-null assembly, so the
            // first registration per module wins and reset does not clear it.
            checkAssemblies();
            if (ResourceAssemblies[(int)module] == null && assembly != null)
            {
                ResourceAssemblies[(int)module] = assembly;
            }
        }

        public static void setCurrentProject(Projects project)
        {
            mProject = project;
        }
        public static Projects getCurrentProject()
        {
            return mProject;
        }
        public static string _replaceFirstPlaceholderWithProjectName(string str)
        {
            BrxResourceManager uiResources = getResourceManager(Modules.kBrxBase);
            Projects proj = getCurrentProject();

            // Filled on first use: entry 0 is a fixed text and entries 1 to 4 come from the
            // kBrxBase resources. They are fetched with replacement off so getString does not call
            // back into this method. The names stay in that manager's culture until reset.
            if (ModuleNames.Count <= 0)
            {
                {
                    string name = "NoNe";
                    ModuleNames.Add(name);
                }
                {
                    string id = "ModuleNameAreaCalculation";
                    ModuleNames.Add(uiResources.getString(false, id));
                }
                {
                    string id = "ModuleNameRoomBookInternational";
                    ModuleNames.Add(uiResources.getString(false, id));
                }
                {
                    string id = "ModuleNameBuildingPartsQuantities";
                    ModuleNames.Add(uiResources.getString(false, id));
                }
                {
                    string id = "ModuleNameBuildingbookCalculation";
                    ModuleNames.Add(uiResources.getString(false, id));
                }
            }
            if (ModuleNames.Count <= 0)
                return str;

            // Project values outside 0 to kBuildingBook fall back to kNone; otherwise the numeric
            // value indexes the list, e.g. a value of 2 picks the third entry, the
            // ModuleNameRoomBookInternational text.
            if ((int)proj < 0 || (int)proj > (int)Projects.kBuildingBook)
                proj = Projects.kNone;

            const string toReplace = "{MODULE}";
            // String.Replace changes every {MODULE} occurrence, not just the first.
            return str.Replace(toReplace, ModuleNames[(int)proj]);
        }

        protected static void checkAssemblies()
        {
            // Creates 13 null slots once, one per module value 0 to 12; later calls find the list
            // filled and do nothing.
            if (ResourceAssemblies.Count <= 0)
            {
                ResourceAssemblies.Add(null );
                ResourceAssemblies.Add(null );
                ResourceAssemblies.Add(null );
                ResourceAssemblies.Add(null );
                ResourceAssemblies.Add(null );
                ResourceAssemblies.Add(null );
                ResourceAssemblies.Add(null );
                ResourceAssemblies.Add(null );
                ResourceAssemblies.Add(null );
                ResourceAssemblies.Add(null );
                ResourceAssemblies.Add(null );
                ResourceAssemblies.Add(null );
                ResourceAssemblies.Add(null );
            }
            return;
        }

        /// <summary>
        /// Builds a Culture.kLast + 1 by Modules.kSize table of nulls; getResourceManager fills each cell
        /// on first use.
        /// </summary>
        protected static void checkResourceManagers()
        {
            // Runs only while the table is empty, so after reset the next lookup starts again from
            // all-null cells.
            if (ResourceManagers.Count <= 0)
            {
                // Inclusive bound: one row per culture from 0 to kLast.
                for (uint culture = 0; culture <= (uint)Culture.kLast; ++culture)
                {
                    System.Collections.Generic.List<BrxResourceManager> list = new System.Collections.Generic.List<BrxResourceManager>();
                    for (uint i = 0; i < (int)Modules.kSize; ++i)
                        list.Add(null);

                    ResourceManagers.Add(list);
                }
            }
        }

        protected static readonly System.Collections.Generic.List<Assembly> ResourceAssemblies = new System.Collections.Generic.List<Assembly>();

        protected static readonly System.Collections.Generic.List<System.Collections.Generic.List<BrxResourceManager>> ResourceManagers = new System.Collections.Generic.List<System.Collections.Generic.List<BrxResourceManager>>();

        /// <summary>
        /// Set by the first getStartupResourceManager call.
        /// </summary>
        protected static Culture mStartupUICulture = Culture.kInvalid;

        /// <summary>
        /// Entry index is the numeric Projects value; see _replaceFirstPlaceholderWithProjectName.
        /// </summary>
        protected static readonly System.Collections.Generic.List<string> ModuleNames = new System.Collections.Generic.List<string>();

        // could be modified
        protected static Culture mProjectCulture = Culture.kInvalid;

        /// <summary>
        /// Within this class it only picks the module name used for {MODULE} replacement.
        /// </summary>
        protected static Projects mProject = Projects.kNone;
    }
}
