using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace RapidRebar.Tests
{
    public class UtilsTests
    {
        /// <summary>
        /// A reference name in both the dot and range families; the first alignment joins them.
        /// </summary>
        private const string CENTER = "Center (Front/Back)";

        private static Document NewDocument(ViewType viewType)
        {
            Document doc = new Document();
            // Origin off zero so plane checks cannot pass on default values.
            doc.ActiveView = doc.Add(new View
            {
                ViewType = viewType,
                Origin = new XYZ(1, 2, 3),
                ViewDirection = new XYZ(0, 0, 1),
                RightDirection = new XYZ(1, 0, 0)
            });
            return doc;
        }

        private static List<T> Of<T>(Document doc)
        {
            // The collector here sorts by id, so lists follow creation order, which the order
            // checks below rely on.
            return new FilteredElementCollector(doc).OfClass(typeof(T)).Cast<T>().ToList();
        }

        private static void AssertPlaneOf(View view, SketchPlane sp)
        {
            // Same, not Equal: the plane must carry the view's own XYZ objects.
            Assert.Same(view.ViewDirection, sp.GetPlane().Normal);
            Assert.Same(view.Origin, sp.GetPlane().Origin);
        }

        private static void AssertAt(double x, double y, double z, XYZ point)
        {
            // Nine places, since 20 / 30.48 feet is not exact in binary.
            Assert.Equal(0, point.DistanceTo(new XYZ(x, y, z)), 9);
        }

        [Fact]
        public void CreateRibbonPanelMakesThePanelOnce()
        {
            UIControlledApplication app = new UIControlledApplication();
            app.CreateRibbonTab("RapidRebar");

            RibbonPanel panel = Utils.CreateRibbonPanel(app, "RapidRebar", "Rebars");

            // A second call with the same names returns the existing panel instead of adding one.
            Assert.Same(panel, Utils.CreateRibbonPanel(app, "RapidRebar", "Rebars"));
            Assert.Equal("Rebars", Assert.Single(app.GetRibbonPanels("RapidRebar")).Name);
            // An unknown tab gives null, though GetRibbonPanels throws for it.
            Assert.Null(Utils.GetRibbonPanelByName(app, "Missing", "Rebars"));
        }

        [Fact]
        public void FamilySymbolFromNameAndActivationFindsAndActivatesTheFamily()
        {
            Document doc = new Document();
            doc.Add(new FamilySymbol("rebar1"));
            FamilySymbol chair = doc.Add(new FamilySymbol("rebar5chaira"));

            Assert.Same(chair, Utils.FamilySymbolFromNameAndActivation(doc, Utils.familiesDict["chair"]));
            Assert.True(chair.IsActive);

            // Each unknown name gives null, but only stirrup writes a message.
            string output = ConsoleOutput.Of(() =>
            {
                Assert.Null(Utils.FamilySymbolFromNameAndActivation(doc, "stirrup"));
                Assert.Null(Utils.FamilySymbolFromNameAndActivation(doc, "temporaryline"));
                Assert.Null(Utils.FamilySymbolFromNameAndActivation(doc, "dot"));
            });
            Assert.Equal("Error: stirrup family not found. Please use Load Families button." + Environment.NewLine, output);
        }

        [Fact]
        public void WorkPlaneIsKeptMadeOrSetByTheView()
        {
            Document doc = NewDocument(ViewType.FloorPlan);
            // A floor plan with no sketch plane gets one set on the view and true; the next call
            // gives false and the same plane.
            Assert.True(Utils.ActivatedWorkPlane(doc, out SketchPlane set));
            Assert.Same(set, doc.ActiveView.SketchPlane);
            AssertPlaneOf(doc.ActiveView, set);
            Assert.False(Utils.ActivatedWorkPlane(doc, out SketchPlane kept));
            Assert.Same(set, kept);
            AssertPlaneOf(doc.ActiveView, Utils.SelectTwoDetailLine(new UIApplication(doc), doc, "line"));

            Document drafting = NewDocument(ViewType.DraftingView);
            // A drafting view gets a new sketch plane that is not set on it, and false;
            // DeletePlane is what removes it.
            Assert.False(Utils.ActivatedWorkPlane(drafting, out SketchPlane made));
            Assert.Null(drafting.ActiveView.SketchPlane);
            AssertPlaneOf(drafting.ActiveView, made);
            Assert.Same(made, Assert.Single(Of<SketchPlane>(drafting)));

            Utils.DeletePlane(drafting, made);
            Assert.Empty(Of<SketchPlane>(drafting));
        }

        [Fact]
        public void DrawLineAddsAModelCurveOnThePlane()
        {
            Document doc = NewDocument(ViewType.FloorPlan);
            Utils.ActivatedWorkPlane(doc, out SketchPlane sp);
            XYZ p1 = new XYZ(0, 0, 0);
            XYZ p2 = new XYZ(3, 4, 0);

            Utils.drawLine(doc, p1, p2, sp);

            ModelCurve curve = Assert.Single(Of<ModelCurve>(doc));
            Assert.Same(sp, curve.SketchPlane);
            // The endpoints are passed through, not copied.
            Assert.Same(p1, ((Line)curve.GeometryCurve).GetEndPoint(0));
            Assert.Same(p2, ((Line)curve.GeometryCurve).GetEndPoint(1));
        }

        [Fact]
        public void SetParameterSetsByStorageType()
        {
            Element element = new Element();
            Parameter length = new Parameter("Length", StorageType.Double);
            Parameter flag = new Parameter("Flag", StorageType.String);
            element.Parameters.Add(length);
            element.Parameters.Add(flag);

            Utils.SetParameter(element, "Length", 2.5);
            // Zero leaves a Double parameter as it was.
            Utils.SetParameter(element, "Length", 0);
            Assert.Equal(2.5, length.AsDouble());

            // For a String parameter the flag, not the number, decides the text: true gives "1",
            // false "0".
            Utils.SetParameter(element, "Flag", 0, true);
            Assert.Equal("1", flag.AsString());
            Utils.SetParameter(element, "Flag", 7);
            Assert.Equal("0", flag.AsString());

            // A missing parameter is ignored rather than throwing.
            Utils.SetParameter(element, "Missing", 1);
        }

        [Fact]
        public void AddTagTagsTheElementByCategory()
        {
            Document doc = NewDocument(ViewType.FloorPlan);
            Element rebar = doc.Add(new Element());
            XYZ p = new XYZ(5, 6, 0);

            // true gives a Vertical tag, false a Horizontal one.
            Utils.AddTag(doc, doc.ActiveView, rebar, true, p);
            Utils.AddTag(doc, doc.ActiveView, rebar, false, p);

            List<IndependentTag> tags = Of<IndependentTag>(doc);
            Assert.Equal(new[] { TagOrientation.Vertical, TagOrientation.Horizontal }, tags.Select(t => t.TagOrientation).ToArray());
            Assert.All(tags, tag =>
            {
                Assert.Same(doc.ActiveView.Id, tag.OwnerViewId);
                Assert.Same(rebar.Id, tag.TaggedElementId);
                Assert.Equal(TagMode.TM_ADDBY_CATEGORY, tag.TagMode);
                Assert.Same(p, tag.TagHeadPosition);
            });
        }

        [Fact]
        public void AddDimensionPlacesTheRangeBesideTheRebarAndAlignsIt()
        {
            Document doc = NewDocument(ViewType.FloorPlan);
            FamilySymbol dotLineSymbol = doc.Add(new FamilySymbol("dot", CENTER, "Right"));
            FamilySymbol rangeSymbol = doc.Add(new FamilySymbol("range", CENTER));
            Line line = Line.CreateBound(new XYZ(0, 0, 0), new XYZ(4, 0, 0));
            FamilyInstance rebar = doc.Create.NewFamilyInstance(line, doc.Add(new FamilySymbol("rebar1", "Base")), doc.ActiveView);

            Utils.AddDimension(doc, rebar, line, dotLineSymbol, rangeSymbol);

            FamilyInstance range = Of<FamilyInstance>(doc).Single(i => i.Symbol == rangeSymbol);
            FamilyInstance dotLine = Of<FamilyInstance>(doc).Single(i => i.Symbol == dotLineSymbol);
            Line rangeLine = (Line)((LocationCurve)range.Location).Curve;
            Line dotLineLine = (Line)((LocationCurve)dotLine.Location).Curve;
            // 20 cm in feet, about 0.656: the range lies that far to the +Y side of the rebar, and
            // the dot line covers its first half, 0 to 2.
            double offset = 20 / 30.48;
            AssertAt(0, offset, 0, rangeLine.GetEndPoint(0));
            AssertAt(4, offset, 0, rangeLine.GetEndPoint(1));
            AssertAt(0, offset, 0, dotLineLine.GetEndPoint(0));
            AssertAt(2, offset, 0, dotLineLine.GetEndPoint(1));

            List<Dimension> alignments = Of<Dimension>(doc);
            Assert.Equal(2, alignments.Count);
            // Dot to range by CENTER first, then the dot's Right to the rebar's Base.
            Assert.Equal(new object[] { dotLine.Id, CENTER, range.Id, CENTER },
                alignments[0].References.SelectMany(r => new object[] { r.ElementId, r.ReferenceName }));
            Assert.Equal(new object[] { dotLine.Id, "Right", rebar.Id, "Base" },
                alignments[1].References.SelectMany(r => new object[] { r.ElementId, r.ReferenceName }));
        }

        [Fact]
        public void AddDimensionRollsBackTheAlignmentsWhenTheRebarHasNoBase()
        {
            Document doc = NewDocument(ViewType.FloorPlan);
            Line line = Line.CreateBound(new XYZ(0, 0, 0), new XYZ(4, 0, 0));
            // rebar2 defines no Base, so the second alignment gets a null reference and
            // NewAlignment throws; AddDimension must not let that out.
            FamilyInstance rebar = doc.Create.NewFamilyInstance(line, doc.Add(new FamilySymbol("rebar2")), doc.ActiveView);

            Utils.AddDimension(doc, rebar, line, doc.Add(new FamilySymbol("dot", CENTER, "Right")), doc.Add(new FamilySymbol("range", CENTER)));

            // Both alignments go, the first too, while the rebar, range and dot line stay, so the
            // placing is not undone with them.
            Assert.Empty(Of<Dimension>(doc));
            Assert.Equal(3, Of<FamilyInstance>(doc).Count);
        }
    }
}
