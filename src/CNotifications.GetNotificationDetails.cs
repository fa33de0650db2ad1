/*
 * Checks whether a notification configuration may be removed, and reads stored configuration
 * details for display. The removal check loads the stored configuration row by id. It then uses
 * the row's object type and sub-type to choose a security check on the linked object for the
 * current login. The details lookup collects one or more configuration ids from the request and
 * runs six queries that share the same id list and filter. Both methods report problems to callers
 * as messages on the shared baton. Their finally blocks always close the diagnosis trace that each
 * method opens.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Security.Principal;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using static Wrench_SQLBank.CSQLManager;
using static Wrench_Shared.CEnumerator;
using static Wrench_MessageBank.CMsgManager;


namespace PelvaNix
{
    public partial class CNotifications

    {
        #region variables
        #endregion

        #region private methods

        /// <summary>
        /// Returns PROCESSING_COMPLETE when removal is allowed, else PROCESSING_ERROR. Checks run
        /// in order: general input validation, then a positive NOTIFICATION_ID, then a security
        /// check chosen by the stored object type and sub-type.
        /// </summary>
        private ReturnCode ValidateRemoveNotificationConfiguration(Wrench_DataContract.Notifications.NotificationConfiguration oNotificationConfiguration)
		{
			// Starts as the error code, so every early return and the catch path report failure
			// without assigning it again.
			ReturnCode oReturnCode = (ReturnCode)XMLConstants.PROCESSING_ERROR;
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
			CTools oTools = new CTools(ref moBaton);
            CSecurity oCSecurity = new CSecurity(ref moBaton);
            System.Data.DataSet declarationDataSet = new System.Data.DataSet();
            System.Data.DataSet childObjectDataSet = new System.Data.DataSet();
            System.Data.DataSet assocObjectDataSet = new System.Data.DataSet();
            List<String> exceptionParameters = null;
            List<String> actionParameters = null;
            List<CMessage> moMessage = new List<CMessage>();
            Boolean bValidated = true;
            string sCloseDescription = string.Empty;
            DataSet loNotificationConfigurationDataset = null;
            int iObjectType = -1;
            int iObjectSubType = -1;
            int iIssueObjectId = -1;
            Objects iNotificationObject = (Objects)(-1);


            try
			{
				oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.EnterMethod);

                //validate input
                if (!oTools.ValidateInputData(oNotificationConfiguration, ref moMessage))            
				{
					if (moMessage != null && moMessage.Count > 0)
					{
						// Messages from the input validator are copied onto the baton before
						// returning, so the caller can see why the object was rejected.
						moBaton.Messages.AddRange(moMessage);
					}
					return oReturnCode;
				}

				if (oNotificationConfiguration == null)
				{
                    bValidated = false;
					moBaton.Messages.Add(GetMessage(Modules.Notifications, 2));
					return oReturnCode;
				}
                // notification ID null or 0
                if (oNotificationConfiguration.notificationSettings.NOTIFICATION_ID == null || oNotificationConfiguration.notificationSettings.NOTIFICATION_ID <1)
                {
                    bValidated = false;
                    moBaton.Messages.Add(GetMessage(Modules.Notifications, 2));
                    return oReturnCode;
                }


                // get object incident type and Issue

                actionParameters = new List<string>();
                // The null id has already returned above, so reading Value cannot throw here. The
                // id is the only parameter of query 24, which loads the stored configuration row.
                actionParameters.Add(oNotificationConfiguration.notificationSettings.NOTIFICATION_ID.Value.ToString());
                loNotificationConfigurationDataset = new System.Data.DataSet();
                loNotificationConfigurationDataset = oDBManager.GetData(GetSQL(Modules.Notifications, 24, actionParameters));
                // When no row comes back, the type switch is skipped, no security check runs, and
                // the method still returns PROCESSING_COMPLETE.
                if (loNotificationConfigurationDataset != null && loNotificationConfigurationDataset.Tables.Count>0 && loNotificationConfigurationDataset.Tables[0].Rows.Count >0)
                {
                    // int.TryParse writes 0 on failure, so a null or non-numeric column replaces
                    // the -1 default with 0. For example, an empty OBJECT_SUB_TYPE becomes
                    // sub-type 0, which reaches the inner default branch unless 0 matches one of
                    // its cases.
                    int.TryParse(loNotificationConfigurationDataset.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectType);
                    int.TryParse(loNotificationConfigurationDataset.Tables[0].Rows[0]["OBJECT_SUB_TYPE"].ToString(), out iObjectSubType);
                    int.TryParse(loNotificationConfigurationDataset.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out iIssueObjectId);
                    iNotificationObject = (Objects)iObjectType;

                    // Project and Task pass with no security check. Order and Incident go on to
                    // the sub-type switch. Any other object type adds message 6 and fails.
                    switch (iNotificationObject)
                    {
                        case Objects.Project:
                            break;
                        case Objects.Task:
                            break;
                        case Objects.Order: // CreateNotificationConfiguration writes these rules under the order (project)
                        case Objects.Incident: // action/audition/NCR/risk

                            // Each pair of sub-type labels shares one add-edit security check
                            // against the stored OBJECT_ID. AAR passes without a check, and any
                            // unlisted sub-type adds message 19 and fails.
                            switch ((Objects)iObjectSubType) 
                            {
                                case Objects.AAR: //action
                                    break;
                                case Objects.SNAG: // as CreateNotificationConfiguration writes it
                                case Objects.DQT: //audition
                                    // Any answer other than SecurityAccess.Yes returns
                                    // PROCESSING_ERROR, and this method adds no message of its
                                    // own.
                                    if (oCSecurity.CheckSecurity(Objects.DQT, iIssueObjectId, SnagList.Security.AddEdit, moBaton.msLoginName) != SecurityAccess.Yes)
                                    {
                                        return oReturnCode;
                                    }
                                    break;
                                case Objects.Issue: // as CreateNotificationConfiguration writes it
                                case Objects.NCR: //NCR
                                    if (oCSecurity.CheckSecurity(Objects.NCR, iIssueObjectId, IssueList.Security.AddEdit, moBaton.msLoginName) != SecurityAccess.Yes)
                                    {
                                        return oReturnCode;
                                    }
                                    break;
                                case Objects.NCRSafety: // as CreateNotificationConfiguration writes it
                                case Objects.HSF: // NCR safety
                                    if (oCSecurity.CheckSecurity(Objects.HSF, iIssueObjectId, NCRSafety.Security.AddEdit, moBaton.msLoginName) != SecurityAccess.Yes)
                                    {
                                        return oReturnCode;
                                    }
                                    break;
                                case Objects.NCRQuality: // as CreateNotificationConfiguration writes it
                                case Objects.QUA: // NCR quality
                                    if (oCSecurity.CheckSecurity(Objects.QUA, iIssueObjectId, NCRQuality.Security.AddEdit, moBaton.msLoginName) != SecurityAccess.Yes)
                                    {
                                        return oReturnCode;
                                    }
                                    break;
                                case Objects.Risk: // as CreateNotificationConfiguration writes it
                                case Objects.RRE: // risk
                                    if (oCSecurity.CheckSecurity(Objects.Risk, iIssueObjectId, Risk.Security.AddEdit, moBaton.msLoginName) != SecurityAccess.Yes)
                                    {
                                        return oReturnCode;
                                    }
                                    break;
                                default:
                                    moBaton.Messages.Add(GetMessage(Modules.Notifications,19));
                                    return oReturnCode;
                            }

                            break;
                        default:
                            moBaton.Messages.Add(GetMessage(Modules.Notifications, 6));
                            return oReturnCode;
                    }
                }

                if (bValidated)
                    oReturnCode = (ReturnCode)XMLConstants.PROCESSING_COMPLETE;
            }
            catch (Exception oException)
			{
				exceptionParameters = new List<string>();
				exceptionParameters.Add(oException.Message);
				// The exception text fills the message placeholder, and the return code stays
				// PROCESSING_ERROR.
				moBaton.Messages.Add(GetMessage(Modules.Common, 1, exceptionParameters));
			}
            finally
            {
                // Runs on every path, including each early return, so EnterMethod is always paired
                // with ExitMethod.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.ExitMethod);
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                exceptionParameters = null;
                moMessage = null;
                actionParameters = null;
                oCSecurity = null;
                oTools = null;
               

            }
            return oReturnCode;
        }

        #endregion
        /// <summary>
        /// Returns the configuration details, users, groups, external users, actionee types and
        /// more-info entries as six named tables. When no usable id is given, or an exception is
        /// caught, the empty response created at the start is returned instead.
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetNotificationDetails(Wrench_DataContract.Utilities.DataRequest oGetNotificationDetails)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<String> exceptionParameters = null;
            List<String> actionParameters = null;
            List<Wrench_DataContract.Utilities.SQLClass> oSQLClassList = null;
            Wrench_DataContract.Utilities.DataResponse oGetNotificationDetailsResponse = null;
            CUtility oCUtility = null;
            List<long> objectidlist = null;
            string objectids = string.Empty;
            string allfilterCondition = string.Empty;
            long iNOTIFICATION_ID = -1;
            string loFilterCondition = string.Empty;

            try
            {


                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.EnterMethod);
                // Created before any check, so every return, including the catch path, hands back
                // a non-null response.
                oGetNotificationDetailsResponse = new Wrench_DataContract.Utilities.DataResponse();
                oDBManager = new CDBManager(ref moBaton);

                objectidlist = new List<long>();
                oCUtility = new CUtility(ref moBaton);

                // A null request is raised as an exception so that it reaches the catch block,
                // which adds the message with the exception text.
                if (oGetNotificationDetails == null)
                    throw new NucleusException(GetMessage(Modules.Notifications, 2));

              
                // Only properties whose name, in any case, is NOTIFICATION_ID are read. A long
                // value sets the single id, and a later one overwrites an earlier one. Any other
                // value is converted to a list of longs and appended, so several lists add up.
                for(int i=0; i<oGetNotificationDetails.objectProperties.Count;i++)
                {
                    if (oGetNotificationDetails.objectProperties[i].PROPERTY is string && oGetNotificationDetails.objectProperties[i].PROPERTY.ToUpper().Equals("NOTIFICATION_ID"))
                    {
                        if (oGetNotificationDetails.objectProperties[i].PROPERTY_VALUE is long)
                            iNOTIFICATION_ID = (long)oGetNotificationDetails.objectProperties[i].PROPERTY_VALUE;
                        else
                        {
                            if (oGetNotificationDetails.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                                objectidlist.AddRange(oGetNotificationDetails.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>());
                        }
                    }
                }

                // With neither a positive single id nor any listed id there is nothing to query.
                // ProcessStatus -1 marks the failure for the caller.
                if (iNOTIFICATION_ID < 1 && objectidlist.Count < 1)
                {
                    moBaton.Messages.Add(GetMessage(Modules.Notifications, 2));
                    moBaton.Messages.ProcessStatus = -1;
                    return oGetNotificationDetailsResponse;
                }


                if (oGetNotificationDetails.filterCriteria != null && oGetNotificationDetails.filterCriteria.Count > 0)
                {
                    loFilterCondition = oCUtility.MakeFilterCondition(oGetNotificationDetails.filterCriteria);
                    if (loFilterCondition.Length > 0)
                    {
                        // The condition is wrapped as one clause joined by AND. For example, "A =
                        // 1" becomes " AND ( A = 1 )". An empty result from MakeFilterCondition
                        // leaves the filter empty.
                        loFilterCondition = " AND " + "( " + loFilterCondition + " )";
                    }
                }

                if (objectidlist.Count > 0)
                {
                    // Duplicates are dropped before joining. For example, ids 5, 7 and 5 give
                    // "5,7".
                    objectids = String.Join(",",  objectidlist.Select(x => x).Distinct().ToArray());

                }

                oSQLClassList = new List<Wrench_DataContract.Utilities.SQLClass>();

                actionParameters = new List<string>();
                // A non-empty id list takes precedence, and the single id is then ignored.
                // Otherwise the single id is sent, and the check above guarantees it is positive.
                actionParameters.Add(string.IsNullOrEmpty(objectids) ? iNOTIFICATION_ID.ToString() : objectids);
                actionParameters.Add(String.IsNullOrEmpty(loFilterCondition) ? "" : loFilterCondition);

               
                // All six queries get the same two parameters, the id text and the filter. Each
                // result is stored under its TableName in the response.
                oSQLClassList.Add(new Wrench_DataContract.Utilities.SQLClass() { Query= GetSQL(Modules.Notifications, 32, actionParameters), TableName= "NOTIFICATION_CONFIG_DETAILS" });
                oSQLClassList.Add(new Wrench_DataContract.Utilities.SQLClass() { Query = GetSQL(Modules.Notifications, 33, actionParameters), TableName = "NOTIFICATION_CONFIG_USER" });
                oSQLClassList.Add(new Wrench_DataContract.Utilities.SQLClass() { Query = GetSQL(Modules.Notifications, 34, actionParameters), TableName = "NOTIFICATION_CONFIG_GROUP" });
                oSQLClassList.Add(new Wrench_DataContract.Utilities.SQLClass() { Query = GetSQL(Modules.Notifications, 35, actionParameters), TableName = "NOTIFICATION_CONFIG_EXTERNAL_USER" });
                oSQLClassList.Add(new Wrench_DataContract.Utilities.SQLClass() { Query = GetSQL(Modules.Notifications, 36, actionParameters), TableName = "NOTIFICATION_CONFIG_ACTIONEE_TYPE" });
                oSQLClassList.Add(new Wrench_DataContract.Utilities.SQLClass() { Query = GetSQL(Modules.Notifications, 51, actionParameters), TableName = "NOTIFICATION_CONFIG_MORE_INFO" });

                if (oSQLClassList.Count > 0)
                {
                    // The response built at the start is replaced by the one GetData returns.
                    oGetNotificationDetailsResponse = oDBManager.GetData(oSQLClassList);
                }

                // Set to 1 only when every step above has completed. The catch path does not
                // change ProcessStatus here.
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception oException)
            {
                exceptionParameters = new List<String>();
                exceptionParameters.Add(oException.Message);
                moBaton.Messages.Add(GetMessage(Modules.Notifications, 1, exceptionParameters));
            }
            finally
            {
                // Closes the trace on every path, including the early return for a missing id and
                // the exception path.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.ExitMethod);
                oDiagnostics = null;
                oDBManager = null;
                exceptionParameters = null;
                actionParameters = null;
                oSQLClassList = null;
                oCUtility = null;
                objectidlist = null;

            }

            return oGetNotificationDetailsResponse;
        }
    }
}
