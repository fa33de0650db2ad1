/*
 * Validates a document-search request held in a DataSet before the search runs.
 * ValidateDocumentSearch first calls ValidateDataDocumentSearch, which checks the column layout of
 * eight named input tables through CTools.ValidateInputDataTable. It then loads field metadata
 * from the database for the two criteria tables and copies DATA_TYPE, LOV_TYPE and CHAR_ID into
 * the caller's rows. Finally it checks each row's OPERATOR and FIELD_VALUE against that metadata.
 * Both methods report problems by adding CMessage entries to moBaton.Messages, and both return
 * either ReturnCode.Successful or ReturnCode.POSTPROCESSFAILURE, so callers read the return code
 * and the baton's messages together.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using Wrench_Utilities;
using DMS_Operator = Wrench_Shared.CEnumerator.Document.Operator;

namespace PelvaNix
{
    public partial class CDocument
    {
        #region Private_Methods
        /// <summary>
        /// Checks the structure of the input tables. Each of the eight tables is validated against
        /// its expected columns and a list of mandatory columns. Every table is checked even after
        /// one fails, so messages about all tables are collected in one pass. Any failure, or any
        /// exception, yields POSTPROCESSFAILURE.
        /// </summary>
        private ReturnCode ValidateDataDocumentSearch(DataSet oDsInput)
        {
            // Starts as Successful and is changed only by a failed table check or by the catch
            // block.
            ReturnCode ioReturnCode = ReturnCode.Successful;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            string sFixedCol = string.Empty;
            string sMandatoryCol = string.Empty;
            List<CMessage> oMessagesToRemove = null;
            List<string> lstParams = null;
            string sParamName = string.Empty;
            bool blnInputMainIsValid = false;
            bool blnInputDocCriteriaDetailsIsValid = false;
            bool blnInputDocCustCriteriaDetailsIsValid = false;
            bool blnInputKeywordSearchCriteriaDetailsIsValid = false;
            bool blnInputContentSearchCriteriaDetailsIsValid = false;
            bool blnInputPersonalFolderIsValid = false;
            bool blnInputInputSortOrderIsValid = false;
            bool blnInputFilterFieldsIsValid = false;
            try
            {
                // This Entry call is paired with the Exit call in the finally block, so the Exit
                // is logged on every path, including thrown exceptions.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);
                //Perform any custom business validations here...
                if (oDsInput == null)
                {
                    // The thrown NucleusException is caught by this method's own catch block. The
                    // caller therefore gets POSTPROCESSFAILURE plus a GENNIOPERR message that
                    // carries this exception's text, not a separate NrExIPD entry.
                    throw new NucleusException(CMsgManager.GetMessage(Modules.DOCUMENT, (int)Er.NrExIPD));
                }
                // Fewer than eight tables fails before any per-table check runs. The count is
                // compared, not the names, so eight tables with other names pass this test.
                if (oDsInput.Tables.Count < 8)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.TASK, (int)Er.NrExTCTD));
                }

                // One CTools instance is shared by all eight ValidateInputDataTable calls below.
                CTools oCTools = new CTools(ref moBaton);


                // This list is passed by ref to every ValidateInputDataTable call, so messages
                // build up across all tables. The finally block copies them into moBaton.Messages
                // even if a later step throws.
                oMessagesToRemove = new List<CMessage>();

                // INPUT_MAIN is the one table whose mandatory columns (PROCESS_ID, SEARCH_TYPE)
                // are required whether or not it has rows.
                sParamName = "INPUT_MAIN";
                sFixedCol = new System.Text.StringBuilder().Append("PROCESS_ID,ROW_COUNT,PAGE_NUMBER,SEARCH_TYPE,SEARCH_PURPOSE").ToString();
                sMandatoryCol = "PROCESS_ID,SEARCH_TYPE";
                blnInputMainIsValid = oCTools.ValidateInputDataTable(Modules.DOCUMENT, ref oMessagesToRemove, ref oDsInput, sParamName, sFixedCol, sMandatoryCol);


                sParamName = "INPUT_DOC_CRITERIA_DETAILS";
                sFixedCol = new System.Text.StringBuilder().Append("PROCESS_ID, FIELD_NAME,FIELD_VALUE,OPERATOR,RANGE_ID").ToString();
                // Mandatory columns are demanded only when the table exists and has at least one
                // row. An absent or empty criteria table is checked with an empty mandatory list.
                if (oDsInput.Tables.Contains("INPUT_DOC_CRITERIA_DETAILS") && oDsInput.Tables["INPUT_DOC_CRITERIA_DETAILS"].Rows.Count > 0)
                {
                    sMandatoryCol = "PROCESS_ID, FIELD_NAME,FIELD_VALUE";
                }
                else
                {
                    sMandatoryCol = string.Empty;
                }
                blnInputDocCriteriaDetailsIsValid = oCTools.ValidateInputDataTable(Modules.DOCUMENT, ref oMessagesToRemove, ref oDsInput, sParamName, sFixedCol, sMandatoryCol);


                // The custom-criteria table uses the same fixed and mandatory columns as
                // INPUT_DOC_CRITERIA_DETAILS.
                sParamName = "INPUT_DOC_CUST_CRITERIA_DETAILS";
                sFixedCol = new System.Text.StringBuilder().Append("PROCESS_ID, FIELD_NAME,FIELD_VALUE,OPERATOR,RANGE_ID").ToString();
                if (oDsInput.Tables.Contains("INPUT_DOC_CUST_CRITERIA_DETAILS") && oDsInput.Tables["INPUT_DOC_CUST_CRITERIA_DETAILS"].Rows.Count > 0)
                {
                    sMandatoryCol = "PROCESS_ID, FIELD_NAME,FIELD_VALUE";
                }
                else
                {
                    sMandatoryCol = string.Empty;
                }
                blnInputDocCustCriteriaDetailsIsValid = oCTools.ValidateInputDataTable(Modules.DOCUMENT, ref oMessagesToRemove, ref oDsInput, sParamName, sFixedCol, sMandatoryCol);

                // The table name is matched exactly as written here, and again in
                // ValidateDocumentSearch, so a caller using any other spelling is treated as not
                // supplying this table.
                sParamName = "INPUT_KEYWORD_SERACH_CRITERIA_DETAILS";
                sFixedCol = new System.Text.StringBuilder().Append("PROCESS_ID, VALUE").ToString();
                if (oDsInput.Tables.Contains("INPUT_KEYWORD_SERACH_CRITERIA_DETAILS") && oDsInput.Tables["INPUT_KEYWORD_SERACH_CRITERIA_DETAILS"].Rows.Count > 0)
                {
                    sMandatoryCol = "PROCESS_ID,VALUE";
                }
                else
                {
                    sMandatoryCol = string.Empty;
                }

                blnInputKeywordSearchCriteriaDetailsIsValid = oCTools.ValidateInputDataTable(Modules.DOCUMENT, ref oMessagesToRemove, ref oDsInput, sParamName, sFixedCol, sMandatoryCol);

                sParamName = "INPUT_CONTENT_SEARCH_CRITERIA_DETAILS";
                sFixedCol = new System.Text.StringBuilder().Append("PROCESS_ID, VALUE").ToString();
                if (oDsInput.Tables.Contains("INPUT_CONTENT_SEARCH_CRITERIA_DETAILS") && oDsInput.Tables["INPUT_CONTENT_SEARCH_CRITERIA_DETAILS"].Rows.Count > 0)
                {
                    sMandatoryCol = "PROCESS_ID,VALUE";
                }
                else
                {
                    sMandatoryCol = string.Empty;
                }

                blnInputContentSearchCriteriaDetailsIsValid = oCTools.ValidateInputDataTable(Modules.DOCUMENT, ref oMessagesToRemove, ref oDsInput, sParamName, sFixedCol, sMandatoryCol);

                // The personal-folder criteria need PROCESS_ID and FOLDER_ID, and only when rows
                // are present.
                sParamName = "INPUT_PERSONAL_FOLDER_CRITERIA_DETAILS";
                sFixedCol = new System.Text.StringBuilder().Append("PROCESS_ID, FOLDER_ID").ToString();
                if (oDsInput.Tables.Contains("INPUT_PERSONAL_FOLDER_CRITERIA_DETAILS") && oDsInput.Tables["INPUT_PERSONAL_FOLDER_CRITERIA_DETAILS"].Rows.Count > 0)
                {
                    sMandatoryCol = "PROCESS_ID,FOLDER_ID";
                }
                else
                {
                    sMandatoryCol = string.Empty;
                }
                blnInputPersonalFolderIsValid = oCTools.ValidateInputDataTable(Modules.DOCUMENT, ref oMessagesToRemove, ref oDsInput, sParamName, sFixedCol, sMandatoryCol);

                // The sort-order and filter-field tables below follow the same rule: PROCESS_ID
                // and FIELD_NAME are mandatory only when the table has rows.
                sParamName = "INPUT_SORT_ORDER";
                sFixedCol = new System.Text.StringBuilder().Append("PROCESS_ID, FIELD_NAME").ToString();
                if (oDsInput.Tables.Contains("INPUT_SORT_ORDER") && oDsInput.Tables["INPUT_SORT_ORDER"].Rows.Count > 0)
                {
                    sMandatoryCol = "PROCESS_ID,FIELD_NAME";
                }
                else
                {
                    sMandatoryCol = string.Empty;
                }
                blnInputInputSortOrderIsValid = oCTools.ValidateInputDataTable(Modules.DOCUMENT, ref oMessagesToRemove, ref oDsInput, sParamName, sFixedCol, sMandatoryCol);

                sParamName = "INPUT_FILTER_FIELDS";
                sFixedCol = new System.Text.StringBuilder().Append("PROCESS_ID, FIELD_NAME").ToString();
                if (oDsInput.Tables.Contains("INPUT_FILTER_FIELDS") && oDsInput.Tables["INPUT_FILTER_FIELDS"].Rows.Count > 0)
                {
                    sMandatoryCol = "PROCESS_ID,FIELD_NAME";
                }
                else
                {
                    sMandatoryCol = string.Empty;
                }
                blnInputFilterFieldsIsValid = oCTools.ValidateInputDataTable(Modules.DOCUMENT, ref oMessagesToRemove, ref oDsInput, sParamName, sFixedCol, sMandatoryCol);


                // Each of the eight flags is already set at this point, so a single failing table
                // is enough to mark the whole input invalid. The messages for every failing table
                // have already been collected.
                if (!blnInputMainIsValid || !blnInputDocCriteriaDetailsIsValid
                 || !blnInputDocCustCriteriaDetailsIsValid || !blnInputKeywordSearchCriteriaDetailsIsValid
                 || !blnInputContentSearchCriteriaDetailsIsValid
                 || !blnInputPersonalFolderIsValid || !blnInputInputSortOrderIsValid || !blnInputFilterFieldsIsValid)
                {
                    ioReturnCode = ReturnCode.POSTPROCESSFAILURE;
                }

            }
            catch (Exception ex)
            {
                // Any exception, including the two thrown above, becomes POSTPROCESSFAILURE with a
                // GENNIOPERR message built from the exception text.
                ioReturnCode = ReturnCode.POSTPROCESSFAILURE;
                lstParams = new List<string>();
                lstParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, (int)Er.GENNIOPERR, lstParams));
            }
            finally
            {
                // Table-level messages are published here rather than at the point of failure, so
                // they reach moBaton.Messages on both the normal and the exception path.
                if (oMessagesToRemove != null && oMessagesToRemove.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessagesToRemove);
                }
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiagnostics = null;
                sFixedCol = null;
                sMandatoryCol = null;
                oMessagesToRemove = null;
                lstParams = null;
                sParamName = null;
            }
            return ioReturnCode;
        }

        /// <summary>
        /// Main validator for a document search. It returns POSTPROCESSFAILURE at once for a
        /// missing input, a structural failure, missing keyword data or an unknown criteria field
        /// name. For operator and value errors it keeps scanning so that every such message is
        /// reported. As a side effect it writes metadata columns into the caller's criteria tables.
        /// </summary>
        private ReturnCode ValidateDocumentSearch(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Defaults to failure. It becomes Successful only at the end, and only when
            // blnIsSuccess is still true, so every early return reports failure.
            ReturnCode ioReturnCode = ReturnCode.POSTPROCESSFAILURE;
            CDBManager oDBManager = null;
            CTools oCTools = null;
            List<string> lstParams = null;
            bool blnIsSuccess = true;
            DataTable dtDistinctFieldName = null;
            DataRow[] drPass = null;
            DataSet dsFilteredFields = null;
            DataSet dsKeywordSearchData = null;
            string sFieldName = string.Empty;
            string sJoinField = string.Empty;
            string sSQL = string.Empty;
            Int32 iOperator = 0;
            Int32 iDataType = 0;
            Decimal dBigIntAlue;
            DateTime dtValue;
            Boolean blnInvalidationDone = false;
            Boolean blnDatevalidationDone = false;
            int iValue = 0;
            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);
                oDBManager = new CDBManager(ref moBaton);
                oCTools = new CTools(ref moBaton);
                // This guard only covers a null or empty DataSet. ValidateDataDocumentSearch still
                // demands at least eight tables.
                if (oDsInput == null || oDsInput.Tables.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, (int)Er.NrExIPD));
                    return ioReturnCode;
                }
                //Validate basic data
                if (ValidateDataDocumentSearch(oDsInput) == ReturnCode.POSTPROCESSFAILURE)
                {
                    return ioReturnCode;
                }
                //Check the datatypes exists in the input dataset
                if (!oDsInput.Tables["INPUT_DOC_CRITERIA_DETAILS"].Columns.Contains("DATA_TYPE"))
                {
                    // The DATA_TYPE column is added when missing so that the metadata copy and the
                    // data-type checks further down can read and write it on each criteria row.
                    oDsInput.Tables["INPUT_DOC_CRITERIA_DETAILS"].Columns.Add("DATA_TYPE", typeof(int));
                }

                // The custom-criteria table gets three extra columns, DATA_TYPE, LOV_TYPE and
                // CHAR_ID. All three are filled from the database metadata for matching rows.
                if (!oDsInput.Tables["INPUT_DOC_CUST_CRITERIA_DETAILS"].Columns.Contains("DATA_TYPE"))
                {
                    oDsInput.Tables["INPUT_DOC_CUST_CRITERIA_DETAILS"].Columns.Add("DATA_TYPE", typeof(int));
                }
                if (!oDsInput.Tables["INPUT_DOC_CUST_CRITERIA_DETAILS"].Columns.Contains("LOV_TYPE"))
                {
                    oDsInput.Tables["INPUT_DOC_CUST_CRITERIA_DETAILS"].Columns.Add("LOV_TYPE", typeof(int));
                }
                if (!oDsInput.Tables["INPUT_DOC_CUST_CRITERIA_DETAILS"].Columns.Contains("CHAR_ID"))
                {
                    oDsInput.Tables["INPUT_DOC_CUST_CRITERIA_DETAILS"].Columns.Add("CHAR_ID", typeof(int));
                }

                // The keyword check runs only when the keyword table has rows and the first row's
                // VALUE is non-empty. Later keyword rows are not inspected here.
                if (oDsInput.Tables.Contains("INPUT_KEYWORD_SERACH_CRITERIA_DETAILS") && oDsInput.Tables["INPUT_KEYWORD_SERACH_CRITERIA_DETAILS"].Rows.Count > 0 && oDsInput.Tables["INPUT_KEYWORD_SERACH_CRITERIA_DETAILS"].Rows[0]["VALUE"].ToString().Length > 0)
                {
                    dsKeywordSearchData = new DataSet();

                    sSQL = string.Empty;

                    // The rows returned by this query are only tested for existence. An empty
                    // result means keyword search cannot proceed, and the method returns with an
                    // InCSTDV message.
                    sSQL = CSQLManager.GetSQL(Modules.DOCUMENT, (int)SQLs.DOCUMENT_SQL_006_TYPE_DOC_CUST_SUBJECT_DETAILS);
                    dsKeywordSearchData = oDBManager.GetData(sSQL);

                    if (dsKeywordSearchData == null || dsKeywordSearchData.Tables.Count == NucleusConstants.ZERO || dsKeywordSearchData.Tables[NucleusConstants.ZERO].Rows.Count == NucleusConstants.ZERO)
                    {
                        blnIsSuccess = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, (int)Er.InCSTDV));
                        return ioReturnCode;
                    }

                }

                // Every table is visited, but only the two criteria tables are processed. The
                // other tables have already been checked structurally.
                for (int i = 0; i < oDsInput.Tables.Count; i++)
                {
                    sFieldName = string.Empty;
                    if ((oDsInput.Tables[i].TableName == "INPUT_DOC_CRITERIA_DETAILS") || (oDsInput.Tables[i].TableName == "INPUT_DOC_CUST_CRITERIA_DETAILS"))
                    {
                        // An empty criteria table needs no metadata lookup, so the loop moves on
                        // without querying the database.
                        if (oDsInput.Tables[i].Rows.Count == 0)
                        {
                            continue;
                        }
                        dtDistinctFieldName = null;
                        dtDistinctFieldName = new DataTable();
                        // ToTable with distinct set to true keeps one row per FIELD_NAME. A field
                        // used in several criteria rows is therefore named only once in the filter
                        // built below.
                        dtDistinctFieldName = (new DataView(oDsInput.Tables[i])).ToTable(true, new[] { "FIELD_NAME" });
                        if (dtDistinctFieldName != null && dtDistinctFieldName.Rows.Count > 0)
                        {
                            //rebuild field name list
                            for (int j = 0; j < dtDistinctFieldName.Rows.Count; j++)
                            {
                                // The custom table filters metadata on FIELD_NAME, while the
                                // standard table filters on WRENCH_FIELD_NAME. Each name is
                                // wrapped in the *_NCS_SINGLE_QUOTES_* token and the terms are
                                // joined with OR. For example, custom names A and B give
                                // "FIELD_NAME =*_NCS_SINGLE_QUOTES_*A*_NCS_SINGLE_QUOTES_* OR
                                // FIELD_NAME =*_NCS_SINGLE_QUOTES_*B*_NCS_SINGLE_QUOTES_*".
                                if (oDsInput.Tables[i].TableName == "INPUT_DOC_CUST_CRITERIA_DETAILS")
                                {
                                    if (sFieldName.Length == NucleusConstants.ZERO)
                                    {
                                        sFieldName = "FIELD_NAME =*_NCS_SINGLE_QUOTES_*" + oCTools.CompileSQL(dtDistinctFieldName.Rows[j]["FIELD_NAME"].ToString())
                                            + "*_NCS_SINGLE_QUOTES_*";
                                    }
                                    else
                                    {
                                        sFieldName = sFieldName + " OR FIELD_NAME =*_NCS_SINGLE_QUOTES_*" + oCTools.CompileSQL(dtDistinctFieldName.Rows[j]["FIELD_NAME"].ToString())
                                            + "*_NCS_SINGLE_QUOTES_*";
                                    }
                                }
                                else
                                {
                                    if (sFieldName.Length == NucleusConstants.ZERO)
                                    {
                                        sFieldName = "WRENCH_FIELD_NAME =*_NCS_SINGLE_QUOTES_*" + oCTools.CompileSQL(dtDistinctFieldName.Rows[j]["FIELD_NAME"].ToString()) + "*_NCS_SINGLE_QUOTES_*";
                                    }
                                    else
                                    {
                                        sFieldName = sFieldName + " OR WRENCH_FIELD_NAME =*_NCS_SINGLE_QUOTES_*" + oCTools.CompileSQL(dtDistinctFieldName.Rows[j]["FIELD_NAME"].ToString()) + "*_NCS_SINGLE_QUOTES_*";
                                    }
                                }
                            }

                            // This flag is reset for each criteria table, so a mismatch in one
                            // table is judged on its own.
                            blnInvalidationDone = false;
                            if (sFieldName.Length > 0)
                            {
                                dsFilteredFields = null;
                                sSQL = string.Empty;
                                dsFilteredFields = new DataSet();
                                lstParams = new List<string>();
                                // The OR-joined filter is the single parameter passed to the SQL
                                // template chosen below.
                                lstParams.Add(sFieldName.ToString());
                                if (oDsInput.Tables[i].TableName == "INPUT_DOC_CUST_CRITERIA_DETAILS")
                                {
                                    // The custom-field query also selects LOV_TYPE and CHAR_ID,
                                    // which are copied into the input rows later. The standard
                                    // query selects only the data type, size, name and caption.
                                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.DOCUMENT, (int)SQLs.DOCUMENT_SQL_005_TYPE_DOC_CUST_DET_WITH_FIELDNAME_PARAM, lstParams), "DATA_TYPE,FIELD_SIZE,FIELD_NAME,LOV_TYPE,CHAR_ID,FIELD_CAPTION");
                                }
                                else
                                {
                                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.DOCUMENT, (int)SQLs.DOCUMENT_SQL_004_TYPE_DOC_CRITERIA_NAME_WITH_FIELDNAME_PARAM, lstParams), "DATA_TYPE,FIELD_SIZE,FIELD_NAME,FIELD_CAPTION");
                                }

                                dsFilteredFields = oDBManager.GetData(sSQL);

                                // If no metadata rows come back, none of the requested field names
                                // are known, so the request fails at once with InvDCDF.
                                if (dsFilteredFields == null || dsFilteredFields.Tables.Count == NucleusConstants.ZERO || dsFilteredFields.Tables[NucleusConstants.ZERO].Rows.Count == NucleusConstants.ZERO)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, (int)Er.InvDCDF));
                                    return ioReturnCode;
                                }
                                sJoinField = string.Empty;
                                // This builds a quoted, comma-separated list of the field names
                                // the database returned, for example 'A','B', for use in the
                                // DataTable IN filter below.
                                sJoinField = String.Join(",", dsFilteredFields.Tables[NucleusConstants.ZERO].AsEnumerable().Select(row => "'" + row.Field<string>("FIELD_NAME") + "'"));

                                if (oDsInput.Tables[i].TableName == "INPUT_DOC_CUST_CRITERIA_DETAILS")
                                {
                                    // Every input row must name a field the database returned. For
                                    // example, three rows named A, A and C, with metadata only for
                                    // A, give 2 matching rows against a count of 3, so the table
                                    // is rejected.
                                    if (oDsInput.Tables["INPUT_DOC_CUST_CRITERIA_DETAILS"].Select("FIELD_NAME IN(" + sJoinField + ")").Length != oDsInput.Tables["INPUT_DOC_CUST_CRITERIA_DETAILS"].Rows.Count)
                                    {
                                        blnInvalidationDone = true;
                                    }
                                }
                                else
                                {
                                    if (oDsInput.Tables["INPUT_DOC_CRITERIA_DETAILS"].Select("FIELD_NAME IN(" + sJoinField + ")").Length != oDsInput.Tables["INPUT_DOC_CRITERIA_DETAILS"].Rows.Count)
                                    {
                                        blnInvalidationDone = true;
                                    }
                                }

                                // An unknown field name stops validation at once with InvDCDF.
                                // Operator and value checks run only after every name is known.
                                if (blnInvalidationDone)
                                {
                                    blnIsSuccess = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, (int)Er.InvDCDF));
                                    return ioReturnCode;
                                }

                                // Checking is driven by the metadata rows. Each known field is
                                // applied to every input row that uses it.
                                for (int j = 0; j < dsFilteredFields.Tables[NucleusConstants.ZERO].Rows.Count; j++)
                                {
                                    drPass = null;
                                    // This selects the input rows whose FIELD_NAME matches the
                                    // metadata field, with the name passed through CompileSQL
                                    // before it is placed in the filter.
                                    drPass = oDsInput.Tables[i].Select("FIELD_NAME='" + oCTools.CompileSQL(dsFilteredFields.Tables[NucleusConstants.ZERO].Rows[j]["FIELD_NAME"].ToString()) + "'");

                                    // A metadata field with no matching input row is skipped.
                                    if (drPass == null || drPass.Length == NucleusConstants.ZERO)
                                    {
                                        continue;
                                    }

                                    // The date-range message below is raised at most once per
                                    // field, because this flag is reset only when the next
                                    // metadata field starts.
                                    blnDatevalidationDone = false;
                                    for (int k = 0; k < drPass.Length; k++)
                                    {

                                        //Add Datatype column values in Input datatable
                                        drPass[k]["DATA_TYPE"] = dsFilteredFields.Tables[NucleusConstants.ZERO].Rows[j]["DATA_TYPE"];

                                        // LOV_TYPE and CHAR_ID exist only on the custom table,
                                        // because only ValidateDocumentSearch adds them there, and
                                        // only the custom query selects them.
                                        if (oDsInput.Tables[i].TableName == "INPUT_DOC_CUST_CRITERIA_DETAILS")
                                        {
                                            drPass[k]["LOV_TYPE"] = dsFilteredFields.Tables[NucleusConstants.ZERO].Rows[j]["LOV_TYPE"];
                                            drPass[k]["CHAR_ID"] = dsFilteredFields.Tables[NucleusConstants.ZERO].Rows[j]["CHAR_ID"];
                                        }

                                        //Validate for Operator List

                                        if (drPass[k]["OPERATOR"].ToString().Length > NucleusConstants.ZERO)
                                        {

                                            // A non-numeric OPERATOR leaves iOperator at 0.
                                            // Whether the row is then accepted depends on whether
                                            // 0 is a defined Operator value. An empty OPERATOR
                                            // skips this check entirely.
                                            int.TryParse(drPass[k]["OPERATOR"].ToString(), out iOperator);
                                            if (!Enum.IsDefined(typeof(DMS_Operator), iOperator))
                                            {
                                                lstParams = new List<string>();
                                                lstParams.Add(dsFilteredFields.Tables[NucleusConstants.ZERO].Rows[j]["FIELD_CAPTION"].ToString());
                                                blnIsSuccess = false;
                                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, (int)Er.OperationIsYetToBeImplemented));
                                                // The continue skips only the data-type checks for
                                                // this row. DATA_TYPE has already been written, and
                                                // scanning goes on with the next row.
                                                continue;
                                            }
                                        }

                                        //Validate for data type List
                                        int.TryParse(drPass[k]["DATA_TYPE"].ToString(), out iDataType);
                                        // Rows whose stored data type equals ListOfValuesType.Text
                                        // must carry a FIELD_VALUE that parses as an int.
                                        // Otherwise an NrIDtays message names the field's caption.
                                        if (iDataType.Equals((int)ListOfValuesType.Text))
                                        {
                                            if (!int.TryParse(drPass[k]["FIELD_VALUE"].ToString(), out iValue))
                                            {
                                                lstParams = new List<string>();
                                                lstParams.Add(dsFilteredFields.Tables[NucleusConstants.ZERO].Rows[j]["FIELD_CAPTION"].ToString());
                                                blnIsSuccess = false;
                                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, (int)Er.NrIDtays, lstParams));
                                            }
                                        }
                                        else if (iDataType.Equals((int)ListOfValuesType.Date))
                                        {
                                            // The caption-based row skipping below happens only
                                            // when the field has a caption and the row has an
                                            // operator. In every other case the date value is
                                            // always parsed.
                                            if (dsFilteredFields.Tables[NucleusConstants.ZERO].Rows[j]["FIELD_CAPTION"].ToString().Length > NucleusConstants.ZERO && drPass[k]["OPERATOR"].ToString().Length > NucleusConstants.ZERO)
                                            {
                                                int.TryParse(drPass[k]["OPERATOR"].ToString(), out iOperator);
                                                // Under Between, only captions ending in START, ON,
                                                // (FROM) or ": FROM" (compared in upper case) reach
                                                // the date checks. For example, "Created On" is
                                                // checked, while "Created End" skips the rest of the
                                                // checks for that row.
                                                if (iOperator == (int)DMS_Operator.Between)
                                                {
                                                    if (!(dsFilteredFields.Tables[NucleusConstants.ZERO].Rows[j]["FIELD_CAPTION"].ToString().ToUpper().EndsWith("START")
                                                    || dsFilteredFields.Tables[NucleusConstants.ZERO].Rows[j]["FIELD_CAPTION"].ToString().ToUpper().EndsWith("ON")
                                                    || dsFilteredFields.Tables[NucleusConstants.ZERO].Rows[j]["FIELD_CAPTION"].ToString().ToUpper().EndsWith("(FROM)")
                                                    || dsFilteredFields.Tables[NucleusConstants.ZERO].Rows[j]["FIELD_CAPTION"].ToString().ToUpper().EndsWith(": FROM")))
                                                    {
                                                        continue;
                                                    }
                                                }
                                                else if (iOperator == (int)DMS_Operator.Less_Than_or_Equal_to)
                                                {
                                                    // Under Less_Than_or_Equal_to, only captions ending
                                                    // in END, (TO) or ": TO" reach the date checks. Any
                                                    // other operator goes straight to the parse below.
                                                    if (!(dsFilteredFields.Tables[NucleusConstants.ZERO].Rows[j]["FIELD_CAPTION"].ToString().ToUpper().EndsWith("END")
                                                   || dsFilteredFields.Tables[NucleusConstants.ZERO].Rows[j]["FIELD_CAPTION"].ToString().ToUpper().EndsWith("(TO)")
                                                   || dsFilteredFields.Tables[NucleusConstants.ZERO].Rows[j]["FIELD_CAPTION"].ToString().ToUpper().EndsWith(": TO")))
                                                    {
                                                        continue;
                                                    }
                                                }
                                            }
                                            // A value that DateTime.TryParse rejects is reported
                                            // with NrIDtyds. Because the parse uses the current
                                            // culture, the accepted formats follow that culture.
                                            if (!DateTime.TryParse(drPass[k]["FIELD_VALUE"].ToString(), out dtValue))
                                            {
                                                lstParams = new List<string>();
                                                lstParams.Add(dsFilteredFields.Tables[NucleusConstants.ZERO].Rows[j]["FIELD_CAPTION"].ToString());
                                                blnIsSuccess = false;
                                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, (int)Er.NrIDtyds, lstParams));
                                            }
                                            else if (!blnDatevalidationDone && dtValue.Year < 1800)
                                            {
                                                // A date that parses but has a year before 1800, for
                                                // example 1750-01-01, is reported with InvDIE only
                                                // once per field. The flag then suppresses repeats
                                                // for later rows that use the same field.
                                                lstParams = new List<string>();
                                                lstParams.Add(dsFilteredFields.Tables[NucleusConstants.ZERO].Rows[j]["FIELD_CAPTION"].ToString());
                                                blnIsSuccess = false;
                                                blnDatevalidationDone = true;
                                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, (int)Er.InvDIE, lstParams));
                                            }
                                        }
                                        else if (iDataType == (int)(ListOfValuesType.Num))
                                        {
                                            // Numeric fields must parse as a decimal, so "12.5"
                                            // passes and "12a" is reported with InvDIN. The parsed
                                            // value itself is not used afterwards.
                                            if (!decimal.TryParse(drPass[k]["FIELD_VALUE"].ToString(), out dBigIntAlue))
                                            {
                                                lstParams = new List<string>();
                                                lstParams.Add(dsFilteredFields.Tables[NucleusConstants.ZERO].Rows[j]["FIELD_CAPTION"].ToString());
                                                blnIsSuccess = false;
                                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, (int)Er.InvDIN, lstParams));
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }
                }

                // blnIsSuccess is cleared only by the operator and value checks, because every
                // other failure returns earlier. Any such message therefore keeps the result at
                // POSTPROCESSFAILURE.
                if (blnIsSuccess)
                {
                    ioReturnCode = ReturnCode.Successful;
                }
            }
            catch (Exception ex)
            {
                // The return code is already POSTPROCESSFAILURE from its initial value, so only
                // the GENNIOPERR message carrying the exception text is added here.
                lstParams = new List<string>();
                lstParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, (int)Er.GENNIOPERR, lstParams));
            }
            finally
            {
                // The Exit diagnosis runs on every return path, including the early returns inside
                // the try block, because they pass through this finally.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDBManager = null;
                lstParams = null;
                dtDistinctFieldName = null;
                drPass = null;
                dsFilteredFields = null;
                oDiagnostics = null;
                oCTools = null;
                dsKeywordSearchData = null;
            }
            return ioReturnCode;
        }
        #endregion Private_Methods
    }
}
