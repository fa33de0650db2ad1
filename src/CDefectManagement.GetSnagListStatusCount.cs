/*
 * Two methods that count snags by status for the calling user. Each reads an order id from the
 * request's property list, and the first also reads a SHOW_ONLY_MY_SNAG flag. Each then looks up
 * the user's ORIGIN_CODE in USER_MSTR, turns any filter criteria into an extra AND clause, and
 * picks one query template from CSQLManager based on the flag and origin code. The query runs
 * through CDBManager into a table named SNAG_STATUS. Both share moBaton for the user id, messages
 * and ProcessStatus, and report failures there instead of throwing them to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CDefectManagement
    {
        /// <summary>
        /// The order id is optional here: any value below 1 counts snags across all orders.
        /// SHOW_ONLY_MY_SNAG, when 1 or more, takes precedence over the origin-code choice.
        /// </summary>
        public DataResponse GetSnagListStatusCount(DataRequest oGetSnagDetails)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager objDBManager = null;
            List<string> arrQueryVals = null;
            List<string> prm_listStrings = null;
            List<Wrench_DataContract.Utilities.SQLClass> SQLClassList = null;
            DataResponse objDataResult = null;
            DataSet dsTemp = null;
            CUtility objUtility = null;
            String sOriginCode = string.Empty;
            long lOrderId = -1;
            String sFilterCondition = string.Empty;
            // Stays 0, meaning the flag is off, unless the request carries a long value for
            // SHOW_ONLY_MY_SNAG.
            long Only_Assign_Snag = 0;
            String sOrderId = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                // Created before any check so the early returns below hand back an empty response
                // rather than null.
                objDataResult = new DataResponse();
                objDBManager = new CDBManager(ref moBaton);
                objUtility = new CUtility(ref moBaton);

                // The throw lands in the catch block below, which records it in moBaton.Messages;
                // the method then returns the empty response.
                if (oGetSnagDetails == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_DEFECTMANAGEMENT,
                                                                  (int)CEnumerator.RS_USERMAINTENANCE.RS_INVALID_INPUT_PARAM, null, 1));
                }

                // Property names are compared after ToUpper, so "order_id" also matches. A value
                // is taken only if it is a boxed long, so an int or string value leaves the
                // default in place. If a name repeats, the last match wins.
                for (int index = 0; index < oGetSnagDetails.objectProperties.Count; index++)
                {
                    if ((oGetSnagDetails.objectProperties[index].PROPERTY is string) && (oGetSnagDetails.objectProperties[index].PROPERTY.ToUpper() == "ORDER_ID"))
                    {
                        if (oGetSnagDetails.objectProperties[index].PROPERTY_VALUE is long)
                        {
                            lOrderId = (long)oGetSnagDetails.objectProperties[index].PROPERTY_VALUE;
                        }
                    }
                    else if ((oGetSnagDetails.objectProperties[index].PROPERTY is string) && (oGetSnagDetails.objectProperties[index].PROPERTY.ToUpper() == "SHOW_ONLY_MY_SNAG"))
                    {
                        if (oGetSnagDetails.objectProperties[index].PROPERTY_VALUE is long)
                        {
                            Only_Assign_Snag = (long)oGetSnagDetails.objectProperties[index].PROPERTY_VALUE;
                        }
                    }
                }

                //Get ORIGIN Code
                dsTemp = new DataSet();
                // Builds a single equality parameter on USER_ID, passing the numeric user id as a
                // string.
                CSQLManager.MakeParm(ref dsTemp, "USER_ID", CEnumerator.DBManager.DataTypes.DB_STRING, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.DB_EQUAL);
                // A -1 result from the lookup is treated as failure: FAILED is set and the empty
                // response is returned. The finally block still runs.
                if ((int)objDBManager.GetFieldValue("USER_MSTR", "ORIGIN_CODE", ref sOriginCode, dsTemp) == -1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_DEFECTMANAGEMENT,
                                                                (int)CEnumerator.RS_USERMAINTENANCE.RS_INVALID_INPUT_PARAM, null, 1));
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.FAILED;
                    return objDataResult;
                }

                // Example: if MakeFilterCondition yields "STATUS = 'OPEN'", the condition becomes
                // " AND ( STATUS = 'OPEN' )", ready to be appended after the template's own WHERE
                // terms.
                if (oGetSnagDetails.filterCriteria != null && oGetSnagDetails.filterCriteria.Count > 0)
                {
                    sFilterCondition = objUtility.MakeFilterCondition(oGetSnagDetails.filterCriteria);    
                    if (sFilterCondition.Length > 0)
                    {
                        sFilterCondition = " AND " + "( " + sFilterCondition + " )";
                    }
                }

                // The value carries its own operator. Order 42 gives "=42", while -1 or 0 gives ">
                // 0". The chosen template must therefore place this text straight after an
                // order-id column.
                sOrderId = lOrderId < 1 ? "> 0" : "=" + lOrderId;
                SQLClassList = new List<Wrench_DataContract.Utilities.SQLClass>();

                // Four values go in, in this order: order condition, user id, filter clause, flag.
                // Their positions must match what the INT_GET_SNAGLIST_STATUS_ONLYASSIGNEDSNAG
                // template expects.
                if (Only_Assign_Snag >= 1)
                {
                    prm_listStrings = new List<string>();
                    prm_listStrings.Add(sOrderId);
                    prm_listStrings.Add(moBaton.iUserId.ToString());
                    prm_listStrings.Add(string.IsNullOrEmpty(sFilterCondition) ? "" : sFilterCondition);
                    prm_listStrings.Add(Only_Assign_Snag.ToString());

                    SQLClassList.Add(new Wrench_DataContract.Utilities.SQLClass()
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_DEFECTMANAGEMENT, (long)CEnumerator.GET_SNAGLIST_STATUS_COUNT_Q.INT_GET_SNAGLIST_STATUS_ONLYASSIGNEDSNAG, prm_listStrings),
                        TableName = "SNAG_STATUS"
                    });
                }
                else if (sOriginCode.Equals("I"))
                {
                    // Origin code "I" passes no user id, only the order condition and the filter
                    // clause, so its template is not narrowed by user.
                    prm_listStrings = new List<string>();
                    prm_listStrings.Add(sOrderId);
                    prm_listStrings.Add(string.IsNullOrEmpty(sFilterCondition) ? "" : sFilterCondition);

                    SQLClassList.Add(new Wrench_DataContract.Utilities.SQLClass()
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_DEFECTMANAGEMENT, (long)CEnumerator.GET_SNAGLIST_STATUS_COUNT_Q.INT_GET_SNAGLIST_STATUS_CONTRACTOR, prm_listStrings),
                        TableName = "SNAG_STATUS"
                    });
                }
                else if (!sOriginCode.Equals("I"))
                {
                    prm_listStrings = new List<string>();
                    prm_listStrings.Add(sOrderId);
                    prm_listStrings.Add(moBaton.iUserId.ToString());
                    prm_listStrings.Add(string.IsNullOrEmpty(sFilterCondition) ? "" : sFilterCondition);

                    SQLClassList.Add(new Wrench_DataContract.Utilities.SQLClass()
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_DEFECTMANAGEMENT, (long)CEnumerator.GET_SNAGLIST_STATUS_COUNT_Q.INT_GET_SNAGLIST_STATUS_INTERNAL, prm_listStrings),
                        TableName = "SNAG_STATUS"
                    });
                }
                // The three branches cover every case, so exactly one query is always in the list
                // when this line is reached.
                if (SQLClassList.Count > 0)
                {
                    // On success, the data from GetData replaces the empty response created at the
                    // start.
                    objDataResult = objDBManager.GetData(SQLClassList, false);
                }
                // SUCCESS is set only when everything above ran without an exception.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception excep)
            {
                // The exception text becomes the single parameter of the RS_EXCEPTION message.
                // ProcessStatus is left as it stood, and whatever objDataResult held is returned.
                arrQueryVals = new List<string>();
                arrQueryVals.Add(excep.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_DEFECTMANAGEMENT,
                                                                 (int)CEnumerator.RS_USERMAINTENANCE.RS_EXCEPTION, arrQueryVals, 1));
            }
            finally
            {
                // Runs on every path, including the early returns, so the diagnostic exit is
                // always paired with the entry logged at the start.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                objDBManager = null;
                arrQueryVals = null;
                prm_listStrings = null;
                SQLClassList = null;
                dsTemp = null;
                objUtility = null;
            }
            return objDataResult;
        }

        /// <summary>
        /// Unlike GetSnagListStatusCount, this method requires a positive order id and has no
        /// only-my-snags option. It chooses between two templates by origin code alone.
        /// </summary>
        public DataResponse GetOriginWiseSnagStatusCount(DataRequest oGetSnagDetails)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager objDBManager = null;
            List<string> arrQueryVals = null;
            List<string> prm_listStrings = null;
            List<Wrench_DataContract.Utilities.SQLClass> SQLClassList = null;
            CUtility objUtility = null;
            DataSet dsTemp = null;
            DataResponse objDataResult = null;
            String sOriginCode = string.Empty;
            long lOrderId = -1;
            String sFilterCondition = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                objDataResult = new DataResponse();
               
                objDBManager = new CDBManager(ref moBaton);
                objUtility = new CUtility(ref moBaton);

                if (oGetSnagDetails == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_DEFECTMANAGEMENT,
                                                                  (int)CEnumerator.RS_USERMAINTENANCE.RS_INVALID_INPUT_PARAM, null, 1));
                }

                // Only ORDER_ID is read here; any SHOW_ONLY_MY_SNAG entry is ignored.
                for (int index = 0; index < oGetSnagDetails.objectProperties.Count; index++)
                {
                    if ((oGetSnagDetails.objectProperties[index].PROPERTY is string) && (oGetSnagDetails.objectProperties[index].PROPERTY.ToUpper() == "ORDER_ID"))
                    {
                        if (oGetSnagDetails.objectProperties[index].PROPERTY_VALUE is long)
                        {
                            lOrderId = (long)oGetSnagDetails.objectProperties[index].PROPERTY_VALUE;
                        }
                    }
                }

                // A missing or non-positive order id fails here, before any database access. In
                // that case FAILED is set and the empty response is returned.
                if (lOrderId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_DEFECTMANAGEMENT,
                                                            (int)CEnumerator.RS_USERMAINTENANCE.RS_INVALID_INPUT_PARAM, null, 1));
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.FAILED;
                    return objDataResult;
                }

                //Get ORIGIN Code
                dsTemp = new DataSet();
                CSQLManager.MakeParm(ref dsTemp, "USER_ID", CEnumerator.DBManager.DataTypes.DB_STRING, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.DB_EQUAL);
                // This uses the same -1 failure test on the USER_MSTR lookup as the first method,
                // with the same FAILED status and early return.
                if ((int)objDBManager.GetFieldValue("USER_MSTR", "ORIGIN_CODE", ref sOriginCode, dsTemp) == -1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_DEFECTMANAGEMENT,
                                                                (int)CEnumerator.RS_USERMAINTENANCE.RS_INVALID_INPUT_PARAM, null, 1));
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.FAILED;
                    return objDataResult;
                }

                // This builds the filter clause the same way as the first method, wrapped as " AND
                // ( ... )" only when the built condition is non-empty.
                if (oGetSnagDetails.filterCriteria != null && oGetSnagDetails.filterCriteria.Count > 0)
                {
                    sFilterCondition = objUtility.MakeFilterCondition(oGetSnagDetails.filterCriteria);
                    if (sFilterCondition.Length > 0)
                    {
                        sFilterCondition = " AND " + "( " + sFilterCondition + " )";
                    }
                }
                SQLClassList = new List<Wrench_DataContract.Utilities.SQLClass>();

                // For origin "I", the template receives only the order id and the filter clause,
                // with no user id.
                if (sOriginCode.Equals("I")) //  INTERNAL
                {
                    prm_listStrings = new List<string>();
                    // Unlike the first method, the order id goes in as a plain number, for example
                    // 42 becomes "42". The template must therefore supply its own comparison
                    // operator.
                    prm_listStrings.Add(lOrderId.ToString());
                    prm_listStrings.Add(string.IsNullOrEmpty(sFilterCondition) ? "" : sFilterCondition);

                    SQLClassList.Add(new Wrench_DataContract.Utilities.SQLClass()
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_DEFECTMANAGEMENT, (long)CEnumerator.GET_ORIGIN_WISE_SNAGSTATUS_COUNT_Q.INT_GET_SNAG_LIST_STATUS_ORIGIN_CODE, prm_listStrings),
                        TableName = "SNAG_STATUS"
                    });
                }
                else if (!sOriginCode.Equals("I"))
                {
                    prm_listStrings = new List<string>();
                    prm_listStrings.Add(lOrderId.ToString());
                    prm_listStrings.Add(moBaton.iUserId.ToString());
                    prm_listStrings.Add(string.IsNullOrEmpty(sFilterCondition) ? "" : sFilterCondition);

                    SQLClassList.Add(new Wrench_DataContract.Utilities.SQLClass()
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_DEFECTMANAGEMENT, (long)CEnumerator.GET_ORIGIN_WISE_SNAGSTATUS_COUNT_Q.INT_GET_SNAG_LIST_STATUS_COUNT_CONTRACTOR, prm_listStrings),
                        TableName = "SNAG_STATUS"
                    });
                }
                // One of the two branches always adds a query, so this guard always passes here.
                if (SQLClassList.Count > 0)
                {

                    objDataResult = objDBManager.GetData(SQLClassList, false);
                }
                // SUCCESS is reached only after the query ran without an exception.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.SUCCESS;

            }
            catch (Exception excep)
            {
                // The exception text is wrapped in an RS_EXCEPTION message. The response returned
                // is whatever objDataResult held when the exception occurred.
                arrQueryVals = new List<string>();
                arrQueryVals.Add(excep.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_DEFECTMANAGEMENT,
                                                                 (int)CEnumerator.RS_USERMAINTENANCE.RS_EXCEPTION, arrQueryVals, 1));
            }
            finally
            {
                // The diagnostic exit is logged on every path, including both early returns above.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                objDBManager = null;
                arrQueryVals = null;
                prm_listStrings = null;
                SQLClassList = null;
                objUtility = null;
                dsTemp = null;
            }
            return objDataResult;
        }
    }
}
