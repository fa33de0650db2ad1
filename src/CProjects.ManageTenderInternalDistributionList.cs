/*
 * Validates and applies changes to a tender order's internal distribution list. It works from a
 * DataSet whose INPUT_MAIN table carries ORDER_ID and whose optional ADD_TENDER_INT_DIST_LIST and
 * REMOVE_TENDER_INT_DIST_LIST tables carry USER_ID rows. ManageTenderInternalDistributionList is
 * the public entry: it repeats the input check, runs ValidateManageTenderInternalDistributionList,
 * and only when that passes builds one batch of delete and add statements and executes it.
 * Validation looks up the requested users in the database and reports every problem as a message
 * on the shared moBaton, so a caller gets Failure plus those messages. Both methods bracket their
 * work with Pre and Post diagnosis calls and turn any exception into an ExceptionOccured message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;


namespace PelvaNix
{
    public partial class CProjects
    {
        #region Declarations
        #endregion

        #region ManageTenderInternalDistributionList

        /// <summary>
        /// Returns Success only when the basic input check, the data-level check and both database
        /// checks pass. The add checks and the remove checks each flag problems instead of
        /// returning, so one call can report several messages. An empty lookup result returns
        /// Failure at once and skips any later checks.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateManageTenderInternalDistributionList(DataSet oDsInput)
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBMgr = null;
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            DataSet dsResult = null;
            List<string> oParmList = null;
            List<string> oParmValues = null;
            List<string> sQueryList = null;
            // iCount counts the queries queued in the add check, so the last query's result table
            // can be read at index iCount - 1.
            string oStructure = string.Empty; string sParam = string.Empty; int iOrderID = -1, iUserId = -1, iCount = 0;
            bool isValid = true; string sPendingTenders = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Pre);

                // At least three tables must be present, INPUT_MAIN must have a row, and its
                // ORDER_ID must parse as an int into iOrderID. Otherwise a NucleusException is
                // thrown, which the catch below turns into an ExceptionOccured message and a
                // Failure result.
                if (oDsInput == null || oDsInput.Tables.Count < 3 || (!oDsInput.Tables.Contains("INPUT_MAIN")) || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || (!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderID)))
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BL_PROJECTS, (int)Wrench_Shared.CEnumerator.CommonMsgs.InvalidInputData, null));

                // If the data-level check fails, the method returns Failure before any database
                // manager is created or query is run.
                if ((int)ValidateDataManageTenderInternalDistributionList(oDsInput) == (int)Wrench_Shared.CEnumerator.ReturnCode.Failure)
                    return eReturnCode;

                oDBMgr = new Wrench_Utilities.CDBManager(ref moBaton);

                #region AddTenderInternalDistributionList

                if (oDsInput.Tables.Contains("ADD_TENDER_INT_DIST_LIST") && oDsInput.Tables["ADD_TENDER_INT_DIST_LIST"].Rows.Count > 0)
                {
                    #region CheckifCurrentUserExistsInList
                    var oColValues = oDsInput.Tables["ADD_TENDER_INT_DIST_LIST"].AsEnumerable().Select<DataRow, int>(row => row.Field<int>("USER_ID"));

                    // The distinct IDs are compared against both the row count and the database
                    // COUNT, so repeated IDs are caught here rather than miscounted later.
                    var UnCheck = oColValues.Distinct();

                    // Each USER_ID is wrapped in the marker token on both sides, and the items are
                    // later joined with commas into the single list parameter that both SQL
                    // templates receive.
                    string[] Values = oDsInput.Tables["ADD_TENDER_INT_DIST_LIST"].AsEnumerable().Select<DataRow, string>(row => ("*_NCS_SINGLE_QUOTES_*" + row.Field<int>("USER_ID") + "*_NCS_SINGLE_QUOTES_*")).ToArray();

                    // Both counts are compared as strings, so duplicates make them differ. For
                    // example, rows with user IDs 5, 7 and 5 give "2" against "3", which leads to
                    // the DuplicateUsersSelected branch and skips the database checks.
                    if (UnCheck.ToArray().Length.ToString().Equals(oDsInput.Tables["ADD_TENDER_INT_DIST_LIST"].Rows.Count.ToString()))
                    {
                        sParam = string.Join(",", Values);
                        oParmList = new List<string>();
                        oParmList.Add(sParam);

                        sQueryList = new List<string>();
                        // The first query yields a COUNT of how many of the listed users exist. It
                        // is result table 0.
                        sQueryList.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BL_PROJECTS, (int)Wrench_Shared.CEnumerator.CommonSql.CheckIfUsersExist, oParmList));
                        iCount = iCount + 1;

                        oParmList = new List<string>();
                        oParmList.Add(sParam);
                        oParmList.Add(iOrderID.ToString());
                        // The second query, scoped to the order, checks whether any listed user is
                        // already on this order's list. It is the last result table.
                        sQueryList.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BL_PROJECTS, (int)Wrench_Shared.CEnumerator.CommonSql.CheckIfTenderIntDistUsersExist, oParmList));
                        iCount = iCount + 1;
                        dsResult = new DataSet();
                        // Both queries go in one GetData call, so the result must hold one table
                        // per query (iCount of them) before either is read.
                        dsResult = oDBMgr.GetData(sQueryList, false);

                        // A missing result, too few tables or an empty first table is reported as
                        // UserNotFound and returns Failure immediately.
                        if (dsResult == null || dsResult.Tables.Count < iCount || dsResult.Tables[0].Rows.Count < 1)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BL_COMMON, (int)Wrench_Shared.CEnumerator.CommonMsgs.UserNotFound, null));
                            return eReturnCode;
                        }

                        // If the users found don't match the distinct users requested,
                        // ChooseValidUsers is reported. For example, 3 distinct IDs with a COUNT
                        // of 2 means one ID is unknown.
                        if (!UnCheck.ToArray().Length.ToString().Equals(dsResult.Tables[0].Rows[0]["COUNT"].ToString()))
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BL_PROJECTS, (int)Wrench_Shared.CEnumerator.CommonMsgs.ChooseValidUsers, null));
                            isValid = false;
                        }

                        // Only the first cell of the last result table is read. A value that
                        // doesn't parse leaves iUserId at 0, which counts as "not present".
                        int.TryParse(dsResult.Tables[iCount - 1].Rows[0][0].ToString(), out iUserId);

                        // A positive value means at least one requested user is already in the
                        // order's internal list, so the add is refused.
                        if (iUserId > 0)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BL_PROJECTS, (int)Wrench_Shared.CEnumerator.CommonMsgs.AlreadyPresentInInternalDistributionList, null));
                            isValid = false;
                        }
                    }
                    else
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BL_PROJECTS, (int)Wrench_Shared.CEnumerator.CommonMsgs.DuplicateUsersSelected, null));
                        isValid = false;
                    }
                    #endregion
                }
                #endregion


                #region RemoveTenderInternalDistributionList

                // The remove check runs whether or not the add check flagged a problem, so
                // messages from both can pile up.
                if (oDsInput.Tables.Contains("REMOVE_TENDER_INT_DIST_LIST") && oDsInput.Tables["REMOVE_TENDER_INT_DIST_LIST"].Rows.Count > 0)
                {
                    #region CheckifCurrentUserExistsInList
                    string[] valuesToBeDeleted = oDsInput.Tables["REMOVE_TENDER_INT_DIST_LIST"].AsEnumerable().Select<DataRow, string>(row => ("*_NCS_SINGLE_QUOTES_*" + row.Field<int>("USER_ID") + "*_NCS_SINGLE_QUOTES_*")).ToArray();
                    sParam = string.Join(",", valuesToBeDeleted);
                    oParmList = new List<string>();
                    oParmList.Add(sParam);
                    oParmList.Add(iOrderID.ToString());

                    sQueryList = new List<string>();
                    // Only the order-scoped existence query is sent here, so its COUNT says how
                    // many listed users are currently on this order's list.
                    sQueryList.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BL_PROJECTS, (int)Wrench_Shared.CEnumerator.CommonSql.CheckIfTenderIntDistUsersExist, oParmList));
                    dsResult = null;
                    dsResult = new DataSet();
                    dsResult = oDBMgr.GetData(sQueryList, false);

                    // A missing or empty result is reported as UserNotFound and returns Failure at
                    // once.
                    if (dsResult == null || dsResult.Tables.Count < 1 || dsResult.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BL_COMMON, (int)Wrench_Shared.CEnumerator.CommonMsgs.UserNotFound, null));
                        return eReturnCode;
                    }

                    var oColValues = oDsInput.Tables["REMOVE_TENDER_INT_DIST_LIST"].AsEnumerable().Select<DataRow, int>(row => row.Field<int>("USER_ID"));

                    var UnCheck = oColValues.Distinct();

                    // Every distinct user to remove must already be on the list. For example,
                    // removing IDs 4 and 9 when only 4 is listed gives COUNT "1" against "2" and
                    // reports ChooseValidUsers.
                    if (!UnCheck.ToArray().Length.ToString().Equals(dsResult.Tables[0].Rows[0]["COUNT"].ToString()))
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BL_PROJECTS, (int)Wrench_Shared.CEnumerator.CommonMsgs.ChooseValidUsers, null));
                        isValid = false;
                    }
                    #endregion
                }
                #endregion

                // eReturnCode stays Failure unless no check cleared isValid. When neither list
                // table has rows, this gives Success.
                if (isValid)
                {
                    eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oExp)
            {
                // The exception text becomes the message parameter. eReturnCode is still Failure
                // at this point, so the method returns Failure.
                oParmList = new List<string>();
                oParmList.Add(oExp.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BL_PROJECTS, (int)Wrench_Shared.CEnumerator.CommonMsgs.ExceptionOccured, oParmList));
            }
            finally
            {
                // The finally block also runs on the early returns above, so the Post diagnosis
                // always pairs with the Pre call.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Post);
                oDiagnostics = null;
                oDBMgr = null;
                dsResult = null;
                oParmList = null;
                oParmValues = null;
                sQueryList = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// Validates the request, then queues a delete statement per row to remove followed by a
        /// generated statement per row to add, and runs them in one ExecuteSQL call. Returns
        /// Success when that call succeeds, NoAction when there is nothing to queue, and Failure
        /// otherwise.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode ManageTenderInternalDistributionList(DataSet oDsInput)
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBMgr = null;
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            DataSet dsResult = null;
            List<string> oParmList = null;
            List<string> oParmValues = null;
            List<string> sQueryList = null;
            string oStructure = string.Empty, sQuery = string.Empty;
            int iOrderId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Pre);

                // This is the same precondition the validator enforces. Checking it here first
                // keeps iOrderId set for building the statements.
                if (oDsInput == null || oDsInput.Tables.Count < 3 || (!oDsInput.Tables.Contains("INPUT_MAIN")) || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || (!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId)))
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BL_PROJECTS, (int)Wrench_Shared.CEnumerator.CommonMsgs.InvalidInputData, null));

                // Any validation failure returns Failure here. The validator has already added its
                // messages to moBaton, and nothing is written.
                if ((int)ValidateManageTenderInternalDistributionList(oDsInput) == (int)Wrench_Shared.CEnumerator.ReturnCode.Failure)
                    return eReturnCode;

                sQueryList = new List<string>(); ;
                oDBMgr = new Wrench_Utilities.CDBManager(ref moBaton);

                #region RemoveTenderIntDistList
                // Deletes are queued before adds, so the batch holds them in that order.
                if (oDsInput.Tables.Contains("REMOVE_TENDER_INT_DIST_LIST") && oDsInput.Tables["REMOVE_TENDER_INT_DIST_LIST"].Rows.Count > 0)
                {
                    for (int iIndex = 0; iIndex < oDsInput.Tables["REMOVE_TENDER_INT_DIST_LIST"].Rows.Count; iIndex++)
                    {
                        oParmList = new List<string>(); ;
                        oParmList.Add(iOrderId.ToString());
                        // Each delete statement gets the order ID and one user ID, in that order,
                        // as its positional parameters.
                        oParmList.Add(oDsInput.Tables["REMOVE_TENDER_INT_DIST_LIST"].Rows[iIndex]["USER_ID"].ToString());

                        sQueryList.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BL_PROJECTS, (int)Wrench_Shared.CEnumerator.CommonSql.DeleteTenderInternalDist, oParmList));
                    }
                }
                #endregion


                #region AddTenderIntDistList
                if (oDsInput.Tables.Contains("ADD_TENDER_INT_DIST_LIST") && oDsInput.Tables["ADD_TENDER_INT_DIST_LIST"].Rows.Count > 0)
                {
                    for (int iIndex = 0; iIndex < oDsInput.Tables["ADD_TENDER_INT_DIST_LIST"].Rows.Count; iIndex++)
                    {
                        dsResult = new DataSet();
                        // For each user to add, a fresh parameter DataSet holds ORDER_ID and
                        // USER_ID as string equal-to parameters. GetSQL then builds a statement
                        // against ORDER_TENDER_INT_DISTRIBUTION_LIST from it.
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsResult, "ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, iOrderId.ToString(),
                                                           Wrench_Shared.CEnumerator.DBManager.DBOperators.eEqualTo);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsResult, "USER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, oDsInput.Tables["ADD_TENDER_INT_DIST_LIST"].Rows[iIndex]["USER_ID"].ToString(),
                                                          Wrench_Shared.CEnumerator.DBManager.DBOperators.eEqualTo);
                        sQueryList.Add(Wrench_SQLBank.CSQLManager.GetSQL("ORDER_TENDER_INT_DISTRIBUTION_LIST", dsResult));
                    }
                }
                #endregion

                if (sQueryList.Count > 0)
                {
                    // All queued statements go to ExecuteSQL together. Any result other than
                    // Success returns Failure.
                    if (oDBMgr.ExecuteSQL(sQueryList) == Wrench_Shared.CEnumerator.ReturnCode.Success)
                    {
                        eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Success;
                    }
                    else
                    {
                        return eReturnCode;
                    }
                }
                else
                {
                    // With both list tables absent or empty, no statement is queued and the result
                    // is NoAction rather than Success.
                    eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.NoAction;
                }
            }
            catch (Exception oExp)
            {
                // The exception message is added to moBaton as an ExceptionOccured message, and
                // the method returns Failure.
                oParmList = new List<string>();
                oParmList.Add(oExp.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BL_PROJECTS, (int)Wrench_Shared.CEnumerator.CommonMsgs.ExceptionOccured, oParmList));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Post);
                oDiagnostics = null;
                oDBMgr = null;
                dsResult = null;
                oParmList = null;
                oParmValues = null;
                sQueryList = null;
            }
            return eReturnCode;
        }
        #endregion
    }
}
