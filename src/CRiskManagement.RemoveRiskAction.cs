/*
 * Reads, checks and deletes risk action items for the partial CRiskManagement class. Outcomes are
 * reported through messages and status on the shared moBaton rather than through exceptions.
 * GetRiskActionList turns a request's RISK_ID property and optional filter criteria into one named
 * query and returns the DBManager result. ValidateRemoveRiskAction and RemoveRiskAction look up
 * the action with the same validation query but keep different columns: the first compares owner
 * and creator with the current user, the second reads name, status and risk id to drive the
 * delete. RemoveRiskAction runs three delete statements, writes its audit entry only after they
 * succeed, and sends any prepared mail on a background task.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Wrench_DataContract.Mail;
using Wrench_DataContract.RiskManagement;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
    public partial class CRiskManagement
    {
        /// <summary>
        /// Returns null, with a message and ProcessStatus -1, when the request or its properties
        /// are missing or no usable risk id is found. Otherwise it returns whatever GetData yields
        /// for the RISK_ACTION_DETAILS query and sets ProcessStatus 1. On an exception only an
        /// error message is added, ProcessStatus is left as it was, and the result is null or an
        /// empty DataResponse depending on how far the method got.
        /// </summary>
        public DataResponse GetRiskActionList(DataRequest oRiskActionListRequest)
        {

            Wrench_Utilities.CDiagnostics moDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            CUtility moUtility = null;
            List<String> moMessageParameters = null;
            List<String> moParameter = null;
            Dictionary<string, string> moDictionary = null;
            DataResponse oRiskActionListResponse = null;
            String msCondition = String.Empty;
            // Sentinel -1 stays in place unless a RISK_ID property is found, and any value below 1
            // is rejected further down.
            long mnRiskId = -1;


            try
            {
                moDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EnterMethod);
                if (oRiskActionListRequest == null || oRiskActionListRequest.objectProperties == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage
                   (Wrench_Shared.CEnumerator.Modules.RISKMANAGEMENT, 2, null, 1));
                    moBaton.Messages.ProcessStatus = -1;
                    return oRiskActionListResponse;
                }

                // Property names are matched through ToUpper, so any letter case works, but the
                // value must be a boxed long. An int or string value is ignored and the id stays
                // -1. When several RISK_ID entries are present, the last one wins.
                for (Int32 i = 0; i < oRiskActionListRequest.objectProperties.Count; i++)
                {
                    if (oRiskActionListRequest.objectProperties[i].PROPERTY is string && (oRiskActionListRequest.objectProperties[i].PROPERTY as string).ToUpper() == "RISK_ID" && oRiskActionListRequest.objectProperties[i].PROPERTY_VALUE is long)
                    {
                        mnRiskId = (long)oRiskActionListRequest.objectProperties[i].PROPERTY_VALUE;
                    }
                }

                moUtility = new CUtility(ref moBaton);


                if (oRiskActionListRequest.filterCriteria != null && oRiskActionListRequest.filterCriteria.Count > 0)
                {
                    // A non-empty filter is wrapped so it can follow other conditions as one extra
                    // AND term; for example, a condition STATUS = 1 becomes " AND ( STATUS = 1 )".
                    msCondition = moUtility.MakeFilterCondition(oRiskActionListRequest.filterCriteria);
                    if (msCondition.Length > 0)
                    {
                        msCondition = " AND " + "( " + msCondition + " )";
                    }
                }
                // Both the -1 sentinel and any supplied id of 0 or less end here, before any
                // database object is created.
                if (mnRiskId < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage
                        (Wrench_Shared.CEnumerator.Modules.DATALINE, 2, null, 1));
                    moBaton.Messages.ProcessStatus = -1;
                    return oRiskActionListResponse;
                }

                moDictionary = new Dictionary<string, string>();
                Wrench_Utilities.CDBManager moDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                oRiskActionListResponse = new DataResponse();
                // The query template receives two positional parameters, the risk id first and the
                // filter clause second. An empty string is passed when there is no filter so the
                // parameter count stays the same.
                moParameter = new List<string>();
                moParameter.Add(mnRiskId.ToString());
                if (msCondition.Length > 0)
                {
                    moParameter.Add(msCondition);
                }
                else
                {
                    moParameter.Add(string.Empty);
                }
                moDictionary.Add("RISK_ACTION_DETAILS", Wrench_SQLBank.CSQLManager.GetSQL
                    (Wrench_Shared.CEnumerator.Modules.RISKMANAGEMENT, (Int32)Wrench_Shared.CEnumerator.Queries.GET_RISK_ACTION_DETAILS, moParameter));

                // Replaces the empty DataResponse created above, so the method hands back the
                // DBManager's object directly.
                oRiskActionListResponse = moDBManager.GetData(moDictionary, false, null);

                moBaton.Messages.ProcessStatus = 1;

            }
            catch (Exception ex)
            {
                moMessageParameters = new List<string>();
                moMessageParameters.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage
                   (Wrench_Shared.CEnumerator.Modules.RISKMANAGEMENT,
                   1, moMessageParameters, 1));

            }
            finally
            {
                // Exit diagnosis is logged on every path, including the early returns inside the
                // try block.
                moDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ExitMethod);
                moDiagnostics = null;
                moMessageParameters = null;
                moParameter = null;
                moDictionary = null;
            }
            return oRiskActionListResponse;
        }

        /// <summary>
        /// Returns SUCCESS only when the action exists and the current user is both the risk owner
        /// and the risk creator. Every other outcome returns MINUS_ONE, with message 2 for missing
        /// input, 53 for a missing action, 62 for a user mismatch or 1 for an exception.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateRemoveRiskAction(RiskActionDetail oRemoveRiskAction)
        {
            Wrench_Shared.CEnumerator.ReturnCode mnReturnCode = Wrench_Shared.CEnumerator.ReturnCode.MINUS_ONE;
            Wrench_Utilities.CDiagnostics moDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            DataSet moRiskActionDataSet = null;
            List<String> moMessageParameters = null;
            List<string> moParameters = null;
            List<SQL> moSQL = null;
            bool validationPassed = true;

            try
            {
                moDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EnterMethod);

                if (oRemoveRiskAction == null || oRemoveRiskAction.riskAction == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage
                    (Wrench_Shared.CEnumerator.Modules.RISKMANAGEMENT, 2, null, 1));
                    return mnReturnCode;
                }

                Wrench_Utilities.CDBManager moDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                moParameters = new List<string>();
                // RISK_ACTION_ID is nullable. Reading .Value when it has no value throws
                // InvalidOperationException, which the catch turns into message 1 and a MINUS_ONE
                // result.
                moParameters.Add(oRemoveRiskAction.riskAction.RISK_ACTION_ID.Value.ToString());
                moSQL = new List<SQL>();
                // FilterFields narrows the shared validation query to the three columns this check
                // reads; RemoveRiskAction uses the same query with a different column list.
                moSQL.Add(new SQL()
                {
                    Query = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL
                    (Wrench_Shared.CEnumerator.Modules.RISKMANAGEMENT,
                    (Int32)Wrench_Shared.CEnumerator.Queries.GET_RISK_ACTION_DETAIL_FOR_VALIDATION),
                    "RISK_ID,RISK_OWNER,RISK_CREATED_BY"),
                    Parameter = moParameters
                });
                moRiskActionDataSet = new DataSet();
                moRiskActionDataSet = moDBManager.GetData(moSQL, false);

                // A null DataSet, no tables or no rows are all treated as the action not existing.
                if (moRiskActionDataSet == null || moRiskActionDataSet.Tables.Count < 1 || moRiskActionDataSet.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage
                        (Wrench_Shared.CEnumerator.Modules.RISKMANAGEMENT, 53, null, 1));
                    return mnReturnCode;
                }

                // The two comparisons are joined by ||, so the check fails if the user differs
                // from either column; user 7 with owner 7 and creator 9 is rejected. The direct
                // (Int32) casts throw if a column is DBNull or another numeric type, ending in the
                // catch.
                if (moBaton.iUserId != (System.Int32)moRiskActionDataSet.Tables[0].Rows[0]["RISK_OWNER"]
                    || moBaton.iUserId != (System.Int32)moRiskActionDataSet.Tables[0].Rows[0]["RISK_CREATED_BY"])
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage
                    (Wrench_Shared.CEnumerator.Modules.RISKMANAGEMENT, 62, null, 1));
                    validationPassed = false;                    
                }

                if (validationPassed)
                {
                    mnReturnCode = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception ex)
            {
                moMessageParameters = new List<string>();
                moMessageParameters.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage
                   (Wrench_Shared.CEnumerator.Modules.RISKMANAGEMENT,
                   1, moMessageParameters, 1));
            }
            finally
            {
                moDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ExitMethod);
                moDiagnostics = null;
                moMessageParameters = null;
                moRiskActionDataSet = null;
                moParameters = null;
                moSQL = null;
            }

            return mnReturnCode;
        }

        /// <summary>
        /// Deletes one risk action and returns SUCCESS only when the delete batch reports SUCCESS.
        /// Missing input, a missing action or an exception leave MINUS_ONE with a message on
        /// moBaton. The audit log is persisted and mail is sent only after the deletes succeed, so
        /// a failed batch leaves neither.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode RemoveRiskAction(RiskActionDetail oRemoveRiskAction)
        {
            Wrench_Shared.CEnumerator.ReturnCode mnResult = Wrench_Shared.CEnumerator.ReturnCode.MINUS_ONE;
            Wrench_Utilities.CDiagnostics moDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager moDBManager = null;
            DataSet moRiskActionDataSet = null;
            List<String> moMessageParameters = null;
            List<string> moParameters = null;
            List<string> moSQLList = null;
            List<SQL> moSQL = null;
            string sRiskActionDetails = string.Empty;
            MailList moMailList = null;
            MailRequest moMailRequest = null;
            DataSet oDsMailDetails = null;
            CMail moMail = null;
            CMail oMailThread = null;
            List<LogDetails> oLogInfo = new List<LogDetails>();
            Wrench_Utilities.CTools moTools = new Wrench_Utilities.CTools(ref moBaton);
            string vsActionName = string.Empty;
            int vnRiskId = -1;

            try
            {
                moDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EnterMethod);
                moMail = new CMail(ref moBaton);

                if (oRemoveRiskAction == null || oRemoveRiskAction.riskAction == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage
                    (Wrench_Shared.CEnumerator.Modules.RISKMANAGEMENT, 2, null, 1));
                    return mnResult;
                }

                moDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                oDsMailDetails = new System.Data.DataSet();
                moParameters = new List<string>();
                // As in the validator, a null RISK_ACTION_ID throws on .Value and is reported by
                // the catch.
                moParameters.Add(oRemoveRiskAction.riskAction.RISK_ACTION_ID.Value.ToString());
                moSQL = new List<SQL>();
                moSQL.Add(new SQL()
                {
                    Query = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL
                    (Wrench_Shared.CEnumerator.Modules.RISKMANAGEMENT,
                    (Int32)Wrench_Shared.CEnumerator.Queries.GET_RISK_ACTION_DETAIL_FOR_VALIDATION),
                    "RISK_ID,RISK_ACTION_NAME,RISK_ACTION_STATUS"),
                    Parameter = moParameters
                });

                moRiskActionDataSet = new DataSet();
                moRiskActionDataSet = moDBManager.GetData(moSQL, false);

                // This lookup is both the existence check and the source of the name, status and
                // risk id used for mail and audit below.
                if (moRiskActionDataSet == null || moRiskActionDataSet.Tables.Count < 1
                    || moRiskActionDataSet.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage
                    (Wrench_Shared.CEnumerator.Modules.RISKMANAGEMENT,
                    53, null, 1));
                    return mnResult;
                }

                // A fresh parameter list holding only the action id is shared by all three delete
                // statements.
                moParameters = new List<string>();
                moParameters.Add(oRemoveRiskAction.riskAction.RISK_ACTION_ID.Value.ToString());
                moSQLList = new List<string>();
                // The statements are only collected here. ExecuteSQL runs them later as one list
                // in the order owner, status, action, so the action row itself is removed last.
                moSQLList.Add(Wrench_SQLBank.CSQLManager.GetSQL
                    (Wrench_Shared.CEnumerator.Modules.RISKMANAGEMENT,
                    (Int32)Wrench_Shared.CEnumerator.Queries.DELETE_RISK_ACTION_OWNER, moParameters));
                moSQLList.Add(Wrench_SQLBank.CSQLManager.GetSQL
                    (Wrench_Shared.CEnumerator.Modules.RISKMANAGEMENT,
                    (Int32)Wrench_Shared.CEnumerator.Queries.DELETE_RISK_ACTION_STATUS, moParameters));
                moSQLList.Add(Wrench_SQLBank.CSQLManager.GetSQL
                    (Wrench_Shared.CEnumerator.Modules.RISKMANAGEMENT,
                    (Int32)Wrench_Shared.CEnumerator.Queries.DELETE_RISK_ACTION, moParameters));

               
                // Mail is prepared only for actions whose status is 1. For any other status
                // oDsMailDetails stays an empty DataSet and the send step below is skipped.
                if (Convert.ToInt32(moRiskActionDataSet.Tables[0].Rows[0]["RISK_ACTION_STATUS"]) == 1)
                {
                    moMailList = new MailList();
                    moMailRequest = new MailRequest();
                    moMailRequest.mailList = new List<MailList>();
                    moMailList.PROCESS_ID = 1;
                    // The header identifies the removed action by its id; the operation,
                    // sub-operation, mail type and content type values are passed to
                    // FrameMailStructure as given.
                    moMailList.mailHeader =
                        new MailHeader()
                        {
                            OBJECT_ID = new List < int> { oRemoveRiskAction.riskAction.RISK_ACTION_ID.Value } ,
                            OPERATION_ID = 99,
                            SUB_OPERATION_ID = 4,
                            EXT_MAIL_TYPE = 1,
                            CONTENT_TYPE = 1
                        };
                    moMailRequest.mailList.Add(moMailList);
                    // FrameMailStructure fills oDsMailDetails by reference and runs before any
                    // delete statement is executed.
                    moMail.FrameMailStructure(moMailRequest, ref oDsMailDetails);
                }

                vsActionName = moRiskActionDataSet.Tables[0].Rows[0]["RISK_ACTION_NAME"].ToString();
                // RISK_ID is converted through its string form, so a DBNull value gives an empty
                // string, throws here, and abandons the removal before any delete runs.
                vnRiskId = Convert.ToInt32(moRiskActionDataSet.Tables[0].Rows[0]["RISK_ID"].ToString());
                sRiskActionDetails = "Risk Action Item has been removed (Action Name: " + vsActionName + ")";
                // AuditChange only adds an entry to oLogInfo. Nothing is persisted until
                // LogOperation runs after a successful delete.
                moTools.AuditChange(oLogInfo, Wrench_Shared.CEnumerator.Objects.RISK_ACTION_ITEM, vnRiskId, 0, 8, Wrench_Shared.CEnumerator.Objects.RISK_ACTION_ITEM_DETAILS, oRemoveRiskAction.riskAction.RISK_ACTION_ID.Value ,2 , "", "", "", null, sRiskActionDetails, false);

                // Any result other than SUCCESS leaves mnResult at MINUS_ONE without adding a
                // message here.
                if (moDBManager.ExecuteSQL(moSQLList) == Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                {
                    CUtility moCUtility = new CUtility(ref moBaton);
                    moCUtility.LogOperation(oLogInfo);
                    mnResult =Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;
                }
                // Mail goes out only when the delete succeeded and framing produced at least one
                // row.
                if (mnResult == Wrench_Shared.CEnumerator.ReturnCode.SUCCESS && oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                {
                    CUtility moCUtility = new CUtility(ref moBaton);
                    // The background task gets its own CMail built on a copy of the baton, so it
                    // does not work on moBaton, which the caller keeps using after this method
                    // returns.
                    Wrench_Shared.CBaton baton = moCUtility.CopyBaton(moBaton);
                    oMailThread = new CMail(ref baton);
                    // The task is started and not awaited, so the method returns before the mail
                    // is sent, and any failure inside the task is not reported through this
                    // method's result or messages. The lambda captures oDsMailDetails, which the
                    // finally block does not clear.
                    Task.Factory.StartNew(() => { oMailThread.MailOperationsBulk(Wrench_Shared.CEnumerator.Mail.Operations.SEND, ref oDsMailDetails, true, true); });

                }
            }
            catch (Exception ex)
            {
                moMessageParameters = new List<string>();
                moMessageParameters.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage
                   (Wrench_Shared.CEnumerator.Modules.RISKMANAGEMENT,
                   1, moMessageParameters, 1));
            }
            finally
            {
                moDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ExitMethod);
                moDiagnostics = null;
                moDBManager = null;
                moMessageParameters = null;
                moRiskActionDataSet = null;
                moParameters = null;
                moSQLList = null;
                moSQL = null;
                moMailList = null;
                moMailRequest = null;
                moTools = null;
                oLogInfo = null;
            }

            return mnResult;
        }
    }
}
