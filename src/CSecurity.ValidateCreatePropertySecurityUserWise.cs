/*
 * Removes and validates per-user property security records, using input DataSets whose tables are
 * named INPUT_MAIN and, for creation, INPUT_ADD_PROPERTY_OBJECT_DTL. The remove path validates its
 * input first, then runs one delete statement inside a database transaction, and commits or rolls
 * back in its finally block. GetSchemaCreatePropertySecurityUserWise builds the expected input
 * layout. ValidateCreatePropertySecurityUserWise first calls
 * ValidateDataCreatePropertySecurityUserWise for structural checks and then runs database lookups.
 * Every method reports problems by adding messages to the shared moBaton.Messages collection
 * rather than throwing, and traces start and end through CDiagnostics.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_MessageBank;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator.DBManager;
using static Wrench_Shared.CEnumerator.Utilities;
using DataTypes = Wrench_Shared.CEnumerator.DBManager.DataTypes;

namespace PelvaNix
{
    public partial class CSecurity
    {
        #region RemoveeSecUserProperty

        /// <summary>
        /// Returns Success only when validation passes, the delete runs and the commit succeeds;
        /// every other path returns Failure with messages left in moBaton.
        /// </summary>
        private ReturnCode RemoveUserGroupPropertySecurityObjectDetailWise(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDbMgr = null;
            CTools oTools = null;
            ReturnCode ReturnCode = ReturnCode.Failure;
            ReturnCode eDbTxOut = default(ReturnCode);
            List<string> listErrFormat = null;
            List<string> sSQLList = null;
            List<string> listParameters = null;
            try
            {
                // Do diagnosis tracing
                oDiag.WrenchDiagnosis(DiagnosisTrigger.BizlogicCallStart);
                // Only row 0 of INPUT_MAIN is read below, so extra rows are ignored. The exception
                // thrown here is caught in this method's catch block and reported as a SystemError
                // message that wraps its text.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new Exception(CMsgManager.GetMessage(Modules.wrench, (int)GlobalMessages.MsgCode.InvalidInput));
                }

                // validate the input
                if (ValidateRemoveUserGroupPropertySecurityObjectDetailWise(oDsInput) == ReturnCode.Failure)
                    return ReturnCode;

                // The statement is built from SEC_OBJECT_DTL_ID of the first main row; CSQLManager
                // turns the parameter list into the SQL text.
                sSQLList = new List<string>();
                listParameters = new List<string>();
                listParameters.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SEC_OBJECT_DTL_ID"].ToString());
                sSQLList.Add(CSQLManager.GetSQL(Modules.wrench, (int)SQLCode.RemoveUserGroupPropertySecurityObjectDetail, listParameters));

                oDbMgr = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                // eDbTxOut records whether a transaction was opened. The finally block only
                // commits or rolls back when it equals Success, so early returns before this point
                // never touch the transaction.
                eDbTxOut = oDbMgr.DBTransaction(DBTransactionCode.BeginTran);
                if (eDbTxOut == ReturnCode.Failure)
                {
                    return ReturnCode.Failure;
                }

                // The list always holds exactly one statement here, so this guard always passes.
                if (sSQLList.Count > 0)
                {
                    // Returning here leaves ReturnCode at Failure, so the finally block rolls back
                    // the open transaction.
                    if (oDbMgr.ExecuteSQL(sSQLList) != ReturnCode.Success)
                        return ReturnCode;
                }
                // Setting Success is the last step in the try block, so the finally block can use
                // ReturnCode alone to choose between commit and rollback.
                ReturnCode = ReturnCode.Success;
            }
            catch (Exception ex)
            {
                listErrFormat = new List<string>();
                listErrFormat.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.wrench, (int)GlobalMessages.MsgCode.SystemError, listErrFormat), (ReturnCode.Failure));
            }
            finally
            {
                // The finally block also runs on the early returns above, so ending the
                // transaction here covers every exit path after BeginTran.
                if (ReturnCode == ReturnCode.Success)
                {
                    if (eDbTxOut == ReturnCode.Success)
                    {
                        // eDbTxOut is reset before ending the transaction so the same transaction
                        // is never committed or rolled back twice. A failed commit turns the
                        // overall result into Failure.
                        eDbTxOut = ReturnCode.Failure;
                        if (oDbMgr.DBTransaction(DBTransactionCode.CommitTran) != ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : RemoveSecGroupProperty" + '\t' + " Transaction Commit Failed");
                            ReturnCode = ReturnCode.Failure;
                        }
                    }
                }
                else
                {
                    // Reached on validation failure, SQL failure or a caught exception; rollback
                    // is attempted only if BeginTran had succeeded.
                    if (eDbTxOut == ReturnCode.Success)
                    {
                        eDbTxOut = ReturnCode.Failure;
                        if (oDbMgr.DBTransaction(DBTransactionCode.RollbackTran) != ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name :RemoveeSecGroupProperty" + '\t' + " Transaction Rollback Failed");
                            ReturnCode = ReturnCode.Failure;
                        }
                    }
                }

                // The end-of-call trace is written on every path, including exceptions caught
                // above.
                oDiag.WrenchDiagnosis(DiagnosisTrigger.BizlogicCallEnd);
                oDiag = null;
                listErrFormat = null;
            }

            return ReturnCode;
        }
        #endregion

        #region CreeSecUserProperty

        /// <summary>
        /// Builds the empty input DataSet that callers fill for creation. PROCESS_ID is made the
        /// primary key of INPUT_MAIN, so the DataTable rejects two main rows with the same or a
        /// null PROCESS_ID. There is no catch block, so a failure here reaches the caller, although
        /// the end trace still runs.
        /// </summary>
        private DataSet GetSchemaCreatePropertySecurityUserWise()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oRetDs = null;
            DataTable oTable = null;
            try
            {
                // Do diagnosis tracing
                oDiag.WrenchDiagnosis(DiagnosisTrigger.BizlogicCallStart);

                CTools oTools = new CTools(ref moBaton);

                // INPUT_MAIN holds the five identifying columns that the validators later require
                // to be present.
                oRetDs = new DataSet();
                oTable = new DataTable();
                oTable.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oTable, "PROCESS_ID", DataTypes.ftVarChar, false, false);
                oTools.AddInputDataColumn(ref oTable, "USER_ID", DataTypes.ftVarChar, false, false);
                oTools.AddInputDataColumn(ref oTable, "PROPERTY_ID", DataTypes.ftVarChar, false, false);
                oTools.AddInputDataColumn(ref oTable, "PROPERTY_TYPE", DataTypes.ftVarChar, false, false);
                oTools.AddInputDataColumn(ref oTable, "OBJECT_TYPE", DataTypes.ftVarChar, false, false);
                oRetDs.Tables.Add(oTable);
                oTable = new DataTable();
                // The detail table carries optional per-row restrictions;
                // ValidateCreatePropertySecurityUserWise checks each non-empty value against the
                // database.
                oTable.TableName = "INPUT_ADD_PROPERTY_OBJECT_DTL";
                oTools.AddInputDataColumn(ref oTable, "PROCESS_ID", DataTypes.ftVarChar, false, false);
                oTools.AddInputDataColumn(ref oTable, "ORDER_ID", DataTypes.ftVarChar, true, false);
                oTools.AddInputDataColumn(ref oTable, "GENO_KEY", DataTypes.ftVarChar, true, false);
                oTools.AddInputDataColumn(ref oTable, "EXCLUDE_ACTIVE_WF_USER", DataTypes.ftVarChar, true, false);
                oRetDs.Tables.Add(oTable);
                // set primary key to Main input
                oRetDs.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oRetDs.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.BizlogicCallEnd);
                oDiag = null;
                oTable = null;
            }

            return oRetDs;
        }

        /// <summary>
        /// Structural check of a filled input DataSet, delegating each table to
        /// CTools.ValidateInputDataTable with its key and required-column lists. Returns Success
        /// only when both table checks return true.
        /// </summary>
        private ReturnCode ValidateDataCreatePropertySecurityUserWise(DataSet pDs)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            ReturnCode ReturnCode = ReturnCode.Failure;
            List<CMessage> oMsgs = null;
            List<string> listErrFormat = null;
            string sEntityName = string.Empty;
            string sPKeyCols = string.Empty;
            string sNotNullCols = string.Empty;
            bool bMainTableValidated = false;
            bool bAddPropTableValidated = false;

            try
            {
                // Do diagnosis tracing
                oDiag.WrenchDiagnosis(DiagnosisTrigger.BizlogicCallStart);

                // A null DataSet is reported straight away without throwing, and the finally block
                // still writes the end trace.
                if (pDs == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.wrench, (int)GlobalMessages.MsgCode.InvalidInput), (ReturnCode.Failure));
                    return ReturnCode;
                }

                oMsgs = new List<CMessage>();
                // A wrong table count only queues a message and does not stop processing; the
                // return value is decided by the two ValidateInputDataTable results below.
                if (pDs.Tables.Count != 2)
                {
                    oMsgs.Add(CMsgManager.GetMessage(Modules.Utilities, (int)Utilities_MsgCode.TblCntMisMatch));
                }

                CTools pTools = new CTools(ref moBaton);
                sEntityName = "INPUT_MAIN";
                sPKeyCols = "PROCESS_ID,USER_ID,PROPERTY_ID,PROPERTY_TYPE,OBJECT_TYPE";
                sNotNullCols = "PROCESS_ID,USER_ID,PROPERTY_ID,PROPERTY_TYPE,OBJECT_TYPE";
                // All five main columns form the key and are all required, so a row missing any of
                // them fails here.
                bMainTableValidated = pTools.ValidateInputDataTable(Modules.wrench, ref oMsgs, ref pDs, sEntityName, sPKeyCols, sNotNullCols);
                sEntityName = "INPUT_ADD_PROPERTY_OBJECT_DTL";
                sPKeyCols = "PROCESS_ID,ORDER_ID,GENO_KEY,EXCLUDE_ACTIVE_WF_USER";
                // PROCESS_ID is required in the detail table only when that table exists and has
                // rows; an empty string means no column is required, so an absent or empty detail
                // table is still passed to the table check without not-null rules.
                if (pDs.Tables.Contains("INPUT_ADD_PROPERTY_OBJECT_DTL") && pDs.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows.Count > 0)
                    sNotNullCols = "PROCESS_ID";
                else
                    sNotNullCols = string.Empty;
                // Messages from both table checks gather in oMsgs and are moved to moBaton in the
                // finally block.
                bAddPropTableValidated = pTools.ValidateInputDataTable(Modules.wrench, ref oMsgs, ref pDs, sEntityName, sPKeyCols, sNotNullCols);

                if (bMainTableValidated && bAddPropTableValidated)
                {
                    ReturnCode = ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                listErrFormat = new List<string>();
                listErrFormat.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.wrench, (int)GlobalMessages.MsgCode.SystemError, listErrFormat), (ReturnCode.Failure));
            }
            finally
            {
                // Copying in finally means messages found before an exception still reach the
                // caller.
                if (oMsgs != null && oMsgs.Count > 0)
                {
                    moBaton.Messages.AddRange(oMsgs);
                }
                oDiag.WrenchDiagnosis(DiagnosisTrigger.BizlogicCallEnd);
                oDiag = null;
                oMsgs = null;
                listErrFormat = null;
            }

            return ReturnCode;
        }

        /// <summary>
        /// Business validation for creating a user property record. Every check runs even after an
        /// earlier one fails, and each failure adds its own message, so the caller receives the
        /// full list. Returns Success only when bIsValid stays true and no exception occurs.
        /// </summary>
        private ReturnCode ValidateCreatePropertySecurityUserWise(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDbMgr = null;
            ReturnCode ReturnCode = ReturnCode.Failure;
            DataSet dsSql = null;
            List<string> listErrFormat = null;
            bool bIsValid = true;
            Utilities.PropertType oPropertType = 0;
            try
            {
                // Do diagnosis tracing
                oDiag.WrenchDiagnosis(DiagnosisTrigger.BizlogicCallStart);

                // validate input
                if (oDsInput == null || oDsInput.Tables.Count < 2 ||
                    !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // Caught by this method's catch block and turned into a SystemError message;
                    // the structural validator is never reached in that case.
                    throw new Exception(CMsgManager.GetMessage(Modules.wrench, (int)GlobalMessages.MsgCode.InvalidInput));
                }

                // validate the input parameter list data type
                if (ValidateDataCreatePropertySecurityUserWise(oDsInput) == ReturnCode.Failure)
                    return ReturnCode;

                // Each lookup below builds a fresh parameter DataSet, so conditions from one query
                // never carry over into the next.
                oDbMgr = new CDBManager(ref moBaton);

                #region Validation Code
                //User Exixting validation
                dsSql = new DataSet();
                // The user must already exist in USER_MSTR; a count below 1 marks the input as
                // invalid.
                CSQLManager.MakeParm(ref dsSql, "USER_ID", DataTypes.ftVarChar, oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_ID"].ToString(), DBOperators.EqualOp);
                if (oDbMgr.GetRowCount("USER_MSTR", "USER_ID", dsSql) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Security, (int)SecurityMsgCode.UserNotFound), ReturnCode.Failure);
                    bIsValid = false;
                }

                //Object validation
                if (Enum.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROPERTY_TYPE"].ToString(), out oPropertType) && oPropertType == PropertType.CustomAttribute)
                {
                    // Reached only when PROPERTY_TYPE parses as a PropertType member and equals
                    // CustomAttribute. Enum.TryParse accepts a member name or a numeric string, so
                    // both forms select this branch.
                    dsSql = new DataSet();
                    CSQLManager.MakeParm(ref dsSql, "CHAR_ID", DataTypes.ftVarChar, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROPERTY_ID"].ToString(), DBOperators.EqualOp);
                    if (oDbMgr.GetRowCount("CUSTOM_CHAR_MSTR", "CHAR_ID", dsSql) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Security, (int)SecurityMsgCode.GroupPropNMasterGrp), ReturnCode.Failure);
                        bIsValid = false;
                    }
                }
                else
                {
                    // Any other type, including text that does not parse at all, is checked
                    // against OBJECT_PROPERTIES instead.
                    dsSql = new DataSet();
                    CSQLManager.MakeParm(ref dsSql, "PROPERTY_ID", DataTypes.ftVarChar, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROPERTY_ID"].ToString(), DBOperators.EqualOp);
                    if (oDbMgr.GetRowCount("OBJECT_PROPERTIES", "PROPERTY_ID", dsSql) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Security, (int)SecurityMsgCode.PropMasterGrp), ReturnCode.Failure);
                        bIsValid = false;
                    }
                }
                // validate duplicate user property
                dsSql = new DataSet();
                // A duplicate is a header row matching all four values, with OBJECT_TYPE compared
                // against CUSTOM_OBJECT_TYPE. The same user and property with a different type or
                // object type is not treated as a duplicate.
                CSQLManager.MakeParm(ref dsSql, "PROPERTY_ID", DataTypes.ftVarChar, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROPERTY_ID"].ToString(), DBOperators.EqualOp);
                CSQLManager.MakeParm(ref dsSql, "PROPERTY_TYPE", DataTypes.ftVarChar, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROPERTY_TYPE"].ToString(), DBOperators.EqualOp);
                CSQLManager.MakeParm(ref dsSql, "CUSTOM_OBJECT_TYPE", DataTypes.ftVarChar, oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(), DBOperators.EqualOp);
                CSQLManager.MakeParm(ref dsSql, "USER_ID", DataTypes.ftVarChar, oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_ID"].ToString(), DBOperators.EqualOp);
                // A match adds one DataExist message formatted with the word "user".
                if (oDbMgr.GetRowCount("SEC_USER_PROPERTY_HDR", "PROPERTY_ID", dsSql) > 0)
                {
                    listErrFormat = new List<string>();
                    listErrFormat.Add("user");
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.wrench, (int)GlobalMessages.MsgCode.DataExist, listErrFormat), ReturnCode.Failure);
                    bIsValid = false;
                }

                //Order,Genkey,ExclWF Validation 
                // check for any order key record exists or not then validate
                if (oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"] != null && oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows.Count > 0)
                {
                    // Each detail row is checked separately, so two bad rows produce two messages
                    // of the same kind.
                    for (int i = 0; i < oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows.Count; i++)
                    {
                        // Empty values are skipped, so an optional column left blank passes
                        // without a lookup.
                        if (oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[i]["ORDER_ID"].ToString().Length > 0)
                        {
                            dsSql = new DataSet();
                            CSQLManager.MakeParm(ref dsSql, "ORDER_ID", DataTypes.ftVarChar, oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[i]["ORDER_ID"].ToString(), DBOperators.EqualOp);


                            if (oDbMgr.GetRowCount("ORDER_MASTER", "ORDER_ID", dsSql) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Security, (int)SecurityMsgCode.NoOrder), ReturnCode.Failure);
                                bIsValid = false;
                            }
                        }
                        if (oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[i]["GENO_KEY"].ToString().Length > 0)
                        {
                            dsSql = new DataSet();
                            CSQLManager.MakeParm(ref dsSql, "GENO_KEY", DataTypes.ftVarChar, oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[i]["GENO_KEY"].ToString(), DBOperators.EqualOp);
                            if (oDbMgr.GetRowCount("GENEALOGY", "GENO_KEY", dsSql) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Security, (int)SecurityMsgCode.GenoInvalid), ReturnCode.Failure);
                                bIsValid = false;
                            }
                        }
                        if (oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[i]["EXCLUDE_ACTIVE_WF_USER"].ToString().Length > 0)
                        {
                            // For example, "abc" fails int.TryParse and is refused; a number is
                            // accepted only if it equals the integer value of YesNoFlag.Yes or
                            // YesNoFlag.No.
                            int oExculWF = -1;
                            // Text that does not parse is refused, as is a value other than Yes or No.
                            if (!int.TryParse(oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[i]["EXCLUDE_ACTIVE_WF_USER"].ToString(), out oExculWF) || (oExculWF != (int)YesNoFlag.Yes && oExculWF != (int)YesNoFlag.No))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.wrench, (int)GlobalMessages.MsgCode.InvalidNumParameter), ReturnCode.Failure);
                                bIsValid = false;
                            }
                        }
                    }
                }
               
                // An admin user must be logged in
                if (!new CTools(ref moBaton).IsAdminUser(moBaton.msLoginName))
                {
                    // The login name comes from the shared moBaton, so this check depends on the
                    // caller's session and not on the input DataSet.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.wrench, (int)GlobalMessages.MsgCode.GeneralLogin), ReturnCode.Failure);
                    bIsValid = false;
                }
                #endregion

                // bIsValid starts true and is only ever set to false, so a single failed check
                // makes the result Failure.
                if (bIsValid)
                    ReturnCode = ReturnCode.Success;

            }
            catch (Exception ex)
            {
                // An exception stops the remaining checks; messages already added stay in moBaton
                // next to this SystemError message.
                listErrFormat = new List<string>();
                listErrFormat.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.wrench, (int)GlobalMessages.MsgCode.SystemError, listErrFormat), (ReturnCode.Failure));
            }
            finally
            {
                // Do diagnosis tracing
                oDiag.WrenchDiagnosis(DiagnosisTrigger.BizlogicCallEnd);
                oDiag = null;
                listErrFormat = null;
            }

            return ReturnCode;
        }
        #endregion
    }
}
