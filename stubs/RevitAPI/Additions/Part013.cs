// Revit API stand-in: members part 013 calls.
// Also a plain stand-in for outside code: the WPF interop host (ElementHost).

namespace System.Windows.Forms.Integration
{
    /// <summary>
    /// Stand-in for the WPF interop host the Room Book quantities dialog puts Revit's preview
    /// control in: here a Windows Forms control that shows its one child, filled.
    /// </summary>
    public class ElementHost : Control
    {
        private Control mChild;

        public Control Child
        {
            get { return mChild; }
            set
            {
                if (mChild != null)
                    Controls.Remove(mChild);
                mChild = value;
                if (value != null)
                {
                    value.Dock = DockStyle.Fill;
                    Controls.Add(value);
                }
            }
        }
    }
}

namespace Autodesk.Revit.DB
{
    public enum ViewDuplicateOption { Duplicate, WithDetailing, AsDependent }

    public partial class View
    {
        /// <summary>Templates cannot be duplicated; every other view can.</summary>
        public bool CanViewBeDuplicated(ViewDuplicateOption option) => !IsTemplate;

        /// <summary>
        /// A new view of the same kind with this view's settings, named "&lt;name&gt; Copy 1"; the
        /// elements it shows are the document's as for the original.
        /// </summary>
        public ElementId Duplicate(ViewDuplicateOption option)
        {
            View copy = (View)System.Activator.CreateInstance(GetType(), true);
            copy.ViewType = ViewType;
            copy.DetailLevel = DetailLevel;
            copy.DisplayStyle = DisplayStyle;
            copy.Scale = Scale;
            copy.ViewDirection = ViewDirection;
            copy.UpDirection = UpDirection;
            copy.RightDirection = RightDirection;
            copy.Origin = Origin;
            copy.CropBox = CropBox;
            copy.CropBoxActive = CropBoxActive;
            mDoc.Add(copy, BuiltInCategory.OST_Views);
            copy.mName = Name + " Copy 1";
            return copy.Id;
        }
    }
}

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
