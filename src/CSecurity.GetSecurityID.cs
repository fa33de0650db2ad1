/*
 * Records a security change as one operation log header plus detail rows, built as SQL text and
 * run together in one ExecuteSQL call. ManageLog strips bookkeeping fields from the user and group
 * statement sets and tags each remaining field with its SECURITY_ID through GetSecurityID. It then
 * builds the header, taking its inheritance mode from INPUT_MAIN. Next it walks the distinct
 * object keys from the caller's queries and, for each input user or group, compares each new value
 * with the old-data row, queuing a detail row per change. ToIntegerText normalizes numeric text
 * before it goes into parameters or filters. The header is queued before any detail, and every row
 * shares the one log id fetched at the start.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CSecurity
    {
        /// <summary>
        /// Returns Success only when the queued batch runs and ExecuteSQL does not report
        /// Unexpected; otherwise it returns Unexpected. Any exception, including one from
        /// GetSecurityID, is turned into a message on moBaton and leaves the result at Unexpected.
        /// Preconditions: oDsInput needs INPUT_MAIN with a row 0, and needs INPUT_USERS and
        /// INPUT_GROUPS when those branches run. sQueryObjectsTableNames needs a name for every
        /// table GetData returns. The two statement sets are changed in place: rows are removed and
        /// a SECURITY_ID column is added, and the caller sees these changes.
        /// </summary>
        private CEnumerator.ReturnCode ManageLog(CEnumerator.SecurityLevel eSecurityLevel, DataSet oDsInput, DataSet oDsSetStatement, DataSet oDsSetUserGroupStatement, DataSet oDsOldData, List<string> sQueryObjects, List<string> sQueryObjectsTableNames)
        {
            // Starting at Unexpected means an exception or a failed execute needs no extra step to
            // report failure.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Unexpected;
            CDiagnostics oDiagonstics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = null;
            CEnumerator.Objects eObjectType = CEnumerator.Objects.GENOS;
            DataSet ODsParms = null;
            DataSet oDsResults = null;
            DataRow[] oDrOldData = null;
            DataTable oDtUniquePrimaryKeys = null;
            List<string> sbQueries = null;
            List<string> sbQueries1 = null;
            string sSQL = string.Empty;
            int iLogId = -1;
            int iPrimaryKeyFieldValue = -1;
            // Stays -1 unless the chosen inheritance mode extends access. Only keys greater than 0
            // are processed later, so -1 can never match a key and no bare detail rows are
            // written.
            int iPrimaryKeyFieldValueToExtendAccessTo = -1;
            int iCurrentPrimaryKeyFieldValue = -1;
            string sOldValueFromDb = string.Empty;
            string sValue = string.Empty;
            string sFieldName = string.Empty;
            string ssPrimaryKeyFieldName = string.Empty;
            // Reset for each input user or group. It records whether at least one changed-field
            // detail row was queued for that resource.
            bool bOperationLogAlreadyInserted = false;

            try
            {
                oDiagonstics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEntry);
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                // One id is fetched per call and reused for the header and every detail row, which
                // is what ties them into a single logged save.
                iLogId = GetNextId(CEnumerator.Security.Identifiers.LogId);

                if (eSecurityLevel == CEnumerator.SecurityLevel.GENO)
                {
                    eObjectType = CEnumerator.Objects.GENOS;
                    ssPrimaryKeyFieldName = "GENO_KEY";
                    // If GENO_KEY is missing or not numeric, TryParse sets the value to 0. That 0
                    // is then logged as the object id.
                    Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out iPrimaryKeyFieldValue);
                }

                if ((oDsSetStatement != null)
                    && (oDsSetStatement.Tables.Count > 0)
                    && (oDsSetStatement.Tables[0].Rows.Count > 0))
                {
                    // Walks backwards, so a row that Delete removes at once does not shift the
                    // rows still to be visited.
                    for (int i = oDsSetStatement.Tables[0].Rows.Count - 1; i >= 0; i--)
                    {
                        DataRow drRow = oDsSetStatement.Tables[0].Rows[i];

                        // LAST_EDITED_ON, LAST_EDITED_BY and IS_MODIFIED are removed, so they
                        // never get a SECURITY_ID lookup or a detail row.
                        if ((drRow["FIELD_NAME"].ToString() == "LAST_EDITED_ON")
                            || (drRow["FIELD_NAME"].ToString() == "LAST_EDITED_BY")
                            || (drRow["FIELD_NAME"].ToString() == "IS_MODIFIED"))
                        {
                            drRow.Delete();
                        }
                    }

                    // Commits the deletions, so rows in the Deleted state vanish before the next
                    // loop reads them by index. Reading a field of a deleted row would throw.
                    oDsSetStatement.AcceptChanges();

                    if (oDsSetStatement.Tables[0].Columns.Contains("SECURITY_ID") == false)
                    {
                        // Added as text because GetSecurityID returns a string. ToIntegerText
                        // turns it back into integer text when the parameter is built.
                        oDsSetStatement.Tables[0].Columns.Add("SECURITY_ID", typeof(string));
                    }

                    for (int i = 0; i < oDsSetStatement.Tables[0].Rows.Count; i++)
                    {
                        // Makes one database lookup per remaining field. A field that is not
                        // registered throws, and the catch block then drops the whole batch
                        // unexecuted.
                        oDsSetStatement.Tables[0].Rows[i]["SECURITY_ID"] = GetSecurityID(oDsSetStatement.Tables[0].Rows[i]["FIELD_NAME"].ToString());
                    }

                }

                if ((oDsSetUserGroupStatement != null)
                    && (oDsSetUserGroupStatement.Tables.Count > 0)
                    && (oDsSetUserGroupStatement.Tables[0].Rows.Count > 0))
                {
                    // Same clean-up and tagging as the user statement set, applied to the group
                    // statement set.
                    for (int i = oDsSetUserGroupStatement.Tables[0].Rows.Count - 1; i >= 0; i--)
                    {
                        DataRow drRow = oDsSetUserGroupStatement.Tables[0].Rows[i];

                        if ((drRow["FIELD_NAME"].ToString() == "LAST_EDITED_ON")
                            || (drRow["FIELD_NAME"].ToString() == "LAST_EDITED_BY")
                            || (drRow["FIELD_NAME"].ToString() == "IS_MODIFIED"))
                        {
                            drRow.Delete();
                        }
                    }

                    oDsSetUserGroupStatement.AcceptChanges();

                    if (oDsSetUserGroupStatement.Tables[0].Columns.Contains("SECURITY_ID") == false)
                    {
                        oDsSetUserGroupStatement.Tables[0].Columns.Add("SECURITY_ID", typeof(string));
                    }

                    for (int i = 0; i < oDsSetUserGroupStatement.Tables[0].Rows.Count; i++)
                    {
                        oDsSetUserGroupStatement.Tables[0].Rows[i]["SECURITY_ID"] = GetSecurityID(oDsSetUserGroupStatement.Tables[0].Rows[i]["FIELD_NAME"].ToString());
                    }
                }

                //Add Operation Log - Only Once Per Save
                ODsParms = new DataSet();
                // Builds the header row. The parameter set starts fresh, so the header's columns
                // are the five here plus any inheritance parameters added below.
                CSQLManager.MakeParm(ref ODsParms, "LOG_ID", CEnumerator.DBManager.DataTypes.eInsetger, iLogId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref ODsParms, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.eInsetger, ((int) eObjectType).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref ODsParms, "USER_ID", CEnumerator.DBManager.DataTypes.eInsetger, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref ODsParms, "LOG_TIME", CEnumerator.DBManager.DataTypes.eSQLDateTimeWrench, oTools.GetDate(CEnumerator.TimeAccuracy.eSecond, false, CEnumerator.Utilities.CustomDateFormat.SQLReadyDateAndTime), CEnumerator.DBManager.DBOperators.Equal);
                // The IP_ADDRESS column is filled from the baton's workstation id.
                CSQLManager.MakeParm(ref ODsParms, "IP_ADDRESS", CEnumerator.DBManager.DataTypes.eString, moBaton.msWorkStationID.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                // The mode is chosen in priority order. If INHERIT_FROM_GENO_KEY is present, the
                // mode is ExtendedAllWithSameName when the same-name flag is set, otherwise
                // Individual. Failing that, EXTEND_TO_CHILD gives ExtendedWithChildren or its
                // same-name variant. Failing that, the same-name flag gives AllWithSameName, and
                // anything else gives None. A flag counts only when its text is exactly "1".
                if (eObjectType == CEnumerator.Objects.GENOS)
                {
                    if ((oDsInput.Tables["INPUT_MAIN"].Rows[0]["INHERIT_FROM_GENO_KEY"] != DBNull.Value) && (oDsInput.Tables["INPUT_MAIN"].Rows[0]["INHERIT_FROM_GENO_KEY"].ToString().Length > 0))
                    {
                        if ((oDsInput.Tables["INPUT_MAIN"].Rows[0]["APPLY_TO_ALL_WITH_SAME_NAME"] != DBNull.Value) && (oDsInput.Tables["INPUT_MAIN"].Rows[0]["APPLY_TO_ALL_WITH_SAME_NAME"].ToString().Equals("1")))
                        {
                            CSQLManager.MakeParm(ref ODsParms, "INHERITED_OBJECT_ID", CEnumerator.DBManager.DataTypes.eInsetger, iPrimaryKeyFieldValue.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // The enum member's GetHashCode supplies the numeric code stored in
                            // INHERITED_MODE. The same pattern is used for every mode and resource
                            // type below.
                            CSQLManager.MakeParm(ref ODsParms, "INHERITED_MODE", CEnumerator.DBManager.DataTypes.eInsetger, CEnumerator.Modes.Genealogy.ExtendedAllWithSameName.GetHashCode().ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            iPrimaryKeyFieldValueToExtendAccessTo = iPrimaryKeyFieldValue;
                        }
                        else
                        {
                            // Individual mode writes no INHERITED_OBJECT_ID and leaves the extend
                            // target at -1, so this save produces no bare detail rows.
                            CSQLManager.MakeParm(ref ODsParms, "INHERITED_MODE", CEnumerator.DBManager.DataTypes.eInsetger, CEnumerator.Modes.Genealogy.Individual.GetHashCode().ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }
                    }
                    else if ((oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXTEND_TO_CHILD"] != DBNull.Value) && (oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXTEND_TO_CHILD"].ToString().Equals("1")))
                    {
                        // Every extending mode makes the edited key the extend target. Later, that
                        // key gets a detail row per user or group even when no value changed.
                        iPrimaryKeyFieldValueToExtendAccessTo = iPrimaryKeyFieldValue;
                        CSQLManager.MakeParm(ref ODsParms, "INHERITED_OBJECT_ID", CEnumerator.DBManager.DataTypes.eInsetger, iPrimaryKeyFieldValue.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        if ((oDsInput.Tables["INPUT_MAIN"].Rows[0]["APPLY_TO_ALL_WITH_SAME_NAME"] != DBNull.Value) && (oDsInput.Tables["INPUT_MAIN"].Rows[0]["APPLY_TO_ALL_WITH_SAME_NAME"].ToString().Equals("1")))
                        {
                            CSQLManager.MakeParm(ref ODsParms, "INHERITED_MODE", CEnumerator.DBManager.DataTypes.eInsetger, CEnumerator.Modes.Genealogy.ExtendedWithChildrenAllWithSameName.GetHashCode().ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }
                        else
                        {
                            CSQLManager.MakeParm(ref ODsParms, "INHERITED_MODE", CEnumerator.DBManager.DataTypes.eInsetger, CEnumerator.Modes.Genealogy.ExtendedWithChildren.GetHashCode().ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }
                    }
                    else if ((oDsInput.Tables["INPUT_MAIN"].Rows[0]["APPLY_TO_ALL_WITH_SAME_NAME"] != DBNull.Value) && (oDsInput.Tables["INPUT_MAIN"].Rows[0]["APPLY_TO_ALL_WITH_SAME_NAME"].ToString().Equals("1")))
                    {
                        CSQLManager.MakeParm(ref ODsParms, "INHERITED_OBJECT_ID", CEnumerator.DBManager.DataTypes.eInsetger, iPrimaryKeyFieldValue.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref ODsParms, "INHERITED_MODE", CEnumerator.DBManager.DataTypes.eInsetger, CEnumerator.Modes.Genealogy.AllWithSameName.GetHashCode().ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        iPrimaryKeyFieldValueToExtendAccessTo = iPrimaryKeyFieldValue;
                    }
                    else
                    {
                        // None mode still records the edited key as INHERITED_OBJECT_ID but sets
                        // no extend target.
                        CSQLManager.MakeParm(ref ODsParms, "INHERITED_OBJECT_ID", CEnumerator.DBManager.DataTypes.eInsetger, iPrimaryKeyFieldValue.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref ODsParms, "INHERITED_MODE", CEnumerator.DBManager.DataTypes.eInsetger, CEnumerator.Modes.Genealogy.None.GetHashCode().ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    }
                }
                else
                {
                    if ((oDsInput.Tables["INPUT_MAIN"].Columns.Contains("APPLY_TO _ALL_IN_GENEALOGY")) && (oDsInput.Tables["INPUT_MAIN"].Rows[0]["APPLY_TO _ALL_IN_GENEALOGY"].ToString().EndsWith("1")))
                    {
                        CSQLManager.MakeParm(ref ODsParms, "INHERITED_OBJECT_ID", CEnumerator.DBManager.DataTypes.eInsetger, oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref ODsParms, "INHERITED_MODE", CEnumerator.DBManager.DataTypes.eInsetger, CEnumerator.Modes.Genealogy.ExtendedAllInGenealogy.GetHashCode().ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    }
                }

                sbQueries = new List<string>();

                if ((ODsParms != null)
                    && (ODsParms.Tables.Count > 0)
                    && (ODsParms.Tables[0].Rows.Count > 0))
                {
                    // The header statement for SEC_OPERATION_LOG is queued first, so it comes
                    // before every detail statement in the batch.
                    sbQueries.Add(CSQLManager.GetSQL("SEC_OPERATION_LOG", ODsParms));
                }

                //GetDataSetOfOldData
                oDsResults = oDBManager.GetData(sQueryObjects, false);
                // Tables are renamed by position, so sQueryObjectsTableNames must follow the same
                // order as sQueryObjects. A shorter list throws an out-of-range error, which ends
                // in the catch block.
                if ((oDsResults != null) && (oDsResults.Tables.Count > 0))
                {
                    for (int i = 0; i < oDsResults.Tables.Count; i++)
                    { 
                        oDsResults.Tables[i].TableName = sQueryObjectsTableNames[i]; 
                    }
                }
                // oDsResults only supplies the set of object keys to log against. The old values
                // compared below come from oDsOldData, which must hold a USER_SECURITY table.
                if ((oDsResults != null) 
                    && (oDsResults.Tables.Count > 0)
                    && (oDsResults.Tables.Contains("USER_SECURITY"))
                    && (oDsResults.Tables["USER_SECURITY"].Rows.Count > 0))
                {
                    //Get ProPrimarykeyFieldValues (EgGenoKey/ActivityId) From OldData
                    oDtUniquePrimaryKeys = oDsResults.Tables["USER_SECURITY"].DefaultView.ToTable(true, new string[] { ssPrimaryKeyFieldName });

                    // The keys come from a distinct projection of the key column, so each object
                    // is visited once even when many users have rows for it.
                    for (int iRows = 0; iRows < oDtUniquePrimaryKeys.Rows.Count; iRows++)
                    {
                        Int32.TryParse(oDtUniquePrimaryKeys.Rows[iRows][ssPrimaryKeyFieldName].ToString(), out iCurrentPrimaryKeyFieldValue);

                        //GetGenoKeyFieldValue
                        if ((iCurrentPrimaryKeyFieldValue > 0) && (oDsInput.Tables["INPUT_USERS"].Rows.Count > 0))
                        {
                            //Loop Through Inputs
                            for (int iInputUsersCounter = 0; iInputUsersCounter < oDsInput.Tables["INPUT_USERS"].Rows.Count; iInputUsersCounter++)
                            {

                                //Add Operation Log For Current ProKey Value (per each user) - Only Once 
                                bOperationLogAlreadyInserted = false;

                                // When there are field statements, each one is compared with the
                                // old row. Without them, only the extend target gets a bare row.
                                if ((oDsSetStatement != null) && (oDsSetStatement.Tables.Count > 0) && (oDsSetStatement.Tables[0].Rows.Count > 0))
                                {
                                    //SECURITY_ID, Field Name, NEW VALUE
                                    oDrOldData = oDsOldData.Tables["USER_SECURITY"].Select(ssPrimaryKeyFieldName + " =" + iCurrentPrimaryKeyFieldValue + " AND LOGIN_NAME = '" + oDsInput.Tables["INPUT_USERS"].Rows[iInputUsersCounter]["LOGIN_NAME"].ToString().Replace("'", "''") + "'");

                                    // For each field statement, a detail row is queued only when
                                    // the new text differs from the old text.
                                    for (int i = 0; i < oDsSetStatement.Tables[0].Rows.Count; i++)
                                    {
                                        // "2" is the assumed old value when no old row matches
                                        // this key and login. For example, a new VALUE of "1" with
                                        // no old row logs a change from 2 to 1, while a new VALUE
                                        // of "2" logs nothing.
                                        sOldValueFromDb = "2";
                                        sFieldName = oDsSetStatement.Tables[0].Rows[i]["FIELD_NAME"].ToString();
                                        sValue = oDsSetStatement.Tables[0].Rows[i]["VALUE"].ToString();

                                        //OLD VALUE
                                        if ((oDrOldData != null) && (oDrOldData.Length > 0))
                                        {
                                            // Only the first matching old row is used. The column
                                            // named by FIELD_NAME must exist in the old-data
                                            // table, or the indexer throws.
                                            sOldValueFromDb = oDrOldData[0][sFieldName].ToString();
                                        }

                                        // The comparison is ordinal on text, so "01" and "1" count
                                        // as different values.
                                        if (sValue.Equals(sOldValueFromDb) == false)
                                        {

                                            ODsParms = new DataSet();

                                            CSQLManager.MakeParm(ref ODsParms, "LOG_ID", CEnumerator.DBManager.DataTypes.eInsetger, iLogId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                            // SECURITY_ID, OLD_VALUE and VALUE pass through
                                            // ToIntegerText. Text that is not an integer throws,
                                            // which sends the whole save to the catch block.
                                            CSQLManager.MakeParm(ref ODsParms, "SECURITY_ID", CEnumerator.DBManager.DataTypes.eInsetger, ToIntegerText(oDsSetStatement.Tables[0].Rows[i]["SECURITY_ID"].ToString()), CEnumerator.DBManager.DBOperators.Equal);
                                            CSQLManager.MakeParm(ref ODsParms, "OBJECT_ID", CEnumerator.DBManager.DataTypes.eInsetger, iCurrentPrimaryKeyFieldValue.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                            // RESOURCE_ID is SQL text that calls dbo.fnGetuserID,
                                            // so the database resolves the login to an id when the
                                            // batch runs. Single quotes are doubled to keep the
                                            // literal intact, so a login such as ab'c becomes
                                            // 'ab''c'.
                                            CSQLManager.MakeParm(ref ODsParms, "RESOURCE_ID", CEnumerator.DBManager.DataTypes.eInsetger, "dbo.fnGetuserID('" + oDsInput.Tables["INPUT_USERS"].Rows[iInputUsersCounter]["LOGIN_NAME"].ToString().Replace("'", "''") + "')", CEnumerator.DBManager.DBOperators.Equal);
                                            CSQLManager.MakeParm(ref ODsParms, "RESOURCE_TYPE", CEnumerator.DBManager.DataTypes.eInsetger, CEnumerator.Resources.USERS.GetHashCode().ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                            CSQLManager.MakeParm(ref ODsParms, "OLD_VALUE", CEnumerator.DBManager.DataTypes.eInsetger, ToIntegerText(sOldValueFromDb), CEnumerator.DBManager.DBOperators.Equal);
                                            CSQLManager.MakeParm(ref ODsParms, "VALUE", CEnumerator.DBManager.DataTypes.eInsetger, ToIntegerText(sValue), CEnumerator.DBManager.DBOperators.Equal);

                                            if ((ODsParms != null) && (ODsParms.Tables.Count > 0) && (ODsParms.Tables[0].Rows.Count > 0))
                                            {
                                                sbQueries.Add(CSQLManager.GetSQL("SEC_OPERATION_LOG_DETAILS", ODsParms));
                                            }

                                            // Setting the flag suppresses the bare row below for
                                            // this user, because a detail for the target already
                                            // exists.
                                            bOperationLogAlreadyInserted = true;
                                        }

                                    }

                                    //Still have to create records for all statements even if all of them are the same as old records
                                    if ((iCurrentPrimaryKeyFieldValue == iPrimaryKeyFieldValueToExtendAccessTo) && (bOperationLogAlreadyInserted == false))
                                    {
                                        // The extend target must appear in the log for every user
                                        // even when nothing changed. This row has no SECURITY_ID
                                        // or values, only the object and the resource.
                                        ODsParms = new DataSet();

                                        CSQLManager.MakeParm(ref ODsParms, "LOG_ID", CEnumerator.DBManager.DataTypes.eInsetger, iLogId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                        CSQLManager.MakeParm(ref ODsParms, "OBJECT_ID", CEnumerator.DBManager.DataTypes.eInsetger, iCurrentPrimaryKeyFieldValue.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                        CSQLManager.MakeParm(ref ODsParms, "RESOURCE_ID", CEnumerator.DBManager.DataTypes.eInsetger, "dbo.fnGetuserID('" + oDsInput.Tables["INPUT_USERS"].Rows[iInputUsersCounter]["LOGIN_NAME"].ToString().Replace("'", "''") + "')", CEnumerator.DBManager.DBOperators.Equal);
                                        CSQLManager.MakeParm(ref ODsParms, "RESOURCE_TYPE", CEnumerator.DBManager.DataTypes.eInsetger, CEnumerator.Resources.USERS.GetHashCode().ToString(), CEnumerator.DBManager.DBOperators.Equal);

                                        if ((ODsParms != null) && (ODsParms.Tables.Count > 0) && (ODsParms.Tables[0].Rows.Count > 0))
                                        {
                                            sbQueries.Add(CSQLManager.GetSQL("SEC_OPERATION_LOG_DETAILS", ODsParms));
                                        }
                                    }

                                }
                                else if (iCurrentPrimaryKeyFieldValue == iPrimaryKeyFieldValueToExtendAccessTo)
                                {
                                    // There are no field statements at all, so the extend target
                                    // still gets one bare row per input user, and other keys get
                                    // nothing.
                                    ODsParms = new DataSet();

                                    CSQLManager.MakeParm(ref ODsParms, "LOG_ID", CEnumerator.DBManager.DataTypes.eInsetger, iLogId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    CSQLManager.MakeParm(ref ODsParms, "OBJECT_ID", CEnumerator.DBManager.DataTypes.eInsetger, iCurrentPrimaryKeyFieldValue.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    CSQLManager.MakeParm(ref ODsParms, "RESOURCE_ID", CEnumerator.DBManager.DataTypes.eInsetger, "dbo.fnGetuserID('" + oDsInput.Tables["INPUT_USERS"].Rows[iInputUsersCounter]["LOGIN_NAME"].ToString().Replace("'", "''") + "')", CEnumerator.DBManager.DBOperators.Equal);
                                    CSQLManager.MakeParm(ref ODsParms, "RESOURCE_TYPE", CEnumerator.DBManager.DataTypes.eInsetger, CEnumerator.Resources.USERS.GetHashCode().ToString(), CEnumerator.DBManager.DBOperators.Equal);

                                    if ((ODsParms != null) && (ODsParms.Tables.Count > 0) && (ODsParms.Tables[0].Rows.Count > 0))
                                    {
                                        sbQueries.Add(CSQLManager.GetSQL("SEC_OPERATION_LOG_DETAILS", ODsParms));
                                    }
                                }

                            }
                        }
                    }//end for each
                }

                //user group

                if ((oDsResults != null) 
                    && (oDsResults.Tables.Count > 0)
                    && (oDsResults.Tables.Contains("GROUP_SECURITY"))
                    && (oDsResults.Tables["GROUP_SECURITY"].Rows.Count > 0))
                {
                    //Get ProPrimarykeyFieldValues (EgGenoKey/ActivityId) From OldData
                    oDtUniquePrimaryKeys = oDsResults.Tables["GROUP_SECURITY"].DefaultView.ToTable(true, new string[] { ssPrimaryKeyFieldName });

                    for (int iRows = 0; iRows < oDtUniquePrimaryKeys.Rows.Count; iRows++)
                    {
                        // Mirrors the user branch for groups. It reads GROUP_SECURITY and
                        // INPUT_GROUPS, and oDsOldData must then hold a GROUP_SECURITY table.
                        Int32.TryParse(oDtUniquePrimaryKeys.Rows[iRows][ssPrimaryKeyFieldName].ToString(), out iCurrentPrimaryKeyFieldValue);

                        //GetGenoKeyFieldValue
                        if ((iCurrentPrimaryKeyFieldValue > 0) && (oDsInput.Tables["INPUT_GROUPS"].Rows.Count > 0))
                        {
                            //Loop Through Inputs
                            for (int iInputUsersCounter = 0; iInputUsersCounter < oDsInput.Tables["INPUT_GROUPS"].Rows.Count; iInputUsersCounter++)
                            {

                                //Add Operation Log For Current ProKey Value (per each group) - Only Once 
                                bOperationLogAlreadyInserted = false;

                                if ((oDsSetUserGroupStatement != null) && (oDsSetUserGroupStatement.Tables.Count > 0) && (oDsSetUserGroupStatement.Tables[0].Rows.Count > 0))
                                {
                                    //SECURITY_ID, Field Name, NEW VALUE
                                    oDrOldData = oDsOldData.Tables["GROUP_SECURITY"].Select(ssPrimaryKeyFieldName + "=" + iCurrentPrimaryKeyFieldValue + " AND USER_GROUP_ID = " + ToIntegerText(oDsInput.Tables["INPUT_GROUPS"].Rows[iInputUsersCounter]["GROUP_ID"].ToString()) + "");

                                    // The old row is matched on USER_GROUP_ID. GROUP_ID is
                                    // normalized by ToIntegerText, so the filter contains only
                                    // integer text.
                                    for (int i = 0; i < oDsSetUserGroupStatement.Tables[0].Rows.Count; i++)
                                    {
                                        // As in the user branch, a missing old row makes "2" the
                                        // assumed old value for the comparison.
                                        sOldValueFromDb = "2";
                                        sFieldName = oDsSetUserGroupStatement.Tables[0].Rows[i]["FIELD_NAME"].ToString();
                                        sValue = oDsSetUserGroupStatement.Tables[0].Rows[i]["VALUE"].ToString();

                                        //OLD VALUE
                                        if ((oDrOldData != null) && (oDrOldData.Length > 0))
                                        {
                                            sOldValueFromDb = oDrOldData[0][sFieldName].ToString();
                                        }

                                        if (sValue.Equals(sOldValueFromDb) == false)
                                        {

                                            ODsParms = new DataSet();

                                            CSQLManager.MakeParm(ref ODsParms, "LOG_ID", CEnumerator.DBManager.DataTypes.eInsetger, iLogId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                            CSQLManager.MakeParm(ref ODsParms, "SECURITY_ID", CEnumerator.DBManager.DataTypes.eInsetger, ToIntegerText(oDsSetUserGroupStatement.Tables[0].Rows[i]["SECURITY_ID"].ToString()), CEnumerator.DBManager.DBOperators.Equal);
                                            CSQLManager.MakeParm(ref ODsParms, "OBJECT_ID", CEnumerator.DBManager.DataTypes.eInsetger, iCurrentPrimaryKeyFieldValue.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                            // Unlike users, the group id itself is the
                                            // RESOURCE_ID, with no database lookup.
                                            CSQLManager.MakeParm(ref ODsParms, "RESOURCE_ID", CEnumerator.DBManager.DataTypes.eInsetger, ToIntegerText(oDsInput.Tables["INPUT_GROUPS"].Rows[iInputUsersCounter]["GROUP_ID"].ToString()), CEnumerator.DBManager.DBOperators.Equal);
                                            // USER_GROUPS marks these detail rows as group
                                            // resources rather than user resources.
                                            CSQLManager.MakeParm(ref ODsParms, "RESOURCE_TYPE", CEnumerator.DBManager.DataTypes.eInsetger, CEnumerator.Resources.USER_GROUPS.GetHashCode().ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                            CSQLManager.MakeParm(ref ODsParms, "OLD_VALUE", CEnumerator.DBManager.DataTypes.eInsetger, ToIntegerText(sOldValueFromDb), CEnumerator.DBManager.DBOperators.Equal);
                                            CSQLManager.MakeParm(ref ODsParms, "VALUE", CEnumerator.DBManager.DataTypes.eInsetger, ToIntegerText(sValue), CEnumerator.DBManager.DBOperators.Equal);

                                            if ((ODsParms != null) && (ODsParms.Tables.Count > 0) && (ODsParms.Tables[0].Rows.Count > 0))
                                            {
                                                sbQueries.Add(CSQLManager.GetSQL("SEC_OPERATION_LOG_DETAILS", ODsParms));
                                            }

                                            bOperationLogAlreadyInserted = true;
                                        }

                                    }

                                    //Still have to create records for all statements even if all of them are the same as old records
                                    if ((iCurrentPrimaryKeyFieldValue == iPrimaryKeyFieldValueToExtendAccessTo) && (bOperationLogAlreadyInserted == false))
                                    {
                                        // This is the group version of the bare extend-target row,
                                        // queued when no field of this group changed.
                                        ODsParms = new DataSet();

                                        CSQLManager.MakeParm(ref ODsParms, "LOG_ID", CEnumerator.DBManager.DataTypes.eInsetger, iLogId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                        CSQLManager.MakeParm(ref ODsParms, "OBJECT_ID", CEnumerator.DBManager.DataTypes.eInsetger, iCurrentPrimaryKeyFieldValue.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                        CSQLManager.MakeParm(ref ODsParms, "RESOURCE_ID", CEnumerator.DBManager.DataTypes.eInsetger, ToIntegerText(oDsInput.Tables["INPUT_GROUPS"].Rows[iInputUsersCounter]["GROUP_ID"].ToString()), CEnumerator.DBManager.DBOperators.Equal);
                                        CSQLManager.MakeParm(ref ODsParms, "RESOURCE_TYPE", CEnumerator.DBManager.DataTypes.eInsetger, CEnumerator.Resources.USER_GROUPS.GetHashCode().ToString(), CEnumerator.DBManager.DBOperators.Equal);

                                        if ((ODsParms != null) && (ODsParms.Tables.Count > 0) && (ODsParms.Tables[0].Rows.Count > 0))
                                        {
                                            sbQueries.Add(CSQLManager.GetSQL("SEC_OPERATION_LOG_DETAILS", ODsParms));
                                        }
                                    }

                                }
                                else if (iCurrentPrimaryKeyFieldValue == iPrimaryKeyFieldValueToExtendAccessTo)
                                {
                                    // There are no group field statements, so only the extend
                                    // target gets a bare row per input group.
                                    ODsParms = new DataSet();

                                    CSQLManager.MakeParm(ref ODsParms, "LOG_ID", CEnumerator.DBManager.DataTypes.eInsetger, iLogId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    CSQLManager.MakeParm(ref ODsParms, "OBJECT_ID", CEnumerator.DBManager.DataTypes.eInsetger, iCurrentPrimaryKeyFieldValue.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    CSQLManager.MakeParm(ref ODsParms, "RESOURCE_ID", CEnumerator.DBManager.DataTypes.eInsetger, ToIntegerText(oDsInput.Tables["INPUT_GROUPS"].Rows[iInputUsersCounter]["GROUP_ID"].ToString()), CEnumerator.DBManager.DBOperators.Equal);
                                    CSQLManager.MakeParm(ref ODsParms, "RESOURCE_TYPE", CEnumerator.DBManager.DataTypes.eInsetger, CEnumerator.Resources.USER_GROUPS.GetHashCode().ToString(), CEnumerator.DBManager.DBOperators.Equal);

                                    if ((ODsParms != null) && (ODsParms.Tables.Count > 0) && (ODsParms.Tables[0].Rows.Count > 0))
                                    {
                                        sbQueries.Add(CSQLManager.GetSQL("SEC_OPERATION_LOG_DETAILS", ODsParms));
                                    }
                                }

                            }
                        }
                    }//end for each

                }

                // All queued statements go to ExecuteSQL in one call. Any result other than
                // Unexpected is treated as Success.
                if ((sbQueries != null) && (sbQueries.Count > 0) && (oDBManager.ExecuteSQL(sbQueries) != CEnumerator.ReturnCode.Unexpected))
                {
                    eReturnCode = CEnumerator.ReturnCode.Success;
                }

            }
            catch (Exception oException)
            {
                // The exception text is added to the shared baton messages, where the caller can
                // read it. The result stays Unexpected, and if the exception came before the
                // execute step, nothing was written.
                sbQueries1 = new List<string>();
                sbQueries1.Add(oException.Message);
                moBaton.Messages.AddRange(sbQueries1);
            }
            finally
            {
                // The exit diagnosis runs on both success and failure, matching the entry call.
                oDiagonstics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
                oDiagonstics = null;
                oDBManager = null;
                oTools = null;
                sbQueries1 = null;
            }

            return eReturnCode;

        }

        /// <summary>
        /// Looks up the numeric SECURITY_ID registered for a field name in
        /// SECURITY_ATTRIBUTES_MASTER and returns it as text, so 12 becomes "12". There is no catch
        /// block, so a failed lookup reaches the caller as a NucleusException; in ManageLog, that
        /// aborts the whole save.
        /// </summary>
        public string GetSecurityID(string sFieldlName)
        {
            CDiagnostics oDiagonstics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CMessages Messages = new CMessages();
            DataSet ODsParms;
            int iSecurityId = -1;
            string sSQL = string.Empty;

            try
            {
                oDiagonstics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEntry);

                ODsParms = new DataSet();
                CSQLManager.MakeParm(ref ODsParms, "FIELD_NAME", CEnumerator.DBManager.DataTypes.eString, sFieldlName, CEnumerator.DBManager.DBOperators.Equal);

                // GetFieldValue writes the id into iSecurityId by reference. Any return code other
                // than Success is treated as the field being missing.
                if (oDBManager.GetFieldValue<int>("SECURITY_ATTRIBUTES_MASTER", "SECURITY_ID", ref iSecurityId, ODsParms) != CEnumerator.ReturnCode.Success)
                {
                    Messages.Add("Unexpected error" + ":" + sFieldlName + " missing in SECURITY_ATTRIBUTES_MASTER");
                    // The thrown message comes from the BL_SECURITY module's message catalog.
                    throw (new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BL_SECURITY, 217, null, 1)));
                }
            }
            finally
            {
                // Runs even when the lookup throws, so the exit diagnosis is always recorded.
                oDiagonstics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
                oDiagonstics = null;
                oDBManager = null;
            }

            return iSecurityId.ToString();
        }

        /// <summary>
        /// Normalizes integer text so stored values and filter text share one format. Null and
        /// empty strings are returned unchanged.
        /// </summary>
        private static string ToIntegerText(string sValue)
        {
            if (string.IsNullOrEmpty(sValue))
            {
                return sValue;
            }

            // Parses with invariant culture, where NumberStyles.Integer allows surrounding spaces
            // and a leading sign. For example, " +0042 " becomes "42" and "-7" stays "-7". Text
            // such as "4.5" or "abc" throws FormatException, and a value beyond the Int64 range
            // throws OverflowException.
            return Int64.Parse(sValue, NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

    }

}
