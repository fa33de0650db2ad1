/*
 * Records a request to copy a stored file to another server, and provides the input schemas and
 * validators for creating and processing such requests. CreateReplicationRequest reads one
 * INPUT_MAIN row and runs ValidateDataCreateReplicationRequest and CheckReplicationAllowed. It
 * then queues either an update of the existing FILE_REPLICA row for that file and target server or
 * an insert of a new one, plus a FILE_REPLICATION_LOG insert in both cases, and sends them in one
 * ExecuteSQL call. The GetSchema methods build the INPUT_MAIN table a caller fills in, with the
 * same columns the matching validator accepts. Failures add messages to moBaton.Messages and
 * return Failure.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Register  a file replication request
        /// </summary>
        /// <param name="oDsInput">PROCESS_ID,FILE_ID,SERVER_ID,RAISED_FROM_MACHINE,REPLACE_REPLICATED_FILE</param>
        /// <returns>ReturnCode: 1 - Success, -1 -  Failure</returns>
        public CEnumerator.ReturnCode CreateReplicationRequest(DataSet oDsInput)
        {
            // Starts as Failure, so every early return and the catch path report Failure; only the
            // end of the try block sets Success.
            CEnumerator.ReturnCode functionReturnValue = ReturnCode.Failure;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet dsPara = default(DataSet);
            CDBManager oDbManager = null;
            CTools oTools = null;
            List<string> lmessage = null;
            List<string> lSqlFailOver = null;
            string lsJson = string.Empty;
            int liServerId = 0;
            int liFileId = 0;
            int liReplace = 0;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                oDbManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                lSqlFailOver = new List<string>();

                // The tests short-circuit left to right: the DataSet must exist, hold a table with
                // a row, and FILE_ID must parse as an int. TryParse also fills liFileId, which
                // every later SQL statement uses.
                if (!(oDsInput != null && oDsInput.Tables.Count > 0 && oDsInput.Tables[0].Rows.Count > 0 && int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out liFileId)))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CMessage.MessageCore.DATA_INCONSISTENCY, null));
                    // Returning from inside try still runs the finally block, so the Exit
                    // diagnosis is logged on this path too.
                    return functionReturnValue;
                }

                // The validator adds its own messages to moBaton.Messages, so this branch adds
                // none.
                if (!(ValidateDataCreateReplicationRequest(oDsInput) == CEnumerator.ReturnCode.Success))
                {
                    //msg internally raised
                    return functionReturnValue;
                }

                // A non-numeric SERVER_ID leaves liServerId at 0, because TryParse writes 0 when
                // it fails; SERVER_ID is still listed as mandatory in the validator.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SERVER_ID"].ToString(), out liServerId);

                //check if replication is allowed
                if (!(CheckReplicationAllowed(liFileId, liServerId)))
                {
                    // This method adds no message of its own when replication is refused.
                    return functionReturnValue;
                }

                // Counts FILE_REPLICA rows that match both FILE_ID and SERVER_ID. The count
                // decides between updating the existing replica record and inserting a new one.
                dsPara = new DataSet();
                CSQLManager.MakeParm(ref dsPara, "FILE_ID", CEnumerator.DBManager.DataTypes.NUMBER, liFileId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsPara, "SERVER_ID", CEnumerator.DBManager.DataTypes.NUMBER, liServerId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (oDbManager.GetRowCount("FILE_REPLICA", "FILE_ID", dsPara) > 0)
                {
                    // Only the exact value 1 requests a replacement. A blank, 0 or non-numeric
                    // value leaves liReplace at 0, so only the hit count and access time change.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["REPLACE_REPLICATED_FILE"].ToString(), out liReplace);

                    lsJson = string.Empty;
                    dsPara = new DataSet();
                    // The value is the text HIT_COUNT + 1, not a number read beforehand, so the
                    // count is never fetched here and the increment is expressed against the
                    // stored column.
                    CSQLManager.MakeParm(ref dsPara, "HIT_COUNT", CEnumerator.DBManager.DataTypes.NUMBER, "HIT_COUNT" + " + 1", CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsPara, "LAST_ACCESSED", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.UpToSecs, true), CEnumerator.DBManager.DBOperators.Equal);

                    // With liReplace at 1, STATUS returns to REPLICATION_INIT, the same status a
                    // newly inserted replica gets, and VAULT_PATH is emptied. Otherwise both keep
                    // their stored values.
                    if (liReplace == 1)
                    {
                        CSQLManager.MakeParm(ref dsPara, "STATUS", CEnumerator.DBManager.DataTypes.NUMBER, ((int)FileReplica.ReplicationStatus.REPLICATION_INIT).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref dsPara, "VAULT_PATH", CEnumerator.DBManager.DataTypes.STRING, "", CEnumerator.DBManager.DBOperators.Equal);
                    }

                    // Renders the collected parameters as a set clause, using
                    // moBaton.clientTimeZone.
                    lsJson = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsPara);

                    // The order is set clause, FILE_ID, SERVER_ID, and GetSQL receives the values
                    // for UPDATE_FILE_REPLICA_HIT_COUNT in that order. Reordering changes which
                    // value lands in which position.
                    lmessage = new List<string>();
                    lmessage.Add(lsJson);
                    lmessage.Add(liFileId.ToString());
                    lmessage.Add(liServerId.ToString());
                    lSqlFailOver.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.SQLAction.UPDATE_FILE_REPLICA_HIT_COUNT, lmessage));
                }
                else
                {
                    // New replica record: SERVER_ID is the requested target and FROM_SERVER_ID
                    // comes from moBaton.iServerId. HIT_COUNT starts at 1, PROCESSED_ON is null
                    // and STATUS is REPLICATION_INIT.
                    dsPara = new DataSet();
                    CSQLManager.MakeParm(ref dsPara, "FILE_ID", CEnumerator.DBManager.DataTypes.NUMBER, liFileId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsPara, "SERVER_ID", CEnumerator.DBManager.DataTypes.NUMBER, liServerId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsPara, "HIT_COUNT", CEnumerator.DBManager.DataTypes.NUMBER, "1", CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsPara, "LAST_ACCESSED", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.UpToSecs, false), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsPara, "PROCESSED_ON", CEnumerator.DBManager.DataTypes.DATE, null, CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsPara, "STATUS", CEnumerator.DBManager.DataTypes.NUMBER, ((int)FileReplica.ReplicationStatus.REPLICATION_INIT).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsPara, "REMARKS", CEnumerator.DBManager.DataTypes.STRING, "Replication Raised", CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsPara, "FROM_SERVER_ID", CEnumerator.DBManager.DataTypes.NUMBER, moBaton.iServerId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    lSqlFailOver.Add(CSQLManager.GetSQL("FILE_REPLICA", dsPara));

                }

                // A log row is queued on both branches, so repeat requests for an existing replica
                // are logged as well. Its ID comes from GetNextId while the statements are still
                // being built, before anything is executed.
                dsPara = new DataSet();
                CSQLManager.MakeParm(ref dsPara, "FILE_REPLICATION_LOG_ID", CEnumerator.DBManager.DataTypes.NUMBER, GetNextId(CEnumerator.Document.Identifiers.DMS_DOCUMENT_FILE_REPLICATION_LOG).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsPara, "FILE_ID", CEnumerator.DBManager.DataTypes.NUMBER, liFileId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsPara, "RAISED_FROM_SERVER_ID", CEnumerator.DBManager.DataTypes.NUMBER, moBaton.iServerId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsPara, "RAISED_ON", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.UpToSecs, false), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsPara, "RAISED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                // RAISED_FROM_MACHINE is copied as text from the input; a DBNull cell gives an
                // empty string through ToString.
                CSQLManager.MakeParm(ref dsPara, "RAISED_FROM_MACHINE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["RAISED_FROM_MACHINE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsPara, "PROCESSED_ON", CEnumerator.DBManager.DataTypes.DATE, null, CEnumerator.DBManager.DBOperators.Equal);
                lSqlFailOver.Add(CSQLManager.GetSQL("FILE_REPLICATION_LOG", dsPara));

                //execute SQL
                if (lSqlFailOver.Count > 0)
                {
                    // At this point the list always holds two statements, the replica update or
                    // insert and the log insert, and both go to one ExecuteSQL call. A non-success
                    // result adds DATABASE_TRANSACTION_FAILED and returns Failure.
                    if (oDbManager.ExecuteSQL(lSqlFailOver) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, (int)CMessage.MessageCore.DATABASE_TRANSACTION_FAILED, null));
                        return functionReturnValue;
                    }

                    functionReturnValue = ReturnCode.Success;
                }

                // This line is reached only after ExecuteSQL succeeds, because the count test
                // above is always true here.
                functionReturnValue = ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // Any exception ends here, including a missing INPUT_MAIN table (a null lookup) or
                // a missing column (an indexer error). Its text becomes a DATA_VALIDATION_FAILED
                // message and the method returns Failure.
                lmessage = new List<string>();
                lmessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CMessage.MessageCore.DATA_VALIDATION_FAILED, lmessage));
            }
            finally
            {
                // Runs on every exit, early returns included, so each Entry diagnosis is paired
                // with an Exit.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDbManager = null;
                oTools = null;
                dsPara = null;
                lSqlFailOver = null;
                lmessage = null;
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Get function schema
        /// </summary>
        /// <returns>DataSet</returns>
        public DataSet GetSchemaCreateReplicationRequest()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataTable dtInput = null;
            DataSet dsInput = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                CTools oTools = new CTools(ref moBaton);
                dtInput = new DataTable();
                dsInput = new DataSet();

                // Builds the single INPUT_MAIN table a caller fills in for
                // CreateReplicationRequest. Its five columns match the list
                // ValidateDataCreateReplicationRequest accepts.
                dtInput.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref dtInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NUMBER, true, true);
                oTools.AddInputDataColumn(ref dtInput, "FILE_ID", CEnumerator.DBManager.DataTypes.NUMBER, false);
                oTools.AddInputDataColumn(ref dtInput, "SERVER_ID", CEnumerator.DBManager.DataTypes.NUMBER);
                oTools.AddInputDataColumn(ref dtInput, "RAISED_FROM_MACHINE", CEnumerator.DBManager.DataTypes.STRING);
                oTools.AddInputDataColumn(ref dtInput, "REPLACE_REPLICATED_FILE", CEnumerator.DBManager.DataTypes.NUMBER);
                dsInput.Tables.Add(dtInput);
                // PROCESS_ID becomes the primary key, so the returned table rejects a second row
                // with the same PROCESS_ID or a row with a null one.
                dsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { dsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                // Clearing dtInput only drops the local reference; the table stays reachable
                // through dsInput, which is returned.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                dtInput = null;
            }
            return dsInput;
        }

        /// <summary>
        /// Get function schema
        /// </summary>
        /// <returns>DataSet</returns>
        public DataSet GetSchemaProcessReplicationRequest()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataTable dtInput = null;
            DataSet dsInput = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                CTools oTools = new CTools(ref moBaton);
                dtInput = new DataTable();
                dsInput = new DataSet();

                // Same layout as the create schema without RAISED_FROM_MACHINE and
                // REPLACE_REPLICATED_FILE, matching the three columns
                // ValidateDataProcessReplicationRequest accepts.
                dtInput.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref dtInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NUMBER, true, true);
                oTools.AddInputDataColumn(ref dtInput, "FILE_ID", CEnumerator.DBManager.DataTypes.NUMBER, false);
                oTools.AddInputDataColumn(ref dtInput, "SERVER_ID", CEnumerator.DBManager.DataTypes.NUMBER);
                dsInput.Tables.Add(dtInput);
                dsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { dsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                dtInput = null;
            }
            return dsInput;
        }

        /// <summary>
        /// Validate input dataset
        /// </summary>
        /// <param name="oDsInput">oDsInput</param>
        /// <returns>CEnumerator.ReturnCode</returns>
        private CEnumerator.ReturnCode ValidateDataProcessReplicationRequest(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode functionReturnValue = CEnumerator.ReturnCode.Failure;
            string sPrimaryKeyCols = string.Empty;
            string sCols = string.Empty;
            string sMandatoryCols = string.Empty;
            List<CMessage> oMessages = null;
            List<string> lMessages = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                if (!(oDsInput == null))
                {
                    oMessages = new List<CMessage>();
                    // A DataSet with no tables adds NO_INPUT_FOUND but does not stop here;
                    // ValidateInputDataTable still runs and alone decides the result.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, (int)CMessage.MessageCore.NO_INPUT_FOUND, null));
                    }
                    CTools oTools = new CTools(ref moBaton);
                    sPrimaryKeyCols = "INPUT_MAIN";
                    // SERVER_ID is accepted but, unlike in the create validator, not mandatory.
                    sCols = "PROCESS_ID,FILE_ID,SERVER_ID";
                    sMandatoryCols = "PROCESS_ID,FILE_ID";
                    // Only a true result gives Success. Messages the tool collects go into
                    // oMessages and reach moBaton.Messages in the finally block.
                    if (oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC, ref oMessages, ref oDsInput, sPrimaryKeyCols, sCols, sMandatoryCols))
                    {
                        functionReturnValue = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    // Null input gets DATA_INCONSISTENCY and the result stays Failure.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CMessage.MessageCore.DATA_INCONSISTENCY, null));
                }
            }
            catch (Exception ex)
            {
                lMessages = new List<string>();
                lMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CMessage.MessageCore.DATA_VALIDATION_FAILED, lMessages));
            }
            finally
            {
                // Collected messages are copied even if an exception followed them, so the caller
                // sees both the validation messages and the exception message.
                if ((oMessages != null) && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oMessages = null;
                lMessages = null;
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Validate input dataset
        /// </summary>
        /// <param name="oDsInput">oDsInput</param>
        /// <returns>CEnumerator.ReturnCode</returns>
        private CEnumerator.ReturnCode ValidateDataCreateReplicationRequest(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode functionReturnValue = CEnumerator.ReturnCode.Failure;
            string sPrimaryKeyCols = string.Empty;
            string sCols = string.Empty;
            string sMandatoryCols = string.Empty;
            List<CMessage> oMessages = null;
            List<string> lMessages = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                if (!(oDsInput == null))
                {
                    oMessages = new List<CMessage>();
                    // As in the process validator, an empty DataSet only adds a message, and the
                    // column check below still runs.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, (int)CMessage.MessageCore.NO_INPUT_FOUND, null));
                    }
                    CTools oTools = new CTools(ref moBaton);
                    sPrimaryKeyCols = "INPUT_MAIN";
                    sCols = "PROCESS_ID,FILE_ID,SERVER_ID,RAISED_FROM_MACHINE,REPLACE_REPLICATED_FILE";
                    // All three identifying columns are mandatory here, so a request without a
                    // target server fails validation.
                    sMandatoryCols = "PROCESS_ID,FILE_ID,SERVER_ID";
                    // Success is set only when ValidateInputDataTable returns true; any other
                    // outcome leaves Failure.
                    if (oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC, ref oMessages, ref oDsInput, sPrimaryKeyCols, sCols, sMandatoryCols))
                    {
                        functionReturnValue = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CMessage.MessageCore.DATA_INCONSISTENCY, null));
                }
            }
            catch (Exception ex)
            {
                lMessages = new List<string>();
                lMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CMessage.MessageCore.DATA_VALIDATION_FAILED, lMessages));
            }
            finally
            {
                // Moves the validation messages into moBaton.Messages, which is why
                // CreateReplicationRequest adds none of its own after a failed validation.
                if ((oMessages != null) && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oMessages = null;
                lMessages = null;
            }
            return functionReturnValue;
        }
    }
}
