/*
 * Maps object types and configuration table names to their key column names, and saves a batch of
 * submitted configuration values for one object. SaveControlSettings validates the request and
 * loads the setting definitions for the object type. It applies the submitted values to those
 * definitions, groups them by target table and builds one statement per table. HandleRelatedTables
 * then appends extra statements for certain setting ids, and the whole list goes to ExecuteSQL in
 * a single call. Audit entries gathered along the way are logged only after that call succeeds,
 * and errors are reported through moBaton.Messages with an UnSuccessful return code rather than
 * thrown.
 */
using System.Collections.Generic;
using System.Linq;

namespace PelvaNix
{
    public partial class CUtility
    {
        #region "private members"
        #endregion
        #region "public function"

        /// <summary>
        /// Gets object primary key field by object type
        /// </summary>
        /// <param name="eObjectType">Object type</param>
        /// <returns>Object primary key field</returns>
        public string GetObjectPrimaryKeyField(Wrench_Shared.CEnumerator.Objects eObjectType)
        {
            // Starts empty, so any object type not listed in the switch returns an empty string.
            // SaveControlSettings only asks for the three types handled here.
            string sObjectPrimaryKeyField = string.Empty;

            // The cases match the three object types that SaveControlSettings switches on when it
            // builds its WHERE clause, so a new type needs an entry in both places.
            switch (eObjectType)
            {
                case Wrench_Shared.CEnumerator.Objects.LEVEL_DOC:

                    sObjectPrimaryKeyField = "GENO_KEY";
                    break;

                case Wrench_Shared.CEnumerator.Objects.USER:

                    sObjectPrimaryKeyField = "USER_ID";
                    break;

                case Wrench_Shared.CEnumerator.Objects.ORIGIN:

                    sObjectPrimaryKeyField = "ORIGIN_ID";
                    break;
            }
            return sObjectPrimaryKeyField;
        }
        
        /// <summary>
        /// Looks up key columns by exact, case-sensitive table name. Primary returns the key column
        /// or columns, and any other KeyFieldType returns the table's descriptive column. Example:
        /// ("USER_MSTR", Primary) gives "USER_ID", while ("USER_MSTR", any other type) gives
        /// "USER_NAME". An unlisted table name returns an empty string.
        /// </summary>
        public string GetTableKeyFields(string sTableName, Wrench_Shared.CEnumerator.Utilities.KeyFieldType eKeyFieldType)
        {
            string sKeyFields = string.Empty;

            switch (sTableName)
            {
                // The two DP_LEVEL_DOC tables answer only for Primary, so any other KeyFieldType
                // returns an empty string for them.
                case "DP_LEVEL_DOC_DEFAULT_GENO_KEY":

                    if (eKeyFieldType == Wrench_Shared.CEnumerator.Utilities.KeyFieldType.Primary)
                    {
                        // The composite key comes back as one comma-separated string with no
                        // spaces, so a caller that needs the separate columns must split it.
                        sKeyFields = "GENO_KEY,DEF_GENO_TYPE,DEF_GENO_KEY";
                    }
                    break;

                case "DP_LEVEL_DOC_RESOURCE_POOL":

                    if (eKeyFieldType == Wrench_Shared.CEnumerator.Utilities.KeyFieldType.Primary)
                    {
                        sKeyFields = "GENO_KEY,LOGIN_NAME";
                    }

                    break;


                case "USER_MSTR":

                    if (eKeyFieldType == Wrench_Shared.CEnumerator.Utilities.KeyFieldType.Primary)
                    {
                        sKeyFields = "USER_ID";
                    }
                    else
                    {
                        sKeyFields = "USER_NAME";
                    }

                    break;

                case "CALENDAR_MASTER":

                    if (eKeyFieldType == Wrench_Shared.CEnumerator.Utilities.KeyFieldType.Primary)
                    {
                        sKeyFields = "CALENDAR_ID";
                    }
                    else
                    {
                        sKeyFields = "CALENDAR_NAME";
                    }

                    break;

                case "SERVER_MST":

                    if (eKeyFieldType == Wrench_Shared.CEnumerator.Utilities.KeyFieldType.Primary)
                    {
                        sKeyFields = "SERVER_ID";
                    }
                    else
                    {
                        sKeyFields = "SERVER_DESC";
                    }
                    break;

                case "GENEALOGY":

                    if (eKeyFieldType == Wrench_Shared.CEnumerator.Utilities.KeyFieldType.Primary)
                    {
                        sKeyFields = "GENO_KEY";
                    }
                    else
                    {
                        sKeyFields = "GENEALOGY_STRING";
                    }

                    break;

                // DESCR is the descriptive column here and for DOC_ORG_MSTR. Each name applies
                // only within its own table.
                case "REV_SERIES_HDR_MST":

                    if (eKeyFieldType == Wrench_Shared.CEnumerator.Utilities.KeyFieldType.Primary)
                    {
                        sKeyFields = "REV_SERIES_ID";
                    }
                    else
                    {
                        sKeyFields = "DESCR";
                    }
                    break;
                case "NGEN_TEMPLATE_MASTER":

                    if (eKeyFieldType == Wrench_Shared.CEnumerator.Utilities.KeyFieldType.Primary)
                    {
                        sKeyFields = "TEMPLATE_ID";
                    }
                    else
                    {
                        sKeyFields = "TEMPLATE_DESC";
                    }
                    break;

                case "PRINT_PURPOSE_MSTR":

                    if (eKeyFieldType == Wrench_Shared.CEnumerator.Utilities.KeyFieldType.Primary)
                    {
                        sKeyFields = "PURPOSE_ID";
                    }
                    else
                    {
                        sKeyFields = "PURPOSE_DESC";
                    }
                    break;

                case "VIEW_HEADER":

                    if (eKeyFieldType == Wrench_Shared.CEnumerator.Utilities.KeyFieldType.Primary)
                    {
                        sKeyFields = "VIEW_ID";
                    }
                    else
                    {
                        sKeyFields = "VIEW_NAME";
                    }
                    break;

                case "DOC_ORG_MSTR":

                    if (eKeyFieldType == Wrench_Shared.CEnumerator.Utilities.KeyFieldType.Primary)
                    {
                        sKeyFields = "CODE";
                    }
                    else
                    {
                        sKeyFields = "DESCR";
                    }
                    break;
                case "DISTRIBUTION_LIST_MSTR":

                    if (eKeyFieldType == Wrench_Shared.CEnumerator.Utilities.KeyFieldType.Primary)
                    {
                        sKeyFields = "DIST_LIST_ID";
                    }
                    else
                    {
                        sKeyFields = "DIST_LIST_DESC";
                    }
                    break;

                case "WF_TEAM_MST":

                    if (eKeyFieldType == Wrench_Shared.CEnumerator.Utilities.KeyFieldType.Primary)
                    {
                        sKeyFields = "WF_TEAM_ID";
                    }
                    else
                    {
                        sKeyFields = "WF_TEAM_NAME";
                    }
                    break;

                case "UOM_MSTR":

                    if (eKeyFieldType == Wrench_Shared.CEnumerator.Utilities.KeyFieldType.Primary)
                    {
                        sKeyFields = "UOM_CODE";
                    }
                    else
                    {
                        sKeyFields = "UOM";
                    }
                    break;

                case "PART_TYPE_MASTER":
                    if (eKeyFieldType == Wrench_Shared.CEnumerator.Utilities.KeyFieldType.Primary)
                    {
                        sKeyFields = "PART_TYPE_ID";
                    }
                    else
                    {
                        sKeyFields = "PART_TYPE_CODE";
                    }
                    break;

                case "BOM_USAGE_MASTER":
                    if (eKeyFieldType == Wrench_Shared.CEnumerator.Utilities.KeyFieldType.Primary)
                    {
                        sKeyFields = "BOM_USAGE_ID";
                    }
                    else
                    {
                        sKeyFields = "BOM_USAGE_DESC";
                    }
                    break;

                case "ORDER_TYPE_MSTR":

                    if (eKeyFieldType == Wrench_Shared.CEnumerator.Utilities.KeyFieldType.Primary)
                    {
                        sKeyFields = "ORDER_TYPE_ID";
                    }
                    else
                    {
                        sKeyFields = "ORDER_TYPE_DESC";
                    }
                    break;
                case "APPROV_STAT_MSTR":

                    if (eKeyFieldType == Wrench_Shared.CEnumerator.Utilities.KeyFieldType.Primary)
                    {
                        sKeyFields = "APP_STAT_CODE";
                    }
                    else
                    {
                        sKeyFields = "DESCRIPTION";
                    }
                    break;

                case "DOC_SIZE_MSTR":

                    if (eKeyFieldType == Wrench_Shared.CEnumerator.Utilities.KeyFieldType.Primary)
                    {
                        sKeyFields = "SHT_SIZE";
                    }
                    else
                    {
                        sKeyFields = "SHT_DESC";
                    }
                    break;
                case "ORDER_MASTER":

                    if (eKeyFieldType == Wrench_Shared.CEnumerator.Utilities.KeyFieldType.Primary)
                    {
                        sKeyFields = "ORDER_ID";
                    }
                    else
                    {
                        sKeyFields = "ORDER_NO";
                    }
                    break;
                case "TRANS_MAIL_TMPL_MSTR":

                    // The non-primary column for this table is CODE, which is also the primary key
                    // column name returned for DOC_ORG_MSTR. Callers must keep the table name
                    // paired with the result.
                    if (eKeyFieldType == Wrench_Shared.CEnumerator.Utilities.KeyFieldType.Primary)
                    {
                        sKeyFields = "TRANS_MAIL_TMPL_ID";
                    }
                    else
                    {
                        sKeyFields = "CODE";
                    }
                    break;

                case "USER_GROUP_MSTR":

                    if (eKeyFieldType == Wrench_Shared.CEnumerator.Utilities.KeyFieldType.Primary)
                    {
                        sKeyFields = "GROUP_CODE";
                    }
                    else
                    {
                        sKeyFields = "GROUP_DESC";
                    }
                    break;
            }
            // Empty when no case matched, or when a Primary-only table was asked for another key
            // type.
            return sKeyFields;
        }

        /// <summary>
        /// Writes the submitted configuration values for the object named by
        /// oControlSettingMain.OBJECT_TYPE_ID and OBJECT_ID. Returns Successful only after every
        /// built statement has been executed and the audit entries have been logged.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode SaveControlSettings(Wrench_DataContract.Utilities.ControlSetting oControlSettingList)
        {
            Wrench_Shared.CEnumerator.ReturnCode oReturnCode = Wrench_Shared.CEnumerator.ReturnCode.UnSuccessful;
            Wrench_Utilities.CDiagnostics oDiag;
            Wrench_Utilities.CDBManager oDBMgr;
            System.Data.DataSet oDSCfg = null;
            System.Data.DataSet oDSCfgClone = null;
            System.Data.DataRow[] oDr = null;
            System.Data.DataTable oDataTable = null;
            System.Data.DataSet oDSSql = null;
            System.Data.DataSet oDSRecChk = null;
            System.Data.DataSet oDataSet = null;
            Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
            oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            oDBMgr = new Wrench_Utilities.CDBManager(ref moBaton);
            List<Wrench_DataContract.Utilities.ControlSetting> oControlSettingDataContractList = new List<Wrench_DataContract.Utilities.ControlSetting>();
            List<string> slrtn = null;
            List<string> saQry = null;
            List<string> sRelQry = new List<string>();
            // Keyed by CONFIG_ID. Each value is the dictionary AuditChanges filled: its first
            // entry's key is later cast to LogOperations and its value is the change text.
            Dictionary<int, Dictionary<int, string>> dicConfigAudit = new Dictionary<int, Dictionary<int, string>>();
            // Passed by ref to AuditChanges, which fills it for the current setting. That
            // dictionary is then stored in dicConfigAudit under the setting's id.
            Dictionary<int, string> dicConfigKeyValue = null;
            string sSQL = string.Empty;
            string sWhere = string.Empty;
            string sObjectPKName = string.Empty;
            string logComment = string.Empty;
            // The -1 defaults matter. nParentObjectID stays -1 unless the object type is 10, and
            // it still reaches query 224 and LogOperation. nObjectID stays -1 when OBJECT_ID is
            // zero or negative, which routes statement building to the "1=1" branch.
            int nConfigDataType = -1;
            int nObjectTypeID = -1;
            int nObjectID = -1;
            int nParentObjectID = -1;
            Wrench_DataContract.Genealogy.GenealogyInheritOrExtendSettings oGENInherit = null;
            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);
                // Validation takes the request by ref and may change it. When validation fails,
                // this method returns UnSuccessful without adding a message of its own.
                if (ValidateSaveControlSettings(ref oControlSettingList) == Wrench_Shared.CEnumerator.ReturnCode.UnSuccessful)
                {
                    return oReturnCode;
                }
                nObjectTypeID = oControlSettingList.oControlSettingMain.OBJECT_TYPE_ID;

                if (oControlSettingList.oControlSettingMain.OBJECT_ID > 0)
                {
                    nObjectID = oControlSettingList.oControlSettingMain.OBJECT_ID;
                }
                // For object type 10, the parent id comes from the OBJECT column of the first row
                // returned by GENEALOGY query 3, which is run with nObjectID.
                if (nObjectTypeID == 10)//For genealogy leveldoc setting obj no parent
                {
                    saQry = new List<string>();
                    saQry.Add(nObjectID.ToString());
                    sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.GENEALOGY, 3, saQry);
                    oDSSql = oDBMgr.GetData(sSQL);
                    if (oDSSql == null || oDSSql.Tables.Count < 0)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CONFIGURATION, 2, null, 1), string.Empty, -1, -1, string.Empty, 1);
                        return oReturnCode;
                    }
                    // An empty result table makes Rows[0] throw. The catch block turns that
                    // exception into a message and an UnSuccessful result.
                    nParentObjectID = System.Convert.ToInt32(oDSSql.Tables[0].Rows[0]["OBJECT"].ToString());
                }

                // Loads the setting definitions for this object type and parent. The returned rows
                // must carry CONFIG_ID, VALUE, CONFIG_TABLE_NAME, CONFIG_FIELD_NAME and
                // CONFIG_DATA_TYPE, because every later step reads these columns.
                saQry = new List<string>();
                saQry.Add(nObjectTypeID.ToString());
                saQry.Add(nParentObjectID.ToString());
                saQry.Add(">");
                saQry.Add("-1");
                sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CONFIGURATION, 224, saQry);
                oDSCfg = oDBMgr.GetData(sSQL);
                if (oDSCfg == null || oDSCfg.Tables.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CONFIGURATION, 217, null, 1), string.Empty, -1, -1, string.Empty, 1);
                    return oReturnCode;
                }
                // DataSet.Clone copies only the schema. oDSCfgClone therefore starts empty and
                // ends up holding only the definitions that match submitted settings.
                oDSCfgClone = oDSCfg.Clone();
                for (int i = 0; i < oControlSettingList.oConfig.Count; i++)
                {
                    // The filter embeds the numeric CONFIG_ID directly, and only the first
                    // matching row is used. A submitted id with no definition is skipped without
                    // any message.
                    oDr = oDSCfg.Tables[0].Select("CONFIG_ID = " + oControlSettingList.oConfig[i].CONFIG_ID);
                    if (oDr != null && oDr.Length > 0)
                    {
                        oDr[0]["VALUE"] = oControlSettingList.oConfig[i].VALUE?.ToString();
                        // ImportRow copies the row together with the VALUE just assigned to it.
                        // From here on, the clone is the single source of which tables and fields
                        // get written.
                        oDSCfgClone.Tables[0].ImportRow(oDr[0]);
                    }
                }

                switch (nObjectTypeID)
                {
                    case ((int) Wrench_Shared.CEnumerator.Objects.LEVEL_DOC):
                    case ((int) Wrench_Shared.CEnumerator.Objects.USER):
                    case ((int) Wrench_Shared.CEnumerator.Objects.ORIGIN):
                        sObjectPKName = GetObjectPrimaryKeyField((Wrench_Shared.CEnumerator.Objects)nObjectTypeID);

                        // sWhere is built only for LEVEL_DOC, USER and ORIGIN; other types leave
                        // both sWhere and sObjectPKName empty. Example: a USER with id 42 gives
                        // "USER_ID = *_NCS_SINGLE_QUOTES_*42*_NCS_SINGLE_QUOTES_*".
                        sWhere = sObjectPKName + " = *_NCS_SINGLE_QUOTES_*" + nObjectID + "*_NCS_SINGLE_QUOTES_*";
                        break;
                }

                // ToTable(true, ...) returns the distinct table names. The loop below therefore
                // builds at most one statement per configuration table, covering every submitted
                // field of that table.
                oDataTable = oDSCfgClone.Tables[0].DefaultView.ToTable(true, "CONFIG_TABLE_NAME");
                for (int i = 0; i < oDataTable.Rows.Count; i++)
                {
                    // Picks this table's submitted setting rows. The table name is placed inside
                    // single quotes in the filter expression.
                    oDr = oDSCfgClone.Tables[0].Select("CONFIG_TABLE_NAME = '" + oDataTable.Rows[i]["CONFIG_TABLE_NAME"].ToString() + "'");

                    // For a level document that has no row yet in this table,
                    // InheritOrExtendGenealogySettings is called with PROCESS_ID 1 and
                    // INHERIT_FROM_PARENT 1 before any statement is built. If that call fails, the
                    // save stops before anything is written.
                    if (nObjectTypeID == ((int) Wrench_Shared.CEnumerator.Objects.LEVEL_DOC))
                    {
                        oDataSet = new System.Data.DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSet, sObjectPKName, Wrench_Shared.CEnumerator.DBManager.DataTypes.String, nObjectID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                        if (oDBMgr.GetRowCount(oDataTable.Rows[i]["CONFIG_TABLE_NAME"].ToString(), sObjectPKName, oDataSet) < 1)
                        {
                            PelvaNix.CGenealogy oGenealogy = new PelvaNix.CGenealogy(ref moBaton);
                            oGENInherit = new Wrench_DataContract.Genealogy.GenealogyInheritOrExtendSettings();
                            oGENInherit.PROCESS_ID = 1;
                            oGENInherit.oHeaderInfo = new Wrench_DataContract.Genealogy.GenealogyInheritOrExtendSettingsHeader();
                            oGENInherit.oHeaderInfo.GENO_KEY = oControlSettingList.oControlSettingMain.OBJECT_ID;
                            oGENInherit.oHeaderInfo.INHERIT_FROM_PARENT = (int) 1;

                            if (oGenealogy.InheritOrExtendGenealogySettings(oGENInherit) != Wrench_Shared.CEnumerator.ReturnCode.Successful)
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENEALOGY, 70, null, 1), string.Empty, -1, -1, string.Empty, 1);
                                return oReturnCode;
                            }
                        }
                    }


                    // Collects one parameter per setting of this table. Each parameter takes its
                    // column from CONFIG_FIELD_NAME, its type from CONFIG_DATA_TYPE cast to
                    // DataTypes, and the submitted value compared with Equal.
                    oDSRecChk = new System.Data.DataSet();
                    for (int j = 0; j < oDr.Length; j++)
                    {
                        nConfigDataType = System.Convert.ToInt32(oDr[j]["CONFIG_DATA_TYPE"].ToString());
                        // Find always matches here, because every row in the clone was imported
                        // for a submitted CONFIG_ID.
                        var oConfigValue = oControlSettingList.oConfig.Find(x => x.CONFIG_ID == System.Convert.ToInt32(oDr[j]["CONFIG_ID"].ToString()));
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDSRecChk, oDr[j]["CONFIG_FIELD_NAME"].ToString(), (Wrench_Shared.CEnumerator.DBManager.DataTypes)nConfigDataType, oConfigValue.VALUE?.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                        // The audit entry is prepared before any SQL runs, with a null VALUE
                        // audited as an empty string. If AuditChanges fails, the save aborts and
                        // nothing is executed.
                        if (AuditChanges(nObjectID, System.Convert.ToInt32(oDr[j]["CONFIG_ID"].ToString()), oConfigValue.VALUE == null ? string.Empty : oConfigValue.VALUE.ToString(), ref dicConfigKeyValue) != Wrench_Shared.CEnumerator.ReturnCode.Successful)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CONFIGURATION, 228, null, 1), string.Empty, -1, -1, string.Empty, 1);
                            return oReturnCode;
                        }

                        dicConfigAudit.Add(System.Convert.ToInt32(oDr[j]["CONFIG_ID"].ToString()), dicConfigKeyValue);
                    }
                    // The statement is chosen in three ways. With a positive object id and an
                    // existing row, query 1028 is built with the SET clause and sWhere. With a
                    // positive id and no row, the key column is added to the parameters and GetSQL
                    // builds the statement from the table name and parameters. With no positive
                    // id, query 1028 is built with "1=1".
                    if (oDSRecChk != null && oDSRecChk.Tables.Count > 0 && oDSRecChk.Tables[0].Rows.Count > 0)
                    {
                        if (nObjectID > 0)
                        {
                            oDataSet = new System.Data.DataSet();
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSet, sObjectPKName, Wrench_Shared.CEnumerator.DBManager.DataTypes.String, nObjectID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                            if (oDBMgr.GetRowCount(oDataTable.Rows[i]["CONFIG_TABLE_NAME"].ToString(), sObjectPKName, oDataSet) > 0)
                            {
                                sSQL = string.Empty;
                                // The SET clause is rendered from the collected parameters using
                                // moBaton.clientTimeZone.
                                sSQL = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDSRecChk);
                                saQry = new List<string>();
                                saQry.Add(oDr[0]["CONFIG_TABLE_NAME"].ToString());
                                saQry.Add(sSQL);
                                saQry.Add(sWhere);
                                sRelQry.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CONFIGURATION, 1028, saQry));
                            }
                            else
                            {
                                // The object's key column is appended after the value parameters,
                                // so the statement built from this parameter set also carries the
                                // object id.
                                Wrench_SQLBank.CSQLManager.MakeParm(ref oDSRecChk, sObjectPKName, Wrench_Shared.CEnumerator.DBManager.DataTypes.String, nObjectID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                                sSQL = string.Empty;
                                sSQL = Wrench_SQLBank.CSQLManager.GetSQL(oDataTable.Rows[i]["CONFIG_TABLE_NAME"].ToString(), oDSRecChk);
                                sRelQry.Add(sSQL);
                            }
                        }
                        else
                        {
                            sSQL = string.Empty;
                            sSQL = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDSRecChk);
                            saQry = new List<string>();
                            saQry.Add(oDr[0]["CONFIG_TABLE_NAME"].ToString());
                            saQry.Add(sSQL);
                            // "1=1" takes the place of sWhere and is a condition true for every
                            // row of the table.
                            saQry.Add("1=1");
                            sRelQry.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CONFIGURATION, 1028, saQry));
                        }
                    }
                }

                // HandleRelatedTables appends to the same list, so its statements run in the same
                // ExecuteSQL call, after the per-table statements. If it fails, nothing is
                // executed.
                if (HandleRelatedTables(oControlSettingList, ref sRelQry) != Wrench_Shared.CEnumerator.ReturnCode.Successful)
                {
                    return oReturnCode;
                }

                // All statements are handed over in one call. When it fails, no audit entries are
                // logged.
                if (oDBMgr.ExecuteSQL(sRelQry) != Wrench_Shared.CEnumerator.ReturnCode.Successful)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CONFIGURATION, 26, null, 1), string.Empty, -1, -1, string.Empty, 1);
                    return oReturnCode;
                }

                if (dicConfigAudit != null && dicConfigAudit.Count > 0)
                {
                    // ElementAt walks the dictionary by position, and only the first entry of each
                    // inner dictionary is used. Entries with empty change text are neither logged
                    // nor added to logComment. Example: texts "A", "" and "B" give logComment
                    // "A;B".
                    for (int i = 0; i < dicConfigAudit.Count; i++)
                    {
                        if (dicConfigAudit.ElementAt(i).Value.ElementAt(0).Value.Length > 0)
                        {
                            LogOperation(Wrench_Shared.CEnumerator.Modules.MASTER, (Wrench_Shared.CEnumerator.LogOperations)(dicConfigAudit.ElementAt(i).Value.ElementAt(0).Key), dicConfigAudit.ElementAt(i).Key, nObjectTypeID, nParentObjectID, nObjectID, dicConfigAudit.ElementAt(i).Value.ElementAt(0).Value);
                            logComment += (logComment.Length > 0 ? ";" : "") + dicConfigAudit.ElementAt(i).Value.ElementAt(0).Value;
                        }
                    }
                    // User objects additionally get a single combined USER_SETTINGS_UPDATE entry
                    // holding every non-empty change text.
                    if (nObjectTypeID == ((int) Wrench_Shared.CEnumerator.Objects.USER) && logComment.Length > 0)
                    {
                        CMaster oLOgTask = new CMaster(ref moBaton);
                        oLOgTask.LogOperation(Wrench_Shared.CEnumerator.Masters.Operations.USER_SETTINGS_UPDATE, (int)Wrench_Shared.CEnumerator.Objects.USER_SETTINGS, nObjectID, logComment);
                    }
                }

                oReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Successful;
            }
            catch (System.Exception ex)
            {
                // Any exception, including one from a failed conversion or an empty Rows[0], is
                // reported as CONFIGURATION message 1 with the exception text. The method then
                // returns UnSuccessful.
                slrtn = new List<string>();
                slrtn.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CONFIGURATION, 1, slrtn, 1), string.Empty, -1, -1, string.Empty, 1);
            }
            finally
            {
                // The finally block runs on every path, including the early returns, so the Finish
                // diagnosis is always recorded once the try block has been entered.
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Finish);
                oDBMgr = null;
                slrtn = null;
                oDiag = null;
                sRelQry = null;
                dicConfigAudit = null;
                dicConfigKeyValue = null;
                oGENInherit = null;
            }
            return oReturnCode;
        }

        /// <summary>
        /// Handle several tables together based on one action
        /// </summary>
        /// <param name="oCtrlLst">Control Setting Object</param> 
        /// <param name="sQry">Collection of SQL qeuries</param>
        /// <returns></returns>
        private Wrench_Shared.CEnumerator.ReturnCode HandleRelatedTables(Wrench_DataContract.Utilities.ControlSetting oCtrlLst, ref List<string> sQry)
        {
            // Scans the submitted settings and appends extra statements to sQry for specific
            // CONFIG_IDs. Settings with any other id add nothing.
            Wrench_Shared.CEnumerator.ReturnCode oReturnCode = Wrench_Shared.CEnumerator.ReturnCode.UnSuccessful;
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBMgr = new Wrench_Utilities.CDBManager(ref moBaton);
            Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
            System.Data.DataSet oCheckDS = new System.Data.DataSet();
            List<string> slrtn = new List<string>();
            List<string> sQryLst = null;
            bool bResult = true;

            try
            {
                for (int i = 0; i < oCtrlLst.oConfig.Count; i++)
                {
                    switch (oCtrlLst.oConfig[i].CONFIG_ID)
                    {
                        // For a shift start time change, query 1032 is added with the object id,
                        // with no condition.
                        case ((int)Wrench_Shared.CEnumerator.ConfigurationSettings.SHIFTSTARTTIME):

                            sQryLst = new List<string>();
                            sQryLst.Add(oCtrlLst.oControlSettingMain.OBJECT_ID.ToString());
                            sQry.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CONFIGURATION, 1032, sQryLst));

                            break;
                        case ((int)Wrench_Shared.CEnumerator.ConfigurationSettings.USERTYPE):

                            // For a user type change, a statement is added only when
                            // ENABLERESOURCEPOOL is also submitted with the value "1". If
                            // ENABLERESOURCEPOOL is absent, Find returns null and the resulting
                            // exception goes to the catch block.
                            if (((oCtrlLst.oConfig.Find(x => x.CONFIG_ID == ((int)Wrench_Shared.CEnumerator.ConfigurationSettings.ENABLERESOURCEPOOL))).VALUE).ToString() == "1")
                            {
                                sQryLst = new List<string>();
                                // Single quotes in the value are doubled before the value is
                                // embedded in query 1033.
                                sQryLst.Add(oCtrlLst.oConfig[i].VALUE.ToString().Replace("'", "''"));
                                sQry.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CONFIGURATION, 1033, sQryLst));
                            }

                            break;
                        case ((int)Wrench_Shared.CEnumerator.ConfigurationSettings.INSTANCEHUB):

                            // Query 390 is read to get the stored CLIENT_ID. Query 1043 is added
                            // only when that value exists, the new value is not null and the two
                            // differ as strings. A missing row or a DBNull adds nothing.
                            oCheckDS = oDBMgr.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CONFIGURATION, 390));
                            if (oCheckDS != null && oCheckDS.Tables.Count > 0 && oCheckDS.Tables[0].Rows.Count > 0 &&
                                oCheckDS.Tables[0].Rows[0]["CLIENT_ID"] != System.DBNull.Value &&
                                oCtrlLst.oConfig[i].VALUE != null && oCheckDS.Tables[0].Rows[0]["CLIENT_ID"].ToString() != oCtrlLst.oConfig[i].VALUE.ToString())
                            {
                                sQry.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CONFIGURATION, 1043));
                            }
                            break;

                        case ((int)Wrench_Shared.CEnumerator.ConfigurationSettings.TENANTHUB):

                            // Works like the INSTANCEHUB case, but compares the stored TENANT_ID
                            // instead of CLIENT_ID.
                            oCheckDS = oDBMgr.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CONFIGURATION, 390));
                            if (oCheckDS != null && oCheckDS.Tables.Count > 0 && oCheckDS.Tables[0].Rows.Count > 0 &&
                                oCheckDS.Tables[0].Rows[0]["TENANT_ID"] != System.DBNull.Value &&
                                oCtrlLst.oConfig[i].VALUE != null && oCheckDS.Tables[0].Rows[0]["TENANT_ID"].ToString() != oCtrlLst.oConfig[i].VALUE.ToString())
                            {
                                sQry.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CONFIGURATION, 1043));
                            }
                            break;

                        case ((int)Wrench_Shared.CEnumerator.ConfigurationSettings.INSTANCEUSER):

                            sQryLst = new List<string>();
                            sQryLst.Add(oCtrlLst.oControlSettingMain.OBJECT_ID.ToString());
                            // Compares the stored CLIENT_ID with the new value. Only a change adds
                            // query 1044, which is parameterised with the object id.
                            oCheckDS = oDBMgr.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CONFIGURATION, 390));
                            if (oCheckDS != null && oCheckDS.Tables.Count > 0 && oCheckDS.Tables[0].Rows.Count > 0 &&
                                oCheckDS.Tables[0].Rows[0]["CLIENT_ID"] != System.DBNull.Value &&
                                oCtrlLst.oConfig[i].VALUE != null && oCheckDS.Tables[0].Rows[0]["CLIENT_ID"].ToString() != oCtrlLst.oConfig[i].VALUE.ToString())
                            {
                                sQryLst = new List<string>();
                                sQryLst.Add(oCtrlLst.oControlSettingMain.OBJECT_ID.ToString());
                                sQry.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CONFIGURATION, 1044, sQryLst));
                            }
                            break;

                        case ((int)Wrench_Shared.CEnumerator.ConfigurationSettings.TENANTUSER):

                            sQryLst = new List<string>();
                            sQryLst.Add(oCtrlLst.oControlSettingMain.OBJECT_ID.ToString());
                            // Compares the stored TENANT_ID with the new value. Only a change adds
                            // query 1044 with the object id.
                            oCheckDS = oDBMgr.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CONFIGURATION, 390));
                            if (oCheckDS != null && oCheckDS.Tables.Count > 0 && oCheckDS.Tables[0].Rows.Count > 0 &&
                                oCheckDS.Tables[0].Rows[0]["TENANT_ID"] != System.DBNull.Value &&
                                oCtrlLst.oConfig[i].VALUE != null && oCheckDS.Tables[0].Rows[0]["TENANT_ID"].ToString() != oCtrlLst.oConfig[i].VALUE.ToString())
                            {
                                sQryLst = new List<string>();
                                sQryLst.Add(oCtrlLst.oControlSettingMain.OBJECT_ID.ToString());
                                sQry.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CONFIGURATION, 1044, sQryLst));
                            }
                            break;
                    }
                }
                // bResult is never set to false, so reaching this point always means success.
                if (bResult)
                {
                    oReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Successful;
                }
            }
            catch (System.Exception e)
            {
                slrtn = new List<string>();
                slrtn.Add(e.Message);
                // The failure is reported as CONFIGURATION message 1 with the exception text. The
                // UnSuccessful result stops SaveControlSettings before it executes anything.
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CONFIGURATION, 1, slrtn, 1), string.Empty, -1, -1, string.Empty, 1);
                oReturnCode = Wrench_Shared.CEnumerator.ReturnCode.UnSuccessful;
            }
            finally
            {
                // Records the Finish diagnosis on both the success and the exception path.
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Finish);
                oDBMgr = null;
                slrtn = null;
                oDiag = null;

            }

            return oReturnCode;
        }

        #endregion
    }
}
