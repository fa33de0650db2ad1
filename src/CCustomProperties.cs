/*
 * Defines the input table layouts that callers fill to save or remove custom property values, and
 * turns a filled save request into one batch of SQL statements for an object's custom property
 * tables. The contract-object overload of SaveCustomProperties copies its header and details into
 * the layout from GetSchemaSaveCustomProperties and hands that DataSet to the DataSet overload.
 * The DataSet overload checks the header, loads the object's current values, walks the property
 * rows sorted by field, and runs every statement in one ExecuteSQL call. When the request asks for
 * a property update, it also writes a change-history entry afterwards. Errors are reported by
 * adding messages to the shared baton and returning Failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using Sqls = Wrench_SQLBank.CSQLManager;
using ENUM_DBM = Wrench_Shared.CEnumerator.DBManager;
using ENUM_Modules = Wrench_Shared.CEnumerator.Modules;
using ENUM_ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix
{
    /// <summary>
    /// Provides custom properties functionally
    /// </summary>
    /// <seealso cref="object"/>
    public partial class CCustomProperties
    {
        #region Locals
        /// <summary>
        /// Shared context passed by ref to every diagnostics, tools and database helper this class
        /// creates; all user-facing errors are added to its Messages list rather than thrown.
        /// </summary>
        private Wrench_Shared.CBaton moBaton;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CCustomProperties"/> class.
        /// </summary>
        /// <param name="roBaton">The baton.</param>
        public CCustomProperties(ref Wrench_Shared.CBaton roBaton)
        {
            // Keeps the caller's baton, so messages added here appear in the caller's baton.
            moBaton = roBaton;
        }
        #endregion

        #region SaveCustomProperties

        /// <summary>
        /// Gets the input schema for SaveCustomProperties method.
        /// </summary>
        /// <returns>Returns a dataset with input schema</returns>
        public DataSet GetSchemaSaveCustomProperties()
        {
            // Builds two tables: INPUT_MAIN for the object header (type, id, revision) and
            // INPUT_PROPERTIES for the property values, both tied together by PROCESS_ID.
            CDiagnostics diagnostics = new CDiagnostics(ref moBaton);

            DataSet dsInput = new DataSet();
            DataTable dtInput = null;

            try
            {
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                CTools tools = new Wrench_Utilities.CTools(ref moBaton);

                dtInput = new DataTable();
                dtInput.TableName = "INPUT_MAIN";
                tools.AddInputDataColumn(ref dtInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Text);
                tools.AddInputDataColumn(ref dtInput, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Text);
                tools.AddInputDataColumn(ref dtInput, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Text);
                tools.AddInputDataColumn(ref dtInput, "OBJECT_REV_NO", CEnumerator.DBManager.DataTypes.Text);
                dsInput.Tables.Add(dtInput);

                dtInput = new DataTable();
                dtInput.TableName = "INPUT_PROPERTIES";
                tools.AddInputDataColumn(ref dtInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Text);
                tools.AddInputDataColumn(ref dtInput, "CHAR_FIELD", CEnumerator.DBManager.DataTypes.VarChar);
                tools.AddInputDataColumn(ref dtInput, "CHAR_VALUE", CEnumerator.DBManager.DataTypes.VarChar);
                tools.AddInputDataColumn(ref dtInput, "LOV_ID", CEnumerator.DBManager.DataTypes.Text);
                dsInput.Tables.Add(dtInput);

                // The key on PROCESS_ID lets INPUT_MAIN hold one row per process id; adding a
                // second row with the same id throws a ConstraintException.
                dsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { dsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                // Runs even if building the tables throws, so every Enter diagnosis is paired with
                // an Exit.
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                diagnostics = null;
                dtInput = null;
            }

            return dsInput;
        }
        /// <summary>
        /// Saves the custom properties.
        /// </summary>
        /// <param name="oDsInput">The o ds input.</param>
        /// <returns>Returns ENUM_ReturnCode</returns>
        public ENUM_ReturnCode SaveCustomProperties(ref DataSet oDsInput)
        {
            // Reads the header from INPUT_MAIN row 0, queues per-property statements in two lists,
            // and runs them as one batch. Statements in lstSQL run before those in lstSQLUpdate.
            // The result is Failure on any rejected input, SQL failure or history logging failure.
            CDiagnostics diagnostics = new CDiagnostics(ref moBaton);

            CDBManager DBM;
            ENUM_ReturnCode enumRetCode = ENUM_ReturnCode.Failure;

            ENUM_DBM.DataTypes enumDT;
            ENUM_DBM.DataTypes enumDTString = ENUM_DBM.DataTypes.VarChar;

            DataSet dsSQL = null;
            DataSet dsObjectValues = null;
            DataSet dsActSQL = null;
            DataSet dsGetLstRev = null;
            DataSet dsSQLSplAction = null;
            DataSet dsGetCompObjForOppty = null;

            DataTable dtCustomProperties = null;

            List<string> lstSQLUpdate = null;
            List<string> lstSQL = null;
            List<string> lstMessageParam = null;
            List<String> lstParam = null;

            string strLOV = string.Empty;
            string strLovId = string.Empty;
            string strHistValue = string.Empty;
            string strHistIni = string.Empty;
            string strHistFin = string.Empty;
            string strFieldsList = string.Empty;
            string strSQLnew = string.Empty;
            string strParentTableName = string.Empty;
            string strChildTableName = string.Empty;

            int intPropCount = -1;
            int intLovId = -1;
            int intObjId = -1;
            int intObjRevNo = -1;
            int intobjType = -1;
            bool blnUpdatedChild = false;
            bool blnIsLatestRev = false;

            DateTime dtDateValue;

            List<SQL> lSql = null;
            try
            {
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                DBM = new CDBManager(ref moBaton);

                // The object id is parsed before the guard so that the guard can reject it; a
                // blank or non-numeric OBJECT_ID leaves intObjId at 0.
                if (oDsInput != null && oDsInput.Tables.Contains("INPUT_MAIN") && oDsInput.Tables["INPUT_MAIN"].Rows.Count > 0)
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString(), out intObjId);
                }
                // A missing DataSet, missing or empty INPUT_MAIN, or an object id of zero or below
                // (for example "abc" parsed to 0) adds CustomProperties message 2 and returns
                // Failure.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || intObjId <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(ENUM_Modules.CustomProperties, 2));
                    return enumRetCode;
                }
                // Only the object types listed below go on; any other value, including an
                // unparsable one, returns Failure without adding a message.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(), out intobjType);

                if (intobjType != (int)CEnumerator.Objects.Part
                    && intobjType != (int)CEnumerator.Objects.Documents
                    && intobjType != (int)CEnumerator.Objects.FFS
                    && intobjType != (int)CEnumerator.Objects.Lot
                    && intobjType != (int)CEnumerator.Objects.Tools
                    && intobjType != (int)CEnumerator.Objects.Equipment
                    && intobjType != (int)CEnumerator.Objects.MA
                    && intobjType != (int)CEnumerator.Objects.PCN
                    && intobjType != (int)CEnumerator.Objects.MODC
                    && intobjType != (int)CEnumerator.Objects.PDP
                    && intobjType != (int)CEnumerator.Objects.CAPA
                    && intobjType != (int)CEnumerator.Objects.Opportunities
                    && intobjType != (int)CEnumerator.Objects.Racks
                    && intobjType != (int)CEnumerator.Objects.Boxes
                    && intobjType != (int)CEnumerator.Objects.BakeTags
                    && intobjType != (int)CEnumerator.Objects.PFDM_WD)
                {
                    return enumRetCode;
                }

                // A non-Success result from the validation returns Failure here without adding a
                // message of its own.
                if (ValidateSaveCustomProperties(ref oDsInput) != ENUM_ReturnCode.Success)
                {
                    return enumRetCode;
                }

                // A blank or non-numeric revision becomes -1, which sends the current-value lookup
                // below to the branch that takes no revision.
                if (!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_REV_NO"].ToString(), out intObjRevNo))
                {
                    intObjRevNo = -1;
                }
                // The flag picks between the parent table name (false) and the child table name
                // (true) for this object type; both are used as query parameters and as targets
                // for the generated statement.
                strParentTableName = GetCustomObjectTableName(intobjType, false);
                strChildTableName = GetCustomObjectTableName(intobjType, true);

                // With a revision, query 25 gives the FIELDS_LIST for that revision. The same
                // parameter list is then extended, so query 10 receives type, id, revision,
                // fields, parent table and child table, in that order.
                if (intObjRevNo >= 0)
                {
                    lstSQL = new List<string>();

                    lstSQL.Add(intobjType.ToString());
                    lstSQL.Add(intObjId.ToString());
                    lstSQL.Add(intObjRevNo.ToString());
                    dsGetLstRev = DBM.GetData(Sqls.GetSQL(ENUM_Modules.CustomProperties, 25, lstSQL));

                    // A non-null result is assumed to have at least one table; if it has no rows,
                    // strFieldsList stays empty.
                    if (dsGetLstRev != null && dsGetLstRev.Tables[0].Rows.Count > 0)
                    {
                        strFieldsList = dsGetLstRev.Tables[0].Rows[0]["FIELDS_LIST"].ToString();
                    }


                    if (strFieldsList.Length > 0)
                    {
                        lstSQL.Add(strFieldsList);
                    }
                    else
                    {
                        // Without a field list, a single NULL column is passed so query 10 still
                        // has a column list to select.
                        lstSQL.Add("NULL AS FIELD");
                    }

                    lstSQL.Add(strParentTableName);
                    lstSQL.Add(strChildTableName);

                    dsObjectValues = DBM.GetData(Sqls.GetSQL(ENUM_Modules.CustomProperties, 10, lstSQL));
                }
                else
                {
                    // Without a revision, current values come from query 6 using only type, id and
                    // parent table name.
                    lstSQL = new List<string>();

                    lstSQL.Add(intobjType.ToString());
                    lstSQL.Add(intObjId.ToString());
                    lstSQL.Add(strParentTableName);

                    dsObjectValues = DBM.GetData(Sqls.GetSQL(ENUM_Modules.CustomProperties, 6, lstSQL));
                }

                // UPDATE_PROPERTY is optional; only the exact string "1" sets the flag. The flag
                // chooses the update statements 1001/1002 and turns on history logging.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("UPDATE_PROPERTY") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["UPDATE_PROPERTY"].ToString().Equals("1"))
                {
                    blnUpdatedChild = true;
                }
                // IS_LATEST_REV is optional in the same way and chooses between the
                // latest-revision statements and the per-revision ones.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("IS_LATEST_REV") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_LATEST_REV"].ToString().Equals("1"))
                {
                    blnIsLatestRev = true;
                }
                DBM = new CDBManager(ref moBaton);

                // Sort Input Datatable
                dtCustomProperties = new DataTable();
                // Sorting by CHAR_FIELD and then CHAR_VALUE places every row of one field next to
                // the others. The loop relies on this to merge several list selections for a field
                // into one value. ToTable copies the rows in sorted order.
                oDsInput.Tables["INPUT_PROPERTIES"].DefaultView.Sort = "CHAR_FIELD,CHAR_VALUE ASC";
                dtCustomProperties = oDsInput.Tables["INPUT_PROPERTIES"].DefaultView.ToTable();
                // The row count is kept for the look-ahead that compares each row with the next
                // one.
                intPropCount = dtCustomProperties.Rows.Count;

                if (intPropCount > 0)
                {
                    dsActSQL = new DataSet();
                    dsSQLSplAction = new DataSet();

                    // Outside the update path, the object's identity goes into dsActSQL as
                    // ordinary parameters, so the statement generated from it at 449 or 469
                    // carries type, id and revision. The update path passes them as separate
                    // arguments to 1001/1002 instead.
                    if (!blnUpdatedChild)
                    {
                        Sqls.MakeParm(ref dsActSQL, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Text, intobjType.ToString());
                        Sqls.MakeParm(ref dsActSQL, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Text, intObjId.ToString());
                        Sqls.MakeParm(ref dsActSQL, "OBJECT_REV_NO", CEnumerator.DBManager.DataTypes.Text, intObjRevNo.ToString());

                        Sqls.MakeParm(ref dsSQLSplAction, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Text, intobjType.ToString());
                        Sqls.MakeParm(ref dsSQLSplAction, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Text, intObjId.ToString());
                        Sqls.MakeParm(ref dsSQLSplAction, "OBJECT_REV_NO", CEnumerator.DBManager.DataTypes.Text, intObjRevNo.ToString());
                    }

                    // lstSQL collects the 2001/2002/2003 statements and lstSQLUpdate collects the
                    // value statements; 476 appends the second list to the first, which fixes the
                    // execution order.
                    lstSQLUpdate = new List<string>();
                    lstSQL = new List<string>();
                    for (int Property = 0; Property < dtCustomProperties.Rows.Count; Property++)
                    {
                        // A row is skipped only when the PROPERTY_NOT_APPLICABLE column exists and
                        // holds exactly "1"; a missing column, an empty value or any other value
                        // is processed.
                        if (!dtCustomProperties.Columns.Contains("PROPERTY_NOT_APPLICABLE") || (dtCustomProperties.Rows[Property]["PROPERTY_NOT_APPLICABLE"].ToString().Length == 0 || !dtCustomProperties.Rows[Property]["PROPERTY_NOT_APPLICABLE"].ToString().Equals("1")))
                        {

                            // A blank or unparsable LOV_ID gives 0, so the row is handled as a
                            // plain value and not as a list selection.
                            int.TryParse(dtCustomProperties.Rows[Property]["LOV_ID"].ToString(), out intLovId);
                            Enum.TryParse<CEnumerator.DBManager.DataTypes>(dtCustomProperties.Rows[Property]["DATA_TYPE"].ToString(), out enumDT);
                            // Reset for every row: only non-list date fields are bound as
                            // DateTime, while list selections are always bound as text, because
                            // they hold joined display strings.
                            enumDTString = ENUM_DBM.DataTypes.VarChar;
                            if (enumDT == CEnumerator.DBManager.DataTypes.DateTime
                                && intLovId <= 0)
                            {
                                enumDTString = ENUM_DBM.DataTypes.DateTime;
                            }

                            #region Get NEW STRLOV (Current Value) and NEW STRLOVID
                            // Each selected list value gets its own statement, named
                            // CUSTOM_OBJECT_CHAR_LOV_VALUES for the latest revision or
                            // CUSTOM_OBJECT_CHAR_LOV_VALUES_REV otherwise, built from the object
                            // identity, CHAR_ID and LOV_ID.
                            if (intLovId > 0)
                            {
                                if (blnIsLatestRev)
                                {
                                    dsSQL = new DataSet();
                                    Sqls.MakeParm(ref dsSQL, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Text, intobjType.ToString());
                                    Sqls.MakeParm(ref dsSQL, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Text, intObjId.ToString());
                                    Sqls.MakeParm(ref dsSQL, "OBJECT_REV_NO", CEnumerator.DBManager.DataTypes.Text, intObjRevNo.ToString());
                                    Sqls.MakeParm(ref dsSQL, "CHAR_ID", CEnumerator.DBManager.DataTypes.Text, dtCustomProperties.Rows[Property]["CHAR_ID"].ToString());
                                    Sqls.MakeParm(ref dsSQL, "LOV_ID", CEnumerator.DBManager.DataTypes.Text, intLovId.ToString());
                                    lstSQLUpdate.Add(Sqls.GetSQL("CUSTOM_OBJECT_CHAR_LOV_VALUES", dsSQL));
                                }
                                else
                                {
                                    dsSQL = new DataSet();
                                    Sqls.MakeParm(ref dsSQL, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Text, intobjType.ToString());
                                    Sqls.MakeParm(ref dsSQL, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Text, intObjId.ToString());
                                    Sqls.MakeParm(ref dsSQL, "OBJECT_REV_NO", CEnumerator.DBManager.DataTypes.Text, intObjRevNo.ToString());
                                    Sqls.MakeParm(ref dsSQL, "CHAR_ID", CEnumerator.DBManager.DataTypes.Text, dtCustomProperties.Rows[Property]["CHAR_ID"].ToString());
                                    Sqls.MakeParm(ref dsSQL, "LOV_ID", CEnumerator.DBManager.DataTypes.Text, intLovId.ToString());
                                    lstSQLUpdate.Add(Sqls.GetSQL("CUSTOM_OBJECT_CHAR_LOV_VALUES_REV", dsSQL));
                                }

                                // When the next sorted row belongs to the same field, this row's
                                // display text and id are added with a trailing comma and the loop
                                // moves on. For example, LOV_IDs 5 and 7 on one field give
                                // strLovId "5," after the first row and "5,7" after the last. The
                                // field's parameter, its 2001/2002 statement and its history entry
                                // are produced once, on the last row.
                                if ((Property + 1) < intPropCount && dtCustomProperties.Rows[Property]["CHAR_FIELD"].ToString().Equals(dtCustomProperties.Rows[Property + 1]["CHAR_FIELD"].ToString()))
                                {
                                    strLOV = strLOV + dtCustomProperties.Rows[Property]["LOV_DISPLAY"].ToString() + ",";
                                    if (dtCustomProperties.Columns.Contains("LOV_ID") && dtCustomProperties.Rows[Property]["LOV_ID"].ToString().Length > 0)
                                    {
                                        strLovId = strLovId + dtCustomProperties.Rows[Property]["LOV_ID"].ToString() + ",";
                                    }
                                    continue;
                                }

                                // The two statements take their parameters in different orders:
                                // 2001 gets id, type, char id, while 2002 inserts the revision
                                // after the id.
                                if (blnIsLatestRev)
                                {
                                    lstParam = new List<string>();
                                    lstParam.Add(intObjId.ToString());
                                    lstParam.Add(intobjType.ToString());
                                    lstParam.Add(dtCustomProperties.Rows[Property]["CHAR_ID"].ToString());
                                    lstSQL.Add(Sqls.GetSQL(ENUM_Modules.CustomProperties, 2001, lstParam));
                                }
                                else
                                {
                                    lstParam = new List<string>();
                                    lstParam.Add(intObjId.ToString());
                                    lstParam.Add(intObjRevNo.ToString());
                                    lstParam.Add(intobjType.ToString());
                                    lstParam.Add(dtCustomProperties.Rows[Property]["CHAR_ID"].ToString());
                                    lstSQL.Add(Sqls.GetSQL(ENUM_Modules.CustomProperties, 2002, lstParam));
                                }
                            }
                            else if (dtCustomProperties.Rows[Property]["CHAR_VALUE"].ToString().Length == 0 && dtCustomProperties.Rows[Property]["LOV_TYPE"].ToString().Equals("1"))
                            {

                                if (blnIsLatestRev)
                                {
                                    lstParam = new List<string>();
                                    lstParam.Add(intObjId.ToString());
                                    lstParam.Add(intobjType.ToString());
                                    lstParam.Add(dtCustomProperties.Rows[Property]["CHAR_ID"].ToString());
                                    lstSQL.Add(Sqls.GetSQL(ENUM_Modules.CustomProperties, 2001, lstParam));
                                }
                                else
                                {
                                    lstParam = new List<string>();
                                    lstParam.Add(intObjId.ToString());
                                    lstParam.Add(intObjRevNo.ToString());
                                    lstParam.Add(intobjType.ToString());
                                    lstParam.Add(dtCustomProperties.Rows[Property]["CHAR_ID"].ToString());
                                    lstSQL.Add(Sqls.GetSQL(ENUM_Modules.CustomProperties, 2002, lstParam));
                                }
                            }

                            // Reached on the last row of a field group; strLOV and strLovId
                            // already hold the earlier rows' values with commas, and this row's
                            // values are added without one.
                            if (intLovId > 0)
                            {
                                strLOV = strLOV + dtCustomProperties.Rows[Property]["LOV_DISPLAY"].ToString();
                                if (dtCustomProperties.Columns.Contains("LOV_ID") && dtCustomProperties.Rows[Property]["LOV_ID"].ToString().Length > 0)
                                {
                                    strLovId = strLovId + dtCustomProperties.Rows[Property]["LOV_ID"].ToString();
                                }
                                // Joined display strings of 1024 characters or more are cut to
                                // 1021 characters and given "...", so the stored value is 1024
                                // characters long. For example, a 1030-character join becomes 1021
                                // + 3.
                                if (strLOV.Length >= 1024)
                                {
                                    strLOV = strLOV.Substring(0, (1024 - 3));
                                    strLOV = strLOV + "...";
                                }

                                // The parameter is named after CHAR_FIELD and its companion after
                                // CHAR_FIELD plus "_LOV_ID", so those names must match the target
                                // table's columns.
                                Sqls.MakeParm(ref dsActSQL, dtCustomProperties.Rows[Property]["CHAR_FIELD"].ToString(), CEnumerator.DBManager.DataTypes.VarChar, strLOV);
                                Sqls.MakeParm(ref dsActSQL, dtCustomProperties.Rows[Property]["CHAR_FIELD"].ToString() + "_LOV_ID", CEnumerator.DBManager.DataTypes.VarChar, strLovId);
                            }
                            else
                            {
                                // strLOV is empty here after the reset at 422, so this is just the
                                // row's CHAR_VALUE, bound as DateTime or VarChar depending on
                                // enumDTString.
                                strLOV = strLOV + dtCustomProperties.Rows[Property]["CHAR_VALUE"].ToString();
                                Sqls.MakeParm(ref dsActSQL, dtCustomProperties.Rows[Property]["CHAR_FIELD"].ToString(), enumDTString, strLOV);
                            }
                            #endregion

                            // The new value as written, kept for the history entry before strLOV
                            // is cleared.
                            strHistValue = strLOV;

                            #region Check for Any Action and initialize
                            // History is collected only on the update path and only when current
                            // values were loaded for the object.
                            if (blnUpdatedChild && dsObjectValues != null && dsObjectValues.Tables.Count > 0 && dsObjectValues.Tables[0].Rows.Count > 0)
                            {
                                #region Get OLD (Original Value) Values
                                if (dsObjectValues != null && dsObjectValues.Tables.Count > 0 && dsObjectValues.Tables[0].Rows.Count > 0)
                                {
                                    // For a list field, the old value comes from the LOV_VALUES
                                    // column of query 18, run with char id, object id and type.
                                    // Otherwise it is read from the current-values row by column
                                    // name.
                                    if (intLovId > 0)
                                    {
                                        lstParam = new List<string>();
                                        lstParam.Add(dtCustomProperties.Rows[Property]["CHAR_ID"].ToString());
                                        lstParam.Add(intObjId.ToString());
                                        lstParam.Add(intobjType.ToString());

                                        lSql = new List<SQL>();
                                        lSql.Add(new SQL() { Query = Sqls.GetSQL(ENUM_Modules.CustomProperties, 18), Parameter = lstParam });

                                        dsGetCompObjForOppty = DBM.GetData(lSql, false);
                                        if (dsGetCompObjForOppty != null && dsGetCompObjForOppty.Tables.Count > 0 && dsGetCompObjForOppty.Tables[0].Rows.Count > 0)
                                        {
                                            strHistIni = dsGetCompObjForOppty.Tables[0].Rows[0]["LOV_VALUES"].ToString();
                                        }
                                    }
                                    else
                                    {
                                        // A CHAR_FIELD that is not a column of the loaded row
                                        // throws, which the catch below reports as a Failure.
                                        strHistIni = dsObjectValues.Tables[0].Rows[0][dtCustomProperties.Rows[Property]["CHAR_FIELD"].ToString()].ToString();
                                    }


                                    // Both the old and new date values are rewritten in one fixed
                                    // format, so the history compares like with like whatever
                                    // culture the strings came in. An old value that fails
                                    // TryParse becomes DateTime.MinValue, which is formatted as
                                    // "0001/01/01 00:00:00".
                                    if (enumDT == CEnumerator.DBManager.DataTypes.DateTime)
                                    {
                                        if (strHistIni.Length > 0)
                                        {
                                            DateTime.TryParse(strHistIni, out dtDateValue);
                                            strHistIni = dtDateValue.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"));
                                        }

                                        if (strHistValue.Length > 0)
                                        {
                                            // Convert.ToDateTime throws on text it cannot parse;
                                            // the catch block turns that into Failure before any
                                            // SQL has run.
                                            dtDateValue = Convert.ToDateTime(strHistValue);
                                            strHistValue = dtDateValue.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"));
                                        }
                                    }

                                    // strHistFin is passed by ref across all properties and is
                                    // read after the loop to decide whether history is written.
                                    ManageLog(dtCustomProperties.Rows[Property]["FIELD_NAME"].ToString(), strHistIni, strHistValue, ref strHistFin);
                                }
                                #endregion
                            }
                            #endregion

                            // Clears the accumulators once a field is finished. The continue at
                            // 305 skips this line, so values carry over to the group's last row.
                            strLOV = string.Empty; strLovId = string.Empty;
                        }
                    }

                    // A statement for the object's values is built only if at least one parameter
                    // row was added. The four cases are: latest revision with update uses 1001
                    // with a SET clause; latest revision without update queues 2003 and a
                    // statement on the parent table; any other revision with update uses 1002; any
                    // other revision without update uses a statement on the child table.
                    if (dsActSQL != null && dsActSQL.Tables.Count > 0 && dsActSQL.Tables[0].Rows.Count > 0)
                    {
                        if (blnIsLatestRev)
                        {
                            if (blnUpdatedChild)
                            {
                                strSQLnew = string.Empty;
                                lstParam = new List<string>();
                                // The SET clause is generated from every parameter in dsActSQL and
                                // is given the client's time zone.
                                strSQLnew = Sqls.GetSetStatement(moBaton.clientTimeZone, dsActSQL);
                                lstParam.Add(strSQLnew);
                                lstParam.Add(intObjId.ToString());
                                lstParam.Add(intObjRevNo.ToString());
                                lstParam.Add(intobjType.ToString());
                                lstParam.Add(strParentTableName);
                                lstSQLUpdate.Add(Sqls.GetSQL(ENUM_Modules.CustomProperties, 1001, lstParam));
                            }
                            else
                            {
                                lstParam = new List<string>();
                                lstParam.Add(intobjType.ToString());
                                lstParam.Add(intObjId.ToString());
                                lstParam.Add(strParentTableName);
                                lstSQL.Add(Sqls.GetSQL(ENUM_Modules.CustomProperties, 2003, lstParam));
                                lstSQLUpdate.Add(Sqls.GetSQL(strParentTableName, dsActSQL));
                            }

                        }
                        else
                        {
                            if (blnUpdatedChild)
                            {
                                strSQLnew = string.Empty;
                                lstParam = new List<string>();
                                strSQLnew = Sqls.GetSetStatement(moBaton.clientTimeZone, dsActSQL);
                                lstParam.Add(strSQLnew);
                                lstParam.Add(intObjId.ToString());
                                lstParam.Add(intObjRevNo.ToString());
                                lstParam.Add(intobjType.ToString());
                                lstParam.Add(strParentTableName);
                                lstSQLUpdate.Add(Sqls.GetSQL(ENUM_Modules.CustomProperties, 1002, lstParam));
                            }
                            else
                            {
                                lstSQLUpdate.Add(Sqls.GetSQL(strChildTableName, dsActSQL));
                            }
                        }
                    }

                    if (lstSQLUpdate != null && lstSQLUpdate.Count > 0)
                    {
                        // Appending the update list last makes the 2001/2002/2003 statements run
                        // before the value statements in the single batch below.
                        lstSQL.AddRange(lstSQLUpdate);
                    }

                    // All statements go to the database in one ExecuteSQL call; a non-Success
                    // result adds Customs message 26 and returns Failure, so no history is
                    // written.
                    if (lstSQL != null && lstSQL.Count > 0 && DBM.ExecuteSQL(lstSQL) != ENUM_ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(ENUM_Modules.Customs, 26));
                        return enumRetCode;
                    }
                }
                // Success is also reached when there are no property rows, in which case nothing
                // has been executed.
                enumRetCode = ENUM_ReturnCode.Success;
                if (strHistFin.Trim().Length > 0)
                {
                    // The SQL has already run at this point, but a failed history write still
                    // changes the result to Failure.
                    if (LogOperation((Wrench_Shared.CEnumerator.Objects)intobjType, intObjId, intObjRevNo, strHistFin) != CEnumerator.ReturnCode.Success)
                    {
                        enumRetCode = CEnumerator.ReturnCode.Failure;
                    }
                }
            }
            catch (Exception Ex)
            {
                // Any exception becomes Failure, with the exception text passed as the parameter
                // of CustomProperties message 1.
                enumRetCode = CEnumerator.ReturnCode.Failure;
                lstMessageParam = new List<string>();
                lstMessageParam.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(ENUM_Modules.CustomProperties, 1, lstMessageParam));
            }
            finally
            {
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                diagnostics = null;
                dsSQL = null;
                dtCustomProperties = null;
                dsGetLstRev = null;
                lstMessageParam = null;
                dsSQLSplAction = null;
                lstParam = null;
                lstSQL = null;
                dsActSQL = null;
                DBM = null;
                strHistValue = string.Empty;
                strHistIni = string.Empty;
                dsGetCompObjForOppty = null;
            }
            return enumRetCode;
        }

        /// <summary>
        /// Saves the custom properties.
        /// </summary>
        /// <param name="oCustomProperty">The custom property.</param>
        /// <returns>Returns ENUM_ReturnCode</returns>
        public ENUM_ReturnCode SaveCustomProperties(Wrench_DataContract.CustomProperties.CustomProperty oCustomProperty)
        {
            // Converts the contract object into the DataSet layout and returns whatever the
            // DataSet overload returns; errors are reported through baton messages in the same
            // way.
            ENUM_ReturnCode enumRetCode = CEnumerator.ReturnCode.Failure;

            CDiagnostics diagnostics = new CDiagnostics(ref moBaton);
            CTools tools = new CTools(ref moBaton);

            DataSet dsInput = new DataSet();
            DataRow drInput = null;

            List<string> lstMessageParam = new List<string>();
            List<string> lstSQL = new List<string>();
            List<CMessage> lstMessages = new List<CMessage>();

            try
            {
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // Validation messages are copied into the baton only when there are any; Failure
                // is returned either way.
                if (!tools.ValidateInputData(oCustomProperty, ref lstMessages))
                {
                    if (lstMessages != null && lstMessages.Count > 0)
                    {
                        moBaton.Messages.AddRange(lstMessages);
                    }
                    return CEnumerator.ReturnCode.Failure;
                }

                dsInput = GetSchemaSaveCustomProperties();
                if (dsInput == null && dsInput.Tables.Count < 2)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(ENUM_Modules.CustomProperties, 40));
                    return enumRetCode;
                }

                // A single header row is created; the contract's INT_REV_NO becomes OBJECT_REV_NO.
                drInput = dsInput.Tables["INPUT_MAIN"].NewRow();
                drInput["PROCESS_ID"] = oCustomProperty.PROCESS_ID;
                drInput["OBJECT_ID"] = oCustomProperty.CustomPropertyHeader.OBJECT_ID;
                drInput["OBJECT_TYPE"] = oCustomProperty.CustomPropertyHeader.OBJECT_TYPE;
                drInput["OBJECT_REV_NO"] = oCustomProperty.CustomPropertyHeader.INT_REV_NO;
                dsInput.Tables["INPUT_MAIN"].Rows.Add(drInput);

                // One INPUT_PROPERTIES row per detail; a null LOV_ID leaves the cell as DBNull,
                // which reads as an empty string and makes the DataSet overload treat the row as a
                // plain value.
                for (int i = 0; i < oCustomProperty.CustomPropertyDetails.Count; i++)
                {
                    drInput = dsInput.Tables["INPUT_PROPERTIES"].NewRow();
                    drInput["PROCESS_ID"] = oCustomProperty.PROCESS_ID;
                    drInput["CHAR_FIELD"] = oCustomProperty.CustomPropertyDetails[i].CHAR_FIELD;
                    drInput["CHAR_VALUE"] = oCustomProperty.CustomPropertyDetails[i].CHAR_VALUE;
                    if (oCustomProperty.CustomPropertyDetails[i].LOV_ID != null)
                    {
                        drInput["LOV_ID"] = oCustomProperty.CustomPropertyDetails[i].LOV_ID;
                    }
                    dsInput.Tables["INPUT_PROPERTIES"].Rows.Add(drInput);
                }

                // Marks every added row as unchanged before the DataSet is handed over.
                dsInput.AcceptChanges();
                // The DataSet is passed by ref, so the called overload works on this instance.
                enumRetCode = SaveCustomProperties(ref dsInput);
            }
            catch (Exception Ex)
            {
                enumRetCode = CEnumerator.ReturnCode.Failure;
                lstSQL = new List<string>();
                lstSQL.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(ENUM_Modules.CustomProperties, 1, lstSQL));
            }
            finally
            {
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                diagnostics = null;
                tools = null;
                lstSQL = null;
                dsInput = null;
                drInput = null;

            }
            return enumRetCode;
        }
        #endregion

        #region RemoveCustomProperties

        /// <summary>
        /// Gets the input schema for RemoveCustomProperties method.
        /// </summary>
        /// <returns>Returns a dataset with input schema</returns>
        public DataSet GetSchemaRemoveCustomProperties()
        {
            // The removal layout has only the INPUT_MAIN header table, with the same columns and
            // PROCESS_ID key as the save layout.
            CDiagnostics diagnostics = new CDiagnostics(ref moBaton);

            DataSet dsInput = new DataSet();
            DataTable dtInput = null;

            try
            {
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                CTools tools = new Wrench_Utilities.CTools(ref moBaton);

                dtInput = new DataTable();
                dtInput.TableName = "INPUT_MAIN";
                tools.AddInputDataColumn(ref dtInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Text);
                tools.AddInputDataColumn(ref dtInput, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Text);
                tools.AddInputDataColumn(ref dtInput, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Text);
                tools.AddInputDataColumn(ref dtInput, "OBJECT_REV_NO", CEnumerator.DBManager.DataTypes.Text);
                dsInput.Tables.Add(dtInput);


                dsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { dsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                diagnostics = null;
                dtInput = null;
            }

            return dsInput;
        }
        #endregion
    }
}
