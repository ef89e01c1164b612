// Stand-in for Autodesk Revit's API (Autodesk.Revit.UI): only the types and members that RapidRebar calls.
// Revit draws the ribbon and the dialogs; here the ribbon is kept in memory and a dialog is written to the console.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    /// <summary>
    /// Revit's Result also has Cancelled.
    /// </summary>
    public enum Result
    {
        Failed = -1,
        Succeeded = 0
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public static class TaskDialog
    {
        public static void Show(string title, string mainInstruction)
        {
            Console.WriteLine(title + ": " + mainInstruction);
        }
    }

    public class RibbonPanel
    {
        internal RibbonPanel(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class UIControlledApplication
    {
        private readonly Dictionary<string, List<RibbonPanel>> tabs = new Dictionary<string, List<RibbonPanel>>();

        /// <summary>The custom ribbon tabs and their panels.</summary>
        public IReadOnlyDictionary<string, List<RibbonPanel>> Tabs => tabs;

        /// <summary>Throws ArgumentException when the tab exists already.</summary>
        public void CreateRibbonTab(string tabName)
        {
            tabs.Add(tabName, new List<RibbonPanel>());
        }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            // Revit throws ArgumentException when the tab already has a panel of this name; this
            // stub adds another.
            RibbonPanel panel = new RibbonPanel(panelName);
            GetRibbonPanels(tabName).Add(panel);
            return panel;
        }

        /// <summary>Throws ArgumentException for a tab that does not exist.</summary>
        public List<RibbonPanel> GetRibbonPanels(string tabName)
        {
            if (!tabs.TryGetValue(tabName, out List<RibbonPanel> panels))
            {
                throw new ArgumentException("No ribbon tab named " + tabName, nameof(tabName));
            }
            return panels;
        }
    }

    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }

    public class UIApplication
    {
        public UIApplication(Document activeDocument)
        {
            ActiveUIDocument = new UIDocument(activeDocument);
        }

        public UIDocument ActiveUIDocument { get; }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    /// <summary>The picking of elements; RapidRebar imports its namespace and calls none of it.</summary>
    public class Selection
    {
    }
}
