/*
 * Defines and checks the input tables that a search request carries. GetSchemaSearch builds an
 * empty DataSet whose tables and columns a caller fills in. ValidateDataSearch later takes such a
 * filled DataSet and checks each table by name through CTools, collecting messages into the shared
 * moBaton. Both methods branch on the object type in the same way: only MailFolder adds the
 * keyword, content and personal-folder tables. Both wrap their work in a CDiagnostics
 * inside/outside pair, so the exit call runs even when an exception leaves the method.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;
using static Wrench_Shared.CEnumerator.Search;
using static Wrench_Shared.CEnumerator.Modules;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.DiagnosisTrigger;
using static Wrench_Shared.CEnumerator.DBManager;

namespace PelvaNix
{
    public partial class CSearch
    {


        /// <summary>
        /// Returns 6 tables for most object types and 9 for MailFolder, in a fixed order:
        /// INPUT_MAIN, the three criteria tables, the three MailFolder tables if any, then
        /// INPUT_SORT_ORDER and INPUT_FILTER_FIELDS. There is no catch, so an exception from CTools
        /// reaches the caller, but only after the exit diagnosis in the finally block has run.
        /// </summary>
        public DataSet GetSchemaSearch(SearchableObject eObjectType)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            DataSet oDsRetVal = new DataSet();
            DataTable oDt = null;

            try
            {
                oDiag.WrenchDiagnosis(DiagnosisInside);
                // CTools shares the same baton as the diagnostics object, so both work on one
                // request context.
                oTools = new CTools(ref moBaton);

                #region INPUT_MAIN
                // oDt is reassigned to a fresh DataTable for each section, so tables already added
                // to the set are not touched by later sections.
                oDt = new DataTable();
                oDt.TableName = "INPUT_MAIN";
                // Every table carries PROCESS_ID, but only INPUT_MAIN gets it as a primary key,
                // which is set once all tables exist.
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", DataTypes.String, true, true);
                oTools.AddInputDataColumn(ref oDt, "ROW_COUNT", DataTypes.String);
                oTools.AddInputDataColumn(ref oDt, "PAGE_NUMBER", DataTypes.String);
                oTools.AddInputDataColumn(ref oDt, "SEARCH_PURPOSE", DataTypes.String, true, false );
                oDsRetVal.Tables.Add(oDt);
                #endregion INPUT_MAIN

                #region INPUT_CRITERIA_DETAILa
                oDt = new DataTable();
                oDt.TableName = "INPUT_CRITERIA_DETAILS";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", DataTypes.String);
                oTools.AddInputDataColumn(ref oDt, "FIELD_NAME", DataTypes.Character);
                oTools.AddInputDataColumn(ref oDt, "FIELD_VALUE", DataTypes.Character);
                oTools.AddInputDataColumn(ref oDt, "OPERATOR", DataTypes.String, true, false);
                oTools.AddInputDataColumn(ref oDt, "RANGE_ID", DataTypes.String, true, false);
                oDsRetVal.Tables.Add(oDt);
                #endregion INPUT_CRITERIA_DETAILa

                #region INPUT_CUST_CRITERIA_DETAILS
                oDt = new DataTable();
                oDt.TableName = "INPUT_CUST_CRITERIA_DETAILS";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", DataTypes.String);
                oTools.AddInputDataColumn(ref oDt, "FIELD_NAME", DataTypes.Character);
                oTools.AddInputDataColumn(ref oDt, "FIELD_VALUE", DataTypes.Character);
                oTools.AddInputDataColumn(ref oDt, "OPERATOR", DataTypes.String, true, false);
                oTools.AddInputDataColumn(ref oDt, "RANGE_ID", DataTypes.String, true, false);
                oDsRetVal.Tables.Add(oDt);
                #endregion INPUT_CUST_CRITERIA_DETAILS

                #region INPUT_CUST_LOV_CRITERIA_DETAILS
                oDt = new DataTable();
                oDt.TableName = "INPUT_CUST_LOV_CRITERIA_DETAILS";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", DataTypes.String);
                oTools.AddInputDataColumn(ref oDt, "FIELD_NAME", DataTypes.Character);
                // In this table FIELD_VALUE is typed String, whereas the two criteria tables above
                // type it as Character.
                oTools.AddInputDataColumn(ref oDt, "FIELD_VALUE", DataTypes.String);
                oTools.AddInputDataColumn(ref oDt, "OPERATOR", DataTypes.String, true, false);
                oTools.AddInputDataColumn(ref oDt, "RANGE_ID", DataTypes.String, true, false);
                oDsRetVal.Tables.Add(oDt);
                #endregion INPUT_CUST_LOV_CRITERIA_DETAILS

                // These three tables exist only for mail folders. Their names, spelled exactly as
                // here, must match the strings that ValidateDataSearch looks up.
                if (eObjectType == SearchableObject.MailFolder)
                {
                    #region INPUT_KEYWORD_SERACH_CRITERIA_DETAILS
                    oDt = new DataTable();
                    oDt.TableName = "INPUT_KEYWORD_SERACH_CRITERIA_DETAILS";
                    oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", DataTypes.String);
                    oTools.AddInputDataColumn(ref oDt, "VALUE", DataTypes.Character);
                    oDsRetVal.Tables.Add(oDt);
                    #endregion INPUT_KEYWORD_SERACH_CRITERIA_DETAILS

                    #region INPUT_CONTENT_SEARCH_CRITERIA_DETAILS
                    oDt = new DataTable();
                    oDt.TableName = "INPUT_CONTENT_SEARCH_CRITERIA_DETAILS";
                    oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", DataTypes.String);
                    oTools.AddInputDataColumn(ref oDt, "VALUE", DataTypes.Character);
                    oDsRetVal.Tables.Add(oDt);
                    #endregion INPUT_CONTENT_SEARCH_CRITERIA_DETAILS

                    #region INPUT_PERSONAL_FOLDER_CRITERIA_DETAILS
                    oDt = new DataTable();
                    oDt.TableName = "INPUT_PERSONAL_FOLDER_CRITERIA_DETAILS";
                    oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", DataTypes.String);
                    oTools.AddInputDataColumn(ref oDt, "FOLDER_ID", DataTypes.String);
                    oDsRetVal.Tables.Add(oDt);
                    #endregion INPUT_PERSONAL_FOLDER_CRITERIA_DETAILS
                }

                #region INPUT_SORT_ORDER
                oDt = new DataTable();
                oDt.TableName = "INPUT_SORT_ORDER";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", DataTypes.String);
                oTools.AddInputDataColumn(ref oDt, "FIELD_NAME", DataTypes.Character);
                oTools.AddInputDataColumn(ref oDt, "SORT_ORDER", DataTypes.String, true, false);
                oDsRetVal.Tables.Add(oDt);
                #endregion INPUT_SORT_ORDER

                #region INPUT_FILTER_FIELDS
                oDt = new DataTable();
                oDt.TableName = "INPUT_FILTER_FIELDS";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", DataTypes.String);
                oTools.AddInputDataColumn(ref oDt, "FIELD_NAME", DataTypes.Character);
                oDsRetVal.Tables.Add(oDt);
                #endregion INPUT_FILTER_FIELDS

                // Setting DataTable.PrimaryKey adds a unique constraint and disallows nulls on
                // PROCESS_ID. A second INPUT_MAIN row with the same PROCESS_ID, or one with a null
                // PROCESS_ID, is therefore rejected when it is added.
                oDsRetVal.Tables["INPUT_MAIN"].PrimaryKey = new System.Data.DataColumn[] { oDsRetVal.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                // Runs on both success and failure, so every entry diagnosis is paired with an
                // exit diagnosis.
                oDiag.WrenchDiagnosis(DiagnosisOutside);

                oTools = null;
                oDiag = null;
                oDt = null;
            }

            return oDsRetVal;
        }



        /// <summary>
        /// Checks a DataSet shaped like the one GetSchemaSearch returns. Problems are reported
        /// through moBaton.Messages rather than thrown. The result is ReturnCode.Validate when
        /// every checked table passes, and ReturnCode.ValidationFailed otherwise.
        /// </summary>
        private ReturnCode ValidateDataSearch(DataSet oDsInput, SearchableObject eObjectType)
        {
            // Starts at the success value; only a failed check or a caught exception changes it.
            ReturnCode eRetVal = ReturnCode.Validate;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            string sColumns = string.Empty;
            string sKeys = string.Empty;
            List<CMessage> oMessages = null;
            List<string> sLstParams = null;

            string sInputTable = string.Empty;
            // One flag per input table. All of them are combined into a single result at the end.
            bool bCommon = false,
                bCriteria = false,
                bCustomFieldsCriteria = false,
                bCustomLovFieldsCriteria = false,
                bKeywords = false,
                bContents = false,
                bPersonalfolders = false,
                bSortOrder = false,
                bFilterOrder = false;

            try
            {
                oDiag.WrenchDiagnosis(DiagnosisInside);

                // Exceptions thrown by these guards are caught by the catch below, so the caller
                // gets ValidationFailed plus a message instead of an exception.
                if (oDsInput == null)
                    throw new NucleusException(CMsgManager.GetMessage(Modules.Common, 2));

                // A MailFolder request needs at least 8 tables. For example, a 6-table set sent
                // for MailFolder fails here even though it would pass the general check below.
                if (eObjectType == SearchableObject.MailFolder && oDsInput.Tables.Count < 8)
                    throw new NucleusException(CMsgManager.GetMessage(DataTransport, 36));

                // Non-mail requests need at least 5 tables. For MailFolder this check is already
                // met by the one above.
                if (oDsInput.Tables.Count < 5)
                    throw new NucleusException(CMsgManager.GetMessage(DataTransport, 36));


                oTools = new CTools(ref moBaton);
                oMessages = new List<CMessage>();

                #region INPUT_COMMON
                sInputTable = "INPUT_MAIN";
                sColumns = "PROCESS_ID,ROW_COUNT,PAGE_NUMBER,SEARCH_PURPOSE";
                sKeys = "PROCESS_ID";
                // INPUT_MAIN is always passed its PROCESS_ID key, whether or not it has rows.
                bCommon = oTools.ValidateInputDataTable(Modules.Common, ref oMessages, ref oDsInput, sInputTable, sColumns, sKeys);
                #endregion INPUT_COMMON

                #region INPUT_CRITERIA_DETAILS
                sInputTable = "INPUT_CRITERIA_DETAILS";
                sColumns = "PROCESS_ID, FIELD_NAME,FIELD_VALUE,OPERATOR,RANGE_ID";
                // Key columns are passed only when the table exists and has at least one row. An
                // absent or empty criteria table is validated with an empty key list.
                if (oDsInput.Tables.Contains("INPUT_CRITERIA_DETAILS") && oDsInput.Tables["INPUT_CRITERIA_DETAILS"].Rows.Count > 0)
                    sKeys = "PROCESS_ID, FIELD_NAME";
                else
                    sKeys = string.Empty;
                bCriteria = oTools.ValidateInputDataTable(Modules.Common, ref oMessages, ref oDsInput, sInputTable, sColumns, sKeys);
                #endregion INPUT_CRITERIA_DETAILS

                #region INPUT_CUST_CRITERIA_DETAILS
                sInputTable = "INPUT_CUST_CRITERIA_DETAILS";
                sColumns = "PROCESS_ID, FIELD_NAME,FIELD_VALUE,OPERATOR,RANGE_ID";
                if (oDsInput.Tables.Contains("INPUT_CUST_CRITERIA_DETAILS") && oDsInput.Tables["INPUT_CUST_CRITERIA_DETAILS"].Rows.Count > 0)
                    sKeys = "PROCESS_ID, FIELD_NAME";
                else
                    sKeys = string.Empty;
                bCustomFieldsCriteria = oTools.ValidateInputDataTable(Modules.Common, ref oMessages, ref oDsInput, sInputTable, sColumns, sKeys);
                #endregion INPUT_CUST_CRITERIA_DETAILS

                #region INPUT_CUST_LOV_CRITERIA_DETAILS
                sInputTable = "INPUT_CUST_LOV_CRITERIA_DETAILS";
                sColumns = "PROCESS_ID, FIELD_NAME,FIELD_VALUE,OPERATOR,RANGE_ID";
                // Here the key list adds FIELD_VALUE to PROCESS_ID and FIELD_NAME, unlike the
                // other criteria tables.
                if (oDsInput.Tables.Contains("INPUT_CUST_LOV_CRITERIA_DETAILS") && oDsInput.Tables["INPUT_CUST_LOV_CRITERIA_DETAILS"].Rows.Count > 0)
                    sKeys = "PROCESS_ID, FIELD_NAME,FIELD_VALUE";
                else
                    sKeys = string.Empty;
                bCustomLovFieldsCriteria = oTools.ValidateInputDataTable(Modules.Common, ref oMessages, ref oDsInput, sInputTable, sColumns, sKeys);
                #endregion INPUT_CUST_LOV_CRITERIA_DETAILS

                // These tables are checked only for MailFolder. For other types their flags are
                // set after all checks have run.
                if (eObjectType == SearchableObject.MailFolder)
                {
                    #region INPUT_KEYWORD_SERACH_CRITERIA_DETAILS
                    sInputTable = "INPUT_KEYWORD_SERACH_CRITERIA_DETAILS";
                    sColumns = "PROCESS_ID, VALUE";
                    if (oDsInput.Tables.Contains("INPUT_KEYWORD_SERACH_CRITERIA_DETAILS") && oDsInput.Tables["INPUT_KEYWORD_SERACH_CRITERIA_DETAILS"].Rows.Count > 0)
                        sKeys = "PROCESS_ID,VALUE";
                    else
                        sKeys = string.Empty;
                    bKeywords = oTools.ValidateInputDataTable(Modules.Common, ref oMessages, ref oDsInput, sInputTable, sColumns, sKeys);
                    #endregion INPUT_KEYWORD_SERACH_CRITERIA_DETAILS

                    #region INPUT_CONTENT_SEARCH_CRITERIA_DETAILS
                    sInputTable = "INPUT_CONTENT_SEARCH_CRITERIA_DETAILS";
                    sColumns = "PROCESS_ID, VALUE";
                    if (oDsInput.Tables.Contains("INPUT_CONTENT_SEARCH_CRITERIA_DETAILS") && oDsInput.Tables["INPUT_CONTENT_SEARCH_CRITERIA_DETAILS"].Rows.Count > 0)
                        sKeys = "PROCESS_ID,VALUE";
                    else
                        sKeys = string.Empty;
                    bContents = oTools.ValidateInputDataTable(Modules.Common, ref oMessages, ref oDsInput, sInputTable, sColumns, sKeys);
                    #endregion INPUT_CONTENT_SEARCH_CRITERIA_DETAILS

                    #region INPUT_PERSONAL_FOLDER_CRITERIA_DETAILS
                    sInputTable = "INPUT_PERSONAL_FOLDER_CRITERIA_DETAILS";
                    sColumns = "PROCESS_ID, FOLDER_ID";
                    if (oDsInput.Tables.Contains("INPUT_PERSONAL_FOLDER_CRITERIA_DETAILS") && oDsInput.Tables["INPUT_PERSONAL_FOLDER_CRITERIA_DETAILS"].Rows.Count > 0)
                        sKeys = "PROCESS_ID,FOLDER_ID";
                    else
                        sKeys = string.Empty;
                    bPersonalfolders = oTools.ValidateInputDataTable(Modules.Common, ref oMessages, ref oDsInput, sInputTable, sColumns, sKeys);
                    #endregion INPUT_PERSONAL_FOLDER_CRITERIA_DETAILS
                }

                #region INPUT_SORT_ORDER
                sInputTable = "INPUT_SORT_ORDER";
                sColumns = "PROCESS_ID, FIELD_NAME";
                if (oDsInput.Tables.Contains("INPUT_SORT_ORDER") && oDsInput.Tables["INPUT_SORT_ORDER"].Rows.Count > 0)
                    sKeys = "PROCESS_ID,FIELD_NAME";
                else
                    sKeys = string.Empty;
                // Each table is validated whatever the earlier results were, so messages for every
                // faulty table collect in oMessages in a single pass.
                bSortOrder = oTools.ValidateInputDataTable(Modules.Common, ref oMessages, ref oDsInput, sInputTable, sColumns, sKeys);
                #endregion INPUT_SORT_ORDER

                #region INPUT_FILTER_ORDER
                sInputTable = "INPUT_FILTER_FIELDS";
                sColumns = "PROCESS_ID, FIELD_NAME";
                if (oDsInput.Tables.Contains("INPUT_FILTER_FIELDS") && oDsInput.Tables["INPUT_FILTER_FIELDS"].Rows.Count > 0)
                    sKeys = "PROCESS_ID,FIELD_NAME";
                else
                    sKeys = string.Empty;
                bFilterOrder = oTools.ValidateInputDataTable(Modules.Common, ref oMessages, ref oDsInput, sInputTable, sColumns, sKeys);
                #endregion INPUT_FILTER_ORDER

                // The MailFolder-only tables were not checked for this type. Their flags are
                // forced to true so they cannot fail the combined test below.
                if (eObjectType != SearchableObject.MailFolder)
                {
                    bKeywords = true;
                    bContents = true;
                    bPersonalfolders = true;
                }

                // A single false flag is enough to make the whole input fail.
                if (!bCommon || !bCriteria || !bCustomFieldsCriteria || !bCustomLovFieldsCriteria || !bKeywords || !bContents || !bPersonalfolders || !bSortOrder || !bFilterOrder)
                    eRetVal = ReturnCode.ValidationFailed;
            }
            catch (Exception oEx)
            {
                // Covers the guard exceptions above and any failure inside CTools. The exception
                // text is passed as the message parameter.
                eRetVal = ReturnCode.ValidationFailed;
                sLstParams = new List<string>();
                sLstParams.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Common, 1, sLstParams));
            }
            finally
            {
                // Runs after the catch, so any exception message is already in moBaton.Messages
                // ahead of the per-table messages gathered before the failure.
                if (oMessages != null && oMessages.Count > 0)
                    moBaton.Messages.AddRange(oMessages);

                oDiag.WrenchDiagnosis(DiagnosisOutside);

                oDiag = null;
                oTools = null;
                sColumns = null;
                sKeys = null;
                oMessages = null;
                sLstParams = null;
                sInputTable = null;
            }
            // Callers should test for ValidationFailed and read moBaton.Messages for the reasons.
            return eRetVal;
        }
    }
}
