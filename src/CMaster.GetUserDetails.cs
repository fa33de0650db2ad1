/*
 * Serves user and master-list reads for CMaster: sheet-size standards, checklist result masters,
 * user lists and the details of one user. Each public method reads named properties from a
 * DataRequest, turns filter criteria into an SQL condition, picks statements from CSQLManager by
 * module and id, and fills placeholder lists whose order must match those statements. All the
 * statements run through CDBManager.GetData. The user methods also check that a non-admin caller
 * holds ReadWrite on user security before returning data. Errors are caught and reported as
 * BizLogicException warnings in moBaton.Messages. The private helpers EscapeQuotedValue and
 * IsSortExpression check or transform caller text before it is placed in SQL.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using ncModule = Wrench_Shared.CEnumerator.Modules;
using ncMessage = Wrench_Shared.CEnumerator.MessageType;
using ncReturnCode = Wrench_Shared.CEnumerator.ReturnCode;
using ncSecurityAccess = Wrench_Shared.CEnumerator.SecurityAccess;
using noDBManager = Wrench_Shared.CEnumerator.DBManager;
using noObject = Wrench_Shared.CEnumerator.Objects;
using noObjectMaster = Wrench_Shared.CEnumerator.Masters;
using noDiagnosisTrigger = Wrench_Shared.CEnumerator.DiagnosisTrigger;
using System.Web;
using System.IO;
using System.Web.UI;
using System.Text.RegularExpressions;
using ncFieldCategory = Wrench_Shared.CEnumerator.DatabaseTables.FieldCategory;

namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary>
        /// Fills oResponse.DataList with the SHEETSIZE_STANDARDS rows and returns OperationPassed,
        /// or UnknownError when anything throws. The caller must pass a non-null oResponse, since
        /// only its DataList is assigned.
        /// </summary>
        public CEnumerator.ReturnCode GetDocSheetSizeStandardList(DataRequest oDataRequest, ref DataResponse oResponse)
        {
            CEnumerator.ReturnCode nReturnStatus = CEnumerator.ReturnCode.UnknownError;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            List<string> arrMessage = null;

            List<string> lstFields = null;
            Dictionary<string, string> oValuePairs = null;
            string sDocSheetSize = String.Empty;
            string sFilterQuery = String.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(noDiagnosisTrigger.BusinessLayerEntry);
                oDBManager = new CDBManager(ref moBaton);

                // Only the exact, case-sensitive name SHT_DESC with a non-empty value is used; a
                // later occurrence overrides an earlier one.
                if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {
                    for (int iProperty = 0; iProperty < oDataRequest.objectProperties.Count; iProperty++)
                    {
                        string sPropertyValue = String.Empty;

                        if (Convert.ToString(oDataRequest.objectProperties[iProperty].PROPERTY) == "SHT_DESC" && Convert.ToString(oDataRequest.objectProperties[iProperty].PROPERTY_VALUE).Length > 0)
                            sDocSheetSize = Convert.ToString(oDataRequest.objectProperties[iProperty].PROPERTY_VALUE);
                    }
                }

                // The condition is prefixed with " AND ", so the statement must already contain a
                // WHERE clause for this to extend.
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    sFilterQuery = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (sFilterQuery.Length > 0)
                        sFilterQuery = " AND " + sFilterQuery.Trim();
                }

                // The description is written as an N-prefixed literal bounded by the quote token,
                // and EscapeQuotedValue keeps the token and apostrophes inside the value from
                // ending that literal early.
                if (sDocSheetSize.Length > 0)
                    sFilterQuery += " AND SHT_DESC = " + "N*_NCS_SINGLE_QUOTES_*" + EscapeQuotedValue(sDocSheetSize) + "*_NCS_SINGLE_QUOTES_*";

                oValuePairs = new Dictionary<string, string>();

                lstFields = new List<string>();
                lstFields.Add(sFilterQuery);

                oValuePairs.Add("SHEETSIZE_STANDARDS", CSQLManager.GetSQL(ncModule.MiscellaneousMaster, (int)CEnumerator.MiscellaneousMaster.SHEETSIZE_STANDARDS, lstFields));

                // Only DataList is copied, so other members of the GetData response are not passed
                // to the caller's object.
                oResponse.DataList = oDBManager.GetData(oValuePairs, false, null).DataList;

                // Reached only after GetData returns; an exception skips it and leaves
                // UnknownError as the result.
                nReturnStatus = CEnumerator.ReturnCode.OperationPassed;       

            }
            catch (Exception oException)
            {
                // The exception text becomes a BizLogicException message added at warning level,
                // and nReturnStatus keeps its initial UnknownError.
                arrMessage = new List<string>();
                arrMessage.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(ncModule.MiscellaneousMaster, (int)CEnumerator.MiscellaneousMaster.BizLogicException, arrMessage, (int)CEnumerator.MessageType.Error), String.Empty, -1, -1, "", (int)CEnumerator.MessageLevel.WarningMessage);

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(noDiagnosisTrigger.BusinessLayerExit);
                oDiagnostics = null;
                oDBManager = null;
                oUtility = null;
                arrMessage = null;
            }
            return nReturnStatus;
        }
        /// <summary>
        /// Builds a random eight-character string from a random file name.
        /// </summary>
        public string CreatePassword(int length)
        {
            // GetRandomFileName yields letters and digits around a dot, and the first eight
            // characters of it are kept.
            string path = System.IO.Path.GetRandomFileName();
            path = path.Substring(0, 8);

            // Any dot in the kept part is turned into 'a', so the result holds only letters and
            // digits.
            if (path.Contains("."))
            {
                path = path.Replace(".", "a");
            }
            return path;
        }
        /// <summary>
        /// Doubles each existing quote token and replaces every apostrophe with two tokens. For
        /// example, O'Neil becomes "O", two tokens, then "Neil", so no single token from the value
        /// can close the literal around it.
        /// </summary>
        private static string EscapeQuotedValue(string sValue)
        {
            const string sQuote = "*_NCS_SINGLE_QUOTES_*";
            return sValue.Replace(sQuote, sQuote + sQuote).Replace("'", sQuote + sQuote);
        }
        /// <summary>
        /// Accepts one or more comma-separated column names made of word characters, dots and
        /// square brackets, each optionally followed by ASC or DESC in any case. For example
        /// "USER_NAME desc, UM.LOGIN_NAME" passes, while "USER_NAME;" fails.
        /// </summary>
        private static bool IsSortExpression(string sSortField)
        {
            return Regex.IsMatch(sSortField, @"^\s*[\w\.\[\]]+(\s+(ASC|DESC))?\s*(,\s*[\w\.\[\]]+(\s+(ASC|DESC))?\s*)*$", RegexOptions.IgnoreCase);
        }
        /// <summary>
        /// Returns the checklist result master rows under CHECKLIST_CHECK_RESULT_MASTER_LIST,
        /// ordered ascending by CHECK_RESULT_ID, optionally narrowed by the request's filter
        /// criteria.
        /// </summary>
        public DataResponse GetChecklistResultMasterList(DataRequest oDataRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataResponse dataListDataResponse = new DataResponse();
            CUtility oUtility = null;
            List<string> arrMessage = null;
            List<string> lstFields = null;
            Dictionary<string, string> oValuePairs = null;
            string sFilterQuery = String.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(noDiagnosisTrigger.BusinessLayerEntry);
                CDBManager oDBManager = new CDBManager(ref moBaton);
                // A null request is thrown as an exception so that the catch reports it and the
                // empty response created above is returned.
                if (oDataRequest == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(ncModule.ChecklistTypeMaster, (int)CEnumerator.ChecklistTypeMaster.InvalidDataRequest));
                }
                oUtility = new CUtility(ref moBaton);
 
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    sFilterQuery = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    // Here the condition carries its own " WHERE ( ... )", unlike the AND-prefixed
                    // conditions of the user methods, because the statement takes it as its whole
                    // filter.
                    if (sFilterQuery.Length > 0)
                        sFilterQuery = " WHERE " + "( " + sFilterQuery + " )";
                }
                lstFields = new List<string>();
                // The statement always receives exactly one parameter, either the WHERE clause or
                // an empty string, so the placeholder is filled either way.
                if (sFilterQuery.Length > 0)
                {
                    lstFields.Add(sFilterQuery);
                }
                else
                {
                    lstFields.Add(string.Empty);
                }
                oValuePairs = new Dictionary<string, string>();

                // Ordering is applied after the statement is generated, so the result is always
                // sorted by CHECK_RESULT_ID whatever filter was given.
                oValuePairs.Add("CHECKLIST_CHECK_RESULT_MASTER_LIST", CSQLManager.MakeOrder(CSQLManager.GetSQL(ncModule.ChecklistMaster, (int)CEnumerator.ChecklistMaster.CHECKLIST_CHECK_RESULT_MASTER_LIST, lstFields), "CHECK_RESULT_ID", noDBManager.OrderBy.Ascending));

                dataListDataResponse = new DataResponse();
                dataListDataResponse = oDBManager.GetData(oValuePairs, false, null);
                moBaton.Messages.ProcessStatus = (int)ncReturnCode.OperationPassed;
            }
            catch (Exception oException)
            {
                arrMessage = new List<string>();
                arrMessage.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(ncModule.MiscellaneousMaster, (int)CEnumerator.MiscellaneousMaster.BizLogicException, arrMessage, (int)CEnumerator.MessageType.Error), String.Empty, -1, -1, "", (int)CEnumerator.MessageLevel.WarningMessage);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(noDiagnosisTrigger.BusinessLayerExit);
                oDiagnostics = null;
                arrMessage = null;
                lstFields = null;
            }
            return dataListDataResponse;
        }
        /// <summary>
        /// Lists users in one of three shapes, chosen by USER_PROPERTIES: with custom properties
        /// (optionally paged and counted), as a drop-down list, or as a fixed column set. The
        /// default shape is the drop-down list. Any other USER_PROPERTIES value runs no query and
        /// returns an empty response while still marking the process as passed.
        /// </summary>
        public DataResponse GetUserList(DataRequest oRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CCustomProperties oCustomProperties = new CCustomProperties(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            DataResponse oResponse = new DataResponse();
            DataSet oCustomProperty;
            List<string> arrMessage = null;
            List<string> arrField = null;
            List<string> lstFields = null;
            Dictionary<string, string> oValuePairs = null;
            int iPropertyType = (int)CEnumerator.UserProperties.IncludePropertyDropDown;
            int iIncludeDisabledUser = 0;
            int iRowCount = -1;
            int iPageNumber = -1;
            int iTotalCount = -1;
            int iAdminDefaultPages = -1;
            int iUnits = -1;
            string sFilterQuery = string.Empty;
            string sFilterFields = string.Empty;
            string sSortField = string.Empty;
            string sAdminDefaultPage = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(noDiagnosisTrigger.BusinessLayerEntry);
                oDBManager = new CDBManager(ref moBaton);

                #region "Extracting Report Properties"
                // objectProperties must be non-null here; a null list throws and ends in the
                // catch. Names are matched exactly, and for a repeated name the last non-empty
                // value wins.
                for (int iPropCount = 0; iPropCount < oRequest.objectProperties.Count; iPropCount++)
                {
                    string sPropertyValue = String.Empty;
                    string sPropertyName = Convert.ToString(oRequest.objectProperties[iPropCount].PROPERTY);

                    if (sPropertyName == "USER_PROPERTIES" && Convert.ToString(oRequest.objectProperties[iPropCount].PROPERTY_VALUE).Length > 0)
                        iPropertyType = Convert.ToInt32(oRequest.objectProperties[iPropCount].PROPERTY_VALUE);

                    if (sPropertyName == "INCLUDE_DISABLED_USER" && Convert.ToString(oRequest.objectProperties[iPropCount].PROPERTY_VALUE).Length > 0)
                        iIncludeDisabledUser = Convert.ToInt32(oRequest.objectProperties[iPropCount].PROPERTY_VALUE);

                    if (sPropertyName == "ROW_COUNT" && Convert.ToString(oRequest.objectProperties[iPropCount].PROPERTY_VALUE).Length > 0)
                        iRowCount = Convert.ToInt32(oRequest.objectProperties[iPropCount].PROPERTY_VALUE);

                    if (sPropertyName == "PAGE_NUMBER" && Convert.ToString(oRequest.objectProperties[iPropCount].PROPERTY_VALUE).Length > 0)
                        iPageNumber = Convert.ToInt32(oRequest.objectProperties[iPropCount].PROPERTY_VALUE);

                    if (sPropertyName == "IS_TOTAL_COUNT_REQUIRED" && Convert.ToString(oRequest.objectProperties[iPropCount].PROPERTY_VALUE).Length > 0)
                        iTotalCount = Convert.ToInt32(oRequest.objectProperties[iPropCount].PROPERTY_VALUE);

                    if (sPropertyName == "SORT_BY" && Convert.ToString(oRequest.objectProperties[iPropCount].PROPERTY_VALUE).Length > 0)
                        sSortField = Convert.ToString(oRequest.objectProperties[iPropCount].PROPERTY_VALUE);
                }
                #endregion

                #region "WHERE Clause Preparation"
                // The condition is stored as "AND ..." with its leading space trimmed; the
                // branches below pass it into statements that expect it after an existing
                // condition.
                if (oRequest.filterCriteria != null && oRequest.filterCriteria.Count > 0)
                {     
                    sFilterQuery = oUtility.MakeFilterCondition(oRequest.filterCriteria);
                    if (sFilterQuery.Length > 0)
                        sFilterQuery = (" AND " + sFilterQuery).Trim();
                }
                #endregion

                #region "Process Condition"

                if (oRequest.filterProperties != null && oRequest.filterProperties.Count > 0)
                {
                    // Requested column names are joined into SQL, so each must contain only
                    // letters, digits, '_' and '.'; any other character raises an exception.
                    if (oRequest.filterProperties.Any(p => p != null && !p.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '.')))
                        throw new ArgumentException("Invalid filter property name.");
                    sFilterFields = string.Join(",", oRequest.filterProperties.ToArray());

                    // When sorting falls back to or mentions USER_NAME, that column is added to
                    // the requested columns if absent, so the ORDER BY has a column to refer to;
                    // for example ["LOGIN_NAME"] becomes "LOGIN_NAME,USER_NAME".
                    if (sSortField.Trim().Length == 0 || sSortField.Contains("USER_NAME"))
                    {
                        if (!oRequest.filterProperties.Contains("USER_NAME"))
                        {
                            sFilterFields += ",USER_NAME";
                        }
                    }
                }

                // Only type 1 requests are permission-checked here: a caller that is neither the
                // ADMIN login nor an admin user needs ReadWrite on user security, otherwise an
                // empty response returns with no message.
                if (iPropertyType == 1 && !moBaton.msLoginName.ToUpper().Equals("ADMIN") && !oTools.IsAdminUser(moBaton.msLoginName))
                {
                    oSecurity = new CSecurity(ref moBaton);
                    if (oSecurity.CheckSecurity(noObject.Admin, (int)CEnumerator.Admin.User_Security,
                        CEnumerator.Masters.Security.Read, moBaton.msLoginName) != CEnumerator.SecurityAccess.ReadWrite)
                    {
                        return oResponse;
                    }
                }

                // An empty sort defaults to USER_NAME; any other value must pass IsSortExpression
                // before it is used in ORDER BY or ROW_NUMBER, else an exception is raised.
                if (sSortField.Trim().Length == 0)
                    sSortField = "USER_NAME";
                else if (!IsSortExpression(sSortField))
                    throw new ArgumentException("Invalid SORT_BY value.");

                oValuePairs = new Dictionary<string, string>();

                arrField = new List<string>();

           

                // Custom property branch: adds an origin restriction, appends custom property
                // columns, and can return a total count and a single page.
                if (iPropertyType > 0 && iPropertyType == (int)CEnumerator.UserProperties.IncludeCustomProperty)
                {

                    // Logins other than ADMIN are limited to their own origins when the SYS_CONFIG
                    // flag ENABLE_ORIGIN_WISE_USER_ACCOUNT is 1; iAdminDefaultPages only holds
                    // that flag.
                    if (!moBaton.msLoginName.ToUpper().Equals("ADMIN"))
                    {
                        oDBManager.GetFieldValue("SYS_CONFIG", "ENABLE_ORIGIN_WISE_USER_ACCOUNT", ref iAdminDefaultPages, null);

                        if (iAdminDefaultPages == 1)
                        {
                            arrField = new List<string>();

                            arrField.Add(3.ToString());
                            arrField.Add(moBaton.iUserId.ToString());
                            // USER_ORIGIN_LIST, narrowed to ORIGIN_ID and given 3 and the current
                            // user id, becomes a subquery; sAdminDefaultPage only buffers SQL text
                            // here.
                            sAdminDefaultPage = CSQLManager.FilterFields(CSQLManager.GetSQL(ncModule.MiscellaneousMaster, (int)CEnumerator.MiscellaneousMaster.USER_ORIGIN_LIST, arrField), "ORIGIN_ID");

                            // Appended after any filter, so the final condition reads, for
                            // example, "AND (...) AND UM.ORIGIN_ID IN(<subquery>)".
                            sFilterQuery = sFilterQuery + " AND UM.ORIGIN_ID IN(" + sAdminDefaultPage + ")";

                        }
                    }



                  
                    arrField = new List<string>();

                    arrField.Add(20.ToString());
                    // The first row's CHAR_FIELD from the field category 20 lookup holds a
                    // comma-separated column list for custom properties.
                    oCustomProperty = oDBManager.GetData(CSQLManager.GetSQL(ncModule.Integration, (int)CEnumerator.IntegrationManager.FETCH_TABLE_BY_FIELD_CATEGORY_AND_TYPE, arrField), false);

                    string sCus_table = "";

                    if (oCustomProperty != null && oCustomProperty.Tables.Count > 0 && oCustomProperty.Tables[0].Rows.Count > 0 && oCustomProperty.Tables[0].Rows[0]["CHAR_FIELD"] != DBNull.Value)
                    {
                        sCus_table = oCustomProperty.Tables[0].Rows[0]["CHAR_FIELD"].ToString();
                        // Each listed column gets the COCD. prefix and a leading comma so it can
                        // follow the fixed select list, for example "COLA,COLB" becomes
                        // ",COCD.COLA,COCD.COLB"; with no row the string stays empty.
                        sCus_table = "," + string.Join(",", sCus_table.Split(',').ToList().Select(x => ("COCD." + x)).ToList());
                    }

                    arrField = new List<string>();

                    // The seven parameters are positional for USER_LIST_WITH_PROPERTIES: operator
                    // and value for the first test (">" and "0"), operator and value for the
                    // disabled test ("=" or ">=" with "0"), filter, custom columns, and the
                    // language-specific description field.
                    arrField.Add(">");
                    arrField.Add("0");
                    // With INCLUDE_DISABLED_USER above zero the test becomes ">= 0", which also
                    // admits disabled users; otherwise "= 0".
                    arrField.Add(iIncludeDisabledUser > 0 ? ">=" : "=");
                    arrField.Add("0");

                    if (sFilterQuery.Length > 0)
                    {
                        arrField.Add(sFilterQuery);
                    }
                    else
                    {
                        arrField.Add("");
                    }

                    arrField.Add(sCus_table);
                    arrField.Add(oTools.GetLanguageSpecificField("DESCR"));

                    if (iTotalCount > 0)
                    {
                        lstFields = new List<string>();
                        // The list statement is passed as a parameter of the count statement, with
                        // its apostrophes replaced by the quote token so it can be embedded as
                        // text inside that statement.
                        lstFields.Add(CSQLManager.GetSQL(ncModule.MiscellaneousMaster, (int)CEnumerator.MiscellaneousMaster.USER_LIST_WITH_PROPERTIES, arrField).Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                        oValuePairs.Add("USER_COUNT", CSQLManager.GetSQL(ncModule.MiscellaneousMaster, (int)CEnumerator.MiscellaneousMaster.USER_LIST_COUNT, lstFields));
                    }


                    // Paging needs both ROW_COUNT and PAGE_NUMBER above zero; otherwise the full
                    // ordered list is returned.
                    if (iRowCount > 0 && iPageNumber > 0)
                    {
                        sAdminDefaultPage = CSQLManager.FilterFields(CSQLManager.GetSQL(ncModule.MiscellaneousMaster, (int)CEnumerator.MiscellaneousMaster.USER_LIST_WITH_PROPERTIES, arrField), sFilterFields);
                        // Rows are numbered in the sort order over the narrowed list, and
                        // MakePageWise cuts out the requested page, for example page 2 of 50 rows.
                        sAdminDefaultPage = CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortField + ") AS ROWNUM,* FROM (" + sAdminDefaultPage + ") ROW_NUM", iRowCount, iPageNumber);
                        oValuePairs.Add("USER_INFO", sAdminDefaultPage);
                    }
                    else
                    {
                        oValuePairs.Add("USER_INFO", CSQLManager.MakeOrder(CSQLManager.FilterFields(CSQLManager.GetSQL(ncModule.MiscellaneousMaster, (int)CEnumerator.MiscellaneousMaster.USER_LIST_WITH_PROPERTIES, arrField), sFilterFields), sSortField, noDBManager.OrderBy.Ascending));


                    }


                    oResponse = oDBManager.GetData(oValuePairs, false, null);
                    // An empty result adds a DataNotFound warning and returns early; ProcessStatus
                    // is not set to passed in that case.
                    if (oResponse == null || oResponse.DataList.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MiscellaneousMaster, (int)CEnumerator.MiscellaneousMaster.DataNotFound)
                            , String.Empty, -1, -1, "", (int)CEnumerator.MessageLevel.WarningMessage);
                        return oResponse;
                    }
                }
                else if (iPropertyType > 0 && iPropertyType == (int)CEnumerator.UserProperties.IncludePropertyDropDown)
                {
                    // The drop-down statement takes only three parameters: the disabled-user
                    // operator, its value "0" and the filter; the caller's column list is not
                    // used, and a fixed column set is applied instead.
                    arrField.Add(iIncludeDisabledUser > 0 ? ">=" : "=");
                    arrField.Add("0");

                    if (sFilterQuery.Length > 0)
                    {
                        arrField.Add(sFilterQuery);
                    }
                    else
                    {
                        arrField.Add("");
                    }
                   
                    oValuePairs.Add("USER_LIST", CSQLManager.MakeOrder(CSQLManager.FilterFields(CSQLManager.GetSQL(ncModule.MiscellaneousMaster, (int)CEnumerator.MiscellaneousMaster.DROP_DOWN_USER_LIST, arrField), "USER_ID,LOGIN_NAME,USER_NAME,EXT_MAIL_ID,ORIGIN_ID,ORIGIN,ORIGIN_CODE,ORIGIN_NAME"), sSortField, noDBManager.OrderBy.Ascending));
                    oResponse = oDBManager.GetData(oValuePairs, false, null);
                }
                else if (iPropertyType < 0 || iPropertyType == 2)
                {
                    // iUnits stays -1 in this method, so the first test is always "> -1"; the
                    // custom-column slot is empty and the caller's column list is replaced by a
                    // fixed one.
                    arrField.Add(iUnits > 0 ? "=" : ">");
                    arrField.Add(iUnits.ToString());
                    arrField.Add(iIncludeDisabledUser > 0 ? ">=" : "=");
                    arrField.Add("0");

                    if (sFilterQuery.Length > 0)
                    {
                        arrField.Add(sFilterQuery);
                    }
                    else
                    {
                        arrField.Add("");
                    }
                    arrField.Add("");
                    arrField.Add(oTools.GetLanguageSpecificField("DESCR"));

                    oValuePairs.Add("USER_INFO", CSQLManager.FilterFields(CSQLManager.GetSQL(ncModule.MiscellaneousMaster, (int)CEnumerator.MiscellaneousMaster.USER_LIST_WITH_PROPERTIES, arrField), "USER_ID, LOGIN_NAME, USER_NAME,IS_DISABLED_USER,PRIMARY_USER_GROUP,PRIMARY_USER_GROUP_CODE,IMAGE_FILE_ID,ORIGIN,ORIGIN_ID,ORIGIN_CODE,ORIGIN_NAME,ORIGIN_TYPE,MOBILE,EXT_MAIL_ID,DESIGNATION"));
                    oResponse = oDBManager.GetData(oValuePairs, false, null);
                }

                // Reached by the drop-down and fixed-column branches, by the custom branch when it
                // found rows, and when no branch matched.
                moBaton.Messages.ProcessStatus = (int)ncReturnCode.OperationPassed;
                #endregion
            }
            catch (Exception oException)
            {
                // Any exception, including an invalid column or sort value, becomes a
                // BizLogicException warning, and the response built so far is returned.
                arrMessage = new List<string>();
                arrMessage.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MiscellaneousMaster, (int)CEnumerator.MiscellaneousMaster.BizLogicException, arrMessage, (int)CEnumerator.MessageType.Error), String.Empty, -1, -1, "", (int)CEnumerator.MessageLevel.WarningMessage);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(noDiagnosisTrigger.BusinessLayerExit);
                oDiagnostics = null;
                oDBManager = null;
                arrMessage = null;
                arrField = null;
                arrMessage = null;
                arrField = null;
                oValuePairs = null;
                oUtility = null;
            }
            return oResponse;
        }
        /// <summary>
        /// Reads one user, chosen by USER_ID, in parts selected by USER_PROPERTIES, each part under
        /// its own key in DataList. Default is a basic info row. Non-admin callers need ReadWrite
        /// on user security, and the user's login name must be found first, since some parts query
        /// by it.
        /// </summary>
        public DataResponse GetUserDetails(DataRequest oRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CCustomProperties oCustomProperties = new CCustomProperties(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            CProjects oProjects = new CProjects(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            DataRequest oDataRequest = new DataRequest();
            DataResponse oResponse = new DataResponse();
            DataResponse oReturnObject = new DataResponse();
            DataResponse dataListDataResponseUserSetting = new DataResponse();
            CTools Ctools = new CTools(ref moBaton);
            DataSet oCustomProperty = null;
            List<string> arrMessage = null;
            List<string> arrField = null;
            Dictionary<string, string> oValuePairs = null;
            int? iUserID = -1;
            int iPropertyType = (int)CEnumerator.UserProperties.IncludeValue;
            string sFilterQuery = string.Empty;
            string sFilterFields = string.Empty;
            string sLoginID = string.Empty;
            DataSet oInfo;
            try
            {
                oDiagnostics.WrenchDiagnosis(noDiagnosisTrigger.BusinessLayerEntry);
                oDBManager = new CDBManager(ref moBaton);

                #region "Extracting Request Properties"
                // objectProperties must be non-null; names match exactly and a later non-empty
                // value overrides an earlier one.
                for (int iPropCount = 0; iPropCount < oRequest.objectProperties.Count; iPropCount++)
                {
                    string sPropertyValue = String.Empty;
                    string sPropertyName = Convert.ToString(oRequest.objectProperties[iPropCount].PROPERTY);

                    if (sPropertyName == "USER_PROPERTIES" && Convert.ToString(oRequest.objectProperties[iPropCount].PROPERTY_VALUE).Length > 0)
                        iPropertyType = Convert.ToInt32(oRequest.objectProperties[iPropCount].PROPERTY_VALUE);

                    // A missing USER_ID leaves -1, which the login name lookup below must resolve
                    // before any data is read.
                    if (sPropertyName == "USER_ID" && Convert.ToString(oRequest.objectProperties[iPropCount].PROPERTY_VALUE).Length > 0)
                        iUserID = Convert.ToInt32(oRequest.objectProperties[iPropCount].PROPERTY_VALUE);
                }
                #endregion

                #region "Security Check Process Condition"
                // Unlike GetUserList, every property type is checked here; a caller lacking
                // ReadWrite gets an empty response with no message.
                if (!moBaton.msLoginName.ToUpper().Equals("ADMIN") && !oTools.IsAdminUser(moBaton.msLoginName))
                {
                    oSecurity = new CSecurity(ref moBaton);
                    if (oSecurity.CheckSecurity(noObject.Admin, (int)CEnumerator.Admin.User_Security,
                        CEnumerator.Masters.Security.Read, moBaton.msLoginName) != CEnumerator.SecurityAccess.ReadWrite)
                    {
                        return oResponse;
                    }
                }

                #endregion

                #region "WHERE Clause Preparation"
                if (oRequest.filterCriteria != null && oRequest.filterCriteria.Count > 0)
                {
                    sFilterQuery = oUtility.MakeFilterCondition(oRequest.filterCriteria);
                    if (sFilterQuery.Length > 0)
                        sFilterQuery = (" AND " + sFilterQuery).Trim();
                }
                // Column names are checked before joining, since they go straight into the select
                // list; a bad name throws before any query runs.
                if (oRequest.filterProperties != null && oRequest.filterProperties.Any(p => p != null && !p.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '.')))
                    throw new ArgumentException("Invalid filter property name.");
                if (oRequest.filterProperties != null && oRequest.filterProperties.Count > 0)
                    sFilterFields = string.Join(",", oRequest.filterProperties.ToArray());
                #endregion

                #region "Fetch User Details"
                oInfo = new DataSet();
                
                // Builds a USER_ID equals parameter set so GetFieldValue can read LOGIN_NAME from
                // USER_MSTR for this id.
                CSQLManager.MakeParm(ref oInfo, "USER_ID", noDBManager.DataTypes.eInt, iUserID.ToString(), noDBManager.DBOperators.Equals);
                // A failed lookup means no such user: a DataNotFound error is added and the empty
                // response returns.
                if (oDBManager.GetFieldValue("USER_MSTR", "LOGIN_NAME", ref sLoginID, oInfo) != CEnumerator.ReturnCode.OperationPassed)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MiscellaneousMaster, (int)CEnumerator.MiscellaneousMaster.DataNotFound, null, (int)CEnumerator.MessageType.Error)
                        , String.Empty, -1, -1, "", (int)CEnumerator.MessageType.Error);
                    return oResponse;
                }
              
                oValuePairs = new Dictionary<string, string>();
                // A negative type or IncludeValue returns only USER_INFO, using the caller's
                // columns or, when none are given, a fixed six-column set.
                if (iPropertyType < 0 || iPropertyType == (int)CEnumerator.UserProperties.IncludeValue)
                {
                    arrField = new List<string>();

                    // For user 42 the first test becomes "= 42"; the next pair "> -1" and the
                    // empty custom-column slot follow the same positional order as in GetUserList.
                    arrField.Add(iUserID > 0 ? "=" : ">");
                    arrField.Add(iUserID.ToString());
                    arrField.Add(">");
                    arrField.Add("-1");

                    if (sFilterQuery.Length > 0)
                    {
                        arrField.Add(sFilterQuery);
                    }
                    else
                    {
                        arrField.Add("");
                    }
                    arrField.Add("");
                    arrField.Add(oTools.GetLanguageSpecificField("DESCR"));

                    if (sFilterFields.Length > 0)
                        oValuePairs.Add("USER_INFO", CSQLManager.FilterFields(CSQLManager.GetSQL(ncModule.MiscellaneousMaster, (int)CEnumerator.MiscellaneousMaster.USER_LIST_WITH_PROPERTIES, arrField), sFilterFields));
                    else
                        oValuePairs.Add("USER_INFO", CSQLManager.FilterFields(CSQLManager.GetSQL(ncModule.MiscellaneousMaster, (int)CEnumerator.MiscellaneousMaster.USER_LIST_WITH_PROPERTIES, arrField), "USER_ID, LOGIN_NAME, USER_NAME,IS_DISABLED_USER,PRIMARY_USER_GROUP,IMAGE_FILE_ID"));

                    oResponse = oDBManager.GetData(oValuePairs, false, null);
                }
                else if (iPropertyType > 0)
                {
                    // Builds the same seven positional parameters as above; INFO, PLANTS and
                    // GROUPS must be added before later sections replace arrField with their own
                    // one-item lists.
                    arrField = new List<string>();
                    arrField.Add(iUserID > 0 ? "=" : ">"); 
                    arrField.Add(iUserID.ToString());
                    arrField.Add(">");
                    arrField.Add("-1");

                    if (sFilterQuery.Length > 0)
                    {
                        arrField.Add(sFilterQuery);
                    }
                    else
                    {
                        arrField.Add("");
                    }
                    arrField.Add("");
                    arrField.Add(oTools.GetLanguageSpecificField("DESCR"));


                    // All selects every section below; a single value such as Plants adds only its
                    // own statement.
                    if (iPropertyType == (int)CEnumerator.UserProperties.All || iPropertyType == (int)CEnumerator.UserProperties.Information)
                    {
                        oValuePairs.Add("USER_INFO", CSQLManager.GetSQL(ncModule.MiscellaneousMaster, (int)CEnumerator.MiscellaneousMaster.USER_LIST_WITH_PROPERTIES, arrField));
                    }

                   

                    if (iPropertyType == (int)CEnumerator.UserProperties.All || iPropertyType == (int)CEnumerator.UserProperties.Plants)
                    {
                        oValuePairs.Add("USER_PLANTS", CSQLManager.GetSQL(ncModule.MiscellaneousMaster, (int)CEnumerator.MiscellaneousMaster.USER_PLANTLIST, arrField));
                    }

                    if (iPropertyType == (int)CEnumerator.UserProperties.All || iPropertyType == (int)CEnumerator.UserProperties.Groups)
                    {
                        oValuePairs.Add("USER_GROUPS", CSQLManager.GetSQL(ncModule.MiscellaneousMaster, (int)CEnumerator.MiscellaneousMaster.USER_GROUPLIST, arrField));
                    }
                    if (iPropertyType == (int)CEnumerator.UserProperties.All || iPropertyType == (int)CEnumerator.UserProperties.AuthDetails)
                    {
             
                        // Authentication details and costs take the numeric user id as their only
                        // parameter.
                        arrField = new List<string>();
                        arrField.Add(iUserID.ToString());
                        oValuePairs.Add("USER_AUTHENTICATION_DETAILS", CSQLManager.GetSQL(ncModule.MiscellaneousMaster, (int)CEnumerator.MiscellaneousMaster.USER_AUTH_DETAILS, arrField));
                    }
                    if (iPropertyType == (int)CEnumerator.UserProperties.All || iPropertyType == (int)CEnumerator.UserProperties.Roles)
                    {
                 
                        // Roles and projects are looked up by the login name fetched above rather
                        // than by the id.
                        arrField = new List<string>();
                        arrField.Add(sLoginID.ToString());
                        oValuePairs.Add("USER_ROLES", CSQLManager.GetSQL(ncModule.MiscellaneousMaster, (int)CEnumerator.MiscellaneousMaster.USER_ROLE, arrField));
                    }

                    if (iPropertyType == (int)CEnumerator.UserProperties.All || iPropertyType == (int)CEnumerator.UserProperties.Costs)
                    {
          
                        arrField = new List<string>();
                        arrField.Add(iUserID.ToString());
                        oValuePairs.Add("USER_COST_DETAILS", CSQLManager.GetSQL(ncModule.MiscellaneousMaster, (int)CEnumerator.MiscellaneousMaster.USER_COST_LIST, arrField));
                    }

                    if (iPropertyType == (int)CEnumerator.UserProperties.All || iPropertyType == (int)CEnumerator.UserProperties.Projects)
                    {

                        arrField = new List<string>();
                        arrField.Add(sLoginID.ToString());
                        oValuePairs.Add("USER_PROJECTS", CSQLManager.GetSQL(ncModule.MiscellaneousMaster, (int)CEnumerator.MiscellaneousMaster.GetProjectListByLoginName, arrField));
                    }

                    // All statements chosen so far run in one GetData call; when only custom
                    // properties or settings were asked for, nothing runs and the initial empty
                    // response is kept.
                    if (oValuePairs != null && oValuePairs.Count > 0)
                        oResponse = oDBManager.GetData(oValuePairs, false, null);


                    if (iPropertyType == (int)CEnumerator.UserProperties.All || iPropertyType == (int)CEnumerator.UserProperties.CustomProperties)
                    {

                        // A failure here adds a warning and returns what was already fetched, and
                        // ProcessStatus is not set to passed.
                        if (oCustomProperties.GetCustomProperties(CEnumerator.Objects.User, iUserID.Value, -1, ref oCustomProperty) != CEnumerator.ReturnCode.OperationPassed)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MiscellaneousMaster, (int)CEnumerator.MiscellaneousMaster.CustomPropertyNotFound, null, (int)CEnumerator.MessageType.Error)
                                , String.Empty, -1, -1, "", (int)CEnumerator.MessageLevel.WarningMessage);
                            return oResponse;
                        }
                        else if (oCustomProperty != null && oCustomProperty.Tables.Count > 0)
                        {
                            // The tables are renamed so the converted response exposes them under
                            // fixed keys: User_CustomProperty and, when present,
                            // User_CustomProperty_Values.
                            oCustomProperty.Tables[0].TableName = "User_CustomProperty";
                            if (oCustomProperty.Tables.Count > 1)
                            {
                                oCustomProperty.Tables[1].TableName = "User_CustomProperty_Values";
                            }

                            oReturnObject = oUtility.ConvertDataSetToDataResponse(oCustomProperty);
                            if (oResponse == null)
                            {
                                oResponse = new DataResponse();
                            }
                            // The custom tables are added into the same DataList as the SQL
                            // results; Add throws if a key is already present.
                            if (oReturnObject != null && oReturnObject.DataList.ContainsKey("User_CustomProperty"))
                            {
                                oResponse.DataList.Add("User_CustomProperty", oReturnObject.DataList["User_CustomProperty"]);
                            }
                            if (oReturnObject != null && oReturnObject.DataList.ContainsKey("User_CustomProperty_Values"))
                            {
                                oResponse.DataList.Add("User_CustomProperty_Values", oReturnObject.DataList["User_CustomProperty_Values"]);
                            }
                        }

                    }



                    if (iPropertyType == (int)CEnumerator.UserProperties.All || iPropertyType == (int)CEnumerator.UserProperties.Settings)
                    {
                        // Builds a separate request carrying the caller's token, with the user id
                        // as OBJECT_ID and the User object type as OBJECT_TYPE_ID, for
                        // GetControlSettings.
                        oDataRequest.Token = oRequest.Token;
                        oDataRequest.objectProperties = new List<ObjectProperty>();
                        oDataRequest.objectProperties.Add(new ObjectProperty() { PROPERTY = "OBJECT_ID", PROPERTY_VALUE = iUserID });
                        oDataRequest.objectProperties.Add(new ObjectProperty() { PROPERTY = "OBJECT_TYPE_ID", PROPERTY_VALUE = (int)CEnumerator.Objects.User });
                        dataListDataResponseUserSetting = oUtility.GetControlSettings(oDataRequest);    
                                                                                
                        if (dataListDataResponseUserSetting != null && dataListDataResponseUserSetting.DataList.ContainsKey("Settings"))
                        {
                            // The Settings table is returned under the key UserSettings; if no
                            // Settings table comes back, nothing is added.
                            oResponse.DataList.Add("UserSettings", dataListDataResponseUserSetting.DataList["Settings"]);
                        }
                    }
                }

                // Set only when no earlier return occurred; a USER_PROPERTIES of zero selects no
                // branch and still ends here with an empty response.
                moBaton.Messages.ProcessStatus = (int)ncReturnCode.OperationPassed;
                #endregion
            }
            catch (Exception oException)
            {
                // Exceptions, including invalid column names, are reported as BizLogicException
                // warnings, and whatever oResponse holds at that point is returned.
                arrMessage = new List<string>();
                arrMessage.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MiscellaneousMaster, (int)CEnumerator.MiscellaneousMaster.BizLogicException, arrMessage, (int)CEnumerator.MessageType.Error), String.Empty, -1, -1, "", (int)CEnumerator.MessageLevel.WarningMessage);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(noDiagnosisTrigger.BusinessLayerExit);
                oDiagnostics = null;
                oDBManager = null;
                arrMessage = null;
                arrField = null;
                arrMessage = null;
                arrField = null;
                oCustomProperty = null;
                arrField = null;
                oInfo = null;
                oValuePairs = null;
                oCustomProperties = null;
                oUtility = null;
                oReturnObject = null;
                dataListDataResponseUserSetting = null;
            }
            return oResponse;
        }
    }
}
