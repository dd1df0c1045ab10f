/*
 * Keeps process-wide caches of resource wrappers and their assemblies, keyed by module and
 * culture, together with the project and culture settings they use. getResourceManager registers
 * the module's assembly, maps the module to a resource base name and returns a cached
 * DrxResourceManager from a culture-then-module map, creating it on first request. The other
 * overloads take the assembly from the registry and the culture from the UI, project or startup
 * setting. _replaceFirstPlaceholderWithProjectName swaps the {MODULE} token for the current
 * project's module name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using ResourceManager = System.Resources.ResourceManager;

namespace Jalranix.DrxDataManagers;

public class DrxResourceManagerProvider
{
    /// <summary>
    /// Two-level cache from culture to a map of module to DrxResourceManager; created lazily and
    /// dropped by reset.
    /// </summary>
    protected static DrxMap ResourceManagers = null;
    /// <summary>
    /// Holds the first non-null assembly registered for each module; reset leaves it in place.
    /// </summary>
    protected static DrxMap ResourceAssemblies = null;
    protected static Culture mProjectCulture = Culture.kInvalid;
    protected static Culture mStartupUICulture = Culture.kInvalid;
    /// <summary>
    /// Module display names indexed by project number, filled once on the first placeholder
    /// replacement.
    /// </summary>
    protected static readonly List<string> ModuleNames = new();
    protected static Projects mProject = Projects.kNone;

    public static DrxResourceManager getResourceManager(Modules module, Assembly assembly, Culture culture)
    {
        setResourceAssembly(module, assembly);
        if (ResourceManagers == null)
        {
            ResourceManagers = new DrxMap();
        }
        if (ResourceManagers == null)
        {
            return null;
        }

        DrxResourceManager resMgr1 = null;
        var nameSpace = getNameSpaceForModule(module);
        // A wrapper is made once for each culture and module pair and then reused. A later call
        // with another assembly still gets the wrapper built with the first one.
        var resMgr2 = ResourceManagers.getValue(culture) as DrxMap;
        if (resMgr2 == null)
        {
            resMgr2 = new DrxMap();
            ResourceManagers.add(culture, resMgr2);
        }

        resMgr1 = resMgr2.getValue(module) as DrxResourceManager;
        if (resMgr1 == null)
        {
            resMgr1 = new DrxResourceManager(nameSpace, assembly, culture);
            resMgr2.add(module, resMgr1);
        }

        return resMgr1;
    }

    public static DrxResourceManager getResourceManager(Modules module, Assembly assembly)
    {
        setResourceAssembly(module, assembly);
        return getResourceManager(module, assembly, DrxLocalisation.getUiCulture());
    }

    public static DrxResourceManager getResourceManager(Modules module, Culture culture)
    {
        // The assembly comes from the registry, so setResourceAssembly or an assembly-taking
        // overload must already have run for this module.
        var assembly = getResourceAssembly(module);
        return getResourceManager(module, assembly, culture);
    }

    public static DrxResourceManager getResourceManager(Modules module)
    {
        var assembly = getResourceAssembly(module);
        return getResourceManager(module, assembly, DrxLocalisation.getUiCulture());
    }

    public static DrxResourceManager getProjectResourceManager(Modules module, Assembly assembly, Culture culture)
    {
        // Only kDrxBase_Project is accepted; any other module shows a message box and yields null.
        if ((module == Modules.kDrxBase_Project) == false)
        {
            MessageBox.Show("DrxResourceManagerProvider::getProjectResourceManager(); invalid project resource module!");
            return null;
        }
        return getResourceManager(module, assembly, culture);
    }

    public static DrxResourceManager getProjectResourceManager(Modules module)
    {
        var assembly = getResourceAssembly(module);
        // Uses mProjectCulture, which stays kInvalid until setProjectCulture accepts a value and
        // goes back to kInvalid on reset.
        return getProjectResourceManager(module, assembly, mProjectCulture);
    }

    public static DrxResourceManager getProjectResourceManager(Modules module, Assembly assembly)
    {
        return getProjectResourceManager(module, assembly, mProjectCulture);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool isProjectResourceManager(Modules module)
    {
        return module == Modules.kDrxBase_Project;
    }

    public static DrxResourceManager getStartupResourceManager(Modules module)
    {
        var assembly = getResourceAssembly(module);
        // The UI culture at the first call is kept for every later call, even if the UI culture
        // changes; reset does not clear it.
        if (mStartupUICulture == Culture.kInvalid)
        {
            mStartupUICulture = DrxLocalisation.getUiCulture();
        }
        return getResourceManager(module, assembly, mStartupUICulture);
    }

    public static string getNameSpaceForModule(Modules module)
    {
        if (Modules.kDrxBase == module)
        {
            return "Jalranix.DrxUi";
        }
        else if (Modules.kDrxBase_Project == module)
        {
            return "Jalranix.DrxPrj";
        }
        else if (Modules.kAreaCalculationInternational == module)
        {
            return "Jalranix.DrxUi.ResAreaCalculation";
        }
        else if (Modules.kAreaCalculationInternational_Excel == module)
        {
            return "Jalranix.DrxUi.ResAreaCalculationExcel";
        }
        else if (Modules.kRoomQuantities == module)
        {
            return "Jalranix.DrxUi.ResRoomQuantities";
        }
        else if (Modules.kWinderStair == module)
        {
            return "Jalranix.DrxUi.ResWinderStair";
        }
        else if (Modules.kBaseUi == module)
        {
            return "Jalranix.DrxBaseUi";
        }
        // Unknown modules get an empty base name, so the wrapper built for them creates no
        // ResourceManager and its lookups report not found.
        return string.Empty;
    }

    public static void reset()
    {
        if (ResourceManagers != null)
        {
            var disp = ResourceManagers;
            if (disp != null)
            {
                disp.Dispose();
            }
            ResourceManagers = null;
        }
        // Assemblies, module names, startup culture and current project all survive a reset.
        mProjectCulture = Culture.kInvalid;
    }

    public static Culture getProjectCulture()
    {
        return mProjectCulture;
    }

    public static void setProjectCulture(Culture culture)
    {
        // Only cultures whose integer value is 0 or 1 are stored; any other value leaves the
        // project culture unchanged.
        if (0 <= (int)culture && (int)culture <= 1)
        {
            mProjectCulture = culture;
        }
    }

    public static Assembly getResourceAssembly(Modules module)
    {
        if (ResourceAssemblies == null)
        {
            ResourceAssemblies = new DrxMap();
        }
        if (ResourceAssemblies == null)
        {
            return null;
        }
        return ResourceAssemblies.getValue(module) as Assembly;
    }

    public static void setResourceAssembly(Modules module, Assembly assembly)
    {
        if (ResourceAssemblies == null)
        {
            ResourceAssemblies = new DrxMap();
        }
        // The first non-null assembly for a module wins; later assemblies and null ones are
        // ignored.
        if (ResourceAssemblies != null && ResourceAssemblies.getValue(module) as Assembly == null && assembly != null)
        {
            ResourceAssemblies.add(module, assembly);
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
        var assembly = getResourceAssembly(Modules.kDrxBase);
        DrxResourceManager resMgr = getResourceManager(Modules.kDrxBase, assembly, DrxLocalisation.getUiCulture());
        var projectId = mProject;

        // The names are looked up once, in the UI culture of the first call, and with false so the
        // lookup does not call back into this method. Index 0 holds a filler entry, and indexes 1
        // to 4 follow the four resource keys in order.
        if (ModuleNames.Count <= 0)
        {
            ModuleNames.Add("NoNe");
            ModuleNames.Add(resMgr.getString(false, "ModuleNameAreaCalculation"));
            ModuleNames.Add(resMgr.getString(false, "ModuleNameRoomBookInternational"));
            ModuleNames.Add(resMgr.getString(false, "ModuleNameBuildingPartsQuantities"));
            ModuleNames.Add(resMgr.getString(false, "ModuleNameBuildingbookCalculation"));
        }
        if (ModuleNames.Count <= 0)
        {
            return str;
        }

        // A project outside the list falls back to the kNone entry. Every {MODULE} occurrence is
        // replaced: with a project whose integer value is 1, "{MODULE} export" becomes the
        // ModuleNameAreaCalculation text followed by " export".
        if (0 > (int)projectId || (int)projectId >= ModuleNames.Count)
        {
            projectId = Projects.kNone;
        }
        const string module = "{MODULE}";

        return str.Replace(module, ModuleNames[(int)projectId]);
    }
}
