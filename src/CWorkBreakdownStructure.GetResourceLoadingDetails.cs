/*
 * Reads and prepares resource-loading data for the work breakdown structure class. The two readers
 * build SQL with CSQLManager.GetSQL, passing the id as the only parameter. They run it through
 * CDBManager.GetData and hand the resulting DataSet back through a ref argument. They report
 * failure by returning KO and adding messages to moBaton.Messages, not by throwing.
 * GetSchemaManageResourceLoading builds the empty four-table input DataSet for a bulk add, update
 * and remove of resource bookings, and ValidateDataManageResourceLoading checks a filled DataSet
 * of that shape table by table. Every method brackets its work with Entry and Exit diagnosis
 * calls, and the Exit call sits in finally so it also runs on early returns.
 */
#region NameSpaces
using System;
using System.Data;
using System.Collections.Generic;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
#endregion

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Fetches the resource-loading export rows for one task into oDsResourceLoading and
        /// returns OK, or KO with a message on moBaton. Unlike GetResourceLoadingDetails, it keeps
        /// the table names that GetData produces and does not check how many tables came back.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode GetResourceLoadingList(int iTaskId, ref DataSet oDsResourceLoading)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);

            string sSQL = string.Empty;
            List<string> oSQLs = new List<string>();

            List<string> oParamValues = null;
            List<string> osMessageParam = null;
            // Starts as KO, so every exit except the one after a successful GetData reports
            // failure.
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.KO;
            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);

                //input parameter validation
                if (iTaskId < 1)
                {
                    // An id of zero or less is rejected with a MandatoryParameter message. This
                    // return happens before the ref argument is touched, so the caller's DataSet
                    // is unchanged, and finally still logs Exit.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Biz_Logic, CEnumerator.MessageBank.Messages.MandatoryParameter, null));
                    return eReturnCode;
                }

                oParamValues = new List<string>();
                oParamValues.Add(iTaskId.ToString());
                // The caller's DataSet is replaced here, before the query runs, so if GetSQL or
                // GetData throws, the caller is left holding this new empty DataSet instead of the
                // one passed in.
                oDsResourceLoading = new DataSet();
                oSQLs.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Biz_Logic, SQLBank.SQLs.GetResourceLoadingListExport, oParamValues));

                // GetData receives a one-element SQL list, and the DataSet it returns replaces the
                // empty one; OK follows as soon as it returns, whatever DataSet it gives back.
                oDsResourceLoading = oDBManager.GetData(oSQLs, false);
                eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.OK;
            }
            catch (Exception oException)
            {
                // Any exception from GetSQL or GetData is turned into a CatchLog message carrying
                // the exception text. The method then returns KO instead of rethrowing.
                osMessageParam = new List<string>();
                osMessageParam.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Biz_Logic, CEnumerator.MessageBank.Messages.CatchLog, osMessageParam, 1));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oParamValues = null;
                oDiagnostics = null;
                oDBManager = null;
                oSQLs = null;
                osMessageParam = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// This method provides the Details for the Resource Loading Selected.
        /// </summary>
        /// <param name="iBookingId"></param>
        /// <param name="oDsResourceLoading"></param>
        /// <param name="eResourceLoadingProperties"></param>
        /// <returns></returns>
        public Wrench_Shared.CEnumerator.ReturnCode GetResourceLoadingDetails(int iBookingId, ref DataSet oDsResourceLoading, List<Wrench_Shared.CEnumerator.Project.ResourceLoadingProperties> eResourceLoadingProperties = null)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);

            string sSQL = string.Empty;
            List<string> oSQLs = null;

            List<string> oParamValues = null;
            // Created up front but replaced in the catch before it is used.
            List<string> osMessageParam = new List<string>();
            List<string> oTableNames = null;
            // True when both result tables are wanted; see the filter rule below.
            bool bFillDetails = false;
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.KO;
            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);

                //input parameter validation
                if (iBookingId < 1)
                {
                    // Unlike GetResourceLoadingList, a bad id throws here. This method's own catch
                    // handles it, so the caller gets KO and a CatchLog message built from the
                    // exception's Message, not an exception.
                    throw new NucleusException(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Biz_Logic, CEnumerator.MessageBank.Messages.MandatoryParameter, null));
                }
                
                // A null or empty filter, or one containing Details, selects every query. For
                // example, null gives both queries, {DistributionRows} gives only the distribution
                // query, and a non-empty list holding none of Details, ResourceLoadingDetails or
                // DistributionRows gives no query at all.
                if (eResourceLoadingProperties == null || eResourceLoadingProperties.Count <= 0 || eResourceLoadingProperties.Contains(Wrench_Shared.CEnumerator.Project.ResourceLoadingProperties.Details))
                {
                    bFillDetails = true;
                }

                oParamValues = new List<string>();
                oParamValues.Add(iBookingId.ToString());
                oSQLs = new List<string>();
                oTableNames = new List<string>();

                //If Details Enum value contains Wrench_Shared.CEnumerator.Project.ResourceLoadingProperties.ResourceLoadingDetails
                if (bFillDetails || eResourceLoadingProperties.Contains(Wrench_Shared.CEnumerator.Project.ResourceLoadingProperties.ResourceLoadingDetails))
                {
                    // Each query and its table name are appended as a pair, so oSQLs[i] and
                    // oTableNames[i] always correspond; the header query comes first whenever it
                    // is present. The test above reaches its Contains call only when bFillDetails
                    // is false, and then the filter list is known to be non-null and non-empty.
                    oSQLs.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Biz_Logic, SQLBank.SQLs.TB_GetResourceLoadingDetails, oParamValues));
                    oTableNames.Add("RES_LOADING_HDR");
                }
                //If Details Enum value contains Wrench_Shared.CEnumerator.Project.ResourceLoadingProperties.DistributionRows
                if (bFillDetails || eResourceLoadingProperties.Contains(Wrench_Shared.CEnumerator.Project.ResourceLoadingProperties.DistributionRows))
                {
                    // When only DistributionRows is requested this is the sole query, so
                    // DISTRIBUTION_DTL is then table 0.
                    oSQLs.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Biz_Logic, SQLBank.SQLs.TB_GetResourceLoadingDistribution, oParamValues));
                    oTableNames.Add("DISTRIBUTION_DTL");
                }
                
                oDBManager = new CDBManager(ref moBaton);
                // Starts empty so the no-query case returns OK with a DataSet that has no tables.
                oDsResourceLoading = new DataSet();
                
                // oSQLs is never null at this point; the count test is what skips the database
                // call when the filter selected nothing.
                if (oSQLs != null && oSQLs.Count > 0)
                {
                    oDsResourceLoading = oDBManager.GetData(oSQLs, false);
                    // GetData is expected to return one table per query, in query order. A null
                    // result, or fewer tables than names, gives KO with
                    // NoDataReturnedFromDatabase, and the caller keeps whatever GetData returned,
                    // possibly null.
                    if (oDsResourceLoading == null || oDsResourceLoading.Tables.Count < oTableNames.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Biz_Logic, CEnumerator.MessageBank.Messages.NoDataReturnedFromDatabase, null));
                        return eReturnCode;
                    }

                    // Renaming by position relies on that order: with both queries, table 0
                    // becomes RES_LOADING_HDR and table 1 becomes DISTRIBUTION_DTL. Any tables
                    // beyond the count of names keep their original names.
                    for (int iCntr = 0; iCntr < oTableNames.Count; iCntr++)
                    {
                        oDsResourceLoading.Tables[iCntr].TableName = oTableNames[iCntr];
                    }
                }
                

                eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.OK;

            }
            catch (Exception oException)
            {
                // As in GetResourceLoadingList, exceptions end as a CatchLog message and a KO
                // result, and oDsResourceLoading may already have been replaced by then.
                osMessageParam = new List<string>();
                osMessageParam.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Biz_Logic, CEnumerator.MessageBank.Messages.CatchLog, osMessageParam, 1));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oParamValues = null;
                oDiagnostics = null;
                oDBManager = null;
                oSQLs = null;
                osMessageParam = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// This Function returns the schema of Bulk operation
        /// </summary>
        /// <returns></returns>
        public System.Data.DataSet GetSchemaManageResourceLoading()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsManageResourceLoading = null;
            DataTable oDtInput = null;
            // There is no catch block, so an exception from CTools propagates to the caller after
            // finally logs Exit.
            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);
                CTools oTools = new CTools(ref moBaton);
                //Get DataRow for INPUT_MAIN
                oDsManageResourceLoading = new DataSet();
                // Tables are added in the order INPUT_MAIN, INPUT_ADD_RESOURCE_BOOKING,
                // INPUT_UPDATE_RESOURCE_BOOKING, INPUT_REMOVE_RESOURCE_BOOKING.
                // ValidateDataManageResourceLoading looks them up by name and only checks that at
                // least four tables exist.
                oDtInput = new DataTable();
                oDtInput.TableName = "INPUT_MAIN";
                //INITIALISE THE INPUT DATA TABLE: INPUT_MAIN
                oTools.AddInputDataColumn(ref oDtInput, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, false, false, null, null, null, false, false);
                
                oTools.AddInputDataColumn(ref oDtInput, "TASK_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, false, false, null, null, null, false, false);
                
                // BULK_OPERATION_ID differs from PROCESS_ID and TASK_ID in the third
                // AddInputDataColumn argument. The mandatory list that
                // ValidateDataManageResourceLoading uses for this table names only PROCESS_ID and
                // TASK_ID.
                oTools.AddInputDataColumn(ref oDtInput, "BULK_OPERATION_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, true, false, null, null, null, false, false);
                
                oDsManageResourceLoading.Tables.Add(oDtInput);
                

                //Get DataRow for INPUT_ADD_RESOURCE_BOOKING
                oDtInput = new DataTable();
                // Every one of the four tables carries PROCESS_ID, and the add, update and remove
                // validations all list it as mandatory.
                oDtInput.TableName = "INPUT_ADD_RESOURCE_BOOKING";
                //INITIALISE THE INPUT DATA TABLE: INPUT_ADD_RESOURCE_BOOKING
                oTools.AddInputDataColumn(ref oDtInput, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, false, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "RESOURCE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false);
                // Columns in this table carry typed DataTypes (DATE, INT, DECIMAL, STRING),
                // whereas the same-named columns in INPUT_UPDATE_RESOURCE_BOOKING are all declared
                // STRING.
                oTools.AddInputDataColumn(ref oDtInput, "PLAN_START_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "PLAN_FINISH_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "FORECAST_START_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "FORECAST_FINISH_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "ACTIVITY_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "DISCIPLINE_CODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "BUDGETED_DURATION", Wrench_Shared.CEnumerator.DBManager.DataTypes.DECIMAL, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "FORECAST_DURATION", Wrench_Shared.CEnumerator.DBManager.DataTypes.DECIMAL, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "DISTRIBUTION", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "LOADING_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "DISTRIBUTION_MODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "ALPHA_VALUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DECIMAL, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "BETA_VALUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DECIMAL, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "WEEK", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "MONTH_END", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "DISTRIBUTION_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "EARNED_PERCENTAGE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DECIMAL, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "DISTRIBUTION_INTERVAL", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "EARNED_DURATION", Wrench_Shared.CEnumerator.DBManager.DataTypes.DECIMAL, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "ETC_DURATION", Wrench_Shared.CEnumerator.DBManager.DataTypes.DECIMAL, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "BETA_DISTRIBUTION_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, true, false, null, null, null, false, false);


                oDsManageResourceLoading.Tables.Add(oDtInput);
                

                //Get DataRow for INPUT_UPDATE_RESOURCE_BOOKING
                oDtInput = new DataTable();
                // This table has no RESOURCE_ID column; its rows are identified by BOOKING_ID
                // instead.
                oDtInput.TableName = "INPUT_UPDATE_RESOURCE_BOOKING";
                //INITIALISE THE INPUT DATA TABLE: INPUT_UPDATE_RESOURCE_BOOKING
                oTools.AddInputDataColumn(ref oDtInput, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, false, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "BOOKING_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, false, false, null, null, null, false, false);
                // From here on every column is STRING, including the dates, ids and durations that
                // INPUT_ADD_RESOURCE_BOOKING types as DATE, INT or DECIMAL.
                oTools.AddInputDataColumn(ref oDtInput, "PLAN_START_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "PLAN_FINISH_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "FORECAST_START_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "FORECAST_FINISH_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "ACTIVITY_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "DISCIPLINE_CODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "BUDGETED_DURATION", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "FORECAST_DURATION", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "DISTRIBUTION", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "LOADING_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "DISTRIBUTION_MODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "ALPHA_VALUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "BETA_VALUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "WEEK", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "MONTH_END", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "DISTRIBUTION_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "EARNED_PERCENTAGE", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "DISTRIBUTION_INTERVAL", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "EARNED_DURATION", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "ETC_DURATION", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "BETA_DISTRIBUTION_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false);
                oDsManageResourceLoading.Tables.Add(oDtInput);

                //Get DataRow for INPUT_REMOVE_RESOURCE_BOOKING
                oDtInput = new DataTable();
                // Remove rows carry only PROCESS_ID and BOOKING_ID.
                oDtInput.TableName = "INPUT_REMOVE_RESOURCE_BOOKING";
                oTools.AddInputDataColumn(ref oDtInput, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, false, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtInput, "BOOKING_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, false, false, null, null, null, false, false);
               
                // After this table is added, INPUT_MAIN gets PROCESS_ID as its primary key, so
                // ADO.NET then rejects a null PROCESS_ID or a second INPUT_MAIN row with the same
                // PROCESS_ID.
                oDsManageResourceLoading.Tables.Add(oDtInput);

                //Set PRIMARY KEY Columns
                oDsManageResourceLoading.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsManageResourceLoading.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                // oDsManageResourceLoading is not cleared here, so the built DataSet is still
                // returned after Exit is logged.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDtInput = null;
            }
            return oDsManageResourceLoading;
        }

        /// <summary>
        /// This function validates dataset schema for ManageResourceLoading
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateDataManageResourceLoading(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            // Starts as OK, unlike in the readers, and any failed check switches it to KO.
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.OK;
            string sTable = string.Empty;
            string sMandatolyColumnList = string.Empty;
            string sPrimaryKeyColumnList = string.Empty;
            List<CMessage> oMessages = null;
            List<string> osMessageParam = null;
            // Defaults to true so that skipping the INPUT_ADD_RESOURCE_BOOKING check does not fail
            // validation.
            bool bIsValidDataTable = true;
            // This flag and the next are always assigned before the final test, so their false
            // defaults never decide the result.
            bool bValidDataTable_UpdateRecord = false;
            bool bValidDataTable_RemoveRecord = false;
            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);
                //Input Dataset Validation
                if (oDsInput != null)
                {
                    // Only the table count is checked here. Tables are then fetched by name, so
                    // their order does not matter but their names do.
                    if (oDsInput.Tables.Count < 4)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Scheduling_Management, CEnumerator.MessageBank.Messages.InvalidInputDataset, null, 1));
                        eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.KO;
                        return eReturnCode;
                    }

                    // Table-level messages are gathered here and copied onto moBaton.Messages in
                    // finally, so they are kept even if a later step throws. In that case they
                    // land after the CatchLog message.
                    oMessages = new List<CMessage>();
                    oTools = new CTools(ref moBaton);            

                    //Validate Data of DataTable INPUT_MAIN
                    sTable = "INPUT_MAIN";
                    sMandatolyColumnList = "PROCESS_ID,TASK_ID";
                    sPrimaryKeyColumnList = "PROCESS_ID";
                    // INPUT_MAIN requires PROCESS_ID and TASK_ID and uses PROCESS_ID as its key
                    // list.
                    bool bValidDataTable = oTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.Manage_Profile, ref oMessages, ref oDsInput, sTable, sMandatolyColumnList, sPrimaryKeyColumnList);


                    // The add table is validated only when INPUT_MAIN passed and the add table has
                    // rows; an empty add table leaves bIsValidDataTable true. If no table has this
                    // name, the Rows access throws and the catch returns KO.
                    if (bValidDataTable && oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows.Count > 0)
                    {
                        //Validate Data of DataTable INPUT_ADD_RESOURCE_BOOKING
                        sTable = "INPUT_ADD_RESOURCE_BOOKING";
                        sMandatolyColumnList = "PROCESS_ID,RESOURCE_ID,PLAN_START_DATE,PLAN_FINISH_DATE,ACTIVITY_ID,DISCIPLINE_CODE,BUDGETED_DURATION,FORECAST_DURATION,DISTRIBUTION\r\n                                            ,LOADING_TYPE,DISTRIBUTION_MODE,ALPHA_VALUE,BETA_VALUE,WEEK,MONTH_END,DISTRIBUTION_DATE,EARNED_PERCENTAGE,FORECAST_START_DATE\r\n                                            ,FORECAST_FINISH_DATE,DISTRIBUTION_INTERVAL,EARNED_DURATION,ETC_DURATION,BETA_DISTRIBUTION_TYPE";
                        // Add rows are keyed on the three columns PROCESS_ID, RESOURCE_ID and
                        // BUDGETED_DURATION together.
                        sPrimaryKeyColumnList = "PROCESS_ID,RESOURCE_ID,BUDGETED_DURATION";
                        bIsValidDataTable = oTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.Manage_Profile, ref oMessages, ref oDsInput, sTable, sMandatolyColumnList, sPrimaryKeyColumnList);
                    }

                    //Validate Data of DataTable INPUT_UPDATE_RESOURCE_BOOKING
                    sTable = "INPUT_UPDATE_RESOURCE_BOOKING";
                    sMandatolyColumnList = "PROCESS_ID,BOOKING_ID,PLAN_START_DATE,PLAN_FINISH_DATE,ACTIVITY_ID,DISCIPLINE_CODE,BUDGETED_DURATION,FORECAST_DURATION,DISTRIBUTION\r\n                                        ,LOADING_TYPE,DISTRIBUTION_MODE,ALPHA_VALUE,BETA_VALUE,WEEK,MONTH_END,DISTRIBUTION_DATE,EARNED_PERCENTAGE,FORECAST_START_DATE\r\n                                        ,FORECAST_FINISH_DATE,DISTRIBUTION_INTERVAL,EARNED_DURATION,ETC_DURATION,BETA_DISTRIBUTION_TYPE";
                    // The update and remove tables are validated unconditionally and with a null
                    // key list, so their messages are collected even when INPUT_MAIN failed.
                    bValidDataTable_UpdateRecord = oTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.Manage_Profile, ref oMessages, ref oDsInput, sTable, sMandatolyColumnList, null);

                    //Validate Data of DataTable INPUT_REMOVE_RESOURCE_BOOKING
                    sTable = "INPUT_REMOVE_RESOURCE_BOOKING";
                    sMandatolyColumnList = "PROCESS_ID,BOOKING_ID";
                    bValidDataTable_RemoveRecord = oTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.Manage_Profile, ref oMessages, ref oDsInput, sTable, sMandatolyColumnList, null);

                    // All four flags must hold for OK. For example, a valid main table, an empty
                    // add table, a valid update table and a failed remove check give KO.
                    if (!bValidDataTable || !bIsValidDataTable || !bValidDataTable_UpdateRecord || !bValidDataTable_RemoveRecord)
                    {
                        eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.KO;
                    }
                }
                else
                {
                    // A null DataSet is reported as MandatoryParameter under Biz_Logic, while a
                    // DataSet with too few tables gets InvalidInputDataset under
                    // Scheduling_Management.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Biz_Logic, CEnumerator.MessageBank.Messages.MandatoryParameter, null, 1));
                    eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.KO;
                }
            }
            catch (Exception oException)
            {
                // KO is forced here because eReturnCode may still hold its initial OK.
                eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.KO;
                osMessageParam = new List<string>();
                osMessageParam.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Biz_Logic, CEnumerator.MessageBank.Messages.CatchLog, osMessageParam, 1));
            }
            finally
            {
                // oMessages is still null after the early return for too few tables, so nothing is
                // copied in that case.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oTools = null;
                oMessages = null;
                osMessageParam = null;
            }
            return eReturnCode;
        }
    }
}
