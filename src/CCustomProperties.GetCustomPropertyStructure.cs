/*
 * Loads and rewrites the custom properties attached to objects, and loads the custom properties
 * shown on a workflow routing. Every method wraps its work in a CDiagnostics Start/End pair,
 * builds string parameter lists, gets SQL text from CSQLManager by module and statement number,
 * and runs it through a CDBManager. All of them share the moBaton member, which is passed by
 * reference to each helper and collects error messages. The methods report problems by adding a
 * message and returning a ReturnCode instead of throwing. GetSchemaReviseCustomProperties builds
 * the INPUT_MAIN table that ReviseCustomProperties later reads, so a caller gets the schema first,
 * fills one row, and passes the DataSet back.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Wrench_Shared;
using CEnumerator = Wrench_Shared.CEnumerator;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CCustomProperties
    {
        /// <summary>
        /// Returns an empty DataSet holding one table, INPUT_MAIN, with PROCESS_ID, OBJECT_TYPE and
        /// OBJECT_ID columns. The method has no catch, so any exception from building the columns
        /// reaches the caller after the End diagnosis is recorded in finally.
        /// </summary>
        public DataSet GetSchemaReviseCustomProperties()
        {
            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
            DataSet oDs = new DataSet();

            DataTable oDt = null;

            try
            {
                // Pairs with the End call in finally, so the End is recorded even when column
                // creation throws.
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                CTools oTools = new CTools(ref moBaton);

                oDt = new DataTable();
                oDt.TableName = "INPUT_MAIN";
                // PROCESS_ID passes two explicit false arguments to AddInputDataColumn, while
                // OBJECT_TYPE and OBJECT_ID use that method's defaults.
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NUMBER, false, false);
                oTools.AddInputDataColumn(ref oDt, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.NUMBER);
                oTools.AddInputDataColumn(ref oDt, "OBJECT_ID", CEnumerator.DBManager.DataTypes.NUMBER);
                oDs.Tables.Add(oDt);

                // Making PROCESS_ID the primary key means DataTable enforces it. Adding a second
                // row with the same PROCESS_ID, or a row with a null PROCESS_ID, raises a
                // constraint exception in the caller.
                oDs.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDs.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
                
            }
            finally
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnosis = null;
                oDt = null;
            }
            return oDs;
        }

        /// <summary>
        /// Reads the object id and type from the first INPUT_MAIN row, validates the input, and
        /// gets a field list for the type. It then runs four statements in one ExecuteSQL call and
        /// finally calls InheritCustomProperties. It returns Completed on success, NoDataFound when
        /// the field list is empty, and Failed in every other case.
        /// </summary>
        public CEnumerator.ReturnCode ReviseCustomProperties(ref DataSet oDsInput)
        {
            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;

            // Starts as Failed, so every early return below reports failure unless a later line
            // sets Completed or NoDataFound.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;

            DataSet oDsList = null;

            List<string> oLiParams = null;
            List<string> oLiMessageParams = null;
            List<string> oLiQueries = null;

            int iObjId = -1;
            int iObjType = -1;

            string sTabName = string.Empty;
            string sDefTabName = string.Empty;

            try
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Only row 0 is read, and any extra rows are ignored. A DBNull cell becomes an
                // empty string through ToString and fails TryParse, as does text such as "12a".
                // Each of these raises the exception below.
                if (oDsInput == null ||
                    oDsInput.Tables.Count < 1 ||
                    !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count == 0 ||
                    !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString(), out iObjId) ||
                    !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(), out iObjType))
                {
                    // The exception is thrown inside the try, so the catch below turns it into
                    // Failed. It adds message 1 of the module with this message's text as its
                    // parameter.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOMPROP, 2));
                }

                oDBManager = new CDBManager(ref moBaton);

                //validate data
                if (ValidateDataReviseCustomProperties(oDsInput) != CEnumerator.ReturnCode.Completed)
                {
                    return eReturnCode;
                }

                // Gets two table names for the same object type, the second by passing true. Both
                // go into the parameters of the first queued statement.
                sTabName = GetCustomObjectTableName(iObjType);
                sDefTabName = GetCustomObjectTableName(iObjType, true);

                oLiParams = new List<string>();
                oLiParams.Add(iObjType.ToString());
                // This lookup is keyed only by object type. Row 0's FIELDS_LIST column decides
                // whether anything is revised.
                oDsList = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CUSTOMPROP, 25, oLiParams), false);
                // An empty FIELDS_LIST skips all four statements and the inheritance step, and the
                // method returns NoDataFound.
                if (oDsList.Tables[0].Rows[0]["FIELDS_LIST"].ToString().Length > 0)
                {
                    // The four statements are queued in the order 3001, 1003, 3002, 1004 and
                    // handed to ExecuteSQL together. The parameter list is rebuilt before each one
                    // because each statement takes a different set of values in a fixed order.
                    oLiQueries = new List<string>();

                    oLiParams = new List<string>();
                    oLiParams.Add(iObjType.ToString());
                    oLiParams.Add(iObjId.ToString());
                    oLiParams.Add(oDsList.Tables[0].Rows[0]["FIELDS_LIST"].ToString());
                    oLiParams.Add(sTabName);
                    oLiParams.Add(sDefTabName);
                    oLiQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.CUSTOMPROP, 3001, oLiParams));

                    oLiParams = new List<string>();
                    oLiParams.Add(iObjType.ToString());
                    oLiParams.Add(iObjId.ToString());
                    oLiParams.Add(sTabName);
                    oLiQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.CUSTOMPROP, 1003, oLiParams));

                    oLiParams = new List<string>();
                    oLiParams.Add(iObjType.ToString());
                    oLiParams.Add(iObjId.ToString());
                    oLiQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.CUSTOMPROP, 3002, oLiParams));

                    oLiParams = new List<string>();
                    oLiParams.Add(iObjType.ToString());
                    oLiParams.Add(iObjId.ToString());
                    oLiQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.CUSTOMPROP, 1004, oLiParams));

                    // When ExecuteSQL does not complete, a general BATONMASTER message is added
                    // and InheritCustomProperties is not called.
                    if (oDBManager.ExecuteSQL(oLiQueries) != CEnumerator.ReturnCode.Completed)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BATONMASTER, 26), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                        return eReturnCode;
                    }

                    //update inheritance
                    if (InheritCustomProperties(iObjId, (CEnumerator.Objects)iObjType) != CEnumerator.ReturnCode.Completed)
                    {
                        return eReturnCode;
                    }

                    eReturnCode = CEnumerator.ReturnCode.Completed;
                }
                else
                {
                    eReturnCode = CEnumerator.ReturnCode.NoDataFound;
                }
            }
            catch (Exception e)
            {
                // Catches any exception, including the NucleusException from the input guard, and
                // records it as message 1 with the exception text.
                eReturnCode = CEnumerator.ReturnCode.Failed;

                oLiMessageParams = new List<string>();
                oLiMessageParams.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOMPROP, 1, oLiMessageParams), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                // The finally block also runs on the early returns inside the try, so every exit
                // records the End diagnosis.
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnosis = null;
                oDBManager = null;
                oDsList = null;
                oLiParams = null;
                oLiMessageParams = null;
                oLiQueries = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// Get custom properties structure for given object
        /// </summary>
        public CEnumerator.ReturnCode GetCustomPropertyStructure(CEnumerator.Objects eObjectType, List<int> iLiObjectIds, ref DataSet oDsCustomProperty)
        {
            // Loads custom-property structure for a list of objects of one type. The method builds
            // a list of queries and a matching list of table names, runs the queries in one
            // GetData call, and renames the result tables by position. A null or empty id list
            // loads the structure for every object of the type. A list longer than 50 ids is
            // rejected.
            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;

            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;

            List<string> oLiMessageParams = null;
            List<string> oLiParams = null;
            List<string> oLiQueries = null;
            List<string> oLiTableNames = null;
            DataSet oDsCF = null;

            string sObjIds = string.Empty;

            try
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Enum.IsDefined rejects integers cast to the enum that have no named member,
                // before any database work starts.
                if (!Enum.IsDefined(typeof(CEnumerator.Objects), eObjectType))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOMPROP, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return eReturnCode;
                }

                oDBManager = new CDBManager(ref moBaton);


                // More than 50 ids adds message 98 and returns Failed. A null or empty list leaves
                // sObjIds empty, which selects the unfiltered branches below. For example, ids {4,
                // 9} join to "4,9".
                if (iLiObjectIds != null && iLiObjectIds.Count > 50)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOMPROP, 98), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return eReturnCode;
                }
                else if (iLiObjectIds != null && iLiObjectIds.Count > 0)
                {
                    sObjIds = string.Join(",", iLiObjectIds);
                }

                // The TASK branch is taken only when ids were given. TASK with no ids falls
                // through to the general branch.
                if (eObjectType == CEnumerator.Objects.TASK && sObjIds.Length > 0)
                {
                    oLiParams = new List<string> { 1.ToString() };
                    oLiParams.Add(sObjIds);
                    oLiQueries = new List<string>();
                    // Statement 50 returns the per-field rows, with FIELD_NAME and QUERY columns,
                    // that are read in the loop below. The DataSet created on the next line is
                    // replaced at once by GetData's result.
                    oLiQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.CUSTOMPROP, 50, oLiParams));
                    oDsCF = new DataSet();
                    oDsCF = oDBManager.GetData(oLiQueries, false);

                    oLiTableNames = new List<string>();

                    oLiParams = new List<string> { 1.ToString() };
                    oLiParams.Add(sObjIds);
                    oLiQueries = new List<string>();
                    // Statements 23 and 24 get the same parameter list, and their tables are named
                    // CUSTOM_PROPERTY_DETAILS and LOV_DETAILS.
                    oLiQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.CUSTOMPROP, 23, oLiParams));
                    oLiTableNames.Add("CUSTOM_PROPERTY_DETAILS");

                    oLiQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.CUSTOMPROP, 24, oLiParams));
                    oLiTableNames.Add("LOV_DETAILS");

                    if (oDsCF != null && oDsCF.Tables.Count > 0 && oDsCF.Tables[0].Rows.Count > 0)
                    {
                        for (int iIdx = 0; iIdx < oDsCF.Tables[0].Rows.Count; iIdx++)
                        {
                            // Skips a row whose FIELD_NAME is already in the name list, including
                            // the two fixed names, and skips a row whose QUERY is blank after
                            // trimming. Each query that is added gets exactly one name, so both
                            // lists stay the same length, and the renaming loop depends on that.
                            if (!oLiTableNames.Contains(oDsCF.Tables[0].Rows[iIdx]["FIELD_NAME"].ToString()) && oDsCF.Tables[0].Rows[iIdx]["QUERY"].ToString().Trim().Length > 0)
                            {
                                oLiQueries.Add(oDsCF.Tables[0].Rows[iIdx]["QUERY"].ToString());
                                oLiTableNames.Add(oDsCF.Tables[0].Rows[iIdx]["FIELD_NAME"].ToString());
                            }
                        }
                    }
                }
                else
                {
                    // The parameters are the type value, an operator and an operand. With ids {4,
                    // 9} they are [type, "IN", " (4,9)"]. With no ids they are [type, ">", "0"].
                    oLiParams = new List<string>();
                    oLiParams.Add(((int)eObjectType).ToString());
                    if (sObjIds.Length > 0)
                    {
                        oLiParams.Add("IN");
                        oLiParams.Add(" (" + sObjIds + ")");
                    }
                    else
                    {
                        oLiParams.Add(">");
                        oLiParams.Add("0");
                    }
                    oLiQueries = new List<string>();
                    oLiQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.CUSTOMPROP, 49, oLiParams));
                    oDsCF = new DataSet();
                    oDsCF = oDBManager.GetData(oLiQueries, false);

                    oLiTableNames = new List<string>();

                    oLiQueries = new List<string>();

                    oLiParams = null;
                    oLiParams = new List<string>();
                    oLiParams.Add(((int)eObjectType).ToString());
                    if (sObjIds.Length > 0)
                    {
                        oLiParams.Add("IN");
                        oLiParams.Add(" (" + sObjIds + ")");
                        // With ids, a fourth parameter from GetCustomFieldObjectType is added, and
                        // statements 21 and 22 both receive all four values.
                        oLiParams.Add(GetCustomFieldObjectType((int)eObjectType).ToString());
                        oLiQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.CUSTOMPROP, 21, oLiParams));
                        oLiTableNames.Add("CUSTOM_PROPERTY_DETAILS");
                        oLiQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.CUSTOMPROP, 22, oLiParams));
                        oLiTableNames.Add("LOV_DETAILS");
                    }
                    else
                    {
                        // Without ids, statement 21 gets only three values, and LOV_DETAILS comes
                        // from statement 34. Statement 34 takes just the type value and the
                        // GetCustomFieldObjectType value.
                        oLiParams.Add(">");
                        oLiParams.Add("0");
                        oLiQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.CUSTOMPROP, 21, oLiParams));
                        oLiTableNames.Add("CUSTOM_PROPERTY_DETAILS");

                        oLiParams = null;
                        oLiParams = new List<string>();
                        oLiParams.Add(((int)eObjectType).ToString());
                        oLiParams.Add(GetCustomFieldObjectType((int)eObjectType).ToString());
                        oLiQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.CUSTOMPROP, 34, oLiParams));
                        oLiTableNames.Add("LOV_DETAILS");
                    }

                    if (oDsCF != null && oDsCF.Tables.Count > 0 && oDsCF.Tables[0].Rows.Count > 0)
                    {
                        for (int iIdx = 0; iIdx < oDsCF.Tables[0].Rows.Count; iIdx++)
                        {
                            if (!oLiTableNames.Contains(oDsCF.Tables[0].Rows[iIdx]["FIELD_NAME"].ToString()) && oDsCF.Tables[0].Rows[iIdx]["QUERY"].ToString().Trim().Length > 0)
                            {
                                oLiQueries.Add(oDsCF.Tables[0].Rows[iIdx]["QUERY"].ToString());
                                oLiTableNames.Add(oDsCF.Tables[0].Rows[iIdx]["FIELD_NAME"].ToString());
                            }
                        }
                    }
                }

                oDsCustomProperty = null;
                // All queued queries run in one GetData call. The renaming below assumes that
                // result table i belongs to query i.
                oDsCustomProperty = oDBManager.GetData(oLiQueries, false);

                // Fewer tables than names adds message 51 and returns Failed. Any tables beyond
                // the name count keep their default names.
                if (oDsCustomProperty == null ||
                    oDsCustomProperty.Tables.Count < oLiTableNames.Count)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOMPROP, 51), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return eReturnCode;
                }

                // The renaming lets callers read Tables["CUSTOM_PROPERTY_DETAILS"],
                // Tables["LOV_DETAILS"], and each field's table by its FIELD_NAME.
                for (int iIdx = 0; iIdx < oLiTableNames.Count; iIdx++)
                {
                    oDsCustomProperty.Tables[iIdx].TableName = oLiTableNames[iIdx];
                }
                eReturnCode = CEnumerator.ReturnCode.Completed;
            }
            catch (Exception e)
            {
                eReturnCode = CEnumerator.ReturnCode.Failed;

                oLiMessageParams = new List<string>();
                oLiMessageParams.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOMPROP, 1, oLiMessageParams), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnosis = null;
                oDBManager = null;
                oLiParams = null;
                oLiMessageParams = null;
                oLiQueries = null;
                oDsCF = null;
                oLiTableNames = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Single-object form of the list overload, with the same flow and checks. An id above zero
        /// filters with "=" instead of an IN list. Zero or a negative id loads every object of the
        /// type. There is no 50-item limit because only one id is passed.
        /// </summary>
        public CEnumerator.ReturnCode GetCustomPropertyStructure(CEnumerator.Objects eObjectType, int iObjectId, ref DataSet oDsCustomProperty) {
            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;

            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;

            List<string> oLiMessageParams = null;
            List<string> oLiParams = null;
            List<string> oLiQueries = null;
            List<string> oLiTableNames = null;
            DataSet oDsCF = null;

            try {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (!Enum.IsDefined(typeof(CEnumerator.Objects), eObjectType)) {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOMPROP, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return eReturnCode;
                }

                oDBManager = new CDBManager(ref moBaton);

                // TASK with a positive id uses statements 50, 23 and 24. For example, id 7 gives
                // the parameters ["1", "7"].
                if (eObjectType == CEnumerator.Objects.TASK && iObjectId > 0) {
                    oLiParams = new List<string> { 1.ToString() };
                    oLiParams.Add(iObjectId.ToString());
                    oLiQueries = new List<string>();
                    oLiQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.CUSTOMPROP, 50, oLiParams));
                    oDsCF = new DataSet();
                    oDsCF = oDBManager.GetData(oLiQueries, false);

                    oLiTableNames = new List<string>();

                    oLiParams = new List<string> { 1.ToString() };
                    oLiParams.Add(iObjectId.ToString());
                    oLiQueries = new List<string>();
                    oLiQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.CUSTOMPROP, 23, oLiParams));
                    oLiTableNames.Add("CUSTOM_PROPERTY_DETAILS");

                    oLiQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.CUSTOMPROP, 24, oLiParams));
                    oLiTableNames.Add("LOV_DETAILS");

                    if (oDsCF != null && oDsCF.Tables.Count > 0 && oDsCF.Tables[0].Rows.Count > 0) {
                        for (int iIdx = 0; iIdx < oDsCF.Tables[0].Rows.Count; iIdx++) {
                            if (!oLiTableNames.Contains(oDsCF.Tables[0].Rows[iIdx]["FIELD_NAME"].ToString()) && oDsCF.Tables[0].Rows[iIdx]["QUERY"].ToString().Trim().Length > 0) {
                                oLiQueries.Add(oDsCF.Tables[0].Rows[iIdx]["QUERY"].ToString());
                                oLiTableNames.Add(oDsCF.Tables[0].Rows[iIdx]["FIELD_NAME"].ToString());
                            }
                        }
                    }
                } else {
                    oLiParams = new List<string>();
                    oLiParams.Add(((int)eObjectType).ToString());
                    // For example, id 15 gives [type, "=", "15"], while 0 gives [type, ">", "0"].
                    // The same three values start the list for statement 21 below.
                    if (iObjectId > 0) {
                        oLiParams.Add("=");
                        oLiParams.Add(iObjectId.ToString());
                    } else {
                        oLiParams.Add(">");
                        oLiParams.Add("0");
                    }
                    oLiQueries = new List<string>();
                    oLiQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.CUSTOMPROP, 49, oLiParams));
                    oDsCF = new DataSet();
                    oDsCF = oDBManager.GetData(oLiQueries, false);

                    oLiTableNames = new List<string>();

                    oLiQueries = new List<string>();

                    oLiParams = null;
                    oLiParams = new List<string>();
                    oLiParams.Add(((int)eObjectType).ToString());
                    if (iObjectId > 0) {
                        oLiParams.Add("=");
                        oLiParams.Add(iObjectId.ToString());
                        // As in the list overload, only the filtered case passes the
                        // GetCustomFieldObjectType value to 21 and uses 22 for LOV_DETAILS. The
                        // unfiltered case uses 34 instead.
                        oLiParams.Add(GetCustomFieldObjectType((int)eObjectType).ToString());
                        oLiQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.CUSTOMPROP, 21, oLiParams));
                        oLiTableNames.Add("CUSTOM_PROPERTY_DETAILS");
                        oLiQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.CUSTOMPROP, 22, oLiParams));
                        oLiTableNames.Add("LOV_DETAILS");
                    } else {
                        oLiParams.Add(">");
                        oLiParams.Add("0");
                        oLiQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.CUSTOMPROP, 21, oLiParams));
                        oLiTableNames.Add("CUSTOM_PROPERTY_DETAILS");

                        oLiParams = null;
                        oLiParams = new List<string>();
                        oLiParams.Add(((int)eObjectType).ToString());
                        oLiParams.Add(GetCustomFieldObjectType((int)eObjectType).ToString());
                        oLiQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.CUSTOMPROP, 34, oLiParams));
                        oLiTableNames.Add("LOV_DETAILS");
                    }

                    if (oDsCF != null && oDsCF.Tables.Count > 0 && oDsCF.Tables[0].Rows.Count > 0) {
                        for (int iIdx = 0; iIdx < oDsCF.Tables[0].Rows.Count; iIdx++) {
                            // Applies the same rules as the list overload: a duplicate or reserved
                            // FIELD_NAME or a blank QUERY adds nothing, which keeps the query list
                            // and the name list the same length.
                            if (!oLiTableNames.Contains(oDsCF.Tables[0].Rows[iIdx]["FIELD_NAME"].ToString()) && oDsCF.Tables[0].Rows[iIdx]["QUERY"].ToString().Trim().Length > 0) {
                                oLiQueries.Add(oDsCF.Tables[0].Rows[iIdx]["QUERY"].ToString());
                                oLiTableNames.Add(oDsCF.Tables[0].Rows[iIdx]["FIELD_NAME"].ToString());
                            }
                        }
                    }
                }

                oDsCustomProperty = null;
                oDsCustomProperty = oDBManager.GetData(oLiQueries, false);

                // The same check as the list overload: missing tables add message 51 and return
                // Failed, and the names are applied by position.
                if (oDsCustomProperty == null ||
                    oDsCustomProperty.Tables.Count < oLiTableNames.Count) {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOMPROP, 51), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return eReturnCode;
                }

                for (int iIdx = 0; iIdx < oLiTableNames.Count; iIdx++) {
                    oDsCustomProperty.Tables[iIdx].TableName = oLiTableNames[iIdx];
                }

                eReturnCode = CEnumerator.ReturnCode.Completed;
            } catch (Exception e) {
                eReturnCode = CEnumerator.ReturnCode.Failed;

                oLiMessageParams = new List<string>();
                oLiMessageParams.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOMPROP, 1, oLiMessageParams), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
            } finally {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnosis = null;
                oDBManager = null;
                oLiParams = null;
                oLiMessageParams = null;
                oLiQueries = null;
                oDsCF = null;
                oLiTableNames = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Get workflow custom properties
        /// </summary>
        public CEnumerator.ReturnCode GetWFCustomProperties(int iRoutingId, ref DataSet oDsWFCustomDetails, List<int> ilTargetStageIds = null) {
            // Gets the routing's object type from WORKFLOW statement 88 and maps it to a table
            // name. It then runs CUSTOMPROP statements 35 and 38 with the routing id, "0", the
            // login name, an optional stage filter and that table name. Table 0 holds one row per
            // property. Row 0 of table 1 supplies values by column name, which are copied into
            // CHAR_VALUE. Table 1 is then removed, so the caller gets only the property rows.
            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CDBManager oDBManager = null;

            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;

            List<string> oLiMessageParams = null;
            List<string> oLiQueries = null;
            List<string> oLiParams = null;

            int iQPType = 0;
            int iMultipleLOV = 0;
            string sFilter = string.Empty;

            try {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // A routing id of zero or less adds a WORKFLOW message and returns Failed before
                // any query runs.
                if (iRoutingId <= 0) {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return eReturnCode;
                }

                // The stage ids are inserted as raw SQL text. For example, {3, 5} becomes " AND
                // CWL.DESTINATION_STAGE_ID IN (3,5)". A null or empty list leaves sFilter empty,
                // so no stage filter is applied.
                if (ilTargetStageIds != null && ilTargetStageIds.Count > 0) {
                    string sFilterIds = string.Join(",", ilTargetStageIds);
                    sFilter = " AND CWL.DESTINATION_STAGE_ID IN (" + sFilterIds + ")";
                }
                oDBManager = new CDBManager(ref moBaton);
                int iObjectType = -1;
                string sObjTableName = string.Empty;
                DataSet oDsTemp = null;

                oLiParams = new List<string>() {
                    iRoutingId.ToString()
                };

                oLiQueries = new List<string>();
                oLiQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 88, oLiParams));

                oDsTemp = oDBManager.GetData(oLiQueries, false);
                if (oDsTemp != null && oDsTemp.Tables.Count > 0 && oDsTemp.Tables[0].Rows.Count > 0) {
                    // When OBJECT_TYPE does not parse, TryParse sets iObjectType to 0, and that 0
                    // is passed on to GetCustomObjectTableName.
                    int.TryParse(oDsTemp.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectType);
                } else {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOMPROP, 52), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return eReturnCode;
                }

                sObjTableName = GetCustomObjectTableName(iObjectType);

                oLiParams = new List<string>();
                oLiParams.Add(iRoutingId.ToString());
                // All five values go to both statements 35 and 38 through the same list.
                oLiParams.Add(0.ToString());
                oLiParams.Add(moBaton.msLoginName);
                oLiParams.Add(sFilter);
                oLiParams.Add(sObjTableName);

                oLiQueries = new List<string>();
                oLiQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.CUSTOMPROP, 35, oLiParams));
                oLiQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.CUSTOMPROP, 38, oLiParams));
                oDsWFCustomDetails = new DataSet();
                oDsWFCustomDetails = oDBManager.GetData(oLiQueries, false);

                // A missing result or an empty table 0 adds message 52 and returns Failed.
                if (oDsWFCustomDetails == null ||
                    oDsWFCustomDetails.Tables.Count == 0 ||
                    oDsWFCustomDetails.Tables[0].Rows.Count == 0) {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOMPROP, 52), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return eReturnCode;
                }

                // Only row 0 of table 1 is used. When table 1 has no rows, no values are copied
                // and no time-zone conversion runs.
                if (oDsWFCustomDetails.Tables[1].Rows.Count > 0) {
                    for (int iIdx1 = 0; iIdx1 < oDsWFCustomDetails.Tables[0].Rows.Count; iIdx1++) {
                        // A property picks up a value only when table 1 has a column named after
                        // its FIELD_NAME and that value is not blank after trimming. Otherwise
                        // CHAR_VALUE keeps what statement 35 returned.
                        if (oDsWFCustomDetails.Tables[1].Columns.Contains(oDsWFCustomDetails.Tables[0].Rows[iIdx1]["FIELD_NAME"].ToString())) {
                            if (oDsWFCustomDetails.Tables[1].Rows[0][oDsWFCustomDetails.Tables[0].Rows[iIdx1]["FIELD_NAME"].ToString()].ToString().Trim().Length > 0) {
                                oDsWFCustomDetails.Tables[0].Rows[iIdx1]["CHAR_VALUE"] = oDsWFCustomDetails.Tables[1].Rows[0][oDsWFCustomDetails.Tables[0].Rows[iIdx1]["FIELD_NAME"].ToString()];
                            }
                        }

                        // Both variables live outside the loop. A failed parse sets them to 0, so
                        // a value from the previous row never carries over.
                        int.TryParse(oDsWFCustomDetails.Tables[0].Rows[iIdx1]["DATA_TYPE"].ToString(), out iQPType);
                        int.TryParse(oDsWFCustomDetails.Tables[0].Rows[iIdx1]["MULTIPLE_LOV"].ToString(), out iMultipleLOV);

                        //for custom property date/time type, display date and time in client local time
                        if (oDsWFCustomDetails.Tables[0].Rows[iIdx1]["CHAR_VALUE"].ToString().Trim().Length > 0 &&
                            iQPType == 3 &&
                            iMultipleLOV == 0) {
                            // Converts the stored text from the server's TimeZoneInfo.Local to
                            // moBaton.clientTimeZone and writes the converted string back into
                            // CHAR_VALUE.
                            oDsWFCustomDetails.Tables[0].Rows[iIdx1]["CHAR_VALUE"] = CSQLManager.ConvertTimeZone(oDsWFCustomDetails.Tables[0].Rows[iIdx1]["CHAR_VALUE"].ToString(),
                                                                                                                 TimeZoneInfo.Local, moBaton.clientTimeZone);
                        }
                    }
                }

                // Removes table 1, which held only the source values, so the returned DataSet
                // holds just the property rows.
                oDsWFCustomDetails.Tables.RemoveAt(1);

                eReturnCode = CEnumerator.ReturnCode.Completed;
            } catch (Exception e) {
                // The catch leaves eReturnCode at its initial Failed value and reports the
                // exception text as a WORKFLOW message rather than a CUSTOMPROP one.
                oLiMessageParams = new List<string>();
                oLiMessageParams.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 1, oLiMessageParams), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
            } finally {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnosis = null;
                oDBManager = null;
                oLiParams = null;
                oLiMessageParams = null;
                oLiQueries = null;
            }

            return eReturnCode;
        }
    }
}
