/*
 * Checks whether a CR may be submitted, and flushes a CR's workflow run and then returns the CR
 * row to the backlog. Both methods report problems by adding messages to the shared moBaton, which
 * also supplies the login name, user id and client time zone. ValidateSubmitCR runs a series of
 * database checks and collects every failure before returning Successful or Failed.
 * FlushCRWorkflow works in a fixed order: validate, load the FLUSH_WF input schema, find the CR's
 * run id, flush the workflow, then update the CR row. It stops with Failed at the first step that
 * does not succeed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.ChangeManagement;
using Wrench_DataContract.ShortMessage;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.Objects;
using ShortMessage = Wrench_DataContract.ShortMessage.ShortMessage;

namespace PelvaNix
{
    public partial class CChangeManagement
    {
        /// <summary>
        /// Returns Successful only when every check passes. Most checks add a message, clear
        /// bResult and carry on, so one call can report several problems. A null input, a missing
        /// CR row, and the two creator or category rejections near the end return at once.
        /// </summary>
        private ReturnCode ValidateSubmitCR(SubmitCR oSubmitCR)
        {
            ReturnCode lRetCode = ReturnCode.Failed;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CCustomProperties oCustomProperties = new CCustomProperties(ref moBaton);
            CDocument oDocument = new CDocument(ref moBaton);
            List<string> lsMessageParameters = null;
            List<string> lsOutParam = null;
            List<string> lsSQLParam = null;
            DataSet oParamDS = null;
            DataSet oParamDS1 = null;
            DataSet moDataSet = null;
            DataSet moDataSet1 = null;
            DataSet moPreProcessDS = null;
            DataSet oCRDataset = null;
            // Every failing check sets this to false, and lRetCode becomes Successful only at the
            // very end if it is still true.
            Boolean bResult = true;
            int iCRID = -1;
            int iChacksFlag = -1;
            int iCheckedOutCount = -1;
            string sObjectList = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.FunctionEntry);
                //Check input 

                if (oSubmitCR == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHANGEMANAGEMENT, ECS.INP_PARAM_NULL),
                            string.Empty, -1, -1, string.Empty, 1);
                    return lRetCode;
                }
                // CR_ID is parsed from its string form. If parsing fails, TryParse sets iCRID to 0
                // rather than leaving -1, so the queries below run with 0.
                int.TryParse(oSubmitCR.CR_ID.ToString(), out iCRID);
                lsSQLParam = new List<string>();
                lsSQLParam.Add(iCRID.ToString());
                lsOutParam = new List<string>();
                lsOutParam.Add(CSQLManager.GetSQL(Modules.CHANGEMANAGEMENT, ECQ.GetCRInfo, lsSQLParam));
                // The first row of this result is kept for later: STATUS is read here, and
                // CR_CATEGORY and CREATED_BY are read in the final stage.
                oCRDataset = oDBManager.GetData(lsOutParam);

                // Validation stops here because every later step reads the CR row.
                if (oCRDataset == null || oCRDataset.Tables.Count < 1 || oCRDataset.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHANGEMANAGEMENT, ECF.InvalidRequest),
                            string.Empty, -1, -1, string.Empty, 1);
                    bResult = false;
                    return lRetCode;
                }

                // STATUS is converted through its string form, so an empty value throws and ends
                // in the Fatal message. A status other than Draft is reported, but validation
                // continues.
                if (Convert.ToInt32(oCRDataset.Tables[0].Rows[0]["STATUS"].ToString()) != (int)(CEnumerator.ECR.CRStatus.Draft))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHANGEMANAGEMENT, ECS.InvalidCRStatus),
                            string.Empty, -1, -1, string.Empty, 1);
                    bResult = false;
                }
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Needs Modify access on the ChangeProposal for the current login. A denial fails
                // validation without this method adding any message of its own.
                if (oSecurity.CheckSecurity<CEnumerator.ChangeProposal.Security>(Objects.ChangeProposal, iCRID, CEnumerator.ChangeProposal.Security.Modify, moBaton.msLoginName) != SecurityAccess.Allow)
                {
                    bResult = false;
                }
                //Check if  objects associted with CR 
                moPreProcessDS = new DataSet();
                CSQLManager.MakeParm(ref moPreProcessDS, "CR_ID", DBManager.DataTypes.Int, iCRID.ToString(), DBManager.DBOperators.Equal);
                // Counts the CR_OBJECTS rows for this CR; a count of zero means there is nothing
                // to submit.
                if (oDBManager.GetRowCount("CR_OBJECTS", "CR_ID", moPreProcessDS) <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHANGEMANAGEMENT, ECS.NO_CR_OBJECT),
                            string.Empty, -1, -1, string.Empty, 1);
                    bResult = false;
                }
                lsSQLParam = new List<string>();
                lsSQLParam.Add(iCRID.ToString());
                lsOutParam = new List<string>();
                lsOutParam.Add(CSQLManager.GetSQL(Modules.CHANGEMANAGEMENT, ECQ.CHECK_CR_WO, lsSQLParam));
                moDataSet = oDBManager.GetData(lsOutParam);
                // Any row returned by CHECK_CR_WO counts as a blocking association.
                if (moDataSet != null && moDataSet.Tables.Count > 0 && moDataSet.Tables[0].Rows.Count > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHANGEMANAGEMENT, ECS.OBJ_ASSOC_WITH_CR),
                           string.Empty, -1, -1, string.Empty, 1);
                    bResult = false;
                }
                //Get CR Object list
                lsSQLParam = new List<string>();
                lsSQLParam.Add(iCRID.ToString());
                lsOutParam = new List<string>();
                lsOutParam.Add(CSQLManager.GetSQL(Modules.CHANGEMANAGEMENT, ECQ.GetCRObjectsList, lsSQLParam));
                moDataSet = oDBManager.GetData(lsOutParam);
                if (moDataSet == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHANGEMANAGEMENT, ECF.InvalidRequest),
                            string.Empty, -1, -1, string.Empty, 1);
                    bResult = false;
                }
                // Only the first row's CHECKEDOUT_COUNT is read. For example, 2 blocks the
                // submission and 0 lets it pass.
                if (moDataSet != null && moDataSet.Tables.Count > 0 && moDataSet.Tables[0].Rows.Count > 0 && Convert.ToInt32(moDataSet.Tables[0].Rows[0]["CHECKEDOUT_COUNT"].ToString()) > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHANGEMANAGEMENT, ECS.CheckedOutObjectsExists),
                            string.Empty, -1, -1, string.Empty, 1);
                    bResult = false;
                }
                //Check Mandatory Custom Properties if any
                CCustomProperties oCustProp = new CCustomProperties(ref moBaton);
                // Only an explicit Failed from the mandatory property check counts against
                // submission; any other return code passes.
                if (oCustProp.CheckMandatoryCustomProperties(iCRID, 0, (Objects)Objects.ChangeProposal, -1) == ReturnCode.Failed)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CUSTOMPROPERTIES, ECTCP.MANDATORY_WARNING_MSG_CR_OPEN),
                            string.Empty, -1, -1, string.Empty, 1);
                    bResult = false;
                }

                //Get Objects Info 
                lsOutParam = new List<string>();
                lsSQLParam = new List<string>();
                lsSQLParam.Add(iCRID.ToString());
                // The query keeps only the fields used in the loop and sorts by OBJECT_TYPE
                // ascending, so rows are checked grouped by type.
                lsOutParam.Add(CSQLManager.MakeOrder(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.CHANGEMANAGEMENT, ECQ.GetCRObjects, lsSQLParam), "OBJECT_ID,OBJECT_TYPE,OBJECT_NAME,OBJECT_STATUS,OBJECT_NEXT_REVISION,OBJECT_CHECK_OUT_STATUS,NEXT_USER_REV_NO_VALUE,NEXT_USER_REV_NO_INDEX"), "OBJECT_TYPE", DBManager.OrderBy.Ascending));
                moDataSet = oDBManager.GetData(lsOutParam);
                for (int iCount = 0; iCount < moDataSet.Tables[0].Rows.Count; iCount++)
                {
                    // Both are reset for each row so that values from the previous row cannot
                    // carry over. An empty field leaves -1, and an unparsable one becomes 0
                    // through TryParse.
                    iChacksFlag = -1;
                    iCheckedOutCount = -1;
                    sObjectList = string.Empty;
                    //check user revision and next transaction
                    if (moDataSet.Tables[0].Rows[iCount]["OBJECT_TYPE"].ToString().Length > 0)
                    {
                        // Despite its name, iCheckedOutCount holds this row's OBJECT_TYPE code,
                        // which is compared with Objects.Document below.
                        int.TryParse(moDataSet.Tables[0].Rows[iCount]["OBJECT_TYPE"].ToString(), out iCheckedOutCount);
                    }
                    if (moDataSet.Tables[0].Rows[iCount]["OBJECT_ID"].ToString().Length > 0)
                    {
                        // iChacksFlag holds this row's OBJECT_ID, which serves as the document id
                        // in the revision queries.
                        int.TryParse(moDataSet.Tables[0].Rows[iCount]["OBJECT_ID"].ToString(), out iChacksFlag);
                    }
                    if (moDataSet.Tables[0].Rows[iCount]["OBJECT_NAME"].ToString().Length > 0)
                    {
                        string val = moDataSet.Tables[0].Rows[iCount]["OBJECT_NAME"].ToString();
                    }
                    // A missing next revision is reported once per row, so two such rows add two
                    // messages.
                    if (moDataSet.Tables[0].Rows[iCount]["OBJECT_NEXT_REVISION"] == System.DBNull.Value)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHANGEMANAGEMENT, ECS.INVALID_NEXT_STATUS),
                            string.Empty, -1, -1, string.Empty, 1);
                        bResult = false;
                    }
                    // based on object type , check revision
                    if (iCheckedOutCount == (int)Objects.Document)
                    {
                        lsSQLParam = new List<string>();
                        lsSQLParam.Add(iChacksFlag.ToString());
                        oParamDS1 = new DataSet();
                        oParamDS1 = oDBManager.GetData((CSQLManager.GetSQL(Modules.DOCUMENT, ECQ.GetDocumentAllowMultRev, lsSQLParam)));
                        // The check applies only when a row comes back and ALLOW_MULT_DOC_REV is
                        // anything other than "1". No row, or "1", skips it.
                        if (oParamDS1 != null && oParamDS1.Tables.Count > 0 && oParamDS1.Tables[0].Rows.Count > 0
                            && !oParamDS1.Tables[0].Rows[0]["ALLOW_MULT_DOC_REV"].ToString().Equals("1"))
                        {
                            // Both the next user revision value and its index must be non-empty,
                            // and DBNull reads as an empty string. For example, value "B" with an
                            // empty index gives REVISION_INFORMATION.
                            if (moDataSet.Tables[0].Rows[iCount]["NEXT_USER_REV_NO_VALUE"] != null && moDataSet.Tables[0].Rows[iCount]["NEXT_USER_REV_NO_VALUE"].ToString().Length > 0 &&
                                    moDataSet.Tables[0].Rows[iCount]["NEXT_USER_REV_NO_INDEX"] != null && moDataSet.Tables[0].Rows[iCount]["NEXT_USER_REV_NO_INDEX"].ToString().Length > 0)
                            {
                                // Rejects a proposed user revision that already exists for this
                                // document.
                                if (oDocument.IsUserRevisionExits(iChacksFlag, moDataSet.Tables[0].Rows[iCount]["NEXT_USER_REV_NO_VALUE"].ToString()))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, ECDOCUMENT.INVALID_USER_REVISION),
                                        string.Empty, -1, -1, string.Empty, 1);
                                    bResult = false;
                                }
                            }
                            else
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, ECDOCUMENT.REVISION_INFORMATION),
                                        string.Empty, -1, -1, string.Empty, 1);
                                bResult = false;
                            }
                        }
                    }
                }
                //check category initiate action
                if (bResult == true)
                {
                    lsOutParam = new List<string>();
                    lsSQLParam = new List<string>();
                    // The CR's category selects which type-category usage settings apply.
                    lsSQLParam.Add(oCRDataset.Tables[0].Rows[0]["CR_CATEGORY"].ToString());
                    lsOutParam.Add(CSQLManager.GetSQL(Modules.CHANGEMANAGEMENT, ECQ.GetCRTypeCategoryUsages, lsSQLParam));
                    moDataSet1 = oDBManager.GetData(lsOutParam);
                    if (moDataSet1 == null || moDataSet1.Tables.Count < 1 || moDataSet1.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHANGEMANAGEMENT, ECS.InvalidRequest),
                            string.Empty, -1, -1, string.Empty, 1);
                        bResult = false;
                    }
                    else
                    {
                        // Only the creator may submit (CREATED_BY compared as text with iUserId),
                        // or a login equal to ADMIN in any letter case; for example, "admin"
                        // passes. Any other user is rejected at once.
                        if (!oCRDataset.Tables[0].Rows[0]["CREATED_BY"].ToString().Equals(moBaton.iUserId.ToString()) && !moBaton.msLoginName.ToUpper().Equals("ADMIN"))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHANGEMANAGEMENT, ECS.CANNOT_SUBMIT_OTHERS_CR),
                               string.Empty, -1, -1, string.Empty, 1);
                            bResult = false;
                            return lRetCode;
                        }
                        // A category set to approve CRs without submission cannot be sent for
                        // review, so the method returns immediately.
                        if (moDataSet1.Tables[0].Rows[0]["APPROVE_CR_WITHOUT_SUBMISSION"].ToString().Equals("1"))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHANGEMANAGEMENT, ECS.CANNOT_SEND_EDIT_DELETE_CR_FOR_REVIEW),
                             string.Empty, -1, -1, string.Empty, 1);
                            bResult = false;
                            return lRetCode;
                        }

                        if (bResult == true)
                        {
                            // A workflow is required: WF_ID must be present and match a
                            // WF_TEAM_MST row by WF_TEAM_ID. Missing details, a missing id and an
                            // unknown id all give the same INVALID_WORKFLOW message.
                            if (oSubmitCR.submitWFDetails != null && oSubmitCR.submitWFDetails.WF_ID != null)
                            {
                                moPreProcessDS = new DataSet();
                                CSQLManager.MakeParm(ref moPreProcessDS, "WF_TEAM_ID", DBManager.DataTypes.Int, oSubmitCR.submitWFDetails.WF_ID.ToString(), DBManager.DBOperators.Equal);
                                if (oDBManager.GetRowCount("WF_TEAM_MST", "WF_TEAM_ID", moPreProcessDS) <= 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHANGEMANAGEMENT, ECS.INVALID_WORKFLOW),
                                   string.Empty, -1, -1, string.Empty, 1);
                                    bResult = false;
                                }
                            }
                            else
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHANGEMANAGEMENT, ECS.INVALID_WORKFLOW),
                                string.Empty, -1, -1, string.Empty, 1);
                                bResult = false;
                            }
                        }
                    }
                }

                if (bResult)
                    lRetCode = ReturnCode.Successful;
            }
            catch (Exception oEx)
            {
                // Any exception becomes a Fatal message carrying the exception text, and lRetCode
                // stays Failed.
                lsMessageParameters = new List<string>();
                lsMessageParameters.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHANGEMANAGEMENT, ECS.Fatal, lsMessageParameters),
                    string.Empty, -1, -1, string.Empty, 1);
            }
            finally
            {
                // The finally block also runs on the early returns, so the exit diagnosis is
                // logged on every path.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.FunctionExit);
                oDiagnostics = null;
                oDBManager = null;
                oParamDS = null;
                oParamDS1 = null;
                moDataSet = null;
                moDataSet1 = null;
                lsMessageParameters = null;
                lsOutParam = null;
                lsSQLParam = null;
            }
            return lRetCode;
        }
        
        /// <summary>
        /// Each step runs only if the previous one succeeded, and any failure returns Failed at
        /// once. The CR row is rewritten only after the workflow flush reports success.
        /// </summary>
        public ReturnCode FlushCRWorkflow(FlushCRWF oFlushCRWF)
        {
            ReturnCode lRetCode = ReturnCode.Failed;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CWorkflow wObj = null;
            CDBManager oDBManager = null;
            List<string> lsMessageParameters = null;
            DataSet moDataSet = null;
            List<string> lsOutParam = null;
            DataSet moDataset = null;
            DataRow oRow = null;
            string objIdList = string.Empty;
            DataSet moDataSet1 = null;
            List<ShortMessage> messages = new List<ShortMessage>();
            List<string> arrSQLParam = null;
            string sDataMask = string.Empty;
            string sSelectStatement = string.Empty;
            int iRunId = 0;
            string sObjType = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.FunctionEntry);
                oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);

                //Check input 
                if (oFlushCRWF == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHANGEMANAGEMENT, ECS.INP_PARAM_NULL),
                           string.Empty, -1, -1, string.Empty, 1);
                    return lRetCode;
                }
                // ValidateFlushCRWorkflow alone decides this; on failure, this method adds no
                // message of its own.
                if (ValidateFlushCRWorkflow(oFlushCRWF) == ReturnCode.Failed)
                {
                    return lRetCode;
                }
                lsOutParam = new List<string>();
                wObj = new CWorkflow(ref moBaton);

                moDataSet = new DataSet();
                // The schema fills moDataSet with the INPUT_MAIN table that is filled in below.
                if (wObj.GetInputSchema(CEnumerator.Workflow.Operations.FLUSH_WF, ref moDataSet) != ReturnCode.Successful)
                {
                    return lRetCode;
                }
                moDataSet1 = new DataSet();
                // The run is looked up by the CR id together with the workflow module's type code
                // for ChangeProposal, so a run with the same numeric id but another object type
                // does not match.
                sObjType = CSQLManager.GetObjectTypeCode(Objects.ChangeProposal, Modules.WORKFLOW);

                CSQLManager.MakeParm(ref moDataSet1, "OBJECT_ID", DBManager.DataTypes.Int, oFlushCRWF.CR_ID.ToString(), DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref moDataSet1, "OBJECT_TYPE", DBManager.DataTypes.String, sObjType, DBManager.DBOperators.Equal);
                // RUN_ID is read into iRunId; any result other than Successful ends the call.
                if (oDBManager.GetFieldValue<int>("WF_RUN", "RUN_ID", ref iRunId, moDataSet1) != ReturnCode.Successful)
                {
                    return lRetCode;
                }
                // A single INPUT_MAIN row carries the request's PROCESS_ID and the run id just
                // found.
                oRow = moDataSet.Tables["INPUT_MAIN"].NewRow();
                oRow["PROCESS_ID"] = oFlushCRWF.PROCESS_ID;
                oRow["RUN_ID"] = iRunId;
                moDataSet.Tables["INPUT_MAIN"].Rows.Add(oRow);
                // AcceptChanges commits the added row, so its RowState is Unchanged when the
                // dataset is passed to WFOperations.
                moDataSet.AcceptChanges();
                moDataSet1 = new DataSet();
                if (wObj.WFOperations(CEnumerator.Workflow.Operations.FLUSH_WF, ref moDataSet, messages) != ReturnCode.Successful)
                {
                    return lRetCode;
                }

                #region Data Prep
                arrSQLParam = new List<string>();
                sDataMask = null;
                moDataSet1 = new DataSet();
                // The SET clause returns the CR to IN_BACKLOG and resets the submission fields:
                // SUBMITTED_ON to null and SUBMITTED_BY to int.MinValue, passed as the text
                // "-2147483648".
                CSQLManager.MakeParm(ref moDataSet1, "STATUS", DBManager.DataTypes.Int, ((int)CEnumerator.ECR.CRStatus.IN_BACKLOG).ToString(), DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref moDataSet1, "SUBMITTED_ON", DBManager.DataTypes.Date, (string)null, DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref moDataSet1, "SUBMITTED_BY", DBManager.DataTypes.Int, int.MinValue.ToString(), DBManager.DBOperators.Equal);
                // The SET text is built with the client time zone and becomes the first FLUSH_CR
                // parameter, with the CR id as the second.
                sDataMask = CSQLManager.GetSetStatement(moBaton.clientTimeZone, moDataSet1);
                arrSQLParam.Add(sDataMask);
                arrSQLParam.Add(oFlushCRWF.CR_ID.ToString());
                #endregion

                lsOutParam = new List<string>();
                lsOutParam.Add(CSQLManager.GetSQL(Modules.CHANGEMANAGEMENT, ECQ.FLUSH_CR, arrSQLParam));
                // The list holds exactly the one FLUSH_CR statement just added.
                if (lsOutParam.Count > 0)
                {
                    // If the update fails, the method returns Failed even though the workflow
                    // flush above has already completed.
                    if (oDBManager.ExecuteSQL(lsOutParam) != ReturnCode.Successful)
                    {
                        return lRetCode;
                    }
                    lRetCode = ReturnCode.Successful;
                }


            }
            catch (Exception oEx)
            {
                // Any exception becomes a Fatal message carrying the exception text, and lRetCode
                // stays Failed.
                lsMessageParameters = new List<string>();
                lsMessageParameters.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHANGEMANAGEMENT, ECS.Fatal, lsMessageParameters),
                    string.Empty, -1, -1, string.Empty, 1);
            }
            finally
            {
                // The finally block also runs on the early returns, so the exit diagnosis is
                // logged on every path.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.FunctionExit);
                oDiagnostics = null;
                oDBManager = null;
                wObj = null;
                moDataSet = null;
                moDataset = null;
                moDataSet1 = null;
                lsMessageParameters = null;
                lsOutParam = null;
            }
            return lRetCode;
        }
        
    }
}
