/*
 * Validates a genealogy settings payload before it is saved, and reports problems as messages on
 * the shared moBaton rather than by throwing. It first loads the genealogy row for GENO_KEY, which
 * gives the owner link code. That code drives the permission check for non-admin users, the choice
 * of settings table to read the stored values from, and which child collections are allowed. Each
 * basicSettings entry is then checked by CONFIG_ID, partly against the stored row, and each child
 * collection is checked for duplicate keys and for matching rows in lookup tables. Most failures
 * only clear IsAllValid so that several messages can be gathered in one pass, while a few return
 * FAILURE at once. The method also changes the input: it can add or reset config entries 203 and
 * 204, and it rewrites an empty PROJECT_ID on path entries to -2.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Genealogy;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator.Document;

namespace PelvaNix
{

    public partial class CGenealogy
    {
        #region "Admin Genealogy Setting"


        /// <summary>
        /// Returns SUCCESSFUL only when every check passes; otherwise it returns FAILURE and one or
        /// more messages have been added to moBaton.Messages. Callers should read those messages,
        /// since a FAILURE alone does not say which rule was broken. oGeno_Settings may be changed
        /// in place (config entries 203/204 and path PROJECT_IDs), so callers that save it
        /// afterwards save the adjusted values.
        /// </summary>
        private CEnumerator.ReturnCode ValidateSaveGenealogySettings(GenealogySettings oGeno_Settings)
        {
            // Starts as FAILURE and is only set to SUCCESSFUL at the end of the try block, so
            // early returns and exceptions all report FAILURE.
            CEnumerator.ReturnCode functionReturnValue = CEnumerator.ReturnCode.FAILURE;
            DataSet oParmDs = null;
            DataSet oDs = null;
            DataSet oGenoDs = null;
            DataSet oDocCheckoutPathConfigDs = null;
            // The four helpers are built on the same moBaton by ref, so they share its login name
            // and message list with this method.
            CTools oTools = new CTools(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = new CDBManager(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            List<string> oTokens = null;
            List<string> oTokens1 = null;
            List<Config> lp = null;
            string sSql = string.Empty;
            // Holds the OBJECT code of the genealogy's owner once it is read; every later
            // level-dependent branch compares against it.
            int genoFileLink = -1;
            // Name of the settings table passed as the first token to SQL 8; it is picked from
            // genoFileLink below.
            string genoTypeLocation = string.Empty;
            // Cleared by any non-fatal check, so validation keeps running and gathers every
            // message; it is tested once at the end.
            bool IsAllValid = true;
            Config oConfig = null;

            try
            {
                // Paired with the OBJECT_EXIT call in finally, which runs on every return path,
                // including the early FAILURE returns.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OBJECT_ENTRY);
                // When the separate field-level validation reports -1, the method stops here
                // before any database lookups or security checks are made.
                if ((int)ValidateDataSaveGenealogySettings(oGeno_Settings) == -1)
                {
                    return CEnumerator.ReturnCode.FAILURE;
                }
                // A missing payload or a key below 1 adds message 2 and skips every other check in
                // the else branch.
                if (oGeno_Settings == null || oGeno_Settings.GENO_KEY < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SYSTEM_ADMIN, 2));
                }
                else
                {
                    // SQL 3 is built with GENO_KEY as its only token; an empty or missing result
                    // means no genealogy row exists for the key, so the method fails at once.
                    oTokens1 = new List<string>();
                    oTokens1.Add(oGeno_Settings.GENO_KEY.ToString());
                    sSql = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 3, oTokens1);
                    oDs = oDBMgr.GetData(sSql);
                    if (oDs == null || oDs.Tables.Count == 0 || oDs.Tables[0].Rows.Count == 0)
                    {
                        IsAllValid = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SYSTEM_ADMIN, 275));
                        return CEnumerator.ReturnCode.FAILURE;
                    }
                    // The OBJECT column gives the owner type of this genealogy. If it is not an
                    // integer, TryParse sets genoFileLink to 0, not to the -1 it started with.
                    int.TryParse(oDs.Tables[0].Rows[0]["OBJECT"].ToString(), out genoFileLink);
                    //Validate security for non app admins
                    if (!oTools.IsAdminUser(moBaton.msLoginName))
                    {
                        // Non-admin users are only checked when SKIP_SECURITY is not 1; a null
                        // SKIP_SECURITY counts as not skipping.
                        if (oGeno_Settings.SKIP_SECURITY == null || oGeno_Settings.SKIP_SECURITY != 1)
                        {
                            //Check security for non app admins
                            if (genoFileLink == (int)CEnumerator.Objects.Document)
                            {
                                // Each owner type has its own security enum and geno-setting
                                // right. Access is granted only when CheckSecurity returns Allow,
                                // and a denial returns FAILURE without adding a message here.
                                // Owner codes outside these four branches get no security check at
                                // all.
                                if (oSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.Document, oGeno_Settings.GENO_KEY, CEnumerator.Document.Security.DOC_GENO_SETTING, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
                                {
                                    return CEnumerator.ReturnCode.FAILURE;
                                }
                            }
                            else if (genoFileLink == (int)CEnumerator.Objects.Task)
                            {
                                if (oSecurity.CheckSecurity<CEnumerator.Task.Security>(CEnumerator.Objects.Task, oGeno_Settings.GENO_KEY, CEnumerator.Task.Security.TASK_GENO_SETTING, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
                                {
                                    return CEnumerator.ReturnCode.FAILURE;
                                }
                            }
                            else if (genoFileLink == (int)CEnumerator.Objects.Part)
                            {
                                if (oSecurity.CheckSecurity<CEnumerator.Part.Security>(CEnumerator.Objects.Part, oGeno_Settings.GENO_KEY, CEnumerator.Part.Security.PART_GENO_SETTING, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
                                {
                                    return CEnumerator.ReturnCode.FAILURE;
                                }
                            }
                            else if (genoFileLink == (int)CEnumerator.Objects.Project)
                            {
                                if (oSecurity.CheckSecurity<CEnumerator.Project.Security>(CEnumerator.Objects.Project, oGeno_Settings.GENO_KEY, CEnumerator.Project.Security.PROJ_GENO_SETTING, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
                                {
                                    return CEnumerator.ReturnCode.FAILURE;
                                }
                            }
                        }
                    }
                    //if owner is set to Document
                    if (genoFileLink == (int)CEnumerator.Objects.Document)
                    {
                        // Same owner order as the security block above. The BOM branch compares
                        // against the literal 8 rather than an enum member, which matches case 8
                        // in the level switch further down.
                        genoTypeLocation = "DP_LEVEL_DOC";
                    }
                    //if owner is set to Task
                    else if (genoFileLink == (int)CEnumerator.Objects.Task)
                    {
                        genoTypeLocation = "DP_LEVEL_TASK";
                    }
                    //if owner is set to Part
                    else if (genoFileLink == (int)CEnumerator.Objects.Part)
                    {
                        genoTypeLocation = "DP_LEVEL_PART";
                    }
                    //if owner is set to BOM
                    else if (genoFileLink == 8)
                    {
                        genoTypeLocation = "DP_LEVEL_BOM";
                    }
                    //if owner is set to Project
                    else if (genoFileLink == (int)CEnumerator.Objects.Project)
                    {
                        genoTypeLocation = "DP_LEVEL_PROJECT";
                    }
                    // SQL 8 reads the stored settings row for this key from the chosen table. Its
                    // first row supplies GENO_CORRES, WORK_FLOW_TEAM_ID, DOC_NUM_TMPL_ID and
                    // DOC_ORIGIN_CODE. Those values stand in for any setting the payload leaves
                    // out.
                    oTokens1 = new List<string>();
                    oTokens1.Add(genoTypeLocation);
                    oTokens1.Add(oGeno_Settings.GENO_KEY.ToString());
                    sSql = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 8, oTokens1);
                    oGenoDs = oDBMgr.GetData(sSql);
                    // Only the table count is tested here, while later cases read Rows[0]
                    // directly.
                    if (oGenoDs == null || oGenoDs.Tables.Count == 0)
                    {
                        IsAllValid = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SYSTEM_ADMIN, 274, oTokens));
                        return CEnumerator.ReturnCode.FAILURE;
                    }
                    oTokens1 = new List<string>();
                    oTokens1.Add("10");
                    oTokens1.Add(genoFileLink.ToString());
                    oTokens1.Add(">");
                    oTokens1.Add("-1");
                    sSql = CSQLManager.GetSQL(CEnumerator.Modules.SYSTEM_ADMIN, 224, oTokens1);
                    oDocCheckoutPathConfigDs = oDBMgr.GetData(sSql);
                    if (oDocCheckoutPathConfigDs == null || oDocCheckoutPathConfigDs.Tables.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SYSTEM_ADMIN, 217));
                        IsAllValid = false;
                        return CEnumerator.ReturnCode.FAILURE;
                    }


                    if (oGeno_Settings.basicSettings != null && oGeno_Settings.basicSettings.Count > 0)
                    {
                        for (int i = 0; i < oGeno_Settings.basicSettings.Count; i++)
                        {
                            Config oConfigItem = oGeno_Settings.basicSettings[i];
                            switch (oConfigItem.CONFIG_ID)
                            {
                                case 312:
                                case 419:
                                    // For 312 and 419 the value selects a mode. 1 needs a
                                    // template, 2 or 3 need a non-negative 313, 4 needs a DOC_NO
                                    // property mapping, and any other value gives message 32. A
                                    // null VALUE makes this cast throw, which ends in the catch
                                    // block.
                                    switch ((int)oConfigItem.VALUE)
                                    {
                                        case 1:
                                            // lp is reset to null because it is only filled for
                                            // owner codes 0 (from entry 314) and 5 (from entry
                                            // 281). With any other owner, for example 2, lp stays
                                            // null and mode 1 always yields message 29.
                                            lp = null;
                                            if (genoFileLink == 0)
                                            {
                                                lp = oGeno_Settings.basicSettings.Where(x => x.CONFIG_ID == 314).ToList();
                                            }
                                            else if (genoFileLink == 5)
                                            {
                                                lp = oGeno_Settings.basicSettings.Where(x => x.CONFIG_ID == 281).ToList();
                                            }
                                            oParmDs = new DataSet();
                                            if (lp != null && lp.Count > 0 && lp[0].VALUE != null)
                                            {
                                                CSQLManager.MakeParm(ref oParmDs, "TEMPLATE_ID", CEnumerator.DBManager.DataTypes.CHAR, lp[0].VALUE.ToString());
                                            }
                                            // Message 29 is raised when no template value was
                                            // supplied, or when NGEN_TEMPLATE_MASTER returns a
                                            // count below 1 for the TEMPLATE_ID parameter.
                                            if (lp == null || lp.Count == 0 || lp[0].VALUE == null || oDBMgr.GetRowCount("NGEN_TEMPLATE_MASTER", "TEMPLATE_ID", oParmDs) < 1)
                                            {
                                                IsAllValid = false;
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 29));
                                            }
                                            continue;
                                        case 2:
                                        case 3:
                                            // Modes 2 and 3 share one rule. Entry 313 must exist
                                            // with a value of 0 or more, so 313 = -1 or a missing
                                            // 313 both give message 30.
                                            lp = oGeno_Settings.basicSettings.Where(x => x.CONFIG_ID == 313).ToList();
                                            if (lp == null || lp.Count == 0 || lp[0].VALUE == null || (int)lp[0].VALUE < 0)
                                            {
                                                IsAllValid = false;
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 30));
                                            }
                                            continue;
                                        case 4:
                                            // Mode 4 requires at least one property-from-file
                                            // mapping whose OBJECT_PROPERTIES is exactly "DOC_NO"
                                            // (case-sensitive string equality).
                                            if (oGeno_Settings.genoDOCMapPropFromFile == null || (oGeno_Settings.genoDOCMapPropFromFile.Where(x => x.OBJECT_PROPERTIES == "DOC_NO").ToList()).Count == 0)
                                            {
                                                IsAllValid = false;
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 31));
                                            }
                                            continue;
                                        default:
                                            IsAllValid = false;
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 32));
                                            continue;
                                    }
                                case 222:
                                    // Entries 222 and 228 only matter when their value is 1. Then
                                    // the matching checkout or copyout path list must be
                                    // non-empty, or message 33 or 34 is added.
                                    if ((int)oConfigItem.VALUE != 1)
                                    {
                                        continue;
                                    }
                                    if (oGeno_Settings.genoDOCCheckoutPathConfig == null || oGeno_Settings.genoDOCCheckoutPathConfig.Count == 0)
                                    {
                                        IsAllValid = false;
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 33, oTokens));
                                        continue;
                                    }
                                    continue;
                                case 228:
                                    if ((int)oConfigItem.VALUE != 1)
                                    {
                                        continue;
                                    }
                                    if (oGeno_Settings.genoDOCCopyoutPathConfig == null || oGeno_Settings.genoDOCCopyoutPathConfig.Count == 0)
                                    {
                                        IsAllValid = false;
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 34));
                                        continue;
                                    }
                                    continue;
                                case 202:
                                    // Entry 202 has two branches. Value 1 requires entry 204. Null
                                    // or 0 forces entries 203 and 204 to 0. Any other value falls
                                    // through both branches with no check.
                                    if (oConfigItem.VALUE != null && (int)oConfigItem.VALUE == 1)
                                    {
                                        // Find returns the first 204 entry. If it is missing,
                                        // message 35 is added. If its value is above 0, that value
                                        // must exist in CONFIG_SYS_LOV under the VALUE parameter,
                                        // or message 36 is added. A 204 value of 0 or less passes
                                        // without a lookup.
                                        Config objectNumber = oGeno_Settings.basicSettings.Find(x => x.CONFIG_ID == 204);
                                        if (objectNumber == null)
                                        {
                                            IsAllValid = false;
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 35));
                                            continue;
                                        }
                                        else if ((int)objectNumber.VALUE > 0)
                                        {
                                            oParmDs = new DataSet();
                                            CSQLManager.MakeParm(ref oParmDs, "VALUE", CEnumerator.DBManager.DataTypes.CHAR, objectNumber.VALUE.ToString());
                                            if (oDBMgr.GetRowCount("CONFIG_SYS_LOV", "CONFIG_SYS_LOV_ID", oParmDs) < 1)
                                            {
                                                IsAllValid = false;
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 36));
                                                continue;
                                            }
                                        }
                                    }
                                    else if (oConfigItem.VALUE == null || (int)oConfigItem.VALUE == 0)
                                    {
                                        // With 202 off, 203 and 204 are made consistent by setting
                                        // both to 0. A missing entry is appended with OPERATION_ID
                                        // 1 and VALUE 0; an existing one has its VALUE
                                        // overwritten. This mutates the caller's list, and the
                                        // appended entries are visited later in this loop.
                                        Config configId = oGeno_Settings.basicSettings.Find(x => x.CONFIG_ID == 203);
                                        if (configId == null)
                                        {
                                            oConfig = new Config();
                                            oConfig.CONFIG_ID = 203;
                                            oConfig.OPERATION_ID = 1;
                                            oConfig.VALUE = 0;
                                            (oGeno_Settings.basicSettings).Add(oConfig);
                                        }
                                        else
                                        {
                                            oGeno_Settings.basicSettings.Find(x => x.CONFIG_ID == 203).VALUE = 0;
                                        }
                                        Config objectNumber = oGeno_Settings.basicSettings.Find(x => x.CONFIG_ID == 204);
                                        if (objectNumber == null)
                                        {
                                            oConfig = new Config();
                                            oConfig.CONFIG_ID = 204;
                                            oConfig.OPERATION_ID = 1;
                                            oConfig.VALUE = 0;
                                            (oGeno_Settings.basicSettings).Add(oConfig);
                                        }
                                        else
                                        {
                                            oGeno_Settings.basicSettings.Find(x => x.CONFIG_ID == 204).VALUE = 0;
                                        }
                                    }
                                    continue;
                                case 203:
                                    // Value 1 requires entry 202 to be present, or message 37 is
                                    // added. The genealogy that 202's value names is then counted
                                    // in GENEALOGY with OBJECT "1" and GENO_KEY parameters; a
                                    // count below 1 gives message 38.
                                    if (oConfigItem.VALUE != null && (int)oConfigItem.VALUE == 1)
                                    {
                                        Config objectNumber = oGeno_Settings.basicSettings.Find(x => x.CONFIG_ID == 202);
                                        if (objectNumber == null)
                                        {
                                            IsAllValid = false;
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 37));
                                            continue;
                                        }
                                        else if ((int)oConfigItem.VALUE > 0)
                                        {
                                            oParmDs = new DataSet();
                                            CSQLManager.MakeParm(ref oParmDs, "OBJECT", CEnumerator.DBManager.DataTypes.CHAR, 1.ToString());
                                            CSQLManager.MakeParm(ref oParmDs, "GENO_KEY", CEnumerator.DBManager.DataTypes.CHAR, objectNumber.VALUE.ToString());
                                            if (oDBMgr.GetRowCount("GENEALOGY", "GENO_KEY", oParmDs) < 1)
                                            {
                                                IsAllValid = false;
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 38));
                                                continue;
                                            }
                                        }
                                    }
                                    continue;
                                case 208:
                                    // GENO_CORRES from the stored row is the current value of this
                                    // setting, parsed as an integer; a non-numeric value leaves it
                                    // at 0.
                                    int rGenoCorresIndex = -1;
                                    int.TryParse(oGenoDs.Tables[0].Rows[0]["GENO_CORRES"].ToString(), out rGenoCorresIndex);
                                    // Turning 208 to 1 takes the team id from entry 194 if
                                    // present, else from the stored WORK_FLOW_TEAM_ID. For a team
                                    // id above 0, SQL 17 is run with that id, and any returned row
                                    // means the combination is rejected with message 12.
                                    if (oConfigItem.VALUE != null && (int)oConfigItem.VALUE == 1)
                                    {
                                        int rRevTeamId = -1;
                                        Config tempChk = oGeno_Settings.basicSettings.Find(x => x.CONFIG_ID == 194);
                                        if (tempChk != null && tempChk.VALUE != null)
                                        {
                                            rRevTeamId = (int)tempChk.VALUE;
                                        }
                                        else
                                        {
                                            int.TryParse(oGenoDs.Tables[0].Rows[0]["WORK_FLOW_TEAM_ID"].ToString(), out rRevTeamId);
                                        }
                                        if (rRevTeamId > 0)
                                        {
                                            oTokens1 = new List<string>();
                                            oTokens1.Add(rRevTeamId.ToString());
                                            oDs = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 17, oTokens1));
                                            if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                                            {
                                                IsAllValid = false;
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 12));
                                            }
                                        }
                                    }
                                    else if (oConfigItem.VALUE != null && (int)oConfigItem.VALUE == 0 && rGenoCorresIndex == 1)
                                    {
                                        oParmDs = new DataSet();
                                        CSQLManager.MakeParm(ref oParmDs, "GENO_KEY", CEnumerator.DBManager.DataTypes.CHAR, oGeno_Settings.GENO_KEY.ToString());
                                        if (oDBMgr.GetRowCount("DOC_INFO", "GENO_KEY", oParmDs) > 0)
                                        {
                                            IsAllValid = false;
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 14));
                                        }
                                    }
                                    // The template rule below only applies when 208 actually
                                    // changes from its stored value.
                                    if (oConfigItem.VALUE == null || (int)oConfigItem.VALUE == rGenoCorresIndex)
                                    {
                                        continue;
                                    }
                                    // For a changed 208, message 15 is raised when the stored
                                    // DOC_NUM_TMPL_ID is above 0 and the payload either omits 314
                                    // or repeats the same template id. For example, stored
                                    // GENO_CORRES 0, new 208 = 1, stored template 7, and 314
                                    // absent or 314 = 7 gives message 15; 314 = 9 passes.
                                    int rDocNumTemplateId = -1;
                                    Config docNumTemplate = oGeno_Settings.basicSettings.Find(x => x.CONFIG_ID == 314);
                                    int.TryParse(oGenoDs.Tables[0].Rows[0]["DOC_NUM_TMPL_ID"].ToString(), out rDocNumTemplateId);
                                    if ((docNumTemplate == null && rDocNumTemplateId > 0) || (rDocNumTemplateId > 0 && docNumTemplate != null && docNumTemplate.VALUE != null && (int)docNumTemplate.VALUE == rDocNumTemplateId))
                                    {
                                        IsAllValid = false;
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 15));
                                    }
                                    continue;
                                case 194:
                                    //WORK_FLOW_TEAM_ID
                                    if (oConfigItem.VALUE != null && (int)oConfigItem.VALUE > 0)
                                    {
                                        // Starts at -1, so a non-numeric stored GENO_CORRES parses
                                        // to 0 and never matches 1.
                                        int rLinkCheckIndex = -1;
                                        Config tempChk = oGeno_Settings.basicSettings.Find(x => x.CONFIG_ID == 208);
                                        if (tempChk != null && tempChk.VALUE != null)
                                        {
                                            rLinkCheckIndex = (int)tempChk.VALUE;
                                        }
                                        else
                                        {
                                            int.TryParse(oGenoDs.Tables[0].Rows[0]["GENO_CORRES"].ToString(), out rLinkCheckIndex);
                                        }
                                        if (rLinkCheckIndex == 1)
                                        {
                                            oTokens1 = new List<string>();
                                            oTokens1.Add(oConfigItem.VALUE.ToString());
                                            // oParmDs is reused here to hold the SQL 17 result,
                                            // not parameters. Any row found gives message 12.
                                            oParmDs = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 17, oTokens1));
                                            if (oParmDs != null && oParmDs.Tables.Count > 0 && oParmDs.Tables[0].Rows.Count > 0)
                                            {
                                                IsAllValid = false;
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 12));
                                            }
                                        }
                                    }
                                    continue;
                                case 209:
                                    //--set it up to link with workflow. It is default off
                                    if (oConfigItem.VALUE != null && (int)oConfigItem.VALUE == 1)
                                    {
                                        // Same team lookup as case 208 with value 1. Entry 194
                                        // wins over the stored WORK_FLOW_TEAM_ID, and a row from
                                        // SQL 17 gives message 12.
                                        int rRevTeamId = -1;
                                        Config tempChk = oGeno_Settings.basicSettings.Find(x => x.CONFIG_ID == 194);
                                        if (tempChk != null && tempChk.VALUE != null)
                                        {
                                            rRevTeamId = (int)tempChk.VALUE;
                                        }
                                        else
                                        {
                                            int.TryParse(oGenoDs.Tables[0].Rows[0]["WORK_FLOW_TEAM_ID"].ToString(), out rRevTeamId);
                                        }
                                        if (rRevTeamId > 0)
                                        {
                                            oTokens1 = new List<string>();
                                            oTokens1.Add(rRevTeamId.ToString());
                                            oParmDs = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 17, oTokens1));
                                            if (oParmDs != null && oParmDs.Tables.Count > 0 && oParmDs.Tables[0].Rows.Count > 0)
                                            {
                                                IsAllValid = false;
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 12));
                                            }
                                        }
                                    }
                                    continue;
                                case 197:
                                    //--set it up to link with versioning. It is default off
                                    if (oConfigItem.VALUE != null && (int)oConfigItem.VALUE > 0)
                                    {
                                        // Effective 208 is taken from the payload first, then from
                                        // the stored GENO_CORRES. A 197 value above 0 combined
                                        // with an effective 208 of 1 gives message 13.
                                        int rLinkCheckIndex = -1;
                                        Config tempChk = oGeno_Settings.basicSettings.Find(x => x.CONFIG_ID == 208);
                                        if (tempChk != null && tempChk.VALUE != null)
                                        {
                                            rLinkCheckIndex = (int)tempChk.VALUE;
                                        }
                                        else
                                        {
                                            int.TryParse(oGenoDs.Tables[0].Rows[0]["GENO_CORRES"].ToString(), out rLinkCheckIndex);
                                        }
                                        if (rLinkCheckIndex == 1)
                                        {
                                            IsAllValid = false;
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 13));
                                        }
                                    }
                                    continue;
                                case 206:
                                    // Entry 206 passes only when 205 is present with value 1, or
                                    // when 205 is absent and the stored DOC_ORIGIN_CODE is the
                                    // string "1". For example, 205 absent with DOC_ORIGIN_CODE "0"
                                    // gives message 16, and so does 205 present with value 0.
                                    Config docLatestRevObjNum = oGeno_Settings.basicSettings.Find(x => x.CONFIG_ID == 205);
                                    if (!((docLatestRevObjNum == null || (docLatestRevObjNum.VALUE != null && (int)docLatestRevObjNum.VALUE == 1)) && (docLatestRevObjNum != null || oGenoDs.Tables[0].Rows[0]["DOC_ORIGIN_CODE"].ToString().Equals("1"))))
                                    {
                                        IsAllValid = false;
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 16));
                                    }
                                    continue;
                                case 210:  //Object Type
                                case 211: //Object Source
                                case 213: //Sync Option
                                case 214: //Genealogy Process Type
                                case 215: //Genealogy Option
                                case 216: //Genealogy Addition Option
                                case 240: //Filter WF Release check
                                case 242: //This will be DOC_STAT_REL check when there is doc status on prod
                                case 414: //WIP_CREATE_TASK
                                case 415: //AUTO_ACTIVATE_DNDRIVE_TASKS
                                case 416: //AUTO_PAUSE_DNT_OVERDUE_NON_DRIVE_TASKS
                                          //nothing to check here
                                    break;
                                // Unlisted CONFIG_IDs are accepted without any check.
                                default:
                                    continue;
                            }
                            // For the ids that break out of the switch, the effective 208 must be
                            // 1. An explicit 208 that is null or not 1 fails, and without a 208
                            // the stored GENO_CORRES must be "1". For example, an entry 210 with
                            // 208 absent and stored GENO_CORRES "0" gives message 17.
                            Config genodocmap = oGeno_Settings.basicSettings.Find(x => x.CONFIG_ID == 208);
                            if ((genodocmap != null && ((genodocmap.VALUE == null || (int)genodocmap.VALUE != 1))) || ((genodocmap == null && !oGenoDs.Tables[0].Rows[0]["GENO_CORRES"].ToString().Equals("1"))))
                            {
                                IsAllValid = false;
                                oTokens1 = new List<string>();
                                // Message 17 names the setting by the CONFIG_DESCRIPTION found in
                                // the SQL 224 result for this CONFIG_ID. When no row matches, it
                                // names the setting by its numeric id, for example "210".
                                DataRow[] selec = oDocCheckoutPathConfigDs.Tables[0].Select("CONFIG_ID = " + oConfigItem.CONFIG_ID);
                                if (selec.Length > 0)
                                {
                                    oTokens1.Add(selec[0]["CONFIG_DESCRIPTION"].ToString());
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 17, oTokens1));
                                }
                                else
                                {
                                    oTokens1.Add(oConfigItem.CONFIG_ID.ToString());
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 17, oTokens1));
                                }
                            }
                        }
                    }

                    //--should validate that the setting applies to its level
                    switch (genoFileLink)
                    {
                        //Case "Part"
                        case 2:
                        //Case "Task"
                        case 1:
                        //Case "Project"
                        case 5:
                        //Case "BOM"
                        case 8:
                            // For the non-document owner codes 2, 1, 5 and 8, any non-empty
                            // document collection gives message 2. This covers approval map,
                            // checkout and copyout paths, default keys, notification pools,
                            // resource pools and distribution options.
                            if ((oGeno_Settings.genoDOCApprMap != null && oGeno_Settings.genoDOCApprMap.Count > 0) || ((oGeno_Settings.genoDOCCheckoutPathConfig != null && oGeno_Settings.genoDOCCheckoutPathConfig.Count > 0) || ((oGeno_Settings.genoDOCCopyoutPathConfig != null && oGeno_Settings.genoDOCCopyoutPathConfig.Count > 0) || ((oGeno_Settings.genoDocDefaultGenoKey != null && oGeno_Settings.genoDocDefaultGenoKey.Count > 0) || ((oGeno_Settings.genoDOCNotificationGroupPool != null && oGeno_Settings.genoDOCNotificationGroupPool.Count > 0) || ((oGeno_Settings.genoDOCNotificationPool != null && oGeno_Settings.genoDOCNotificationPool.Count > 0) || ((oGeno_Settings.genoDOCResourceGroupPool != null && oGeno_Settings.genoDOCResourceGroupPool.Count > 0) || ((oGeno_Settings.genoDOCResourcePool != null && oGeno_Settings.genoDOCResourcePool.Count > 0) || (oGeno_Settings.genoDocDistributionOption != null && oGeno_Settings.genoDocDistributionOption.Count > 0)))))))))
                            {
                                IsAllValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 2));
                            }
                            // Property-from-file mappings are additionally refused for every one
                            // of these owners except Project. Owner code 0 and any unlisted code
                            // skip both checks.
                            if (genoFileLink != (int)CEnumerator.Objects.Project)
                            {
                                if (oGeno_Settings.genoDOCMapPropFromFile != null && oGeno_Settings.genoDOCMapPropFromFile.Count > 0)
                                {
                                    IsAllValid = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 2));
                                }
                            }
                            break;
                        //Case "Document"
                        case 0:
                            // Has nothing to set
                            break;
                    }
                    if (oGeno_Settings.genoDOCMapPropFromFile != null && oGeno_Settings.genoDOCMapPropFromFile.Count > 0)
                    {
                        // SQL 235 with token "312" returns the permitted property names in column
                        // LOV_VALUE. If the result has no table, message 39 is added and the
                        // duplicate check still runs.
                        oTokens1 = new List<string>();
                        oTokens1.Add("312");
                        sSql = CSQLManager.GetSQL(CEnumerator.Modules.SYSTEM_ADMIN, 235, oTokens1);
                        oDs = oDBMgr.GetData(sSql);
                        if (oDs != null && oDs.Tables.Count > 0)
                        {
                            for (int i = 0; i < oGeno_Settings.genoDOCMapPropFromFile.Count; i++)
                            {
                                // Single quotes are doubled so the value is a valid
                                // DataTable.Select literal; for example O'Brien becomes LOV_VALUE
                                // = 'O''Brien'. The first mapping not found returns FAILURE at
                                // once with message 40, skipping all later collection checks.
                                if (oDs.Tables[0].Select($"LOV_VALUE = '{oGeno_Settings.genoDOCMapPropFromFile[i].OBJECT_PROPERTIES?.Replace("'", "''")}'").Count() == 0)
                                {
                                    IsAllValid = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 40));
                                    return CEnumerator.ReturnCode.FAILURE;
                                }
                            }
                        }
                        else
                        {
                            IsAllValid = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 39));
                        }
                        // Entries are grouped by property name together with OPERATION_ID. For
                        // example, two DOC_NO entries both with OPERATION_ID 0 form one group of 2
                        // and produce "Object Property (DOC_NO)" in message 41; the same name with
                        // operations 0 and 1 is allowed.
                        var duplicates = from i in oGeno_Settings.genoDOCMapPropFromFile.GroupBy(i => new { i.OBJECT_PROPERTIES, i.OPERATION_ID }).Where(g => g.Count() > 1) select i.Key;
                        if (duplicates != null && duplicates.Count() > 0)
                        {
                            IsAllValid = false;
                            oTokens = new List<string>();
                            oTokens.Add("Object Property (" + string.Join(",", (from a in duplicates where true select a.OBJECT_PROPERTIES).ToArray()) + ")");
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 41, oTokens));
                        }
                    }
                    if (oGeno_Settings.genoDOCApprMap != null && oGeno_Settings.genoDOCApprMap.Count > 0)
                    {
                        // Duplicates are keyed by status code plus OPERATION_ID, and every listed
                        // code must then exist in APPROV_STAT_MSTR. Each missing code adds its own
                        // message 42 naming that code.
                        var duplicates = from i in oGeno_Settings.genoDOCApprMap.GroupBy(i => new { i.APP_STAT_CODE, i.OPERATION_ID }).Where(g => g.Count() > 1) select i.Key;
                        if (duplicates != null && duplicates.Count() > 0)
                        {
                            IsAllValid = false;
                            oTokens = new List<string>();
                            oTokens.Add("Approval Status Code (" + string.Join(",", (from a in duplicates where true select a.APP_STAT_CODE).ToArray()) + ")");
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 41, oTokens));
                        }
                        for (int i = 0; i < oGeno_Settings.genoDOCApprMap.Count; i++)
                        {
                            oParmDs = new DataSet();
                            // APP_STAT_CODE is passed as a NUMBER parameter, while most other
                            // lookups in this method pass CHAR.
                            CSQLManager.MakeParm(ref oParmDs, "APP_STAT_CODE", CEnumerator.DBManager.DataTypes.NUMBER, oGeno_Settings.genoDOCApprMap[i].APP_STAT_CODE.ToString());
                            if (oDBMgr.GetRowCount("APPROV_STAT_MSTR", "APP_STAT_CODE", oParmDs) <= 0)
                            {
                                IsAllValid = false;
                                oTokens = new List<string>();
                                oTokens.Add(oGeno_Settings.genoDOCApprMap[i].APP_STAT_CODE.ToString());
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 42, oTokens));
                            }
                        }
                    }
                    if (oGeno_Settings.genoDOCResourcePool != null && oGeno_Settings.genoDOCResourcePool.Count > 0)
                    {
                        // USER_ID is cast to int for the grouping key, so a null USER_ID would
                        // throw inside this query and end in the catch block.
                        var rDuplicates = from i in oGeno_Settings.genoDOCResourcePool.GroupBy(i => new { USER_ID = (int)i.USER_ID, i.OPERATION_ID }).Where(g => g.Count() > 1) select i.Key;
                        if (rDuplicates != null && rDuplicates.Count() > 0)
                        {
                            IsAllValid = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 64));
                        }
                        // Every entry, whatever its OPERATION_ID, must name a user that USER_MSTR
                        // returns a positive count for; each miss adds message 43.
                        for (int i = 0; i < oGeno_Settings.genoDOCResourcePool.Count; i++)
                        {
                            oParmDs = new DataSet();
                            CSQLManager.MakeParm(ref oParmDs, "USER_ID", CEnumerator.DBManager.DataTypes.CHAR, oGeno_Settings.genoDOCResourcePool[i].USER_ID.ToString());
                            if (oDBMgr.GetRowCount("USER_MSTR", "USER_ID", oParmDs) <= 0)
                            {
                                IsAllValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 43));
                            }
                        }
                        // Entries with OPERATION_ID 0 get extra rules. This user must not already
                        // have rows in DP_LEVEL_DOC_RESOURCE_POOL for this GENO_KEY (message 44),
                        // USER_TYPE must be 0 to 2 (message 45), and FLTR_WF_RES must be 0 or 1
                        // (message 46). For example, USER_TYPE 3 or a null FLTR_WF_RES each add a
                        // message.
                        List<GenoDOCResourcePool> rAddPool = oGeno_Settings.genoDOCResourcePool.Where(a => a.OPERATION_ID == 0).ToList();
                        if (rAddPool != null)
                        {
                            for (int i = 0; i < rAddPool.Count; i++)
                            {
                                oParmDs = new DataSet();
                                CSQLManager.MakeParm(ref oParmDs, "GENO_KEY", CEnumerator.DBManager.DataTypes.CHAR, oGeno_Settings.GENO_KEY.ToString());
                                CSQLManager.MakeParm(ref oParmDs, "USER_ID", CEnumerator.DBManager.DataTypes.NUMBER, rAddPool[i].USER_ID.ToString());
                                if (oDBMgr.GetRowCount("DP_LEVEL_DOC_RESOURCE_POOL", "USER_ID", oParmDs) > 0)
                                {
                                    IsAllValid = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 44));
                                }
                                if (rAddPool[i].USER_TYPE == null || rAddPool[i].USER_TYPE < 0 || rAddPool[i].USER_TYPE > 2)
                                {
                                    IsAllValid = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 45));
                                }
                                if (rAddPool[i].FLTR_WF_RES == null || rAddPool[i].FLTR_WF_RES < 0 || rAddPool[i].FLTR_WF_RES > 1)
                                {
                                    IsAllValid = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 46));
                                }
                            }
                        }
                    }
                    if (oGeno_Settings.genoDOCResourceGroupPool != null && oGeno_Settings.genoDOCResourceGroupPool.Count > 0)
                    {
                        // The same pattern as the user resource pool, keyed by GROUP_CODE. Groups
                        // are checked in USER_GROUP_MSTR (message 47) and operation 0 entries in
                        // DP_LEVEL_DOC_GRP_RESOURCE_POOL (message 48). The USER_TYPE and
                        // FLTR_WF_RES range checks reuse messages 45 and 46.
                        var rDuplicates = from i in oGeno_Settings.genoDOCResourceGroupPool.GroupBy(i => new { i.GROUP_CODE, i.OPERATION_ID }).Where(g => g.Count() > 1) select i.Key;
                        if (rDuplicates != null && rDuplicates.Count() > 0)
                        {
                            IsAllValid = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 65));
                        }
                        for (int i = 0; i < oGeno_Settings.genoDOCResourceGroupPool.Count; i++)
                        {
                            oParmDs = new DataSet();
                            CSQLManager.MakeParm(ref oParmDs, "GROUP_CODE", CEnumerator.DBManager.DataTypes.CHAR, oGeno_Settings.genoDOCResourceGroupPool[i].GROUP_CODE.ToString());
                            if (oDBMgr.GetRowCount("USER_GROUP_MSTR", "GROUP_CODE", oParmDs) <= 0)
                            {
                                IsAllValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 47));
                            }
                        }
                        List<GenoDOCResourceGroupPool> rAddPool = oGeno_Settings.genoDOCResourceGroupPool.Where(a => a.OPERATION_ID == 0).ToList();
                        if (rAddPool != null)
                        {
                            for (int i = 0; i < rAddPool.Count; i++)
                            {
                                oParmDs = new DataSet();
                                CSQLManager.MakeParm(ref oParmDs, "GENO_KEY", CEnumerator.DBManager.DataTypes.CHAR, oGeno_Settings.GENO_KEY.ToString());
                                CSQLManager.MakeParm(ref oParmDs, "GROUP_CODE", CEnumerator.DBManager.DataTypes.CHAR, rAddPool[i].GROUP_CODE.ToString());
                                if (oDBMgr.GetRowCount("DP_LEVEL_DOC_GRP_RESOURCE_POOL", "GROUP_CODE", oParmDs) > 0)
                                {
                                    IsAllValid = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 48));
                                }
                                if (rAddPool[i].USER_TYPE == null || rAddPool[i].USER_TYPE < 0 || rAddPool[i].USER_TYPE > 2)
                                {
                                    IsAllValid = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 45));
                                }
                                if (rAddPool[i].FLTR_WF_RES == null || rAddPool[i].FLTR_WF_RES < 0 || rAddPool[i].FLTR_WF_RES > 1)
                                {
                                    IsAllValid = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 46));
                                }
                            }
                        }
                    }
                    if (oGeno_Settings.genoDOCNotificationPool != null && oGeno_Settings.genoDOCNotificationPool.Count > 0)
                    {
                        var rDuplicates = from i in oGeno_Settings.genoDOCNotificationPool.GroupBy(i => new { i.USER_ID, i.OPERATION_ID }).Where(g => g.Count() > 1) select i.Key;
                        if (rDuplicates != null && rDuplicates.Count() > 0)
                        {
                            IsAllValid = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 66));
                        }
                        for (int i = 0; i < oGeno_Settings.genoDOCNotificationPool.Count; i++)
                        {
                            oParmDs = new DataSet();
                            CSQLManager.MakeParm(ref oParmDs, "USER_ID", CEnumerator.DBManager.DataTypes.CHAR, oGeno_Settings.genoDOCNotificationPool[i].USER_ID.ToString());
                            if (oDBMgr.GetRowCount("USER_MSTR", "USER_ID", oParmDs) <= 0)
                            {
                                IsAllValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 43));
                            }
                            // A CALENDAR_ID is only looked up when it has a value above 0; a null
                            // or 0 calendar is accepted, and one missing from CALENDAR_MASTER
                            // gives message 49.
                            if (oGeno_Settings.genoDOCNotificationPool[i].CALENDAR_ID.HasValue && oGeno_Settings.genoDOCNotificationPool[i].CALENDAR_ID > 0)
                            {
                                oParmDs = new DataSet();
                                CSQLManager.MakeParm(ref oParmDs, "CALENDAR_ID", CEnumerator.DBManager.DataTypes.CHAR, oGeno_Settings.genoDOCNotificationPool[i].CALENDAR_ID.ToString());
                                if (oDBMgr.GetRowCount("CALENDAR_MASTER", "CALENDAR_ID", oParmDs) <= 0)
                                {
                                    IsAllValid = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 49));
                                }
                            }
                        }
                        // Here the existence rule runs both ways. Entries with OPERATION_ID 1 or 2
                        // must already have a row in DP_LEVEL_DOC_NOTIFICATION_RESOURCE_POOL for
                        // this key and user (message 43 if not). Entries with OPERATION_ID 0 must
                        // not have one yet (message 50 if they do).
                        List<GenoDOCNotificationPool> rAddPool = oGeno_Settings.genoDOCNotificationPool.Where(a => a.OPERATION_ID == 1 || a.OPERATION_ID == 2).ToList();
                        if (rAddPool != null)
                        {
                            for (int i = 0; i < rAddPool.Count; i++)
                            {
                                oParmDs = new DataSet();
                                CSQLManager.MakeParm(ref oParmDs, "GENO_KEY", CEnumerator.DBManager.DataTypes.CHAR, oGeno_Settings.GENO_KEY.ToString());
                                CSQLManager.MakeParm(ref oParmDs, "USER_ID", CEnumerator.DBManager.DataTypes.CHAR, rAddPool[i].USER_ID.ToString());
                                if (oDBMgr.GetRowCount("DP_LEVEL_DOC_NOTIFICATION_RESOURCE_POOL", "USER_ID", oParmDs) <= 0)
                                {
                                    IsAllValid = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 43));
                                }
                            }
                        }
                        rAddPool = oGeno_Settings.genoDOCNotificationPool.Where(a => a.OPERATION_ID == 0).ToList();
                        if (rAddPool != null)
                        {
                            for (int i = 0; i < rAddPool.Count; i++)
                            {
                                oParmDs = new DataSet();
                                CSQLManager.MakeParm(ref oParmDs, "GENO_KEY", CEnumerator.DBManager.DataTypes.CHAR, oGeno_Settings.GENO_KEY.ToString());
                                CSQLManager.MakeParm(ref oParmDs, "USER_ID", CEnumerator.DBManager.DataTypes.CHAR, rAddPool[i].USER_ID.ToString());
                                if (oDBMgr.GetRowCount("DP_LEVEL_DOC_NOTIFICATION_RESOURCE_POOL", "USER_ID", oParmDs) > 0)
                                {
                                    IsAllValid = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 50));
                                }
                            }
                        }
                    }
                    if (oGeno_Settings.genoDOCNotificationGroupPool != null && oGeno_Settings.genoDOCNotificationGroupPool.Count > 0)
                    {
                        // Group notifications follow the user notification rules, using
                        // GROUP_CODE. Messages are 47 for an unknown group and 49 for an unknown
                        // calendar, 52 when an operation 1 or 2 entry has no existing row, and 51
                        // when an operation 0 entry already has one.
                        var rDuplicates = from i in oGeno_Settings.genoDOCNotificationGroupPool.GroupBy(i => new { i.GROUP_CODE, i.OPERATION_ID }).Where(g => g.Count() > 1) select i.Key;
                        if (rDuplicates != null && rDuplicates.Count() > 0)
                        {
                            IsAllValid = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 67));
                        }
                        for (int i = 0; i < oGeno_Settings.genoDOCNotificationGroupPool.Count; i++)
                        {
                            oParmDs = new DataSet();
                            CSQLManager.MakeParm(ref oParmDs, "GROUP_CODE", CEnumerator.DBManager.DataTypes.CHAR, oGeno_Settings.genoDOCNotificationGroupPool[i].GROUP_CODE.ToString());
                            if (oDBMgr.GetRowCount("USER_GROUP_MSTR", "GROUP_CODE", oParmDs) <= 0)
                            {
                                IsAllValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 47));
                            }
                            if (oGeno_Settings.genoDOCNotificationGroupPool[i].CALENDAR_ID.HasValue && oGeno_Settings.genoDOCNotificationGroupPool[i].CALENDAR_ID > 0)
                            {
                                oParmDs = new DataSet();
                                CSQLManager.MakeParm(ref oParmDs, "CALENDAR_ID", CEnumerator.DBManager.DataTypes.CHAR, oGeno_Settings.genoDOCNotificationGroupPool[i].CALENDAR_ID.ToString());
                                if (oDBMgr.GetRowCount("CALENDAR_MASTER", "CALENDAR_ID", oParmDs) <= 0)
                                {
                                    IsAllValid = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 49));
                                }
                            }
                        }
                        List<GenoDOCNotificationGroupPool> rAddPool = oGeno_Settings.genoDOCNotificationGroupPool.Where(a => a.OPERATION_ID == 1 || a.OPERATION_ID == 2).ToList();
                        if (rAddPool != null)
                        {
                            for (int i = 0; i < rAddPool.Count; i++)
                            {
                                oParmDs = new DataSet();
                                CSQLManager.MakeParm(ref oParmDs, "GENO_KEY", CEnumerator.DBManager.DataTypes.CHAR, oGeno_Settings.GENO_KEY.ToString());
                                CSQLManager.MakeParm(ref oParmDs, "GROUP_CODE", CEnumerator.DBManager.DataTypes.CHAR, rAddPool[i].GROUP_CODE.ToString());
                                if (oDBMgr.GetRowCount("DP_LEVEL_DOC_NOTIFICATION_GROUP_POOL", "GROUP_CODE", oParmDs) <= 0)
                                {
                                    IsAllValid = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 52));
                                }
                            }
                        }
                        rAddPool = oGeno_Settings.genoDOCNotificationGroupPool.Where(a => a.OPERATION_ID == 0).ToList();
                        if (rAddPool != null)
                        {
                            for (int i = 0; i < rAddPool.Count; i++)
                            {
                                oParmDs = new DataSet();
                                CSQLManager.MakeParm(ref oParmDs, "GENO_KEY", CEnumerator.DBManager.DataTypes.CHAR, oGeno_Settings.GENO_KEY.ToString());
                                CSQLManager.MakeParm(ref oParmDs, "GROUP_CODE", CEnumerator.DBManager.DataTypes.CHAR, rAddPool[i].GROUP_CODE.ToString());
                                if (oDBMgr.GetRowCount("DP_LEVEL_DOC_NOTIFICATION_GROUP_POOL", "GROUP_CODE", oParmDs) > 0)
                                {
                                    IsAllValid = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 51));
                                }
                            }
                        }
                    }
                    if (oGeno_Settings.genoDOCCheckoutPathConfig != null && oGeno_Settings.genoDOCCheckoutPathConfig.Count > 0)
                    {
                        //Check for duplicates
                        var cDuplicates = from i in oGeno_Settings.genoDOCCheckoutPathConfig.GroupBy(i => new { i.CHKOUT_PATH, i.PROJECT_ID, i.OPERATION_ID }).Where(g => g.Count() > 1) select i.Key;
                        if (cDuplicates != null && cDuplicates.Count() > 0)
                        {
                            IsAllValid = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 68));
                        }
                        for (int i = 0; i < oGeno_Settings.genoDOCCheckoutPathConfig.Count; i++)
                        {
                            //Below if loop is to take care of inheritance from global genealogy to specific project genealogy setup
                            if (oGeno_Settings.genoDOCCheckoutPathConfig[i].PROJECT_ID == null || (int)oGeno_Settings.genoDOCCheckoutPathConfig[i].PROJECT_ID == 0)
                            {
                                oGeno_Settings.genoDOCCheckoutPathConfig[i].PROJECT_ID = -2;
                                continue;
                            }
                        }
                        //inherit record entry loop
                        List<GenoDOCCheckoutPathConfig> cAddPool = oGeno_Settings.genoDOCCheckoutPathConfig.Where(a => a.OPERATION_ID == 0).ToList();
                        if (cAddPool != null)
                        {
                            for (int i = 0; i < cAddPool.Count; i++)
                            {
                                oParmDs = new DataSet();
                                CSQLManager.MakeParm(ref oParmDs, "GENO_KEY", CEnumerator.DBManager.DataTypes.CHAR, oGeno_Settings.GENO_KEY.ToString());
                                CSQLManager.MakeParm(ref oParmDs, "PROJECT_ID", CEnumerator.DBManager.DataTypes.CHAR, cAddPool[i].PROJECT_ID.ToString());
                                if (oDBMgr.GetRowCount("DOC_CHECKOUT_PATH_CONFIG", "PROJECT_ID", oParmDs) > 0)
                                {
                                    IsAllValid = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 53));
                                }
                            }
                        }
                    }
                    if (oGeno_Settings.genoDOCCopyoutPathConfig != null && oGeno_Settings.genoDOCCopyoutPathConfig.Count > 0)
                    {
                        // Duplicate copyout entries (same path, project and operation) give
                        // SYSTEM_ADMIN message 296 here, unlike the checkout block, which uses
                        // BIZ_LOGIC 68.
                        var cDuplicates = from i in oGeno_Settings.genoDOCCopyoutPathConfig.GroupBy(i => new { i.COPYOUT_PATH, i.PROJECT_ID, i.OPERATION_ID }).Where(g => g.Count() > 1) select i.Key;
                        if (cDuplicates != null && cDuplicates.Count() > 0)
                        {
                            IsAllValid = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SYSTEM_ADMIN, 296));
                        }
                        for (int i = 0; i < oGeno_Settings.genoDOCCopyoutPathConfig.Count; i++)
                        {
                            // A null or empty COPYOUT_PATH adds message 68 for each such entry,
                            // and the entry is still normalised and checked below.
                            if (oGeno_Settings.genoDOCCopyoutPathConfig[i].COPYOUT_PATH == null || oGeno_Settings.genoDOCCopyoutPathConfig[i].COPYOUT_PATH == string.Empty)
                            {
                                IsAllValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 68));
                            }
                            //Below if loop is to take care of inheritance from global genealogy to specific project genealogy setup
                            if (oGeno_Settings.genoDOCCopyoutPathConfig[i].PROJECT_ID == null || (int)oGeno_Settings.genoDOCCopyoutPathConfig[i].PROJECT_ID == 0)
                            {
                                oGeno_Settings.genoDOCCopyoutPathConfig[i].PROJECT_ID = -2;
                                continue;
                            }
                        }
                        //inherit record entry loop
                        List<GenoDOCCopyoutPathConfig> cAddPool = oGeno_Settings.genoDOCCopyoutPathConfig.Where(a => a.OPERATION_ID == 0).ToList();
                        if (cAddPool != null)
                        {
                            for (int i = 0; i < cAddPool.Count; i++)
                            {
                                oParmDs = new DataSet();
                                CSQLManager.MakeParm(ref oParmDs, "GENO_KEY", CEnumerator.DBManager.DataTypes.CHAR, oGeno_Settings.GENO_KEY.ToString());
                                CSQLManager.MakeParm(ref oParmDs, "PROJECT_ID", CEnumerator.DBManager.DataTypes.CHAR, cAddPool[i].PROJECT_ID.ToString());
                                if (oDBMgr.GetRowCount("DOC_COPYOUT_PATH_CONFIG", "PROJECT_ID", oParmDs) > 0)
                                {
                                    IsAllValid = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 54, oTokens));
                                }
                            }
                        }
                    }
                    if (oGeno_Settings.genoDocDistributionOption != null && oGeno_Settings.genoDocDistributionOption.Count > 0)
                    {
                        for (int i = 0; i < oGeno_Settings.genoDocDistributionOption.Count; i++)
                        {
                            // DOC_TYPE must match a named member of DocumentType, which is reached
                            // through the static import of CEnumerator.Document. Enum.IsDefined
                            // checks named values only, so a number with no member of its own
                            // gives message 55.
                            if (System.Enum.IsDefined(typeof(DocumentType), oGeno_Settings.genoDocDistributionOption[i].DOC_TYPE) == false)
                            {
                                IsAllValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 55));
                            }
                        }
                    }
                    if (oGeno_Settings.genoDocDefaultGenoKey != null && oGeno_Settings.genoDocDefaultGenoKey.Count > 0)
                    {
                        //Check for existing in the addpool
                        if ((oGeno_Settings.genoDocDefaultGenoKey.Where(a => a.OPERATION_ID == 1).Count()) > 0)
                        {
                            IsAllValid = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 69));
                        }
                        for (int i = 0; i < oGeno_Settings.genoDocDefaultGenoKey.Count; i++)
                        {
                            oParmDs = new DataSet();
                            // Each DEF_GENO_KEY must have a GENEALOGY row (message 57), and
                            // DEF_GENO_TYPE must be 0, 1 or 2. For example, a DEF_GENO_TYPE of
                            // null or 3 gives SYSTEM_ADMIN message 58.
                            CSQLManager.MakeParm(ref oParmDs, "GENO_KEY", CEnumerator.DBManager.DataTypes.CHAR, oGeno_Settings.genoDocDefaultGenoKey[i].DEF_GENO_KEY.ToString());
                            if (oDBMgr.GetRowCount("GENEALOGY", "GENO_KEY", oParmDs) <= 0)
                            {
                                IsAllValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 57));
                            }
                            if (oGeno_Settings.genoDocDefaultGenoKey[i].DEF_GENO_TYPE == null || oGeno_Settings.genoDocDefaultGenoKey[i].DEF_GENO_TYPE < 0 || oGeno_Settings.genoDocDefaultGenoKey[i].DEF_GENO_TYPE > 2)
                            {
                                IsAllValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SYSTEM_ADMIN, 58));
                            }
                        }
                    }
                }
                // Success requires that no check above cleared the flag; any single cleared check
                // leaves the result at FAILURE.
                if (IsAllValid)
                {
                    functionReturnValue = CEnumerator.ReturnCode.SUCCESSFUL;
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a cast of a null VALUE, becomes SYSTEM_ADMIN message 1
                // with the exception text as its token. The result stays FAILURE.
                oTokens = new List<string>() 
                { 
                    ex.Message 
                };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SYSTEM_ADMIN, 1, oTokens));
            }
            finally
            {
                // Runs on every exit, including the early returns inside the try block, so each
                // OBJECT_ENTRY diagnosis gets a matching OBJECT_EXIT.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OBJECT_EXIT);
                oTools = null;
                oDBMgr = null;
                oTokens = null;
                oDiag = null;
                oConfig = null;
                oSecurity = null;
            }

            // Reached after the try or catch completes. Early returns inside the try block leave
            // from their own return statements after finally has run.
            return functionReturnValue;
        }
    }

        #endregion
}
