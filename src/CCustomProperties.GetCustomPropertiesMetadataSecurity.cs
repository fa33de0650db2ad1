/*
 * Works out which custom-property defaults apply to one object and keeps only those submitted
 * custom-property values that differ from them. A switch maps each object type to a module id, a
 * revision and the domain whose metadata applies, each through its own database lookup. The
 * resolved domain and module then select a field list, and that list, with the object, its
 * revision and two table names, loads one default row per field. Free-typed date defaults are
 * shifted into the client's time zone, the caller's input rows are folded into a single row keyed
 * by PROCESS_ID, and values equal to their default are nulled. That row is merged into the
 * caller's data set, while every failure message goes onto moBaton.Messages and a diagnosis start
 * and end bracket the call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using CDBManager = Wrench_Utilities.CDBManager;
using CDiagnostics = Wrench_Utilities.CDiagnostics;
using CEnumerator = Wrench_Shared.CEnumerator;
using CMsgManager = Wrench_MessageBank.CMsgManager;
using CSQLManager = Wrench_SQLBank.CSQLManager;
using CTools = Wrench_Utilities.CTools;

namespace PelvaNix
{
    public partial class CCustomProperties
    {
        /// <summary>
        /// Loads an object's custom property metadata, resolves the module and revision to match
        /// against, and merges into the caller's data set one row with only the input values that
        /// differ from their defaults. Returns Failure with a message on a bad id, a missing
        /// lookup, a revision above the current one, or an exception.
        /// </summary>
        public CEnumerator.ReturnCode GetCustomPropertiesMetadataSecurity(CEnumerator.Objects eObjectType, int iObjectId, int iObjectRevNo, DataSet oDsInput, ref DataSet oDsCustomPropertyMetadataSecurity)
        {


            // Created before the try block so that the finally block can always log the End
            // trigger, even after an early return.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Stays null until the object id has passed its check, so a rejected id returns
            // without any database manager being built.
            CDBManager oDBMgr = null;

            // Starts as Failure so each early return in the switch needs only to add a message.
            // Success is set in one place only, after all lookups and the merge have run.
            var oReturnStatus = CEnumerator.ReturnCode.Failure;

            DataSet oDs = null;
            DataSet oDsMetaData = null;
            DataSet oDsParm = null;
            DataTable oTblCustomProperty = null;
            DataRow[] oResults = null;
            DataRow[] oResultsDrMetaData = null;
            DataRow oDr = null;

            List<string> parms = null;
            List<string> ParmValues = null;

            // -1 marks a module not found. DOCUMENT, TASK, RECORD, DESIGN, PART, PROJECT_DESIGN
            // and CHECKLIST_TASK keep it when their lookup returns no row, and "-1" is then passed
            // to the metadata query as the module.
            int iModuleId = -1;
            // Holds the revision read back from the per-type lookup. It is the upper bound for the
            // caller's requested revision and the value that replaces a negative one.
            int iProposedRevNo = -1;
            int iOrderTypeId = -1;
            // Receives the OBJECT column of the GENEALOGY row in the TEAM_MEMBER case and is then
            // cast to the domain.
            int iObjWip = -1;
            int iLovType = -1;
            int iDataType = -1;
            // Only a value above 0 parsed from the input set replaces the stored module id.
            // int.TryParse also leaves this at 0 when the text is not a number.
            int iInputModuleId = 0;
            // Defaults to the caller's object type. PART, PROJECT_DESIGN, TASK_DETAILS, TEAM,
            // TEAM_MEMBER, TRANSACTION, CHECKLIST and CHECKLIST_TASK replace it with the domain
            // whose metadata actually applies.
            var eDomain = eObjectType;
            // Names the table in oDsInput that the caller's values are read from. Only the TASK
            // case assigns a different name, so every other object type reads its input from
            // DOCUMENT_CUSTOM_PROPERTY.
            var sTableNameInput = "DOCUMENT_CUSTOM_PROPERTY";
            var sTableNameCPB = string.Empty;
            var sTableNameCP = string.Empty;
            try
            {


                // Pairs with the End trigger in the finally block, which runs on every exit path,
                // early returns included.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Ids below 1 are rejected before any database access.
                if (iObjectId < 1)
                {
                    // The tools object is needed here only to turn the object type into readable
                    // text for the error message.
                    var oTools = new CTools(ref moBaton);

                    parms = new List<string>();
                    parms.Add((oTools.GetObjectDescription(eObjectType, false)));

                    // The message takes the object description as its one argument. Returning here
                    // skips every database call, but the finally block still runs.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 43, parms), "");
                    return oReturnStatus;
                }

                // One database manager serves every query below, from the per-type lookups to the
                // metadata and value queries.
                oDBMgr = new CDBManager(ref moBaton);

                // Both the custom-property table name and its base variant are resolved up front,
                // because the value query needs both.
                sTableNameCP = GetCustomObjectTableName(Convert.ToInt16(eObjectType), false);
                // Convert.ToInt16 throws an OverflowException for an enum value outside the Int16
                // range. The catch block turns that into a Failure before any lookup runs.
                sTableNameCPB = GetCustomObjectTableName(Convert.ToInt16(eObjectType), true);

                // Each object type maps to a module id (iModuleId), a revision and the domain
                // whose metadata applies. Types not listed use the object id itself as the module,
                // at revision 0.
                switch (eObjectType)
                {
                    // Documents look up their module and current revision and take a module
                    // override from INPUT_MAIN. Their input values are read from
                    // DOCUMENT_CUSTOM_PROPERTY.
                    case CEnumerator.Objects.DOCUMENT:
                        // The object id is always the first query parameter. The revision is added
                        // as a second one only when the caller asked for a specific revision, and
                        // that choice also selects query 15 over query 1.
                        ParmValues = new List<string>();
                        ParmValues.Add(iObjectId.ToString());
                        // A revision of 0 or above asks for that revision. A negative revision
                        // fetches the current one, which is then used as the default.
                        if (iObjectRevNo >= 0)
                        {
                            ParmValues.Add(iObjectRevNo.ToString());
                            // FilterFields narrows the result to the module and revision columns,
                            // aliased as MODULE_ID and INT_REV_NO, so the reads below use the same
                            // column names in every case.
                            oDs = oDBMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, 15, ParmValues), "GENO_KEY AS MODULE_ID, INT_REV_NO"), false);
                        }
                        else
                        {
                            oDs = oDBMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, 1, ParmValues), "GENO_KEY AS MODULE_ID, INT_REV_NO"), false);
                        }

                        // If no row is found, iModuleId stays -1 and the method carries on without
                        // an error.
                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            // int.TryParse writes 0 when the column is empty or DBNull, so a found
                            // row with a blank GENO_KEY gives module 0, not the -1 used for "no
                            // row".
                            int.TryParse(oDs.Tables[0].Rows[0]["MODULE_ID"].ToString(), out iModuleId);
                            // A blank revision parses to 0. Any requested revision of 1 or more is
                            // then rejected by the check below.
                            int.TryParse(oDs.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iProposedRevNo);

                            // A non-empty positive GENO_KEY in INPUT_MAIN overrides the stored
                            // module id, so a module change in the same request is validated
                            // against the new module.
                            if (oDsInput != null && oDsInput.Tables.Count > 0 && oDsInput.Tables.Contains("INPUT_MAIN") && oDsInput.Tables["INPUT_MAIN"].Columns.Contains("GENO_KEY") && oDsInput.Tables["INPUT_MAIN"].Rows.Count > 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString().Length > 0)
                            {
                                // The parsed override goes into a separate variable first, so
                                // unparseable text, which gives 0, cannot replace the stored
                                // module id.
                                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out iInputModuleId);
                                // For example, a stored GENO_KEY of 12 with INPUT_MAIN.GENO_KEY
                                // "30" gives module 30, while "abc" or "0" keeps 12.
                                if (iInputModuleId > 0)
                                    iModuleId = iInputModuleId;
                            }

                            // A requested revision above the current one is rejected.
                            if (iObjectRevNo > iProposedRevNo)
                            {
                                // For example, a request for revision 3 when INT_REV_NO reads back
                                // as 2 adds this message and returns Failure.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 2), "");
                                return oReturnStatus;
                            }
                            // Only -1 is replaced with the current revision in this case. Other
                            // branches replace any negative value.
                            if (iObjectRevNo == -1)
                                iObjectRevNo = iProposedRevNo;
                        }
                        // Sets the document input table explicitly. It matches the initial value,
                        // so behaviour is the same either way.
                        sTableNameInput = "DOCUMENT_CUSTOM_PROPERTY";

                        break;
                    // Tasks follow the document pattern with CHECKLIST module queries. Their
                    // override comes from INPUT_TASK_DETAILS and their input values from
                    // TASK_CUSTOM_PROPERTY.
                    case CEnumerator.Objects.TASK:
                        ParmValues = new List<string>();
                        ParmValues.Add(iObjectId.ToString());
                        if (iObjectRevNo >= 0)
                        {
                            ParmValues.Add(iObjectRevNo.ToString());
                            // TASK_REVNO is aliased to INT_REV_NO so the reads below use the same
                            // column name as the document case.
                            oDs = oDBMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, 130, ParmValues), "GENO_KEY AS MODULE_ID, TASK_REVNO AS INT_REV_NO"), false);
                        }
                        else
                        {
                            oDs = oDBMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, 4, ParmValues), "GENO_KEY AS MODULE_ID, TASK_REVNO AS INT_REV_NO"), false);
                        }

                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDs.Tables[0].Rows[0]["MODULE_ID"].ToString(), out iModuleId);
                            int.TryParse(oDs.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iProposedRevNo);

                            // The task case reads its override from INPUT_TASK_DETAILS rather than
                            // INPUT_MAIN.
                            if (oDsInput != null && oDsInput.Tables.Count > 0 && oDsInput.Tables.Contains("INPUT_TASK_DETAILS") && oDsInput.Tables["INPUT_TASK_DETAILS"].Columns.Contains("GENO_KEY") && oDsInput.Tables["INPUT_TASK_DETAILS"].Rows.Count > 0 && oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["GENO_KEY"].ToString().Length > 0)
                            {
                                int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["GENO_KEY"].ToString(), out iInputModuleId);
                                if (iInputModuleId > 0)
                                    iModuleId = iInputModuleId;
                            }

                            if (iObjectRevNo > iProposedRevNo)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 2), "");
                                return oReturnStatus;
                            }
                            // Here any negative request is replaced with the current revision, for
                            // example both -1 and -5 become the INT_REV_NO read back.
                            if (iObjectRevNo < 0)
                                iObjectRevNo = iProposedRevNo;
                        }
                        // The later Select reads this table from oDsInput, so a task request must
                        // carry a TASK_CUSTOM_PROPERTY table or the call ends in the catch block.
                        sTableNameInput = "TASK_CUSTOM_PROPERTY";
                        break;
                    // Records always query by id alone. The requested revision is only checked
                    // against the returned INT_REV_NO and never narrows the query.
                    case CEnumerator.Objects.RECORD:
                        ParmValues = new List<string>();
                        ParmValues.Add(iObjectId.ToString());
                        // Same projection and aliasing as the document case, so MODULE_ID and
                        // INT_REV_NO are read the same way below.
                        oDs = oDBMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.RECORD, 2, ParmValues), "GENO_KEY AS MODULE_ID, INT_REV_NO"), false);
                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDs.Tables[0].Rows[0]["MODULE_ID"].ToString(), out iModuleId);
                            int.TryParse(oDs.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iProposedRevNo);

                            // A request above the stored revision fails. A request of 0 up to the
                            // stored revision is kept as given.
                            if (iObjectRevNo > iProposedRevNo)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 2), "");
                                return oReturnStatus;
                            }

                            if (iObjectRevNo < 0)
                                iObjectRevNo = iProposedRevNo;
                        }
                        break;
                    // Designs use a PROJECT_DESIGN module query but keep DESIGN as the domain,
                    // with no module override from the input set.
                    case CEnumerator.Objects.DESIGN:
                        ParmValues = new List<string>();
                        ParmValues.Add(iObjectId.ToString());
                        oDs = oDBMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_DESIGN, 1, ParmValues), "GENO_KEY AS MODULE_ID, INT_REV_NO"), false);
                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDs.Tables[0].Rows[0]["MODULE_ID"].ToString(), out iModuleId);
                            int.TryParse(oDs.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iProposedRevNo);

                            if (iObjectRevNo > iProposedRevNo)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 2), "");
                                return oReturnStatus;
                            }

                            if (iObjectRevNo < 0)
                                iObjectRevNo = iProposedRevNo;
                        }
                        break;
                    // Parts resolve their module from the BOM usage of the part record, not from a
                    // genealogy key.
                    case CEnumerator.Objects.PART:
                        ParmValues = new List<string>();
                        ParmValues.Add(iObjectId.ToString());
                        // Parts use the BOM usage id as the module, with PART_BOM metadata.
                        oDs = oDBMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PART, 1, ParmValues), "BOM_USAGE_ID AS MODULE_ID, INT_REV_NO"), false);
                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDs.Tables[0].Rows[0]["MODULE_ID"].ToString(), out iModuleId);
                            int.TryParse(oDs.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iProposedRevNo);
                            // The domain switches to PART_BOM only when a row was found. With no
                            // row, the domain stays PART and the module stays -1.
                            eDomain = CEnumerator.Objects.PART_BOM;

                            if (iObjectRevNo > iProposedRevNo)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 2), "");
                                return oReturnStatus;
                            }
                            if (iObjectRevNo < 0)
                                iObjectRevNo = iProposedRevNo;
                        }
                        break;
                    // Project designs resolve through query 16 of the PROJECT_DESIGN module,
                    // unlike DESIGN, which uses query 1.
                    case CEnumerator.Objects.PROJECT_DESIGN:
                        ParmValues = new List<string>();
                        ParmValues.Add(iObjectId.ToString());
                        // Project designs use the group id as the module, with PROJECT metadata.
                        oDs = oDBMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_DESIGN, 16, ParmValues), "GROUP_ID AS MODULE_ID, INT_REV_NO"), false);
                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDs.Tables[0].Rows[0]["MODULE_ID"].ToString(), out iModuleId);
                            int.TryParse(oDs.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iProposedRevNo);
                            // As with parts, the switch to PROJECT metadata happens only inside
                            // the found-row branch.
                            eDomain = CEnumerator.Objects.PROJECT;

                            if (iObjectRevNo > iProposedRevNo)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 2), "");
                                return oReturnStatus;
                            }
                            if (iObjectRevNo < 0)
                                iObjectRevNo = iProposedRevNo;
                        }
                        break;
                    // ROUTING, WORKCENTER, WORK_SCHEDULE, RESOURCE, INCIDENT_RESPONSE_SHEET, QIS,
                    // QIS_MINUTES and PURCHASING_CERTIFICATION_CHECKLIST all follow this GENEALOGY
                    // root lookup and differ only in the object number and the message used.
                    case CEnumerator.Objects.ROUTING:
                        // Routings take the top-level GENEALOGY key (LEVEL_NUMBER -1) for their
                        // object type as the module. Revision is always 0.
                        oDsParm = new DataSet();
                        // MakeParm adds one named filter to oDsParm. OBJECT and LEVEL_NUMBER
                        // together pick the root genealogy row for this object type.
                        CSQLManager.MakeParm(ref oDsParm, "OBJECT", CEnumerator.DBManager.DataTypes.NUMERIC, Convert.ToInt32(CEnumerator.Objects.ROUTING).ToString());
                        CSQLManager.MakeParm(ref oDsParm, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.NUMERIC, "-1");
                        // GetFieldValue writes GENO_KEY into iModuleId by reference, and only a
                        // Success code lets the case continue.
                        if (oDBMgr.GetFieldValue("GENEALOGY", "GENO_KEY", ref iModuleId, oDsParm) == CEnumerator.ReturnCode.Success)
                        {
                            // The revision is forced to 0 whatever the caller passed, so a
                            // requested revision can never be rejected for these types.
                            iObjectRevNo = 0;
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 41), "");
                            return oReturnStatus;
                        }
                        break;
                    // Same root lookup as routings, with WORKCENTER as the object number and its
                    // own failure message.
                    case CEnumerator.Objects.WORKCENTER:

                        oDsParm = new DataSet();
                        CSQLManager.MakeParm(ref oDsParm, "OBJECT", CEnumerator.DBManager.DataTypes.NUMERIC, Convert.ToInt32(CEnumerator.Objects.WORKCENTER).ToString());
                        CSQLManager.MakeParm(ref oDsParm, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.NUMERIC, "-1");
                        if (oDBMgr.GetFieldValue("GENEALOGY", "GENO_KEY", ref iModuleId, oDsParm) == CEnumerator.ReturnCode.Success)
                        {
                            iObjectRevNo = 0;
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 42), "");
                            return oReturnStatus;
                        }
                        break;
                    // TASK_DETAILS reuses the PART genealogy root as its module.
                    case CEnumerator.Objects.TASK_DETAILS:
                        oDsParm = new DataSet();
                        // Task details look up the PART genealogy root, not their own, while
                        // keeping TASK_DETAILS as the domain.
                        CSQLManager.MakeParm(ref oDsParm, "OBJECT",
                                              CEnumerator.DBManager.DataTypes.NUMERIC,
                                              Convert.ToInt32(CEnumerator.Objects.PART).ToString());
                        CSQLManager.MakeParm(ref oDsParm, "LEVEL_NUMBER",
                                             CEnumerator.DBManager.DataTypes.NUMERIC, "-1");
                        if (oDBMgr.GetFieldValue("GENEALOGY", "GENO_KEY", ref iModuleId, oDsParm) ==
                            CEnumerator.ReturnCode.Success)
                        {
                            // Only a negative request is replaced with 0. A positive revision
                            // passes through unchecked, because no current revision is read here.
                            if (iObjectRevNo < 0)
                                iObjectRevNo = 0;
                            eDomain = CEnumerator.Objects.TASK_DETAILS;
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 43), "");
                            return oReturnStatus;
                        }
                        break;
                    // Teams take their module from the order type of the order item whose id is
                    // the object id.
                    case CEnumerator.Objects.TEAM:
                        oDsParm = new DataSet();
                        // The object id is passed as ORD_ITEM_ID, so the caller's id must be an
                        // order item id for this lookup to succeed.
                        CSQLManager.MakeParm(ref oDsParm, "ORD_ITEM_ID", CEnumerator.DBManager.DataTypes.NUMERIC, iObjectId.ToString());
                        // Team metadata is keyed on the order type of the order item.
                        if (oDBMgr.GetFieldValue("ORDER_TYPE", "ORDER_TYPE_ID", ref iOrderTypeId, oDsParm) ==
                            CEnumerator.ReturnCode.Success)
                        {
                            // The module id is the order type id, and ORDER_TYPE metadata applies.
                            iModuleId = iOrderTypeId;
                            if (iObjectRevNo < 0)
                                iObjectRevNo = 0;
                            // The domain changes only on a successful lookup. On failure the
                            // method has already returned.
                            eDomain = CEnumerator.Objects.ORDER_TYPE;
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 44), "");
                            return oReturnStatus;
                        }
                        break;
                    // Team members keep their own id as the module and take their domain from
                    // their genealogy row.
                    case CEnumerator.Objects.TEAM_MEMBER:
                        oDsParm = new DataSet();
                        // The lookup filters GENEALOGY by GENO_KEY equal to the object id.
                        CSQLManager.MakeParm(ref oDsParm, "GENO_KEY", CEnumerator.DBManager.DataTypes.NUMERIC, iObjectId.ToString());
                        // Team members take their domain from the OBJECT stored on their GENEALOGY
                        // row, and use the object id itself as the module.
                        if (oDBMgr.GetFieldValue("GENEALOGY", "OBJECT", ref iObjWip, oDsParm) == CEnumerator.ReturnCode.Success)
                        {
                            iModuleId = iObjectId;
                            // Casting an int to an enum accepts any value, so an OBJECT number not
                            // named in CEnumerator.Objects is still used as the domain for the
                            // metadata query.
                            eDomain = (CEnumerator.Objects)iObjWip;
                            iObjectRevNo = 0;
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 45), "");
                            return oReturnStatus;
                        }
                        break;
                    // Transactions read their type id directly, with no FilterFields projection,
                    // so the query must return a TRANS_TYPE_ID column.
                    case CEnumerator.Objects.TRANSACTION:
                        oDs = new DataSet();
                        parms = new List<string>();
                        parms.Add(iObjectId.ToString());
                        // Query 43 of the PUR_LOG module gets the object id as its only parameter.
                        oDs = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PUR_LOG, 43, parms), false);

                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            // A blank or DBNull type parses to 0, which the check below turns into
                            // the not-found message.
                            int.TryParse(oDs.Tables[0].Rows[0]["TRANS_TYPE_ID"].ToString(), out iModuleId);

                            // A missing or non-positive transaction type is treated as not found.
                            if (iModuleId <= 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 46), "");
                                return oReturnStatus;
                            }
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 46), "");
                            return oReturnStatus;
                        }

                        // TRANSACTION_TYPE metadata is keyed by the transaction type id found
                        // above.
                        eDomain = CEnumerator.Objects.TRANSACTION_TYPE;
                        break;
                    // Submission sections keep their own type as the domain and leave the revision
                    // as the caller passed it, even when it is negative.
                    case CEnumerator.Objects.SUBMISSION_SECTION:
                        oDs = new DataSet();
                        parms = new List<string>();
                        parms.Add(iObjectId.ToString());
                        oDs = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.SUBMISSION, 49, parms), false);
                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            // A blank MODULE_ID parses to 0 and is accepted, unlike the
                            // TRANSACTION and CHECKLIST cases, which reject 0.
                            int.TryParse(oDs.Tables[0].Rows[0]["MODULE_ID"].ToString(), out iModuleId);

                            // A module id of 0 is accepted here, and only negative values fail.
                            // The break inside the else is what ends this case.
                            if (iModuleId < 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 47), "");
                                return oReturnStatus;
                            }
                            else
                            {
                                // This break ends the case, so control continues to the metadata
                                // lookup with the caller's revision unchanged.
                                break;
                            }
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 47), "");
                            return oReturnStatus;
                        }
                    // Same GENEALOGY root lookup for WORK_SCHEDULE. RESOURCE, QIS, QIS_MINUTES and
                    // PURCHASING_CERTIFICATION_CHECKLIST share this failure message.
                    case CEnumerator.Objects.WORK_SCHEDULE:
                        oDsParm = new DataSet();
                        CSQLManager.MakeParm(ref oDsParm, "OBJECT",
                                             CEnumerator.DBManager.DataTypes.NUMERIC,
                                             Convert.ToInt32(CEnumerator.Objects.WORK_SCHEDULE).ToString());
                        CSQLManager.MakeParm(ref oDsParm, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.NUMERIC, "-1");
                        if (oDBMgr.GetFieldValue("GENEALOGY", "GENO_KEY", ref iModuleId, oDsParm) ==
                            CEnumerator.ReturnCode.Success)
                        {
                            iObjectRevNo = 0;
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 48), "");
                            return oReturnStatus;
                        }
                        break;
                    // Same root lookup for RESOURCE, with the revision forced to 0.
                    case CEnumerator.Objects.RESOURCE:
                        oDsParm = new DataSet();
                        CSQLManager.MakeParm(ref oDsParm, "OBJECT",
                                             CEnumerator.DBManager.DataTypes.NUMERIC,
                                             Convert.ToInt32(CEnumerator.Objects.RESOURCE).ToString());
                        CSQLManager.MakeParm(ref oDsParm, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.NUMERIC, "-1");
                        if (oDBMgr.GetFieldValue("GENEALOGY", "GENO_KEY",
                                                  ref iModuleId, oDsParm) == CEnumerator.ReturnCode.Success)
                        {
                            iObjectRevNo = 0;
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 48), "");
                            return oReturnStatus;
                        }
                        break;
                    // Checklists read TRANS_TYPE_ID straight from query 16 of the SETUP module,
                    // with no projection.
                    case CEnumerator.Objects.CHECKLIST:
                        oDs = new DataSet();
                        ParmValues = new List<string>();
                        ParmValues.Add(iObjectId.ToString());
                        // The object id is the only parameter. A missing row or a non-positive
                        // type ends in message 49.
                        oDs = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.SETUP, 16, ParmValues), false);

                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            // Checklists take TRANS_TYPE_ID as the module, with CHECKLIST_TYPE
                            // metadata.
                            int.TryParse(oDs.Tables[0].Rows[0]["TRANS_TYPE_ID"].ToString(), out iModuleId);

                            if (iModuleId <= 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 49), "");
                                return oReturnStatus;
                            }
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 49), "");
                            return oReturnStatus;
                        }

                        eDomain = CEnumerator.Objects.CHECKLIST_TYPE;
                        break;
                    // Specialisations take their SPECIALISATION_ID, projected from query 2 of the
                    // RESOURCE module, as the module.
                    case CEnumerator.Objects.SPECIALISATION:
                        oDs = new DataSet();
                        ParmValues = new List<string>();
                        ParmValues.Add(iObjectId.ToString());

                        // FilterFields keeps only SPECIALISATION_ID, the one column read below.
                        oDs = oDBMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.RESOURCE, 2, ParmValues), "SPECIALISATION_ID"), false);

                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDs.Tables[0].Rows[0]["SPECIALISATION_ID"].ToString(), out iModuleId);

                            if (iModuleId <= 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 49), "");
                                return oReturnStatus;
                            }
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 49), "");
                            return oReturnStatus;
                        }

                        // The domain is set back to its initial value, so SPECIALISATION metadata
                        // applies with the specialisation id as the module.
                        eDomain = CEnumerator.Objects.SPECIALISATION;
                        break;
                    // Same root lookup for incident response sheets. Its failure message differs
                    // from the others.
                    case CEnumerator.Objects.INCIDENT_RESPONSE_SHEET:
                        oDsParm = new DataSet();
                        CSQLManager.MakeParm(ref oDsParm, "OBJECT",
                                             CEnumerator.DBManager.DataTypes.NUMERIC,
                                             Convert.ToInt32(CEnumerator.Objects.INCIDENT_RESPONSE_SHEET).ToString());
                        CSQLManager.MakeParm(ref oDsParm, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.NUMERIC, "-1");
                        if (oDBMgr.GetFieldValue("GENEALOGY", "GENO_KEY", ref iModuleId, oDsParm) ==
                            CEnumerator.ReturnCode.Success)
                        {
                            iObjectRevNo = 0;
                        }
                        else
                        {
                            // The message argument is a fixed literal, not the object description
                            // used above.
                            parms = new List<string>();
                            parms.Add("Comment Response Sheet");

                            // Message 3 of the COMMON module is filled with the literal name set
                            // just above.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 3, parms), "");
                            return oReturnStatus;
                        }
                        break;
                    // The (int) cast gives the same number as Convert.ToInt32 used in the earlier
                    // cases.
                    case CEnumerator.Objects.QIS:
                        oDsParm = new DataSet();
                        CSQLManager.MakeParm(ref oDsParm, "OBJECT",
                                             CEnumerator.DBManager.DataTypes.NUMERIC,
                                             ((int)CEnumerator.Objects.QIS).ToString());
                        CSQLManager.MakeParm(ref oDsParm, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.NUMERIC, "-1");
                        if (oDBMgr.GetFieldValue("GENEALOGY", "GENO_KEY", ref iModuleId, oDsParm) ==
                            CEnumerator.ReturnCode.Success)
                        {
                            iObjectRevNo = 0;
                        
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 48), "");
                            return oReturnStatus;
                        }
                        break;
                    // Same root lookup for QIS_MINUTES, with the revision forced to 0.
                    case CEnumerator.Objects.QIS_MINUTES:
                        oDsParm = new DataSet();
                        CSQLManager.MakeParm(ref oDsParm, "OBJECT",
                                             CEnumerator.DBManager.DataTypes.NUMERIC,
                                             ((int)CEnumerator.Objects.QIS_MINUTES).ToString());
                        CSQLManager.MakeParm(ref oDsParm, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.NUMERIC, "-1");
                        if (oDBMgr.GetFieldValue("GENEALOGY", "GENO_KEY", ref iModuleId, oDsParm) ==
                            CEnumerator.ReturnCode.Success)
                        {
                            iObjectRevNo = 0;

                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 48), "");
                            return oReturnStatus;
                        }
                        break;
                    // Same root lookup for PURCHASING_CERTIFICATION_CHECKLIST, with the revision
                    // forced to 0.
                    case CEnumerator.Objects.PURCHASING_CERTIFICATION_CHECKLIST:
                        oDsParm = new DataSet();
                        CSQLManager.MakeParm(ref oDsParm, "OBJECT",
                                             CEnumerator.DBManager.DataTypes.NUMERIC,
                                             ((int)CEnumerator.Objects.PURCHASING_CERTIFICATION_CHECKLIST).ToString());
                        CSQLManager.MakeParm(ref oDsParm, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.NUMERIC, "-1");
                        if (oDBMgr.GetFieldValue("GENEALOGY", "GENO_KEY", ref iModuleId, oDsParm) ==
                            CEnumerator.ReturnCode.Success)
                        {
                            iObjectRevNo = 0;

                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 48), "");
                            return oReturnStatus;
                        }
                        break;
                    // Checklist tasks resolve a genealogy key from query 364 of the CHECKLIST
                    // module and accept an override from INPUT_TASK_DETAILS.
                    case CEnumerator.Objects.CHECKLIST_TASK:
                        ParmValues = new List<string>();
                        ParmValues.Add(iObjectId.ToString());
                        // Checklist tasks resolve to CHECKLIST_TEMPLATE metadata. If no row is
                        // found, the domain stays CHECKLIST_TASK with module -1.
                        oDs = oDBMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, 364, ParmValues), "GENO_KEY AS MODULE_ID"), false);
                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDs.Tables[0].Rows[0]["MODULE_ID"].ToString(), out iModuleId);

                            // Same guard as the TASK case. Every table, column and row is checked
                            // before GENO_KEY is read, so a missing table skips the override
                            // instead of throwing.
                            if (oDsInput != null && oDsInput.Tables.Count > 0 && oDsInput.Tables.Contains("INPUT_TASK_DETAILS") && oDsInput.Tables["INPUT_TASK_DETAILS"].Columns.Contains("GENO_KEY") && oDsInput.Tables["INPUT_TASK_DETAILS"].Rows.Count > 0 && oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["GENO_KEY"].ToString().Length > 0)
                            {
                                int.TryParse(oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["GENO_KEY"].ToString(), out iInputModuleId);
                                if (iInputModuleId > 0)
                                    iModuleId = iInputModuleId;
                            }

                            // The revision is forced to 0 only when a row was found. Otherwise the
                            // caller's revision reaches the value query unchanged.
                            iObjectRevNo = 0;
                            eDomain = CEnumerator.Objects.CHECKLIST_TEMPLATE;
                        }
                        break;
                    // Any object type not listed uses its own id as the module at revision 0, with
                    // the object type as the domain.
                    default:
                        iModuleId = iObjectId;
                        iObjectRevNo = 0;
                        break;
                }

                // The metadata lookup is keyed on the resolved domain and module id, not on the
                // raw object type. The returned CHAR_FIELD_CONVERTED and CHAR_FIELD lists drive
                // the value query that follows.
                parms = new List<string>();
                // The metadata query takes three parameters in order: the domain number, the
                // module id, and the custom-field object type derived from the domain.
                parms.Add(((int)eDomain).ToString());
                parms.Add(iModuleId.ToString());
                // GetCustomFieldObjectType maps the domain number to the code that this query
                // expects as its third parameter.
                parms.Add(GetCustomFieldObjectType((int)eDomain).ToString());
                // Clearing oDs here means a failed metadata fetch cannot leave the earlier
                // per-type lookup result in place for the check below.
                oDs = null; // clear the data set
                // Only the first returned row is read, and its CHAR_FIELD_CONVERTED and CHAR_FIELD
                // values are passed on as text.
                oDs = oDBMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.COMMON, 2, parms), "CHAR_FIELD_CONVERTED,CHAR_FIELD"), false);

                // When no field list comes back, oDsMetaData stays null. The method then returns
                // Success with nothing merged.
                if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0 && oDs.Tables[0].Rows[0]["CHAR_FIELD_CONVERTED"].ToString().Trim().Length > 0)
                {
                    // The value query uses the original object type, id and the resolved revision,
                    // together with the two custom-property table names.
                    parms = new List<string>();
                    // The value query uses the caller's object type, not the resolved domain,
                    // together with the object id.
                    parms.Add(((int)eObjectType).ToString());
                    parms.Add(iObjectId.ToString());
                    parms.Add(iObjectRevNo.ToString());
                    // Both field lists go into the SQL template as text, after the revision and
                    // before the two table names.
                    parms.Add(oDs.Tables[0].Rows[0]["CHAR_FIELD_CONVERTED"].ToString());
                    parms.Add(oDs.Tables[0].Rows[0]["CHAR_FIELD"].ToString());
                    parms.Add(sTableNameCP);
                    parms.Add(sTableNameCPB);

                    // Each returned row describes one field, with FIELD_NAME, DATA_TYPE, LOV_TYPE
                    // and a default value in CHAR_VALUE.
                    oDsMetaData = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.COMMON, 51, parms), false);
                }

                // An empty result skips all collection and merging, and the method still ends with
                // Success.
                if (oDsMetaData != null && oDsMetaData.Tables.Count > 0 && oDsMetaData.Tables[0].Rows.Count > 0)
                {
                    // The defaults are rewritten in place in oDsMetaData, so every later Select on
                    // that table sees the converted values.
                    for (int i = 0; i < oDsMetaData.Tables[0].Rows.Count; i++)
                    {
                        // Blank DATA_TYPE or LOV_TYPE text parses to 0. A blank LOV_TYPE therefore
                        // counts as free-typed and qualifies for the time-zone shift.
                        int.TryParse(oDsMetaData.Tables[0].Rows[i]["DATA_TYPE"].ToString(), out iDataType);
                        int.TryParse(oDsMetaData.Tables[0].Rows[i]["LOV_TYPE"].ToString(), out iLovType);

                        // DATETIME values that are typed freely (LOV_TYPE 0) and not blank are
                        // moved from the server's local zone into the client's zone. This step
                        // must run before the compare below, because the input values are compared
                        // against these converted defaults.
                        if (oDsMetaData.Tables[0].Rows[i]["CHAR_VALUE"].ToString().Trim().Length > 0 && iDataType == (int)CEnumerator.MetaDataItemDataType.DATETIME && iLovType == 0)
                        {
                            // The converted value is written back as a string, so the date compare
                            // later parses it again before comparing.
                            oDsMetaData.Tables[0].Rows[i]["CHAR_VALUE"] = CSQLManager.ConvertTimeZone(oDsMetaData.Tables[0].Rows[i]["CHAR_VALUE"].ToString(), TimeZoneInfo.Local, moBaton.clientTimeZone).ToString();
                        }
                    }

                    // Input rows are taken from the table for this object type and filtered by the
                    // resolved domain and the caller's object id. An input set without that table
                    // throws here and reaches the catch as a Failure.
                    oResultsDrMetaData = oDsInput.Tables[sTableNameInput].Select("OBJECT_TYPE = " + (int)eDomain + " AND OBJECT_ID = " + iObjectId);

                    // When no input row matches the domain and object id, nothing is built or
                    // merged, and the status is still Success.
                    if (oResultsDrMetaData != null && oResultsDrMetaData.Length > 0)
                    {
                        // The result is a single row keyed by PROCESS_ID with one string column
                        // per custom field. INPUT_MAIN must hold at least one row, because its
                        // first PROCESS_ID is copied in.
                        oTblCustomProperty = new DataTable(sTableNameInput);
                        // PROCESS_ID is the only typed column. Every custom field column added
                        // later is a string column.
                        oTblCustomProperty.Columns.Add("PROCESS_ID", typeof(int));
                        // The primary key lets Merge match this row to an existing row with the
                        // same PROCESS_ID in a target table keyed the same way.
                        oTblCustomProperty.PrimaryKey = new DataColumn[] { oTblCustomProperty.Columns["PROCESS_ID"] };
                        oDr = oTblCustomProperty.NewRow();
                        // The object read from INPUT_MAIN is stored in an int column, so a missing
                        // INPUT_MAIN table or row, or a value that cannot convert, throws and ends
                        // as Failure.
                        oDr["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                        oTblCustomProperty.Rows.Add(oDr);

                        // Input rows are handled in the order the Select returned them, which sets
                        // the order in which multi-select LOV ids are appended.
                        for (int i = 0; i < oResultsDrMetaData.Length; i++)
                        {
                            // A field seen for the first time creates its column. It is added only
                            // when the field exists in the metadata, so input fields not in the
                            // metadata are dropped.
                            if (!oTblCustomProperty.Columns.Contains(oResultsDrMetaData[i]["CHAR_FIELD"].ToString()))
                            {
                                // The metadata is matched by FIELD_NAME against the input
                                // CHAR_FIELD, and only the first match is used.
                                oResults = oDsMetaData.Tables[0].Select(" FIELD_NAME = '" + oResultsDrMetaData[i]["CHAR_FIELD"].ToString() + "'");

                                if (oResults != null && oResults.Length > 0)
                                {
                                    // The column name is the input's CHAR_FIELD, which the second
                                    // pass later matches against FIELD_NAME in the metadata.
                                    oTblCustomProperty.Columns.Add(oResultsDrMetaData[i]["CHAR_FIELD"].ToString(), typeof(string));

                                    // For an LOV field with a LOV_ID, the id is stored instead of
                                    // the display text. In all other cases CHAR_VALUE is stored.
                                    if (oResults[0]["LOV_TYPE"].Equals((int)CEnumerator.MetaDataItemLovType.LOV) && oResultsDrMetaData[i]["LOV_ID"] != DBNull.Value && oResultsDrMetaData[i]["LOV_ID"].ToString().Length > 0)
                                        oTblCustomProperty.Rows[0][oResultsDrMetaData[i]["CHAR_FIELD"].ToString()] = oResultsDrMetaData[i]["LOV_ID"].ToString();
                                    else
                                        oTblCustomProperty.Rows[0][oResultsDrMetaData[i]["CHAR_FIELD"].ToString()] = oResultsDrMetaData[i]["CHAR_VALUE"].ToString();
                                }
                            }
                            else
                            {
                                // The field appears again in the input, which happens for
                                // multi-select LOVs. LOV ids are appended comma-separated, while a
                                // repeated non-LOV field overwrites with the last value.
                                oResults = oDsMetaData.Tables[0].Select(" FIELD_NAME = '" + oResultsDrMetaData[i]["CHAR_FIELD"].ToString() + "'");

                                if (oResults != null && oResults.Length > 0)
                                {
                                    if (oResults[0]["LOV_TYPE"].Equals((int)CEnumerator.MetaDataItemLovType.LOV) && oResultsDrMetaData[i]["LOV_ID"] != DBNull.Value && oResultsDrMetaData[i]["LOV_ID"].ToString().Length > 0)
                                    {
                                        // For example, a cell holding "4" plus a new LOV_ID "7"
                                        // becomes "4,7". An empty cell takes "7" alone, so no
                                        // leading comma appears.
                                        if (oTblCustomProperty.Rows[0][oResultsDrMetaData[i]["CHAR_FIELD"].ToString()].ToString().Length > 0)
                                            oTblCustomProperty.Rows[0][oResultsDrMetaData[i]["CHAR_FIELD"].ToString()] = oTblCustomProperty.Rows[0][oResultsDrMetaData[i]["CHAR_FIELD"].ToString()] + "," + oResultsDrMetaData[i]["LOV_ID"].ToString();
                                        else
                                            oTblCustomProperty.Rows[0][oResultsDrMetaData[i]["CHAR_FIELD"].ToString()] = oResultsDrMetaData[i]["LOV_ID"].ToString();
                                    }
                                    else
                                        oTblCustomProperty.Rows[0][oResultsDrMetaData[i]["CHAR_FIELD"].ToString()] = oResultsDrMetaData[i]["CHAR_VALUE"].ToString();
                                }
                            }

                            // Reset before the next input row so no match from an earlier row
                            // carries over.
                            oResults = null;
                        }

                        // Cleared so the second pass can reuse the variable for its metadata
                        // matches.
                        oResultsDrMetaData = null;

                        // Second pass: clear every collected value that equals the metadata
                        // default to DBNull, so the merged row keeps only the fields that differ.
                        // PROCESS_ID finds no metadata row by FIELD_NAME and so is never cleared.
                        for (int i = 0; i < oTblCustomProperty.Columns.Count; i++)
                        {
                            // One metadata lookup per column gives the field's LOV_TYPE, DATA_TYPE
                            // and default for the compare.
                            oResultsDrMetaData = oDsMetaData.Tables[0].Select(" FIELD_NAME = '" + oTblCustomProperty.Columns[i].ColumnName + "'");

                            // Columns with no metadata row, PROCESS_ID among them, skip both the
                            // sort and the compare.
                            if (oResultsDrMetaData != null && oResultsDrMetaData.Length > 0)
                            {
                                // Multi-value LOV ids are sorted as strings before the compare, so
                                // the same set entered in any order gives the same text. The sort
                                // is by character, not by number, for example "12,3" becomes
                                // "12,3" and "3,12" also becomes "12,3".
                                if (oResultsDrMetaData[0]["LOV_TYPE"].Equals((int)CEnumerator.MetaDataItemLovType.LOV) && oTblCustomProperty.Rows[0][oTblCustomProperty.Columns[i].ColumnName] != DBNull.Value && (oTblCustomProperty.Rows[0][oTblCustomProperty.Columns[i].ColumnName].ToString().Contains(",")))
                                    oTblCustomProperty.Rows[0][oTblCustomProperty.Columns[i].ColumnName] = string.Join(",", oTblCustomProperty.Rows[0][oTblCustomProperty.Columns[i].ColumnName].ToString().Split(',').OrderBy(x => x).ToArray());

                                // Dates compare only to the minute, in the format dd-MM-yyyy
                                // HH:mm, so seconds never make a value differ. A value that fails
                                // to parse becomes DateTime.MinValue, and two unparseable values
                                // therefore count as equal and are cleared.
                                if (oResultsDrMetaData[0]["DATA_TYPE"].Equals((int)CEnumerator.MetaDataItemDataType.DATETIME))
                                {
                                    // TryParse leaves a variable at DateTime.MinValue when its
                                    // text does not parse.
                                    DateTime dDate;
                                    DateTime dMetaDataDate;

                                    // Parsing follows the current culture's date rules, for both
                                    // the input value and the converted default.
                                    DateTime.TryParse(oTblCustomProperty.Rows[0][oTblCustomProperty.Columns[i].ColumnName].ToString(), out dDate);
                                    DateTime.TryParse(oResultsDrMetaData[0]["CHAR_VALUE"].ToString(), out dMetaDataDate);

                                    // For example, times 10:15:40 and 10:15:05 on the same day
                                    // format to the same minute and count as equal, so the value
                                    // is cleared.
                                    if (dDate.ToString("dd-MM-yyyy HH:mm") == dMetaDataDate.ToString("dd-MM-yyyy HH:mm"))
                                        oTblCustomProperty.Rows[0][oTblCustomProperty.Columns[i].ColumnName] = DBNull.Value;
                                }
                                else if (oResultsDrMetaData[0]["DATA_TYPE"].Equals((int)CEnumerator.MetaDataItemDataType.NUMBER))
                                {
                                    // Numbers compare as decimals, so "5", "5.0" and "05" all
                                    // equal a default of 5. Text that fails to parse becomes 0 and
                                    // so matches a default of 0 or an unparseable default.
                                    decimal dMDResult, dsNewResult;

                                    // An empty input cell parses to 0 here, so it is cleared when
                                    // the default is 0.
                                    decimal.TryParse(oTblCustomProperty.Rows[0][oTblCustomProperty.Columns[i].ColumnName].ToString(), out dsNewResult);
                                    decimal.TryParse(oResultsDrMetaData[0]["CHAR_VALUE"].ToString(), out dMDResult);

                                    // decimal equality ignores trailing zeros, so 5 and 5.00
                                    // compare equal.
                                    if (dsNewResult == dMDResult)
                                        oTblCustomProperty.Rows[0][oTblCustomProperty.Columns[i].ColumnName] = DBNull.Value;

                                }
                                else
                                {
                                    // Any other data type is an exact, case-sensitive string
                                    // compare with no trimming.
                                    if (oTblCustomProperty.Rows[0][oTblCustomProperty.Columns[i].ColumnName].ToString() == oResultsDrMetaData[0]["CHAR_VALUE"].ToString())
                                        oTblCustomProperty.Rows[0][oTblCustomProperty.Columns[i].ColumnName] = DBNull.Value;
                                }
                            }
                        }

                        // The result is merged into the first table of the caller's data set by
                        // PROCESS_ID. If that data set is null or has no tables, nothing is
                        // returned, yet the status is still Success.
                        if (oDsCustomPropertyMetadataSecurity != null && oDsCustomPropertyMetadataSecurity.Tables.Count > 0)
                            oDsCustomPropertyMetadataSecurity.Tables[0].Merge(oTblCustomProperty);
                    }
                }

                // This point is reached even when no metadata, no matching input row, or no target
                // table was found, so Success does not mean that anything was merged.
                oReturnStatus = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // Any exception from the lookups, the conversions or the merge lands here and
                // gives Failure.
                oReturnStatus = CEnumerator.ReturnCode.Failure;
                parms = new List<string>();
                parms.Add(ex.Message);

                // The message carries only the exception text as its parameter.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 1, parms), "");
            }
            finally
            {
                // Runs after the early returns as well as after the catch, so every Start trigger
                // gets its End.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                // Local references are dropped after the End trigger has been logged.
                oDiag = null;
                oDBMgr = null;
                oDs = null;
                oDsMetaData = null;
                parms = null;
                ParmValues = null;
                parms = null;
                oDsParm = null;
                oDr = null;
                oTblCustomProperty = null;
                oResults = null;
                oResultsDrMetaData = null;
            }

            // Only reached after the try or catch block completes. The early returns inside the
            // switch have already returned Failure.
            return oReturnStatus;
        }
    }
}
