/*
 * Loads the stored rows of one master record set into a DataSet, choosing the query by an exact
 * match of sMasterName against six fixed names. Each branch builds a parameter list and gets its
 * query text from CSQLManager. It runs that query through a new CDBManager that shares the moBaton
 * context, then renames the first result table. Failures do not throw: they add a message to
 * moBaton.Messages, and an empty result returns null while an exception returns whatever DataSet
 * the method held at that point. Diagnostics start and end marks surround every call, including
 * the early returns.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary>
        /// Only the MASTER branch reads sMasterTableName and sCondition, and only the other five
        /// read iObjectID. A name that matches none of the six branches returns the empty DataSet
        /// created below, not null, and adds no message.
        /// </summary>
        private DataSet GetMasterOldData(string sMasterName, int iObjectID, string sMasterTableName = "", string sCondition = "")
        {

            // The StartMethod mark made here is paired with the EndMethod mark in the finally
            // block, and both use the shared moBaton context.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> oExceptions = null;
            List<string> lstParameter = new List<string>();
            List<SQL> oSQLList = new List<SQL>();
            List<string> oQueries = new List<string>();
            // Starts as an empty DataSet, so an unmatched name or an exception before any query
            // still returns a non-null value.
            DataSet oDS = new DataSet();
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartMethod);
                // These are separate if blocks rather than else-if, but the compared names are all
                // different, so at most one branch runs per call.
                if (sMasterName == "MASTER")
                {
                    oSQLList = new List<SQL>();
                    lstParameter = new List<string>();
                    oDS = new DataSet();
                    // Passing null for either string makes ToString throw, and the catch then
                    // records a general error and returns the empty DataSet. Both values are
                    // handed to GetSQL to fill into the query text, unlike the branches that send
                    // SQL objects with a separate Parameter list.
                    lstParameter.Add(sMasterTableName.ToString());
                    lstParameter.Add(sCondition.ToString());
                    CDBManager oDBManager = new CDBManager(ref moBaton);
                    oQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.MasterBizLogic, CEnumerator.BizLogicSQLs.GetMasterDataMST, lstParameter));
                    oDS = oDBManager.GetData(oQueries, false);

                    // A null DataSet, no tables or no rows all count as not found: a message is
                    // queued and null is returned, and the finally block still runs.
                    if (oDS == null || oDS.Tables.Count == 0 || oDS.Tables[0].Rows.Count == 0)
                    {

                        moBaton.Messages.Add(CMsgManager.GetMessage<CEnumerator.SQLErrorMessageID>(CEnumerator.Modules.MasterBizLogic
                           , CEnumerator.SQLErrorMessageID.NoRowReturned));
                              return null;
                    }

                    
                    // The first table takes the requested table name rather than sMasterName, so
                    // callers must look it up under that name.
                    oDS.Tables[0].TableName = sMasterTableName;
                }
                if (sMasterName == "USER_MSTR")
                {
                    oSQLList = new List<SQL>();
                    lstParameter = new List<string>();
                    oDS = new DataSet();
                    // The ID is turned into text and bound through the SQL object's Parameter list
                    // instead of being merged into the query string by GetSQL.
                    lstParameter.Add(iObjectID.ToString());

                    CDBManager oDBManager = new CDBManager(ref moBaton);
                    oSQLList.Add(new SQL
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.MasterBizLogic, CEnumerator.BizLogicSQLs.GetUserMasterDataMST),
                        Parameter = lstParameter
                    });
                    oDS = oDBManager.GetData(oSQLList, false);

                    if (oDS == null || oDS.Tables.Count == 0 || oDS.Tables[0].Rows.Count == 0)
                    {

                        moBaton.Messages.Add(CMsgManager.GetMessage<CEnumerator.SQLErrorMessageID>(CEnumerator.Modules.MasterBizLogic
                           , CEnumerator.SQLErrorMessageID.NoUserMasterRowReturned));
                        return null;
                    }


                    oDS.Tables[0].TableName = sMasterName;
                }
                if (sMasterName == "USER_GROUP_MSTR")
                {
                    oQueries = new List<string>();
                    lstParameter = new List<string>();
                    oDS = new DataSet();
                    lstParameter = new List<string>();
                    // The three values reach the GetSQL template in this order: a comparison sign,
                    // the ID, then an empty string.
                    lstParameter.Add("=");
                    lstParameter.Add(iObjectID.ToString());
                    lstParameter.Add("");

                    CDBManager oDBManager = new CDBManager(ref moBaton);
                    oQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.MasterBizLogic, CEnumerator.BizLogicSQLs.GetUserGroupMasterDataMST, lstParameter));
                    oDS = oDBManager.GetData(oQueries, false);

                    // Unlike the other branches, this check does not look at rows. A query that
                    // returns an empty table therefore yields that table, named USER_GROUP_MSTR,
                    // rather than null.
                    if (oDS == null || oDS.Tables.Count == 0)
                    {

                        moBaton.Messages.Add(CMsgManager.GetMessage<CEnumerator.SQLErrorMessageID>(CEnumerator.Modules.MasterBizLogic
                           , CEnumerator.SQLErrorMessageID.NoUserGroupMasterRowReturned));
                        return null;
                    }


                    oDS.Tables[0].TableName = sMasterName;
                }
                if (sMasterName == "ACTIVITY_MASTER")
                {
                    oSQLList = new List<SQL>();
                    lstParameter = new List<string>();
                    oDS = new DataSet();
                    lstParameter.Add(iObjectID.ToString());
                    CDBManager oDBManager = new CDBManager(ref moBaton);
                    oSQLList.Add(new SQL
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.MasterBizLogic, CEnumerator.BizLogicSQLs.GetActivityMasterDataMST),
                        Parameter = lstParameter
                    });
                    oDS = oDBManager.GetData(oSQLList, false);

                    if (oDS == null || oDS.Tables.Count == 0 || oDS.Tables[0].Rows.Count == 0)
                    {

                        moBaton.Messages.Add(CMsgManager.GetMessage<CEnumerator.SQLErrorMessageID>(CEnumerator.Modules.MasterBizLogic
                           , CEnumerator.SQLErrorMessageID.NoActivityMasterRowReturned));
                        return null;
                    }


                    // This is the only branch that names the table with a fixed string instead of
                    // the requested name.
                    oDS.Tables[0].TableName = "TSHT_ACTIVITY_MASTER";
                }
                if (sMasterName == "NGEN_BLOCK_MASTER")
                {
                    oSQLList = new List<SQL>();
                    lstParameter = new List<string>();
                    oDS = new DataSet();
                    lstParameter.Add(iObjectID.ToString());
                    CDBManager oDBManager = new CDBManager(ref moBaton);
                    oSQLList.Add(new SQL
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.MasterBizLogic, CEnumerator.BizLogicSQLs.GetNGenBlockMasterDataMST),
                        Parameter = lstParameter
                    });
                    oDS = oDBManager.GetData(oSQLList, false);

                    if (oDS == null || oDS.Tables.Count == 0 || oDS.Tables[0].Rows.Count == 0)
                    {

                        moBaton.Messages.Add(CMsgManager.GetMessage<CEnumerator.SQLErrorMessageID>(CEnumerator.Modules.MasterBizLogic
                           , CEnumerator.SQLErrorMessageID.NoNGenBlockMasterRowReturned));
                        return null;
                    }


                    oDS.Tables[0].TableName = sMasterName;
                }
                if (sMasterName == "ORIGIN")
                {
                    oSQLList = new List<SQL>();
                    lstParameter = new List<string>();
                    oDS = new DataSet();
                    lstParameter.Add(iObjectID.ToString());
                    CDBManager oDBManager = new CDBManager(ref moBaton);
                    oSQLList.Add(new SQL
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.MasterBizLogic, CEnumerator.BizLogicSQLs.GetORIGINMasterDataMST),
                        Parameter = lstParameter
                    });
                    oDS = oDBManager.GetData(oSQLList, false);

                    if (oDS == null || oDS.Tables.Count == 0 || oDS.Tables[0].Rows.Count == 0)
                    {

                        moBaton.Messages.Add(CMsgManager.GetMessage<CEnumerator.SQLErrorMessageID>(CEnumerator.Modules.MasterBizLogic
                           , CEnumerator.SQLErrorMessageID.NoOriginMasterRowReturned));
                        return null;
                    }


                    oDS.Tables[0].TableName = sMasterName;
                }
            }
            catch (Exception ex)
            {
                // The exception message is wrapped in a list to serve as the argument of the
                // general error message. oDS is not reset, so the caller gets whatever it held
                // when the exception was thrown.
                oExceptions = new List<string>();
                oExceptions.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage<CEnumerator.GenericErrorMessageID>(CEnumerator.Modules.MasterBizLogic
                           , CEnumerator.GenericErrorMessageID.GeneralError, oExceptions));
            }
            finally
            {
                // Runs on every exit, including the early null returns inside the branches.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                // The local references are cleared here, but oDS is left untouched because it is
                // the return value.
                oDiagnostics = null;
                oExceptions = null;
                lstParameter = null;
                oSQLList = null;
                oQueries = null;
            }


            // Reached after a successful branch, an unmatched name or a caught exception; the
            // not-found paths have already returned null.
            return oDS;
        }
    }
}
