/*
 * Builds the input schema for accepting change requests and checks a filled copy of it before
 * acceptance. GetSchemaAcceptRequest returns an empty DataSet with an INPUT_MAIN table and an
 * INPUT_CR_REQUESTS table for callers to fill. ValidateAcceptRequest checks that filled DataSet
 * directly, then calls ValidateDataAcceptRequest for column and key checks. It then queries the
 * change request header, the user's rights and each request's affected object. Messages build up
 * in the shared moBaton.Messages list, and per-request failures are also written as rows into a
 * PROCESS_DETAILS table attached to the caller's DataSet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_FileManager;
using static Wrench_Shared.CEnumerator;
using Newtonsoft.Json.Linq;
namespace PelvaNix
{
    public partial class CChangeManagement
    {
        #region Accept Change Request

        #region ACCEPT CHANGE REQUEST BY REQUESTY ID

        /// <summary>
        /// Returns an unfilled DataSet whose table and column names are the ones
        /// ValidateDataAcceptRequest and ValidateAcceptRequest later look up by string, so a rename
        /// here must be matched there.
        /// </summary>
        public DataSet GetSchemaAcceptRequest()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsInput = new DataSet();
            DataTable oDt = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                CTools oTools = new CTools(ref moBaton);

                // Main Input Data Table

                oDt = new DataTable();
                oDt.TableName = "INPUT_MAIN";

                // PROCESS_ID is the first column added, which is the column made the primary key
                // below.
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NumericType, false, false);
                oTools.AddInputDataColumn(ref oDt, "CR_ID", CEnumerator.DBManager.DataTypes.NumericType, true, false);

                oDsInput.Tables.Add(oDt);
                // The reference is cleared so the same variable can build the second table; the
                // first table stays reachable through oDsInput.
                oDt = null;


                // REQUESTS Input Data Table
                oDt = new DataTable();
                oDt.TableName = "INPUT_CR_REQUESTS";

                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NumericType, false, false);
                oTools.AddInputDataColumn(ref oDt, "REQUEST_ID", CEnumerator.DBManager.DataTypes.NumericType, true, false);
                oTools.AddInputDataColumn(ref oDt, "ACCEPT_COMMENTS", CEnumerator.DBManager.DataTypes.StringType, true, false);

                // The primary key set next makes PROCESS_ID unique in INPUT_MAIN, so a second main
                // row with the same PROCESS_ID is rejected by the DataTable itself when added.
                oDsInput.Tables.Add(oDt);

                // Setting primary Key for main table.
                oDsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };


            }
            catch
            {
                // The rethrow keeps the original stack trace, and the finally block still logs the
                // End diagnosis.
                throw;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDt = null;
            }

            return oDsInput;
        }

        /// <summary>
        /// Returns Successful only when both table validations pass; otherwise it keeps the
        /// UnHandledException default. ValidateAcceptRequest stops on that value. Exceptions,
        /// including those thrown for bad input just below, are caught here and turned into a baton
        /// message rather than propagated.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataAcceptRequest(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode eRetVal = Wrench_Shared.CEnumerator.ReturnCode.UnHandledException;
            string sTableName = string.Empty;
            string sAllowedCols = string.Empty;
            string sKeyCols = string.Empty;
            List<CMessage> oMessages = null;
            List<string> oRetVals = null;
            bool bRetVal1 = false;
            bool bRetVal2 = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Validating the DataSet Input
                if (oDsInput == null)
                {
                    // These throws land in this method's own catch, which converts them into a
                    // message on moBaton.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2, null, 1));
                }
                // Both INPUT_MAIN and INPUT_CR_REQUESTS are needed, so a DataSet with fewer than
                // two tables is rejected.
                if (oDsInput.Tables.Count < 2)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WrenchAPI, 36, null, 1));
                }

                //Validate Input Data Table

                oMessages = new List<CMessage>();
                CTools oTools = new CTools(ref moBaton);

                // Validating Main Table
                sTableName = "INPUT_MAIN";
                sAllowedCols = "PROCESS_ID,CR_ID";
                sKeyCols = "PROCESS_ID,CR_ID";

                // Both tables are validated unconditionally, so oMessages collects problems from
                // both in one pass before the results are combined.
                bRetVal1 = oTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessages, ref oDsInput, sTableName, sAllowedCols, sKeyCols);

                // Validating REQUESTS Table

                sTableName = "INPUT_CR_REQUESTS";
                sAllowedCols = "PROCESS_ID,REQUEST_ID,ACCEPT_COMMENTS";

                // An empty request table is validated with no key columns. If the table is absent,
                // the name lookup yields null and the Rows access throws, which the catch below
                // reports.
                if (oDsInput.Tables["INPUT_CR_REQUESTS"].Rows.Count > 0)
                {
                    sKeyCols = "PROCESS_ID,REQUEST_ID";
                }
                else
                {
                    sKeyCols = string.Empty;
                }


                bRetVal2 = oTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessages, ref oDsInput, sTableName, sAllowedCols, sKeyCols);


                if (bRetVal1 & bRetVal2)
                {
                    eRetVal = CEnumerator.ReturnCode.Successful;
                }
            }
            catch (Exception exc)
            {
                eRetVal = CEnumerator.ReturnCode.UnHandledException;
                oRetVals = new List<string>();
                oRetVals.Add(exc.Message);
                // The exception text is passed as the message parameter.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, oRetVals, 1));

            }
            finally
            {
                // Done in finally so validation messages already gathered still reach the baton
                // when an exception interrupts the second validation.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                sTableName = null;
                sAllowedCols = null;
                sKeyCols = null;
                oMessages = null;
                oRetVals = null;
            }

            return eRetVal;
        }

        /// <summary>
        /// Public entry for the acceptance checks. Most checks clear bValidation and keep going, so
        /// one call reports every problem it finds. Only missing input, failed schema validation, a
        /// missing header, an inactive workflow user or an unreadable category flag return at once.
        /// The method returns Successful only when no check cleared the flag.
        /// </summary>
        public CEnumerator.ReturnCode ValidateAcceptRequest(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDB;
            CSecurity oSecurity = null;
            Wrench_Shared.CEnumerator.ReturnCode eRetVal = Wrench_Shared.CEnumerator.ReturnCode.UnHandledException;
            CWorkflow oWorkflow = null;
            CTools oTools = null;
            DataSet oRetValDs = null;
            DataSet oRetValDs1 = null;
            DataSet oRetValDs2 = null;
            DataSet oRetValDs3 = null;
            DataTable oProcessDetailsTable = null;
            DataRow[] oDr = null;
            List<string> sRetVal = null;
            List<string> sRetValParms = null;
            string sSqlStatement = string.Empty;
            string sProcessName = string.Empty;
            string sDocNo = string.Empty;
            int iCRID = -1;
            int iCRStatus = -1;
            int iRequestID = -1;
            int iProcessID = -1;
            int iObjectID = -1;
            int iObjectType = -1;
            int iRequestStatus = -1;
            int iDocStatus = -1;
            int iGenoKey = 1;
            int iApproveWithoutSubmit = -1;
            int iParentPartID = -1;
            int iCrMode = -1;
            int iCRCategory = -1;
            // A single pass/fail flag cleared by any failed check; it decides the final return
            // value.
            bool bValidation = true;

            try
            {
                oTools = new CTools(ref moBaton);
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Validating DataSet
                if (oDsInput == null || oDsInput.Tables.Count < 2 || oDsInput.Tables[0].Rows.Count < 1 || !Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CR_ID"].ToString(), out iCRID))
                {
                    // The condition short-circuits, so Tables[0] and INPUT_MAIN are only read
                    // after the null and count checks. CR_ID in row 0 must parse as an integer:
                    // "42" gives iCRID 42, while an empty value fails and returns
                    // UnHandledException.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2, null, 1));
                    return eRetVal;
                }

                // Input DataSet Schema and Data Validation:
                if (ValidateDataAcceptRequest(oDsInput) == CEnumerator.ReturnCode.UnHandledException)
                {
                    // ValidateDataAcceptRequest returns only Successful or UnHandledException, so
                    // this stops on any schema or data failure.
                    return eRetVal;
                }

                // Get CR Header Info:

                sRetVal = new List<string>();
                sRetVal.Add(iCRID.ToString());

                // Header query keyed by the CR id. Its STATUS, CR_MODE, CR_CATEGORY and CR_REF_NO
                // columns are used below.
                sSqlStatement = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 20, sRetVal);

                // This one connection object serves every later query and field lookup in the
                // method.
                oDB = new CDBManager(ref moBaton);
                oRetValDs = oDB.GetData(sSqlStatement);

                if (oRetValDs == null || oRetValDs.Tables.Count < 1 || oRetValDs.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 64));
                    return eRetVal;
                }

                // Int32.TryParse sets its out value to 0 on failure, so a null STATUS becomes 0
                // rather than staying -1. That matters for the status-0 check in the loop.
                Int32.TryParse(oRetValDs.Tables[0].Rows[0]["STATUS"].ToString(), out iCRStatus);
                Int32.TryParse(oRetValDs.Tables[0].Rows[0]["CR_MODE"].ToString(), out iCrMode);
                Int32.TryParse(oRetValDs.Tables[0].Rows[0]["CR_CATEGORY"].ToString(), out iCRCategory);

                // Check CR is in EDITED state:

                if (iCRStatus == (Int32)CEnumerator.ChangeRequest.Status.UnderEditing)
                {
                    // For a CR under editing, any login other than ADMIN must be an active
                    // workflow user. The login is upper-cased first, so "admin" also passes. A
                    // failure here returns immediately.
                    oWorkflow = new CWorkflow(ref moBaton);
                    oRetValDs3 = new DataSet();

                    if (moBaton.msLoginName.ToUpper() != "ADMIN" && !oWorkflow.IsActiveUser(iCRID, CEnumerator.Objects.ChangeRequest, moBaton.msLoginName, ref oRetValDs3, false))
                    {
                        sRetValParms = new List<string>();
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 24));
                        bValidation = false;
                        return eRetVal;
                    }
                }

                // Check CR is already accepted, rejected or closed:

                if (iCRStatus == (Int32)CEnumerator.ChangeRequest.Status.Accepted || iCRStatus == (Int32)CEnumerator.ChangeRequest.Status.Rejected || iCRStatus == (Int32)CEnumerator.ChangeRequest.Status.Closed)
                {
                    // An accepted, rejected or closed CR is reported but not returned on, so the
                    // per-request checks still run and add their own messages.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 15));
                    bValidation = false;
                }

                // Check whether user has right to Accept CR

                oSecurity = new CSecurity(ref moBaton);

                // A denial only clears the flag; no message is added here.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.ChangeRequest, iCRID, CEnumerator.ChangeProposal.Security.Editing, moBaton.msLoginName, false) == CEnumerator.SecurityAccess.Deny)
                {
                    bValidation = false;
                }

                // Preparing PROCESS_DETAILS table's structure and initial row.

                sSqlStatement = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 8);
                // This label tags each row written into PROCESS_DETAILS.
                sProcessName = "Accept CR Request";

                // The table is added only when absent, so a PROCESS_DETAILS table supplied by the
                // caller is reused as is.
                if (!oDsInput.Tables.Contains("PROCESS_DETAILS"))
                {
                    oProcessDetailsTable = new DataTable();
                    oProcessDetailsTable.TableName = "PROCESS_DETAILS";

                    // Create PROCESS_DETAILS TABlE
                    oProcessDetailsTable = oTools.CreateTableProcessDetails();

                    // Adding Process Details table to Input Dataset.

                    oDsInput.Tables.Add(oProcessDetailsTable);
                }

                // Skip the Validation if the request comes from Submit CR..

                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_SUBMIT_VALIDATION") || !oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_SUBMIT_VALIDATION"].ToString().Equals("1"))
                {

                    // Check Whether the flag is set to Submit before Accept:
                    oRetValDs1 = new DataSet();
                    // Runs unless INPUT_MAIN has SKIP_SUBMIT_VALIDATION set to "1" in row 0. When
                    // skipped, iApproveWithoutSubmit stays -1, so the submission check in the loop
                    // can never match.
                    CSQLManager.MakeParm(ref oRetValDs1, "CATEGORY_ID", CEnumerator.DBManager.DataTypes.NumericType, iCRCategory.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // Failure to read the category's flag aborts the whole call, not just one
                    // request.
                    if (oDB.GetFieldValue("CR_CATEGORY_MSTR", "APPROVE_CR_WITHOUT_SUBMISSION", ref iApproveWithoutSubmit, oRetValDs1) != CEnumerator.ReturnCode.Successful)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 64));
                        return eRetVal;
                    }
                }

                // Loading Process Details table with input rows data

                for (int iProcessIndex = 0; iProcessIndex < oDsInput.Tables["INPUT_CR_REQUESTS"].Rows.Count; iProcessIndex++)
                {
                    // Each request row is checked on its own. A value that fails to parse becomes
                    // 0 through TryParse.
                    Int32.TryParse(oDsInput.Tables["INPUT_CR_REQUESTS"].Rows[iProcessIndex]["REQUEST_ID"].ToString(), out iRequestID);
                    Int32.TryParse(oDsInput.Tables["INPUT_CR_REQUESTS"].Rows[iProcessIndex]["PROCESS_ID"].ToString(), out iProcessID);

                    //Getting Request Info for each CR..

                    sRetVal = new List<string>();
                    sRetVal.Add(iCRID.ToString());
                    sRetVal.Add(iRequestID.ToString());

                    // Request query keyed by both the CR id and the request id; it supplies
                    // OBJECT_ID, OBJECT_TYPE and REQUEST_STATUS.
                    sSqlStatement = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 16, sRetVal);

                    oRetValDs2 = new DataSet();
                    oRetValDs2 = oDB.GetData(sSqlStatement);

                    if (oRetValDs2 == null || oRetValDs2.Tables.Count < 1 || oRetValDs2.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 65));
                        // The message just added becomes the detail text. The object id is left
                        // empty because no request row was found, and continue skips the remaining
                        // checks for this request.
                        oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessID, sProcessName, CEnumerator.Objects.ChangeRequest, iRequestID, "", CEnumerator.ReturnCode.UnHandledException, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.NonCritical);

                        bValidation = false;
                        continue;
                    }

                    Int32.TryParse(oRetValDs2.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out iObjectID);
                    Int32.TryParse(oRetValDs2.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectType);
                    Int32.TryParse(oRetValDs2.Tables[0].Rows[0]["REQUEST_STATUS"].ToString(), out iRequestStatus);

                    // Skip the Validation if the request comes from Submit CR..

                    if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_SUBMIT_VALIDATION") || !oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_SUBMIT_VALIDATION"].ToString().Equals("1"))
                    {

                        // Example: a category flag of 0 with a CR status of 0 fails. The message
                        // is 102 when CR_MODE is 0, or 78 with the CR reference number otherwise.
                        // Because this sits inside the loop, the message repeats for every request
                        // row.
                        if (iApproveWithoutSubmit == 0 && iCRStatus == 0)
                        {
                            if (iCrMode == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 102));
                            }
                            else
                            {
                                sRetValParms = new List<string>();
                                sRetValParms.Add(oRetValDs.Tables[0].Rows[0]["CR_REF_NO"].ToString());
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 78, sRetValParms));
                            }
                            bValidation = false;
                        }

                        // Check whether request has been ACCEPTED already..

                        if (iRequestStatus == (Int32)CEnumerator.ChangeRequest.ChangeProposals.Status.Approved)
                        {
                            // A request already in Approved status cannot be accepted again.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 27));
                            bValidation = false;
                        }

                    }

                    // Check whether its checked out..

                    sRetValParms = new List<string>();
                    sRetValParms.Add(iCRID.ToString());
                    sRetValParms.Add(iRequestID.ToString());

                    // Check-out query for this CR and request.
                    sSqlStatement = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 15, sRetValParms);

                    oRetValDs3 = new DataSet();
                    oRetValDs3 = oDB.GetData(sSqlStatement);

                    if (oRetValDs3 != null && oRetValDs3.Tables.Count > 0 && oRetValDs3.Tables[0].Rows.Count > 0)
                    {
                        // Any returned row with IS_CHECKEDOUT equal to 1 marks the request as
                        // failed.
                        oDr = oRetValDs3.Tables[0].Select("IS_CHECKEDOUT = 1");
                        if (oDr != null && oDr.Length > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 30));
                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessID, sProcessName, CEnumerator.Objects.ChangeRequest, iRequestID, iObjectID.ToString(), CEnumerator.ReturnCode.UnHandledException, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.NonCritical);

                            bValidation = false;
                        }
                    }

                    // Security and other object specific validations for each affected object...

                    if (iObjectType == (Int32)CEnumerator.Objects.Document)
                    {
                        // Check For Document Security..

                        if (oSecurity.CheckSecurity(CEnumerator.Objects.Document, iObjectID, CEnumerator.Document.Security.EditAuthoring, moBaton.msLoginName, false) == CEnumerator.SecurityAccess.Deny)
                        {
                            // Records the failed document edit-authoring check as a non-critical
                            // row for this request.
                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessID, sProcessName, CEnumerator.Objects.ChangeRequest, iRequestID, iObjectID.ToString(), CEnumerator.ReturnCode.UnHandledException, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.NonCritical);

                            bValidation = false;
                        }

                        // Check that doc is not being accepted..

                        oRetValDs1 = new DataSet();
                        CSQLManager.MakeParm(ref oRetValDs1, "IDOC_ID", CEnumerator.DBManager.DataTypes.NumericType, iObjectID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        // The same parameter set, keyed by IDOC_ID, is reused for the DOC_NO
                        // lookup below.
                        oDB.GetFieldValue("DOC_INFO", "DOC_STATUS", ref iDocStatus, oRetValDs1);

                        if (iDocStatus == (Int32)CEnumerator.Document.Status.Accepted)
                        {
                            oDB.GetFieldValue("DOC_INFO", "DOC_NO", ref sDocNo, oRetValDs1);
                            sRetValParms = new List<string>();
                            sRetValParms.Add(sDocNo.ToString());

                            // The document number is passed as the message parameter.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 36, sRetValParms));
                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessID, sProcessName, CEnumerator.Objects.ChangeRequest, iRequestID, iObjectID.ToString(), CEnumerator.ReturnCode.UnHandledException, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.NonCritical);

                            bValidation = false;
                        }
                    }
                    // For Physical Item...

                    else if (iObjectType == (Int32)CEnumerator.Objects.PhysicalItem)
                    {
                        sRetValParms = new List<string>();
                        sRetValParms.Add(iObjectID.ToString());

                        // For a physical item, the Parts query yields PARENT_PART_ID, and security
                        // is checked on that parent part with EditPdAsBuilt rather than on the
                        // item itself.
                        sSqlStatement = CSQLManager.GetSQL(CEnumerator.Modules.Parts, 2, sRetValParms);
                        oRetValDs3 = new DataSet();
                        oRetValDs3 = oDB.GetData(sSqlStatement);

                        if (oRetValDs3 == null || oRetValDs3.Tables.Count < 1 || oRetValDs3.Tables[0].Rows.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 66));
                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessID, sProcessName, CEnumerator.Objects.ChangeRequest, iRequestID, iObjectID.ToString(), CEnumerator.ReturnCode.UnHandledException, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.NonCritical);
                            bValidation = false;
                            // Without a parent part row the security check cannot run, so this
                            // request is skipped after being marked failed.
                            continue;
                        }

                        Int32.TryParse(oRetValDs3.Tables[0].Rows[0]["PARENT_PART_ID"].ToString(), out iParentPartID);

                        if (oSecurity.CheckSecurity(CEnumerator.Objects.Part, iParentPartID, CEnumerator.Part.Security.EditPdAsBuilt, moBaton.msLoginName, false) == CEnumerator.SecurityAccess.Deny)
                        {
                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessID, sProcessName, CEnumerator.Objects.ChangeRequest, iRequestID, iObjectID.ToString(), CEnumerator.ReturnCode.UnHandledException, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.NonCritical);
                            bValidation = false;
                            continue;
                        }
                    }

                    // For Items...

                    else if (iObjectType == (Int32)CEnumerator.Objects.Part)
                    {
                        oRetValDs1 = new DataSet();
                        CSQLManager.MakeParm(ref oRetValDs1, "PART_ID", CEnumerator.DBManager.DataTypes.NumericType, iObjectID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        oDB.GetFieldValue("PART_MASTER", "GENO_KEY", ref iGenoKey, oRetValDs1);

                        // Ordinary parts are checked for Edit rights on the part itself.
                        if (oSecurity.CheckSecurity(CEnumerator.Objects.Part, iObjectID, CEnumerator.Part.Security.Edit, moBaton.msLoginName, false) == CEnumerator.SecurityAccess.Deny)
                        {
                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessID, sProcessName, CEnumerator.Objects.ChangeRequest, iRequestID, iObjectID.ToString(), CEnumerator.ReturnCode.UnHandledException, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.NonCritical);
                            bValidation = false;
                        }
                    }


                }


                // Set Return Value..
                if (bValidation)
                {
                    // Reached only when no check above cleared the flag.
                    eRetVal = CEnumerator.ReturnCode.Successful;
                }

            }
            catch (Exception exc)
            {
                eRetVal = CEnumerator.ReturnCode.UnHandledException;
                sRetVal = new List<string>();
                sRetVal.Add(exc.Message);
                // The exception text is passed as the message parameter.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, sRetVal));

            }
            finally
            {
                // The finally block also runs on the early returns inside try, so every Start
                // diagnosis gets its matching End.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDB = null;
                oSecurity = null;
                oWorkflow = null;
                oTools = null;
                oRetValDs = null;
                oRetValDs1 = null;
                oRetValDs2 = null;
                oRetValDs3 = null;
                oProcessDetailsTable = null;
                oDr = null;
                sRetVal = null;
                sRetValParms = null;

            }

            return eRetVal;
        }
       
        #endregion

        #endregion
    }
}
