/*
 * Builds input schemas for a booking's dated split of budgeted and forecast durations, validates a
 * filled copy against the booking, and rewrites the stored split, plus a batch loader for resource
 * loading and a schema for role actual durations. ManageResDistributionDetails runs
 * ValidateManageResDistributionDetails, which runs ValidateDataManageResDistributionDetails and
 * then compares the rows with the booking read through SQL 208. The booking mode from SQL 208 then
 * picks the group or the resource tables, and a delete plus one insert per row go to ExecuteSQL in
 * one list. The validation and write methods report through moBaton.Messages and a ReturnCode
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.DirectoryServices;
using System.Linq;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using DBManager = Wrench_Shared.CEnumerator.DBManager;

namespace PelvaNix
{
	public partial class CProjects
	{
        #region Manage Resource Distribution

        /// <summary>
        /// Returns an empty two-table DataSet that the caller fills and passes to
        /// ManageResDistributionDetails; the table and column names here are the ones the
        /// validation and write methods look up by string.
        /// </summary>
        public DataSet GetSchemaManageResDistributionDetails()
        {
            #region Variables

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDsInput = null;
            DataTable oDtInput = null;

            #endregion

            try
            {
                // The entry call is paired with the EXIT call in the finally block, so the exit is
                // recorded on every path, including an exception thrown while columns are added.
                oDiag.WrenchDiagnosis();
                CTools oTools = new CTools(ref moBaton);

                oDsInput = new DataSet();

                //input main
                oDtInput = new DataTable();
                oDtInput.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDtInput, "PROCESS_ID", DBManager.DataTypes.INT, false);
                oTools.AddInputDataColumn(ref oDtInput, "BOOKING_ID", DBManager.DataTypes.INT, false);
                oDsInput.Tables.Add(oDtInput);

                //input distribution details
                oDtInput = new DataTable();
                oDtInput.TableName = "INPUT_DISTRIBUTION_DETAILS";
                oTools.AddInputDataColumn(ref oDtInput, "PROCESS_ID", DBManager.DataTypes.INT, false);
                // SL_NO and the three columns after it are added without the trailing false
                // argument that PROCESS_ID gets.
                oTools.AddInputDataColumn(ref oDtInput, "SL_NO", DBManager.DataTypes.INT);
                oTools.AddInputDataColumn(ref oDtInput, "DISTRIBUTION_DATE", DBManager.DataTypes.DATE);
                oTools.AddInputDataColumn(ref oDtInput, "BUDGETED_DURATION", DBManager.DataTypes.DECIMAL);
                oTools.AddInputDataColumn(ref oDtInput, "FORECAST_DURATION", DBManager.DataTypes.DECIMAL);
                oDsInput.Tables.Add(oDtInput);

                // Only INPUT_MAIN gets a primary key, on PROCESS_ID, so adding two main rows with
                // the same PROCESS_ID throws a ConstraintException; the details table has no key,
                // and its rows may repeat.
                oDsInput.Tables[0].PrimaryKey = new DataColumn[] { oDsInput.Tables[0].Columns["PROCESS_ID"] };
            }
            finally
            {
                // No catch block exists, so any exception from building the schema reaches the
                // caller after this cleanup, and the return below is skipped.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiag = null;
                oDtInput = null;
            }

            return oDsInput;
        }

        /// <summary>
        /// Table-level check of the input. eReturn starts as SUCCESS and only a failed table check
        /// turns it into FAILURE; the null and too-few-tables branches add a message but leave
        /// SUCCESS. ValidateManageResDistributionDetails rejects those two cases before calling
        /// this method.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataManageResDistributionDetails(DataSet oDsInput)
        {
            #region Variables

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.SUCCESS;

            string sInputTableName = string.Empty;
            string sInputMainPrimaryKeyColumns = string.Empty;
            string sInputMainMandatoryKeyColumns = string.Empty;

            List<CMessage> moDrMsg = null;
            List<string> liMessageParams = null;

            bool vInputMain = false;
            bool vInputDistributionDetails = false;

            #endregion

            #region Validations

            try
            {
                oDiag.WrenchDiagnosis();

                if (oDsInput != null)
                {
                    // INPUT_MAIN and INPUT_DISTRIBUTION_DETAILS are both needed, so a DataSet with
                    // fewer than two tables stops here.
                    if (oDsInput.Tables.Count < 2)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, 36, null));
                        return eReturn;
                    }

                    // Table messages are gathered in this local list and moved into moBaton in the
                    // finally block, so they are kept even when a later step throws.
                    moDrMsg = new List<CMessage>();
                    CTools oTools = new CTools(ref moBaton);

                    sInputTableName = "INPUT_MAIN";
                    sInputMainPrimaryKeyColumns = "PROCESS_ID,BOOKING_ID";
                    sInputMainMandatoryKeyColumns = "PROCESS_ID,BOOKING_ID";

                    // Both tables are checked even when the first check fails, so the caller gets
                    // the messages for both at once.
                    vInputMain = oTools.ValidateInputDataTable(CEnumerator.Modules.AUTH, ref moDrMsg, ref oDsInput, sInputTableName,
                                                               sInputMainPrimaryKeyColumns, sInputMainMandatoryKeyColumns, null);

                    sInputTableName = "INPUT_DISTRIBUTION_DETAILS";
                    // BUDGETED_DURATION and FORECAST_DURATION are in the key list but not in the
                    // mandatory list.
                    sInputMainPrimaryKeyColumns = "PROCESS_ID,SL_NO,DISTRIBUTION_DATE,BUDGETED_DURATION,FORECAST_DURATION";
                    sInputMainMandatoryKeyColumns = "PROCESS_ID,SL_NO,DISTRIBUTION_DATE";

                    vInputDistributionDetails = oTools.ValidateInputDataTable(CEnumerator.Modules.AUTH, ref moDrMsg, ref oDsInput, sInputTableName,
                                                               sInputMainPrimaryKeyColumns, sInputMainMandatoryKeyColumns, null);

                    // One failed table is enough for FAILURE; the messages explaining it are added
                    // in the finally block below.
                    if (!vInputMain || !vInputDistributionDetails)
                    {
                        eReturn = CEnumerator.ReturnCode.FAILURE;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AUTH, 2, null));
                }
            }
            catch (Exception ex)
            {
                liMessageParams = new List<string>();
                liMessageParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AUTH, 1, liMessageParams));
            }
            finally
            {
                if (moDrMsg != null && moDrMsg.Count > 0)
                {
                    moBaton.Messages.AddRange(moDrMsg);
                }
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiag = null;

                moDrMsg = null;
                liMessageParams = null;
            }
            #endregion
            return eReturn;
        }

        /// <summary>
        /// Business checks before a write. eReturn starts as FAILURE and only reaching the end of
        /// the try block sets SUCCESS, so each early return, and the catch, yields FAILURE.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageResDistributionDetails(DataSet oDsInput)
        {
            #region Variables

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            CSecurity oSecurity = new CSecurity(ref moBaton);

            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.FAILURE;

            List<string> liMessageParams = null;
            List<string> liSQLParams = null;

            DataSet oDsData = null;
            int iBookingId = -1;
            int iOrderId = -1;
            decimal dhActualDuration = 0;
            decimal dhForecastDuration = 0;
            decimal dhBudgetedDuration = 0;
            object oMaxBudget = 0;
            object oMaxForecast = 0;
            #endregion
            #region Validations
            try
            {
                oDiag.WrenchDiagnosis();

                oDBMgr = new CDBManager(ref moBaton);

                // The NucleusException is caught by this method's own catch, which puts ex.Message
                // into message 1, so the caller gets FAILURE instead of an exception.
                if (oDsInput == null || oDsInput.Tables.Count < 2
                   || oDsInput.Tables.Contains("INPUT_MAIN") == false
                   || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.AUTH, 2, null));
                }

                // A FAILURE from the table checks returns at once; the messages for it were
                // already added by that method.
                if (ValidateDataManageResDistributionDetails(oDsInput) == CEnumerator.ReturnCode.FAILURE)
                {
                    return eReturn;
                }

                // Only the first INPUT_MAIN row is read. int.TryParse sets 0 when parsing fails,
                // so an empty or non-numeric BOOKING_ID goes to the else branch with message 2.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BOOKING_ID"].ToString(), out iBookingId);
                if (iBookingId > 0)
                {
                    oDsData = new DataSet();

                    liSQLParams = new List<string>();
                    liSQLParams.Add(iBookingId.ToString());
                    // SQL 208 reads the booking row. With no row, iOrderId stays -1 and all three
                    // durations stay 0.
                    oDsData = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.AUTH, 208, liSQLParams));

                    if (oDsData != null && oDsData.Tables.Count > 0 && oDsData.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oDsData.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                        decimal.TryParse(oDsData.Tables[0].Rows[0]["ACTUAL_DURATION"].ToString(), out dhActualDuration);
                        decimal.TryParse(oDsData.Tables[0].Rows[0]["BUDGETED_DURATION"].ToString(), out dhBudgetedDuration);
                        decimal.TryParse(oDsData.Tables[0].Rows[0]["FORECAST_DURATION"].ToString(), out dhForecastDuration);
                    }

                    // Compute returns DBNull when the details table has no rows or only null
                    // budgets, and then the check is skipped. The booking budget is compared with
                    // the largest single row, not with the sum: a budget of 40 and row maxima of
                    // 45 fail with message 167, while 40 against 35 passes.
                    oMaxBudget = oDsInput.Tables["INPUT_DISTRIBUTION_DETAILS"].Compute("MAX(BUDGETED_DURATION)", "");
                    if (oMaxBudget != DBNull.Value && dhBudgetedDuration < Convert.ToDecimal(oMaxBudget))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AUTH, 167, null));
                        return eReturn;
                    }

                    oMaxForecast = oDsInput.Tables["INPUT_DISTRIBUTION_DETAILS"].Compute("MAX(FORECAST_DURATION)", "");
                    // Forecast rows must fit in the forecast not yet used up. With forecast 30 and
                    // actual 12, 18 remains, so a row maximum of 20 fails with message 168 and 15
                    // passes; a maximum of 0 or below, or DBNull, skips this check.
                    if (oMaxForecast != DBNull.Value && Convert.ToDecimal(oMaxForecast) > 0 && dhForecastDuration - dhActualDuration < Convert.ToDecimal(oMaxForecast))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AUTH, 168, null));
                        return eReturn;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AUTH, 2, null));
                    return eReturn;
                }

                // The order id from SQL 208, or -1 when that query found no row, is checked for
                // the manage-resource-actual-duration right under the login name; this method adds
                // no message of its own when access is not ALLOW.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.PROJECT, iOrderId, CEnumerator.Project.Security.MANAGE_RESOURCE_ACTUAL_DURATION,
                    moBaton.msLoginName) != CEnumerator.SecurityAccess.ALLOW)
                {
                    return eReturn;
                }

                eReturn = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception ex)
            {
                liMessageParams = new List<string>();
                liMessageParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AUTH, 1, liMessageParams));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiag = null;
                oSecurity = null;
                oDsData = null;
                liSQLParams = null;
                liMessageParams = null;
                oDBMgr = null;
            }

            #endregion
            return eReturn;
        }

        /// <summary>
        /// Public entry for rewriting a booking's distribution. After validation it reads the
        /// booking mode, queues a delete of the current distribution followed by one insert per
        /// input row, and sends the whole list to ExecuteSQL in one call.
        /// </summary>
        public CEnumerator.ReturnCode ManageResDistributionDetails(DataSet oDsInput)
        {
            #region Variables

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;

            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.FAILURE;

            List<string> liMessageParams = null;
            List<string> liSQLParams = null;
            List<string> liSQL = null;

            DataSet oDsData = null;
            DataSet oDsInsert = null;

            int iBookingId = -1;
            int iBookingMode = -1;
            int iGroupDistributionId = -1;
            int iResourceDistributionId = -1;

            #endregion

            #region Validations

            try
            {
                oDiag.WrenchDiagnosis();
                oDBMgr = new CDBManager(ref moBaton);

                if (ValidateManageResDistributionDetails(oDsInput) == CEnumerator.ReturnCode.FAILURE)
                {
                    return eReturn;
                }

                // BOOKING_ID is parsed the same way as during validation, which already required
                // it to be above 0, so the else branch below returns only if that changes.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BOOKING_ID"].ToString(), out iBookingId);
                if (iBookingId > 0)
                {
                    oDsData = new DataSet();

                    liSQLParams = new List<string>();
                    liSQLParams.Add(iBookingId.ToString());
                    oDsData = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.AUTH, 208, liSQLParams));

                    if (oDsData != null && oDsData.Tables.Count > 0 && oDsData.Tables[0].Rows.Count > 0)
                    {
                        // If SQL 208 returns no row, iBookingMode stays -1, neither branch below
                        // runs, and ExecuteSQL receives an empty list.
                        int.TryParse(oDsData.Tables[0].Rows[0]["BOOKING_MODE"].ToString(), out iBookingMode);
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AUTH, 2, null));
                    return eReturn;
                }

                liSQL = new List<string>();
                // Mode 0 writes the group booking tables with delete SQL 2110, mode 1 writes the
                // resource booking tables with delete SQL 2111, and any other mode queues nothing.
                if (iBookingMode == 0)
                {
                    //delete group booking distribution
                    liSQLParams = new List<string>();
                    liSQLParams.Add(iBookingId.ToString());
                    // The delete goes into the list ahead of the inserts, so the input rows
                    // replace the stored split; with an empty details table only the delete is
                    // queued.
                    liSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.AUTH, 2110, liSQLParams));

                    if (oDsInput.Tables["INPUT_DISTRIBUTION_DETAILS"].Rows.Count > 0)
                    {
                        for (int i = 0; i < oDsInput.Tables["INPUT_DISTRIBUTION_DETAILS"].Rows.Count; i++)
                        {
                            // A new id comes from GetNextId for each row, so three input rows give
                            // three distinct GROUP_DISTRIBUTION_IDs.
                            iGroupDistributionId = GetNextId(CEnumerator.Project.Identifiers.ORDER_GROUP_BOOKING_DISTRIBUTION_ID);
                            //insert group booking distribution
                            oDsInsert = new DataSet();
                            CSQLManager.MakeParm(ref oDsInsert, "GROUP_DISTRIBUTION_ID", DBManager.DataTypes.INT, iGroupDistributionId.ToString(), DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oDsInsert, "ORDER_GROUP_BOOKING_ID", DBManager.DataTypes.INT, iBookingId.ToString(), DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oDsInsert, "SL_NO", DBManager.DataTypes.INT, oDsInput.Tables["INPUT_DISTRIBUTION_DETAILS"].Rows[i]["SL_NO"].ToString(), DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oDsInsert, "DISTRIBUTION_DATE", DBManager.DataTypes.DATE, oDsInput.Tables["INPUT_DISTRIBUTION_DETAILS"].Rows[i]["DISTRIBUTION_DATE"].ToString(), DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oDsInsert, "BUDGETED_DURATION", DBManager.DataTypes.DECIMAL, oDsInput.Tables["INPUT_DISTRIBUTION_DETAILS"].Rows[i]["BUDGETED_DURATION"].ToString(), DBManager.DBOperators.EQUALS);
                            // When FORECAST_DURATION is DBNull no parameter is made for it, so
                            // that row's insert leaves the column out; BUDGETED_DURATION is always
                            // passed.
                            if (oDsInput.Tables["INPUT_DISTRIBUTION_DETAILS"].Rows[i]["FORECAST_DURATION"] != DBNull.Value)
                            {
                                CSQLManager.MakeParm(ref oDsInsert, "FORECAST_DURATION", DBManager.DataTypes.DECIMAL, oDsInput.Tables["INPUT_DISTRIBUTION_DETAILS"].Rows[i]["FORECAST_DURATION"].ToString(), DBManager.DBOperators.EQUALS);
                            }

                            // GetSQL builds one insert for the named table from the parameter
                            // DataSet, and it is added after the delete.
                            liSQL.Add(CSQLManager.GetSQL("ORDER_GROUP_BOOKING_DISTRIBUTION", oDsInsert));
                        }
                    }
                }
                else if (iBookingMode == 1)
                {
                    //delete resource booking distribution
                    liSQLParams = new List<string>();
                    liSQLParams.Add(iBookingId.ToString());
                    liSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.AUTH, 2111, liSQLParams));

                    if (oDsInput.Tables["INPUT_DISTRIBUTION_DETAILS"].Rows.Count > 0)
                    {
                        for (int i = 0; i < oDsInput.Tables["INPUT_DISTRIBUTION_DETAILS"].Rows.Count; i++)
                        {
                            iResourceDistributionId = GetNextId(CEnumerator.Project.Identifiers.ORDER_GROUP_BOOKING_DISTRIBUTION_ID);
                            //insert resource booking distribution
                            oDsInsert = new DataSet();
                            // Same row-to-parameter mapping as the group branch, keyed by
                            // RESOURCE_DISTRIBUTION_ID and ORDER_RESOURCE_BOOKING_ID instead.
                            CSQLManager.MakeParm(ref oDsInsert, "RESOURCE_DISTRIBUTION_ID", DBManager.DataTypes.INT, iResourceDistributionId.ToString(), DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oDsInsert, "ORDER_RESOURCE_BOOKING_ID", DBManager.DataTypes.INT, iBookingId.ToString(), DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oDsInsert, "SL_NO", DBManager.DataTypes.INT, oDsInput.Tables["INPUT_DISTRIBUTION_DETAILS"].Rows[i]["SL_NO"].ToString(), DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oDsInsert, "DISTRIBUTION_DATE", DBManager.DataTypes.DATE, oDsInput.Tables["INPUT_DISTRIBUTION_DETAILS"].Rows[i]["DISTRIBUTION_DATE"].ToString(), DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oDsInsert, "BUDGETED_DURATION", DBManager.DataTypes.DECIMAL, oDsInput.Tables["INPUT_DISTRIBUTION_DETAILS"].Rows[i]["BUDGETED_DURATION"].ToString(), DBManager.DBOperators.EQUALS);
                            if (oDsInput.Tables["INPUT_DISTRIBUTION_DETAILS"].Rows[i]["FORECAST_DURATION"] != DBNull.Value)
                            {
                                CSQLManager.MakeParm(ref oDsInsert, "FORECAST_DURATION", DBManager.DataTypes.DECIMAL, oDsInput.Tables["INPUT_DISTRIBUTION_DETAILS"].Rows[i]["FORECAST_DURATION"].ToString(), DBManager.DBOperators.EQUALS);
                            }
                            liSQL.Add(CSQLManager.GetSQL("ORDER_RESOURCE_BOOKING_DISTRIBUTION", oDsInsert));
                        }
                    }
                }

                // Every queued statement goes through this single call; a non-SUCCESS result
                // returns FAILURE without a message from this method.
                if (oDBMgr.ExecuteSQL(liSQL) != CEnumerator.ReturnCode.SUCCESS)
                {
                    return eReturn;
                }

                eReturn = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception ex)
            {
                liMessageParams = new List<string>();
                liMessageParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AUTH, 1, liMessageParams));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiag = null;
                oDBMgr = null;
                oDsData = null;
                // Setting the parameter to null only clears this method's reference; the caller's
                // DataSet is untouched.
                oDsInput = null;
                oDsInsert = null;
                liMessageParams = null;
                liSQL = null;
                liSQLParams = null;
            }
            #endregion

            return eReturn;
        }
        #endregion

        /// <summary>
        /// Loads resource loading for several bookings by calling the single-booking overload for
        /// each id and merging the results. It stops at the first failure and returns FAILURE,
        /// leaving earlier merges in oDsResourceLoading. An empty id list gives an empty DataSet
        /// and SUCCESS; a null list throws inside the try and ends as message 1 under the ACTIVITY
        /// module.
        /// </summary>
        public CEnumerator.ReturnCode GetResourceLoadingDetails(List<int> liBookingIDs, ref DataSet oDsResourceLoading, List<CEnumerator.Project.ResourceLoadingProperties> eResourceLoadingProperties = null)
        {
            #region Variables

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.FAILURE;

            List<string> liMessageParams = null;
            DataSet oDsTemp = null;

            #endregion
            try
            {
                oDiag.WrenchDiagnosis();

                // The ref argument gets a fresh DataSet, so whatever the caller passed in is
                // dropped rather than added to.
                oDsResourceLoading = new DataSet();

                // A null or empty property list calls the overload without that argument;
                // otherwise the list goes to each per-booking call.
                if (eResourceLoadingProperties != null && eResourceLoadingProperties.Count > 0)
                {
                    for (int iBookingId = 0; iBookingId < liBookingIDs.Count; iBookingId++)
                    {
                        oDsTemp = new DataSet();
                        if (GetResourceLoadingDetails(liBookingIDs[iBookingId], ref oDsTemp, eResourceLoadingProperties) == CEnumerator.ReturnCode.FAILURE)
                        {
                            return eReturn;
                        }
                        // DataSet.Merge matches tables by name and, where a table has a primary
                        // key, updates rows with a matching key instead of adding duplicates.
                        oDsResourceLoading.Merge(oDsTemp);
                    }
                }
                else
                {
                    for (int iBookingId = 0; iBookingId < liBookingIDs.Count; iBookingId++)
                    {
                        oDsTemp = new DataSet();
                        if (GetResourceLoadingDetails(liBookingIDs[iBookingId], ref oDsTemp) == CEnumerator.ReturnCode.FAILURE)
                        {
                            return eReturn;
                        }
                        oDsResourceLoading.Merge(oDsTemp);
                    }
                }
                eReturn = CEnumerator.ReturnCode.SUCCESS;

            }
            catch (Exception ex)
            {
                liMessageParams = new List<string>();
                liMessageParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACTIVITY, 1, liMessageParams));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiag = null;
                liMessageParams = null;
            }
            return eReturn;
        }

        #region Manage Role Actual Duration
        /// <summary>
        /// Returns the empty four-table input for adding, updating and removing role actual
        /// durations; INPUT_MAIN carries the order and an optional bulk operation id.
        /// </summary>
        public DataSet GetSchemaManageRoleActualDuration()
        {
            #region Variables

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDsInput = null;
            DataTable oDtInput = null;

            #endregion
            try
            {
                oDiag.WrenchDiagnosis();
                CTools oTools = new CTools(ref moBaton);

                oDsInput = new DataSet();

                //input main
                oDtInput = new DataTable();
                oDtInput.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDtInput, "PROCESS_ID", DBManager.DataTypes.INT, false);
                oTools.AddInputDataColumn(ref oDtInput, "ORDER_ID", DBManager.DataTypes.INT, false);
                oTools.AddInputDataColumn(ref oDtInput, "BULK_OPERATION_ID", DBManager.DataTypes.INT);
                oDsInput.Tables.Add(oDtInput);

                //input add
                oDtInput = new DataTable();
                oDtInput.TableName = "INPUT_ADD_ROLE_ACTUAL_DURATION";

                oTools.AddInputDataColumn(ref oDtInput, "PROCESS_ID", DBManager.DataTypes.INT, false);
                oTools.AddInputDataColumn(ref oDtInput, "GROUP_ID", DBManager.DataTypes.INT);
                oTools.AddInputDataColumn(ref oDtInput, "ACTIVITY_ID", DBManager.DataTypes.INT);
                oTools.AddInputDataColumn(ref oDtInput, "DISCIPLINE_CODE", DBManager.DataTypes.STRING);
                oTools.AddInputDataColumn(ref oDtInput, "ACTUAL_DATE", DBManager.DataTypes.DATE);
                oTools.AddInputDataColumn(ref oDtInput, "ACTUAL_DURATION", DBManager.DataTypes.DECIMAL);
                oTools.AddInputDataColumn(ref oDtInput, "BOOKING_CODE_ID", DBManager.DataTypes.INT);
                oDsInput.Tables.Add(oDtInput);

                //input update
                oDtInput = new DataTable();
                oDtInput.TableName = "INPUT_UPDATE_ROLE_ACTUAL_DURATION";

                oTools.AddInputDataColumn(ref oDtInput, "PROCESS_ID", DBManager.DataTypes.INT, false);
                oTools.AddInputDataColumn(ref oDtInput, "ORDER_GROUP_ACTUAL_ID", DBManager.DataTypes.INT);
                // In this update table ACTIVITY_ID and the columns after it are declared STRING,
                // while the add table declares the same names as INT, DATE and DECIMAL.
                oTools.AddInputDataColumn(ref oDtInput, "ACTIVITY_ID", DBManager.DataTypes.STRING);
                oTools.AddInputDataColumn(ref oDtInput, "DISCIPLINE_CODE", DBManager.DataTypes.STRING);
                oTools.AddInputDataColumn(ref oDtInput, "ACTUAL_DATE", DBManager.DataTypes.STRING);
                oTools.AddInputDataColumn(ref oDtInput, "ACTUAL_DURATION", DBManager.DataTypes.STRING);
                oTools.AddInputDataColumn(ref oDtInput, "BOOKING_CODE_ID", DBManager.DataTypes.STRING);
                oDsInput.Tables.Add(oDtInput);

                //input remove
                oDtInput = new DataTable();
                oDtInput.TableName = "INPUT_REMOVE_ROLE_ACTUAL_DURATION";

                oTools.AddInputDataColumn(ref oDtInput, "PROCESS_ID", DBManager.DataTypes.INT, false);
                oTools.AddInputDataColumn(ref oDtInput, "ORDER_GROUP_ACTUAL_ID", DBManager.DataTypes.INT);
                oDsInput.Tables.Add(oDtInput);

                // Tables[0] is INPUT_MAIN because it was added first, so PROCESS_ID must be unique
                // there, while the add, update and remove tables have no key.
                oDsInput.Tables[0].PrimaryKey = new DataColumn[] { oDsInput.Tables[0].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiag = null;
                oDtInput = null;
            }
            return oDsInput;
        }
        #endregion
    }
}
