/*
 * Inserts a product into the open Revit project as a family built from a QPD data stream, then
 * lets the user place instances and sets their offset and air flow. AddProduct is the only entry
 * point. It opens a transaction group and picks a family name with RenameRfa, which consults
 * ValidateRfaFileName. It then builds the family inside the shared transaction field through
 * CreateFamily and, on success, calls CreateFamilyInstance, whose SetInstanceParams runs its own
 * transaction. The family symbol from CreateFamily is kept in a field for the placement step, and
 * errors travel back through the ref status message.
 */
using Welvidor.RevitCommonUtils;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace BelviLix.Plugins.Products.Revit
{
    public class ProductToRevit
    {
        private string               appName;

        private Autodesk.Revit.ApplicationServices.Application app;
        private UIDocument           uiDoc;
        /// <summary>
        /// rfaName holds the cleaned product code and is not changed after construction. It is the
        /// base from which RenameRfa builds numbered candidates and the name ValidateRfaFileName
        /// looks up.
        /// </summary>
        private string               rfaName;
        /// <summary>
        /// Starts equal to rfaName and is replaced by RenameRfa when a numbered name is needed;
        /// CreateFamily gives this name to the new family.
        /// </summary>
        private string               newRfaName;
        private string               variantId;
        private short                sizingMode;
        /// <summary>
        /// Numeric product class resolved from the QPD class name. RenameRfa and
        /// ValidateRfaFileName compare it with the ProductClass value read from existing family
        /// symbols.
        /// </summary>
        private UInt32               partClassId;
        private MemoryStream         qpdMemoryStream;
        /// <summary>
        /// Offset is written in millimetres and air flow in litres per second by SetInstanceParams.
        /// </summary>
        private float                offset;
        private float                airFlow;

        /// <summary>
        /// Shared between steps: CreateFamily fills familySymbol by ref inside the transaction that
        /// AddProduct starts, and CreateFamilyInstance places that symbol.
        /// </summary>
        private FamilySymbol         familySymbol = null;
        private Transaction          transaction = null;

        public ProductToRevit(string appName, Autodesk.Revit.ApplicationServices.Application revitApp, UIDocument revitDoc,
                              string productCodeAll, string variantId, short sizingMode, string qpdClassName, MemoryStream qpdStream, float offset, float airFlow)
        {
            this.appName = appName;

            this.app            = revitApp;
            this.uiDoc          = revitDoc;
            this.rfaName        = productCodeAll;
            this.variantId      = variantId;
            this.sizingMode     = sizingMode;
            this.partClassId    = (UInt32)QpdUtils.partClassNameToId(qpdClassName);
            this.qpdMemoryStream= qpdStream;
            this.offset         = offset;
            this.airFlow        = airFlow;

            // Illegal characters are stripped before the name is copied, so both names and the
            // transaction group title use the cleaned code.
            StaticUtils.RemoveIllegalRfaCharacters(ref this.rfaName);
            this.newRfaName = this.rfaName;
        }

        public bool AddProduct(ref string statusMsg)
        {
            bool added = false;

            // The group gathers the family transaction and the later instance-parameter
            // transaction, so that Assimilate merges them into one undo step named after the
            // product.
            using (TransactionGroup trg = new TransactionGroup(uiDoc.Document, "Insert " + this.rfaName))
            {
                trg.Start();

                // Start a new transaction
                transaction = new Transaction(uiDoc.Document, "Create family");
                transaction.Start();

                try
                {
                    // Renaming has to run before CreateFamily, which copies newRfaName into the
                    // product data settings.
                    RenameRfa();

                    if (CreateFamily(ref statusMsg))
                    {
                        // The family transaction is committed and closed before placement because
                        // SetInstanceParams starts its own transaction, and Revit allows only one
                        // open transaction per document at a time.
                        transaction.Commit();
                        transaction.Dispose();

                        // Place family instance on a created family
                        added = CreateFamilyInstance(ref statusMsg);
                    }
                    else
                    {
                        // A plain exception sends creator failures to the rollback below, where
                        // statusMsg already holds the creator's errors.
                        throw new Exception();
                    }

                    // Assimilate also runs when placement returns false, so the created family
                    // stays in the project while added reports false.
                    trg.Assimilate();
                }
                catch (Exception exc)
                {
                    // The creator's errors are already in statusMsg; any other exception gives its
                    // own message.
                    if (string.IsNullOrEmpty(statusMsg))
                    {
                        statusMsg = exc.Message;
                    }

                    // Disposing rolls back a family transaction that is still started, since the
                    // group can't be rolled back around it.
                    transaction.Dispose();

                    trg.RollBack();
                }
            }

            return added;
        }

        /// <summary>
        /// Builds the family from templates in a FamilyTemplates folder next to this assembly. It
        /// passes the QPD stream, the variant id (as both product and variant id), the sizing mode
        /// and newRfaName. On an error result it rolls back the transaction itself and appends one
        /// "objectId: description" line per error; any other result counts as success.
        /// </summary>
        private bool CreateFamily(ref string statusMsg)
        {
            bool added = false;
            string errMsgs = string.Empty;
            string templatesDir = $@"{Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)}\FamilyTemplates";

            CFamilyCreator creator = new CFamilyCreator(app, uiDoc.Document, templatesDir);

            // Creates product data settings into .rfa file
            CProductDataSettings productDataSettings = new CProductDataSettings()
            {
                SourceQb    = qpdMemoryStream,
                ProductID   = this.variantId,
                VariantID   = this.variantId,
                SizingMode  = this.sizingMode,
                RfaName     = this.newRfaName
            };

            var result = creator.CreateFamily(productDataSettings, transaction, ref familySymbol);
            if (result.result == COperationResult.ResultType.ResultType_Error)
            {
                transaction.RollBack();

                foreach (var error in result)
                {
                    statusMsg += $"{error.objectId}: {error.description}{Environment.NewLine}";
                }
            }
            else
            {
                added = true;
            }

            return added;
        }

        /// <summary>
        /// Sets instance specific instance paramters 
        /// </summary>
        private void SetInstanceParams(List<Element> instances)
        {

            // All instances are updated in one transaction. Any throw below leaves it uncommitted,
            // so disposal at the end of the using block discards every change made so far, and the
            // exception reaches CreateFamilyInstance.
            using (Transaction trans = new Transaction(this.uiDoc.Document, "Set instance parameters"))
            {
                trans.Start();
                foreach (var inst in instances )
                {
                    var instParams = new CElementParameters(inst);

                    FamilyInstance instance = inst as FamilyInstance;
                    // Any element that is not a family instance aborts the whole update.
                    if (instance != null)
                    {
                        // Insertion height (offset)
                        if (!instParams.setValue(BuiltInParameter.INSTANCE_FREE_HOST_OFFSET_PARAM, this.offset, DisplayUnitType.DUT_MILLIMETERS))
                        {
                            throw new Exception();
                        }

                        // Air flow
                        int connectorCount = 0;
                        // Only HVAC-domain connectors are counted, and the count decides where air
                        // flow is written. With one connector it goes to the built-in duct flow
                        // parameter; with two or more it goes to the DuctFlow shared parameter;
                        // with none the update aborts. For example, a device with two HVAC
                        // connectors counts 2 and gets the shared parameter.
                        foreach (Connector conn in instance.MEPModel.ConnectorManager.Connectors)
                        {
                            if (conn.Domain == Domain.DomainHvac)
                            {
                                connectorCount++;
                            }
                        }

                        if (connectorCount > 0)
                        {
                            if (connectorCount == 1)
                            {
                                if (!instParams.setValue(BuiltInParameter.RBS_DUCT_FLOW_PARAM, this.airFlow, DisplayUnitType.DUT_LITERS_PER_SECOND))
                                {
                                    throw new Exception();
                                }
                            }
                            else
                            {
                                if (!instParams.setValue(CSharedParamId.DuctFlow, this.airFlow, DisplayUnitType.DUT_LITERS_PER_SECOND))
                                {
                                    throw new Exception();
                                }
                            }
                        }
                        else
                        {
                            throw new Exception();
                        }
                    }
                    else
                    {
                        throw new Exception();
                    }
                }

                trans.Commit();
            }
        }

        /// <summary>
        /// Places family instances by user interaction
        /// </summary>
        private bool CreateFamilyInstance(ref string statusMsg)
        {
            // Returns true once placement finishes, even when placeInstances gives null and no
            // parameters are set. Any exception, including one from SetInstanceParams, becomes the
            // generic failure message, which replaces rather than appends to statusMsg.
            bool instanceCreated = false;
            try
            {
                // Place instance to user interaction
                if (null != familySymbol)
                {
                    var selection = new CInstanceCreator(app, uiDoc, familySymbol);

                    var instances = selection.placeInstances();

                    // Set instance parameters
                    if (instances != null)
                    {
                        SetInstanceParams(instances);
                    }

                    instanceCreated = true;
                }
                else
                {
                    statusMsg = "Family symbol is null.";
                }
            }
            catch (Exception)
            {
                statusMsg = "Family instance creation failed.";
            }

            return instanceCreated;
        }

        /// <summary>
        /// Renames family file name if no such product class is found
        /// </summary>
        private void RenameRfa()
        {
            // A new name is sought only when ValidateRfaFileName finds a same-named family with a
            // symbol of a different product class. Candidates append a four-digit counter, adding
            // an underscore unless the name already ends in one: "ABC" gives "ABC_0001", then
            // "ABC_0002", while "ABC_" gives "ABC_0001". The loop stops at the first candidate no
            // family uses, or at one whose family has a symbol of the same product class, so that
            // existing family's name is reused.
            if (!ValidateRfaFileName())
            {
                bool nameChanged = true;
                int uniqueNameIndex = 1;
                while (nameChanged)
                {
                    if (rfaName.Substring(rfaName.Length - 1) == "_")
                    {
                        newRfaName = $"{rfaName}{uniqueNameIndex.ToString("0000")}";
                    }
                    else
                    {
                        newRfaName = $"{rfaName}_{uniqueNameIndex.ToString("0000")}";
                    }

                    uniqueNameIndex++;

                    // Family names are compared case-insensitively, the same way
                    // ValidateRfaFileName looks up rfaName.
                    var result = from family in new FilteredElementCollector(this.uiDoc.Document).WherePasses(new ElementClassFilter(typeof(Family))).Cast<Family>()
                                   where family.Name.ToLower().Equals(newRfaName.ToLower())
                                   select family;

                    if (null != result && result.Count() > 0)
                    {
                        foreach (Family family in result)
                        {
                            foreach (ElementId familySymbolId in family.GetFamilySymbolIds())
                            {
                                CElementParameters symbolParams = new CElementParameters(this.uiDoc.Document.GetElement(familySymbolId));

                                int partClassFromSymbol = 0;
                                symbolParams.tryGetValue(CParamId.ProductClass, ref partClassFromSymbol);

                                if (partClassFromSymbol == this.partClassId)
                                {
                                    nameChanged = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        nameChanged = false;
                    }
                }
            }
        }

        /// <summary>
        /// Checks that rfa files has same partClassId as current data
        /// </summary>
        private bool ValidateRfaFileName()
        {
            // Returns true when no family has this name, ignoring case, or when every symbol of
            // each such family reports the same product class. The first symbol with a different
            // class returns false.
            var result = from family in new FilteredElementCollector(this.uiDoc.Document).WherePasses(new ElementClassFilter(typeof(Family))).Cast<Family>()
                         where family.Name.ToLower().Equals(rfaName.ToLower())
                         select family;

            if (null != result && result.Count() > 0)
            {
                foreach (Family family in result)
                {
                    foreach (ElementId familySymbolId in family.GetFamilySymbolIds())
                    {
                        CElementParameters symbolParams = new CElementParameters(this.uiDoc.Document.GetElement(familySymbolId));

                        int partClassFromSymbol = 0;
                        symbolParams.tryGetValue(CParamId.ProductClass, ref partClassFromSymbol);

                        if (partClassFromSymbol != this.partClassId)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }
    }
}
