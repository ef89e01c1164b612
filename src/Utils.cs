using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace RapidRebar
{
    /// <summary>
    /// Shared helpers for RapidRebar commands. Methods that open their own Transaction must not be
    /// called while another transaction is open on the same document.
    /// </summary>
    internal static class Utils
    {
        #region Constants
        internal static string CHOOSE_RAPID_REBAR_ELEMENTS = "Please choose only RapidRebar elements to use this command.";
        #endregion


        #region Family Mapping
        /// <summary>
        /// Maps a lookup key to a Revit family name. Keys and values often match, but several keys
        /// do not (for example "chair" maps to "rebar5chaira"), so look names up here rather than
        /// using the key itself.
        /// </summary>
        internal static Dictionary<string, string> familiesDict = new Dictionary<string, string>
    {
      { "rebar1", "rebar1" },
      { "rebar2", "rebar2" },
      { "rebar3", "rebar3" },
      { "rebar4", "rebar4" },
      { "rebar5", "rebar5" },
      { "rebar6", "rebar6" },
      { "rebar3u", "rebar3u" },
      { "chair", "rebar5chaira" },
      { "chair2", "rebar5chairb" },
      { "clamp", "rebar5clamp" },
      { "negative3", "negative3" },
      { "negative4", "negative4" },
      { "negative5", "negative5" },
      { "stairs2", "stairs2" },
      { "stairs3a", "stairs3a" },
      { "stairs3b", "stairs3b" },
      { "stairs4a", "stairs4a" },
      { "stairs4b", "stairs4b" },
      { "stairs5", "stairs5" },
      { "stirrup", "stirrup" },
      { "fabric", "general-symbol" },
      { "point", "point" },
      { "spiral", "spiral"},
      { "spiral section", "spiral-section"},
      { "section", "section"},
      {"section rebar pile", "section pile" }    };
        #endregion

        #region UI Functions

        /// <summary>
        /// Returns the existing panel when one is found, so repeated calls for the same tab and
        /// panel reuse it instead of creating a second panel.
        /// </summary>
        internal static RibbonPanel CreateRibbonPanel(UIControlledApplication app, string tabName, string panelName)
        {
            // Try to find the panel first
            RibbonPanel currentPanel = GetRibbonPanelByName(app, tabName, panelName);

            // If the panel doesn't exist, create it
            if (currentPanel == null)
            {
                currentPanel = app.CreateRibbonPanel(tabName, panelName);
            }

            return currentPanel;
        }

        internal static bool IsRebar(Element rebar)
        {
            return true;
        }

        internal static void drawLine(Document doc, XYZ p1, XYZ p2, SketchPlane sp)
        {
            // Runs in its own transaction, so the model curve is committed as soon as this
            // returns.
            using (Transaction transaction = new Transaction(doc, "Draw Line"))
            {

                transaction.Start();
                Line line = Line.CreateBound(p1, p2);
                ModelCurve markerLine = doc.Create.NewModelCurve(line, sp);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Shows a TaskDialog displaying the number of days to the expiration date.
        /// </summary>
        public static void ShowExpDateMessage()
        {
            DateTime endDate = CheckEntitlement.expirationDate;

            // TimeSpan.Days truncates toward zero: 2 days 23 hours left shows "2 days", and a past
            // date shows zero or a negative count.
            TimeSpan remainingTime = endDate - DateTime.Now;
            string message = remainingTime.Days.ToString() + " days";

            TaskDialog.Show(
                "Entitlement API",
                "RapidRebar will expire in " + message + "\nPlease contact with RapidRebar team to extend your license.");
        }


        /// <summary>
        /// Retrieves a specific Ribbon Panel by its name within a given tab.
        /// </summary>
        /// <param name="app">The UIControlledApplication instance (available on Application Startup).</param>
        /// <param name="tabName">The name of the Ribbon Tab (e.g., "Add-Ins", "Architecture").</param>
        /// <param name="panelName">The name of the panel to find (case-sensitive).</param>
        /// <returns>The RibbonPanel object if found, otherwise null.</returns>
        internal static RibbonPanel GetRibbonPanelByName(UIControlledApplication app, string tabName, string panelName)
        {
            // Any failure gives null, which CreateRibbonPanel treats as "panel missing" and
            // responds to by creating it.
            try
            {
                // Get all panels within the specified tab
                List<RibbonPanel> panels = app.GetRibbonPanels(tabName);

                // Iterate through the panels to find the one with the matching name
                foreach (RibbonPanel panel in panels)
                {
                    // Case-sensitive comparison
                    if (panel.Name == panelName)
                    {
                        return panel; // Found it!
                    }
                }
            }
            catch (ArgumentException ex)
            {
                // This exception can be thrown if the tabName provided is invalid
                // (e.g., doesn't exist as a standard tab or a previously created custom tab).
                System.Diagnostics.Debug.WriteLine($"Error retrieving ribbon panels for tab '{tabName}': {ex.Message}");
                return null; // Return null as the panel wasn't found due to the error
            }
            catch (Exception ex)
            {
                // Catch other potential exceptions.
                System.Diagnostics.Debug.WriteLine($"An unexpected error occurred in GetRibbonPanelByName: {ex.Message}");
                return null; // Return null
            }

            // If the loop completes without finding the panel
            return null;
        }

        #endregion

        #region Revit API Helpers

        internal static FamilySymbol FamilySymbolFromNameAndActivation(Document doc, string familyName)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(FamilySymbol));
            FamilySymbol familySymbol = null;
            // Matches the exact symbol (type) name and takes the first match if several symbols
            // share it.
            if (0 < collector.Count(e => e.Name.Equals(familyName)))
            {
                familySymbol = collector.First(e => e.Name.Equals(familyName)) as FamilySymbol;
                // Activation changes the document, so it needs a transaction.
                using (Transaction txf = new Transaction(doc, "Activate family"))
                {
                    txf.Start();
                    if (!familySymbol.IsActive)
                        familySymbol.Activate();
                    txf.Commit();
                }
            }
            else
            {
                // These two names return null without a dialog. Every other missing name also
                // shows an error first.
                if (familyName == "temporaryline" || familyName == "dot")
                {
                    return null;
                }
                TaskDialog.Show("Error", $"{familyName} family not found. Please use Load Families button.");
                return null;
            }
            if (!familySymbol.IsActive)
                familySymbol.Activate();

            return familySymbol;
        }

        /// <summary>
        /// Deletes in its own committed transaction.
        /// </summary>
        internal static void DeletePlane(Document doc, SketchPlane sp)
        {
            using (Transaction tx = new Transaction(doc, "Delete Plane"))
            {
                tx.Start();
                doc.Delete(sp.Id);
                tx.Commit();
            }
        }

        /// <summary>
        /// Returns true only when this call assigned a new sketch plane to the active view. An
        /// existing plane and the drafting-view case both return false. In the drafting-view case
        /// the new plane is created but not set on the view.
        /// </summary>
        internal static bool ActivatedWorkPlane(Document doc, out SketchPlane sp)
        {
            if (null != doc.ActiveView.SketchPlane)
            {
                Console.WriteLine("Sketch plane is already active.");
                sp = doc.ActiveView.SketchPlane;
                return false;
            }
            else
            {
                if (doc.ActiveView.ViewType == ViewType.DraftingView)
                {
                    Console.WriteLine("View is drafting view.");
                    XYZ normal = doc.ActiveView.ViewDirection;
                    XYZ origin = doc.ActiveView.Origin;


                    using (Transaction tx = new Transaction(doc, "Add Plane"))
                    {
                        tx.Start();
                        sp = SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(normal, origin));

                        tx.Commit();
                    }
                    return false;
                }
                else
                {
                    using (Transaction tx = new Transaction(doc, "Add Plane"))
                    {
                        tx.Start();
                        XYZ normal = doc.ActiveView.ViewDirection;
                        XYZ origin = doc.ActiveView.Origin;

                        sp = SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(normal, origin));

                        Console.WriteLine("Sketch plane created.");
                        doc.ActiveView.SketchPlane = sp;
                        tx.Commit();
                        return true;
                    }
                }
            }
        }

        /// <summary>
        /// A missing parameter, an Integer or ElementId parameter, or a Double with num equal to 0
        /// is left unchanged. String parameters get "1" or "0" from v, and num is ignored.
        /// </summary>
        internal static void SetParameter(Element element, string paramName, double num, bool v = false)
        {
            Parameter param = element.LookupParameter(paramName);
            if (param != null)
                if (param.StorageType == StorageType.Double && num != 0)
                {
                    param.Set(num);
                }
                else if (param.StorageType == StorageType.String && v == false)
                {
                    param.Set("0");
                }
                else if (param.StorageType == StorageType.String && v == true)
                {
                    param.Set("1");
                }
        }

        /// <summary>
        /// Opens no transaction, so the caller must have one open. The tag is created without a
        /// leader.
        /// </summary>
        internal static void AddTag(Document doc, View view, Element elem, bool vertical, XYZ p)
        {
            TagOrientation tagOrientation = TagOrientation.Horizontal;

            if (vertical)
            {
                tagOrientation = TagOrientation.Vertical;
            }

            Reference familyRef = new Reference(elem);
            IndependentTag tag = IndependentTag.Create(doc, view.Id, familyRef,
                false, TagMode.TM_ADDBY_CATEGORY, tagOrientation, p);
        }

        internal static void AddDimension(Document doc, Element rebar, Line line, FamilySymbol dotLineSymbol, FamilySymbol rangeSymbol)
        {
            double delta = -UnitUtils.ConvertToInternalUnits(20, UnitTypeId.Centimeters);
            Line offsetLine = (Line)line.CreateOffset(delta, new XYZ(0, 0, 1));
            // Runs from the offset start to the offset midpoint (normalized 0.5). A 4 m line gives
            // a 2 m range line.
            Line rangeLine = Line.CreateBound(offsetLine.GetEndPoint(0), offsetLine.Evaluate(0.5, true));
            FamilyInstance familyInstance = null;
            FamilyInstance familyInstance2 = null;

            // The instances are committed here before their named references are read for the
            // alignments below.
            using (Transaction txf = new Transaction(doc, "Add dimension"))
            {
                txf.Start();

                familyInstance = doc.Create.NewFamilyInstance(offsetLine, rangeSymbol, doc.ActiveView);
                familyInstance2 = doc.Create.NewFamilyInstance(rangeLine, dotLineSymbol, doc.ActiveView);
                familyInstance2.Location.Move(new XYZ(0, 0, 0));
                txf.Commit();
            }

            FamilyInstance rebarFamilyInstance = rebar as FamilyInstance;

            // The families must define the references "Center (Front/Back)", "Right" and "Base",
            // or the alignments fail.
            Reference rebarStartPoint = familyInstance2.GetReferenceByName("Center (Front/Back)");
            Reference dimStartPoint = familyInstance.GetReferenceByName("Center (Front/Back)");
            Reference rebarEndPoint = familyInstance2.GetReferenceByName("Right");
            Reference dimEndPoint = rebarFamilyInstance.GetReferenceByName("Base");
            using (Transaction txf = new Transaction(doc, "Add dimension"))
            {
                txf.Start();
                try
                {

                    Dimension dim = doc.Create.NewAlignment(doc.ActiveView, rebarStartPoint, dimStartPoint);
                    Dimension dim2 = doc.Create.NewAlignment(doc.ActiveView, rebarEndPoint, dimEndPoint);
                    txf.Commit();
                }
                catch (Exception e)
                {
                    // Only the alignments are rolled back. The two instances from the first
                    // transaction stay in the model.
                    txf.RollBack();
                }
            }
        }

        /// <summary>
        /// Creates a sketch plane through the active view's origin, facing its view direction. No
        /// transaction is opened here, so the caller must have one open.
        /// </summary>
        internal static SketchPlane SelectTwoDetailLine(UIApplication uiapp, Document doc, string detailLineName)
        {
            XYZ origin = doc.ActiveView.Origin;
            XYZ normal = doc.ActiveView.ViewDirection;
            XYZ direction = doc.ActiveView.RightDirection;

            Plane plane = Plane.CreateByNormalAndOrigin(normal, origin);

            SketchPlane sp = SketchPlane.Create(uiapp.ActiveUIDocument.Document, plane);
            return sp;
        }

        #endregion
    }
}
