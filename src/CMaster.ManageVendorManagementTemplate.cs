/*
 * Imports defect categories in bulk, keeps the stored level code and description columns of a
 * defect category in step with its parent, and builds the SQL for vendor management template
 * properties. The bulk import first orders the request so that in-request parents come first. It
 * then creates the items one by one and, after each parent is created, points that parent's
 * pending children at the id it was given. Progress and status for each item go through the shared
 * moBaton messages, and through UpdateBulkOperation when a bulk operation id is supplied. The
 * template method runs no SQL: it appends insert or update statements, with their LOV rows, to the
 * caller's list for the caller to run.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_Radar;

using static Wrench_Shared.CEnumerator.Masters;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary>
        /// Returns null when the request has no list. If an exception is thrown before the response
        /// is built, it also returns null. Otherwise it returns a response whose ObjectInfo holds
        /// one entry for each item that was created, pairing its PROCESS_ID with the new
        /// DEFECT_CATEGORY_ID. Failed items are reported only through moBaton.Messages, keyed by
        /// ProcessId.
        /// </summary>
        public Wrench_DataContract.Utilities.ProcessResponse BulkImportDefectCategory(DefectCategoryRequest oDefectCategoryRequest)
        {
            CDiagnostics cDiagnosis = new CDiagnostics(ref moBaton);
            CUtility objCutility = null;
            CTools objTools = null;
            List<DefectCategory> defectCategory = null;
            ProcessResponse oReturn = null;
            Wrench_DataContract.Utilities.ObjectInfo objinfo = null;
            int iCount;
            DataSet DSBulkOperation;
            DataRow Row;
            int iBulkOperationId = -1;
            int iTotalProcessCount = 0;
            int iBulkOperationStatus = -1;
            int ErrorCount = 0;

            try
            {
                cDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);
                // A null list is rejected before any helper is built, and the caller gets null
                // rather than an empty response.
                if (oDefectCategoryRequest.defectCategories == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.MASTERS, 2), "", -1, -1, "", 1, null, MessageType.Error, null);
                    moBaton.Messages.ProcessStatus = -1;
                    return oReturn;
                }
                CDBManager dbManager = new CDBManager(ref moBaton);
                objTools = new CTools(ref moBaton);
                objCutility = new CUtility(ref moBaton);

                defectCategory = new List<DefectCategory>();
                // Items are processed in ascending SL_NO, except that a parent in the same request
                // is moved ahead of any child that points at it. A child whose parent was not
                // saved is not created, so it never keeps the raw SL_NO as its parent id.
                defectCategory = OrderParentsFirst(oDefectCategoryRequest.defectCategories.OrderBy(x => x.SL_NO).ToList());
                // These are items whose PARENT_CATEGORY_ID matches the SL_NO of another item in
                // this request, so the value is a request-local reference and not a stored id. A
                // PARENT_CATEGORY_ID that matches no SL_NO here is passed to creation unchanged.
                List<DefectCategory> unresolved = defectCategory.Where(x => x.PARENT_CATEGORY_ID != null && defectCategory.Any(p => p != x && p.SL_NO == x.PARENT_CATEGORY_ID)).ToList();


                oReturn = new ProcessResponse();
                oReturn.ObjectInfo = new List<Wrench_DataContract.Utilities.ObjectInfo>();

                // With no BULK_OPERATION_ID the id stays -1. Like zero or any negative id, this
                // turns off every UpdateBulkOperation call below.
                if (oDefectCategoryRequest.BULK_OPERATION_ID != null)
                {
                    iBulkOperationId = oDefectCategoryRequest.BULK_OPERATION_ID.Value;
                }
                // OrderParentsFirst keeps every input item, so this equals the number of items in
                // the request.
                iTotalProcessCount = defectCategory.Count;
                if (iBulkOperationId > 0)
                {
                    DSBulkOperation = new DataSet();
                    DSBulkOperation = objCutility.GetSchemaBulkOperation();
                    // The INPUT_MAIN row sets only TOTAL_COUNT here. Later rows set PROCESS_COUNT
                    // after each item and PROCESS_STATUS at the end, each against the same
                    // BULK_OPERATION_ID.
                    Row = DSBulkOperation.Tables["INPUT_MAIN"].NewRow();
                    Row["PROCESS_ID"] = 1;
                    Row["BULK_OPERATION_ID"] = iBulkOperationId;
                    Row["TOTAL_COUNT"] = iTotalProcessCount;
                    DSBulkOperation.Tables["INPUT_MAIN"].Rows.Add(Row);
                    objCutility.UpdateBulkOperation(DSBulkOperation);
                }
                for (iCount = 0; iCount < defectCategory.Count; iCount++)
                {
                    // ProcessId is set before creation so that messages and ProcessStatus for this
                    // item are recorded under it. A null PROCESS_ID makes .Value throw, which ends
                    // the loop in the catch below without the final status update.
                    moBaton.Messages.ProcessId = defectCategory[iCount].PROCESS_ID.Value;
                    // The && short-circuits, so an item still waiting on an in-request parent is
                    // never sent to CreateDefectCategory. On Pass, the code below reads
                    // DEFECT_CATEGORY_ID.Value, so a passing create is expected to have filled it
                    // in.
                    if (!unresolved.Contains(defectCategory[iCount]) && CreateDefectCategory(defectCategory[iCount]) == CEnumerator.ReturnCode.Pass)
                    {
                        // Each child waiting on this parent has its SL_NO reference replaced by
                        // the new id and is released from unresolved, so it is created when the
                        // loop reaches it. For example, if the parent with SL_NO 1 is saved as id
                        // 57, a child with PARENT_CATEGORY_ID 1 is sent with 57.
                        defectCategory.ForEach(x =>
                        {
                            if (unresolved.Contains(x) && x.PARENT_CATEGORY_ID == defectCategory[iCount].SL_NO)
                            {
                                x.PARENT_CATEGORY_ID = defectCategory[iCount].DEFECT_CATEGORY_ID;
                                unresolved.Remove(x);
                            }
                        });
                        moBaton.Messages.ProcessStatus = 1;
                        objinfo = new Wrench_DataContract.Utilities.ObjectInfo();
                        objinfo.ProcessId = defectCategory[iCount].PROCESS_ID.Value;
                        objinfo.ObjectId = defectCategory[iCount].DEFECT_CATEGORY_ID.Value;
                        oReturn.ObjectInfo.Add(objinfo);
                    }
                    else
                    {
                        // Only the ProcessStatus for the current ProcessId is marked -1 here. The
                        // remaining items are still attempted, and children of a failed parent
                        // are marked failed without being created.
                        if (unresolved.Contains(defectCategory[iCount]))
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.MASTERS, 3), "", -1, -1, "", 1, null, MessageType.Error, null);
                        // This branch covers both an unresolved item and a create that did not
                        // Pass. Message 3 is added only for the unresolved case; a failed create
                        // adds no message here.
                        moBaton.Messages.ProcessStatus = -1;
                    }
                    // PROCESS_COUNT is iCount + 1 after every item, whether it passed or failed,
                    // so the last update equals TOTAL_COUNT.
                    if (iBulkOperationId > 0)
                    {
                        DSBulkOperation = new DataSet();
                        DSBulkOperation = objCutility.GetSchemaBulkOperation();
                        Row = DSBulkOperation.Tables["INPUT_MAIN"].NewRow();
                        Row["PROCESS_ID"] = 1;
                        Row["BULK_OPERATION_ID"] = iBulkOperationId;
                        Row["PROCESS_COUNT"] = (iCount + 1);
                        DSBulkOperation.Tables["INPUT_MAIN"].Rows.Add(Row);
                        objCutility.UpdateBulkOperation(DSBulkOperation);
                    }
                }

                //Compute BULK_OPERATION status
                ErrorCount = moBaton.Messages.ResponseProcessStatus.Where(x => x.Value == -1).Count();
                // For example, with 4 items, 4 statuses at -1 give -1, 1 to 3 give -3, and none
                // give 1.
                if (ErrorCount > 0)
                {
                    if (ErrorCount == iTotalProcessCount)
                        iBulkOperationStatus = -1;  //100% Failed
                    else
                        iBulkOperationStatus = -3;  //Failed for some items
                }
                else
                    iBulkOperationStatus = 1;  //100% Success
                // This update is reached only when the loop finishes. After an exception the catch
                // skips it, and the bulk operation keeps its last PROCESS_COUNT.
                if (iBulkOperationId > 0)
                {
                    DSBulkOperation = new DataSet();
                    DSBulkOperation = objCutility.GetSchemaBulkOperation();
                    Row = DSBulkOperation.Tables["INPUT_MAIN"].NewRow();
                    Row["PROCESS_ID"] = 1;
                    Row["BULK_OPERATION_ID"] = iBulkOperationId;
                    Row["PROCESS_STATUS"] = iBulkOperationStatus;
                    DSBulkOperation.Tables["INPUT_MAIN"].Rows.Add(Row);
                    objCutility.UpdateBulkOperation(DSBulkOperation);
                }
            }
            catch (Exception ex)
            {
                // Only the text is added here, and ProcessStatus is left as it was. The method
                // still returns oReturn, which may be partly filled or null.
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                // The Exit call pairs with the Entry call at the start, and it runs on every
                // return path, including the early null return.
                cDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                cDiagnosis = null;
                defectCategory = null;
                objCutility = null;
                defectCategory = null;

                objinfo = null;
                Row = null;
                DSBulkOperation = null;
            }

            return oReturn;
        }

        /// <summary>
        /// Picks, one at a time, the first remaining item that has no parent still waiting in the
        /// list. Ties therefore keep the input SL_NO order, and every item is output exactly once.
        /// When every remaining item waits on another (a cycle), remaining[0] is taken so the loop
        /// still ends. Both members of such a cycle stay unresolved in the caller and are never
        /// created.
        /// </summary>
        private static List<DefectCategory> OrderParentsFirst(List<DefectCategory> items)
        {
            List<DefectCategory> ordered = new List<DefectCategory>();
            List<DefectCategory> remaining = new List<DefectCategory>(items);
            while (remaining.Count > 0)
            {
                // Example: for SL_NO 1 (parent 3), 2 and 3, item 1 is blocked by 3, so 2 is taken
                // first, then 3, then 1, giving 2, 3, 1.
                DefectCategory next = remaining.FirstOrDefault(x => x.PARENT_CATEGORY_ID == null || !remaining.Any(p => p != x && p.SL_NO == x.PARENT_CATEGORY_ID)) ?? remaining[0];
                ordered.Add(next);
                remaining.Remove(next);
            }
            return ordered;
        }

        /// <summary>
        /// Writes a category's LEVEL_CODE_n and LEVEL_DESC_n columns. INSERT copies the parent's
        /// levels below this category's level and adds its own code and description at its level.
        /// UPDATE rewrites only its own level. Returns Pass on success, Error for any other
        /// operation, and Fail for an id of zero or less, a failed execution or an exception.
        /// </summary>
        private CEnumerator.ReturnCode ManageDefectCategoryLevel(int iDefectCategoryId, CEnumerator.Masters.Operations eOperations)
        {
            CDiagnostics cDiagnosis = new CDiagnostics(ref moBaton);
            CDBManager objDbManager = null;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Fail;
            List<string> oParam = null;
            List<string> sParam = null;
            List<string> sQuery = new List<string>();
            string Query = string.Empty;
            DataSet oDsCategories = null;
            DataSet oDsResult = null;
            DataSet oDsSetParm = null;
            int iCategoryLevel = -1;
            string q = string.Empty;
            int iParentCategoryId = -1;
            string CategoryDesc = string.Empty;
            string CategoryCode = string.Empty;
            List<Wrench_DataContract.Utilities.SQL> sqls = null;
            string SQL = string.Empty;
            try
            {
                cDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);
                objDbManager = new CDBManager(ref moBaton);
                // Ids of zero or less are rejected before any query runs.
                if (iDefectCategoryId <= 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.MASTERS, 2), "", -1, -1, "", 1, null, MessageType.Error, null);
                    return eReturnCode;
                }
                switch (eOperations)
                {
                    case CEnumerator.Masters.Operations.INSERT:
                        oParam = new List<string>();
                        oParam.Add(iDefectCategoryId.ToString());
                        // SQL 231 is run for this category, filtered to its parent id, description
                        // and code.
                        q = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.MASTERS, 231), "PARENT_CATEGORY_ID,CATEGORY_DESCRIPTION,CATEGORY_CODE");
                        oDsResult = new DataSet();
                        sqls = new List<Wrench_DataContract.Utilities.SQL>();
                        sqls.Add(new Wrench_DataContract.Utilities.SQL() { Query = q, Parameter = oParam });
                        oDsResult = objDbManager.GetData(sqls, false);
                        if (oDsResult != null && oDsResult.Tables.Count > 0 && oDsResult.Tables[0].Rows.Count > 0)
                        {
                            // If no row comes back, iParentCategoryId stays -1. If a row comes
                            // back with an empty parent, TryParse fails and sets it to 0.
                            int.TryParse(oDsResult.Tables[0].Rows[0]["PARENT_CATEGORY_ID"].ToString(), out iParentCategoryId);
                            CategoryDesc = oDsResult.Tables[0].Rows[0]["CATEGORY_DESCRIPTION"].ToString();
                            CategoryCode = oDsResult.Tables[0].Rows[0]["CATEGORY_CODE"].ToString();
                        }

                        oDsCategories = new DataSet();
                        CSQLManager.MakeParm(ref oDsCategories, "DEFECT_CATEGORY_ID", DBManager.DataTypes.Number, iDefectCategoryId.ToString(), DBManager.DBOperators.Equals);
                        objDbManager.GetFieldValue("DEFECT_CATEGORY_MASTER", "CATEGORY_LEVEL", ref iCategoryLevel, oDsCategories);

                        Query = string.Empty;
                        sParam = new List<string>();
                        // The second run of SQL 231 is for the parent and is not filtered, so its
                        // row supplies every LEVEL_CODE_n and LEVEL_DESC_n column to copy.
                        sParam.Add(iParentCategoryId.ToString());
                        SQL = CSQLManager.GetSQL(Modules.MASTERS, 231);
                        oDsResult = new DataSet();
                        sqls = new List<Wrench_DataContract.Utilities.SQL>();
                        sqls.Add(new Wrench_DataContract.Utilities.SQL() { Query = SQL, Parameter = sParam });
                        oDsResult = objDbManager.GetData(sqls, false);
                        // The SET list starts empty, so it holds only the columns this method
                        // adds.
                        oDsSetParm = null;
                        if (oDsResult != null && oDsResult.Tables.Count > 0 && oDsResult.Tables[0].Rows.Count > 0)
                        {
                            // Example: at level 2, iCount runs 0 and 1, copying the parent's
                            // LEVEL_CODE_0, LEVEL_CODE_1 and their descriptions. At level 0
                            // nothing is copied. If the parent row is missing, only this
                            // category's own level is written.
                            for (int iCount = 0; iCount <= iCategoryLevel - 1; iCount++)
                            {
                                CSQLManager.MakeParm(ref oDsSetParm, "LEVEL_CODE_" + iCount, DBManager.DataTypes.String, oDsResult.Tables[0].Rows[0]["LEVEL_CODE_" + iCount.ToString()].ToString(), DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref oDsSetParm, "LEVEL_DESC_" + iCount, DBManager.DataTypes.String, oDsResult.Tables[0].Rows[0]["LEVEL_DESC_" + iCount.ToString()].ToString(), DBManager.DBOperators.Equals);
                            }
                        }
                        // The category's own code and description go in the column at its own
                        // level index, after the inherited ones.
                        CSQLManager.MakeParm(ref oDsSetParm, "LEVEL_CODE_" + iCategoryLevel, DBManager.DataTypes.String, CategoryCode, DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsSetParm, "LEVEL_DESC_" + iCategoryLevel, DBManager.DataTypes.String, CategoryDesc, DBManager.DBOperators.Equals);
                        Query = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsSetParm);
                        sParam = new List<string>();
                        sParam.Add(Query);
                        sParam.Add(iDefectCategoryId.ToString());
                        SQL = CSQLManager.GetSQL(Modules.MASTERS, 1054, sParam);
                        // A failed update adds COMMON message 26 and returns Fail.
                        if (objDbManager.ExecuteSQL(SQL) != CEnumerator.ReturnCode.Pass)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.COMMON, 26), "", -1, -1, "", 1, null, MessageType.Error, null);
                            return eReturnCode;
                        }
                        break;
                    case CEnumerator.Masters.Operations.UPDATE:
                        oParam = new List<string>();
                        oParam.Add(iDefectCategoryId.ToString());
                        // UPDATE reads CATEGORY_LEVEL from the same row. INSERT reads it through
                        // GetFieldValue on DEFECT_CATEGORY_MASTER.
                        q = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.MASTERS, 231), "PARENT_CATEGORY_ID,CATEGORY_DESCRIPTION,CATEGORY_CODE,CATEGORY_LEVEL");
                        oDsResult = new DataSet();
                        sqls = new List<Wrench_DataContract.Utilities.SQL>();
                        sqls.Add(new Wrench_DataContract.Utilities.SQL() { Query = q, Parameter = oParam });
                        oDsResult = objDbManager.GetData(sqls, false);
                        if (oDsResult != null && oDsResult.Tables.Count > 0 && oDsResult.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDsResult.Tables[0].Rows[0]["CATEGORY_LEVEL"].ToString(), out iCategoryLevel);
                            CategoryDesc = oDsResult.Tables[0].Rows[0]["CATEGORY_DESCRIPTION"].ToString();
                            CategoryCode = oDsResult.Tables[0].Rows[0]["CATEGORY_CODE"].ToString();
                        }
                        // An empty code or description is left out, so blank values never
                        // overwrite the stored level columns. If both are empty, no SQL runs and
                        // the method still returns Pass.
                        if (CategoryCode.Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsSetParm, "LEVEL_CODE_" + iCategoryLevel, DBManager.DataTypes.String, CategoryCode, DBManager.DBOperators.Equals);
                        }
                        if (CategoryDesc.Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsSetParm, "LEVEL_DESC_" + iCategoryLevel, DBManager.DataTypes.String, CategoryDesc, DBManager.DBOperators.Equals);
                        }
                        if (oDsSetParm != null && oDsSetParm.Tables.Count > 0 && oDsSetParm.Tables[0].Rows.Count > 0)
                        {
                            Query = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsSetParm);
                            sParam = new List<string>();
                            sParam.Add(Query.ToString());
                            sParam.Add(iDefectCategoryId.ToString());
                            sQuery.Add(CSQLManager.GetSQL(Modules.MASTERS, 1055, sParam));
                            if (sQuery.Count > 0)
                            {
                                // A failed update returns Fail without adding a message.
                                if (objDbManager.ExecuteSQL(sQuery) != CEnumerator.ReturnCode.Pass)
                                {
                                    return eReturnCode;
                                }
                            }
                        }
                        break;
                    default:
                        // Any operation other than INSERT or UPDATE returns Error, which is
                        // distinct from Fail.
                        return CEnumerator.ReturnCode.Error;
                }
                eReturnCode = CEnumerator.ReturnCode.Pass;
            }
            catch (Exception ex)
            {
                // The exception text goes into MASTERS message 1, and eReturnCode is still Fail.
                List<string> eParam = new List<string>();
                eParam.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.MASTERS, 1, eParam), "", -1, -1, "", 1, null, MessageType.Error, null);
            }
            finally
            {
                cDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                cDiagnosis = null;

                sQuery = null;
                objDbManager = null;
                oDsCategories = null;
                oDsResult = null;
                sParam = null;
                oParam = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Tables[0] holds one row per property, and Tables[1] holds LOV rows matched to a property
        /// by TEMPLATE_PROPERTY_NAME. Tables[1] must exist whenever Tables[0] has rows. When
        /// iOperationId is 1, properties whose names already exist on the template get update
        /// statements; every other row gets a new id and an insert. Statements appended before an
        /// exception stay in sQuery.
        /// </summary>
        public CEnumerator.ReturnCode ManageVendorManagementTemplate(DataSet oDsVendorManagementTempateData, int iTemplateId, int iOperationId, ref List<string> sQuery)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Fail;

            CDiagnostics cDiagnosis = new CDiagnostics(ref moBaton);
            CDBManager objDbManager = new CDBManager(ref moBaton);
            CTools objTools = new CTools(ref moBaton);
            CDocument objDocument = new CDocument(ref moBaton);

            DataSet oDsTemp = new DataSet();

            CFileManager objFileManager = new CFileManager(ref moBaton);

            System.Collections.Generic.List<string> sParam = null;
            System.Collections.Generic.List<string> sRefParam = null;

            int iTemplatePropertyId = 0;

            string sTemplatePropertyName = string.Empty;
            string sDataType = string.Empty;

            CUtility objCutility = new CUtility(ref moBaton);

            DataSet oDsAppendix = null;

            List<string> oParameter = null;

            int iCount = 0;

            DataRow dMainRow = null;
            DataRow[] drMultipleRows = new DataRow[0];

            try
            {

                DataSet oData = new DataSet();

                cDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);

                oParameter = new List<string>();

                oDsAppendix = new DataSet();

                
                // Empty input adds VENDOR_MANAGEMENT message 2 and returns Fail, with nothing
                // appended.
                if (oDsVendorManagementTempateData == null || oDsVendorManagementTempateData.Tables.Count == 0 || oDsVendorManagementTempateData.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.VENDOR_MANAGEMENT, 2), "", -1, -1, "", 1, null, MessageType.Error, null);
                    return eReturnCode;
                }

                // Existing properties are loaded only for operation 1. For any other operation,
                // every row is treated as new.
                if (iOperationId == 1)
                {
                    sParam = new List<string>();
                    sParam.Add(iTemplateId.ToString());
                    oParameter.Add(CSQLManager.GetSQL(Modules.MASTERS, 269, sParam));
                    oDsAppendix = objDbManager.GetData(oParameter, false);

                    // With no result tables there is no way to match names, so it returns Fail
                    // with message 63 before appending anything.
                    if(oDsAppendix  == null || oDsAppendix.Tables.Count == 0)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.VENDOR_MANAGEMENT, 63), "", -1, -1, "", 1, null, MessageType.Error, null);
                        return eReturnCode;
                    }
                }


                int AttributeCount;
                int.TryParse(oDsVendorManagementTempateData.Tables[0].Rows.Count.ToString(), out AttributeCount);


                for (iCount = 0; iCount < AttributeCount; iCount++)
                {
                    // The id is reset for each row so that a match found for the previous property
                    // does not turn this one into an update.
                    iTemplatePropertyId = 0;
                    oData = new DataSet();

                    dMainRow = oDsVendorManagementTempateData.Tables[0].Rows[iCount];

                    if (iOperationId == 1)
                    {
                        // Single quotes in the name are doubled so that the DataTable.Select
                        // filter expression stays valid. The first matching row supplies the
                        // existing id, and the comparison follows the table's CaseSensitive
                        // setting.
                        DataRow[] dExistingRow = oDsAppendix.Tables[0].Select("TEMPLATE_PROPERTY_NAME='" + dMainRow["TEMPLATE_PROPERTY_NAME"].ToString().Replace("'", "''") + "'");
                        if (dExistingRow.Count() > 0)
                        {
                            int.TryParse(dExistingRow[0]["TEMPLATE_PROPERTY_ID"].ToString(), out iTemplatePropertyId);
                        }
                    }



                    // The same parameter set serves both the insert and the SET clause of the
                    // update. TEMPLATE_PROPERTY_ID is added only on the insert path, so an update
                    // never changes it.
                    CSQLManager.MakeParm(ref oData, "TEMPLATE_ID", DBManager.DataTypes.Number, iTemplateId.ToString(), DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oData, "TEMPLATE_PROPERTY_NAME", DBManager.DataTypes.String, dMainRow["TEMPLATE_PROPERTY_NAME"].ToString(), DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oData, "TEMPLATE_PROPERTY_DESC", DBManager.DataTypes.String, dMainRow["TEMPLATE_PROPERTY_DESC"].ToString(), DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oData, "TEMPLATE_PROPERTY_TYPE", DBManager.DataTypes.String, dMainRow["TEMPLATE_PROPERTY_TYPE"].ToString(), DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oData, "SL_NO", DBManager.DataTypes.Number, dMainRow["SL_NO"].ToString(), DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oData, "GROUP_NAME", DBManager.DataTypes.String, dMainRow["GROUP_NAME"].ToString(), DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oData, "DATA_TYPE", DBManager.DataTypes.Number, dMainRow["DATA_TYPE"].ToString(), DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oData, "IS_MANDATORY", DBManager.DataTypes.Number, dMainRow["IS_MANDATORY"].ToString(), DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oData, "MAX_SCORE", DBManager.DataTypes.Decimal, dMainRow["MAX_SCORE"].ToString(), DBManager.DBOperators.Equals);

                    //get the multiple values
                    drMultipleRows = null;
                    // LOV rows are matched to this property by name, with the same quote doubling
                    // as above.
                    drMultipleRows = oDsVendorManagementTempateData.Tables[1].Select("TEMPLATE_PROPERTY_NAME='" + dMainRow["TEMPLATE_PROPERTY_NAME"].ToString().Replace("'", "''") + "'");

                    if (iTemplatePropertyId == 0)
                    {
                        // A new id is taken from GetNextId as each statement is built, before any
                        // SQL runs. The LOV rows below use this id.
                        iTemplatePropertyId = GetNextId(CEnumerator.Masters.Identifiers.TEMPLATE_PROPERTY_ID, 1);

                        CSQLManager.MakeParm(ref oData, "TEMPLATE_PROPERTY_ID", DBManager.DataTypes.Number, iTemplatePropertyId.ToString(), DBManager.DBOperators.Equals);
                        sQuery.Add(CSQLManager.GetSQL("TEMPLATE_PROPERTIES", oData));

                    }
                    else
                    {
                        sRefParam = new List<string>();
                        sRefParam.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oData));
                        sRefParam.Add(iTemplateId.ToString());
                        sRefParam.Add(iTemplatePropertyId.ToString());

                        // SQL 1065 receives the SET clause, then the template id, then the
                        // property id, in that order.
                        sQuery.Add(CSQLManager.GetSQL(Modules.MASTERS, 1065, sRefParam));
                    }





                    // SQL 2004 is appended before the LOV inserts only when the property has LOV
                    // rows. With none, no LOV statement is appended for this property.
                    if (drMultipleRows != null && drMultipleRows.Count() > 0)
                    {
                        sRefParam = new List<string>();
                        sRefParam.Add(iTemplateId.ToString());
                        sRefParam.Add(iTemplatePropertyId.ToString());
                        sQuery.Add(CSQLManager.GetSQL(Modules.VENDOR_MANAGEMENT, 2004, sRefParam));

                        for (int i = 0; i < drMultipleRows.Length; i++)
                        {
                            // A DBNull LOV_ID gives an empty string from ToString, so the length
                            // test skips those rows as well as blank ones.
                            if (drMultipleRows[i]["LOV_ID"] != null && drMultipleRows[i]["LOV_ID"].ToString().Trim().Length > 0)
                            {
                                // A fresh DataSet keeps the property columns above out of the LOV
                                // insert.
                                oData = new DataSet();

                                CSQLManager.MakeParm(ref oData, "TEMPLATE_ID", DBManager.DataTypes.Number, iTemplateId.ToString(), DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref oData, "TEMPLATE_PROPERTY_ID", DBManager.DataTypes.Number, iTemplatePropertyId.ToString(), DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref oData, "LOV_ID", DBManager.DataTypes.Number, drMultipleRows[i]["LOV_ID"].ToString(), DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref oData, "LOV_VALUE", DBManager.DataTypes.String, drMultipleRows[i]["LOV_VALUE"].ToString(), DBManager.DBOperators.Equals);

                                sQuery.Add(CSQLManager.GetSQL("TEMPLATE_PROPERTY_LOV", oData));
                            }
                        }
                    }
                }
                // Pass only means every row was turned into statements, since none of them has run
                // yet.
                eReturnCode = CEnumerator.ReturnCode.Pass;

            }
            catch (Exception ex)
            {
                // The exception text goes into MASTERS message 1. The method returns Fail, and
                // statements already appended to sQuery are left there.
                List<string> eParam = new List<string>();
                eParam.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.MASTERS, 1, eParam), "", -1, -1, "", 1, null, MessageType.Error, null);
            }
            finally
            {
                cDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                cDiagnosis = null;

                objDbManager = null;

                oDsTemp = null;

                sParam = null;
                sRefParam = null;

                // Setting the parameter to null changes only the local reference, and the caller's
                // DataSet is unaffected.
                oDsVendorManagementTempateData = null;

                dMainRow = null;
                drMultipleRows = null;
            }
            return eReturnCode;
        }
    }
}
