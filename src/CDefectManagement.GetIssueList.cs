/*
 * Builds the issue list, picking one of three query templates based on the request and on the
 * calling user's record. It reads ORDER_ID and SHOW_ONLY_MY_ISSUE from the request properties,
 * looks up the user's ORIGIN_CODE in USER_MSTR, turns filter criteria into an " AND ( ... )"
 * fragment, and reads an extra CHAR_LIST fragment through an attributes template. A positive
 * SHOW_ONLY_MY_ISSUE uses one template, with the user's ENABLE_PROJ_SECURITY flag deciding whether
 * a login-name clause is added. Otherwise, ORIGIN_CODE "I" selects a template without the user id,
 * and any other code selects one with it. The query runs under the ISSUE_LIST table name, with
 * status and errors on moBaton.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using DBManager_DataTypes = Wrench_Shared.CEnumerator.DBManager.DataTypes;
using DBManager_DBOperators = Wrench_Shared.CEnumerator.DBManager.DBOperators;
using ParserOperators_DataTypes = Wrench_Shared.CEnumerator.ParserOperators.DataTypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using static System.Net.Mime.MediaTypeNames;
using CabinetManager_ImageFormat = Wrench_Shared.CEnumerator.CabinetManager.ImageFormat;
using PelvaNix;

namespace PelvaNix
{
    public partial class CDefectManagement
    {

        /// <summary>
        /// On a failed user lookup or an exception, this returns the empty DataResponse created at
        /// the start rather than null, so callers must check ProcessStatus for -1.
        /// </summary>
        public DataResponse GetIssueList(DataRequest oGetIssueDetails)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            List<string> oList = null, Bindlist1 = null, Bindlist2 = null, filterProperties = null;
            List<SQLClass> oSQLClass = null;
            DataResponse filterproRes = null;
            CUtility oCUtil = null;
            DataSet dsParams = null;
            // searchIssueId holds the ORDER_ID value and issueId holds SHOW_ONLY_MY_ISSUE; both
            // start out as "not given".
            long issueId = 0; string PostNightedOWner = string.Empty, sSHOW_MY_OWNER = string.Empty; long searchIssueId = -1; DataSet dsCondition = null; string condition = string.Empty;
            int EnableSecurityRule = -1;
            string currentIssueCondition = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisMethodStart);
                filterproRes = new DataResponse();
                oCDBManager = new CDBManager(ref moBaton);
                oCUtil = new CUtility(ref moBaton);
                if (oGetIssueDetails == null)
                {
                    // A null request is thrown as NucleusException and caught below, so it ends as
                    // message 1 with status -1 and the empty response.
                    throw new NucleusException(CMsgManager.GetMessage(Modules.DefectManagement, 2));
                }
                for (int i = 0; i < oGetIssueDetails.objectProperties.Count; i++)
                {
                    // Only long values count. Because of the else-if, a property matching ORDER_ID
                    // is never also tested as SHOW_ONLY_MY_ISSUE.
                    if (oGetIssueDetails.objectProperties[i].PROPERTY is string && oGetIssueDetails.objectProperties[i].PROPERTY.ToUpper().Equals("ORDER_ID"))
                    {
                        if (oGetIssueDetails.objectProperties[i].PROPERTY_VALUE is long)
                        {
                            searchIssueId = oGetIssueDetails.objectProperties[i].PROPERTY_VALUE;
                        }
                    }
                    else if (oGetIssueDetails.objectProperties[i].PROPERTY is string && oGetIssueDetails.objectProperties[i].PROPERTY.ToUpper().Equals("SHOW_ONLY_MY_ISSUE") && oGetIssueDetails.objectProperties[i].PROPERTY_VALUE is long)
                    {
                        issueId = oGetIssueDetails.objectProperties[i].PROPERTY_VALUE;
                    }
                }
                dsParams = new DataSet();
                CSQLManager.MakeParm(ref dsParams, "USER_ID", DBManager_DataTypes.Number, moBaton.iUserId.ToString(), DBManager_DBOperators.Equals);
                // The user's ORIGIN_CODE lands in PostNightedOWner and later chooses the template;
                // a -1 result from the lookup stops here with message 2 and status -1.
                if (((int)oCDBManager.GetFieldValue("USER_MSTR", "ORIGIN_CODE", ref PostNightedOWner, dsParams)) == -1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DefectManagement, 2), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.ServerError, null);
                    moBaton.Messages.ProcessStatus = -1;
                    return filterproRes;
                }

                if (oGetIssueDetails.filterCriteria != null && oGetIssueDetails.filterCriteria.Count > 0)
                {
                    currentIssueCondition = oCUtil.MakeFilterCondition(oGetIssueDetails.filterCriteria);
                    if (currentIssueCondition.Length > 0)
                    {
                        currentIssueCondition = " AND " + "( " + currentIssueCondition + " )";
                    }
                }
                if (oGetIssueDetails.filterProperties != null && oGetIssueDetails.filterProperties.Count > 0)
                {
                    filterProperties = oGetIssueDetails.filterProperties;
                    string filterString = string.Join(",", filterProperties);
                }
                //For Post Noteice
                Bindlist1 = new List<string>();
                // The attribute template receives one fixed argument. If its first row has a
                // non-empty CHAR_LIST, that list becomes a comma-prefixed fragment, for example
                // "A,B" becomes ",A,B"; otherwise the slot is passed empty.
                Bindlist1.Add(70.ToString());
                string sPostNotice_Query = CSQLManager.GetSQL(Modules.Attributes, 19, Bindlist1);
                dsCondition = new DataSet();
                dsCondition = oCDBManager.GetData(sPostNotice_Query, false);
                if (dsCondition != null && dsCondition.Tables.Count > 0 && dsCondition.Tables[0].Rows.Count > 0 && dsCondition.Tables[0].Rows[0]["CHAR_LIST"].ToString().Length > 0)
                {
                    condition = dsCondition.Tables[0].Rows[0]["CHAR_LIST"].ToString();
                    if (condition.Length > 0)
                    {
                        condition = "," + condition;
                    }
                }

                // An ORDER_ID below 1, including the default -1, gives "> 0", and 25 gives "=25";
                // this comparison text is the first argument to each of the three templates.
                sSHOW_MY_OWNER = searchIssueId < 1 ? "> 0" : "=" + searchIssueId;
                oSQLClass = new List<SQLClass>();
                // This branch first reads the user's security flag, and a -1 lookup result returns
                // with message 2 and status -1 before any query is built.
                if (issueId > 0)
                {
                    dsParams = new DataSet();
                    CSQLManager.MakeParm(ref dsParams, "USER_ID", DBManager_DataTypes.Number, moBaton.iUserId.ToString(), DBManager_DBOperators.Equals);
                    if (((int)oCDBManager.GetFieldValue("USER_MSTR", "ENABLE_PROJ_SECURITY", ref EnableSecurityRule, dsParams)) == -1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DefectManagement, 2), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.ServerError, null);
                        moBaton.Messages.ProcessStatus = -1;
                        return filterproRes;
                    }
                    // Template 31 takes six arguments in this order: comparison, filter fragment,
                    // user id, CHAR_LIST fragment, issueId, then security clause or empty. The
                    // other templates use different orders, so each list must match its own
                    // template.
                    Bindlist1 = new List<string>();
                    Bindlist1.Add(sSHOW_MY_OWNER);
                    Bindlist1.Add((string.IsNullOrEmpty(currentIssueCondition) ? "" : currentIssueCondition));
                    Bindlist1.Add(moBaton.iUserId.ToString());
                    if (condition.Length > 0)
                    {
                        Bindlist1.Add(condition);
                    }
                    else
                    {
                        Bindlist1.Add(string.Empty);
                    }
                    Bindlist1.Add(issueId.ToString());
                    // Only a flag value of 1 adds the login-name clause built from template 125;
                    // any other value passes an empty slot.
                    if (EnableSecurityRule == 1)
                    {
                        Bindlist2 = new List<string>();
                        Bindlist2.Add(moBaton.msLoginName);
                        Bindlist1.Add(CSQLManager.GetSQL(Modules.DefectManagement, 125, Bindlist2));
                    }
                    else
                    {
                        Bindlist1.Add(string.Empty);
                    }

                    oSQLClass.Add(new SQLClass
                    {
                        Query = CSQLManager.GetSQL(Modules.DefectManagement, 31, Bindlist1),
                        TableName = "ISSUE_LIST"
                    });

                }
                else if (PostNightedOWner.Equals("I"))
                {
                    // For origin code "I", template 30 gets three arguments without the user id:
                    // comparison, filter fragment, CHAR_LIST fragment.
                    Bindlist1 = new List<string>();
                    Bindlist1.Add(sSHOW_MY_OWNER);
                    Bindlist1.Add((string.IsNullOrEmpty(currentIssueCondition) ? "" : currentIssueCondition));
                    if (condition.Length > 0)
                    {
                        Bindlist1.Add(condition);
                    }
                    else
                    {
                        Bindlist1.Add(string.Empty);
                    }
                    oSQLClass.Add(new SQLClass
                    {
                        Query = CSQLManager.GetSQL(Modules.DefectManagement, 30, Bindlist1),
                        TableName = "ISSUE_LIST"
                    });
                }
                else if (!PostNightedOWner.Equals("I"))
                {
                    Bindlist1 = new List<string>();
                    Bindlist1.Add(sSHOW_MY_OWNER);
                    Bindlist1.Add(moBaton.iUserId.ToString());
                    Bindlist1.Add(string.IsNullOrEmpty(currentIssueCondition) ? "" : currentIssueCondition);
                    if (condition.Length > 0)
                    {
                        Bindlist1.Add(condition);
                    }
                    else
                    {
                        Bindlist1.Add(string.Empty);
                    }
                    oSQLClass.Add(new SQLClass
                    {
                        Query = CSQLManager.GetSQL(Modules.DefectManagement, 75, Bindlist1),
                        TableName = "ISSUE_LIST"
                    });
                }
                // GetData runs only when a query was added; otherwise the empty response from the
                // start is returned with status 1.
                if (oSQLClass.Count > 0)
                {
                    filterproRes = oCDBManager.GetData(oSQLClass, false);
                }
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception ex)
            {
                oList = new List<string>();
                oList.Add(ex.Message);
                // An exception adds message 1 with its text, marked as ServerError, and sets
                // status -1; the response built so far is still returned.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DefectManagement, 1, oList), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.ServerError, null);
                moBaton.Messages.ProcessStatus = -1;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisMethodEnd);
                oDiag = null;
                oCDBManager = null;
                oList = null;
                Bindlist1 = null;
                oSQLClass = null;
                oCUtil = null;
                dsParams = null;
            }
            return filterproRes;
        }
    }
}
