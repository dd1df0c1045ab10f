// Revit API stand-in: an add-in's own dependencies, found beside it.

namespace System.Runtime.CompilerServices
{
    /// <summary>The compiler's module-initializer marker (net48 has none of its own).</summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace Autodesk.Revit.ApplicationServices
{
    /// <summary>
    /// Revit finds an add-in's own dependencies beside the add-in: an assembly the runtime cannot
    /// find (the dialogs' resource reader, System.Resources.Extensions, asked for under another
    /// version) is loaded from the folder of a loaded assembly that holds it.
    /// </summary>
    internal static class AddInDependencies
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void register()
        {
            System.AppDomain.CurrentDomain.AssemblyResolve += resolve;
        }

        private static System.Reflection.Assembly resolve(object sender, System.ResolveEventArgs args)
        {
            string name = new System.Reflection.AssemblyName(args.Name).Name;
            foreach (System.Reflection.Assembly loaded in System.AppDomain.CurrentDomain.GetAssemblies())
            {
                if (loaded.GetName().Name == name)
                    return loaded;
            }
            foreach (System.Reflection.Assembly loaded in System.AppDomain.CurrentDomain.GetAssemblies())
            {
                if (loaded.IsDynamic || string.IsNullOrEmpty(loaded.Location))
                    continue;
                string candidate = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(loaded.Location), name + ".dll");
                if (System.IO.File.Exists(candidate))
                    return System.Reflection.Assembly.LoadFrom(candidate);
            }
            return null;
        }
    }
}
