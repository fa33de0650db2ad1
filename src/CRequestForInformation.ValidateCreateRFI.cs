/*
 * Checks an RFI before it is created and reports whether it may be saved. After the input and the
 * caller's module access are checked, the method runs a series of checks: project, unique
 * reference number, conversation text, subject, type, contract references, coordinator, cost
 * impact, schedule impact and target date. Most failed checks add a Critical message to
 * moBaton.Messages and clear a shared flag, so one call can report several problems. A few
 * failures return at once, and so does any exception. Success is returned only if every check
 * passed. As a side effect, the RFI's category is overwritten with the one stored for its type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_DataContract.RequestForInformation;
using Wrench_SQLBank;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using Wrench_Utilities;
using Wrench_MessageBank;

namespace PelvaNix
{

    public partial class CRequestForInformation
    {

        #region Validation Methods

        private CEnumerator.ReturnCode ValidateCreateRFI(RFI oRfi)
        {
            // Starts as UnHandled, so every early return and the exception path report failure.
            // Only the final flag check can turn it into Success.
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.UnHandled;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CSecurity oSecurity;
            CTools oTools = new CTools(ref moBaton);

            DataSet oDataSet = null;
            DataSet oDataSetChild = null;
            List<string> sMessageParameters = null;
            List<string> arrSQLVariables = null;
            string sRFICoOrdinator = string.Empty;
            string sRFITypeFilter = string.Empty;
            // Once cleared, this stays false. The later checks keep running, so all of their
            // messages are collected before the method returns.
            bool bValidationSucceeded = true;
            int iProjectID = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // ORDER_ID must be non-null here because it is cast to int as the project ID
                // further down.
                if (oRfi == null || oRfi.rfiDetails == null || oRfi.rfiDetails.ORDER_ID == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORRESPONDENCE, (int)Messages.NumberRequired, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.UnHandled, null);
                    return iRetVal;
                }

                // No message is added in this method when the generic input validation fails; it
                // simply returns UnHandled.
                if (oUtility.ValidateInputData<RFI>(oRfi) != CEnumerator.ReturnCode.Success)
                {
                    return iRetVal;
                }

                iProjectID = (int)oRfi.rfiDetails.ORDER_ID;

                oSecurity = new CSecurity(ref moBaton);
                // If the caller is not granted RFI module access on this project, the method stops
                // before any other check runs.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.RFI, iProjectID, CEnumerator.RequestForInformation.Security.ModuleAccess, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Granted)
                {
                    return iRetVal;
                }

                // A failed project check only clears the flag, so the remaining checks still run.
                if (ValidateProject(iProjectID) != CEnumerator.ReturnCode.Success)
                {
                    bValidationSucceeded = false;   
                }

                //Check duplicate RFI No.
                if (oRfi.rfiDetails.RFI_REF_NO != null)
                {
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "RFI_REF_NO", CEnumerator.DBManager.DataTypes.String, oRfi.rfiDetails.RFI_REF_NO, CEnumerator.DBManager.DBOperators.EqualTo);
                    if (oDBManager.GetRowCount("RFI_HDR", "RFI_ID", oDataSet) > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORRESPONDENCE, (int)Messages.DuplicateRFINo, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.UnHandled, null);
                        bValidationSucceeded = false;
                    }
                }

                // The conversation text is required. A null at any level of the path, or an empty
                // string, is treated the same way.
                if (oRfi.rfiConversations == null || oRfi.rfiConversations.conversationDetails == null || oRfi.rfiConversations.conversationDetails.CONVERSATION_TEXT == null || oRfi.rfiConversations.conversationDetails.CONVERSATION_TEXT.Length < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORRESPONDENCE, (int)Messages.EmptyConversation, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.UnHandled, null);
                    bValidationSucceeded = false;
                }

                if (oRfi.rfiDetails.RFI_SUBJECT == null || oRfi.rfiDetails.RFI_SUBJECT == string.Empty)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORRESPONDENCE, (int)Messages.EmptySubject, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.UnHandled, null);
                    bValidationSucceeded = false;
                }

                //Types
                sRFITypeFilter = " AND RTM.RFI_TYPE_ID = " + oRfi.rfiDetails.RFI_TYPE_ID + " AND (ORTG.RFI_TYPE_ID IS NULL OR ORG.LOGIN_NAME =*_NCS_SINGLE_QUOTES_*" + (moBaton.msLoginName ?? string.Empty).Replace("'", "''") + "*_NCS_SINGLE_QUOTES_* )";
                // The query takes its values in this order: project ID, the filter above, then the
                // name of the language-specific description field.
                arrSQLVariables = new List<string>();
                arrSQLVariables.Add(oRfi.rfiDetails.ORDER_ID.ToString());
                arrSQLVariables.Add(sRFITypeFilter);
                arrSQLVariables.Add(oTools.GetLanguageSpecificField("OBJECT_TYPE_DESC"));
                oDataSetChild = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.COR, (int)CEnumerator.SQL.COR.GetRequestForInformationType, arrSQLVariables), false);
                
                // If no row comes back, the requested type is unknown or not available to this
                // user on this project, so it is reported as a missing type.
                if (oDataSetChild == null || oDataSetChild.Tables.Count == 0  || oDataSetChild.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORRESPONDENCE, (int)Messages.RFITypeRequired, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.UnHandled, null);
                    bValidationSucceeded = false;
                }
                else
                {
                    // Only the first row is used. Its mandatory-coordinator flag is read as a
                    // string, so only a value that prints as "1" makes the coordinator required.
                    if (oDataSetChild.Tables[0].Rows[0]["IS_RFI_COORDINATOR_MANDATORY"].ToString().Equals("1"))
                    {
                        if (oRfi.rfiDetails.RFI_COORDINATOR == null)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORRESPONDENCE, (int)Messages.RFICoordinatorRequired, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.UnHandled, null);
                            bValidationSucceeded = false;
                        }
                    }
                    // This overwrites the category the caller sent, and the contract check below
                    // uses the new value. An empty or non-numeric column value throws here and is
                    // reported through the catch block.
                    oRfi.rfiDetails.RFI_CATEGORY = Convert.ToInt32(oDataSetChild.Tables[0].Rows[0]["RFI_CATEGORY"].ToString());
                }

                //Contract Clauses
                if (oRfi.rfiDetails.RFI_CATEGORY != 55)
                {
                    if (oRfi.rfiObjects == null || oRfi.rfiObjects.Count() == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORRESPONDENCE, (int)Messages.ContractReferenceRequired, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.UnHandled, null);
                        bValidationSucceeded = false;
                    }
                }

                //Coordinator
                if (oRfi.rfiDetails.RFI_COORDINATOR != null)
                {
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.Number, oRfi.rfiDetails.RFI_COORDINATOR.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    if (oDBManager.GetFieldValue("USER_MSTR", "LOGIN_NAME", ref sRFICoOrdinator, oDataSet) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORRESPONDENCE, (int)Messages.InvalidCoordinator, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.UnHandled, null);
                        bValidationSucceeded = false;
                    }
                    else if (oSecurity.CheckSecurity(CEnumerator.Objects.Project, iProjectID, CEnumerator.Project.Security.ExternalUsers, sRFICoOrdinator, false) != CEnumerator.SecurityAccess.Granted)
                    {
                        return iRetVal;
                    }
                }

                //Cost Impact
                if (oRfi.rfiDetails.HAS_COST_IMPACT != null && oRfi.rfiDetails.HAS_COST_IMPACT == 1 )
                {
                    if (oRfi.rfiDetails.COST_CODE_ID != null && oRfi.rfiDetails.COST_CODE_ID != Int32.MinValue)
                    {
                        arrSQLVariables = new List<string>();
                        arrSQLVariables.Add(iProjectID.ToString());
                        arrSQLVariables.Add(" AND CCM.COST_CODE_ID = " + oRfi.rfiDetails.COST_CODE_ID.Value);
                        oDataSetChild = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.FIN, (int)CEnumerator.SQL.FIN.GetCostCodeList, arrSQLVariables), false);

                        if (oDataSetChild == null || oDataSetChild.Tables.Count == 0 || oDataSetChild.Tables[0].Rows.Count == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORRESPONDENCE, (int)Messages.InvalidCostCode, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.UnHandled, null);
                            bValidationSucceeded = false;
                        }
                    }
                }
                else if ((oRfi.rfiDetails.COST_IMPACT_AMOUNT != null && oRfi.rfiDetails.COST_IMPACT_AMOUNT > 0) || (oRfi.rfiDetails.COST_CODE_ID != null && oRfi.rfiDetails.COST_CODE_ID > 0))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORRESPONDENCE, (int)Messages.CostImpactHasValueButNotChecked, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.UnHandled, null);
                    bValidationSucceeded = false;
                }

                //Schedule Impact
                if (oRfi.rfiDetails.HAS_SCHEDULE_IMPACT != null && oRfi.rfiDetails.HAS_SCHEDULE_IMPACT == 1)
                {
                    if (oRfi.rfiDetails.TASK_ID != null)
                    {
                        arrSQLVariables = new List<string>();
                        arrSQLVariables.Add(oRfi.rfiDetails.TASK_ID.ToString());
                        arrSQLVariables.Add(iProjectID.ToString());
                        oDataSetChild = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.SCD, (int)CEnumerator.SQL.SCD.GetWBSObjective, arrSQLVariables), false);
                        if (oDataSetChild == null || oDataSetChild.Tables.Count == 0 || oDataSetChild.Tables[0].Rows.Count == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORRESPONDENCE, (int)Messages.InvalidWBS, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.UnHandled, null);
                            bValidationSucceeded = false;
                        }
                    }
                }
                else if ((oRfi.rfiDetails.SCHEDULE_IMPACT_DAYS != null && oRfi.rfiDetails.SCHEDULE_IMPACT_DAYS > 0) || (oRfi.rfiDetails.TASK_ID != null && oRfi.rfiDetails.TASK_ID > 0))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORRESPONDENCE, (int)Messages.ScheduleImpactHasValueButNotChecked, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.UnHandled, null);
                    bValidationSucceeded = false;
                }

                if (oRfi.rfiDetails.TARGET_DATE != null)
                {

                    // Only the date parts are compared, so a target of today passes and a target
                    // of yesterday fails. The value goes through a string conversion first, which
                    // depends on the current culture's date format.
                    if (Convert.ToDateTime(oRfi.rfiDetails.TARGET_DATE.ToString()).Date < DateTime.Now.Date)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORRESPONDENCE, (int)Messages.TargetTimeCannotLessThanNow, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.UnHandled, null);
                        bValidationSucceeded = false;
                    }
                }

                if (bValidationSucceeded)
                {
                    iRetVal = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oEx)
            {
                // The exception text becomes a message parameter. iRetVal is still UnHandled at
                // this point, so the method reports failure.
                sMessageParameters = new List<string>();
                sMessageParameters.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORRESPONDENCE, (int)Messages.Exception, sMessageParameters, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.UnHandled, null);
            }
            finally
            {
                // This runs on every exit from the try block, including the early returns, so each
                // Start diagnosis above is matched by an End.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBManager = null;
                oUtility = null;
                sMessageParameters = null;
            }

            return iRetVal;

        }
        #endregion
    }
}
