// Stand-in for Welvidor.RevitCommonUtils, the vendor's Revit library that can't be had here. It builds a plain
// family (one symbol, its product class taken from the QPD stream) instead of a modelled one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Welvidor.RevitCommonUtils
{
    /// <summary>
    /// Stands in for the vendor's family tools over the stubbed Revit document. CreateFamily reads
    /// the first PartClassName from the QPD stream, then reuses a family whose name matches RfaName
    /// ignoring case, or adds one with a single symbol that stores the class id from QpdUtils.
    /// CInstanceCreator returns only the instances of its symbol that appeared during the placement
    /// prompt.
    /// </summary>
    public enum CParamId { ProductClass }
    public enum CSharedParamId { DuctFlow }

    public class COperationError
    {
        public string objectId;
        public string description;
    }

    public class COperationResult : List<COperationError>
    {
        public enum ResultType { ResultType_Ok, ResultType_Error }

        public ResultType result = ResultType.ResultType_Ok;
    }

    public class CProductDataSettings
    {
        public MemoryStream SourceQb { get; set; }
        public string ProductID { get; set; }
        public string VariantID { get; set; }
        public short SizingMode { get; set; }
        public string RfaName { get; set; }
    }

    public class CFamilyCreator
    {
        private readonly Document document;

        public CFamilyCreator(Autodesk.Revit.ApplicationServices.Application app, Document document, string templatesDir)
        {
            this.document = document;
        }

        /// <summary>Makes the family RfaName (or takes the one of that name) with one symbol of the stream's part class.</summary>
        public COperationResult CreateFamily(CProductDataSettings settings, Transaction transaction, ref FamilySymbol familySymbol)
        {
            var operation = new COperationResult();
            string partClassName = null;
            if (settings.SourceQb != null && settings.SourceQb.Length > 0)
            {
                partClassName = XDocument.Load(new MemoryStream(settings.SourceQb.ToArray())).Descendants("PartClassName").FirstOrDefault()?.Value;
            }
            if (partClassName == null)
            {
                operation.result = COperationResult.ResultType.ResultType_Error;
                operation.Add(new COperationError { objectId = settings.ProductID, description = "The QPD stream holds no product." });
                return operation;
            }

            Family family = new FilteredElementCollector(document).WherePasses(new ElementClassFilter(typeof(Family))).Cast<Family>()
                .FirstOrDefault(f => f.Name.Equals(settings.RfaName, StringComparison.OrdinalIgnoreCase));
            if (family == null)
            {
                family = (Family)document.AddElement(new Family { Name = settings.RfaName });
                var symbol = new FamilySymbol(family) { Name = settings.RfaName };
                symbol.Parameters[CParamId.ProductClass.ToString()] = QpdUtils.partClassNameToId(partClassName);
                family.GetFamilySymbolIds().Add(document.AddElement(symbol).Id);
            }
            familySymbol = (FamilySymbol)document.GetElement(family.GetFamilySymbolIds().First());
            return operation;
        }
    }

    public class CElementParameters
    {
        private readonly Element element;

        public CElementParameters(Element element) { this.element = element; }

        public bool setValue(BuiltInParameter parameter, float value, DisplayUnitType unit) { return setValue(parameter.ToString(), value, unit); }

        public bool setValue(CSharedParamId parameter, float value, DisplayUnitType unit) { return setValue(parameter.ToString(), value, unit); }

        private bool setValue(string name, float value, DisplayUnitType unit)
        {
            // Revit keeps lengths in feet and flows in cubic feet per second.
            element.Parameters[name] = unit == DisplayUnitType.DUT_MILLIMETERS ? value / 304.8 : value / 28.316846592;
            return true;
        }

        public bool tryGetValue(CParamId parameter, ref int value)
        {
            double stored;
            if (!element.Parameters.TryGetValue(parameter.ToString(), out stored)) return false;
            value = (int)stored;
            return true;
        }
    }

    public class CInstanceCreator
    {
        private readonly UIDocument uiDoc;
        private readonly FamilySymbol symbol;

        public CInstanceCreator(Autodesk.Revit.ApplicationServices.Application app, UIDocument uiDoc, FamilySymbol symbol)
        {
            this.uiDoc = uiDoc;
            this.symbol = symbol;
        }

        /// <summary>Lets the user place instances of the symbol and returns them.</summary>
        public List<Element> placeInstances()
        {
            var before = Instances().ToList();
            uiDoc.PromptForFamilyInstancePlacement(symbol);
            return Instances().Except(before).ToList();
        }

        private IEnumerable<Element> Instances()
        {
            return new FilteredElementCollector(uiDoc.Document).WherePasses(new ElementClassFilter(typeof(FamilyInstance)))
                .Where(e => ((FamilyInstance)e).Symbol == symbol);
        }
    }

    public static class StaticUtils
    {
        private const string IllegalRfaCharacters = "\\/:*?\"<>|{}[];`~";

        public static void RemoveIllegalRfaCharacters(ref string rfaName)
        {
            rfaName = new string(rfaName.Where(c => IllegalRfaCharacters.IndexOf(c) < 0 && !char.IsControl(c)).ToArray());
        }
    }

    public static class QpdUtils
    {
        private static readonly Dictionary<string, int> partClassIds = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            { "AirTerminal", 1 }, { "AirValve", 2 }, { "Damper", 3 }
        };

        /// <summary>The QPD id of a part class name; 0 for a name QPD does not know.</summary>
        public static int partClassNameToId(string partClassName)
        {
            int id;
            return partClassName != null && partClassIds.TryGetValue(partClassName, out id) ? id : 0;
        }
    }
}
