/*
 * Reads, records and shapes transmittal data through the shared baton, which supplies the
 * session's user id, login name and workstation id and collects every user-facing message.
 * LogOperation obtains a new operation id and inserts one row into the operation log.
 * GetTransmittalDetails checks access, then sends several generated SELECT statements to the
 * database in one fetch and names the resulting tables by position.
 * GetSchemaUpdateCustomerWorkSpace builds the empty INPUT_MAIN table that a caller fills, and
 * ValidateDataUpdateCustomerWorkSpace checks such a filled DataSet against the same columns. Each
 * method reports failure through its return code and baton messages, and catches its own
 * exceptions.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_Radar;
using static Wrench_Shared.CEnumerator;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_FileManager;
using System.Linq;
using System.Net.Mail;
using static Wrench_Shared.CCacheManager;

namespace PelvaNix
{
    public partial class CTransmittal
    {
        #region Public Methods

        #region LogOperation

        /// <summary>
        /// This function logs an operation performed on the specified transmittal
        /// </summary>
        /// <param name="eOperation">Operation that was performed</param>
        /// <param name="iTransID">Transmittal Id on which the operation was performed</param>
        /// <param name="sDescription">Description of the operation</param>
        /// <returns>Wrench ReturnCode (1 - Success),(-1 - Failed)</returns>

        public CEnumerator.ReturnCode LogOperation(CEnumerator.LogOperations eOperation, int iTransID, string sDescription)
        {
            // Created before the try so the finally block can record the exit point on every path,
            // including the early returns below.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            CTools oTools = null;

            // Starts as Failed, so every early return and the catch path report failure; only a
            // completed insert changes it.
            CEnumerator.ReturnCode oRetCode = CEnumerator.ReturnCode.Failed;

            DataSet oDsInput = null;
            List<string> osLstNames = null;

            string sInsertSql = string.Empty;
            int iTransmissionId = 0;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);

                // Only negative ids are rejected here; zero passes this check.
                if (iTransID < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 0002), "");
                    return oRetCode;
                }

                oDBMgr = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                // The log row id is obtained before the SQL is built and becomes the ID parameter
                // below.
                iTransmissionId = GetNextId(CEnumerator.Transmittal.Identifiers.OPERATION_ID);

                // Each MakeParm call adds one named, typed value to this DataSet; GetSQL then
                // combines those values with the TRANSMITTAL_OPERATION_LOG template.
                oDsInput = new DataSet();

                CSQLManager.MakeParm(ref oDsInput, "ID", CEnumerator.DBManager.DataTypes.INT, iTransmissionId.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                CSQLManager.MakeParm(ref oDsInput, "OPERATION_TYPE", CEnumerator.DBManager.DataTypes.INT, ((int)eOperation).ToString(), CEnumerator.DBManager.DBOperators.NONE);
                CSQLManager.MakeParm(ref oDsInput, "TRANS_ID", CEnumerator.DBManager.DataTypes.INT, iTransID.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                // Login name and workstation id come from the baton, so the row records the
                // session's identity rather than a value passed by the caller.
                CSQLManager.MakeParm(ref oDsInput, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.NVARCHAR, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.NONE);
                // The timestamp is produced as text in the MSSQL date-time format at second
                // accuracy, to fill the parameter declared as DATETIME.
                CSQLManager.MakeParm(ref oDsInput, "LOG_TIME", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.SECOND, false, CEnumerator.Utilities.CustomDateFormat.MSSQLDateTimeFormat), CEnumerator.DBManager.DBOperators.NONE);
                CSQLManager.MakeParm(ref oDsInput, "DESCRIPTION", CEnumerator.DBManager.DataTypes.NVARCHAR, sDescription, CEnumerator.DBManager.DBOperators.NONE);
                CSQLManager.MakeParm(ref oDsInput, "IP_ADDRESS", CEnumerator.DBManager.DataTypes.NVARCHAR, moBaton.msWorkStationID, CEnumerator.DBManager.DBOperators.NONE);

                sInsertSql = CSQLManager.GetSQL("TRANSMITTAL_OPERATION_LOG", oDsInput);

                // An empty SQL string skips execution and the method returns Failed without adding
                // any message.
                if (sInsertSql.Length > 0)
                {
                    if (oDBMgr.ExecuteSQL(sInsertSql) == CEnumerator.ReturnCode.Failed)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATA_MANAGER, 0026), "");
                        return oRetCode;
                    }

                    oRetCode = CEnumerator.ReturnCode.Succeeded;
                }
            }
            catch (Exception ex)
            {
                // The exception text is wrapped in a list because the message template takes its
                // substitution values as a list.
                osLstNames = new List<string>();
                osLstNames.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 0001, osLstNames), "");
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitPoint);

                oDiag = null;
                oDBMgr = null;
                oTools = null;
                oDsInput = null;
                osLstNames = null;
            }
            return oRetCode;
        }

        #endregion LogOperation

        #region GetTransmittalDetails

        /// <summary>
        /// Fills oDsTransmittalProperties with one DataTable per requested property group, each
        /// named after its group. A null or empty property list fetches every group.
        /// bAllowDirtyReads applies to the batched fetch only, not to the optional-field lookup.
        /// </summary>
        public CEnumerator.ReturnCode GetTransmittalDetails(int iTransID, ref DataSet oDsTransmittalProperties, List<CEnumerator.Transmittal.TransmittalProperties> eTransmittalProperties = null, bool bAllowDirtyReads = false)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;

            CEnumerator.ReturnCode oRetCode = CEnumerator.ReturnCode.Failed;

            List<string> osSqlList = null;
            List<string> osCacheTableNames = null;
            List<string> osLstNames = null;
            List<string> osSqlParmList = null;
            List<string> osUsrParmList = null;

            bool bGetAllSummaryData = false;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);

                if (iTransID < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATA_MANAGER_UTILITIES, 0002), "");
                    return oRetCode;
                }

                //checking whether transmittal is accessible for that user
                if (!IsTransmittalAccessible(iTransID, moBaton.iUserId))
                {
                    // Access is checked for the baton's user before any query is built, so an
                    // inaccessible transmittal returns Failed and leaves the caller's DataSet
                    // untouched.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 0114), "");
                    return oRetCode;
                }

                // When this flag is set, the Contains calls below are never evaluated because of
                // short-circuiting, so they are not reached with a null list.
                if (eTransmittalProperties == null || eTransmittalProperties.Count <= 0)
                {
                    bGetAllSummaryData = true;
                }

                oDBMgr = new CDBManager(ref moBaton);

                // This parameter list is shared by most of the queries below and always holds the
                // transmittal id as its first value.
                osSqlParmList = new List<string>();
                osSqlParmList.Add(iTransID.ToString());

                osSqlList = new List<string>();
                osCacheTableNames = new List<string>();

                // Each block appends one query and one table name together. The two lists must
                // stay in step because the tables are later named by index.
                if (bGetAllSummaryData || eTransmittalProperties.Contains(Transmittal.TransmittalProperties.TRANSMITTAL_SUMMARY))
                {
                    osSqlList.Add(CSQLManager.GetSQL(Modules.TRANSMITTAL, CEnumerator.Transmittal.Queries.TRANSMITTAL_SUMMARY, osSqlParmList));
                    osCacheTableNames.Add("TRANSMITTAL_HEADER");
                }

                if (bGetAllSummaryData || eTransmittalProperties.Contains(Transmittal.TransmittalProperties.DOC_DETAILS))
                {
                    DataSet oDsCacheOptFieldDtls = new DataSet();
                    List<string> osOptId = new List<string>();
                    osOptId.Add(0.ToString());
                    // The optional-field list is read by a separate fetch before the batch runs,
                    // with dirty reads turned off.
                    oDsCacheOptFieldDtls = oDBMgr.GetData(CSQLManager.GetSQL(Modules.DOC_COLLAB, Data_Manager_utilities.Queries.DOC_COLLAB_DOC_OPTFIELDS_GET_OPT, osOptId), false);
                    string sFields = string.Empty;

                    // A missing DataSet, table or row, or an empty FIELDS_LIST, leaves sFields
                    // empty.
                    if (oDsCacheOptFieldDtls != null && oDsCacheOptFieldDtls.Tables.Count > 0 && oDsCacheOptFieldDtls.Tables[0].Rows.Count > 0 && oDsCacheOptFieldDtls.Tables[0].Rows[0]["FIELDS_LIST"].ToString().Length > 0)
                    {
                        // A leading comma is prefixed to the field list; for example, a
                        // FIELDS_LIST of A,B becomes ,A,B.
                        sFields = "," + oDsCacheOptFieldDtls.Tables[0].Rows[0]["FIELDS_LIST"].ToString();
                    }

                    // The field string is appended to the shared list. From here on, this query
                    // and every later query built from osSqlParmList receive two values: the id,
                    // then the field string, which may be empty.
                    osSqlParmList.Add(sFields);
                    osSqlList.Add(CSQLManager.GetSQL(Modules.TRANSMITTAL, CEnumerator.Transmittal.Queries.TRANSMITTAL_DOC_DETAILS, osSqlParmList));
                    osCacheTableNames.Add("DOC_DETAILS");
                }

                if (bGetAllSummaryData || eTransmittalProperties.Contains(Transmittal.TransmittalProperties.REPORT_DETAILS))
                {
                    osSqlList.Add(CSQLManager.GetSQL(Modules.TRANSMITTAL, CEnumerator.Transmittal.Queries.TRANSMITTAL_REPORTS_DETAILS, osSqlParmList));
                    osCacheTableNames.Add("REPORT_DETAILS");
                }

                if (bGetAllSummaryData || eTransmittalProperties.Contains(Transmittal.TransmittalProperties.ATTACHMENT_DETAILS))
                {
                    osSqlList.Add(CSQLManager.GetSQL(Modules.TRANSMITTAL, CEnumerator.Transmittal.Queries.TRANSMITTAL_ATTACHMENTS_DETAILS, osSqlParmList));
                    osCacheTableNames.Add("ATTACHMENTS_DETAILS");
                }

                if (bGetAllSummaryData || eTransmittalProperties.Contains(Transmittal.TransmittalProperties.USER_INFO))
                {
                    osSqlList.Add(CSQLManager.GetSQL(Modules.TRANSMITTAL, CEnumerator.Transmittal.Queries.TRANSMITTAL_USR_DETAILS, osSqlParmList));
                    osCacheTableNames.Add("USER_INFO");
                }

                if (bGetAllSummaryData || eTransmittalProperties.Contains(Transmittal.TransmittalProperties.DISTRIBUTION_OPTION))
                {
                    osSqlList.Add(CSQLManager.GetSQL(Modules.TRANSMITTAL, CEnumerator.Transmittal.Queries.TRANSMITTAL_DISTRIBUTION_OPTION, osSqlParmList));
                    osCacheTableNames.Add("DISTRIBUTION_OPTION");
                }

                if (bGetAllSummaryData || eTransmittalProperties.Contains(Transmittal.TransmittalProperties.ACKNOWLEDGEMENT_ATTACHMENT))
                {
                    osSqlList.Add(CSQLManager.GetSQL(Modules.TRANSMITTAL, CEnumerator.Transmittal.Queries.TRANSMITTAL_ACKNOWLEDGEMENT_ATTACHMENT, osSqlParmList));
                    osCacheTableNames.Add("ACKNOWLEDGEMENT_ATTACHMENT");
                }

                // This query gets its own list holding the transmittal id and the baton's user id.
                // It is selected by the same DISTRIBUTION_OPTION test as the block above, so the
                // two tables are requested together.
                if (bGetAllSummaryData || eTransmittalProperties.Contains(Transmittal.TransmittalProperties.DISTRIBUTION_OPTION))
                {
                    osUsrParmList = new List<string>();
                    osUsrParmList.Add(iTransID.ToString());
                    osUsrParmList.Add(moBaton.iUserId.ToString());
                    osSqlList.Add(CSQLManager.GetSQL(Modules.TRANSMITTAL, CEnumerator.Transmittal.Queries.TRANSMITTAL_DISTRIBUTION_OPTION_FILES, osUsrParmList));
                    osCacheTableNames.Add("DISTRIBUTION_OPTION_FILES");
                }

                if (bGetAllSummaryData || eTransmittalProperties.Contains(Transmittal.TransmittalProperties.UPLOADED_FILES))
                {
                    osSqlList.Add(CSQLManager.GetSQL(Modules.TRANSMITTAL, CEnumerator.Transmittal.Queries.TRANSMITTAL_UPLOADED_FILES, osSqlParmList));
                    osCacheTableNames.Add("UPLOADED_FILES");
                }

                // All queued statements go to the database in one call. The result tables are
                // expected in the order the queries were added.
                oDsTransmittalProperties = oDBMgr.GetData(osSqlList, bAllowDirtyReads);

                // If fewer tables come back than names were queued, the call fails rather than
                // name the tables wrongly. Surplus tables pass this check and keep their default
                // names.
                if (oDsTransmittalProperties == null || oDsTransmittalProperties.Tables.Count < osCacheTableNames.Count)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 0090), "");
                    return oRetCode;
                }

                // Tables are named by index. For example, a request for only REPORT_DETAILS and
                // USER_INFO gives Tables[0] the name REPORT_DETAILS and Tables[1] the name
                // USER_INFO.
                for (int i = 0; i < osCacheTableNames.Count; i++)
                {
                    oDsTransmittalProperties.Tables[i].TableName = osCacheTableNames[i];
                }

                oRetCode = CEnumerator.ReturnCode.Succeeded;
            }
            catch (Exception ex)
            {
                // If the exception occurs after the fetch, the caller's DataSet has already been
                // replaced even though Failed is returned.
                osLstNames = new List<string>();
                osLstNames.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 0001, osLstNames), "");
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitPoint);

                oDiag = null;
                oDBMgr = null;
                osSqlList = null;
                osCacheTableNames = null;
                osLstNames = null;
                osSqlParmList = null;
                osUsrParmList = null;
            }
            return oRetCode;
        }

        #endregion GetTransmittalDetails

        #region GetSchemaUpdateCustomerWorkSpace

        /// <summary>
        /// Returns through oDsSchema a DataSet holding one empty INPUT_MAIN table, whose columns
        /// are the ones ValidateDataUpdateCustomerWorkSpace checks.
        /// </summary>
        public CEnumerator.ReturnCode GetSchemaUpdateCustomerWorkSpace(ref DataSet oDsSchema)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            CEnumerator.ReturnCode oRetCode = CEnumerator.ReturnCode.Failed;

            // Assigned before the try, so the caller always receives a new DataSet, which stays
            // empty if building the table fails.
            oDsSchema = new DataSet();
            DataTable otableInputMain = null;
            List<string> osLstNames = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);

                CTools oTools = new CTools(ref moBaton);

                #region InputMain
                otableInputMain = new DataTable();
                otableInputMain.TableName = "INPUT_MAIN";

                // Columns are added in the same order as the column list in the validator; only
                // PROCESS_ID is passed false as the last argument.
                oTools.AddInputDataColumn(ref otableInputMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, false);
                oTools.AddInputDataColumn(ref otableInputMain, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INT, true);
                oTools.AddInputDataColumn(ref otableInputMain, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.INT, true);
                oTools.AddInputDataColumn(ref otableInputMain, "OBJECT_REV_NO", CEnumerator.DBManager.DataTypes.INT, true);
                oTools.AddInputDataColumn(ref otableInputMain, "APP_STAT_CODE", CEnumerator.DBManager.DataTypes.ALPHANUMERIC, true);
                oTools.AddInputDataColumn(ref otableInputMain, "CLIENT_REF", CEnumerator.DBManager.DataTypes.ALPHANUMERIC, true);
                oTools.AddInputDataColumn(ref otableInputMain, "RECIVE_BACK_ON", CEnumerator.DBManager.DataTypes.ALPHANUMERIC, true);
                oTools.AddInputDataColumn(ref otableInputMain, "APR_REQ_CODE", CEnumerator.DBManager.DataTypes.ALPHANUMERIC, true);
                oTools.AddInputDataColumn(ref otableInputMain, "WORK_PERCENT", CEnumerator.DBManager.DataTypes.ALPHANUMERIC, true);
                oTools.AddInputDataColumn(ref otableInputMain, "NEXT_LCS_CODE", CEnumerator.DBManager.DataTypes.ALPHANUMERIC, true);
                oTools.AddInputDataColumn(ref otableInputMain, "NEXT_LCS_REV_SER_ID", CEnumerator.DBManager.DataTypes.ALPHANUMERIC, true);
                oTools.AddInputDataColumn(ref otableInputMain, "NEXT_USER_REV_NO_INDEX", CEnumerator.DBManager.DataTypes.ALPHANUMERIC, true);
                oTools.AddInputDataColumn(ref otableInputMain, "NEXT_USER_REV_NO_VALUE", CEnumerator.DBManager.DataTypes.ALPHANUMERIC, true);
                oTools.AddInputDataColumn(ref otableInputMain, "NEXT_REV_OVERRIDDEN", CEnumerator.DBManager.DataTypes.ALPHANUMERIC, true);
                oTools.AddInputDataColumn(ref otableInputMain, "REV_REQ", CEnumerator.DBManager.DataTypes.ALPHANUMERIC, true);
                oTools.AddInputDataColumn(ref otableInputMain, "CLIENT_COMMENT_DOC_ID", CEnumerator.DBManager.DataTypes.ALPHANUMERIC, true);
                oTools.AddInputDataColumn(ref otableInputMain, "CLIENT_COMMENT_PURPOSE", CEnumerator.DBManager.DataTypes.ALPHANUMERIC, true);
                #endregion InputMain

                oDsSchema.Tables.Add(otableInputMain);
                // With PROCESS_ID as the primary key, the DataTable rejects any added row whose
                // PROCESS_ID is null or duplicates an existing one. The validator's key list names
                // three columns, while this table enforces uniqueness on PROCESS_ID alone.
                oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

                oRetCode = CEnumerator.ReturnCode.Succeeded;
            }
            catch (Exception ex)
            {
                osLstNames = new List<string>();
                osLstNames.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 0001, osLstNames), "");
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitPoint);

                oDiag = null;
                otableInputMain = null;
                osLstNames = null;
            }
            return oRetCode;
        }

        /// <summary>
        /// This function is to validate the data UpdateCustomerWorkSpace() input
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns>Wrench ReturnCode (1 - Success),(-1 - Failed)</returns>
        private CEnumerator.ReturnCode ValidateDataUpdateCustomerWorkSpace(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            string sInputTable = string.Empty;
            string sInputColumnNames = string.Empty;
            string sKeyColumnNames = string.Empty;

            List<CMessage> oMessages = null;
            List<string> osErrorList = null;

            // Starts as Succeeded and changes only when the table check returns false or an
            // exception is caught.
            CEnumerator.ReturnCode oRetCode = CEnumerator.ReturnCode.Succeeded;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);

                // A null DataSet, or one with no tables, raises an exception. The catch below
                // turns it into Failed plus a baton message.
                if (oDsInput == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.DATA_MANAGER_UTILITIES, 0002));
                }

                if (oDsInput.Tables.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.DATA_MANAGER, 0036));
                }

                // Messages from the table check collect here and move to the baton only in the
                // finally block.
                oMessages = new List<CMessage>();

                CTools oTools = new CTools(ref moBaton);

                #region INPUT_MAIN Table

                sInputTable = "INPUT_MAIN";
                // These are the same columns, in the same order, that
                // GetSchemaUpdateCustomerWorkSpace creates.
                sInputColumnNames = "PROCESS_ID, OBJECT_ID, OBJECT_TYPE, OBJECT_REV_NO, APP_STAT_CODE," +
                    "CLIENT_REF,RECIVE_BACK_ON,APR_REQ_CODE,WORK_PERCENT,NEXT_LCS_CODE,NEXT_LCS_REV_SER_ID," +
                    "NEXT_USER_REV_NO_INDEX,NEXT_USER_REV_NO_VALUE,NEXT_REV_OVERRIDDEN,REV_REQ,CLIENT_COMMENT_DOC_ID,CLIENT_COMMENT_PURPOSE";
                // These three columns are passed to the table check as its key columns.
                sKeyColumnNames = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE";

                // The DataSet is passed by reference. A false result marks the input invalid but
                // does not throw, and any messages the check produced are still forwarded.
                if (!oTools.ValidateInputDataTable(CEnumerator.Modules.DATA_MANAGER_UTILITIES, ref oMessages, ref oDsInput, sInputTable, sInputColumnNames, sKeyColumnNames))
                {
                    oRetCode = CEnumerator.ReturnCode.Failed;
                }

                #endregion INPUT_MAIN Table
            }
            catch (Exception ex)
            {
                // Reached for the null or table-less input checks above and for any exception from
                // the table check.
                oRetCode = CEnumerator.ReturnCode.Failed;

                osErrorList = new List<string>();
                osErrorList.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 0001, osErrorList), "");
            }
            finally
            {
                // Runs on success and failure alike. If the exception came before the message list
                // was created, the null check skips this step.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitPoint);

                oDiag = null;
                sInputTable = null;
                sInputColumnNames = null;
                sKeyColumnNames = null;
                oMessages = null;
                osErrorList = null;
            }
            return oRetCode;
        }

        #endregion GetSchemaUpdateCustomerWorkSpace
        #endregion Public Methods
    }
}
