/*
 * Turns a save of master data into audit entries: it compares the incoming row of a DataSet with
 * the stored row, or reads the master's field metadata, and calls CTools.AuditChange for each
 * field it reports. The status strings passed in choose which comparison runs. They are checked in
 * two separate if/else chains, so one add-or-update branch and one remove, user, activity, group,
 * block or origin branch can both run in a single call. Codes are turned into readable names
 * through CDBManager lookups before logging. Problems are added to moBaton.Messages and the method
 * returns Failure; otherwise it returns Success.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using PelvaNix;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using SQL = Wrench_DataContract.Utilities.SQL;

namespace PelvaNix
{
    public partial class CMaster
    {
        #region Master
        /// <summary>
        /// Only the first row of each compared table is read. The add, update and remove branches
        /// read oDsMasterData: table 0 must carry MASTER_NAME, and table 1 must map FIELD_NAME to
        /// PROPERTY_NAME with an IS_MANDATORY flag. The other branches do not touch it, so it may
        /// be left null for them.
        /// </summary>
        private ReturnCode ManageLog(DataSet oDsInput, DataSet oDsOldData, List<string> sProcessStatus, DataSet oDsMasterData = null)
        {
            // Starts as Failure so every early return and the catch path report failure without
            // setting it again; only the last step of the try changes it to Success.
            ReturnCode enReturnCode = ReturnCode.Failure;

            // Diagnostics are entered before the try; the Leave call in the finally block pairs
            // with this one on every exit.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Enter);
            CTools oCTools;
            CDBManager oCDBManager;
            List<string> lstMessages = null;
            // strActivityType and strActivityDescription are shared by all branches as the old and
            // new text handed to AuditChange. strActivityName collects the joined field list for
            // the add and remove branches.
            string strActivityType = string.Empty;
            string strActivityName = string.Empty;

            string strActivityDescription = string.Empty;

            string strColName = string.Empty;
            string strNew = string.Empty;
            string strOld = string.Empty;
            string strModule = string.Empty;
            strNew.ToString();
            strOld.ToString();
            // Receive parsed dates; when TryParse fails they hold DateTime.MinValue, which formats
            // as 0001/01/01 00:00:00.
            DateTime dtNewDate;
            DateTime dtOldDate;
            // Reused as the parameter set for each CDBManager lookup and, in the origin case, as
            // the result of the query.
            DataSet oDsFieldValue = null;
            DataRow[] oRowArray;

            string strCurrentDate = string.Empty;


            // Parameter list for the origin queries; each query gets its own fresh list holding
            // one id.
            List<string> sParam = null;
            // Numeric copies of the old and new text, used to compare decimal USER_MSTR columns by
            // value rather than by string.
            double accNew = 0;
            double accOld = 0;
            List<SQL> sqlList;
            try
            {
                // Created inside the try, so a failure while constructing the helpers is reported
                // through the catch like any other error.
                oCTools = new CTools(ref moBaton);
                oCDBManager = new CDBManager(ref moBaton);

                // An input that is null or has no tables, or an empty status list, gets the
                // CHECK_PARAM message and returns Failure before anything is audited. A null
                // status list throws on Count instead and is reported by the catch.
                if (oDsInput == null || oDsInput.Tables.Count <= 0 || sProcessStatus.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Masters, (int)Operations.CHECK_PARAM, null, 1), "",
                            -1, -1, "",
                            (int)MessageWeightage.High, null, MessageType.Error, null, ReturnCode.Failure, null);

                    return enReturnCode;
                }

                // Add: builds one audit entry that lists every mandatory field of the new row,
                // rather than one entry per field.
                if (sProcessStatus.Contains(ProcessStatus.sAddMasterSuccess.ToString()) && oDsInput.Tables[0].Rows.Count > 0)
                {
                    // Walks the input columns in their DataSet order, so the listed fields appear
                    // in that order.
                    for (int i = 0; i < oDsInput.Tables[0].Columns.Count; i++)
                    {
                        strColName = oDsInput.Tables[0].Columns[i].ColumnName;
                        strActivityType = string.Empty;
                        strActivityDescription = string.Empty;
                        // Looks the column up in the field metadata by quoting its name into a
                        // filter expression. A column with no metadata row, or one not marked
                        // IS_MANDATORY = 1, is left out of the list.
                        oRowArray = oDsMasterData.Tables[1].Select("FIELD_NAME = " + "\'" + strColName + "\' AND IS_MANDATORY = 1");
                        if (oRowArray != null && oRowArray.Length > 0)
                        {
                            strColName = oDsInput.Tables[0].Columns[i].ColumnName;
                            // Null values are skipped, so a mandatory field with no value does not
                            // appear in the list.
                            if (oDsInput.Tables[0].Rows[0][strColName] != DBNull.Value)
                            {
                                // DateTime values are reparsed and written as yyyy/MM/dd HH:mm:ss
                                // with en-US formatting, so the logged text has one fixed form.
                                if (oDsInput.Tables[0].Columns[strColName].DataType == typeof(DateTime))
                                {
                                    DateTime.TryParse(oDsInput.Tables[0].Rows[0][strColName].ToString(), out dtNewDate);
                                    strActivityDescription = dtNewDate.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"));
                                }
                                else
                                {
                                    strActivityDescription = oDsInput.Tables[0].Rows[0][strColName].ToString();
                                }

                                // Each field adds PropertyName:value and a comma. For example, two
                                // fields give Code:A1,Name:Pump, and the trailing comma is removed
                                // below.
                                strActivityName += oRowArray[0]["PROPERTY_NAME"].ToString() + ":" + strActivityDescription + ",";
                            }
                        }
                    }

                    // Drops the single comma left after the last appended field.
                    if (strActivityName.EndsWith(","))
                    {
                        strActivityName = strActivityName.Remove(strActivityName.Length - 1, 1);
                    }
                    // The master's display name from table 0 becomes the field name of the audit
                    // entry.
                    strModule = oDsMasterData.Tables[0].Rows[0]["MASTER_NAME"].ToString();
                    // Nothing is logged when no mandatory field had a value. The joined list goes
                    // in the new-value position, with an empty old value.
                    if (strActivityName.Length > 0)
                    {
                        oCTools.AuditChange("Master", strModule, strActivityType, strActivityName, "");

                    }
                }
                else if (sProcessStatus.Contains(ProcessStatus.sUpdateMasterSuccess.ToString()) && oDsInput.Tables[0].Rows.Count > 0)
                {
                    // Update: one audit entry per column whose new text differs from the old. This
                    // branch is reached only when the add status is absent.
                    for (int i = 0; i < oDsInput.Tables[0].Columns.Count; i++)
                    {
                        strColName = oDsInput.Tables[0].Columns[i].ColumnName;
                        strActivityType = string.Empty;
                        strActivityDescription = string.Empty;
                        // A column is compared only when its new value is not null and the old
                        // DataSet has a row containing the same column. Otherwise it is not
                        // audited, even if an old value existed.
                        if (oDsInput.Tables[0].Rows[0][strColName] != DBNull.Value && oDsOldData != null && oDsOldData.Tables.Count > 0 && oDsOldData.Tables[0].Rows.Count > 0 && oDsOldData.Tables[0].Columns.Contains(strColName))
                        {
                            // The column type is read from the input table. DateTime columns are
                            // compared as formatted text, so two string forms of the same instant
                            // give the same text.
                            if (oDsInput.Tables[0].Columns[strColName].DataType == typeof(DateTime))
                            {
                                DateTime.TryParse(oDsInput.Tables[0].Rows[0][strColName].ToString(), out dtNewDate);
                                if (oDsOldData != null && oDsOldData.Tables.Count > 0 && oDsOldData.Tables[0].Rows.Count > 0 && oDsOldData.Tables[0].Columns.Contains(strColName))
                                {
                                    if (oDsOldData.Tables[0].Rows[0][strColName] != DBNull.Value)
                                    {
                                        DateTime.TryParse(oDsOldData.Tables[0].Rows[0][strColName].ToString(), out dtOldDate);

                                        // An old null leaves the old side empty, so any new date
                                        // then counts as a change.
                                        strActivityType = dtOldDate.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"));
                                    }
                                    else
                                        strActivityType = string.Empty;
                                }

                                strActivityDescription = dtNewDate.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"));
                            }
                            else
                            {
                                // Non-date columns are compared by their ToString text.
                                strActivityDescription = oDsInput.Tables[0].Rows[0][strColName].ToString();

                                if (oDsOldData != null && oDsOldData.Tables.Count > 0 && oDsOldData.Tables[0].Rows.Count > 0 && oDsOldData.Tables[0].Columns.Contains(strColName))
                                {
                                    if (oDsOldData.Tables[0].Rows[0][strColName] != DBNull.Value)
                                        strActivityType = oDsOldData.Tables[0].Rows[0][strColName].ToString();
                                    else
                                        strActivityType = string.Empty;
                                }
                            }
                            // Swaps the column name for its PROPERTY_NAME before logging. Every
                            // compared column needs a metadata row: indexing [0] of an empty
                            // Select result throws, and the catch then ends the method with
                            // Failure.
                            strColName = oDsMasterData.Tables[1].Select("FIELD_NAME = " + "\'" + strColName + "\'")[0]["PROPERTY_NAME"].ToString();
                            // Example: old Pump and new Pump log nothing; an old null (empty text)
                            // and a new Valve log a change from empty to Valve.
                            if (strActivityType != strActivityDescription)
                                oCTools.AuditChange("Master", strColName, strActivityType, strActivityDescription, "");
                        }
                    }
                }

                // Starts the second, independent chain. This if is tested whether or not the add
                // or update branch ran, and the else-if branches after it are reached only when
                // the remove status is absent. oDsOldData is read only after the remove status
                // matches.
                if (sProcessStatus.Contains(ProcessStatus.sRemoveMasterSuccess.ToString()) && oDsOldData.Tables[0].Rows.Count > 0)
                {
                    // Remove: mirrors the add branch but reads the old row, so it lists every
                    // mandatory field that had a value before removal.
                    for (int i = 0; i < oDsOldData.Tables[0].Columns.Count; i++)
                    {
                        strColName = oDsOldData.Tables[0].Columns[i].ColumnName;

                        // Uses the same mandatory-field filter as the add branch, so both entries
                        // name the same set of fields.
                        oRowArray = oDsMasterData.Tables[1].Select("FIELD_NAME = " + "\'" + strColName + "\' AND IS_MANDATORY = 1");
                        if (oRowArray != null && oRowArray.Length > 0)
                        {
                            strColName = oDsOldData.Tables[0].Columns[i].ColumnName;
                            if (oDsOldData.Tables[0].Rows[0][strColName] != DBNull.Value)
                            {
                                if (oDsOldData.Tables[0].Columns[strColName].DataType == typeof(DateTime))
                                {
                                    // Old dates get the same fixed format as in the add branch;
                                    // the variable used for new dates is reused here to hold the
                                    // parsed value.
                                    DateTime.TryParse(oDsOldData.Tables[0].Rows[0][strColName].ToString(), out dtNewDate);
                                    strActivityType = dtNewDate.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"));
                                }
                                else
                                {
                                    strActivityType = oDsOldData.Tables[0].Rows[0][strColName].ToString();
                                }
                                // Each field adds PropertyName:oldValue and a comma, in column
                                // order.
                                strActivityName += oRowArray[0]["PROPERTY_NAME"].ToString() + ":" + strActivityType + ",";
                            }
                        }
                    }

                    if (strActivityName.EndsWith(","))
                    {
                        strActivityName = strActivityName.Remove(strActivityName.Length - 1, 1);
                    }
                    // As in the add branch, the master's display name from table 0 is the field
                    // name of the entry.
                    strModule = oDsMasterData.Tables[0].Rows[0]["MASTER_NAME"].ToString();
                    if (strActivityName.Length > 0)
                    {
                        // Unlike the add branch, the joined list goes in the old-value position of
                        // the audit call.
                        oCTools.AuditChange("Master", strModule, strActivityName, strActivityDescription, "");

                    }
                }
                else if (sProcessStatus.Contains(ProcessStatus.sUSERMSTRSuccess.ToString()) && oDsInput.Tables.Contains(UserTable.USER_MSTR.ToString()) && oDsInput.Tables[UserTable.USER_MSTR.ToString()].Rows.Count > 0 && oDsOldData.Tables.Contains(UserTable.USER_MSTR.ToString()))
                {
                    // User update: runs when a table named USER_MSTR exists in both DataSets and
                    // the new one has a row. Each column present in both tables is compared, and
                    // several columns are first rewritten to readable names.
                    for (int i = 0; i < oDsInput.Tables[UserTable.USER_MSTR.ToString()].Columns.Count; i++)
                    {
                        strColName = oDsInput.Tables[UserTable.USER_MSTR.ToString()].Columns[i].ColumnName;
                        strActivityType = string.Empty;
                        strActivityDescription = string.Empty;
                        // Columns missing from the old table, or null in the new row, are skipped,
                        // so clearing a user field is not logged.
                        if (oDsOldData.Tables[UserTable.USER_MSTR.ToString()].Columns.Contains(strColName) && oDsInput.Tables[UserTable.USER_MSTR.ToString()].Rows[0][strColName] != DBNull.Value)
                        {
                            // Here the date test reads the old table's column type. Date columns
                            // skip the switch and go straight to the comparison below.
                            if (oDsOldData.Tables[UserTable.USER_MSTR.ToString()].Columns[strColName].DataType == typeof(DateTime))
                            {
                                DateTime.TryParse(oDsInput.Tables[UserTable.USER_MSTR.ToString()].Rows[0][strColName].ToString(), out dtNewDate);
                                if (oDsOldData.Tables[UserTable.USER_MSTR.ToString()].Rows[0][strColName] != DBNull.Value)
                                {
                                    DateTime.TryParse(oDsOldData.Tables[UserTable.USER_MSTR.ToString()].Rows[0][strColName].ToString(), out dtOldDate);

                                    strActivityType = dtOldDate.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"));
                                }
                                else
                                    strActivityType = string.Empty;

                                strActivityDescription = dtNewDate.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"));
                            }
                            else
                            {
                                // Non-date columns go through the switch, which decides how the
                                // old and new text are produced for each column.
                                strActivityDescription = string.Empty;

                                oDsFieldValue = new DataSet();

                                strCurrentDate = oDsInput.Tables[UserTable.USER_MSTR.ToString()].Rows[0][strColName].ToString();

                                // Inside this switch, continue moves to the next column of the for
                                // loop and skips the audit entirely; break goes on to the
                                // comparison after the switch.
                                switch (strColName)
                                {
                                    // The file URL columns are never audited.
                                    case "IMAGE_FILE_URL":
                                        {
                                            continue;
                                        }

                                    case "SIGN_FILE_URL":
                                        {
                                            continue;
                                        }

                                    // ORIGIN_ID: when the id changed, both ids are resolved with
                                    // the same query, old first. Result table 0 therefore
                                    // describes the old origin and table 1 the new one.
                                    case "ORIGIN_ID":
                                        {
                                            strActivityDescription = oDsInput.Tables[UserTable.USER_MSTR.ToString()].Rows[0][strColName].ToString();
                                            strActivityType = oDsOldData.Tables[UserTable.USER_MSTR.ToString()].Rows[0][strColName].ToString();


                                            if (strActivityDescription != strActivityType)
                                            {
                                                sqlList = new List<SQL>();
                                                sParam = new List<string>();
                                                oDsFieldValue = new DataSet();
                                                sParam.Add(strActivityType);
                                                oCDBManager = new CDBManager(ref moBaton);
                                                sqlList.Add(new SQL() { Query = CSQLManager.GetSQL(Modules.Masters, 104), Parameter = sParam });
                                                sParam = new List<string>();
                                                sParam.Add(strActivityDescription);
                                                sqlList.Add(new SQL() { Query = CSQLManager.GetSQL(Modules.Masters, 104), Parameter = sParam });

                                                // Both queries run in one GetData call and come back
                                                // as separate tables in the order they were added.
                                                oDsFieldValue = oCDBManager.GetData(sqlList);
                                                // A missing result adds message 253 and returns
                                                // Failure at once; columns earlier in the loop may
                                                // already have been audited by then.
                                                if (oDsFieldValue == null || oDsFieldValue.Tables.Count == 0 || oDsFieldValue.Tables[0].Rows.Count == 0)
                                                {
                                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Masters, 253, null, 1), "",
                                                        -1, -1, "",
                                                        (int)MessageWeightage.High, null, MessageType.Error, null, ReturnCode.Failure, null);

                                                    return enReturnCode;
                                                }

                                                // The change of origin type is logged directly under
                                                // the field name ORIGIN.
                                                strActivityType = oDsFieldValue.Tables[0].Rows[0]["ORIGIN_TYPE"].ToString();
                                                strActivityDescription = oDsFieldValue.Tables[1].Rows[0]["ORIGIN_TYPE"].ToString();

                                                if (strActivityType != strActivityDescription)
                                                    oCTools.AuditChange("USER_MSTR", "ORIGIN", strActivityType, strActivityDescription, "");

                                                // The old and new origin names then reach the
                                                // general comparison after the switch, and are
                                                // logged under the label DISCIPLINE_CODE.
                                                strColName = "DISCIPLINE_CODE";
                                                strActivityType = oDsFieldValue.Tables[0].Rows[0]["ORIGIN_NAME"].ToString();
                                                strActivityDescription = oDsFieldValue.Tables[1].Rows[0]["ORIGIN_NAME"].ToString();
                                            }
                                        }
                                        break;
                                    // ORIGIN_CODE and DISCIPLINE_CODE read table 0 of each DataSet
                                    // by position, not the USER_MSTR table by name.
                                    case "ORIGIN_CODE":
                                        {


                                            strActivityDescription = oDsInput.Tables[0].Rows[0][strColName].ToString();
                                            strActivityType = oDsOldData.Tables[0].Rows[0][strColName].ToString();

                                            // Only a changed code is resolved. Each code is passed
                                            // by ref so the DOC_ORG_MSTR lookup can replace it
                                            // with its DESCR text; unchanged codes stay as raw
                                            // codes and compare equal.
                                            if (strActivityDescription != strActivityType)
                                            {
                                                oDsFieldValue = new DataSet();
                                                CSQLManager.MakeParm(ref oDsFieldValue, "CODE", DBManager.DataTypes.CHAR, strActivityDescription, DBManager.DBOperators.AND);
                                                oCDBManager.GetFieldValue<string>("DOC_ORG_MSTR", "DESCR", ref strActivityDescription, oDsFieldValue);

                                                oDsFieldValue = new DataSet();
                                                CSQLManager.MakeParm(ref oDsFieldValue, "CODE", DBManager.DataTypes.CHAR, strActivityType, DBManager.DBOperators.AND);
                                                oCDBManager.GetFieldValue<string>("DOC_ORG_MSTR", "DESCR", ref strActivityType, oDsFieldValue);
                                            }
                                        }
                                        break;
                                    case "DISCIPLINE_CODE":
                                        {
                                            strActivityDescription = oDsInput.Tables[0].Rows[0][strColName].ToString();
                                            strActivityType = oDsOldData.Tables[0].Rows[0][strColName].ToString();

                                            // A changed discipline code is looked up together with
                                            // its own row's ORIGIN_CODE. The new code uses the new
                                            // origin and the old code the old one, so each name
                                            // comes from the origin it belonged to.
                                            if (strActivityDescription != strActivityType)
                                            {
                                                oDsFieldValue = new DataSet();
                                                CSQLManager.MakeParm(ref oDsFieldValue, "ORIGIN_STR", DBManager.DataTypes.CHAR, oDsInput.Tables[0].Rows[0]["ORIGIN_CODE"].ToString(), DBManager.DBOperators.AND);
                                                CSQLManager.MakeParm(ref oDsFieldValue, "ORIGIN_CODE", DBManager.DataTypes.CHAR, strActivityDescription, DBManager.DBOperators.AND);
                                                oCDBManager.GetFieldValue<string>("ORIGIN", "ORIGIN_NAME", ref strActivityDescription, oDsFieldValue);

                                                oDsFieldValue = new DataSet();
                                                CSQLManager.MakeParm(ref oDsFieldValue, "ORIGIN_STR", DBManager.DataTypes.CHAR, oDsOldData.Tables[0].Rows[0]["ORIGIN_CODE"].ToString(), DBManager.DBOperators.AND);
                                                CSQLManager.MakeParm(ref oDsFieldValue, "ORIGIN_CODE", DBManager.DataTypes.CHAR, strActivityType, DBManager.DBOperators.AND);
                                                oCDBManager.GetFieldValue<string>("ORIGIN", "ORIGIN_NAME", ref strActivityType, oDsFieldValue);

                                            }
                                        }
                                        break;

                                    // File name columns: the new name is logged with the text New
                                    // appended, and the old name is logged as stored.
                                    case "SIGN_FILE_NAME":
                                        {
                                            strActivityDescription = oDsInput.Tables[UserTable.USER_MSTR.ToString()].Rows[0][strColName].ToString() + "New";

                                            strActivityType = oDsOldData.Tables[UserTable.USER_MSTR.ToString()].Rows[0][strColName].ToString();
                                            break;
                                        }
                                    case "IMAGE_FILE_NAME":
                                        {
                                            strActivityDescription = oDsInput.Tables[UserTable.USER_MSTR.ToString()].Rows[0][strColName].ToString() + "New";

                                            strActivityType = oDsOldData.Tables[UserTable.USER_MSTR.ToString()].Rows[0][strColName].ToString();
                                            break;
                                        }
                                    // IMAGE_FILE_ID is logged as file names. The new id is
                                    // resolved to its ORIGINAL_F_NAME in FILE_INDEX, while the old
                                    // side uses the old row's IMAGE_FILE_NAME. This lookup runs
                                    // whether or not the id changed.
                                    case "IMAGE_FILE_ID":
                                        {
                                            oDsFieldValue = new DataSet();
                                            CSQLManager.MakeParm(ref oDsFieldValue, "FILE_ID", DBManager.DataTypes.INT, oDsInput.Tables[UserTable.USER_MSTR.ToString()].Rows[0][strColName].ToString(), DBManager.DBOperators.AND);
                                            oCDBManager.GetFieldValue<string>("FILE_INDEX", CFileIndex.FileIndexCols.ORIGINAL_F_NAME.ToString(), ref strActivityDescription, oDsFieldValue);
                                            strActivityType = oDsOldData.Tables[UserTable.USER_MSTR.ToString()].Rows[0]["IMAGE_FILE_NAME"].ToString();
                                            break;
                                        }
                                    // IS_USER_DISABLED: a new value of 1 skips the audit for this
                                    // column; any other value is compared as text.
                                    case "IS_USER_DISABLED":
                                        {
                                            strActivityDescription = oDsInput.Tables[UserTable.USER_MSTR.ToString()].Rows[0][strColName].ToString();

                                            strActivityType = oDsOldData.Tables[UserTable.USER_MSTR.ToString()].Rows[0][strColName].ToString();

                                            if (strActivityDescription == "1")
                                                continue;
                                            else
                                                break;
                                        }
                                    // All other columns are compared by their ToString text.
                                    default:
                                        {
                                            strActivityDescription = oDsInput.Tables[UserTable.USER_MSTR.ToString()].Rows[0][strColName].ToString();

                                            strActivityType = oDsOldData.Tables[UserTable.USER_MSTR.ToString()].Rows[0][strColName].ToString();
                                        }
                                        break;
                                }
                            }

                            // Decimal columns are compared as numbers. For example, 10.50 and 10.5
                            // both parse to 10.5, so nothing is logged; text that fails to parse
                            // counts as 0. The switch may have renamed strColName, so the column
                            // is looked up again by its current name.
                            if (oDsOldData.Tables[UserTable.USER_MSTR.ToString()].Columns.Contains(strColName) && oDsOldData.Tables[UserTable.USER_MSTR.ToString()].Columns[strColName].DataType == typeof(decimal))
                            {
                                double.TryParse(strActivityType, out accOld);
                                double.TryParse(strActivityDescription, out accNew);
                                if (accOld != accNew)
                                {
                                    oCTools.AuditChange("USER_MSTR", strColName, strActivityType, strActivityDescription, "");
                                }
                            }
                            else if (strActivityType != strActivityDescription)
                            {
                                oCTools.AuditChange("USER_MSTR", strColName, strActivityType, strActivityDescription, "");
                            }
                        }
                    }
                }
                else if (sProcessStatus.Contains(ProcessStatus.sUpdateACTIVITY_MASTER.ToString()) && oDsInput.Tables[0].Rows.Count > 0
                    && oDsOldData.Tables[0].Rows.Count > 0)
                {
                    // Activity update: values are reset for each column and only a column whose
                    // text differs is audited. Only ACTIVITY_DESCRIPTION fills in values; other
                    // columns stay empty on both sides.
                    for (int i = 0; i < oDsInput.Tables[PSTable.ACTIVITY_MASTER.ToString()].Columns.Count; i++)
                    {
                        // The loop and the old-value lookup read the ACTIVITY_MASTER table by
                        // name, so both DataSets must contain a table with that name.
                        strColName = oDsInput.Tables[PSTable.ACTIVITY_MASTER.ToString()].Columns[i].ColumnName;
                        strActivityType = string.Empty;
                        strActivityDescription = string.Empty;

                        if (oDsOldData.Tables[PSTable.ACTIVITY_MASTER.ToString()].Columns.Contains(strColName) && oDsInput.Tables[PSTable.ACTIVITY_MASTER.ToString()].Rows[0][strColName] != DBNull.Value)
                        {

                            if (strColName == "ACTIVITY_DESCRIPTION")
                            {
                                strActivityDescription = oDsInput.Tables[PSTable.ACTIVITY_MASTER.ToString()].Rows[0][strColName].ToString();
                                strActivityType = oDsOldData.Tables[PSTable.ACTIVITY_MASTER.ToString()].Rows[0][strColName].ToString();
                            }
                        }
                        if (strActivityType != strActivityDescription)
                            oCTools.AuditChange(PSTable.ACTIVITY_MASTER.ToString(), strColName, strActivityType, strActivityDescription, "");
                    }

                    // Detail tables are optional: the DataTableCollection string indexer returns
                    // null when no table of that name exists, and the loop is then skipped.
                    if (oDsInput.Tables[PSTable.TSHT_ACTIVITY_DETAILS.ToString()] != null)
                    {
                        // Every row is audited once, whatever its operation. OPERATION_ID 0 fills
                        // the new-value side, 2 fills the old-value side, and any other value logs
                        // both sides empty.
                        for (int i = 0; i < oDsInput.Tables[PSTable.TSHT_ACTIVITY_DETAILS.ToString()].Rows.Count; i++)
                        {
                            strColName = "Sub Activity";
                            strActivityDescription = "";
                            strActivityType = "";


                            // Sub-activity rows log their SUB_ACTIVITY_DESCRIPTION text as it
                            // stands, with no lookup.
                            if (oDsInput.Tables[PSTable.TSHT_ACTIVITY_DETAILS.ToString()].Rows[i]["OPERATION_ID"].ToString().Equals("0"))
                            {
                                strActivityDescription = oDsInput.Tables[PSTable.TSHT_ACTIVITY_DETAILS.ToString()].Rows[i]["SUB_ACTIVITY_DESCRIPTION"].ToString();
                            }
                            else if (oDsInput.Tables[PSTable.TSHT_ACTIVITY_DETAILS.ToString()].Rows[i]["OPERATION_ID"].ToString().Equals("2"))
                            {
                                strActivityType = oDsInput.Tables[PSTable.TSHT_ACTIVITY_DETAILS.ToString()].Rows[i]["SUB_ACTIVITY_DESCRIPTION"].ToString();
                            }
                            oCTools.AuditChange(PSTable.TSHT_ACTIVITY_DETAILS.ToString(), strColName, strActivityType, strActivityDescription, "");
                        }

                    }
                    if (oDsInput.Tables[PSTable.TSHT_ACTIVITY_DISCIPLINE.ToString()] != null)
                    {
                        // Discipline rows follow the same pattern, logging the raw code from the
                        // DISCPLINE_CODE column without resolving it.
                        for (int i = 0; i < oDsInput.Tables[PSTable.TSHT_ACTIVITY_DISCIPLINE.ToString()].Rows.Count; i++)
                        {
                            strColName = "Discipline";
                            strActivityDescription = "";
                            strActivityType = "";


                            if (oDsInput.Tables[PSTable.TSHT_ACTIVITY_DISCIPLINE.ToString()].Rows[i]["OPERATION_ID"].ToString().Equals("0"))
                            {
                                strActivityDescription = oDsInput.Tables[PSTable.TSHT_ACTIVITY_DISCIPLINE.ToString()].Rows[i]["DISCPLINE_CODE"].ToString();
                            }
                            else if (oDsInput.Tables[PSTable.TSHT_ACTIVITY_DISCIPLINE.ToString()].Rows[i]["OPERATION_ID"].ToString().Equals("2"))
                            {
                                strActivityType = oDsInput.Tables[PSTable.TSHT_ACTIVITY_DISCIPLINE.ToString()].Rows[i]["DISCPLINE_CODE"].ToString();
                            }
                            oCTools.AuditChange(PSTable.TSHT_ACTIVITY_DISCIPLINE.ToString(), strColName, strActivityType, strActivityDescription, "");
                        }

                    }
                    if (oDsInput.Tables[PSTable.TSHT_ACTIVITY_ORDER_TYPE.ToString()] != null)
                    {
                        for (int i = 0; i < oDsInput.Tables[PSTable.TSHT_ACTIVITY_ORDER_TYPE.ToString()].Rows.Count; i++)
                        {
                            strColName = "Project Type";
                            strActivityDescription = "";
                            strActivityType = "";


                            // Order-type rows pass their id by ref to the ORDER_TYPE_MSTR lookup,
                            // so the log can show ORDER_TYPE_DESC instead of the id.
                            if (oDsInput.Tables[PSTable.TSHT_ACTIVITY_ORDER_TYPE.ToString()].Rows[i]["OPERATION_ID"].ToString().Equals("0"))
                            {
                                strActivityDescription = oDsInput.Tables[PSTable.TSHT_ACTIVITY_ORDER_TYPE.ToString()].Rows[i]["ORDER_TYPE_ID"].ToString();
                                oDsFieldValue = new DataSet();
                                CSQLManager.MakeParm(ref oDsFieldValue, "ORDER_TYPE_ID", DBManager.DataTypes.CHAR, strActivityDescription, DBManager.DBOperators.AND);
                                oCDBManager.GetFieldValue<string>("ORDER_TYPE_MSTR", "ORDER_TYPE_DESC", ref strActivityDescription, oDsFieldValue);
                            }
                            else if (oDsInput.Tables[PSTable.TSHT_ACTIVITY_ORDER_TYPE.ToString()].Rows[i]["OPERATION_ID"].ToString().Equals("2"))
                            {
                                strActivityType = oDsInput.Tables[PSTable.TSHT_ACTIVITY_ORDER_TYPE.ToString()].Rows[i]["ORDER_TYPE_ID"].ToString();
                                oDsFieldValue = new DataSet();
                                CSQLManager.MakeParm(ref oDsFieldValue, "ORDER_TYPE_ID", DBManager.DataTypes.CHAR, strActivityType, DBManager.DBOperators.AND);
                                oCDBManager.GetFieldValue<string>("ORDER_TYPE_MSTR", "ORDER_TYPE_DESC", ref strActivityType, oDsFieldValue);
                            }
                            oCTools.AuditChange(PSTable.TSHT_ACTIVITY_ORDER_TYPE.ToString(), strColName, strActivityType, strActivityDescription, "");
                        }

                    }
                    if (oDsInput.Tables[PSTable.TSHT_ACTIVITY_WORKFLOW.ToString()] != null)
                    {
                        for (int i = 0; i < oDsInput.Tables[PSTable.TSHT_ACTIVITY_WORKFLOW.ToString()].Rows.Count; i++)
                        {
                            strColName = "Workflow";
                            strActivityDescription = "";
                            strActivityType = "";


                            // Workflow rows log the team name and stage name joined as Team AND
                            // Stage StageName; for example, team Review at stage Final gives
                            // Review AND Stage Final.
                            if (oDsInput.Tables[PSTable.TSHT_ACTIVITY_WORKFLOW.ToString()].Rows[i]["OPERATION_ID"].ToString().Equals("0"))
                            {
                                strActivityDescription = oDsInput.Tables[PSTable.TSHT_ACTIVITY_WORKFLOW.ToString()].Rows[i]["WF_TEAM_ID"].ToString();
                                oDsFieldValue = new DataSet();
                                CSQLManager.MakeParm(ref oDsFieldValue, "WF_TEAM_ID", DBManager.DataTypes.CHAR, strActivityDescription, DBManager.DBOperators.AND);
                                oCDBManager.GetFieldValue<string>("WF_TEAM_MST", "WF_TEAM_NAME", ref strActivityDescription, oDsFieldValue);
                                // The stage lookup adds STAGE_ID to the same parameter set already
                                // used for the team, and strOld is reused to receive the stage
                                // name.
                                CSQLManager.MakeParm(ref oDsFieldValue, "STAGE_ID", DBManager.DataTypes.INT, oDsInput.Tables[PSTable.TSHT_ACTIVITY_WORKFLOW.ToString()].Rows[i]["STAGE_ID"].ToString(), DBManager.DBOperators.AND);
                                oCDBManager.GetFieldValue<string>("WF_TEAM_STAGE_DET", "STAGE_NAME", ref strOld, oDsFieldValue);
                                strActivityDescription = strActivityDescription + " AND Stage " + strOld;
                            }
                            else if (oDsInput.Tables[PSTable.TSHT_ACTIVITY_WORKFLOW.ToString()].Rows[i]["OPERATION_ID"].ToString().Equals("2"))
                            {
                                strActivityType = oDsInput.Tables[PSTable.TSHT_ACTIVITY_WORKFLOW.ToString()].Rows[i]["WF_TEAM_ID"].ToString();
                                oDsFieldValue = new DataSet();
                                CSQLManager.MakeParm(ref oDsFieldValue, "WF_TEAM_ID", DBManager.DataTypes.CHAR, strActivityType, DBManager.DBOperators.AND);
                                oCDBManager.GetFieldValue<string>("WF_TEAM_MST", "WF_TEAM_NAME", ref strActivityType, oDsFieldValue);
                                CSQLManager.MakeParm(ref oDsFieldValue, "STAGE_ID", DBManager.DataTypes.INT, oDsInput.Tables[PSTable.TSHT_ACTIVITY_WORKFLOW.ToString()].Rows[i]["STAGE_ID"].ToString(), DBManager.DBOperators.AND);
                                oCDBManager.GetFieldValue<string>("WF_TEAM_STAGE_DET", "STAGE_NAME", ref strOld, oDsFieldValue);
                                strActivityType = strActivityType + " AND Stage " + strOld;
                            }
                            // Each workflow row is logged under the label Workflow, whether one
                            // side or both sides are filled.
                            oCTools.AuditChange(PSTable.TSHT_ACTIVITY_WORKFLOW.ToString(), strColName, strActivityType, strActivityDescription, "");
                        }

                    }
                }
                else if (sProcessStatus.Contains(ProcessStatus.sUpdateUSER_GROUP_MSTR.ToString()) && oDsInput.Tables[0].Rows.Count > 0
                 && oDsOldData.Tables[0].Rows.Count > 0)
                {
                    // Group update: only the columns named in the switch fill in values. Other
                    // columns stay empty on both sides and are therefore not logged.
                    for (int i = 0; i < oDsInput.Tables[UserTable.USER_GROUP_MSTR.ToString()].Columns.Count; i++)
                    {
                        strColName = oDsInput.Tables[UserTable.USER_GROUP_MSTR.ToString()].Columns[i].ColumnName;
                        strActivityType = string.Empty;
                        strActivityDescription = string.Empty;
                        if (oDsOldData.Tables[UserTable.USER_GROUP_MSTR.ToString()].Columns.Contains(strColName) && oDsInput.Tables[UserTable.USER_GROUP_MSTR.ToString()].Rows[0][strColName] != DBNull.Value)
                        {
                            switch (strColName)
                            {
                                // GROUP_DESC and ENABLE_SELF_REGISTRATION are relabelled for the
                                // log; the flag columns keep their column names.
                                case "GROUP_DESC":
                                    strActivityDescription = oDsInput.Tables[UserTable.USER_GROUP_MSTR.ToString()].Rows[0][strColName].ToString();
                                    strActivityType = oDsOldData.Tables[UserTable.USER_GROUP_MSTR.ToString()].Rows[0][strColName].ToString();
                                    strColName = "Group Name";
                                    break;
                                case "IS_PM":
                                    strActivityDescription = oDsInput.Tables[UserTable.USER_GROUP_MSTR.ToString()].Rows[0][strColName].ToString();
                                    strActivityType = oDsOldData.Tables[UserTable.USER_GROUP_MSTR.ToString()].Rows[0][strColName].ToString();
                                    break;
                                case "IS_VEND":
                                    strActivityDescription = oDsInput.Tables[UserTable.USER_GROUP_MSTR.ToString()].Rows[0][strColName].ToString();
                                    strActivityType = oDsOldData.Tables[UserTable.USER_GROUP_MSTR.ToString()].Rows[0][strColName].ToString();
                                    break;
                                case "IS_CUST":
                                    strActivityDescription = oDsInput.Tables[UserTable.USER_GROUP_MSTR.ToString()].Rows[0][strColName].ToString();
                                    strActivityType = oDsOldData.Tables[UserTable.USER_GROUP_MSTR.ToString()].Rows[0][strColName].ToString();
                                    break;
                                case "IS_OU":
                                    strActivityDescription = oDsInput.Tables[UserTable.USER_GROUP_MSTR.ToString()].Rows[0][strColName].ToString();
                                    strActivityType = oDsOldData.Tables[UserTable.USER_GROUP_MSTR.ToString()].Rows[0][strColName].ToString();
                                    break;
                                case "ENABLE_SELF_REGISTRATION":
                                    strActivityDescription = oDsInput.Tables[UserTable.USER_GROUP_MSTR.ToString()].Rows[0][strColName].ToString();
                                    strActivityType = oDsOldData.Tables[UserTable.USER_GROUP_MSTR.ToString()].Rows[0][strColName].ToString();
                                    strColName = "User group for new self registering vendors";
                                    break;
                                // Calendar ids are resolved to CALENDAR_NAME only when they
                                // differ, and only for a side that is not empty. An empty side
                                // stays empty, so setting a first calendar logs a change from
                                // empty to its name.
                                case "CALENDAR_ID":
                                    strActivityDescription = oDsInput.Tables[UserTable.USER_GROUP_MSTR.ToString()].Rows[0][strColName].ToString();
                                    strActivityType = oDsOldData.Tables[UserTable.USER_GROUP_MSTR.ToString()].Rows[0][strColName].ToString();
                                    if (!strActivityDescription.Equals(strActivityType))
                                    {
                                        if (strActivityDescription.Length > 0)
                                        {
                                            oDsFieldValue = new DataSet();
                                            CSQLManager.MakeParm(ref oDsFieldValue, "CALENDAR_ID", DBManager.DataTypes.INT, strActivityDescription, DBManager.DBOperators.AND);
                                            oCDBManager.GetFieldValue<string>("CALENDAR_MASTER", "CALENDAR_NAME", ref strActivityDescription, oDsFieldValue);
                                        }
                                        if (strActivityType.Length > 0)
                                        {
                                            oDsFieldValue = new DataSet();
                                            CSQLManager.MakeParm(ref oDsFieldValue, "CALENDAR_ID", DBManager.DataTypes.INT, strActivityType, DBManager.DBOperators.AND);
                                            oCDBManager.GetFieldValue<string>("CALENDAR_MASTER", "CALENDAR_NAME", ref strActivityType, oDsFieldValue);
                                        }
                                    }
                                    // The calendar entry is always labelled CALENDAR, whichever
                                    // side was resolved.
                                    strColName = "CALENDAR";
                                    break;
                            }

                            // Compares the possibly resolved text with Equals; equal text logs
                            // nothing.
                            if (!strActivityType.Equals(strActivityDescription))
                                oCTools.AuditChange(UserTable.USER_GROUP_MSTR.ToString(), strColName, strActivityType, strActivityDescription, "");
                        }
                    }
                }
                else if (sProcessStatus.Contains(ProcessStatus.sUpdateBLOCK_MASTER.ToString()) && oDsInput.Tables[0].Rows.Count > 0
                    && oDsOldData.Tables[0].Rows.Count > 0)
                {
                    // Block update: values are reset for each column and only a column whose text
                    // differs is logged; columns outside the switch stay empty. Both the new and
                    // the old BLOCK_TYPE are logged as the enum name.
                    for (int i = 0; i < oDsInput.Tables["NGEN_BLOCK_MASTER"].Columns.Count; i++)
                    {
                        strColName = oDsInput.Tables["NGEN_BLOCK_MASTER"].Columns[i].ColumnName;
                        strActivityType = string.Empty;
                        strActivityDescription = string.Empty;

                        if (oDsOldData.Tables["NGEN_BLOCK_MASTER"].Columns.Contains(strColName) && oDsInput.Tables["NGEN_BLOCK_MASTER"].Rows[0][strColName] != DBNull.Value)
                        {
                            switch (strColName)
                            {
                                case "BLOCK_TYPE":
                                    {
                                        // Block types are logged as names of the
                                        // NumberGenerator.BlockType enum. Convert.ToInt32 throws
                                        // on non-numeric text, which the catch reports. A number
                                        // the enum does not define is logged as its digits,
                                        // because enum ToString falls back to the value.
                                        strActivityDescription = ((NumberGenerator.BlockType)Convert.ToInt32(oDsInput.Tables["NGEN_BLOCK_MASTER"].Rows[0][strColName].ToString())).ToString();
                                        // A null old type gives an empty old side, so any new type
                                        // is then logged as a change.
                                        strActivityType = oDsOldData.Tables["NGEN_BLOCK_MASTER"].Rows[0][strColName] != DBNull.Value ? ((NumberGenerator.BlockType)Convert.ToInt32(oDsOldData.Tables["NGEN_BLOCK_MASTER"].Rows[0][strColName].ToString())).ToString() : string.Empty;
                                        strColName = "Type";
                                    }
                                    break;
                                // These columns are compared as plain text under their own column
                                // names.
                                case "BLOCK_CODE":
                                case "BLOCK_DESC":
                                case "LENGTH":
                                case "DATA_TYPE":
                                case "DEFAULT_VALUE":
                                case "QUERY":
                                    {
                                        strActivityDescription = oDsInput.Tables["NGEN_BLOCK_MASTER"].Rows[0][strColName].ToString();
                                        strActivityType = oDsOldData.Tables["NGEN_BLOCK_MASTER"].Rows[0][strColName].ToString();
                                    }
                                    break;
                            }
                        }
                        if (strActivityType != strActivityDescription)
                            oCTools.AuditChange("NGEN_BLOCK_MASTER", strColName, strActivityType, strActivityDescription, "");
                    }
                }
                else if (sProcessStatus.Contains(ProcessStatus.sUpdateORIGIN.ToString()) && oDsInput.Tables[0].Rows.Count > 0
                    && oDsOldData.Tables[0].Rows.Count > 0)
                {
                    // Origin update: values are reset for each column and only a column whose text
                    // differs is logged. A column skipped by the null check stays empty.
                    for (int i = 0; i < oDsInput.Tables["ORIGIN"].Columns.Count; i++)
                    {
                        strColName = oDsInput.Tables["ORIGIN"].Columns[i].ColumnName;
                        strActivityType = string.Empty;
                        strActivityDescription = string.Empty;

                        // Only columns present in both tables with a non-null new value are
                        // compared.
                        if (oDsOldData.Tables["ORIGIN"].Columns.Contains(strColName) && oDsInput.Tables["ORIGIN"].Rows[0][strColName] != DBNull.Value)
                        {
                            strActivityDescription = oDsInput.Tables["ORIGIN"].Rows[0][strColName].ToString();
                            strActivityType = oDsOldData.Tables["ORIGIN"].Rows[0][strColName].ToString();
                        }
                        if (strActivityType != strActivityDescription)
                            oCTools.AuditChange("ORIGIN", strColName, strActivityType, strActivityDescription, "");
                    }
                }

                // Reached only when no branch returned early or threw.
                enReturnCode = ReturnCode.Success;
            }
            catch (Exception exc)
            {
                // The exception text becomes the parameter of the EXCEPTION message, and the
                // result stays Failure.
                lstMessages = new List<string>();

                lstMessages.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Masters, (int)Operations.EXCEPTION, lstMessages, 1), "",
                        -1, -1, "",
                        (int)MessageWeightage.High, null, MessageType.Error, null, ReturnCode.Failure, null);
            }
            finally
            {
                // Runs on every exit, including the early returns, so each Enter is matched by a
                // Leave.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Leave);
                oDiagnostics = null;
                lstMessages = null;
                sParam = null;
                oCTools = null;
                oCDBManager = null;
                oDsFieldValue = null;
                sqlList = null;
            }
            // Returns Success only when the try ran to its end, and Failure on every other path.
            return enReturnCode;
        }
        #endregion Master
    }
}
