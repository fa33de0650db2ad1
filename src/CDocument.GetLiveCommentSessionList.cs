/*
 * These methods read live comment session data for the current user. Each one picks named SQL
 * statements from the LIVE_COMMENT bank of CSQLManager, collects them in one dictionary and hands
 * it to CDBManager.GetData, whose DataResponse is returned. The outcome goes into
 * moBaton.Messages.ProcessStatus: 1 on success, and -1 after a rejected input or a caught
 * exception, whose message is passed into message 1. Diagnosis starts on entry and ends in
 * finally, so early returns also close it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;

using Wrench_MessageBank;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_FileManager;
using Wrench_SQLBank;
using static Wrench_Shared.CEnumerator;
using Wrench_DataContract.Document;
using Newtonsoft.Json;
using System.Security.Cryptography;

namespace PelvaNix
{
    /// <summary>
    /// Performs document related operations
    /// </summary>
    public partial class CDocument
    {
        /// <summary>
        /// Returns up to four result sets for one session. LiveCommentSessionProperty codes 1 to 4
        /// choose details, files, resources and activities, and a null or empty list selects all
        /// four. With [2, 4], only statements 360 and 362 are built. Codes outside 1 to 4 add
        /// nothing.
        /// </summary>
        public DataResponse GetLiveCommentSessionDetails(GetLiveCommentSession getLiveCommentSession)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            DataResponse oDataResponse = new DataResponse();
            List<string> sParameterList = null;
            List<string> oSelectParameter = null;
            bool computeAllProperties = false;
            Dictionary<string, string> oSQLStatementList = null;

            try
            {
                // Diagnosis
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Start);

                // Fill the token
                oDataResponse.Token = getLiveCommentSession.Token;

                oDBManager = new CDBManager(ref moBaton);

                // Session ids of 0 or below are rejected with message 2 before any SQL is built.
                // The finally block still closes the diagnosis on this return.
                if (getLiveCommentSession.SESSION_ID<1)
                {
                    // Set the return message and come out
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.LIVE_COMMENT, 2), "", -1, -1, "", 1);
                    moBaton.Messages.ProcessStatus = -1;
                    return oDataResponse;
                }

                // A null list must be caught here, because every later check calls Contains only
                // after computeAllProperties is false.
                if(getLiveCommentSession.LiveCommentSessionProperty == null || getLiveCommentSession.LiveCommentSessionProperty.Count < 1)
                {
                    computeAllProperties = true;
                }

                oSelectParameter = new List<string>();
                // The session id is the only argument, and it is shared by all four statements.
                oSelectParameter.Add(getLiveCommentSession.SESSION_ID.ToString());

                //Get the live comment session content
                //  1         >>> LIVE_SESSION_DETAILS --> Details of the session
                //  2         >>> LIVE_SESSION_FILES --> Files of the session
                //  3         >>> LIVE_SESSION_RESOURCES --> Resources of the session
                //  4         >>> LIVE_SESSION_ACTVITIES --> Activities of the session
                oSQLStatementList = new Dictionary<string, string>();

                // Each key is added at most once, because each code is tested by a single check. A
                // list such as [1, 1] still yields one LIVE_SESSION_DETAILS entry, not a
                // duplicate-key exception.
                if (computeAllProperties || getLiveCommentSession.LiveCommentSessionProperty.Contains(1))
                {
                    oSQLStatementList.Add("LIVE_SESSION_DETAILS", CSQLManager.GetSQL(Modules.LIVE_COMMENT, 358, oSelectParameter));
                }
                if (computeAllProperties || getLiveCommentSession.LiveCommentSessionProperty.Contains(2))
                {
                    oSQLStatementList.Add("LIVE_SESSION_FILES", CSQLManager.GetSQL(Modules.LIVE_COMMENT, 360, oSelectParameter));
                }
                if (computeAllProperties || getLiveCommentSession.LiveCommentSessionProperty.Contains(3))
                {
                    oSQLStatementList.Add("LIVE_SESSION_RESOURCES", CSQLManager.GetSQL(Modules.LIVE_COMMENT, 361, oSelectParameter));
                }
                if (computeAllProperties || getLiveCommentSession.LiveCommentSessionProperty.Contains(4))
                {
                    oSQLStatementList.Add("LIVE_SESSION_ACTVITIES", CSQLManager.GetSQL(Modules.LIVE_COMMENT, 362, oSelectParameter));
                }

                // When no code matched, GetData is skipped, and the response that only carries the
                // copied token is returned with status 1.
                if (oSQLStatementList.Count > 0)
                {
                    // Get the data
                    oDataResponse = oDBManager.GetData(oSQLStatementList);
                }

                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception oException)
            {
                sParameterList = new List<string>();
                sParameterList.Add(oException.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.LIVE_COMMENT, 1, sParameterList), "", -1, -1, "", 1);
                moBaton.Messages.ProcessStatus = -1;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.End);

                oDiagnostics = null;
                oDBManager = null;
                oSelectParameter = null;
                sParameterList = null;
            }

            return oDataResponse;
        }

        /// <summary>
        /// Builds up to three session lists for moBaton.iUserId. objectProperties supplies
        /// OBJECT_ID and SESSION_PROPERTIES, and filterCriteria supplies an extra user filter.
        /// </summary>
        public DataResponse GetLiveCommentSessionList(DataRequest getLiveCommentSession)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            DataResponse oDataResponse = new DataResponse();
            List<string> sParameterList = null;
            string sFilterCondition = string.Empty;
            Dictionary<string, string> oSQLStatementList = null;
            List<int> objectPropertyList = null;
            long iObjectId = -1;
            List<int> propertyIdList = null;
            string sObjectFilteringCondition = string.Empty;
            CUtility oCommonUtility = null;
            try
            {
                // Diagnosis
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Start);

                oDBManager = new CDBManager(ref moBaton);
                oCommonUtility = new CUtility(ref moBaton); // Common Utility Calls

                if (getLiveCommentSession==null)
                {
                    // Set the return message and come out
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.VIEWER, 2), "", -1, -1, "", 1);
                    moBaton.Messages.ProcessStatus = -1;
                    return oDataResponse;
                }

                // Fill the token
                oDataResponse.Token = getLiveCommentSession.Token;

                objectPropertyList = new List<int>();
                // objectProperties is read without a null check, so a request without it throws,
                // and the catch reports it as message 1. Property names are matched in upper case,
                // so "object_id" also counts.
                for (int i = 0; i < getLiveCommentSession.objectProperties.Count; i++)
                {
                    if (getLiveCommentSession.objectProperties[i].PROPERTY is string)
                    {
                        if (getLiveCommentSession.objectProperties[i].PROPERTY.ToUpper() == "OBJECT_ID")
                        {
                            // A long value gives a single object id. Any other value is converted
                            // into a list of ids instead, and a value that cannot be converted
                            // throws into the catch.
                            if (getLiveCommentSession.objectProperties[i].PROPERTY_VALUE is long)
                            {
                                iObjectId = (long)getLiveCommentSession.objectProperties[i].PROPERTY_VALUE;
                            }
                            else if (getLiveCommentSession.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                            {
                                propertyIdList = new List<int>();
                                propertyIdList.AddRange(getLiveCommentSession.objectProperties[i].PROPERTY_VALUE.ToObject<List<int>>());
                            }
                        }
                        else if (getLiveCommentSession.objectProperties[i].PROPERTY.ToUpper() == "SESSION_PROPERTIES")
                        {
                            // Repeated SESSION_PROPERTIES entries append to the same code list, so
                            // their codes add up.
                            if (getLiveCommentSession.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                            {
                                objectPropertyList.AddRange(getLiveCommentSession.objectProperties[i].PROPERTY_VALUE.ToObject<List<int>>());
                            }
                        }

                    }
                }

                // User filter condition
                if (getLiveCommentSession.filterCriteria != null && getLiveCommentSession.filterCriteria.Count > 0)
                {
                    // Copy the where clause and Call common function
                    sFilterCondition = oCommonUtility.MakeFilterCondition(getLiveCommentSession.filterCriteria);

                    // The built condition is wrapped so that it can be appended to an existing
                    // WHERE clause. "X = 1" becomes " AND ( X = 1 )". An empty result leaves the
                    // filter empty.
                    if (sFilterCondition.Length > 0)
                    {
                        sFilterCondition = " AND " + "( " + sFilterCondition + " )";
                    }

                }

                // A positive single id takes precedence over the list. A list [3, 8] becomes
                // "3,8". With neither, the object filter stays an empty string.
                if (iObjectId > 0)
                {
                    sObjectFilteringCondition = iObjectId.ToString();
                }
                else if (propertyIdList != null && propertyIdList.Count > 0)
                {
                    sObjectFilteringCondition = string.Join(",", propertyIdList);
                }
                

                //  LIVE_SESSION_LIST --> All sessions of the user, with the user filter condition
                sParameterList = new List<string>();

                oSQLStatementList = new Dictionary<string, string>();
                // Code 6, or no codes at all, adds the general list. A request without
                // SESSION_PROPERTIES therefore gets only LIVE_SESSION_LIST. The parameters are the
                // user id first, then the filter.
                if (objectPropertyList.Count == 0 || objectPropertyList.Contains(6))
                {
                    sParameterList = new List<string>();
                    sParameterList.Add(moBaton.iUserId.ToString());
                    sParameterList.Add(sFilterCondition);

                    oSQLStatementList.Add("LIVE_SESSION_LIST", CSQLManager.GetSQL(Modules.LIVE_COMMENT, 359, sParameterList));
                }

                //  OBJECT_SESSION_LIST --> Sessions of the given objects for the user
                if (objectPropertyList.Contains(5))
                {
                    sParameterList = new List<string>();
                    sParameterList.Add(sObjectFilteringCondition);
                    sParameterList.Add(moBaton.iUserId.ToString());

                    oSQLStatementList.Add("OBJECT_SESSION_LIST", CSQLManager.GetSQL(Modules.LIVE_COMMENT, 367, sParameterList));
                }

                //  CREATED_USER_SESSION_LIST --> Sessions created by the login user, with the user filter condition
                if (objectPropertyList.Contains(7))
                {
                    sParameterList = new List<string>();
                    sParameterList.Add(moBaton.iUserId.ToString());
                    sParameterList.Add(sFilterCondition);

                    oSQLStatementList.Add("CREATED_USER_SESSION_LIST", CSQLManager.GetSQL(Modules.LIVE_COMMENT, 374, sParameterList));
                }
                // Get the data
                oDataResponse = oDBManager.GetData(oSQLStatementList);

                // Status 1 is reached only when no step above threw.
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception oException)
            {
                sParameterList = new List<string>();
                sParameterList.Add(oException.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.LIVE_COMMENT, 1, sParameterList), "", -1, -1, "", 1);
                moBaton.Messages.ProcessStatus = -1;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.End);

                oDiagnostics = null;
                oDBManager = null;
                sParameterList = null;
                objectPropertyList = null;
            }

            return oDataResponse;
        }

        /// <summary>
        /// Returns the viewer types through one statement, 363, which takes no parameters, under
        /// the key VIEWER_TYPE. A null request throws at the token copy, and the catch reports it.
        /// </summary>
        public DataResponse GetLiveCommentViewerType(DataRequest oDataRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            List<string> sParameterList = null;
            Dictionary<string, string> oSQLStatementList = null;
            try
            {
                // Diagnosis
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Start);

                // Fill the token
                oDataResponse.Token = oDataRequest.Token;

                // The manager is local here, so the finally block has no field of it to clear.
                CDBManager oDBManager = new CDBManager(ref moBaton);
                //  0         >>> VIEWER_TYPE --> Viewer types
                
                oSQLStatementList = new Dictionary<string, string>();                
                oSQLStatementList.Add("VIEWER_TYPE", CSQLManager.GetSQL(Modules.LIVE_COMMENT, 363));

                // Get the data
                oDataResponse = oDBManager.GetData(oSQLStatementList);

                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception oException)
            {
                sParameterList = new List<string>();
                sParameterList.Add(oException.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.LIVE_COMMENT, 1, sParameterList), "", -1, -1, "", 1);
                moBaton.Messages.ProcessStatus = -1;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.End);

                oDiagnostics = null;                
                sParameterList = null;
            }

            return oDataResponse;
        }
    }//END OF CLASS
}//END OF NAMESPACE
