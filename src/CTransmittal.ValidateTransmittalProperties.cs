/*
 * Checks an incoming transmittal DataSet against the database before it is written. The DataSet
 * holds an INPUT_MAIN row plus add, update and remove tables for mail recipients, attachments,
 * distribution options and distribution option files. Each rule that fails adds a message to
 * moBaton.Messages and clears one shared pass flag, and checking goes on, so one call can report
 * many problems. Only a missing main row, an unknown project or missing project configuration end
 * the checks at once. The method returns ZENDAVO_Normal only when every check passed, and
 * ZENDAVO_OptionDefaulted otherwise, including when an exception is caught. The order of steps
 * matters: the project ID lives in a counter variable that is later reused, and distribution
 * option removals are applied before additions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.Utilities;

namespace PelvaNix
{
    public partial class CTransmittal
    {
        /// <summary>
        /// Returns ZENDAVO_Normal only if every rule below passes. Otherwise it returns
        /// ZENDAVO_OptionDefaulted, and the reasons are left in moBaton.Messages for the caller to
        /// read. Each helper object is built with moBaton passed by ref, so every message and
        /// diagnostic from the helpers lands in the same baton. The method reads oDsInput but never
        /// changes it. The Merge and Remove calls work on DataSets fetched from the database, not
        /// on the caller's tables.
        /// </summary>
        private CEnumerator.ReturnCode ValidateTransmittalProperties(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = null;
            CUtility oUtility = null;
            // Starts as the failure code. Early returns and the catch block hand this value back
            // unchanged, so only the final bFlag test can turn it into ZENDAVO_Normal.
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.ZENDAVO_OptionDefaulted;
            DataSet oDsInputParm = null;
            DataSet oDataset = null;
            DataRow[] oDataRows = null;
            DataRow[] oPrimaryContactRows = null;
            DataRow[] oDistributionOptionRow = null;
            DataTable oDataTable = null;
            List<string> sParameters = null;
            List<string> sNames = null;
            List<string> sSQLs = new List<string>();
            List<string> sLoginNames = null;
            List<int> iRevisionDocTypes = null;

            string sOtherUserLoginNamesAdd = string.Empty;
            string sUsersLoginNamesAdd = string.Empty;
            string sTransTypeCode = string.Empty;


            string sFilesToAdd = string.Empty;
            string sLCSCode = string.Empty;
            string sError = string.Empty;
            // The -1 never reaches a query. Either the TRANS_ID column is missing and the value is
            // set to 0, or int.TryParse overwrites it, giving 0 when the text does not parse.
            // After parsing, 0 means a new transmittal and a positive value means an existing one.
            int iTransID = -1;
            int iRows = 0, iTransType = 0;
            // iRowCount first holds the PROJECT_ID read from INPUT_MAIN. The project checks and
            // the project-resource checks read it in that role. It is reused as a row counter only
            // in the distribution option step near the end, so any project-dependent code must
            // stay above that loop.
            int iRowCount = 0, i = 0;
            // The pass flag shared by every check. Checks set it to false and do not return, so
            // later checks still run and add their own messages. Nothing sets it back to true.
            bool bFlag = true;
            bool bIsLCSMandatory = false;
            // Shared by the duplicate-recipient checks of the add and update tables. Once one
            // duplicate message has been raised, later duplicates in either table are skipped
            // silently, so at most one duplicate message is raised overall.
            bool bIsProjectFlag = false, bDuplicate = false;
            // The -1 values are markers for "not supplied" or "not found". The distribution list
            // check and the lifecycle status comparison depend on these starting values.
            int iDocType = -1, iUserGroupCode = -1, iDistributionListID = -1, iIsRevisionRequired = -1;
            int iTransStatus = -1;
            int iKeyUserCount = 0, iFileCount = 0;
            int iRemoveFileID = 0;
            DateTime dtTransDate, dtTransToday;
            List<Tuple<int, int, int>> oDistributionOptionDocTypes = null;
            int iDistributionOptionsFileId = -1, iDistributionOptionsDocId = -1;
            int iOldRevision = 0;
            DataSet transAttributes = null;
            int iIsLegacy = 0;
            try
            {
                // START is logged inside the try block. The finally block always logs END,
                // including after the early returns, so the two entries stay paired.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                oTools = new CTools(ref moBaton);

                // At least four tables and one INPUT_MAIN row are required. Only row 0 of
                // INPUT_MAIN is ever read. Several tables, such as
                // INPUT_TRANS_DISTRIBUTION_OPTION_ADD, INPUT_TRANS_MAIL_DETAILS_ADD and
                // INPUT_TRANS_ATTACHMENTS_ADD, are read later without a Contains check, so callers
                // are expected to send them, even when they are empty.
                if (oDsInput == null || oDsInput.Tables.Count < 4 || !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ZENDAVO_BIZ_TRANSMITTAL,
                        MessageID.ZENDAVO_WRENCH_PARM_MISSING_MSG_ID, null, 1), string.Empty, -1, -1, string.Empty, 1, null);
                    return oReturnCode;
                }

                // int.TryParse sets its output to 0 when parsing fails. Because of this, a blank
                // or non-numeric TRANS_ID is treated the same as a missing column: the transmittal
                // is handled as new.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("TRANS_ID"))
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_ID"].ToString(), out iTransID);
                else
                    iTransID = 0;

                // This input value only matters for new transmittals. For an existing transmittal,
                // the stored TRANSMIT_OLD_REVISION read below replaces it.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("TRANSMIT_OLD_REVISION"))
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANSMIT_OLD_REVISION"].ToString(), out iOldRevision);

                // IS_LEGACY is optional and defaults to 0. A non-zero value turns off only the
                // project-resource checks on the recipient lists.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("IS_LEGACY"))
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_LEGACY"].ToString(), out iIsLegacy);

                oDBManager = new CDBManager(ref moBaton);
                // For an existing transmittal, the current status and old-revision setting are
                // loaded from the database. FilterFields narrows the stored query to the two
                // columns that are read. The status is used later to decide whether a distribution
                // option count mismatch is fatal.
                if (iTransID > 0)
                {
                    sParameters = new List<string>();
                    sParameters.Add(iTransID.ToString());

                    transAttributes = new DataSet();
                    transAttributes = oDBManager.GetData(
                        CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                            (int)CEnumerator.Transmittal.TransmittalMessageIDs.GET_TRANSMITTAL_DATA, sParameters),
                            "TRANS_STATUS,TRANSMIT_OLD_REVISION"), false);

                    // If no row comes back, iTransStatus stays -1. That value does not match
                    // DRAFT, so an unknown stored transmittal is treated like a non-draft one in
                    // the count check.
                    if (transAttributes != null && transAttributes.Tables.Count > 0 &&
                        transAttributes.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(transAttributes.Tables[0].Rows[0]["TRANS_STATUS"].ToString(), out iTransStatus);
                        int.TryParse(transAttributes.Tables[0].Rows[0]["TRANSMIT_OLD_REVISION"].ToString(),
                            out iOldRevision);
                    }
                }

                // If CREATED_ON does not parse, dtTransDate becomes DateTime.MinValue. The
                // future-date check below skips that value, so a missing or bad date is not
                // rejected here.
                DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CREATED_ON"].ToString(), out dtTransDate);

                // Formatting to a date-only string and parsing it back removes the time of day.
                // With this, a transmittal created later today compares as equal to today, not as
                // greater than today.
                dtTransDate = Convert.ToDateTime(dtTransDate.ToString("yyyy/MM/dd"));
                // The current date comes from CTools.GetDate in SQL format and is parsed back into
                // a DateTime. The comparison below therefore uses the same date source as the rest
                // of the tools layer, not the local clock directly.
                DateTime.TryParse(oTools.GetDate(CEnumerator.TimeAccuracy.BOY, false, CustomDateFormat.SQL_FORMAT),
                    out dtTransToday);
                // Rejects a creation date in the future. For example, a CREATED_ON of tomorrow at
                // 09:00 is reduced to tomorrow at 00:00, which is later than today, so the message
                // is added and bFlag is cleared.
                if (dtTransDate != DateTime.MinValue && dtTransToday < dtTransDate)
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(
                            CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                            (int)CEnumerator.Transmittal.TransmittalMessageIDs.ZENDAVO_TRANSMITTAL_WRITE_FAIL_TRAN_DATE_LESS,
                            null, 1), string.Empty, -1, -1,
                        string.Empty, 1, null);
                    bFlag = false;
                }

                // TRANS_CATEGORY validation check
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_CATEGORY"].ToString(), out iTransType);
                // The category must be a defined member of Transmittal.Category. Text that does
                // not parse becomes 0, so it passes only if 0 is a defined category.
                if (!Enum.IsDefined(typeof(CEnumerator.Transmittal.Category), iTransType))
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(
                            CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                            (int)CEnumerator.Transmittal.TransmittalMessageIDs.ZENDAVO_TRANSMITTAL_WRITE_FAIL_CATEGORY, null,
                            1), string.Empty, -1, -1, string.Empty, 1, null);
                    bFlag = false;
                }

                // TRANS_TYPE_CODE validation check
                sTransTypeCode = oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_TYPE_CODE"].ToString();

                // A positive PROJECT_ID sends validation down the project branch, which checks the
                // type code against the project's configuration. Zero or text that does not parse
                // uses the global transmittal type table in the else branch.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_ID"].ToString(), out iRowCount);
                if (iRowCount > 0)
                {
                    oDsInputParm = new DataSet();
                    CSQLManager.MakeParm(ref oDsInputParm, "ORDER_ID", CEnumerator.DBManager.DataTypes.ZENDAVO_inWRENCH_INT,
                        iRowCount.ToString());
                    // An unknown project stops validation at once, because every project query
                    // below needs a real project row. This early return still goes through the
                    // finally block.
                    if (oDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", oDsInputParm) < 1)
                    {
                        bFlag = false;
                        moBaton.Messages.Add(
                            CMsgManager.GetMessage(
                                CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_PROJECT,
                                (int)CEnumerator.Projects.ProjectMessageIDs.ZENDAVO_PROJECT_ID_NOEXIST, null, 1),
                            string.Empty,
                            -1, -1, string.Empty, 1, null);
                        return oReturnCode;
                    }

                    oDsInputParm = new DataSet();
                    // Looks up the caller's primary group (IS_PRIMARY = 1) in USERS_IN_GROUP. The
                    // group code is used only to pick the workflow distribution options returned
                    // as the fourth result table.
                    CSQLManager.MakeParm(ref oDsInputParm, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.ZENDAVO_inWRENCH_CHAR,
                        moBaton.msLoginName);
                    CSQLManager.MakeParm(ref oDsInputParm, "IS_PRIMARY", CEnumerator.DBManager.DataTypes.ZENDAVO_inWRENCH_INT,
                        "1");
                    oDBManager.GetFieldValue("USERS_IN_GROUP", "GROUP_CODE", ref iUserGroupCode, oDsInputParm);

                    // Get Data
                    sParameters = new List<string>();
                    sParameters.Add(iRowCount.ToString());
                    sParameters.Add("0");

                    // The configuration query is narrowed to the four columns read below. The
                    // second parameter "0" is passed as-is to the stored query.
                    sSQLs.Add(CSQLManager.FilterFields(
                        CSQLManager.GetSQL(CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_PROJECT,
                            (int)CEnumerator.Projects.ProjectMessageIDs.ZENDAVO_BIZ_SQL_GET_TRANSMITTAL_CONFIGURATIONS,
                            sParameters), "TRANS_TYPE_CODE,NUM_TEMPLATE_ID,IS_OVERRIDE_DISTRIBUTION_OPTION,IS_LCS_MANDATORY"));
                    sParameters = new List<string>();
                    sParameters.Add(iTransID.ToString());
                    // The transmittal ID may be 0 for a new transmittal. The rows returned here,
                    // which have a DOC_TYPE column, become table 1, the set of distribution
                    // options the transmittal currently has.
                    sSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                        (int)CEnumerator.Transmittal.TransmittalMessageIDs.ZENDAVO_SQL_GET_TRANSMITTALS_MAIL_DETAILS,
                        sParameters));
                    sParameters = new List<string>();
                    sParameters.Add(iRowCount.ToString());
                    sParameters.Add(sTransTypeCode.ToString());
                    // Parameters are the project ID and the type code, so table 2 holds the
                    // project's required distribution options for this type only.
                    sSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_PROJECT,
                        (int)CEnumerator.Projects.ProjectMessageIDs.ZENDAVO_BIZ_SQL_GET_TRANSMITTAL_DISTRIBUTION_OPTIONS,
                        sParameters));
                    sParameters = new List<string>();
                    sParameters.Add(iRowCount.ToString());
                    sParameters.Add("=");
                    sParameters.Add(iUserGroupCode.ToString());
                    // The "=" is passed as a comparison operator to the stored query, together
                    // with the user's group code. If the group lookup found nothing, the code
                    // stays at -1.
                    sSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_PROJECT,
                        (int)CEnumerator.Projects.ProjectMessageIDs
                            .ZENDAVO_BIZ_SQL_GET_TRANSMITTAL_WORKFLOW_DISTRIBUTION_OPTIONS, sParameters));

                    oDataset = new DataSet();
                    oDataset = oDBManager.GetData(sSQLs, false);

                    // Tables 0 to 2 are indexed without further checks below, so fewer than three
                    // tables, or no configuration rows at all, ends validation with the not-exist
                    // message.
                    if (oDataset == null || oDataset.Tables.Count < 3 || oDataset.Tables[0].Rows.Count < 1)
                    {
                        bFlag = false;
                        moBaton.Messages.Add(
                            CMsgManager.GetMessage(
                                CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                                (int)CEnumerator.Transmittal.TransmittalMessageIDs.ZENDAVO_TRANSMITTAL_ID_NOEXIST, null, 1),
                            string.Empty, -1, -1,
                            string.Empty, 1, null);
                        return oReturnCode;
                    }

                    // The workflow check applies only when a fourth table came back with rows.
                    // When the user's group has no workflow options, any type code is allowed at
                    // this step.
                    if (oDataset.Tables.Count > 3 && oDataset.Tables[3].Rows.Count > 0)
                    {
                        oDataRows = null;
                        // CompileSQL is applied to the code before it is placed inside the quoted
                        // DataTable.Select filter, which compares TRANS_TYPE_CODE as a string.
                        oDataRows = oDataset.Tables[3].Select("TRANS_TYPE_CODE = '" +
                                                              oTools.CompileSQL(sTransTypeCode) + "'");
                        if (oDataRows.Length < 1)
                        {
                            bFlag = false;
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(
                                    CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                                    (int)CEnumerator.Transmittal.TransmittalMessageIDs
                                        .ZENDAVO_TRANSMITTAL_WRITE_FAIL_WORKFLOW_TYPE, null, 1), string.Empty,
                                -1,
                                -1, string.Empty, 1, null);
                        }
                    }

                    oDataRows = null;
                    // The type code must also appear in the project configuration (table 0). If it
                    // is missing, the distribution option and LCS-mandatory rules for the type
                    // cannot be read, so the else branch is skipped.
                    oDataRows = oDataset.Tables[0]
                        .Select("TRANS_TYPE_CODE = '" + oTools.CompileSQL(sTransTypeCode) + "'");
                    if (oDataRows.Length < 1)
                    {
                        bFlag = false;
                        moBaton.Messages.Add(
                            CMsgManager.GetMessage(
                                CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                                (int)CEnumerator.Transmittal.TransmittalMessageIDs.ZENDAVO_TRANSMITTAL_WRITE_FAIL_TYPE_CODE,
                                null, 1),
                            string.Empty, -1, -1,
                            string.Empty, 1, null);
                    }
                    else
                    {
                        // Only the exact text "1" makes the LCS code mandatory for this type. Any
                        // other value, including null, leaves it optional.
                        if (oDataRows[0]["IS_LCS_MANDATORY"].ToString().Equals("1"))
                            bIsLCSMandatory = true;

                        // Distribution options are compared only when the project defines some for
                        // this type. If table 2 is empty, nothing is required.
                        if (oDataset.Tables[2].Rows.Count > 0)
                        {
                            // Setting a primary key on DOC_TYPE makes the Merge calls below match
                            // rows by DOC_TYPE. A row with a DOC_TYPE already present updates that
                            // row; it is not added as a second copy.
                            oDataset.Tables[1].PrimaryKey = new DataColumn[1] { oDataset.Tables[1].Columns["DOC_TYPE"] };
                            if (oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_ADD"].Rows.Count > 0)
                            {
                                try
                                {
                                    // Table 1 now holds the options the transmittal will have
                                    // after the caller's additions. Any exception from Merge is
                                    // swallowed, so additions that cannot be merged are left out
                                    // of the count comparison and do not fail validation here.
                                    oDataset.Tables[1].Merge(oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_ADD"]);
                                }
                                catch
                                {
                                    //Just incase duplicate rows are being added by mistake.
                                }
                            }
                            // Requested removals are applied to the same table 1, so the count
                            // comparison below sees the final option set.
                            if (oDsInput.Tables.Contains("INPUT_TRANS_DISTRIBUTION_OPTION_REMOVE"))
                            {
                                if (oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_REMOVE"].Rows.Count > 0)
                                {
                                    for (i = 0; i < oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_REMOVE"].Rows.Count;
                                         i++)
                                    {
                                        oDistributionOptionRow = null;
                                        // DOC_TYPE is placed into the filter without quotes, as a
                                        // number. Because DOC_TYPE is the table's primary key, at
                                        // most one row matches, and removing the first match
                                        // removes it.
                                        oDistributionOptionRow =
                                            oDataset.Tables[1].Select(
                                                "DOC_TYPE = " + oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_REMOVE"].Rows[i]["DOC_TYPE"].ToString());
                                        if (oDistributionOptionRow != null && oDistributionOptionRow.Length > 0)
                                        {
                                            oDataset.Tables[1].Rows.Remove(oDistributionOptionRow[0]);
                                        }
                                    }
                                }
                            }

                            // When the project does not allow overriding its distribution options
                            // ("0"), the transmittal's final option set must equal the project's.
                            // Transmittals of an old revision (iOldRevision 1) are exempt.
                            if (oDataRows[0]["IS_OVERRIDE_DISTRIBUTION_OPTION"].ToString().Equals("0") && iOldRevision != 1)
                            {
                                // Equal counts alone are not enough. Merging the transmittal's
                                // options into the project's table, keyed on DOC_TYPE, adds a row
                                // only for a DOC_TYPE the project does not have. So the count
                                // stays the same only when both sets hold the same doc types.
                                if (oDataset.Tables[2].Rows.Count == oDataset.Tables[1].Rows.Count)
                                {
                                    oDataset.Tables[2].PrimaryKey = new DataColumn[1]
                                        { oDataset.Tables[2].Columns["DOC_TYPE"] };
                                    try
                                    {
                                        // Example: the project requires DOC_TYPE {1, 2} and the
                                        // transmittal has {1, 3}. Both counts are 2, so this
                                        // branch runs. Merging adds 3, the project table grows to
                                        // 3 rows, 3 does not equal 2, and the message is raised.
                                        // Exceptions from Merge are swallowed.
                                        oDataset.Tables[2].Merge(oDataset.Tables[1]);
                                    }
                                    catch
                                    {
                                        //Just incase duplicate rows are being transmitted by mistake.
                                    }

                                    // This message is the same one used for a plain count
                                    // mismatch, because both cases mean the option sets differ.
                                    if (oDataset.Tables[2].Rows.Count != oDataset.Tables[1].Rows.Count)
                                    {
                                        bFlag = false;
                                        moBaton.Messages.Add(
                                            CMsgManager.GetMessage(
                                                CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                                                (int)CEnumerator.Transmittal.TransmittalMessageIDs
                                                    .ZENDAVO_TRANSMITTAL_WRITE_FAIL_DISTRIBUTION_OPTIONS_COUNT, null,
                                                1), string.Empty,
                                            -1, -1, string.Empty, 1, null);
                                    }
                                }
                                else if (iTransID > 0 && iTransStatus != (int)CEnumerator.TransmittalStatusType.DRAFT)
                                {
                                    // A count mismatch is allowed while the transmittal is new (ID
                                    // 0) or still a draft. Only an existing transmittal with any
                                    // other status is rejected.
                                    bFlag = false;
                                    moBaton.Messages.Add(
                                        CMsgManager.GetMessage(
                                            CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                                            (int)CEnumerator.Transmittal.TransmittalMessageIDs
                                                .ZENDAVO_TRANSMITTAL_WRITE_FAIL_DISTRIBUTION_OPTIONS_COUNT, null, 1),
                                        string.Empty,
                                        -1, -1, string.Empty, 1, null);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Without a project, the type code is looked up in TRANSMITTAL_TYPE_MSTR with
                    // CATEGORY "0". The same lookup both proves the type exists and reads its
                    // IS_LCS_MANDATORY flag into iRows.
                    oDsInputParm = new DataSet();
                    CSQLManager.MakeParm(ref oDsInputParm, "TRANS_CODE", CEnumerator.DBManager.DataTypes.ZENDAVO_inWRENCH_CHAR, sTransTypeCode.ToString());
                    CSQLManager.MakeParm(ref oDsInputParm, "CATEGORY", CEnumerator.DBManager.DataTypes.ZENDAVO_inWRENCH_CHAR, "0");

                    // ZENDAVO_DBIndexOutBounds from GetFieldValue is treated as "no such type
                    // code". Any other return code counts as found.
                    if (oDBManager.GetFieldValue(
                        "TRANSMITTAL_TYPE_MSTR", "IS_LCS_MANDATORY", ref iRows,
                        oDsInputParm) == CEnumerator.ReturnCode.ZENDAVO_DBIndexOutBounds)
                    {
                        moBaton.Messages.Add(
                            CMsgManager.GetMessage(
                                CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                                (int)CEnumerator.Transmittal.TransmittalMessageIDs.ZENDAVO_TRANSMITTAL_WRITE_FAIL_TRANS_TYPE, null, 1),
                            string.Empty, -1, -1, string.Empty, 1, null);
                        bFlag = false;
                    }
                    else if (iRows == 1)
                    {
                        // Only a stored value of exactly 1 makes the LCS code mandatory. From here
                        // on, iRows is free and is reused for mail user category values.
                        bIsLCSMandatory = true;
                    }

                }


                // DISTRIBUTION_LIST_ID validation check
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("DISTRIBUTION_LIST_ID"))
                {
                    // A null or empty DISTRIBUTION_LIST_ID leaves iDistributionListID at -1, and
                    // the existence check is skipped. Text that does not parse becomes 0 through
                    // TryParse, so it is still checked. For example, "abc" leads to a lookup of
                    // list 0 in DISTRIBUTION_LIST_MSTR.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DISTRIBUTION_LIST_ID"] != DBNull.Value &&
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["DISTRIBUTION_LIST_ID"].ToString().Length > 0)
                    {
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DISTRIBUTION_LIST_ID"].ToString(),
                            out iDistributionListID);
                    }

                    if (iDistributionListID != -1)
                    {
                        oDsInputParm = new DataSet();
                        CSQLManager.MakeParm(ref oDsInputParm, "DIST_LIST_ID",
                            CEnumerator.DBManager.DataTypes.ZENDAVO_inWRENCH_INT, iDistributionListID.ToString());
                        // The list must exist as a row in DISTRIBUTION_LIST_MSTR. A row count of
                        // zero or below is rejected.
                        if (oDBManager.GetRowCount("DISTRIBUTION_LIST_MSTR", "DIST_LIST_ID", oDsInputParm) <= 0)
                        {
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(
                                    CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                                    (int)CEnumerator.Transmittal.TransmittalMessageIDs
                                        .ZENDAVO_TRANSMITTAL_WRITE_FAIL_DISTRIBUTIONLIST_INVALID, null, 1), string.Empty,
                                -1,
                                -1, string.Empty, 1, null);
                            bFlag = false;
                        }
                    }
                }

                // LCS_CODE validation check
                sLCSCode = oDsInput.Tables["INPUT_MAIN"].Rows[0]["LCS_CODE"].ToString();
                // An LCS code, when given, is checked against the lifecycle master. An empty code
                // is an error only when the type makes it mandatory (see the else branch).
                if (sLCSCode.Length > 0)
                {
                    // The two engineering change notice categories skip all LCS code checks, so
                    // any supplied code is accepted for them.
                    if (iTransType != (int)CEnumerator.Transmittal.Category.ECNOTICE_TYPE &&
                        iTransType != (int)CEnumerator.Transmittal.Category.ENGINEERING_CHANGE_NOTICE_TYPE)
                    {
                        // For a project transmittal, this records whether the code is one of the
                        // project's own lifecycle statuses in ORDER_LCS. The record only decides
                        // which message is shown when the global lookup fails.
                        if (iRowCount > 0)
                        {
                            oDsInputParm = new DataSet();
                            CSQLManager.MakeParm(ref oDsInputParm, "STATUS_CODE",
                                CEnumerator.DBManager.DataTypes.ZENDAVO_inWRENCH_CHAR, sLCSCode);
                            if (oDBManager.GetRowCount("ORDER_LCS", "STATUS_CODE", oDsInputParm) > 0)
                            {
                                bIsProjectFlag = true;
                            }
                        }

                        // Set back to -1 right before the lookup, so that the comparison below
                        // starts from a known marker and no earlier value is carried over.
                        iIsRevisionRequired = -1;
                        oDsInputParm = new DataSet();
                        CSQLManager.MakeParm(ref oDsInputParm, "STATUS_CODE",
                            CEnumerator.DBManager.DataTypes.ZENDAVO_inWRENCH_CHAR, sLCSCode);
                        oDBManager.GetFieldValue("LIFECYCLE_STATUS_MASTER", "STATUS_TYPE", ref iIsRevisionRequired,
                            oDsInputParm);
                        // The two tests together mean "STATUS_TYPE is at least NONE", which is
                        // treated as a status found in LIFECYCLE_STATUS_MASTER. Values below NONE,
                        // such as the -1 marker, go to the else branch as an unknown code.
                        if (iIsRevisionRequired > (int)CEnumerator.LifeCycleStatusType.NONE || iIsRevisionRequired == (int)CEnumerator.LifeCycleStatusType.NONE)
                        {
                            // A CIR/ECR transmittal needs an LCS code whose status type is CIR.
                            // Other categories that are not listed accept any found status type.
                            if(iTransType == (int)CEnumerator.Transmittal.Category.CIR_ECR_TYPE && iIsRevisionRequired != (int)CEnumerator.LifeCycleStatusType.CIR)
                            {
                                moBaton.Messages.Add(
                                    CMsgManager.GetMessage(CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                                        (int)CEnumerator.Transmittal.TransmittalMessageIDs
                                            .ZENDAVO_TRANSMITTAL_LCS_CODE_OF_PRODUCTION_STATUS,
                                        null,
                                        1), string.Empty, -1, -1, string.Empty, 1, null);
                                bFlag = false;
                            }
                            else if (iTransType == (int)CEnumerator.Transmittal.Category.CCNOTIFICATION_TYPE && iIsRevisionRequired != (int)CEnumerator.LifeCycleStatusType.CCN)
                            {
                                // In the same way, a change control notification needs a code
                                // whose status type is CCN.
                                moBaton.Messages.Add(
                                    CMsgManager.GetMessage(CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                                        (int)CEnumerator.Transmittal.TransmittalMessageIDs
                                            .ZENDAVO_TRANSMITTAL_LCS_CODE_OF_CCN_STATUS, null,
                                        1), string.Empty, -1, -1, string.Empty, 1, null);
                                bFlag = false;
                            }
                        }
                        else
                        {
                            // The code is not known globally. If the project's own ORDER_LCS list
                            // has it, the message says the code is wrong for this transmittal
                            // type. Otherwise the message says the code does not exist.
                            if (bIsProjectFlag)
                            {
                                moBaton.Messages.Add(
                                CMsgManager.GetMessage(CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL, (int)CEnumerator.Transmittal.TransmittalMessageIDs.ZENDAVO_TRANSMITTAL_LCS_CODE_OF_TRANSMITTAL_TYPE, sNames, 1),
                                    string.Empty, -1, -1, string.Empty, 1, null);
                                bFlag = false;
                            }    
                            else
                            {
                                moBaton.Messages.Add(
                                CMsgManager.GetMessage(CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL, (int)CEnumerator.Transmittal.TransmittalMessageIDs.ZENDAVO_TRANSMITTAL_LCS_CODE_OF_EXIST, null, 1),
                                    string.Empty, -1, -1, string.Empty, 1, null);
                                bFlag = false;
                            }
                        }
                    }
                }
                else
                {
                    // The mandatory flag was set either from the project configuration or from
                    // TRANSMITTAL_TYPE_MSTR, depending on which branch ran above.
                    if (bIsLCSMandatory)
                    {
                        moBaton.Messages.Add(
                            CMsgManager.GetMessage(CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                                (int)CEnumerator.Transmittal.TransmittalMessageIDs
                                    .ZENDAVO_TRANSMITTAL_WRITE_FAIL_LCS_CODE, sNames, 1), string.Empty, -1, -1,
                            string.Empty, 1, null);
                        bFlag = false;
                    }
                }

                // When recipients are added, at least one must have the CC_USER category.
                // Otherwise the primary contact message is raised. An empty or missing add table
                // skips this rule.
                if (oDsInput.Tables.Contains("INPUT_TRANS_MAIL_DETAILS_ADD") &&
                    oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"].Rows.Count > 0)
                {
                    DataTable tempdata = oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"];
                    string query = "USER_CATEGORY =  ";
                    // iRows is reused here to hold the numeric CC_USER category, which is appended
                    // to the filter text as an integer.
                    iRows = (int)CTransmittal.e_MailUserType.CC_USER;
                    oPrimaryContactRows = tempdata.Select(query + iRows);
                    if (oPrimaryContactRows == null || oPrimaryContactRows.Length < 1)
                    {
                        bFlag = false;
                        moBaton.Messages.Add(
                            CMsgManager.GetMessage(CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                                (int)CEnumerator.Transmittal.TransmittalMessageIDs.ZENDAVO_TRANSMITTAL_WRITE_FAIL_PRIMARY,
                                null, 1),
                            string.Empty, -1, -1,
                            string.Empty, 1, null);
                    }
                }

                // Each row of the add table is sorted into one of two lists, known users and other
                // login names. Both lists are built as comma-separated strings of marker-wrapped
                // names, so a later Contains test matches whole names only. For example, "bob"
                // does not match inside "bobby". The known-user list is then counted in the
                // database.
                oUtility = new CUtility(ref moBaton);
                sLoginNames = new List<string>();

                for (i = 0; i < oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"].Rows.Count; i++)
                {
                    // Raw, untrimmed login names of every row, valid or not, are collected for the
                    // project-resource check further down.
                    sLoginNames.Add(oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"].Rows[i]["LOGIN_NAME"].ToString());
                    if (!oUtility.IsValidUser(oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"]
                        .Rows[i]["LOGIN_NAME"].ToString().Trim()))
                    {
                        // IsValidUser can leave its own message on the baton. When any message
                        // from that process is present, the newest message is removed, so a login
                        // name that is not a known user does not raise an error at this point.
                        if (moBaton.Messages.MessageDetails.Exists(x => x.ProcessDesc == "IsValidUser"))
                        {
                            moBaton.Messages.Remove(moBaton.Messages[moBaton.Messages.Count - 1]);
                        }

                        // Login names that are not known users are kept trimmed and not passed
                        // through CompileSQL. This list is used only to detect repeats within the
                        // add table.
                        if (sOtherUserLoginNamesAdd.Length == 0)
                        {
                            sOtherUserLoginNamesAdd =
                                "*_ZENDAVO_SINGLE_QUOTES_*" +
                                oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"].Rows[i]["LOGIN_NAME"].ToString()
                                    .Trim() + "*_ZENDAVO_SINGLE_QUOTES_*";
                        }
                        else if (sOtherUserLoginNamesAdd.Contains("*_ZENDAVO_SINGLE_QUOTES_*" +
                                                                  oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"]
                                                                      .Rows[i]["LOGIN_NAME"].ToString().Trim() +
                                                                  "*_ZENDAVO_SINGLE_QUOTES_*")
                                 && !bDuplicate)
                        {
                            // A repeated login name that is not a known user raises the duplicate
                            // message once. bDuplicate then stops any further duplicate messages
                            // in this call.
                            bFlag = false;
                            bDuplicate = true;
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(
                                    CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                                    (int)CEnumerator.Transmittal.TransmittalMessageIDs
                                        .ZENDAVO_TRANSMITTAL_WRITE_FAIL_DUPLICATE, null, 1), string.Empty, -1, -1,
                                string.Empty, 1, null);
                        }
                        else if (!sOtherUserLoginNamesAdd.Contains("*_ZENDAVO_SINGLE_QUOTES_*" +
                                                                   oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"]
                                                                       .Rows[i]["LOGIN_NAME"].ToString().Trim() +
                                                                   "*_ZENDAVO_SINGLE_QUOTES_*"))
                        {
                            // The first time a name is seen, it is appended to the list. A repeat
                            // after bDuplicate is set matches neither branch and is silently
                            // ignored.
                            sOtherUserLoginNamesAdd = sOtherUserLoginNamesAdd + ',' +
                                                      "*_ZENDAVO_SINGLE_QUOTES_*" + oDsInput
                                                          .Tables["INPUT_TRANS_MAIL_DETAILS_ADD"].Rows[i]["LOGIN_NAME"]
                                                          .ToString().Trim() + "*_ZENDAVO_SINGLE_QUOTES_*";
                        }
                    }
                    else
                    {
                        // Known users are stored in the N-prefixed marker form after CompileSQL.
                        // This string is passed unchanged as the parameter to the user count query
                        // below.
                        if (sUsersLoginNamesAdd.Length == 0)
                        {
                            sUsersLoginNamesAdd =
                                "N*_ZENDAVO_SINGLE_QUOTES_*" + oTools.CompileSQL(oDsInput
                                    .Tables["INPUT_TRANS_MAIL_DETAILS_ADD"].Rows[i]["LOGIN_NAME"].ToString()) +
                                "*_ZENDAVO_SINGLE_QUOTES_*";
                        }
                        else
                        {
                            // The first repeat of a known user raises the publisher message, and
                            // continue skips the count increment. The count below therefore counts
                            // each distinct known user once.
                            if (sUsersLoginNamesAdd.Contains("N*_ZENDAVO_SINGLE_QUOTES_*" +
                                                             oTools.CompileSQL(oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"].Rows[i]
                                                                 ["LOGIN_NAME"].ToString()) +
                                                             "*_ZENDAVO_SINGLE_QUOTES_*") && !bDuplicate)
                            {
                                bFlag = false;
                                bDuplicate = true;
                                moBaton.Messages.Add(
                                    CMsgManager.GetMessage(CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                                        (int)CEnumerator.Transmittal.TransmittalMessageIDs
                                            .ZENDAVO_TRANSMITTAL_WRITE_FAIL_PUBLISHER, null, 1), string.Empty,
                                    -1,
                                    -1, string.Empty, 1, null);
                                continue;
                            }

                            // Later repeats, after bDuplicate is set, are skipped in the same way
                            // but with no message.
                            if (sUsersLoginNamesAdd.Contains("N*_ZENDAVO_SINGLE_QUOTES_*" +
                                                             oTools.CompileSQL(oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"].Rows[i]
                                                                 ["LOGIN_NAME"].ToString()) +
                                                             "*_ZENDAVO_SINGLE_QUOTES_*"))
                            {
                                continue;
                            }

                            sUsersLoginNamesAdd = sUsersLoginNamesAdd + ',' + "N*_ZENDAVO_SINGLE_QUOTES_*" +
                                                  oTools.CompileSQL(oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"].Rows[i]["LOGIN_NAME"]
                                                      .ToString()) +
                                                  "*_ZENDAVO_SINGLE_QUOTES_*";
                        }

                        // Counts distinct known users added to the list. For example, rows alice,
                        // bob, alice give a list of two names and a count of 2.
                        iKeyUserCount = iKeyUserCount + 1;
                    }
                }

                // The database must count as many users for the list as were collected. A mismatch
                // means at least one name passed IsValidUser but is not in the user master, and
                // the not-master message is raised.
                if (sUsersLoginNamesAdd.Length > 0)
                {
                    sParameters = new List<string>();
                    sParameters.Add(sUsersLoginNamesAdd);
                    sError = CSQLManager.GetSQL(CEnumerator.Modules.ZENDAVO_BIZ_FILE_FOLDER,
                        (int)CEnumerator.Files.FileMessageIDs.ZENDAVO_BIZ_SQL_GET_USER_COUNT,
                        sParameters);

                    oDataset = new DataSet();
                    oDataset = oDBManager.GetData(sError, false);
                    // The first cell of the result is compared as text with the count. For
                    // example, a count of 3 and a result of "2" fails. If no result row comes
                    // back, the rule is skipped.
                    if (oDataset != null && oDataset.Tables.Count > 0 && oDataset.Tables[0].Rows.Count > 0 &&
                        !oDataset.Tables[0].Rows[0][0].ToString().Equals(iKeyUserCount.ToString()))
                    {
                        bFlag = false;
                        moBaton.Messages.Add(
                            CMsgManager.GetMessage(
                                CEnumerator.Modules.ZENDAVO_BIZ_FILE_FOLDER,
                                (int)CEnumerator.Files.FileMessageIDs.ZENDAVO_MSG_TRANS_MAIL_DETAILS_NOT_MASTER, null, 1),
                            string.Empty,
                            -1, -1, string.Empty, 1, null);
                    }
                }

                // CC and NOTIFY recipients are checked together. One login name may appear only
                // once across both categories, even if the two rows have different categories.
                if (oDsInput.Tables.Contains("INPUT_TRANS_MAIL_DETAILS_ADD") &&
                    oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"].Rows.Count > 0)
                {
                    oDataRows = null;
                    DataTable tempdata = oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"];
                    string query = "USER_CATEGORY =  ";
                    string query2 = " OR USER_CATEGORY =  ";
                    iRows = (int)CTransmittal.e_MailUserType.CC_USER;
                    string item = iRows.ToString();
                    iRows = (int)CTransmittal.e_MailUserType.NOTIFY_USER;
                    oDataRows = tempdata.Select(query + item + query2 + iRows);

                    if (oDataRows.Length != 0)
                    {
                        DataSet dds = new DataSet();
                        // Merging the selected rows into an empty DataSet builds a table with the
                        // add table's schema that holds only those rows. The copy is then
                        // de-duplicated by LOGIN_NAME.
                        dds.Merge(oDataRows);
                        oDataTable = new DataTable();
                        oDataTable = dds.Tables[0].Copy();
                        DataTable dt = new DataTable();
                        DataView dv = oDataTable.DefaultView;
                        // ToTable with distinct true keeps one row for each LOGIN_NAME. For
                        // example, alice as CC and alice as NOTIFY gives 1 distinct row against 2
                        // rows, which is flagged, unless a duplicate message was already raised.
                        dt = dv.ToTable(true, "LOGIN_NAME");
                        if (dt.Rows.Count != oDataTable.Rows.Count && !bDuplicate)
                        {
                            bFlag = false;
                            bDuplicate = true;
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(
                                    CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                                    (int)CEnumerator.Transmittal.TransmittalMessageIDs
                                        .ZENDAVO_TRANSMITTAL_WRITE_FAIL_PUBLISHER, null,
                                    1), string.Empty, -1, -1, string.Empty, 1, null);
                        }
                    }

                    oDataRows = null;
                    tempdata = oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"];
                    query = "USER_CATEGORY = ";

                    // OTHER_USER rows are de-duplicated separately. A login name that is both
                    // OTHER and CC is not caught by this pair of checks.
                    iRows = (int)CTransmittal.e_MailUserType.OTHER_USER;
                    oDataRows = tempdata.Select(query + iRows);
                    if (oDataRows.Length != 0)
                    {
                        DataSet dds = new DataSet();
                        dds.Merge(oDataRows);
                        oDataTable = new DataTable();
                        oDataTable = dds.Tables[0].Copy();
                        DataTable dt = new DataTable();
                        DataView dv = oDataTable.DefaultView;
                        dt = dv.ToTable(true, "LOGIN_NAME");
                        if (dt.Rows.Count != oDataTable.Rows.Count && !bDuplicate)
                        {
                            bFlag = false;
                            bDuplicate = true;
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(
                                    CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                                    (int)CEnumerator.Transmittal.TransmittalMessageIDs
                                        .ZENDAVO_TRANSMITTAL_WRITE_FAIL_PUBLISHER, null,
                                    1), string.Empty, -1, -1, string.Empty, 1, null);
                        }
                    }
                }


                // For non-legacy project transmittals, every added recipient must be a resource of
                // the project. iRowCount still holds the project ID here. Any message comes from
                // IsProjectResource; this method only clears bFlag.
                if (iIsLegacy == 0 && sLoginNames != null && sLoginNames.Count > 0 && iRowCount > 0)
                {
                    if (!new CProjects(ref moBaton).IsProjectResource(sLoginNames, iRowCount))
                        bFlag = false;
                }

                // The accumulators are reset so that the update table is counted on its own.
                // bDuplicate is not reset, so a duplicate already reported for the add table
                // silences duplicate messages for updates.
                sUsersLoginNamesAdd = string.Empty;
                sOtherUserLoginNamesAdd = string.Empty;
                iKeyUserCount = 0;
                oUtility = new CUtility(ref moBaton);
                sLoginNames = new List<string>();

                // Rows to update get the same known/other sorting as the add rows. Known users are
                // wrapped without the N prefix, and the count query is run against this
                // transmittal's existing recipients.
                if (oDsInput.Tables.Contains("INPUT_TRANS_MAIL_DETAILS_UPDATE") &&
                    oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_UPDATE"].Rows.Count > 0)
                {
                    for (i = 0; i < oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_UPDATE"].Rows.Count; i++)
                    {
                        sLoginNames.Add(oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_UPDATE"].Rows[i]["LOGIN_NAME"]
                            .ToString());
                        if (!oUtility.IsValidUser(oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_UPDATE"]
                            .Rows[i]["LOGIN_NAME"].ToString().Trim()))
                        {
                            if (moBaton.Messages.MessageDetails.Exists(x => x.ProcessDesc == "IsValidUser"))
                            {
                                moBaton.Messages.Remove(moBaton.Messages[moBaton.Messages.Count - 1]);
                            }

                            if (sOtherUserLoginNamesAdd.Length == 0)
                            {
                                sOtherUserLoginNamesAdd =
                                    "*_ZENDAVO_SINGLE_QUOTES_*" +
                                    oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_UPDATE"].Rows[i]["LOGIN_NAME"].ToString()
                                        .Trim() + "*_ZENDAVO_SINGLE_QUOTES_*";
                            }
                            else if (sOtherUserLoginNamesAdd.Contains("*_ZENDAVO_SINGLE_QUOTES_*" +
                                                                      oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_UPDATE"]
                                                                          .Rows[i]["LOGIN_NAME"].ToString().Trim() +
                                                                      "*_ZENDAVO_SINGLE_QUOTES_*")
                                     && !bDuplicate)
                            {
                                bFlag = false;
                                bDuplicate = true;
                                moBaton.Messages.Add(
                                    CMsgManager.GetMessage(
                                        CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                                        (int)CEnumerator.Transmittal.TransmittalMessageIDs
                                            .ZENDAVO_TRANSMITTAL_WRITE_FAIL_DUPLICATE, null, 1), string.Empty, -1, -1,
                                    string.Empty, 1, null);
                            }
                            else if (!sOtherUserLoginNamesAdd.Contains("*_ZENDAVO_SINGLE_QUOTES_*" +
                                                                       oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_UPDATE"]
                                                                           .Rows[i]["LOGIN_NAME"].ToString().Trim() +
                                                                       "*_ZENDAVO_SINGLE_QUOTES_*"))
                            {
                                sOtherUserLoginNamesAdd = sOtherUserLoginNamesAdd + ',' +
                                                          "*_ZENDAVO_SINGLE_QUOTES_*" + oDsInput
                                                              .Tables["INPUT_TRANS_MAIL_DETAILS_UPDATE"].Rows[i]["LOGIN_NAME"]
                                                              .ToString().Trim() + "*_ZENDAVO_SINGLE_QUOTES_*";
                            }
                        }
                        else
                        {
                            if (sUsersLoginNamesAdd.Length == 0)
                            {
                                // A repeat of a known user in the update table is skipped without
                                // a message. It is neither counted nor added to the list again.
                                sUsersLoginNamesAdd =
                                    "*_ZENDAVO_SINGLE_QUOTES_*" + oTools.CompileSQL(oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_UPDATE"]
                                        .Rows[i]["LOGIN_NAME"].ToString()) + "*_ZENDAVO_SINGLE_QUOTES_*";
                            }
                            else
                            {
                                if (sUsersLoginNamesAdd.Contains("*_ZENDAVO_SINGLE_QUOTES_*" +
                                                                 oTools.CompileSQL(oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_UPDATE"]
                                                                     .Rows[i]["LOGIN_NAME"].ToString()) +
                                                                 "*_ZENDAVO_SINGLE_QUOTES_*"))
                                {
                                    continue;
                                }

                                sUsersLoginNamesAdd = sUsersLoginNamesAdd + ',' +
                                                      "*_ZENDAVO_SINGLE_QUOTES_*" + oTools.CompileSQL(oDsInput
                                                          .Tables["INPUT_TRANS_MAIL_DETAILS_UPDATE"].Rows[i]["LOGIN_NAME"]
                                                          .ToString()) + "*_ZENDAVO_SINGLE_QUOTES_*";
                            }

                            iKeyUserCount = iKeyUserCount + 1;
                        }
                    }

                    // The query receives the wrapped name list and the transmittal ID. It runs
                    // whenever the update table has rows, even if no known users were collected.
                    sParameters = null;
                    sParameters = new List<string>();
                    sParameters.Add(sUsersLoginNamesAdd);
                    sParameters.Add(iTransID.ToString());
                    sError = CSQLManager.GetSQL(CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                        (int)CEnumerator.Transmittal.TransmittalMessageIDs.ZENDAVO_SQL_GET_TRANSMITTALS_USER_COUNT,
                        sParameters);

                    oDataset = null;
                    oDataset = new DataSet();
                    oDataset = oDBManager.GetData(sError, false);

                    // The stored count must equal the number of distinct known users collected.
                    // Otherwise some updated recipient does not belong to this transmittal, and
                    // the invalid message is raised.
                    if (oDataset != null && oDataset.Tables.Count > 0 && oDataset.Tables[0].Rows.Count > 0)
                    {
                        if (!oDataset.Tables[0].Rows[0][0].ToString().Equals(iKeyUserCount.ToString()))
                        {
                            bFlag = false;
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(
                                    CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                                    (int)CEnumerator.Transmittal.TransmittalMessageIDs
                                        .ZENDAVO_TRANSMITTAL_WRITE_FAIL_INVALID, null,
                                    1), string.Empty, -1, -1, string.Empty, 1, null);
                        }
                    }

                    // Updated recipients must also be project resources under the same conditions
                    // as added ones.
                    if (iIsLegacy == 0 && sLoginNames != null && sLoginNames.Count > 0 && iRowCount > 0)
                    {
                        if (!new CProjects(ref moBaton).IsProjectResource(sLoginNames, iRowCount))
                            bFlag = false;
                    }
                }

                // Validate rows to remove
                sUsersLoginNamesAdd = string.Empty;
                iKeyUserCount = 0;
                // Every login name to remove is wrapped and joined, with no filtering by user
                // validity, and then counted among the transmittal's recipients.
                if (oDsInput.Tables.Contains("INPUT_TRANS_MAIL_DETAILS_REMOVE") &&
                    oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_REMOVE"].Rows.Count > 0)
                {
                    for (i = 0; i < oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_REMOVE"].Rows.Count; i++)
                    {
                        if (sUsersLoginNamesAdd.Length == 0)
                        {
                            sUsersLoginNamesAdd =
                                "*_ZENDAVO_SINGLE_QUOTES_*" + oTools.CompileSQL(oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_REMOVE"]
                                    .Rows[i]["LOGIN_NAME"].ToString().Trim()) + "*_ZENDAVO_SINGLE_QUOTES_*";
                        }
                        else
                        {
                            sUsersLoginNamesAdd = sUsersLoginNamesAdd + ',' + "*_ZENDAVO_SINGLE_QUOTES_*" +
                                                  oTools.CompileSQL(oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_REMOVE"].Rows[i]["LOGIN_NAME"]
                                                      .ToString().Trim()) + "*_ZENDAVO_SINGLE_QUOTES_*";
                        }

                        // The expected count is the number of remove rows, including any repeats.
                        // For example, removing carol and dave expects the query to return "2".
                        iKeyUserCount = i + 1;
                    }

                    sParameters = new List<string>();
                    sParameters.Add(sUsersLoginNamesAdd);
                    sParameters.Add(iTransID.ToString());
                    sError = CSQLManager.GetSQL(CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                        (int)CEnumerator.Transmittal.TransmittalMessageIDs.ZENDAVO_SQL_GET_TRANSMITTALS_USER_COUNT,
                        sParameters);

                    oDataset = new DataSet();
                    oDataset = oDBManager.GetData(sError, false);

                    // A mismatch means at least one name is not a recipient of this transmittal.
                    // If no result row comes back, the rule is skipped.
                    if (oDataset != null && oDataset.Tables.Count > 0 && oDataset.Tables[0].Rows.Count > 0 &&
                        !oDataset.Tables[0].Rows[0][0].ToString().Equals(iKeyUserCount.ToString()))
                    {
                        bFlag = false;
                        moBaton.Messages.Add(
                            CMsgManager.GetMessage(
                                CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                                (int)CEnumerator.Transmittal.TransmittalMessageIDs
                                    .ZENDAVO_TRANSMITTAL_WRITE_FAIL_INVALID,
                                null, 1), string.Empty, -1, -1, string.Empty, 1, null);
                    }
                }

                // The attachments add table is read without a Contains check. Each FILE_ID goes
                // through CompileSQL and is wrapped in markers, building the parameter for the
                // file count query.
                if (oDsInput.Tables["INPUT_TRANS_ATTACHMENTS_ADD"].Rows.Count > 0)
                {
                    for (i = 0; i < oDsInput.Tables["INPUT_TRANS_ATTACHMENTS_ADD"].Rows.Count; i++)
                    {
                        if (sFilesToAdd.Length == 0)
                        {
                            sFilesToAdd =
                                "*_ZENDAVO_SINGLE_QUOTES_*" + oTools.CompileSQL(oDsInput.Tables["INPUT_TRANS_ATTACHMENTS_ADD"].Rows[i]
                                    ["FILE_ID"].ToString()) + "*_ZENDAVO_SINGLE_QUOTES_*";
                        }
                        else
                        {
                            sFilesToAdd = sFilesToAdd + ',' + "*_ZENDAVO_SINGLE_QUOTES_*" +
                                          oTools.CompileSQL(oDsInput.Tables["INPUT_TRANS_ATTACHMENTS_ADD"].Rows[i]
                                              ["FILE_ID"].ToString()) + "*_ZENDAVO_SINGLE_QUOTES_*";
                        }

                        // The expected count is the number of rows. For example, three rows expect
                        // a result of "3".
                        iFileCount = i + 1;
                    }

                    sParameters = null;
                    sParameters = new List<string>();
                    sParameters.Add(sFilesToAdd);
                    // This count query is taken from the ZENDAVO_BIZ_TRANSMITTAL module and takes
                    // no transmittal ID, so it checks only that the files exist, not that they
                    // belong to this transmittal.
                    sError = CSQLManager.GetSQL(CEnumerator.Modules.ZENDAVO_BIZ_TRANSMITTAL,
                        (int)CEnumerator.Transmittal.TransmittalMessageIDs.ZENDAVO_SQL_GET_TRANSMITTALS_FILE_COUNT,
                        sParameters);

                    oDataset = null;
                    oDataset = new DataSet();
                    oDataset = oDBManager.GetData(sError, false);

                    if (oDataset != null && oDataset.Tables.Count > 0 && oDataset.Tables[0].Rows.Count > 0)
                    {
                        // The count is compared as text with the first cell of the result. A
                        // mismatch raises the write-fail message for attachments.
                        if (!oDataset.Tables[0].Rows[0][0].ToString().Equals(iFileCount.ToString()))
                        {
                            bFlag = false;
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(
                                    CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                                    (int)CEnumerator.Transmittal.TransmittalMessageIDs.ZENDAVO_TRANSMITTAL_DOES_WRITE_FAIL,
                                    null, 1), string.Empty,
                                -1, -1, string.Empty, 1, null);
                        }
                    }
                }

                sFilesToAdd = string.Empty;
                iFileCount = 0;
                if (oDsInput.Tables.Contains("INPUT_TRANS_ATTACHMENTS_REMOVE") &&
                    oDsInput.Tables["INPUT_TRANS_ATTACHMENTS_REMOVE"].Rows.Count > 0)
                {
                    for (i = 0; i < oDsInput.Tables["INPUT_TRANS_ATTACHMENTS_REMOVE"].Rows.Count; i++)
                    {
                        // FILE_ID values to remove are parsed to integers and joined without
                        // markers. Text that does not parse becomes 0, which keeps the list
                        // numeric.
                        int.TryParse(oDsInput.Tables["INPUT_TRANS_ATTACHMENTS_REMOVE"].Rows[i]["FILE_ID"].ToString(),
                            out iRemoveFileID);
                        if (sFilesToAdd.Length == 0)
                        {
                            sFilesToAdd = iRemoveFileID.ToString();
                        }
                        else
                        {
                            sFilesToAdd = sFilesToAdd + ',' + iRemoveFileID.ToString();
                        }

                        iFileCount = i + 1;
                    }

                    sParameters = null;
                    sParameters = new List<string>();
                    sParameters.Add(sFilesToAdd);
                    // Here the transmittal ID is passed, so every file to remove must be attached
                    // to this transmittal. The expected count is again the row count.
                    sParameters.Add(iTransID.ToString());
                    sError = CSQLManager.GetSQL(CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                        (int)CEnumerator.Transmittal.TransmittalMessageIDs.ZENDAVO_SQL_GET_FILES_COUNT_REMOVE,
                        sParameters);

                    oDataset = null;
                    oDataset = new DataSet();
                    oDataset = oDBManager.GetData(sError, false);
                    if (oDataset != null && oDataset.Tables.Count > 0 && oDataset.Tables[0].Rows.Count > 0)
                    {
                        if (!oDataset.Tables[0].Rows[0][0].ToString().Equals(iFileCount.ToString()))
                        {
                            bFlag = false;
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(
                                    CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                                    (int)CEnumerator.Transmittal.TransmittalMessageIDs
                                        .ZENDAVO_TRANSMITTAL_WRITE_FAIL_FILES,
                                    sNames, 1),
                                string.Empty, -1, -1, string.Empty, 1, null);
                        }
                    }
                }
                
                // Check for TRANSMITTAL_DISTRIBUTION_OPTION
                iRevisionDocTypes = new List<int>();
                // The transmittal's current doc types are reloaded with the same query that served
                // as table 1 above. For a new transmittal, ID 0 is passed.
                sParameters = new List<string>();
                sParameters.Add(iTransID.ToString());
                sSQLs = new List<string>();
                sSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                    (int)CEnumerator.Transmittal.TransmittalMessageIDs
                        .ZENDAVO_SQL_GET_TRANSMITTALS_MAIL_DETAILS,
                    sParameters));

                oDataset = new DataSet();
                oDataset = oDBManager.GetData(sSQLs, false);

                if (oDataset != null && oDataset.Tables.Count > 0 && oDataset.Tables[0].Rows.Count > 0)
                {
                    // iRowCount is reused as the loop counter from here on. The project ID it held
                    // is no longer read after this point.
                    for (iRowCount = 0; iRowCount < oDataset.Tables[0].Rows.Count; iRowCount++)
                    {
                        int.TryParse(oDataset.Tables[0].Rows[iRowCount]["DOC_TYPE"].ToString(), out iDocType);
                        iRevisionDocTypes.Add(iDocType);
                    }
                }

                // Removals are processed before additions. Removing a doc type takes it out of
                // iRevisionDocTypes, so the add step below accepts it again. For example, with
                // existing {CAD}, removing CAD and adding CAD passes, while only adding CAD fails.
                if (oDsInput.Tables.Contains("INPUT_TRANS_DISTRIBUTION_OPTION_REMOVE") &&
                    oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_REMOVE"].Rows.Count > 0)
                {
                    for (int j = 0;
                         j < oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_REMOVE"].Rows.Count;
                         j++)
                    {
                        int.TryParse(
                            oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_REMOVE"].Rows[j]["DOC_TYPE"].ToString(),
                            out iDocType);
                        // Only these thirteen doc types, including NOTDEFINED, may be removed or
                        // added as distribution options.
                        if (iDocType != (int)CEnumerator.DocType.NOTDEFINED &&
                            iDocType != (int)CEnumerator.DocType.STDROUTEMAP &&
                            iDocType != (int)CEnumerator.DocType.CAD &&
                            iDocType != (int)CEnumerator.DocType.ACADPART &&
                            iDocType != (int)CEnumerator.DocType.ACADDIAGRAM &&
                            iDocType != (int)CEnumerator.DocType.ACADXREF &&
                            iDocType != (int)CEnumerator.DocType.PDS &&
                            iDocType != (int)CEnumerator.DocType.PDS_MODEL_FILE &&
                            iDocType != (int)CEnumerator.DocType.ACADMODELBUILDER &&
                            iDocType != (int)CEnumerator.DocType.ACADEXTERNALREF &&
                            iDocType != (int)CEnumerator.DocType.ACADSYMBOLSFILE &&
                            iDocType != (int)CEnumerator.DocType.ACADINDEXDRAWING &&
                            iDocType != (int)CEnumerator.DocType.ACADCOMPONENTDRAWING)
                        {
                            bFlag = false;
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(
                                    CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                                    (int)CEnumerator.Transmittal.TransmittalMessageIDs
                                        .ZENDAVO_TRANSMITTAL_INVALID_DOCTYPE, null,
                                    1), string.Empty, -1, -1, string.Empty, 1, null);
                            // The first doc type that is not allowed ends the loop, so one message
                            // is raised for the whole table.
                            break;
                        }

                        // List.Remove drops only the first matching entry. If the current set held
                        // a doc type twice, one copy would stay and still block a re-add.
                        if (iRevisionDocTypes.Contains(iDocType))
                        {
                            iRevisionDocTypes.Remove(iDocType);
                        }
                    }
                }

                // Each added doc type must be in the same allowed set, and it must not already be
                // in the transmittal's set that is left after removals.
                if (oDsInput.Tables.Contains("INPUT_TRANS_DISTRIBUTION_OPTION_ADD") &&
                    oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_ADD"].Rows.Count > 0)
                {
                    for (int j = 0;
                         j < oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_ADD"].Rows.Count;
                         j++)
                    {
                        int.TryParse(
                            oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_ADD"].Rows[j]["DOC_TYPE"].ToString(),
                            out iDocType);
                        if (iDocType != (int)CEnumerator.DocType.NOTDEFINED &&
                            iDocType != (int)CEnumerator.DocType.STDROUTEMAP &&
                            iDocType != (int)CEnumerator.DocType.CAD &&
                            iDocType != (int)CEnumerator.DocType.ACADPART &&
                            iDocType != (int)CEnumerator.DocType.ACADDIAGRAM &&
                            iDocType != (int)CEnumerator.DocType.ACADXREF &&
                            iDocType != (int)CEnumerator.DocType.PDS &&
                            iDocType != (int)CEnumerator.DocType.PDS_MODEL_FILE &&
                            iDocType != (int)CEnumerator.DocType.ACADMODELBUILDER &&
                            iDocType != (int)CEnumerator.DocType.ACADEXTERNALREF &&
                            iDocType != (int)CEnumerator.DocType.ACADSYMBOLSFILE &&
                            iDocType != (int)CEnumerator.DocType.ACADINDEXDRAWING &&
                            iDocType != (int)CEnumerator.DocType.ACADCOMPONENTDRAWING)
                        {
                            bFlag = false;
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(
                                    CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                                    (int)CEnumerator.Transmittal.TransmittalMessageIDs
                                        .ZENDAVO_TRANSMITTAL_INVALID_DOCTYPE, null,
                                    1), string.Empty, -1, -1, string.Empty, 1, null);
                            break;
                        }

                        // Adding a doc type the transmittal already has is rejected. The loop
                        // stops at the first such row.
                        if (iRevisionDocTypes.Contains(iDocType))
                        {
                            bFlag = false;
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(
                                    CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                                    (int)CEnumerator.Transmittal.TransmittalMessageIDs
                                        .ZENDAVO_TRANSMITTAL_DISTRIBUTION_OPTION_ADD, null, 1),
                                string.Empty, -1, -1,
                                string.Empty, 1, null);
                            break;
                        }
                    }
                }

                // Check for TRANSMITTAL_DISTRIBUTION_OPTION_FILES
                oDistributionOptionDocTypes = new List<Tuple<int, int, int>>();
                // The transmittal's current option files are loaded as (DOC_TYPE, IDOC_ID,
                // FILE_ID) triples. Values that do not parse become 0.
                sParameters = new List<string>();
                sParameters.Add(iTransID.ToString());
                sSQLs = new List<string>();
                sSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                    (int)CEnumerator.Transmittal.TransmittalMessageIDs
                        .ZENDAVO_SQL_GET_TRANSMITTALS_DISTRIBUTION_OPTION_FILE_DETAILS,
                    sParameters));

                oDataset = new DataSet();
                oDataset = oDBManager.GetData(sSQLs, false);

                if (oDataset != null && oDataset.Tables.Count > 0 && oDataset.Tables[0].Rows.Count > 0)
                {
                    for (int j = 0; j < oDataset.Tables[0].Rows.Count; j++)
                    {
                        int.TryParse(oDataset.Tables[0].Rows[j]["DOC_TYPE"].ToString(), out iDocType);
                        int.TryParse(oDataset.Tables[0].Rows[j]["IDOC_ID"].ToString(), out iDistributionOptionsDocId);
                        int.TryParse(oDataset.Tables[0].Rows[j]["FILE_ID"].ToString(),
                            out iDistributionOptionsFileId);
                        oDistributionOptionDocTypes.Add(new Tuple<int, int, int>(iDocType, iDistributionOptionsDocId,
                            iDistributionOptionsFileId));
                    }
                }

                // Removal requests are matched against the triples by how much of the key they
                // supply. Both IDs match one exact triple. Only IDOC_ID matches every triple for
                // that doc type and document. Only FILE_ID matches every triple for that doc type
                // and file. Neither ID removes every triple of the doc type. A request that
                // matches nothing is ignored without a message.
                if (oDsInput.Tables.Contains("INPUT_TRANS_DISTRIBUTION_OPTION_FILES_REMOVE") &&
                    oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_REMOVE"].Rows.Count > 0)
                {
                    for (int j = 0;
                         j < oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_REMOVE"].Rows.Count;
                         j++)
                    {
                        // An IDOC_ID or FILE_ID that is blank or not numeric is treated as 0,
                        // meaning "not given", which selects the broader matching rule.
                        if (!int.TryParse(
                            oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_REMOVE"].Rows[j]["IDOC_ID"]
                                .ToString(), out iDistributionOptionsDocId))
                        {
                            iDistributionOptionsDocId = 0;
                        }

                        if (!int.TryParse(
                            oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_REMOVE"].Rows[j]["FILE_ID"]
                                .ToString(), out iDistributionOptionsFileId))
                        {
                            iDistributionOptionsFileId = 0;
                        }

                        int.TryParse(
                            oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_REMOVE"].Rows[j]["DOC_TYPE"]
                                .ToString(), out iDocType);
                        // The allowed set for option files differs from the one for options:
                        // NOTDEFINED is not accepted, and NCSHTMLREPORT is.
                        if (iDocType != (int)CEnumerator.DocType.STDROUTEMAP &&
                            iDocType != (int)CEnumerator.DocType.CAD &&
                            iDocType != (int)CEnumerator.DocType.ACADPART &&
                            iDocType != (int)CEnumerator.DocType.ACADDIAGRAM &&
                            iDocType != (int)CEnumerator.DocType.ACADXREF &&
                            iDocType != (int)CEnumerator.DocType.PDS &&
                            iDocType != (int)CEnumerator.DocType.PDS_MODEL_FILE &&
                            iDocType != (int)CEnumerator.DocType.ACADMODELBUILDER &&
                            iDocType != (int)CEnumerator.DocType.ACADEXTERNALREF &&
                            iDocType != (int)CEnumerator.DocType.ACADSYMBOLSFILE &&
                            iDocType != (int)CEnumerator.DocType.ACADINDEXDRAWING &&
                            iDocType != (int)CEnumerator.DocType.NCSHTMLREPORT &&
                            iDocType != (int)CEnumerator.DocType.ACADCOMPONENTDRAWING)
                        {
                            bFlag = false;
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(
                                    CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                                    (int)CEnumerator.Transmittal.TransmittalMessageIDs
                                        .ZENDAVO_TRANSMITTAL_INVALID_DOCTYPE_REMOVE, null,
                                    1), string.Empty, -1, -1, string.Empty, 1, null);
                            break;
                        }

                        // Exact match on all three values. continue skips the broader rules below.
                        if (iDistributionOptionsFileId > 0 && iDistributionOptionsDocId > 0)
                        {
                            if (oDistributionOptionDocTypes.Exists(x =>
                                x.Item1 == iDocType && x.Item2 == iDistributionOptionsDocId &&
                                x.Item3 == iDistributionOptionsFileId))
                            {
                                oDistributionOptionDocTypes.RemoveAll(x =>
                                    x.Item1 == iDocType && x.Item2 == iDistributionOptionsDocId &&
                                    x.Item3 == iDistributionOptionsFileId);
                                continue;
                            }
                        }

                        // Document given, no file: every file of that document under the doc type
                        // is removed. For example, request (CAD, 10, 0) removes (CAD, 10, 5) and
                        // (CAD, 10, 6).
                        if (iDistributionOptionsFileId == 0 && iDistributionOptionsDocId > 0)
                        {
                            if (oDistributionOptionDocTypes.Exists(x =>
                                x.Item1 == iDocType && x.Item2 == iDistributionOptionsDocId))
                            {
                                oDistributionOptionDocTypes.RemoveAll(x =>
                                    x.Item1 == iDocType && x.Item2 == iDistributionOptionsDocId);
                                continue;
                            }
                        }

                        // File given, no document: every triple with that doc type and file is
                        // removed, whatever its document.
                        if (iDistributionOptionsFileId > 0 && iDistributionOptionsDocId == 0)
                        {
                            if (oDistributionOptionDocTypes.Exists(x =>
                                x.Item1 == iDocType && x.Item3 == iDistributionOptionsFileId))
                            {
                                oDistributionOptionDocTypes.RemoveAll(x =>
                                    x.Item1 == iDocType && x.Item3 == iDistributionOptionsFileId);
                                continue;
                            }
                        }

                        // No IDs: every triple of the doc type is removed.
                        if (iDistributionOptionsFileId == 0 && iDistributionOptionsDocId == 0)
                        {
                            if (oDistributionOptionDocTypes.Exists(x =>
                                x.Item1 == iDocType))
                            {
                                oDistributionOptionDocTypes.RemoveAll(x =>
                                    x.Item1 == iDocType);
                            }
                        }
                    }
                }

                if (oDsInput.Tables.Contains("INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD") &&
                    oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD"].Rows.Count > 0)
                {
                    for (int j = 0;
                         j < oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD"].Rows.Count;
                         j++)
                    {
                        // A numeric IDOC_ID, including 0, must exist in DOC_INFO. A non-numeric
                        // one becomes 0 and is not looked up here; the shape rule below then
                        // judges it.
                        if (int.TryParse(
                            oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD"].Rows[j]["IDOC_ID"]
                                .ToString(), out iDistributionOptionsDocId))
                        {
                            oDsInputParm = new DataSet();
                            CSQLManager.MakeParm(ref oDsInputParm, "IDOC_ID",
                                CEnumerator.DBManager.DataTypes.ZENDAVO_inWRENCH_INT, iDistributionOptionsDocId.ToString());
                            if (oDBManager.GetRowCount("DOC_INFO", "IDOC_ID", oDsInputParm) <= 0)
                            {
                                moBaton.Messages.Add(
                                    CMsgManager.GetMessage(
                                        CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                                        (int)CEnumerator.Transmittal.TransmittalMessageIDs
                                            .ZENDAVO_TRANSMITTAL_AUTHORING_CONTROL_INVALID, null,
                                        1), string.Empty, -1, -1, string.Empty, 1, null);
                                bFlag = false;
                                break;
                            }
                        }

                        // In the same way, a numeric FILE_ID must exist in FILE_INDEX.
                        if (int.TryParse(
                            oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD"].Rows[j]["FILE_ID"]
                                .ToString(), out iDistributionOptionsFileId))
                        {
                            oDsInputParm = new DataSet();
                            CSQLManager.MakeParm(ref oDsInputParm, "FILE_ID",
                                CEnumerator.DBManager.DataTypes.ZENDAVO_inWRENCH_INT, iDistributionOptionsFileId.ToString());
                            if (oDBManager.GetRowCount("FILE_INDEX", "FILE_ID", oDsInputParm) <= 0)
                            {
                                moBaton.Messages.Add(
                                    CMsgManager.GetMessage(
                                        CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                                        (int)CEnumerator.Transmittal.TransmittalMessageIDs
                                            .ZENDAVO_TRANSMITTAL_AUTHORING_CONTROL_INVALID, null,
                                        1), string.Empty, -1, -1, string.Empty, 1, null);
                                bFlag = false;
                                break;
                            }
                        }

                        int.TryParse(
                            oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD"].Rows[j]["DOC_TYPE"].ToString(),
                            out iDocType);
                        // Uses the same allowed set as the removal table, and on failure raises
                        // the same message ID as removal.
                        if (iDocType != (int)CEnumerator.DocType.STDROUTEMAP &&
                            iDocType != (int)CEnumerator.DocType.CAD &&
                            iDocType != (int)CEnumerator.DocType.ACADPART &&
                            iDocType != (int)CEnumerator.DocType.ACADDIAGRAM &&
                            iDocType != (int)CEnumerator.DocType.ACADXREF &&
                            iDocType != (int)CEnumerator.DocType.PDS &&
                            iDocType != (int)CEnumerator.DocType.PDS_MODEL_FILE &&
                            iDocType != (int)CEnumerator.DocType.ACADMODELBUILDER &&
                            iDocType != (int)CEnumerator.DocType.ACADEXTERNALREF &&
                            iDocType != (int)CEnumerator.DocType.ACADSYMBOLSFILE &&
                            iDocType != (int)CEnumerator.DocType.ACADINDEXDRAWING &&
                            iDocType != (int)CEnumerator.DocType.NCSHTMLREPORT &&
                            iDocType != (int)CEnumerator.DocType.ACADCOMPONENTDRAWING)
                        {
                            bFlag = false;
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(
                                    CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                                    (int)CEnumerator.Transmittal.TransmittalMessageIDs
                                        .ZENDAVO_TRANSMITTAL_INVALID_DOCTYPE_REMOVE, null,
                                    1), string.Empty, -1, -1, string.Empty, 1, null);
                            break;
                        }

                        // && binds tighter than ||, so there are three separate failure cases.
                        // One: no document ID, for any type other than IDIAGRAMFILEONLY or
                        // ACADINDEXDRAWING. Two: no file ID, for any type other than STDROUTEMAP.
                        // Three: a file ID on a STDROUTEMAP row. For example, (CAD, 10, 0) fails
                        // case two, while (STDROUTEMAP, 7, 0) passes all three.
                        if (iDistributionOptionsDocId == 0 &&
                            iDocType != (int)CEnumerator.DocType.IDIAGRAMFILEONLY &&
                            iDocType != (int)CEnumerator.DocType.ACADINDEXDRAWING ||
                            iDistributionOptionsFileId == 0 &&
                            iDocType != (int)CEnumerator.DocType.STDROUTEMAP ||
                            iDistributionOptionsFileId > 0 &&
                            iDocType == (int)CEnumerator.DocType.STDROUTEMAP)
                        {
                            bFlag = false;
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(
                                    CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                                    (int)CEnumerator.Transmittal.TransmittalMessageIDs
                                        .ZENDAVO_TRANSMITTAL_INVALID_DATA, null, 1),
                                string.Empty, -1, -1,
                                string.Empty, 1, null);
                            break;
                        }

                        // A triple that already exists after the removals above is rejected.
                        // Removing and re-adding the same triple in one call therefore passes.
                        if (oDistributionOptionDocTypes.Exists(x =>
                            x.Item1 == iDocType && x.Item2 == iDistributionOptionsDocId &&
                            x.Item3 == iDistributionOptionsFileId))
                        {
                            bFlag = false;
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(
                                    CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                                    (int)CEnumerator.Transmittal.TransmittalMessageIDs
                                        .ZENDAVO_TRANSMITTAL_DISTRIBUTION_OPTION_FILES_ADD,
                                    null, 1), string.Empty, -1, -1,
                                string.Empty, 1, null);
                            break;
                        }
                    }
                }

                // Success is reported only if no check cleared bFlag. All messages added along the
                // way stay on the baton either way.
                if (bFlag)
                    oReturnCode = CEnumerator.ReturnCode.ZENDAVO_Normal;
            }
            catch (Exception ex)
            {
                // The exception text becomes the parameter of the program exception message.
                // oReturnCode keeps its failure value, because the success assignment is the last
                // statement in the try block.
                sNames = new List<string>();
                sNames.Add(ex.Message);
                moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.ZENDAVO_CARRIER_BIZ_TRANSMITTAL,
                        (int)CEnumerator.Transmittal.TransmittalMessageIDs.ZENDAVO_PROGRAM_EXCEPTION, sNames, 1),
                    string.Empty,
                    -1, -1, string.Empty, 1, null);
            }
            finally
            {
                // Runs after normal completion, the early returns and the catch block, so END is
                // always logged. The local references are then released.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                oUtility = null;
                oDataset = null;
                oDsInputParm = null;
                oDataRows = null;
                oPrimaryContactRows = null;
                oDataTable = null;
                sNames = null;
                sParameters = null;
                sSQLs = null;
                transAttributes = null;
            }
            // Reached after the catch or after normal completion. It returns ZENDAVO_Normal only
            // when bFlag stayed true.
            return oReturnCode;
        }
    }
}
