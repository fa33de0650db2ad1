/*
 * Validates that a workflow design can be made obsolete, and loads a workflow team's details or
 * the list of teams. All three methods share `moBaton`: it is passed by reference into every
 * helper, and it carries the message list, the login name and the server id. Failures are not
 * thrown to the caller. Each one adds a message to `moBaton.Messages`, and the method returns
 * either a Failure code or the response object it has so far. The two read methods build a
 * dictionary of named SQL statements and run it through a single `CDBManager.GetData` call. They
 * set `ProcessStatus` to Success only when that call returns a response.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract.Master;
using System.Data.SqlClient;
using Wrench_DataContract.Mail;
using static Wrench_Shared.CMessage;
using static Wrench_Shared.CEnumerator.Inbox;
using Wrench_FileManager;
using static Wrench_Shared.CEnumerator;
using System.Net.Mail;
using Newtonsoft.Json.Linq;

namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary>
        /// Returns Success only when the input passes validation, the caller has WRITE access, the
        /// workflow row exists with STATUS 1, and no WF_TEAM_MST row uses the WF_ID. The first
        /// three failures return at once. The status and team checks both run, so for example an
        /// inactive workflow that already has a team yields two messages and Failure.
        /// </summary>
        private CEnumerator.ReturnCode ValidateObsoleteWFDesignMaster(WorkFlowDesignMaster oWorkFlowDesignMaster)
        {
            // Starts as Failure so every early return and the catch block report failure without
            // reassigning it.
            CEnumerator.ReturnCode oRetval = CEnumerator.ReturnCode.Failure;
            int iWF_Id;
            DataSet oDataSet_WorkFlowDesignMaster = new DataSet();
            DataSet oDataSetUserLogin;
            DataSet oDataSet = new DataSet();
            List<String> slssParameters = null;
            List<String> slssSetClauseParameters;            
            List<CMessage> omsgs = new List<CMessage>();
            bool boolValidated = true;
            string sErrorMessages = string.Empty;
            CTools oTools = new CTools(ref moBaton); ;
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);

            try
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTER);               
                // `ValidateInputData` fills `omsgs` with its findings, and they are copied into
                // the shared message list only when there is at least one.
                if (!oTools.ValidateInputData<WorkFlowDesignMaster>(oWorkFlowDesignMaster, ref omsgs))
                {
                    if (omsgs != null && omsgs.Count > 0)
                    {
                        moBaton.Messages.AddRange(omsgs);
                    }
                    return oRetval;
                }
                CSecurity oSecurity = new CSecurity(ref moBaton);

                // A result other than YES returns Failure, and this method adds no message of its
                // own for it.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.Workflow_Design_Master, -1, CEnumerator.Workflow.Security.WRITE,
                    moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                {
                    return oRetval;
                }

                // Rejects a missing object, missing info or missing WF_ID, and any WF_ID below 2.
                // For example, WF_ID 1 or 0 fails here with message 2.
                if (oWorkFlowDesignMaster == null || oWorkFlowDesignMaster.wfMasterInfo == null || !oWorkFlowDesignMaster.wfMasterInfo.WF_ID.HasValue || oWorkFlowDesignMaster.wfMasterInfo.WF_ID < 2)
                {
                    boolValidated = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SHARED, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.INVALID_INPUT, null, CEnumerator.ReturnCode.Failure, null);
                    return oRetval;
                }

                slssParameters = new List<String>();
                slssParameters.Add(oWorkFlowDesignMaster.wfMasterInfo.WF_ID.Value.ToString());
                // Query 172 takes the WF_ID as its only parameter, and later steps read the first
                // row of the first table.
                oDataSet_WorkFlowDesignMaster = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.SHARED, 172, slssParameters) ,false);
                if (oDataSet_WorkFlowDesignMaster == null || oDataSet_WorkFlowDesignMaster.Tables.Count==0 || oDataSet_WorkFlowDesignMaster.Tables[0].Rows.Count == 0)
                {
                    boolValidated = false;
                    slssSetClauseParameters = new List<String>();
                    slssSetClauseParameters.Add("Workflow");
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SHARED, 3, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.INVALID_INPUT, null, CEnumerator.ReturnCode.Failure, null);
                    return oRetval;
                }
                //Check if the status of the workfolow is active, if its not active
                //throw an error

                if(Convert.ToInt32(oDataSet_WorkFlowDesignMaster.Tables[0].Rows[0]["STATUS"].ToString())!=1)
                {
                    // Unlike the earlier checks this does not return, so the team-assignment check
                    // below still runs and can add its own message.
                    boolValidated = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SHARED, 139, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.INVALID_INPUT, null, CEnumerator.ReturnCode.Failure, null);

                }

                //check if any team is already assigned to the WF_ID
                oDataSet = new DataSet();
                // Builds a one-parameter filter, WF_ID EQUAL to the value typed as INTEGER, which
                // `GetRowCount` consumes next.
                CSQLManager.MakeParm(ref oDataSet, "WF_ID", CEnumerator.DBManager.DataTypes.INTEGER, oWorkFlowDesignMaster.wfMasterInfo.WF_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
              
               
                   // Any count above zero means a team already references this workflow, and the
                   // method fails with message 138.
                   if (oDBManager.GetRowCount("WF_TEAM_MST", "WF_ID", oDataSet)>0)
                      {
                            boolValidated = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SHARED, 138, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.INVALID_INPUT, null, CEnumerator.ReturnCode.Failure, null);                       
                      }

                // `boolValidated` is only ever cleared, so Success requires that neither the
                // status check nor the team check fired.
                if (boolValidated)                
                    oRetval = CEnumerator.ReturnCode.Success;                    
                return oRetval;

            }
            catch (Exception exc)
            {
                // The exception text becomes the parameter of message 1, and the method returns
                // the default Failure.
                slssParameters = new List<String>();
                slssParameters.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SHARED, 1, slssParameters, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.INVALID_INPUT, null, CEnumerator.ReturnCode.Failure, null);
                return oRetval;
            }
            finally
            {
                // The finally block runs on every path, including the early returns, so each ENTER
                // diagnosis is paired with an EXIT.
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiagnostic = null;
                oDBManager = null;
                oTools = null;
                slssParameters = null;
                slssSetClauseParameters = null;
                oDataSet_WorkFlowDesignMaster = null;
                oDataSetUserLogin = null;
                oDataSet = null;
                omsgs = null;
            }

        }

        /// <summary>
        /// Returns one response holding nine named result sets for a single team, or an empty or
        /// null response with messages when the id is invalid or the query call yields nothing.
        /// </summary>
        public DataResponse GetWFTeamDetails(DataRequest oDataRequest)
        {                  
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CSecurity oCSecurity = new CSecurity(ref moBaton);
            CUtility oCUtility = new CUtility(ref moBaton);                      
            DataResponse oDataResponse = new DataResponse();
            List<string> ssoubjectNameParameterValues = null;
            List<string> ssoLinkValueParameterValues = null;
            Dictionary<string, string> soMultipleQueryCollection = null;
            int iWF_Team_Id = -1;                

            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTER);                
                oDBManager = new CDBManager(ref moBaton);
               
                if (oDataRequest != null && oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0 )
                {
                    string strObjectName = string.Empty;
                    // Only the first property is examined. It must be named exactly WF_TEAM_ID and
                    // have a non-empty value. A non-numeric value such as "abc" makes
                    // `Convert.ToInt32` throw, and the catch block reports it.
                    if (Convert.ToString(oDataRequest.objectProperties[0].PROPERTY) == "WF_TEAM_ID" && Convert.ToString(oDataRequest.objectProperties[0].PROPERTY_VALUE).Length > 0)
                        iWF_Team_Id = Convert.ToInt32(oDataRequest.objectProperties[0].PROPERTY_VALUE);                    
                }
                          
                // Ids below 2 are rejected, including the -1 default left when the property is
                // missing or misnamed. The fresh, empty `DataResponse` is then returned with
                // message 2.
                if (iWF_Team_Id<2)
                {                    
                  moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SHARED, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.INVALID_INPUT, null, CEnumerator.ReturnCode.Failure, null);
                    return oDataResponse;
                }
                soMultipleQueryCollection = new Dictionary<string, string>();

                // Query 181 is the only one that takes two parameters, the team id followed by the
                // server id, in that order.
                ssoubjectNameParameterValues = new List<string>();
                ssoubjectNameParameterValues.Add(iWF_Team_Id.ToString());
                ssoubjectNameParameterValues.Add(moBaton.iServerId.ToString());

                // Each dictionary key names one result set in the response. A repeated key would
                // make `Dictionary.Add` throw, and that exception would land in the catch block.
                soMultipleQueryCollection.Add("WF_TEAM_MST", CSQLManager.GetSQL(CEnumerator.Modules.SHARED,181, ssoubjectNameParameterValues));

                // A new list holding only the team id is shared by queries 182 through 190.
                ssoubjectNameParameterValues = new List<string>();
                ssoubjectNameParameterValues.Add(iWF_Team_Id.ToString());
              
                soMultipleQueryCollection.Add("WF_TEAM_STAGE_DET", CSQLManager.GetSQL(CEnumerator.Modules.SHARED, 182, ssoubjectNameParameterValues));
                soMultipleQueryCollection.Add("WF_TEAM_LINK_DET", CSQLManager.GetSQL(CEnumerator.Modules.SHARED, 183, ssoubjectNameParameterValues));

                soMultipleQueryCollection.Add("WF_TEAM_STAGE_RES_USERS", CSQLManager.GetSQL(CEnumerator.Modules.SHARED, 184, ssoubjectNameParameterValues));
                soMultipleQueryCollection.Add("WF_TEAM_STAGE_RES_GROUPS", CSQLManager.GetSQL(CEnumerator.Modules.SHARED, 185, ssoubjectNameParameterValues));

                soMultipleQueryCollection.Add("WF_TEAM_STAGE_ESCAL_USERS", CSQLManager.GetSQL(CEnumerator.Modules.SHARED, 186, ssoubjectNameParameterValues));
                soMultipleQueryCollection.Add("WF_TEAM_STAGE_ESCAL_GROUPS", CSQLManager.GetSQL(CEnumerator.Modules.SHARED, 187, ssoubjectNameParameterValues));

                soMultipleQueryCollection.Add("WF_TEAM_STAGE_CUST_MAIL_USERS", CSQLManager.GetSQL(CEnumerator.Modules.SHARED, 188, ssoubjectNameParameterValues));
                soMultipleQueryCollection.Add("WF_TEAM_STAGE_CUST_MAIL_GROUPS", CSQLManager.GetSQL(CEnumerator.Modules.SHARED, 189, ssoubjectNameParameterValues));

                soMultipleQueryCollection.Add("WF_TEAM_STAGE_ORIGINS", CSQLManager.GetSQL(CEnumerator.Modules.SHARED, 190, ssoubjectNameParameterValues));
               
                
                // All nine statements go through one `GetData` call, and the returned object
                // replaces the empty response created at the start.
                oDataResponse = oDBManager.GetData(soMultipleQueryCollection, false, null);

                if (oDataResponse == null)
                {
                    // A null response is returned as is, after message 245 is added.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SHARED, 245, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.INVALID_INPUT, null, CEnumerator.ReturnCode.Failure, null);
                    return oDataResponse;
                }

                // Success is recorded only here, so the failure paths leave `ProcessStatus` as it
                // was.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Success;
                return oDataResponse;
                  
            }
            catch (Exception exc)
            {
                ssoLinkValueParameterValues = new List<string>();
                ssoLinkValueParameterValues.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SHARED, 1, ssoLinkValueParameterValues, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.INVALID_INPUT, null, CEnumerator.ReturnCode.Failure, null);
                return oDataResponse;
            }
            finally
            {
                // Clears the locals after logging the EXIT diagnosis, whichever path left the try
                // block.
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oCDiagnostics = null;
                oDBManager = null;
                ssoubjectNameParameterValues = null;
                ssoLinkValueParameterValues= null;  
            }
        }

        /// <summary>
        /// Returns the team list from query 191 under the key ListWFTeams. The query is built from
        /// fixed parameters, and `iWF_Team_Id` stays at -1.
        /// </summary>
        public DataResponse GetWFTeamList(DataRequest oDataRequest)
        {
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oCUtility = new CUtility(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            List<string> ssoubjectNameParameterValues = null;
            List<string> ssoLinkValueParameterValues = null;
            Dictionary<string, string> soMultipleQueryCollection = null;
            int iWF_Team_Id = -1;

            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTER);
              // The query runs through this manager, which is created inside the try block, rather
              // than through `oDBManager`.
              CDBManager oDBManager1 = new CDBManager(ref moBaton);          
                soMultipleQueryCollection = new Dictionary<string, string>();
                ssoubjectNameParameterValues = new List<string>();
                // Query 191 receives ">" and then "1" as its two parameters, in this order.
                ssoubjectNameParameterValues.Add(">");
                ssoubjectNameParameterValues.Add("1");
                soMultipleQueryCollection.Add("ListWFTeams", CSQLManager.GetSQL(CEnumerator.Modules.SHARED, 191, ssoubjectNameParameterValues));
                
                oDataResponse = oDBManager1.GetData(soMultipleQueryCollection, false, null);

                // A null result adds message 248 and returns null to the caller.
                if (oDataResponse == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SHARED, 248, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.INVALID_INPUT, null, CEnumerator.ReturnCode.Failure, null);
                    return oDataResponse;
                }

                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Success;
                return oDataResponse;

            }
            catch (Exception exc)
            {
                ssoLinkValueParameterValues = new List<string>();
                ssoLinkValueParameterValues.Add(exc.Message);
                // The exception text is passed to message 1, and the response is returned as it
                // stood when the exception occurred.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SHARED, 1, ssoLinkValueParameterValues, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.INVALID_INPUT, null, CEnumerator.ReturnCode.Failure, null);
                return oDataResponse;
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oCDiagnostics = null;
                ssoubjectNameParameterValues = null;
                ssoLinkValueParameterValues = null;
            }
        }
    }
}
