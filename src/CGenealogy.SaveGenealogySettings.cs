/*
 * Saves one genealogy level's settings from a GenealogySettings request by turning each of its
 * lists into SQL statements and running them together. After validation, the level's OBJECT value
 * is read from the GENEALOGY table, and basic control settings, when given, are saved first
 * through their own call. Each later list is walked in index order, and each entry's OPERATION_ID
 * chooses one of three statements: an insert built from parameter rows, an update whose SET clause
 * comes from the parameters that were set, or a delete filled from a message template. The queued
 * statements go to ExecuteSQL in one call, and ManageLog then records the change against the
 * object id. Diagnosis runs at the start and the end, and any exception becomes an error message
 * on moBaton.
 */
using Wrench_DataContract.Genealogy;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net.Mail;
using Wrench_DataContract.Utilities;
using Wrench_DataContract;
using Newtonsoft.Json;

namespace PelvaNix
{
    /// <summary>
    /// Class to manage genealogy upstream services to store and manage data
    /// </summary>
    public partial class CGenealogy
    {
        /// <summary>
        /// Function to save genealogy settings
        /// </summary>
        /// <param name="oGenoSettings"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode SaveGenealogySettings(GenealogySettings oGenoSettings)
        {
            // eReturnCode starts as Failure, so every early return and the catch path report
            // Failure. Only the final assignment near the end of the try block turns it into
            // SuccessCompleted.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            // sMessages holds the argument list for the error text built in the catch block. It is
            // not used on the success path.
            List<String> sMessages = new List<string>();
            // oSet carries the basic settings into SaveControlSettings. It is filled only when
            // basicSettings has at least one entry, and stays empty otherwise.
            ControlSetting oSet = new ControlSetting();
            // oDataSet collects the parameters for one statement at a time. Every branch that
            // needs parameters assigns it a new DataSet before adding to it, so it never holds
            // values from more than one entry.
            DataSet oDataSet = null;
            // Each helper is constructed with a reference to moBaton. This method also reads the
            // login name, the client time zone and the message list from moBaton.
            CTools oTools = new CTools(ref moBaton);
            // oDiag is used only for the two WrenchDiagnosis calls, one at entry and one in the
            // finally block.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // oMgr does two jobs: the OBJECT lookup before any change is made, and the single
            // ExecuteSQL call at the end.
            CDBManager oMgr = new CDBManager(ref moBaton);
            // oUtil is used only to save the basic settings, and only when that list is non-empty.
            CUtility oUtil = new CUtility(ref moBaton);
            // oMaster resolves a login name from a user id. Only the insert branches of the user
            // notification pool and the user resource pool call it.
            CMaster oMaster = new CMaster(ref moBaton);
            // sParams holds the ordered arguments for one template-based statement. Each update or
            // delete branch gives it a new list before adding to it.
            List<String> sParams = null;
            // sGenoConfigPool receives every generated statement. It is given a new list again
            // just before the first section, so its contents are only the statements built below.
            List<String> sGenoConfigPool = new List<string>();
            // sSql holds the SET clause from the most recent GetSetStatement call. Each update
            // branch overwrites it before adding it as the first template argument.
            String sSql = String.Empty;
            // Both keys start at -1 so they hold a recognisable value if a lookup never assigns
            // them.
            Int32 iGENO_KEY = -1, iObjId = -1;
            // Everything from validation to logging sits in this try block, so an exception from
            // any helper or from a null field ends in the catch block instead of leaving the
            // method.
            try
            {
                // Diagnosis is triggered once here on entry, and again in the finally block on
                // every exit path, including the early returns.
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.DLL);
                // Validation runs before GENO_KEY is read from the settings, so the rest of the
                // method assumes oGenoSettings has passed ValidateSaveGenealogySettings. On
                // failure, the method returns Failure without touching the database.
                if (ValidateSaveGenealogySettings(oGenoSettings) == CEnumerator.ReturnCode.Failure)
                    return eReturnCode;

                // iGENO_KEY feeds the update and delete templates. The insert branches read
                // oGenoSettings.GENO_KEY directly instead.
                iGENO_KEY = oGenoSettings.GENO_KEY;
                // This DataSet serves only as the filter for the GetFieldValue lookup that
                // follows. The basic settings call and the sections below do not use it.
                oDataSet = new DataSet();
                // The GENO_KEY filter is built in a fresh DataSet. Each later section creates its
                // own DataSet, so parameters never leak from one statement into the next.
                CSQLManager.MakeParm(ref oDataSet, "GENO_KEY", CEnumerator.DBManager.DataTypes.NUMBER, iGENO_KEY.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                // The OBJECT column of the GENEALOGY row matching GENO_KEY is read here, before
                // any change is made. If no value comes back, iObjId keeps its initial -1, and
                // that value is what ManageLog receives.
                oMgr.GetFieldValue("GENEALOGY", "OBJECT", ref iObjId, oDataSet);


                // Basic settings are saved only when the list is non-null and holds at least one
                // entry. A null or empty list leaves the stored control settings untouched.
                if (oGenoSettings.basicSettings != null && oGenoSettings.basicSettings.Count > 0)
                {
                    // A new ControlSettingMain is assigned before its three fields are set, so
                    // those fields start from its defaults and not from any earlier contents.
                    oSet.oControlSettingMain = new ControlSettingMain();
                    // PROCESS_ID 1, OPERATION_ID 1 and OBJECT_TYPE_ID 10 are passed to
                    // SaveControlSettings exactly as given. OBJECT_ID is the level's GENO_KEY.
                    oSet.PROCESS_ID = 1;
                    oSet.oControlSettingMain.OPERATION_ID = 1;
                    // Using iGENO_KEY here ties the saved control settings to the same level that
                    // every later statement filters on.
                    oSet.oControlSettingMain.OBJECT_ID = iGENO_KEY;
                    oSet.oControlSettingMain.OBJECT_TYPE_ID = 10;
                    // oConfig refers to the caller's basicSettings list itself, because assigning
                    // a list copies only the reference.
                    oSet.oConfig = oGenoSettings.basicSettings;
                    // Basic settings are saved through a separate call before any other statement
                    // is queued. If that call fails, the method returns Failure with nothing else
                    // executed. If it succeeds and the later batch fails, the basic settings stay
                    // saved.
                    if (oUtil.SaveControlSettings(oSet) != CEnumerator.ReturnCode.SuccessCompleted)
                        return eReturnCode;
                }

                // All add, modify and delete statements for the sections below collect in this
                // single list, so they can be executed in one call at the end.
                sGenoConfigPool = new List<string>();
                // Add/Modif/Del genoDOCMapPropFromFile
                if (oGenoSettings.genoDOCMapPropFromFile != null)
                {
                    // In every section, OPERATION_ID selects the action: 0 adds a row, 1 modifies
                    // it and 2 deletes it. Entries with any other value are skipped without error.
                    for (int i = 0; i < oGenoSettings.genoDOCMapPropFromFile.Count; i++)
                    {
                        // Add Genodoc Map Prop From File
                        if (oGenoSettings.genoDOCMapPropFromFile[i].OPERATION_ID == 0)
                        {
                            // Each entry gets its own DataSet. If the previous entry's DataSet
                            // were reused, its optional columns would appear in this insert even
                            // when this entry left them null.
                            oDataSet = new DataSet();
                            // Optional columns are added only when they have a value, so a null
                            // leaves that column out of the insert.
                            if (oGenoSettings.genoDOCMapPropFromFile[i].NUMBER_FROM != null)
                                CSQLManager.MakeParm(ref oDataSet, "NUMBER_FROM", CEnumerator.DBManager.DataTypes.VARCHAR, oGenoSettings.genoDOCMapPropFromFile[i].NUMBER_FROM.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // NUMBER_FROM and NUMBER_LENGTH are sent as VARCHAR. NUMBER_TO and the
                            // two positions are sent as NUMBER.
                            if (oGenoSettings.genoDOCMapPropFromFile[i].NUMBER_LENGTH != null)
                                CSQLManager.MakeParm(ref oDataSet, "NUMBER_LENGTH", CEnumerator.DBManager.DataTypes.VARCHAR, oGenoSettings.genoDOCMapPropFromFile[i].NUMBER_LENGTH.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCMapPropFromFile[i].NUMBER_TO != null)
                                CSQLManager.MakeParm(ref oDataSet, "NUMBER_TO", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCMapPropFromFile[i].NUMBER_TO.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // POSITION_FROM and POSITION_TO are checked separately, so either one
                            // can be given without the other. Only the values that are given reach
                            // the insert.
                            if (oGenoSettings.genoDOCMapPropFromFile[i].POSITION_FROM != null)
                                CSQLManager.MakeParm(ref oDataSet, "POSITION_FROM", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCMapPropFromFile[i].POSITION_FROM.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCMapPropFromFile[i].POSITION_TO != null)
                                CSQLManager.MakeParm(ref oDataSet, "POSITION_TO", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCMapPropFromFile[i].POSITION_TO.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // The editor and the edit date are stamped from the current login. The
                            // date is taken at day accuracy.
                            CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.VARCHAR, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.Day).ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // As an example, GENO_KEY 42 with only NUMBER_TO set produces an
                            // insert with NUMBER_TO, the two edit stamps, GENO_KEY and
                            // OBJECT_PROPERTIES. The other three optional columns are left out.
                            CSQLManager.MakeParm(ref oDataSet, "GENO_KEY", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.GENO_KEY.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // OBJECT_PROPERTIES is always included, because together with GENO_KEY
                            // it identifies the row. A null value would throw here and be reported
                            // through the catch block.
                            CSQLManager.MakeParm(ref oDataSet, "OBJECT_PROPERTIES", CEnumerator.DBManager.DataTypes.VARCHAR, (oGenoSettings.genoDOCMapPropFromFile[i].OBJECT_PROPERTIES).ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // In the add branches, GetSQL is given a table name and the parameter
                            // set, and it builds the insert from the parameters that were added.
                            sGenoConfigPool.Add(CSQLManager.GetSQL("DP_LEVEL_DOC_AD_NUMBER_OPTION", oDataSet));
                        }
                        // Modif Genodoc Map Prop From File
                        else if (oGenoSettings.genoDOCMapPropFromFile[i].OPERATION_ID == 1)
                        {
                            // The modify DataSet holds only columns to change. GENO_KEY and
                            // OBJECT_PROPERTIES are not added to it, because they reach the
                            // template as WHERE arguments.
                            oDataSet = new DataSet();
                            // This modify does not check whether any parameter was added, unlike
                            // the notification pool branches. The two edit stamps are always added
                            // below, so the SET clause always has at least two columns.
                            if (oGenoSettings.genoDOCMapPropFromFile[i].NUMBER_FROM != null)
                                CSQLManager.MakeParm(ref oDataSet, "NUMBER_FROM", CEnumerator.DBManager.DataTypes.VARCHAR, oGenoSettings.genoDOCMapPropFromFile[i].NUMBER_FROM.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCMapPropFromFile[i].NUMBER_LENGTH != null)
                                CSQLManager.MakeParm(ref oDataSet, "NUMBER_LENGTH", CEnumerator.DBManager.DataTypes.VARCHAR, oGenoSettings.genoDOCMapPropFromFile[i].NUMBER_LENGTH.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCMapPropFromFile[i].NUMBER_TO != null)
                                CSQLManager.MakeParm(ref oDataSet, "NUMBER_TO", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCMapPropFromFile[i].NUMBER_TO.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCMapPropFromFile[i].POSITION_FROM != null)
                                CSQLManager.MakeParm(ref oDataSet, "POSITION_FROM", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCMapPropFromFile[i].POSITION_FROM.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCMapPropFromFile[i].POSITION_TO != null)
                                CSQLManager.MakeParm(ref oDataSet, "POSITION_TO", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCMapPropFromFile[i].POSITION_TO.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // As an example, an entry with only POSITION_FROM set gives a SET
                            // clause of POSITION_FROM, LAST_EDITED_BY and LAST_EDITED_ON. The
                            // other numbering columns keep their stored values.
                            CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.VARCHAR, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.Day).ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // The SET clause is built only from the parameters added above, so a
                            // null field keeps its stored value instead of being cleared. The
                            // client time zone is passed along with the parameters.
                            sSql = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet);
                            // A new list is needed here. Adding to the previous entry's list would
                            // shift every argument position in the template.
                            sParams = new List<string>();
                            sParams.Add(sSql);
                            // The parameter order matters to the message template: the SET clause
                            // first, then GENO_KEY, then the row key.
                            sParams.Add(iGENO_KEY.ToString());
                            sParams.Add((oGenoSettings.genoDOCMapPropFromFile[i].OBJECT_PROPERTIES).ToString());
                            // This GetSQL overload takes a module, a message area and ordered
                            // arguments, and fills the named template. It does not build the
                            // statement from a DataSet.
                            sGenoConfigPool.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGY, CDBMessageAreas.UPDATE_DOC_AD_NUMBER_OPTION, sParams));
                        }
                        // Del Genodoc Map Prop From File
                        else if (oGenoSettings.genoDOCMapPropFromFile[i].OPERATION_ID == 2)
                        {
                            // A delete needs only GENO_KEY and the row key, in that order.
                            sParams = new List<string>();
                            // A delete adds no edit stamps, so the row is removed without
                            // recording who removed it in this table.
                            sParams.Add(iGENO_KEY.ToString());
                            sParams.Add((oGenoSettings.genoDOCMapPropFromFile[i].OBJECT_PROPERTIES).ToString());
                            // Statements are queued in list order, so a list that adds and then
                            // deletes the same OBJECT_PROPERTIES queues the insert before the
                            // delete.
                            sGenoConfigPool.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGY, CDBMessageAreas.DELETE_DOC_AD_NUMBER_OPTION, sParams));
                        }
                    }
                }

                // Add/Modif/Del genoDOCApprMap
                if (oGenoSettings.genoDOCApprMap != null)
                {
                    // The approval map section has the same add, modify and delete shape as the
                    // numbering section, but it writes no edit stamps.
                    for (int i = 0; i < oGenoSettings.genoDOCApprMap.Count; i++)
                    {
                        // Add Genodoc approval Map
                        if (oGenoSettings.genoDOCApprMap[i].OPERATION_ID == 0)
                        {
                            // Each approval insert starts from an empty DataSet, so only this
                            // entry's columns reach the insert.
                            oDataSet = new DataSet();
                            // DESCRIPTION and CLIENT_CODE are not null-checked, so both must be
                            // present when adding or modifying an approval mapping.
                            CSQLManager.MakeParm(ref oDataSet, "DESCRIPTION", CEnumerator.DBManager.DataTypes.VARCHAR, oGenoSettings.genoDOCApprMap[i].DESCRIPTION.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oDataSet, "CLIENT_CODE", CEnumerator.DBManager.DataTypes.VARCHAR, oGenoSettings.genoDOCApprMap[i].CLIENT_CODE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // RESPONSE_VALUE, FIRST_ANTICIPATED and REVISION_REQUIRED are each
                            // optional and sent as NUMBER. A null leaves the column out of the
                            // insert.
                            if (oGenoSettings.genoDOCApprMap[i].RESPONSE_VALUE != null)
                                CSQLManager.MakeParm(ref oDataSet, "RESPONSE_VALUE", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCApprMap[i].RESPONSE_VALUE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCApprMap[i].FIRST_ANTICIPATED != null)
                                CSQLManager.MakeParm(ref oDataSet, "FIRST_ANTICIPATED", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCApprMap[i].FIRST_ANTICIPATED.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCApprMap[i].REVISION_REQUIRED != null)
                                CSQLManager.MakeParm(ref oDataSet, "REVISION_REQUIRED", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCApprMap[i].REVISION_REQUIRED.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // The level key comes from oGenoSettings.GENO_KEY, which is the value
                            // that was copied into iGENO_KEY at the start.
                            CSQLManager.MakeParm(ref oDataSet, "GENO_KEY", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.GENO_KEY.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // APP_STAT_CODE is the row key for approval mappings. It is required
                            // for add, modify and delete.
                            CSQLManager.MakeParm(ref oDataSet, "APP_STAT_CODE", CEnumerator.DBManager.DataTypes.VARCHAR, oGenoSettings.genoDOCApprMap[i].APP_STAT_CODE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // The insert targets DP_LEVEL_DOC_APPR_MAP, and its column list is
                            // exactly the parameters added above.
                            sGenoConfigPool.Add(CSQLManager.GetSQL("DP_LEVEL_DOC_APPR_MAP", oDataSet));
                        }
                        // Modif Genodoc approval Map
                        else if (oGenoSettings.genoDOCApprMap[i].OPERATION_ID == 1)
                        {
                            // DESCRIPTION and CLIENT_CODE are always added below, so the approval
                            // SET clause is never empty and no row-count check is needed.
                            oDataSet = new DataSet();
                            CSQLManager.MakeParm(ref oDataSet, "DESCRIPTION", CEnumerator.DBManager.DataTypes.VARCHAR, oGenoSettings.genoDOCApprMap[i].DESCRIPTION.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oDataSet, "CLIENT_CODE", CEnumerator.DBManager.DataTypes.VARCHAR, oGenoSettings.genoDOCApprMap[i].CLIENT_CODE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCApprMap[i].RESPONSE_VALUE != null)
                                CSQLManager.MakeParm(ref oDataSet, "RESPONSE_VALUE", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCApprMap[i].RESPONSE_VALUE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCApprMap[i].FIRST_ANTICIPATED != null)
                                CSQLManager.MakeParm(ref oDataSet, "FIRST_ANTICIPATED", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCApprMap[i].FIRST_ANTICIPATED.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCApprMap[i].REVISION_REQUIRED != null)
                                CSQLManager.MakeParm(ref oDataSet, "REVISION_REQUIRED", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCApprMap[i].REVISION_REQUIRED.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // As an example, an entry with only REVISION_REQUIRED set among the
                            // optional fields gives a SET clause of DESCRIPTION, CLIENT_CODE and
                            // REVISION_REQUIRED.
                            sSql = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet);
                            sParams = new List<string>();
                            sParams.Add(sSql);
                            sParams.Add(iGENO_KEY.ToString());
                            // The approval row to update is matched by GENO_KEY together with
                            // APP_STAT_CODE.
                            sParams.Add(oGenoSettings.genoDOCApprMap[i].APP_STAT_CODE.ToString());
                            // The filled UPDATE_DOC_APPR_MAP template is only queued here. It runs
                            // together with all other statements in the final batch.
                            sGenoConfigPool.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGY, CDBMessageAreas.UPDATE_DOC_APPR_MAP, sParams));
                        }
                        // Del Genodoc approval Map
                        else if (oGenoSettings.genoDOCApprMap[i].OPERATION_ID == 2)
                        {
                            // The approval delete reads only APP_STAT_CODE from the entry.
                            // DESCRIPTION, CLIENT_CODE and the flags are ignored.
                            sParams = new List<string>();
                            sParams.Add(iGENO_KEY.ToString());
                            sParams.Add(oGenoSettings.genoDOCApprMap[i].APP_STAT_CODE.ToString());
                            // A null APP_STAT_CODE throws on ToString before the delete is queued,
                            // and the whole request then ends in the catch block.
                            sGenoConfigPool.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGY, CDBMessageAreas.DELETE_DOC_APPR_MAP, sParams));
                        }
                    }
                }

                // Add/Modif/Del genoDOCCopyoutPathConfig
                if (oGenoSettings.genoDOCCopyoutPathConfig != null)
                {
                    // Copy-out path entries are keyed by PROJECT_ID within the level, and they
                    // support add, modify and delete.
                    for (int i = 0; i < oGenoSettings.genoDOCCopyoutPathConfig.Count; i++)
                    {
                        // Add copy out path config
                        if (oGenoSettings.genoDOCCopyoutPathConfig[i].OPERATION_ID == 0)
                        {
                            // A new DataSet for each copy-out insert keeps the previous entry's
                            // path out of this one.
                            oDataSet = new DataSet();
                            // Both path columns are always written, so COPYOUT_PATH and
                            // IS_OVERRIDE_PATH must be non-null for add and modify.
                            CSQLManager.MakeParm(ref oDataSet, "COPYOUT_PATH", CEnumerator.DBManager.DataTypes.VARCHAR, oGenoSettings.genoDOCCopyoutPathConfig[i].COPYOUT_PATH.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oDataSet, "IS_OVERRIDE_PATH", CEnumerator.DBManager.DataTypes.VARCHAR, oGenoSettings.genoDOCCopyoutPathConfig[i].IS_OVERRIDE_PATH.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // GENO_KEY and PROJECT_ID together form the row's identity for the
                            // later update and delete templates.
                            CSQLManager.MakeParm(ref oDataSet, "GENO_KEY", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.GENO_KEY.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // PROJECT_ID identifies the copy-out path row within the level.
                            CSQLManager.MakeParm(ref oDataSet, "PROJECT_ID", CEnumerator.DBManager.DataTypes.VARCHAR, oGenoSettings.genoDOCCopyoutPathConfig[i].PROJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // The insert targets DOC_COPYOUT_PATH_CONFIG with exactly four
                            // columns, because nothing in this branch is optional.
                            sGenoConfigPool.Add(CSQLManager.GetSQL("DOC_COPYOUT_PATH_CONFIG", oDataSet));
                        }
                        // Modif copy out path config
                        else if (oGenoSettings.genoDOCCopyoutPathConfig[i].OPERATION_ID == 1)
                        {
                            // Both path columns are always added, so the copy-out SET clause
                            // always has two columns and no row-count check is needed.
                            oDataSet = new DataSet();
                            CSQLManager.MakeParm(ref oDataSet, "COPYOUT_PATH", CEnumerator.DBManager.DataTypes.VARCHAR, oGenoSettings.genoDOCCopyoutPathConfig[i].COPYOUT_PATH.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oDataSet, "IS_OVERRIDE_PATH", CEnumerator.DBManager.DataTypes.VARCHAR, oGenoSettings.genoDOCCopyoutPathConfig[i].IS_OVERRIDE_PATH.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // As an example, the SET clause here always names COPYOUT_PATH and
                            // IS_OVERRIDE_PATH, even when only one of them differs from the stored
                            // row.
                            sSql = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet);
                            sParams = new List<string>();
                            sParams.Add(sSql);
                            sParams.Add(iGENO_KEY.ToString());
                            // The copy-out row to update is matched by GENO_KEY together with
                            // PROJECT_ID.
                            sParams.Add(oGenoSettings.genoDOCCopyoutPathConfig[i].PROJECT_ID.ToString());
                            // The arguments follow the shared template order: the SET clause, then
                            // GENO_KEY, then PROJECT_ID.
                            sGenoConfigPool.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGY, CDBMessageAreas.UPDATE_DOC_COPYOUT_PATH_CONFIG, sParams));
                        }
                        // Del copy out path config
                        else if (oGenoSettings.genoDOCCopyoutPathConfig[i].OPERATION_ID == 2)
                        {
                            // A copy-out delete needs only the level and PROJECT_ID. The path
                            // values on the entry are not read.
                            sParams = new List<string>();
                            sParams.Add(iGENO_KEY.ToString());
                            sParams.Add(oGenoSettings.genoDOCCopyoutPathConfig[i].PROJECT_ID.ToString());
                            sGenoConfigPool.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGY, CDBMessageAreas.DELETE_DOC_COPYOUT_PATH_CONFIG, sParams));
                        }
                    }
                }

                // Add/Modif/Del genoDOCCheckoutPathConfig
                if (oGenoSettings.genoDOCCheckoutPathConfig != null)
                {
                    // Check-out path entries mirror copy-out entries, but they write CHKOUT_PATH
                    // and use the check-out tables and templates.
                    for (int i = 0; i < oGenoSettings.genoDOCCheckoutPathConfig.Count; i++)
                    {
                        // Add check out path config
                        if (oGenoSettings.genoDOCCheckoutPathConfig[i].OPERATION_ID == 0)
                        {
                            // Each check-out insert starts from an empty DataSet.
                            oDataSet = new DataSet();
                            // Check-out paths follow the same rules as copy-out paths. Both
                            // columns are required, and PROJECT_ID is the row key.
                            CSQLManager.MakeParm(ref oDataSet, "CHKOUT_PATH", CEnumerator.DBManager.DataTypes.VARCHAR, oGenoSettings.genoDOCCheckoutPathConfig[i].CHKOUT_PATH.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oDataSet, "IS_OVERRIDE_PATH", CEnumerator.DBManager.DataTypes.VARCHAR, oGenoSettings.genoDOCCheckoutPathConfig[i].IS_OVERRIDE_PATH.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // GENO_KEY is always written, so every check-out row belongs to the
                            // level being saved.
                            CSQLManager.MakeParm(ref oDataSet, "GENO_KEY", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.GENO_KEY.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oDataSet, "PROJECT_ID", CEnumerator.DBManager.DataTypes.VARCHAR, oGenoSettings.genoDOCCheckoutPathConfig[i].PROJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // The insert targets DOC_CHECKOUT_PATH_CONFIG with four fixed columns.
                            sGenoConfigPool.Add(CSQLManager.GetSQL("DOC_CHECKOUT_PATH_CONFIG", oDataSet));
                        }
                        // Modif check out path config
                        else if (oGenoSettings.genoDOCCheckoutPathConfig[i].OPERATION_ID == 1)
                        {
                            // CHKOUT_PATH and IS_OVERRIDE_PATH are always added, so this update
                            // never has an empty SET clause.
                            oDataSet = new DataSet();
                            CSQLManager.MakeParm(ref oDataSet, "CHKOUT_PATH", CEnumerator.DBManager.DataTypes.VARCHAR, oGenoSettings.genoDOCCheckoutPathConfig[i].CHKOUT_PATH.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oDataSet, "IS_OVERRIDE_PATH", CEnumerator.DBManager.DataTypes.VARCHAR, oGenoSettings.genoDOCCheckoutPathConfig[i].IS_OVERRIDE_PATH.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // The client time zone goes in with the parameters, as in every other
                            // update branch.
                            sSql = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet);
                            sParams = new List<string>();
                            sParams.Add(sSql);
                            sParams.Add(iGENO_KEY.ToString());
                            // The check-out row to update is matched by GENO_KEY together with
                            // PROJECT_ID.
                            sParams.Add(oGenoSettings.genoDOCCheckoutPathConfig[i].PROJECT_ID.ToString());
                            // The queued update matches the row by GENO_KEY and PROJECT_ID, in
                            // that argument order after the SET clause.
                            sGenoConfigPool.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGY, CDBMessageAreas.UPDATE_DOC_CHECKOUT_PATH_CONFIG, sParams));
                        }
                        // Del check out path config
                        else if (oGenoSettings.genoDOCCheckoutPathConfig[i].OPERATION_ID == 2)
                        {
                            // The check-out delete is keyed the same way as the update, by
                            // GENO_KEY and PROJECT_ID.
                            sParams = new List<string>();
                            sParams.Add(iGENO_KEY.ToString());
                            sParams.Add(oGenoSettings.genoDOCCheckoutPathConfig[i].PROJECT_ID.ToString());
                            sGenoConfigPool.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGY, CDBMessageAreas.DELETE_DOC_CHECKOUT_PATH_CONFIG, sParams));
                        }
                    }
                }

                // Add/Modif/Del genoDOCNotificationPool
                if (oGenoSettings.genoDOCNotificationPool != null)
                {
                    // User notification pool entries are keyed by USER_ID. Their flags are all
                    // optional numbers.
                    for (int i = 0; i < oGenoSettings.genoDOCNotificationPool.Count; i++)
                    {
                        // Add notification pool
                        if (oGenoSettings.genoDOCNotificationPool[i].OPERATION_ID == 0)
                        {
                            // Each notification insert starts from an empty DataSet, so a flag
                            // left null on this entry is left out of the insert.
                            oDataSet = new DataSet();
                            // Every notification flag is optional. Only the flags that are set go
                            // into the insert.
                            if (oGenoSettings.genoDOCNotificationPool[i].FILTER_PROJECTS != null)
                                CSQLManager.MakeParm(ref oDataSet, "FILTER_PROJECTS", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationPool[i].FILTER_PROJECTS.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // Each NOTIFY flag is checked on its own. Any mix of set and unset
                            // flags is accepted, including none at all.
                            if (oGenoSettings.genoDOCNotificationPool[i].NOTIFY_ON_ADD != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_ON_ADD", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationPool[i].NOTIFY_ON_ADD.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCNotificationPool[i].NOTIFY_ON_EDIT != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_ON_EDIT", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationPool[i].NOTIFY_ON_EDIT.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCNotificationPool[i].NOTIFY_ON_OBSOLETE != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_ON_OBSOLETE", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationPool[i].NOTIFY_ON_OBSOLETE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCNotificationPool[i].NOTIFY_ON_REVOKE != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_ON_REVOKE", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationPool[i].NOTIFY_ON_REVOKE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCNotificationPool[i].NOTIFY_ON_RELEASE != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_ON_RELEASE", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationPool[i].NOTIFY_ON_RELEASE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCNotificationPool[i].NOTIFY_ON_CLENT_COMMENT != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_ON_CLENT_COMMENT", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationPool[i].NOTIFY_ON_CLENT_COMMENT.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCNotificationPool[i].NOTIFY_ON_LIVE_COMMENT_EXPIRY != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_ON_LIVE_COMMENT_EXPIRY", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationPool[i].NOTIFY_ON_LIVE_COMMENT_EXPIRY.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // NOTIFY_DOC_MODIFIED_USERS is the last optional user flag. The group
                            // pool below adds three more after it.
                            if (oGenoSettings.genoDOCNotificationPool[i].NOTIFY_DOC_MODIFIED_USERS != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_DOC_MODIFIED_USERS", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationPool[i].NOTIFY_DOC_MODIFIED_USERS.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // GENO_KEY and USER_ID are always written, so an insert with every
                            // flag null still creates a row with just the keys and the login name.
                            CSQLManager.MakeParm(ref oDataSet, "GENO_KEY", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.GENO_KEY.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // The user pool row is keyed by USER_ID. USER_ID is cast to int to
                            // look up the login name, so it must be present.
                            CSQLManager.MakeParm(ref oDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.NUMBER, (oGenoSettings.genoDOCNotificationPool[i].USER_ID).ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // The login name is looked up when the row is added and stored
                            // alongside the id. Later updates do not refresh it.
                            CSQLManager.MakeParm(ref oDataSet, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.VARCHAR, oMaster.GetUserLoginName((int)oGenoSettings.genoDOCNotificationPool[i].USER_ID), CEnumerator.DBManager.DBOperators.EQUALS);
                            // As an example, an entry with USER_ID 7 and only NOTIFY_ON_ADD set
                            // produces an insert of NOTIFY_ON_ADD, GENO_KEY, USER_ID 7 and the
                            // login name looked up for user 7.
                            sGenoConfigPool.Add(CSQLManager.GetSQL("DP_LEVEL_DOC_NOTIFICATION_RESOURCE_POOL", oDataSet));
                        }
                        // Modif notification pool
                        else if (oGenoSettings.genoDOCNotificationPool[i].OPERATION_ID == 1)
                        {
                            // The modify DataSet holds only the flags that were set. USER_ID goes
                            // to the template instead of the SET clause.
                            oDataSet = new DataSet();
                            if (oGenoSettings.genoDOCNotificationPool[i].FILTER_PROJECTS != null)
                                CSQLManager.MakeParm(ref oDataSet, "FILTER_PROJECTS", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationPool[i].FILTER_PROJECTS.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCNotificationPool[i].NOTIFY_ON_ADD != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_ON_ADD", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationPool[i].NOTIFY_ON_ADD.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCNotificationPool[i].NOTIFY_ON_EDIT != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_ON_EDIT", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationPool[i].NOTIFY_ON_EDIT.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCNotificationPool[i].NOTIFY_ON_OBSOLETE != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_ON_OBSOLETE", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationPool[i].NOTIFY_ON_OBSOLETE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCNotificationPool[i].NOTIFY_ON_REVOKE != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_ON_REVOKE", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationPool[i].NOTIFY_ON_REVOKE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCNotificationPool[i].NOTIFY_ON_RELEASE != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_ON_RELEASE", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationPool[i].NOTIFY_ON_RELEASE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCNotificationPool[i].NOTIFY_ON_CLENT_COMMENT != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_ON_CLENT_COMMENT", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationPool[i].NOTIFY_ON_CLENT_COMMENT.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCNotificationPool[i].NOTIFY_ON_LIVE_COMMENT_EXPIRY != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_ON_LIVE_COMMENT_EXPIRY", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationPool[i].NOTIFY_ON_LIVE_COMMENT_EXPIRY.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCNotificationPool[i].NOTIFY_DOC_MODIFIED_USERS != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_DOC_MODIFIED_USERS", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationPool[i].NOTIFY_DOC_MODIFIED_USERS.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // A modify with no flags set would produce an empty SET clause, so no
                            // update is queued and the entry is skipped.
                            if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                            {
                                // As an example, an entry with only NOTIFY_ON_EDIT set gives a
                                // one-column SET clause, and the other flags keep their stored
                                // values.
                                sSql = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet);
                                sParams = new List<string>();
                                sParams.Add(sSql);
                                sParams.Add(iGENO_KEY.ToString());
                                // The user notification row to update is matched by GENO_KEY
                                // together with USER_ID.
                                sParams.Add(oGenoSettings.genoDOCNotificationPool[i].USER_ID.ToString());
                                // The user notification row is matched by GENO_KEY and USER_ID.
                                // The stored LOGIN_NAME is not part of the update.
                                sGenoConfigPool.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGY, CDBMessageAreas.UPDATE_DOC_NOTIFICATION_RESOURCE_POOL, sParams));
                            }
                        }
                        // Del notification pool
                        else if (oGenoSettings.genoDOCNotificationPool[i].OPERATION_ID == 2)
                        {
                            // The user notification delete does not look up a login name. It needs
                            // only the two key values.
                            sParams = new List<string>();
                            sParams.Add(iGENO_KEY.ToString());
                            sParams.Add(oGenoSettings.genoDOCNotificationPool[i].USER_ID.ToString());
                            // The delete is queued after any earlier entries of this list and runs
                            // in that position within the batch.
                            sGenoConfigPool.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGY, CDBMessageAreas.DELETE_DOC_NOTIFICATION_RESOURCE_POOL, sParams));
                        }
                    }
                }

                // Add/Modif/Del genoDOCNotificationGroupPool
                if (oGenoSettings.genoDOCNotificationGroupPool != null)
                {
                    // Group notification entries are keyed by GROUP_CODE and store no login name.
                    for (int i = 0; i < oGenoSettings.genoDOCNotificationGroupPool.Count; i++)
                    {
                        // Add notification pool
                        if (oGenoSettings.genoDOCNotificationGroupPool[i].OPERATION_ID == 0)
                        {
                            // Each group insert starts from an empty DataSet.
                            oDataSet = new DataSet();
                            if (oGenoSettings.genoDOCNotificationGroupPool[i].FILTER_PROJECTS != null)
                                CSQLManager.MakeParm(ref oDataSet, "FILTER_PROJECTS", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationGroupPool[i].FILTER_PROJECTS.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_ADD != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_ON_ADD", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_ADD.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_EDIT != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_ON_EDIT", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_EDIT.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_OBSOLETE != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_ON_OBSOLETE", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_OBSOLETE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_REVOKE != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_ON_REVOKE", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_REVOKE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_RELEASE != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_ON_RELEASE", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_RELEASE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_CLENT_COMMENT != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_ON_CLENT_COMMENT", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_CLENT_COMMENT.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_LIVE_COMMENT_EXPIRY != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_ON_LIVE_COMMENT_EXPIRY", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_LIVE_COMMENT_EXPIRY.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_DOC_MODIFIED_USERS != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_DOC_MODIFIED_USERS", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_DOC_MODIFIED_USERS.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // Group pools carry three more flags than user pools: delete, replace
                            // and check-in.
                            if (oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_DELETE != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_ON_DELETE", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_DELETE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_REPLACE != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_ON_REPLACE", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_REPLACE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_CHECKIN != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_ON_CHECKIN", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_CHECKIN.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // GENO_KEY and GROUP_CODE are always written, so a group row is
                            // created even when every flag is null.
                            CSQLManager.MakeParm(ref oDataSet, "GENO_KEY", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.GENO_KEY.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // GROUP_CODE is the row key for group pools and is always written.
                            CSQLManager.MakeParm(ref oDataSet, "GROUP_CODE", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationGroupPool[i].GROUP_CODE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // The insert targets DP_LEVEL_DOC_NOTIFICATION_GROUP_POOL, and its
                            // columns are the keys plus whichever of the twelve flags were set.
                            sGenoConfigPool.Add(CSQLManager.GetSQL("DP_LEVEL_DOC_NOTIFICATION_GROUP_POOL", oDataSet));
                        }
                        // Modif notification pool
                        else if (oGenoSettings.genoDOCNotificationGroupPool[i].OPERATION_ID == 1)
                        {
                            // The modify DataSet holds only the flags set on this entry. It can
                            // stay empty, which the check below handles.
                            oDataSet = new DataSet();
                            if (oGenoSettings.genoDOCNotificationGroupPool[i].FILTER_PROJECTS != null)
                                CSQLManager.MakeParm(ref oDataSet, "FILTER_PROJECTS", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationGroupPool[i].FILTER_PROJECTS.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_ADD != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_ON_ADD", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_ADD.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_EDIT != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_ON_EDIT", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_EDIT.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_OBSOLETE != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_ON_OBSOLETE", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_OBSOLETE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_REVOKE != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_ON_REVOKE", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_REVOKE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_RELEASE != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_ON_RELEASE", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_RELEASE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_CLENT_COMMENT != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_ON_CLENT_COMMENT", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_CLENT_COMMENT.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_LIVE_COMMENT_EXPIRY != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_ON_LIVE_COMMENT_EXPIRY", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_LIVE_COMMENT_EXPIRY.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_DOC_MODIFIED_USERS != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_DOC_MODIFIED_USERS", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_DOC_MODIFIED_USERS.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_DELETE != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_ON_DELETE", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_DELETE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_REPLACE != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_ON_REPLACE", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_REPLACE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_CHECKIN != null)
                                CSQLManager.MakeParm(ref oDataSet, "NOTIFY_ON_CHECKIN", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCNotificationGroupPool[i].NOTIFY_ON_CHECKIN.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // As with user pools, a group modify with no flags set is skipped
                            // instead of issuing an empty update.
                            if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                            {
                                // As an example, an entry with only NOTIFY_ON_CHECKIN set updates
                                // that single flag for the group and leaves the other eleven
                                // unchanged.
                                sSql = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet);
                                sParams = new List<string>();
                                sParams.Add(sSql);
                                sParams.Add(iGENO_KEY.ToString());
                                // GROUP_CODE is the third argument, after the SET clause and
                                // GENO_KEY.
                                sParams.Add(oGenoSettings.genoDOCNotificationGroupPool[i].GROUP_CODE.ToString());
                                // The group update template is queued only when at least one flag
                                // was given.
                                sGenoConfigPool.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGY, CDBMessageAreas.UPDATE_DOC_NOTIFICATION_GROUP_POOL, sParams));
                            }
                        }
                        // Del notification pool
                        else if (oGenoSettings.genoDOCNotificationGroupPool[i].OPERATION_ID == 2)
                        {
                            // The group delete is keyed by GENO_KEY and GROUP_CODE.
                            sParams = new List<string>();
                            sParams.Add(iGENO_KEY.ToString());
                            sParams.Add(oGenoSettings.genoDOCNotificationGroupPool[i].GROUP_CODE.ToString());
                            sGenoConfigPool.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGY, CDBMessageAreas.DELETE_DOC_NOTIFICATION_GROUP_POOL, sParams));
                        }
                    }
                }

                // Add/Modif/Del genoDOCResourcePool
                if (oGenoSettings.genoDOCResourcePool != null)
                {
                    // User resource pool entries are keyed by USER_ID and store a login name when
                    // they are added, like user notification entries.
                    for (int i = 0; i < oGenoSettings.genoDOCResourcePool.Count; i++)
                    {
                        // Add default Resource pool
                        if (oGenoSettings.genoDOCResourcePool[i].OPERATION_ID == 0)
                        {
                            // Each resource insert starts from an empty DataSet.
                            oDataSet = new DataSet();
                            // FLTR_WF_RES is optional. USER_TYPE is always written and must be
                            // present.
                            if (oGenoSettings.genoDOCResourcePool[i].FLTR_WF_RES != null)
                                CSQLManager.MakeParm(ref oDataSet, "FLTR_WF_RES", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCResourcePool[i].FLTR_WF_RES.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oDataSet, "USER_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCResourcePool[i].USER_TYPE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // IS_MODIFIED is given the value of GENO_KEY, here and in the other
                            // resource pool branches.
                            CSQLManager.MakeParm(ref oDataSet, "IS_MODIFIED", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.GENO_KEY.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // GENO_KEY is written separately from IS_MODIFIED, even though both
                            // receive the same value.
                            CSQLManager.MakeParm(ref oDataSet, "GENO_KEY", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.GENO_KEY.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // USER_ID is written as given. The same value is cast to int on the
                            // next line for the login lookup.
                            CSQLManager.MakeParm(ref oDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.NUMBER, (oGenoSettings.genoDOCResourcePool[i].USER_ID).ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // The login name is resolved from USER_ID at insert time only.
                            CSQLManager.MakeParm(ref oDataSet, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.VARCHAR, oMaster.GetUserLoginName((int)oGenoSettings.genoDOCResourcePool[i].USER_ID), CEnumerator.DBManager.DBOperators.EQUALS);
                            // The insert targets DP_LEVEL_DOC_RESOURCE_POOL.
                            sGenoConfigPool.Add(CSQLManager.GetSQL("DP_LEVEL_DOC_RESOURCE_POOL", oDataSet));
                        }
                        // Modif default Resource pool
                        else if (oGenoSettings.genoDOCResourcePool[i].OPERATION_ID == 1)
                        {
                            // The resource modify does not include GENO_KEY or USER_ID in its SET
                            // clause, so neither key can change.
                            oDataSet = new DataSet();
                            if (oGenoSettings.genoDOCResourcePool[i].FLTR_WF_RES != null)
                                CSQLManager.MakeParm(ref oDataSet, "FLTR_WF_RES", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCResourcePool[i].FLTR_WF_RES.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // USER_TYPE and IS_MODIFIED are always added, so this SET clause is
                            // never empty and no row-count check is needed.
                            CSQLManager.MakeParm(ref oDataSet, "USER_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCResourcePool[i].USER_TYPE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oDataSet, "IS_MODIFIED", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.GENO_KEY.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // As an example, an entry with FLTR_WF_RES null gives a SET clause of
                            // USER_TYPE and IS_MODIFIED only.
                            sSql = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet);
                            sParams = new List<string>();
                            sParams.Add(sSql);
                            sParams.Add(iGENO_KEY.ToString());
                            // The user resource row is matched by GENO_KEY together with USER_ID.
                            sParams.Add((oGenoSettings.genoDOCResourcePool[i].USER_ID).ToString());
                            // The update is matched by GENO_KEY and USER_ID and leaves the stored
                            // LOGIN_NAME as it was.
                            sGenoConfigPool.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGY, CDBMessageAreas.UPDATE_DOC_RESOURCE_POOL, sParams));
                        }
                        // Del default Resource pool
                        else if (oGenoSettings.genoDOCResourcePool[i].OPERATION_ID == 2)
                        {
                            // The resource delete reads only USER_ID from the entry.
                            sParams = new List<string>();
                            sParams.Add(iGENO_KEY.ToString());
                            sParams.Add((oGenoSettings.genoDOCResourcePool[i].USER_ID).ToString());
                            sGenoConfigPool.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGY, CDBMessageAreas.DELETE_DOC_RESOURCE_POOL, sParams));
                        }
                    }
                }

                // Add/Modif/Del genoDOCResourceGroupPool
                if (oGenoSettings.genoDOCResourceGroupPool != null)
                {
                    // Group resource pool entries follow the user resource rules, but they are
                    // keyed by GROUP_CODE and need no login lookup.
                    for (int i = 0; i < oGenoSettings.genoDOCResourceGroupPool.Count; i++)
                    {
                        // Add default Resource Group pool
                        if (oGenoSettings.genoDOCResourceGroupPool[i].OPERATION_ID == 0)
                        {
                            // Each group resource insert starts from an empty DataSet.
                            oDataSet = new DataSet();
                            if (oGenoSettings.genoDOCResourceGroupPool[i].FLTR_WF_RES != null)
                                CSQLManager.MakeParm(ref oDataSet, "FLTR_WF_RES", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCResourceGroupPool[i].FLTR_WF_RES.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oDataSet, "USER_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCResourceGroupPool[i].USER_TYPE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oDataSet, "IS_MODIFIED", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.GENO_KEY.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // GENO_KEY ties the group resource row to the level being saved.
                            CSQLManager.MakeParm(ref oDataSet, "GENO_KEY", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.GENO_KEY.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // The group resource pool is keyed by GROUP_CODE and stores no login
                            // name.
                            CSQLManager.MakeParm(ref oDataSet, "GROUP_CODE", CEnumerator.DBManager.DataTypes.NUMBER, (oGenoSettings.genoDOCResourceGroupPool[i].GROUP_CODE).ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // The insert targets DP_LEVEL_DOC_GRP_RESOURCE_POOL.
                            sGenoConfigPool.Add(CSQLManager.GetSQL("DP_LEVEL_DOC_GRP_RESOURCE_POOL", oDataSet));
                        }
                        // Modif default Resource Group pool
                        else if (oGenoSettings.genoDOCResourceGroupPool[i].OPERATION_ID == 1)
                        {
                            // Like the user resource modify, this branch always adds USER_TYPE and
                            // IS_MODIFIED, so it needs no row-count check.
                            oDataSet = new DataSet();
                            if (oGenoSettings.genoDOCResourceGroupPool[i].FLTR_WF_RES != null)
                                CSQLManager.MakeParm(ref oDataSet, "FLTR_WF_RES", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCResourceGroupPool[i].FLTR_WF_RES.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oDataSet, "USER_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDOCResourceGroupPool[i].USER_TYPE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oDataSet, "IS_MODIFIED", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.GENO_KEY.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // The SET clause has two or three columns, depending on whether
                            // FLTR_WF_RES was given.
                            sSql = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet);
                            sParams = new List<string>();
                            sParams.Add(sSql);
                            sParams.Add(iGENO_KEY.ToString());
                            // GROUP_CODE is the third template argument and identifies the row
                            // within the level.
                            sParams.Add((oGenoSettings.genoDOCResourceGroupPool[i].GROUP_CODE).ToString());
                            // The group resource update is queued behind every earlier statement
                            // in the batch.
                            sGenoConfigPool.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGY, CDBMessageAreas.UPDATE_DOC_GRP_RESOURCE_POOL, sParams));
                        }
                        // Del default Resource Group pool
                        else if (oGenoSettings.genoDOCResourceGroupPool[i].OPERATION_ID == 2)
                        {
                            // The group resource delete needs only GENO_KEY and GROUP_CODE.
                            sParams = new List<string>();
                            sParams.Add(iGENO_KEY.ToString());
                            sParams.Add((oGenoSettings.genoDOCResourceGroupPool[i].GROUP_CODE).ToString());
                            sGenoConfigPool.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGY, CDBMessageAreas.DELETE_DOC_GRP_RESOURCE_POOL, sParams));
                        }
                    }
                }

                // Add/Modif/Del genoDocDistributionOption
                if (oGenoSettings.genoDocDistributionOption != null)
                {
                    // Distribution option entries are keyed by DOC_TYPE within the level.
                    for (int i = 0; i < oGenoSettings.genoDocDistributionOption.Count; i++)
                    {
                        // Add doc type based anyother doc
                        if (oGenoSettings.genoDocDistributionOption[i].OPERATION_ID == 0)
                        {
                            // Each distribution insert starts from an empty DataSet.
                            oDataSet = new DataSet();
                            // NEED_REF_DOC is optional when adding a distribution option.
                            if (oGenoSettings.genoDocDistributionOption[i].NEED_REF_DOC != null)
                                CSQLManager.MakeParm(ref oDataSet, "NEED_REF_DOC", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDocDistributionOption[i].NEED_REF_DOC.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // An insert with NEED_REF_DOC null still writes GENO_KEY and DOC_TYPE,
                            // so it creates a row with only its keys.
                            CSQLManager.MakeParm(ref oDataSet, "GENO_KEY", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.GENO_KEY.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // DOC_TYPE is the row key for distribution options.
                            CSQLManager.MakeParm(ref oDataSet, "DOC_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDocDistributionOption[i].DOC_TYPE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // The insert targets DISTRIBUTION_OPTION_GENEALOGY.
                            sGenoConfigPool.Add(CSQLManager.GetSQL("DISTRIBUTION_OPTION_GENEALOGY", oDataSet));
                        }
                        // Modif doc type based anyother doc
                        else if (oGenoSettings.genoDocDistributionOption[i].OPERATION_ID == 1)
                        {
                            // The modify DataSet can hold at most one parameter, NEED_REF_DOC.
                            oDataSet = new DataSet();
                            if (oGenoSettings.genoDocDistributionOption[i].NEED_REF_DOC != null)
                                CSQLManager.MakeParm(ref oDataSet, "NEED_REF_DOC", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDocDistributionOption[i].NEED_REF_DOC.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // NEED_REF_DOC is the only column that can be updated, so a modify
                            // without it is skipped.
                            if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                            {
                                // When NEED_REF_DOC is present, the SET clause is that one column.
                                sSql = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet);
                                sParams = new List<string>();
                                sParams.Add(sSql);
                                sParams.Add(iGENO_KEY.ToString());
                                // DOC_TYPE is the third template argument and picks the row within
                                // the level.
                                sParams.Add(oGenoSettings.genoDocDistributionOption[i].DOC_TYPE.ToString());
                                // The update is queued only when NEED_REF_DOC was given.
                                sGenoConfigPool.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGY, CDBMessageAreas.UPDATE_DISTRIBUTION_OPTION_GENEALOGY, sParams));
                            }

                        }
                        // Del doc type based anyother doc
                        else if (oGenoSettings.genoDocDistributionOption[i].OPERATION_ID == 2)
                        {
                            // The distribution delete reads only DOC_TYPE from the entry.
                            sParams = new List<string>();
                            sParams.Add(iGENO_KEY.ToString());
                            sParams.Add(oGenoSettings.genoDocDistributionOption[i].DOC_TYPE.ToString());
                            sGenoConfigPool.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGY, CDBMessageAreas.DELETE_DISTRIBUTION_OPTION_GENEALOGY, sParams));
                        }
                    }
                }

                // Add/Modif/Del stage based doc type 
                if (oGenoSettings.genoDocStageResDocTypes != null)
                {
                    // Stage document types have only add and delete branches, so entries with
                    // OPERATION_ID 1 queue nothing here.
                    for (int i = 0; i < oGenoSettings.genoDocStageResDocTypes.Count; i++)
                    {
                        // Add stage based doc type
                        if (oGenoSettings.genoDocStageResDocTypes[i].OPERATION_ID == 0)
                        {
                            // The insert carries only the two key columns.
                            oDataSet = new DataSet();
                            CSQLManager.MakeParm(ref oDataSet, "GENO_KEY", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.GENO_KEY.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oDataSet, "DOC_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDocStageResDocTypes[i].DOC_TYPE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // The insert targets DP_LEVEL_STAGE_RES_DOC_TYPES.
                            sGenoConfigPool.Add(CSQLManager.GetSQL("DP_LEVEL_STAGE_RES_DOC_TYPES", oDataSet));
                        }
                        // Del stage based doc type
                        else if (oGenoSettings.genoDocStageResDocTypes[i].OPERATION_ID == 2)
                        {
                            // The stage delete arguments are GENO_KEY and then DOC_TYPE.
                            sParams = new List<string>();
                            sParams.Add(iGENO_KEY.ToString());
                            sParams.Add(oGenoSettings.genoDocStageResDocTypes[i].DOC_TYPE.ToString());
                            // The delete is built from GENO_KEY and DOC_TYPE. It targets the
                            // stage document type table.
                            sGenoConfigPool.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGY, CDBMessageAreas.DELETE_DOC_STAGE_RES_DOC_TYPES, sParams));
                        }
                    }
                }

                // Add/Modif/Del genoDocDefaultGenoKey
                if (oGenoSettings.genoDocDefaultGenoKey != null)
                {
                    // Default level entries have only add and delete branches. OPERATION_ID 1
                    // queues nothing.
                    for (int i = 0; i < oGenoSettings.genoDocDefaultGenoKey.Count; i++)
                    {
                        // Add doc default geno key based on geno type
                        if (oGenoSettings.genoDocDefaultGenoKey[i].OPERATION_ID == 0)
                        {
                            // Each default level insert writes GENO_KEY, DEF_GENO_TYPE and
                            // DEF_GENO_KEY, with none of them optional.
                            oDataSet = new DataSet();
                            CSQLManager.MakeParm(ref oDataSet, "GENO_KEY", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.GENO_KEY.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oDataSet, "DEF_GENO_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDocDefaultGenoKey[i].DEF_GENO_TYPE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oDataSet, "DEF_GENO_KEY", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDocDefaultGenoKey[i].DEF_GENO_KEY.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // The insert targets DP_LEVEL_DOC_DEFAULT_GENO_KEY.
                            sGenoConfigPool.Add(CSQLManager.GetSQL("DP_LEVEL_DOC_DEFAULT_GENO_KEY", oDataSet));
                        }
                        // Del doc default geno key based on geno type
                        else if (oGenoSettings.genoDocDefaultGenoKey[i].OPERATION_ID == 2)
                        {
                            // The delete arguments are GENO_KEY, DEF_GENO_TYPE and DEF_GENO_KEY,
                            // in that order.
                            sParams = new List<string>();
                            sParams.Add(iGENO_KEY.ToString());
                            sParams.Add(oGenoSettings.genoDocDefaultGenoKey[i].DEF_GENO_TYPE.ToString());
                            // All three values are passed so that the delete removes exactly the
                            // pair that was given.
                            sParams.Add(oGenoSettings.genoDocDefaultGenoKey[i].DEF_GENO_KEY.ToString());
                            sGenoConfigPool.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGY, CDBMessageAreas.DELETE_DOC_DEFAULT_GENO_KEY, sParams));
                        }
                    }
                }

                // Add/Modif/Del genoDocTemplates 
                if (oGenoSettings.genoDocTemplates != null)
                {
                    // Template links have only add and delete branches, keyed by TEMPLATE_ID.
                    for (int i = 0; i < oGenoSettings.genoDocTemplates.Count; i++)
                    {
                        // Add doc templates
                        if (oGenoSettings.genoDocTemplates[i].OPERATION_ID == 0)
                        {
                            // Each template insert writes only GENO_KEY and TEMPLATE_ID.
                            oDataSet = new DataSet();
                            CSQLManager.MakeParm(ref oDataSet, "GENO_KEY", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.GENO_KEY.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oDataSet, "TEMPLATE_ID", CEnumerator.DBManager.DataTypes.NUMBER, oGenoSettings.genoDocTemplates[i].TEMPLATE_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // The insert targets DOC_GENO_TEMPLATES.
                            sGenoConfigPool.Add(CSQLManager.GetSQL("DOC_GENO_TEMPLATES", oDataSet));
                        }
                        // Del doc templates
                        else if (oGenoSettings.genoDocTemplates[i].OPERATION_ID == 2)
                        {
                            // The template delete arguments are GENO_KEY and then TEMPLATE_ID.
                            sParams = new List<string>();
                            sParams.Add(iGENO_KEY.ToString());
                            sParams.Add(oGenoSettings.genoDocTemplates[i].TEMPLATE_ID.ToString());
                            // This is the last statement that can be queued. Nothing else is
                            // queued between it and the ExecuteSQL call.
                            sGenoConfigPool.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGY, CDBMessageAreas.DELETE_DOC_TEMPLATES, sParams));
                        }
                    }
                }

                // An empty pool skips both execution and logging. This happens when every list is
                // null or empty, or when every entry has an OPERATION_ID other than 0, 1 or 2.
                if (sGenoConfigPool.Count > 0)
                {
                    // Every statement queued from all sections is handed to ExecuteSQL in one
                    // call. Statements run in the order they were queued: numbering options,
                    // approval map, copy-out paths, check-out paths, user and group notification
                    // pools, user and group resource pools, distribution options, stage document
                    // types, default levels and templates. If this call does not return
                    // SuccessCompleted, the method returns Failure and no log entry is written.
                    if (oMgr.ExecuteSQL(sGenoConfigPool) != CEnumerator.ReturnCode.SuccessCompleted)
                        return eReturnCode;
                    // Logging runs only after the batch has executed, and only when at least one
                    // statement was queued. It is keyed by the object id read at the start, not by
                    // GENO_KEY.
                    eReturnCode = this.ManageLog(oGenoSettings, iObjId);
                }
                // Once the queued statements have run, the method reports success whatever
                // ManageLog returned. It also reports success when nothing was queued at all, so
                // an empty request is a successful no-op.
                eReturnCode = CEnumerator.ReturnCode.SuccessCompleted;
            }
            catch (Exception e)
            {
                // Any exception abandons the remaining work, and the method returns Failure. If
                // the exception occurs before ExecuteSQL, nothing is executed, although saved
                // basic settings remain. The exception's message is added to the baton's messages
                // as an error.
                sMessages = new List<string>();
                // The exception message is the only argument to the TARGETS message template.
                sMessages.Add(e.Message);
                // The error goes into moBaton.Messages, so the caller sees the reason there while
                // the return value stays Failure.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CMessageAreas.TARGETS, sMessages), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
            }
            finally
            {

                // The closing diagnosis runs on every path, including the early returns and the
                // exception path.
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.DLL);
                // References are cleared on the way out. The return value was already fixed before
                // the finally block runs.
                oMgr = null;
                // Each helper reference is set to null in the finally block. This runs whether the
                // method ended normally, early or through the catch block.
                oUtil = null;
                oTools = null;
                // sMessages is cleared together with the helpers, whether or not the catch block
                // filled it.
                sMessages = null;
                oDiag = null;
                // The statement pool is cleared only after ExecuteSQL has received it, because the
                // finally block runs after the try block ends.
                sGenoConfigPool = null;
                // oDataSet is cleared last among the statement-building values, whatever entry
                // filled it last.
                oDataSet = null;
                oSet = null;
                // oMaster is cleared even when no user insert used it.
                oMaster = null;
            }
            // This return is reached only when no earlier return ran. eReturnCode is then
            // SuccessCompleted after a normal finish, or still Failure after the catch block.
            return eReturnCode;
        }
    }
}
