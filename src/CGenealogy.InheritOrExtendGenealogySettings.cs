/*
 * Copies configuration values held in data-privilege configuration tables from one genealogy node
 * to others, in one of three modes chosen by header flags: inherit from the parent, extend to
 * children, or apply to nodes with the same level code. InheritOrExtendGenealogySettings first
 * calls ValidateInheritOrExtendGenealogySettings. It then reads the node header, resolves the DP
 * level table through GetObjectDPTable and reads the source rows. It queues update, delete and
 * insert statements and runs them as one batch before logging each target node. The shared moBaton
 * carries messages, login name and client time zone through all three methods.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CGenealogy
    {
        /// <summary>
        /// Inherit genealogy settings from the parent, or extend them to children or to the same level code
        /// </summary>
        /// <param name="oSettingList"> Properties to save Inherit data  </param>
        public Wrench_Shared.CEnumerator.ReturnCode InheritOrExtendGenealogySettings(Wrench_DataContract.Genealogy.GenealogyInheritOrExtendSettings oSettingList)
        {
            // The result starts as FAILED and becomes SUCCESSFUL only at the end of the try block,
            // so every early return and every caught exception reports failure.
            Wrench_Shared.CEnumerator.ReturnCode oRetCode = Wrench_Shared.CEnumerator.ReturnCode.FAILED;
            // The header result in otData is later replaced by a dataset of per-row parameter
            // tables. oConfigData holds one table per configuration table. oInhConfigData lists
            // the target nodes, and dshct is the parameter dataset passed to MakeParm.
            System.Data.DataSet oConfigData = null,
                                oInhConfigData = null,
                                otData = null,
                                dshct = null;
            System.Data.DataRow[] FRow = null;
            System.Data.DataTable dt;
            System.Data.DataSet DPSet = null, RetDPSet = null;
            Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
            PelvaNix.CUtility oUtility = new CUtility(ref moBaton);
            List<string> MessageTxt = null;
            List<string> SQLParms = null;
            List<string> SQLs = new List<string>();
            List<string> ltNames = null;
            String SQL = string.Empty, SetStatement = string.Empty;
            String strInherit = String.Empty;
            // Key names the genealogy key column. It filters reads and deletes, and it is skipped
            // when copying column values so that a target's key is never taken from the source
            // row.
            String Key = "GENO_KEY", DPLevelCode = String.Empty, ConfigIDList = String.Empty, DPList = String.Empty;
            // The -1 values act as "not yet set" markers; iChildGenoKey keeps -1 when no target
            // row is processed.
            int iGenoKey, iObjType = -1, iParentGenoKey = -1, iChildGenoKey = -1, iExtend = -1, iIsApply = -1, iIsInheritCode = -1;
            bool val = false; ;
            Wrench_Shared.CEnumerator.DBManager.DataTypes Datatype = Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING;

            try
            {
                // Paired with the METHOD_EXIT call in finally, which also runs on the early
                // returns below.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.METHOD_ENTRY);
                // The three mode flags are read as integers; validation accepts them only when
                // they sum to 1, for example 1,0,0 for inherit mode.
                iGenoKey = oSettingList.oHeaderInfo.GENO_KEY;
                iIsApply = oSettingList.oHeaderInfo.INHERIT_FROM_PARENT;
                iExtend = oSettingList.oHeaderInfo.EXTEND_TO_CHILD;
                iIsInheritCode = oSettingList.oHeaderInfo.APPLY_TO_SAME_CODE;

                // Validation adds its own messages, so failure here returns without adding
                // another.
                if (ValidateInheritOrExtendGenealogySettings(oSettingList) == Wrench_Shared.CEnumerator.ReturnCode.FAILED)
                {
                    return oRetCode;
                }
                SQLParms = new List<string>();
                SQLParms.Add(iGenoKey.ToString());
                // Reads the header of the node; the first row supplies the object type, level code
                // and parent key used throughout.
                SQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.SYSTEM,(int)AdminSQLs.GET_GENEALOGY_HEADER, SQLParms);
                otData = oDBManager.GetData(SQL, false);

                if (otData == null || otData.Tables.Count < 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.ADMINISTRATION,(int) AdminMessages.NO_OBJ_FOR_VAULT, null, (int)Wrench_Shared.CEnumerator.SQLMessageType.NONE), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageLevel.Error, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.FAILED);
                    return oRetCode;
                }
                // Convert.ToInt32 on an empty or non-numeric value throws; the catch block then
                // reports METHOD_FAILED.
                iObjType = Convert.ToInt32(otData.Tables[0].Rows[0]["OBJECT"].ToString());
                DPLevelCode = otData.Tables[0].Rows[0]["LEVEL_CODE"].ToString();
                iParentGenoKey = Convert.ToInt32(otData.Tables[0].Rows[0]["PARENT_GENO_KEY"].ToString());
               
                // DPList is the name of the DP level table for this object type, or an empty
                // string for an unmapped type.
                DPList = GetObjectDPTable(iObjType);

                SQLParms = new List<string>();
                // Passes the ALL log operator, the object type and the pair ">" and "-1" to the
                // privilege query, in that order.
                SQLParms.Add(((int)DPLogOperators.ALL).ToString());
                SQLParms.Add(iObjType.ToString());
                SQLParms.Add(">");
                SQLParms.Add("-1");
                SQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ADMINISTRATION, (int)AdminSQLs.GET_DATA_PRIVILEGE_FOR_OBJ_TYPE, SQLParms);
                DPSet = oDBManager.GetData(SQL, false);
                if (DPSet == null || DPSet.Tables.Count < 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.ADMINISTRATION, (int)AdminMessages.NO_DP_FOR_LVL, null, (int)Wrench_Shared.CEnumerator.SQLMessageType.NONE), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageLevel.Error, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.FAILED);
                    return oRetCode;
                }
                
                // When particular settings are requested, RetDPSet receives the privilege table's
                // schema with only the matching rows. Otherwise RetDPSet stays null, and every
                // privilege row and every column takes part.
                if (oSettingList.oSettings != null && oSettingList.oSettings.Count > 0)
                {
                    RetDPSet = DPSet.Clone();
                    // Settings with CONFIG_ID 5, 7 and 5 give "5,7", so the filter becomes
                    // "CONFIG_ID IN(5,7) OR LINK_CONFIG_ID IN(5,7)".
                    ConfigIDList = string.Join(",",oSettingList.oSettings.Select(a=>a.CONFIG_ID).Distinct().ToList());
                    FRow = DPSet.Tables[0].Select("CONFIG_ID IN("+ConfigIDList+ ") OR LINK_CONFIG_ID IN("+ ConfigIDList + ")");
                    for (int i = 0; i < FRow.Length; i++)
                    {
                        // ImportRow copies the row values into the cloned table; AcceptChanges
                        // then marks the imported rows as unchanged.
                        RetDPSet.Tables[0].ImportRow(FRow[i]);
                    }
                    RetDPSet.AcceptChanges();
                }
                if (RetDPSet != null && RetDPSet.Tables.Count > 0)
                {
                    // ToTable with distinct set to true yields each CONFIG_TABLE_NAME once, so
                    // every configuration table is read by a single query.
                    dt = RetDPSet.Tables[0].DefaultView.ToTable(true, "CONFIG_TABLE_NAME");
                }
                else
                {
                    dt = DPSet.Tables[0].DefaultView.ToTable(true, "CONFIG_TABLE_NAME");
                }                

                SQLs = new List<string>();
                 ltNames = new List<string>();
                for (int iRow = 0; iRow < dt.Rows.Count; iRow++)
                {
                    SQLParms = new List<string>();
                    SQLParms.Add(dt.Rows[iRow]["CONFIG_TABLE_NAME"].ToString());
                    SQLParms.Add(Key);
                    // Chooses the source of the values: the parent key in inherit mode, the node's
                    // own key when extending or applying to the same code.
                    if (iIsApply == 1)
                    {
                        SQLParms.Add(iParentGenoKey.ToString());
                    }
                    else if (iExtend == 1 || iIsInheritCode == 1)
                    {
                        SQLParms.Add(iGenoKey.ToString());                        
                    }                    
                    SQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ADMINISTRATION, (int)AdminSQLs.GET_CONFIG_ATTRIBUTES, SQLParms);
                    // ltNames is filled in the same order as SQLs, so the i-th result table can be
                    // renamed to ltNames[i].
                    ltNames.Add(dt.Rows[iRow]["CONFIG_TABLE_NAME"].ToString());
                    SQLs.Add(SQL);
                }
                // All configuration reads go in one call; the renaming below expects one result
                // table per query, in query order.
                oConfigData = oDBManager.GetData(SQLs, false);

                if (oConfigData == null || oConfigData.Tables.Count < 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.ADMINISTRATION, (int)AdminMessages.NO_DP_FOR_GENO, null, (int)Wrench_Shared.CEnumerator.SQLMessageType.NONE), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageLevel.Error, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.FAILED);
                    return oRetCode;
                }
                for (int iRow = 0; iRow < oConfigData.Tables.Count; iRow++)
                {
                    // If more tables come back than names were recorded, indexing ltNames throws
                    // and the catch block reports the failure.
                    oConfigData.Tables[iRow].TableName = ltNames[iRow];
                }
                
                SQLParms = new List<string>();
                // Picks the in-use query for the mode. SQL is run now to list the target nodes,
                // and strInherit is embedded later into the update and override statements.
                // Inherit mode passes node key, key column and DP table; extend mode passes node
                // key and DP table; same-code mode passes object type, level code and DP table.
                if (iIsApply == 1)
                {
                    SQLParms.Add(iGenoKey.ToString());
                    SQLParms.Add(Key);
                    SQLParms.Add(DPList);
                    SQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ADMINISTRATION, (int)AdminSQLs.GET_CONFIG_IN_USE_LIST, SQLParms);
                    strInherit = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ADMINISTRATION, (int)AdminSQLs.GET_CONFIG_IN_USE_LIST, SQLParms);
                }
                else if (iExtend == 1)
                {
                    SQLParms.Add(iGenoKey.ToString());                    
                    SQLParms.Add(DPList);
                    SQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ADMINISTRATION, (int)AdminSQLs.GET_CONFIG_IN_USE_LIST_OPTION2, SQLParms);
                    strInherit = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ADMINISTRATION, (int)AdminSQLs.INHERIT_FROM_PARENT_OPTION2, SQLParms);
                }
                else if (iIsInheritCode == 1)
                {
                    SQLParms.Add(iObjType.ToString());
                    SQLParms.Add(DPLevelCode.ToString());                    
                    SQLParms.Add(DPList);
                    SQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ADMINISTRATION, (int)AdminSQLs.GET_CONFIG_IN_USE_LIST_OPTION3, SQLParms);
                    strInherit= Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ADMINISTRATION, (int)AdminSQLs.GET_CONFIG_IN_USE_LIST_OPTION3, SQLParms);
                }              
                // Rows of the first table supply the GENO_KEY of each target node and the D_CNT
                // column tested further down.
                oInhConfigData = oDBManager.GetData(SQL, false);

                if (oInhConfigData == null || oInhConfigData.Tables.Count < 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.SYSTEM, (int)SystemMessages.SELECT_DATA_ERROR, null, (int)Wrench_Shared.CEnumerator.SQLMessageType.NONE), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageLevel.Error, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.FAILED);
                    return oRetCode;
                }
                
                SQLs = new List<string>();
                // The DP level table is changed through an update statement rather than delete and
                // insert, and this only happens when that table was among the tables read.
                if (dt.Rows.Count > 0 && oConfigData.Tables.Contains(DPList))
                {                    
                    for (int iDPCnt = 0; iDPCnt < oConfigData.Tables[DPList].Rows.Count; iDPCnt++)
                    {
                        // The parameters built here depend only on column names, not on row
                        // values. Each row pass therefore builds the same set, and the set from
                        // the final pass is used below.
                        dshct = new DataSet();
                        // For each column, the parameter maps the column to "D." plus its own
                        // name, so the generated SET assigns each column from the source alias.
                        // The Key column is left out so the target key stays untouched.
                        for (int iFieldList = 0; iFieldList < oConfigData.Tables[DPList].Columns.Count; iFieldList++)
                        {
                            val = false;

                            // With a settings filter, a column takes part only if a filtered
                            // privilege row names it as CONFIG_FIELD_NAME for the DP table.
                            // Without a filter, every column except the key takes part.
                            if (RetDPSet != null && RetDPSet.Tables.Count > 0 && RetDPSet.Tables[0].Rows.Count > 0)
                            {
                                FRow = RetDPSet.Tables[0].Select("CONFIG_FIELD_NAME = '" + oConfigData.Tables[DPList].Columns[iFieldList].ColumnName + "' AND CONFIG_TABLE_NAME = '" + DPList.ToString() + "'");
                                if (FRow.Length > 0) { val = true; }
                            }

                            if (RetDPSet == null || (RetDPSet != null & val))
                            {
                                if (!oConfigData.Tables[DPList].Columns[iFieldList].ColumnName.Equals(Key))
                                {
                                    Wrench_SQLBank.CSQLManager.MakeParm(ref dshct, oConfigData.Tables[DPList].Columns[iFieldList].ColumnName, 
                                        Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER,
                                         "D." + oConfigData.Tables[DPList].Columns[iFieldList].ColumnName, 
                                         Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                                }
                            }
                        }
                    }
                    // dshct is still null when the DP table had no rows, and then no update is
                    // queued.
                    if (dshct != null && dshct.Tables.Count > 0 && dshct.Tables[0].Rows.Count > 0)
                    {
                        // The SET clause is produced from the parameter table, with the client
                        // time zone passed along.
                        SetStatement = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, dshct);
                        SQLParms = new List<string>();
                        // Parameters for UPDATE_CONFIG_VALUES are, in order: the in-use query, the
                        // SET clause, the DP table, "*", the key column name, the source key and
                        // the node's own key.
                        SQLParms.Add(strInherit);
                        SQLParms.Add(SetStatement);
                        SQLParms.Add(DPList);
                        SQLParms.Add("*");
                        SQLParms.Add("GENO_KEY");
                        if (iIsApply == 1)
                            SQLParms.Add(iParentGenoKey.ToString());
                        else 
                            SQLParms.Add(iGenoKey.ToString());
                        SQLParms.Add(iGenoKey.ToString());
                        SQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ADMINISTRATION, (int)AdminSQLs.UPDATE_CONFIG_VALUES, SQLParms));

                        if (oInhConfigData != null && oInhConfigData.Tables.Count > 0 && oInhConfigData.Tables[0].Rows.Count > 0)
                        {
                            // When any target row has D_CNT equal to 0, an override statement is
                            // queued as well. It carries the updated field names joined by commas;
                            // for example, fields A and B give "A,B".
                            FRow = oInhConfigData.Tables[0].Select("D_CNT = 0");
                            if (FRow != null && FRow.Length > 0)
                            {
                                // FieldName is the column of the MakeParm parameter table that
                                // holds each parameter's column name.
                                string[] cols = dshct.Tables[0].AsEnumerable().Select(s => s.Field<String>("FieldName")).ToArray();
                                string msg = string.Join(",", cols);
                                SQLParms = new List<string>();
                                SQLParms.Add(strInherit);                                
                                SQLParms.Add(DPList);
                                SQLParms.Add(msg);
                                if (iIsApply == 1)
                                    SQLParms.Add(iParentGenoKey.ToString());
                                else
                                    SQLParms.Add(iGenoKey.ToString());
                                SQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ADMINISTRATION, (int)AdminSQLs.UPDATE_CONFIG_OVERRIDE, SQLParms));
                            }
                        }
                    }
                }
                // Every configuration table other than the DP level table is copied row by row.
                // Each source row becomes a parameter table; then, for each target, the target's
                // rows are deleted and every source row is inserted again under the target's key.
                for (int iDP = 0; iDP < oConfigData.Tables.Count; iDP++)
                {
                    if (!ltNames[iDP].Equals(DPList)) 
                    {
                        oConfigData.Tables[iDP].TableName = ltNames[iDP];
                        dshct = new DataSet();                        
                        if (oConfigData.Tables[iDP].Rows.Count > 0)
                        {
                            otData = new DataSet();
                            for (int rowData = 0; rowData < oConfigData.Tables[iDP].Rows.Count; rowData++)
                            {
                                dshct = new DataSet();
                                for (int iFieldList = 0; iFieldList < oConfigData.Tables[iDP].Columns.Count; iFieldList++)
                                {
                                    // Maps the column's .NET type to a database type. A column of
                                    // any other type keeps the Datatype left by the previous
                                    // column, or STRING for the first.
                                    if (oConfigData.Tables[iDP].Columns[iFieldList].DataType == typeof(int)) { Datatype = Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER; }
                                    else if (oConfigData.Tables[iDP].Columns[iFieldList].DataType == typeof(string)) { Datatype = Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING; }
                                    else if (oConfigData.Tables[iDP].Columns[iFieldList].DataType == typeof(DateTime)) { Datatype = Wrench_Shared.CEnumerator.DBManager.DataTypes.DATETIME; }
                                    else if (oConfigData.Tables[iDP].Columns[iFieldList].DataType == typeof(decimal)) { Datatype = Wrench_Shared.CEnumerator.DBManager.DataTypes.DOUBLE; }

                                    
                                    // IS_MODIFIED is written with the node's own GENO_KEY rather
                                    // than the value from the source row.
                                    if (oConfigData.Tables[iDP].Columns[iFieldList].ColumnName.Equals("IS_MODIFIED"))
                                    {
                                        Wrench_SQLBank.CSQLManager.MakeParm(ref dshct, oConfigData.Tables[iDP].Columns[iFieldList].ColumnName, Datatype, iGenoKey.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                                    }
                                    else if (!oConfigData.Tables[iDP].Columns[iFieldList].ColumnName.Equals(Key))
                                    {
                                        // Values travel as strings; a DBNull cell becomes an empty
                                        // string through ToString.
                                        Wrench_SQLBank.CSQLManager.MakeParm(ref dshct, oConfigData.Tables[iDP].Columns[iFieldList].ColumnName, Datatype, oConfigData.Tables[iDP].Rows[rowData][iFieldList].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                                    }
                                }
                                if (dshct != null && dshct.Tables.Count > 0)
                                {
                                    // Each row's parameter table gets a distinct name (Table0,
                                    // Table1, ...) so that all of them can sit in otData together.
                                    // Copy is needed because a DataTable can belong to only one
                                    // DataSet.
                                    dshct.Tables[0].TableName = "Table"+rowData.ToString();
                                    otData.Tables.Add(dshct.Tables[0].Copy());
                                }
                            }

                            if (otData != null && otData.Tables.Count > 0 && otData.Tables[0].Rows.Count > 0)
                            {
                                for (int iChildCnt = 0; iChildCnt < oInhConfigData.Tables[0].Rows.Count; iChildCnt++)
                                {                                    
                                    // Each row of the in-use result is one target node, and its
                                    // GENO_KEY becomes the key written into the inserted rows.
                                    iChildGenoKey = Convert.ToInt32(oInhConfigData.Tables[0].Rows[iChildCnt]["GENO_KEY"]);
                                    SQLParms = new List<string>();
                                    SQLParms.Add(ltNames[iDP]);                                    
                                    SQLParms.Add(Key+"="+ iChildGenoKey.ToString());                                    
                                    // The delete for this target and table is queued before its
                                    // inserts in the same batch, so the target's existing rows are
                                    // replaced rather than duplicated.
                                    SQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ADMINISTRATION, (int)AdminSQLs.DELETE_CONFIG_VALUES, SQLParms));
                                    
                                    for (int iRow=0; iRow< otData.Tables.Count; iRow++) 
                                    {
                                        dshct = new DataSet();
                                        // The stored row parameters are copied again for every
                                        // target, so rewriting the key for one target does not
                                        // change the template used for the next.
                                        dshct.Tables.Add(otData.Tables[iRow].Copy());

                                        // If the source row carried a GENO_KEY parameter, its
                                        // Value is overwritten with the target key; otherwise a
                                        // key parameter is added so the insert still names the
                                        // target.
                                        if (dshct.Tables[0].Select("FieldName = '"+Key+"'").Count() > 0)
                                        {
                                            dshct.Tables[0].Select("FieldName = '" + Key + "'")[0]["Value"] = iChildGenoKey.ToString();
                                        }
                                        else
                                        {
                                            Wrench_SQLBank.CSQLManager.MakeParm(ref dshct, Key, Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, iChildGenoKey.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                                        }

                                        // This GetSQL overload takes a table name and a parameter
                                        // dataset and yields the statement for one row.
                                        SQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(ltNames[iDP], dshct));
                                    }
                                }
                            }                            
                        }
                    }
                }
                // Queued after all other statements, with the parent key and iChildGenoKey.
                // iChildGenoKey holds the GENO_KEY of the last target handled in the loop above,
                // or -1 if none was handled.
                SQLParms = new List<string>();
                SQLParms.Add(iParentGenoKey.ToString());
                SQLParms.Add(iChildGenoKey.ToString());
                SQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ADMINISTRATION, (int)AdminSQLs.INSERT_DATA_PRIVILEGE, SQLParms));

                if (SQLs != null && SQLs.Count > 0)
                if (oDBManager.ExecuteSQL(SQLs) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESSFUL)
                {
                    throw new Exception((String)Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.ADMINISTRATION, (int)AdminMessages.INHERNENT_ERROR, null, (int)Wrench_Shared.CEnumerator.SQLMessageType.NONE));
                }
                // With a settings filter, one log entry is written per target node and per
                // requested setting, carrying its CONFIG_ID. Otherwise one entry per target
                // carries -1 and a mode-specific text.
                if (RetDPSet != null && RetDPSet.Tables.Count > 0 && RetDPSet.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < oInhConfigData.Tables[0].Rows.Count; i++)
                    {
                        if (RetDPSet != null && RetDPSet.Tables.Count > 0 && RetDPSet.Tables[0].Rows.Count > 0)
                        {
                            for (int iInherit = 0; iInherit < oSettingList.oSettings.Count; iInherit++)
                            {
                                // CONFIG_ID is converted through its string form, so a non-numeric
                                // value throws and the method reports failure even though the
                                // batch has already run.
                                oUtility.LogOperation(Wrench_Shared.CEnumerator.Modules.CALYX_STRUCTURE_SYSTEM, Wrench_Shared.CEnumerator.LogOperations.STRUCTURE_DATA_PRIVILEGE, Convert.ToInt32(oSettingList.oSettings[iInherit].CONFIG_ID.ToString()), (int)Wrench_Shared.CEnumerator.ObjectTypes.GENEALOGY, iObjType, Convert.ToInt32(oInhConfigData.Tables[0].Rows[i]["GENO_KEY"]), "Inherited from parent");
                            }
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < oInhConfigData.Tables[0].Rows.Count; i++)
                    {
                        // The text is chosen by mode: inherit if INHERIT_FROM_PARENT is 1, extend
                        // if EXTEND_TO_CHILD is 1, and same code otherwise.
                        oUtility.LogOperation(Wrench_Shared.CEnumerator.Modules.CALYX_STRUCTURE_SYSTEM, Wrench_Shared.CEnumerator.LogOperations.STRUCTURE_DATA_PRIVILEGE, -1, (int)Wrench_Shared.CEnumerator.ObjectTypes.GENEALOGY, iObjType, Convert.ToInt32(oInhConfigData.Tables[0].Rows[i]["GENO_KEY"]), (iIsApply == 1) ? "Inherited all properties from Parent" : (iExtend == 1) ? "Extended all properties to children" : "Extended all properties to same code");
                    }
                }
                oRetCode = Wrench_Shared.CEnumerator.ReturnCode.SUCCESSFUL;
            }
            catch (Exception oExcp)
            {
                // The exception text is passed as the argument of the METHOD_FAILED message, so
                // the caller sees why the method failed.
                MessageTxt = new List<string>();
                MessageTxt.Add(oExcp.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.ADMINISTRATION, (int)AdminMessages.METHOD_FAILED, MessageTxt, (int)Wrench_Shared.CEnumerator.SQLMessageType.NONE), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageLevel.Error, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.FAILED);
            }
            finally
            {
                // Runs on every exit path, including the early returns after failed reads.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.METHOD_EXIT);
                MessageTxt = null;
                oDiagnostics = null;                
                oDBManager = null;
                SQLs = null;
                oUtility = null;
            }
            return oRetCode;
        }

        /// <summary>
        /// Validate Inherit  
        /// </summary>
        /// <param name="oSettingList"> Properties to save Inherit data  </param>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateInheritOrExtendGenealogySettings(Wrench_DataContract.Genealogy.GenealogyInheritOrExtendSettings oSettingList)
        {
            // The method returns SUCCESSFUL only if valid stays true; each failing check adds its
            // own message and clears valid, and later checks still run.
            Wrench_Shared.CEnumerator.ReturnCode oRetCode = Wrench_Shared.CEnumerator.ReturnCode.FAILED;
            Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
            DataSet DViewData = new DataSet(), oData = new DataSet();
            List<string> MessageTxt = null;
            List<string> SQLParms = null;
            String SQL = string.Empty, DPSQL = string.Empty;
            String Key = "GENO_KEY", DPLevelCode = String.Empty;
            bool valid = true;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.METHOD_ENTRY);
                int iGenoKey = oSettingList.oHeaderInfo.GENO_KEY;
                int iParentGenoKey;
                int iIsApply = oSettingList.oHeaderInfo.INHERIT_FROM_PARENT;
                int iExtend = oSettingList.oHeaderInfo.EXTEND_TO_CHILD;
                int iIsInheritCode = oSettingList.oHeaderInfo.APPLY_TO_SAME_CODE;

                // The key must be positive and the flags must sum to exactly 1. Flags 1,0,1 sum to
                // 2 and flags 0,0,0 sum to 0, so both are rejected.
                if (iGenoKey <= 0 || ((iIsApply+iExtend+iIsInheritCode) != 1))
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.ADMINISTRATION,(int)AdminMessages.NO_OBJ_FOR_VAULT, null, (int)Wrench_Shared.CEnumerator.SQLMessageType.NONE), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageLevel.Error, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.FAILED);                   
                    valid = false;
                }
                else
                {
                    // A non-admin user is marked invalid, but the header and privilege checks
                    // still run, so several messages can accumulate.
                    if (!oTools.IsAdminUser(moBaton.msLoginName))
                    {
                        valid = false;                    
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.ADMINISTRATION, (int)AdminMessages.ACCESS_PRIVILAGES_ERROR, null, (int)Wrench_Shared.CEnumerator.SQLMessageType.NONE), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageLevel.Error, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.FAILED);
                    }

                    SQLParms = new List<string>();
                    SQLParms.Add(iGenoKey.ToString());
                    SQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.SYSTEM, (int)AdminSQLs.GET_GENEALOGY_HEADER, SQLParms);
                    oData = oDBManager.GetData(SQL, false);
                    // A missing header is marked invalid, yet the lines below still read the first
                    // row; when it is absent, they throw into the catch block.
                    if (oData == null || oData.Tables.Count == 0 || oData.Tables[0].Rows.Count == 0)
                    {
                        valid = false;
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.ADMINISTRATION, (int)AdminMessages.NO_OBJ_FOR_VAULT, null, (int)Wrench_Shared.CEnumerator.SQLMessageType.NONE), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageLevel.Error, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.FAILED);
                    }
                    int iObjType = Convert.ToInt32(oData.Tables[0].Rows[0]["OBJECT"].ToString());
                    DPLevelCode = oData.Tables[0].Rows[0]["LEVEL_CODE"].ToString();
                    iParentGenoKey = Convert.ToInt32(oData.Tables[0].Rows[0]["PARENT_GENO_KEY"].ToString());

                    GetObjectDPTable(iObjType);
                    SQLParms = new List<string>();
                    // The GET_DP_PRIVILEGE parameters are a column name, its value and the object
                    // type. Inherit mode uses GENO_KEY with the parent key, extend mode
                    // PARENT_GENO_KEY with the node key, and same-code mode LEVEL_CODE with the
                    // node's level code.
                    if (iIsApply == 1)
                    {
                        SQLParms.Add(Key);
                        SQLParms.Add(iParentGenoKey.ToString());
                        SQLParms.Add(iObjType.ToString());                    
                        DPSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.SYSTEM, (int)AdminSQLs.GET_DP_PRIVILEGE, SQLParms);
                    }
                    else if (iExtend == 1)
                    {
                        SQLParms.Add("PARENT_GENO_KEY");
                        SQLParms.Add(iGenoKey.ToString());                    
                        SQLParms.Add(iObjType.ToString());                    
                        DPSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.SYSTEM, (int)AdminSQLs.GET_DP_PRIVILEGE, SQLParms);
                    }
                    else if (iIsInheritCode == 1)
                    {
                        SQLParms.Add("LEVEL_CODE");
                        SQLParms.Add(DPLevelCode.ToString());                    
                        SQLParms.Add(iObjType.ToString());                    
                        DPSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.SYSTEM, (int)AdminSQLs.GET_DP_PRIVILEGE, SQLParms);
                    }
                    DViewData = oDBManager.GetData(DPSQL, false);
                }
                // No privilege rows is an error only in inherit mode; extend and same-code modes
                // pass this check with an empty result.
                if (DViewData == null || DViewData.Tables.Count == 0 || DViewData.Tables[0].Rows.Count == 0)
                {
                    if (iIsApply == 1)
                    {                       
                        valid = false;
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.SYSTEM, (int)SystemMessages.NO_DP_FOR_VAULT, null, (int)Wrench_Shared.CEnumerator.SQLMessageType.NONE), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageLevel.Error, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.FAILED);
                    }
                }                
                if (valid) oRetCode = Wrench_Shared.CEnumerator.ReturnCode.SUCCESSFUL;
            }
            catch (Exception oExcp)
            {
                MessageTxt = new List<string>();
                MessageTxt.Add(oExcp.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.ADMINISTRATION, (int)AdminMessages.METHOD_FAILED, MessageTxt, (int)Wrench_Shared.CEnumerator.SQLMessageType.NONE), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageLevel.Error, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.FAILED);
            }
            finally
            {
                // Runs on every exit path, so entry and exit diagnostics stay paired.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.METHOD_EXIT);
                oTools = null;
                MessageTxt = null;
                oDiagnostics = null;
                oDBManager = null;
                DViewData = null;
                oData = null;
            }
            return oRetCode;
        }

        /// <summary>
        /// Match Object type and return DP table 
        /// </summary>
        /// <param name="iObjectType"> Object type from lookup_alias </param>
        private string GetObjectDPTable(int iObjectType) {
            // Maps an object type to the name of its DP level table; any type not listed returns
            // an empty string, which the caller uses as the DP table name.
            string str = string.Empty;
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            // There is no catch block here; the finally block only records the exit diagnostic
            // before any exception propagates.
            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.METHOD_ENTRY);
                if (iObjectType == (int)Wrench_Shared.CEnumerator.ObjectTypes.DOCUMENT)
                {
                    str = "DP_LEVEL_DOC"; 
                }
                else if (iObjectType == (int)Wrench_Shared.CEnumerator.ObjectTypes.TASK)
                {
                    str = "DP_LEVEL_TASK";
                }
                else if (iObjectType == (int)Wrench_Shared.CEnumerator.ObjectTypes.PART)
                {
                    str = "DP_LEVEL_PART";
                }
                else if (iObjectType == (int)Wrench_Shared.CEnumerator.ObjectTypes.BOM)
                {
                    str = "DP_LEVEL_BOM";
                }
                else if (iObjectType == (int)Wrench_Shared.CEnumerator.ObjectTypes.LANDING)
                {
                    str = "DP_LEVEL_PROJECT";
                }
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.METHOD_EXIT);
                oDiagnostics = null;
            }
            return str;
        }

    }
}
