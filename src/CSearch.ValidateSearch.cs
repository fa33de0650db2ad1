/*
 * Checks a search request held in a DataSet before the search runs, adding errors to the shared
 * moBaton message list and returning Success only when no check fails. After an empty-input check
 * and a call to ValidateDataSearch, it makes sure the three criteria tables carry DATA_TYPE,
 * LOV_TYPE and CHAR_ID columns. Then, for each of those tables that has rows, it builds a filter
 * from the distinct FIELD_NAME values and asks the database which criteria definitions match. The
 * definitions it gets back are copied onto the input rows and used to check each row's operator
 * and value against its data type. The input DataSet is changed in place, so callers see the added
 * columns and the values filled in.
 */
#region NameSpaces

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;


#endregion

namespace PelvaNix
{
    public partial class CSearch
    {
        /// <summary>
        /// eReturnCode is set to Success only at the very end, so every early return, and any
        /// exception caught below, yields Failed.
        /// </summary>
        CEnumerator.ReturnCode ValidateSearch(DataSet oDsInput, CEnumerator.Search.SearchableObject eObjectType, CEnumerator.Search.SearchType eSearchType)
        {
            // Created before the try so the finally block can always log the Exit trace that pairs
            // with the Enter call below.
            CDiagnostics oCDiagnostics = new CDiagnostics(ref this.moBaton);
            // Starts as Failed so that each early return and the catch path report failure without
            // setting it again.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            CDBManager oCDBManager = null;
            CTools oCTools = null;
            CCustomProperties oCustomProperties = null;
            List<string> oStrListArguments = null;
            List<string> oStrListOperatorArguments = null;
            // Despite the name, true means no validation error so far. Each check that fails sets
            // it to false but lets the loops keep running, so one call can add several messages
            // before the Success decision at the end.
            bool bFailed = true;
            // bDuplicateCriteria stops the In-count check after its first hit. bDuplicateRange
            // stops both the range check and the In-count check, so each of those messages is
            // added at most once per call, even across the two custom tables.
            bool bDuplicateCriteria = false;
            bool bDuplicateRange = false;
            DataTable oDtTable = null;
            DataRow[] oDrRowArray = null;
            DataRow[] oTempDrRowArray = null;
            DataSet oDsDataSet = null;
            DataSet oDsDataTypeSet = null;
            string strFieldNameList = string.Empty;
            string strFieldContext = string.Empty;
            string strQuery = string.Empty;
            // Only iLOVNumber is initialised here; iOperator and iDataType are assigned by
            // TryParse before each read. iLOVNumber is assigned only for the custom tables, so
            // INPUT_CRITERIA_DETAILS rows see whatever value it last held, which is 0 if no custom
            // row was handled first.
            int iOperator, iDataType, iLOVNumber = 0;
            decimal dTemp;
            // Only bIsValidCriteria is initialised; bIsNC is reset before each lookup.
            // bIsValidCriteria is reset per matched field name and limits the pre-1800 date
            // message to one per field.
            bool bIsNC, bIsValidCriteria = false;
            DateTime oTempDateTime;
            int iNumber = 0;
            int iOppRangeID = 0;
            CUtility oUtility = new CUtility(ref this.moBaton);
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                oCDBManager = new CDBManager(ref this.moBaton);
                oCTools = new CTools(ref this.moBaton);

                // A null or table-less input adds message 2 and returns Failed; bFailed is left
                // unchanged because the return value already says Failed.
                if (oDsInput == null || oDsInput.Tables.Count == 0)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SRCH, 2), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed);
                    return eReturnCode;
                }
                // When ValidateDataSearch returns Failed, this method returns Failed at once and
                // adds no message of its own.
                if (ValidateDataSearch(oDsInput, eObjectType) == CEnumerator.ReturnCode.Failed) return eReturnCode;

                // The three criteria tables are read by name without a Contains check. If one is
                // missing, its indexer gives null and the access throws, and the catch block
                // reports that as message 1. The added columns receive the values copied from the
                // database lookup further down; without them those writes would throw.
                if (!oDsInput.Tables["INPUT_CRITERIA_DETAILS"].Columns.Contains("DATA_TYPE"))
                {
                    oDsInput.Tables["INPUT_CRITERIA_DETAILS"].Columns.Add("DATA_TYPE", typeof(int));
                }
                if (!oDsInput.Tables["INPUT_CUST_CRITERIA_DETAILS"].Columns.Contains("DATA_TYPE"))
                {
                    oDsInput.Tables["INPUT_CUST_CRITERIA_DETAILS"].Columns.Add("DATA_TYPE", typeof(int));
                }
                if (!oDsInput.Tables["INPUT_CUST_LOV_CRITERIA_DETAILS"].Columns.Contains("DATA_TYPE"))
                {
                    oDsInput.Tables["INPUT_CUST_LOV_CRITERIA_DETAILS"].Columns.Add("DATA_TYPE", typeof(int));
                }
                // LOV_TYPE and CHAR_ID are added only to the two custom tables, which are the only
                // places they are written.
                if (!oDsInput.Tables["INPUT_CUST_CRITERIA_DETAILS"].Columns.Contains("LOV_TYPE"))
                {
                    oDsInput.Tables["INPUT_CUST_CRITERIA_DETAILS"].Columns.Add("LOV_TYPE", typeof(int));
                }
                if (!oDsInput.Tables["INPUT_CUST_CRITERIA_DETAILS"].Columns.Contains("CHAR_ID"))
                {
                    oDsInput.Tables["INPUT_CUST_CRITERIA_DETAILS"].Columns.Add("CHAR_ID", typeof(int));
                }
                if (!oDsInput.Tables["INPUT_CUST_LOV_CRITERIA_DETAILS"].Columns.Contains("LOV_TYPE"))
                {
                    oDsInput.Tables["INPUT_CUST_LOV_CRITERIA_DETAILS"].Columns.Add("LOV_TYPE", typeof(int));
                }
                if (!oDsInput.Tables["INPUT_CUST_LOV_CRITERIA_DETAILS"].Columns.Contains("CHAR_ID"))
                {
                    oDsInput.Tables["INPUT_CUST_LOV_CRITERIA_DETAILS"].Columns.Add("CHAR_ID", typeof(int));
                }
                // A keyword search is object type NONE with a non-empty VALUE in the first keyword
                // row. For it, lookups 2 and 70 must each return at least one row, or message 4 is
                // added and Failed is returned. Their results are only tested for rows here.
                if (eObjectType == CEnumerator.Search.SearchableObject.NONE && oDsInput.Tables.Contains("INPUT_KEYWORD_SERACH_CRITERIA_DETAILS") && oDsInput.Tables["INPUT_KEYWORD_SERACH_CRITERIA_DETAILS"].Rows.Count > 0 && oDsInput.Tables["INPUT_KEYWORD_SERACH_CRITERIA_DETAILS"].Rows[0]["VALUE"].ToString().Length > 0)
                {

                    oDsDataTypeSet = new DataSet();
                    strQuery = string.Empty;
                    strQuery = CSQLManager.GetSQL(CEnumerator.Modules.SRCH, 2);
                    oDsDataTypeSet = oCDBManager.GetData(strQuery, false);
                    if (oDsDataTypeSet == null || oDsDataTypeSet.Tables.Count == 0 || oDsDataTypeSet.Tables[0].Rows.Count == 0)
                    {
                        bFailed = false;                        
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SRCH, 4), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed);
                        return eReturnCode;
                    }
                    oDsDataTypeSet = new DataSet();
                    // The second lookup replaces the DataSet from the first, whose row count has
                    // already been checked.
                    oDsDataTypeSet = oCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.SRCH, 70), false);
                    if (oDsDataTypeSet == null || oDsDataTypeSet.Tables.Count == 0 || oDsDataTypeSet.Tables[0].Rows.Count == 0)
                    {
                        bFailed = false;                       
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SRCH, 4), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed);
                        return eReturnCode;
                    }
                }

                // Every table in the input is visited, but only the three criteria tables are
                // validated; any other table, including the keyword table, passes through
                // untouched. strFieldContext is cleared per table so each lookup covers just that
                // table's field names.
                for (int iLoop = 0; iLoop < oDsInput.Tables.Count; iLoop++)
                {
                    strFieldContext = string.Empty;
                    if (oDsInput.Tables[iLoop].TableName == "INPUT_CRITERIA_DETAILS" || oDsInput.Tables[iLoop].TableName == "INPUT_CUST_CRITERIA_DETAILS" || oDsInput.Tables[iLoop].TableName == "INPUT_CUST_LOV_CRITERIA_DETAILS")
                    {
                        if (oDsInput.Tables[iLoop].Rows.Count != 0)
                        {
                            oDtTable = null;
                            oDtTable = new DataTable();
                            // ToTable with distinct set to true gives one row per FIELD_NAME
                            // value, so a repeated name enters the filter only once. Example: rows
                            // with FIELD_NAME A, A, B give two rows, A and B.
                            oDtTable = new DataView(oDsInput.Tables[iLoop]).ToTable(true, "FIELD_NAME");

                            if ( oDtTable != null && oDtTable.Rows.Count > 0)
                            {
                                for (int iLoopCounter = 0; iLoopCounter < oDtTable.Rows.Count; iLoopCounter++)
                                {
                                    // The duplicate checks apply only to the custom tables; the
                                    // standard table only contributes its names to the filter.
                                    if (oDsInput.Tables[iLoop].TableName == "INPUT_CUST_CRITERIA_DETAILS" || oDsInput.Tables[iLoop].TableName == "INPUT_CUST_LOV_CRITERIA_DETAILS")
                                    {
                                        if (!bDuplicateCriteria && !bDuplicateRange)
                                        {
                                            // More than five rows for one field name using the In
                                            // operator adds message 10. Names pass through
                                            // CompileSQL before being placed in the Select
                                            // expression. Example: six In rows for A trigger the
                                            // message, five do not.
                                            if (oDsInput.Tables[iLoop].Select("FIELD_NAME='" + oCTools.CompileSQL(oDtTable.Rows[iLoopCounter]["FIELD_NAME"].ToString()) + "' AND OPERATOR = " + ((int)CEnumerator.Search.Operator.In).ToString()).Length > 5)
                                            {                                               
                                                bFailed = false;
                                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SRCH, 10), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed);
                                                bDuplicateCriteria = true;
                                            }
                                        }
                                        if (!bDuplicateRange)
                                        {
                                            oTempDrRowArray = null;
                                            iOppRangeID = 0;
                                            // If a field name has more than five rows, RANGE_ID is
                                            // parsed from the first of them. An empty or
                                            // non-numeric value leaves iOppRangeID at 0 and skips
                                            // the check. Otherwise, more than five rows with that
                                            // name and that RANGE_ID add message 12. Example:
                                            // seven rows for A, the first with RANGE_ID 3 and six
                                            // of them with 3, give the message.
                                            oTempDrRowArray = oDsInput.Tables[iLoop].Select("FIELD_NAME='" + oCTools.CompileSQL(oDtTable.Rows[iLoopCounter]["FIELD_NAME"].ToString()) + "'");
                                            if (oTempDrRowArray != null && oTempDrRowArray.Length > 5)
                                                int.TryParse(oTempDrRowArray[0]["RANGE_ID"].ToString(), out iOppRangeID);
                                            if (iOppRangeID > 0 &&
                                                oDsInput.Tables[iLoop].Select("FIELD_NAME='" + oCTools.CompileSQL(oDtTable.Rows[iLoopCounter]["FIELD_NAME"].ToString()) + "' AND RANGE_ID = " + iOppRangeID.ToString()).Length > 5)
                                            {                                                    
                                                bFailed = false;                                                    
                                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SRCH, 12), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed);
                                                bDuplicateRange = true;
                                            }
                                        }
                                        // Builds an OR list of name conditions, each name wrapped
                                        // in the *_NCS_SINGLE_QUOTES_* marker. Example: names A
                                        // and B give CRITERIA_FIELD_NAME
                                        // =*_NCS_SINGLE_QUOTES_*A*_NCS_SINGLE_QUOTES_* OR
                                        // CRITERIA_FIELD_NAME
                                        // =*_NCS_SINGLE_QUOTES_*B*_NCS_SINGLE_QUOTES_*.
                                        if (strFieldContext.Length == 0)
                                        {
                                            strFieldContext = "CRITERIA_FIELD_NAME =*_NCS_SINGLE_QUOTES_*" + oCTools.CompileSQL(oDtTable.Rows[iLoopCounter]["FIELD_NAME"].ToString()) + "*_NCS_SINGLE_QUOTES_*";
                                        }
                                        else
                                        {
                                            strFieldContext = strFieldContext + " OR CRITERIA_FIELD_NAME =*_NCS_SINGLE_QUOTES_*" + oCTools.CompileSQL(oDtTable.Rows[iLoopCounter]["FIELD_NAME"].ToString()) + "*_NCS_SINGLE_QUOTES_*";
                                        }
                                    }
                                    else
                                    {
                                        // The standard table builds the same OR list, without the
                                        // duplicate checks.
                                        if (strFieldContext.Length == 0)
                                        {
                                            strFieldContext = "CRITERIA_FIELD_NAME =*_NCS_SINGLE_QUOTES_*" + oCTools.CompileSQL(oDtTable.Rows[iLoopCounter]["FIELD_NAME"].ToString()) + "*_NCS_SINGLE_QUOTES_*";
                                        }
                                        else
                                        {
                                            strFieldContext = strFieldContext + " OR CRITERIA_FIELD_NAME =*_NCS_SINGLE_QUOTES_*" + oCTools.CompileSQL(oDtTable.Rows[iLoopCounter]["FIELD_NAME"].ToString()) + "*_NCS_SINGLE_QUOTES_*";
                                        }
                                    }

                                }
                                bIsNC = false;
                                // The list is empty only when no distinct names were found, in
                                // which case no lookup is made for this table.
                                if (strFieldContext.Length > 0)
                                {
                                    oDsDataSet = null;
                                    strQuery = string.Empty;
                                    oDsDataSet = new DataSet();
                                    oStrListOperatorArguments = new List<string>();
                                    // Lookup arguments, in order, are the object type number, the
                                    // OR list and the custom field object type. Custom tables send
                                    // VEHICLE_EQUIPMENT_NO in place of VEHICLE.
                                    if (oDsInput.Tables[iLoop].TableName == "INPUT_CUST_CRITERIA_DETAILS" || oDsInput.Tables[iLoop].TableName == "INPUT_CUST_LOV_CRITERIA_DETAILS")
                                    {
                                        if (eObjectType == CEnumerator.Search.SearchableObject.VEHICLE)
                                        {
                                            oStrListOperatorArguments.Add(((int)CEnumerator.Search.SearchableObject.VEHICLE_EQUIPMENT_NO).ToString());
                                        }
                                        else
                                        {
                                            oStrListOperatorArguments.Add(((int)eObjectType).ToString());
                                        }
                                    }
                                    else
                                    {
                                        oStrListOperatorArguments.Add(((int)eObjectType).ToString());
                                    }
                                    oCustomProperties = new CCustomProperties(ref this.moBaton);
                                    oStrListOperatorArguments.Add(strFieldContext.ToString());
                                    oStrListOperatorArguments.Add(oCustomProperties.GetCustomFieldObjectType((int)eObjectType).ToString());

                                    // Custom tables use statement 4 and keep six columns,
                                    // including CRITERIA_TYPE and CHAR_ID, which are copied onto
                                    // the input rows below. The standard table uses statement 3,
                                    // with a fourth argument naming the language-specific
                                    // CRITERIA_NAME field, and keeps four columns.
                                    if (oDsInput.Tables[iLoop].TableName == "INPUT_CUST_CRITERIA_DETAILS" || oDsInput.Tables[iLoop].TableName == "INPUT_CUST_LOV_CRITERIA_DETAILS")
                                    {
                                        // Properties with  no language specific
                                        strQuery = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.SRCH, 4, oStrListOperatorArguments), "CRITERIA_DATA_TYPE,CRITERIA_FIELD_SIZE,CRITERIA_FIELD_NAME,CRITERIA_TYPE,CHAR_ID,CRITERIA_NAME");
                                    }
                                    else
                                    {
                                        // Properties with language specific
                                        oStrListOperatorArguments.Add(oCTools.GetLanguageSpecificField("CRITERIA_NAME"));                                        
                                        strQuery = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.SRCH, 3, oStrListOperatorArguments), "CRITERIA_DATA_TYPE,CRITERIA_FIELD_SIZE,CRITERIA_FIELD_NAME,CRITERIA_NAME");
                                    }
                                    oDsDataSet = oCDBManager.GetData(strQuery, false);
                                    // An empty result adds message 5 and returns Failed.
                                    if (oDsDataSet == null || oDsDataSet.Tables.Count == 0 || oDsDataSet.Tables[0].Rows.Count == 0)
                                    {
                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SRCH, 5), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed);
                                        return eReturnCode;
                                    }
                                    else
                                    {
                                        //Validation to check if all the fields in input criteria are eligible for Porperties Search
                                        strFieldNameList = string.Empty;
                                        // Quoted, comma-separated list of the names the lookup
                                        // found, used in an IN filter below. Example: A and B give
                                        // 'A','B'.
                                        strFieldNameList = string.Join(",", oDsDataSet.Tables[0].AsEnumerable().Select(row => "'" + row.Field<string>("CRITERIA_FIELD_NAME") + "'"));

                                        // Each branch compares how many input rows have a name in
                                        // that list with the table's total row count. Any
                                        // difference means at least one row's field name had no
                                        // definition, so message 5 is added and Failed returned.
                                        // Example: three rows of which two match sets bIsNC.
                                        if (oDsInput.Tables[iLoop].TableName == "INPUT_CUST_CRITERIA_DETAILS")
                                        {
                                            if (oDsInput.Tables["INPUT_CUST_CRITERIA_DETAILS"].Select("FIELD_NAME IN(" + strFieldNameList + ")").Length != oDsInput.Tables["INPUT_CUST_CRITERIA_DETAILS"].Rows.Count)
                                            {
                                                bIsNC = true;
                                            }
                                        }
                                        else if (oDsInput.Tables[iLoop].TableName == "INPUT_CUST_LOV_CRITERIA_DETAILS")
                                        {
                                            if (oDsInput.Tables["INPUT_CUST_LOV_CRITERIA_DETAILS"].Select("FIELD_NAME IN(" + strFieldNameList + ")").Length != oDsInput.Tables["INPUT_CUST_LOV_CRITERIA_DETAILS"].Rows.Count)
                                            {
                                                bIsNC = true;
                                            }
                                        }
                                        else if (oDsInput.Tables["INPUT_CRITERIA_DETAILS"].Select("FIELD_NAME IN(" + strFieldNameList + ")").Length != oDsInput.Tables["INPUT_CRITERIA_DETAILS"].Rows.Count)
                                        {
                                            bIsNC = true;
                                        }
                                        if (bIsNC)
                                        {
                                            bFailed = false;
                                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SRCH, 5), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed);
                                            return eReturnCode;
                                        }

                                        // Walks each returned definition and applies it to every
                                        // input row with that FIELD_NAME.
                                        for (int iLoopCounter = 0; iLoopCounter < oDsDataSet.Tables[0].Rows.Count; iLoopCounter++)
                                        {
                                            oDrRowArray = oDsInput.Tables[iLoop].Select("FIELD_NAME='" + oCTools.CompileSQL(oDsDataSet.Tables[0].Rows[iLoopCounter]["CRITERIA_FIELD_NAME"].ToString()) + "'");

                                            if (oDrRowArray != null && oDrRowArray.Length > 0)
                                            {
                                                // Reset per definition so the pre-1800 date message
                                                // is added at most once per field name.
                                                bIsValidCriteria = false;
                                                for (int iInnerLoop = 0; iInnerLoop < oDrRowArray.Length; iInnerLoop++)
                                                {
                                                    // The data type, plus the LOV type and CHAR_ID for
                                                    // custom tables, is written into the caller's input
                                                    // rows, so later stages can read these values from
                                                    // the same DataSet.
                                                    oDrRowArray[iInnerLoop]["DATA_TYPE"] = oDsDataSet.Tables[0].Rows[iLoopCounter]["CRITERIA_DATA_TYPE"];
                                                    if (oDsInput.Tables[iLoop].TableName == "INPUT_CUST_CRITERIA_DETAILS" || oDsInput.Tables[iLoop].TableName == "INPUT_CUST_LOV_CRITERIA_DETAILS")
                                                    {
                                                        oDrRowArray[iInnerLoop]["LOV_TYPE"] = oDsDataSet.Tables[0].Rows[iLoopCounter]["CRITERIA_TYPE"];
                                                        oDrRowArray[iInnerLoop]["CHAR_ID"] = oDsDataSet.Tables[0].Rows[iLoopCounter]["CHAR_ID"];
                                                        // CRITERIA_TYPE as a number; the numeric and decimal
                                                        // checks below are skipped when it equals
                                                        // LovType.Character.
                                                        int.TryParse(oDsDataSet.Tables[0].Rows[iLoopCounter]["CRITERIA_TYPE"].ToString(), out iLOVNumber);
                                                    }
                                                    // Rows of INPUT_CUST_LOV_CRITERIA_DETAILS only
                                                    // receive the copied values; their operator and
                                                    // value are not checked here.
                                                    if (oDsInput.Tables[iLoop].TableName != "INPUT_CUST_LOV_CRITERIA_DETAILS")
                                                    {
                                                        // A non-empty OPERATOR must parse to a defined
                                                        // Operator value. Otherwise message 13 names the
                                                        // criterion, and continue moves on to the next row,
                                                        // skipping the value checks for this one. A
                                                        // non-numeric operator parses to 0 and is checked as
                                                        // 0.
                                                        if (oDrRowArray[iInnerLoop]["OPERATOR"].ToString().Length > 0)
                                                        {
                                                            int.TryParse(oDrRowArray[iInnerLoop]["OPERATOR"].ToString(), out iOperator);
                                                            if (!Enum.IsDefined(typeof(CEnumerator.Search.Operator), iOperator))
                                                            {
                                                                oStrListOperatorArguments = new List<string>();
                                                                oStrListOperatorArguments.Add(oDsDataSet.Tables[0].Rows[iLoopCounter]["CRITERIA_NAME"].ToString());
                                                                bFailed = false;                                                                
                                                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SRCH, 13, oStrListOperatorArguments), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed);
                                                                continue;
                                                            }
                                                        }
                                                        // Parsed again because the earlier parse only runs
                                                        // when OPERATOR is non-empty; an empty OPERATOR
                                                        // gives 0 here. An empty FIELD_VALUE is allowed only
                                                        // with the Empty operator, otherwise message 11 is
                                                        // added.
                                                        int.TryParse(oDrRowArray[iInnerLoop]["OPERATOR"].ToString(), out iOperator);
                                                        if (oDrRowArray[iInnerLoop]["FIELD_VALUE"].ToString().Length == 0 && iOperator != (int)CEnumerator.Search.Operator.Empty)
                                                        {
                                                            oStrListOperatorArguments = new List<string>();
                                                            oStrListOperatorArguments.Add(oDsDataSet.Tables[0].Rows[iLoopCounter]["CRITERIA_NAME"].ToString());
                                                            bFailed = false;                                                            
                                                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SRCH, 11, oStrListOperatorArguments), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed);
                                                        }
                                                        else
                                                        {
                                                            // Values are checked by the DATA_TYPE just copied
                                                            // in. Numeric values must parse as int, unless the
                                                            // operator is Empty or the LOV type is Character.
                                                            // Example: 12 passes, while 12.5 or 99999999999 fail
                                                            // with message 14.
                                                            int.TryParse(oDrRowArray[iInnerLoop]["DATA_TYPE"].ToString(), out iDataType);
                                                            if (iDataType == (int)CEnumerator.Search.DataType.Numeric && iLOVNumber != (int)CEnumerator.Search.Properties.LovType.Character)
                                                            {
                                                                if (!int.TryParse(oDrRowArray[iInnerLoop]["FIELD_VALUE"].ToString(), out iNumber))
                                                                {
                                                                    if (iOperator != (int)CEnumerator.Search.Operator.Empty)
                                                                    {
                                                                        oStrListOperatorArguments = new List<string>();
                                                                        oStrListOperatorArguments.Add(oDsDataSet.Tables[0].Rows[iLoopCounter]["CRITERIA_NAME"].ToString());
                                                                        bFailed = false;
                                                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SRCH, 14, oStrListOperatorArguments), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed);
                                                                    }
                                                                }
                                                            }
                                                            else if (iDataType == (int)CEnumerator.Search.DataType.Date)
                                                            {
                                                                // Date values must parse with DateTime.TryParse
                                                                // under the current culture; failure adds message 15
                                                                // unless the operator is Empty.
                                                                if (!DateTime.TryParse(oDrRowArray[iInnerLoop]["FIELD_VALUE"].ToString(), out oTempDateTime))
                                                                {
                                                                    if (iOperator != (int)CEnumerator.Search.Operator.Empty)
                                                                    {
                                                                        oStrListOperatorArguments = new List<string>();
                                                                        oStrListOperatorArguments.Add(oDsDataSet.Tables[0].Rows[iLoopCounter]["CRITERIA_NAME"].ToString());
                                                                        bFailed = false;
                                                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SRCH, 15, oStrListOperatorArguments), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed);
                                                                    }
                                                                }
                                                                else if (!bIsValidCriteria &&
                                                                        (oTempDateTime.Year < 1800)
                                                                        && iOperator != (int)CEnumerator.Search.Operator.Empty)
                                                                {
                                                                    // Reached for a parsed date with a year below 1800
                                                                    // when the operator is not Empty and no earlier row
                                                                    // of this field has hit this case. Setting
                                                                    // bIsValidCriteria keeps message 8 to one per field
                                                                    // name. Example: 1750-01-01 reaches here, 1800-01-01
                                                                    // does not.
                                                                    oStrListOperatorArguments = new List<string>();
                                                                    oStrListOperatorArguments.Add(oDsDataSet.Tables[0].Rows[iLoopCounter]["CRITERIA_NAME"].ToString());
                                                                    bFailed = false;
                                                                    bIsValidCriteria = true;
                                                                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SRCH, 8, oStrListOperatorArguments), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed);
                                                                }
                                                            }
                                                            else if (iDataType == (int)CEnumerator.Search.DataType.Decimal && iLOVNumber != (int)CEnumerator.Search.Properties.LovType.Character
                                                                && !decimal.TryParse(oDrRowArray[iInnerLoop]["FIELD_VALUE"].ToString(), out dTemp)
                                                                && iOperator != (int)CEnumerator.Search.Operator.Empty)
                                                            {
                                                                // Decimal values that fail decimal.TryParse add
                                                                // message 16 when the operator is not Empty and the
                                                                // LOV type is not Character. Example: 12.5 passes,
                                                                // 12.5a does not.
                                                                oStrListOperatorArguments = new List<string>();
                                                                oStrListOperatorArguments.Add(oDsDataSet.Tables[0].Rows[iLoopCounter]["CRITERIA_NAME"].ToString());
                                                                bFailed = false;
                                                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SRCH, 16, oStrListOperatorArguments), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Success only if no check above cleared bFailed; the error messages added along
                // the way stay in moBaton for the caller.
                if (bFailed) eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception e)
            {
                // Any exception, including one from a missing criteria table, adds message 1 with
                // the exception text, and eReturnCode stays Failed.
                oStrListArguments = new List<string>();
                oStrListArguments.Add(e.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SRCH, 1, oStrListArguments), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed);
            }
            finally
            {
                // Runs on every exit path, including the early returns inside try, so the Exit
                // trace always pairs with Enter. The lines after it only drop references; nothing
                // is disposed here.
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oCDBManager = null;
                oStrListArguments = null;
                oStrListOperatorArguments = null;
                oDtTable = null;
                oDrRowArray = null;
                oDsDataSet = null;
                oCDiagnostics = null;
                oCTools = null;
                oDsDataTypeSet = null;
            }
            // Reached after the try or catch block completes; the early returns inside try return
            // Failed directly.
            return eReturnCode;
        }
    }
}
