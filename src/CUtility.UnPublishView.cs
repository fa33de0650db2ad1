/*
 * Withdraws a view's publication from user groups and provides the helpers around it: an input
 * schema, input validation, lookups of whether and where a view is published, a four-part usage
 * query, and creation of a bulk-operation record. UnPublishView is the entry point for the
 * withdrawal. It checks the input shape, runs ValidateDataUnPublishView, reads the first
 * INPUT_MAIN row, builds a list of SQL statements from numbered templates for each group row, and
 * runs the whole list in one ExecuteSQL call. Every method shares the moBaton context with the
 * helper objects it creates, and brackets its work with Start and End diagnosis calls. Methods
 * with a catch block report failure as a Failure code plus a critical message on moBaton. The
 * schema builder, IsAlreadyPublished, GetPublishedViewDetails and GetViewUsageInfo have no catch,
 * so their exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract;
using Newtonsoft.Json;
using Microsoft;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Identity.Client;
using Wrench_Radar;


namespace PelvaNix
{
    public partial class CUtility
    {
        #region Unpublish View
        /// <summary>
        /// Get the schema for the UnPublishView
        /// </summary>
        /// <returns>Returns the schema required for UnPublishView</returns>
        public DataSet GetSchemaUnPublishView()
        {
            // Builds the empty input DataSet that callers fill for UnPublishView. INPUT_MAIN
            // carries the view, an optional object and the EXTEND_TO_CHILD flag.
            // INPUT_UNPUBLISH_USER_GROUP carries the group codes. The fourth AddInputDataColumn
            // argument is false only for PROCESS_ID, VIEW_ID and GROUP_CODE; what that flag does
            // is decided inside CTools.
            CDiagnostics objDiag = new CDiagnostics(ref moBaton);
            DataTable oDataTable = null;
            DataSet oDsSchema = null;
            try
            {
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                CTools objTools = new CTools(ref moBaton);

                oDsSchema = new DataSet();

                #region INPUT_MAIN Table

                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_MAIN";

                objTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER, false);
                objTools.AddInputDataColumn(ref oDataTable, "VIEW_ID", CEnumerator.DBManager.DataTypes.INTEGER, false);
                objTools.AddInputDataColumn(ref oDataTable, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INTEGER);
                objTools.AddInputDataColumn(ref oDataTable, "EXTEND_TO_CHILD", CEnumerator.DBManager.DataTypes.INTEGER);

                oDsSchema.Tables.Add(oDataTable);
                #endregion
                #region INPUT_UNPUBLISH_USER_GROUP Table

                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_UNPUBLISH_USER_GROUP";

                objTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER, false);
                objTools.AddInputDataColumn(ref oDataTable, "GROUP_CODE", CEnumerator.DBManager.DataTypes.VARCHAR, false);


                oDsSchema.Tables.Add(oDataTable);

                #endregion

                // The key is set only after both tables are in the DataSet, and it covers
                // PROCESS_ID alone. A second INPUT_MAIN row with the same PROCESS_ID is therefore
                // refused by the DataTable. The group table has no key, so one process may list
                // any number of groups.
                oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                // Runs on success and on exception, so each Start diagnosis is matched by an End.
                // With no catch, an error while building the schema skips the return and reaches
                // the caller.
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                objDiag = null;
                oDataTable = null;
            }
            return oDsSchema;
        }
        /// <summary>
        /// This methods validates the data DataSet that is sent to the service for UnPublish View.
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns>Returns CEnumerator.ReturnCode type where Pass is 1 and Fail is -1</returns>
        private CEnumerator.ReturnCode ValidateDataUnPublishView(DataSet oDsInput)
        {
            CDiagnostics objDiag = new CDiagnostics(ref moBaton);
            // Starts at Failure and becomes Success only when both table checks pass. A null
            // DataSet or any exception leaves it at Failure.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            string sTableName = string.Empty;
            string sColName = string.Empty;
            string sPKeyCol = string.Empty;
            List<CMessage> oErrors = null;
            List<string> sPlaceHolders = null;
            bool bValidate = false;
            bool bValidate2 = false;

            try
            {
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (oDsInput != null)
                {
                    // Table-check messages are gathered here first. The finally block copies them
                    // into moBaton.Messages whether the checks pass, fail or throw.
                    oErrors = new List<CMessage>();
                    //Validating whether all tables are present
                    if (oDsInput.Tables.Count < 1)
                    {
                        // Logs critical message 36 but does not return, so both table checks below
                        // still run on a DataSet with no tables.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BOF, 36, null), string.Empty, -1, -1, string.Empty, CEnumerator.MessageSeverity.CRITICAL, null, CEnumerator.MessageType.FAILED, null, CEnumerator.ReturnCode.Failure);
                    }

                    CTools objCTools = new CTools(ref moBaton);
                    //Validating the Main Input Table
                    sTableName = "INPUT_MAIN";
                    sColName = "PROCESS_ID,VIEW_ID,OBJECT_ID,EXTEND_TO_CHILD";
                    // For INPUT_MAIN the last argument lists PROCESS_ID and VIEW_ID. OBJECT_ID and
                    // EXTEND_TO_CHILD appear only in the allowed column list.
                    sPKeyCol = "PROCESS_ID,VIEW_ID";
                    bValidate = objCTools.ValidateInputDataTable(CEnumerator.Modules.BOF, ref oErrors, ref oDsInput, sTableName, sColName, sPKeyCol);
                    //Validate Roles table
                    sTableName = "INPUT_UNPUBLISH_USER_GROUP";
                    sColName = "PROCESS_ID,GROUP_CODE";
                    // When the group table is missing or has no rows, the check below gets an
                    // empty string as its last argument. When rows are present it gets PROCESS_ID
                    // and GROUP_CODE.
                    if (oDsInput.Tables["INPUT_UNPUBLISH_USER_GROUP"] != null && oDsInput.Tables["INPUT_UNPUBLISH_USER_GROUP"].Rows.Count > 0)
                    {
                        sPKeyCol = "PROCESS_ID,GROUP_CODE";
                    }
                    else
                    {
                        sPKeyCol = string.Empty;
                    }
                    // Both checks always run even if the first one fails, so messages for both
                    // tables are gathered in one pass.
                    bValidate2 = objCTools.ValidateInputDataTable(CEnumerator.Modules.BOF, ref oErrors, ref oDsInput, sTableName, sColName, sPKeyCol);
                    if (bValidate && bValidate2)
                    {
                        eReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BOF, 002, null), string.Empty, -1, -1, string.Empty, CEnumerator.MessageSeverity.CRITICAL, null, CEnumerator.MessageType.FAILED, null, CEnumerator.ReturnCode.Failure);
                }
            }
            catch (Exception objException)
            {
                sPlaceHolders = new List<string>();
                sPlaceHolders.Add(objException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BOF, 1, sPlaceHolders), string.Empty, -1, -1, string.Empty, CEnumerator.MessageSeverity.CRITICAL, null, CEnumerator.MessageType.FAILED, null, CEnumerator.ReturnCode.Failure);
            }
            finally
            {
                // The catch block runs before this one, so any exception message is already on
                // moBaton ahead of the table-check messages added here.
                if (oErrors != null && oErrors.Count > 0)
                {
                    moBaton.Messages.AddRange(oErrors);
                }
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                objDiag = null;
                oErrors = null;
                sPlaceHolders = null;
            }
            return eReturnCode;
        }
        /// <summary>
        /// Removes all view dependants after validation
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode UnPublishView(DataSet oDsInput)
        {
            // Returns Success only when at least one statement was built and ExecuteSQL reports
            // Success. Every other path returns Failure.
            CDiagnostics objDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            CDBManager objDBManager = null;
            List<string> sPlaceHolders = null;
            List<string> sDMLList = null;
            List<string> sValueList = null;
            int iViewId = -1;
            int iObjectId = -1;
            int iExtendToChild = -1;
            try
            {
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                objDBManager = new CDBManager(ref moBaton);
                // Rejects a null DataSet, or one with a missing or empty INPUT_MAIN, before
                // validation runs. Message 002 is logged and Failure returned. The Contains test
                // keeps the Rows access from failing on a missing table.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BOF, 002, null), string.Empty, -1, -1, string.Empty, CEnumerator.MessageSeverity.CRITICAL, null, CEnumerator.MessageType.FAILED, null, CEnumerator.ReturnCode.Failure);
                    return eReturnCode;
                }

                // Validation has already put its own messages on moBaton, so this path returns
                // Failure without adding one.
                if (ValidateDataUnPublishView(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return eReturnCode;
                }
                // Only the first INPUT_MAIN row is read. int.TryParse sets the out value to 0 when
                // parsing fails, and DBNull.ToString() gives an empty string. So a null cell
                // yields 0, not -1: a null OBJECT_ID means no object, and a null EXTEND_TO_CHILD
                // selects the view-only branch below.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["VIEW_ID"].ToString(), out iViewId);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString(), out iObjectId);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXTEND_TO_CHILD"].ToString(), out iExtendToChild);

                // Statements for every group row are collected here and run together in one
                // ExecuteSQL call at the end.
                sDMLList = new List<string>();

                //Only View info
                if (iExtendToChild == 0)
                {
                    //UnPublish view for each group code
                    if (oDsInput.Tables.Contains("INPUT_UNPUBLISH_USER_GROUP") && oDsInput.Tables["INPUT_UNPUBLISH_USER_GROUP"].Rows.Count > 0)
                    {
                        // Each group row gets template 2050 (object, view, group) when OBJECT_ID
                        // is above 0, then template 2005 (view, group, object condition). Example:
                        // view 5, object 12 and groups A and B give four statements in the order
                        // 2050 A, 2005 A, 2050 B, 2005 B. With object 0 only the two 2005
                        // statements are built.
                        for (int i = 0; i < oDsInput.Tables["INPUT_UNPUBLISH_USER_GROUP"].Rows.Count; i++)
                        {
                            //To remove the data entry with object, if it exists
                            if (iObjectId > 0)
                            {
                                sValueList = new List<string>();
                                sValueList.Add(iObjectId.ToString());
                                sValueList.Add(iViewId.ToString());
                                // Single quotes in the group code are doubled before the value
                                // goes into SQL text, as SQL string literals require. For example,
                                // AB'C becomes AB''C.
                                sValueList.Add(oDsInput.Tables["INPUT_UNPUBLISH_USER_GROUP"].Rows[i]["GROUP_CODE"].ToString().Replace("'", "''"));
                                sDMLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BOF, 2050, sValueList));
                            }
                            //To remove the data entry without object
                            sValueList = new List<string>();
                            sValueList.Add(iViewId.ToString());
                            sValueList.Add(oDsInput.Tables["INPUT_UNPUBLISH_USER_GROUP"].Rows[i]["GROUP_CODE"].ToString().Replace("'", "''"));
                            if (iObjectId > 0)
                            {
                                // The third value is a comparison fragment, not a bare number. It
                                // is " = 12" for object 12, or " IS NULL" when no object is given,
                                // so the template always receives a complete comparison.
                                sValueList.Add(" = " + iObjectId.ToString());
                            }
                            else
                            {
                                sValueList.Add(" IS NULL");

                            }
                            sDMLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BOF, 2005, sValueList));
                        }
                    }
                }
                else
                {
                    //If Parent Object Info is not required then unpublish only for the selected tree objects.
                    if (oDsInput.Tables.Contains("INPUT_UNPUBLISH_USER_GROUP") && oDsInput.Tables["INPUT_UNPUBLISH_USER_GROUP"].Rows.Count > 0)
                    {
                        // Every non-zero EXTEND_TO_CHILD lands here, negative values included.
                        // With an object, each group gets four statements in this order: 2054,
                        // 2053, 2050, then 2005. Without an object only 2005 is built, just as in
                        // the view-only branch.
                        for (int i = 0; i < oDsInput.Tables["INPUT_UNPUBLISH_USER_GROUP"].Rows.Count; i++)
                        {
                            //To remove the data entry with object, if it exists
                            if (iObjectId > 0)
                            {
                                sValueList = new List<string>();
                                sValueList.Add(iObjectId.ToString());
                                sValueList.Add(iViewId.ToString());
                                sValueList.Add(oDsInput.Tables["INPUT_UNPUBLISH_USER_GROUP"].Rows[i]["GROUP_CODE"].ToString().Replace("'", "''"));

                                // Templates 2054 and 2053 are given the same value list instance,
                                // so the list must not change between the two GetSQL calls.
                                sDMLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BOF, 2054, sValueList));//Child Info
                                sDMLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BOF, 2053, sValueList));// Child objects
                            }
                            //To remove the data entry with object, if it exists
                            if (iObjectId > 0)
                            {
                                sValueList = new List<string>();
                                sValueList.Add(iObjectId.ToString());
                                sValueList.Add(iViewId.ToString());
                                sValueList.Add(oDsInput.Tables["INPUT_UNPUBLISH_USER_GROUP"].Rows[i]["GROUP_CODE"].ToString().Replace("'", "''"));
                                sDMLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BOF, 2050, sValueList));//Child Info without object
                            }
                            //To remove the data entry without object
                            sValueList = new List<string>();
                            sValueList.Add(iViewId.ToString());
                            sValueList.Add(oDsInput.Tables["INPUT_UNPUBLISH_USER_GROUP"].Rows[i]["GROUP_CODE"].ToString().Replace("'", "''"));
                            if (iObjectId > 0)
                            {
                                sValueList.Add(" = " + iObjectId.ToString());
                            }
                            else
                            {
                                sValueList.Add(" IS NULL");

                            }
                            sDMLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BOF, 2005, sValueList));//Default Info
                        }
                    }

                }

                // If no group rows were supplied, the list stays empty and nothing runs. The
                // method then returns Failure without adding a message.
                if (sDMLList.Count > 0)
                {
                    // The whole list goes to ExecuteSQL in one call, and Success is returned only
                    // if that call reports Success.
                    if (objDBManager.ExecuteSQL(sDMLList) == CEnumerator.ReturnCode.Success)
                    {
                        eReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
            }
            catch (Exception objException)
            {
                // Any exception, including one from GetSQL or ExecuteSQL, becomes critical message
                // 1 carrying the exception text, and Failure is returned.
                sPlaceHolders = new List<string>();
                sPlaceHolders.Add(objException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BOF, 1, sPlaceHolders), string.Empty, -1, -1, string.Empty, CEnumerator.MessageSeverity.CRITICAL, null, CEnumerator.MessageType.FAILED, null, CEnumerator.ReturnCode.Failure);
            }
            finally
            {
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                objDiag = null;
                objDBManager = null;
                sPlaceHolders = null;
                sDMLList = null;
                sValueList = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Check whether the same is already Published
        /// </summary>
        /// <returns></returns>
        public bool IsAlreadyPublished(int iViewID, int iGroupCode, int iOjectId = 0)
        {
            // Returns true only when the first result row has a COUNT above 0. A null result, no
            // tables, no rows, or a COUNT that does not parse all give false. Database and
            // template errors are not caught and reach the caller.
            CDiagnostics objDiag = new CDiagnostics(ref moBaton);
            DataSet oDsResult = null;
            List<string> sPlaceHolders = null;
            String sSQL = String.Empty;
            int iMatched_Count = -1;
            bool bValidate = false;
            try
            {
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // A negative view or group code logs message 2 but does not stop the method; the
                // query still runs with those values.
                if ((iViewID < 0) || (iGroupCode < 0))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BOF, 2, null), string.Empty, -1, -1, string.Empty, CEnumerator.MessageSeverity.CRITICAL, null, CEnumerator.MessageType.FAILED, null, CEnumerator.ReturnCode.Failure);

                }
                oDsResult = new DataSet();
                CDBManager objDBManager = new CDBManager(ref moBaton);
                sPlaceHolders = new List<string>();
                sPlaceHolders.Add(iViewID.ToString());
                sPlaceHolders.Add(iGroupCode.ToString());
                // An object id of 0 or less counts as no object. The third placeholder becomes "IS
                // NULL" here, with no leading space, unlike UnPublishView. Otherwise it is " = "
                // followed by the id.
                if (iOjectId > 0)
                {
                    sPlaceHolders.Add(" = " + iOjectId.ToString());
                }
                else
                {
                    sPlaceHolders.Add("IS NULL");
                }
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BOF, 189, sPlaceHolders);
                oDsResult = new DataSet();
                oDsResult = objDBManager.GetData(sSQL, false);
                if (oDsResult != null && oDsResult.Tables.Count > 0 && oDsResult.Tables[0].Rows.Count > 0)
                {
                    // A DBNull COUNT parses as 0 and gives false. A result with no COUNT column
                    // makes the indexer throw, and that exception reaches the caller.
                    int.TryParse(oDsResult.Tables[0].Rows[0]["COUNT"].ToString(), out iMatched_Count);
                    if (iMatched_Count > 0)
                    {
                        bValidate = true;
                    }
                }
            }
            finally
            {
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                objDiag = null;
            }
            return bValidate;
        }

        /// <summary>
        /// Get Published View Details
        /// </summary>
        /// <param name="iViewId"></param>
        /// <returns></returns>
        public DataSet GetPublishedViewDetails(int iViewId, int iObjectId = 0)
        {
            CDiagnostics objDiag = new CDiagnostics(ref moBaton);
            DataSet oDsViewDetails = null;
            List<string> sPlaceHolders = null;
            String sSQL = String.Empty;
            try
            {
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // A negative view id throws NucleusException with message 2. Nothing catches it
                // here, so only the End diagnosis in finally runs before it reaches the caller.
                if (iViewId < 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BOF, 2, null));
                }
                CDBManager objDBManager = new CDBManager(ref moBaton);
                oDsViewDetails = new DataSet();
                sPlaceHolders = new List<string>();
                sPlaceHolders.Add(iViewId.ToString());
                // Uses the same object convention as IsAlreadyPublished: " = id" for a positive
                // id, "IS NULL" otherwise.
                if (iObjectId > 0)
                {
                    sPlaceHolders.Add(" = " + iObjectId.ToString());
                }
                else
                {
                    sPlaceHolders.Add("IS NULL");
                }
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BOF, 190, sPlaceHolders);
                // Returns whatever GetData yields for template 190, so callers must allow for a
                // null or empty DataSet.
                oDsViewDetails = objDBManager.GetData(sSQL, false);
            }
            finally
            {
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                objDiag = null;
                sPlaceHolders = null;
            }
            return oDsViewDetails;
        }

        /// <summary>
        /// Get view usagae details
        /// </summary>
        /// <param name="iViewId"></param>
        /// <param name="oDsViewDetails"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode GetViewUsageInfo(int iViewId, ref DataSet oDsViewDetails)
        {
            CDiagnostics objDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            CDBManager objDBManager = null;
            List<string> sPlaceHolders = null;
            List<string> sValueList = null;
            String sSQL = String.Empty;
            CTools objCTools = new CTools(ref moBaton);
            try
            {
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                #region Error Checking
                // A negative view id throws NucleusException with message 2 straight to the
                // caller, since this method has no catch.
                if (iViewId < 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BOF, 2, null));
                }
                #endregion
                objDBManager = new CDBManager(ref moBaton);
                sPlaceHolders = new List<string>();
                sValueList = new List<string>();
                // Queries and table names are added in step, and the naming loop below pairs them
                // by position. A new query must therefore add its name at the same point in
                // sTableList.
                List<string> sTableList =new List<string>();
                //VIEW
                sPlaceHolders.Add(iViewId.ToString());
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BOF, 195, sPlaceHolders);
                sValueList.Add(sSQL);
                sTableList.Add("DEFAULT_USER_VIEW_INFO");
                // The language-specific VIEW_NAME field is appended only after template 195 is
                // built. So 195 receives the view id alone, while 196 receives the view id and
                // that field.
                sPlaceHolders.Add(objCTools.GetLanguageSpecificField("VIEW_NAME"));
                //USER_GROUP_VIEW
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BOF, 196, sPlaceHolders);
                sValueList.Add(sSQL);
                sTableList.Add("DEFAULT_USER_GROUP_VIEW_INFO");
                // The placeholder list is rebuilt with just the view id for the two queries that
                // follow.
                sPlaceHolders = new List<string>();
                sPlaceHolders.Add(iViewId.ToString());
                //PERSONAL_PREFERENCE
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BOF, 194, sPlaceHolders);
                sValueList.Add(sSQL);
                sTableList.Add("DEFAULT_PERSONAL_PREFERENCE_VIEW_INFO");
                //CONTROL_PANEL_VIEW
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BOF, 194, sPlaceHolders);
                sValueList.Add(sSQL);
                sTableList.Add("DEFAULT_CONTROL_PANEL_VIEW_INFO");
                //Execute these queries and store in Dataset
                if (sValueList.Count > 0)
                {
                    // All four queries go to GetData in one call. The naming loop relies on one
                    // table per query, in list order.
                    oDsViewDetails = objDBManager.GetData(sValueList, false);
                }
                // If fewer than four tables come back, message 219 is logged and Failure is
                // returned. The ref DataSet may already hold that partial result at this point.
                if (oDsViewDetails == null || oDsViewDetails.Tables.Count < sTableList.Count)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BOF, 219, null), string.Empty, -1, -1, string.Empty, CEnumerator.MessageSeverity.CRITICAL, null, CEnumerator.MessageType.FAILED, null, CEnumerator.ReturnCode.Failure);
                    return eReturnCode;
                }
                //Set each DS with a table name
                for (int i = 0; i < sTableList.Count; i++)
                {
                    // Replaces the default table names so callers can find each result by name.
                    // Any table beyond the fourth keeps its default name.
                    oDsViewDetails.Tables[i].TableName = sTableList[i];
                }
                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            finally
            {
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                objDiag = null;
                objDBManager = null;
                sPlaceHolders = null;
                sPlaceHolders = null;
            }
            return eReturnCode;
        }
        /// <summary>
        /// Get the next Id for BULK_OPERATIONS and insert the record. This Id is returned to the outside world and used in sub function bulk operations calls
        /// </summary>
        /// <param name="eObjectType"></param>
        /// <param name="iOperationId"></param>
        /// <param name="iBulkOperationID"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode GetBulkOperationIdentifier(CEnumerator.Objects eObjectType, int iOperationId, ref int iBulkOperationID)
        {
            CDiagnostics objDiag = new CDiagnostics(ref moBaton);
            CDBManager objDBManager = new CDBManager(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            List<string> sPlaceHolders = null;
            List<string> sDMLList = null;
            DataSet oDsInput;
            CTools objTools = null;

            try
            {
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // A negative operation id or an object type below NONE logs message 2 without
                // returning, so the id allocation and insert below still run.
                if (iOperationId < 0 || eObjectType < CEnumerator.Objects.NONE)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BOF, 2, null), string.Empty, -1, -1, string.Empty, CEnumerator.MessageSeverity.CRITICAL, null, CEnumerator.MessageType.FAILED, null, CEnumerator.ReturnCode.Failure);
                }

                objTools = new CTools(ref moBaton);
                // The new id reaches the ref parameter before the insert runs, so the caller sees
                // it even if the insert fails. Only a Success return shows that the
                // BULK_OPERATIONS row exists.
                iBulkOperationID = GetNextId(CEnumerator.Utilities.Identifiers.BULK_OPERATIONS_ID);


                oDsInput = new DataSet();
                // Each MakeParm call adds one column value to oDsInput. GetSQL then turns the five
                // values into one statement for the BULK_OPERATIONS table.
                CSQLManager.MakeParm(ref oDsInput, "BULK_OPERATION_ID", CEnumerator.DBManager.DataTypes.INTEGER, iBulkOperationID.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref oDsInput, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, ((int)eObjectType).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref oDsInput, "OPERATION_ID", CEnumerator.DBManager.DataTypes.INTEGER, iOperationId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref oDsInput, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.VARCHAR, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                // CREATED_ON is taken to the second. LOGIN_NAME comes from the shared moBaton.
                CSQLManager.MakeParm(ref oDsInput, "CREATED_ON", CEnumerator.DBManager.DataTypes.DATETIME, objTools.GetDate(CEnumerator.TimeAccuracy.SECOND, false, CEnumerator.Utilities.CustomDateFormat.NONE), CEnumerator.DBManager.DBOperators.EQUALTO);

                sDMLList = new List<string>();
                sDMLList.Add(CSQLManager.GetSQL("BULK_OPERATIONS", oDsInput));

                if (sDMLList.Count > 0)
                {
                    // A failed insert logs message 26 and returns Failure, leaving the already
                    // allocated id in the ref parameter.
                    if (objDBManager.ExecuteSQL(sDMLList) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BOF, 26, null), string.Empty, -1, -1, string.Empty, CEnumerator.MessageSeverity.CRITICAL, null, CEnumerator.MessageType.FAILED, null, CEnumerator.ReturnCode.Failure);
                        return eReturnCode;
                    }
                }

                //Set ReturnCode to Success if everything is successfull.
                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception objException)
            {
                // Any exception, including one from GetNextId, is reported as message 1 with its
                // text, and Failure is returned.
                eReturnCode = CEnumerator.ReturnCode.Failure;
                sPlaceHolders = new List<string>();
                sPlaceHolders.Add(objException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BOF, 1, sPlaceHolders), string.Empty, -1, -1, string.Empty, CEnumerator.MessageSeverity.CRITICAL, null, CEnumerator.MessageType.FAILED, null, CEnumerator.ReturnCode.Failure);
            }//end of catch block
            finally
            {
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                //Object Clean up
                objDiag = null;
                objDBManager = null;
                sPlaceHolders = null;
                oDsInput = null;
            }
            return eReturnCode;
        }
        #endregion
    }
}
