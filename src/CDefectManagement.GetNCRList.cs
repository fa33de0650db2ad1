/*
 * Builds and runs the NCR list query for the current user, choosing among three query templates by
 * a request flag and the user's origin code. GetNCRList reads ORDER_ID, SHOW_ONLY_MY_NCR and
 * NCR_TYPE from the request's properties and lets an NH.NCR_TYPE_ID filter override the type. It
 * then looks up the user's ORIGIN_CODE, a notepad status character list and a custom object table
 * name, the last two depending on the type. A SHOW_ONLY_MY_NCR value of 1 or more selects template
 * 54, origin code "I" selects template 53, and any other code selects template 76, each with its
 * own argument order. The result is fetched as table NCR_LIST, and failures set ProcessStatus to
 * Failed with a message.
 */
using System;
using System.Data;
using System.Collections.Generic;

using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract;
using Wrench_Utilities;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Wrench_FileManager;
using Microsoft.Exchange.WebServices.Data;

using Wrench_DataContract.Utilities;
using Newtonsoft.Json.Converters;

namespace PelvaNix
{
    /// <summary>
    /// Defect component
    /// </summary>
    public partial class CDefectManagement
    {
        #region GET LIST
        /// <summary>
        /// Get NCR list
        /// </summary>
        /// <param name="oGetNCRDetails">NCR request details</param>
        /// <returns>DataResponse</returns>
        public DataResponse GetNCRList(DataRequest oGetNCRDetails)
        {
            // Created before the try so the EndBizLogic call in finally always pairs with the
            // start call.
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            CDBManager loDBManager = null;
            List<string> laValues = null;
            List<string> laList = null;
            List<string> laNCR = null;

            List<SQLClass> lstSQLClass = null;
            DataResponse lstNCR = null;

            long lnNCRId = -1;
            CUtility loUtility = null;
            string lsFilterString = string.Empty;

            // Security related
            long lnPM = 0;
            long lnNCRTypeId = -1;
            DataSet loParameter = null;
            string lsOriginCode = string.Empty;
            DataSet loNotePadStatus = null;
            string lsNotePadStatusValue = string.Empty;
            string lsNotePadStatusValueSQL = string.Empty;
            List<string> laNotePadStatusValue = null;
            CCustomProperties loCCustomProperties = null;
            string lsTableName = string.Empty;
            string lsCondition = string.Empty;
            int ShowOnlyMyNCRFlag = -1;

            try
            {
                // Start diagnostics
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartBizLogic);

                // Initialize require variables
                lstNCR = new DataResponse();
                loDBManager = new CDBManager(ref moBaton);

                loUtility = new CUtility(ref moBaton);

                // The thrown exception is caught below and reported as message 1 holding this
                // text, with ProcessStatus Failed.
                if (oGetNCRDetails == null)
                {
                    // Wrench system error. Contact support team.
                    throw new Wrench_Shared.NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MODULE, 2));
                }

                /// Object Properties
                if (oGetNCRDetails.objectProperties != null && oGetNCRDetails.objectProperties.Count > 0)
                {
                    // Each property entry can match at most one of the three names, compared after
                    // ToUpper; a repeated name overwrites the earlier value.
                    for (int index = 0; index < oGetNCRDetails.objectProperties.Count; index++)
                    {
                        // Checking Is NCR ID ?
                        if (oGetNCRDetails.objectProperties[index].PROPERTY is string && ((string)(oGetNCRDetails.objectProperties[index].PROPERTY)).ToUpper().Equals("ORDER_ID"))
                        {
                            // The ORDER_ID value goes into lnNCRId and is used only if it is a
                            // boxed long; it later decides whether lsCondition matches one id or
                            // all ids.
                            if (oGetNCRDetails.objectProperties[index].PROPERTY_VALUE is long)
                            {
                                lnNCRId = (long)oGetNCRDetails.objectProperties[index].PROPERTY_VALUE;
                            }
                        }
                        // Checking Is SHOW MY NCR ID ?
                        else if (oGetNCRDetails.objectProperties[index].PROPERTY is string && ((string)(oGetNCRDetails.objectProperties[index].PROPERTY)).ToUpper().Equals("SHOW_ONLY_MY_NCR"))
                        {
                            if (oGetNCRDetails.objectProperties[index].PROPERTY_VALUE is long)
                            {
                                lnPM = (long)oGetNCRDetails.objectProperties[index].PROPERTY_VALUE;
                            }
                        }
                        // Checking Is NCR TYPE ? 
                        else if (oGetNCRDetails.objectProperties[index].PROPERTY is string && ((string)(oGetNCRDetails.objectProperties[index].PROPERTY)).ToUpper().Equals("NCR_TYPE"))
                        {
                            if (oGetNCRDetails.objectProperties[index].PROPERTY_VALUE is long)
                            {
                                lnNCRTypeId = (long)oGetNCRDetails.objectProperties[index].PROPERTY_VALUE;
                            }
                        }
                    }
                }

                /// Filter Criteria
                if (oGetNCRDetails.filterCriteria != null && oGetNCRDetails.filterCriteria.Count > 0)
                {
                    // A filter on NH.NCR_TYPE_ID overrides the NCR_TYPE property. Only the first
                    // match is used because of the break, the property name must match exactly,
                    // and a non-numeric value makes int.Parse throw, which is reported as message
                    // 1.
                    for (int index = 0; index < oGetNCRDetails.filterCriteria.Count; index++)
                    {
                        // Checking Is NCR TYPE ?
                        if ((oGetNCRDetails.filterCriteria[index].PROPERTY).ToString() == "NH.NCR_TYPE_ID")
                        {
                            lnNCRTypeId = int.Parse((oGetNCRDetails.filterCriteria[index].PROPERTY_VALUE).ToString());
                            break;
                        }
                    }
                }

                // Create query
                if (lnNCRTypeId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MODULE, 2));
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failed;
                    return lstNCR;
                }
                loParameter = new DataSet();
                CSQLManager.MakeParm(ref loParameter, "USER_ID", CEnumerator.DBManager.DataTypes.Numeric, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // The user's ORIGIN_CODE is needed before building the query because it chooses
                // between templates 53 and 76 below.
                if ((int)loDBManager.GetFieldValue("USER_MSTR", "ORIGIN_CODE", ref lsOriginCode, loParameter) == -1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MODULE, 2));
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failed;
                    return lstNCR;
                }

                /// Filter condition
                if (oGetNCRDetails.filterCriteria != null && oGetNCRDetails.filterCriteria.Count > 0)
                {
                    // The filter string is built from all criteria, so an NH.NCR_TYPE_ID criterion
                    // also appears in the WHERE clause, besides setting lnNCRTypeId.
                    lsFilterString = loUtility.MakeFilterCondition(oGetNCRDetails.filterCriteria);
                    if (lsFilterString.Length > 0)
                    {
                        lsFilterString = " AND " + "( " + lsFilterString + " )";
                    }
                }

                // Note pad status characteristics
                laValues = new List<string>();
                // Type 2 passes 79 and every other type passes 78, the same pairing used for the
                // custom table name below; the type itself is the second argument to NCR_MODULE
                // query 19.
                if (lnNCRTypeId == 2)
                {
                    laValues.Add("79");
                }
                else
                {
                    laValues.Add("78");
                }
                laValues.Add(lnNCRTypeId.ToString());
                lsNotePadStatusValueSQL = CSQLManager.GetSQL(CEnumerator.Modules.NCR_MODULE, 19, laValues);
                laNotePadStatusValue = new List<string>();
                loNotePadStatus = new DataSet();
                loNotePadStatus = loDBManager.GetData(lsNotePadStatusValueSQL, false);
                // Only the first row's CHAR_LIST is used, and an empty value leaves the list
                // empty.
                if (loNotePadStatus != null && loNotePadStatus.Tables.Count > 0 && loNotePadStatus.Tables[0].Rows.Count > 0 && loNotePadStatus.Tables[0].Rows[0]["CHAR_LIST"].ToString().Length > 0)
                {
                    lsNotePadStatusValue = loNotePadStatus.Tables[0].Rows[0]["CHAR_LIST"].ToString();
                    if (lsNotePadStatusValue.Length > 0 && !laNotePadStatusValue.Contains(lsNotePadStatusValue))
                    {
                        laNotePadStatusValue.Add(lsNotePadStatusValue);
                    }
                }
                if (laNotePadStatusValue != null && laNotePadStatusValue.Count > 0)
                {
                    lsNotePadStatusValue = string.Empty;
                    // The list holds at most one entry, so this just prefixes the value with a
                    // comma; a CHAR_LIST of "a,b" becomes ",a,b".
                    lsNotePadStatusValue = "," + string.Join(",", laNotePadStatusValue);
                }

                loCCustomProperties = new CCustomProperties(ref moBaton);
                if (lnNCRTypeId == 2)
                {
                    lsTableName = loCCustomProperties.GetCustomObjectTableName(79, false);
                }
                else
                {
                    lsTableName = loCCustomProperties.GetCustomObjectTableName(78, false);
                }

                // An id below 1 matches every record with "> 0"; an id of 5 gives "=5".
                lsCondition = lnNCRId < 1 ? "> 0" : "=" + lnNCRId;

                lstSQLClass = new List<SQLClass>();

                // A SHOW_ONLY_MY_NCR value of 1 or more takes precedence over the origin code
                // checks below.
                if (lnPM >= 1)
                {
                    loParameter = new DataSet();
                    CSQLManager.MakeParm(ref loParameter, "USER_ID", CEnumerator.DBManager.DataTypes.Numeric, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    
                    // ENABLE_PROJ_SECURITY is read into ShowOnlyMyNCRFlag; a lookup returning -1
                    // fails the call with message 2.
                    if ((int)loDBManager.GetFieldValue("USER_MSTR", "ENABLE_PROJ_SECURITY", ref ShowOnlyMyNCRFlag, loParameter) == -1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MODULE, 2));
                        moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failed;
                        return lstNCR;
                    }

                    // Template 54 takes eight arguments in this order: condition, filter, user id,
                    // notepad list, table name, type, lnPM and the extra login clause.
                    laValues = new List<string>();
                    laValues.Add(lsCondition);
                    laValues.Add(string.IsNullOrEmpty(lsFilterString) ? "" : lsFilterString);
                    laValues.Add(moBaton.iUserId.ToString());
                    if (lsNotePadStatusValue.Length > 0)
                    {
                        laValues.Add(lsNotePadStatusValue);
                    }
                    else
                    {
                        laValues.Add(string.Empty);
                    }
                    laValues.Add(lsTableName);
                    laValues.Add(lnNCRTypeId.ToString());
                    laValues.Add(lnPM.ToString());
                        // Only a flag of exactly 1 adds the clause from query 125, built from the
                        // login name; any other value passes an empty string.
                        if (ShowOnlyMyNCRFlag == 1)
                        {
                        laNCR = new List<string>();
                        laNCR.Add(moBaton.msLoginName);
                        laValues.Add(CSQLManager.GetSQL(CEnumerator.Modules.DEFECT_MODULE, 125, laNCR));
                        }
                    else
                        {
                            laValues.Add(string.Empty);
                        }
                        
                    lstSQLClass.Add(new SQLClass
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.DEFECT_MODULE, 54, laValues),
                        TableName = "NCR_LIST"
                    });
                }

                // List All NCR
                else if (lsOriginCode.Equals("I"))
                {
                    // Template 53 takes five arguments: condition, filter, notepad list, table
                    // name and type, with no user id.
                    laValues = new List<string>();
                    laValues.Add(lsCondition);
                    laValues.Add(string.IsNullOrEmpty(lsFilterString) ? "" : lsFilterString);
                    
                    if (lsNotePadStatusValue.Length > 0)
                    {
                        laValues.Add(lsNotePadStatusValue);
                    }
                    else
                    {
                        laValues.Add(string.Empty);
                    }
                    
                    laValues.Add(lsTableName);
                    laValues.Add(lnNCRTypeId.ToString());
                    
                    lstSQLClass.Add(new SQLClass
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.DEFECT_MODULE, 53, laValues),
                        TableName = "NCR_LIST"
                    });
                }
                // List All PRIVATE AND ALL PUBLIC NCR NOTE USERS NCR
                else if (!lsOriginCode.Equals("I"))
                {
                    // This branch covers every origin code other than "I". Template 76 takes the
                    // user id second, before the filter, unlike template 54.
                    laValues = new List<string>();
                    laValues.Add(lsCondition);
                    laValues.Add(moBaton.iUserId.ToString());
                    laValues.Add(string.IsNullOrEmpty(lsFilterString) ? "" : lsFilterString);

                    if (lsNotePadStatusValue.Length > 0)
                    {
                        laValues.Add(lsNotePadStatusValue);
                    }
                    else
                    {
                        laValues.Add(string.Empty);
                    }
                    
                    laValues.Add(lsTableName);
                    laValues.Add(lnNCRTypeId.ToString());
                    
                    lstSQLClass.Add(new SQLClass
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.DEFECT_MODULE, 76, laValues),
                        TableName = "NCR_LIST"
                    });
                }

                // One of the three branches always adds a query, so GetData runs here and replaces
                // the empty response.
                if (lstSQLClass.Count > 0)
                {
                    // Get NCR list results
                    lstNCR = loDBManager.GetData(lstSQLClass);
                }

                // Set message
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Success;
            }
            catch (Exception exc)
            {
                // Any exception, including the one thrown for a null request, becomes message 1
                // with its text and sets Failed; lstNCR is returned as it stood, normally the
                // empty response.
                laList = new List<string>();
                laList.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MODULE, 1, laList));
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failed;
            }
            finally
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndBizLogic);

                // Release allocated memories
                loDiag = null;
                loDBManager = null;
                laList = null;
                laValues = null;
                lstSQLClass = null;
                loUtility = null;
                loCCustomProperties = null;
            }

            return lstNCR;
        }
        #endregion
    }
}
