/*
 * Three CMaster lookups that each build one or more named SQL statements from numbered BIZMASTER
 * templates in CSQLManager, collect them in a dictionary keyed by result name, and run them in one
 * CDBManager.GetData call. USER_ID, GROUP_CODE and bRequiredAcessibleGroupOnly from the request's
 * objectProperties, plus any filterCriteria, decide which templates are used and what arguments go
 * into them. Every helper is built over the shared moBaton, which also receives the warning
 * messages and gets ProcessStatus set to 1 on success. Exceptions are caught and logged rather
 * than rethrown, and ENTRY and EXIT diagnosis wrap each call.
 */
using System;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary> Gets the UserGroup master list </summary>
        public DataResponse GetUserGroupMasterList(DataRequest oDataRequest)
        {
            //Diagnosis
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            //Locals
            CDBManager oDBManager = new CDBManager(ref moBaton);
            List<string> oArguments = null;
            List<string> oMsgArguments = null;
            Dictionary<string, string> dicDataRequest = null;
            string sQualifierCondition = String.Empty;
            string LocalSQL = null;
            bool bRequiredAcessibleGroupOnly = false;
            bool isAuthorized = false;
            int iUserId = -1;
            DataResponse oDataResponse = new DataResponse();

            //Object Classes
            CTools oCTools = new CTools(ref moBaton);
            CSecurity oCSecurity = new CSecurity(ref moBaton);

            try
            {
                //Trigger diagnosis
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);
                oDBManager = new CDBManager(ref moBaton);
                // The literal login "ADMIN" is matched case-insensitively through ToUpper and is
                // authorized without asking CTools; any other login is decided by IsAdminUser.
                if (moBaton.msLoginName.ToUpper().Equals("ADMIN"))
                {
                    isAuthorized = true;
                }
                else 
                {
                    isAuthorized = oCTools.IsAdminUser(moBaton.msLoginName);
                }


                // Only the two property names below are recognised and all others are ignored. An
                // empty value keeps the default (false or -1), and a repeated name lets the later
                // entry win. A value Convert cannot parse, such as "yes" for the flag, throws and
                // ends in the catch block below.
                if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {
                    for (int it = 0; it < oDataRequest.objectProperties.Count; it++)
                    {                        
                        string sColumn = string.Empty;
                        
                        sColumn = Convert.ToString(oDataRequest.objectProperties[it].PROPERTY);

                        if (sColumn == "bRequiredAcessibleGroupOnly")
                        {
                            if (Convert.ToString(oDataRequest.objectProperties[it].PROPERTY_VALUE).Length > 0)
                            {
                                bRequiredAcessibleGroupOnly = Convert.ToBoolean(oDataRequest.objectProperties[it].PROPERTY_VALUE);
                            }                            
                        }
                        else if (sColumn == "USER_ID")
                        {
                            if (Convert.ToString(oDataRequest.objectProperties[it].PROPERTY_VALUE).Length > 0)
                            {
                                iUserId = Convert.ToInt32(oDataRequest.objectProperties[it].PROPERTY_VALUE);
                            }
                        }
                    }
                }


                
                dicDataRequest = new Dictionary<string, string>();

                CUtility oCUtility = new CUtility(ref moBaton);

                // A condition such as "X = 1" becomes " AND X = 1" and is then trimmed to "AND X =
                // 1". An empty condition stays empty, so template 209 receives an empty string.
                sQualifierCondition = oCUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                if (sQualifierCondition.Length > 0)
                {
                    sQualifierCondition = " AND " + sQualifierCondition;
                    sQualifierCondition = sQualifierCondition.Trim();
                }

                // Three branches give two outcomes. An authorized caller, or a caller without the
                // flag, gets template 209 with the filter and the requested user id. Only a
                // non-admin caller who sets the flag reaches template 251, which ignores the
                // filter. Example: a caller with moBaton.iUserId 3, flag true and USER_ID 7 sends
                // arguments ["3", "7"].
                if (isAuthorized)
                {
                    oArguments = new List<string>();
                    oArguments.Add(sQualifierCondition);
                    oArguments.Add(Convert.ToString(iUserId));

                    LocalSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZMASTER, 209, oArguments);

                    dicDataRequest.Add("UserGroupMaster", LocalSQL);
                }
                else if (bRequiredAcessibleGroupOnly)
                {
                    oArguments = new List<string>();
                    // The first argument is the caller's own id from moBaton, not the requested
                    // USER_ID, which follows as the second argument.
                    oArguments.Add(moBaton.iUserId.ToString());
                    oArguments.Add(Convert.ToString(iUserId));

                    dicDataRequest.Add("UserGroupMaster", CSQLManager.GetSQL(CEnumerator.Modules.BIZMASTER, 251, oArguments));
                }
                else
                {
                    oArguments = new List<string>();
                    oArguments.Add(sQualifierCondition);
                    oArguments.Add(Convert.ToString(iUserId));

                    LocalSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZMASTER, 209, oArguments);

                    dicDataRequest.Add("UserGroupMaster", LocalSQL);
                }

                // All entries in dicDataRequest are sent in this one GetData call, and each is
                // keyed by the name added above.
                oDataResponse = oDBManager.GetData(dicDataRequest, false, null);                

                // Only a null response counts as no data here, so an empty result still reaches
                // ProcessStatus = 1.
                if (oDataResponse == null)
                {
                    // ERR0250 == No Data Found
                    oMsgArguments = null;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZMASTER, 250, oMsgArguments, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Warning, null, CEnumerator.ReturnCode.FatalError, null);
                    // The finally block still runs before this early return, so the EXIT diagnosis
                    // is recorded even though ProcessStatus stays unset.
                    return oDataResponse;
                }
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception oEx)
            {
                //Err.0001 == An Error Has Occured : [0]
                oMsgArguments = new List<string>();
                oMsgArguments.Add(oEx.Message);
                // When an exception occurs, ProcessStatus is not set. The method then returns
                // whatever oDataResponse held at that point: the initial empty DataResponse if the
                // failure came before GetData.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZMASTER, 1, oMsgArguments, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Warning, null, CEnumerator.ReturnCode.FatalError, null);
            }
            finally
            {
                //Trigger diagnosis
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                //Always destroy object(s) instantiated within this function
                oDiag = null;
                oDBManager = null;
                oArguments = null;
                oMsgArguments = null;
                oCTools = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// GetUserGroupDetails
        /// </summary>
        /// <param name="oDataRequest">DataRequest</param>
        /// <returns>DataResponse</returns>
        public DataResponse GetUserGroupDetails(DataRequest oDataRequest)
        {
            //Diagnosis
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            //Locals
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CCustomProperties oCustomProperties = new CCustomProperties(ref moBaton);
            CUtility oCUtility = new CUtility(ref moBaton);

            DataResponse oDataResponse = new DataResponse();
            List<string> oArguments = null;
            List<string> oMsgArguments = null;
            Dictionary<String, String> dicDataRequest = null;
            int iUserId = -1, iGroupCode = -1;
            string sQualiferCondition = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);
                oDBManager = new CDBManager(ref moBaton);
                dicDataRequest = new Dictionary<string, string>();

                // A missing, empty or unparsable value leaves the id at -1. Because every later
                // test is "> 0", a zero or negative id is treated the same as an absent one.
                if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {
                    for (int it = 0; it < oDataRequest.objectProperties.Count; it++)
                    {                        
                        string sColumn = string.Empty;

                        sColumn = Convert.ToString(oDataRequest.objectProperties[it].PROPERTY);

                        if (sColumn == "USER_ID")
                        {
                            if (Convert.ToString(oDataRequest.objectProperties[it].PROPERTY_VALUE).Length > 0)
                            {
                                iUserId = Convert.ToInt32(oDataRequest.objectProperties[it].PROPERTY_VALUE);
                            }
                        }
                        else if (sColumn == "GROUP_CODE")
                        {
                            if (Convert.ToString(oDataRequest.objectProperties[it].PROPERTY_VALUE).Length > 0)
                            {
                                iGroupCode = Convert.ToInt32(oDataRequest.objectProperties[it].PROPERTY_VALUE);
                            }
                        }
                    }
                }

                // The filter is built only when criteria exist, so sQualiferCondition stays empty
                // otherwise. A non-empty result is prefixed with "AND" in the same way as in
                // GetUserGroupMasterList.
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    //Calling Utility function to generate filter expression
                    sQualiferCondition = oCUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (sQualiferCondition.Length > 0)
                    {
                        sQualiferCondition = " AND " + sQualiferCondition;
                        sQualiferCondition = sQualiferCondition.Trim();
                    }
                }

                // Each id is passed as an operator/value pair: "=" with the id when it is
                // positive, otherwise ">" with -1. Example: GROUP_CODE 5 and no USER_ID give ["=",
                // "5", ">", "-1", filter-or-""] for template 118.
                oArguments = new List<string>();
                oArguments.Add(iGroupCode > 0 ? "=" : ">");
                oArguments.Add(Convert.ToString(iGroupCode));
                oArguments.Add(iUserId > 0 ? "=" : ">");
                oArguments.Add(Convert.ToString(iUserId));
                // The empty-string placeholder keeps template 118 at five arguments whether or not
                // a filter exists.
                if (sQualiferCondition.Length > 0)
                {
                    oArguments.Add(sQualiferCondition);
                }
                else 
                {
                    oArguments.Add("");
                }
                dicDataRequest.Add("UsersInGroup", CSQLManager.GetSQL(CEnumerator.Modules.BIZMASTER, 118, oArguments));

                // When a user is given, UserGroupMaster comes from template 119, which takes only
                // the user id, and no GroupAdminUsers entry is added. Without a user, templates
                // 120 and 219 supply UserGroupMaster and GroupAdminUsers.
                if (iUserId > 0)
                {
                    oArguments = new List<string>();
                    oArguments.Add(Convert.ToString(iUserId));
                    dicDataRequest.Add("UserGroupMaster", CSQLManager.GetSQL(CEnumerator.Modules.BIZMASTER, 119, oArguments));                    
                }
                else
                {
                    oArguments = new List<string>();
                    // Template 120 takes three arguments: the group operator/value pair and the
                    // filter or an empty string.
                    oArguments.Add(iGroupCode > 0 ? "=" : ">");
                    oArguments.Add(Convert.ToString(iGroupCode));
                    if (sQualiferCondition.Length > 0)
                    {
                        oArguments.Add(sQualiferCondition);
                    }
                    else
                    {
                        oArguments.Add("");
                    }
                    dicDataRequest.Add("UserGroupMaster", CSQLManager.GetSQL(CEnumerator.Modules.BIZMASTER, 120, oArguments));

                    oArguments = new List<string>();
                    oArguments.Add(iGroupCode > 0 ? "=" : ">");
                    oArguments.Add(Convert.ToString(iGroupCode));
                    // This line is inside the else branch, so iUserId is never positive here and
                    // the user operator is always ">" with the value -1.
                    oArguments.Add(iUserId > 0 ? "=" : ">");
                    oArguments.Add(Convert.ToString(iUserId));
                    if (sQualiferCondition.Length > 0)
                    {
                        oArguments.Add(sQualiferCondition);
                    }
                    else
                    {
                        oArguments.Add("");
                    }
                    dicDataRequest.Add("GroupAdminUsers", CSQLManager.GetSQL(CEnumerator.Modules.BIZMASTER, 219, oArguments));                    
                }

                oDataResponse = oDBManager.GetData(dicDataRequest, false, null);
                // This check is stricter than in the other two methods: a null DataList, or one
                // with no entries, is also treated as no data and logs message 250.
                if (oDataResponse == null || oDataResponse.DataList == null || oDataResponse.DataList.Count < 1)
                {
                    // ERR0250 == No Data Found
                    oMsgArguments = null;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZMASTER, 250, oMsgArguments, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Warning, null, CEnumerator.ReturnCode.FatalError, null);
                    // The response returned here may be non-null but empty. Callers therefore have
                    // to check DataList themselves, since ProcessStatus is left unset.
                    return oDataResponse;
                }
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception oEx)
            {
                //Err.0001 == An Error Has Occured : [0]
                oMsgArguments = new List<string>();
                oMsgArguments.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZMASTER, 1, oMsgArguments, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Warning, null, CEnumerator.ReturnCode.FatalError, null);
            }
            finally
            {
                //Trigger diagnosis
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                //Always destroy object(s) instantiated within this function
                oDiag = null;
                oDBManager = null;
                oArguments = null;
                oMsgArguments = null;
                oCUtility = null;
                // The request dictionary is released here as well. The built SQL survives only
                // inside whatever GetData returned.
                dicDataRequest = null;
            }
            return oDataResponse;
        }
        
        /// <summary>
        /// GetOriginTypeList
        /// </summary>
        /// <param name="oDataRequest">DataRequest</param>
        /// <returns>DataResponse</returns>
        public DataResponse GetOriginTypeList(DataRequest oDataRequest)
        {
            //Diagnosis
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            //Locals
            CDBManager oDBManager = new CDBManager(ref moBaton);
            // The oDataRequest parameter is never read, so the result does not depend on the
            // request's properties or filters.
            CSecurity oCSecurity = new CSecurity(ref moBaton);
            CUtility oCUtility = new CUtility(ref moBaton);
            CTools oCTools = new CTools(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            List<string> oArguments = null;
            List<string> oMsgArguments = null;
            Dictionary<String, String> dicDataRequest = null;

            string LocalSQL = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);
                oDBManager = new CDBManager(ref moBaton);
                oArguments = new List<string>();
                dicDataRequest = new Dictionary<string, string>();

                // The only template argument is the language-specific column name that CTools
                // returns for "DESCR". Template 244 selects that column, so the list follows the
                // session's language.
                oArguments.Add(oCTools.GetLanguageSpecificField("DESCR"));

                LocalSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZMASTER, 244, oArguments);

                dicDataRequest.Add("OriginTypeList", LocalSQL);

                oDataResponse = oDBManager.GetData(dicDataRequest, false, null);

                // Only a null response counts as missing. This method reports it with message 437
                // instead of the 250 used by the two methods above.
                if (oDataResponse == null)
                {
                    // ERR0437 == No Data Found
                    oMsgArguments = null;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZMASTER, 437, oMsgArguments, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Warning, null, CEnumerator.ReturnCode.FatalError, null);
                    return oDataResponse;
                }
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception oEx)
            {
                //Err.0001 == An Error Has Occured : [0]
                oMsgArguments = new List<string>();
                oMsgArguments.Add(oEx.Message);
                // The exception text is the single argument to message 1, and the response built
                // so far is still returned after finally runs.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZMASTER, 1, oMsgArguments, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Warning, null, CEnumerator.ReturnCode.FatalError, null);
            }
            finally
            {
                //Trigger diagnosis
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                //Always destroy object(s) instantiated within this function
                oDiag = null;
                // Only oDiag and oMsgArguments are cleared here, and the other helpers simply go
                // out of scope.
                oMsgArguments = null;
            }
            return oDataResponse;
        }
    }
}
