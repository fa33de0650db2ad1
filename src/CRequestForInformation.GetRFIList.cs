/*
 * Builds and runs the paged or ordered RFI list for the current user, optionally with status and
 * total counts. GetRFIList reads project, "my RFIs" flags, paging, count and sort settings from
 * the request's property list. If a project is given, it checks the ViewRFI permission for that
 * project first. It then assembles where-clause fragments, fills the RFI_LIST_SEL template, and
 * derives the count queries from that unpaged SQL before paging or ordering it. All queries go to
 * the database in one GetData call; errors add BlackBox messages, and the finally block records
 * ProcessStatus and the exit diagnosis.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator.DBManager;
using System.Data;

namespace PelvaNix
{
    public partial class CRequestForInformation
    {
        #region a. GetRFIList
        /// <summary>
        ///         Retrieves list of RFIs 
        ///         modified: JAN-29-2020 - Language change changes for system defined dropdowns
        /// </summary>
        public CEnumerator.ReturnCode
                    GetRFIList(DataRequest oDataRequest, ref DataResponse oDataResponse)
        {
            // Stays Failed unless GetData returns normally, so an early return or an exception
            // reports failure.
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.Failed;
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
            List<string> oParseFieldList = null;
            List<string> oParameterList = null;
            List<string> oOrderByPropertyList = null;
            // This object is to have the parallel query string to get result count of 'all' and pie chart statuses
            Dictionary<string, string> oQueries = null;
            // Default value if no filter is provided
            string sWhereConditions = string.Empty;
            // To Check what is the filter of JSON stream
            string sFilterCondition = string.Empty;

            // Holds the template output first; it is then the source of the count queries and
            // finally the paged or ordered list query.
            string sSQLStatements = string.Empty;

            // Columns to order the list by
            string sReturnValue = "RFI_ID";

            // The value -1 means "not supplied". The project id is used only when above 0, and
            // each of the three flags only when it equals exactly 1.
            int iProjectId = -1;
            int iShowOnlyMyRFIs = -1;
            int iIsCreatedByMe = -1;
            int iAssignedToMe = -1;

            // Paging applies only when both row count and page number are above 0; otherwise the
            // full list is ordered.
            int iRowCount = -1;
            int iPageNumber = -1;
            // Counts are built by default and are skipped only when the caller sends 0 or less.
            int iIsTotalCountRequired = 1;
            // Passed to GetData as false, so the list is never requested from a data cache.
            bool bUseDataCashe = false;

            try
            {

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryGeneral);

                // A null request adds a Failure2 BlackBox message and returns Failed before any
                // property is read.
                if (oDataRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI,
                                                                (int)CEnumerator.MessageType.Failure2, null, 1),
                                        string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageClass.BlackBox, null,
                                         CEnumerator.MessageType.Failure1, null, CEnumerator.ReturnCode.Failed, null);
                    return iReturnCode;
                }

                // Property names are compared after ToUpper and unknown names are ignored; a later
                // duplicate overwrites an earlier one.
                for (int iProperyCount = 0; iProperyCount < oDataRequest.objectProperties.Count; iProperyCount++)
                {
                    // This construct identifies certain specific properties thru whcih query will de-construct to form the overall SQL
                    if (oDataRequest.objectProperties[iProperyCount].PROPERTY is string
                        && Convert.ToString(oDataRequest.objectProperties[iProperyCount].PROPERTY).ToUpper() == "ORDER_ID")
                    {
                        // ORDER_ID is taken as the project id, and only int or long values count.
                        if (oDataRequest.objectProperties[iProperyCount].PROPERTY_VALUE is long
                            || oDataRequest.objectProperties[iProperyCount].PROPERTY_VALUE is int)
                        {
                            iProjectId = Convert.ToInt32(oDataRequest.objectProperties[iProperyCount].PROPERTY_VALUE);
                        }
                    }                    

                    if (oDataRequest.objectProperties[iProperyCount].PROPERTY is string
                        && Convert.ToString(oDataRequest.objectProperties[iProperyCount].PROPERTY).ToUpper() == "SHOW_ONLY_MY_RFIS")
                    {
                        if (oDataRequest.objectProperties[iProperyCount].PROPERTY_VALUE is long
                            || oDataRequest.objectProperties[iProperyCount].PROPERTY_VALUE is int)
                        {
                            iShowOnlyMyRFIs = Convert.ToInt32(oDataRequest.objectProperties[iProperyCount].PROPERTY_VALUE);
                        }
                    }

                    if (oDataRequest.objectProperties[iProperyCount].PROPERTY is string
                        && Convert.ToString(oDataRequest.objectProperties[iProperyCount].PROPERTY).ToUpper() == "RFI_CREATED_BY_ME")
                    {
                        if (oDataRequest.objectProperties[iProperyCount].PROPERTY_VALUE is long
                            || oDataRequest.objectProperties[iProperyCount].PROPERTY_VALUE is int)
                        {
                            iIsCreatedByMe = Convert.ToInt32(oDataRequest.objectProperties[iProperyCount].PROPERTY_VALUE);
                        }
                    }

                    if (oDataRequest.objectProperties[iProperyCount].PROPERTY is string
                        && Convert.ToString(oDataRequest.objectProperties[iProperyCount].PROPERTY).ToUpper() == "RFI_ASSIGNED_TO_ME")
                    {
                        if (oDataRequest.objectProperties[iProperyCount].PROPERTY_VALUE is long
                            || oDataRequest.objectProperties[iProperyCount].PROPERTY_VALUE is int)
                        {
                            iAssignedToMe = Convert.ToInt32(oDataRequest.objectProperties[iProperyCount].PROPERTY_VALUE);
                        }
                    }

                    // These three properties accept any value whose string form is non-empty, so
                    // the string "20" works. A value such as "abc" makes Convert.ToInt32 throw,
                    // and the whole call fails through the catch block.
                    if (oDataRequest.objectProperties[iProperyCount].PROPERTY is string
                        && Convert.ToString(oDataRequest.objectProperties[iProperyCount].PROPERTY).ToUpper() == "ROW_COUNT"
                        && Convert.ToString(oDataRequest.objectProperties[iProperyCount].PROPERTY_VALUE).Length > 0)
                    {
                        iRowCount = Convert.ToInt32(oDataRequest.objectProperties[iProperyCount].PROPERTY_VALUE);
                    }

                    if (oDataRequest.objectProperties[iProperyCount].PROPERTY is string
                        && Convert.ToString(oDataRequest.objectProperties[iProperyCount].PROPERTY).ToUpper() == "PAGE_NUMBER"
                        && Convert.ToString(oDataRequest.objectProperties[iProperyCount].PROPERTY_VALUE).Length > 0)
                    {
                        iPageNumber = Convert.ToInt32(oDataRequest.objectProperties[iProperyCount].PROPERTY_VALUE);
                    }

                    if (oDataRequest.objectProperties[iProperyCount].PROPERTY is string
                        && Convert.ToString(oDataRequest.objectProperties[iProperyCount].PROPERTY).ToUpper() == "IS_TOTAL_COUNT_REQUIRED"
                        && Convert.ToString(oDataRequest.objectProperties[iProperyCount].PROPERTY_VALUE).Length > 0)
                    {
                        iIsTotalCountRequired = Convert.ToInt32(oDataRequest.objectProperties[iProperyCount].PROPERTY_VALUE);
                    }

                    // Sort columns may come as one string, a List<string>, or another value that
                    // ToObject can turn into a list of strings.
                    if (oDataRequest.objectProperties[iProperyCount].PROPERTY is string
                        && Convert.ToString(oDataRequest.objectProperties[iProperyCount].PROPERTY).ToUpper() == "SORT_BY_PROPERTIES")
                    {
                        // if property is of type string then just assign otherwise need to deserialize the JSON Object
                        if (oDataRequest.objectProperties[iProperyCount].PROPERTY_VALUE is string)
                        {
                            oOrderByPropertyList = new List<string>();
                            oOrderByPropertyList.Add((string)oDataRequest.objectProperties[iProperyCount].PROPERTY_VALUE);
                        }
                        else if (oDataRequest.objectProperties[iProperyCount].PROPERTY_VALUE is List<string>)
                        {
                            oOrderByPropertyList = new List<string>();
                            // Deserialize to List 
                            oOrderByPropertyList = (List<string>)oDataRequest.objectProperties[iProperyCount].PROPERTY_VALUE;

                        }
                        else
                        {
                            // Handles values such as a JSON array, which are neither a plain
                            // string nor a List<string>.
                            if (oDataRequest.objectProperties[iProperyCount].PROPERTY_VALUE.ToObject<List<string>>() is List<string>)
                            {
                                oOrderByPropertyList = new List<string>();
                                // Deserialize to List 
                                oOrderByPropertyList.AddRange(oDataRequest.objectProperties[iProperyCount].PROPERTY_VALUE.ToObject<List<string>>());
                            }
                        }

                    }




                }


                // Check if logged it user have access or not for the given project if project id is provided
                if (iProjectId > 0)
                {
                    // Any result other than Allow returns Failed, and no message is added in this
                    // method.
                    CSecurity oSecurity = new CSecurity(ref moBaton);
                    if (oSecurity.CheckSecurity<CEnumerator.Project.Security>(CEnumerator.Objects.Project,
                                            iProjectId, CEnumerator.Project.Security.ViewRFI, moBaton.msLoginName, false)
                        != CEnumerator.SecurityAccess.Allow)
                    {
                        return iReturnCode;
                    }
                }


                // If filter condition is provided then make the filter condition SQL
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    // The wrapped filter is passed to the template separately, as parameter 4,
                    // rather than being appended to sWhereConditions.
                    sFilterCondition = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (sFilterCondition.Length > 0)
                    {
                        // The entire filter condition need to added into additional where condition with respected brackets
                        sFilterCondition = " AND " + "( " + sFilterCondition + " )";
                    }

                }               

                // Default sort column, used when no sort properties are given or none pass the
                // check below.
                sReturnValue = "RFI_ID";

                if (oOrderByPropertyList != null && oOrderByPropertyList.Count > 0)
                {
                    // Only plain column names, optionally followed by a sort direction, may reach the ORDER BY clause
                    List<string> oSafeOrderByList = oOrderByPropertyList.Where(sProperty => sProperty != null
                        && Regex.IsMatch(sProperty, @"^\s*[A-Za-z0-9_\.\[\]]+(\s+(ASC|DESC))?\s*$", RegexOptions.IgnoreCase)).ToList();
                    // If every entry is rejected, sorting stays on RFI_ID. For example,
                    // ["CREATED_ON DESC", "x;y"] keeps only "CREATED_ON DESC", and ["A", "B DESC"]
                    // joins to "A,B DESC".
                    if (oSafeOrderByList.Count > 0)
                    {
                        sReturnValue = string.Join<string>(",", oSafeOrderByList.ToArray());
                    }
                }

                if (iProjectId > 0)
                {
                    // The project id is an int, so only digits are inserted into the SQL text.
                    sWhereConditions = sWhereConditions + string.Format(" AND RH.ORDER_ID = {0}", iProjectId.ToString());
                }

                // Limits the list to RFIs the user created, coordinates, or receives, or where the
                // user is a recipient of a NORMAL conversation.
                if (iShowOnlyMyRFIs == 1)
                {
                    sWhereConditions = sWhereConditions + string.Format(@" AND (RH.CREATED_BY = {0} 
                                            OR RH.RFI_COORDINATOR = {0} OR EXISTS(SELECT 1 FROM RFI_RECIPIENTS RREC WHERE RREC.RFI_ID = RH.RFI_ID AND RREC.USER_ID = {0})
                                            OR EXISTS (SELECT 1 FROM RFI_CONVERSATIONS RFIC
		                                        INNER JOIN RFI_CONVERSATION_RECIPIENTS RFICR ON RFICR.RFI_CONVERSATION_ID = RFIC.RFI_CONVERSATION_ID AND RFICR.USER_ID = {0}
		                                    WHERE RFIC.RFI_ID = RH.RFI_ID AND RFIC.CONVERSATION_TYPE = {1}))", 
                                                             moBaton.iUserId.ToString(), ((int)CEnumerator.RFI_CONVERSATION_TYPE.NORMAL).ToString());
                }

                // The created-by and assigned-to flags are ignored when ShowOnlyMyRFIs is 1. When
                // both flags are 1, their conditions are combined with AND.
                if (iIsCreatedByMe == 1 && iShowOnlyMyRFIs != 1)
                {
                    sWhereConditions = sWhereConditions + string.Format(" AND RH.CREATED_BY = {0}", moBaton.iUserId.ToString());
                }

                if (iAssignedToMe == 1 && iShowOnlyMyRFIs != 1)
                {
                    // Assignment depends on status. OPEN needs the user as coordinator, QUESTION
                    // and RESPONSE need the user as an RFI recipient, and ANSWER needs the user as
                    // coordinator or creator. Being a recipient of a NORMAL conversation matches
                    // at any status.
                    sWhereConditions = sWhereConditions + string.Format(@" AND (
                                       (RH.RFI_STATUS = {1} AND RH.RFI_COORDINATOR = {0})
	                                OR (RH.RFI_STATUS = {2} AND EXISTS(SELECT 1 FROM RFI_RECIPIENTS RREC WHERE RREC.RFI_ID = RH.RFI_ID AND RREC.USER_ID = {0}))				
	                                OR (RH.RFI_STATUS = {3} AND (RH.RFI_COORDINATOR = {0} OR RH.CREATED_BY = {0}))
	                                OR (RH.RFI_STATUS = {4} AND EXISTS(SELECT 1 FROM RFI_RECIPIENTS RREC WHERE RREC.RFI_ID = RH.RFI_ID AND RREC.USER_ID = {0}))
	                                OR EXISTS (SELECT 1 FROM RFI_CONVERSATIONS RFIC
		                                        INNER JOIN RFI_CONVERSATION_RECIPIENTS RFICR ON RFICR.RFI_CONVERSATION_ID = RFIC.RFI_CONVERSATION_ID AND RFICR.USER_ID = {0}
		                                    WHERE RFIC.RFI_ID = RH.RFI_ID AND RFIC.CONVERSATION_TYPE = {5})
                                    )",
                                                                        moBaton.iUserId.ToString(),
                                                                        ((int)CEnumerator.RFIStatus.OPEN).ToString(),
                                                                        ((int)CEnumerator.RFIStatus.QUESTION).ToString(),
                                                                        ((int)CEnumerator.RFIStatus.ANSWER).ToString(),
                                                                        ((int)CEnumerator.RFIStatus.RESPONSE).ToString(),
                                                                        ((int)CEnumerator.RFI_CONVERSATION_TYPE.NORMAL).ToString());
                }

                // Instantiate dictionary object
                oQueries = new Dictionary<string, string>();

                oParameterList = new List<string>();
                // The index comments give the placeholder position each value fills in the
                // RFI_LIST_SEL template.
                oParameterList.Add(moBaton.iUserId.ToString()); // 0
                oParameterList.Add(sWhereConditions); // 1

                oParameterList.Add(oTools.GetLanguageSpecificField("DESCRIPTION")); // 2
                oParameterList.Add(oTools.GetLanguageSpecificField("OBJECT_TYPE_DESC")); // 3
                oParameterList.Add(sFilterCondition); // 4

                // Produces the unordered, unpaged list SQL with the where conditions and filter
                // already applied.
                sSQLStatements = CSQLManager.GetSQL(CEnumerator.Modules.RFI,
                                                    (int)SQLProcedure.RFI_LIST_SEL, oParameterList);

                if (iIsTotalCountRequired > 0)
                {
                    oParameterList = new List<string>();
                    // Every single quote in the list SQL is replaced by the marker text before it
                    // becomes the argument of the count templates. Because this happens before
                    // paging, the counts cover all matching rows rather than one page.
                    oParameterList.Add(sSQLStatements.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                    oQueries.Add("RFI_STATUS_COUNT", CSQLManager.GetSQL(CEnumerator.Modules.RFI,
                                                                        (int)SQLProcedure.RFI_STATUS_COUNT_SEL, oParameterList));
                    // Reuses the same one-argument list, so both count queries wrap the same list
                    // SQL.
                    oQueries.Add("RFI_TOTAL_COUNT", CSQLManager.GetSQL(CEnumerator.Modules.RFI,
                                                                        (int)SQLProcedure.RFI_SUMMARY_COUNT_SEL, oParameterList));

                }
                if (iRowCount > 0 && iPageNumber > 0)
                {
                    // Numbers the rows by the sort columns before MakePageWise picks the page for
                    // the given row count and page number.
                    sSQLStatements = CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sReturnValue + ") AS ROWNUM,* FROM (" + sSQLStatements + ") ROW_NUM", iRowCount, iPageNumber);
                }
                else
                {
                    // Without complete paging input, the whole list is ordered by the chosen
                    // columns instead.
                    sSQLStatements = CSQLManager.MakeOrder(sSQLStatements, sReturnValue, CEnumerator.DBManager.OrderBy.ASC);

                }

                // The dictionary ends with one entry (RFI_LIST) or three entries (RFI_LIST plus
                // the two count queries).
                oQueries.Add("RFI_LIST", sSQLStatements);

                oDataResponse.DataList = oDBManager.GetData(oQueries, bUseDataCashe, null).DataList;
                iReturnCode = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception ex)
            {
                // The exception text becomes the argument of a Failure1 BlackBox message, and the
                // return code stays Failed.
                oParseFieldList = new List<string>();
                oParseFieldList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI,
                                                            (int)CEnumerator.MessageType.Failure1, oParseFieldList, 1),
                                    string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageClass.BlackBox, null,
                                     CEnumerator.MessageType.Failure1, null, CEnumerator.ReturnCode.Failed, null);
            }
            finally
            {
                // Runs before the return below, so ProcessStatus always matches the returned code.
                moBaton.Messages.ProcessStatus = (int)iReturnCode;
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitGeneral);
                // null every object
                oDiagnostics = null;
                oDBManager = null;
                oParseFieldList = null;
                oParameterList = null;
                oQueries = null;
                oUtility = null;
            }

            return iReturnCode;

        }
        #endregion  
    }
}
