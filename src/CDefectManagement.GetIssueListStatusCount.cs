/*
 * Counts the current user's issues per status and returns the counts as one table named
 * ISSUE_STATUS. It reads an optional order id and a show-only-my-issues value from the request's
 * object properties. It then looks up the user's ORIGIN_CODE in USER_MSTR and builds an optional
 * extra filter clause. From these it picks one of three SQL commands, runs it, and records the
 * outcome in moBaton.Messages.ProcessStatus.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_DataContract.Utilities;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;


namespace PelvaNix
{
    public partial class CDefectManagement
    {
        public DataResponse GetIssueListStatusCount(DataRequest oGetIssueDetails)
        {
            // The BusinessLogicBegin call here pairs with BusinessLogicEnd in the finally block,
            // so the end trace is written on every exit path.
            CDiagnostics objDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager objDBManager = null;
            List<string> lstSource = null;
            List<string> oSQLParameters = null;
            List<SQLClass> lstSQLClass = null;
            DataResponse DsSelect1 = null;
            DataSet dsParameters = null;
            string sWhere = string.Empty;

            // Stays -1 unless an ORDER_ID property arrives with a long value; any value below 1
            // later means "no order restriction".
            long _search_param = -1;
            string origincode = string.Empty;
            long _origin_code = 0;

            CUtility objUtility = new CUtility(ref moBaton);

            try
            {


                objDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BusinessLogicBegin);
                DsSelect1 = new DataResponse();
                objDBManager = new CDBManager(ref moBaton);
                if (oGetIssueDetails == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MANAGEMENT,
                        (int)CEnumerator.Messages.INVALID_DATA_REQUEST));
                }

                // Property names are compared after ToUpper, so "order_id" also matches; a later
                // property with the same name overwrites the earlier value, and values of other
                // types are ignored.
                foreach (var objProperties in oGetIssueDetails.objectProperties)
                {
                    if (objProperties.PROPERTY is string && objProperties.PROPERTY.ToUpper().Equals("ORDER_ID"))
                    {
                        if (objProperties.PROPERTY_VALUE is long)
                        {
                            _search_param = objProperties.PROPERTY_VALUE;
                        }
                    }
                    else if (objProperties.PROPERTY is string && objProperties.PROPERTY.ToUpper().Equals("SHOW_ONLY_MY_ISSUE") && objProperties.PROPERTY_VALUE is long)
                    {
                        _origin_code = objProperties.PROPERTY_VALUE;
                    }
                }




                dsParameters = new DataSet();
                CSQLManager.MakeParm(ref dsParameters, "USER_ID", CEnumerator.DBManager.DataTypes.BigInt,
                    moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                // If the origin code cannot be read, the method stops with Infrastructure_Fatal
                // and returns the empty response created above; the finally block still runs.
                if (objDBManager.GetFieldValue("USER_MSTR", "ORIGIN_CODE", ref origincode, dsParameters) ==
                               CEnumerator.DBManager.DBReturnValues.Failed)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MANAGEMENT,
                       (int)CEnumerator.Messages.INVALID_DATA_REQUEST), "", -1, -1, "", 1, null,
                       CEnumerator.MessageType.Failed, null, CEnumerator.ReturnCode.Infrastructure_Fatal, null);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Infrastructure_Fatal;
                    return DsSelect1;
                }


                if (oGetIssueDetails.filterCriteria != null && oGetIssueDetails.filterCriteria.Count > 0)
                {
                    // The clause is wrapped as " AND ( ... )" so it can be appended to a query
                    // that already has a WHERE; for example "X = 1" becomes " AND ( X = 1 )".
                    sWhere = objUtility.MakeFilterCondition(oGetIssueDetails.filterCriteria);

                    if (sWhere.Length > 0)
                        sWhere = " AND " + "( " + sWhere + " )";
                }


                // Text spliced into the SQL template: ORDER_ID 42 gives "=42", while -1 or 0 gives
                // "> 0", which matches every positive order id.
                string _parameter = _search_param < 1 ? "> 0" : "=" + _search_param;
                lstSQLClass = new List<SQLClass>();
                // For All Origins

                if (_origin_code >= 1)
                {
                    oSQLParameters = new List<string>();
                    oSQLParameters.Add(_parameter);
                    oSQLParameters.Add(moBaton.iUserId.ToString());
                    oSQLParameters.Add(string.IsNullOrEmpty(sWhere) ? "" : sWhere);
                    oSQLParameters.Add(_origin_code.ToString());
                    lstSQLClass.Add(new SQLClass
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.DEFECT_MANAGEMENT, (int)CEnumerator.SQLCommands.ALL_ORIGIN_BUG_STATUS_COUNT, oSQLParameters),
                        TableName = "ISSUE_STATUS"
                    });

                }
                else if (origincode.Equals("I"))
                {

                    oSQLParameters = new List<string>();
                    oSQLParameters.Add(_parameter);
                    oSQLParameters.Add(string.IsNullOrEmpty(sWhere) ? "" : sWhere);
                    lstSQLClass.Add(new SQLClass
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.DEFECT_MANAGEMENT,
                  (int)CEnumerator.SQLCommands.MY_ORIGIN_ADMIN_BUG_STATUS_COUNT, oSQLParameters),
                        TableName = "ISSUE_STATUS"
                    });

                }
                else if (!origincode.Equals("I"))
                {

                    oSQLParameters = new List<string>();
                    oSQLParameters.Add(_parameter);
                    oSQLParameters.Add(moBaton.iUserId.ToString());
                    oSQLParameters.Add(string.IsNullOrEmpty(sWhere) ? "" : sWhere);
                    lstSQLClass.Add(new SQLClass
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.DEFECT_MANAGEMENT,
                          (int)CEnumerator.SQLCommands.MUL_ORIGIN_BUG_STATUS_COUNT, oSQLParameters),
                        TableName = "ISSUE_STATUS"
                    });
                }


                if (lstSQLClass.Count > 0)
                {
                    DsSelect1 = objDBManager.GetData(lstSQLClass, false);
                }

                // Success is set only after the query step completes without throwing.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // The exception message is inserted into the DATA_PROCESS_FAILURE text, and
                // whatever DsSelect1 holds at that moment is returned.
                lstSource = new List<string>();
                lstSource.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MANAGEMENT,
                    (int)CEnumerator.Messages.DATA_PROCESS_FAILURE, lstSource), "", -1, -1, "", 1, null,
                    CEnumerator.MessageType.Failed, null, CEnumerator.ReturnCode.BizLogic_Fatal, null);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.BizLogic_Fatal;
            }
            finally
            {
                objDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BusinessLogicEnd);
                objDiagnostics = null;
                objDBManager = null;
                lstSource = null;
                oSQLParameters = null;
                lstSQLClass = null;
                dsParameters = null;
            }
            return DsSelect1;
        }
    }
}
