/*
 * Saves changes to the objects linked to a risk and checks whether a risk may be closed.
 * ManageRiskObjects splits the incoming entries by OPERATION_ID. Entries with 16 each get a
 * statement from the SQL bank and are audit-logged as deletes. Entries with 15 each get a
 * statement built by GetSQL from RISK_ID, OBJECT_ID and OBJECT_TYPE parameters and are
 * audit-logged as inserts. All statements run in one ExecuteSQL call, and only when that succeeds
 * are the gathered audit details attached to the caller's log. ValidateCloseRisk reads two result
 * sets in one GetData call and then applies an edit-permission check; both methods report problems
 * through moBaton.Messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelvaNix
{
    public partial class CRiskManagement
    {
        // This method is for All CUD Operations
        private Wrench_Shared.CEnumerator.ReturnCode ManageRiskObjects(Wrench_DataContract.RiskManagement.RiskDetail oRiskObjects)
        {
            // Stays at not-updated unless the batch runs successfully, so every early return and
            // every caught exception hands this value back.
            Wrench_Shared.CEnumerator.ReturnCode oReturnCode = Wrench_Shared.CEnumerator.ReturnCode.MGR_RISK_OBJECT_NOT_UPDATED;
            Wrench_Utilities.CDiagnostics oDiagnose = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager = null;
            System.Data.DataSet oDS = null;
            List<Wrench_DataContract.RiskManagement.RiskObjects> liAddRiskObject = null;
            List<Wrench_DataContract.RiskManagement.RiskObjects> liWorkItems = null;
            List<string> liErrors = null;
            List<string> lsParameter = null;
            List<string> liSQL = null;
            List<Wrench_DataContract.Utilities.LogDetails> liAuditLog = new List<Wrench_DataContract.Utilities.LogDetails>();
            Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
            string sAssetCategory = string.Empty;

            // AuditLog collects details for ASSET_CATEGORY entries and AuditLogWorkItem for the
            // work-item group. One instance of each is passed to every AuditChangeMangeLog call of
            // its group. After execution, each is attached only if its FIELD_NAME is set by then.
            Wrench_DataContract.Utilities.LogPropertyDetails AuditLog = new Wrench_DataContract.Utilities.LogPropertyDetails();
            Wrench_DataContract.Utilities.LogPropertyDetails AuditLogWorkItem = new Wrench_DataContract.Utilities.LogPropertyDetails();
            try
            {
                // Diagnosis Start
                oDiagnose.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.METHOD_START);
                // A missing list or an empty one (Count 0) is rejected with message 2 before any
                // database work.
                if (oRiskObjects is null || oRiskObjects.riskObjects is null || oRiskObjects.riskObjects.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_RISK_MANAGEMENT, 2), "", -1, -1, "");
                    return oReturnCode;
                }
                
                // Validate Income
                if (ValidateManageRiskObjects(oRiskObjects) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                    return oReturnCode;

                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                liSQL = new List<string>();

                // Entries with OPERATION_ID 16 are handled first, so their statements come before
                // any from the OPERATION_ID 15 group in liSQL.
                if (oRiskObjects.riskObjects.Where(x => x.OPERATION_ID == 16).ToList() != null
                    && oRiskObjects.riskObjects.Where(x => x.OPERATION_ID == 16).ToList().Count > 0)
                {
                    List<Wrench_DataContract.RiskManagement.RiskObjects> _iLAError;
                    // Each 16 entry, in list order, adds one bank statement with its parameters in
                    // the order RISK_ID, OBJECT_TYPE, OBJECT_ID. A null RISK_ID, OBJECT_TYPE or
                    // OBJECT_ID makes .Value throw. That lands in the catch before ExecuteSQL, so
                    // no statement from the batch runs.
                    for (int iLcount = 0; iLcount < oRiskObjects.riskObjects.Where(x => x.OPERATION_ID == 16).ToList().Count; iLcount++)
                    {
                        lsParameter = new List<string>();
                        lsParameter.Add(oRiskObjects.risk.RISK_ID.Value.ToString());
                        lsParameter.Add(oRiskObjects.riskObjects.Where(x => x.OPERATION_ID == 16).ToList()[iLcount].OBJECT_TYPE.Value.ToString());
                        lsParameter.Add(oRiskObjects.riskObjects.Where(x => x.OPERATION_ID == 16).ToList()[iLcount].OBJECT_ID.Value.ToString());
                        liSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZ_RISK_MANAGEMENT, (int)Wrench_Shared.CEnumerator.RiskManagement.VALIDATE_RISK_OBJECTS_EDIT, lsParameter));
                    }
                    

                    //AuditChangeMangeLog for Delete
                    _iLAError = new List<Wrench_DataContract.RiskManagement.RiskObjects>();
                    // Each ASSET_CATEGORY delete is logged on its own as a one-item list with
                    // field OBJECT_ID and a key string. For example, RISK_ID 7, OBJECT_TYPE 3 and
                    // OBJECT_ID 42 give "RISK_ID = 7 AND OBJECT_TYPE = 3 AND OBJECT_ID = 42".
                    _iLAError = oRiskObjects.riskObjects.Where(x => x.OPERATION_ID == 16 && x.OBJECT_TYPE == (int)Wrench_Shared.CEnumerator.Masters.ObjectTypes.ASSET_CATEGORY).ToList();
                    if (_iLAError.Count() > 0)
                    {

                        for (int iLCount = 0; iLCount < _iLAError.Count(); iLCount++)
                        {

                            List<Wrench_DataContract.RiskManagement.RiskObjects> liRoleTypes = new List<Wrench_DataContract.RiskManagement.RiskObjects> ();
                            liRoleTypes.Add(_iLAError[iLCount]);
                            List<string> liFields = new List<string>();
                            liFields.Add("OBJECT_ID");
                            AuditChangeMangeLog(liRoleTypes, liFields, AuditLog, Wrench_Shared.CEnumerator.Masters.Operations.DELETE, 16, "RISK_OBJECTS", "RISK_ID = " + oRiskObjects.risk.RISK_ID.Value.ToString() + " AND OBJECT_TYPE = " + _iLAError[iLCount].OBJECT_TYPE.Value.ToString() + " AND OBJECT_ID = " + _iLAError[iLCount].OBJECT_ID.Value.ToString(), "BUDGET_LINEITEM_ID");
                        }
                    }

                    //AuditChangeMangeLog for Delete
                    _iLAError = new List<Wrench_DataContract.RiskManagement.RiskObjects>();
                    // BL_WRKPKG_HD deletes are logged the same way, but into AuditLogWorkItem and
                    // with TASK_ID as the last argument.
                    _iLAError = oRiskObjects.riskObjects.Where(x => x.OPERATION_ID == 16 && x.OBJECT_TYPE == (int)Wrench_Shared.CEnumerator.Masters.ObjectTypes.BL_WRKPKG_HD).ToList();
                    if (_iLAError.Count() > 0)
                    {

                        for (int iLCount = 0; iLCount < _iLAError.Count(); iLCount++)
                        {

                            List<Wrench_DataContract.RiskManagement.RiskObjects> liRoleTypes = new List<Wrench_DataContract.RiskManagement.RiskObjects>();
                            liRoleTypes.Add(_iLAError[iLCount]);
                            List<string> liFields = new List<string>();
                            liFields.Add("OBJECT_ID");
                            AuditChangeMangeLog(liRoleTypes, liFields, AuditLogWorkItem, Wrench_Shared.CEnumerator.Masters.Operations.DELETE, 16, "RISK_OBJECTS", "RISK_ID = " + oRiskObjects.risk.RISK_ID.Value.ToString() + " AND OBJECT_TYPE = " + _iLAError[iLCount].OBJECT_TYPE.Value.ToString() + " AND OBJECT_ID = " + _iLAError[iLCount].OBJECT_ID.Value.ToString(), "TASK_ID");
                        }
                    }
                }

                // Entries with any OPERATION_ID other than 15 or 16 get no statement and no audit
                // entry in this method.
                liAddRiskObject = oRiskObjects.riskObjects.Where(x => x.OPERATION_ID == 15).ToList();
                if (liAddRiskObject != null && liAddRiskObject.Count > 0)
                {
                    List<Wrench_DataContract.RiskManagement.RiskObjects> _iLAError;

                    // Method for calling SQL and its Parameters
                    for (int iLcount = 0; iLcount < liAddRiskObject.Count; iLcount++)
                    {
                        // A new DataSet for each entry keeps the three parameters of one entry
                        // from piling onto those of the entry before.
                        oDS = new System.Data.DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDS, "RISK_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oRiskObjects.risk.RISK_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDS, "OBJECT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, liAddRiskObject[iLcount].OBJECT_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDS, "OBJECT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, liAddRiskObject[iLcount].OBJECT_TYPE.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                        liSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL("RISK_OBJECTS", oDS));
                    }

                    _iLAError = new List<Wrench_DataContract.RiskManagement.RiskObjects>();
                    // ASSET_CATEGORY inserts go into AuditLog, like the deletes of that type, with
                    // INSERT and 15 in place of DELETE and 16.
                    _iLAError = oRiskObjects.riskObjects.Where(x => x.OPERATION_ID == 15 && x.OBJECT_TYPE == (int)Wrench_Shared.CEnumerator.Masters.ObjectTypes.ASSET_CATEGORY).ToList();
                    if (_iLAError.Count() > 0)
                    {

                        for (int iLCount = 0; iLCount < _iLAError.Count(); iLCount++)
                        {

                            List<Wrench_DataContract.RiskManagement.RiskObjects> liRoleTypes = new List<Wrench_DataContract.RiskManagement.RiskObjects>();
                            liRoleTypes.Add(_iLAError[iLCount]);
                            List<string> liFields = new List<string>();
                            liFields.Add("OBJECT_ID");
                            AuditChangeMangeLog(liRoleTypes, liFields, AuditLog, Wrench_Shared.CEnumerator.Masters.Operations.INSERT, 15, "RISK_OBJECTS", "RISK_ID = " + oRiskObjects.risk.RISK_ID.Value.ToString() + " AND OBJECT_TYPE = " + _iLAError[iLCount].OBJECT_TYPE.Value.ToString() + " AND OBJECT_ID = " + _iLAError[iLCount].OBJECT_ID.Value.ToString(), "BUDGET_LINEITEM_ID");
                            
                        }
                    }
                    liWorkItems = new List<Wrench_DataContract.RiskManagement.RiskObjects>();
                    // Only entries whose OBJECT_TYPE is 1 are logged into AuditLogWorkItem with
                    // TASK_ID. An entry of another type besides ASSET_CATEGORY still gets its
                    // statement but no audit call.
                    liWorkItems = oRiskObjects.riskObjects.Where(x => x.OPERATION_ID == 15 && x.OBJECT_TYPE == 1).ToList();
                    if (liWorkItems.Count() > 0)
                    {

                        for (int iLCount = 0; iLCount < liWorkItems.Count(); iLCount++)
                        {

                            List<Wrench_DataContract.RiskManagement.RiskObjects> liRoleTypes = new List<Wrench_DataContract.RiskManagement.RiskObjects>();
                            liRoleTypes.Add(liWorkItems[iLCount]);
                            List<string> liFields = new List<string>();
                            liFields.Add("OBJECT_ID");
                            AuditChangeMangeLog(liRoleTypes, liFields, AuditLogWorkItem, Wrench_Shared.CEnumerator.Masters.Operations.INSERT, 15, "RISK_OBJECTS", "RISK_ID = " + oRiskObjects.risk.RISK_ID.Value.ToString() + " AND OBJECT_TYPE = " + liWorkItems[iLCount].OBJECT_TYPE.Value.ToString() + " AND OBJECT_ID = " + liWorkItems[iLCount].OBJECT_ID.Value.ToString(), "TASK_ID");
                        }
                    }
                }
                    // Execute SQL
                    if (oDBManager.ExecuteSQL(liSQL) == Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                {
                    // The batch is executed in one ExecuteSQL call, in the order the statements
                    // were added, so the return code reflects the batch as a whole.
                    oReturnCode = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;
                    CUtility oUtility = new CUtility(ref moBaton);
                    // Audit details are attached only to the first element of the caller's
                    // liLogDetails, with the work-item details ahead of AuditLog. If the caller
                    // sends no log entries, the gathered details are not attached anywhere. Its
                    // property list is created when null, so the Add calls below can't fail on it.
                    if (oRiskObjects.liLogDetails != null && oRiskObjects.liLogDetails.Count() > 0)
                    {
                        if (oRiskObjects.liLogDetails[0].logPropertyDetails == null)
                        {
                            oRiskObjects.liLogDetails[0].logPropertyDetails = new List<Wrench_DataContract.Utilities.LogPropertyDetails>();
                        }
                        if (AuditLogWorkItem != null && AuditLogWorkItem.FIELD_NAME != null)
                        {
                            oRiskObjects.liLogDetails[0].logPropertyDetails.Add(AuditLogWorkItem);
                        }
                        if (AuditLog != null && AuditLog.FIELD_NAME != null)
                        {
                            oRiskObjects.liLogDetails[0].logPropertyDetails.Add(AuditLog);
                        }
                    }
                }
            }
            catch (Exception exe)
            {
                // The exception text is passed into message 1, and the return code keeps its
                // not-updated value.
                liErrors = new List<string>();
                liErrors.Add(exe.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_RISK_MANAGEMENT, 1, liErrors), "", -1, -1, "");
            }
            finally
            {
                // The finally block also runs on the early returns above, so METHOD_END is
                // recorded for every exit.
                oDiagnose.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.METHOD_END);
                oDiagnose = null;
                oDBManager = null;
                liErrors = null;
                oDS = null;
                liAddRiskObject = null;
                lsParameter = null;
                liSQL = null;
                liWorkItems = null;
            }
            return oReturnCode;
        }


        /// <summary>
        /// Returns SUCCESS only when all data checks pass and the login has EDIT access on the
        /// risk. Each failed data check adds its own message and does not stop the others, so one
        /// call can report several problems.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateCloseRisk(Wrench_DataContract.RiskManagement.RiskDetail oCloseRisk)
        {
            Wrench_Shared.CEnumerator.ReturnCode oReturnCode = Wrench_Shared.CEnumerator.ReturnCode.MGR_RISK_OBJECT_NOT_UPDATED;
            Wrench_Utilities.CDiagnostics oDiagnose = new Wrench_Utilities.CDiagnostics(ref moBaton);
            System.Data.DataSet oDS = null;
            List<string> liErrors = null;
            List<string> lsParameter = null;
            List<Wrench_DataContract.Utilities.SQL> liSQL = null;
            bool _isValid = true;
            int _riskStatus = -1;
            try
            {
                // Diagnosis Start
                oDiagnose.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.METHOD_START);
                // The risk itself must be present, because its RISK_ID is the only query
                // parameter. A null RISK_ID would make .Value throw, which the catch reports as
                // message 1.
                if (oCloseRisk is null || oCloseRisk.risk is null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_RISK_MANAGEMENT, 2), "", -1, -1, "");
                    return oReturnCode;
                }

                Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                liSQL = new List<Wrench_DataContract.Utilities.SQL>();
                lsParameter = new List<string>();
                // Both queries share this one-item parameter list holding the RISK_ID.
                lsParameter.Add(oCloseRisk.risk.RISK_ID.Value.ToString());
                // FilterFields is given the column list "RISK_ID,RISK_STATUS"; the status check
                // below reads RISK_STATUS by name from the first table.
                liSQL.Add(new Wrench_DataContract.Utilities.SQL()
                { Query = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZ_RISK_MANAGEMENT, (int)Wrench_Shared.CEnumerator.RiskManagement.VALIDATE_CHECKUPDATE), "RISK_ID,RISK_STATUS"), Parameter = lsParameter });
                liSQL.Add(new Wrench_DataContract.Utilities.SQL() { Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZ_RISK_MANAGEMENT, (int)Wrench_Shared.CEnumerator.RiskManagement.VALIDATE_ACCEPTANCE_RESPONSE), Parameter = lsParameter });

                oDS = new System.Data.DataSet();
                // Both queries go to GetData in one call. Table 0 is read as the status row and
                // table 1 as the result of the second query.
                oDS = oDBManager.GetData(liSQL, false);

                // If GetData returns null, every data check is skipped, and the result then
                // depends only on the security check.
                if (oDS != null)
                {
                    // No status row means message 32. If the DataSet has no tables at all, the
                    // else branch runs and Tables[0] throws, which is then reported as message 1.
                    if (oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_RISK_MANAGEMENT, 32), "", -1, -1, "");
                        _isValid = false;
                    }
                    else
                    {
                        // Only a RISK_STATUS of exactly 1 passes. A value TryParse can't read,
                        // such as an empty or DBNull cell, leaves _riskStatus at 0. For example,
                        // an empty cell gives 0, which is not 1, so message 49 is added.
                        int.TryParse(oDS.Tables[0].Rows[0]["RISK_STATUS"].ToString(), out _riskStatus);
                        if (_riskStatus != 1)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_RISK_MANAGEMENT, 49), "", -1, -1, "");
                            _isValid = false;
                        }
                    }

                    // Any row at all in the second result set blocks closing with message 35. The
                    // row count is what matters, not the row contents.
                    if (oDS.Tables.Count > 1 && oDS.Tables[1].Rows.Count > 0)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_RISK_MANAGEMENT, 35), "", -1, -1, "");
                        _isValid = false;
                    }
                }
                CSecurity objCSecurity = new CSecurity(ref moBaton);
                // The permission check runs even after a data check has failed. When access is not
                // YES, the method returns not-updated without adding a message of its own here.
                if (objCSecurity.CheckSecurity(Wrench_Shared.CEnumerator.Objects.RISKS, oCloseRisk.risk.RISK_ID.Value, Wrench_Shared.CEnumerator.Risk.Security.EDIT, moBaton.msLoginName) != Wrench_Shared.CEnumerator.SecurityAccess.YES)
                {
                    return oReturnCode;
                }
                // Reached only after access is confirmed, so SUCCESS requires both the data checks
                // and the permission check.
                if (_isValid)
                {
                    oReturnCode = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;

                }
            }
            catch (Exception Ex)
            {
                // Any exception, including a failed lookup in the DataSet, is reported as message
                // 1, and the return value stays not-updated.
                liErrors = new List<string>();
                liErrors.Add(Ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_RISK_MANAGEMENT, 1, liErrors), "", -1, -1, "");
            }
            finally
            {
                // Runs on every exit, including both early returns, so the diagnostics always get
                // a METHOD_END after their METHOD_START.
                oDiagnose.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.METHOD_END);
                oDiagnose = null;
                liErrors = null;
                oDS = null;
                lsParameter = null;
                liSQL = null;
            }
            return oReturnCode;
        }

    }
}
