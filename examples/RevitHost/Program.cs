// Does Revit's part in starting RapidRebar, on the Revit API stand-in: reads RapidRebar.addin from beside the
// built RapidRebar.dll, loads the assembly it names, creates its application and calls OnStartup and OnShutdown.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.UI;

namespace RevitHost
{
    internal static class Program
    {
        private static void Main()
        {
            // RapidRebar.addin and the assembly it names are looked for in this program's own
            // folder, so both must sit beside it.
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            XElement addIn = XDocument.Load(Path.Combine(folder, "RapidRebar.addin")).Root.Element("AddIn");
            Assembly assembly = Assembly.LoadFrom(Path.Combine(folder, addIn.Element("Assembly").Value));
            // The class needs a public parameterless constructor; a class name the assembly lacks
            // gives null here.
            IExternalApplication application = (IExternalApplication)assembly.CreateInstance(addIn.Element("FullClassName").Value);

            UIControlledApplication uiApplication = new UIControlledApplication();
            Console.WriteLine("OnStartup: " + application.OnStartup(uiApplication));
            Console.WriteLine("Tabs: " + uiApplication.Tabs.Count);
            foreach (var tab in uiApplication.Tabs)
            {
                Console.WriteLine(tab.Key + ": " + string.Join(", ", tab.Value.Select(panel => panel.Name)));
            }
            // OnShutdown is called whatever OnStartup returned.
            Console.WriteLine("OnShutdown: " + application.OnShutdown(uiApplication));
        }
    }
}
