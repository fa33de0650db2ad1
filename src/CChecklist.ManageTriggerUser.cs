/*
 * Collects trigger checklist data for a dashboard and records which users a checklist trigger
 * applies to. GetCommonTriggerCheckList reads an id list and an object type from the request's
 * property list. It binds them, with the caller's id and login name from moBaton, into two stored
 * SQL templates and fetches both result sets in one GetData call. ManageTriggerUser works only for
 * object type 12: it looks up users, collects one CHECKLIST_TRIGGER_USERS statement per
 * trigger/user pair not yet stored, and runs them as one batch at the end. Both methods report
 * failures through moBaton.Messages rather than letting exceptions escape.
 */
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using SQL = Wrench_DataContract.Utilities.SQL;

namespace PelvaNix
{
    public partial class CChecklist
    {
        /// <summary>
        /// Gets the triggerd records for the main dashboard
        /// </summary>
        /// <param name="oCommonTriggerCheckListRequest">
        /// Object containing the object type and a list containing the user ids
        /// </param>
        /// <returns>A DataResponse object containing the data</returns>
        public DataResponse GetCommonTriggerCheckList(DataRequest oCommonTriggerCheckListRequest)
        {
            // oResponse stays null through both validation returns, so callers get null together
            // with ProcessStatus -1.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            List<string> oErrorMessageArgs = null;
            List<string> lstBindList = null;
            Dictionary<string, string> dicSql = null;
            DataResponse oResponse = null;
            // -1 marks OBJECT_TYPE as not supplied; the check after the loop rejects any negative
            // value.
            long iRecordId = -1;
            List<long> lstUserIds = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                if (oCommonTriggerCheckListRequest == null || oCommonTriggerCheckListRequest.objectProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.APP_DASHBOARD, 2), "", -1, -1, "", (int)CEnumerator.ModuleType.Blot, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)(-1), null);
                    moBaton.Messages.ProcessStatus = -1;
                    return oResponse;
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                // Every property is scanned. If a key appears more than once, the last matching
                // entry wins, because lstUserIds is recreated on each OBJECT_ID match.
                for (int i = 0; i < oCommonTriggerCheckListRequest.objectProperties.Count; i++)
                {
                    // Property names are compared in upper case, so "object_id" matches too; names
                    // that are not strings are skipped.
                    if (oCommonTriggerCheckListRequest.objectProperties[i].PROPERTY is string && (oCommonTriggerCheckListRequest.objectProperties[i].PROPERTY).ToUpper() == "OBJECT_ID")
                    {
                        // PROPERTY_VALUE is converted to List<long> twice, once for the type test
                        // and once for the copy into lstUserIds.
                        if (oCommonTriggerCheckListRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                        {
                            lstUserIds = new List<long>();
                            lstUserIds.AddRange(oCommonTriggerCheckListRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>());
                        }
                    }

                    if (oCommonTriggerCheckListRequest.objectProperties[i].PROPERTY is string && (oCommonTriggerCheckListRequest.objectProperties[i].PROPERTY).ToUpper()== "OBJECT_TYPE")
                    {
                        // Only a value whose runtime type is long is taken; an int or string value
                        // leaves iRecordId at -1, and validation then fails.
                        if (oCommonTriggerCheckListRequest.objectProperties[i].PROPERTY_VALUE is long)
                        {
                            iRecordId = oCommonTriggerCheckListRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                    }
                }

                // An empty id list or a missing type is rejected, but an OBJECT_TYPE of 0 passes
                // because only negative values fail.
                if ((lstUserIds == null || lstUserIds.Count() < 1) || iRecordId < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 2), "", -1, -1, "", (int)CEnumerator.ModuleType.Blot, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)(-1), null);
                    moBaton.Messages.ProcessStatus = -1;
                    return oResponse;
                }


                dicSql = new Dictionary<string, string>();
                CDBManager oDBManager = new CDBManager(ref moBaton);
                oResponse = new DataResponse();
                lstBindList = new List<string>();
                // Templates 65 and 66 take their values by position, so this order matters. For
                // ids [4,7,9] the list is "4,7,9", the type, the caller's user id, "3", then the
                // login name.
                lstBindList.Add(string.Join(",", lstUserIds));
                lstBindList.Add(iRecordId.ToString());
                lstBindList.Add(moBaton.iUserId.ToString());
                lstBindList.Add(lstUserIds.Count.ToString());
                lstBindList.Add(moBaton.msLoginName);

                // Both templates share the same bind list; the dictionary keys name the result
                // parts the caller reads back.
                dicSql.Add("TRIGGER_HEADER", CSQLManager.GetSQL(Modules.APP_DASHBOARD, 65, lstBindList));
                dicSql.Add("TRIGGER_DETAILS", CSQLManager.GetSQL(Modules.APP_DASHBOARD, 66, lstBindList));

                oResponse = oDBManager.GetData(dicSql);
                // ProcessStatus is set to 1 only on success. In the catch path it is set to -1
                // while oResponse may still be a new, empty DataResponse.
                moBaton.Messages.ProcessStatus = 1;

            }
            catch (Exception Excp)
            {
                // The exception text becomes the argument of message 1 of the APP_DASHBOARD
                // module.
                oErrorMessageArgs = new List<string>();
                oErrorMessageArgs.Add(Excp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.APP_DASHBOARD, 1, oErrorMessageArgs), "", -1, -1, "", (int)CEnumerator.ModuleType.Blot, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)(-1), null);
                moBaton.Messages.ProcessStatus = -1;
                
            }
            finally
            {
                // The finally block also runs on the early validation returns, so every START is
                // closed by an END diagnosis.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiag = null;
                oErrorMessageArgs = null;
                lstBindList = null;
                dicSql = null;
            }
            // If GetData threw, this may be the new empty DataResponse created before the call
            // rather than null.
            return oResponse;
        }

        /// <summary>
        /// Returns Success only when at least one statement was collected and ExecuteSQL succeeded.
        /// If every pair already exists, nothing runs and Error is returned.
        /// </summary>
        public CEnumerator.ReturnCode ManageTriggerUser(int iTriggerChecklistId, int iTriggerObjectid, int iTriggerObjectType, int iTriggerUserId)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Error is the default for invalid ids, for object types other than 12, and for runs
            // with nothing to insert.
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.Error;
            CDBManager oDBManager = null;
            List<string> oErrorMessageArgs = null;
            List<string> lstBindList = null;
            List<SQL> oSQLList = null;
            string sQuery = string.Empty;
            DataSet dsData = null;
            int iUserId = -1;
            DataSet dsParm = null;
            DataSet dsOutParm = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                // iTriggerUserId is not checked here; a zero or negative value selects the branch
                // that adds all matching users.
                if (iTriggerChecklistId <= 0 || iTriggerObjectid <= 0 || iTriggerObjectType <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.APP_DASHBOARD, 2), "", -1, -1, "", (int)CEnumerator.ModuleType.Blot, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)(-1), null);
                    // Unlike GetCommonTriggerCheckList, ProcessStatus is not set here, so callers
                    // must use the returned code.
                    return iReturnCode;
                }
                oSQLList = new List<SQL>();
                oDBManager = new CDBManager(ref moBaton);
                // Any other object type collects no statements and falls through to return Error.
                if (iTriggerObjectType == 12)
                {
                    if (iTriggerUserId <= 0) // Not user id present in notification , then add all the response recipient users
                    {
                        lstBindList = new List<string>();
                        lstBindList.Add(iTriggerObjectid.ToString());
                        dsData = new DataSet();

                        // Template 72, bound with the object id, is read for USER_ID rows.
                        dsData = oDBManager.GetData(CSQLManager.GetSQL(Modules.APP_DASHBOARD, 72, lstBindList));
                        if (dsData != null && dsData.Tables.Count > 0 && dsData.Tables[0].Rows.Count > 0)
                        {
                            for (int i = 0; i < dsData.Tables[0].Rows.Count; i++)
                            {
                                // If USER_ID does not parse, TryParse sets iUserId to 0, and 0 is
                                // then used for the lookup and the statement.
                                int.TryParse((dsData.Tables[0].Rows[i]["USER_ID"]).ToString(), out iUserId);

                                dsParm = new DataSet();
                                CSQLManager.MakeParm(ref dsParm, "CHECKLIST_TRIGGER_ID", CEnumerator.DBManager.DataTypes.INT, iTriggerChecklistId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                CSQLManager.MakeParm(ref dsParm, "TRIGGERED_USER_ID", CEnumerator.DBManager.DataTypes.INT, iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                                // GetRowCount counts stored rows matching both the trigger id and
                                // the user id. Only absent pairs are added, so repeat calls do not
                                // duplicate them. Because the batch runs after the loop, two
                                // result rows with the same USER_ID both pass this check.
                                if (oDBManager.GetRowCount("CHECKLIST_TRIGGER_USERS", "CHECKLIST_TRIGGER_ID", dsParm) < 1) // Not user id entry present inthe table
                                {
                                    dsOutParm = new DataSet();
                                    CSQLManager.MakeParm(ref dsOutParm, "CHECKLIST_TRIGGER_ID", CEnumerator.DBManager.DataTypes.INT, iTriggerChecklistId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                    CSQLManager.MakeParm(ref dsOutParm, "TRIGGERED_USER_ID", CEnumerator.DBManager.DataTypes.INT, iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                                    // CSQLManager.GetSQL builds the statement from the table name
                                    // and the two column values. It is only collected here and
                                    // runs with the rest of the batch.
                                    sQuery = CSQLManager.GetSQL("CHECKLIST_TRIGGER_USERS", dsOutParm);
                                    oSQLList.Add(new SQL { Query = sQuery });
                                }
                            }

                        }

                    }
                    else
                    {
                        // Template 73, bound with the object id and the given user id, returns a
                        // CNT column. The user is added only when that count is above zero.
                        lstBindList = new List<string>();
                        lstBindList.Add(iTriggerObjectid.ToString());
                        lstBindList.Add(iTriggerUserId.ToString());
                        dsData = new DataSet();
                        oDBManager = new CDBManager(ref moBaton);
                        dsData = oDBManager.GetData(CSQLManager.GetSQL(Modules.APP_DASHBOARD, 73, lstBindList));
                        if (dsData != null && dsData.Tables.Count > 0 && dsData.Tables[0].Rows.Count > 0)
                        {
                            // Convert.ToInt32 throws on a DBNull CNT, and the exception is handled
                            // by the catch block below.
                            if (Convert.ToInt32(dsData.Tables[0].Rows[0]["CNT"]) > 0)
                            {
                                dsParm = new DataSet();
                                CSQLManager.MakeParm(ref dsParm, "CHECKLIST_TRIGGER_ID", CEnumerator.DBManager.DataTypes.INT, iTriggerChecklistId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                CSQLManager.MakeParm(ref dsParm, "TRIGGERED_USER_ID", CEnumerator.DBManager.DataTypes.INT, iTriggerUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                                if (oDBManager.GetRowCount("CHECKLIST_TRIGGER_USERS", "CHECKLIST_TRIGGER_ID", dsParm) < 1)  // Not user id entry present inthe table
                                {
                                    dsOutParm = new DataSet();
                                    CSQLManager.MakeParm(ref dsOutParm, "CHECKLIST_TRIGGER_ID", CEnumerator.DBManager.DataTypes.INT, iTriggerChecklistId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                    CSQLManager.MakeParm(ref dsOutParm, "TRIGGERED_USER_ID", CEnumerator.DBManager.DataTypes.INT, iTriggerUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                                    sQuery = CSQLManager.GetSQL("CHECKLIST_TRIGGER_USERS", dsOutParm);
                                    oSQLList.Add(new SQL { Query = sQuery });
                                }
                            }
                        }
                    }
                }

                // All collected statements run in one ExecuteSQL call after every lookup is done;
                // an empty list skips the call.
                if (oSQLList.Count > 0 && oDBManager.ExecuteSQL(oSQLList) == CEnumerator.ReturnCode.Success)
                {
                    iReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception Excp)
            {
                oErrorMessageArgs = new List<string>();
                oErrorMessageArgs.Add(Excp.Message);
                // Failures here are reported under the ORG module, and the method returns the raw
                // value -1 cast to ReturnCode.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORG, 1, oErrorMessageArgs), "", -1, -1, "", (int)CEnumerator.ModuleType.Blot, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)(-1), null);
                iReturnCode = (CEnumerator.ReturnCode)(-1);
            }
            finally
            {
                // The finally block runs on every path, including the early validation return, so
                // the END diagnosis is always logged.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiag = null;
                oErrorMessageArgs = null;
                lstBindList = null;
                oSQLList = null;
                dsOutParm = null;
                dsParm = null;
                dsData = null;
                oDBManager = null;
            }

            return iReturnCode;
        }

    }
}
