/*
 * Returns the JMS list for one order. It reads ORDER_ID from the request properties and checks
 * project read access. It then builds an extra SQL condition from the request's filter criteria,
 * the caller's permission origin and the order ID, and fills the JMS_LIST query with it. The
 * query's DataList is copied into the response, and the result is reported both as the return code
 * and as moBaton's message ProcessStatus.
 */
using System;
using System.Collections.Generic;
using System.Data;
using WrenchTools = Wrench_Utilities.CTools;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_DataContract.Utilities;

namespace  PelvaNix
{
    public partial class CJointMeasurementSheet
    {
        public CEnumerator.ReturnCode GetJMSList(DataRequest oDataRequest, ref DataResponse oDataResponse)
        {
            // Starts as FAILURE so every early return and the catch path report failure; only a
            // completed query sets SUCCESS.
            CEnumerator.ReturnCode moMethodReturnCode = CEnumerator.ReturnCode.FAILURE;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            WrenchTools oTools = new WrenchTools(ref moBaton);
            List<string> lstMsgParams = null;
            List<string> lstSQLParams = null;
            Dictionary<string, string> oSQL = null;
            DataSet oDataSet = null;
            string sFilterCondition = string.Empty;
            int iOrderId = -1;
            int iOrigin = -1;
            int iOriginId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.INITIATE);

                if (oDataRequest == null)
                {
                    // A missing request gets the same KEY_PARAM_MISSING message used for a missing
                    // order ID and a missing origin row.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.JMS, (int)CEnumerator.JMS.Messages.KEY_PARAM_MISSING, null), "", -1, -1, "", (int)CEnumerator.LogLevel.DEVELOPER, null, CEnumerator.MessageType.FAILED, null, CEnumerator.ReturnCode.FAILURE);
                    return moMethodReturnCode;
                }

                //Extract ORDER_ID.
                for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                {
                    // Property names match case-insensitively, and the loop does not stop at a
                    // match, so if ORDER_ID appears twice the last usable value wins.
                    if (oDataRequest.objectProperties[i].PROPERTY is string && ((string)oDataRequest.objectProperties[i].PROPERTY).ToUpper() == "ORDER_ID")
                    {
                        // Only boxed int or long values are taken; a string such as "42" leaves
                        // iOrderId at -1 and fails the check below. A long beyond int range makes
                        // Convert.ToInt32 throw, which lands in the catch.
                        if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long || oDataRequest.objectProperties[i].PROPERTY_VALUE is int)
                        {
                            iOrderId = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                    }
                }

                // Zero, negative and unset IDs all count as missing.
                if (iOrderId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.JMS, (int)CEnumerator.JMS.Messages.KEY_PARAM_MISSING, null), "", -1, -1, "", (int)CEnumerator.LogLevel.DEVELOPER, null, CEnumerator.MessageType.FAILED, null, CEnumerator.ReturnCode.FAILURE);
                    return moMethodReturnCode;
                }

                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Read access is checked on the order ID as a PROJECT object; a denial returns
                // FAILURE without this method adding a message.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.PROJECT, iOrderId, CEnumerator.Project.Security.READ, moBaton.msLoginName) != CEnumerator.SecurityAccess.GRANTED)
                {
                    return moMethodReturnCode;
                }

                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    sFilterCondition = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);

                    if (sFilterCondition.Length > 0)
                    {
                        // Wraps the criteria so they join the query's own conditions, e.g. "X = 1"
                        // becomes " AND ( X = 1 )"; an empty result adds nothing.
                        sFilterCondition = " AND " + "( " + sFilterCondition + " )";
                    }
                }

                //Collection Origin params
                lstSQLParams = new List<string>();
                // Looks up the current user's permission origin; with no row the request fails.
                lstSQLParams.Add(moBaton.iUserId.ToString());
                oDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PAD, (int)CEnumerator.PAD.SQLId.PERMISSION_LEVEL_ORIGIN, lstSQLParams));
                if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                {
                    // A value that does not parse leaves 0 in the out variable.
                    int.TryParse(oDataSet.Tables[0].Rows[0]["ORIGIN"].ToString(), out iOrigin);
                    int.TryParse(oDataSet.Tables[0].Rows[0]["ORIGIN_ID"].ToString(), out iOriginId);
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.JMS, (int)CEnumerator.JMS.Messages.KEY_PARAM_MISSING, null), "", -1, -1, "", (int)CEnumerator.LogLevel.DEVELOPER, null, CEnumerator.MessageType.FAILED, null, CEnumerator.ReturnCode.FAILURE);
                    return moMethodReturnCode;
                }

                // Users at COMPANY level are limited to their own ORIGIN_ID; other origins get no
                // such restriction.
                if (iOrigin == (int)CEnumerator.Project.Group.COMPANY)
                {
                    sFilterCondition = sFilterCondition + " AND CC.ORIGIN_ID = " + iOriginId;
                }

                // The order condition always comes last; with filter "X = 1", a company origin 7
                // and order 42 the condition reads " AND ( X = 1 ) AND CC.ORIGIN_ID = 7 AND
                // JH.ORDER_ID = 42".
                sFilterCondition = sFilterCondition + " AND JH.ORDER_ID = " + iOrderId;

                oSQL = new Dictionary<string, string>();
                lstSQLParams = new List<string>();
                // Parameter order matters to the JMS_LIST template: the condition first, then the
                // language-specific DESCRIPTION field.
                lstSQLParams.Add(sFilterCondition);
                lstSQLParams.Add(oTools.GetLanguageSpecificField("DESCRIPTION"));
                oSQL.Add("JMS_LIST", CSQLManager.GetSQL(CEnumerator.Modules.JMS, (int)CEnumerator.JMS.SQLId.JMS_LIST, lstSQLParams));
                oDataResponse.DataList = oDBManager.GetData(oSQL).DataList;
                moMethodReturnCode = CEnumerator.ReturnCode.SUCCESS;

            }
            catch (Exception exc)
            {
                lstMsgParams = new List<string>();
                lstMsgParams.Add(exc.Message);
                // Any exception becomes a GET_JMS_LIST_EXCEPTION message carrying the exception
                // text, and the return code stays FAILURE.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.JMS, (int)CEnumerator.JMS.Messages.GET_JMS_LIST_EXCEPTION, lstMsgParams), "", -1, -1, "", (int)CEnumerator.LogLevel.DEVELOPER, null, CEnumerator.MessageType.FAILED, null, CEnumerator.ReturnCode.FAILURE);
            }
            finally
            {
                // Runs on early returns too, so ProcessStatus always mirrors the returned code and
                // the diagnosis started at entry is always closed.
                moBaton.Messages.ProcessStatus = (int)moMethodReturnCode;
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TERMINATE);
                oDiagnostics = null;
                oDBManager = null;
                lstMsgParams = null;
                lstSQLParams = null;
                oSQL = null;
                oUtility = null;
            }

            return moMethodReturnCode;
        }
    }
}
