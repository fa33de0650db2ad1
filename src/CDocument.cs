/*
 * Answers document and process questions against the database, and applies one correspondence
 * update, using CDBManager for access and CSQLManager for numbered SQL templates and parameter
 * sets. It reads document status and check-out state, loads document properties, fetches mail
 * tracking rows, and decides whether a document or process may leave the external stage by reading
 * approval status code fields. The hide-reply-pending flow runs in order:
 * GetSchemaHideReplyPending builds the INPUT_MAIN table, the caller fills it, and HideReplyPending
 * validates it through ValidateHideReplyPending and then executes one update. Every method builds
 * its own helpers from the shared baton and brackets its work with WrenchDiagnosis Start and End
 * in a finally block. Errors are reported in two styles: some methods throw NucleusException to
 * the caller, while others add a message to the baton's Messages and return RC_Failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Microsoft.Exchange.WebServices.Data;
using Newtonsoft.Json;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.GenericApp;
using static Wrench_Shared.CEnumerator.ListTemplate;
using static Wrench_Shared.CEnumerator.Modules;
using static Wrench_Shared.CEnumerator.ReturnCode;
using static Wrench_Shared.CEnumerator.Task;
using static Wrench_Shared.CEnumerator.Window;
using static Wrench_Shared.CEnumerator.XERDataEntity;
using Doc = Wrench_Shared.CEnumerator.Document;
using ExtractionDetails = Wrench_Shared.CEnumerator.GenericApp.ExtractionDetails;

namespace PelvaNix
{
    public partial class CDocument
    {
        int iChildSerialNo;
        /// <summary>
        /// Shared context handed by reference to every helper this class creates. Its Messages list
        /// collects the user-facing errors from methods that report failure through a return code
        /// instead of throwing.
        /// </summary>
        private CBaton moBaton;
        string sCadLibPath = String.Empty;
        private Assembly oCadLibAssembly = null;
        private Type oCadLibType;
        List<string> sFilePath = new List<string>();
        private DataTable oDtXrefinformation;

        public CDocument(ref CBaton roBaton)
        {
            moBaton = roBaton;
        }

        /// <summary>
        /// Reads DOC_STATUS from DOC_INFO for the given IDOC_ID and casts it to Doc.Status. It
        /// never returns Unknown normally, because every other path throws NucleusException:
        /// message 2 for an id of zero or less, 258 when the lookup fails, and 11 when the value
        /// stays at the -1 sentinel. There is no catch, so callers such as CanLeaveExternalStage
        /// receive these exceptions, while the finally block still logs the diagnosis end.
        /// </summary>
        public Doc.Status GetStatus(int iObjectId)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = new CDBManager(ref moBaton);
            Doc.Status eReturn = Doc.Status.Unknown;
            DataSet oDsInput = null;
            int iDocStatus = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (iObjectId > 0)
                {
                    oDsInput = new DataSet();
                    CSQLManager.MakeParm(ref oDsInput, "IDOC_ID", CEnumerator.DBManager.DataTypes.Number, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    // GetFieldValue fills iDocStatus by reference. The -1 it started with means no
                    // value was written, and that case is handled separately below.
                    if (oCDBManager.GetFieldValue<int>("DOC_INFO", "DOC_STATUS", ref iDocStatus, oDsInput) ==
                        CEnumerator.ReturnCode.RC_Success)
                    {
                        if (iDocStatus != -1)
                        {
                            eReturn = (Doc.Status) iDocStatus;
                        }
                        else
                        {
                            throw new NucleusException(CMsgManager.GetMessage(Mod_Document_Management, 11));
                        }
                    }
                    else
                    {
                        throw new NucleusException(CMsgManager.GetMessage(Mod_Document_Management, 258));
                    }
                }
                else
                {
                    throw new NucleusException(CMsgManager.GetMessage(Mod_Document_Management, 2));
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDsInput = null;
                oCDBManager = null;
                oDiag = null;
            }

            return eReturn;
        }

        /// <summary>
        /// Method is used to check wether the document provided is checked-out or not
        /// </summary>
        /// <param name="iDoc_Id">ID of the document for which the check-out status is to be checked</param>
        /// <param name="rsCheckedOutBy">reference value of string containing user information by whom the document is checked-out</param>
        /// <returns>returns a boolean value, TRUE if the document is checked-out false if the document is not checked-out</returns>
        public bool IsDocCheckedOut(int iDoc_Id, ref string rsCheckedOutBy)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDAVFileInformation = null;
            DataSet oDsInputXML = null;
            bool bIsCheckedOut = false;
            int iFileID = -1;

            rsCheckedOutBy = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (iDoc_Id < 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Mod_Document_Management, 2));
                }

                oDsInputXML = new DataSet();
                CSQLManager.MakeParm(ref oDsInputXML, "IDOC_ID", CEnumerator.DBManager.DataTypes.Number,
                    iDoc_Id.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                CDBManager oDBManager = new CDBManager(ref moBaton);
                // Only an explicit RC_Failure is treated as a lookup error. Any other return code
                // lets the method continue with iFileID, which is still -1 if nothing was filled.
                if (oDBManager.GetFieldValue<int>("DOC_INFO", "FILE_ID", ref iFileID, oDsInputXML) ==
                    CEnumerator.ReturnCode.RC_Failure)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Mod_Document_Management, 258));
                }

                bIsCheckedOut = IsFileCheckedOut(iFileID, ref oDAVFileInformation);
                if (bIsCheckedOut)
                {
                    // Reads COUT_BY from the first row of the first table that IsFileCheckedOut
                    // filled. This relies on that data set holding at least one row whenever the
                    // call returns true; otherwise indexing throws.
                    rsCheckedOutBy = oDAVFileInformation.Tables[0].Rows[0]["COUT_BY"].ToString();
                }
                else
                {
                    rsCheckedOutBy = String.Empty;
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oDAVFileInformation = null;
                oDsInputXML = null;
            }

            return bIsCheckedOut;
        }

        // Added for WP : Task No. 01 Hide RIP Flag for Outgoing Document / Correspinedence
        /// <summary>
        /// Method is used to Get Schema of input paramters for Hide the Reply Pending (RIP) flages for Sender or PM 
        /// </summary>
        /// <returns>returns a dataset</returns>
        public DataSet GetSchemaHideReplyPending()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataTable oDTInput = null;
            DataSet oDsInput = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                CTools oCommon = new CTools(ref moBaton);
                oDTInput = new DataTable();
                oDsInput = new DataSet();
                oDTInput.TableName = "INPUT_MAIN";

                oCommon.AddInputDataColumn(ref oDTInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Number, true, true);
                oCommon.AddInputDataColumn(ref oDTInput, "CORR_ID", CEnumerator.DBManager.DataTypes.Number);
                oCommon.AddInputDataColumn(ref oDTInput, "RECIPIENTS", CEnumerator.DBManager.DataTypes.Text, true);
                oCommon.AddInputDataColumn(ref oDTInput, "HIDE_REPLY_PENDING", CEnumerator.DBManager.DataTypes.Number,
                    true);

                oDsInput.Tables.Add(oDTInput);
                // Making PROCESS_ID the primary key means the DataTable rejects a second row with
                // the same PROCESS_ID. HideReplyPending reads only the first row in any case.
                oDsInput.Tables["INPUT_MAIN"].PrimaryKey =
                    new DataColumn[]
                    {
                        oDsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]
                    };
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                // This only clears the local reference; the table stays attached to the returned
                // data set.
                oDTInput = null;
            }

            return oDsInput;
        }


        /// <summary>
        /// Method is used to hide the reply pending (RIP) flages for Sender or PM 
        /// </summary>
        /// <param name="oDsInput">Dataset filled with input parameters</param>
        /// <returns>returns value of type ReturnCode</returns>
        public ReturnCode HideReplyPending(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            ReturnCode oReturn = CEnumerator.ReturnCode.RC_Failure;
            List<string> oListColumnNames = null;
            List<string> oList = null;
            List<string> oOPList = null;
            int iCorrId = -1;
            string sRecipients = String.Empty;
            string sStatement = String.Empty;
            DataSet oDsCorresProperties = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // The guard requires an INPUT_MAIN table with at least one row whose CORR_ID
                // parses as an integer. Only row 0 is used from here on; any further rows are
                // ignored.
                if (oDsInput == null ||
                    oDsInput.Tables.Count < 1 ||
                    !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 ||
                    !Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CORR_ID"].ToString(), out iCorrId))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Mod_Document_Management, 2));
                    return oReturn;
                }

                // The stricter checks run before any SQL is built: a positive CORR_ID, non-empty
                // RECIPIENTS, and an existing recipient row. ValidateHideReplyPending adds its own
                // messages, so nothing is added here.
                if (ValidateHideReplyPending(oDsInput) != CEnumerator.ReturnCode.RC_Success)
                {
                    return oReturn;
                }


                sRecipients = oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIPIENTS"].ToString();

                oDsCorresProperties = new DataSet();
                // The new flag value becomes a one-parameter set, so GetSetStatement can render it
                // as the SET part of the update.
                CSQLManager.MakeParm(ref oDsCorresProperties, "HIDE_REPLY_PENDING", CEnumerator.DBManager.DataTypes.Number,
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["HIDE_REPLY_PENDING"].ToString(),
                    CEnumerator.DBManager.DBOperators.Equals);

                sStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsCorresProperties);
                // The order of this list has to match the placeholders of template 1008: set
                // clause, correspondence id, recipients, the "<>" operator, then "-1". Reordering
                // or dropping an entry changes which value lands in which placeholder.
                oOPList = new List<string>();
                oOPList.Add(sStatement);
                oOPList.Add(iCorrId.ToString());
                // Single quotes are doubled before the value is placed in a SQL literal, so a
                // recipient such as O'Neil becomes O''Neil. Without this, a quote would end the
                // literal early.
                oOPList.Add(sRecipients.Replace("'", "''"));
                oOPList.Add("<>");
                oOPList.Add("-1");

                oListColumnNames = new List<string>();
                // Despite its name, this list carries the single generated SQL statement that
                // ExecuteSQL runs.
                oListColumnNames.Add(CSQLManager.GetSQL(CEnumerator.Modules.Mod_Document_Management, 1008, oOPList));

                CDBManager oDBManager = new CDBManager(ref moBaton);
                if (oDBManager.ExecuteSQL(oListColumnNames) != CEnumerator.ReturnCode.RC_Success)
                {
                    return oReturn;
                }

                oReturn = CEnumerator.ReturnCode.RC_Success;
            }

            catch (Exception oEx)
            {
                oList = new List<string>();
                oList.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Mod_Document_Management, 1, oList));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oDsCorresProperties = null;
                oListColumnNames = null;
                oList = null;
                oOPList = null;
            }

            return oReturn;
        }

        /// <summary>
        /// Method is used to validate input params for Hide the Reply Pending(RIP) flages for Sender or PM 
        /// </summary>
        /// <param name="oDsInput">Dataset filled with input parameters</param>
        /// <returns>returns value of type ReturnCode</returns>
        private ReturnCode ValidateHideReplyPending(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            ReturnCode oReturn = CEnumerator.ReturnCode.RC_Failure;
            List<string> oList = null;
            DataSet oDataSetFilter = null;
            string sRecipients = String.Empty;
            int iCorrId = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (ValidateDataHideReplyPending(oDsInput) == CEnumerator.ReturnCode.RC_Failure)
                {
                    return oReturn;
                }

                // The TryParse result is ignored on purpose. A failed parse leaves 0, and the
                // check below rejects it; for example, "abc" gives 0 and is refused, as is "-5".
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CORR_ID"].ToString(), out iCorrId);
                if (iCorrId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Mod_Document_Management, 2));
                    return oReturn;
                }

                // A DBNull RECIPIENTS value and an empty string are both rejected, because
                // DBNull.ToString() yields an empty string.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIPIENTS"] == DBNull.Value ||
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIPIENTS"].ToString().Length <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Mod_Document_Management, 2));
                    return oReturn;
                }

                sRecipients = oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIPIENTS"].ToString();

                CDBManager oDBManager = new CDBManager(ref moBaton);
                oDataSetFilter = new DataSet();
                CSQLManager.MakeParm(ref oDataSetFilter, "CORR_ID", CEnumerator.DBManager.DataTypes.Number,
                    iCorrId.ToString(),
                    CEnumerator.DBManager.DBOperators.Equals);
                // Here MakeParm receives the raw recipients string. HideReplyPending instead
                // doubles the quotes itself, because it substitutes the value directly into a
                // template.
                CSQLManager.MakeParm(ref oDataSetFilter, "RECIPIENTS", CEnumerator.DBManager.DataTypes.Text, sRecipients,
                    CEnumerator.DBManager.DBOperators.Equals);
                // The update is only allowed when at least one CORRESPONDENCE_RECIPIENTS row
                // matches both the correspondence id and this exact recipients value.
                if (oDBManager.GetRowCount("CORRESPONDENCE_RECIPIENTS", "CORR_ID", oDataSetFilter) <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Mod_Document_Management, 2));
                    return oReturn;
                }

                oReturn = CEnumerator.ReturnCode.RC_Success;
            }
            catch (Exception oEx)
            {
                oList = new List<string>();
                oList.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Mod_Document_Management, 1, oList));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oList = null;
                oDataSetFilter = null;
            }

            return oReturn;
        }

        /// <summary>
        /// Loads tracking rows for a correspondence from template 214, filled into the by-reference
        /// data set. A negative id throws inside the try, so it is caught and turned into message 1
        /// with RC_Failure instead of reaching the caller.
        /// </summary>
        public ReturnCode GetMailTrackingDetails(int iCorrId, ref DataSet oDsTrackingDetails)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDbManager = new CDBManager(ref moBaton);
            ReturnCode oReturnCode = CEnumerator.ReturnCode.RC_Failure;
            List<String> olstInputs = null;
            List<String> oOPList = null;
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Start);
                if (iCorrId < 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Mod_Document_Management, 2));
                }

                olstInputs = new List<string>();
                olstInputs.Add(iCorrId.ToString());
                // The second template argument is two user-group enum values joined with a comma,
                // so the SQL can use them as a list.
                olstInputs.Add(((int) UserGroup.Group_Document).ToString() + "," +
                               ((int) UserGroup.Group_ChildOut).ToString());

                oDsTrackingDetails =
                    oDbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Mod_Document_Management, 214, olstInputs),
                        false);

                // Only a null result leads to failure here. A data set with no rows still returns
                // RC_Success, so callers must check the row count themselves.
                if (oDsTrackingDetails == null || oDsTrackingDetails.Tables.Count < 0)
                {
                    return CEnumerator.ReturnCode.RC_Failure;
                }

                oReturnCode = CEnumerator.ReturnCode.RC_Success;
            }
            catch (Exception Ex)
            {
                oOPList = new List<string>();
                oOPList.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Mod_Document_Management, 1, oOPList));
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.End);
                oDbManager = null;
                oDiag = null;
                olstInputs = null;
                oOPList = null;
            }

            return oReturnCode;
        }

        // Task:01 - Added for Process Enhancement method for checking whether Approval Status Code available for a process.
        /// <summary>
        /// Method is used to check whether Approval Status Code available for a process.
        /// </summary>
        /// <param name="iObjectId">Object ID</param>
        /// <param name="eObjectType">Type of Object</param>
        /// <returns>Boolean</returns>
        public Boolean ApprovalStatusCodeAvaliable(int iObjectId, CEnumerator.Objects eObjectType)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            var bReturn = false;
            DataSet oDataSetTrans = null;
            List<string> oInput = null;
            var iTransId = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (iObjectId <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Mod_Document_Management, 2));
                }

                oInput = new List<string>();
                oInput.Add(iObjectId.ToString());

                if (eObjectType == CEnumerator.Objects.Document)
                {
                    oDataSetTrans = oDBManager.GetData(CSQLManager.GetSQL(Mod_Document_Management, 9, oInput), false);
                }
                else if (eObjectType == CEnumerator.Objects.Process)
                {
                    oDataSetTrans = oDBManager.GetData(CSQLManager.GetSQL(Mod_Process_Management, 3, oInput), false);
                }


                if (oDataSetTrans == null ||
                    oDataSetTrans.Tables.Count <= 0 ||
                    oDataSetTrans.Tables[0].Rows.Count <= 0)
                {
                    return bReturn;
                }

                // A missing or non-numeric TRANS_ID leaves 0, which takes the else branch below
                // and returns true.
                Int32.TryParse(oDataSetTrans.Tables[0].Rows[0]["TRANS_ID"].ToString(), out iTransId);

                // With a positive TRANS_ID, a status code must actually be present. For example,
                // TRANS_ID 12 with APP_STATUS_CODE "  " trims to length 0 and gives false, while
                // "A1" gives true.
                if (iTransId > 0)
                {
                    if (oDataSetTrans.Tables[0].Rows[0]["APP_STATUS_CODE"] == DBNull.Value)
                    {
                        return bReturn;
                    }

                    bReturn = oDataSetTrans.Tables[0].Rows[0]["APP_STATUS_CODE"].ToString().Trim().Length > 0;
                }
                else
                {
                    bReturn = true;
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDBManager = null;
                oDiag = null;
                oDataSetTrans = null;
                oInput = null;
            }

            return bReturn;
        }

        // Task:01 - Added for Process Enhancement method for Checking whether Approval Status Code available & Mandatory.
        /// <summary>
        /// Method is used to to check whether Approval Status Code available & Mandatory.
        /// </summary>
        /// <param name="iObjectId">Object ID</param>
        /// <param name="eObjectType">Type of Object</param>
        /// <returns>Boolean</returns>
        public Boolean ApprovalStatusCodeRequired(int iObjectId, CEnumerator.Objects eObjectType)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            var bReturn = false;
            DataSet oDataSetTrans = null;
            List<string> oInput = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (iObjectId <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Mod_Document_Management, 2));
                }

                oInput = new List<string>();
                oInput.Add(iObjectId.ToString());

                if (eObjectType == CEnumerator.Objects.Document)
                {
                    oDataSetTrans = oDBManager.GetData(CSQLManager.GetSQL(Mod_Document_Management, 9, oInput), false);
                }
                else if (eObjectType == CEnumerator.Objects.Process)
                {
                    oDataSetTrans = oDBManager.GetData(CSQLManager.GetSQL(Mod_Process_Management, 3, oInput), false);
                }

                if (oDataSetTrans == null ||
                    oDataSetTrans.Tables.Count <= 0 ||
                    oDataSetTrans.Tables[0].Rows.Count <= 0 ||
                    oDataSetTrans.Tables[0].Rows[0]["IS_MANDATORY_APP_S_CODE"] == DBNull.Value)
                {
                    return bReturn;
                }

                // Convert.ToInt32 throws on a non-numeric value, and with no catch that exception
                // reaches the caller.
                bReturn = Convert.ToInt32(oDataSetTrans.Tables[0].Rows[0]["IS_MANDATORY_APP_S_CODE"]) == 1;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDBManager = null;
                oDiag = null;
                oDataSetTrans = null;
                oInput = null;
            }

            return bReturn;
        }

        /// <summary>
        /// Returns the first table of document template 1 for the id. An id below 1 throws using
        /// the library module's message 2, and an empty result throws document message 258; both
        /// exceptions reach the caller.
        /// </summary>
        public DataTable GetProperties(int iObjectId)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            DataSet oDataSetDocument = null;
            var oInput = new List<string>();
            var sInput = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (iObjectId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Mod_Library_Management, 2));
                }

                oInput.Add(iObjectId.ToString());

                // Get the Document Properties
                oDataSetDocument = oDBManager.GetData(CSQLManager.GetSQL(Mod_Document_Management, 1, oInput), true);

                if (oDataSetDocument == null ||
                    oDataSetDocument.Tables.Count <= 0 ||
                    oDataSetDocument.Tables[0].Rows.Count <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Mod_Document_Management, 258));
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oInput = null;
                oDiag = null;
                oDBManager = null;
            }

            // This is reached only when the check above found at least one row, so Tables[0]
            // exists here.
            return oDataSetDocument.Tables[0];
        }

        /// <summary>
        /// Check if the given document / process object can leave external stage or not
        /// </summary>
        /// <param name="iObjectId">document / process id for which this is being checked</param>
        /// <param name="eObjectType">type of object - document / process</param>
        /// <returns>true if the object can leave the external stage, false otherwise</returns>
        public Boolean CanLeaveExternalStage(int iObjectId, CEnumerator.Objects eObjectType)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            Boolean bReturn = false,
                bFlag = false;

            try
            {
                // Task:01 - Added for Process Enhancement
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (iObjectId <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Mod_Document_Management, 2));
                }

                switch (eObjectType)
                {
                    case CEnumerator.Objects.Document:
                        if (GetStatus(iObjectId) == Doc.Status.InternalDocument_Open)
                            // This method, GetStatus() checks whether the document is internal or external, so just call it with iDoc_Id
                            bFlag = true;
                        break;

                    case CEnumerator.Objects.Process:
                        CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref moBaton);

                        if (oWBS.GetStatus_Task(iObjectId) == CEnumerator.Task.Status.InProcess)
                            bFlag = true;
                        break;
                }

                if (bFlag)
                {
                    bReturn = ApprovalStatusCodeAvaliable(iObjectId, eObjectType);
                }
                else
                {
                    bReturn = false;
                }
                // End of Task:01
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
            }

            return bReturn;
        }

        /// <summary>
        /// Decides whether the object may leave the external stage and reports it as a return code.
        /// The Process and Document branches exclude each other, and any other object type returns
        /// RC_Failure without a message. No id check is made here, and exceptions become message 1.
        /// </summary>
        public ReturnCode LeaveExternalStage(int iObjectId, CEnumerator.Objects eObjectType)
        {
            ReturnCode oReturn = CEnumerator.ReturnCode.RC_Failure;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            List<CEnumerator.Task.TaskProperties> oTaskProperties = new List<TaskProperties>();
            List<String> olstInput = null;
            List<String> oOPList = null;
            String sTransCode = string.Empty;
            String sCount = string.Empty;
            String sSQLStatement = string.Empty;
            DataSet oDataSetObject = null;
            DataSet oDataSetProcess = null;
            DataSet oDataSetDocument = null;
            int iApprovalReqd = -1,
                iIsMandatory = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (eObjectType == CEnumerator.Objects.Process)
                {
                    oDataSetProcess = new DataSet();
                    olstInput = new List<string>();
                    olstInput.Add(iObjectId.ToString());
                    oDataSetProcess = oDBManager.GetData(CSQLManager.GetSQL(Mod_Process_Management, 3, olstInput), false);

                    // If the process row is missing, the method returns RC_Failure without adding
                    // any message.
                    if (oDataSetProcess != null && oDataSetProcess.Tables.Count > 0 &&
                        oDataSetProcess.Tables[0].Rows.Count > 0)
                    {
                        // Empty values, including DBNull, skip parsing, so the -1 defaults remain
                        // and count as neither required nor mandatory.
                        if (oDataSetProcess.Tables[0].Rows[0]["REV_REQ"].ToString() != "")
                            Int32.TryParse(oDataSetProcess.Tables[0].Rows[0]["REV_REQ"].ToString(), out iApprovalReqd);

                        if (oDataSetProcess.Tables[0].Rows[0]["IS_MANDATORY_APP_S_CODE"].ToString() != "")
                            Int32.TryParse(oDataSetProcess.Tables[0].Rows[0]["IS_MANDATORY_APP_S_CODE"].ToString(),
                                out iIsMandatory);

                        sTransCode = oDataSetProcess.Tables[0].Rows[0]["APP_STATUS_CODE"].ToString();

                        // Validate if mandatory, transmittal code is selected or not
                        if (iIsMandatory == 1 && sTransCode.Trim().Length < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Mod_Transmittal_Management, 40));
                            return CEnumerator.ReturnCode.RC_Failure;
                        }

                        // When review is required, the process passes only if its task links
                        // include a row matching the filter below. If GetTaskDetails fails or
                        // returns no rows, oReturn stays RC_Failure and no message is added.
                        if (iApprovalReqd == 1)
                        {
                            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref moBaton);
                            CDocument oDocument = new CDocument(ref moBaton);
                            oTaskProperties.Add(TaskProperties.TaskLinks);
                            if (oWBS.GetTaskDetails(oTaskProperties, ref oDataSetObject, iObjectId, -1, false) ==
                                CEnumerator.ReturnCode.RC_Success
                                && oDataSetObject != null &&
                                oDataSetObject.Tables.Count > 0 && oDataSetObject.Tables[0].Rows.Count > 0)
                            {
                                // DataTable.Select evaluates the filter expression over the link
                                // rows. One matching row is enough for success.
                                if (oDataSetObject.Tables[0].Select("LINK_TYPE = 0 AND OBJECT_TYPE = 0").Length > 0)
                                {
                                    oReturn = CEnumerator.ReturnCode.RC_Success;
                                }
                            }
                        }
                        else
                        {
                            oReturn = CEnumerator.ReturnCode.RC_Success;
                        }
                    }
                }

                if (eObjectType == CEnumerator.Objects.Document)
                {
                    oDataSetDocument = new DataSet();
                    CSQLManager.MakeParm(ref oDataSetDocument, "IDOC_ID", CEnumerator.DBManager.DataTypes.Number,
                        iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    // For a document, only a failed REV_REQ lookup blocks the stage change, with
                    // message 259. Both outcomes of the REV_REQ value lead to RC_Success.
                    if (oDBManager.GetFieldValue<int>("DOC_INFO", "REV_REQ", ref iApprovalReqd, oDataSetDocument) ==
                        CEnumerator.ReturnCode.RC_Failure)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Mod_Document_Management, 259));
                        oReturn = CEnumerator.ReturnCode.RC_Failure;
                    }
                    else if (iApprovalReqd == 1)
                    {
                        oReturn = CEnumerator.ReturnCode.RC_Success;
                    }
                    else
                    {
                        oReturn = CEnumerator.ReturnCode.RC_Success;
                    }
                }
            }
            catch (System.Exception excp)
            {
                oOPList = new List<string>();
                oOPList.Add(excp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Mod_Document_Management, 1, oOPList));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oDBManager = null;
                oTaskProperties = null;
                sTransCode = string.Empty;
                sCount = String.Empty;
                oDataSetObject = null;
                oDataSetDocument = null;
                oOPList = null;
                olstInput = null;
                oDataSetProcess = null;
            }

            return oReturn;
        }
    }
}
