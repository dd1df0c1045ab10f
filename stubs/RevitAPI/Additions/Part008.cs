// Revit API stand-in: members part 008 calls.
namespace Autodesk.Revit.UI
{
    // The building book puts its quantity id buttons in a pull-down (BrxBuildingBookApp.OnStartup).
    public partial class PulldownButton
    {
        public PushButton AddPushButton(PushButtonData data) { var b = (PushButton)data.Create(); Buttons.Add(b); return b; }
    }
}
