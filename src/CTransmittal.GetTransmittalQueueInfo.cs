/*
 * Fills queue details into a transmittal input dataset, builds the empty input schemas callers
 * fill in, creates transmittal origin rows and decides whether a user may access a transmittal.
 * Every method shares the moBaton context and wraps its work in diagnostic start and end calls,
 * with the end call in a finally block. Errors are reported by adding messages to
 * moBaton.Messages, not by throwing, and the caller reads the return code or flag.
 * GetSchemaTransmittalQueueInfo produces the INPUT_MAIN table whose PROCESS_ID, OBJECT_ID and
 * OBJECT_TYPE columns GetTransmittalQueueInfo reads, and that method writes QUEUE_ID, QUEUE_TYPE
 * and STATUS back into the same table. All database work goes through CDBManager, with statements
 * obtained from CSQLManager by module and statement identifier.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_MessageBank.CMsgManager;
using static Wrench_Shared.CEnumerator;
using static Wrench_SQLBank.CSQLManager;

namespace PelvaNix
{
    public partial class CTransmittal
    {

        #region Public Members

        /// <summary>
        /// Looks up queue details for each INPUT_MAIN row and writes them back into the caller's
        /// dataset, so results come back through oDsInput rather than the return value. Returns
        /// Successfull only when every row was processed without an exception. A row with no queue
        /// record keeps whatever its three output columns already held.
        /// </summary>
        public CEnumerator.ReturnCode GetTransmittalQueueInfo(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            CEnumerator.ReturnCode eReturnStatus = CEnumerator.ReturnCode.Failed;
            List<string> oErrDetails = null;
            List<string> oParams = null;
            int iObjectType = -1;
            DataSet oDsTrans = null;
            int iTransID = -1;
            DataRow[] drows = null;

            try
            {
                // Because the finally block always logs InputPrcsEnd, this start entry is paired
                // with an end entry on every path, including the early return for bad input.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.InputPrcsStart);

                // Check whether Input is Valid
                if (oDsInput == null ||
                    oDsInput.Tables.Count < 1 ||
                    oDsInput.Tables.Contains("INPUT_MAIN") == false ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // A null dataset, a missing INPUT_MAIN table or an empty table all produce the
                    // same invalid-input message and a Failed result, and nothing is queried.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.MODULE_TRANSMITTAL, (int)CEnumerator.TransmittalMessages.ERR_INVALID_INPUT), "", -1, -1,
                        "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                    return eReturnStatus;
                }

                oDBMgr = new CDBManager(ref moBaton);
                // The output columns are added only when absent, so a dataset from
                // GetSchemaTransmittalQueueInfo (which lacks them) can be passed in directly, and
                // the assignments further down do not throw on a missing column.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("QUEUE_ID") == false)
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("QUEUE_ID", typeof(int));
                }
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("QUEUE_TYPE") == false)
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("QUEUE_TYPE", typeof(int));
                }
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("STATUS") == false)
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("STATUS", typeof(int));
                }
                for (int iInnerCnt = 0; iInnerCnt < oDsInput.Tables["INPUT_MAIN"].Rows.Count; iInnerCnt++)
                {
                    // TryParse leaves 0 when the text is empty or not a number, so a row with a
                    // blank PROCESS_ID is later located with the filter "PROCESS_ID = 0".
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[iInnerCnt]["PROCESS_ID"].ToString(), out int iCustMapId);
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[iInnerCnt]["OBJECT_TYPE"].ToString(), out iObjectType);
              
                    oParams = new List<string>();
                    oParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[iInnerCnt]["OBJECT_ID"].ToString());
                    // Only the folder object type gets the folder type code; every other
                    // OBJECT_TYPE value, including an unparsable one that becomes 0, is queried
                    // with the transmittal type code.
                    if(iObjectType == (int)Objects.OBJECT_FOLDER)
                    {
                        oParams.Add(CSQLManager.GetObjectTypeCode(Objects.OBJECT_FOLDER, Modules.MODULE_WORKFLOW));
                    }
                    else
                    {
                        oParams.Add(CSQLManager.GetObjectTypeCode(Objects.OBJECT_TRANSMITTAL, Modules.MODULE_WORKFLOW));
                    }
                    oDsTrans = new DataSet();
                    // The query takes two parameters in this order: the row's OBJECT_ID text and
                    // the workflow object type code chosen above.
                    oDsTrans =  oDBMgr.GetData(CSQLManager.GetSQL(Modules.MODULE_TRANSMITTAL, (int)CSQLManager.TransmittalSQLs.TRANSMITTAL_QUEUE_INFO, oParams), false);
                    // Only the first returned row is used, so if the query returns several queue
                    // records the rest are ignored.
                    if (oDsTrans != null && oDsTrans.Tables.Count > 0 && oDsTrans.Tables[0].Rows.Count > 0)
                    {
                        // The target row is found again by PROCESS_ID rather than by the loop
                        // index; for example, a row with PROCESS_ID 7 builds the filter
                        // "PROCESS_ID = 7". With the primary key set by
                        // GetSchemaTransmittalQueueInfo there is at most one match, and only
                        // drows[0] is updated in any case.
                        drows = oDsInput.Tables["INPUT_MAIN"].Select("PROCESS_ID = " + iCustMapId);
                        if (drows != null && drows.Length > 0)
                        {
                            // The values are assigned as text and the DataRow converts them to the
                            // int type of these columns.
                            drows[0]["QUEUE_ID"] = oDsTrans.Tables[0].Rows[0]["QUEUE_ID"].ToString();
                            drows[0]["QUEUE_TYPE"] = oDsTrans.Tables[0].Rows[0]["QUEUE_TYPE"].ToString();
                            drows[0]["STATUS"] = oDsTrans.Tables[0].Rows[0]["STATUS"].ToString();
                        }
                    }
                }
                // Reached only after the loop has finished, so an exception on any row leaves the
                // result at Failed, although rows handled before that row keep their written
                // values.
                eReturnStatus = CEnumerator.ReturnCode.Successfull;
            }
            catch (Exception ex)
            {
                oErrDetails = new List<string>();

                oErrDetails.Add(ex.Message);
                // The exception text is passed as the message detail, so the caller sees the cause
                // in moBaton.Messages instead of a thrown exception.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MODULE_TRANSMITTAL, (int)CEnumerator.TransmittalMessages.ERR_PROCESS, oErrDetails), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);

            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.InputPrcsEnd);
                oDiag = null;
                oDBMgr = null;
                oErrDetails = null;
                oParams = null;
            }

            return eReturnStatus;
        }

        /// <summary>
        /// Returns a new, empty dataset with one INPUT_MAIN table of three long columns, to be
        /// filled by the caller and then passed to GetTransmittalQueueInfo. There is no catch
        /// block, so a failure inside CTools reaches the caller after the diagnostic end entry is
        /// written.
        /// </summary>
        public DataSet GetSchemaTransmittalQueueInfo()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDSet = null;
            System.Data.DataTable oDTable = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.InputPrcsStart);
                CTools oTools = new CTools(ref moBaton);

                oDTable = new System.Data.DataTable();
                oDSet = new DataSet();

                oDTable.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.DataTypeLong, false, false);
                oTools.AddInputDataColumn(ref oDTable, "OBJECT_ID", CEnumerator.DBManager.DataTypes.DataTypeLong, false, false);
                oTools.AddInputDataColumn(ref oDTable, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.DataTypeLong, false, false);

                oDSet.Tables.Add(oDTable);
                // Making PROCESS_ID the primary key means the table rejects two rows with the same
                // PROCESS_ID, which is what lets GetTransmittalQueueInfo rely on its Select
                // finding a single row.
                oDSet.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.InputPrcsEnd);
                oDiag = null;
                oDTable = null;
            }
            return oDSet;
        }

        /// <summary>
        /// Inserts one TRANS_ORIGIN row for each origin returned for the transmittal, with
        /// consecutive ids. Only operation ids 3 and 0 fetch origins. Any other value fetches
        /// nothing, inserts nothing and still returns Successfull.
        /// </summary>
        private CEnumerator.ReturnCode CreateTransmitalUserOriginAccess(int iTransId, int iOperationId)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnStatus = CEnumerator.ReturnCode.Failed;
            int iTransOriginId = 0;
            DataSet oDSet = null;
            DataSet oDsDefUserTempAccess = null;
            List<string> oErrDetails = null;
            CDBManager oDBMgr = null;
            string sSBSql = string.Empty;
            int iRecountCount = 0;
            List<string> oSQLCol = null;
            List<string> oParamsFetch = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.InputPrcsStart);
                CUtility oUtiliy = new CUtility(ref moBaton);

                oDBMgr = new CDBManager(ref moBaton);
                // CHECK PARAMETERS
                if (iTransId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MODULE_TRANSMITTAL, (int)CEnumerator.TransmittalMessages.ERR_INVALID_INPUT), "", -1, -1, "", 1,
                        null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                    return eReturnStatus;
                }

                if (iTransId > 0)
                {
                    // Operation 3 limits the origin lookup to the current user (moBaton.iUserId),
                    // while operation 0 fetches all origins for the transmittal. The two use
                    // different statements with two and one parameters.
                    if (iOperationId == 3)
                    {
                        oParamsFetch = new List<string>();
                        oDSet = new DataSet();
                        oParamsFetch.Add(iTransId.ToString());
                        oParamsFetch.Add(moBaton.iUserId.ToString());
                        oDSet = oDBMgr.GetData(CSQLManager.GetSQL(Modules.MODULE_TRANSMITTAL, (int)CSQLManager.TransmittalSQLs.TRANS_USERGROUP_USER_LA_ID, oParamsFetch), false);
                    }
                    else if (iOperationId == 0)
                    {
                        oParamsFetch = new List<string>();
                        oDSet = new DataSet();
                        oParamsFetch.Add(iTransId.ToString());
                        oDSet = oDBMgr.GetData(CSQLManager.GetSQL(Modules.MODULE_TRANSMITTAL, (int)CSQLManager.TransmittalSQLs.TRANS_USERGROUP_LA_ID, oParamsFetch), false);
                    }

                    // A null result or a result without tables leaves the count at 0, which skips
                    // id allocation and the inserts below.
                    if (oDSet != null && oDSet.Tables.Count > 0)
                    {
                        iRecountCount = oDSet.Tables[0].Rows.Count;
                    }

                    if (iRecountCount > 0)
                    {
                        // One GetNextId call covers all rows. The loop numbers rows upward from
                        // the returned value, so a result of 100 for three origins gives
                        // TRANS_ORIGIN_ID values 100, 101 and 102.
                        iTransOriginId = GetNextId(CEnumerator.Transmittal.Identifiers.TRANS_ORIGIN_ID, iRecountCount);
                    }

                    // If no id came back (0 or less), nothing is inserted, yet the method still
                    // falls through to Successfull.
                    if (iTransOriginId > 0)
                    {
                        oSQLCol = new List<string>();
                        for (int iCount = 0; iCount < iRecountCount; iCount++)
                        {
                            // A new parameter dataset is made for each row so that MakeParm adds
                            // only this row's three values and parameters from earlier rows do not
                            // carry over.
                            oDsDefUserTempAccess = new DataSet();
                            MakeParm(ref oDsDefUserTempAccess, "TRANS_ORIGIN_ID", CEnumerator.DBManager.DataTypes.DataTypeLong, (iTransOriginId + iCount).ToString(), CEnumerator.DBManager.DBOperators.OpEqual);
                            MakeParm(ref oDsDefUserTempAccess, "TRANS_ID", CEnumerator.DBManager.DataTypes.DataTypeLong, iTransId.ToString(), CEnumerator.DBManager.DBOperators.OpEqual);
                            // ORIGIN_ID is taken from the fetched row at the same index, which
                            // pairs each new id with one origin.
                            MakeParm(ref oDsDefUserTempAccess, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.DataTypeLong, oDSet.Tables[0].Rows[iCount]["ORIGIN_ID"].ToString(), CEnumerator.DBManager.DBOperators.OpEqual);

                            // The statement is built from the table name "TRANS_ORIGIN" and the
                            // parameter dataset, and it is collected instead of being executed
                            // right away.
                            sSBSql = CSQLManager.GetSQL("TRANS_ORIGIN", oDsDefUserTempAccess);
                            oSQLCol.Add(sSBSql);
                        }

                        // All statements go to the database in a single ExecuteSQL call, and any
                        // result other than Successfull returns Failed. Whether the inserts
                        // already made are kept then depends on CDBManager.
                        if ((oSQLCol != null && oSQLCol.Count > 0) && 
                             oDBMgr.ExecuteSQL(oSQLCol) != CEnumerator.ReturnCode.Successfull)
                        {
                            return eReturnStatus;
                        }
                    }
                }

                eReturnStatus = CEnumerator.ReturnCode.Successfull;
            }
            catch (Exception ex)
            {
                oErrDetails = new List<string>();

                oErrDetails.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MODULE_TRANSMITTAL, (int)CEnumerator.TransmittalMessages.ERR_PROCESS, oErrDetails), "", -1, -1, "", 1,
                    null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.InputPrcsEnd);
                oDiag = null;
                oErrDetails = null;
                oDSet = null;
                oDsDefUserTempAccess = null;
                oSQLCol = null;
                oParamsFetch = null;
            }

            return eReturnStatus;
        }

        /// <summary>
        /// Decides access in stages. A valid creator check grants access at once. Otherwise the
        /// user must pass the distribution check, and when project security is on for the logged-in
        /// user, the transmittal must also be in a permitted project. There is no catch block, so
        /// database exceptions reach the caller after the finally block runs.
        /// </summary>
        private bool IsTransmittalAccessible(int iTransID, int iUserID)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            DataSet oDSet = null;
            List<string> oParams = null;
            bool bReturn = false;
            int iTransStatus = 0;
            int iProjSecuFlag = 0;
            int iShowProjIndependentDocsFlag = 0;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.InputPrcsStart);

                // Both ids must be positive. Otherwise an invalid-input message is added and the
                // method returns false without touching the database.
                if (iTransID < 1 || iUserID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MODULE_TRANSMITTAL, (int)CEnumerator.TransmittalMessages.ERR_INVALID_INPUT) , "", -1, -1, "", 1,
                        null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                    return bReturn;
                }

                oDBMgr = new CDBManager(ref moBaton);
                oDSet = new DataSet();
                oParams = new List<string>();
                oParams.Add(iTransID.ToString());
                oParams.Add(iUserID.ToString());
                oDSet = oDBMgr.GetData(CSQLManager.GetSQL(Modules.MODULE_TRANSMITTAL, (int)CSQLManager.TransmittalSQLs.TRANSMITTAL_CREATEDBY_ID, oParams), false);
                if (oDSet != null && oDSet.Tables.Count > 0 && oDSet.Tables[0].Rows.Count > 0)
                {
                    // IS_VALID is read from the first row only, and a missing or non-numeric value
                    // leaves iTransStatus at 0, so access is not granted here.
                    int.TryParse(oDSet.Tables[0].Rows[0]["IS_VALID"].ToString(), out iTransStatus);
                }
                // A value of exactly 1 means the creator check passed. The method returns true
                // right away and skips the distribution and project checks.
                if(iTransStatus == 1)
                {
                    bReturn = true;
                    return bReturn;
                }
                oDSet = new DataSet();
                oParams = new List<string>();
                oParams.Add(iTransID.ToString());
                oParams.Add(iUserID.ToString());
                oDSet = oDBMgr.GetData(CSQLManager.GetSQL(Modules.MODULE_TRANSMITTAL, (int)CSQLManager.TransmittalSQLs.TRANSMITTAL_DISTRIBUTION_USER_ID, oParams), false);
                if (oDSet != null && oDSet.Tables.Count > 0 && oDSet.Tables[0].Rows.Count > 0)
                {
                    // If this query returns no rows, iTransStatus keeps the value from the creator
                    // check, which is already known not to be 1, so the result stays false.
                    int.TryParse(oDSet.Tables[0].Rows[0]["IS_VALID"].ToString(), out iTransStatus);
                }
                if (iTransStatus == 1)
                {
                    oParams = new List<string>();
                    // The security settings are looked up by moBaton.msLoginName, the logged-in
                    // user, not by the iUserID parameter. Both flags stay 0 when no row is found,
                    // so project security is then treated as off.
                    oParams.Add(moBaton.msLoginName);
                    oDSet = oDBMgr.GetData(CSQLManager.GetSQL(Modules.MODULE_TUSK, (int)CSQLManager.TuskSQLs.TUSK_GET_LOGIN_USER_DETAILS, oParams), false);
                    if (oDSet != null && oDSet.Tables.Count > 0 && oDSet.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oDSet.Tables[0].Rows[0]["ENABLE_PROJ_SECURITY"].ToString(), out iProjSecuFlag);
                        int.TryParse(oDSet.Tables[0].Rows[0]["SHOW_PROJ_INDEPENDENT_DOCS"].ToString(), out iShowProjIndependentDocsFlag);
                    }

                    // CHECK FOR PROJECT SECURITY ENABLED AT SITE
                    if (iProjSecuFlag == 1)
                    {
                        // Check wether trasnmittal is in permitted project
                        oParams = new List<string>();
                        oParams.Add(moBaton.msLoginName);
                        oParams.Add(iTransID.ToString());
                        // The show-independent-documents flag is passed to the project query as
                        // its third parameter, so that query decides how documents without a
                        // project are treated.
                        oParams.Add(iShowProjIndependentDocsFlag.ToString());
                        oDSet = oDBMgr.GetData(CSQLManager.GetSQL(Modules.MODULE_TRANSMITTAL, (int)CSQLManager.TransmittalSQLs.TRANSMITTAL_PROJECT_ID, oParams), false);
                        // Any empty result from the project query revokes the access granted by
                        // the distribution check. A returned row keeps iTransStatus at 1.
                        if (oDSet == null || oDSet.Tables.Count <= 0 || oDSet.Tables[0].Rows.Count <= 0)
                        {
                            iTransStatus = 0;
                        }
                    }
                }

                if (iTransStatus == 1)
                {
                    bReturn = true;
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.InputPrcsEnd);
                oDSet = null;
                oDBMgr = null;
                oDiag = null;
                oParams = null;
            }
            return bReturn;
        }

        /// <summary>
        /// Returns an empty dataset with four input tables that share a PROCESS_ID column and are
        /// filled by the caller. Only INPUT_MAIN gets a primary key. The detail, mail and custom
        /// property tables may hold several rows for one PROCESS_ID.
        /// </summary>
        public DataSet GetSchemaCreateLegacyTransmittal()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            DataSet oDSet = null;
            System.Data.DataTable oDTable = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.InputPrcsStart);
                oTools = new CTools(ref moBaton);
                oDTable = new System.Data.DataTable();
                oDSet = new DataSet();

                oDTable.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.DataTypeLong, false, false);
                oTools.AddInputDataColumn(ref oDTable, "TRANS_REF_NO", CEnumerator.DBManager.DataTypes.DataTypeString, false, false);
                oTools.AddInputDataColumn(ref oDTable, "TRANS_CATEGORY", CEnumerator.DBManager.DataTypes.DataTypeLong, false, false);
                oTools.AddInputDataColumn(ref oDTable, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.DataTypeString, false, false);
                // From PROJECT_ID on, the columns are added with the first flag set to true, while
                // the four columns above it use false.
                oTools.AddInputDataColumn(ref oDTable, "PROJECT_ID", CEnumerator.DBManager.DataTypes.DataTypeLong, true, false);
                oTools.AddInputDataColumn(ref oDTable, "TRANS_RELEASED_ON", CEnumerator.DBManager.DataTypes.DataTypeDateTime, true, false);
                oTools.AddInputDataColumn(ref oDTable, "LCS_CODE", CEnumerator.DBManager.DataTypes.DataTypeString, true, false);
                oTools.AddInputDataColumn(ref oDTable, "TRANS_CREATED_ON", CEnumerator.DBManager.DataTypes.DataTypeDateTime, true, false);
                oTools.AddInputDataColumn(ref oDTable, "TRANS_ACKNOWLEDGED_ON", CEnumerator.DBManager.DataTypes.DataTypeDateTime, true, false);
                oTools.AddInputDataColumn(ref oDTable, "EXPECTED_RECIEVE_BACK_ON", CEnumerator.DBManager.DataTypes.DataTypeDateTime, true, false);

                oDSet.Tables.Add(oDTable);
                oDSet.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

                // The reference is pointed at a new DataTable because the previous one now belongs
                // to oDSet, and reusing it would change the table already added.
                oDTable = null;
                oDTable = new System.Data.DataTable();
                oDTable.TableName = "INPUT_TRANS_DOC_DETAILS";
                oTools.AddInputDataColumn(ref oDTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.DataTypeLong, false, false);
                oTools.AddInputDataColumn(ref oDTable, "IDOC_ID", CEnumerator.DBManager.DataTypes.DataTypeLong, false, false);
                oTools.AddInputDataColumn(ref oDTable, "SHEET_NO", CEnumerator.DBManager.DataTypes.DataTypeString, true, false);
                oTools.AddInputDataColumn(ref oDTable, "EXPECTED_RECEIVE_BACK_DATE", CEnumerator.DBManager.DataTypes.DataTypeString, true, false);
                oTools.AddInputDataColumn(ref oDTable, "INT_REV_NO", CEnumerator.DBManager.DataTypes.DataTypeLong, true, false);
                oTools.AddInputDataColumn(ref oDTable, "VERSION_NO", CEnumerator.DBManager.DataTypes.DataTypeLong, true, false);
                oTools.AddInputDataColumn(ref oDTable, "USER_REV_SERIES_ID", CEnumerator.DBManager.DataTypes.DataTypeLong, true, false);
                oTools.AddInputDataColumn(ref oDTable, "USER_REV_NO_INDEX", CEnumerator.DBManager.DataTypes.DataTypeLong, true, false);
                oTools.AddInputDataColumn(ref oDTable, "USER_REV_NO_VALUE", CEnumerator.DBManager.DataTypes.DataTypeString, true, false);
                oTools.AddInputDataColumn(ref oDTable, "USER_REV_NO_STATUS", CEnumerator.DBManager.DataTypes.DataTypeLong, true, false);
                oTools.AddInputDataColumn(ref oDTable, "APP_STAT_CODE", CEnumerator.DBManager.DataTypes.DataTypeString, true, false);
                oTools.AddInputDataColumn(ref oDTable, "CLIENT_REF_NO", CEnumerator.DBManager.DataTypes.DataTypeString, true, false);

                oDSet.Tables.Add(oDTable);
                // This sets the same INPUT_MAIN key again. INPUT_TRANS_DOC_DETAILS, added just
                // above, gets no key of its own.
                oDSet.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

                oDTable = null;
                oDTable = new System.Data.DataTable();
                oDTable.TableName = "INPUT_TRANS_MAIL_DETAILS_ADD";
                oTools.AddInputDataColumn(ref oDTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.DataTypeLong, false, false);
                oTools.AddInputDataColumn(ref oDTable, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.DataTypeString, false, false);
                oTools.AddInputDataColumn(ref oDTable, "USER_CATEGORY", CEnumerator.DBManager.DataTypes.DataTypeLong, false, false);
                oTools.AddInputDataColumn(ref oDTable, "NO_OF_COPIES", CEnumerator.DBManager.DataTypes.DataTypeLong, true, false);

                oDSet.Tables.Add(oDTable);

                oDTable = null;
                oDTable = new System.Data.DataTable();
                // Unlike the other three tables, this name has no INPUT_ prefix, so callers must
                // fill it under exactly the name TRANS_CUSTOM_PROPERTY.
                oDTable.TableName = "TRANS_CUSTOM_PROPERTY";
                oTools.AddInputDataColumn(ref oDTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.DataTypeLong, false, false);
                oTools.AddInputDataColumn(ref oDTable, "OBJECT_ID", CEnumerator.DBManager.DataTypes.DataTypeLong, false, false);
                oTools.AddInputDataColumn(ref oDTable, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.DataTypeLong, false, false);
                // CHAR_FIELD is required, while the value itself can be given either as CHAR_VALUE
                // text or as a LOV_ID, and both of those are added with the optional-looking true
                // flag.
                oTools.AddInputDataColumn(ref oDTable, "CHAR_FIELD", CEnumerator.DBManager.DataTypes.DataTypeString, false, false);
                oTools.AddInputDataColumn(ref oDTable, "CHAR_VALUE", CEnumerator.DBManager.DataTypes.DataTypeString, true, false);
                oTools.AddInputDataColumn(ref oDTable, "LOV_ID", CEnumerator.DBManager.DataTypes.DataTypeLong, true, false);

                oDSet.Tables.Add(oDTable);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.InputPrcsEnd);
                oDiag = null;
                oTools = null;
                oDTable = null;
            }
            return oDSet;
        }


        #endregion

        #region Private Members
        #endregion
    }
}
