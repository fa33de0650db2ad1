/*
 * Builds and runs one snag list query, choosing its form by who is asking. ORDER_ID and
 * SHOW_ONLY_MY_SNAG are read from the request properties. The caller's ORIGIN_CODE is looked up in
 * USER_MSTR using the session user id. An optional filter clause and the CHAR_LIST for the order
 * version table are built next. Exactly one query is then chosen: the normal-user query when
 * SHOW_ONLY_MY_SNAG is at least 1, otherwise the internal query for origin "I", otherwise the
 * external query. The chosen query runs under the table name SNAG_LIST. Failures are recorded in
 * moBaton.Messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_Utilities;
using Wrench_Shared;
using System.Runtime.ExceptionServices;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_SQLBank;
using System.Linq.Expressions;

namespace PelvaNix
{
    public partial class CDefectManagement
    {
        #region Get Snag Details
        public DataResponse GetSnagList(DataRequest oGetSnagDetails)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> oData = null;
            List<string> oParameterArray = null, token = null;
            List<SQLClass> oQuery = null;
            string sContext = string.Empty;
            DataResponse oRetData = null;
            DataSet oDsData = null;
            CUtility oUtility = null;
            string sSQL = string.Empty;
            string sOriginCode = string.Empty;
            // Left at -1 when no ORDER_ID is given, which later turns into a condition matching
            // every order.
            long iOrder = -1;
            string sFilterCondition = string.Empty;
            // Filled from SHOW_ONLY_MY_SNAG; only a value of 1 or more selects the normal-user
            // query.
            long iUserId = 0;
            string sCharList = string.Empty;
            // Read only in the normal-user branch; only the value 1 adds the project security
            // condition.
            int iProjSecurityStatus = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis();
                oRetData = new DataResponse();
                oDBManager = new CDBManager(ref moBaton);
                oUtility = new CUtility(ref moBaton);
                // A null request throws, and the catch records the message without setting
                // ProcessStatus. The caller gets the empty DataResponse created above.
                if (oGetSnagDetails == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 2));
                }
                // Property names are matched case-insensitively through ToUpper. Values that are
                // not long are ignored, and for a repeated name the last long value wins.
                for (int iCount = 0; iCount < oGetSnagDetails.objectProperties.Count; iCount++)
                {
                    if (oGetSnagDetails.objectProperties[iCount].PROPERTY is string &&
                        (oGetSnagDetails.objectProperties[iCount].PROPERTY as string).ToUpper().Equals("ORDER_ID"))
                    {
                        if (oGetSnagDetails.objectProperties[iCount].PROPERTY_VALUE is long)
                        {
                            iOrder = (long)(oGetSnagDetails.objectProperties[iCount].PROPERTY_VALUE);
                        }
                    }
                    else if (oGetSnagDetails.objectProperties[iCount].PROPERTY is string &&
                             (oGetSnagDetails.objectProperties[iCount].PROPERTY as string).ToUpper().Equals("SHOW_ONLY_MY_SNAG"))
                    {
                        if (oGetSnagDetails.objectProperties[iCount].PROPERTY_VALUE is long)
                        {
                            iUserId = (long)(oGetSnagDetails.objectProperties[iCount].PROPERTY_VALUE);
                        }
                    }
                }
                oDsData = new DataSet();
                // The origin lookup is keyed on the session user (moBaton.iUserId), not on any
                // request value. A failed lookup returns -1, which records message 2, sets status
                // -1 and returns the empty response.
                CSQLManager.MakeParm(ref oDsData, "USER_ID", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if ((int)oDBManager.GetFieldValue("USER_MSTR", "ORIGIN_CODE", ref sOriginCode, oDsData) == -1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Plain, null, CEnumerator.ReturnCode.ERROR);
                    moBaton.Messages.ProcessStatus = -1;
                    return oRetData;
                }
                if (oGetSnagDetails.filterCriteria != null && oGetSnagDetails.filterCriteria.Count > 0)
                {
                    sFilterCondition = oUtility.MakeFilterCondition(oGetSnagDetails.filterCriteria);
                    if (sFilterCondition.Length > 0)
                    {
                        // For example, "A = 1" becomes " AND ( A = 1 )", so it can be appended as
                        // positional filter text.
                        sFilterCondition = " AND " + "( " + sFilterCondition + " )";
                    }
                }
                if (oGetSnagDetails.filterProperties != null && oGetSnagDetails.filterProperties.Count > 0)
                {
                    string oDummy = string.Join(",", oGetSnagDetails.filterProperties);
                }
                oParameterArray = new List<string>();
                // The table enum member is passed to the CHAR_LIST query as a number through
                // GetHashCode.
                oParameterArray.Add(CEnumerator.DBManager.Tables.ORDER_VRSN_MSTR.GetHashCode().ToString());
                sContext = CSQLManager.GetSQL(CEnumerator.Modules.Common, CEnumerator.SQL.COMMON_GET_CHAR_LIST, oParameterArray);
                oDsData = new DataSet();
                    oDsData = oDBManager.GetData(sContext);
                // CHAR_LIST is used only when the first row has a non-empty value, and a leading
                // comma is added; for example "A,B" becomes ",A,B". With no rows or an empty
                // value, sCharList stays empty.
                if (oDsData != null && oDsData.Tables.Count > 0 && oDsData.Tables[0].Rows.Count > 0 && oDsData.Tables[0].Rows[0]["CHAR_LIST"].ToString().Length >0)
                {
                    sCharList = oDsData.Tables[0].Rows[0]["CHAR_LIST"].ToString();
                    if (sCharList.Length > 0)
                    {
                        sCharList = "," + sCharList;
                    }
                }
                // This order condition fragment is the first parameter of every branch. For
                // example, iOrder 42 gives "=42", while -1 or 0 gives "> 0".
                sSQL = (iOrder < 1 ? "> 0" : "=" + iOrder);
                oQuery = new List<SQLClass>();
                // This branch is checked before the origin code, so SHOW_ONLY_MY_SNAG takes
                // priority for internal and external users alike.
                if (iUserId >= 1)
                {
                    oDsData = new DataSet();
                    CSQLManager.MakeParm(ref oDsData, "USER_ID", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // The project security flag is read for the session user. A failed read ends
                    // the method the same way as a failed origin lookup.
                    if ((int)oDBManager.GetFieldValue("USER_MSTR", "ENABLE_PROJ_SECURITY", ref iProjSecurityStatus, oDsData) == -1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Plain, null, CEnumerator.ReturnCode.ERROR);
                        moBaton.Messages.ProcessStatus = -1;
                        return oRetData;
                    }
                    // The parameters are positional and must stay in this order: order condition,
                    // filter, session user id, char list, requested user id, security condition.
                    // Empty strings keep the places of absent values.
                    oParameterArray = new List<string>();
                    oParameterArray.Add(sSQL);
                    oParameterArray.Add((String.IsNullOrEmpty(sFilterCondition) ? "" : sFilterCondition));
                    oParameterArray.Add(moBaton.iUserId.ToString());
                    if (sCharList.Length > 0)
                    {
                        oParameterArray.Add(sCharList);
                    }
                    else
                    {
                        oParameterArray.Add(string.Empty);
                    }
                    oParameterArray.Add(iUserId.ToString());
                    if (iProjSecurityStatus == 1)
                    {
                        token = new List<string>();
                        token.Add(moBaton.msLoginName);
                        // The security condition is built from the login name and inserted as
                        // ready SQL text.
                        oParameterArray.Add(CSQLManager.GetSQL(CEnumerator.Modules.DefectManagement, CEnumerator.SQL.GET_PROJ_SECURITY_CONDITION_BASED_ON_USER, token));
                    }
                    else
                    {
                        oParameterArray.Add(string.Empty);
                    }
                    oQuery.Add(new SQLClass()
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.DefectManagement, CEnumerator.SQL.GET_SNAG_LIST_FOR_NORMAL_USER, oParameterArray),
                        TableName = "SNAG_LIST"
                    });
                }
                else if (sOriginCode.Equals("I"))
                {
                    // The internal query takes no user id: order condition, filter, char list.
                    oParameterArray = new List<string>();
                    oParameterArray.Add(sSQL);
                    oParameterArray.Add((String.IsNullOrEmpty(sFilterCondition) ? "" : sFilterCondition));
                    if (sCharList.Length > 0)
                    {
                        oParameterArray.Add(sCharList);
                    }
                    else
                    {
                        oParameterArray.Add(string.Empty);
                    }
                    oQuery.Add(new SQLClass()
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.DefectManagement, CEnumerator.SQL.GET_SNAG_LIST_FOR_INTERNAL_USER, oParameterArray),
                        TableName = "SNAG_LIST"
                    });
                }
                else if (!sOriginCode.Equals("I"))
                {
                    // The external query puts the session user id second, before the filter,
                    // unlike the normal-user order.
                    oParameterArray = new List<string>();
                    oParameterArray.Add(sSQL);
                    oParameterArray.Add(moBaton.iUserId.ToString());
                    oParameterArray.Add((String.IsNullOrEmpty(sFilterCondition) ? "" : sFilterCondition));
                    if (sCharList.Length > 0)
                    {
                        oParameterArray.Add(sCharList);
                    }
                    else
                    {
                        oParameterArray.Add(string.Empty);
                    }
                    oQuery.Add(new SQLClass()
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.DefectManagement, CEnumerator.SQL.GET_SNAG_LIST_FOR_EXTERNAL_USER, oParameterArray),
                        TableName = "SNAG_LIST"
                    });
                }
                if (oQuery.Count > 0)
                {
                    // The query result replaces the empty response created at the start.
                    oRetData = oDBManager.GetData(oQuery);
                }
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception oEx)
            {

                // Message 1 carries the exception text. ProcessStatus is not set here, so it keeps
                // whatever value it had when the exception occurred.
                oData = new List<string>();
                oData.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 1, oData), "", -1, -1, "", 1, null, CEnumerator.MessageType.Plain, null, CEnumerator.ReturnCode.ERROR);
            }
            finally
            {
                // End is logged on every path, including the early returns after failed lookups.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBManager = null;
                oData = null;
                oParameterArray = null;
                oQuery = null;
                oUtility = null;
                oDsData = null;
            }
            return oRetData;
        }

        #endregion
    }
}
