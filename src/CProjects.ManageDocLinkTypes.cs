/*
 * Builds input-schema DataSets and runs the save logic for two order-level settings: document link
 * types with their cross-reference flags, and group-wise transmittal types. Each Manage method
 * first runs its validator, which records problems in moBaton.Messages and returns Failure. The
 * method then turns input rows into SQL statements, fetched by key from CSQLManager.GetSQL with
 * positional parameters, and sends the whole list in one ExecuteSQL call. The first INPUT_MAIN row
 * carries ORDER_ID, and each detail-table row yields one statement. The Manage and validation
 * methods report errors as client popup messages on moBaton instead of throwing.
 */
#region --- USING DIRECTIVES ---------------------------------------------------
using System;
using System.Web;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using static Wrench_Shared.CEnumerator;
using Newtonsoft.Json;
#endregion

namespace PelvaNix
{
    public partial class CProjects
    {
        #region Group Wise Transmittal Type

        /// <summary>
        /// Fill schema for sSetGroupWiseTransmittalType method
        /// </summary>
        /// <returns></returns>
        public System.Data.DataSet GetSchemaManageGroupWiseSubmittalTypeForProject()
        {
            // The DiagnoseFunction trace is matched by the ExitFunction call in finally, so the
            // exit is traced even if building the schema throws. There is no catch block, so such
            // an exception still reaches the caller.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            System.Data.DataSet oDsOutput = null;
            System.Data.DataTable dtEntity = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnoseFunction);

                CTools oTools = new CTools(ref moBaton);

                oDsOutput = new System.Data.DataSet();

                #region INPUT_MAIN

                // This schema names its tables INPUT_SUBMITTAL_TYPE_CODE_*, with a
                // SUBMITTAL_TYPE_CODE column, which are the tables
                // ManageGroupWiseSubmittalTypeForProject reads.
                dtEntity = new System.Data.DataTable();
                dtEntity.TableName = "INPUT_MAIN";

                //Add Column
                oTools.AddInputDataColumn(ref dtEntity, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer);
                // INPUT_MAIN is the header table here: only PROCESS_ID and ORDER_ID are defined,
                // with no XREF_ENABLED column as in the link-type schema below.
                oTools.AddInputDataColumn(ref dtEntity, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer);

                oDsOutput.Tables.Add(dtEntity);
                #endregion

                #region INPUT_SUBMITTAL_TYPE_CODE_ADD

                // The ADD and REMOVE tables get identical columns, so the same row shape serves
                // both.
                dtEntity = new System.Data.DataTable();
                dtEntity.TableName = "INPUT_SUBMITTAL_TYPE_CODE_ADD";

                //Add Column
                oTools.AddInputDataColumn(ref dtEntity, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref dtEntity, "SUBMITTAL_TYPE_CODE", CEnumerator.DBManager.DataTypes.Text);
                oTools.AddInputDataColumn(ref dtEntity, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Integer);

                oDsOutput.Tables.Add(dtEntity);
                #endregion

                #region INPUT_SUBMITTAL_TYPE_CODE_REMOVE
                dtEntity = new System.Data.DataTable();
                dtEntity.TableName = "INPUT_SUBMITTAL_TYPE_CODE_REMOVE";

                //Add Column
                oTools.AddInputDataColumn(ref dtEntity, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref dtEntity, "SUBMITTAL_TYPE_CODE", CEnumerator.DBManager.DataTypes.Text);
                oTools.AddInputDataColumn(ref dtEntity, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Integer);

                // After this table is added, INPUT_MAIN gets a primary key on PROCESS_ID, so a
                // caller filling the schema cannot add two INPUT_MAIN rows with the same
                // PROCESS_ID; the Manage methods read only Rows[0] of INPUT_MAIN in any case.
                oDsOutput.Tables.Add(dtEntity);
                #endregion

                //Set Primary keys for Main Table
                oDsOutput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsOutput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitFunction);
                oDiagnostics = null;
                // dtEntity only ever pointed at tables now owned by oDsOutput, so clearing the
                // local does not affect the returned DataSet.
                dtEntity = null;
            }
            // Reached only when no exception occurred, so the caller always gets a DataSet with
            // three empty tables: INPUT_MAIN, INPUT_SUBMITTAL_TYPE_CODE_ADD and
            // INPUT_SUBMITTAL_TYPE_CODE_REMOVE.
            return oDsOutput;
        }

        #endregion
        #region Manage order doc link types


        /// <summary>
        /// Fill schema for ManageDocLinkTypes method
        /// </summary>
        /// <returns></returns>
        public System.Data.DataSet GetSchemaManageDocLinkTypes()
        {
            // Same trace pattern as the schema method above: the exit is traced in finally, and
            // with no catch any exception reaches the caller.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            System.Data.DataSet oDsOutput = null;
            System.Data.DataTable dtEntity = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnoseFunction);

                CTools oTools = new CTools(ref moBaton);

                oDsOutput = new System.Data.DataSet();

                #region INPUT_MAIN

                dtEntity = new System.Data.DataTable();
                dtEntity.TableName = "INPUT_MAIN";

                //Add Column
                oTools.AddInputDataColumn(ref dtEntity, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer);
                // INPUT_MAIN here includes the XREF_ENABLED column that ManageDocLinkTypes
                // reads from Rows[0]["XREF_ENABLED"].
                oTools.AddInputDataColumn(ref dtEntity, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer);
                // XREF_ENABLED is an Integer column. The validator treats only 1 as enabled, and
                // ManageDocLinkTypes treats the text "0" as a request to drop existing
                // cross-references.
                oTools.AddInputDataColumn(ref dtEntity, "XREF_ENABLED", CEnumerator.DBManager.DataTypes.Integer);

                oDsOutput.Tables.Add(dtEntity);
                #endregion

                #region INPUT_DOC_ORDER_DOC_LINK_TYPES

                dtEntity = new System.Data.DataTable();
                // UPDATE_ORDER_DOC_LINK_TYPES is the name both ManageDocLinkTypes and its
                // validators look up. Its three flag columns become the last three SQL parameters
                // of each row's statement.
                dtEntity.TableName = "UPDATE_ORDER_DOC_LINK_TYPES";

                //Add Column
                oTools.AddInputDataColumn(ref dtEntity, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref dtEntity, "LINK_TYPE_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref dtEntity, "ALLOW_LINKING", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref dtEntity, "IS_XREF_MANDATORY", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref dtEntity, "PROCESS_XREF_AUTOMATICALLY", CEnumerator.DBManager.DataTypes.Integer);
                oDsOutput.Tables.Add(dtEntity);
                #endregion

                //Set Primary keys for Main Table
                oDsOutput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsOutput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitFunction);
                oDiagnostics = null;
                dtEntity = null;
            }
            // Callers get INPUT_MAIN with its PROCESS_ID key and an empty
            // UPDATE_ORDER_DOC_LINK_TYPES table with no primary key. Duplicate LINK_TYPE_ID rows
            // can therefore be added, and they are caught only by ValidateManageDocLinkTypes.
            return oDsOutput;
        }

        /// <summary>
        /// Manages the link types for the document
        /// </summary>
        /// <param name="oDsInput">Input Dataset</param>
        /// <returns></returns>
        public CEnumerator.ReturnCode ManageDocLinkTypes(System.Data.DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager poDBManager = null;
            // Starts as Failure and becomes Success only after every statement has been built and
            // either executed successfully or found unnecessary.
            CEnumerator.ReturnCode enReturn = CEnumerator.ReturnCode.Failure;
            System.Data.DataSet oDsOrderInfo = null;
            List<string> sArrParams = null;
            List<string> sArrSQLs = null;
            int iOrderId = -1;
            int iOrderXRefEnabled = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnoseFunction);
                // All validation runs here before any SQL is built, including the order-status and
                // link-type existence checks against the database. On Failure the validators have
                // already placed their messages in moBaton.Messages, so this method just returns;
                // finally still runs.
                if (ValidateManageDocLinkTypes(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    return enReturn;
                }
                poDBManager = new CDBManager(ref moBaton);
                // ORDER_ID is parsed again here. A value that does not parse leaves iOrderId at 0,
                // and that 0 goes into every statement.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                oDsOrderInfo = new System.Data.DataSet();
                // The stored XREF_ENABLED of the order is read from ORDER_MASTER with an ORDER_ID
                // equality filter. iOrderXRefEnabled starts at -1, and any value other than 0,
                // including that -1, counts as enabled in the check below.
                CSQLManager.MakeParm(ref oDsOrderInfo, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                poDBManager.GetFieldValue<int>("ORDER_MASTER", "XREF_ENABLED", ref iOrderXRefEnabled, oDsOrderInfo);
                // All statements collect in this list so they reach the database in one ExecuteSQL
                // call, with the cross-reference removal placed before the link-type updates.
                sArrSQLs = new List<string>();
                // Cross-references are removed only when the input sets XREF_ENABLED to "0" and
                // the stored value is not already 0. Example: input "0" with stored 1 adds one
                // sRemoveXRefs statement whose only parameter is the order id. Input "0" with
                // stored 0, input 1, or a null input adds nothing.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["XREF_ENABLED"] != DBNull.Value
                    && oDsInput.Tables["INPUT_MAIN"].Rows[0]["XREF_ENABLED"].ToString() == "0"
                    && iOrderXRefEnabled != 0)
                {
                    sArrParams = new List<string>();
                    sArrParams.Add(iOrderId.ToString());
                    sArrSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC_PROJECTS, CEnumerator.BizLogic_Projects.sRemoveXRefs, sArrParams));                    
                }

                // The detail table is optional. Without it, or with no rows, only the possible
                // removal statement is run.
                if (oDsInput.Tables.Contains("UPDATE_ORDER_DOC_LINK_TYPES") && oDsInput.Tables["UPDATE_ORDER_DOC_LINK_TYPES"] != null && oDsInput.Tables["UPDATE_ORDER_DOC_LINK_TYPES"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["UPDATE_ORDER_DOC_LINK_TYPES"].Rows.Count; i++)
                    {
                        // Each row yields one sOrderDocLinkTypes statement with five parameters in
                        // this order: order id, LINK_TYPE_ID, ALLOW_LINKING, IS_XREF_MANDATORY,
                        // PROCESS_XREF_AUTOMATICALLY. GetIntegerText turns a null value into an
                        // empty string rather than a number.
                        sArrParams = new List<string>();
                        sArrParams.Add(iOrderId.ToString());
                        sArrParams.Add(GetIntegerText(oDsInput.Tables["UPDATE_ORDER_DOC_LINK_TYPES"].Rows[i]["LINK_TYPE_ID"]));
                        sArrParams.Add(GetIntegerText(oDsInput.Tables["UPDATE_ORDER_DOC_LINK_TYPES"].Rows[i]["ALLOW_LINKING"]));

                        // When linking is switched off, both cross-reference flags are forced to 0
                        // whatever the row says. Example: order 12 and a row with LINK_TYPE_ID 5,
                        // ALLOW_LINKING 0, IS_XREF_MANDATORY 1 give parameters 12, 5, 0, 0, 0. A
                        // null ALLOW_LINKING is not "0", so it falls to the else branch with an
                        // empty ALLOW_LINKING parameter.
                        if (oDsInput.Tables["UPDATE_ORDER_DOC_LINK_TYPES"].Rows[i]["ALLOW_LINKING"] != DBNull.Value
                        && oDsInput.Tables["UPDATE_ORDER_DOC_LINK_TYPES"].Rows[i]["ALLOW_LINKING"].ToString().Equals("0"))
                        {
                            sArrParams.Add("0");
                            sArrParams.Add("0");
                        }
                        else
                        {
                            // Null flags default to "0". Otherwise the value goes through
                            // GetIntegerText, so 1 stays "1", while non-numeric text throws and
                            // ends in the catch block below.
                            if (oDsInput.Tables["UPDATE_ORDER_DOC_LINK_TYPES"].Rows[i]["IS_XREF_MANDATORY"] != DBNull.Value)
                            {
                                sArrParams.Add(GetIntegerText(oDsInput.Tables["UPDATE_ORDER_DOC_LINK_TYPES"].Rows[i]["IS_XREF_MANDATORY"]));
                            }
                            else
                            {
                                sArrParams.Add("0");
                            }
                            if (oDsInput.Tables["UPDATE_ORDER_DOC_LINK_TYPES"].Rows[i]["PROCESS_XREF_AUTOMATICALLY"] != DBNull.Value)
                            {
                                sArrParams.Add(GetIntegerText(oDsInput.Tables["UPDATE_ORDER_DOC_LINK_TYPES"].Rows[i]["PROCESS_XREF_AUTOMATICALLY"]));
                            }
                            else
                            {
                                sArrParams.Add("0");
                            }
                        }
                        sArrSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC_PROJECTS, CEnumerator.BizLogic_Projects.sOrderDocLinkTypes, sArrParams));
                    }
                }

                #region Execute
                // With nothing to run the method still succeeds. This happens, for example, when
                // XREF_ENABLED is not turned off and the detail table is missing or empty.
                if (sArrSQLs.Count > 0)
                {
                    // A failed batch adds the generic unable-to-save message and returns Failure;
                    // the finally block still runs.
                    if (poDBManager.ExecuteSQL(sArrSQLs) != CEnumerator.ReturnCode.Success)
                    {
                        //unable to save data.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PUBLIC, (int)CEnumerator.Public.eInformationCode.enUnableToSaveData, null, CEnumerator.MessageOutputChannel.ClientPopup, CEnumerator.ReturnCode.Failure));
                        return enReturn;
                    }                    
                }                
                enReturn = CEnumerator.ReturnCode.Success;

                #endregion
            }
            catch (Exception e)
            {
                // Any exception, including one from GetIntegerText on bad input, becomes an
                // exception message carrying e.Message. The method returns Failure because
                // enReturn was never set to Success.
                sArrParams = new List<string>();
                sArrParams.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC_PROJECTS, (int)CEnumerator.BizLogic_Projects.enMessages.enExceptionOccurred, sArrParams, CEnumerator.MessageOutputChannel.ClientPopup, CEnumerator.ReturnCode.Failure));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitFunction);
                oDiagnostics = null;
                poDBManager = null;
                sArrParams = null;
                sArrSQLs = null;
            }
            return enReturn;
        }

        /// <summary>
        /// Validate Manage Doc Link Types method
        /// </summary>
        /// <param name="oDsInput">Input Dataset</param>
        /// <returns></returns>
        private CEnumerator.ReturnCode ValidateManageDocLinkTypes(System.Data.DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager poDBManager = null;
            // Failure by default, set to Success only at the end if no check has cleared
            // bValidationSuccess. Checks after the first failure keep running, so several messages
            // can be reported at once.
            CEnumerator.ReturnCode enReturn = CEnumerator.ReturnCode.Failure;
            List<string> sArrParams = null;
            List<string> sArrSQLs = null;
            List<string> sArrLinkTypeIds = null;
            System.Data.DataSet oDsOrder = null;
            System.Data.DataTable dtUpdateLinkType = null;
            string sLinkTypeIds = string.Empty;
            int iOrderId = -1;
            int iProjecEnquiry = -1;
            bool bValidationSuccess = true;
            int iorderstatus = 0;
            int iisProjectEnquiry = 0;
            int xrefEnabled = -1;
            string sFields = string.Empty;
            System.Data.DataSet oDsResult = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnoseFunction);

                poDBManager = new CDBManager(ref moBaton);

                #region Validate Data
                // Check for null or empty or null rows
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    //Invalid input parameter. Please check DataSet return null value                    
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC_PROJECTS,
                                                            (int)CEnumerator.BizLogic_Projects.eBaseReturnCode.enInvalidInput));
                }
                // A null DataSet, or a missing or empty INPUT_MAIN, is thrown above as a
                // NucleusException, which the catch block below turns into an exception message
                // with Failure. The per-table checks in ValidateDataManageDocLinkTypes come next,
                // and their failure ends validation before any database query.
                if (ValidateDataManageDocLinkTypes(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    return enReturn;
                }
                // An ORDER_ID that fails to parse, or is 0 or negative, skips the order lookup
                // entirely. xrefEnabled then stays at -1 unless INPUT_MAIN supplies it.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                if (iOrderId > 0)
                {
                    if (poDBManager == null)
                    {
                        poDBManager = new CDBManager(ref moBaton);
                    }
                    sArrParams = new List<string>();
                    sArrParams.Add(iOrderId.ToString());
                    oDsOrder = new System.Data.DataSet();
                    // sFillOrder is narrowed to the three columns read below. A missing order,
                    // meaning no rows, skips the status check without failing.
                    sFields = "PROJECT_ENQUIRY,ORDER_STATUS,XREF_ENABLED";
                    oDsOrder = poDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC_PROJECTS, CEnumerator.BizLogic_Projects.sFillOrder, sArrParams), sFields), false);
                    if (oDsOrder != null && oDsOrder.Tables.Count > 0 && oDsOrder.Tables[0].Rows.Count > 0)
                    {
                        // Each field is parsed with int.TryParse, so a null or non-numeric value
                        // reads as 0.
                        int.TryParse(oDsOrder.Tables[0].Rows[0]["ORDER_STATUS"].ToString(), out iorderstatus);
                        int.TryParse(oDsOrder.Tables[0].Rows[0]["PROJECT_ENQUIRY"].ToString(), out iisProjectEnquiry);
                        int.TryParse(oDsOrder.Tables[0].Rows[0]["XREF_ENABLED"].ToString(), out xrefEnabled);
                        // ORDER_STATUS 1 blocks any change. PROJECT_ENQUIRY only picks the
                        // message: 1 gives the enquiry message, anything else the quotation
                        // message.
                        if (iorderstatus == 1)
                        {
                            if (iisProjectEnquiry == 1)
                            {
                                //Modification not allowed for project enquiry
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC_PROJECTS, (int)CEnumerator.BizLogic_Projects.eInformationCode.enModificationNotAllowedforProjectEnquiry, null, CEnumerator.MessageOutputChannel.ClientPopup, CEnumerator.ReturnCode.Failure));
                            }
                            else
                            {
                                //Modification not allowed for project quotation
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC_PROJECTS, (int)CEnumerator.BizLogic_Projects.eInformationCode.enModificationNotAllowedforProjectQuotation, null, CEnumerator.MessageOutputChannel.ClientPopup, CEnumerator.ReturnCode.Failure));
                            }
                            bValidationSuccess = false;
                        }
                    }
                }

                // A non-null XREF_ENABLED in the input replaces the stored value, so the check
                // below tests the state the caller asks for. Example: stored 1 with input 0 gives
                // 0; stored 1 with a null input keeps 1; input that does not parse gives 0.
                if(oDsInput.Tables["INPUT_MAIN"] != null && oDsInput.Tables["INPUT_MAIN"].Rows.Count > 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["XREF_ENABLED"] != DBNull.Value)
                {                 
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["XREF_ENABLED"].ToString(), out xrefEnabled);
                }
                // Link-type rules may be sent only when the resulting XREF_ENABLED is exactly 1.
                // Any other value rejects a non-empty UPDATE_ORDER_DOC_LINK_TYPES table, including
                // -1 when neither source gave one.
                if (xrefEnabled != 1)
                {
                    if(oDsInput.Tables.Contains("UPDATE_ORDER_DOC_LINK_TYPES") && oDsInput.Tables["UPDATE_ORDER_DOC_LINK_TYPES"].Rows.Count > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC_PROJECTS, (int)CEnumerator.BizLogic_Projects.eInformationCode.enNotAllowedToSetAssociationLinkRules, null, CEnumerator.MessageOutputChannel.ClientPopup, CEnumerator.ReturnCode.Failure));
                        bValidationSuccess = false;
                    }
                }
                
                if (oDsInput.Tables.Contains("UPDATE_ORDER_DOC_LINK_TYPES") && oDsInput.Tables["UPDATE_ORDER_DOC_LINK_TYPES"].Rows.Count > 0)
                {
                    // Every LINK_TYPE_ID, duplicates included, is joined into one comma-separated
                    // list that becomes the single parameter of sValidateDestinationLinkTypes.
                    // Example: rows 3, 3, 7 give "3,3,7".
                    sArrLinkTypeIds = new List<string>();
                    for (int i = 0; i < oDsInput.Tables["UPDATE_ORDER_DOC_LINK_TYPES"].Rows.Count; i++)
                    {
                        sArrLinkTypeIds.Add(GetIntegerText(oDsInput.Tables["UPDATE_ORDER_DOC_LINK_TYPES"].Rows[i]["LINK_TYPE_ID"]));
                    }
                    sLinkTypeIds = string.Join(",", sArrLinkTypeIds);
                    sArrSQLs = new List<string>();
                    sArrParams = new List<string>();
                    sArrParams.Add(sLinkTypeIds.ToString());
                    sArrSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.ENGINEERING_REVISION_STREAM_LIST, CEnumerator.Engineering_RevisionStreamList_SQL.sValidateDestinationLinkTypes, sArrParams));
                    oDsResult = poDBManager.GetData(sArrSQLs);
                    // If the query returns no rows, neither the existence check nor the duplicate
                    // check runs.
                    if (oDsResult != null && oDsResult.Tables.Count > 0 && oDsResult.Tables[0].Rows.Count > 0)
                    {
                        // The query's COUNT column is read into iProjecEnquiry and compared with
                        // the number of distinct LINK_TYPE_ID values from
                        // DefaultView.ToTable(true, ...). Example: rows 3, 3, 7 give 2 distinct
                        // ids. If COUNT is 2 the existence check passes, but 2 distinct ids
                        // against 3 rows then trips the duplicate check.
                        int.TryParse(oDsResult.Tables[0].Rows[0]["COUNT"].ToString(), out iProjecEnquiry);
                        dtUpdateLinkType = new DataTable();
                        dtUpdateLinkType = oDsInput.Tables["UPDATE_ORDER_DOC_LINK_TYPES"].DefaultView.ToTable(true, "LINK_TYPE_ID");
                        if (iProjecEnquiry != dtUpdateLinkType.Rows.Count)
                        {
                            //Destination Document type does not exist. Please check the input and try again.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC_PROJECTS, (int)CEnumerator.BizLogic_Projects.eInformationCode.enDestinationDocLinkTypeDoesNotExist, null, CEnumerator.MessageOutputChannel.ClientPopup, CEnumerator.ReturnCode.Failure));
                            bValidationSuccess = false;
                        }
                        if (dtUpdateLinkType.Rows.Count != oDsInput.Tables["UPDATE_ORDER_DOC_LINK_TYPES"].Rows.Count)
                        {
                            //Duplicate link types exists. Please check the input and try again.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC_PROJECTS, (int)CEnumerator.BizLogic_Projects.eInformationCode.enDuplicateDocTypeExists, null, CEnumerator.MessageOutputChannel.ClientPopup, CEnumerator.ReturnCode.Failure));
                            bValidationSuccess = false;
                        }
                    }
                }
                if (bValidationSuccess)
                {
                    enReturn = CEnumerator.ReturnCode.Success;
                }
                #endregion
            }
            catch (Exception e)
            {
                // Exceptions land here, including the NucleusException thrown for a missing
                // INPUT_MAIN, and leave enReturn at Failure.
                sArrParams = new List<string>();
                sArrParams.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC_PROJECTS, (int)CEnumerator.BizLogic_Projects.enMessages.enExceptionOccurred, sArrParams, CEnumerator.MessageOutputChannel.ClientPopup, CEnumerator.ReturnCode.Failure));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitFunction);
                oDiagnostics = null;
                poDBManager = null;
                sArrParams = null;
                sArrSQLs = null;
                sArrLinkTypeIds = null;
                oDsOrder = null;
                dtUpdateLinkType = null;
                oDsResult = null;
            }
            return enReturn;
        }

        /// <summary>
        /// Validate  Manage Doc Link Types Data
        /// </summary>
        /// <param name="oDsInput">Input Dataset</param>
        /// <returns></returns>
        private CEnumerator.ReturnCode ValidateDataManageDocLinkTypes(System.Data.DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            CEnumerator.ReturnCode enReturn = CEnumerator.ReturnCode.Failure;
            string sInputTableName = string.Empty;
            string sFieldToExcludeForNullCheck = string.Empty;
            string sFieldToExcludeForDuplicateCheck = string.Empty;
            // Messages from ValidateInputDataTable are collected here. They are copied into
            // moBaton.Messages only in the finally block, so they are kept even if a later step
            // throws.
            List<CMessage> oMessages = null;
            List<string> sArrParams = null;
            bool bUpdateLinkType = false;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnoseFunction);

                #region Validate data
                // Check for null or empty or null rows
                if (oDsInput != null && oDsInput.Tables.Count >= 1)
                {
                    oMessages = new List<CMessage>();
                    oTools = new CTools(ref moBaton);
                    // INPUT_MAIN is checked with PROCESS_ID and ORDER_ID passed as the fields to
                    // leave out of both the null check and the duplicate check.
                    sInputTableName = "INPUT_MAIN";
                    sFieldToExcludeForNullCheck = "PROCESS_ID,ORDER_ID";
                    sFieldToExcludeForDuplicateCheck = "PROCESS_ID,ORDER_ID";
                    bool bValidProject = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZ_LOGIC_PROJECTS, ref oMessages, ref oDsInput, sInputTableName, sFieldToExcludeForNullCheck, sFieldToExcludeForDuplicateCheck);
                    // The update table's null-check exclusion list is set here. Its
                    // duplicate-check list is filled only when the table has rows, because
                    // ValidateInputDataTable is called only in that case.
                    sInputTableName = "UPDATE_ORDER_DOC_LINK_TYPES";
                    sFieldToExcludeForNullCheck = "PROCESS_ID,LINK_TYPE_ID";
                    sFieldToExcludeForDuplicateCheck = string.Empty;
                    if (oDsInput.Tables.Contains("UPDATE_ORDER_DOC_LINK_TYPES") && oDsInput.Tables["UPDATE_ORDER_DOC_LINK_TYPES"]!=null && oDsInput.Tables["UPDATE_ORDER_DOC_LINK_TYPES"].Rows.Count > 0)
                    {
                        sFieldToExcludeForDuplicateCheck = "PROCESS_ID,LINK_TYPE_ID";
                        bUpdateLinkType = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZ_LOGIC_PROJECTS, ref oMessages, ref oDsInput, sInputTableName, sFieldToExcludeForNullCheck, sFieldToExcludeForDuplicateCheck);                        
                    }
                    else
                    {
                        // A missing or empty update table counts as valid, so a request that only
                        // changes XREF_ENABLED can pass.
                        bUpdateLinkType = true;
                    }
                    // Success needs both results true. Both checks run either way, so messages
                    // from both tables are reported together.
                    if (bValidProject)
                    {
                        if (bUpdateLinkType)
                        {
                            enReturn = CEnumerator.ReturnCode.Success;
                        }
                    }
                }
                else
                {
                    //Invalid input parameter. Please check DataSet return null value
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC_PROJECTS,
                    (int)CEnumerator.BizLogic_Projects.eBaseReturnCode.enInvalidInput, null, CEnumerator.MessageOutputChannel.ClientPopup, CEnumerator.ReturnCode.Failure));
                }
                #endregion
            }
            catch (Exception e)
            {
                sArrParams = new List<string>();
                sArrParams.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC_PROJECTS, (int)CEnumerator.BizLogic_Projects.enMessages.enExceptionOccurred, sArrParams, CEnumerator.MessageOutputChannel.ClientPopup, CEnumerator.ReturnCode.Failure));
            }
            finally
            {
                //assign messages to global
                if (oMessages != null && oMessages.Count > 0)
                {
                    // Runs on every exit path, so messages gathered before an exception are still
                    // delivered alongside the exception message added in the catch block.
                    moBaton.Messages.AddRange(oMessages);
                }

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitFunction);
                oDiagnostics = null;
                oTools = null;
                oMessages = null;
                sFieldToExcludeForDuplicateCheck = null;
                sArrParams = null;
            }
            return enReturn;
        }
        #endregion
        #region ManageGroupWiseTransmittalTypeForProject

        /// <summary>
        /// SetGroupWiseTransmittalType for Project
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode ManageGroupWiseTransmittalTypeForProject(System.Data.DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager poDBManager = null;
            CEnumerator.ReturnCode enReturn = CEnumerator.ReturnCode.Failure;
            List<string> sArrParams = null;
            List<string> sArrSQLs = null;
            List<string> sArrLog = null;
            System.Data.DataSet oDsOldData = null;
            int iOrderId = -1;
            int iGroupCode = -1;
            string sTransTypeCode = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnoseFunction);
                // Validation is done by ValidateManageGroupWiseTransmittalTypeForProject. On
                // Failure nothing is read or written.
                if (ValidateManageGroupWiseTransmittalTypeForProject(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    return enReturn;
                }
                poDBManager = new CDBManager(ref moBaton);
                sArrLog = new List<string>();

                // The project's current data is captured through GetProjectOldData before any SQL
                // runs. This lets ManageLog receive both the old data and the input once the
                // changes are saved.
                GetProjectOldData(oDsInput, ref oDsOldData);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
               
                sArrSQLs = new List<string>();
                // INPUT_TRANS_TYPE_CODE_ADD and INPUT_TRANS_TYPE_CODE_REMOVE are both read without
                // a Contains check. If either is absent, Tables returns null, and the resulting
                // exception is reported through the catch block.
                for (int i = 0; i < oDsInput.Tables["INPUT_TRANS_TYPE_CODE_ADD"].Rows.Count; i++)
                {
                    // Each added row gives the parameters order id, GROUP_CODE and
                    // TRANS_TYPE_CODE. GROUP_CODE goes through GetIntegerText, so a blank value
                    // becomes an empty string. TRANS_TYPE_CODE has single quotes doubled, so A'B
                    // becomes A''B, and a DBNull code becomes an empty string via ToString.
                    sArrParams = new List<string>();
                    sArrParams.Add(iOrderId.ToString());
                    sArrParams.Add(GetIntegerText(oDsInput.Tables["INPUT_TRANS_TYPE_CODE_ADD"].Rows[i]["GROUP_CODE"]));
                    sArrParams.Add(GetSqlText(oDsInput.Tables["INPUT_TRANS_TYPE_CODE_ADD"].Rows[i]["TRANS_TYPE_CODE"].ToString()));
                    sArrSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC_PROJECTS, CEnumerator.BizLogic_Projects.sUpdateProjectGroupWiseTransmittalTypeForSingleOrder, sArrParams));
                }
                for (int i = 0; i < oDsInput.Tables["INPUT_TRANS_TYPE_CODE_REMOVE"].Rows.Count; i++)
                {
                    iGroupCode = -1;
                    sTransTypeCode = string.Empty;
                    // Removal rows parse GROUP_CODE with int.TryParse instead, so a blank or
                    // non-numeric value becomes 0 rather than an empty string or an exception. The
                    // code is escaped the same way as for additions.
                    int.TryParse(oDsInput.Tables["INPUT_TRANS_TYPE_CODE_REMOVE"].Rows[i]["GROUP_CODE"].ToString(),out iGroupCode);
                    sTransTypeCode = oDsInput.Tables["INPUT_TRANS_TYPE_CODE_REMOVE"].Rows[i]["TRANS_TYPE_CODE"].ToString();
                    sArrParams = new List<string>();
                    sArrParams.Add(iOrderId.ToString());
                    sArrParams.Add(iGroupCode.ToString());
                    sArrParams.Add(GetSqlText(sTransTypeCode));
                    // All removals are appended after all additions, so the batch runs the
                    // additions first.
                    sArrSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC_PROJECTS, CEnumerator.BizLogic_Projects.sRemoveProjectGroupWiseTransmittalTypeForSingleOrder, sArrParams));
                }

                #region Execute
                // With both tables empty no SQL runs, but the log entry is still written and the
                // method returns Success.
                if (sArrSQLs.Count > 0)
                {
                    if (poDBManager.ExecuteSQL(sArrSQLs) != CEnumerator.ReturnCode.Success)
                    {
                        //unable to save data.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PUBLIC, (int)CEnumerator.Public.eInformationCode.enUnableToSaveData, null, CEnumerator.MessageOutputChannel.ClientPopup, CEnumerator.ReturnCode.Failure));
                        return enReturn;
                    }
                }
                // The log key is added and ManageLog called only after the batch succeeds or is
                // skipped; a failed batch returns before logging.
                sArrLog.Add("sOrderGroupWiseTransmittalTypeSuccess");
                ManageLog(oDsInput, oDsOldData, sArrLog);
                enReturn = CEnumerator.ReturnCode.Success;

                #endregion
            }
            catch (Exception e)
            {
                // Any exception ends with Failure and an exception message. If it comes from
                // ManageLog, the batch has already been executed by then.
                sArrParams = new List<string>();
                sArrParams.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC_PROJECTS, (int)CEnumerator.BizLogic_Projects.enMessages.enExceptionOccurred, sArrParams, CEnumerator.MessageOutputChannel.ClientPopup, CEnumerator.ReturnCode.Failure));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitFunction);
                oDiagnostics = null;
                poDBManager = null;
                sArrParams = null;
                sArrSQLs = null;
                sArrLog = null;
            }
            return enReturn;
        }

        /// <summary>
        /// Returns the integer text of an input value, or an empty string when the value is not set
        /// </summary>
        private static string GetIntegerText(object oValue)
        {
            // Null, DBNull and whitespace-only values give an empty string, which goes straight
            // into a SQL parameter. Anything else goes through Convert.ToInt32: 7 or " 7 " gives
            // "7", a double 2.5 rounds to even and gives "2", and non-numeric text throws a
            // FormatException for the caller's catch block.
            if (oValue == null || oValue == DBNull.Value || Convert.ToString(oValue).Trim().Length == 0)
            {
                return string.Empty;
            }
            return Convert.ToInt32(oValue).ToString();
        }

        /// <summary>
        /// Returns a text value with single quotes doubled for use inside a SQL string literal
        /// </summary>
        private static string GetSqlText(string sValue)
        {
            // Only quote doubling is done, and null is returned unchanged. Example: It's becomes
            // It''s.
            return sValue == null ? sValue : sValue.Replace("'", "''");
        }
        #endregion
    }
}
