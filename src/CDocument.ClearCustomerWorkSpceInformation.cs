/*
 * Clears a document's workflow status, reads its correspondence threads, updates its numbering and
 * checks input for batch file creation, all through CDBManager and SQL text fetched from
 * CSQLManager.GetSQL by module and number. Writes are gathered into a list of statements and
 * handed to one ExecuteSQL call, so nothing is executed until every read and every statement has
 * been built. Most methods trap exceptions, add a message to moBaton.Messages and report through a
 * ReturnCode; GetSchemaCreateFileBatch has no catch. The batch part runs schema, then shape check,
 * then ValidateDataCreateFileBatch, then ValidateFileBatchProperties, stopping at the first
 * failure.
 */
using System;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_Radar;
using System.Data;
using System.Collections.Generic;
using CEnumerator = Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator;
using System.Web;
using Document = Wrench_Shared.CEnumerator.Document;

namespace PelvaNix
{
    public partial class CDocument
    {
        #region Methods
        /// <summary>
        /// Builds and runs one batch of statements for the document. Withdraw adds three more
        /// cleared columns, and Recall adds one statement per task row. Returns Failure if either
        /// DOC_INFO read fails, ExecuteSQL fails or anything throws.
        /// </summary>
        public CEnumerator.ReturnCode ClearCustomerWorkSpceInformation(int iDocID, CEnumerator.Document.Operations oDocOperation)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Stays Failure on every early return and in the catch; it becomes Success only after
            // ExecuteSQL succeeds.
            ReturnCode eReturnCode = ReturnCode.Failure;
            CDBManager oDBManager = null;
            DataSet oDsTemp = null;
            DataSet oDsTemp2 = null;
            List<string> oSQLToBeExecute = null;
            List<string> oSpesificSQLStmt = null;

            string sDocumentSQLUpdateStmt = string.Empty;
            string sExecSQLStmt = string.Empty;

            int iTaskID = -1;
            int iRevNo = -1;

            string sStatusCode = string.Empty;
            
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Enter);
                oDBManager = new CDBManager(ref moBaton);
                oDsTemp = new DataSet();
                // IDOC_ID with OpEqual acts as the row filter for GetFieldValue, not as a value to
                // write.
                CSQLManager.MakeParm(ref oDsTemp, "IDOC_ID", DBManager.DataTypes.Int, iDocID.ToString(), DBManager.DBOperators.OpEqual);
                // The current status is read before anything is cleared so it can be carried into
                // PREV_APP_STAT_CODE. If the read fails, message 258 is added and the method
                // returns with nothing executed.
                if ((int)oDBManager.GetFieldValue<string>("DOC_INFO", "APP_STAT_CODE", ref sStatusCode, oDsTemp) == (int)ReturnCode.Failure)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, 258), string.Empty, -1, -1, string.Empty, MsgSeverity.srError, null, MessageType.msgErrorMessage);
                    return eReturnCode;
                }
                // A fresh DataSet starts the list of columns for the set text, kept apart from the
                // IDOC_ID filter used by the read.
                oDsTemp = new DataSet();
                // These columns are passed with a null value for every operation.
                CSQLManager.MakeParm(ref oDsTemp, "APP_STAT_CODE", DBManager.DataTypes.Str, null, DBManager.DBOperators.OpEqual);
                CSQLManager.MakeParm(ref oDsTemp, "RECIVE_BACK_ON", DBManager.DataTypes.DateTime, null, DBManager.DBOperators.OpEqual);
                CSQLManager.MakeParm(ref oDsTemp, "CLIENT_REF", DBManager.DataTypes.Str, null, DBManager.DBOperators.OpEqual);

                // A null or empty status leaves PREV_APP_STAT_CODE out of the parameter list
                // altogether.
                if (string.IsNullOrEmpty(sStatusCode) == false)
                {
                    CSQLManager.MakeParm(ref oDsTemp, "PREV_APP_STAT_CODE", DBManager.DataTypes.Str, sStatusCode.ToString(), DBManager.DBOperators.OpEqual);
                }

                // Only Withdraw adds these three columns; Recall and other operations do not.
                if (oDocOperation == CEnumerator.Document.Operations.Withdraw)
                {
                    CSQLManager.MakeParm(ref oDsTemp, "INT_APPR_STATUS_CODE", DBManager.DataTypes.Str, null, DBManager.DBOperators.OpEqual);
                    CSQLManager.MakeParm(ref oDsTemp, "EXPECTED_RCPT_DATE", DBManager.DataTypes.DateTime, null, DBManager.DBOperators.OpEqual);
                    CSQLManager.MakeParm(ref oDsTemp, "REV_REQ_INTERNAL", DBManager.DataTypes.Int, null, DBManager.DBOperators.OpEqual);
                }

                // GetSetStatement also receives the client time zone along with the parameters,
                // which include DateTime columns.
                sDocumentSQLUpdateStmt = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsTemp);
                oSpesificSQLStmt = null;
                oSpesificSQLStmt = new List<string>();
                oSpesificSQLStmt.Add(sDocumentSQLUpdateStmt);
                // The list order is the argument order for Document statement 1001: set text
                // first, then the document ID.
                oSpesificSQLStmt.Add(iDocID.ToString());
                sExecSQLStmt = CSQLManager.GetSQL(Modules.Document, 1001, oSpesificSQLStmt);
                oSQLToBeExecute = new List<string>();

                // The document statement always comes first in the batch, ahead of any task
                // statements and the revision statement.
                oSQLToBeExecute.Add(sExecSQLStmt);

                // For Recall, Task query 189 is run at once with the document ID, and each
                // returned row adds one Task statement 1003 to the batch.
                if (oDocOperation == CEnumerator.Document.Operations.Recall)
                {
                    oDsTemp2 = new DataSet();
                    oSpesificSQLStmt = new List<string>();
                    oSpesificSQLStmt.Add(iDocID.ToString());
                    oDBManager = new CDBManager(ref moBaton);
                    oDsTemp2 = oDBManager.GetData(CSQLManager.GetSQL(Modules.Task, 189, oSpesificSQLStmt), false);
                    if (oDsTemp2 != null && oDsTemp2.Tables.Count > 0 && oDsTemp2.Tables[0].Rows.Count > 0)
                    {
                        for (int iLoop = 0; iLoop < oDsTemp2.Tables[0].Rows.Count; iLoop++)
                        {
                            // If TASK_ID does not parse, TryParse leaves iTaskID at 0 and a
                            // statement is still added for task 0.
                            int.TryParse(oDsTemp2.Tables[0].Rows[iLoop]["TASK_ID"].ToString(), out iTaskID);
                            oDsTemp = new DataSet();
                            // Task rows use the APP_STATUS_CODE column name and get no
                            // previous-status column.
                            CSQLManager.MakeParm(ref oDsTemp, "APP_STATUS_CODE", DBManager.DataTypes.Str, null, DBManager.DBOperators.OpEqual);
                            CSQLManager.MakeParm(ref oDsTemp, "RECIVE_BACK_ON", DBManager.DataTypes.DateTime, null, DBManager.DBOperators.OpEqual);
                            CSQLManager.MakeParm(ref oDsTemp, "CLIENT_REF", DBManager.DataTypes.Str, null, DBManager.DBOperators.OpEqual);
                            sDocumentSQLUpdateStmt = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsTemp);
                            oSpesificSQLStmt = null;
                            oSpesificSQLStmt = new List<string>();
                            oSpesificSQLStmt.Add(sDocumentSQLUpdateStmt);
                            oSpesificSQLStmt.Add(iTaskID.ToString());
                            sExecSQLStmt = CSQLManager.GetSQL(Modules.Task, 1003, oSpesificSQLStmt);
                            oSQLToBeExecute.Add(sExecSQLStmt);
                        }
                    }
                }

                // The revision number is read after all statements are built; a failed read
                // returns before anything is executed.
                oDsTemp = new DataSet();
                CSQLManager.MakeParm(ref oDsTemp, "IDOC_ID", DBManager.DataTypes.Int, iDocID.ToString(), DBManager.DBOperators.OpEqual);
                if (oDBManager == null)
                {
                    oDBManager = new CDBManager(ref moBaton);
                }
                if ((int)oDBManager.GetFieldValue<int>("DOC_INFO", "INT_REV_NO", ref iRevNo, oDsTemp) == (int)ReturnCode.Failure)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, 258), string.Empty, -1, -1, string.Empty, MsgSeverity.srError, null, MessageType.msgErrorMessage);
                    return eReturnCode;
                }
                // Document statement 2048 gets the document ID and the revision number just read,
                // and goes last in the batch.
                oSpesificSQLStmt = new List<string>();
                oSpesificSQLStmt.Add(iDocID.ToString());
                oSpesificSQLStmt.Add(iRevNo.ToString());

                oSQLToBeExecute.Add(CSQLManager.GetSQL(Modules.Document, 2048, oSpesificSQLStmt));
                if (oSQLToBeExecute.Count > 0)
                {
                    if (oDBManager == null)
                    {
                        oDBManager = new CDBManager(ref moBaton);
                    }
                    // The whole list goes to ExecuteSQL in one call; a non-Success result is
                    // returned as Failure with no message added here.
                    if (oDBManager.ExecuteSQL(oSQLToBeExecute) != ReturnCode.Success)
                    {
                        eReturnCode = ReturnCode.Failure;
                        return eReturnCode;
                    }
                }
                eReturnCode = ReturnCode.Success;
            }
            catch (Exception oEx)
            {
                // Only the raw exception text is added, and Failure is returned.
                moBaton.Messages.Add(oEx.Message);
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiag = null;
                oDBManager = null;
                oDsTemp = null;
                oSpesificSQLStmt = null;
                oSQLToBeExecute = null;
                oDsTemp2 = null;
            }
            return eReturnCode;
        }
		/// <summary>
		/// Fills oDsCorresHierarchy with one result table per statement for each requested
		/// hierarchy kind. A null list means CorrespondenceNormal only. An ID below zero adds
		/// DocumentNotFound and returns Failure with the ref DataSet unchanged.
		/// </summary>
		public CEnumerator.ReturnCode GetCorrespondenceHierarchy(int iDocID, ref DataSet oDsCorresHierarchy, List<Wrench_Shared.CEnumerator.Document.CorrespondenceHierarchy> eCorresHierarchy = null)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode eReturnCode = ReturnCode.Failure;
            List<string> oSQLToBeExecute = null;
            List<string> oSQLSpesific = null;
            List<string> oStrParam = null;
            List<string> oConversationSQL = new List<string>();
            string oDeepScanSQLTemplate = string.Empty;
            CUtility oUtility = new CUtility(ref moBaton);
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Enter);

                // Only negative IDs are rejected; zero goes on to the queries.
                if (iDocID < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, (int)Document.Messages.DocumentNotFound), string.Empty, -1, -1, string.Empty, MsgSeverity.srError, null, MessageType.msgErrorMessage);
                    return eReturnCode;
                }

                if (eCorresHierarchy == null)
                {
                    eCorresHierarchy = new List<CEnumerator.Document.CorrespondenceHierarchy>();
                    eCorresHierarchy.Add(CEnumerator.Document.CorrespondenceHierarchy.CorrespondenceNormal);
                }

                oDBManager = new CDBManager(ref moBaton);

                oSQLToBeExecute = new List<string>();
                List<string> otbsName = new List<string>();

                // Normal: Document query 217 with the document ID, whose result is named
                // CORR_NORMAL.
                if (eCorresHierarchy.Contains(CEnumerator.Document.CorrespondenceHierarchy.CorrespondenceNormal))
                {
                    oSQLSpesific = new List<string>();
                    oSQLSpesific.Add(iDocID.ToString());
                    oSQLToBeExecute.Add(CSQLManager.GetSQL(Modules.Document, 217, oSQLSpesific));
                    otbsName.Add("CORR_NORMAL");
                }
                // Conversation adds three statements (432, 298, 299) but one table name. With both
                // kinds requested there are four statements; names go on tables 0 and 1, the
                // results of 217 and 432, while the results of 298 and 299 keep the names GetData
                // gave them.
                if (eCorresHierarchy.Contains(CEnumerator.Document.CorrespondenceHierarchy.CorrespondenceConversation))
                {
                    otbsName.Add("CORR_CONVERSATION");
                    oSQLSpesific = new List<string>();
                    // Each conversation statement takes the login name as its first argument; 432
                    // also takes the document ID.
                    oSQLSpesific.Add(moBaton.msLoginName);
                    oSQLSpesific.Add(iDocID.ToString());
                    oConversationSQL.Add(CSQLManager.GetSQL(Modules.Document, 432, oSQLSpesific));

                    oSQLSpesific = new List<string>();
                    oSQLSpesific.Add(moBaton.msLoginName);
                    oConversationSQL.Add(CSQLManager.GetSQL(Modules.Document, 298, oSQLSpesific));

                    oSQLSpesific = new List<string>();
                    oSQLSpesific.Add(moBaton.msLoginName);
                    // Statement 434 is fetched only as text and is never run alone; it becomes an
                    // argument of statement 299.
                    oDeepScanSQLTemplate = CSQLManager.GetSQL(Modules.Document, 434, oSQLSpesific);

                    oSQLSpesific = new List<string>();
                    oSQLSpesific.Add(moBaton.msLoginName);
                    // Arguments for statement 299, in order: login name, the text of 433 fetched
                    // without arguments, the 434 text, and the word DISTINCT.
                    oSQLSpesific.Add(CSQLManager.GetSQL(Modules.Document, 433));
                    // Every single quote in the 434 text is swapped for the *_NCS_SINGLE_QUOTES_*
                    // marker before it is passed on as an argument.
                    oSQLSpesific.Add(oDeepScanSQLTemplate.ToString().Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                    oSQLSpesific.Add("DISTINCT");
                    oConversationSQL.Add(CSQLManager.GetSQL(Modules.Document, 299, oSQLSpesific));
                }
                // The normal thread statement goes first, then the conversation statements. Each
                // statement yields one result table, in the order the statements were added.
                oConversationSQL.InsertRange(0, oSQLToBeExecute);
                oDsCorresHierarchy = oDBManager.GetData(oConversationSQL, false);

                // Names are applied by index. If GetData returns null or fewer tables than names,
                // the indexing throws and the catch reports it as Failure.
                for (int i = 0; i < otbsName.Count; i++)
                {
                    oDsCorresHierarchy.Tables[i].TableName = otbsName[i];
                }

                eReturnCode = ReturnCode.Success;
            }
            catch (Exception oEx)
            {
                // The exception text is passed as the parameter of the Document Exception message.
                oStrParam = new List<string>();
                oStrParam.Add(oEx.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, (int)CEnumerator.Document.Messages.Exception, oStrParam), string.Empty, -1, -1, string.Empty, MsgSeverity.srError, null, MessageType.msgErrorMessage);
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiag = null;
                oDBManager = null;
                oSQLToBeExecute = null;
                oSQLSpesific = null;
                oStrParam = null;
            }
            return eReturnCode;
        }
        #region resolve document number
        /// <summary>
        /// Sends three Task statements (1119, 1121, 1123), each given the document ID and task ID
        /// in that order, in one ExecuteSQL call. Returns Undefined without touching the database
        /// when the document ID is 0; negative IDs are not checked.
        /// </summary>
        public CEnumerator.ReturnCode ResolveDocumentNumber(int iDocumentID, int iTaskID)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = ReturnCode.Undefined;
            List<string> oStrParam = null;
            List<string> oSQLToBeExecute = null;
            string oBizSQLTemplate = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Enter);

                if (iDocumentID == 0)
                {
                    // Undefined rather than Failure, so a skipped call can be told apart from a
                    // failed one.
                    return eReturnCode;
                }

                CDBManager oDBManager = new CDBManager(ref moBaton);
                oSQLToBeExecute = new List<string>();

                #region update the doc_info
                oStrParam = new List<string>();

                oStrParam.Add(iDocumentID.ToString());
                oStrParam.Add(iTaskID.ToString());

                oBizSQLTemplate = CSQLManager.GetSQL(Modules.Task, 1119, oStrParam);
                oSQLToBeExecute.Add(oBizSQLTemplate);
                #endregion
                #region update the vol
                oStrParam = new List<string>();
                oStrParam.Add(iDocumentID.ToString());
                oStrParam.Add(iTaskID.ToString());

                oBizSQLTemplate = CSQLManager.GetSQL(Modules.Task, 1121, oStrParam);
                oSQLToBeExecute.Add(oBizSQLTemplate);
                #endregion
                #region update teh file rev
                oStrParam = new List<string>();
                oStrParam.Add(iDocumentID.ToString());
                oStrParam.Add(iTaskID.ToString());

                oBizSQLTemplate = CSQLManager.GetSQL(Modules.Task, 1123, oStrParam);
                oSQLToBeExecute.Add(oBizSQLTemplate);
                #endregion

                if (oDBManager.ExecuteSQL(oSQLToBeExecute) != ReturnCode.Success)
                {
                    eReturnCode = ReturnCode.Failure;
                    return eReturnCode;
                }
                eReturnCode = ReturnCode.Success;
                return eReturnCode;
            }
            catch (Exception oEx)
            {
                // An exception leaves eReturnCode at Undefined, since Failure and Success are set
                // only right before their returns.
                moBaton.Messages.Add(oEx.Message);
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiag = null;
                oStrParam = null;
                oSQLToBeExecute = null;
            }
            return eReturnCode;
        }
        #endregion resolve document number
        #region Public Batch create Files
        /// <summary>
        /// Returns an empty DataSet describing the two input tables for batch file creation,
        /// INPUT_MAIN and INPUT_FILES, linked by PROCESS_ID. The two boolean flags per column are
        /// passed to CTools.AddInputDataColumn as they stand. There is no catch, so an exception
        /// from CTools reaches the caller after the Exit trace.
        /// </summary>
        public DataSet GetSchemaCreateFileBatch()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataTable oTable = null;
            DataSet oDsSchema = new DataSet();
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Enter);
                CTools oTools = new CTools(ref moBaton);

                oTable = new DataTable();
                oTable.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oTable, "PROCESS_ID", DBManager.DataTypes.Int, true, true);
                oTools.AddInputDataColumn(ref oTable, "EXPIRE_ON", DBManager.DataTypes.DateTime, false, false);
                oTools.AddInputDataColumn(ref oTable, "REMARKS", DBManager.DataTypes.Str, true, false);
                oTools.AddInputDataColumn(ref oTable, "VERSION_SPECIFIC", DBManager.DataTypes.Int, true, false);
                oDsSchema.Tables.Add(oTable);

                oTable = new DataTable();
                oTable.TableName = "INPUT_FILES";
                oTools.AddInputDataColumn(ref oTable, "PROCESS_ID", DBManager.DataTypes.Int, false, false);
                oTools.AddInputDataColumn(ref oTable, "FILE_ID", DBManager.DataTypes.Int, true, false);
                oTools.AddInputDataColumn(ref oTable, "LINK_OBJECT_ID", DBManager.DataTypes.Int, true, false);
                oTools.AddInputDataColumn(ref oTable, "LINK_OBJECT_TYPE", DBManager.DataTypes.Int, true, false);
                oDsSchema.Tables.Add(oTable);

                // The primary key makes the DataTable itself reject a second INPUT_MAIN row with
                // the same PROCESS_ID. INPUT_FILES has no key, so many file rows can share one
                // PROCESS_ID.
                oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiag = null;
                oTable = null;
            }
            return oDsSchema;
        }
        /// <summary>
        /// Checks both input tables with CTools.ValidateInputDataTable, given the column list and
        /// key column list for each. A null DataSet or fewer than two tables throws, and the catch
        /// turns this into the Exception message and Failure.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataCreateFileBatch(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            string sTableName = string.Empty;
            string sActCommColumn = string.Empty;
            string sActKeyColumn = string.Empty;
            List<CMessage> oMessages = null;
            bool bMainValid = false, bFileValid = true;
            List<string> strParams = null;
            ReturnCode eReturnCode = ReturnCode.Success;

            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Enter);
                if (oDsInput == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.Document, (int)Wrench_Shared.CEnumerator.Document.Messages.DocumentNotFound));
                }
                if (oDsInput.Tables.Count < 2)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.Cabinet, (int)Cabinet.Messages.InsufficienSchema));
                }
                oMessages = new List<CMessage>();
                CTools oTools = new CTools(ref moBaton);

                sTableName = "INPUT_MAIN";
                sActCommColumn = "PROCESS_ID, EXPIRE_ON, REMARKS,VERSION_SPECIFIC";
                sActKeyColumn = "PROCESS_ID,EXPIRE_ON";
                // Key columns for INPUT_MAIN are PROCESS_ID and EXPIRE_ON.
                bMainValid = oTools.ValidateInputDataTable(Modules.Document, ref oMessages, ref oDsInput, sTableName, sActCommColumn, sActKeyColumn);

                sTableName = "INPUT_FILES";
                sActCommColumn = "PROCESS_ID,FILE_ID,LINK_OBJECT_ID,LINK_OBJECT_TYPE";
                // A missing table gives null from the name indexer. When INPUT_FILES is missing or
                // empty, sActKeyColumn keeps the INPUT_MAIN value "PROCESS_ID,EXPIRE_ON" for the
                // call below.
                if (oDsInput.Tables["INPUT_FILES"] != null && oDsInput.Tables["INPUT_FILES"].Rows.Count > 0)
                {
                    sActKeyColumn = "PROCESS_ID,FILE_ID";
                }
                // INPUT_FILES is checked even when INPUT_MAIN failed, so messages for both tables
                // are gathered in one pass.
                bFileValid = oTools.ValidateInputDataTable(Modules.Document, ref oMessages, ref oDsInput, sTableName, sActCommColumn, sActKeyColumn);

                if (bMainValid == false || bFileValid == false)
                {
                    eReturnCode = ReturnCode.Failure;
                }
            }
            catch (Exception oEx)
            {
                eReturnCode = ReturnCode.Failure;
                strParams = new List<string>();
                strParams.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, (int)Wrench_Shared.CEnumerator.Document.Messages.Exception, strParams), string.Empty, -1, -1, string.Empty, MsgSeverity.srError, null, MessageType.msgErrorMessage);
            }
            finally
            {
                // Gathered messages are copied to moBaton.Messages in finally, so they are kept
                // even when an exception ended validation early.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiag = null;
                sTableName = null;
                sActCommColumn = null;
                sActKeyColumn = null;
                oMessages = null;
                strParams = null;
            }
            return eReturnCode;
        }
        /// <summary>
        /// Runs the batch checks in order: shape, ValidateDataCreateFileBatch, then
        /// ValidateFileBatchProperties, stopping at the first one that fails. Only the shape check
        /// adds a message here; the later steps report through their own messages.
        /// </summary>
        private CEnumerator.ReturnCode ValidateCreateFileBatch(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            ReturnCode eReturnCode = ReturnCode.Failure;
            List<string> strParams = null;

            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Enter);
                // The shape check needs at least two tables and at least one row in the first
                // table, taken by position rather than by the INPUT_MAIN name.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || oDsInput.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, (int)Document.Messages.DocumentNotFound), string.Empty, -1, -1, string.Empty, MsgSeverity.srError, null, MessageType.msgErrorMessage);
                    return eReturnCode;
                }

                if (ValidateDataCreateFileBatch(oDsInput) != ReturnCode.Success)
                {
                    return eReturnCode;
                }

                if (ValidateFileBatchProperties(oDsInput) != ReturnCode.Success)
                {
                    return eReturnCode;
                }
                eReturnCode = ReturnCode.Success;
            }
            catch (Exception oEx)
            {
                strParams = new List<string>();
                strParams.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, (int)CEnumerator.Document.Messages.Exception, strParams), string.Empty, -1, -1, string.Empty, MsgSeverity.srError, null, MessageType.msgErrorMessage);
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiag = null;
                oDsInput = null;
                strParams = null;
            }
            return eReturnCode;
        }
        #endregion Public Batch create Files
        #endregion Methods
    }
}
