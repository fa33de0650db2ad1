/*
 * Checks and creates entries in a risk category tree stored in RISK_CATEGORY_MASTER, and checks
 * updates to them. CreateRiskCategory calls ValidateCreateRiskCategory first and stops only when
 * it returns Operational_Fault, the failure code shared by all three methods; success is
 * DBTransaction_Completed. Validation covers permission on masters object 108, uniqueness of the
 * code among siblings, existence of the parent, and a depth limit on the parent's level. Creation
 * reserves an id, reads the parent's level again to set its own, inserts the row, runs two
 * follow-up statements, logs the operation, and writes the new id back into the input object. The
 * update check tests permission and code uniqueness against every other row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{

    public partial class CMaster
    {
        #region createRiskCategory

        /// <summary>
        /// Returns DBTransaction_Completed when all checks pass, otherwise Operational_Fault. Most
        /// failures only clear the flag, so several messages can be collected in one call, but a
        /// missing parent returns at once.
        /// </summary>
        private CEnumerator.ReturnCode ValidateCreateRiskCategory(Wrench_DataContract.Master.RiskCategoryMaster oCreateRiskCategory)
        {
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.Operational_Fault;
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            CDBManager oDBManager = null;
            List<SQL> oSQLList = null;
            DataSet oDataSet = null;
            DataSet oSQLKeyValueSet = null;
            List<String> oSQLMessageList = null;
            List<string> pSQLMessageList = null;
            int iRiskCategoryLavelCode = -1;

            Boolean bIsValidationsPassed = true;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.In);

                // A null input adds message 2 and fails immediately.
                if (oCreateRiskCategory == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2),
                                    "");
                    return iReturnCode;
                }

                // Security check
                var oSecurity = new CSecurity(ref moBaton);
                // A denied Create permission clears the flag without adding a message here, and
                // the remaining checks still run.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.MASTERS, 108,
                    CEnumerator.Masters.Security.Create, moBaton.msLoginName, false)
                        != CEnumerator.SecurityAccess.Allow)
                {
                    bIsValidationsPassed = false;
                }

                oDBManager = new CDBManager(ref moBaton);
                // For a root category (null or non-positive parent id), the code must be unique
                // among rows whose parent is given as the literal text NULL.
                if (oCreateRiskCategory.RISK_CATEGORY_PARENT_ID == null || oCreateRiskCategory.RISK_CATEGORY_PARENT_ID <= 0)
                {
                    oSQLKeyValueSet = new DataSet();
                    // To check RISK_CATEGORY_PARENT_ID as NULL and    the RISK_CATEGORY_CODE AS TOP
                    CSQLManager.MakeParm(ref oSQLKeyValueSet, "RISK_CATEGORY_CODE",
                        CEnumerator.DBManager.DataTypes.String, oCreateRiskCategory.RISK_CATEGORY_CODE,
                        CEnumerator.DBManager.DBOperators.Equal);

                    CSQLManager.MakeParm(ref oSQLKeyValueSet, "RISK_CATEGORY_PARENT_ID", CEnumerator.DBManager.DataTypes.Int, "NULL", CEnumerator.DBManager.DBOperators.Equal);
                    if (oDBManager.GetRowCount("RISK_CATEGORY_MASTER", "RISK_CATEGORY_CODE", oSQLKeyValueSet) > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 163), "");

                        bIsValidationsPassed = false;
                    }
                }
                oSQLList = new List<SQL>();
                // For a child category, the parent row is read through template 221 using the
                // parent id.
                if (oCreateRiskCategory.RISK_CATEGORY_PARENT_ID != null && oCreateRiskCategory.RISK_CATEGORY_PARENT_ID > 0)
                {
                    oSQLMessageList = new List<String>();
                    oSQLMessageList.Add(oCreateRiskCategory.RISK_CATEGORY_PARENT_ID.Value.ToString());
                    oSQLList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 221), Parameter = oSQLMessageList });
                    oDataSet = new DataSet();
                    oDataSet = oDBManager.GetData(oSQLList, false);
                    // If the parent row is missing, the method adds message 164 and returns at
                    // once, skipping the sibling and depth checks.
                    if (oDataSet == null || oDataSet.Tables.Count < 1 || oDataSet.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 164), "");
                        return iReturnCode;
                    }
                    oSQLKeyValueSet = new DataSet();
                    CSQLManager.MakeParm(ref oSQLKeyValueSet, "RISK_CATEGORY_CODE",
                       CEnumerator.DBManager.DataTypes.String, oCreateRiskCategory.RISK_CATEGORY_CODE,
                       CEnumerator.DBManager.DBOperators.Equal);

                    // Codes only need to be unique under the same parent, so one code can appear
                    // under two different parents.
                    CSQLManager.MakeParm(ref oSQLKeyValueSet, "RISK_CATEGORY_PARENT_ID", CEnumerator.DBManager.DataTypes.Int, oCreateRiskCategory.RISK_CATEGORY_PARENT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (oDBManager.GetRowCount("RISK_CATEGORY_MASTER", "RISK_CATEGORY_CODE", oSQLKeyValueSet) > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 163), "");

                        bIsValidationsPassed = false;
                    }
                    // If the level cannot be parsed, TryParse sets it to 0. A parent at level 3
                    // passes, giving a child at level 4; a parent at level 4 or deeper is rejected
                    // with message 165.
                    Int32.TryParse(oDataSet.Tables[0].Rows[0]["CATEGORY_LEVEL_NUMBER"].ToString(), out iRiskCategoryLavelCode);
                    if (iRiskCategoryLavelCode >= 4)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 165), "");

                        bIsValidationsPassed = false;
                    }
                }

                if (bIsValidationsPassed)
                {
                    iReturnCode = CEnumerator.ReturnCode.DBTransaction_Completed;
                }
            }
            catch (Exception oEXcep)
            {
                // An exception adds the generic message and leaves the result as
                // Operational_Fault.
                oSQLMessageList = new List<String>();
                oSQLMessageList.Add(oEXcep.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, oSQLMessageList), "");
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Out);
                oDiag = null;
                oDBManager = null;
                oSQLList = null;
                oDataSet = null;
                oSQLKeyValueSet = null;
                oSQLMessageList = null;
                pSQLMessageList = null;
            }
            return iReturnCode;
        }

        /// <summary>
        /// Inserts a new category and, on full success, returns DBTransaction_Completed and sets
        /// RISK_CATEGORY_ID on the input object.
        /// </summary>
        public CEnumerator.ReturnCode CreateRiskCategory(Wrench_DataContract.Master.RiskCategoryMaster oCreateRiskCategory)
        {
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.Operational_Fault;
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            CDBManager oDBManager = null;
            CTools oTools = null;
            List<SQL> oSQLList = null;
            DataSet oDataSet = null;
            DataSet oSQLKeyValueSet = null;
            List<String> oSQLMessageList = null;
            List<String> pSQLMessageList = null;
            String sSQLQuerry = String.Empty;
            int iRiskCategoryLavelCode = -1;
            try
            {
                int iMaxId = 0;

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.In);

                if (oCreateRiskCategory == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2),
                                    "");
                    return iReturnCode;
                }
                // Only Operational_Fault stops creation, because validation signals success with
                // DBTransaction_Completed.
                if (ValidateCreateRiskCategory(oCreateRiskCategory) == CEnumerator.ReturnCode.Operational_Fault)
                {
                    return iReturnCode;
                }
                var oRisk = new CRiskManagement(ref moBaton);
                // The id is reserved before the parent lookup and the insert, so it is taken even
                // if a later step returns early.
                iMaxId = oRisk.GetNextId(CEnumerator.Risk.Identifiers.RISK_CATEGORY_ID, 1);

                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                oSQLList = new List<SQL>();

                // The parent row is read again here to derive the new row's level. A missing
                // parent at this point adds message 177.
                if (oCreateRiskCategory.RISK_CATEGORY_PARENT_ID != null && oCreateRiskCategory.RISK_CATEGORY_PARENT_ID > 0)
                {
                    oSQLMessageList = new List<String>();
                    oSQLMessageList.Add(oCreateRiskCategory.RISK_CATEGORY_PARENT_ID.Value.ToString());
                    oSQLList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 221), Parameter = oSQLMessageList });
                    oDataSet = new DataSet();
                    oDataSet = oDBManager.GetData(oSQLList, false);
                    if (oDataSet == null || oDataSet.Tables.Count < 1 || oDataSet.Tables[0].Rows.Count < 1)
                    {

                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 177), "");
                        return iReturnCode;

                    }
                    // The new level is the parent's level plus one. For example, a parent at level
                    // 2 gives 3, and an unparsable parent level gives 0 + 1 = 1.
                    Int32.TryParse(oDataSet.Tables[0].Rows[0]["CATEGORY_LEVEL_NUMBER"].ToString(), out iRiskCategoryLavelCode);
                    ++iRiskCategoryLavelCode;
                }
                else
                {
                    // Root categories are stored at level 0.
                    iRiskCategoryLavelCode = 0;
                }
                // to add the record


                oSQLKeyValueSet = new DataSet();
                CSQLManager.MakeParm(ref oSQLKeyValueSet, "RISK_CATEGORY_ID",
                CEnumerator.DBManager.DataTypes.Int, iMaxId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                // The parent column is left out for a root, so the insert does not name it.
                if (oCreateRiskCategory.RISK_CATEGORY_PARENT_ID != null
                    && oCreateRiskCategory.RISK_CATEGORY_PARENT_ID > 0)
                {
                    CSQLManager.MakeParm(ref oSQLKeyValueSet, "RISK_CATEGORY_PARENT_ID",
                    CEnumerator.DBManager.DataTypes.Int, oCreateRiskCategory.RISK_CATEGORY_PARENT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }
                CSQLManager.MakeParm(ref oSQLKeyValueSet, "CATEGORY_LEVEL_NUMBER",
                     CEnumerator.DBManager.DataTypes.Int, iRiskCategoryLavelCode.ToString(),
                          CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oSQLKeyValueSet, "RISK_CATEGORY_CODE",
                   CEnumerator.DBManager.DataTypes.String, oCreateRiskCategory.RISK_CATEGORY_CODE,
                        CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oSQLKeyValueSet, "RISK_CATEGORY_DESC",
                   CEnumerator.DBManager.DataTypes.String, oCreateRiskCategory.RISK_CATEGORY_DESC,
                        CEnumerator.DBManager.DBOperators.Equal);

                // SL_NO is written only when it is positive.
                if (oCreateRiskCategory.SL_NO != null && oCreateRiskCategory.SL_NO > 0)
                {
                    CSQLManager.MakeParm(ref oSQLKeyValueSet, "SL_NO",
                   CEnumerator.DBManager.DataTypes.Int, oCreateRiskCategory.SL_NO.Value.ToString(),
                        CEnumerator.DBManager.DBOperators.Equal);
                }


                // The creator and last editor are both the session user, and the two timestamps
                // come from separate GetDate calls.
                CSQLManager.MakeParm(ref oSQLKeyValueSet, "CREATED_BY ",
                                               CEnumerator.DBManager.DataTypes.Int,
                                                  moBaton.iUserId.ToString(),
                                                      CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oSQLKeyValueSet, "CREATED_ON ",
                     CEnumerator.DBManager.DataTypes.DateTime,
                          oTools.GetDate(CEnumerator.TimeAccuracy.Seconds, false, CEnumerator.Utilities.CustomDateFormat.None),
                               CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oSQLKeyValueSet, "LAST_EDITED_BY ",
                                               CEnumerator.DBManager.DataTypes.Int,
                                                  moBaton.iUserId.ToString(),
                                                       CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oSQLKeyValueSet, "LAST_EDITED_ON ",
                  CEnumerator.DBManager.DataTypes.DateTime,
                      oTools.GetDate(CEnumerator.TimeAccuracy.Seconds, false, CEnumerator.Utilities.CustomDateFormat.None),
                           CEnumerator.DBManager.DBOperators.Equal);


                sSQLQuerry = CSQLManager.GetSQL("RISK_CATEGORY_MASTER", oSQLKeyValueSet);

                // The follow-up statements run only if the insert returns DBTransaction_Completed.
                // Any other result leaves Operational_Fault without a message added here.
                if (oDBManager.ExecuteSQL(sSQLQuerry) == CEnumerator.ReturnCode.DBTransaction_Completed)
                {
                    oSQLMessageList = new List<string>();
                    oSQLMessageList.Add(iMaxId.ToString());

                    pSQLMessageList = new List<string>();
                    // Template 1048 takes the new id, and template 1049 takes the new id and its
                    // level. Both are sent to ExecuteSQL as one list.
                    pSQLMessageList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 1048, oSQLMessageList));

                    oSQLMessageList = new List<string>();
                    oSQLMessageList.Add(iMaxId.ToString());
                    oSQLMessageList.Add(iRiskCategoryLavelCode.ToString());
                    pSQLMessageList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 1049, oSQLMessageList));


                    // If the follow-up batch returns Operational_Fault, the method returns without
                    // logging or setting the id, even though the insert has already run.
                    if (oDBManager.ExecuteSQL(pSQLMessageList) == CEnumerator.ReturnCode.Operational_Fault)
                    {
                        return iReturnCode;
                    }

                    // The log entry uses object 108, the same number used in the permission
                    // checks.
                    LogOperation(CEnumerator.Masters.Operations.Create,
                                108, iMaxId, "Risk category " + oCreateRiskCategory.RISK_CATEGORY_CODE + " has been created");

                    // The reserved id is written back so the caller can see which row was created.
                    oCreateRiskCategory.RISK_CATEGORY_ID = iMaxId;
                    iReturnCode = CEnumerator.ReturnCode.DBTransaction_Completed;
                }
            }
            catch (Exception oEXcep)
            {
                oSQLMessageList = new List<String>();
                oSQLMessageList.Add(oEXcep.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, oSQLMessageList), "");
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Out);
                oDiag = null;
                oDBManager = null;
                oTools = null;
                oSQLList = null;
                oDataSet = null;
                oSQLKeyValueSet = null;
                oSQLMessageList = null;
                pSQLMessageList = null;
            }
            return iReturnCode;
        }

        #endregion createRiskCategory

        #region updateRiskCategory

        /// <summary>
        /// Returns DBTransaction_Completed when the update may proceed, otherwise
        /// Operational_Fault.
        /// </summary>
        private CEnumerator.ReturnCode ValidateUpdateRiskCategory(Wrench_DataContract.Master.RiskCategoryMaster oUpdateRiskCategory)
        {
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.Operational_Fault;
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            CDBManager oDBManager = null;
            List<string> oSQLMessageList = null;
            DataSet oSQLKeyValueSet = new DataSet();
            Boolean bIsValidationsPassed = true;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.In);

                if (oUpdateRiskCategory == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2),
                                    "");
                    return iReturnCode;
                }
                // Security check
                var oSecurity = new CSecurity(ref moBaton);
                // Unlike the create check, a denied Update permission returns at once, with no
                // message added here.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.MASTERS, 108,
                    CEnumerator.Masters.Security.Update, moBaton.msLoginName, false)
                        != CEnumerator.SecurityAccess.Allow)
                {
                    bIsValidationsPassed = false;
                    return iReturnCode;
                }

                oDBManager = new CDBManager(ref moBaton);
                new CTools(ref this.moBaton);
                // An empty code skips the uniqueness check. A non-empty code must not appear on
                // any other row, whatever its parent, which is stricter than the per-parent check
                // at creation.
                if (!String.IsNullOrEmpty(oUpdateRiskCategory.RISK_CATEGORY_CODE))
                {
                    oSQLKeyValueSet = new DataSet();
                    CSQLManager.MakeParm(ref oSQLKeyValueSet, "RISK_CATEGORY_CODE",
                            CEnumerator.DBManager.DataTypes.String, oUpdateRiskCategory.RISK_CATEGORY_CODE,
                            CEnumerator.DBManager.DBOperators.Equal);

                    // A null RISK_CATEGORY_ID makes .Value throw; the catch adds the generic
                    // message and the result stays Operational_Fault.
                    CSQLManager.MakeParm(ref oSQLKeyValueSet,
                        "RISK_CATEGORY_ID",
                        CEnumerator.DBManager.DataTypes.Int,
                        oUpdateRiskCategory.RISK_CATEGORY_ID.Value.ToString(),
                        CEnumerator.DBManager.DBOperators.NotEquals);
                    if (oDBManager.GetRowCount("RISK_CATEGORY_MASTER", "RISK_CATEGORY_CODE", oSQLKeyValueSet) > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 163), "");

                        bIsValidationsPassed = false;
                    }
                }

                if (bIsValidationsPassed)
                {
                    iReturnCode = CEnumerator.ReturnCode.DBTransaction_Completed;
                }
            }
            catch (Exception oEXcep)
            {
                // An exception adds the generic message and leaves the result as
                // Operational_Fault.
                oSQLMessageList = new List<String>();
                oSQLMessageList.Add(oEXcep.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, oSQLMessageList), "");
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Out);
                oDiag = null;
                oDBManager = null;
                oSQLMessageList = null;
                oSQLKeyValueSet = null;
            }
            return iReturnCode;
        }
        #endregion updateRiskCategory
    }
}
