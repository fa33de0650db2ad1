/*
 * Validates and applies a batch of notification changes for one risk action, where each entry's
 * OPERATION_ID of 20 means remove and 19 means add. ManageRiskNotify first sets missing
 * notification types to 1, then calls ValidateManageRiskNotify. Validation compares the request
 * with the action's current notification rows and with the users the database knows.
 * ManageRiskNotify then builds delete and insert statements, runs them in a single ExecuteSQL
 * call, and appends the audit entry to the caller's log details. Both methods report problems by
 * adding messages to moBaton.Messages and returning Failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;

using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Shared;
using PelvaNix;
using System.Data.SqlClient;
using Wrench_Radar;
using Newtonsoft.Json;

namespace PelvaNix
{
    public partial class CRiskManagement
    {

        #region ManageRiskNotify

        /// <summary>
        /// Works on an in-memory copy of the current rows, so nothing is written here. Message 38
        /// (duplicate additions) and message 64 (additions already present) only clear
        /// isNotifyCheck, so every such problem gets reported. A failed user lookup returns at
        /// once.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageRiskNotify(Wrench_DataContract.RiskManagement.RiskActionDetail oRiskNotify)
        {
            CEnumerator.ReturnCode lnRetCode = CEnumerator.ReturnCode.Failed;
            CDiagnostics loDiagMessages = new CDiagnostics(ref moBaton);
            CDBManager loDB = null;
            DataSet DSInformation = null;
            DataSet ldsRiskNotify = null;
            List<Wrench_DataContract.RiskManagement.RiskNotify> addRiskNotify;
            List<Wrench_DataContract.RiskManagement.RiskNotify> removeRiskNotify;
            List<string> lsParameter = null;

            List<Wrench_DataContract.Utilities.SQL> laSQLRets = null;
            String lcSQL = string.Empty;
            String isExists = string.Empty;
            // Collects the outcome of the non-fatal checks; success is returned only if it is
            // still true after all of them.
            bool isNotifyCheck = true;
            try
            {
                loDiagMessages.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartFunction);
                if (oRiskNotify == null || oRiskNotify.riskNotify == null || oRiskNotify.riskNotify.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement_PCI, 2), "", -1, -1, "", 1);
                    return lnRetCode;
                }
                loDB = new CDBManager(ref moBaton);
                laSQLRets = new List<Wrench_DataContract.Utilities.SQL>();

                lsParameter = new List<string>();
                // A null riskAction or RISK_ACTION_ID throws here, and the catch block turns that
                // into the unhandled-exception message with a Failed result.
                lsParameter.Add(oRiskNotify.riskAction.RISK_ACTION_ID.Value.ToString());

                lcSQL = CSQLManager.GetSQL(CEnumerator.Modules.RiskManagement_PCI, (int)CEnumerator.Masters.SQLMaster.RISK_ACTION_ACTIVE_NOTIFIES);

                laSQLRets = new List<Wrench_DataContract.Utilities.SQL>();
                laSQLRets.Add(new Wrench_DataContract.Utilities.SQL { Query = lcSQL, Parameter = lsParameter });

                ldsRiskNotify = new DataSet();
                ldsRiskNotify = loDB.GetData(laSQLRets, false);

                // Removals are applied to the loaded rows first, so an addition that re-adds a
                // pair removed in the same request is not reported as already present.
                removeRiskNotify = oRiskNotify.riskNotify.Where(x => x.OPERATION_ID == 20).ToList();

                if (removeRiskNotify != null && removeRiskNotify.Count > 0)
                {
                    // Ids of current rows whose user and notification type pair appears among the
                    // removals. An id repeats once for each matching row. NOTIFICATION_TYPE is
                    // read from the row as a byte, so the column has to hold that type.
                    int[] array = ldsRiskNotify.Tables[0].AsEnumerable().Where(row => removeRiskNotify.Any(x => x.NOTIFY_USER_ID == Convert.ToInt32(row.Field<int>("NOTIFY_USER_ID")) && x.NOTIFICATION_TYPE == Convert.ToInt32(row.Field<byte>("NOTIFICATION_TYPE")))).Select(row => row.Field<int>("NOTIFY_USER_ID")).ToArray();

                    if (array != null && array.Length > 0)
                    {
                        // Each pass removes at most one row, so the number of rows dropped matches
                        // the number of matched entries in the array.
                        for (int j = 0; j < array.Length; j++)
                        {
                            if (ldsRiskNotify.Tables[0].Rows.Count > 0)
                            {
                                // Rows are picked by NOTIFY_USER_ID and a notification type listed
                                // for removal for that user, and only the first match is removed,
                                // so each matched id removes one row whose type matched.
                                DataRow[] drArray = ldsRiskNotify.Tables[0].AsEnumerable().Where(row => row.Field<int>("NOTIFY_USER_ID") == array[j] && removeRiskNotify.Any(x => x.NOTIFY_USER_ID == array[j] && x.NOTIFICATION_TYPE == Convert.ToInt32(row.Field<byte>("NOTIFICATION_TYPE")))).ToArray();

                                if (drArray != null && drArray.Length > 0)
                                {
                                    ldsRiskNotify.Tables[0].Rows.Remove(drArray[0]);
                                }
                            }
                        }
                    }
                }

                // Validation of additions starts from the table as it stands after the removals
                // above.
                addRiskNotify = oRiskNotify.riskNotify.Where(x => x.OPERATION_ID == 19).ToList();

                if (addRiskNotify != null && addRiskNotify.Count > 0)
                {
                    // GroupBy keys on the NOTIFY_USER_ID and NOTIFICATION_TYPE pair, so only the
                    // same pair listed twice in the additions fails here. Example:
                    // additions (5,1) and (5,1) give one group against a count of 2.
                    if (addRiskNotify.GroupBy(r => new { r.NOTIFY_USER_ID, r.NOTIFICATION_TYPE }).Select(r => r.First()).Count() != addRiskNotify.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement_PCI, 38), "", -1, -1, "", 1);
                        isNotifyCheck = false;
                    }

                    // With no remaining current rows, any addition is new and this check is
                    // skipped.
                    if (ldsRiskNotify != null && ldsRiskNotify.Tables.Count > 0 && ldsRiskNotify.Tables[0].Rows.Count > 0)
                    {
                        // Any remaining row with the same user and type as an addition means the
                        // pair already exists. Example: a current row (5,1) with an addition of
                        // (5,1) and no removal of (5,1) adds message 64.
                        if (ldsRiskNotify.Tables[0].AsEnumerable().Where(row => addRiskNotify.Any(x => x.NOTIFY_USER_ID == Convert.ToInt32(row.Field<int>("NOTIFY_USER_ID")) && x.NOTIFICATION_TYPE == Convert.ToInt32(row.Field<byte>("NOTIFICATION_TYPE")))).Count() > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement_PCI, 64), "", -1, -1, "", 1);
                            isNotifyCheck = false;
                        }
                    }

                    // Holds the distinct users being added; these are looked up below to confirm
                    // that each of them exists.
                    var existingUSerIds = addRiskNotify.Select(r => r.NOTIFY_USER_ID).Distinct().ToList();

                    // Users who also appear among the removals are dropped from the lookup, so
                    // only users who are purely being added get checked.
                    if (removeRiskNotify != null && removeRiskNotify.Count > 0)
                    {
                        for (int i = 0; i < removeRiskNotify.Count; i++)
                        {
                            if (existingUSerIds.Contains(removeRiskNotify[i].NOTIFY_USER_ID))
                            {
                                existingUSerIds.Remove(removeRiskNotify[i].NOTIFY_USER_ID);
                            }
                        }
                    }

                    // Builds a comma-separated id list, for example ids 5 and 7 give "5,7". If
                    // every added user was also removed, the list is empty and the lookup is
                    // skipped.
                    isExists = string.Join(",", existingUSerIds);

                    if (isExists.Length > 0)
                    {
                        lsParameter = new List<string>();
                        lsParameter.Add(isExists);
                        // The id list is passed to the query as a single parameter.
                        lcSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.Masters.SQLMaster.USER_TO_NOTIFY, lsParameter);

                        DSInformation = new DataSet();
                        DSInformation = loDB.GetData(lcSQL, false);

                        if (DSInformation == null || DSInformation.Tables.Count < 1 || DSInformation.Tables[0].Rows.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement_PCI, 39), "", -1, -1, "", 1);
                            return lnRetCode;
                        }
                        else if (DSInformation.Tables[0].Rows.Count != existingUSerIds.Count)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement_PCI, 39), "", -1, -1, "", 1);
                            return lnRetCode;
                        }
                    }
                }


                // Reached only when the user lookup did not return early; the duplicate and
                // already-present checks decide the result here.
                if (isNotifyCheck)
                    lnRetCode = CEnumerator.ReturnCode.Successfull;

            }
            catch (Exception ex)
            {
                lsParameter = new List<string>();
                lsParameter.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement_PCI, (int)CEnumerator.RiskManagement.ERR_UNHANDLED_EXCEPTION, lsParameter), "", -1, -1, "", 1);
            }
            finally
            {
                loDiagMessages.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndFunction);
                loDiagMessages = null;
                loDB = null;
                lsParameter = null;
                DSInformation = null;
                ldsRiskNotify = null;
                addRiskNotify = null;
                removeRiskNotify = null;
                laSQLRets = null;
            }
            return lnRetCode;


        }

        /// <summary>
        /// Returns Successful only when validation passes and ExecuteSQL succeeds. Deletes are
        /// queued before inserts in the statement list, so a pair removed and re-added in the same
        /// request is deleted first.
        /// </summary>
        public CEnumerator.ReturnCode ManageRiskNotify(Wrench_DataContract.RiskManagement.RiskActionDetail oRiskNotify)
        {
            CEnumerator.ReturnCode lnRetCode = CEnumerator.ReturnCode.Failed;
            CDiagnostics loDiagMessages = new CDiagnostics(ref moBaton);
            CDBManager loDB = null;
            DataSet DSRiskAction = null;

            List<Wrench_DataContract.RiskManagement.RiskNotify> addRiskNotify;
            List<Wrench_DataContract.RiskManagement.RiskNotify> removeRiskNotify;
            List<string> lsParameter = null;
            List<string> laSQLRets = null;
            List<string> loParameter;
            List<Wrench_DataContract.Utilities.LogDetails> loLogDetails = new List<Wrench_DataContract.Utilities.LogDetails>();
            CTools loComm = new CTools(ref moBaton);
            Wrench_DataContract.Utilities.LogPropertyDetails oLog = new Wrench_DataContract.Utilities.LogPropertyDetails();

            string lcNewValue = string.Empty;
            try
            {
                loDiagMessages.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartFunction);
                if (oRiskNotify == null || oRiskNotify.riskNotify == null || oRiskNotify.riskNotify.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement_PCI, 2), "", -1, -1, "", 1);
                    return lnRetCode;
                }
                // Changes the caller's entries in place. ToList forces the lazy Select to run,
                // which is what actually applies the change; the list it returns is not used. This
                // has to happen before validation, because validation matches on
                // NOTIFICATION_TYPE.
                List<Wrench_DataContract.RiskManagement.RiskNotify> notification = oRiskNotify.riskNotify.Where(p => p.NOTIFICATION_TYPE == null).Select(u => { u.NOTIFICATION_TYPE = 1; return u; }).ToList();

                // The failure messages have already been added by the validation method, so this
                // only returns Failed.
                if (ValidateManageRiskNotify(oRiskNotify) == CEnumerator.ReturnCode.Failed)
                {
                    return lnRetCode;
                }

                loDB = new CDBManager(ref moBaton);
                laSQLRets = new List<string>();


                // The list named addRiskNotify holds the removal entries (OPERATION_ID 20) in this
                // block.
                addRiskNotify = oRiskNotify.riskNotify.Where(x => x.OPERATION_ID == 20).ToList();

                if (addRiskNotify != null && addRiskNotify.Count > 0)
                {
                    for (int i = 0; i < addRiskNotify.Count; i++)
                    {
                        loParameter = new List<string>();
                        loParameter.Add(oRiskNotify.riskAction.RISK_ACTION_ID.Value.ToString());
                        loParameter.Add(addRiskNotify[i].NOTIFY_USER_ID.Value.ToString());
                        // Because null types were set to 1 earlier, the Email fallback is only
                        // taken for types of zero or less.
                        if (addRiskNotify[i].NOTIFICATION_TYPE.HasValue && addRiskNotify[i].NOTIFICATION_TYPE > 0)
                            loParameter.Add(addRiskNotify[i].NOTIFICATION_TYPE.ToString());
                        else
                            loParameter.Add(((int)(CEnumerator.Masters.NotificationType.Email)).ToString());


                        // Statements are only collected here; nothing runs until ExecuteSQL below.
                        laSQLRets.Add(CSQLManager.GetSQL(CEnumerator.Modules.RiskManagement_PCI, (int)CEnumerator.Masters.SQLMaster.DELETE_RISK_NOTIFY, loParameter));

                        // Called once per entry, and each time it receives the whole list of
                        // removals together with the shared oLog.
                        this.AuditChangeMangeLog(addRiskNotify, new List<string> { "NOTIFY_USER_ID" }, oLog, Wrench_Shared.CEnumerator.Masters.Operations.DELETE, 20, "RISK_ACTION_NOTIFICATION", "RISK_ACTION_ID = " + oRiskNotify.riskAction.RISK_ACTION_ID.Value.ToString(), lcNewValue);

                    }

                }

                addRiskNotify = new List<Wrench_DataContract.RiskManagement.RiskNotify>();
                addRiskNotify = oRiskNotify.riskNotify.Where(x => x.OPERATION_ID == 19).ToList();

                if (addRiskNotify != null && addRiskNotify.Count > 0)
                {
                    for (int i = 0; i < addRiskNotify.Count; i++)
                    {
                        // A new parameter DataSet is built for each entry, so the values of one
                        // insert do not carry over into the next.
                        DSRiskAction = new DataSet();
                        CSQLManager.MakeParm(ref DSRiskAction, "RISK_ACTION_ID", CEnumerator.DBManager.DataTypes.Numeric, oRiskNotify.riskAction.RISK_ACTION_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.op_equal);
                        CSQLManager.MakeParm(ref DSRiskAction, "NOTIFY_USER_ID", CEnumerator.DBManager.DataTypes.Numeric, addRiskNotify[i].NOTIFY_USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.op_equal);
                        if (addRiskNotify[i].NOTIFICATION_TYPE.HasValue && addRiskNotify[i].NOTIFICATION_TYPE > 0)
                            CSQLManager.MakeParm(ref DSRiskAction, "NOTIFICATION_TYPE", CEnumerator.DBManager.DataTypes.Numeric, addRiskNotify[i].NOTIFICATION_TYPE.ToString(), CEnumerator.DBManager.DBOperators.op_equal);
                        else
                            CSQLManager.MakeParm(ref DSRiskAction, "NOTIFICATION_TYPE", CEnumerator.DBManager.DataTypes.Numeric, ((int)(CEnumerator.Masters.NotificationType.Email)).ToString(), CEnumerator.DBManager.DBOperators.op_equal);

                        // The insert statement is produced from the table name together with the
                        // parameter set built above.
                        laSQLRets.Add(CSQLManager.GetSQL("RISK_ACTION_NOTIFICATION", DSRiskAction));

                        this.AuditChangeMangeLog(addRiskNotify, new List<string> { "NOTIFY_USER_ID" }, oLog, Wrench_Shared.CEnumerator.Masters.Operations.INSERT, 19, "RISK_ACTION_NOTIFICATION", "RISK_ACTION_ID = " + oRiskNotify.riskAction.RISK_ACTION_ID.Value.ToString(), lcNewValue);

                    }
                }

                // Every delete and insert goes in this one call. If ExecuteSQL does not succeed,
                // the result stays Failed.
                if (loDB.ExecuteSQL(laSQLRets) == CEnumerator.ReturnCode.Successfull)
                {
                    lnRetCode = CEnumerator.ReturnCode.Successfull;
                }
                CUtility loCUtility = new CUtility(ref moBaton);

                // The audit entry is added to the first log detail whether or not the SQL
                // succeeded, and only when the caller supplied log details.
                if (oRiskNotify.liLogDetails != null && oRiskNotify.liLogDetails.Count() > 0)
                {
                    if (oRiskNotify.liLogDetails[0].logPropertyDetails == null)
                    {
                        oRiskNotify.liLogDetails[0].logPropertyDetails = new List<Wrench_DataContract.Utilities.LogPropertyDetails>();
                    }

                    // oLog has been filled by the AuditChangeMangeLog calls above, for both
                    // removals and additions.
                    oRiskNotify.liLogDetails[0].logPropertyDetails.Add(oLog);
                }
            }
            catch (Exception ex)
            {
                lsParameter = new List<string>();
                lsParameter.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement_PCI, (int)CEnumerator.RiskManagement.ERR_UNHANDLED_EXCEPTION, lsParameter), "", -1, -1, "", 1);
            }
            finally
            {
                loDiagMessages.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndFunction);
                loDiagMessages = null;
                loDB = null;
                lsParameter = null;
                DSRiskAction = null;
                addRiskNotify = null;
                removeRiskNotify = null;
                loParameter = null;
                laSQLRets = null;
            }
            return lnRetCode;
        }
        #endregion
    }
}
