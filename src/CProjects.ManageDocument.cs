/*
 * Validates and applies a request that links documents to an order and unlinks them from it. The
 * input is a DataSet with an INPUT_MAIN table holding ORDER_ID, plus optional ATTACH_DOCUMENT and
 * DETACH_DOCUMENT tables of IDOC_ID rows. ManageDocument is the entry point and calls
 * ValidateManageDocument, which first runs the column-level checks in ValidateDataManageDocument
 * and then checks the order and documents against the database. Only after both pass does
 * ManageDocument open a transaction, queue detach statements ahead of attach statements, run them
 * as one batch, and then commit or roll back. All three methods report problems by adding messages
 * to the shared moBaton and hand back a ReturnCode.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Utilities.CTools;
using static Wrench_Utilities.CDiagnostics;
using static Wrench_Utilities.CDBManager;
using static Wrench_Shared.CEnumerator;
using Wrench_MessageBank;
using DiagnosisTrigger = Wrench_Shared.CEnumerator.DiagnosisTrigger;

namespace PelvaNix
{
    public partial class CProjects
    {
        #region ManageDocument
        /// <summary>
        /// Checks the shape and key columns of the input tables, not database contents;
        /// ValidateManageDocument calls it before any lookup. It returns Passed only when all three
        /// table checks succeed.
        /// </summary>
        private ReturnCode ValidateDataManageDocument(DataSet oDsInput)
        {
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            ReturnCode loRetCode = ReturnCode.Failed;
            string lsSQL = string.Empty;
            string lsPrimaryKeys = string.Empty;
            string lsNotNullCheck = string.Empty;
            List<CMessage> loValidationMsgs = null;
            List<string> lsMessage = null;
            bool lbRetValMain = false;
            bool lbRetValAttach = false;
            bool lbRetValDetach = false;

            try
            {
                loDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);

                if (oDsInput != null)
                {
                    loValidationMsgs = new List<CMessage>();
                    // With fewer than three tables the method stops here with message 36 of
                    // Common; the validation list is still empty, so finally adds nothing to
                    // moBaton.
                    if (oDsInput.Tables.Count < 3)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Common, 36), "", -1, -1, "", 1, null, MessageType.Information, null, ReturnCode.Failed, null);
                        return loRetCode;
                    }

                    CTools loTools = new CTools(ref moBaton);

                    #region VALIDATE INPUT MAIN
                    lsSQL = "INPUT_MAIN";
                    lsPrimaryKeys = "PROCESS_ID,ORDER_ID";
                    lsNotNullCheck = "PROCESS_ID,ORDER_ID";
                    // The main result is kept in a flag instead of returning, so the attach and
                    // detach checks still run and all of their messages are gathered in one pass.
                    lbRetValMain = loTools.ValidateInputDataTable(Modules.Projects, ref loValidationMsgs, ref oDsInput, lsSQL, lsPrimaryKeys, lsNotNullCheck);
                    #endregion VALIDATE INPUT MAIN

                    #region VALIDATE INPUT ATTACH
                    lsSQL = "ATTACH_DOCUMENT";
                    lsPrimaryKeys = "PROCESS_ID,IDOC_ID";
                    // A missing or empty attach table is still passed to the validator, but with
                    // no required columns, so leaving it out is allowed; once it has rows,
                    // PROCESS_ID and IDOC_ID must be filled.
                    if (oDsInput.Tables.Contains("ATTACH_DOCUMENT") && oDsInput.Tables["ATTACH_DOCUMENT"].Rows.Count > 0)
                    {
                        lsNotNullCheck = "PROCESS_ID,IDOC_ID";
                    }
                    else
                    {
                        lsNotNullCheck = string.Empty;
                    }

                    lbRetValAttach = loTools.ValidateInputDataTable(Modules.Projects, ref loValidationMsgs, ref oDsInput, lsSQL, lsPrimaryKeys, lsNotNullCheck);
                    #endregion VALIDATE INPUT ATTACH

                    #region VALIDATE INPUT DETACH
                    lsSQL = "DETACH_DOCUMENT";
                    lsPrimaryKeys = "PROCESS_ID,IDOC_ID";
                    // Same rule as for the attach table: the IDOC_ID and PROCESS_ID values are
                    // required only when detach rows are present.
                    if (oDsInput.Tables.Contains("DETACH_DOCUMENT") && oDsInput.Tables["DETACH_DOCUMENT"].Rows.Count > 0)
                    {
                        lsNotNullCheck = "PROCESS_ID,IDOC_ID";
                    }
                    else
                    {
                        lsNotNullCheck = string.Empty;
                    }

                    lbRetValDetach = loTools.ValidateInputDataTable(Modules.Projects, ref loValidationMsgs, ref oDsInput, lsSQL, lsPrimaryKeys, lsNotNullCheck);
                    #endregion VALIDATE INPUT DETACH

                    if (lbRetValMain && lbRetValAttach && lbRetValDetach)
                    {
                        loRetCode = ReturnCode.Passed;
                    }
                }
                else
                {
                    // Null input is reported as message 2 of Projects and the result stays Failed.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 2), "", -1, -1, "", 1, null, MessageType.Information, null, ReturnCode.Failed, null);
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the parameter of message 1, and the result stays
                // Failed.
                lsMessage = new List<string>();
                lsMessage.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 1, lsMessage), "", -1, -1, "", 1, null, MessageType.Information, null, ReturnCode.Failed, null);
            }
            finally
            {
                // Gathered validation messages are moved to moBaton here, so they are reported
                // whether the method passed, failed or threw part way.
                if (loValidationMsgs != null && loValidationMsgs.Count > 0)
                {
                    moBaton.Messages.AddRange(loValidationMsgs);
                }
                loDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                loDiagnostics = null;
                loValidationMsgs = null;
                lsPrimaryKeys = null;
                lsMessage = null;
            }
            return loRetCode;
        }

        /// <summary>
        /// Checks the request against the database. The order must exist, attached documents must
        /// exist and must not already be linked to the order, and detached documents must be
        /// linked. It returns Passed only when every check passes.
        /// </summary>
        private ReturnCode ValidateManageDocument(DataSet oDsInput)
        {
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager loDBManager = null;
            ReturnCode loRetCode = ReturnCode.Failed;
            DataSet loDsSQLData = null;
            DataSet loDsSQLParm = null;
            List<string> lsMessages = null;
            List<string> lsParam = null;
            List<string> lsSqls = new List<string>();
            string lsInputValues = string.Empty;
            int liOrderId = -1;
            int liCount = -1;
            Boolean lbChk = true;

            try
            {
                loDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);

                // TryParse fills liOrderId for the queries below; for example "42" gives 42, while
                // an empty or non-numeric value fails the guard.
                if (oDsInput == null || oDsInput.Tables.Count < 3 ||
                  !oDsInput.Tables.Contains("INPUT_MAIN") ||
                  oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 ||
                  !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out liOrderId))
                {
                    // The throw is caught by this method's own catch, which reports it as message
                    // 1 and returns Failed.
                    throw new NucleusException(CMsgManager.GetMessage(Modules.Projects, 2));
                }

                // Column checks run first, so the lookups below can rely on the tables and their
                // key columns being present.
                if (ValidateDataManageDocument(oDsInput) == ReturnCode.Failed)
                    return loRetCode;

                loDBManager = new CDBManager(ref moBaton);

                loDsSQLParm = new DataSet();
                CSQLManager.MakeParm(ref loDsSQLParm, "ORDER_ID", DBManager.DataTypes.LInt, liOrderId.ToString(), DBManager.DBOperators.Equal);

                //VALID ORDER ID
                liCount = loDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", loDsSQLParm);

                // Zero rows in ORDER_MASTER for this ORDER_ID means the order does not exist,
                // which is reported as message 247.
                if (liCount < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 247), "", -1, -1, "", 1, null, MessageType.Information, null, ReturnCode.Failed, null);
                    return loRetCode;
                }

                if (oDsInput.Tables.Contains("ATTACH_DOCUMENT") && oDsInput.Tables["ATTACH_DOCUMENT"].Rows.Count > 0)
                {
                    // Field<int> requires IDOC_ID to be stored as int; another type throws and
                    // ends in the catch. The ids are joined, for example into 5,7,9, and that list
                    // feeds both queries.
                    var idocIds = oDsInput.Tables["ATTACH_DOCUMENT"].AsEnumerable().Select(row => row.Field<int>("IDOC_ID")).ToArray();
                    lsInputValues = string.Join(",", idocIds);

                    lsParam = new List<string> { lsInputValues };
                    // The first query takes only the id list, and the second takes the order id
                    // plus the list. Both go to one GetData call, so result table 0 and table 1
                    // follow this order.
                    lsSqls.Add(CSQLManager.GetSQL(Modules.Documents, 110, lsParam));

                    lsParam = new List<string>();
                    lsParam.Add(liOrderId.ToString());
                    lsParam.Add(lsInputValues);
                    lsSqls.Add(CSQLManager.GetSQL(Modules.Projects, 66, lsParam));

                    loDsSQLData = new DataSet();
                    loDsSQLData = loDBManager.GetData(lsSqls, false);

                    // Both result tables are needed; fewer is reported as message 26 of Common.
                    if (loDsSQLData == null || loDsSQLData.Tables.Count < 2)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Common, 26), "", -1, -1, "", 1, null, MessageType.Information, null, ReturnCode.Failed, null);
                        return loRetCode;
                    }

                    // TryParse leaves liCount at 0 if COUNT is not numeric. Table 0's COUNT must
                    // equal the number of distinct ids: for input 5,5,7 there are 2 distinct ids,
                    // so COUNT must be 2, otherwise message 102 is added.
                    int.TryParse(loDsSQLData.Tables[0].Rows[0]["COUNT"].ToString(), out liCount);
                    if (!idocIds.Distinct().ToArray().Length.ToString().Equals(liCount.ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 102), "", -1, -1, "", 1, null, MessageType.Information, null, ReturnCode.Failed, null);
                        // Failures set lbChk instead of returning, so attach and detach problems
                        // are all reported in one call.
                        lbChk = false;
                    }

                    // Any existing link between this order and one of the ids makes the attach
                    // fail, with the same message 102.
                    int.TryParse(loDsSQLData.Tables[1].Rows[0]["COUNT"].ToString(), out liCount);
                    if (liCount > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 102), "", -1, -1, "", 1, null, MessageType.Information, null, ReturnCode.Failed, null);
                        lbChk = false;
                    }
                }

                if (oDsInput.Tables.Contains("DETACH_DOCUMENT") && oDsInput.Tables["DETACH_DOCUMENT"].Rows.Count > 0)
                {
                    // As in the attach check, IDOC_ID must be stored as int here.
                    var idocIds = oDsInput.Tables["DETACH_DOCUMENT"].AsEnumerable().Select(row => row.Field<int>("IDOC_ID")).ToArray();
                    lsInputValues = string.Join(",", idocIds);

                    lsParam = new List<string>();
                    lsParam.Add(liOrderId.ToString());
                    lsParam.Add(lsInputValues);
                    // A fresh list keeps the attach queries from being sent again.
                    lsSqls = new List<string>();
                    // This is the same query 66 used in the attach check, but here its COUNT must
                    // equal the distinct id count. For example, detaching 5 and 7 needs COUNT 2;
                    // anything else gives message 313.
                    lsSqls.Add(CSQLManager.GetSQL(Modules.Projects, 66, lsParam));

                    loDsSQLData = new DataSet();
                    loDsSQLData = loDBManager.GetData(lsSqls, false);

                    if (loDsSQLData == null || loDsSQLData.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Common, 26), "", -1, -1, "", 1, null, MessageType.Information, null, ReturnCode.Failed, null);
                        return loRetCode;
                    }

                    int.TryParse(loDsSQLData.Tables[0].Rows[0]["COUNT"].ToString(), out liCount);
                    if (!idocIds.Distinct().ToArray().Length.ToString().Equals(liCount.ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 313), "", -1, -1, "", 1, null, MessageType.Information, null, ReturnCode.Failed, null);
                        lbChk = false;
                    }
                }
                if (lbChk)
                {
                    loRetCode = ReturnCode.Passed;
                }
            }
            catch (Exception ex)
            {
                // The exception text is reported through message 1 and the result stays Failed.
                lsMessages = new List<string>();
                lsMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 1, lsMessages), "", -1, -1, "", 1, null, MessageType.Information, null, ReturnCode.Failed, null);
            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                loDiagnostics = null;
                loDBManager = null;
                loDsSQLParm = null;
                loDsSQLData = null;
                lsMessages = null;
                lsParam = null;
                lsSqls = null;
            }

            return loRetCode;
        }

        /// <summary>
        /// Public entry point. It validates the whole request, then applies all detach and attach
        /// changes for one order inside a single database transaction, so they are committed or
        /// rolled back together.
        /// </summary>
        public ReturnCode ManageDocument(DataSet oDsInput)
        {
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager loDBManager = null;
            ReturnCode loRetCode = ReturnCode.Failed;
            ReturnCode loDBTrnCode = ReturnCode.None;
            CTools loTools = null;
            DataSet loDsSQLParm = null;
            DataSet loDsSql = null;
            List<string> lsMessages = null;
            List<string> lsSQLs = null;
            List<string> lsParams = null;
            string lsSQL = string.Empty;
            int liLinkType = -1;
            int liOrderId = -1;

            try
            {
                loDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);

                // This repeats the guard from ValidateManageDocument because liOrderId is needed
                // below; the throw lands in this method's own catch.
                if (oDsInput == null || oDsInput.Tables.Count < 3 ||
                   !oDsInput.Tables.Contains("INPUT_MAIN") ||
                   oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 ||
                   !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out liOrderId))
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.Projects, 2));
                }

                // A validation failure returns before any transaction is opened, so finally finds
                // nothing to roll back.
                if (ValidateManageDocument(oDsInput) == ReturnCode.Failed)
                    return loRetCode;

                lsSQLs = new List<string>();
                loDBManager = new CDBManager(ref moBaton);
                // loDBTrnCode records whether a transaction is open, and finally commits or rolls
                // back only while it is Passed.
                loDBTrnCode = loDBManager.DBTransaction(DBManager.DBTransactionCode.Start);
                // When the start fails, the method returns Failed and finally skips the rollback,
                // because loDBTrnCode is not Passed.
                if (loDBTrnCode == ReturnCode.Failed)
                    return ReturnCode.Failed;

                #region DETACH_DOCUMENT
                // Detach statements are queued first, one per row with the order id and IDOC_ID,
                // and run in the same batch as the attach statements below.
                if (oDsInput.Tables.Contains("DETACH_DOCUMENT") && oDsInput.Tables["DETACH_DOCUMENT"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["DETACH_DOCUMENT"].Rows.Count; i++)
                    {
                        lsParams = new List<string>();
                        lsParams.Add(liOrderId.ToString());
                        lsParams.Add(oDsInput.Tables["DETACH_DOCUMENT"].Rows[i]["IDOC_ID"].ToString());

                        lsSQLs.Add(CSQLManager.GetSQL(Modules.Projects, 2052, lsParams));
                    }
                }
                #endregion

                #region ATTACH_DOCUMENT
                if (oDsInput.Tables.Contains("ATTACH_DOCUMENT") && oDsInput.Tables["ATTACH_DOCUMENT"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["ATTACH_DOCUMENT"].Rows.Count; i++)
                    {
                        lsParams = new List<string>();
                        lsParams.Add(oDsInput.Tables["ATTACH_DOCUMENT"].Rows[i]["IDOC_ID"].ToString());

                        // Reads the document's own ORDER_ID and INT_REV_NO, trimmed to those two
                        // fields, which the link row needs.
                        lsSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Documents, 1, lsParams), "ORDER_ID,INT_REV_NO");
                        loDsSql = new DataSet();
                        loDsSql = loDBManager.GetData(lsSQL, false);
                        // A document that cannot be read ends the call with message 26 of Common.
                        // loRetCode is still Failed, so finally rolls back the open transaction
                        // before any queued statement has run.
                        if (loDsSql == null || loDsSql.Tables.Count < 1 || loDsSql.Tables[0].Rows.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Common, 26), "", -1, -1, "", 1, null, MessageType.Information, null, ReturnCode.Failed, null);
                            return loRetCode;
                        }
                        // LINK_TYPE is 0 when the document already belongs to this order and 1
                        // otherwise. For order 42, a document with ORDER_ID 42 gets 0, and one
                        // with ORDER_ID 17 gets 1.
                        if (loDsSql.Tables[0].Rows[0]["ORDER_ID"].ToString().Equals(liOrderId.ToString()))
                        { liLinkType = 0; }
                        else
                        { liLinkType = 1; }
                        loDsSQLParm = new DataSet();
                        CSQLManager.MakeParm(ref loDsSQLParm, "ORDER_ID", DBManager.DataTypes.LInt, liOrderId.ToString(), DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref loDsSQLParm, "IDOC_ID", DBManager.DataTypes.LInt, oDsInput.Tables["ATTACH_DOCUMENT"].Rows[i]["IDOC_ID"].ToString(), DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref loDsSQLParm, "LINK_TYPE", DBManager.DataTypes.LInt, liLinkType.ToString(), DBManager.DBOperators.Equal);
                        // INT_REV_NO is copied from the document row read above.
                        CSQLManager.MakeParm(ref loDsSQLParm, "INT_REV_NO", DBManager.DataTypes.LInt, loDsSql.Tables[0].Rows[0]["INT_REV_NO"].ToString(), DBManager.DBOperators.Equal);
                        // The four parameters build one ORDER_DOCUMENTS statement per row;
                        // statements are only collected here and run later.
                        lsSQLs.Add(CSQLManager.GetSQL("ORDER_DOCUMENTS", loDsSQLParm));

                    }
                }
                #endregion

                if (lsSQLs.Count > 0)
                {
                    // The whole batch runs through one ExecuteSQL call. Any result other than
                    // Passed leaves loRetCode Failed, so finally rolls back.
                    if (loDBManager.ExecuteSQL(lsSQLs)== ReturnCode.Passed)
                    {
                        loRetCode = ReturnCode.Passed;
                    }
                }                
                else
                {
                    // With no rows in either table the result is Success, not Passed, so the
                    // Passed-only commit is skipped and finally takes the rollback branch on the
                    // open transaction.
                    loRetCode = ReturnCode.Success;
                }
                
                // The tools object is created here to log a failed commit; paths that return
                // earlier leave it null, and the rollback branch allows for that.
                loTools = new CTools(ref moBaton);

                // Normal commit path. loDBTrnCode is set to None first so the finally block
                // sees the transaction as closed and does not commit or roll back a second time,
                // even when this commit fails and returns.
                if (loRetCode == ReturnCode.Passed)
                {
                    if (loDBTrnCode == ReturnCode.Passed)
                    {
                        loDBTrnCode = ReturnCode.None;
                        if (loDBManager.DBTransaction(DBManager.DBTransactionCode.Commit) != ReturnCode.Passed)
                        {
                            loTools.TransactionErrorLogger("Method Name : Manage Document" + "\t" + " Transaction Commit Failed", null);
                            return ReturnCode.Failed;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // The message is added here, and the finally block then picks commit or rollback
                // from loRetCode.
                lsMessages = new List<string>();
                lsMessages.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 1, lsMessages), "", -1, -1, "", 1, null, MessageType.Information, null, ReturnCode.Failed, null);
            }
            finally
            {
                // This commit runs only if the try block finished with Passed while loDBTrnCode
                // still showed an open transaction; a failed commit turns the result into Failed.
                if (loRetCode == ReturnCode.Passed)
                {
                    if (loDBTrnCode == ReturnCode.Passed)
                    {
                        loDBTrnCode = ReturnCode.None;
                        if (loDBManager.DBTransaction(DBManager.DBTransactionCode.Commit) != ReturnCode.Passed)
                        {
                            loTools.TransactionErrorLogger("Method Name : Manage Document" + "\t" + " Transaction Commit Failed", null);
                            loRetCode = ReturnCode.Failed;
                        }
                    }
                }
                else
                {
                    // Every other result, Success included, rolls back an open transaction.
                    // Setting loDBTrnCode to None first keeps this to a single attempt.
                    if (loDBTrnCode == ReturnCode.Passed)
                    {
                        loDBTrnCode = ReturnCode.None;
                        if (loDBManager.DBTransaction(DBManager.DBTransactionCode.Rollback) != ReturnCode.Passed)
                        {
                            // loTools is still null when the method returned before the tools
                            // object was created.
                            if (loTools == null)
                                loTools = new CTools(ref moBaton);
                            loTools.TransactionErrorLogger("Method Name :Manage Document" + "\t" + " Transaction Rollback Failed", null);
                            loRetCode = ReturnCode.Failed;
                        }
                    }
                }

                loDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                loDiagnostics = null;
                loDBManager = null;
                loTools = null;
                loDsSQLParm = null;
                loDsSql = null;
                lsMessages = null;
                lsSQLs = null;
                lsParams = null;
            }

            return loRetCode;
        }

        #endregion
    }
}
