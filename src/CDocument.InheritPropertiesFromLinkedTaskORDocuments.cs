/*
 * Copies inherited property values between a document and its linked task, and checks whether an
 * input table already supplies values for those properties. Both methods find the object's
 * GENO_KEY with a lookup query, then call GetObjectPropertiesInherits to get mapping rows that
 * pair a source field name with a destination field name.
 * InheritPropertiesFromLinkedTaskORDocuments reads the current values on both sides and builds an
 * update input set holding only the differing fields plus the origin pair. It passes that set to
 * CWorkBreakdownStructure.ManageTask when given a document id, or to UpdateDocument when given a
 * task id. GetInheritPropertiesFromInput only reports whether any mapped source column holds a
 * non-null value in the first input row. Errors go to moBaton.Messages, and each method brackets
 * its work with diagnosis Begin and End triggers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    /// <summary>
    /// Description: This class manages the CDocument Functionality.
    /// Business rules
    /// </summary>
    public partial class CDocument
    {
        /// <summary>
        /// Inherits the properties from task ORD ocument.
        /// </summary>
        /// <param name="eObjectType">Type of the e object.</param>
        /// <param name="iObjectId">The i object id.</param>
        public CEnumerator.ReturnCode InheritPropertiesFromLinkedTaskORDocuments(CEnumerator.Objects eObjectType, int iObjectId)
        {
            // Returns Success when either branch runs to its break, and also for any eObjectType
            // other than DOCUMENT or WBS, because the switch has no default. Failure means the
            // lookup did not give exactly one row or, for a task, that more than one link row
            // matched. DefaultInError means an invalid id, an exception, or an update call that
            // itself returned DefaultInError.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;

            // Starts as DefaultInError, so every early return reports an error unless Failure is
            // assigned just before it.
            CEnumerator.ReturnCode returnValue = CEnumerator.ReturnCode.DefaultInError;

            List<string> oMessageParameterList = null;
            List<string> oFilter = null;
            DataSet oResultDsRetriveInfo = null;
            List<string> oSQLSet = null;
            DataSet oGetGenoKey = null;

            int iGenoKey = -1;
            DataSet ods = null;

            // Starts as an empty list, not null, so the Count checks below skip the copy when
            // GetObjectPropertiesInherits gives no mapping rows.
            List<string> oFieldtoCopy = new List<string>();
            string sFiled = string.Empty;

            List<string> oOutputCopyFields = new List<string>();
            string sOutputFiled = string.Empty;

            DataSet oWBSSchema = null;
            DataRow oDataRow_WBS = null;
            // Set once at least one field is put into the update row. Without it the update call
            // is skipped, so an object with no changes is not written.
            bool bDataFieldUpdate = false;
            CWorkBreakdownStructure oWorkBreakDownStructure = null;

            DataSet oGetGenoKeyForDoc = null;
            int iIdocId = -1;
            DataSet oRowCountParams = null;

            try
            {
                // The matching End trigger is written in the finally block, so it also runs for
                // the early returns.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                //Implementation
                if (iObjectId < 1)
                {
                    // Ids below 1 are rejected before any database access, with message 2 and
                    // DefaultInError.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 2),
                        "", -1, -1, "", (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.DefaultInError, null);
                    return returnValue;
                }

                oDBManager = new CDBManager(ref moBaton);
                oSQLSet = new List<string>();

                // Only DOCUMENT and WBS are handled. Other object types skip the switch and return
                // Success without touching the database.
                switch (eObjectType)
                {
                    // Document id: values are read from the document side and written onto the
                    // linked task through ManageTask.
                    case CEnumerator.Objects.DOCUMENT:
                        //Get the ref_id based on the document id
                        oFilter = new List<string>();
                        oFilter.Add(iObjectId.ToString());

                        oSQLSet = new List<string>();
                        // Query 423 takes the document id and must return exactly one row carrying
                        // GENO_KEY. Zero or several rows end the call with Failure.
                        oSQLSet.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 423, oFilter));
                        oGetGenoKey = new DataSet();
                        oGetGenoKey = oDBManager.GetData(oSQLSet, false);

                        if (oGetGenoKey != null && oGetGenoKey.Tables.Count > 0 && oGetGenoKey.Tables[0].Rows.Count != 1)
                        {
                            returnValue = CEnumerator.ReturnCode.Failure;
                            return returnValue;
                        }

                        // If GENO_KEY is not an integer, TryParse writes 0 into iGenoKey, and that
                        // value is still passed on.
                        int.TryParse(oGetGenoKey.Tables[0].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);

                        //Copy WBS only related Set of columns
                        if (GetObjectPropertiesInherits(10, iGenoKey, ref ods) == CEnumerator.ReturnCode.Success)
                        {
                            // Mapping rows come from GetObjectPropertiesInherits, called with 10
                            // and the key. Each row pairs a SRC_FIELD_NAME with a DES_FIELD_NAME.
                            if (ods != null && ods.Tables.Count > 0 && ods.Tables[0].Rows.Count > 0)
                            {
                                // Distinct drops repeated names, so the two lists can differ in
                                // length. They only build column lists for the queries; the copy
                                // loop pairs fields by walking the ods rows directly.
                                oFieldtoCopy = ods.Tables[0].AsEnumerable().Select(x => x.Field<string>("SRC_FIELD_NAME")).Distinct().ToList();
                                oOutputCopyFields = ods.Tables[0].AsEnumerable().Select(x => x.Field<string>("DES_FIELD_NAME")).Distinct().ToList();
                            }
                        }

                        if (oFieldtoCopy != null && oFieldtoCopy.Count() > 0)
                        {
                            // Example: sources A and B with destinations C and D give sFiled "A,B"
                            // and sOutputFiled "C,D".
                            sFiled = string.Join(",", oFieldtoCopy);
                            sOutputFiled = string.Join(",", oOutputCopyFields);

                            oFilter = new List<string>();
                            oFilter.Add(iObjectId.ToString());
                            // The first query is query 1, limited to IDOC_ID, DOC_ORIGIN_TYPE,
                            // DOC_ORIGIN and the mapped source columns. Its row is read below as
                            // table 0, the source values.
                            oSQLSet = new List<string>();
                            //for WBS_OBJECTS
                            oSQLSet.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 1, oFilter),
                                "IDOC_ID,DOC_ORIGIN_TYPE,DOC_ORIGIN,  " + sFiled));

                            // Query 424 gets the document id as its first parameter and the
                            // destination list with a leading comma as its second, for example
                            // ",C,D".
                            oFilter.Add("," + sOutputFiled);

                            //For DOCUMENT_METADATA
                            oSQLSet.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 424, oFilter));

                            //Get Data
                            oResultDsRetriveInfo = new DataSet();
                            // Both queries run in one GetData call. Only table 0 is checked for
                            // rows, and Tables[1].Rows[0] is read directly, so a missing row there
                            // ends in the catch block with DefaultInError.
                            oResultDsRetriveInfo = oDBManager.GetData(oSQLSet, false);

                            if (oResultDsRetriveInfo != null && oResultDsRetriveInfo.Tables.Count > 0 && oResultDsRetriveInfo.Tables[0].Rows.Count > 0)
                            {
                                //prepare a input for input schema of WBS MAnage Task
                                oWorkBreakDownStructure = new CWorkBreakdownStructure(ref moBaton);
                                // The UPDATE input schema supplies the INPUT_MAIN and
                                // INPUT_TASK_DETAILS tables. One row is added to each, and both
                                // rows carry PROCESS_ID 1.
                                oWorkBreakDownStructure.GetInputSchemaManageTask(CEnumerator.Task.Operations.UPDATE, ref oWBSSchema);

                                // SKIP_EDIT_SECURITY is added only when the schema lacks it, so
                                // the column is never added twice. The main row then sets it to 1.
                                if (!oWBSSchema.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                                {
                                    oWBSSchema.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));
                                }

                                oDataRow_WBS = oWBSSchema.Tables["INPUT_MAIN"].NewRow();
                                oDataRow_WBS["PROCESS_ID"] = 1;
                                // TASK_ID comes from table 1, so the task updated is the one that
                                // query 424 returns for this document.
                                oDataRow_WBS["TASK_ID"] = oResultDsRetriveInfo.Tables[1].Rows[0]["TASK_ID"].ToString();
                                oDataRow_WBS["SKIP_EDIT_SECURITY"] = 1;
                                oWBSSchema.Tables["INPUT_MAIN"].Rows.Add(oDataRow_WBS);

                                // Columns not set in this row keep their defaults. Only differing
                                // fields and the origin pair are filled in.
                                oDataRow_WBS = oWBSSchema.Tables["INPUT_TASK_DETAILS"].NewRow();

                                oDataRow_WBS["PROCESS_ID"] = 1;
                                if (ods != null && ods.Tables.Count > 0 && ods.Tables[0].Rows.Count > 0)
                                {
                                    for (int iRow = 0; iRow < ods.Tables[0].Rows.Count; iRow++)
                                    {
                                        // ORIGIN_ID is handled specially. DOC_ORIGIN and
                                        // DOC_ORIGIN_TYPE are copied into ORGIN_NAME_CODE and
                                        // DOC_ORGIN_CODE every time, without comparing, so a
                                        // mapping that contains ORIGIN_ID always triggers the
                                        // update.
                                        if (ods.Tables[0].Rows[iRow]["SRC_FIELD_NAME"].ToString() == "ORIGIN_ID")
                                        {
                                            oDataRow_WBS["ORGIN_NAME_CODE"] = oResultDsRetriveInfo.Tables[0].Rows[0]["DOC_ORIGIN"].ToString();
                                            oDataRow_WBS["DOC_ORGIN_CODE"] = oResultDsRetriveInfo.Tables[0].Rows[0]["DOC_ORIGIN_TYPE"].ToString();
                                            bDataFieldUpdate = true;
                                        }
                                        else if (oResultDsRetriveInfo.Tables[0].Rows[0][ods.Tables[0].Rows[iRow]["SRC_FIELD_NAME"].ToString()].ToString()
                                            != oResultDsRetriveInfo.Tables[1].Rows[0][ods.Tables[0].Rows[iRow]["DES_FIELD_NAME"].ToString()].ToString())
                                        {
                                            // Other fields are compared as strings, so DBNull on
                                            // both sides, or DBNull against an empty string,
                                            // counts as equal. Example: source "X" against
                                            // destination "Y" writes "X" into the destination
                                            // column; "X" against "X" leaves it unset.
                                            oDataRow_WBS[ods.Tables[0].Rows[iRow]["DES_FIELD_NAME"].ToString()] = oResultDsRetriveInfo.Tables[0].Rows[0][ods.Tables[0].Rows[iRow]["SRC_FIELD_NAME"].ToString()].ToString();
                                            bDataFieldUpdate = true;
                                        }
                                    }
                                }
                                oWBSSchema.Tables["INPUT_TASK_DETAILS"].Rows.Add(oDataRow_WBS);
                                // AcceptChanges marks the new rows Unchanged before the set is
                                // passed on.
                                oWBSSchema.AcceptChanges();
                                // Only a DefaultInError result from ManageTask aborts with
                                // DefaultInError. Any other result falls through to Success.
                                if (bDataFieldUpdate && oWorkBreakDownStructure.ManageTask(ref oWBSSchema, CEnumerator.Task.Operations.UPDATE) == CEnumerator.ReturnCode.DefaultInError)
                                {
                                    return returnValue;
                                }
                            }
                        }
                        break;
                    // Task id: values are read from the task side and written onto the linked
                    // document through UpdateDocument.
                    case CEnumerator.Objects.WBS:
                        //Get the ref_id based on the task id
                        oFilter = new List<string>();
                        oFilter.Add(iObjectId.ToString());

                        oSQLSet = new List<string>();
                        // Query 427 takes the task id and must return exactly one row carrying
                        // both GENO_KEY and IDOC_ID.
                        oSQLSet.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 427, oFilter));
                        oGetGenoKeyForDoc = new DataSet();
                        oGetGenoKeyForDoc = oDBManager.GetData(oSQLSet, false);

                        if (oGetGenoKeyForDoc != null && oGetGenoKeyForDoc.Tables.Count > 0 && oGetGenoKeyForDoc.Tables[0].Rows.Count != 1)
                        {
                            returnValue = CEnumerator.ReturnCode.Failure;
                            return returnValue;
                        }

                        int.TryParse(oGetGenoKeyForDoc.Tables[0].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);
                        // TryParse leaves 0 in either key when its column is not an integer.
                        // IDOC_ID feeds the link count below.
                        int.TryParse(oGetGenoKeyForDoc.Tables[0].Rows[0]["IDOC_ID"].ToString(), out iIdocId);
                        oRowCountParams = new DataSet();
                        // These three equality filters select WBS_OBJECTS rows for this IDOC_ID
                        // with LINK_TYPE and OBJECT_TYPE both set to the DOCUMENT value. A count
                        // above 1 returns Failure before anything is copied; 0 or 1 continues.
                        CSQLManager.MakeParm(ref oRowCountParams, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INTEGER, iIdocId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref oRowCountParams, "LINK_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, ((int)CEnumerator.Objects.DOCUMENT).ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref oRowCountParams, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, ((int)CEnumerator.Objects.DOCUMENT).ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        if (oDBManager.GetRowCount("WBS_OBJECTS", "TASK_ID", oRowCountParams) > 1)
                        {
                            returnValue = CEnumerator.ReturnCode.Failure;
                            return returnValue;
                        }

                        //Copy WBS only related Set of columns
                        if (GetObjectPropertiesInherits(10, iGenoKey, ref ods) == CEnumerator.ReturnCode.Success)
                        {
                            if (ods != null && ods.Tables.Count > 0 && ods.Tables[0].Rows.Count > 0)
                            {
                                oFieldtoCopy = ods.Tables[0].AsEnumerable().Select(x => x.Field<string>("SRC_FIELD_NAME")).Distinct().ToList();
                                oOutputCopyFields = ods.Tables[0].AsEnumerable().Select(x => x.Field<string>("DES_FIELD_NAME")).Distinct().ToList();
                            }
                        }

                        if (oFieldtoCopy != null && oFieldtoCopy.Count() > 0)
                        {
                            sFiled = string.Join(",", oFieldtoCopy);
                            sOutputFiled = string.Join(",", oOutputCopyFields);

                            oFilter = new List<string>();
                            oFilter.Add(iObjectId.ToString());
                            // Uses the same mapping as the document branch. The first query is WBS
                            // query 4, limited to TASK_ID, ORGIN_NAME_CODE, DOC_ORGIN_CODE and the
                            // source columns. Query 425 supplies IDOC_ID and the current
                            // destination values as table 1.
                            oSQLSet = new List<string>();
                            //for WBS_OBJECTS
                            oSQLSet.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WBS, 4, oFilter),
                                "TASK_ID,ORGIN_NAME_CODE,DOC_ORGIN_CODE,  " + sFiled));

                            oFilter.Add("," + sOutputFiled);

                            //For DOCUMENT_METADATA
                            oSQLSet.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 425, oFilter));

                            //Get Data
                            oResultDsRetriveInfo = new DataSet();
                            oResultDsRetriveInfo = oDBManager.GetData(oSQLSet, false);

                            if (oResultDsRetriveInfo != null && oResultDsRetriveInfo.Tables.Count > 0 && oResultDsRetriveInfo.Tables[0].Rows.Count > 0)
                            {
                                //prepare a input for input schema of WBS MAnage Task
                                oWBSSchema = new DataSet();
                                // The document update schema is used here. Unlike the task branch,
                                // all values go into the single INPUT_MAIN row.
                                oWBSSchema = GetSchemaUpdateDocument();

                                // SKIP_EDIT_METADATA_SECURITY is added only if missing, and the
                                // row sets it to 1.
                                if (!oWBSSchema.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_METADATA_SECURITY"))
                                {
                                    oWBSSchema.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_METADATA_SECURITY", typeof(int));
                                }

                                oDataRow_WBS = oWBSSchema.Tables["INPUT_MAIN"].NewRow();
                                oDataRow_WBS["PROCESS_ID"] = 1;
                                // IDOC_ID comes from table 1, so the document updated is the one
                                // that query 425 returns for this task.
                                oDataRow_WBS["IDOC_ID"] = oResultDsRetriveInfo.Tables[1].Rows[0]["IDOC_ID"].ToString();
                                oDataRow_WBS["SKIP_EDIT_METADATA_SECURITY"] = 1;

                                if (ods != null && ods.Tables.Count > 0 && ods.Tables[0].Rows.Count > 0)
                                {
                                    for (int iRow = 0; iRow < ods.Tables[0].Rows.Count; iRow++)
                                    {
                                        if (ods.Tables[0].Rows[iRow]["SRC_FIELD_NAME"].ToString() == "ORIGIN_ID")
                                        {
                                            // The origin pair is copied the other way round.
                                            // ORGIN_NAME_CODE goes into DOC_ORIGIN. DOC_ORGIN_CODE
                                            // goes into DOC_ORIGIN_TYPE only when it is not
                                            // DBNull; otherwise that column keeps its default. The
                                            // update is forced either way.
                                            oDataRow_WBS["DOC_ORIGIN"] = oResultDsRetriveInfo.Tables[0].Rows[0]["ORGIN_NAME_CODE"].ToString();
                                            if (oResultDsRetriveInfo.Tables[0].Rows[0]["DOC_ORGIN_CODE"] != DBNull.Value)
                                            {
                                                oDataRow_WBS["DOC_ORIGIN_TYPE"] = oResultDsRetriveInfo.Tables[0].Rows[0]["DOC_ORGIN_CODE"];
                                            }
                                            bDataFieldUpdate = true;
                                        }
                                        else if (oResultDsRetriveInfo.Tables[0].Rows[0][ods.Tables[0].Rows[iRow]["SRC_FIELD_NAME"].ToString()].ToString()
                                            != oResultDsRetriveInfo.Tables[1].Rows[0][ods.Tables[0].Rows[iRow]["DES_FIELD_NAME"].ToString()].ToString())
                                        {
                                            // The string comparison works as in the document
                                            // branch. Differing values are written as text into
                                            // the INPUT_MAIN row.
                                            oDataRow_WBS[ods.Tables[0].Rows[iRow]["DES_FIELD_NAME"].ToString()] = oResultDsRetriveInfo.Tables[0].Rows[0][ods.Tables[0].Rows[iRow]["SRC_FIELD_NAME"].ToString()].ToString();
                                            bDataFieldUpdate = true;
                                        }
                                    }
                                }
                                // The row is added only after the loop has filled it.
                                // AcceptChanges then marks it Unchanged.
                                oWBSSchema.Tables["INPUT_MAIN"].Rows.Add(oDataRow_WBS);
                                oWBSSchema.AcceptChanges();
                                // UpdateDocument is called with two false flags. As in the other
                                // branch, only a DefaultInError result aborts.
                                if (bDataFieldUpdate && UpdateDocument(oWBSSchema, false, false) == CEnumerator.ReturnCode.DefaultInError)
                                {
                                    return returnValue;
                                }
                            }
                        }
                        break;
                }
                // Reached after either branch breaks, including when there are no mapping rows or
                // no source data; in that case nothing is written.
                returnValue = CEnumerator.ReturnCode.Success;
            }
            //Exception Section
            catch (Exception oException)
            {
                // Any exception, including a missing table, row or column in the result sets,
                // becomes message 1 with the exception text. returnValue is still DefaultInError
                // here, because Failure and Success are assigned only right before returning.
                oMessageParameterList = new List<string> { oException.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 1,
                    oMessageParameterList), "", -1, -1, "", (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.DefaultInError, null);
                return returnValue;
            }
            //Finally Section
            finally
            {
                // Runs after every return above, including the early ones.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;

                if (oDBManager != null) oDBManager = null;
                if (oMessageParameterList != null) oMessageParameterList = null;
            }

            return returnValue;
        }

        /// <summary>
        /// Identifies task or document properties more than 
        /// </summary>
        /// <param name="eObjectType">DataTable Type of Task or Document</param>
        /// <param name="iObjectId">int value of Task id or Document id</param>
        /// <param name="oDtInputData">DataTable to manage values based on the foreign key lookup.</param>
        /// <returns>Bool Iantifiing the properties inherits more than single input parameter</returns>
        public bool GetInheritPropertiesFromInput(CEnumerator.Objects eObjectType, int iObjectId, DataTable oDtInputData)
        {
            // Returns true when the first row of oDtInputData holds a non-null value in any column
            // the mapping uses as a source. Returns false for an invalid id, a lookup without
            // exactly one row, no mapping rows, other object types, or an exception. Only the
            // invalid id and exception cases add a message.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> oMessageParameterList = null;
            List<string> oSQLSet = null;
            int iGenoKey = -1;
            DataSet ods = null;
            List<string> oFieldtoCopy = new List<string>();
            DataSet oResultDsRetriveInfo = null;
            bool bConatainsInput = false;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                //Implementation
                if (iObjectId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 2),
                        "", -1, -1, "", (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.DefaultInError, null);
                    return bConatainsInput;
                }

                oDBManager = new CDBManager(ref moBaton);
                oSQLSet = new List<string>();

                switch (eObjectType)
                {
                    case CEnumerator.Objects.DOCUMENT:
                        //Get the ref_id based on the document id
                        List<string> oFilter = new List<string>();
                        oFilter.Add(iObjectId.ToString());

                        oSQLSet = new List<string>();
                        oSQLSet.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 423, oFilter));
                        oResultDsRetriveInfo = new DataSet();
                        oResultDsRetriveInfo = oDBManager.GetData(oSQLSet, false);

                        // Same lookup as the document branch of
                        // InheritPropertiesFromLinkedTaskORDocuments. Zero or several rows return
                        // false without a message.
                        if (oResultDsRetriveInfo != null && oResultDsRetriveInfo.Tables.Count > 0 && oResultDsRetriveInfo.Tables[0].Rows.Count != 1)
                        {
                            return bConatainsInput;
                        }

                        int.TryParse(oResultDsRetriveInfo.Tables[0].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);
                        if (GetObjectPropertiesInherits(10, iGenoKey, ref ods) == CEnumerator.ReturnCode.Success)
                        {
                            if (ods != null && ods.Tables.Count > 0 && ods.Tables[0].Rows.Count > 0)
                            {
                                // Only source names are collected; destinations are not needed to
                                // test the input.
                                oFieldtoCopy = ods.Tables[0].AsEnumerable().Select(x => x.Field<string>("SRC_FIELD_NAME")).Distinct().ToList();
                            }
                        }

                        if (oFieldtoCopy != null && oFieldtoCopy.Count() > 0)
                        {
                            // ORIGIN_ID is swapped for DOC_ORIGIN and DOC_ORIGIN_TYPE, the columns
                            // the copy method's document branch reads for it. Example: sources
                            // {ORIGIN_ID, A} become {A, DOC_ORIGIN, DOC_ORIGIN_TYPE}. Remove
                            // deletes one entry, and the list holds no duplicates.
                            if (oFieldtoCopy.Exists(x => x == "ORIGIN_ID"))
                            {
                                oFieldtoCopy.Add("DOC_ORIGIN");
                                oFieldtoCopy.Add("DOC_ORIGIN_TYPE");
                                oFieldtoCopy.Remove("ORIGIN_ID");
                            }

                            for (int iFieldSet = 0; iFieldSet < oFieldtoCopy.Count(); iFieldSet++)
                            {
                                // Columns.Contains is tested first, so Rows[0] is read only for a
                                // column that exists. An input table with that column but no rows
                                // throws, and the catch returns false. The loop does not stop at
                                // the first hit, but the result is the same.
                                if (oDtInputData.Columns.Contains(oFieldtoCopy[iFieldSet]) && oDtInputData.Rows[0][oFieldtoCopy[iFieldSet]] != DBNull.Value)
                                {
                                    bConatainsInput = true;
                                }
                            }
                        }
                        break;
                    case CEnumerator.Objects.WBS:
                        //Get the ref_id based on the task id
                        oFilter = new List<string>();
                        oFilter.Add(iObjectId.ToString());

                        oSQLSet = new List<string>();
                        // Task branch: query 427 by task id gives GENO_KEY. Unlike the copy
                        // method, the link count is not checked here.
                        oSQLSet.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 427, oFilter));
                        oResultDsRetriveInfo = new DataSet();
                        oResultDsRetriveInfo = oDBManager.GetData(oSQLSet, false);

                        if (oResultDsRetriveInfo != null && oResultDsRetriveInfo.Tables.Count > 0 && oResultDsRetriveInfo.Tables[0].Rows.Count != 1)
                        {
                            return bConatainsInput;
                        }

                        int.TryParse(oResultDsRetriveInfo.Tables[0].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);
                        if (GetObjectPropertiesInherits(10, iGenoKey, ref ods) == CEnumerator.ReturnCode.Success)
                        {
                            if (ods != null && ods.Tables.Count > 0 && ods.Tables[0].Rows.Count > 0)
                            {
                                oFieldtoCopy = ods.Tables[0].AsEnumerable().Select(x => x.Field<string>("SRC_FIELD_NAME")).Distinct().ToList();
                            }
                        }

                        if (oFieldtoCopy != null && oFieldtoCopy.Count() > 0 && oFieldtoCopy != null && oFieldtoCopy.Count() > 0)
                        {
                            // For a task the origin pair is ORGIN_NAME_CODE and DOC_ORGIN_CODE,
                            // the task-side columns the copy method's WBS branch reads for
                            // ORIGIN_ID.
                            if (oFieldtoCopy.Exists(x => x == "ORIGIN_ID"))
                            {
                                oFieldtoCopy.Add("ORGIN_NAME_CODE");
                                oFieldtoCopy.Add("DOC_ORGIN_CODE");
                                oFieldtoCopy.Remove("ORIGIN_ID");
                            }

                            for (int iFieldSet = 0; iFieldSet < oFieldtoCopy.Count(); iFieldSet++)
                            {
                                if (oDtInputData.Columns.Contains(oFieldtoCopy[iFieldSet]) && oDtInputData.Rows[0][oFieldtoCopy[iFieldSet]] != DBNull.Value)
                                {
                                    bConatainsInput = true;
                                }
                            }
                        }
                        break;
                }
            }
            //Exception Section
            catch (Exception oException)
            {
                // Exceptions add message 1 with the exception text and report false.
                oMessageParameterList = new List<string> { oException.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 1,
                    oMessageParameterList), "", -1, -1, "", (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.DefaultInError, null);
                return bConatainsInput;
            }
            //Finally Section
            finally
            {
                // Ends the diagnosis on every exit path and clears the local references.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;

                if (oDBManager != null) oDBManager = null;
                if (oMessageParameterList != null) oMessageParameterList = null;
                if (oFieldtoCopy != null) oFieldtoCopy = null;
                if (oResultDsRetriveInfo != null) oResultDsRetriveInfo = null;
                if (ods != null) ods = null;
            }
            return bConatainsInput;
        }
    }
}
