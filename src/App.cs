using Autodesk.Revit.UI;

namespace RapidRebar
{
    /// <summary>
    /// The add-in's entry point, named by RapidRebar.addin: Revit calls OnStartup when it starts.
    /// </summary>
    public class App : IExternalApplication
    {
        public Result OnStartup(UIControlledApplication application)
        {
            // The check comes before the tab is made, so an expired licence leaves the ribbon
            // untouched and the host gets Failed.
            if (CheckEntitlement.IsExpired())
            {
                TaskDialog.Show(
                    "Entitlement API",
                    "RapidRebar has expired.\nPlease contact with RapidRebar team to extend your license.");
                return Result.Failed;
            }

            Utils.ShowExpDateMessage();
            // CreateRibbonTab throws when the tab exists, so this may run only once per
            // application.
            application.CreateRibbonTab("RapidRebar");
            Utils.CreateRibbonPanel(application, "RapidRebar", "RapidRebar");
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }
    }
}
