/*
 * Removes an activity master record and lists activity masters, reporting every outcome through
 * the shared moBaton message collection instead of throwing. RemoveActivityMaster first rejects a
 * null request, then calls ValidateRemoveActivityMaster. That check covers input rules, Remove
 * permission, that the activity exists and that no time log references it. Only after validation
 * does it send five delete statements for the activity and its group links to the database as one
 * batch, then logs the removal. GetActivityMasterList turns the request's filter criteria into an
 * extra SQL condition and copies the query result onto the response. Each public method brackets
 * its work with diagnosis entry and exit calls and turns exceptions into error message 1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PelvaNix;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract.Master;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    /// <summary>
    /// Class CMaster has methods to Masters where company information
    /// can be registered and login name rel.
    /// </summary>
    public partial class CMaster
    {
        #region Remove Activity Master


        /// <summary>
        /// Removes the existing activity based on its ID. 
        /// </summary>
        /// <param name="oActivityMasters">The activity to remove.</param>
        /// <returns>Wrench_Shared.CEnumerator.ReturnCode.</returns>
        public CEnumerator.ReturnCode RemoveActivityMaster(ActivityMasters oActivityMasters)
        {
            #region Variable
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Starts at Fail so that every early return and every exception path reports failure
            // unless the delete batch succeeds.
            CEnumerator.ReturnCode lvProcessStatus = CEnumerator.ReturnCode.Fail;
            CDBManager oDBManager = new CDBManager(ref moBaton);
            List<string> loErrorDetail = null;
            List<string> lolstSql = null;
            List<string> lstSQLParam = null;           
            int ActId = -1;
            #endregion
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                #region Input Parameter Check
                // A null request is rejected with message 2 before validation, permission checks
                // or database work run.
                if (oActivityMasters == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 2, null, 1), "", -1, -1,
                               "", 1, null, CEnumerator.MessageType.Error, null);
                    return lvProcessStatus;
                }

                // Validation posts its own error messages to moBaton, so this path only has to
                // return Fail.
                if (ValidateRemoveActivityMaster(oActivityMasters) == CEnumerator.ReturnCode.Fail)
                {
                    return lvProcessStatus;
                }
               
                // This is reached only when validation returned Success, which requires a header
                // whose ACTIVITY_ID has a non-negative value, so reading Value cannot hit an empty
                // id.
                ActId = oActivityMasters.activityMasterHeader.ACTIVITY_ID.Value;
                
                #endregion

                #region To Remove existing record

                lolstSql = new List<string>();

                lstSQLParam = new List<string>();
                // The same one-item parameter list, the id as text, fills every statement template
                // below; for id 17 the list is ["17"].
                lstSQLParam.Add(ActId.ToString());

                //removes Activity from activity master table
                lolstSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 2019, lstSQLParam));
                //removes Activity from activity repeated group table               
                lolstSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 2020, lstSQLParam));
                //removes Activity from activity template group table
                lolstSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 2021, lstSQLParam));
                //removes Activity from activity user group table  
                lolstSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 2022, lstSQLParam));
                // removes Activity from activity Role group table
                lolstSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 2023, lstSQLParam));

                // All five statements go to the database in a single ExecuteSQL call. The list
                // holds five entries here, so the outcome depends on ExecuteSQL returning Success.
                if ((lolstSql.Count > 0) && (oDBManager.ExecuteSQL(lolstSql) == CEnumerator.ReturnCode.Success))
                {
                    // The log entry uses the same object number 48 as the security check, along
                    // with the activity id and its code in the text.
                    lvProcessStatus = CEnumerator.ReturnCode.Success;
                    //log the removal of the activity
                    LogOperation(Masters.Operations.REMOVE, 48, ActId, "Activity code " + oActivityMasters.activityMasterHeader.ACTIVITY_CODE + " has been removed");
                }

                #endregion

            }

            catch (Exception ex)
            {
                // The exception is not rethrown; its message becomes the detail of message 1. If
                // the log call throws after status was set to Success, the method still returns
                // Success.
                loErrorDetail = new List<string>();
                loErrorDetail.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, loErrorDetail, 1), "", -1, -1,
                                "", 1, null, CEnumerator.MessageType.Error, null);
            }
            finally
            {
                // The finally block also runs on the early returns above, so every entry diagnosis
                // is paired with an exit diagnosis.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                loErrorDetail = null;
                lolstSql = null;
            }
            return lvProcessStatus;
        }

        /// <summary>
        /// Validates the remove Activity master.
        /// </summary>
        /// <param name="oActivityMasters"></param>
        /// <returns>CEnumerator.ReturnCode.</returns>
        private CEnumerator.ReturnCode ValidateRemoveActivityMaster(ActivityMasters oActivityMasters)
        {
            #region Variables
            // Stays Fail unless every check below passes. Callers rely on the messages in moBaton
            // for the reason.
            CEnumerator.ReturnCode lvProcessStatus = CEnumerator.ReturnCode.Fail;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            DataSet loResult = new DataSet();
            DataSet loDsMemo = new DataSet();
            DataSet loGroups = new DataSet();
            DataSet loDSTemplate = new DataSet();
            DataSet loDSTemplateLink = new DataSet();
            
            List<string> loErrorDetail = null;
            List<CMessage> lolstValidInputs = new List<CMessage>();
            bool lbIsOperationSuccess = true;           
            #endregion

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // To validate the Input Data sent by Client Application.
                if (!oTools.ValidateInputData(oActivityMasters, ref lolstValidInputs))
                {
                    // ValidateInputData reports its findings through the ref list, and they are
                    // copied to the baton only when there are any.
                    if ((lolstValidInputs != null) && (lolstValidInputs.Count > 0))
                    {
                        moBaton.Messages.AddRange(lolstValidInputs);
                    }
                    return lvProcessStatus;
                }

                #region Security
                    CSecurity oSec = new CSecurity(ref moBaton);
                    // Checks Remove permission on the activity master object for the current login
                    // name. Any answer other than Allow returns Fail without a message being added
                    // here.
                    if (oSec.CheckSecurity<CEnumerator.Masters.Security>
                      (CEnumerator.Objects.MasterActivity, 48,
                        CEnumerator.Masters.Security.Remove, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allow)
                    {
                        return lvProcessStatus;
                    }
                #endregion

                // A missing header returns at once, because every later step reads fields from it.
                if (oActivityMasters == null || oActivityMasters.activityMasterHeader == null)
                {
                    lbIsOperationSuccess = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 2, null, 1), "", -1, -1,
                               "", 1, null, CEnumerator.MessageType.Error, null);
                    return lvProcessStatus;
                }
                else if (!oActivityMasters.activityMasterHeader.ACTIVITY_ID.HasValue || oActivityMasters.activityMasterHeader.ACTIVITY_ID.Value < 0)
                {
                    // An invalid id, missing or negative, is flagged but the method does not
                    // return. The existence and reference checks below still run, so several
                    // messages can be collected in one pass.
                    lbIsOperationSuccess = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 2, null, 1), "", -1, -1,
                               "", 1, null, CEnumerator.MessageType.Error, null);
                }
                #region Activity reference existance checks

                /// Check whether the Activity exists or not
                #region ActivityMaster
                loDsMemo = new DataSet();
                // Builds an equality parameter on ACTIVITY_ID. A row count below 1 in the master
                // table means the activity does not exist, which adds message 411.
                CSQLManager.MakeParm(ref loDsMemo, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.Number,
                                            oActivityMasters.activityMasterHeader.ACTIVITY_ID.ToString(),
                                            CEnumerator.DBManager.DBOperators.Equals);
                /// check whether the Activity id exists in the database or not
                if (oDBManager.GetRowCount("TSHT_ACTIVITY_MASTER", "ACTIVITY_ID", loDsMemo) < 1)
                {
                    lbIsOperationSuccess = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 411, null, 1), "", -1, -1,
                       "", 1, null, CEnumerator.MessageType.Error, null);
                }

                #endregion

                ///1.Check whether the Activity exists in the Time logs as referenece or not.
                loDsMemo = new DataSet();
                // loDsMemo was replaced with a new DataSet just above, so this query's parameter
                // is built on its own rather than added to the earlier one.
                CSQLManager.MakeParm(ref loDsMemo, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.Number,
                                            oActivityMasters.activityMasterHeader.ACTIVITY_ID.ToString(),
                                            CEnumerator.DBManager.DBOperators.Equals);
                // Any time log row that references the activity blocks removal. For example, id 17
                // with 3 log rows gives a count of 3, which adds message 372 and leads to Fail.
                if (oDBManager.GetRowCount("TSHT_TIME_LOGS", "ACTIVITY_ID", loDsMemo) > 0)
                {
                    lbIsOperationSuccess = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 372, null, 1), "", -1, -1,
                        "", 1, null, CEnumerator.MessageType.Error, null);
                }
                
                // Success is set only when no check cleared the flag. Because the checks are
                // independent, a missing activity and a referenced activity can both report.
                if (lbIsOperationSuccess)
                {
                    lvProcessStatus = CEnumerator.ReturnCode.Success;
                }
                #endregion
            }
            catch (Exception ex)
            {
                // An exception is reported as message 1 with its text, and the method returns the
                // current status.
                loErrorDetail = new List<string>();
                loErrorDetail.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, loErrorDetail, 1), "", -1, -1,
                    "", 1, null, CEnumerator.MessageType.Error, null);
            }
            finally
            {
                // Exit diagnosis runs on every path, including the early returns for input and
                // security failures.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                loErrorDetail = null;
                loResult = null;
                loDsMemo = null;
            }
            return lvProcessStatus;
        }

        #endregion

        #region Get Activities
        /// <summary>
        /// Reads the activity master list through SQL template 211, passing an optional filter
        /// clause as its single parameter, and places the resulting DataList on the caller's
        /// response.
        /// </summary>
        public CEnumerator.ReturnCode GetActivityMasterList(DataRequest oDataRequest, ref DataResponse oDataResponse)
        {
            #region Variable
            CEnumerator.ReturnCode lvProcessStatus = CEnumerator.ReturnCode.Fail;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> loErrorDetail = null;
            string lsSQL = string.Empty;
            string lsFilterCondition = string.Empty;
            Dictionary<string, string> loKeyValPair = null;
            #endregion
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDBManager = new CDBManager(ref moBaton);


                #region Validate Input
                // The NucleusException is caught by the handler below and reported as message 1
                // with its text, so the caller gets Fail rather than an exception.
                if(oDataRequest==null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.MASTERDASHBOARD,2));
                }
                #region Fetch Property value
                
                if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {                  
                    for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                    {
                        lsSQL = string.Empty;
                        lsSQL=Convert.ToString(oDataRequest.objectProperties[i].PROPERTY);
                    }
                }
                #endregion               

                
                #region MakeFilterCondition
                // MakeFilterCondition builds condition text from the criteria. A non-empty result
                // is wrapped for appending, so "X = 1" becomes " AND ( X = 1 )". With no criteria
                // the template receives an empty string.
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    CUtility loCUtility = new CUtility(ref moBaton);
                    lsFilterCondition = loCUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (lsFilterCondition.Length > 0)
                    {
                        lsFilterCondition = " AND " + "( " + lsFilterCondition + " )";
                    }
                }
                #endregion
                #region Filter properties
                if (oDataRequest.filterProperties != null && oDataRequest.filterProperties.Count>0)
                {                    
                    
                     string.Join(",", oDataRequest.filterProperties.ToArray());                   
                }
                #endregion

                #endregion
                // The single key ACTIVITY_MASTER_LIST maps to the finished SQL text, and GetData
                // runs it.
                loKeyValPair = new Dictionary<string, string>();
                List<string> lstParms = new List<string>();
                lstParms.Add(lsFilterCondition);
                loKeyValPair.Add("ACTIVITY_MASTER_LIST", CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 211, lstParms));
                // The caller must pass a non-null response object, because DataList is assigned on
                // it. A null one raises an exception that the handler below reports as message 1.
                oDataResponse.DataList = oDBManager.GetData(loKeyValPair, false, null).DataList;
                lvProcessStatus = CEnumerator.ReturnCode.Success;
                // ProcessStatus on the baton messages is set to 1 only on this success path.
                moBaton.Messages.ProcessStatus = 1;
            }

            catch (Exception ex)
            {
                // Any failure, including a null request, ends here and the method returns Fail.
                loErrorDetail = new List<string>();
                loErrorDetail.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, loErrorDetail, 1), "",
                                -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
            }
            finally
            {
                // The exit diagnosis and reference clearing run whether the query succeeded or
                // threw.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                loErrorDetail = null;
            }
            return lvProcessStatus;
        }

        #endregion
    }
}
