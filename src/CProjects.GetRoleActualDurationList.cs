#region NameSpaces...
//function : Project Management

#region references...
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;
using PelvaNix;
using static Wrench_Shared.CEnumerator;
using Microsoft.CSharp.RuntimeBinder;

#endregion

#region namespace pelvanix
namespace PelvaNix
{
    public partial class CProjects
    {
          /// <summary>
          /// Runs the filtered role actual-duration list query and hands back its DataSet through
          /// the ref parameter. Returns Successful when the query returns without throwing. Any
          /// exception, including the one Length raises on a null filter, is logged as message 1
          /// with its text and yields WrenchFunctionFailure. When that happens after the DataSet is
          /// reset, the caller is left with an empty DataSet.
          /// </summary>
          public CEnumerator.ReturnCode GetRoleActualDurationList(string sFilterCondition, ref DataSet oDsRoleActualDurationList)
          {
            CDiagnostics oDiagnosticsTracer = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.WrenchFunctionFailure;
            List<string> lstrExMessage = null;
            List<string> lstrParameters = null;
            string strSql = string.Empty;
            try
            {
                oDiagnosticsTracer.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterMethod);
                oDBManager = new CDBManager(ref moBaton);
                // Create DataSet
                oDsRoleActualDurationList = new DataSet();
                lstrParameters = new List<string>();

                // Each single quote in the filter is replaced with the marker
                // *_ZENDAVO_SINGLE_QUOTES_* before the filter goes into the template, so NAME =
                // 'X' becomes NAME = *_ZENDAVO_SINGLE_QUOTES_*X*_ZENDAVO_SINGLE_QUOTES_*. An empty
                // filter still supplies one empty parameter, so the template slot is always
                // filled.
                if (sFilterCondition.Length > 0)
                {
                    lstrParameters.Add(sFilterCondition.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                }
                else
                {
                    lstrParameters.Add(string.Empty);
                }
                strSql = CSQLManager.GetSQL(Modules.BL_Projects, 227, lstrParameters);
                oDsRoleActualDurationList = oDBManager.GetData(strSql, false);

                nReturnCode = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception ex)
            {
                lstrExMessage = new List<string>();
                lstrExMessage.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.BL_Projects, 1, lstrExMessage));
            }
            finally
            {
                oDiagnosticsTracer.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitMethod);
                oDiagnosticsTracer = null;
                lstrExMessage = null;
                lstrParameters = null;
                oDBManager = null;
            }
            return nReturnCode;
        }

        /// <summary>
        /// Fetches the details for one order-group actual id through query 228. An id below 1 adds
        /// message 2 and returns WrenchFunctionFailure without assigning the ref DataSet, and the
        /// finally block still logs the exit trace on that early return. Otherwise the ref
        /// parameter receives the GetData result and the method returns Successful. Exceptions are
        /// logged as message 1.
        /// </summary>
        public CEnumerator.ReturnCode GetRoleActualDurationDetails(int iOrderGroupActualId, ref DataSet oDsRoleActualDurationDetails)
        {
            CDiagnostics oDiagnosticsTracer = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.WrenchFunctionFailure;
            List<string> lstrExMessage = null;
            List<string> lstrParameters = null;
            string strSql = string.Empty;
            try
            {
                oDiagnosticsTracer.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterMethod);
                if (iOrderGroupActualId < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.BL_Projects, 2));
                    return nReturnCode;
                }

                oDBManager = new CDBManager(ref moBaton);
                oDsRoleActualDurationDetails = new DataSet();
                lstrParameters = new List<string>();
                lstrParameters.Add(iOrderGroupActualId.ToString());
                strSql = CSQLManager.GetSQL(Modules.BL_Projects, 228, lstrParameters);

                oDsRoleActualDurationDetails = oDBManager.GetData(strSql, false);

                nReturnCode = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception ex)
            {
                lstrExMessage = new List<string>();
                lstrExMessage.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.BL_Projects, 1, lstrExMessage));
            }
            finally
            {
                oDiagnosticsTracer.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitMethod);
                oDiagnosticsTracer = null;
                lstrExMessage = null;
                lstrParameters = null;
                oDBManager = null;
            }
            return nReturnCode;
        }

        /// <summary>
        /// Describes the accepted ageing-day input as four tables: INPUT_MAIN with the process and
        /// order ids, plus add, update and remove tables keyed by PROCESS_ID and GENO_KEY. The add
        /// and update tables also carry low, medium and high ageing-day values. PROCESS_ID is
        /// declared without required-field validation in every table. There is no catch, so errors
        /// propagate after the exit trace.
        /// </summary>
        public DataSet GetSchemaManageAgeingDays()
        {
            CDiagnostics oDiagnosticsTracer = new CDiagnostics(ref moBaton);
            DataSet odsSchema = null;
            DataTable odtTable = null;
            try
            {
                oDiagnosticsTracer.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterMethod);

                CTools oDBTools = new CTools(ref moBaton);

                odsSchema = new DataSet();
                //INPUT_MAIN #####################################################
                odtTable = new DataTable();
                odtTable.TableName = "INPUT_MAIN";

                oDBTools.AddInputDataColumn(ref odtTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.String, bDoRequiredFieldValidation: false);
                oDBTools.AddInputDataColumn(ref odtTable, "ORDER_ID", CEnumerator.DBManager.DataTypes.String, bDoRequiredFieldValidation: false);

                odsSchema.Tables.Add(odtTable);

                //ADD_GENO_AGEING_DAYS ########################################################
                odtTable = null;
                odtTable = new DataTable();
                odtTable.TableName = "ADD_GENO_AGEING_DAYS";

                oDBTools.AddInputDataColumn(ref odtTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.String, bDoRequiredFieldValidation: false);
                // GENO_KEY is Integer here and in the update table, matching the Field<int> reads
                // in ValidateManageAgeingDays. The remove table declares it as String.
                oDBTools.AddInputDataColumn(ref odtTable, "GENO_KEY", CEnumerator.DBManager.DataTypes.Integer);
                oDBTools.AddInputDataColumn(ref odtTable, "AGEING_DAYS_LOW", CEnumerator.DBManager.DataTypes.String);
                oDBTools.AddInputDataColumn(ref odtTable, "AGEING_DAYS_MEDIUM", CEnumerator.DBManager.DataTypes.String);
                oDBTools.AddInputDataColumn(ref odtTable, "AGEING_DAYS_HIGH", CEnumerator.DBManager.DataTypes.String);

                odsSchema.Tables.Add(odtTable);

                //UPDATE_GENO_AGEING_DAYS ########################################################
                odtTable = null;
                odtTable = new DataTable();
                odtTable.TableName = "UPDATE_GENO_AGEING_DAYS";

                oDBTools.AddInputDataColumn(ref odtTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.String, bDoRequiredFieldValidation: false);
                oDBTools.AddInputDataColumn(ref odtTable, "GENO_KEY", CEnumerator.DBManager.DataTypes.Integer);
                oDBTools.AddInputDataColumn(ref odtTable, "AGEING_DAYS_LOW", CEnumerator.DBManager.DataTypes.Integer);
                oDBTools.AddInputDataColumn(ref odtTable, "AGEING_DAYS_MEDIUM", CEnumerator.DBManager.DataTypes.Integer);
                oDBTools.AddInputDataColumn(ref odtTable, "AGEING_DAYS_HIGH", CEnumerator.DBManager.DataTypes.Integer);

                odsSchema.Tables.Add(odtTable);

                //REMOVE_GENO_AGEING_DAYS ########################################################
                odtTable = null;
                odtTable = new DataTable();
                odtTable.TableName = "REMOVE_GENO_AGEING_DAYS";

                oDBTools.AddInputDataColumn(ref odtTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.String, bDoRequiredFieldValidation: false);
                oDBTools.AddInputDataColumn(ref odtTable, "GENO_KEY", CEnumerator.DBManager.DataTypes.String);

                odsSchema.Tables.Add(odtTable);

                // Only INPUT_MAIN gets a DataTable primary key, on PROCESS_ID alone, so it holds
                // one row per process id. The other three tables have no DataTable key.
                odsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { odsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiagnosticsTracer.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitMethod);
                oDiagnosticsTracer = null;
                odtTable = null;
            }
            return odsSchema;
        }

        /// <summary>
        /// Structural check for the ageing-days input. Returns Successful only when INPUT_MAIN
        /// passes and each of the add, update and remove tables is either absent or passes; unlike
        /// the role-cost validator, a missing table here counts as valid and is not checked. A null
        /// DataSet yields message 2 and an empty one yields Procurement message 36, and both return
        /// WrenchFunctionFailure. Per-table messages are collected in oMessageCollection and copied
        /// to moBaton in finally, even when a later step throws.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataManageAgeingDays(DataSet oDsInput)
        {
            CDiagnostics oDiagnosticsTracer = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.WrenchFunctionFailure;
            string strSchemaTableName = string.Empty;
            string strSchemaColumnsName = string.Empty;
            string strPrimaryColumnsName = string.Empty;

            List<CMessage> oMessageCollection = null;
            List<string> strExMessage = null;

            bool bValidINPUT_MAIN = false;
            bool bValidADD = false;
            bool bValidUPDATE = false;
            bool bValidREMOVE = false;

            try
            {
                oDiagnosticsTracer.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterMethod);

                if (oDsInput != null)
                {
                    oMessageCollection = new List<CMessage>();

                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Procurement, 36));
                        return nReturnCode;
                    }

                    oTools = new CTools(ref moBaton);

                    strSchemaTableName = "INPUT_MAIN";
                    strSchemaColumnsName = "PROCESS_ID,ORDER_ID";
                    strPrimaryColumnsName = "PROCESS_ID,ORDER_ID";
                    bValidINPUT_MAIN = oTools.ValidateInputDataTable(Modules.BL_Projects, ref oMessageCollection, ref oDsInput, strSchemaTableName, strSchemaColumnsName, strPrimaryColumnsName);

                    if (oDsInput.Tables.Contains("ADD_GENO_AGEING_DAYS"))
                    {
                        strSchemaTableName = "ADD_GENO_AGEING_DAYS";
                        strSchemaColumnsName = "PROCESS_ID,GENO_KEY,AGEING_DAYS_LOW,AGEING_DAYS_MEDIUM,AGEING_DAYS_HIGH";
                        // Key columns are passed only when the table has rows. An empty table
                        // still goes to ValidateInputDataTable, with an empty key list. The update
                        // and remove tables below follow the same rule.
                        if (oDsInput.Tables["ADD_GENO_AGEING_DAYS"].Rows.Count > 0)
                        {
                            strPrimaryColumnsName = "PROCESS_ID,GENO_KEY";
                        }
                        else
                        {
                            strPrimaryColumnsName = string.Empty;
                        }
                        bValidADD = oTools.ValidateInputDataTable(Modules.BL_Projects, ref oMessageCollection, ref oDsInput, strSchemaTableName, strSchemaColumnsName, strPrimaryColumnsName);
                    }
                    else
                    {
                        // A missing add table counts as valid, so a request may carry any mix of
                        // add, update and remove tables.
                        bValidADD = true;
                    }

                    if (oDsInput.Tables.Contains("UPDATE_GENO_AGEING_DAYS"))
                    {
                        strSchemaTableName = "UPDATE_GENO_AGEING_DAYS";
                        strSchemaColumnsName = "PROCESS_ID,GENO_KEY,AGEING_DAYS_LOW,AGEING_DAYS_MEDIUM,AGEING_DAYS_HIGH";
                        if (oDsInput.Tables["UPDATE_GENO_AGEING_DAYS"].Rows.Count > 0)
                        {
                            strPrimaryColumnsName = "PROCESS_ID,GENO_KEY";
                        }
                        else
                        {
                            strPrimaryColumnsName = string.Empty;
                        }
                        bValidUPDATE = oTools.ValidateInputDataTable(Modules.BL_Projects, ref oMessageCollection, ref oDsInput, strSchemaTableName, strSchemaColumnsName, strPrimaryColumnsName);
                    }
                    else
                    {
                        bValidUPDATE = true;
                    }

                    if (oDsInput.Tables.Contains("REMOVE_GENO_AGEING_DAYS"))
                    {
                        strSchemaTableName = "REMOVE_GENO_AGEING_DAYS";
                        strSchemaColumnsName = "PROCESS_ID,GENO_KEY";
                        if (oDsInput.Tables["REMOVE_GENO_AGEING_DAYS"].Rows.Count > 0)
                        {
                            strPrimaryColumnsName = "PROCESS_ID,GENO_KEY";
                        }
                        else
                        {
                            strPrimaryColumnsName = string.Empty;
                        }
                        bValidREMOVE = oTools.ValidateInputDataTable(Modules.BL_Projects, ref oMessageCollection, ref oDsInput, strSchemaTableName, strSchemaColumnsName, strPrimaryColumnsName);
                    }
                    else
                    {
                        bValidREMOVE = true;
                    }

                    if (bValidINPUT_MAIN && bValidADD && bValidUPDATE && bValidREMOVE)
                    {
                        nReturnCode = CEnumerator.ReturnCode.Successful;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BL_Projects, 2));
                }
            }
            catch (Exception ex)
            {
                strExMessage = new List<string>();
                strExMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BL_Projects, 1, strExMessage));
            }
            finally
            {
                if (oMessageCollection != null && oMessageCollection.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessageCollection);
                }

                oDiagnosticsTracer.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitMethod);
                oDiagnosticsTracer = null;
                oTools = null;
                oMessageCollection = null;
                strSchemaColumnsName = null;
                strExMessage = null;
            }
            return nReturnCode;
        }

        /// <summary>
        /// Full check for an ageing-days change against one order. It reads the order id from the
        /// first INPUT_MAIN row and runs ValidateDataManageAgeingDays. Then, for a non-empty add or
        /// update table, it runs two batched queries and compares their counts with the submitted
        /// keys. The count and duplicate checks do not stop at the first failure, so each problem
        /// found adds its own message before WrenchFunctionFailure is returned.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageAgeingDays(DataSet oDsInput)
        {
            CDiagnostics oDiagnosticsTracer = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.WrenchFunctionFailure;

            DataSet dsProjects = null;

            List<string> lstrExMessage = null;
            List<string> lstrParameters = null;
            List<string> lstrSqlCollection = null;

            string strProjectIdCollection = string.Empty;
            string strGenoKeys = string.Empty;
            // Holds the ORDER_ID of the first INPUT_MAIN row, parsed as int. Later INPUT_MAIN rows
            // are not read here.
            int iProjectID = -1;
            int iValue = -1;

            // Any failed count or duplicate check clears this flag. It starts true, so a request
            // with neither an add nor an update table succeeds once the structural validation
            // passes.
            bool bExist = true;

            try
            {
                oDiagnosticsTracer.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterMethod);

                // Each of these cases throws with message 2: a null or empty DataSet, a missing or
                // empty INPUT_MAIN, or an ORDER_ID that does not parse as int. The catch below
                // logs that text inside message 1 and returns WrenchFunctionFailure.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iProjectID))
                {
                    throw new Exception(CMsgManager.GetMessage(Modules.BL_Projects, 2));
                }

                // ValidateDataManageAgeingDays returns only Successful or WrenchFunctionFailure,
                // so any structural failure stops here. Its messages are already on moBaton by
                // this point.
                if (ValidateDataManageAgeingDays(oDsInput) == CEnumerator.ReturnCode.WrenchFunctionFailure)
                {
                    return nReturnCode;
                }

                oDBManager = new CDBManager(ref moBaton);

                if (oDsInput.Tables.Contains("ADD_GENO_AGEING_DAYS") && oDsInput.Tables["ADD_GENO_AGEING_DAYS"].Rows.Count > 0)
                {
                    // Collects the distinct GENO_KEY values as text, and a null key becomes an
                    // empty string through interpolation. Example: keys 5, 7, 5 give {"5","7"} and
                    // the parameter 5,7.
                    string[] arrGenoKey = oDsInput.Tables["ADD_GENO_AGEING_DAYS"].AsEnumerable().Select(row => $"{ row.Field<int?>("GENO_KEY") }").Distinct().ToArray();
                    strProjectIdCollection = string.Join(",", arrGenoKey);
                    lstrParameters = new List<string>();
                    lstrParameters.Add(strProjectIdCollection);

                    lstrSqlCollection = new List<string>();
                    lstrSqlCollection.Add(CSQLManager.GetSQL(Modules.CodeTalker_ReferenceRepository, 102, lstrParameters));

                    // Builds one condition per distinct non-negative key, tied to this order, and
                    // joins them with OR, relying on the parentheses to separate the terms.
                    // Example: keys 5 and 7 with order 12 give (GENO_KEY = 5 AND ORDER_ID =
                    // 12)OR(GENO_KEY = 7 AND ORDER_ID = 12). Null keys drop out because the lifted
                    // comparison is false for null.
                    string[] arrGenoKeys = oDsInput.Tables["ADD_GENO_AGEING_DAYS"].AsEnumerable().Where(row => row.Field<int?>("GENO_KEY") >= 0).Select(row => $"(GENO_KEY = {row.Field<int>("GENO_KEY")} AND ORDER_ID = {iProjectID})").Distinct().ToArray();
                    strGenoKeys = string.Join("OR", arrGenoKeys);
                    lstrParameters = new List<string>();
                    lstrParameters.Add(strGenoKeys);

                    //235 - get exist geno data                    
                    lstrSqlCollection.Add(CSQLManager.GetSQL(Modules.BL_Projects, 235, lstrParameters));

                    dsProjects = new DataSet();
                    // Both statements go to one GetData call. The checks below read table 0 as the
                    // result of the first statement and table 1 as the second. The add path needs
                    // both tables and at least one row in table 0; otherwise Procurement message
                    // 26 is logged and the method returns failure at once.
                    dsProjects = oDBManager.GetData(lstrSqlCollection, false);

                    if (dsProjects == null || dsProjects.Tables.Count < 2 || dsProjects.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.Procurement, 26));
                        return nReturnCode;
                    }

                    // Finds duplicate keys by comparing the distinct count with the row count. The
                    // counts are compared as strings, which gives the same result as comparing the
                    // integers. Example: keys 5, 5, 7 give 2 against 3 rows, so message 45 is
                    // logged.
                    if (!oDsInput.Tables["ADD_GENO_AGEING_DAYS"].AsEnumerable().Select(row => row.Field<int>("GENO_KEY")).Distinct().ToArray().Length.ToString().Equals(oDsInput.Tables["ADD_GENO_AGEING_DAYS"].Rows.Count.ToString()))
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.CodeTalker_ReferenceRepository, 45));
                        bExist = false;
                    }

                    if (dsProjects.Tables.Count > 0 && dsProjects.Tables[0].Rows.Count > 0)
                    {
                        // The first query's COUNT must equal the number of distinct submitted
                        // keys. With keys 5 and 7, any COUNT other than 2 logs message 44. A
                        // non-numeric COUNT makes TryParse set iValue to 0.
                        int.TryParse(dsProjects.Tables[0].Rows[0]["COUNT"].ToString(), out iValue);
                        if (iValue != arrGenoKey.Length)
                        {
                            lstrExMessage = new List<string>();
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.CodeTalker_ReferenceRepository, 44));
                            bExist = false;
                        }
                    }

                    if (dsProjects.Tables.Count > 1 && dsProjects.Tables[1].Rows.Count > 0)
                    {
                        // For adds, any nonzero COUNT from the second query, which is built from
                        // the keys paired with this order, logs BL_Projects message 182.
                        int.TryParse(dsProjects.Tables[1].Rows[0]["COUNT"].ToString(), out iValue);
                        if (iValue > 0)
                        {
                            lstrExMessage = new List<string>();
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.BL_Projects, 182));
                            bExist = false;
                        }
                    }
                }

                // The update path repeats the add path with three differences. The key list sent
                // to the first query is not de-duplicated. Only table 0 is required in the result.
                // The second query's COUNT must equal the key count rather than be zero.
                if (oDsInput.Tables.Contains("UPDATE_GENO_AGEING_DAYS") && oDsInput.Tables["UPDATE_GENO_AGEING_DAYS"].Rows.Count > 0)
                {
                    // There is no Distinct here, so duplicates stay in arrGenoKey and raise the
                    // expected count. Example: keys 5, 5, 7 give three entries and the parameter
                    // 5,5,7, and the duplicate check below logs message 45 for the same input.
                    string[] arrGenoKey = oDsInput.Tables["UPDATE_GENO_AGEING_DAYS"].AsEnumerable().Select(row => $"{ row.Field<int>("GENO_KEY") }").ToArray();
                    strProjectIdCollection = string.Join(",", arrGenoKey);
                    lstrParameters = new List<string>();
                    lstrParameters.Add(strProjectIdCollection);

                    lstrSqlCollection = new List<string>();
                    lstrSqlCollection.Add(CSQLManager.GetSQL(Modules.CodeTalker_ReferenceRepository, 102, lstrParameters));

                    string[] arrGenoKeys = oDsInput.Tables["UPDATE_GENO_AGEING_DAYS"].AsEnumerable().Where(row => row.Field<int?>("GENO_KEY") >= 0).Select(row => $"(GENO_KEY = {row.Field<int>("GENO_KEY")} AND ORDER_ID = {iProjectID})").Distinct().ToArray();
                    strGenoKeys = string.Join("OR", arrGenoKeys);
                    lstrParameters = new List<string>();
                    lstrParameters.Add(strGenoKeys);

                    //235 - get exist geno data                    
                    lstrSqlCollection.Add(CSQLManager.GetSQL(Modules.BL_Projects, 235, lstrParameters));

                    dsProjects = new DataSet();
                    dsProjects = oDBManager.GetData(lstrSqlCollection, false);

                    if (dsProjects == null || dsProjects.Tables.Count < 1 || dsProjects.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.Procurement, 26));
                        return nReturnCode;
                    }

                    if (!oDsInput.Tables["UPDATE_GENO_AGEING_DAYS"].AsEnumerable().Select(row => row.Field<int>("GENO_KEY")).Distinct().ToArray().Length.ToString().Equals(oDsInput.Tables["UPDATE_GENO_AGEING_DAYS"].Rows.Count.ToString()))
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.CodeTalker_ReferenceRepository, 45));
                        bExist = false;
                    }

                    if (dsProjects.Tables.Count > 0 && dsProjects.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(dsProjects.Tables[0].Rows[0]["COUNT"].ToString(), out iValue);
                        if (iValue != arrGenoKey.Length)
                        {
                            lstrExMessage = new List<string>();
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.CodeTalker_ReferenceRepository, 44));
                            bExist = false;
                        }
                    }

                    if (dsProjects.Tables.Count > 1 && dsProjects.Tables[1].Rows.Count > 0)
                    {
                        int.TryParse(dsProjects.Tables[1].Rows[0]["COUNT"].ToString(), out iValue);
                        // The second query's COUNT must equal arrGenoKey.Length, where the add
                        // path instead requires zero. Otherwise message 188 is logged.
                        if (iValue != arrGenoKey.Length)
                        {
                            lstrExMessage = new List<string>();
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.BL_Projects, 188));
                            bExist = false;
                        }
                    }
                }

                if (bExist)
                {
                    nReturnCode = CEnumerator.ReturnCode.Successful;
                }
            }
            catch (Exception ex)
            {
                lstrExMessage = new List<string>();
                lstrExMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BL_Projects, 1, lstrExMessage));
            }
            finally
            {
                // Messages in this method go straight onto moBaton, so unlike
                // ValidateDataManageAgeingDays nothing needs copying here.
                oDiagnosticsTracer.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitMethod);
                oDiagnosticsTracer = null;
                oDBManager = null;
                lstrExMessage = null;
                lstrParameters = null;
                lstrSqlCollection = null;
            }
            return nReturnCode;
        }
    }
}
#endregion

#endregion
