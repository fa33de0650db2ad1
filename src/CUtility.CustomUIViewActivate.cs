/*
 * Activates custom UI views for the genealogy entry named by GENO_KEY, and offers input templates
 * and column checks for the same data shape. A caller can get an empty input dataset from
 * GetSchemaCustomUIViewActivate, fill INPUT_MAIN and INPUT_VIEW_DTL, and pass it to
 * CustomUIViewActivate. That method calls ValidateCustomUIViewActivate, which calls
 * ValidateDataCustomUIViewActivate for column checks and then runs database checks, writing
 * failure rows into a PROCESS_DETAILS table inside the input dataset. Only after every check
 * passes is one SQL statement per view row run. The validation and action methods report through
 * the shared moBaton.Messages list and turn exceptions into message 1, while the schema builders
 * have no catch block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CUtility
    {
        /// <summary>
        /// Get all the needed input parameters in a data set
        /// </summary>
        /// <returns>Input parameters for this feature</returns>
        public DataSet GetSchemaCustomUIViewActivate()
        {
            // Builds an empty input template for the activate call. INPUT_MAIN holds a GENO_KEY
            // per PROCESS_ID, and INPUT_VIEW_DTL lists the views to activate. The primary key on
            // INPUT_MAIN.PROCESS_ID makes the DataTable reject a second row with the same
            // PROCESS_ID. With no catch block, an exception from the column helpers reaches the
            // caller, but the finally block still logs the end diagnosis.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDSTemp = null;
            DataTable oDT = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfClass);

                CTools oTools = new CTools(ref moBaton);

                oDT = new DataTable();
                oDSTemp = new DataSet();

                oDT.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDT, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false);
                oTools.AddInputDataColumn(ref oDT, "GENO_KEY", CEnumerator.DBManager.DataTypes.Integer, false);
                oDSTemp.Tables.Add(oDT);

                // oDT is reused for the second table. The first table stays in oDSTemp.Tables, so
                // reassigning the variable does not detach it.
                oDT = new DataTable();
                oDT.TableName = "INPUT_VIEW_DTL";
                oTools.AddInputDataColumn(ref oDT, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false);
                oTools.AddInputDataColumn(ref oDT, "CUST_UI_VIEW_ID", CEnumerator.DBManager.DataTypes.Integer, false);
                oDSTemp.Tables.Add(oDT);

                // Link columns.
                oDSTemp.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDSTemp.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfClass);
                oDiag = null;
                oDT = null;
            }
            return oDSTemp;
        }

        /// <summary>
        /// Function to validate the data being passed in the dataset
        /// </summary>
        /// <param name="oDsInput">Input data set containing the parameters</param>
        /// <returns>Success or failure</returns>
        private CEnumerator.ReturnCode ValidateDataCustomUIViewActivate(DataSet oDsInput)
        {
            // Checks the column-level content of both input tables through
            // CTools.ValidateInputDataTable, and returns SUCCESS only when both pass. Helper
            // messages collect in lstMessages and are copied to moBaton.Messages in the finally
            // block, so they reach the caller on every exit path.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iMethodReturn = CEnumerator.ReturnCode.FAIL;
            string sTableName = String.Empty;
            string sTableKeyColumns = String.Empty;
            string sColumnsToRemove = String.Empty;
            List<CMessage> lstMessages = null;
            List<string> oMsgParams = null;
            bool bValidFlag1 = false;
            bool bValidFlag2 = false;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfClass);

                if (oDsInput != null)
                {
                    lstMessages = new List<CMessage>();
                    // A non-null dataset with no tables fails here with message 36. The early
                    // return still runs the finally block, which adds nothing because lstMessages
                    // is still empty.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 36)); // Input data missing.
                        return iMethodReturn;
                    }
                    else
                    {
                        // Validate all the input tables.
                        CTools oTools = new CTools(ref moBaton);

                        // Validate INPUT_MAIN table data.
                        sTableName = "INPUT_MAIN";
                        // The same column list is passed both as the columns to remove and as the
                        // key columns.
                        sColumnsToRemove = "PROCESS_ID,GENO_KEY";
                        sTableKeyColumns = "PROCESS_ID,GENO_KEY";
                        bValidFlag1 = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZ_LOGIC, ref lstMessages, ref oDsInput, sTableName, sColumnsToRemove, sTableKeyColumns);

                        // Validate INPUT_VIEW_DTL table data.
                        sTableName = "INPUT_VIEW_DTL";
                        sColumnsToRemove = "PROCESS_ID,CUST_UI_VIEW_ID";
                        sTableKeyColumns = "PROCESS_ID,CUST_UI_VIEW_ID";
                        // INPUT_VIEW_DTL is checked even when INPUT_MAIN has already failed, so
                        // one call reports the problems in both tables.
                        bValidFlag2 = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZ_LOGIC, ref lstMessages, ref oDsInput, sTableName, sColumnsToRemove, sTableKeyColumns);

                        if (bValidFlag1 && bValidFlag2)
                            iMethodReturn = CEnumerator.ReturnCode.SUCCESS;
                    }
                }
                else
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 2)); // Input data missing
                #region commented points
                // A catch all for exceptions
            }
            catch (Exception ex)
            {
                // Add the excepetion to the message object
                oMsgParams = new List<string>();
                oMsgParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 1, oMsgParams));
                #endregion commented points
            }
            finally
            {
                // Done in finally rather than in the try block, so helper messages are kept after
                // the early return and after an exception.
                if (lstMessages != null && lstMessages.Count > 0)
                    moBaton.Messages.AddRange(lstMessages);

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfClass);

                oMsgParams = null;
                lstMessages = null;
                oDiag = null;
            }

            return iMethodReturn;
        }

        /// <summary>
        /// Function to Validate all the business rules related to this feature.
        /// </summary>
        /// <param name="oDsInput">Input data set containing the parameters</param>
        /// <returns>Success or failure</returns>
        private CEnumerator.ReturnCode ValidateCustomUIViewActivate(DataSet oDsInput)
        {
            // Runs the business checks after the column checks. The genealogy for GENO_KEY must
            // exist, the view query must return as many rows as INPUT_VIEW_DTL has, and each view
            // must pass CheckViewLinkAffectivity. A failure after the genealogy lookup does not
            // stop the checks. It is recorded as a process detail row, and those rows are merged
            // into oDsInput, so the caller sees every failing view.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iMethodReturn = CEnumerator.ReturnCode.FAIL;
            CDBManager oDbManager = null;
            CTools oTools = null;
            List<string> oMsgParams = null;
            bool bValidFlag = true;
            int iCustUIViewId = -1;
            DataTable oProcessDet = null;

            int iGenoKey = -1;
            DataSet oDsTemp = null;

            string sGenealogyString = string.Empty;
            List<string> asTemp = null;
            List<string> osSQLType = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfClass);

                oDbManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                // Requires at least two tables and at least one INPUT_MAIN row, because row 0 of
                // INPUT_MAIN is read below.
                if (oDsInput == null || oDsInput.Tables.Count < 2 ||
                   oDsInput.Tables.Contains("INPUT_MAIN") == false || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 2)); // Input data missing

                }
                else if (ValidateDataCustomUIViewActivate(oDsInput) == CEnumerator.ReturnCode.SUCCESS)
                {
                    oDbManager = new CDBManager(ref moBaton);
                    oProcessDet = new DataTable();

                    // Only row 0 supplies GENO_KEY, and further INPUT_MAIN rows are ignored. If
                    // parsing fails, TryParse sets iGenoKey to 0 rather than keeping -1, and the
                    // lookup then runs for key 0.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);
                    oDsTemp = new DataSet();
                    CSQLManager.MakeParm(ref oDsTemp, "GENO_KEY", CEnumerator.DBManager.DataTypes.Integer, iGenoKey.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // The GENEALOGY lookup fills sGenealogyString, and an empty result is treated
                    // below as an unknown GENO_KEY.
                    oDbManager.GetFieldValue("GENEALOGY", "GENEALOGY_STRING", ref sGenealogyString, oDsTemp); // GENEALOGY_STRING

                    // INVALID GENO KEY
                    if (string.IsNullOrEmpty(sGenealogyString))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 275)); // No Genealogy Found
                        return iMethodReturn;
                    }

                    // oProcessDet collects the failure rows. If oDsInput has no PROCESS_DETAILS
                    // table, the new table is attached directly, so rows written to it land in
                    // oDsInput. Otherwise a detached table is filled, and its rows reach the
                    // existing table through the Merge calls below, which match tables by name.
                    oProcessDet = new DataTable();

                    // Add PROCESS_DETAILS (Out Table) to DS Input if not available.
                    if (!oDsInput.Tables.Contains("PROCESS_DETAILS"))
                    {
                        oProcessDet = oTools.CreateTableProcessDetails();
                        oDsInput.Tables.Add(oProcessDet);
                    }
                    else
                        oProcessDet = oTools.CreateTableProcessDetails();

                    asTemp = new List<string>();
                    osSQLType = new List<string>();

                    asTemp.Add(iGenoKey.ToString()); // GenoKey
                    // Builds the second SQL parameter as a comma-separated list of distinct view
                    // IDs. For example, rows with IDs 5, 7 and 5 give "5,7". Field<int> throws on
                    // a DBNull ID, and the catch block handles that.
                    asTemp.Add(String.Join(",", oDsInput.Tables["INPUT_VIEW_DTL"].AsEnumerable().Select<DataRow, int>(row => row.Field<int>("CUST_UI_VIEW_ID")).ToArray().Distinct()));

                    // Get VIEWS OF GENEALOGY
                    osSQLType.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 167, asTemp));

                    // The query's row count is compared with the number of input rows, duplicates
                    // included, rather than with the distinct ID count. Any mismatch fails
                    // validation.
                    if (oDbManager.GetData(osSQLType, false).Tables[0].Rows.Count != oDsInput.Tables["INPUT_VIEW_DTL"].Rows.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 128)); // Different Views are not being activated.

                        // The message text recorded is the one just added, read back as the last
                        // entry of moBaton.Messages. Validation continues after this failure, so
                        // the per-view checks below still run.
                        oTools.FillProcessDetails(oProcessDet, iGenoKey, "View Activate", CEnumerator.Objects.CUSTOM_UI_VIEW, iGenoKey
                            , sGenealogyString, CEnumerator.ReturnCode.FAIL, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.Unknown);
                        bValidFlag = false;
                    }

                    // CHECK VIEW LINK EFFECTIVITY
                    for (int i = 0; i < oDsInput.Tables["INPUT_VIEW_DTL"].Rows.Count; i++)
                    {
                        // A non-numeric ID leaves iCustUIViewId at 0 for this row, since TryParse
                        // writes 0 on failure.
                        int.TryParse(oDsInput.Tables["INPUT_VIEW_DTL"].Rows[i]["CUST_UI_VIEW_ID"].ToString(), out iCustUIViewId);
                        // oProcessDet is passed by reference, so the check can add rows to it. A
                        // failure clears bValidFlag, but the loop goes on to check the remaining
                        // views.
                        if (CheckViewLinkAffectivity(iCustUIViewId, iGenoKey, ref oProcessDet, true) == CEnumerator.ReturnCode.FAIL)
                        {
                            bValidFlag = false;

                            oDsInput.Merge(oProcessDet);// ADD INVALID PROCESS DETAILS INTO DATASET.
                        }
                    }

                    // Successful Validation.
                    if (bValidFlag)
                        iMethodReturn = CEnumerator.ReturnCode.SUCCESS;
                    else
                    {
                        iMethodReturn = CEnumerator.ReturnCode.FAIL;
                        // On any failure, the collected process details are merged into oDsInput
                        // once more before FAIL is returned.
                        oDsInput.Merge(oProcessDet); // ADD INVALID PROCESS DETAILS INTO DATASET.
                    }
                    #region commented points
                    // A catch all for exceptions
                }
            }
            catch (Exception ex)
            {
                // Add the excepetion to the message object
                oMsgParams = new List<string>();
                // Any exception, such as a missing column or a null query result, ends validation
                // with FAIL and message 1 carrying the exception text.
                oMsgParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 1, oMsgParams));
                #endregion commented points
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfClass);

                // Other temp objects.
                oDiag = null;
                oDbManager = null;
                oMsgParams = null;
                oTools = null;
                oDsTemp = null;
                asTemp = null;
                osSQLType = null;
            }

            return iMethodReturn;
        }

        /// <summary>
        /// Function to activate View.
        /// </summary>
        /// <param name="oDsInput">Input data set containing the parameters</param>
        /// <returns>Success or failure</returns>
        public CEnumerator.ReturnCode CustomUIViewActivate(System.Data.DataSet oDsInput)
        {
            // Public entry point. After the shape check, ValidateCustomUIViewActivate must succeed
            // before anything is written, and it runs the column checks itself. One SQL statement
            // is built per INPUT_VIEW_DTL row, and all of them go to a single ExecuteSQL call. The
            // method returns SUCCESS only if that call does.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iMethodReturn = CEnumerator.ReturnCode.FAIL;
            CDBManager oDbManager = null;
            List<string> oMsgParams = null;
            List<string> osSql = null;
            List<string> osFilters = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfClass);

                if (oDsInput == null || oDsInput.Tables.Count < 2 ||
                   oDsInput.Tables.Contains("INPUT_MAIN") == false || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 2)); // Input data missing

                }
                else if (ValidateCustomUIViewActivate(oDsInput) == CEnumerator.ReturnCode.SUCCESS)
                {
                    osSql = new List<string>();
                    oDbManager = new CDBManager(ref moBaton);

                    // An absent or empty INPUT_VIEW_DTL leaves osSql empty, and the method then
                    // returns FAIL without executing anything.
                    if (oDsInput.Tables.Contains("INPUT_VIEW_DTL") && oDsInput.Tables["INPUT_VIEW_DTL"].Rows.Count > 0)
                    {
                        for (int i = 0; i < oDsInput.Tables["INPUT_VIEW_DTL"].Rows.Count; i++)
                        {
                            osFilters = new List<string>();
                            // Each statement pairs the single GENO_KEY from INPUT_MAIN row 0 with
                            // one view ID, so duplicate view rows produce duplicate statements.
                            osFilters.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString());
                            osFilters.Add(oDsInput.Tables["INPUT_VIEW_DTL"].Rows[i]["CUST_UI_VIEW_ID"].ToString());
                            osSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 1022, osFilters));
                        }
                    }
                    if (osSql.Count > 0)
                    {
                        if (oDbManager.ExecuteSQL(osSql) == CEnumerator.ReturnCode.SUCCESS)
                        {
                            iMethodReturn = CEnumerator.ReturnCode.SUCCESS;
                        }
                    }
                    #region commented points
                    // A catch all for exceptions
                }
            }
            catch (Exception ex)
            {
                // Add the excepetion to the message object
                oMsgParams = new List<string>();
                oMsgParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 1, oMsgParams));
                #endregion commented points
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfClass);
                oDiag = null;
                oDbManager = null;
                osSql = null;
                oMsgParams = null;
                osFilters = null;
            }
            return iMethodReturn;
        }

        #region custom ui view obsolete
        /// <summary>
        /// Get all the needed input parameters in a data set
        /// </summary>
        /// <returns>Input parameters for this feature</returns>
        public DataSet GetSchemaCustomUIViewObsolete()
        {
            // Returns the same two-table template as GetSchemaCustomUIViewActivate. INPUT_MAIN is
            // keyed by PROCESS_ID and holds GENO_KEY, and INPUT_VIEW_DTL holds PROCESS_ID and
            // CUST_UI_VIEW_ID.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDSTemp = null;
            DataTable oDT = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfClass);

                CTools oTools = new CTools(ref moBaton);

                oDT = new DataTable();
                oDSTemp = new DataSet();

                oDT.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDT, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false);
                oTools.AddInputDataColumn(ref oDT, "GENO_KEY", CEnumerator.DBManager.DataTypes.Integer, false);
                oDSTemp.Tables.Add(oDT);

                oDT = new DataTable();
                oDT.TableName = "INPUT_VIEW_DTL";
                oTools.AddInputDataColumn(ref oDT, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false);
                oTools.AddInputDataColumn(ref oDT, "CUST_UI_VIEW_ID", CEnumerator.DBManager.DataTypes.Integer, false);
                oDSTemp.Tables.Add(oDT);

                // Link columns.
                oDSTemp.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDSTemp.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfClass);
                oDiag = null;
                oDT = null;
            }
            return oDSTemp;
        }

        /// <summary>
        /// Function to validate the data being passed in the dataset
        /// </summary>
        /// <param name="oDsInput">Input data set containing the parameters</param>
        /// <returns>Success or failure</returns>
        private CEnumerator.ReturnCode ValidateDataCustomUIViewObsolete(DataSet oDsInput)
        {
            // Runs the same checks as ValidateDataCustomUIViewActivate, on the same tables and
            // columns. Both tables are validated, helper messages are copied to moBaton.Messages
            // in the finally block, and SUCCESS needs both tables to pass.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iMethodReturn = CEnumerator.ReturnCode.FAIL;
            string sTableName = String.Empty;
            string sTableKeyColumns = String.Empty;
            string sColumnsToRemove = String.Empty;
            List<CMessage> lstMessages = null;
            List<string> oMsgParams = null;
            bool bValidFlag1 = false;
            bool bValidFlag2 = false;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfClass);

                if (oDsInput != null)
                {
                    lstMessages = new List<CMessage>();
                    // A dataset without tables fails with message 36 before any table check runs.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 36)); // Input data missing.
                        return iMethodReturn;
                    }
                    else
                    {
                        // Validate all the input tables.
                        CTools oTools = new CTools(ref moBaton);

                        // Validate INPUT_MAIN table data.
                        sTableName = "INPUT_MAIN";
                        sColumnsToRemove = "PROCESS_ID,GENO_KEY";
                        sTableKeyColumns = "PROCESS_ID,GENO_KEY";
                        bValidFlag1 = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZ_LOGIC, ref lstMessages, ref oDsInput, sTableName, sColumnsToRemove, sTableKeyColumns);

                        // Validate INPUT_VIEW_DTL table data.
                        sTableName = "INPUT_VIEW_DTL";
                        sColumnsToRemove = "PROCESS_ID,CUST_UI_VIEW_ID";
                        sTableKeyColumns = "PROCESS_ID,CUST_UI_VIEW_ID";
                        bValidFlag2 = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZ_LOGIC, ref lstMessages, ref oDsInput, sTableName, sColumnsToRemove, sTableKeyColumns);

                        if (bValidFlag1 && bValidFlag2)
                            iMethodReturn = CEnumerator.ReturnCode.SUCCESS;
                    }
                }
                else
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 2)); // Input data missing
                #region commented points
                // A catch all for exceptions
            }
            catch (Exception ex)
            {
                // Add the excepetion to the message object
                oMsgParams = new List<string>();
                oMsgParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 1, oMsgParams));
                #endregion commented points
            }
            finally
            {
                if (lstMessages != null && lstMessages.Count > 0)
                    moBaton.Messages.AddRange(lstMessages);

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfClass);

                oMsgParams = null;
                lstMessages = null;
                oDiag = null;
            }

            return iMethodReturn;
        }
        #endregion custom ui view obsolete
    }
}
