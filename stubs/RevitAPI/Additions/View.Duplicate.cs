// Revit API stand-in: View.Duplicate.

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
