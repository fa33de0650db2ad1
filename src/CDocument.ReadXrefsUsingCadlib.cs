/*
 * Manages file batches and reads the external references of a drawing. UpdateFileBatch and
 * RemoveFileBatch first check the shape of the input DataSet, then run a validator, then send all
 * their SQL statements to CDBManager.ExecuteSQL in one call. GetSchemaRemoveFileBatch builds the
 * input shape that ValidateDataRemoveFileBatch checks before RemoveFileBatch runs.
 * CheckNeedtoRevise reads a document's revision state and, when the history flag is set, finds the
 * next external revision number. ReadXrefsUsingCadlib copies a DWG to a temporary folder and
 * collects its xrefs. It then merges them with the links stored for the document into an
 * Add/Remove list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// UpdateFileBatch
        /// </summary>
        /// <param name="oDsInput"></param> 
        /// <returns>CEnumerator.ReturnCode</returns>
        public CEnumerator.ReturnCode UpdateFileBatch(DataSet oDsInput)
        {
            // Every method here calls WrenchDiagnosis with the Function trigger on entry and with
            // the Finally trigger in its finally block, so each call is traced even when it fails
            // or returns early.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            // The result starts as DefaultError, so every early return and every caught exception
            // reports failure; only the last statement of the try block sets Success.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.DefaultError;
            DataSet oParmDs = null;
            List<string> sMsgParms = null;
            List<string> oSQL = null;
            List<string> oSQLParm = null;
            string sQry = string.Empty;
            string sSetStatement = string.Empty;
            int iFileID = 0;
            int iBatchId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Function);

                // validation for input parameter
                if (oDsInput == null || oDsInput.Tables.Count < 2 || (oDsInput.Tables.Contains("INPUT_MAIN") == false)
                    || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // The thrown exception goes to the catch below, which logs it as message 1
                    // with this text. INPUT_MAIN must have a row because row 0 is read without
                    // further checks, and INPUT_FILES is read by name further down.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2, null));
                }

                // validate the data in the input tables
                if (ValidateUpdateFileBatch(oDsInput) != CEnumerator.ReturnCode.Success)
                    return eReturnCode;

                // int.TryParse sets its out value to 0 on failure, so a missing or non-numeric
                // BATCH_ID becomes 0, not the initial -1, and that 0 goes into every statement
                // built below.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BATCH_ID"].ToString(), out iBatchId);
                oDBManager = new CDBManager(ref moBaton);
                //Code to Update File Batch
                oParmDs = new DataSet();

                // Only non-null columns become SET parameters, so absent fields keep their stored
                // values. For example, if only REMARKS is supplied, the statement updates REMARKS
                // alone.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXPIRE_ON"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oParmDs, "EXPIRE_ON", CEnumerator.DBManager.DataTypes.Date, 
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXPIRE_ON"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oParmDs, "REMARKS", CEnumerator.DBManager.DataTypes.Varchar, 
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["VERSION_SPECIFIC"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oParmDs, "VERSION_SPECIFIC", CEnumerator.DBManager.DataTypes.Number, 
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["VERSION_SPECIFIC"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                }
                // When none of the three optional fields is supplied, no header statement is built
                // and oSQL stays null unless INPUT_FILES has rows.
                if (oParmDs is not null && oParmDs.Tables.Count > 0 && oParmDs.Tables[0].Rows.Count > 0)
                {
                    // The SET clause is built from the collected parameters together with the
                    // client time zone held on the baton.
                    sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParmDs);
                    sMsgParms = new List<string>();
                    sMsgParms.Add(sSetStatement);
                    sMsgParms.Add(iBatchId.ToString());
                    oSQL = new List<string>();
                    // Stored query 1025 receives two message parameters in order: the SET clause
                    // and then the batch id.
                    oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 1025, sMsgParms));
                }
                // Each INPUT_FILES row adds one statement against FILE_BATCH_DTL. The list is
                // created here if the header section left it null, so a files-only update still
                // works.
                if (oDsInput.Tables["INPUT_FILES"].Rows.Count > 0)
                {
                    if (oSQL is null)
                        oSQL = new List<string>();
                    for (int i = 0; i < oDsInput.Tables["INPUT_FILES"].Rows.Count; i++)
                    {
                        // A non-numeric FILE_ID becomes 0 through TryParse. LINK_OBJECT_ID and
                        // LINK_OBJECT_TYPE are passed on as raw strings.
                        int.TryParse(oDsInput.Tables["INPUT_FILES"].Rows[i]["FILE_ID"].ToString(), out iFileID);
                        // A new parameter DataSet for each row keeps the statement for that row
                        // free of the parameters added for the previous row.
                        oParmDs = new DataSet();
                        CSQLManager.MakeParm(ref oParmDs, "BATCH_ID", CEnumerator.DBManager.DataTypes.Number, 
                            iBatchId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref oParmDs, "FILE_ID", CEnumerator.DBManager.DataTypes.Number, 
                            iFileID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref oParmDs, "LINK_OBJECT_ID", CEnumerator.DBManager.DataTypes.Number, 
                            oDsInput.Tables["INPUT_FILES"].Rows[i]["LINK_OBJECT_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref oParmDs, "LINK_OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Number, 
                            oDsInput.Tables["INPUT_FILES"].Rows[i]["LINK_OBJECT_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        sQry = CSQLManager.GetSQL(CEnumerator.Tables.FILE_BATCH_DTL.ToString(), oParmDs);
                        oSQL.Add(sQry);
                    }
                }

                // All collected statements, header first and then one per file, go to a single
                // ExecuteSQL call. When nothing was collected, the method still returns Success
                // without touching the database.
                if (oSQL is not null && oSQL.Count > 0)
                {
                    // A failed ExecuteSQL returns DefaultError. Any message comes from CDBManager
                    // itself, not from this method.
                    if (oDBManager.ExecuteSQL(oSQL) != CEnumerator.ReturnCode.Success)
                        return eReturnCode;
                }
                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception err)
            {
                // The exception text becomes the parameter of message 1 on the baton. The return
                // code is left as DefaultError.
                sMsgParms = new List<string>();
                sMsgParms.Add(err.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, sMsgParms), "", -1, -1, "", 1, null,
                    CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.DefaultError);
            }
            finally
            {
                // The locals are cleared here only; the caller's input DataSet is not touched.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finally);
                oDiagnostics = null;
                oDBManager = null;
                oParmDs = null;
                sMsgParms = null;
                oSQL = null;
                oSQLParm = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// GetSchemaRemoveFileBatch
        /// </summary>
        public DataSet GetSchemaRemoveFileBatch()
        {
            // Builds an empty input template. Its INPUT_MAIN table has PROCESS_ID and BATCH_ID,
            // and PROCESS_ID is the primary key. There is no catch block, so a failure is passed
            // to the caller after the finally block runs.
            CDiagnostics oDiagnostics = new(ref moBaton);
            DataTable oDt = null;
            DataSet oDs = new();
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Function);
                CTools oCommonTools = new(ref moBaton);

                oDt = new();
                oDt.TableName = CEnumerator.Tables.INPUT_MAIN.ToString();
                oCommonTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Number, true, true);
                oCommonTools.AddInputDataColumn(ref oDt, "BATCH_ID", CEnumerator.DBManager.DataTypes.Number, true);
                oDs.Tables.Add(oDt);

                // With PROCESS_ID as primary key, a DataTable rejects a second row with the same
                // PROCESS_ID by throwing a ConstraintException when the row is added.
                oDs.Tables[CEnumerator.Tables.INPUT_MAIN.ToString()].PrimaryKey = new DataColumn[] { oDs.Tables[CEnumerator.Tables.INPUT_MAIN.ToString()].Columns[CEnumerator.Fields.PROCESS_ID.ToString()] };
                }
                finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finally);
                oDiagnostics = null;
                    oDt = null;
                }
            return oDs;
        }

        /// <summary>
        /// Checks the data in INPUT_MAIN through CTools.ValidateInputDataTable. Unlike the other
        /// methods, it starts from Success and switches to DefaultError only on a failed check or
        /// an exception.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataRemoveFileBatch(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            string sTables = string.Empty;
            string sMandatoryFields = string.Empty;
            string sOutputFields = string.Empty;
            List<CMessage> oMessageList = null;
            List<string> sMsgParms = null;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Success;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Function);
                if (oDsInput == null)
                {
                    // A null input is thrown with message 2 and an empty DataSet with message 36
                    // from the TRANSMITTAL module. The catch block turns either one into message 1
                    // and DefaultError.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2, null));
                }
                if (oDsInput.Tables.Count < CEnumerator.DefaultValues.One)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 36, null));
                }

                oMessageList = new List<CMessage>();
                CTools oCommonTools = new CTools(ref moBaton);

                sTables = CEnumerator.Tables.INPUT_MAIN.ToString();
                // Both PROCESS_ID and BATCH_ID are listed as mandatory and as output fields for
                // the INPUT_MAIN check.
                sMandatoryFields = CEnumerator.Fields.PROCESS_ID + ", " + CEnumerator.Fields.BATCH_ID;
                sOutputFields = CEnumerator.Fields.PROCESS_ID + "," + CEnumerator.Fields.BATCH_ID;

                // The validator puts its findings into oMessageList, not directly on the baton.
                if (oCommonTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC, ref oMessageList, ref oDsInput, sTables, sMandatoryFields, sOutputFields) == false)
                {
                    eReturnCode = CEnumerator.ReturnCode.DefaultError;
                }               
            }
            catch (Exception err)
            {
                eReturnCode = CEnumerator.ReturnCode.DefaultError;
                sMsgParms = new List<string>();
                sMsgParms.Add(err.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, sMsgParms), "", -1, -1, "", 1, null,
                    CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.DefaultError);
            }
            finally
            {
                // Copying the collected messages in finally puts them on the baton even when an
                // exception cut the validation short.
                if (oMessageList is not null && oMessageList.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessageList);
                }
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finally);
                oDiagnostics = null;
                sTables = null;
                sMandatoryFields = null;
                sOutputFields = null;
                oMessageList = null;
                sMsgParms = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// Runs the shape check, then the field check, and then, for a positive batch id, confirms
        /// that the batch exists in FILE_BATCH.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRemoveFileBatch(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.DefaultError;
            List<string> sMsgParms = null;
            int iBatchId = -1;
            CDBManager oDBManager = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Function);
                // This guard records message 2 and returns directly instead of throwing, so the
                // caller sees DefaultError with exactly one message.
                if (oDsInput == null || oDsInput.Tables.Count < CEnumerator.DefaultValues.One || oDsInput.Tables[0].Rows.Count < CEnumerator.DefaultValues.One)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2, null), "", -1, -1, "", 1, null,
                             CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.DefaultError);
                    return eReturnCode;
                }
                // Any messages come from ValidateDataRemoveFileBatch, so nothing more is added
                // here.
                if (ValidateDataRemoveFileBatch(oDsInput) != CEnumerator.ReturnCode.Success)
                    return eReturnCode;
                oDBManager = new CDBManager(ref moBaton);

                // A BATCH_ID that does not parse becomes 0.
                int.TryParse(oDsInput.Tables[CEnumerator.Tables.INPUT_MAIN.ToString()].Rows[0][CEnumerator.Fields.BATCH_ID.ToString()].ToString(), out iBatchId);

                // The existence check runs only for ids above 0. An id of 0 or below passes
                // validation with Success and no lookup.
                if (iBatchId > 0)
                {
                    DataSet oParmDs = new DataSet();
                    CSQLManager.MakeParm(ref oParmDs, CEnumerator.Fields.BATCH_ID.ToString(), CEnumerator.DBManager.DataTypes.Number, iBatchId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                    // Counts FILE_BATCH rows matching the id. Zero rows records message 199 and
                    // fails; for example, batch 57 with no stored row is rejected here.
                    if (oDBManager.GetRowCount(CEnumerator.Tables.FILE_BATCH.ToString(), CEnumerator.Fields.BATCH_ID.ToString(), oParmDs) == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 199, null), "", -1, -1, "", 1, null,
                         CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.DefaultError);
                        return eReturnCode;
                    }
                }

                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception err)
            {
                sMsgParms = new List<string>();
                sMsgParms.Add(err.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, sMsgParms), "", -1, -1, "", 1, null,
                    CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.DefaultError);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finally);
                oDiagnostics = null;
                // Setting the parameter to null only drops this method's reference; the caller's
                // DataSet is left as it was.
                oDsInput = null;
                sMsgParms = null;
                oDBManager = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// RemoveFileBatch
        /// </summary>
        /// <param name="oDsInput"></param> 
        /// <returns>CEnumerator.ReturnCode</returns>
        public CEnumerator.ReturnCode RemoveFileBatch(DataSet oDsInput)
        {
            // Deletes a batch by running stored queries 2046 and 2047, each taking only the batch
            // id, in that order through one ExecuteSQL call.
            CDiagnostics oDiagnostics = new(ref moBaton);
            CDBManager oDBManager = null;
            int iBatchId = -1;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.DefaultError;
            List<string> sMsgParms = null;
            List<string> oSQL = null;
            List<string> oSQLParm = null;
            string sSetStatement = string.Empty;
            string sQry;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Function);

                // validation for input parameter
                if (oDsInput == null || oDsInput.Tables.Count < CEnumerator.DefaultValues.One || (oDsInput.Tables.Contains("INPUT_MAIN") == false)
                || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // This check repeats the one in ValidateRemoveFileBatch, but here the failure
                    // is raised as an exception and logged through the catch block as message 1.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2, null));
                }
                // validate the data in the input tables
                if (ValidateRemoveFileBatch(oDsInput) != CEnumerator.ReturnCode.Success)
                    return eReturnCode;

                // Parsed after validation has already checked the field. A non-numeric value still
                // becomes 0 and is passed to both queries.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BATCH_ID"].ToString(), out iBatchId);
                oDBManager = new CDBManager(ref moBaton);

                // A new parameter list is built for each query, even though both receive the same
                // single batch id.
                oSQLParm = new List<string>();
                oSQLParm.Add(iBatchId.ToString()); ;
                oSQL = new List<string>();
                oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 2046, oSQLParm));

                oSQLParm = new List<string>();
                oSQLParm.Add(iBatchId.ToString());
                oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 2047, oSQLParm));
                if (oSQL is not null && oSQL.Count > 0)
                {
                    // A failed ExecuteSQL returns DefaultError and relies on CDBManager for the
                    // message.
                    if (oDBManager.ExecuteSQL(oSQL) != CEnumerator.ReturnCode.Success)
                        return eReturnCode;
                }
                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                sMsgParms = new List<string>();
                sMsgParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, sMsgParms), "", -1, -1, "", 1, null,
                    CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.DefaultError);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finally);
                oDiagnostics = null;
                oDBManager = null;
                sMsgParms = null;
                oSQL = null;
                oSQLParm = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Check to whether a document needs to be revised, if needed increase the revision no by 1
        /// </summary>
        /// <param name="iDocID"></param>
        /// <param name="sUserRevNoValue"></param>
        /// <param name="sRevNoValue"></param>
        /// <param name="iRevNoIndex"></param>
        /// <returns></returns>
        public bool CheckNeedtoRevise(int iDocID, string sUserRevNoValue, ref string sRevNoValue, ref int iRevNoIndex)
        {
            // Returns true when the document should be revised. Through iRevNoIndex and
            // sRevNoValue it also hands back the revision index and, when the history flag is set,
            // the next external revision number. For example, REV_NO_INDEX 3, USER_REV_HISTORY 1
            // and REV_SERIES_ID 7 set iRevNoIndex to 4. EXTERNAL_REV_NO is then looked up for
            // series 7 and internal number 4, and true is returned if that lookup succeeds.
            CDiagnostics oDiagnostics = new(ref moBaton);
            CDBManager oDBManager = null;
            DataSet oDSRevHistory = null;
            List<string> oSQLParm = null;
            List<string> oSQL = null;
            string sSQL = string.Empty;
            int iRevNoHistory = -1;
            int iRevSeriesID = -1;

            DataSet oDsRevisionSchema = null;
            bool bReviseDoc = false;
            bool bIsDigits = false;
            List<SQL> Sql = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Function);

                // A negative id or an empty user revision number returns false at once. A null
                // sUserRevNoValue throws here instead and ends in the catch block, which also
                // returns false.
                if (iDocID < 0 || sUserRevNoValue.Length == 0)
                    return bReviseDoc;

                oSQLParm = new List<string>();
                Sql = new List<SQL>();

                oSQLParm.Add(iDocID.ToString());
                oSQLParm.Add(sUserRevNoValue.ToString());

                // Stored query 216 takes the document id and the user revision number as
                // parameters. It is queued together with DATAENTRY query 55 so both run through
                // one GetData call.
                Sql.Add(new SQL
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 216),
                    Parameter = oSQLParm
                });

                // Get Doc No info
                oSQLParm = new List<string>();
                // The second query takes only the document id.
                oSQLParm.Add(iDocID.ToString());
                Sql.Add(new SQL
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.DATAENTRY, 55),
                    Parameter = oSQLParm
                });

                // Build dataset
                if (Sql.Count > 0)
                {
                    oDSRevHistory = new DataSet();
                    if (oDBManager is null)
                        oDBManager = new(ref moBaton);

                    // Only the first result table is read below; a missing or empty first table
                    // means no revision and false.
                    oDSRevHistory = oDBManager.GetData(Sql);
                }

                if (oDSRevHistory is null || oDSRevHistory.Tables.Count == 0
                    || oDSRevHistory.Tables[0].Rows.Count == 0)
                {
                    return bReviseDoc;
                }

                // iRevNoIndex is written back to the caller before any later check, so it is
                // changed even when the method then returns false. Any of the three fields that
                // does not parse becomes 0.
                int.TryParse(oDSRevHistory.Tables[0].Rows[0][CEnumerator.Fields.REV_NO_INDEX.ToString()].ToString(), out iRevNoIndex);
                int.TryParse(oDSRevHistory.Tables[0].Rows[0][CEnumerator.Fields.USER_REV_HISTORY.ToString()].ToString(), out iRevNoHistory);
                int.TryParse(oDSRevHistory.Tables[0].Rows[0][CEnumerator.Fields.REV_SERIES_ID.ToString()].ToString(), out iRevSeriesID);

                // Only a USER_REV_HISTORY value of exactly 1 triggers the increment and the
                // lookup. Any other value skips both and returns true, with sRevNoValue left as
                // the caller passed it.
                if (iRevNoHistory == 1 && bIsDigits == false)
                {
                    // The incremented index is used both as the lookup key and as the value
                    // returned through the ref parameter.
                    iRevNoIndex = iRevNoIndex + 1;

                    oDsRevisionSchema = new DataSet();
                    CSQLManager.MakeParm(ref oDsRevisionSchema, CEnumerator.Fields.REV_SERIES_ID.ToString(), CEnumerator.DBManager.DataTypes.Number, iRevSeriesID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref oDsRevisionSchema, CEnumerator.Fields.INTERNAL_REV_NO.ToString(), CEnumerator.DBManager.DataTypes.Number, iRevNoIndex.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    // GetFieldValue writes EXTERNAL_REV_NO into sRevNoValue. When it fails, the
                    // caller gets false but already holds the incremented index.
                    if (oDBManager.GetFieldValue(CEnumerator.Tables.REV_SERIES_DTL_MSTR.ToString(), CEnumerator.Fields.EXTERNAL_REV_NO.ToString(), ref sRevNoValue, oDsRevisionSchema) != CEnumerator.ReturnCode.Success)
                    {
                        return bReviseDoc;
                    }
                }
                bReviseDoc = true;

            }
            catch (Exception err)
            {
                // Unlike the other methods, this catch block adds the raw exception text with no
                // message template and returns false.
                moBaton.Messages.Add(err.Message);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finally);
                oDiagnostics = null;
                oDBManager = null;
                oDsRevisionSchema = null;
                oSQLParm = null;
                oSQL = null;
                Sql = null;
                oDSRevHistory = null;
            }

            return bReviseDoc;
        }

        /// <summary>
        /// function to get x-ref information for a provided file id
        /// </summary>
        /// <param name="iFileId">file id</param>
        /// <param name="oDsXrefDetails">x-ref details</param>
        /// <returns>error code</returns>
        public CEnumerator.ReturnCode ReadXrefsUsingCadlib(int iFileId, ref DataSet oDsXrefDetails)
        {
            // For a DWG file, copies the stored document to a temporary folder under its original
            // name and reads its xrefs from that copy. It returns XREF_DETAILS rows: every xref in
            // the drawing is marked Add with its resolved file id. Each stored link for the
            // document whose name is missing from the drawing is marked Remove. Non-DWG files
            // return Exist.
            CDiagnostics oDiagnostics = new(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.DefaultError;
            DataTable oFileProperties = null;
            DataSet oXrefDS = null;
            DataSet oDsTemp = null;
            List<string> oSQLParm = null;
            List<string> oSQL = null;
            List<string> sMsgParms = null;
            string sQry = string.Empty;
            string sFileRelativePath = string.Empty;
            string sOriginalFilePath = string.Empty;
            string sDestinationPath = string.Empty;
            string sTempFilePath = string.Empty;
            string sFileName = string.Empty;
            string sFileType = string.Empty;
            int iOrderId = -1;
            int iIDocID = -1;
            int iFileID = -1;
            DataSet oParm;
            DataSet oDsBatchInfo = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Function);
                // These class-level fields are reset at the start of every call, and sFilePath is
                // cleared again in finally, so nothing from an earlier call carries over.
                sFilePath = new List<string>();
                // initializing the class variables
                oDtXrefinformation = null;
                iChildSerialNo = 0;

                oDBManager = new CDBManager(ref moBaton);
                // preparing the input data set to copy the file to temporary directory
                oDsTemp = new DataSet();
                // CopyDocument takes its input in the GetSchemaCopyDocument shape: one INPUT_MAIN
                // row holding the process id and the file id.
                oDsTemp = GetSchemaCopyDocument();
                DataRow oDr = oDsTemp.Tables[CEnumerator.Tables.INPUT_MAIN.ToString()].NewRow();
                oDr[CEnumerator.Fields.PROCESS_ID.ToString()] = CEnumerator.DefaultValues.One;
                oDr[CEnumerator.Fields.FILE_ID.ToString()] = iFileId;
                oDsTemp.Tables[CEnumerator.Tables.INPUT_MAIN.ToString()].Rows.Add(oDr);

                // getting the file properties
                oFileProperties = GetFileProperties(iFileId);

                // Without file properties, sFileType stays empty, the DWG test fails and the
                // method returns Exist.
                if (oFileProperties is not null && oFileProperties.Rows.Count > 0)
                {
                    sFileName = oFileProperties.Rows[0][CEnumerator.Fields.ORIGINAL_F_NAME.ToString()].ToString();
                    sFileType = oFileProperties.Rows[0][CEnumerator.Fields.FILE_TYPE.ToString()].ToString();
                    int.TryParse(oFileProperties.Rows[0][CEnumerator.Fields.IDOC_ID.ToString()].ToString(), out iIDocID);
                }

                // casting the file extension to upper case for comparing it to Dwg extension
                if (sFileType.ToUpper() == ".DWG")
                {
                    // copying the file through "CopyDocument" function call
                    if (CopyDocument(ref oDsTemp) == CEnumerator.ReturnCode.Success)
                    {
                        // getting the path of the document
                        sOriginalFilePath = oDsTemp.Tables[CEnumerator.Tables.INPUT_MAIN.ToString()].Rows[0][CEnumerator.Fields.FILE_URL.ToString()].ToString();
                        // if the document id is not valid then throw an error
                        if (iIDocID <= 0)
                        {
                            // The document-id check runs after the copy. Failing it records
                            // message 19 and returns DefaultError, and finally still removes any
                            // temporary files. When CopyDocument itself fails, DefaultError is
                            // returned with no message from this method.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 19, null), "", -1, -1, "", 1, null,
                             CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.DefaultError);
                            return eReturnCode;
                        }
                        // getting the temporary key
                        string sDirKey = new CFileManager(ref moBaton).GetTempFilePath();
                        // combining the temporary key with the file name to generate the destination path
                        sDestinationPath = System.IO.Path.Combine(sDirKey, sFileName);
                        // The copy made by CopyDocument is looked for in the temporary directory
                        // under the file name taken from FILE_URL. The destination uses
                        // ORIGINAL_F_NAME so the drawing is opened under its original name.
                        sTempFilePath = System.IO.Path.Combine(sDirKey, System.IO.Path.GetFileName(sOriginalFilePath));
                        // removing a file left over at the destination path
                        if (System.IO.File.Exists(sDestinationPath))
                        {
                            try
                            {
                                // The read-only attribute is cleared before deleting, and a failed
                                // delete is ignored. In that case File.Copy below, which does not
                                // overwrite, throws and the outer catch logs message 1.
                                System.IO.File.SetAttributes(sDestinationPath, System.IO.FileAttributes.Normal);
                                System.IO.File.Delete(sDestinationPath);
                            }
                            catch
                            {
                            }
                        }
                        // copying the temporary copy of the document to the destination path under its original name
                        if (!sTempFilePath.Trim().Equals(sDestinationPath.Trim()))
                        {
                            // When both paths are the same, the temporary copy already has the
                            // original name and no copy is made.
                            System.IO.File.Copy(sTempFilePath, sDestinationPath);
                        }

                        // making the x reference dataset for storing the x reference information
                        if (MakeXrefDataSet(ref oXrefDS) != CEnumerator.DefaultValues.One)
                            return eReturnCode;

                        string sStatus = string.Empty;
                        if (CollectXrefPath(ref oXrefDS, sDestinationPath, ref sStatus) != CEnumerator.DefaultValues.One)
                        {
                            sMsgParms = new List<string>();
                            sMsgParms.Add(sStatus);
                            // The status text from CollectXrefPath becomes the parameter of
                            // message 1.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, sMsgParms), "", -1, -1, "", 1, null,
                                CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.DefaultError);
                            return eReturnCode;
                        }

                        // initializing the output XREF dataset
                        oDsXrefDetails = new DataSet();
                        // The output table is created only after xref collection succeeds, so on
                        // every earlier failure the caller's DataSet is left unchanged.
                        oDsXrefDetails.Tables.Add();
                        oDsXrefDetails.Tables[0].TableName = CEnumerator.Tables.XREF_DETAILS.ToString();
                        oDsXrefDetails.Tables[0].Columns.Add(CEnumerator.Fields.PARENT_FILE_ID.ToString(), typeof(int));
                        oDsXrefDetails.Tables[0].Columns.Add(CEnumerator.Fields.PARENT_FILE_NAME.ToString(), typeof(string));
                        oDsXrefDetails.Tables[0].Columns.Add(CEnumerator.Fields.CHILD_FILE_ID.ToString(), typeof(int));
                        oDsXrefDetails.Tables[0].Columns.Add(CEnumerator.Fields.CHILD_FILE_NAME.ToString(), typeof(string));
                        oDsXrefDetails.Tables[0].Columns.Add(CEnumerator.Fields.CHILD_FILE_SOURCE_PATH.ToString(), typeof(string));
                        oDsXrefDetails.Tables[0].Columns.Add(CEnumerator.Fields.OPERATION.ToString(), typeof(int));
                        // querying the parameter to get the order information
                        oParm = null;
                        CSQLManager.MakeParm(ref oParm, CEnumerator.Fields.IDOC_ID.ToString(), CEnumerator.DBManager.DataTypes.Number, 
                            iIDocID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        // The return code is not checked. If DOC_INFO has no order for the
                        // document, iOrderId stays -1 and each lookup below uses the name-only
                        // query.
                        oDBManager.GetFieldValue(CEnumerator.Tables.DOC_INFO.ToString(), CEnumerator.Fields.ORDER_ID.ToString(), ref iOrderId, oParm);
                        // reading out the xref data set to get the information for each file
                        for (int i = 0; i < oXrefDS.Tables[0].Rows.Count; i++)
                        {
                            // Reset for each row so an unresolved xref gets -1, not the id of the
                            // previous row.
                            iFileID = -1;
                            if (iOrderId > 0)
                            {
                                oSQLParm = new List<string>();
                                oSQLParm.Add(oXrefDS.Tables[0].Rows[i][CEnumerator.Fields.FILE_NAME.ToString()].ToString());
                                oSQLParm.Add(iOrderId.ToString());
                                // Query 145 matches by xref file name and order id, and
                                // FilterFields reduces the result to FILE_ID. Only the first
                                // matching row is used.
                                oDsBatchInfo = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 145, oSQLParm), CEnumerator.Fields.FILE_ID.ToString()), false);
                                if (oDsBatchInfo is not null && oDsBatchInfo.Tables.Count > 0 && oDsBatchInfo.Tables[0].Rows.Count > 0)
                                {
                                    int.TryParse(oDsBatchInfo.Tables[0].Rows[0][CEnumerator.Fields.FILE_ID.ToString()].ToString(), out iFileID);
                                }
                            }
                            else
                            {
                                oSQLParm = new List<string>();
                                oSQLParm.Add(oXrefDS.Tables[0].Rows[i][CEnumerator.Fields.FILE_NAME.ToString()].ToString());
                                // Query 146 matches by file name alone and is used when the
                                // document has no positive order id.
                                oDsBatchInfo = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 146, oSQLParm), CEnumerator.Fields.FILE_ID.ToString()), false);
                                if (oDsBatchInfo is not null && oDsBatchInfo.Tables.Count > 0 && oDsBatchInfo.Tables[0].Rows.Count > 0)
                                {
                                    int.TryParse(oDsBatchInfo.Tables[0].Rows[0][CEnumerator.Fields.FILE_ID.ToString()].ToString(), out iFileID);
                                }
                            }
                            DataRow dr = oDsXrefDetails.Tables[CEnumerator.Tables.XREF_DETAILS.ToString()].NewRow();
                            dr[CEnumerator.Fields.CHILD_FILE_ID.ToString()] = iFileID;
                            dr[CEnumerator.Fields.CHILD_FILE_NAME.ToString()] = oXrefDS.Tables[0].Rows[i][CEnumerator.Fields.FILE_NAME.ToString()].ToString();
                            dr[CEnumerator.Fields.CHILD_FILE_SOURCE_PATH.ToString()] = oXrefDS.Tables[0].Rows[i][CEnumerator.Fields.FILE_PATH.ToString()].ToString();
                            // Every xref found in the drawing is added with operation Add,
                            // including unresolved ones. For example, an xref named A.dwg with no
                            // database match becomes CHILD_FILE_ID -1 and CHILD_FILE_NAME A.dwg.
                            dr[CEnumerator.Fields.OPERATION.ToString()] = (int)CEnumerator.Drawing_Action.Add;
                            oDsXrefDetails.Tables[CEnumerator.Tables.XREF_DETAILS.ToString()].Rows.Add(dr);
                        }

                        // get all files which are xrefs of the current file
                        oSQLParm = new List<string>();
                        // Query 147 takes the document id and query 148 takes the drawing's file
                        // name plus an order id. Both run in one GetData call, and their results
                        // are read below as Tables[0] and Tables[1] in that order.
                        oSQLParm.Add(iIDocID.ToString());
                        oSQL = new List<string>();
                        oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 147, oSQLParm)); ;

                        oSQLParm = new List<string>();
                        oSQLParm.Add(sFileName.ToString());
                        if (iOrderId > 0)
                        {
                            oSQLParm.Add(iOrderId.ToString());
                        }
                        else
                        {
                            // When there is no positive order id, a fixed -2 is passed as the
                            // second parameter of query 148.
                            oSQLParm.Add("-2");
                        }
                        oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 148, oSQLParm));
                        DataSet oDS = oDBManager.GetData(oSQL);

                        // Both result sets must come back (Tables.Count > 1) because Tables[1] is
                        // read below; when the drawing has no xrefs at all, every stored link is
                        // marked Remove.
                        if (oDS is not null && oDS.Tables.Count > 1 && oDsXrefDetails != null && oDsXrefDetails.Tables.Count > 0)
                        {
                            if (oDS.Tables[0].Rows.Count > 0)
                            {
                                for (int i = 0; i < oDS.Tables[0].Rows.Count; i++)
                                {
                                    // Single quotes in the name are doubled so the value stays one
                                    // string literal in the DataTable filter. DataTable
                                    // comparisons are case-insensitive by default, so A.DWG and
                                    // a.dwg count as the same xref.
                                    if (oDsXrefDetails.Tables["XREF_DETAILS"].Select(CEnumerator.Fields.CHILD_FILE_NAME.ToString() + " = '" + oDS.Tables[0].Rows[i][CEnumerator.Fields.ORIGINAL_F_NAME.ToString()].ToString().Replace("'", "''") + "'").Length == 0)
                                    {
                                        DataRow dr = oDsXrefDetails.Tables[CEnumerator.Tables.XREF_DETAILS.ToString()].NewRow();
                                        // Rows from the first result carry a FILE_ID, so the
                                        // Remove row keeps the stored id. CHILD_FILE_SOURCE_PATH
                                        // is left empty because the file is not in the drawing.
                                        dr[CEnumerator.Fields.CHILD_FILE_ID.ToString()] = oDS.Tables[0].Rows[i][CEnumerator.Fields.FILE_ID.ToString()];
                                        dr[CEnumerator.Fields.CHILD_FILE_NAME.ToString()] = oDS.Tables[0].Rows[i][CEnumerator.Fields.ORIGINAL_F_NAME.ToString()].ToString();
                                        dr[CEnumerator.Fields.OPERATION.ToString()] = (int)CEnumerator.Drawing_Action.Remove;
                                        oDsXrefDetails.Tables[CEnumerator.Tables.XREF_DETAILS.ToString()].Rows.Add(dr);
                                    }
                                }
                            }

                            if (oDS.Tables[1].Rows.Count > 0)
                            {
                                for (int i = 0; i < oDS.Tables[1].Rows.Count; i++)
                                {
                                    // This search also sees the Remove rows added by the loop
                                    // above, so a name present in both results is added only once.
                                    if (oDsXrefDetails.Tables[CEnumerator.Tables.XREF_DETAILS.ToString()].Select(CEnumerator.Fields.CHILD_FILE_NAME.ToString() + " = '" + oDS.Tables[1].Rows[i][CEnumerator.Fields.LINK_FILE_NAME.ToString()].ToString().Replace("'", "''") + "'").Length == 0)
                                    {
                                        DataRow dr = oDsXrefDetails.Tables[CEnumerator.Tables.XREF_DETAILS.ToString()].NewRow();
                                        // Rows from the second result supply only LINK_FILE_NAME,
                                        // so CHILD_FILE_ID stays DBNull on these Remove rows.
                                        dr[CEnumerator.Fields.CHILD_FILE_NAME.ToString()] = oDS.Tables[1].Rows[i][CEnumerator.Fields.LINK_FILE_NAME.ToString()].ToString();
                                        dr[CEnumerator.Fields.OPERATION.ToString()] = (int)CEnumerator.Drawing_Action.Remove;
                                        oDsXrefDetails.Tables[CEnumerator.Tables.XREF_DETAILS.ToString()].Rows.Add(dr);
                                    }
                                }
                            }
                        }

                        // Success is set even when the link query returns fewer than two tables;
                        // the table then holds only the Add rows.
                        eReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    // Exist tells the caller the file is not a DWG, including when no file
                    // properties were found.
                    eReturnCode = CEnumerator.ReturnCode.Exist;
                }
            }
            catch (Exception err)
            {
                sMsgParms = new List<string>();
                sMsgParms.Add(err.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, sMsgParms), "", -1, -1, "", 1, null,
                    CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.DefaultError);
            }
            finally
            {
                // deleting the temporary files
                try
                {
                    // Both temporary files are removed in one try block, so a failure on the first
                    // skips the second. When no path was set, deleting the empty path throws and
                    // the empty catch ignores it.
                    System.IO.File.Delete(sDestinationPath);
                    System.IO.File.Delete(sTempFilePath);
                }
                catch
                {
                }

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finally);
                oDiagnostics = null;
                oDBManager = null;
                sMsgParms = null;
                oSQL = null;
                oSQLParm = null;
                oXrefDS = null;
                oDsTemp = null;
                oFileProperties = null;
                oSQL = null;
                oParm = null;
                oDsBatchInfo = null;
                // The class-level path list set at the start is released on every exit path.
                sFilePath = null;
            }
            return eReturnCode;
        }
    }
}
