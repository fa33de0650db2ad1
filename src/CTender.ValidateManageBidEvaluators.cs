/*
 * Validates and saves tender team and bid-evaluator changes, reporting every problem by adding a
 * message to moBaton.Messages and returning ReturnCode.Failed. ManageTenderManagementTeam checks a
 * list of team rows and reads the tender's revision number. It then builds one SQL statement and
 * one audit entry for each UPDATE or INSERT row. It runs all statements in a single ExecuteSQL
 * call and logs the audit entries only after that call succeeds. ValidateManageBidEvaluators runs
 * a fixed chain of checks and returns Success only when all of them pass. Both methods turn
 * exceptions into a message instead of rethrowing, and both write Enter and Exit diagnostics
 * around their work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.Tender;

namespace PelvaNix
{
    public partial class CTender
    {

        #region ManageTenderManagementTeam
        /// <summary>
        /// Saves tender management team changes and returns Failed for a null list, a failed
        /// ValidateManageTenderManagementTeam check or a failed batch execution. Rows whose
        /// OPERATION_ID is neither UPDATE nor INSERT add no statement and no audit entry. The
        /// tender id and revision used in every audit entry come from the first row, so the list is
        /// expected to hold at least one row for a single tender.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode ManageTenderManagementTeam(List<Wrench_DataContract.Tender.TenderManagementTeam> tenderManagementTeam)
        {
            #region Methodlevel Dclarations
            //Diagnosis
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDB = null;
            List<string> oParms = null;
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Failed;
            bool bReturnStatus = true;

            //Audit Operation
            CUtility oUtility = null;
            List<string> sSql = null;
            CTools oTools = null;
            List<Wrench_DataContract.Utilities.LogDetails> oAuditDetails = new List<Wrench_DataContract.Utilities.LogDetails>();
            // Both stay -1 when the status query returns no row, so audit entries then carry -1.
            int iTenderId = -1;
            int iRevNo = -1;
            DataSet oDataset2 = null;
            #endregion
            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Enter);
                oDB = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                #region Validate
                if (tenderManagementTeam == null)
                {
                    #region Prepare Error Message
                    moBaton.Messages.Add
                (
                    CMsgManager.GetMessage
                    (
                        CEnumerator.Modules.TENDERMANAGEMENT,
                        (int)CEnumerator.Messages.TENDER_MANAGEMENT_TEAM_CANNOT_BE_NULL, null)
                );
                    #endregion
                    return iReturn;
                }
                // Runs after the null check, so the validator never receives null; on failure it
                // returns without any database work.
                if (ValidateManageTenderManagementTeam(tenderManagementTeam) == CEnumerator.ReturnCode.Failed)
                {
                    return iReturn;
                }
                #endregion

                sSql = new List<string>();
                // The tender id is taken from the first row only and used for the status lookup
                // and for every audit entry.
                iTenderId = (int)tenderManagementTeam[0].TENDER_ID;

                List<string> sOrderParms = new List<string>();
                sOrderParms.Add(iTenderId.ToString());
                DataSet oOderStatusDs = new DataSet();
                List<Wrench_DataContract.Utilities.SQL> oTenderStatus = new List<Wrench_DataContract.Utilities.SQL>();
                oTenderStatus.Add(new Wrench_DataContract.Utilities.SQL
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.TENDERMANAGEMENT, (int)CEnumerator.Queries.SelectTenderStatusIdFromTender),
                    Parameter = sOrderParms
                });
                oOderStatusDs = oDB.GetData(oTenderStatus);
                if (oOderStatusDs != null && oOderStatusDs.Tables.Count > 0 && oOderStatusDs.Tables[0].Rows.Count > 0)
                {
                    // If a row exists but INT_REV_NO is not numeric, TryParse sets iRevNo to 0
                    // rather than leaving -1.
                    int.TryParse(oOderStatusDs.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iRevNo);
                }

                if (tenderManagementTeam != null && tenderManagementTeam.Count > 0)
                {
                    for (int i = 0; i < tenderManagementTeam.Count; i++)
                    {
                        // An UPDATE row becomes query 2033, filled with the row's TENDER_ID and
                        // USER_ID. It also gets an audit entry keyed by "TENDER_ID = x AND USER_ID
                        // = y".
                        if (tenderManagementTeam[i].OPERATION_ID == (int)Wrench_Shared.CEnumerator.Tender.TenderManagementTeamOperations.UPDATE)
                        {
                            oParms = new List<string>();
                            oParms.Add(tenderManagementTeam[i].TENDER_ID.ToString());
                            oParms.Add(tenderManagementTeam[i].USER_ID.ToString());

                            sSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.TENDERMANAGEMENT, 2033, oParms));
                            oTools.AuditChange
                            (
                                oAuditDetails,
                                CEnumerator.Objects.TENDERMANAGEMENT,
                                iTenderId,
                                iRevNo,
                                (int)CEnumerator.Tender.TenderManagementTeamOperations.UPDATE,
                                CEnumerator.Objects.NONE,
                                -1,
                                2,
                                "TENDER_MANAGEMENT_TEAM",
                                "",
                                "TENDER_ID = " + tenderManagementTeam[i].TENDER_ID.ToString() +
                                " AND USER_ID = " + tenderManagementTeam[i].USER_ID.ToString()
                            );
                            // Skips the INSERT test, so one row never produces two statements.
                            continue;
                        }

                        if (tenderManagementTeam[i].OPERATION_ID == (int)Wrench_Shared.CEnumerator.Tender.TenderManagementTeamOperations.INSERT)
                        {
                            // A fresh parameter set is built for each INSERT row so that columns
                            // from earlier rows don't carry over.
                            oDataset2 = new DataSet();
                            CSQLManager.MakeParm
                                (
                                    ref oDataset2,
                                    "TENDER_ID",
                                    CEnumerator.DBManager.DataTypes.NUMBER,
                                    tenderManagementTeam[i].TENDER_ID.ToString(),
                                    CEnumerator.DBManager.DBOperators.EqualTo
                                );

                            CSQLManager.MakeParm
                                (
                                    ref oDataset2,
                                    "USER_ID",
                                    CEnumerator.DBManager.DataTypes.NUMBER,
                                    tenderManagementTeam[i].USER_ID.ToString(),
                                    CEnumerator.DBManager.DBOperators.EqualTo
                                );
                            // CREATED_BY comes from the logged-in user on moBaton, not from the
                            // row, and CREATED_ON comes from oTools.GetDate at full accuracy.
                            CSQLManager.MakeParm(ref oDataset2, "CREATED_BY", CEnumerator.DBManager.DataTypes.NUMBER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            CSQLManager.MakeParm(ref oDataset2, "CREATED_ON", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.FULL, false), CEnumerator.DBManager.DBOperators.EqualTo);
                            // Turns the four column parameters into a statement for the
                            // TENDER_MANAGEMENT_TEAM table and queues it with the others.
                            sSql.Add(CSQLManager.GetSQL("TENDER_MANAGEMENT_TEAM", oDataset2));

                            // The audit entry uses the same key string as UPDATE, so both kinds of
                            // change can be found by tender and user.
                            oTools.AuditChange
                            (
                                oAuditDetails,
                                CEnumerator.Objects.TENDERMANAGEMENT,
                                iTenderId,
                                iRevNo,
                                (int)CEnumerator.Tender.TenderManagementTeamOperations.INSERT,
                                CEnumerator.Objects.NONE,
                                -1,
                                0,
                                "TENDER_MANAGEMENT_TEAM",
                                "",
                                "TENDER_ID = " + tenderManagementTeam[i].TENDER_ID.ToString() +
                                " AND USER_ID = " + tenderManagementTeam[i].USER_ID.ToString()
                            );
                        }
                    }
                }

                // An empty batch skips execution and audit logging but still returns Success. For
                // example, a list holding only rows with other operations does this.
                if (sSql.Count > 0)
                {
                    // All queued statements go to the database in one call. If that call fails,
                    // the method returns before LogOperation, so no audit entries are written for
                    // it.
                    if (oDB.ExecuteSQL(sSql) == CEnumerator.ReturnCode.Failed)
                    {
                        return iReturn;
                    }
                    oUtility = new CUtility(ref moBaton);
                    oUtility.LogOperation(oAuditDetails);
                }

                if (bReturnStatus)
                {
                    iReturn = CEnumerator.ReturnCode.Success;
                }
                else
                {
                    iReturn = CEnumerator.ReturnCode.SuccessButWithInformation;
                }

            }
            catch (Exception ex)
            {
                // The exception text is passed as the message detail. iReturn is still Failed
                // here, so the caller sees failure.
                List<string> sMessageDetails = new List<string>();
                sMessageDetails.Add(ex.Message);
                moBaton.Messages.Add
                (
                    CMsgManager.GetMessage
                    (
                        CEnumerator.Modules.TENDERMANAGEMENT,
                        (int)CEnumerator.Messages.UNEXPECTED_ERROR_HAS_OCCURED_WHILE_SAVING_TENDER_MANAGEMENT_TEAM, sMessageDetails)
                );
            }
            finally
            {
                // Runs on every path, including the early returns, so each Enter diagnosis is
                // paired with an Exit.
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);

                #region Objects Cannot Be Handled By Garbaze Collector
                // Clears the method's local references once the work is done.
                oDiag = null;
                oDB = null;
                sSql = null;
                oTools = null;
                #endregion
            }
            return iReturn;
        }
        #endregion



        #region MANAGE BID EVALUATORS
        /// <summary>
        /// Checks a bid-evaluator change list in a fixed order and stops at the first failure. The
        /// order is: null, ValidateInputData, tender lookup, removal of OTP-verified evaluators,
        /// security, team permission (not for WON tenders), a status range of 1 to 6, and the
        /// tender's BID_EVAL_OTP_VERIFIED flag. It returns Success only when every check passes.
        /// </summary>
        public CEnumerator.ReturnCode ValidateManageBidEvaluators(List<Wrench_DataContract.Tender.TenderBidEvaluators> tenderBidEvaluators)
        {
            //method level objects
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDB = null;
            CTools oCTools = new CTools(ref moBaton);

            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Failed;

            List<string> sParams = null;
            CUtility oUtility = null;

            // *****************TENDER STATUS VALIDATION*******************

            #region Variables
            int iTenderId = -1;
            // These keep -1 when the tender lookup finds no row.
            int iTenderStatus = -1;
            int iOrderId = -1;
            int iCategoryId = -1;
            List<Wrench_DataContract.Utilities.SQL> oOrderStatus = null;
            DataSet oOderStatusDs = new DataSet();
            bool bValidStatus = true;
            int oDataset1Count = 0;

            #endregion
            #region Validation and TryCatch Try
            try
            {
                #region Diagnostics
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Enter);
                #endregion

                #region Validation
                oDB = new CDBManager(ref moBaton);
                // oUtility is created before the null check because it performs the second,
                // field-level input check.
                oUtility = new CUtility(ref moBaton);

                //null check
                if (tenderBidEvaluators == null)
                {
                    #region Prepare Error Message

                    moBaton.Messages.Add
                    (
                        CMsgManager.GetMessage
                        (
                            CEnumerator.Modules.TENDERMANAGEMENT,
                            (int)CEnumerator.Messages.EMPTY_OBJECT_PASSED, null)
                    );
                    #endregion
                    return iReturn;
                }

                //invalid null check
                if (oUtility.ValidateInputData<List<Wrench_DataContract.Tender.TenderBidEvaluators>>
                       (
                           tenderBidEvaluators) == CEnumerator.ReturnCode.Failed)
                {
                    return iReturn;
                }
                // The tender id is read from the first element and used for the lookup, the
                // permission check and the OTP-verified row count.
                iTenderId = (int)tenderBidEvaluators[0].TENDER_ID;

                sParams = new List<string>();
                sParams.Add(iTenderId.ToString());

                oOrderStatus = new List<Wrench_DataContract.Utilities.SQL>();
                oOrderStatus.Add(new Wrench_DataContract.Utilities.SQL
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.TENDERMANAGEMENT, (int)CEnumerator.Queries.SelectTenderStatusIdFromTender),
                    Parameter = sParams
                });
                oOderStatusDs = oDB.GetData(oOrderStatus);
                if (oOderStatusDs != null && oOderStatusDs.Tables.Count > 0 && oOderStatusDs.Tables[0].Rows.Count > 0)
                {
                    // The lookup's first row supplies the order id (used by the removal check and
                    // the security check), the tender status and the category. A non-numeric value
                    // makes TryParse set the variable to 0.
                    int.TryParse(oOderStatusDs.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                    int.TryParse(oOderStatusDs.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out iTenderStatus);
                    int.TryParse(oOderStatusDs.Tables[0].Rows[0]["CATEGORY"].ToString(), out iCategoryId);
                }



                // This block runs only when at least one row has the TENDER_BID_EVAL_OTP
                // operation.
                if (tenderBidEvaluators.Any(x => x.OPERATION_ID == (int)CEnumerator.Tender.TenderBidEvaluatorsOperations.TENDER_BID_EVAL_OTP))
                {
                    // Collects the USER_IDs of OTP rows that are not also INSERT rows. Except also
                    // drops duplicates, so OTP users {5, 7, 7} with INSERT users {7} give {5}.
                    var itemsUpdate = tenderBidEvaluators.Where(x => x.OPERATION_ID == (int)CEnumerator.Tender.TenderBidEvaluatorsOperations.TENDER_BID_EVAL_OTP)
                        .Select(x => x.USER_ID).ToList().Except(tenderBidEvaluators.Where(x => x.OPERATION_ID == (int)CEnumerator.Tender.TenderBidEvaluatorsOperations.INSERT)
                        .Select(x => x.USER_ID).ToList()).ToList();

                    string result_appr_for_update = string.Empty;

                    if (itemsUpdate.Count() > 0)
                    {
                        result_appr_for_update = string.Empty;
                        // Builds a comma list for the queries, so {5, 9} becomes "5,9".
                        result_appr_for_update = String.Join(",", itemsUpdate);
                    }
                    // This is empty only when every OTP user also appears as an INSERT user, and
                    // then both queries are skipped.
                    if (result_appr_for_update.Length > 0)
                    {
                        DataSet dorow = new DataSet();
                        List<string> delete_sSql = new List<string>();
                        sParams = new List<string>();

                        sParams.Add(result_appr_for_update);
                        sParams.Add(iOrderId.ToString());
                        // Two queries are queued. The first is filled with the user list and the
                        // order id; the second is filled with the tender id and the user list.
                        delete_sSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.TENDERMANAGEMENT, (int)CEnumerator.Queries.tender_prevent_delete_orderform, sParams));                        

                        sParams = new List<string>();
                        sParams.Add(tenderBidEvaluators[0].TENDER_ID.ToString());
                        sParams.Add(result_appr_for_update);
                        delete_sSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.TENDERMANAGEMENT, (int)CEnumerator.Queries.DELETE_TENDER_TECHNICAL_APPROVAL_BID_EVAL, sParams));


                        // Both queries run in one GetData call, and their results are read as
                        // Tables[0] and Tables[1].
                        dorow = oDB.GetData(delete_sSql, false);

                        if (dorow != null && dorow.Tables.Count > 0 && dorow.Tables[0].Rows.Count > 0)
                        {
                            // Compares, as strings, the first result's COUNT with the number of
                            // OTP rows, duplicates included. For example, two OTP rows against a
                            // COUNT of "1" add the not-selected message and fail.
                            if (!dorow.Tables[0].Rows[0]["COUNT"].ToString().Equals(tenderBidEvaluators.Where(x => x.OPERATION_ID == (int)CEnumerator.Tender.TenderBidEvaluatorsOperations.TENDER_BID_EVAL_OTP).Count().ToString()))
                            {
                                moBaton.Messages.Add
                            (
                                CMsgManager.GetMessage
                                (
                                    CEnumerator.Modules.TENDERMANAGEMENT,
                                    (int)CEnumerator.Messages.TENDER_BIDEVAL_MEMBER_IS_NOT_SELECTED, null)
                            );
                                return iReturn;
                            }
                        }

                        // Any positive COUNT in the second result blocks the change with the
                        // working-paper-linked message.
                        if (dorow != null && dorow.Tables.Count > 0 && dorow.Tables[1].Rows.Count > 0 && Convert.ToInt32(dorow.Tables[1].Rows[0]["COUNT"].ToString()) > 0)
                        {                            
                            moBaton.Messages.Add
                        (
                            CMsgManager.GetMessage
                            (
                               CEnumerator.Modules.TENDERMANAGEMENT,
                               (int)CEnumerator.Messages.TENDER_CANNOT_REMOVED_BECAUSE_OF_WORKINGPAPER_LINKED_IS_EXIST, null)
                           );
                            return iReturn;
                        }
                    }
                }

                #region User Right Check

                //// Security check
                CSecurity oSecurity7 = new CSecurity(ref moBaton);
                // Security is checked on the TENDER_TECHNICAL_APPROVAL object with the order id
                // from the lookup. Any result other than Granted returns Failed, and this method
                // adds no message of its own.
                if (oSecurity7.CheckSecurity<Wrench_Shared.CEnumerator.Project.Security>
                                                    (CEnumerator.Objects.TENDER_TECHNICAL_APPROVAL, iOrderId, CEnumerator.Project.Security.MODIFY_TENDER_MANAGEMENT_TEAM,
                                                    moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Granted)
                {
                    return iReturn;
                }

                #endregion

                // Tenders whose status is WON skip the COMPLETE_DOCUMENT team permission check.
                // All other statuses, including -1 when no row was found, must pass it.
                if (iTenderStatus != (int)CEnumerator.Tender.TenderStatus.WON) 
                {
                    if (CanUserDoThisOperation
                        (iTenderId, //iRefType
                            CEnumerator.Tender.TeamOperationsPermission.COMPLETE_DOCUMENT
                        )
                        == CEnumerator.ReturnCode.Failed)
                    {
                        return iReturn;
                    }
                }
                

                //////// CHECK FOR TENDERSTATUS
                if (iTenderStatus < 1 || iTenderStatus > 6)
                {

                    // A status outside 1 to 6 fails here. This includes -1 when the tender lookup
                    // returned no row.
                    moBaton.Messages.Add
                                (
                                    CMsgManager.GetMessage
                                    (
                                      CEnumerator.Modules.TENDERMANAGEMENT,
                                      (int)CEnumerator.Messages.THRALL_WORKING_PROCESS_COMPLETED, null)
                                );
                    return iReturn;
                }

                //if process already completed then cant edit
                DataSet oDataset = new DataSet();
                // Filters TENDER_DTL on this tender with BID_EVAL_OTP_VERIFIED equal to 1.
                CSQLManager.MakeParm
                    (
                        ref oDataset,
                        "TENDER_ID",
                        CEnumerator.DBManager.DataTypes.NUMBER,
                        iTenderId.ToString(),
                        CEnumerator.DBManager.DBOperators.EqualTo
                    );

                
                CSQLManager.MakeParm
                (
                ref oDataset,
                    "BID_EVAL_OTP_VERIFIED",
                    CEnumerator.DBManager.DataTypes.NUMBER,
                    "1",
                    CEnumerator.DBManager.DBOperators.EqualTo
                );
                // A new manager replaces the one created at the start; the earlier instance is not
                // used again.
                oDB = new CDBManager(ref moBaton);
                oDataset1Count = oDB.GetRowCount("TENDER_DTL", "TENDER_ID", oDataset);
                // Only a count of exactly one blocks the change with the completed-process
                // message. A count of zero passes.
                if (oDataset1Count == 1)
                {
                    moBaton.Messages.Add
                                    (
                                        CMsgManager.GetMessage
                                        (
                                          CEnumerator.Modules.TENDERMANAGEMENT,
                                          (int)CEnumerator.Messages.THRALL_WORKING_PROCESS_COMPLETED, null)
                                    );
                    return iReturn;
                }

                if (bValidStatus)
                {
                    iReturn = CEnumerator.ReturnCode.Success;
                }
                #endregion

            }
            #endregion
            #region Catch
            catch (Exception ex)
            {
                #region "Error Handling"
                // The exception text is passed as the message detail, and the method returns
                // Failed.
                List<string> sMessageDetails = new List<string>();
                sMessageDetails.Add(ex.Message);
                moBaton.Messages.Add
                (
                    CMsgManager.GetMessage
                    (
                        CEnumerator.Modules.TENDERMANAGEMENT,
                        (int)CEnumerator.Messages.UNEXPECTED_ERROR_HAS_OCCURED_WHILE_VALIDATING_SAVE_TENDERMANAGEMENT_TEAM_DATA, sMessageDetails)
                );

                #endregion
            }
            #endregion
            #region Finally
            finally
            {
                #region Diagnostics
                //6. Diagnostics
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                #endregion

                #region Purge Objects
                // Clears the method's local references after the Exit diagnosis.
                oDiag = null;
                oDB = null;
                #endregion
            }
            #endregion
            return iReturn;
        }
        #endregion



    }
}
