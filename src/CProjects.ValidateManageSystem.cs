/*
 * Checks a request to change the systems of one order and returns Success only when every check
 * passes; otherwise it returns Failure, with the reasons in moBaton.Messages. After checking the
 * input shape and that the order exists, it visits up to eight optional sections in a fixed order:
 * systems to add, update and remove, then resources and vendors to add or remove. Most failures
 * clear blnValid and let later checks run, so all problems are reported together. Each section
 * sends several SQL texts in one GetData call and reads the result tables back by position, so the
 * order in which queries are queued must match the order in which their COUNT values are read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Expects oDsInput to hold at least eight tables, among them INPUT_MAIN with ORDER_ID in
        /// its first row; every other named section is optional and is skipped when absent or
        /// empty. moBaton is passed by ref to each helper created here, and all messages this
        /// method writes go to moBaton.Messages.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageSystem(DataSet oDsInput)
        {
            // Created before the try block so that the finally block can close the diagnosis with
            // the Completion trigger on every exit path, including early returns and exceptions.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDB = null;
            CCustomProperties oCP = null;
            // Starts as Failure and changes to Success only at the very end, so every early return
            // and the catch block report Failure.
            CEnumerator.ReturnCode enumReturn = CEnumerator.ReturnCode.Failure;
            DataSet oDsInputSQL = null;
            DataSet oDsResults = null;
            DataSet oDsCP = null;
            DataRow[] oCPList = null;
            DataRow oDRow = null;
            List<string> oParmValues = null;
            List<string> oCharValues = null;
            List<string> oCompSQL = null;
            // These value lists are built from a section's rows and passed into SQL templates as
            // comma- or OR-joined text; each section reuses the same variables and overwrites
            // them.
            string sBulkSystemCode = string.Empty;
            string sBulkUOM = string.Empty;
            string sBulkResourceCode = string.Empty;
            string sBulkVendorCode = string.Empty;
            string sBulkORDSYSID = string.Empty;
            string sBulkPartID = string.Empty;
            string sSQL = string.Empty;
            int iOrderID = -1;
            int iSQLIndex = 0;
            // iSysCount does two jobs: first it counts the optional queries queued, then it
            // receives the COUNT read from a result table. iDistinctSysCount holds the matching
            // count of distinct input values to compare against.
            int iSysCount = -1;
            int iDistinctSysCount = -1;
            int iPartGroupId = -1;
            int iWFTeamID = -1;
            int iParentOrderSysId = -1;
            int iRowCount = -1;
            // Holds one row per distinct ORD_SYS_ID of a resource or vendor section, and its row
            // count is compared with a query's COUNT.
            DataTable oDtDistinctSysCount = new DataTable();
            bool blnValid = true;
            // Collects one WHERE-style predicate per added or updated system for the duplicate
            // check; the catch block also reuses it to carry the exception text into the message.
            List<string> lstExcludObj = new List<string>();
            // These flags report an unknown work team only once per section: after the first miss,
            // later rows in the same section skip the team lookup.
            bool blnFoundWFTeamErr = false;
            bool blnFoundWFTeamErr_Upd = false;
            // When true, every custom-property check in the add and update sections is skipped.
            bool blnSkipCP = false;

            try
            {
                // Opens the diagnosis with the Validation trigger; the finally block closes it.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Validation);

                // The input must carry at least eight tables and an integer ORDER_ID in the first
                // INPUT_MAIN row. The exception thrown here is caught by this method's own catch
                // block, which adds message 1 with the exception text, so the caller gets Failure
                // rather than an exception.
                if (oDsInput == null || oDsInput.Tables.Count < 8
                    || oDsInput.Tables.Contains("INPUT_MAIN") == false
                    || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1
                    || (int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString()
                                , out iOrderID) == false)
                    )
                {
                    // 2-Incomplete Input
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.MANAGEPROJ
                                , 2, null, 1));
                }

                // Runs ValidateDataManageSystem before any database lookup; on Failure this method
                // returns at once with Failure and adds no message of its own.
                if (ValidateDataManageSystem(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    return enumReturn;
                }

                // The database manager is created only after the input has passed both shape
                // checks, and it serves every lookup and batch query below.
                oDB = new CDBManager(ref moBaton);
                oDsInputSQL = new DataSet();

                // The order must exist in ORDER_MASTER. Every later lookup that filters on the
                // order uses this same iOrderID, so a missing order adds message 247 and ends the
                // method before any section is checked.
                CSQLManager.MakeParm(ref oDsInputSQL, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER
                            , iOrderID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                if (oDB.GetRowCount("ORDER_MASTER", "ORDER_ID", oDsInputSQL) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MANAGEPROJ
                        , 247, null, 1), "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.Failure);
                    return enumReturn;

                }

                // Custom-property checks are skipped only when INPUT_MAIN has a
                // SKIP_CUSTOM_PROPERTY column whose first-row value is exactly "1"; a missing
                // column, an empty value or any other value leaves them on.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_CUSTOM_PROPERTY")
                    && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_CUSTOM_PROPERTY"].ToString().Length > 0
                    && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_CUSTOM_PROPERTY"].ToString().Equals("1"))
                {

                    blnSkipCP = true;
                }
                else
                {
                    blnSkipCP = false;
                }

                /// validate for ADD_SYSTEM PURPOSE

                if (oDsInput.Tables.Contains("ADD_SYSTEM") && oDsInput.Tables["ADD_SYSTEM"].Rows.Count > 0)
                {
                    // Each SYSTEM_CODE is wrapped as N plus the marker, the code and the marker
                    // again, and the pieces are joined with commas. Codes A, A and B give three
                    // entries, so duplicates stay in the list.
                    sBulkSystemCode = string.Join(",", oDsInput.Tables["ADD_SYSTEM"].AsEnumerable().Select(row => "N*_ZENDAVO_SINGLE_QUOTES_*" + row.Field<string>("SYSTEM_CODE") + "*_ZENDAVO_SINGLE_QUOTES_*").ToArray());
                    // The UOM list is built the same way, and then any entry with nothing between
                    // its markers is dropped; that is what a null or empty UOM produces. If every
                    // UOM is blank, sBulkUOM ends empty and the UOM query is not queued.
                    sBulkUOM = string.Join(",", oDsInput.Tables["ADD_SYSTEM"].AsEnumerable().Select(row => "N*_ZENDAVO_SINGLE_QUOTES_*" + row.Field<string>("UOM") + "*_ZENDAVO_SINGLE_QUOTES_*").ToArray());
                    sBulkUOM = string.Join(",", sBulkUOM.Split(',').Where(removeValue => removeValue != "N*_ZENDAVO_SINGLE_QUOTES_**_ZENDAVO_SINGLE_QUOTES_*").ToArray());
                    // Part IDs are read as int?, and string.Join writes a null as an empty piece.
                    // PART_ID values 5, null and 7 give "5,,7", which the next line turns into
                    // "5,7"; with no part IDs at all the string is empty and the part query is
                    // skipped.
                    sBulkPartID = string.Join(",", oDsInput.Tables["ADD_SYSTEM"].AsEnumerable().Select(row => row.Field<int?>("PART_ID")).ToArray());
                    sBulkPartID = string.Join(",", sBulkPartID.Split(',').Where(removeValue => removeValue != "").ToArray());
                    lstExcludObj = new List<string>();

                    blnFoundWFTeamErr = false;

                    // For each added system this loop builds a duplicate-check predicate, then
                    // validates custom properties, the work team and the parent order system;
                    // problems clear blnValid but the loop carries on.
                    for (var idx = 0; idx < oDsInput.Tables["ADD_SYSTEM"].Rows.Count; idx++)
                    {
                        // A blank PART_ID yields a predicate that matches PART_ID IS NULL, and
                        // otherwise one that matches PART_ID = value. Code A with part 5 gives "
                        // SYSTEM_CODE=" plus A in markers plus " AND  PART_ID = 5". All the
                        // entries are later OR-joined into one condition for query 34.
                        if (oDsInput.Tables["ADD_SYSTEM"].Rows[idx]["PART_ID"].ToString().Trim() == string.Empty)
                        {
                            lstExcludObj.Add(" SYSTEM_CODE=" + "*_ZENDAVO_SINGLE_QUOTES_*" + oDsInput.Tables["ADD_SYSTEM"].Rows[idx]["SYSTEM_CODE"].ToString().Trim()
                                        + "*_ZENDAVO_SINGLE_QUOTES_*" + " AND PART_ID IS NULL ");

                        }
                        else
                        {
                            lstExcludObj.Add(" SYSTEM_CODE=" + "*_ZENDAVO_SINGLE_QUOTES_*" + oDsInput.Tables["ADD_SYSTEM"].Rows[idx]["SYSTEM_CODE"].ToString().Trim()
                              + "*_ZENDAVO_SINGLE_QUOTES_*" + " AND  PART_ID = " + oDsInput.Tables["ADD_SYSTEM"].Rows[idx]["PART_ID"].ToString().Trim());
                        }

                        // When the request carries ORDER_CUSTOM_PROPERTY rows, the supplied values
                        // are validated. Otherwise, because no values were supplied, any mandatory
                        // property that is not obsolete and is defined for the system's part group
                        // fails the check.
                        if (blnSkipCP == false)
                        {

                            if (oDsInput.Tables.Contains("ORDER_CUSTOM_PROPERTY")
                                && oDsInput.Tables["ORDER_CUSTOM_PROPERTY"] != null && oDsInput.Tables["ORDER_CUSTOM_PROPERTY"].Rows.Count > 0)
                            {
                                /// validate custom properties
                                oDsResults = new DataSet();
                                // The SYSTEM_CODE is looked up as GROUP_CODE in PART_GROUP_MSTR.
                                // The GROUP_ID found is the OBJECT_ID that the supplied
                                // system-level properties are matched on.
                                CSQLManager.MakeParm(ref oDsResults, "GROUP_CODE", CEnumerator.DBManager.DataTypes.STRING
                                            , oDsInput.Tables["ADD_SYSTEM"].Rows[idx]["SYSTEM_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                if (oDB.GetFieldValue("PART_GROUP_MSTR", "GROUP_ID", ref iPartGroupId, oDsResults) == CEnumerator.ReturnCode.Success)
                                {
                                    oDsResults = new DataSet();
                                    oCP = new CCustomProperties(ref moBaton);
                                    // Only rows with the SYSTEM object type and this group's ID
                                    // are taken. If none match, nothing is validated for this
                                    // system and blnValid is left unchanged.
                                    oCPList = oDsInput.Tables["ORDER_CUSTOM_PROPERTY"].Select("OBJECT_TYPE = " + (int)CEnumerator.Objects.SYSTEM
                                                + " AND OBJECT_ID = " + iPartGroupId);
                                    if (oCPList != null && oCPList.Length > 0)
                                    {
                                        // The schema dataset is used only when it has exactly two
                                        // tables. INPUT_MAIN gets one row for this object and
                                        // INPUT_PROPERTIES gets one row per matched property, and
                                        // the set then goes to ValidateSaveCustomProperties.
                                        oDsCP = oCP.GetSchemaSaveCustomProperties();
                                        if (oDsCP != null && oDsCP.Tables.Count == 2)
                                        {
                                            oDRow = null;
                                            oDRow = oDsCP.Tables["INPUT_MAIN"].NewRow();
                                            // PROCESS_ID always comes from the first
                                            // ORDER_CUSTOM_PROPERTY row, whichever rows were
                                            // matched for this system.
                                            oDRow["PROCESS_ID"] = oDsInput.Tables["ORDER_CUSTOM_PROPERTY"].Rows[0]["PROCESS_ID"];
                                            oDRow["OBJECT_TYPE"] = (int)CEnumerator.Objects.SYSTEM;
                                            oDRow["OBJECT_ID"] = iPartGroupId;
                                            oDsCP.Tables["INPUT_MAIN"].Rows.Add(oDRow);
                                            for (int idx2 = 0; idx2 < oCPList.Length; idx2++)
                                            {
                                                oDRow = null;
                                                oDRow = oDsCP.Tables["INPUT_PROPERTIES"].NewRow();
                                                oDRow["PROCESS_ID"] = oDsInput.Tables["ORDER_CUSTOM_PROPERTY"].Rows[0]["PROCESS_ID"];
                                                oDRow["CHAR_FIELD"] = oCPList[idx2]["CHAR_FIELD"].ToString();
                                                oDRow["CHAR_VALUE"] = oCPList[idx2]["CHAR_VALUE"].ToString();
                                                oDRow["LOV_ID"] = oCPList[idx2]["LOV_ID"];
                                                oDsCP.Tables["INPUT_PROPERTIES"].Rows.Add(oDRow);
                                            }

                                            // AcceptChanges marks the added rows as unchanged
                                            // before the dataset goes to
                                            // ValidateSaveCustomProperties. A non-Success result
                                            // clears blnValid, and no message is added here.
                                            oDsCP.AcceptChanges();
                                            if (oCP.ValidateSaveCustomProperties(ref oDsCP) != CEnumerator.ReturnCode.Success)
                                            {
                                                blnValid = false;
                                            }
                                        }

                                    }
                                }
                                else
                                {
                                    // Message 231 is added only in this branch, when the request
                                    // supplies properties and the group lookup does not return
                                    // Success; in the branch without supplied properties a failed
                                    // lookup passes silently.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MANAGEPROJ
                                        , 231, null, 1), "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.Failure);
                                    blnValid = false;
                                }
                            }
                            else
                            {
                                /// validate custom properties
                                oDsResults = new DataSet();
                                CSQLManager.MakeParm(ref oDsResults, "GROUP_CODE", CEnumerator.DBManager.DataTypes.STRING
                                            , oDsInput.Tables["ADD_SYSTEM"].Rows[idx]["SYSTEM_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                if (oDB.GetFieldValue("PART_GROUP_MSTR", "GROUP_ID", ref iPartGroupId, oDsResults) == CEnumerator.ReturnCode.Success)
                                {

                                    oCP = new CCustomProperties(ref moBaton);
                                    oDsCP = new DataSet();
                                    // A GROUP_ID of zero or less is not looked up for defined
                                    // properties.
                                    if (iPartGroupId > 0)
                                    {

                                        oCP.GetCustomProperties(CEnumerator.Objects.SYSTEM, iPartGroupId, 0, ref oDsCP);
                                        if (oDsCP != null && oDsCP.Tables.Count > 0 && oDsCP.Tables[0].Rows.Count > 0)
                                        {
                                            // The check fails only when at least one property is
                                            // mandatory and not obsolete. The message then lists,
                                            // comma-joined, the CHAR_NAME of every property with
                                            // IS_MANDATORY = 1, whether obsolete or not.
                                            if (oDsCP.Tables[0].Select("IS_MANDATORY = 1 AND IS_OBSOLETE = 0").Length > 0)
                                            {
                                                oCharValues = new List<string>();
                                                oCharValues.Add(string.Join(",", oDsCP.Tables[0].AsEnumerable().Where(row => row.Field<int>("IS_MANDATORY") == 1)
                                                    .Select(row => row.Field<string>("CHAR_NAME")).ToArray()));
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOMPROPERTIES
                                                    , 88, oCharValues, 1), "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.Failure);
                                                blnValid = false;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        /// validate work team

                        if (oDsInput.Tables["ADD_SYSTEM"].Rows[idx]["WF_TEAM_ID"].ToString().Length > 0 && (blnFoundWFTeamErr == false))
                        {
                            // The team check runs for a non-empty WF_TEAM_ID only while no earlier
                            // row in this section has failed it. A value that does not parse as an
                            // integer, or that is zero or negative, is passed over without a
                            // message.
                            if (int.TryParse(oDsInput.Tables["ADD_SYSTEM"].Rows[idx]["WF_TEAM_ID"].ToString(), out iWFTeamID))
                            {
                                if (iWFTeamID > 0)
                                {
                                    oDsResults = new DataSet();
                                    CSQLManager.MakeParm(ref oDsResults, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.INTEGER, iWFTeamID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    // A positive team ID missing from WF_TEAM_MST adds message 64
                                    // and sets blnFoundWFTeamErr, so later rows skip the team
                                    // lookup.
                                    if (oDB.GetRowCount("WF_TEAM_MST", "WF_TEAM_ID", oDsResults) <= 0)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MANAGEPROJ
                                            , 64, null, 1), "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.Failure);

                                        blnFoundWFTeamErr = true;
                                        blnValid = false;
                                    }
                                }
                            }
                        }

                        // A non-empty PARENT_ORD_SYS_ID must exist in ORDER_SYSTEM, and the lookup
                        // filters on ORD_SYS_ID alone; a miss adds message 92.
                        if (oDsInput.Tables["ADD_SYSTEM"].Rows[idx]["PARENT_ORD_SYS_ID"].ToString().Length > 0)
                        {
                            oDsResults = new DataSet();
                            CSQLManager.MakeParm(ref oDsResults, "ORD_SYS_ID", CEnumerator.DBManager.DataTypes.INTEGER
                                        , oDsInput.Tables["ADD_SYSTEM"].Rows[idx]["PARENT_ORD_SYS_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            if (oDB.GetRowCount("ORDER_SYSTEM", "ORD_SYS_ID", oDsResults) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MANAGEPROJ
                                    , 92, oCharValues, 1), "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.Failure);
                                blnValid = false;
                            }
                        }
                    }


                    // The loop added one predicate per ADD_SYSTEM row and the table has rows, so
                    // sSQL is never empty here and query 34 is always queued in this section.
                    sSQL = string.Join(" OR ", lstExcludObj);

                    oParmValues = new List<string>();
                    oParmValues.Add(sBulkSystemCode);

                    // iSysCount counts the optional queries queued after the element query that is
                    // always present, so the batch must return iSysCount + 1 tables.
                    iSysCount = 0;
                    oCompSQL = new List<string>();
                    // The result tables follow the order in which queries are queued: the element
                    // lookup first, then the UOM, part ID and system queries, each only when its
                    // list is non-empty. The read-back below advances iSQLIndex under the same
                    // conditions.
                    oCompSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.LOOKUP
                              , 35, oParmValues)); // validElement

                    if (sBulkUOM.Length > 0)
                    {
                        oParmValues = new List<string>();
                        oParmValues.Add(sBulkUOM);
                        oCompSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.LOOKUP
                          , 36, oParmValues)); // validUOM
                        iSysCount = ++iSysCount;
                    }

                    if (sBulkPartID.Length > 0)
                    {
                        oParmValues = new List<string>();
                        oParmValues.Add(sBulkPartID);
                        oCompSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.LOOKUP, 37, oParmValues)); // validPartID
                        iSysCount = ++iSysCount;
                    }

                    if (sSQL.Length > 0)
                    {
                        oParmValues = new List<string>();
                        oParmValues.Add(sSQL);
                        oParmValues.Add(iOrderID.ToString());
                        oCompSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.MANAGEPROJ
                            , 34, oParmValues)); // validSystem
                        iSysCount = ++iSysCount;
                    }


                    // All queued queries run in one GetData call. A null result, or fewer tables
                    // than queries, is treated as a technical failure (message 26) and ends the
                    // method at once, whatever blnValid holds.
                    oDsResults = oDB.GetData(oCompSQL, false);
                    if (oDsResults == null || oDsResults.Tables.Count < iSysCount + 1)
                    {
                        //1-Technical Failure
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC
                            , 26, null, 1)
                            , "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.Failure);
                        return enumReturn;
                    }

                    // Each lookup result is a one-row table with a COUNT column. Here it must
                    // equal the number of distinct SYSTEM_CODE values sent, so codes A, A and B
                    // need a count of 2. A COUNT that does not parse leaves iSysCount at 0.
                    int.TryParse(oDsResults.Tables[0].Rows[0]["COUNT"].ToString(), out iSysCount);
                    int.TryParse(oDsInput.Tables["ADD_SYSTEM"].AsEnumerable().Select(row => row["SYSTEM_CODE"]).Distinct().Count().ToString(), out iDistinctSysCount);
                    if (iSysCount != iDistinctSysCount)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MANAGEPROJ
                            , 306, null, 1), "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.Failure);
                        blnValid = false;
                    }

                    // iSQLIndex walks the optional result tables in the order they were queued,
                    // starting after table 0.
                    iSQLIndex = 0;
                    if (sBulkUOM.Length > 0)
                    {
                        iSQLIndex++;
                        int.TryParse(oDsResults.Tables[iSQLIndex].Rows[0]["COUNT"].ToString(), out iSysCount);
                        // Empty and null UOMs are left out before counting, since DBNull also
                        // prints as an empty string; this matches the entries dropped from
                        // sBulkUOM, and a mismatch adds message 307.
                        int.TryParse(oDsInput.Tables["ADD_SYSTEM"].AsEnumerable()
                            .Select(row => row["UOM"]).ToArray()
                            .Where(removeValue => removeValue.ToString() != "")
                            .ToArray().Distinct().Count().ToString(), out iDistinctSysCount);
                        if (iSysCount != iDistinctSysCount)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MANAGEPROJ
                                , 307, null, 1), "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.Failure);
                            blnValid = false;
                        }
                    }

                    if (sBulkPartID.Length > 0)
                    {
                        iSQLIndex++;
                        // Part IDs are counted the same way, with blanks excluded and duplicates
                        // collapsed, against the part lookup's COUNT; a mismatch adds message 308.
                        int.TryParse(oDsResults.Tables[iSQLIndex].Rows[0]["COUNT"].ToString(), out iSysCount);
                        int.TryParse(oDsInput.Tables["ADD_SYSTEM"].AsEnumerable()
                            .Select(row => row["PART_ID"]).ToArray()
                            .Where(removeValue => removeValue.ToString() != "")
                            .ToArray().Distinct().Count().ToString(), out iDistinctSysCount);
                        if (iSysCount != iDistinctSysCount)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MANAGEPROJ
                                , 308, null, 1), "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.Failure);
                            blnValid = false;
                        }
                    }

                    if (sSQL.Length > 0)
                    {
                        iSQLIndex++;
                        int.TryParse(oDsResults.Tables[iSQLIndex].Rows[0]["COUNT"].ToString(), out iSysCount);
                        // Query 34 is built from the OR-joined SYSTEM_CODE and PART_ID predicates
                        // and the order ID, and any positive COUNT from it is reported as message
                        // 99.
                        if (iSysCount > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MANAGEPROJ
                                , 99, null, 1), "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.Failure);
                            blnValid = false;
                        }
                    }

                }

                /// validate for UPDATE_SYSTEM i.e edit system
                blnFoundWFTeamErr_Upd = false;
                // Each update row names an existing order system by ORD_SYS_ID. lstExcludObj is
                // not cleared before this loop, so when ADD_SYSTEM rows were present their
                // predicates are still in the list and are OR-joined with the ones added here.
                if (oDsInput.Tables.Contains("UPDATE_SYSTEM") && oDsInput.Tables["UPDATE_SYSTEM"].Rows.Count > 0)
                {
                    for (var idx = 0; idx < oDsInput.Tables["UPDATE_SYSTEM"].Rows.Count; idx++)
                    {
                        // sSQL is reused here to hold the SYSTEM_CODE stored for this ORD_SYS_ID,
                        // looked up with both ORD_SYS_ID and ORDER_ID. An empty result adds
                        // message 231, and the row is still processed with an empty code.
                        sSQL = string.Empty;
                        oDsInputSQL = new DataSet();
                        CSQLManager.MakeParm(ref oDsInputSQL, "ORD_SYS_ID", CEnumerator.DBManager.DataTypes.INTEGER
                                    , oDsInput.Tables["UPDATE_SYSTEM"].Rows[idx]["ORD_SYS_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref oDsInputSQL, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER
                                    , iOrderID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        oDB.GetFieldValue("ORDER_SYSTEM", "SYSTEM_CODE", ref sSQL, oDsInputSQL);
                        if (sSQL.Length == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MANAGEPROJ
                                , 231, null, 1), "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.Failure);
                            blnValid = false;
                        }

                        // Each predicate here adds ORD_SYS_ID <> the row's own ID, so an updated
                        // system is compared only with other systems of the same code and part,
                        // never with itself.
                        if (oDsInput.Tables["UPDATE_SYSTEM"].Rows[idx]["PART_ID"] != null)
                        {
                            if (oDsInput.Tables["UPDATE_SYSTEM"].Rows[idx]["PART_ID"].ToString().Trim().Length > 0)
                            {
                                lstExcludObj.Add("" + " SYSTEM_CODE=" + "*_ZENDAVO_SINGLE_QUOTES_*" + sSQL + "*_ZENDAVO_SINGLE_QUOTES_*"
                                                    + " AND PART_ID = " + oDsInput.Tables["UPDATE_SYSTEM"].Rows[idx]["PART_ID"].ToString().Trim()
                                                    + " AND ORD_SYS_ID <> " + oDsInput.Tables["UPDATE_SYSTEM"].Rows[idx]["ORD_SYS_ID"].ToString() + " ");
                            }
                            else
                            {
                                lstExcludObj.Add("" + " SYSTEM_CODE=" + "*_ZENDAVO_SINGLE_QUOTES_*" + sSQL + "*_ZENDAVO_SINGLE_QUOTES_*"
                                                    + " AND PART_ID IS NULL AND ORD_SYS_ID <> " + oDsInput.Tables["UPDATE_SYSTEM"].Rows[idx]["ORD_SYS_ID"].ToString() + " ");
                            }
                        }

                        /// validate work team

                        if (oDsInput.Tables["UPDATE_SYSTEM"].Rows[idx]["WF_TEAM_ID"].ToString().Length > 0 && (blnFoundWFTeamErr_Upd == false))
                        {
                            // This repeats the add section's team check with its own flag,
                            // blnFoundWFTeamErr_Upd, so a team error in the add section does not
                            // stop the checks here.
                            if (int.TryParse(oDsInput.Tables["UPDATE_SYSTEM"].Rows[idx]["WF_TEAM_ID"].ToString(), out iWFTeamID))
                            {
                                if (iWFTeamID > 0)
                                {
                                    oDsResults = new DataSet();
                                    CSQLManager.MakeParm(ref oDsResults, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.INTEGER
                                                    , iWFTeamID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    if (oDB.GetRowCount("WF_TEAM_MST", "WF_TEAM_ID", oDsResults) <= 0)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MANAGEPROJ
                                            , 64, null, 1), "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.Failure);

                                        blnFoundWFTeamErr_Upd = true;
                                        blnValid = false;
                                    }
                                }
                            }
                        }

                        // Custom properties for updates are matched on the order system ID, not on
                        // a part group. Supplied rows with OBJECT_ID equal to ORD_SYS_ID are
                        // validated, and an ORD_SYS_ID that does not parse becomes 0.
                        if (blnSkipCP == false)
                        {

                            if (oDsInput.Tables.Contains("ORDER_CUSTOM_PROPERTY")
                                && oDsInput.Tables["ORDER_CUSTOM_PROPERTY"] != null && oDsInput.Tables["ORDER_CUSTOM_PROPERTY"].Rows.Count > 0)
                            {
                                oDsCP = new DataSet();
                                oCP = new CCustomProperties(ref moBaton);
                                int.TryParse(oDsInput.Tables["UPDATE_SYSTEM"].Rows[idx]["ORD_SYS_ID"].ToString(), out iParentOrderSysId);
                                oCPList = oDsInput.Tables["ORDER_CUSTOM_PROPERTY"].Select("OBJECT_TYPE = " + (int)CEnumerator.Objects.SYSTEM
                                            + " AND OBJECT_ID = " + iParentOrderSysId);
                                if (oCPList != null && oCPList.Length > 0)
                                {
                                    oDsCP = oCP.GetSchemaSaveCustomProperties();
                                    if (oDsCP != null && oDsCP.Tables.Count == 2)
                                    {
                                        oDRow = null;
                                        oDRow = oDsCP.Tables["INPUT_MAIN"].NewRow();
                                        oDRow["PROCESS_ID"] = oDsInput.Tables["ORDER_CUSTOM_PROPERTY"].Rows[0]["PROCESS_ID"];
                                        oDRow["OBJECT_TYPE"] = (int)CEnumerator.Objects.SYSTEM;
                                        oDRow["OBJECT_ID"] = iParentOrderSysId;
                                        oDsCP.Tables["INPUT_MAIN"].Rows.Add(oDRow);
                                        for (int idx2 = 0; idx2 < oCPList.Length; idx2++)
                                        {
                                            oDRow = null;
                                            oDRow = oDsCP.Tables["INPUT_PROPERTIES"].NewRow();
                                            oDRow["PROCESS_ID"] = oDsInput.Tables["ORDER_CUSTOM_PROPERTY"].Rows[0]["PROCESS_ID"];
                                            oDRow["CHAR_FIELD"] = oCPList[idx2]["CHAR_FIELD"].ToString();
                                            oDRow["CHAR_VALUE"] = oCPList[idx2]["CHAR_VALUE"].ToString();
                                            oDRow["LOV_ID"] = oCPList[idx2]["LOV_ID"];
                                            oDsCP.Tables["INPUT_PROPERTIES"].Rows.Add(oDRow);
                                        }
                                        oDsCP.AcceptChanges();
                                        if (oCP.ValidateSaveCustomProperties(ref oDsCP) != CEnumerator.ReturnCode.Success)
                                        {
                                            blnValid = false;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Without supplied properties, the order's INT_REV_NO is read into
                                // iRowCount. CheckMandatoryCustomProperties then runs with the
                                // ORDER_SYSTEM object type, but only when query 14 returns rows
                                // for this order system; a failure adds message 78.
                                oCP = new CCustomProperties(ref moBaton);
                                oDsCP = new DataSet();
                                int.TryParse(oDsInput.Tables["UPDATE_SYSTEM"].Rows[idx]["ORD_SYS_ID"].ToString(), out iParentOrderSysId);
                                oDsResults = new DataSet();
                                CSQLManager.MakeParm(ref oDsResults, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER
                                            , iOrderID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                if (oDB.GetFieldValue("ORDER_MASTER", "INT_REV_NO", ref iRowCount, oDsResults) == CEnumerator.ReturnCode.Success)
                                {
                                    oCharValues = new List<string>();
                                    oCharValues.Add(((int)CEnumerator.Objects.ORDER_SYSTEM).ToString());
                                    oCharValues.Add(iParentOrderSysId.ToString());
                                    oDsCP = oDB.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CUSTOMPROPERTIES
                                        , 14, oCharValues), "FIELD_NAME,CHAR_NAME"), false);
                                    if (oDsCP != null && oDsCP.Tables.Count > 0 && oDsCP.Tables[0].Rows.Count > 0)
                                    {
                                        oCP = new CCustomProperties(ref moBaton);
                                        if (oCP.CheckMandatoryCustomProperties(iOrderID, iRowCount, CEnumerator.Objects.ORDER_SYSTEM, iParentOrderSysId) != CEnumerator.ReturnCode.Success)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOMPROPERTIES
                                            , 78, null, 1)
                                            , "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.Failure);
                                            blnValid = false;
                                        }
                                    }
                                }
                                else
                                {
                                    // A failed INT_REV_NO lookup adds message 232 and ends the
                                    // method at once, leaving any remaining rows and later
                                    // sections unchecked.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MANAGEPROJ
                                        , 232, null, 1), "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.Failure);
                                    blnValid = false;
                                    return enumReturn;
                                }
                            }
                        }

                    }

                    // Unlike the add section, each UOM entry here has no leading N, so the
                    // empty-entry filter compares against two bare markers.
                    sSQL = string.Join(" OR ", lstExcludObj);

                    sBulkUOM = string.Join(",", oDsInput.Tables["UPDATE_SYSTEM"].AsEnumerable().Select(row => "*_ZENDAVO_SINGLE_QUOTES_*" + row.Field<string>("UOM") + "*_ZENDAVO_SINGLE_QUOTES_*").ToArray());
                    sBulkUOM = string.Join(",", sBulkUOM.Split(',').Where(removeValue => removeValue != "*_ZENDAVO_SINGLE_QUOTES_**_ZENDAVO_SINGLE_QUOTES_*").ToArray());
                    sBulkPartID = string.Join(",", oDsInput.Tables["UPDATE_SYSTEM"].AsEnumerable().Select(row => row.Field<int?>("PART_ID")).ToArray());
                    sBulkPartID = string.Join(",", sBulkPartID.Split(',').Where(removeValue => removeValue != "").ToArray());



                    // Queries are queued as part ID, system, then UOM, an order different from the
                    // add section. There is no query that is always present, so iSysCount is
                    // exactly the number of tables expected.
                    oCompSQL = new List<string>();
                    iSysCount = 0;

                    if (sBulkPartID.Length > 0)
                    {
                        oParmValues = new List<string>();
                        oParmValues.Add(sBulkPartID);
                        oCompSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.LOOKUP, 37, oParmValues)); // validPartID
                        iSysCount = ++iSysCount;
                    }

                    if (sSQL.Length > 0)
                    {
                        oParmValues = new List<string>();
                        oParmValues.Add(sSQL);
                        oParmValues.Add(iOrderID.ToString());
                        oCompSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.MANAGEPROJ
                            , 34, oParmValues)); // validSystem
                        iSysCount = ++iSysCount;
                    }

                    if (sBulkUOM.Length > 0)
                    {
                        oParmValues = new List<string>();
                        oParmValues.Add(sBulkUOM);
                        oCompSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.LOOKUP
                          , 36, oParmValues)); // validUOM
                        iSysCount = ++iSysCount;
                    }

                    // GetData runs only when at least one query was queued. If none was, all three
                    // lists are empty and every read-back below is skipped by the same conditions.
                    if (oCompSQL != null && oCompSQL.Count > 0)
                    {
                        oDsResults = null;
                        oDsResults = oDB.GetData(oCompSQL, false);
                        if (oDsResults == null || oDsResults.Tables.Count < iSysCount)
                        {
                            //1-Technical Failure
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC
                                , 26, null, 1)
                                , "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.Failure);
                            return enumReturn;
                        }
                    }

                    // Unlike the add section, each mismatch here returns Failure at once instead
                    // of clearing blnValid. iSysCount was just reset to 0, so the part ID count
                    // comes from table 0, and iSQLIndex then moves past that table.
                    iSysCount = 0;
                    iSQLIndex = 0;
                    if (sBulkPartID.Length > 0)
                    {
                        int.TryParse(oDsResults.Tables[iSysCount].Rows[0]["COUNT"].ToString(), out iSysCount);
                        int.TryParse(oDsInput.Tables["UPDATE_SYSTEM"].AsEnumerable()
                            .Select(row => row["PART_ID"]).ToArray()
                            .Where(removeValue => removeValue.ToString() != "")
                            .ToArray().Distinct().Count().ToString(), out iDistinctSysCount);
                        iSQLIndex = ++iSQLIndex;
                        if (iSysCount != iDistinctSysCount)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MANAGEPROJ
                                , 308, null, 1), "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.Failure);
                            return enumReturn;
                        }
                    }

                    if (sSQL.Length > 0)
                    {
                        // A positive COUNT from query 34, built from the ORD_SYS_ID-excluding
                        // predicates, adds message 347 and stops the method.
                        int.TryParse(oDsResults.Tables[iSQLIndex].Rows[0]["COUNT"].ToString(), out iSysCount);
                        iSQLIndex = ++iSQLIndex;
                        if (iSysCount > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MANAGEPROJ
                                , 347, null, 1), "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.Failure);
                            return enumReturn;
                        }
                    }

                    if (sBulkUOM.Length > 0)
                    {
                        // The UOM result is read last because the UOM query was queued last; blank
                        // UOMs are excluded from the distinct count.
                        int.TryParse(oDsResults.Tables[iSQLIndex].Rows[0]["COUNT"].ToString(), out iSysCount);
                        iSQLIndex = ++iSQLIndex;
                        int.TryParse(oDsInput.Tables["UPDATE_SYSTEM"].AsEnumerable()
                            .Select(row => row["UOM"]).ToArray()
                            .Where(removeValue => removeValue.ToString() != "")
                            .ToArray().Distinct().Count().ToString(), out iDistinctSysCount);
                        if (iSysCount != iDistinctSysCount)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MANAGEPROJ
                                , 307, null, 1), "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.Failure);
                            return enumReturn;
                        }
                    }
                }

                /// validate for REMOVE_SYSTEM i.e remove system
                if (oDsInput.Tables.Contains("REMOVE_SYSTEM") && oDsInput.Tables["REMOVE_SYSTEM"].Rows.Count > 0)
                {
                    // Each removed system must be found in this order, or message 233 is added.
                    // Only when it is found is WBS_DETAILS checked for rows whose SYSTEM_ID equals
                    // this ORD_SYS_ID; any such row adds message 34.
                    for (var idx = 0; idx < oDsInput.Tables["REMOVE_SYSTEM"].Rows.Count; idx++)
                    {
                        sSQL = string.Empty;
                        oDsInputSQL = new DataSet();
                        CSQLManager.MakeParm(ref oDsInputSQL, "ORD_SYS_ID", CEnumerator.DBManager.DataTypes.INTEGER
                                    , oDsInput.Tables["REMOVE_SYSTEM"].Rows[idx]["ORD_SYS_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref oDsInputSQL, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER
                                    , iOrderID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        oDB.GetFieldValue("ORDER_SYSTEM", "SYSTEM_CODE", ref sSQL, oDsInputSQL);
                        if (sSQL.Length == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MANAGEPROJ
                                , 233, null, 1), "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.Failure);
                            blnValid = false;
                        }
                        else
                        {
                            oDsResults = new DataSet();
                            CSQLManager.MakeParm(ref oDsResults, "SYSTEM_ID", CEnumerator.DBManager.DataTypes.INTEGER
                                        , oDsInput.Tables["REMOVE_SYSTEM"].Rows[idx]["ORD_SYS_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            if (oDB.GetRowCount("WBS_DETAILS", "SYSTEM_ID", oDsResults) > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MANAGEPROJ
                                    , 34, null, 1), "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.Failure);
                                blnValid = false;
                            }
                        }
                    }
                }

                /// validate for ADD_SYSTEM_RESOURCES 
                if (oDsInput.Tables.Contains("ADD_SYSTEM_RESOURCES") && oDsInput.Tables["ADD_SYSTEM_RESOURCES"].Rows.Count > 0)
                {
                    // Field<int> throws on a null ORD_SYS_ID, and that exception ends in the catch
                    // block. ORD_SYS_IDs are de-duplicated, while each row yields its own
                    // predicate, such as (LOGIN_NAME= plus u1 in markers plus AND
                    // USER_GROUP_ID=3), and these are OR-joined into sBulkResourceCode.
                    var sBulkOrderSystem = oDsInput.Tables["ADD_SYSTEM_RESOURCES"].AsEnumerable().Select(row => row.Field<int>("ORD_SYS_ID")).Distinct();
                    var arrResourceCode = oDsInput.Tables["ADD_SYSTEM_RESOURCES"].AsEnumerable().Select(row => "(LOGIN_NAME="
                                        + "*_ZENDAVO_SINGLE_QUOTES_*" + row.Field<string>("LOGIN_NAME") + "*_ZENDAVO_SINGLE_QUOTES_*"
                                        + " AND USER_GROUP_ID="
                                        + row.Field<int?>("USER_GROUP_ID") + ")").ToArray();

                    sBulkORDSYSID = string.Join(",", sBulkOrderSystem);
                    sBulkResourceCode = string.Join(" OR ", arrResourceCode);

                    // iSQLIndex starts at 1 for the element query and becomes 2 when the
                    // order-system query is added. The prefix increment also copies 2 into
                    // iSysCount, which is overwritten before it is used.
                    iSQLIndex = 1;

                    oParmValues = new List<string>();
                    oParmValues.Add(iOrderID.ToString());
                    oParmValues.Add(sBulkResourceCode);

                    oCompSQL = new List<string>();
                    oCompSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.MANAGEPROJ
                              , 38, oParmValues)); // validElement

                    // The table has rows and each ORD_SYS_ID is an int, so sBulkORDSYSID is never
                    // empty here and query 53 is always queued in this section.
                    if (sBulkORDSYSID.Length > 0)
                    {
                        oParmValues = new List<string>();
                        oParmValues.Add(iOrderID.ToString());
                        oParmValues.Add(sBulkORDSYSID);
                        oCompSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.MANAGEPROJ
                          , 53, oParmValues)); // validOrderSystem
                        iSysCount = ++iSQLIndex;
                    }

                    oDsResults = oDB.GetData(oCompSQL, false);
                    if (oDsResults == null || oDsResults.Tables.Count < iSQLIndex)
                    {
                        //1-Technical Failure
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC
                            , 26, null, 1)
                            , "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.Failure);
                        return enumReturn;
                    }

                    int.TryParse(oDsResults.Tables[0].Rows[0]["COUNT"].ToString(), out iSysCount);
                    // Anonymous types compare by value, so Distinct counts unique (USER_GROUP_ID,
                    // LOGIN_NAME) pairs. Rows u1/3, u1/3 and u1/4 give 2, and query 38 must return
                    // that COUNT, or message 309 is added.
                    int.TryParse(oDsInput.Tables["ADD_SYSTEM_RESOURCES"].AsEnumerable().Select(row => new { USER_GROUP_ID = row["USER_GROUP_ID"], LOGIN_NAME = row["LOGIN_NAME"] }).Distinct().Count().ToString(), out iDistinctSysCount);
                    if (iSysCount != iDistinctSysCount)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MANAGEPROJ
                            , 309, null, 1), "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.Failure);
                        blnValid = false;
                    }


                    if (sBulkORDSYSID.Length > 0)
                    {
                        // DefaultView.ToTable(true, ...) keeps one row per distinct ORD_SYS_ID.
                        // Table 1 must report that many, or message 347 is added.
                        oDtDistinctSysCount = oDsInput.Tables["ADD_SYSTEM_RESOURCES"].DefaultView.ToTable(true, "ORD_SYS_ID");
                        int.TryParse(oDsResults.Tables[1].Rows[0]["COUNT"].ToString(), out iSysCount);
                        if (iSysCount != oDtDistinctSysCount.Rows.Count)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MANAGEPROJ
                                , 347, null, 1), "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.Failure);
                            blnValid = false;
                        }
                    }
                }

                /// validate for Remove_SYSTEM_RESOURCES 
                if (oDsInput.Tables.Contains("REMOVE_SYSTEM_RESOURCES") && oDsInput.Tables["REMOVE_SYSTEM_RESOURCES"].Rows.Count > 0)
                {
                    // Predicates here also include ORD_SYS_ID, and query 39 receives only the
                    // predicates, without the order ID. The order-system check uses query 51, and
                    // a mismatch is reported as message 310.
                    var sBulkOrderSystem = oDsInput.Tables["REMOVE_SYSTEM_RESOURCES"].AsEnumerable().Select(row => row.Field<int>("ORD_SYS_ID")).Distinct();
                    var arrResourceCode = oDsInput.Tables["REMOVE_SYSTEM_RESOURCES"].AsEnumerable().Select(row => "(ORD_SYS_ID ="
                                        + row.Field<int>("ORD_SYS_ID") + " AND LOGIN_NAME="
                                        + "*_ZENDAVO_SINGLE_QUOTES_*" + row.Field<string>("LOGIN_NAME") + "*_ZENDAVO_SINGLE_QUOTES_*"
                                        + " AND USER_GROUP_ID="
                                        + row.Field<int?>("USER_GROUP_ID") + ")").ToArray();

                    sBulkORDSYSID = string.Join(",", sBulkOrderSystem);
                    sBulkResourceCode = string.Join(" OR ", arrResourceCode);

                    iSQLIndex = 1;

                    oParmValues = new List<string>();
                    oParmValues.Add(sBulkResourceCode);

                    oCompSQL = new List<string>();
                    oCompSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.MANAGEPROJ
                              , 39, oParmValues)); // validElement

                    if (sBulkORDSYSID.Length > 0)
                    {
                        oParmValues = new List<string>();
                        oParmValues.Add(iOrderID.ToString());
                        oParmValues.Add(sBulkORDSYSID);
                        oCompSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.MANAGEPROJ
                          , 51, oParmValues)); // validOrderSystem
                        iSysCount = ++iSQLIndex;
                    }

                    oDsResults = new DataSet();
                    oDsResults = oDB.GetData(oCompSQL, false);
                    if (oDsResults == null || oDsResults.Tables.Count < iSQLIndex)
                    {
                        //1-Technical Failure
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC
                            , 26, null, 1)
                            , "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.Failure);
                        return enumReturn;
                    }

                    int.TryParse(oDsResults.Tables[0].Rows[0]["COUNT"].ToString(), out iSysCount);
                    // The distinct count ignores ORD_SYS_ID, although each predicate includes it,
                    // so the same login and group listed for two systems count once.
                    int.TryParse(oDsInput.Tables["REMOVE_SYSTEM_RESOURCES"].AsEnumerable().Select(row => new { USER_GROUP_ID = row["USER_GROUP_ID"], LOGIN_NAME = row["LOGIN_NAME"] }).Distinct().Count().ToString(), out iDistinctSysCount);
                    if (iSysCount != iDistinctSysCount)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MANAGEPROJ
                            , 309, null, 1), "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.Failure);
                        blnValid = false;
                    }

                    if (sBulkORDSYSID.Length > 0)
                    {
                        oDtDistinctSysCount = oDsInput.Tables["REMOVE_SYSTEM_RESOURCES"].DefaultView.ToTable(true, "ORD_SYS_ID");
                        int.TryParse(oDsResults.Tables[1].Rows[0]["COUNT"].ToString(), out iSysCount);
                        if (iSysCount != oDtDistinctSysCount.Rows.Count)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MANAGEPROJ
                                , 310, null, 1), "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.Failure);
                            blnValid = false;
                        }
                    }
                }

                /// validate for ADD_SYSTEM_VENDORS 
                if (oDsInput.Tables.Contains("ADD_SYSTEM_VENDORS") && oDsInput.Tables["ADD_SYSTEM_VENDORS"].Rows.Count > 0)
                {
                    // Vendor codes are wrapped like system codes, with N and markers, and
                    // duplicates are kept in the list. Lookup 41's COUNT must equal the number of
                    // distinct codes, or message 311 is added.
                    var sBulkOrderSystem = oDsInput.Tables["ADD_SYSTEM_VENDORS"].AsEnumerable().Select(row => row.Field<int>("ORD_SYS_ID")).Distinct();
                    var arrVendorCode = oDsInput.Tables["ADD_SYSTEM_VENDORS"].AsEnumerable().Select(row => "N*_ZENDAVO_SINGLE_QUOTES_*" + row.Field<string>("VENDOR_CODE") + "*_ZENDAVO_SINGLE_QUOTES_*").ToArray();

                    sBulkORDSYSID = string.Join(",", sBulkOrderSystem);
                    sBulkVendorCode = string.Join(",", arrVendorCode);

                    iSQLIndex = 1;

                    oParmValues = new List<string>();
                    oParmValues.Add(sBulkVendorCode);

                    oCompSQL = new List<string>();
                    oCompSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.LOOKUP
                              , 41, oParmValues)); // validElement

                    if (sBulkORDSYSID.Length > 0)
                    {
                        oParmValues = new List<string>();
                        oParmValues.Add(iOrderID.ToString());
                        oParmValues.Add(sBulkORDSYSID);
                        oCompSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.MANAGEPROJ
                          , 53, oParmValues)); // validOrderSystem

                        // Query 40 takes the ORD_SYS_ID list and the vendor codes. Setting
                        // iSQLIndex to 3 then requires all three tables from the batch.
                        oParmValues = new List<string>();
                        oParmValues.Add(sBulkORDSYSID);
                        oParmValues.Add(sBulkVendorCode);
                        oCompSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.MANAGEPROJ
                        , 40, oParmValues));

                        iSQLIndex = 3;
                    }

                    oDsResults = oDB.GetData(oCompSQL, false);
                    if (oDsResults == null || oDsResults.Tables.Count < iSQLIndex)
                    {
                        //1-Technical Failure
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC
                            , 26, null, 1)
                            , "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.Failure);
                        return enumReturn;
                    }

                    int.TryParse(oDsResults.Tables[0].Rows[0]["COUNT"].ToString(), out iSysCount);
                    int.TryParse(oDsInput.Tables["ADD_SYSTEM_VENDORS"].AsEnumerable().Select(row => row["VENDOR_CODE"]).Distinct().Count().ToString(), out iDistinctSysCount);
                    if (iSysCount != iDistinctSysCount)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MANAGEPROJ
                            , 311, null, 1), "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.Failure);
                        blnValid = false;
                    }

                    if (sBulkORDSYSID.Length > 0)
                    {
                        oDtDistinctSysCount = oDsInput.Tables["ADD_SYSTEM_VENDORS"].DefaultView.ToTable(true, "ORD_SYS_ID");
                        int.TryParse(oDsResults.Tables[1].Rows[0]["COUNT"].ToString(), out iSysCount);
                        if (iSysCount != oDtDistinctSysCount.Rows.Count)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MANAGEPROJ
                                , 310, null, 1), "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.Failure);
                            blnValid = false;
                        }

                        // A positive COUNT in the third table, from query 40, adds message 62 with
                        // "vendor code(s)" as its parameter.
                        int.TryParse(oDsResults.Tables[2].Rows[0]["COUNT"].ToString(), out iSysCount);
                        if (iSysCount > 0)
                        {
                            oCharValues = new List<string>();
                            oCharValues.Add("vendor code(s)");
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MANAGEPROJ
                                , 62, oCharValues, 1), "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.Failure);
                            blnValid = false;
                        }
                    }
                }

                /// validate for REMOVE_SYSTEM_VENDORS 
                if (oDsInput.Tables.Contains("REMOVE_SYSTEM_VENDORS") && oDsInput.Tables["REMOVE_SYSTEM_VENDORS"].Rows.Count > 0)
                {
                    var sBulkOrderSystem = oDsInput.Tables["REMOVE_SYSTEM_VENDORS"].AsEnumerable().Select(row => row.Field<int>("ORD_SYS_ID")).Distinct();

                    var arrVendorCode = oDsInput.Tables["REMOVE_SYSTEM_VENDORS"].AsEnumerable().Select(row => "N*_ZENDAVO_SINGLE_QUOTES_*" + row.Field<string>("VENDOR_CODE") + "*_ZENDAVO_SINGLE_QUOTES_*").ToArray();

                    sBulkORDSYSID = string.Join(",", sBulkOrderSystem);
                    sBulkVendorCode = string.Join(",", arrVendorCode);

                    iSQLIndex = 1;

                    oCompSQL = new List<string>();
                    // The first query here is MANAGEPROJ 40, the template the add section reads
                    // from table 2. Table 0's COUNT must equal the number of distinct vendor
                    // codes, or message 312 is added; the order-system check uses query 52.
                    oCompSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.MANAGEPROJ
                        , 40
                        , new List<string> { sBulkORDSYSID, sBulkVendorCode})); // validElement

                    if (sBulkORDSYSID.Length > 0)
                    {
                        oParmValues = new List<string>();
                        oParmValues.Add(iOrderID.ToString());
                        oParmValues.Add(sBulkORDSYSID);
                        oCompSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.MANAGEPROJ
                          , 52, oParmValues)); // validOrderSystem
                        iSysCount = ++iSQLIndex;
                    }

                    oDsResults = oDB.GetData(oCompSQL, false);
                    if (oDsResults == null || oDsResults.Tables.Count < iSQLIndex)
                    {
                        //1-Technical Failure
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC
                            , 26, null, 1)
                            , "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.Failure);
                        return enumReturn;
                    }

                    int.TryParse(oDsResults.Tables[0].Rows[0]["COUNT"].ToString(), out iSysCount);
                    int.TryParse(oDsInput.Tables["REMOVE_SYSTEM_VENDORS"].AsEnumerable().Select(row => row["VENDOR_CODE"]).Distinct().Count().ToString(), out iDistinctSysCount);
                    if (iSysCount != iDistinctSysCount)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MANAGEPROJ
                            , 312, null, 1), "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.Failure);
                        blnValid = false;
                    }

                    if (sBulkORDSYSID.Length > 0)
                    {
                        oDtDistinctSysCount = oDsInput.Tables["REMOVE_SYSTEM_VENDORS"].DefaultView.ToTable(true, "ORD_SYS_ID");
                        int.TryParse(oDsResults.Tables[1].Rows[0]["COUNT"].ToString(), out iSysCount);
                        if (iSysCount != oDtDistinctSysCount.Rows.Count)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MANAGEPROJ
                                , 310, null, 1), "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.Failure);
                            blnValid = false;
                        }
                    }
                }

                // This is reached only when no section returned early, and Success further
                // requires that no check cleared blnValid.
                if (blnValid)
                {
                    enumReturn = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including the incomplete-input one thrown above, becomes message
                // 1 with the exception text as its only parameter, and enumReturn stays Failure.
                lstExcludObj = new List<string>();
                lstExcludObj.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MANAGEPROJ
                    , 1, lstExcludObj, 1)
                    , "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.Failure);
            }
            finally
            {
                // This runs on every exit path, including early returns, and closes with the
                // Completion trigger the diagnosis opened at the top.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Completion);
                oDiagnostics = null;
                oDB = null;
                oDsInputSQL = null;
                oCP = null;
                oDRow = null;
                oCPList = null;
                oDsResults = null;
                oCompSQL = null;
                oCharValues = null;
                oParmValues = null;
                lstExcludObj = null;
                sSQL = string.Empty;
                oDtDistinctSysCount = null;
                oDsCP = null;
            }

            return enumReturn;
        }

    }
}
