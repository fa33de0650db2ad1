/*
 * Fetches object and operation-log data, passes personal-folder count and detail queries through
 * to CPersonalFolder, and defines and checks the input DataSet for folder creation. Every method
 * creates a CDiagnostics on the shared moBaton and marks method start and end. Callers see
 * failures as messages added to moBaton.Messages, while the returned ReturnCode stays Undefined
 * unless the work completes. GetObjectLogDetails builds a list of SQL statements, runs them in one
 * GetData call and names the result tables by position. GetSchemaWrenchDriveCreateFolder defines
 * the INPUT_MAIN and FOLDER_CREATION_LOGIC tables that ValidateDataWrenchDriveCreateFolder checks.
 * ValidateWrenchDriveCreateFolder runs that structural check first, then confirms that the
 * referenced GENO_KEY and ORDER_ID rows exist.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CUtility
    {

        /// <summary>
        /// Accepts only object types 72, 73, 106 and 107 and a non-empty list of operation log IDs.
        /// With a positive iObjectID it returns two tables, OBJECT_DETAILS then OBJECT_LOG_DETAILS;
        /// otherwise it returns only OBJECT_LOG_DETAILS.
        /// </summary>
        public ReturnCode GetObjectLogDetails(int iObjectType, int iObjectID, List<int> iOperationLogID, ref DataSet oDsObjectLogDetails)
        {
            CDiagnostics oCDaigObj = new CDiagnostics(ref moBaton);
            ReturnCode CRet = ReturnCode.Undefined;
            CDBManager oCDBMngObj = null;
            List<string> sParmValues = null;
            List<string> sSqlArray = null;

            try
            {
                oCDaigObj.WrenchDiagnosis(DiagnosisTrigger.MethodStart);

                // Any other type adds a message and returns Undefined without replacing
                // oDsObjectLogDetails. The finally block still runs on this early return, so
                // MethodEnd is still logged.
                if (iObjectType != 72 && iObjectType != 73 && iObjectType != 106 && iObjectType != 107)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BLogicUtilities, 4, null, 1));
                    return CRet;
                }

                // A null or empty ID list is rejected with the same message as a bad object type,
                // so the message alone does not tell the two cases apart.
                if (iOperationLogID == null || iOperationLogID.Count() < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BLogicUtilities, 4, null, 1));
                    return CRet;
                }

                // The caller's DataSet is replaced only after both checks pass. It is replaced
                // again by the GetData result further down.
                oDsObjectLogDetails = new DataSet();
                sSqlArray = new List<string>();

                // An object ID of zero or less skips the object query, so the log query becomes
                // the first and only statement.
                if (iObjectID > 0)
                {
                    sParmValues = new List<string>();
                    sParmValues.Add(iObjectID.ToString());

                    // Each accepted type maps to its own Utilities SQL entry, 36 to 39. The object
                    // ID, as text, is the only parameter. Because of the type check above, the
                    // default branch is never reached.
                    switch (iObjectType)
                    {
                        case 72:
                            sSqlArray.Add(CSQLManager.GetSQL(Modules.Utilities, 36, sParmValues));
                            break;

                        case 73:
                            sSqlArray.Add(CSQLManager.GetSQL(Modules.Utilities, 37, sParmValues));
                            break;

                        case 106:
                            sSqlArray.Add(CSQLManager.GetSQL(Modules.Utilities, 38, sParmValues));
                            break;

                        case 107:
                            sSqlArray.Add(CSQLManager.GetSQL(Modules.Utilities, 39, sParmValues));
                            break;

                        default:
                            break;
                    }
                }

                // The log query is added after the object query, so it lands second when both are
                // present. The IDs are joined with commas; for example, the list 5, 9, 12 becomes
                // the single parameter "5,9,12".
                if (iObjectType == 72 || iObjectType == 73 || iObjectType == 106 || iObjectType == 107)
                {
                    sParmValues = new List<string>();
                    sParmValues.Add(string.Join(",", iOperationLogID));
                    sSqlArray.Add(CSQLManager.GetSQL(Modules.Utilities, 40, sParmValues));
                }

                if (oCDBMngObj == null)
                {
                    oCDBMngObj = new CDBManager(ref moBaton);
                }

                // All statements go in one call, so the order of sSqlArray decides the order of
                // the returned tables.
                oDsObjectLogDetails = oCDBMngObj.GetData(sSqlArray, false);

                // Repeats the iObjectID > 0 test that decided whether the object query was added,
                // so the table names match the statement order. If GetData returns fewer tables,
                // the indexer throws. The catch below records the message and CRet stays
                // Undefined, while oDsObjectLogDetails keeps whatever GetData returned.
                if (iObjectID > 0)
                {
                    oDsObjectLogDetails.Tables[0].TableName = "OBJECT_DETAILS";
                    oDsObjectLogDetails.Tables[1].TableName = "OBJECT_LOG_DETAILS";
                }
                else
                {
                    oDsObjectLogDetails.Tables[0].TableName = "OBJECT_LOG_DETAILS";
                }

                CRet = ReturnCode.Success;
            }
            catch (Exception exc)
            {
                // Records the raw exception text. The other methods here wrap it in message 1
                // instead.
                moBaton.Messages.Add(exc.Message);
            }
            finally
            {
                oCDaigObj.WrenchDiagnosis(DiagnosisTrigger.MethodEnd);
                oCDaigObj = null;
                oCDBMngObj = null;
                sParmValues = null;
                sSqlArray = null;
            }

            return CRet;
        }

        /// <summary>
        /// Delegates to CPersonalFolder and returns its code unchanged. An exception becomes
        /// BLogicPersonalFolder message 1, with the exception text as its parameter, and the result
        /// stays Undefined.
        /// </summary>
        public ReturnCode GetCustomPFCount(ref DataSet oDsCount, bool bAllowDirtyReads = false, int[] iFolderIds = null)
        {
            List<string> asParms = null;
            CDiagnostics oCDiagObj = new CDiagnostics(ref moBaton);
            ReturnCode CRet = ReturnCode.Undefined;
            CPersonalFolder oPFObj = new CPersonalFolder(ref moBaton);



            try
            {
                oCDiagObj.WrenchDiagnosis(DiagnosisTrigger.MethodStart);

                CRet = oPFObj.GetCustomPFCount(ref oDsCount, bAllowDirtyReads, iFolderIds);
            }
            catch (Exception exception)
            {
                asParms = new List<string>();
                asParms.Add(exception.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BLogicPersonalFolder, 1, asParms, 1));
            }
            finally
            {
                oCDiagObj.WrenchDiagnosis(DiagnosisTrigger.MethodEnd);
                oPFObj = null;
                oCDiagObj = null;
                asParms = null;
            }
            return CRet;
        }
        /// <summary>
        /// Same delegate-and-wrap pattern as GetCustomPFCount; the activity list and DataSet go
        /// straight to CPersonalFolder.GetCountInfo.
        /// </summary>
        public ReturnCode GetCountInfo(List<CountRequiredActivity> eActivities, ref DataSet roDsInfo)
        {
            List<string> asParms = null;
            CDiagnostics oCDiagObj = new CDiagnostics(ref moBaton);
            ReturnCode CRet = ReturnCode.Undefined;
            CPersonalFolder oPFObj = new CPersonalFolder(ref moBaton);
            try
            {
                oCDiagObj.WrenchDiagnosis(DiagnosisTrigger.MethodStart);

                CRet = oPFObj.GetCountInfo(eActivities, ref roDsInfo);
            }
            catch (Exception exception)
            {
                asParms = new List<string>();
                asParms.Add(exception.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BLogicPersonalFolder, 1, asParms, 1));
            }
            finally
            {
                oCDiagObj.WrenchDiagnosis(DiagnosisTrigger.MethodEnd);
                oPFObj = null;
                oCDiagObj = null;
                asParms = null;
            }

            return CRet;

        }
        /// <summary>
        /// Passes every argument, in order, to CPersonalFolder.GetObjectPFDtls. The optional
        /// ordering defaults to an empty string and dirty reads default to off.
        /// </summary>
        public ReturnCode GetObjectPersonalFolderDetails(int iFolderID, string sFilterCondition, int iRowCount,
            int iPageNumber, bool bGetCount, string sFieldList, List<string> sCountGroupFields,
            ref DataSet oDsExplorer, string sOrderByFields = "", bool bAllowDirtyReads = false)
        {
            List<string> asParms = null;
            CDiagnostics oCDiagObj = new CDiagnostics(ref moBaton);
            ReturnCode CRet = ReturnCode.Undefined;
            CPersonalFolder oPFObj = new CPersonalFolder(ref moBaton);


            try
            {
                oCDiagObj.WrenchDiagnosis(DiagnosisTrigger.MethodStart);
                CRet = oPFObj.GetObjectPFDtls(iFolderID, sFilterCondition, iRowCount, iPageNumber, bGetCount, sFieldList, sCountGroupFields, ref oDsExplorer, sOrderByFields, bAllowDirtyReads);
            }
            catch (Exception exception)
            {
                asParms = new List<string>();
                asParms.Add(exception.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BLogicPersonalFolder, 1, asParms, 1));
            }
            finally
            {
                oCDiagObj.WrenchDiagnosis(DiagnosisTrigger.MethodEnd);
                oPFObj = null;
                oCDiagObj = null;
                asParms = null;
            }
            return CRet;
        }


        /// <summary>
        /// Returns an empty DataSet with two tables for callers to fill before validation. There is
        /// no catch block, so an exception reaches the caller; the finally block still logs
        /// MethodEnd.
        /// </summary>
        public DataSet GetSchemaWrenchDriveCreateFolder()
        {
            CDiagnostics CDiagObj = new CDiagnostics(ref moBaton);
            DataSet oDsWrenchDriveCreateFolder = new DataSet();
            DataTable oDtTemp = null;
            try
            {
                CDiagObj.WrenchDiagnosis(DiagnosisTrigger.MethodStart);
                // AddInputDataColumn takes the table by ref and adds one typed column per call.
                // Its last argument differs between columns and is passed as given.
                CTools oCommonToolsObj = new CTools(ref moBaton);




                #region Main

                oDtTemp = new DataTable();
                oDtTemp.TableName = "INPUT_MAIN";
                oCommonToolsObj.AddInputDataColumn(ref oDtTemp, "PROCESS_ID", DBManager.DataTypes.DBInt, false);
                oCommonToolsObj.AddInputDataColumn(ref oDtTemp, "ORDER_ID", DBManager.DataTypes.DBInt, true);
                oCommonToolsObj.AddInputDataColumn(ref oDtTemp, "GENO_KEY", DBManager.DataTypes.DBInt, true);
                oCommonToolsObj.AddInputDataColumn(ref oDtTemp, "GEN_DISP_STYLE", DBManager.DataTypes.DBInt, false);

                oDsWrenchDriveCreateFolder.Tables.Add(oDtTemp);

                #endregion

                #region Logic tables

                oDtTemp = new DataTable();
                oDtTemp.TableName = "FOLDER_CREATION_LOGIC";
                oCommonToolsObj.AddInputDataColumn(ref oDtTemp, "PROCESS_ID", DBManager.DataTypes.DBInt, false);
                oCommonToolsObj.AddInputDataColumn(ref oDtTemp, "PATH_NODE_TYPE", DBManager.DataTypes.DBInt, false);
                oCommonToolsObj.AddInputDataColumn(ref oDtTemp, "PATH_NODE_FIELD_NAME", DBManager.DataTypes.DBString, false);
                oCommonToolsObj.AddInputDataColumn(ref oDtTemp, "CUSTOM_CHAR_VALUE", DBManager.DataTypes.DBString, true);
                oDsWrenchDriveCreateFolder.Tables.Add(oDtTemp);


                #endregion

                // Setting PrimaryKey makes PROCESS_ID unique and non-null in INPUT_MAIN, so adding
                // a second row with the same PROCESS_ID throws. FOLDER_CREATION_LOGIC gets no key
                // here.
                oDsWrenchDriveCreateFolder.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[]
                {
                    oDsWrenchDriveCreateFolder.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]
                };

            }
            finally
            {
                CDiagObj.WrenchDiagnosis(DiagnosisTrigger.MethodEnd);
                CDiagObj = null;
                oDtTemp = null;
            }
            return oDsWrenchDriveCreateFolder;
        }
        /// <summary>
        /// Checks only the shape of the input, not database contents. Messages are gathered in a
        /// local list and moved to moBaton in finally, so they are reported even after an
        /// exception.
        /// </summary>
        private ReturnCode ValidateDataWrenchDriveCreateFolder(DataSet oDsInput)
        {
            CDiagnostics oCDiagObj = new CDiagnostics(ref moBaton);
            ReturnCode CRet = ReturnCode.Undefined;
            List<CMessage> oMessages = null;
            List<string> parms = null;
            string sTableName = string.Empty;
            string sColsCommaSep = string.Empty;
            string sPK = string.Empty;
            bool bMainValid = default(bool);
            bool bLogicTablesValid = default(bool);

            try
            {
                oCDiagObj.WrenchDiagnosis(DiagnosisTrigger.MethodStart);

                // This method validates the client/user passed data in any case.
                // 1. Incoming data is validated against the mandatory columns, rows or data.
                // 2. Incoming data is validated against the base data schema.
                if (oDsInput != null)
                {
                    oMessages = new List<CMessage>();

                    // Adds message 36 but does not stop. Only the two ValidateInputDataTable
                    // results decide CRet, so this message alone does not turn the result into a
                    // failure.
                    if (oDsInput.Tables.Count < 2)
                    {
                        oMessages.Add(CMsgManager.GetMessage(Modules.BLogicPersonalFolder, 36));
                    }

                    CTools oCommonToolsObj = new CTools(ref moBaton);
                    // Tables are looked up by name, with messages under Modules.Enumerator. The
                    // key checked for INPUT_MAIN is PROCESS_ID with GENO_KEY, which is not the
                    // single-column key the schema method sets.
                    sTableName = "INPUT_MAIN";
                    sColsCommaSep = "PROCESS_ID,ORDER_ID,GENO_KEY";
                    sPK = "PROCESS_ID,GENO_KEY";

                    // The two tables are validated in separate statements, so both always run and
                    // their messages accumulate in one list.
                    bMainValid = oCommonToolsObj.ValidateInputDataTable(Modules.Enumerator, ref oMessages, ref oDsInput, sTableName, sColsCommaSep, sPK);

                    sTableName = "FOLDER_CREATION_LOGIC";
                    sColsCommaSep = "PROCESS_ID,PATH_NODE_TYPE,PATH_NODE_FIELD_NAME";
                    sPK = "PROCESS_ID,PATH_NODE_TYPE,PATH_NODE_FIELD_NAME";
                    bLogicTablesValid = oCommonToolsObj.ValidateInputDataTable(Modules.Enumerator, ref oMessages, ref oDsInput, sTableName, sColsCommaSep, sPK);

                    // Success needs both tables to pass. Otherwise CRet stays Undefined.
                    if (bMainValid && bLogicTablesValid)
                    {
                        CRet = ReturnCode.Success;
                    }
                }
                else
                {
                    // A null DataSet reports Enumerator message 2 straight to moBaton, since no
                    // local list exists yet.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Enumerator, 2));
                }
            }
            catch (Exception exc)
            {
                parms = new List<string>();
                parms.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BLogicPersonalFolder, 1, parms, 1));
            }
            finally
            {
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                oCDiagObj.WrenchDiagnosis(DiagnosisTrigger.MethodEnd);
                oCDiagObj = null;
                sTableName = string.Empty;
                sColsCommaSep = string.Empty;
                sPK = string.Empty;
                oMessages = null;
                parms = null;
            }

            return CRet;
        }

     

        /// <summary>
        /// Order matters: an empty-input check, then structural validation, then database lookups.
        /// This way the lookups only read rows that passed validation. Only the first INPUT_MAIN
        /// row is examined.
        /// </summary>
        private ReturnCode ValidateWrenchDriveCreateFolder(DataSet oDsInput)
        {
            CDiagnostics oCDiagObj = new CDiagnostics(ref moBaton);
            CDBManager oCDbMngObj = null;
            ReturnCode CRet = ReturnCode.Undefined;
            DataSet oDsTemp = new DataSet();
            List<string> parms = null;
            bool bValid = true;
            int iOrderID = -1;
            int iGenoKey = -1;

            try
            {
                oCDiagObj.WrenchDiagnosis(DiagnosisTrigger.MethodStart);

                // The row check uses the first table by position, while later reads use INPUT_MAIN
                // by name. Both refer to the same table only when INPUT_MAIN is first.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BLogicPersonalFolder, 2));
                    CRet = ReturnCode.Undefined;
                    return CRet;
                }

                // Validations as per Business policy (only relationships and dependencies need to be validated) 
                if (ValidateDataWrenchDriveCreateFolder(oDsInput) != ReturnCode.Success)
                {
                    CRet = ReturnCode.Undefined;
                    return CRet;
                }
                

                // When parsing fails, TryParse sets the value to 0. A DBNull ORDER_ID, which gives
                // "", becomes 0 and skips the order check below. A GENO_KEY that does not parse is
                // looked up as 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderID);

                oCDbMngObj = new CDBManager(ref moBaton);
                oDsTemp = new DataSet();
                // MakeParm builds the filter into a fresh DataSet for each query, so earlier
                // parameters do not carry over into the next lookup.
                CSQLManager.MakeParm(ref oDsTemp, "GENO_KEY", DBManager.DataTypes.DBInt, iGenoKey.ToString(), DBManager.DBOperators.Equal);
                // A count of zero means no GENEALOGY row has that key. bValid is cleared rather
                // than returning early, so an order problem is also reported.
                if (oCDbMngObj.GetRowCount("GENEALOGY", "GENO_KEY", oDsTemp) == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BLogicPersonalFolder, 275)); // GENO_KEY not exists in Genealogy
                    bValid = false;
                }

                // The ORDER_ID lookup runs only for positive values. For example, 0 or -1 passes
                // without a database check.
                if (iOrderID > 0)
                {
                    oDsTemp = new DataSet();
                    CSQLManager.MakeParm(ref oDsTemp, "ORDER_ID", DBManager.DataTypes.DBInt, iOrderID.ToString(), DBManager.DBOperators.Equal);
                    if (oCDbMngObj.GetRowCount("ORDER_MASTER", "ORDER_ID", oDsTemp) == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BLogicPersonalFolder, 288)); // ORDER_ID not exists in ORDER_MASTER
                        bValid = false;
                    }
                }
              
                // CRet becomes Success only if neither lookup found a missing row.
                if (bValid)
                {
                    CRet = ReturnCode.Success;
                }
            }
            catch (Exception exc)
            {
                parms = new List<string>();
                parms.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BLogicPersonalFolder, 1, parms, 1));
            }
            finally
            {
                oCDiagObj.WrenchDiagnosis(DiagnosisTrigger.MethodEnd);
                oCDiagObj = null;
                oCDbMngObj = null;
                oDsTemp = null;
                parms = null;
            }

            return CRet;
        }
    }

}
