// Stand-in for Autodesk Revit's API (Autodesk.Revit.DB, Autodesk.Revit.Creation): only the types and members
// that RapidRebar calls, doing their work on an in-memory document. Build against Revit's RevitAPI.dll for Revit itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ViewType
    {
        FloorPlan,
        DraftingView
    }

    public enum StorageType
    {
        Double,
        String
    }

    public enum TagMode
    {
        TM_ADDBY_CATEGORY
    }

    public enum TagOrientation
    {
        Horizontal,
        Vertical
    }

    public class XYZ
    {
        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static XYZ operator *(XYZ a, double k) => new XYZ(a.X * k, a.Y * k, a.Z * k);

        public XYZ CrossProduct(XYZ b) => new XYZ(Y * b.Z - Z * b.Y, Z * b.X - X * b.Z, X * b.Y - Y * b.X);

        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);

        public double DistanceTo(XYZ b) => (this - b).GetLength();

        public XYZ Normalize() => this * (1 / GetLength());
    }

    public class ForgeTypeId
    {
        internal ForgeTypeId(double feetPerUnit)
        {
            FeetPerUnit = feetPerUnit;
        }

        internal double FeetPerUnit { get; }
    }

    public static class UnitTypeId
    {
        public static ForgeTypeId Centimeters { get; } = new ForgeTypeId(1 / 30.48);
    }

    public static class UnitUtils
    {
        /// <summary>Converts a value in the given unit to Revit's internal unit, the foot.</summary>
        public static double ConvertToInternalUnits(double value, ForgeTypeId unit) => value * unit.FeetPerUnit;
    }

    public abstract class Curve
    {
    }

    public class Line : Curve
    {
        private readonly XYZ start;
        private readonly XYZ end;

        private Line(XYZ start, XYZ end)
        {
            this.start = start;
            this.end = end;
        }

        /// <summary>
        /// Revit throws for endpoints closer than its short-curve tolerance; this stub accepts any
        /// pair.
        /// </summary>
        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2) => new Line(endpoint1, endpoint2);

        /// <summary>
        /// Revit throws for an index other than 0 or 1; here any non-zero index gives the end.
        /// </summary>
        public XYZ GetEndPoint(int index) => index == 0 ? start : end;

        public XYZ Evaluate(double parameter, bool normalized) =>
            start + (normalized ? (end - start) * parameter : (end - start).Normalize() * parameter);

        /// <summary>The line moved by offsetDist, square to it, along its direction crossed with referenceVector.</summary>
        public Curve CreateOffset(double offsetDist, XYZ referenceVector)
        {
            XYZ shift = (end - start).CrossProduct(referenceVector).Normalize() * offsetDist;
            return new Line(start + shift, end + shift);
        }
    }

    public class Plane
    {
        public XYZ Normal { get; private set; }
        public XYZ Origin { get; private set; }

        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin) => new Plane { Normal = normal, Origin = origin };
    }

    public class ElementId
    {
        public ElementId(long value)
        {
            Value = value;
        }

        public long Value { get; }
    }

    public class Element
    {
        public ElementId Id { get; internal set; }
        public string Name { get; set; }
        public List<Parameter> Parameters { get; } = new List<Parameter>();

        public Parameter LookupParameter(string name) => Parameters.FirstOrDefault(p => p.Name == name);
    }

    public class Parameter
    {
        private object value;

        public Parameter(string name, StorageType storageType)
        {
            Name = name;
            StorageType = storageType;
        }

        public string Name { get; }
        public StorageType StorageType { get; }

        public bool Set(double value) => Store(value, StorageType.Double);
        public bool Set(string value) => Store(value, StorageType.String);
        public double AsDouble() => value as double? ?? 0;
        public string AsString() => value as string;

        private bool Store(object newValue, StorageType type)
        {
            if (type != StorageType)
            {
                return false;
            }
            value = newValue;
            return true;
        }
    }

    public class Reference
    {
        public Reference(Element element)
        {
            ElementId = element.Id;
        }

        public ElementId ElementId { get; }

        /// <summary>The family's named reference that this points at, or null for the whole element.</summary>
        public string ReferenceName { get; internal set; }
    }

    public class View : Element
    {
        public ViewType ViewType { get; set; }
        public XYZ Origin { get; set; }
        public XYZ ViewDirection { get; set; }
        public XYZ RightDirection { get; set; }
        public SketchPlane SketchPlane { get; set; }
    }

    public class SketchPlane : Element
    {
        private Plane plane;

        public Plane GetPlane() => plane;

        public static SketchPlane Create(Document document, Plane plane) => document.Add(new SketchPlane { plane = plane });
    }

    public class ModelCurve : Element
    {
        public Curve GeometryCurve { get; internal set; }
        public SketchPlane SketchPlane { get; internal set; }
    }

    public class FamilySymbol : Element
    {
        public FamilySymbol(string name, params string[] referenceNames)
        {
            Name = name;
            ReferenceNames = referenceNames;
        }

        public bool IsActive { get; private set; }

        /// <summary>The named references (reference planes) that the family defines.</summary>
        public string[] ReferenceNames { get; }

        public void Activate()
        {
            IsActive = true;
        }
    }

    public abstract class Location
    {
        public abstract bool Move(XYZ translation);
    }

    public class LocationCurve : Location
    {
        public Curve Curve { get; set; }

        public override bool Move(XYZ translation)
        {
            Line line = (Line)Curve;
            Curve = Line.CreateBound(line.GetEndPoint(0) + translation, line.GetEndPoint(1) + translation);
            return true;
        }
    }

    public class FamilyInstance : Element
    {
        public FamilySymbol Symbol { get; internal set; }
        public Location Location { get; internal set; }

        public Reference GetReferenceByName(string name) =>
            Symbol.ReferenceNames.Contains(name) ? new Reference(this) { ReferenceName = name } : null;
    }

    public class Dimension : Element
    {
        public List<Reference> References { get; } = new List<Reference>();
    }

    public class IndependentTag : Element
    {
        public ElementId OwnerViewId { get; private set; }
        public ElementId TaggedElementId { get; private set; }
        public TagMode TagMode { get; private set; }
        public TagOrientation TagOrientation { get; private set; }
        public XYZ TagHeadPosition { get; private set; }

        /// <summary>
        /// addLeader is ignored here; Revit draws a leader when it is true.
        /// </summary>
        public static IndependentTag Create(Document document, ElementId ownerDBViewId, Reference referenceToTag,
            bool addLeader, TagMode tagMode, TagOrientation tagOrientation, XYZ pnt)
        {
            return document.Add(new IndependentTag
            {
                OwnerViewId = ownerDBViewId,
                TaggedElementId = referenceToTag.ElementId,
                TagMode = tagMode,
                TagOrientation = tagOrientation,
                TagHeadPosition = pnt
            });
        }
    }

    public class Document
    {
        private long lastId;

        public Document()
        {
            Create = new Creation.Document(this);
        }

        public View ActiveView { get; set; }
        public Creation.Document Create { get; }
        internal Dictionary<long, Element> Elements { get; set; } = new Dictionary<long, Element>();

        /// <summary>Gives the element an id and keeps it in the document, as Revit does with what it creates or loads.</summary>
        public T Add<T>(T element) where T : Element
        {
            // Revit refuses changes outside a started transaction; this stub adds elements without
            // that check.
            element.Id = new ElementId(++lastId);
            Elements[lastId] = element;
            return element;
        }

        public void Delete(ElementId elementId)
        {
            Elements.Remove(elementId.Value);
        }
    }

    public class Transaction : IDisposable
    {
        private readonly Document document;
        private Dictionary<long, Element> atStart;

        public Transaction(Document document, string name)
        {
            this.document = document;
        }

        public void Start()
        {
            // Only which elements exist is saved, so RollBack here undoes adds and deletes but not
            // property changes, unlike Revit, which undoes every change.
            atStart = new Dictionary<long, Element>(document.Elements);
        }

        public void Commit()
        {
            atStart = null;
        }

        /// <summary>Puts the document's elements back as they were at Start.</summary>
        public void RollBack()
        {
            if (atStart != null)
            {
                document.Elements = atStart;
                atStart = null;
            }
        }

        public void Dispose()
        {
            RollBack();
        }
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> elements;

        public FilteredElementCollector(Document document)
        {
            elements = document.Elements.Values.OrderBy(e => e.Id.Value).ToList();
        }

        public FilteredElementCollector OfClass(Type type)
        {
            elements = elements.Where(type.IsInstanceOfType);
            return this;
        }

        public IEnumerator<Element> GetEnumerator() => elements.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public class Document
    {
        private readonly DB.Document document;

        internal Document(DB.Document document)
        {
            this.document = document;
        }

        public ModelCurve NewModelCurve(Curve geometryCurve, SketchPlane sketchPlane) =>
            document.Add(new ModelCurve { GeometryCurve = geometryCurve, SketchPlane = sketchPlane });

        /// <summary>
        /// specView is ignored here; Revit places the detail instance in that view and throws if
        /// the symbol is not active.
        /// </summary>
        public FamilyInstance NewFamilyInstance(Line line, FamilySymbol symbol, View specView) =>
            document.Add(new FamilyInstance { Symbol = symbol, Location = new LocationCurve { Curve = line } });

        public Dimension NewAlignment(View view, Reference reference1, Reference reference2)
        {
            if (reference1 == null || reference2 == null)
            {
                throw new ArgumentNullException(reference1 == null ? nameof(reference1) : nameof(reference2));
            }
            Dimension alignment = document.Add(new Dimension());
            alignment.References.Add(reference1);
            alignment.References.Add(reference2);
            return alignment;
        }
    }
}
