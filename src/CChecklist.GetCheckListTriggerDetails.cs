/*
 * Fetches a checklist trigger's data and lists the columns of a DataSet that hold values.
 * GetCheckListTriggerDetails reads a trigger ID, a thumbnail flag and section codes from the
 * request, and turns the filter criteria into an AND clause. It then collects one named SQLClass
 * per selected section (header, details, attachment details, images) for a single GetData call.
 * For images it narrows the selected columns and sorts them by ATTACHED_ON.
 * GetAllNotNullColumnNames walks every table of a DataSet and records, under each table name, the
 * columns with at least one non-null value, each wrapped in a marker string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_MessageBank;
using static Wrench_Shared.CEnumerator;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator.DBManager;
using System.Data.SqlClient;
using Wrench_DataContract.Utilities;
using OrderBy = Wrench_Shared.CEnumerator.DBManager.OrderBy;
namespace PelvaNix
{
    /// <summary>
    /// Business engine for checklists
    /// </summary>
    public partial class CChecklist
    {
        #region Business Methods

        /// <summary>
        /// Returns null and sets ProcessStatus to Failure when the request, its property list or
        /// the trigger ID is missing; otherwise it returns the GetData result. The success path
        /// returns from inside try, but the finally block still logs the end of business logic.
        /// </summary>
        public DataResponse GetCheckListTriggerDetails(DataRequest oCheckListHistoryRequest)
        {
            CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
            DataResponse OResponse = null;
            List<string> odataParams = null;
            List<string> oSplitParams = null;
            string sFilterCondition = string.Empty;
            string stumbnailcondition = string.Empty;
            long nExcludeThumbnail = -1;
            long nCheckListTriggerID = -1;
            List<long> lstExcludeData = null;
            List<SQLClass> oSQLGroup = null;
            CUtility oUtilities = null;
            bool bExecuteAll = false;
            try
            {
                moDiagnostics.WrenchDiagnosis(DiagnosisTrigger.StartOfBusinessLogic);
                if (oCheckListHistoryRequest == null || oCheckListHistoryRequest.objectProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHECKLISTTRGGERDETAILS, 2, null), "", -1);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
                    return OResponse;
                }

                moDiagnostics.WrenchDiagnosis(DiagnosisTrigger.StartOfBusinessLogic);
                lstExcludeData = new List<long>();
                for (var i = 0; i < oCheckListHistoryRequest.objectProperties.Count; i++)
                {
                    // Names are compared in upper case and values must be longs. The last
                    // CHECKLIST_TRIGGER_ID and EXCLUDE_THUMBNAIL entries win, while
                    // CHECKLIST_PROPERTIES codes accumulate.
                    if ((oCheckListHistoryRequest.objectProperties[i].PROPERTY is string) && ((oCheckListHistoryRequest.objectProperties[i].PROPERTY).ToUpper() == "CHECKLIST_TRIGGER_ID") && oCheckListHistoryRequest.objectProperties[i].PROPERTY_VALUE is long)
                    {
                        nCheckListTriggerID = oCheckListHistoryRequest.objectProperties[i].PROPERTY_VALUE;

                    }
                    if ((oCheckListHistoryRequest.objectProperties[i].PROPERTY is string) && ((oCheckListHistoryRequest.objectProperties[i].PROPERTY).ToUpper() == "EXCLUDE_THUMBNAIL") && oCheckListHistoryRequest.objectProperties[i].PROPERTY_VALUE is long)
                    {
                        nExcludeThumbnail = oCheckListHistoryRequest.objectProperties[i].PROPERTY_VALUE;

                    }
                    if ((oCheckListHistoryRequest.objectProperties[i].PROPERTY is string) && ((oCheckListHistoryRequest.objectProperties[i].PROPERTY).ToUpper() == "CHECKLIST_PROPERTIES") && oCheckListHistoryRequest.objectProperties[i].PROPERTY_VALUE is long)
                    {
                        lstExcludeData.Add(oCheckListHistoryRequest.objectProperties[i].PROPERTY_VALUE);
                    }
                }
                oUtilities = new CUtility(ref moBaton);
                if (oCheckListHistoryRequest.filterCriteria != null && oCheckListHistoryRequest.filterCriteria.Count > 0)
                {
                    sFilterCondition = oUtilities.MakeFilterCondition(oCheckListHistoryRequest.filterCriteria);
                    // Same wrapping as the other checklist queries: a condition X becomes " AND (
                    // X )" so it can be appended to each template's WHERE clause.
                    if (sFilterCondition.Length > 0)
                    {
                        sFilterCondition = " AND " + "( " + sFilterCondition + " )";
                    }
                }
                // Only negative IDs are rejected here, so a trigger ID of 0 passes. The value -1
                // means no valid ID was sent.
                if (nCheckListTriggerID < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHECKLISTENGINE, 2, null), "", -1);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
                    return OResponse;
                }
                CDBManager odDBManager;
                odDBManager = new CDBManager(ref moBaton);
                OResponse = new DataResponse();
                CTools orTools;
                orTools = new CTools(ref moBaton);
                oSQLGroup = new List<SQLClass>();
                // Codes 0, 1, 3 and 4 select header, details, attachment details and images. Any
                // other code, such as 2, selects nothing, and an empty list selects all four.
                if (lstExcludeData == null || lstExcludeData.Count <1)
                {
                    bExecuteAll = true;
                }
                if(lstExcludeData.Contains(0)|| bExecuteAll)
                {
                    oSplitParams = new List<string>();
                    oSplitParams.Add(nCheckListTriggerID.ToString());
                    if (sFilterCondition.Length > 0)
                    {
                        oSplitParams.Add(sFilterCondition);

                    }
                    else
                    {
                        oSplitParams.Add(string.Empty);
                    }
                    // TableName labels each result set in the response. The header, details and
                    // attachment templates all take the trigger ID, then the filter or an empty
                    // string.
                    oSQLGroup.Add(new SQLClass { Query = CSQLManager.GetSQL(Modules.CHECKLISTTRGGERDETAILS, 84, oSplitParams), TableName = "CHECKLIST_TRIGGER_HEADER" });
                }
                if (lstExcludeData.Contains(1) || bExecuteAll)
                {
                    oSplitParams = new List<string>();
                    oSplitParams.Add(nCheckListTriggerID.ToString());
                    if (sFilterCondition.Length > 0)
                    {
                        oSplitParams.Add(sFilterCondition);

                    }
                    else
                    {
                        oSplitParams.Add(string.Empty);
                    }
                    oSQLGroup.Add(new SQLClass { Query = CSQLManager.GetSQL(Modules.CHECKLISTTRGGERDETAILS, 82, oSplitParams), TableName = "CHECKLIST_TRIGGER_DETAILS" });
                }
                if (lstExcludeData.Contains(3) || bExecuteAll)
                {
                    oSplitParams = new List<string>();
                    oSplitParams.Add(nCheckListTriggerID.ToString());
                    if (sFilterCondition.Length > 0)
                    {
                        oSplitParams.Add(sFilterCondition);

                    }
                    else
                    {
                        oSplitParams.Add(string.Empty);
                    }
                    oSQLGroup.Add(new SQLClass { Query = CSQLManager.GetSQL(Modules.CHECKLISTTRGGERDETAILS, 83, oSplitParams), TableName = "CHECKLIST_TRIGGER_ATTACHMENT_DETAILS" });
                }
                
                if (lstExcludeData.Contains(4) || bExecuteAll)
                {
                    oSplitParams = new List<string>();
                    oSplitParams.Add(nCheckListTriggerID.ToString());
                    // A null or empty filter becomes "", so the template still gets two
                    // parameters.
                    oSplitParams.Add((string.IsNullOrEmpty(sFilterCondition)) ? "" : sFilterCondition);
                    // Only the value 1 drops the BASE64_STRING column and returns a flag in its
                    // place: 1 when BASE64_STRING is non-empty, 0 when it is null or empty. Any
                    // other value, including -1 when the property is absent, returns the full
                    // BASE64_STRING.
                    if (nExcludeThumbnail == 1)
                    {
                        stumbnailcondition = "TRIGGER_ATTACHMENTS_ID,CHECKLIST_TRIGGER_ID,FILE_ID,UPLOADED_BY,FILE_UPLOADED_ON,FILE_NAME, UPLOADED_BY_USER,ATTACHED_ON,ATTACHED_BY,ATTACHED_BY_USER_NAME,CASE WHEN ISNULL(BASE64_STRING,'') ='' THEN 0 ELSE 1 END IS_THUMBNAIL_EXITS ";
                    }
                    else
                    {
                        stumbnailcondition = "TRIGGER_ATTACHMENTS_ID,CHECKLIST_TRIGGER_ID,FILE_ID,UPLOADED_BY,FILE_UPLOADED_ON,FILE_NAME, UPLOADED_BY_USER,ATTACHED_ON,ATTACHED_BY,ATTACHED_BY_USER_NAME,BASE64_STRING";
                    }

                    // The calls run from the inside out: GetSQL fills the template, FilterFields
                    // limits it to the chosen column list, and MakeOrder adds ascending ordering
                    // by ATTACHED_ON.
                    oSQLGroup.Add(new SQLClass { Query = CSQLManager.MakeOrder(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.CHECKLISTTRGGERDETAILS, 85, oSplitParams), stumbnailcondition), "ATTACHED_ON", OrderBy.Ascending), TableName = "IMAGES" });
                }
                 
                // All selected statements run in one GetData call.
                OResponse = odDBManager.GetData(oSQLGroup);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Success;
                return OResponse;
            }
            catch (Exception oException)
            {

                // The response returned after an exception is null or empty, depending on whether
                // it was created before the failure.
                odataParams = new List<string>();
                odataParams.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHECKLISTTRGGERDETAILS, 1, odataParams), "", -1);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                moDiagnostics.WrenchDiagnosis(DiagnosisTrigger.EndOfBusinessLogic);
                odataParams = null;
                moDiagnostics = null;
                oSplitParams = null;
            }
            return OResponse;
        }

        /// <summary>
        /// Always returns Success. Exceptions, such as one from a null oDsInput, are not caught
        /// here and reach the caller. The method only adds to diColumnNames and never reassigns it.
        /// </summary>
        public ReturnCode GetAllNotNullColumnNames(DataSet oDsInput, ref Dictionary<string, List<string>> diColumnNames)
        {
            foreach (DataTable dtTable in oDsInput.Tables)
            {
                List<string> colNames = new List<string>();
                foreach (System.Data.DataColumn dataColumn in dtTable.Columns)
                {
                    // The first count is the number of rows where the column is null and the
                    // second is the total row count; they differ only when at least one value is
                    // non-null. In a 3-row table, a column with 2 nulls (2 vs 3) is kept, and an
                    // all-null column (3 vs 3) is skipped.
                    int iCountNonNULLCount = dtTable.AsEnumerable().Where(r => r.IsNull(dataColumn.ColumnName)).Select(r => r[dataColumn.ColumnName]).Count();
                    int iCountTotal = dtTable.AsEnumerable().Select(r => r[dataColumn.ColumnName]).Count();
                    if (iCountNonNULLCount != iCountTotal)
                    {
                        colNames.Add("*_NCS_SINGLE_QUOTES_*" + dataColumn.ColumnName + "*_NCS_SINGLE_QUOTES_*");
                    }

                }
                // A table is added only if the dictionary exists, its name is not already a key,
                // and it has at least one kept column. So the first table with a given name wins,
                // and an empty table is never added because both of its counts are 0.
                if (diColumnNames != null && !diColumnNames.Keys.Contains(dtTable.TableName) && colNames.Count > 0)
                {
                    diColumnNames.Add(dtTable.TableName, colNames);
                }
            }
            return ReturnCode.Success;
        }

        #endregion
    }
}
