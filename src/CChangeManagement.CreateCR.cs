/*
 * Creates a change request from an input DataSet and stores it together with its objects, requests
 * and custom properties. CreateCR validates the input, takes new ids from GetNextId, and builds
 * one insert statement per row for CR_MST, CR_OBJECTS and CR_REQUESTS through CSQLManager. It then
 * runs all of them inside a single transaction. After the inserts it saves custom properties and,
 * in fast-track mode, calls AcceptRequest and then ApproveCR with payloads it filled in along the
 * way. The finally block commits when the result is Success or Partial_Success and otherwise rolls
 * back, but only when the transaction was actually begun. The CR_OBJ_ID values written back into
 * the input object rows in step 6 must exist before step 7 reads them.
 */
namespace PelvaNix
{
    using Wrench_DataContract;
    using System.Data;
    using System.Collections.Generic;
    using System;
    using Wrench_Shared;
    using Wrench_Utilities;
    using Wrench_SQLBank;
    using Wrench_MessageBank;
    using System.Linq;

    public partial class CChangeManagement
    {
        /// <summary>
        /// Returns ValidationFailure when ValidateCreateCR fails and Failure on any error or
        /// exception. It returns Partial_Success when only the number-generation update fails, and
        /// Success otherwise. On success the new id is written into INPUT_MAIN.CR_ID of the
        /// caller's DataSet. Messages for the caller go into moBaton.Messages.
        /// </summary>
        public CEnumerator.ReturnCode CreateCR(DataSet oDsInput)
        {
            // The ENTRY diagnosis here is paired with the EXIT call in the finally block, so every
            // return path records both.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CCustomProperties oCustomProperties = null;
            CTools oTools = null;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Success;
            // Starts as Failure and becomes Success only after BEGIN succeeds. The finally block
            // reads it to decide whether any commit or rollback is needed at all.
            CEnumerator.ReturnCode eTransactionStatus = CEnumerator.ReturnCode.Failure;
            // Overwritten by Enum.TryParse for each object row in step 6 and not read afterwards
            // in this method.
            CEnumerator.Objects eObjectType = CEnumerator.Objects.CR;
            DataSet oDsSqlOut = null;
            DataSet oDsCustomProperties = null;
            DataSet oDsAcceptRequestData = null;
            DataSet oDsApproveData = null;
            DataRow oDrTemp = null;
            DataTable oDtProcessDetails = null;
            List<string> slstParamList = null;
            List<string> slstParam = null;
            List<string> slstMessageParams = null;
            int iCrId = -1;
            // Receives the parsed CR_MODE. int.TryParse sets it to 0 when the value is empty or
            // not numeric. Every fast-track branch in the method compares it with FASTTRACK_CR.
            int iSkipSubmitValidation = -1;
            int iObjectType = -1;
            int iObjectId = -1;
            int iCrObjectId = -1;
            int iRequestId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);

                // The exception thrown here is caught by the method's own catch block. It
                // therefore ends as a Failure result with an ERR_CREATE_CR message that wraps the
                // invalid-input text, not as an exception reaching the caller.
                if (oDsInput == null || oDsInput.Tables.Contains("INPUT_MAIN") == false)
                {
                    throw new NucleusException(CMsgManager.GetMessage((int)CEnumerator.Modules.PROCESS_CHANGE_MANAGEMENT, (int)CMsgManager.PROCESS_CHANGE_MANAGEMENT.ERR_INVALID_INPUT_XML, null));
                }
                oTools = new CTools(ref moBaton);
                // Guarantees the caller's DataSet has a PROCESS_DETAILS table. The ApproveCR
                // failure path can merge its details into it only if the table exists.
                if (oDsInput.Tables.Contains("PROCESS_DETAILS") == false)
                {
                    oDtProcessDetails = new DataTable();
                    oDtProcessDetails.TableName = "PROCESS_DETAILS";
                    // The table built on the two lines above is replaced by the one
                    // CreateTableProcessDetails returns, so that returned table is the one added.
                    oDtProcessDetails = oTools.CreateTableProcessDetails();
                    oDsInput.Tables.Add(oDtProcessDetails);
                }
                // 1. Validate

                if (ValidateCreateCR(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    // The finally block still runs after this return and sets eReturnCode to
                    // Failure. In C# the return value is already captured by then, so the caller
                    // still receives ValidationFailure. No transaction is open at this point.
                    eReturnCode = CEnumerator.ReturnCode.ValidationFailure;
                    return eReturnCode;
                }
                // 2. Get the next CR id
                iCrId = GetNextId(CEnumerator.ChangeProposal.Identifiers.CR_ID);
                //3. Check for fasttrack
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CR_MODE"].ToString(), out iSkipSubmitValidation);
                // In fast-track mode, two payloads are prepared before any SQL is built: one for
                // AcceptRequest and one for ApproveCR. Both are run only after the CR rows are
                // inserted.
                if (iSkipSubmitValidation == (int)CEnumerator.ChangeProposal.CreateCRMode.FASTTRACK_CR)
                {
                    oDsAcceptRequestData = new DataSet();
                    oDsApproveData = new DataSet();
                    // 3.1 Get the XML schema
                    oDsAcceptRequestData = GetSchemaAcceptRequest();
                    oDsApproveData = GetSchemaApproveCR();
                    //3.2 Form the xml
                    if (oDsAcceptRequestData != null && oDsAcceptRequestData.Tables.Count > 0)
                    {
                        // The AcceptRequest schema may lack SKIP_SUBMIT_VALIDATION, so the column
                        // is added before the row sets it to 1.
                        if (!oDsAcceptRequestData.Tables["INPUT_MAIN"].Columns.Contains("SKIP_SUBMIT_VALIDATION"))
                            oDsAcceptRequestData.Tables["INPUT_MAIN"].Columns.Add(new DataColumn("SKIP_SUBMIT_VALIDATION", typeof(int)));
                        oDrTemp = oDsAcceptRequestData.Tables["INPUT_MAIN"].NewRow();
                        oDrTemp["SKIP_SUBMIT_VALIDATION"] = 1;
                        oDrTemp["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                        oDrTemp["CR_ID"] = iCrId;
                        oDsAcceptRequestData.Tables["INPUT_MAIN"].Rows.Add(oDrTemp);
                        // AcceptChanges marks the added rows as unchanged. Request rows appended
                        // in step 7 are accepted the same way.
                        oDsAcceptRequestData.AcceptChanges();
                    }

                    if (oDsApproveData != null && oDsApproveData.Tables.Count > 0)
                    {
                        // Unlike the accept payload, this row assumes IS_FASTTRACK,
                        // OBJECT_REVISE_REQUIRED and TASK_AUTO_SCHEDULE_REQUIRED are already
                        // columns of the schema. A missing one throws, and the catch turns that
                        // into Failure.
                        oDrTemp = oDsApproveData.Tables["INPUT_MAIN"].NewRow();
                        oDrTemp["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                        oDrTemp["CR_ID"] = iCrId;
                        oDrTemp["IS_FASTTRACK"] = 1;
                        oDrTemp["OBJECT_REVISE_REQUIRED"] = 1;
                        oDrTemp["TASK_AUTO_SCHEDULE_REQUIRED"] = 1;
                        oDsApproveData.Tables["INPUT_MAIN"].Rows.Add(oDrTemp);
                        oDsApproveData.AcceptChanges();
                    }
                }

                // 4. DB manager initialisation
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                // oDsSqlOut collects parameters through repeated MakeParm calls. A fresh DataSet
                // is created for every statement, so values from one insert never carry into the
                // next.
                oDsSqlOut = new DataSet();
                slstParamList = new List<string>();

                // 5. Form the CR_MST sql
                CSQLManager.MakeParm(ref oDsSqlOut, "CR_ID", CEnumerator.DBManager.DataTypes.NUMBER, iCrId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref oDsSqlOut, "CR_REF_NO", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["CR_REF_NO"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref oDsSqlOut, "CR_CATEGORY", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["CR_CATEGORY"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref oDsSqlOut, "REMARKS", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref oDsSqlOut, "CREATED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                // CREATED_ON and LAST_EDITED_ON each call GetDate separately, so the two
                // timestamps can differ by the clock's millisecond resolution.
                CSQLManager.MakeParm(ref oDsSqlOut, "CREATED_ON", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.Millisecond, false, CEnumerator.Utilities.CustomDateFormat.SYSTEM_DEFINED), CEnumerator.DBManager.DBOperators.EQUALTO);
                // A new CR always starts in status NEW, whatever status the input carries.
                CSQLManager.MakeParm(ref oDsSqlOut, "STATUS", CEnumerator.DBManager.DataTypes.NUMBER, ((int)CEnumerator.ChangeProposal.CRStatus.NEW).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref oDsSqlOut, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref oDsSqlOut, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.Millisecond, false, CEnumerator.Utilities.CustomDateFormat.SYSTEM_DEFINED), CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref oDsSqlOut, "CR_MODE", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["CR_MODE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                // ORDER_ID is included only when the input holds a value. When the cell is DBNull,
                // the parameter is left out of the statement entirely.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDsSqlOut, "ORDER_ID", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                }

                // The master insert is queued first, before any object or request inserts.
                // ExecuteSQL later receives slstParamList in this order.
                slstParamList.Add(CSQLManager.GetSQL((int)CEnumerator.Tables.CR_MST, oDsSqlOut));

                // 6. Form the CR_OBJECTS sql
                if (oDsInput.Tables.Contains("INPUT_CR_OBJECTS") && oDsInput.Tables["INPUT_CR_OBJECTS"] != null && oDsInput.Tables["INPUT_CR_OBJECTS"].Rows.Count > 0)
                {
                    // CR_OBJ_ID is added to the caller's object table and filled per row. Step 7
                    // finds each request's object id there, and the caller sees the ids after the
                    // method returns.
                    if (!oDsInput.Tables["INPUT_CR_OBJECTS"].Columns.Contains("CR_OBJ_ID"))
                        oDsInput.Tables["INPUT_CR_OBJECTS"].Columns.Add("CR_OBJ_ID", typeof(int));
                    CWorkflow oWorkflow = new CWorkflow(ref moBaton);
                    for (int i = 0; i < oDsInput.Tables["INPUT_CR_OBJECTS"].Rows.Count; i++)
                    {
                        int.TryParse(oDsInput.Tables["INPUT_CR_OBJECTS"].Rows[i]["OBJECT_TYPE"].ToString(), out iObjectType);
                        // For a row whose OBJECT_TYPE is not numeric, iObjectType becomes 0.
                        // Enum.TryParse then assigns whatever member, if any, has that value.
                        Enum.TryParse(iObjectType.ToString(), out eObjectType);

                        int.TryParse(oDsInput.Tables["INPUT_CR_OBJECTS"].Rows[i]["OBJECT_ID"].ToString(), out iObjectId);
                        // Each object row takes its own id from GetNextId. These calls happen
                        // before the transaction begins, so ids taken for a CR that later fails
                        // are not handed back by this method.
                        iCrObjectId = GetNextId(CEnumerator.ChangeProposal.Identifiers.CR_OBJ_ID);
                        oDsSqlOut = new DataSet();
                        oDsInput.Tables["INPUT_CR_OBJECTS"].Rows[i]["CR_OBJ_ID"] = iCrObjectId;
                        CSQLManager.MakeParm(ref oDsSqlOut, "CR_OBJ_ID", CEnumerator.DBManager.DataTypes.NUMBER, iCrObjectId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oDsSqlOut, "CR_ID", CEnumerator.DBManager.DataTypes.NUMBER, iCrId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oDsSqlOut, "OBJECT_ID", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["INPUT_CR_OBJECTS"].Rows[i]["OBJECT_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oDsSqlOut, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["INPUT_CR_OBJECTS"].Rows[i]["OBJECT_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oDsSqlOut, "INT_REV_NO", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_CR_OBJECTS"].Rows[i]["INT_REV_NO"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        // The optional columns are tested by string length. DBNull.ToString()
                        // yields an empty string, so a null cell and an empty string both leave
                        // the parameter out. For example, a row with NEXT_LCS_CODE null gets no
                        // NEXT_LCS_CODE parameter.
                        if (oDsInput.Tables["INPUT_CR_OBJECTS"].Rows[i]["NEXT_USER_REV_NO_VALUE"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsSqlOut, "NEXT_USER_REV_NO_VALUE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_CR_OBJECTS"].Rows[i]["NEXT_USER_REV_NO_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        }
                        if (oDsInput.Tables["INPUT_CR_OBJECTS"].Rows[i]["NEXT_USER_REV_NO_INDEX"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsSqlOut, "NEXT_USER_REV_NO_INDEX", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["INPUT_CR_OBJECTS"].Rows[i]["NEXT_USER_REV_NO_INDEX"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        }
                        if (oDsInput.Tables["INPUT_CR_OBJECTS"].Rows[i]["NEXT_LCS_CODE"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsSqlOut, "NEXT_LCS_CODE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_CR_OBJECTS"].Rows[i]["NEXT_LCS_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        }
                        if (oDsInput.Tables["INPUT_CR_OBJECTS"].Rows[i]["NEXT_REV_NO_INDEX"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsSqlOut, "NEXT_REV_NO_INDEX", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["INPUT_CR_OBJECTS"].Rows[i]["NEXT_REV_NO_INDEX"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        }
                        // NEXT_LCS_REV_SERIES_ID and WF_TEAM_ID are checked for column existence
                        // before being read. The other columns read in this loop must be present,
                        // or indexing throws and the catch yields Failure.
                        if (oDsInput.Tables["INPUT_CR_OBJECTS"].Columns.Contains("NEXT_LCS_REV_SERIES_ID") && oDsInput.Tables["INPUT_CR_OBJECTS"].Rows[i]["NEXT_LCS_REV_SERIES_ID"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsSqlOut, "NEXT_LCS_REV_SERIES_ID", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["INPUT_CR_OBJECTS"].Rows[i]["NEXT_LCS_REV_SERIES_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        }
                        // IS_LCS_USER_REV_NO_OVERRIDEN is always passed, even when empty, unlike
                        // the NEXT_* values above.
                        CSQLManager.MakeParm(ref oDsSqlOut, "IS_LCS_USER_REV_NO_OVERRIDEN", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["INPUT_CR_OBJECTS"].Rows[i]["IS_LCS_USER_REV_NO_OVERRIDEN"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        if (oDsInput.Tables["INPUT_CR_OBJECTS"].Columns.Contains("WF_TEAM_ID") && oDsInput.Tables["INPUT_CR_OBJECTS"].Rows[i]["WF_TEAM_ID"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsSqlOut, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["INPUT_CR_OBJECTS"].Rows[i]["WF_TEAM_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        }
                        
                        // OVERRIDEN_BY takes the login name, while CREATED_BY and the other user
                        // columns take the numeric user id as a string.
                        CSQLManager.MakeParm(ref oDsSqlOut, "OVERRIDEN_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oDsSqlOut, "OBJECT_STATUS", CEnumerator.DBManager.DataTypes.NUMBER, ((int)CEnumerator.ChangeProposal.CrObjectStatus.NEW).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oDsSqlOut, "CREATED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oDsSqlOut, "CREATED_ON", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.Millisecond, false, CEnumerator.Utilities.CustomDateFormat.SYSTEM_DEFINED), CEnumerator.DBManager.DBOperators.EQUALTO);
                        
                        // One CR_OBJECTS insert is queued per object row, after the CR_MST insert.
                        slstParamList.Add(CSQLManager.GetSQL((int)CEnumerator.Tables.CR_OBJECTS, oDsSqlOut));
                    }
                }

                // 7. Form the CR_REQUESTS sql
                if (oDsInput.Tables.Contains("INPUT_CR_OBJECTS") && oDsInput.Tables["INPUT_CR_OBJECTS"] != null && oDsInput.Tables["INPUT_CR_OBJECTS"].Rows.Count > 0)
                {
                    // The guard above checks INPUT_CR_OBJECTS, but this loop walks the rows of
                    // INPUT_CR_REQUESTS. Each request gets its own REQUEST_ID from GetNextId.
                    for (int i = 0; i < oDsInput.Tables["INPUT_CR_REQUESTS"].Rows.Count; i++)
                    {
                        iRequestId = GetNextId(CEnumerator.ChangeProposal.Identifiers.REQUEST_ID);
                        
                        // Finds the object row with the same OBJECT_ID and OBJECT_TYPE and reads
                        // the CR_OBJ_ID stored in step 6. The filter is built by string
                        // concatenation, so the values are inserted into the expression as they
                        // stand. When nothing matches, indexing [0] throws, and the catch returns
                        // Failure before any transaction exists.
                        iCrObjectId = Convert.ToInt32(oDsInput.Tables["INPUT_CR_OBJECTS"].Select("OBJECT_ID = " + oDsInput.Tables["INPUT_CR_REQUESTS"].Rows[i]["OBJECT_ID"] + " AND OBJECT_TYPE = " + oDsInput.Tables["INPUT_CR_REQUESTS"].Rows[i]["OBJECT_TYPE"])[0]["CR_OBJ_ID"]);
                        oDsSqlOut = new DataSet();
                        CSQLManager.MakeParm(ref oDsSqlOut, "CR_OBJ_ID", CEnumerator.DBManager.DataTypes.NUMBER, iCrObjectId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oDsSqlOut, "CR_ID", CEnumerator.DBManager.DataTypes.NUMBER, iCrId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oDsSqlOut, "CHANGE_DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_CR_REQUESTS"].Rows[i]["CHANGE_DESCRIPTION"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oDsSqlOut, "REASON_FOR_CHANGE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_CR_REQUESTS"].Rows[i]["REASON_FOR_CHANGE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oDsSqlOut, "CAUSE_CODE", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["INPUT_CR_REQUESTS"].Rows[i]["CAUSE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oDsSqlOut, "PRIORITY", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["INPUT_CR_REQUESTS"].Rows[i]["PRIORITY"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oDsSqlOut, "REQUEST_REMARKS", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_CR_REQUESTS"].Rows[i]["REQUEST_REMARKS"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oDsSqlOut, "REQUEST_ID", CEnumerator.DBManager.DataTypes.NUMBER, iRequestId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oDsSqlOut, "REQUEST_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oDsSqlOut, "REQUEST_ON", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.Millisecond, false, CEnumerator.Utilities.CustomDateFormat.SYSTEM_DEFINED), CEnumerator.DBManager.DBOperators.EQUALTO);
                        
                        CSQLManager.MakeParm(ref oDsSqlOut, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oDsSqlOut, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.Millisecond, false, CEnumerator.Utilities.CustomDateFormat.SYSTEM_DEFINED), CEnumerator.DBManager.DBOperators.EQUALTO);
                        // Requests start in status NEW. In fast-track mode, AcceptRequest later
                        // receives each new REQUEST_ID through the rows added below.
                        CSQLManager.MakeParm(ref oDsSqlOut, "REQUEST_STATUS", CEnumerator.DBManager.DataTypes.NUMBER, ((int)CEnumerator.ChangeProposal.CrRequestStatus.NEW).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        
                        slstParamList.Add(CSQLManager.GetSQL((int)CEnumerator.Tables.CR_REQUESTS, oDsSqlOut));
                        // Each inserted request also gets a row in the AcceptRequest payload, with
                        // null ACCEPT_COMMENTS. This can only happen here, because REQUEST_ID is
                        // known only once it is taken in this loop.
                        if (iSkipSubmitValidation == (int)CEnumerator.ChangeProposal.CreateCRMode.FASTTRACK_CR)
                        {
                            oDrTemp = oDsAcceptRequestData.Tables["INPUT_CR_REQUESTS"].NewRow();
                            oDrTemp["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                            oDrTemp["REQUEST_ID"] = iRequestId;
                            oDrTemp["ACCEPT_COMMENTS"] = DBNull.Value;
                            oDsAcceptRequestData.Tables["INPUT_CR_REQUESTS"].Rows.Add(oDrTemp);
                            oDsAcceptRequestData.AcceptChanges();
                        }
                    }
                }
                // 8. Perform database transaction calls and rollback on failure
                eTransactionStatus = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.BEGIN);
                if (eTransactionStatus == CEnumerator.ReturnCode.Failure)
                {
                    // This returns without setting eReturnCode, so the finally block sees Success
                    // with eTransactionStatus still Failure. It then skips both commit and
                    // rollback.
                    return CEnumerator.ReturnCode.Failure;
                }
                // All queued inserts run together in the order queued: master, objects, then
                // requests. A failure here adds ERR_CR_CREATE, and the finally block rolls back
                // because BEGIN succeeded.
                if (oDBManager.ExecuteSQL(slstParamList) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.CHANGE_PROPOSAL, (int)CMsgManager.CHANGE_PROPOSAL.ERR_CR_CREATE, null));
                    eReturnCode = CEnumerator.ReturnCode.Failure;
                    return eReturnCode;
                }
                // 9. Set the CR id on the input
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("CR_ID"))
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("CR_ID");
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["CR_ID"] = iCrId;
                }
                else
                {
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["CR_ID"] = iCrId;
                }
                // This runs only after the inserts succeed, so the caller's DataSet carries a
                // CR_ID only for a created CR.
                oDsInput.Tables["INPUT_MAIN"].AcceptChanges();
                // STEP 10
                if (oDsInput.Tables["CR_CUSTOM_PROPERTY"] != null && oDsInput.Tables["CR_CUSTOM_PROPERTY"].Rows.Count > 0)
                {
                    oCustomProperties = new CCustomProperties(ref moBaton);
                    oDsCustomProperties = new DataSet();
                    // The schema comes from CCustomProperties. Its INPUT_MAIN receives one header
                    // row for the CR, and INPUT_PROPERTIES receives one row per input property.
                    oDsCustomProperties = oCustomProperties.GetSchemaSaveCustomProperties();
                    if (oDsCustomProperties == null && oDsCustomProperties.Tables.Count < 2)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.PROCESS_CHANGE_MANAGEMENT, (int)CMsgManager.PROCESS_CHANGE_MANAGEMENT.ERR_INVALID_INPUT_XML, slstMessageParams));
                    }
                    oDrTemp = oDsCustomProperties.Tables["INPUT_MAIN"].NewRow();
                    oDrTemp["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                    // Custom properties are keyed to the CR through its new id, passed as a
                    // string, with OBJECT_TYPE set to CR and no revision.
                    oDrTemp["OBJECT_ID"] = iCrId.ToString();
                    oDrTemp["OBJECT_TYPE"] = (int)CEnumerator.Objects.CR;
                    oDrTemp["OBJECT_REV_NO"] = DBNull.Value;
                    oDsCustomProperties.Tables["INPUT_MAIN"].Rows.Add(oDrTemp);
                    for (int iIndex = 0; iIndex < oDsInput.Tables["CR_CUSTOM_PROPERTY"].Rows.Count; iIndex++)
                    {
                        oDrTemp = null;
                        oDrTemp = oDsCustomProperties.Tables["INPUT_PROPERTIES"].NewRow();
                        oDrTemp["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                        oDrTemp["CHAR_FIELD"] = oDsInput.Tables["CR_CUSTOM_PROPERTY"].Rows[iIndex]["CHAR_FIELD"].ToString();
                        oDrTemp["CHAR_VALUE"] = oDsInput.Tables["CR_CUSTOM_PROPERTY"].Rows[iIndex]["CHAR_VALUE"].ToString();
                        // LOV_ID is copied as the raw cell value, so a DBNull stays DBNull.
                        // CHAR_FIELD and CHAR_VALUE are converted to strings instead.
                        oDrTemp["LOV_ID"] = oDsInput.Tables["CR_CUSTOM_PROPERTY"].Rows[iIndex]["LOV_ID"];
                        oDsCustomProperties.Tables["INPUT_PROPERTIES"].Rows.Add(oDrTemp);
                    }

                    oDsCustomProperties.AcceptChanges();
                    // 11. Save Custom Properties
                    if (oCustomProperties.SaveCustomProperties(ref oDsCustomProperties) == CEnumerator.ReturnCode.Failure)
                    {
                        eReturnCode = CEnumerator.ReturnCode.Failure;
                        return eReturnCode;
                    }
                }
                // STEP 11
                if (iSkipSubmitValidation == (int)CEnumerator.ChangeProposal.CreateCRMode.FASTTRACK_CR)
                {
                    //HANDLE ACCEPT REQUESTS CHANGES
                    if (AcceptRequest(oDsAcceptRequestData) == CEnumerator.ReturnCode.Failure)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.PROCESS_CHANGE_MANAGEMENT, (int)CMsgManager.PROCESS_CHANGE_MANAGEMENT.ERR_FAST_TRACK, slstMessageParams));
                        eReturnCode = CEnumerator.ReturnCode.Failure;
                        return eReturnCode;
                    }
                    if (ApproveCR(oDsApproveData) == CEnumerator.ReturnCode.Failure)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.PROCESS_CHANGE_MANAGEMENT, (int)CMsgManager.PROCESS_CHANGE_MANAGEMENT.ERR_FAST_TRACK, slstMessageParams));
                        // On approval failure, any PROCESS_DETAILS rows produced by ApproveCR are
                        // merged into the caller's PROCESS_DETAILS table, so the caller can see
                        // them.
                        if (oDsApproveData.Tables.Contains("PROCESS_DETAILS") && oDsApproveData.Tables["PROCESS_DETAILS"].Rows.Count > 0)
                        {
                            if (oDsInput.Tables.Contains("PROCESS_DETAILS"))
                            {
                                oDsInput.Tables["PROCESS_DETAILS"].Merge(oDsApproveData.Tables["PROCESS_DETAILS"]);
                            }
                        }
                        eReturnCode = CEnumerator.ReturnCode.Failure;
                        return eReturnCode;
                    }

                }

                // The reference number's generation status is updated last, once the CR and its
                // follow-up steps have succeeded.
                CNumberGenerator oNumberGenerator = new CNumberGenerator(ref moBaton);
                // STEP 12
                if (oNumberGenerator.UpdateNumberGenerationStatus(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CR_REF_NO"].ToString(), (int)CEnumerator.Objects.CR, iCrId, false) != CEnumerator.ReturnCode.Success)
                {
                    // A failure here only lowers the result to Partial_Success. The finally block
                    // still commits, so the CR stays created.
                    eReturnCode = CEnumerator.ReturnCode.Partial_Success;
                }
            }

            catch (Exception ex)
            {
                // Any exception, including the invalid-input one thrown at the start, becomes
                // Failure with ERR_CREATE_CR and the exception message as its parameter. The
                // finally block then rolls back only if BEGIN had succeeded.
                eReturnCode = CEnumerator.ReturnCode.Failure;
                slstParam = new List<string>();
                slstParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.PROCESS_CHANGE_MANAGEMENT, (int)CMsgManager.PROCESS_CHANGE_MANAGEMENT.ERR_CREATE_CR, slstParam));
            }
            finally
            {
                // On overall routine success,commit
                if (eReturnCode == CEnumerator.ReturnCode.Success || eReturnCode == CEnumerator.ReturnCode.Partial_Success)
                {
                    // Commit is attempted only when BEGIN succeeded. Resetting eTransactionStatus
                    // first records that the transaction is no longer open.
                    if (eTransactionStatus == CEnumerator.ReturnCode.Success)
                    {
                        eTransactionStatus = CEnumerator.ReturnCode.Failure;
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.COMMIT_TRANSACTION) != CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : Create CR" + "\t" + " Transaction Commit Failed", null);
                            // This change reaches the caller only on paths that did not return
                            // from inside the try block. The success path falls through to the
                            // final return, so a failed commit turns Success or Partial_Success
                            // into Failure.
                            eReturnCode = CEnumerator.ReturnCode.Failure;

                        }
                    }
                }
                else
                {
                    // Every other result reaching this branch is set to Failure here. Values
                    // already captured by an earlier return statement, such as ValidationFailure,
                    // are unaffected.
                    eReturnCode = CEnumerator.ReturnCode.Failure;
                    if (eTransactionStatus == CEnumerator.ReturnCode.Success)
                    {
                        eTransactionStatus = CEnumerator.ReturnCode.Failure;
                        // Rollback covers the transaction begun in step 8. A rollback failure is
                        // only logged, because the result is already Failure.
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.ROLLBACK) != CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : Create CR" + "\t" + " Transaction Rollback Failed", null);
                            eReturnCode = CEnumerator.ReturnCode.Failure;
                        }

                    }
                }

                // EXIT is recorded on every path, after commit or rollback has finished.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiagnostics = null;
                oTools = null;
                oCustomProperties = null;
                oDBManager = null;
                oDsCustomProperties = null;
                oDsApproveData = null;
                oDsAcceptRequestData = null;
                oDrTemp = null;
                slstMessageParams = null;
                slstParam = null;
                slstParamList = null;
                oDtProcessDetails = null;
                oDsSqlOut = null;
            }
            // Reached only when the try block completed without returning. It then yields Success,
            // Partial_Success, or Failure if the commit failed.
            return eReturnCode;
        }
    }
}
