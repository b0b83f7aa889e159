// Stand-in for the Revit API's database part (Autodesk.Revit.DB), which only Revit itself holds: a document
// that keeps elements, transactions that undo, and the members this add-in calls. Plain, no geometry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum BuiltInParameter { INSTANCE_FREE_HOST_OFFSET_PARAM, RBS_DUCT_FLOW_PARAM }
    public enum DisplayUnitType { DUT_MILLIMETERS, DUT_LITERS_PER_SECOND }
    public enum Domain { DomainUndefined, DomainHvac, DomainPiping, DomainElectrical }
    public enum ViewType { FloorPlan, CeilingPlan, Elevation, Section, ThreeD, ProjectBrowser }

    public class ElementId
    {
        public ElementId(int id) { IntegerValue = id; }
        public int IntegerValue { get; }
    }

    public class Element
    {
        public ElementId Id { get; internal set; }
        public string Name { get; set; }
        /// <summary>Parameter values in internal units, by parameter name.</summary>
        public Dictionary<string, double> Parameters { get; } = new Dictionary<string, double>();
    }

    public class ElementSet : List<Element> { }

    public class Family : Element
    {
        private readonly HashSet<ElementId> symbolIds = new HashSet<ElementId>();
        public ISet<ElementId> GetFamilySymbolIds() { return symbolIds; }
    }

    public class FamilySymbol : Element
    {
        public FamilySymbol(Family family) { Family = family; }
        public Family Family { get; }
    }

    public class FamilyInstance : Element
    {
        public FamilyInstance(FamilySymbol symbol) { Symbol = symbol; Name = symbol.Name; }
        public FamilySymbol Symbol { get; }
        public MEPModel MEPModel { get; } = new MEPModel();
    }

    /// <summary>An air terminal's MEP data: one duct connector.</summary>
    public class MEPModel { public ConnectorManager ConnectorManager { get; } = new ConnectorManager(); }
    /// <summary>
    /// Every instance gets exactly one HVAC connector here, whatever its family defines.
    /// </summary>
    public class ConnectorManager { public ConnectorSet Connectors { get; } = new ConnectorSet { new Connector { Domain = Domain.DomainHvac } }; }
    public class ConnectorSet : List<Connector> { }
    public class Connector { public Domain Domain { get; set; } }

    public class View : Element
    {
        public ViewType ViewType { get; set; }
    }

    public class Document
    {
        internal List<Element> elements = new List<Element>();
        private int lastId;

        public bool IsFamilyDocument { get; set; }

        /// <summary>
        /// Adding needs no open transaction here, unlike Revit, which throws on any change made
        /// outside a transaction.
        /// </summary>
        public Element AddElement(Element element)
        {
            element.Id = new ElementId(++lastId);
            elements.Add(element);
            return element;
        }

        public Element GetElement(ElementId id)
        {
            return elements.FirstOrDefault(e => e.Id.IntegerValue == id.IntegerValue);
        }
    }

    public class ElementClassFilter
    {
        public ElementClassFilter(Type type) { Type = type; }
        public Type Type { get; }
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> elements;

        public FilteredElementCollector(Document document) { elements = document.elements.ToList(); }

        public FilteredElementCollector WherePasses(ElementClassFilter filter)
        {
            elements = elements.Where(e => filter.Type.IsInstanceOfType(e));
            return this;
        }

        public IEnumerator<Element> GetEnumerator() { return elements.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>Keeps the document's elements as they were at Start, to put them back on RollBack.</summary>
    public abstract class UndoScope : IDisposable
    {
        private readonly Document document;
        private List<Element> before;

        protected UndoScope(Document document) { this.document = document; }

        /// <summary>
        /// Start checks nothing here, whereas Revit throws when a transaction is already open in
        /// the document.
        /// </summary>
        public void Start() { before = document.elements.ToList(); }
        protected void End() { before = null; }

        public void RollBack()
        {
            // Only the element list is put back, so changes to an element's own values survive a
            // rollback here, whereas Revit undoes every change.
            if (before != null) document.elements = before;
            before = null;
        }

        public void Dispose() { RollBack(); }
    }

    public class Transaction : UndoScope
    {
        /// <summary>
        /// The name is ignored here; Revit shows it in its undo list.
        /// </summary>
        public Transaction(Document document, string name) : base(document) { }
        public void Commit() { End(); }
    }

    public class TransactionGroup : UndoScope
    {
        public TransactionGroup(Document document, string name) : base(document) { }
        public void Assimilate() { End(); }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        public string VersionNumber { get; set; }
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual, ReadOnly }
    public enum RegenerationOption { Manual }

    public class TransactionAttribute : System.Attribute { public TransactionAttribute(TransactionMode mode) { } }
    public class RegenerationAttribute : System.Attribute { public RegenerationAttribute(RegenerationOption option) { } }
}

namespace Autodesk.Revit.Exceptions
{
    public class ArgumentException : System.ArgumentException { public ArgumentException(string message) : base(message) { } }
}
