/*
 * Builds and checks a three-table DataSet (INPUT_MAIN, INPUT_AREA_DTL, INPUT_AREA_RESOURCES) for a
 * bulk import of areas under one order. GetSchemaBulkImportArea returns the empty tables for a
 * caller to fill. ValidateBulkImportArea first checks the filled set's shape through
 * ValidateDataBulkImportArea, then applies rules: edit permission on the order, the order's
 * status, and parent links between area rows. Each method reports a ReturnCode and adds its
 * messages to moBaton.Messages, which all three methods share. Each call is wrapped in
 * CDiagnostics Start and Finish markers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_DataContract;
using Wrench_FileManager;


namespace PelvaNix
{
    public partial class CProjects
    {
        #region Global Variables


        #endregion

        #region Bulk Import Area

        /// <summary>
        /// Returns a DataSet with three empty tables. All three carry PROCESS_ID, and the detail
        /// and resource tables are linked by SL_NO_ORDER_AREA. The column lists here match the name
        /// lists that ValidateDataBulkImportArea checks, so a column added here must also be added
        /// there.
        /// </summary>
        public DataSet GetSchemaBulkImportArea()
        {
            CDiagnostics loDiagnosis = new CDiagnostics(ref moBaton);
            DataSet oDsBase = null;
            DataTable oDmlTable = null;
            try
            {
                loDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                CTools tools = new CTools(ref moBaton);
                oDsBase = new DataSet();

                oDmlTable = new DataTable();
                oDmlTable.TableName = "INPUT_MAIN";
                tools.AddInputDataColumn(ref oDmlTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes._Numeric);
                tools.AddInputDataColumn(ref oDmlTable, "ORDER_ID", CEnumerator.DBManager.DataTypes._Numeric, false);
                tools.AddInputDataColumn(ref oDmlTable, "PARENT_ORD_AREA_ID", CEnumerator.DBManager.DataTypes._Numeric, true);

                oDsBase.Tables.Add(oDmlTable);

                // Each area row has its own SL_NO_ORDER_AREA. PARENT_SL_NO_ORDER_AREA points at
                // another row's number in this same table, which lets one import build a tree of
                // areas.
                oDmlTable = new DataTable();
                oDmlTable.TableName = "INPUT_AREA_DTL";
                tools.AddInputDataColumn(ref oDmlTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes._Numeric);
                tools.AddInputDataColumn(ref oDmlTable, "SL_NO_ORDER_AREA", CEnumerator.DBManager.DataTypes._Numeric);
                tools.AddInputDataColumn(ref oDmlTable, "PARENT_SL_NO_ORDER_AREA", CEnumerator.DBManager.DataTypes._Numeric, true);
                tools.AddInputDataColumn(ref oDmlTable, "AREA_CODE", CEnumerator.DBManager.DataTypes._String);
                tools.AddInputDataColumn(ref oDmlTable, "AREA_DESCRIPTION", CEnumerator.DBManager.DataTypes._String);
                tools.AddInputDataColumn(ref oDmlTable, "FILTER_TASK_RES_AREA", CEnumerator.DBManager.DataTypes._Numeric, true);
                tools.AddInputDataColumn(ref oDmlTable, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes._Numeric, true);
                tools.AddInputDataColumn(ref oDmlTable, "WEIGHTAGE", CEnumerator.DBManager.DataTypes._Decimal, true);
                oDsBase.Tables.Add(oDmlTable);

                oDmlTable = new DataTable();
                oDmlTable.TableName = "INPUT_AREA_RESOURCES";
                tools.AddInputDataColumn(ref oDmlTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes._Numeric);
                tools.AddInputDataColumn(ref oDmlTable, "SL_NO_ORDER_AREA", CEnumerator.DBManager.DataTypes._Numeric);
                tools.AddInputDataColumn(ref oDmlTable, "USER_GROUP_ID", CEnumerator.DBManager.DataTypes._Numeric);
                tools.AddInputDataColumn(ref oDmlTable, "LOGIN_NAME", CEnumerator.DBManager.DataTypes._String);
                tools.AddInputDataColumn(ref oDmlTable, "RESOURCE_TYPE", CEnumerator.DBManager.DataTypes._Numeric, false, false, "0");

                oDsBase.Tables.Add(oDmlTable);

                oDsBase.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsBase.Tables["INPUT_MAIN"].Columns["AREA_CODE"] };
            }
            finally
            {
                // The Finish marker runs even if building the schema throws, so Start and Finish
                // calls stay paired.
                loDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                loDiagnosis = null;
                oDmlTable = null;
            }
            return oDsBase;
        }

        /// <summary>
        /// Checks only the structure of the input, one table at a time, through
        /// CTools.ValidateInputDataTable. Returns Success only if all three tables pass. Messages
        /// from those checks are collected in loMsgs and moved to moBaton.Messages in the finally
        /// block.
        /// </summary>
        public CEnumerator.ReturnCode ValidateDataBulkImportArea(DataSet oDsInput)
        {
            CDiagnostics loDiagnosis = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode lnRtn = CEnumerator.ReturnCode.Failed;
            string lsTableName = string.Empty;
            string lsColNames = string.Empty;
            string lsSkipNullableColumn = string.Empty;
            List<CMessage> loMsgs = null;
            List<string> loListVal = null;
            bool lbValidate1 = false;
            bool lbValidate2 = false;
            bool lbValidate3 = false;

            try
            {
                loDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (oDsInput != null)
                {
                    loMsgs = new List<CMessage>();
                    // Only the table count is checked here. With fewer than three tables, this
                    // adds BIZLOGIC message 36 and returns Failed without checking any table.
                    if (oDsInput.Tables.Count < 3)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 36));
                        return lnRtn;
                    }

                    CTools loTools = new CTools(ref moBaton);

                    lsTableName = "INPUT_MAIN";
                    lsColNames = "PROCESS_ID,ORDER_ID,PARENT_ORD_AREA_ID";
                    // For INPUT_MAIN, the last argument always names PROCESS_ID and ORDER_ID. For
                    // the two later tables, the list is filled only when the table has rows.
                    lsSkipNullableColumn = "PROCESS_ID,ORDER_ID";

                    lbValidate1 = loTools.ValidateInputDataTable(CEnumerator.Modules.Order, ref loMsgs, ref oDsInput, lsTableName, lsColNames, lsSkipNullableColumn);

                    lsTableName = "INPUT_AREA_DTL";
                    lsColNames = "PROCESS_ID,SL_NO_ORDER_AREA,PARENT_SL_NO_ORDER_AREA,AREA_CODE,AREA_DESCRIPTION,FILTER_TASK_RES_AREA,WF_TEAM_ID,WEIGHTAGE";
                    // If INPUT_AREA_DTL is missing or empty, the last argument is an empty string.
                    // The table is still passed to ValidateInputDataTable.
                    if (oDsInput.Tables.Contains("INPUT_AREA_DTL") == true && oDsInput.Tables["INPUT_AREA_DTL"].Rows.Count > 0)
                    {
                        lsSkipNullableColumn = "PROCESS_ID,SL_NO_ORDER_AREA,AREA_CODE,AREA_DESCRIPTION";
                    }
                    else
                    {
                        lsSkipNullableColumn = string.Empty;
                    }

                    lbValidate2 = loTools.ValidateInputDataTable(CEnumerator.Modules.Order, ref loMsgs, ref oDsInput, lsTableName, lsColNames, lsSkipNullableColumn);

                    lsTableName = "INPUT_AREA_RESOURCES";
                    lsColNames = "PROCESS_ID,SL_NO_ORDER_AREA,USER_GROUP_ID,LOGIN_NAME,RESOURCE_TYPE";
                    // For this table, a missing table is detected by the indexer returning null
                    // rather than by Contains. The effect is the same: an empty list is passed
                    // when the table is absent or has no rows.
                    if (oDsInput.Tables["INPUT_AREA_RESOURCES"] != null && oDsInput.Tables["INPUT_AREA_RESOURCES"].Rows.Count > 0)
                    {
                        lsSkipNullableColumn = "PROCESS_ID,SL_NO_ORDER_AREA,USER_GROUP_ID,LOGIN_NAME,RESOURCE_TYPE";
                    }
                    else
                    {
                        lsSkipNullableColumn = string.Empty;
                    }

                    lbValidate3 = loTools.ValidateInputDataTable(CEnumerator.Modules.Order, ref loMsgs, ref oDsInput, lsTableName, lsColNames, lsSkipNullableColumn);

                    // All three checks run before this test, even when an earlier one fails. One
                    // call therefore reports the problems of every table, not just the first.
                    if (lbValidate1 && lbValidate2 && lbValidate3)
                    {
                        lnRtn = CEnumerator.ReturnCode.Success;
                    }

                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Order, 2));
                }
            }
            catch (Exception loEx)
            {
                loListVal = new List<string>();
                loListVal.Add(loEx.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Order, 1, loListVal));
            }
            finally
            {
                // This runs on success, on failure, on an exception and on the early return above.
                // Collected messages therefore always reach the caller.
                if (loMsgs != null && loMsgs.Count > 0)
                {
                    moBaton.Messages.AddRange(loMsgs);
                }

                loDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                loDiagnosis = null;
                loMsgs = null;
                lsColNames = null;
                loListVal = null;
            }

            return lnRtn;
        }

        /// <summary>
        /// Checks the whole import and returns Success only if no rule failed. Most rule failures
        /// clear lbFlag instead of returning at once, so one call can report several problems.
        /// Exceptions, including the NucleusException thrown here, become Order message 1 with the
        /// exception text.
        /// </summary>
        public CEnumerator.ReturnCode ValidateBulkImportArea(DataSet oDsInput)
        {
            CDiagnostics loDiagnosis = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode lnRtn = CEnumerator.ReturnCode.Failed;
            DataRow[] oDrSelect = null;
            CSecurity loSecurity = null;
            CDBManager loDB = null;
            List<string> loListVal = null;
            List<string> loWhereField = null;
            int lnOrderStatus = 0;
            int lnIsOrderProject = 0;
            int lnOrderID = 0;
            string lsFilterField = string.Empty;
            DataSet oDsTemp = null;
            bool lbFlag = true;

            try
            {
                loDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // An input that is null, has fewer than three tables, or has no INPUT_MAIN row is
                // rejected by a throw. The catch below turns it into a message.
                if (oDsInput == null || oDsInput.Tables.Count < 3 || !oDsInput.Tables.Contains("INPUT_MAIN")
                    || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw (new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Order, 2)));
                }

                // Returns at once if the structure is wrong. The rules below index the tables and
                // columns that this check covers.
                if (ValidateDataBulkImportArea(oDsInput) == CEnumerator.ReturnCode.Failed)
                {
                    return lnRtn;
                }

                // Only the first INPUT_MAIN row is read. If ORDER_ID does not parse, lnOrderID
                // stays 0, and the security and status lookups run against order 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out lnOrderID);

                loSecurity = new CSecurity(ref moBaton);
                // A login of ADMIN in any letter case skips the permission check. For other users,
                // anything other than Allowed for Project Edit on this order fails the import. No
                // message is added here for that case.
                if (moBaton.msLoginName.ToUpper().Equals("ADMIN") == false &&
                    loSecurity.CheckSecurity<CEnumerator.Project.Security>
                                 (CEnumerator.Objects.Project, lnOrderID, CEnumerator.Project.Security.Edit,
                                 moBaton.msLoginName) != CEnumerator.SecurityAccess.Allowed)
                {
                    lbFlag = false;
                }

                if (loDB == null)
                {
                    loDB = new CDBManager(ref moBaton);
                }

                loListVal = new List<string>();
                loListVal.Add(lnOrderID.ToString());

                oDsTemp = new DataSet();
                lsFilterField = "PROJECT_ENQUIRY,ORDER_STATUS";
                // Loads the order by ID using Order SQL 1, narrowed to PROJECT_ENQUIRY and
                // ORDER_STATUS. If no row comes back, both status rules are skipped and the import
                // is not blocked by them.
                oDsTemp = loDB.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Order, 1, loListVal), lsFilterField), false);
                if (oDsTemp != null && oDsTemp.Tables.Count > 0 && oDsTemp.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(oDsTemp.Tables[0].Rows[0]["ORDER_STATUS"].ToString(), out lnOrderStatus);
                    int.TryParse(oDsTemp.Tables[0].Rows[0]["PROJECT_ENQUIRY"].ToString(), out lnIsOrderProject);
                    // An order with status 1 cannot take an area import. The message depends on
                    // PROJECT_ENQUIRY: 1 gives message 379, any other value gives 380.
                    if (lnOrderStatus == 1)
                    {
                        loWhereField = new List<string>();
                        if (lnIsOrderProject == 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Order, 379));
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Order, 380));
                        }

                        lbFlag = false;
                    }
                }

                // Checks that every parent reference points at a row in the same batch. Parents
                // that already exist in the database are not looked up here.
                for (int loRow = 0; loRow < oDsInput.Tables["INPUT_AREA_DTL"].Rows.Count; loRow++)
                {
                    // An empty parent or "0" marks a top-level area, which needs no check. For
                    // example, a row with PARENT_SL_NO_ORDER_AREA 5 passes only if some row has
                    // SL_NO_ORDER_AREA 5.
                    if (oDsInput.Tables["INPUT_AREA_DTL"].Rows[loRow]["PARENT_SL_NO_ORDER_AREA"].ToString().Length > 0 &&
                        !oDsInput.Tables["INPUT_AREA_DTL"].Rows[loRow]["PARENT_SL_NO_ORDER_AREA"].ToString().Equals("0"))
                    {
                        oDrSelect = oDsInput.Tables["INPUT_AREA_DTL"].Select("SL_NO_ORDER_AREA = " + oDsInput.Tables["INPUT_AREA_DTL"].Rows[loRow]["PARENT_SL_NO_ORDER_AREA"]);
                        if (oDrSelect == null || oDrSelect.Length == 0)
                        {
                            // One message is added for each row with a missing parent, so the same
                            // message can appear several times.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Order, 374));

                            lbFlag = false;
                        }
                    }
                }

                if (lbFlag)
                {
                    lnRtn = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception loEx)
            {
                loListVal = new List<string>();
                loListVal.Add(loEx.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Order, 1, loListVal));
            }
            finally
            {
                // Diagnostics are closed even when the method fails or returns early after the
                // structure check.
                loDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                loDiagnosis = null;
                oDrSelect = null;
                loListVal = null;
                loSecurity = null;
                loDB = null;
                loWhereField = null;
                oDsTemp = null;
            }

            return lnRtn;
        }

        #endregion
    }
}
