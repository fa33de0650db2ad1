/*
 * Holds workflow business logic that reads a user's sent items, checks that a routed object's
 * mandatory custom properties have values, lists routing details for a set of objects, and builds
 * and checks the input table for bulk routing messages. Each method starts a diagnostics trace
 * bound to the shared moBaton and ends it in a finally block. Each method also adds user-facing
 * messages to moBaton.Messages and returns a ReturnCode that starts as Failed. Every method except
 * the schema builder catches exceptions and turns them into messages instead of throwing. SQL text
 * is fetched from CSQLManager by module and number, filled from a list of string parameters,
 * narrowed with FilterFields and run through CDBManager.GetData. GetSchemaRoutingMessagesBulk
 * builds the INPUT_MAIN layout that ValidateDataRoutingMessagesBulk later checks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_FileManager;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_SQLBank;
using System.Data.SqlClient;

namespace PelvaNix
{
    public partial class CWorkflow
    {
        /// <summary>
        /// Reads the sent items for a login by running Bizlogic query 66 twice: once with the
        /// requested columns, optionally capped with TOP, and once as COUNT(1) TOTAL_COUNT. The
        /// count lets a caller show a total next to a limited page. Returns Success when GetData
        /// gives back at least one table.
        /// </summary>
        public CEnumerator.ReturnCode GetSentItems(string sLoginName, int iRowCount, string sFieldList, ref DataSet oDsWorkspace)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDb = null;
            CEnumerator.ReturnCode eFnRetCode = CEnumerator.ReturnCode.Failed;
            List<string> oParameterList = null;
            List<string> oCommands = null;
            List<string> roColumnList = null;
            string sTopRowClause = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis();

                // A null or empty login is rejected with Bizlogic message 2 before any SQL is
                // built, and oDsWorkspace is left as the caller passed it.
                if (sLoginName == null || string.IsNullOrEmpty(sLoginName) || sLoginName.Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Bizlogic, 2));
                    return eFnRetCode;
                }

                // A zero or negative row count means no cap. For example, iRowCount 50 and
                // sFieldList "A, B" give the select list "TOP 50 A, B".
                if (iRowCount > 0)
                {
                    sTopRowClause = "TOP " + iRowCount + " ";
                }
                sFieldList = sTopRowClause + sFieldList;
                roColumnList = new List<string> ();
                roColumnList.Add(sLoginName);
                oCommands = new List<string>();
                oCommands.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Bizlogic, 66, roColumnList), sFieldList));
                // The count statement gets a fresh parameter list holding the same login, so both
                // statements filter the same rows. Its field list has no TOP, so the total is not
                // limited by the page size.
                roColumnList = new List<string>();
                roColumnList.Add(sLoginName);
                oCommands.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Bizlogic, 66, roColumnList), "COUNT(1) TOTAL_COUNT"));

                oDb = new CDBManager(ref moBaton);

                oDsWorkspace = new DataSet();

                // Both statements are passed to GetData together, with the rows query first and
                // the count query second.
                oDsWorkspace = oDb.GetData(oCommands);

                // Success only needs at least one returned table, so a first table with no rows
                // still counts as Success.
                if ((oDsWorkspace != null) && (oDsWorkspace.Tables.Count > 0))
                {
                    eFnRetCode = CEnumerator.ReturnCode.Success;
                }

            }
            catch (Exception e)
            {

                // The exception text is wrapped into Bizlogic message 1, and the method falls
                // through to return Failed.
                oParameterList = new List<string>();
                oParameterList.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Bizlogic, 1, oParameterList));

            }

            finally
            {
                // Runs on every exit path, including the early return for an empty login, so each
                // start trace gets its end trace.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndTrace);
                oDiag = null;
                oDb = null;
                oCommands = null;
                oParameterList = null;
                roColumnList = null;
            }

            return eFnRetCode;
        }

        /// <summary>
        /// Checks that every mandatory custom property of the object on a route has a value before
        /// routing goes on. Query 67 turns the route id into an object id and type. Documents, WBS
        /// tasks and parts then have their number read for reporting, and
        /// GetWFMandatoryCustomPropertyDetails supplies the field definitions (two tables) and the
        /// row of stored values. The first mandatory field found empty adds a failure row to
        /// PROCESS_DETAILS in oDsInput and returns Failed with MailBizlogic message 84.
        /// iDestinationStageId is only passed through to the lookup.
        /// </summary>
        public CEnumerator.ReturnCode ValidateCustomProperties(int iRoutingId, ref DataSet oDsInput, int iDestinationStageId = 0)

        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDb = null;
            CEnumerator.ReturnCode eFnRetCode = CEnumerator.ReturnCode.Failed;
            CEnumerator.Objects eObjectType = CEnumerator.Objects.None;
            CTools oTools = new CTools(ref moBaton);

            //Define Variables            
            List<string> oParameterList = null;
            List<string> oCommands = null;
            List<string> roColumnList = null;
            DataSet oDsRoutingDetails = null;
            DataSet oDsMandatoryFields = null;
            DataSet oDsObjectDetails = null;
            DataSet oDsWorkFlowMandatoryField = null;
            DataTable oDtProcessDetails = null;
            string sFieldName = string.Empty;
            string sObjectNumber = string.Empty;
            Boolean blnFlag = true;
            Boolean blnMandatory = true;
            int iProcessId = -1;
            int iObjectId = -1;

            try
            {
                oDiag.WrenchDiagnosis();
                // A zero or negative routing id is rejected before any database access.
                if (iRoutingId <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Bizlogic, 2));
                    blnFlag = false;
                    return eFnRetCode;
                }

                roColumnList = new List<string>();
                roColumnList.Add(iRoutingId.ToString());

                oCommands = new List<string>();
                oCommands.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Bizlogic, 67, roColumnList), "OBJECT_ID, OBJECT_TYPE"));

                oDb = new CDBManager(ref moBaton);
                oDsRoutingDetails = new DataSet();

                oDsRoutingDetails = oDb.GetData(oCommands);

                // A route id with no matching row is handled like a missing result and fails with
                // Bizlogic message 2.
                if (oDsRoutingDetails == null || oDsRoutingDetails.Tables.Count == 0 || oDsRoutingDetails.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Bizlogic, 2));
                    blnFlag = false;
                    return eFnRetCode;
                }

                // oDsInput must have a first table with a row and a PROCESS_ID column, otherwise
                // the indexer throws and the catch returns Failed. If the value does not parse,
                // TryParse sets iProcessId to 0, not -1.
                int.TryParse(oDsInput.Tables[0].Rows[0]["PROCESS_ID"].ToString(), out iProcessId);
                // The route stores the object type as a code, which GetObjectTypeId converts to
                // the enum used by the switch below.
                eObjectType = (CEnumerator.Objects)CSQLManager.GetObjectTypeId(oDsRoutingDetails.Tables[0].Rows[0]["OBJECT_TYPE"].ToString());
                int.TryParse(oDsRoutingDetails.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out iObjectId);

                // Documents, WBS tasks and parts look up a number for the failure row. CR, DCN and
                // PartStatus are validated with an empty number. Any other type skips validation
                // and returns Success at once.
                switch (eObjectType)
                {
                    case CEnumerator.Objects.Document:

                        roColumnList = new List<string>();
                        roColumnList.Add(iObjectId.ToString());

                        // If the document row is missing, sObjectNumber stays empty and validation
                        // still goes on.
                        oDsObjectDetails = oDb.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Document, 1, roColumnList), "DOC_NO, GENO_KEY, INT_REV_NO"));
                        if (oDsObjectDetails != null && oDsObjectDetails.Tables.Count > 0 && oDsObjectDetails.Tables[0].Rows.Count > 0)
                        {
                            sObjectNumber = Convert.ToString(oDsObjectDetails.Tables[0].Rows[0]["DOC_NO"]);
                        }
                        break;

                    case CEnumerator.Objects.WBS:
                        roColumnList = new List<string>();
                        roColumnList.Add(iObjectId.ToString());

                        // WBS objects are reported by TASK_NAME instead of a number column.
                        oDsObjectDetails = oDb.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WBS, 4, roColumnList), "TASK_NAME, GENO_KEY, TASK_REVNO"));
                        if (oDsObjectDetails != null && oDsObjectDetails.Tables.Count > 0 && oDsObjectDetails.Tables[0].Rows.Count > 0)
                        {
                            sObjectNumber = Convert.ToString(oDsObjectDetails.Tables[0].Rows[0]["TASK_NAME"]);
                        }
                        break;

                    case CEnumerator.Objects.Part:

                        roColumnList = new List<string>();
                        roColumnList.Add(iObjectId.ToString());

                        oDsObjectDetails = oDb.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Part, 2, roColumnList), "PART_NO, GENO_KEY, INT_REV_NO"));
                        if (oDsObjectDetails != null && oDsObjectDetails.Tables.Count > 0 && oDsObjectDetails.Tables[0].Rows.Count > 0)
                        {
                            sObjectNumber = Convert.ToString(oDsObjectDetails.Tables[0].Rows[0]["PART_NO"]);
                        }
                        break;

                    case CEnumerator.Objects.CR:
                    case CEnumerator.Objects.DCN:
                    case CEnumerator.Objects.PartStatus:
                        break;

                    default:
                        blnFlag = true;
                        eFnRetCode = CEnumerator.ReturnCode.Success;
                        return eFnRetCode;
                }

               
                // A Failed lookup returns Failed without adding a message here, so any explanation
                // comes from the called method.
                if (GetWFMandatoryCustomPropertyDetails(iRoutingId, ref oDsMandatoryFields, ref oDsWorkFlowMandatoryField,iDestinationStageId) == CEnumerator.ReturnCode.Failed)
                {
                    blnFlag = false;
                    eFnRetCode = CEnumerator.ReturnCode.Failed;
                    return eFnRetCode;
                }

                // Validation runs only when the definitions have at least two tables, either of
                // them has rows, and the values set has a table. Otherwise nothing is treated as
                // mandatory and the method returns Success.
                if (oDsMandatoryFields != null && oDsMandatoryFields.Tables.Count > 1 && (oDsMandatoryFields.Tables[0].Rows.Count > 0 || oDsMandatoryFields.Tables[1].Rows.Count > 0))
                {
                    if (oDsWorkFlowMandatoryField != null && oDsWorkFlowMandatoryField.Tables.Count > 0)
                    {
                        // Tables[0] and Tables[1] are checked by the same loop. The second loop
                        // runs only if the first found nothing missing, so a call writes at most
                        // one failure row.
                        for (int i = 0; i < oDsMandatoryFields.Tables[0].Rows.Count; i++)
                        {
                            // IS_MANDATORY is compared as the text "1". Any other value, including
                            // DBNull (which gives an empty string), makes the field optional.
                            if (oDsMandatoryFields.Tables[0].Rows[i]["IS_MANDATORY"].ToString() == "1")
                            {
                                sFieldName = oDsMandatoryFields.Tables[0].Rows[i]["FIELD_NAME"].ToString();
                                // FIELD_NAME names a column in the values row. An empty values
                                // table makes every mandatory field count as missing, and a DBNull
                                // value counts as missing too. For example, FIELD_NAME "CP_A" with
                                // IS_MANDATORY "1" and a DBNull in CP_A fails. A FIELD_NAME with
                                // no matching column throws, which the catch turns into Bizlogic
                                // message 1.
                                if (oDsWorkFlowMandatoryField.Tables[0].Rows.Count == 0 || oDsWorkFlowMandatoryField.Tables[0].Rows[0][sFieldName].ToString() == string.Empty)
                                {
                                    // PROCESS_DETAILS is created on the caller's dataset only when
                                    // absent, so rows added by earlier steps are kept and this row
                                    // is appended.
                                    if (!oDsInput.Tables.Contains("PROCESS_DETAILS"))
                                    {
                                        oDtProcessDetails = null;
                                        oDtProcessDetails = new DataTable();

                                        oDtProcessDetails = oTools.CreateTableProcessDetails();
                                        oDsInput.Tables.Add(oDtProcessDetails);
                                    }
                                // The failure row records the process, object type, id and number,
                                // a Critical error type, and the text and error code of
                                // MailBizlogic message 84.
                                oTools.FillProcessDetails((DataTable)oDsInput.Tables["PROCESS_DETAILS"], iProcessId, "Validate Custom Properties", eObjectType, iObjectId, sObjectNumber, CEnumerator.ReturnCode.Failed, CMsgManager.GetMessage(CEnumerator.Modules.MailBizlogic, 84), CMsgManager.GetErrorCode(CEnumerator.Modules.MailBizlogic, 84), CEnumerator.ErrorType.Critical);
                                    blnFlag = false;
                                    // Stops at the first missing field, so only one failure row is
                                    // added for this table.
                                    break;
                                }
                            }
                            sFieldName = string.Empty;
                        }

                        if (blnFlag)
                        {
                            // Same check for the second definitions table. The values row and
                            // failure handling are shared with the first loop.
                            for (int j = 0; j < oDsMandatoryFields.Tables[1].Rows.Count; j++)
                            {
                                if (oDsMandatoryFields.Tables[1].Rows[j]["IS_MANDATORY"].ToString() == "1")
                                {
                                    sFieldName = oDsMandatoryFields.Tables[1].Rows[j]["FIELD_NAME"].ToString();
                                    if (oDsWorkFlowMandatoryField.Tables[0].Rows.Count == 0 || oDsWorkFlowMandatoryField.Tables[0].Rows[0][sFieldName].ToString() == string.Empty)
                                    {
                                        if (!oDsInput.Tables.Contains("PROCESS_DETAILS"))
                                        {
                                            oDtProcessDetails = null;
                                            oDtProcessDetails = new DataTable();

                                            oDtProcessDetails = oTools.CreateTableProcessDetails();
                                            oDsInput.Tables.Add(oDtProcessDetails);
                                        }
                                        oTools.FillProcessDetails((DataTable)oDsInput.Tables["PROCESS_DETAILS"], iProcessId, "Validate Custom Properties", eObjectType, iObjectId, sObjectNumber, CEnumerator.ReturnCode.Failed, CMsgManager.GetMessage(CEnumerator.Modules.MailBizlogic, 84), CMsgManager.GetErrorCode(CEnumerator.Modules.MailBizlogic, 84), CEnumerator.ErrorType.Critical);
                                        blnFlag = false;
                                        break;
                                    }
                                }
                                sFieldName = string.Empty;
                            }
                        }
                    }
                }

                if (blnMandatory)
                {
                    eFnRetCode = CEnumerator.ReturnCode.Success;
                }

                // Success is set first and replaced here when a field was missing. Message 84 then
                // also goes to moBaton.Messages, alongside the PROCESS_DETAILS row.
                if (!blnFlag)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MailBizlogic, 84));
                    eFnRetCode = CEnumerator.ReturnCode.Failed;
                    return eFnRetCode;
                }
            }
            catch (Exception e)
            {

                // The exception text is wrapped into Bizlogic message 1, and the method returns
                // the current code, which is Failed unless Success was already set.
                oParameterList = new List<string>();
                oParameterList.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Bizlogic, 1, oParameterList));

            }

            finally
            {
                // Runs after every return above, including the early exits, so the trace is always
                // closed.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndTrace);
                oDiag = null;
                oDb = null;
                oCommands = null;
                roColumnList = null;
                oParameterList = null;
                oDsRoutingDetails = null;
                oDsObjectDetails = null;
                oDsMandatoryFields = null;
                oDsWorkFlowMandatoryField = null;
                sFieldName = string.Empty;
                oTools = null;
                oDtProcessDetails = null;
            }

            return eFnRetCode;
        }
        /// <summary>
        /// Runs Bizlogic query 69 for a list of object ids of one type. Its parameters must be
        /// added in this order: type code, comma-joined ids, object table, id column, number
        /// column, status column, then an organization value. The caller's filter is appended as a
        /// WHERE clause. Gives back a copy of the result on success, and Bizlogic message 134 when
        /// no rows match.
        /// </summary>
        public CEnumerator.ReturnCode GetObjectWiseRoutingDetails(CEnumerator.Objects eObjectType, List<int> iObjectId, string sFilterCondition, ref DataSet roDsRoutingDetails)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eFnReturnCode = CEnumerator.ReturnCode.Failed;
            DataSet oDsRoutingDetails = null;
            List<string> oCommands = null;
            string sObjectIdList = string.Empty;
            string sParameter = string.Empty;
            string sAllColumn = string.Empty;
            string sObjectTable = string.Empty;
            string sObjectIdColumn = string.Empty;
            string sNumberColumn = string.Empty;
            string sStatusColumn = string.Empty;
            string sMyOrigin = string.Empty;
            string sOrganization = string.Empty;
            string sProcessGroupFilterClause = string.Empty;
            int iContactId = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartTrace);

                // An empty id list fails with Bizlogic message 2, and a null list throws and is
                // caught.
                if (iObjectId.Count > 0)
                {
                    oCommands = new List<string>();
                    oCommands.Add(CSQLManager.GetObjectTypeCode(eObjectType, CEnumerator.Modules.Bizlogic));

                    // For example, ids 12, 40 and 7 give "12,40,7". TrimStart removes only leading
                    // commas.
                    sObjectIdList = String.Join(",", iObjectId);
                    oCommands.Add(sObjectIdList.TrimStart(',').ToString());

                    // Maps the object type to its table and its id, number and status columns.
                    // PartStatus uses the same part table and columns as Part. A type not listed
                    // leaves all four as empty strings.
                    switch (eObjectType)
                    {
                        case CEnumerator.Objects.Document:
                            sObjectTable = "DOC_INFO";
                            sNumberColumn = "DOC_NO";
                            sObjectIdColumn = "IDOC_ID";
                            sStatusColumn = "DOC_STATUS";

                            break;

                        case CEnumerator.Objects.WBS:
                            sObjectTable = "WBS_DETAILS";
                            sNumberColumn = "TASK_NAME";
                            sObjectIdColumn = "TASK_ID";
                            sStatusColumn = "STATUS";

                            break;

                        case CEnumerator.Objects.Part:
                            sNumberColumn = "PART_NO";
                            sObjectTable = "PART_MASTER";
                            sObjectIdColumn = "PART_ID";
                            sStatusColumn = "PART_STATUS";

                            break;

                        case CEnumerator.Objects.CR:
                            sObjectTable = "CR_MST";
                            sNumberColumn = "CR_REF_NO";
                            sObjectIdColumn = "CR_ID";
                            sStatusColumn = "STATUS";

                            break;

                        case CEnumerator.Objects.DCN:
                            sObjectTable = "DCN_MST";
                            sNumberColumn = "DCN_REF_NO";
                            sObjectIdColumn = "DCN_ID";
                            sStatusColumn = "STATUS";

                            break;

                        case CEnumerator.Objects.PartStatus:
                            sObjectTable = "PART_MASTER";
                            sNumberColumn = "PART_NO";
                            sObjectIdColumn = "PART_ID";
                            sStatusColumn = "PART_STATUS";
                            break;
                    }

                   

                    CUtility oUtility = new CUtility(ref moBaton);
                    // Fills iContactId, sMyOrigin and sOrganization for the current login. Only
                    // iContactId and sOrganization are used below.
                    oUtility.GetUserOrigin(moBaton.msLoginName, ref iContactId, ref sMyOrigin, ref sOrganization);

                    oCommands.Add(sObjectTable);
                    oCommands.Add(sObjectIdColumn);
                    oCommands.Add(sNumberColumn);
                    oCommands.Add(sStatusColumn);

                    // When iContactId equals the Employee value, the organization parameter is an
                    // empty string. Otherwise it is the user's organization.
                    if (iContactId == (int)CEnumerator.ContactType.Employee)
                    {
                        oCommands.Add("");
                    }
                    else
                    {
                        oCommands.Add(sOrganization);
                    }
                    
                    sAllColumn = "*";

                    // A filter is prefixed with WHERE only when it has non-blank text. A null
                    // filter adds nothing when concatenated, and a blank filter is appended as it
                    // stands. For example, "STATUS = 1" becomes " WHERE STATUS = 1", placed after
                    // the query text and a space.
                    if (sFilterCondition != null && !string.IsNullOrEmpty(sFilterCondition) && sFilterCondition.Trim().Length > 0)
                    {
                        sFilterCondition = " WHERE " + sFilterCondition;
                    }

                    CDBManager oDbManager = new CDBManager(ref moBaton);
                    oDsRoutingDetails = new DataSet();

                    // The select list "*" keeps every column the query returns.
                    oDsRoutingDetails = oDbManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Bizlogic, 69, oCommands), sAllColumn) + " " + sFilterCondition);

                    if (oDsRoutingDetails != null && oDsRoutingDetails.Tables.Count > 0 && oDsRoutingDetails.Tables[0].Rows.Count > 0)
                    {
                        // Copy gives the caller its own DataSet with schema and rows, separate
                        // from the local set cleared in finally. On failure roDsRoutingDetails is
                        // left unchanged.
                        roDsRoutingDetails = oDsRoutingDetails.Copy();
                        eFnReturnCode = CEnumerator.ReturnCode.Success;
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Bizlogic, 134));
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Bizlogic, 2));
                }

            }
            catch (Exception e)
            {

                // Unlike the other methods, the raw exception text is added without being wrapped
                // in a message template.
                moBaton.Messages.Add(e.Message);

            }

            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndTrace);
                oDiag = null;
                oDsRoutingDetails = null;
                oCommands = null;
            }

            return eFnReturnCode;
        }
        /// <summary>
        /// Builds an empty input DataSet for bulk routing messages: table INPUT_MAIN with five Int
        /// columns and PROCESS_ID as the primary key. It has no catch, so an exception goes to the
        /// caller after the end trace runs.
        /// </summary>
        public DataSet GetSchemaRoutingMessagesBulk()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDsInput = new DataSet();
            DataTable oDtbl;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartTrace);

                CTools oTool = new CTools(ref moBaton);

                oDtbl = new DataTable();
                oDtbl.TableName = "INPUT_MAIN";

                oTool.AddInputDataColumn(ref oDtbl, "PROCESS_ID",
                  CEnumerator.DBManager.DataTypes.Int, true, true, null, null, null);
                oTool.AddInputDataColumn(ref oDtbl, "OBJECT_ID",
                  CEnumerator.DBManager.DataTypes.Int, true, false, null, null, null);
                oTool.AddInputDataColumn(ref oDtbl, "OBJECT_TYPE",
                  CEnumerator.DBManager.DataTypes.Int, true, false, null, null, null);
                oTool.AddInputDataColumn(ref oDtbl, "OPERATION",
                  CEnumerator.DBManager.DataTypes.Int, true, false, null, null, null);
                oTool.AddInputDataColumn(ref oDtbl, "ROUTING_ID",
                  CEnumerator.DBManager.DataTypes.Int, true, false, null, null, null);

                oDsInput.Tables.Add(oDtbl);
                // With PROCESS_ID as the primary key, adding a second row with the same PROCESS_ID
                // makes the DataTable raise a constraint error.
                oDsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndTrace);
                oDtbl = null;
                oDiag = null;
            }

            return oDsInput;
        }

        /// <summary>
        /// Checks a caller-filled dataset against the INPUT_MAIN layout built by
        /// GetSchemaRoutingMessagesBulk. Messages gathered in roCMessages are moved to moBaton in
        /// finally, so they are reported on every path, including one that throws after some were
        /// gathered.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataRoutingMessagesBulk(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eFnReturnCode = CEnumerator.ReturnCode.Failed;
            string sTableNameMain = string.Empty;
            string sColumnListMain = string.Empty;
            string sExceptionColumnListMain = string.Empty;
            List<CMessage> roCMessages = null;
            List<string> oParameterList = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartTrace);

                if (oDsInput != null)
                {
                    roCMessages = new List<CMessage>();
                    // A dataset with no tables fails with Common message 36 before any column
                    // checks.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 36));
                        return eFnReturnCode;
                    }

                    CTools oTool = new CTools(ref moBaton);

                    sTableNameMain = "INPUT_MAIN";
                    // The column list includes ROUTING_ID, while the exception list below leaves
                    // it out. Both strings must keep the exact column names used in INPUT_MAIN.
                    sColumnListMain = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,OPERATION,ROUTING_ID";
                    sExceptionColumnListMain = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,OPERATION"; // If any new input parameter is added to common workflow part then add that column to this list as well

                    // Success depends only on ValidateInputDataTable's result, and its messages
                    // come back through roCMessages.
                    if (oTool.ValidateInputDataTable(CEnumerator.Modules.RoutingMsgBizlogic, ref roCMessages, ref oDsInput, sTableNameMain, sColumnListMain, sExceptionColumnListMain, null))
                    {
                        eFnReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    // A null dataset fails with RoutingMsgBizlogic message 2.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RoutingMsgBizlogic, 2));
                }
            }
            catch (Exception e)
            {
                // The exception text is wrapped into RoutingMsgBizlogic message 1, and the method
                // returns Failed.
                oParameterList = new List<string>();
                oParameterList.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RoutingMsgBizlogic, 1, oParameterList));
            }
            finally
            {
                // Runs after the early return and after exceptions too, so messages collected
                // before a failure still reach moBaton.
                if(roCMessages != null && roCMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(roCMessages);
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndTrace);
                oDiag = null;
                roCMessages = null;
                sColumnListMain = null;
                oParameterList = null;
            }

            return eFnReturnCode;
        }
    }
}
