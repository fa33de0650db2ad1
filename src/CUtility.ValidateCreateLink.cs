/*
 * Validates a create-link request held in a DataSet and returns BusinessSuccess, BIZ_WARNING or
 * BusinessFail. Reasons are reported through moBaton messages and through rows added to a
 * PROCESS_DETAILS table on the caller's DataSet. The INPUT_MAIN row and the requested object ids
 * are checked first. Revisions and transmittals are then looked up, and two link-copy queries, one
 * with "=" and one with "<>", supply the files that each chosen option is checked against through
 * CDocument validators. Failures are grouped per object id in two dictionaries and turned into
 * messages and detail rows. bContinue and bProcessDetFilled decide the final result, and i and j
 * are reused across loops.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CUtility
    {
        #region CreateLink
        /// <summary>
        /// Validates a create-link request held in oDsInput and returns BusinessSuccess,
        /// ValidationFail or BusinessFail. BusinessFail is used for input that cannot be processed
        /// at all. ValidationFail means some objects or options could not be copied, but those
        /// failures were written to PROCESS_DETAILS and nothing blocking was found. As a side
        /// effect it may add the PROCESS_DETAILS table and the OBJECT_INT_REV_NO and OBJECT_VER_NO
        /// columns to oDsInput.
        /// </summary>
        private CEnumerator.ReturnCode ValidateCreateLink(DataSet oDsInput)
        {
            // Any early return leaves the result as BusinessFail. It only changes to
            // ValidationFail or BusinessSuccess near the end, after every check has run.
            CEnumerator.ReturnCode oReturn = CEnumerator.ReturnCode.BusinessFail;
            // The diagnostics object shares the baton by reference. Its Init trigger at the top of
            // the try and its End trigger in the finally block bracket every exit path of the
            // method.
            CDiagnostics oWrenchDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CDocument oDocument = null;
            CTools oTools = null;
            // Maps an object id to the distinct display names of the options that had at least one
            // file that could not be copied. In the transmittal branch the id may be a document
            // IDOC_ID or a TRANS_ID, depending on the option.
            Dictionary<int, List<string>> oMessage_Copy_UnsucceedDoc = null;
            // Maps an object id to a small dictionary from a message (126 or 168) to the option
            // display names reported under it. One message per code and object can then carry all
            // the names at once.
            Dictionary<int, Dictionary<CMessage, List<string>>> oMessage_Copy_UnsucceedDistOPtion = null;
            // This is the working entry for the dictionary above. It is first given a fresh
            // dictionary, which is then replaced by the existing entry when the object id already
            // has one.
            Dictionary<CMessage, List<string>> oMessage_Copy_UnsucceedDistOPtionItem;

            // oDs holds one copy-document schema per checked file, and oDsIdoc holds the rows of
            // the requested objects. oDsLinkCopy holds the two result tables of the "=" and "<>"
            // link-copy queries.
            DataSet oDs = null, oDsIdoc = null, oDsLinkCopy = null;
            DataTable oDT = null;
            DataRow[] oDrCopy = null;
            DataRow oDrCopyLink = null;
            // Both dates are assigned only by the TryParse calls of the expiry check and are not
            // read outside it.
            DateTime dtExpiryDate, dtCurrDate;

            // sIDOC_IDs carries the display name of the option being handled. ssw holds the joined
            // option values, sDistIDs the joined requested object ids, and sProcessDetProcessAs
            // the label written into every process detail row.
            string sIDOC_IDs = string.Empty, ssw = string.Empty, sDistIDs = string.Empty, sProcessDetProcessAs = "Create Link";
            List<int> oDistIDs = null;
            List<string> oReplacements = null, oLinkCopyList = null, oRepl = null;
            // iEnableOtp and iAllowExternalAccess stay at -1 when their input is blank, and the
            // OTP rule below relies on that. i and j are general counters, but inside the revision
            // loops j also holds the current revision id.
            int iProcessId = -1, i = -1, j = -1, iEnableOtp = -1, iAllowExternalAccess = -1;
            // bContinue starts true and is only ever cleared. bProcessDetFilled is set whenever a
            // validator failure has been written to PROCESS_DETAILS, and the final steps read both
            // flags to choose between BIZ_WARNING and BusinessSuccess.
            bool bContinue = true, bProcessDetFilled = false, bCanCopy = false, bCanView = false;

            try
            {
                oWrenchDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Init);
                // Checks the minimum input shape. INPUT_MAIN is read by name and must exist with
                // at least one row. Its OBJECT_TYPE must parse as an int. Only the first row of
                // INPUT_MAIN is ever used.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(), out int iObjTypeID))
                {
                    // Message 2 is also used below for an object type that is negative or not
                    // handled. The result returned here is still the initial BusinessFail.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 2), "", -1, -1, "", (int)CEnumerator.Severity.High);
                    return oReturn;
                }

                // Any result other than BusinessSuccess stops here. No further message is added in
                // this method, so ValidateDataCreateLink is expected to report its own reason.
                if (ValidateDataCreateLink(oDsInput) != CEnumerator.ReturnCode.BusinessSuccess) return oReturn;

                // The helpers are created only after the input has passed the shape and data
                // checks. Each receives moBaton by reference, which is the same variable this
                // method reads its messages from.
                oDBManager = new CDBManager(ref moBaton);
                oDocument = new CDocument(ref moBaton);
                oTools = new CTools(ref moBaton);
                // Both failure dictionaries are local and start empty on every call, so groupings
                // from one request cannot carry into another.
                oMessage_Copy_UnsucceedDoc = new Dictionary<int, List<string>>();
                oMessage_Copy_UnsucceedDistOPtion = new Dictionary<int, Dictionary<CMessage, List<string>>>();

                // The failure paths below write rows into PROCESS_DETAILS by name, so the table
                // must exist before any of them run. The caller's table is kept if it was already
                // supplied.
                if (!oDsInput.Tables.Contains("PROCESS_DETAILS"))
                {
                    oDT = new DataTable();
                    oDT.TableName = "PROCESS_DETAILS";
                    // This call replaces the DataTable created just above. The name set on the
                    // previous line is therefore not what gets added; the name comes from
                    // CreateTableProcessDetails.
                    oDT = oTools.CreateTableProcessDetails();
                    // Because the table is added to oDsInput, the detail rows written below stay
                    // visible to the caller after return, whatever the result.
                    oDsInput.Tables.Add(oDT);
                }
                // When PROCESS_ID does not parse, TryParse sets iProcessId to 0, not to the
                // initial -1. That 0 is then passed into every process detail row.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out iProcessId);

                // 1. Check if ObjectType Exists
                if (iObjTypeID < 0 || !Enum.TryParse(iObjTypeID.ToString(), out CEnumerator.Objects oObjectType))
                {
                    // Enum.TryParse accepts a numeric string even when no member has that value. A
                    // positive number that names no member therefore passes here and reaches the
                    // default case of the switch below.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 2), "", -1, -1, "", (int)CEnumerator.Severity.High);
                    return oReturn;
                }

                // 2. Check Expiry Date
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXPIRY_DATE"].ToString().Length > 0 && DateTime.TryParse(oTools.GetDate(CEnumerator.TimeAccuracy.Time, false, CEnumerator.Utilities.CustomDateFormat.DD_MM_YYYY), out dtCurrDate)
                    && DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXPIRY_DATE"].ToString(), out dtExpiryDate))
                {
                    // A date given with no time part is widened to 23:59:59, so the link stays
                    // valid for the whole of that day. For example, 05/03 00:00:00 becomes 05/03
                    // 23:59:59, and a request made on that same day still passes.
                    if (dtExpiryDate.TimeOfDay == new TimeSpan(0, 0, 0))
                    {
                        // The three Add calls run only when the parsed time of day is exactly
                        // midnight. An input with any time part, even one second past midnight,
                        // keeps its own time.
                        dtExpiryDate = dtExpiryDate.AddHours(23);
                        dtExpiryDate = dtExpiryDate.AddMinutes(59);
                        dtExpiryDate = dtExpiryDate.AddSeconds(59);
                    }

                    // Transmittals are exempt from the past-date check. For every other object
                    // type, an expiry already in the past ends validation at once.
                    if (dtExpiryDate < dtCurrDate && oObjectType != CEnumerator.Objects.Transmittal)
                    {
                        // The expiry check runs only when EXPIRY_DATE is non-blank and both it and
                        // the current time from GetDate parse with DateTime.TryParse. If any of
                        // the three fails, no expiry check is done at all. The comparison is
                        // strict, so an expiry equal to the current time still passes.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 104), "", -1, -1, "", (int)CEnumerator.Severity.High);
                        return oReturn;
                    }
                }

                // 3. OTP
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ENABLE_OTP"].ToString().Length > 0)
                {
                    // A non-numeric value leaves the flag at 0, which counts as "off". A blank
                    // value leaves it at -1.
                    Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ENABLE_OTP"].ToString(), out iEnableOtp);
                }
                // ALLOW_EXTERNAL_ACCESS follows the same pattern as ENABLE_OTP. A blank value
                // keeps -1, a non-numeric value becomes 0, and a number is taken as given.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ALLOW_EXTERNAL_ACCESS"].ToString().Length > 0)
                {
                    Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ALLOW_EXTERNAL_ACCESS"].ToString(), out iAllowExternalAccess);
                }
                // Rule: OTP may be enabled only when external access is allowed. A missing, zero
                // or non-numeric ALLOW_EXTERNAL_ACCESS counts as not allowed.
                if (iEnableOtp == 1 && iAllowExternalAccess <= 0)
                {
                    // For example, ENABLE_OTP "1" with a blank ALLOW_EXTERNAL_ACCESS gives 1 and
                    // -1 and fails with message 120. ENABLE_OTP "2" passes, because only the value
                    // 1 turns the rule on.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 120), "", -1, -1, "", (int)CEnumerator.Severity.High);
                    return oReturn;
                }

                // 4. Duplicate Object Check
                if (oDsInput.Tables["INPUT_LINK_OBJECT_ADD"].Rows.Count > 0)
                {
                    // oDistIDs collects object ids here. Each branch of the switch below creates a
                    // new list and reuses the variable for distribution option values, so after
                    // this point the object ids survive only in sDistIDs.
                    oDistIDs = new List<int>();
                    j = -1;
                    // The loop stops at the first repeated id. For example, rows 12, 40, 12 add 12
                    // and 40, then meet 12 again and return BusinessFail with message 70.
                    for (i = 0; i < oDsInput.Tables["INPUT_LINK_OBJECT_ADD"].Rows.Count; i++)
                    {
                        // An OBJECT_ID that does not parse becomes 0. Two such rows therefore
                        // count as duplicates of each other.
                        Int32.TryParse(oDsInput.Tables["INPUT_LINK_OBJECT_ADD"].Rows[i]["OBJECT_ID"].ToString(), out j);
                        if (!oDistIDs.Contains(j))
                        {
                            oDistIDs.Add(j);
                        }
                        else
                        {
                            oReplacements = new List<string>();
                            oReplacements.Add(oTools.GetObjectDescription(oObjectType, false) + "(s)");
                            // Message 70 names the object type with "(s)" appended. It does not
                            // name the repeated id itself.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 70, oReplacements, 1), "", -1, -1, "", (int)CEnumerator.Severity.High);
                            // A duplicate object id stops validation here. Duplicate distribution
                            // options, by contrast, only set bContinue = false, so every option
                            // can still be reported.
                            return oReturn;
                        }
                    }
                    // This gives a comma-separated id list for the SQL text templates. For
                    // example, object rows 12, 40 and 7 give "12,40,7".
                    sDistIDs = string.Join(",", oDistIDs.ToArray());
                }

                // Only Document_Revision and Transmittal run per-file checks. Document, WIR and
                // RFA keep the outcome of the checks above, and any other parsed type fails.
                switch (oObjectType)
                {
                    case CEnumerator.Objects.Document_Revision:
                        {
                            // The list now holds distinct option values as ints. They are used
                            // both to build the option list for the link-copy queries and to walk
                            // the options of each revision.
                            oDistIDs = new List<int>();
                            // The distribution options are collected as distinct enum ints. A
                            // duplicate or unparseable option adds a message and blocks success,
                            // but the scan goes on to the end of the table.
                            for (i = 0; i < oDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows.Count; i++)
                            {
                                // Enum.TryParse accepts either a member name or a number, so
                                // "Native" and its numeric value both parse. A number that names
                                // no member also parses and is later skipped by the default case
                                // of the option switch.
                                if (Enum.TryParse(oDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows[i]["DISTRIBUTION_OPTION"].ToString(), out CEnumerator.Document.AssociationType oAssociation_Type1))
                                {
                                    if (!oDistIDs.Contains((int)oAssociation_Type1))
                                    {
                                        oDistIDs.Add((int)oAssociation_Type1);
                                    }
                                    else
                                    {
                                        oReplacements = new List<string>();
                                        oReplacements.Add(oTools.GetObjectDescription(oObjectType, false) + "(s)");
                                        // Message 70, the one used for duplicate objects, is
                                        // reused here. A repeated option is therefore reported
                                        // with the object-type wording rather than the option
                                        // name.
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 70, oReplacements, 1), "", -1, -1, "", (int)CEnumerator.Severity.High);
                                        bContinue = false;
                                    }
                                }
                                else
                                {
                                    oReplacements = new List<string>();
                                    oReplacements.Add(oTools.GetObjectDescription(oObjectType, false));
                                    // Message 103 is raised for an option value that Enum.TryParse
                                    // cannot read, such as a blank or an unknown name.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 103, oReplacements, 1), "", -1, -1, "", (int)CEnumerator.Severity.High);
                                    bContinue = false;
                                }
                            }

                            // These two columns are added so the revision and version numbers
                            // looked up below can be written back onto the caller's object rows.
                            if (!oDsInput.Tables["INPUT_LINK_OBJECT_ADD"].Columns.Contains("OBJECT_INT_REV_NO"))
                            {
                                // The columns are added only when they are absent, so a caller
                                // that already supplies them keeps its own column definitions.
                                oDsInput.Tables["INPUT_LINK_OBJECT_ADD"].Columns.Add("OBJECT_INT_REV_NO", typeof(int));
                            }
                            if (!oDsInput.Tables["INPUT_LINK_OBJECT_ADD"].Columns.Contains("OBJECT_VER_NO"))
                            {
                                oDsInput.Tables["INPUT_LINK_OBJECT_ADD"].Columns.Add("OBJECT_VER_NO", typeof(int));
                            }
                            oRepl = new List<string>();
                            oRepl.Add(sDistIDs);
                            // Template 13 of DMS_Document_Master receives the joined object ids.
                            // Later steps read IDOC_ID, DOC_NO, INT_REV_NO and VERSION_NO from the
                            // first table of this result.
                            oDsIdoc = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DMS_Document_Master, 13, oRepl), "IDOC_ID,DOC_NO,INT_REV_NO,VERSION_NO,FILE_ID"));
                            // The lookup must return exactly one row per requested object. A
                            // missing, inaccessible or extra revision fails the whole request with
                            // message 394.
                            if (oDsIdoc != null && oDsIdoc.Tables.Count > 0 && oDsIdoc.Tables[0].Rows.Count > 0 && oDsIdoc.Tables[0].Rows.Count == oDsInput.Tables["INPUT_LINK_OBJECT_ADD"].Rows.Count)
                            {
                                // This pass only copies revision and version numbers back onto the
                                // input rows. bCanCopy and bCanView are reset here but are not
                                // evaluated in this loop.
                                for (int x = 0; x < oDsIdoc.Tables[0].Rows.Count; x++)
                                {
                                    bCanCopy = false;
                                    bCanView = false;
                                    // j is reused to hold the current IDOC_ID. An IDOC_ID that
                                    // cannot be read becomes 0.
                                    Int32.TryParse(oDsIdoc.Tables[0].Rows[x]["IDOC_ID"].ToString(), out j);
                                    // The id comes from the database, and Select is a DataTable
                                    // expression filter. Only the first matching input row
                                    // receives the numbers, which is safe because ids were made
                                    // unique above.
                                    oDrCopy = oDsInput.Tables["INPUT_LINK_OBJECT_ADD"].Select("OBJECT_ID = " + j);
                                    // For example, IDOC_ID 40 builds the filter "OBJECT_ID = 40".
                                    // When an input row has that id, its OBJECT_INT_REV_NO and
                                    // OBJECT_VER_NO take the INT_REV_NO and VERSION_NO of the
                                    // looked-up row.
                                    if (oDrCopy != null && oDrCopy.Length > 0)
                                    {
                                        oDrCopy[0]["OBJECT_INT_REV_NO"] = oDsIdoc.Tables[0].Rows[x]["INT_REV_NO"];
                                        oDrCopy[0]["OBJECT_VER_NO"] = oDsIdoc.Tables[0].Rows[x]["VERSION_NO"];
                                    }
                                }
                            }
                            else
                            {
                                // oReplacements here is whatever the last message step left
                                // behind, or null if no earlier message was built.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DMS_Document_Master, 394, oReplacements, 1), "", -1, -1, "", (int)CEnumerator.Severity.High);
                                // The failed count check only blocks success. Processing continues
                                // into the option checks with whatever oDsIdoc holds.
                                bContinue = false;
                            }

                            // When no option was valid, no link-copy query is run and oDsLinkCopy
                            // stays null. The per-option loop below then has no options to
                            // iterate, so that null result is not read there, and the "<>" step
                            // tests for null first.
                            if (oDistIDs.Count > 0)
                            {
                                // Two queries are built from one template. They differ only in the
                                // third replacement, "=" and then "<>". GetData returns them as
                                // Tables[0] and Tables[1] in that order, and the loops below rely
                                // on that order.
                                ssw = string.Join(",", oDistIDs.ToArray());
                                // oLinkCopyList first holds the SQL texts passed to GetData. Later
                                // it is reused for lists of option names.
                                oLinkCopyList = new List<string>();
                                oReplacements = new List<string>();
                                oReplacements.Add(ssw);
                                oReplacements.Add(sDistIDs);
                                oReplacements.Add("=");
                                // For example, option values 2 and 5 with object ids 12 and 40
                                // give the replacements "2,5", "12,40" and "=" for the first
                                // query. The second query then gets "2,5", "12,40" and "<>".
                                oLinkCopyList.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Utility, 146, oReplacements), "OBJECT_ID, OBJECT_DESC,LINK_OBJECT_ID,LINK_OBJECT_INT_REV_NO, FILE_ID, ASSOCIATION_TYPE, DOC_TYPE"));
                                // The first two replacements, options and ids, are kept. Only the
                                // operator is swapped before the second query is built.
                                oReplacements.RemoveAt(2);
                                oReplacements.Add("<>");
                                oLinkCopyList.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Utility, 146, oReplacements), "OBJECT_ID, OBJECT_DESC,LINK_OBJECT_ID,LINK_OBJECT_INT_REV_NO, FILE_ID, ASSOCIATION_TYPE, DOC_TYPE"));
                                oDsLinkCopy = oDBManager.GetData(oLinkCopyList);
                            }
                            else
                            {
                                oReplacements = new List<string>();
                                oReplacements.Add(oTools.GetObjectDescription(oObjectType, false));
                                // Message 123 is raised when no option row could be read, and this
                                // includes an option table with no rows at all.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 123, oReplacements, 1), "", -1, -1, "", (int)CEnumerator.Severity.High);
                                bContinue = false;
                            }

                            // This walks every revision × chosen option pair. j holds the revision
                            // id and k its internal revision number for the inner loop. This loop
                            // reads oDsIdoc.Tables[0] even when the lookup above failed the
                            // row-count check.
                            for (i = 0; i < oDsIdoc.Tables[0].Rows.Count; i++)
                            {
                                // The revision id and internal revision number come from the
                                // looked-up rows, not from the input. Only revisions that the
                                // lookup returned are checked.
                                Int32.TryParse(oDsIdoc.Tables[0].Rows[i]["IDOC_ID"].ToString(), out j);
                                Int32.TryParse(oDsIdoc.Tables[0].Rows[i]["INT_REV_NO"].ToString(), out int k);
                                // Options are checked in the order they were first listed in the
                                // input, with duplicates already dropped.
                                for (int x = 0; x < oDistIDs.Count; x++)
                                {
                                    bCanCopy = false;
                                    bCanView = false;
                                    // The ids came from parsed enum values, so this re-parse gives
                                    // back the same option.
                                    Enum.TryParse(oDistIDs[x].ToString(), out CEnumerator.Document.AssociationType oAssociationType);
                                    switch (oAssociationType)
                                    {
                                        case CEnumerator.Document.AssociationType.Main:
                                            // sIDOC_IDs holds the display name of the current
                                            // option. It is used as the text that goes into the
                                            // user messages, not as an id list.
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 328));
                                            break;
                                        // Each case only chooses which display text, from messages
                                        // 328 to 335, names the option. The numeric option value
                                        // stays in oAssociationType for the filters and rule
                                        // checks below.
                                        case CEnumerator.Document.AssociationType.Native:
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 329));
                                            break;
                                        case CEnumerator.Document.AssociationType.Associate:
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 330));
                                            break;

                                        case CEnumerator.Document.AssociationType.TradePackage:
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 331));
                                            break;
                                        case CEnumerator.Document.AssociationType.Attachment:
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 332));
                                            break;
                                        case CEnumerator.Document.AssociationType.Markup:
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 333));
                                            break;
                                        case CEnumerator.Document.AssociationType.Model_Folder:
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 334));
                                            break;
                                        case CEnumerator.Document.AssociationType.Vendor:
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 335));
                                            break;

                                        // An option with no display name is skipped for this
                                        // revision and is not reported.
                                        default:
                                            // Inside a switch, continue applies to the enclosing
                                            // option loop. Handling therefore moves on to the next
                                            // option of the same revision.
                                            continue;
                                    }

                                    // These are the link-copy rows from the "=" query that belong
                                    // to this revision, revision number and option.
                                    oDrCopy = oDsLinkCopy.Tables[0].Select("LINK_OBJECT_ID = " + j + " AND LINK_OBJECT_INT_REV_NO = " + k + " AND ASSOCIATION_TYPE = " + (int)oAssociationType);
                                    // For example, revision 12 with internal revision 3 and option
                                    // value 2 is filtered with "LINK_OBJECT_ID = 12 AND
                                    // LINK_OBJECT_INT_REV_NO = 3 AND ASSOCIATION_TYPE = 2". Each
                                    // matching row is one file of that option.
                                    if (oDrCopy != null && oDrCopy.Length > 0)
                                    {
                                        // Each file of the option is checked on its own. The flags
                                        // are reset per file, so a result from the previous file
                                        // cannot carry over.
                                        for (int y = 0; y < oDrCopy.Length; y++)
                                        {
                                            bCanCopy = false;
                                            bCanView = false;
                                            // Attachment, Native, TradePackage and Associate are
                                            // checked through the associated-document copy rule,
                                            // by document type and file. Main, Markup,
                                            // Model_Folder and Vendor are checked through the
                                            // single-file link copy further down.
                                            if (oAssociationType == CEnumerator.Document.AssociationType.Attachment || oAssociationType == CEnumerator.Document.AssociationType.Native || oAssociationType == CEnumerator.Document.AssociationType.TradePackage || oAssociationType == CEnumerator.Document.AssociationType.Associate)
                                            {
                                                // A DOC_TYPE that does not parse leaves oDocType at
                                                // the default value of the enum. The validator is
                                                // still called with that value.
                                                Enum.TryParse(oDrCopy[y]["DOC_TYPE"].ToString(), out CEnumerator.Document.DocumentType oDocType);
                                                // Convert.ToInt32 throws on a blank FILE_ID. That
                                                // exception is caught by the outer catch and turns
                                                // the whole call into BusinessFail.
                                                if (oDocument.ValidateCopyAssoDocument(j, k, oDocType, ref bCanCopy, ref bCanView, null, Convert.ToInt32(oDrCopy[y]["FILE_ID"].ToString())) == CEnumerator.ReturnCode.BusinessFail)
                                                {
                                                    // A hard failure on one file is recorded against
                                                    // that file's object row. The loop then moves to the
                                                    // next file, and this does not set bContinue =
                                                    // false.
                                                    bProcessDetFilled = true;
                                                    // bProcessDetFilled lets the final step return
                                                    // BIZ_WARNING even when no copy failure or option
                                                    // failure was grouped.
                                                    oReplacements = new List<string>();
                                                    oReplacements.Add(sIDOC_IDs);
                                                    // The most recent baton message, presumably added by
                                                    // the failing validator, is appended to message 129
                                                    // so the process detail row carries the underlying
                                                    // reason.
                                                    oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, sProcessDetProcessAs, CEnumerator.Objects.Document_Revision, Convert.ToInt32(oDrCopy[y]["OBJECT_ID"].ToString()), oDrCopy[y]["OBJECT_DESC"].ToString(), CEnumerator.ReturnCode.ValidationFail, Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 129, oReplacements, 1)) + (moBaton.Messages.Count > 0 ? " " + moBaton.Messages[moBaton.Messages.Count - 1] : ""), CMsgManager.GetErrorCode(CEnumerator.Modules.BizLogic_Utility, 129), CEnumerator.ErrorType.Error);
                                                    // continue skips the bCanCopy grouping below. A
                                                    // validator failure is therefore reported only as a
                                                    // process detail row and not also as a non-copyable
                                                    // option.
                                                    continue;
                                                }
                                            }
                                            else if (oAssociationType != CEnumerator.Document.AssociationType.Main && oAssociationType != CEnumerator.Document.AssociationType.Markup && oAssociationType != CEnumerator.Document.AssociationType.Model_Folder && oAssociationType != CEnumerator.Document.AssociationType.Vendor)
                                            {
                                                // With the option set above, this branch cannot be
                                                // reached. Any other option falls through here
                                                // without being checked.
                                                continue;
                                            }
                                            else
                                            {
                                                // A fresh copy-document schema is created for each
                                                // file. ValidateLinkCopyDocument writes CAN_COPY and
                                                // CAN_VIEW back into this same INPUT_MAIN row.
                                                oDs = new DataSet();
                                                // The new DataSet is replaced by the schema that
                                                // GetSchemaCopyDocument returns. Only its INPUT_MAIN
                                                // table is used here.
                                                oDs = oDocument.GetSchemaCopyDocument();

                                                oDrCopyLink = oDs.Tables["INPUT_MAIN"].NewRow();
                                                // Only PROCESS_ID and FILE_ID are filled in. The
                                                // FILE_ID value is copied from the link-copy row as
                                                // it is, with no conversion.
                                                oDrCopyLink["PROCESS_ID"] = iProcessId;
                                                oDrCopyLink["FILE_ID"] = oDrCopy[y]["FILE_ID"];
                                                oDs.Tables["INPUT_MAIN"].Rows.Add(oDrCopyLink);

                                                // Any result other than BusinessSuccess is handled
                                                // like a hard failure of the associated-document
                                                // check. It gets the same message 129 and the same
                                                // kind of process detail row.
                                                if (oDocument.ValidateLinkCopyDocument(oDs) == CEnumerator.ReturnCode.BusinessSuccess)
                                                {
                                                    // Only the value 1 counts as true. A null CAN_COPY
                                                    // or CAN_VIEW makes Convert.ToInt32 throw, which
                                                    // ends up in the outer catch.
                                                    bCanCopy = Convert.ToInt32(oDs.Tables["INPUT_MAIN"].Rows[0]["CAN_COPY"].ToString()) == 1 ? true : false;
                                                    bCanView = Convert.ToInt32(oDs.Tables["INPUT_MAIN"].Rows[0]["CAN_VIEW"].ToString()) == 1 ? true : false;
                                                }
                                                else
                                                {
                                                    bProcessDetFilled = true;
                                                    oReplacements = new List<string>();
                                                    oReplacements.Add(sIDOC_IDs);
                                                    oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, sProcessDetProcessAs, CEnumerator.Objects.Document_Revision, Convert.ToInt32(oDrCopy[y]["OBJECT_ID"].ToString()), oDrCopy[y]["OBJECT_DESC"].ToString(), CEnumerator.ReturnCode.ValidationFail, Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 129, oReplacements, 1)) + (moBaton.Messages.Count > 0 ? " " + moBaton.Messages[moBaton.Messages.Count - 1] : ""), CMsgManager.GetErrorCode(CEnumerator.Modules.BizLogic_Utility, 129), CEnumerator.ErrorType.Error);
                                                    continue;
                                                }
                                            }

                                            // Non-copyable options are grouped per revision id.
                                            // Each option name is kept only once, so repeated
                                            // files of the same option give a single entry in the
                                            // message.
                                            if (!bCanCopy)
                                            {
                                                // The list for a revision is created once and then
                                                // extended in place through the reference the
                                                // dictionary holds. For example, two failing files
                                                // of one option and one failing file of another, all
                                                // on revision 12, leave two names under key 12.
                                                oLinkCopyList = new List<string>();
                                                if (oMessage_Copy_UnsucceedDoc.ContainsKey(j))
                                                {
                                                    oMessage_Copy_UnsucceedDoc.TryGetValue(j, out oLinkCopyList);
                                                    if (!oLinkCopyList.Contains(sIDOC_IDs))
                                                    {
                                                        oLinkCopyList.Add(sIDOC_IDs);
                                                        oMessage_Copy_UnsucceedDoc[j] = oLinkCopyList;
                                                    }
                                                }
                                                else
                                                {
                                                    oLinkCopyList.Add(sIDOC_IDs);
                                                    oMessage_Copy_UnsucceedDoc.Add(j, oLinkCopyList);
                                                }
                                                // Any non-copyable file blocks success. The result
                                                // stays BusinessFail even though the failure details
                                                // are still filled in further down.
                                                bContinue = false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // When no "=" row exists for this revision and option, the
                                        // option name is recorded under message 126 for the
                                        // revision.
                                        oMessage_Copy_UnsucceedDistOPtionItem = new Dictionary<CMessage, List<string>>();
                                        if (oMessage_Copy_UnsucceedDistOPtion.ContainsKey(j))
                                        {
                                            oMessage_Copy_UnsucceedDistOPtion.TryGetValue(j, out oMessage_Copy_UnsucceedDistOPtionItem);
                                            // Each revision keeps one message entry per message
                                            // code. Later option names are appended to the list of
                                            // that existing entry and are not added as new keys.
                                            if (oMessage_Copy_UnsucceedDistOPtionItem.Count(oItem => oItem.Key.Code == CMsgManager.GetErrorCode(CEnumerator.Modules.BizLogic_Utility, 126)) > 0)
                                            {
                                                oLinkCopyList = new List<string>();
                                                // The existing message key is found by its code
                                                // through First, because the CMessage key instance
                                                // is not kept anywhere else.
                                                oMessage_Copy_UnsucceedDistOPtionItem.TryGetValue(oMessage_Copy_UnsucceedDistOPtionItem.First(oItem => oItem.Key.Code == CMsgManager.GetErrorCode(CEnumerator.Modules.BizLogic_Utility, 126)).Key, out oLinkCopyList);
                                                if (!oLinkCopyList.Contains(sIDOC_IDs))
                                                {
                                                    oLinkCopyList.Add(sIDOC_IDs);
                                                    oMessage_Copy_UnsucceedDistOPtionItem[oMessage_Copy_UnsucceedDistOPtionItem.First(oItem => oItem.Key.Code == CMsgManager.GetErrorCode(CEnumerator.Modules.BizLogic_Utility, 126)).Key] = oLinkCopyList;
                                                    oMessage_Copy_UnsucceedDistOPtion[j] = oMessage_Copy_UnsucceedDistOPtionItem;
                                                }
                                            }
                                            else
                                            {
                                                // A revision that already has entries under other
                                                // message codes gets a new 126 entry beside them.
                                                oMessage_Copy_UnsucceedDistOPtionItem.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 126), new List<string> { sIDOC_IDs });
                                                oMessage_Copy_UnsucceedDistOPtion[j] = oMessage_Copy_UnsucceedDistOPtionItem;
                                            }
                                        }
                                        else
                                        {
                                            // For the first missing option of a revision, a new
                                            // item with message 126 and a one-name list is stored
                                            // under j.
                                            oMessage_Copy_UnsucceedDistOPtionItem.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 126), new List<string> { sIDOC_IDs });
                                            oMessage_Copy_UnsucceedDistOPtion.Add(j, oMessage_Copy_UnsucceedDistOPtionItem);
                                        }
                                    }
                                }
                            }

                            //exceptd main
                            if (oDsLinkCopy != null && oDsLinkCopy.Tables.Count > 1 && oDsLinkCopy.Tables[1].Rows.Count > 0)
                            {
                                // Every row of the "<>" query is recorded under message 126
                                // against its LINK_OBJECT_ID. It goes into the same dictionary as
                                // the missing "=" options, so both kinds can end up in one message
                                // per revision.
                                for (i = 0; i < oDsLinkCopy.Tables[1].Rows.Count; i++)
                                {
                                    oMessage_Copy_UnsucceedDistOPtionItem = new Dictionary<CMessage, List<string>>();
                                    // When LINK_OBJECT_ID does not parse, j is 0, and the entry is
                                    // then keyed under revision 0.
                                    Int32.TryParse(oDsLinkCopy.Tables[1].Rows[i]["LINK_OBJECT_ID"].ToString(), out j);
                                    // The row's option is read from ASSOCIATION_TYPE. A value with
                                    // no display case is dropped by the default branch and
                                    // recorded nowhere.
                                    Enum.TryParse(oDsLinkCopy.Tables[1].Rows[i]["ASSOCIATION_TYPE"].ToString(), out CEnumerator.Document.AssociationType oAssociationType);
                                    switch (oAssociationType)
                                    {
                                        case CEnumerator.Document.AssociationType.Main:
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 328));
                                            break;
                                        case CEnumerator.Document.AssociationType.Native:
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 329));
                                            break;
                                        case CEnumerator.Document.AssociationType.Associate:
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 330));
                                            break;

                                        case CEnumerator.Document.AssociationType.TradePackage:
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 331));
                                            break;
                                        case CEnumerator.Document.AssociationType.Attachment:
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 332));
                                            break;
                                        case CEnumerator.Document.AssociationType.Markup:
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 333));
                                            break;
                                        case CEnumerator.Document.AssociationType.Model_Folder:
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 334));
                                            break;
                                        case CEnumerator.Document.AssociationType.Vendor:
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 335));
                                            break;

                                        default:
                                            // This continue moves on to the next "<>" row.
                                            continue;
                                    }

                                    // Merging follows the same rule as in the per-option loop
                                    // above: one 126 entry per revision, with each option name
                                    // added only once.
                                    if (oMessage_Copy_UnsucceedDistOPtion.ContainsKey(j))
                                    {
                                        oMessage_Copy_UnsucceedDistOPtion.TryGetValue(j, out oMessage_Copy_UnsucceedDistOPtionItem);
                                        if (oMessage_Copy_UnsucceedDistOPtionItem.Count(x => x.Key.Code == CMsgManager.GetErrorCode(CEnumerator.Modules.BizLogic_Utility, 126)) > 0)
                                        {
                                            oLinkCopyList = new List<string>();
                                            oMessage_Copy_UnsucceedDistOPtionItem.TryGetValue(oMessage_Copy_UnsucceedDistOPtionItem.First(x => x.Key.Code == CMsgManager.GetErrorCode(CEnumerator.Modules.BizLogic_Utility, 126)).Key, out oLinkCopyList);
                                            if (!oLinkCopyList.Contains(sIDOC_IDs))
                                            {
                                                oLinkCopyList.Add(sIDOC_IDs);
                                                oMessage_Copy_UnsucceedDistOPtionItem[oMessage_Copy_UnsucceedDistOPtionItem.First(x => x.Key.Code == CMsgManager.GetErrorCode(CEnumerator.Modules.BizLogic_Utility, 126)).Key] = oLinkCopyList;
                                                oMessage_Copy_UnsucceedDistOPtion[j] = oMessage_Copy_UnsucceedDistOPtionItem;
                                            }
                                        }
                                        else
                                        {
                                            oMessage_Copy_UnsucceedDistOPtionItem.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 126), new List<string> { sIDOC_IDs });
                                            oMessage_Copy_UnsucceedDistOPtion[j] = oMessage_Copy_UnsucceedDistOPtionItem;
                                        }
                                    }
                                    else
                                    {
                                        oMessage_Copy_UnsucceedDistOPtionItem.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 126), new List<string> { sIDOC_IDs });
                                        oMessage_Copy_UnsucceedDistOPtion.Add(j, oMessage_Copy_UnsucceedDistOPtionItem);
                                    }
                                }
                            }


                            // The copy-failure report takes priority. When any revision has
                            // non-copyable files, the message-126 entries collected above are not
                            // reported in this branch.
                            if (oMessage_Copy_UnsucceedDoc.Count > 0)
                            {
                                // Entries are visited by position with ElementAt. Each visit adds
                                // one message 122 and one process detail row for that revision.
                                for (i = 0; i < oMessage_Copy_UnsucceedDoc.Count; i++)
                                {
                                    oLinkCopyList = new List<string>();
                                    // The newly created list is discarded at once in favour of the
                                    // list stored for the revision.
                                    oLinkCopyList = oMessage_Copy_UnsucceedDoc.ElementAt(i).Value;
                                    oReplacements = new List<string>();
                                    // Several option names are wrapped in brackets. For example,
                                    // ["Native","Markup"] gives "(Native,Markup)", while a single
                                    // name is inserted unchanged.
                                    if (oLinkCopyList.Count > 1)
                                    {
                                        oReplacements.Add("(" + string.Join(",", oLinkCopyList.ToArray()) + ")");
                                    }
                                    else
                                    {
                                        oReplacements.Add(string.Join(",", oLinkCopyList.ToArray()));
                                    }
                                    // When the only failing option is the main document or vendor,
                                    // the " in this …" suffix is dropped from message 122.
                                    if (oLinkCopyList.Count == 1 && (oLinkCopyList[0] == "Main Document" || oLinkCopyList[0] == Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 335))))
                                    {
                                        // The second replacement of message 122 is left empty
                                        // here. The main-document case is matched by the literal
                                        // text "Main Document", and the vendor case by the text of
                                        // message 335.
                                        oReplacements.Add("");
                                    }
                                    else
                                    {
                                        // In every other case the suffix is " in this " followed
                                        // by the description that GetObjectDescription returns for
                                        // a document revision.
                                        oReplacements.Add(" in this " + oTools.GetObjectDescription(CEnumerator.Objects.Document_Revision, false));
                                    }
                                    // Message 122 is built with two replacements: first the option
                                    // name or bracketed list, then the suffix.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 122, oReplacements, 1), "", -1, -1, "", (int)CEnumerator.Severity.High);
                                    // The entry is keyed by revision id, and a key of 0 has no
                                    // matching IDOC row. In that case oDrCopy[0] throws and the
                                    // catch turns the result into BusinessFail.
                                    oDrCopy = oDsIdoc.Tables[0].Select("IDOC_ID = " + oMessage_Copy_UnsucceedDoc.ElementAt(i).Key);
                                    // The detail row takes DOC_NO from the looked-up revision row
                                    // and the text of the message 122 just added. It carries the
                                    // BusinessFail code and error code -1.
                                    oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, sProcessDetProcessAs, CEnumerator.Objects.Document_Revision, oMessage_Copy_UnsucceedDoc.ElementAt(i).Key, oDrCopy[0]["DOC_NO"].ToString(), CEnumerator.ReturnCode.BusinessFail, moBaton.Messages[moBaton.Messages.Count - 1], -1, CEnumerator.ErrorType.Error);
                                }
                            }
                            else if (oMessage_Copy_UnsucceedDistOPtion.Count > 0)
                            {
                                // This branch is reached only when no revision had a non-copyable
                                // file. Each revision entry may hold one or more message codes.
                                for (i = 0; i < oMessage_Copy_UnsucceedDistOPtion.Count; i++)
                                {
                                    oMessage_Copy_UnsucceedDistOPtionItem = new Dictionary<CMessage, List<string>>();
                                    oMessage_Copy_UnsucceedDistOPtionItem = oMessage_Copy_UnsucceedDistOPtion.ElementAt(i).Value;
                                    // j is reused here as an index into the message entries of one
                                    // revision, so it no longer holds an id.
                                    for (j = 0; j < oMessage_Copy_UnsucceedDistOPtionItem.Count; j++)
                                    {
                                        oLinkCopyList = oMessage_Copy_UnsucceedDistOPtionItem.ElementAt(j).Value;
                                        oReplacements = new List<string>();
                                        // A single option name is inserted bare, while two or more
                                        // are joined with commas inside brackets.
                                        if (oLinkCopyList.Count > 1)
                                        {
                                            oReplacements.Add("(" + string.Join(",", oLinkCopyList.ToArray()) + ")");
                                        }
                                        else
                                        {
                                            oReplacements.Add(string.Join(",", oLinkCopyList.ToArray()));
                                        }
                                        CMessage oMsg = oMessage_Copy_UnsucceedDistOPtionItem.ElementAt(j).Key;
                                        // string.Format fills the option list into the message
                                        // text. The same CMessage instance is then added to the
                                        // baton with its text changed.
                                        oMsg.Text = string.Format((string)oMessage_Copy_UnsucceedDistOPtionItem.ElementAt(j).Key, oReplacements.ToArray());
                                        moBaton.Messages.Add(oMessage_Copy_UnsucceedDistOPtionItem.ElementAt(j).Key, "", -1, -1, "", (int)CEnumerator.Severity.High);
                                        // The revision id is the dictionary key. The matching row
                                        // supplies DOC_NO for the detail row, which carries
                                        // ValidationFail and the message's own code.
                                        oDrCopy = oDsIdoc.Tables[0].Select("IDOC_ID = " + oMessage_Copy_UnsucceedDistOPtion.ElementAt(i).Key);
                                        oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, sProcessDetProcessAs, CEnumerator.Objects.Document_Revision, oMessage_Copy_UnsucceedDistOPtion.ElementAt(i).Key, oDrCopy[0]["DOC_NO"].ToString(), CEnumerator.ReturnCode.ValidationFail, moBaton.Messages[moBaton.Messages.Count - 1], oMessage_Copy_UnsucceedDistOPtionItem.ElementAt(j).Key.Code, CEnumerator.ErrorType.Error);

                                    }
                                    // This branch never sets bContinue = false itself. The result
                                    // becomes ValidationFail only when no earlier check has
                                    // already blocked it.
                                    if (bContinue)
                                    {
                                        // The warning is set once per revision entry. Setting it
                                        // again for later entries has no further effect.
                                        oReturn = CEnumerator.ReturnCode.BIZ_WARNING;
                                    }
                                }
                            }
                            else
                            {
                                // The only failures were hard validator failures already written
                                // to PROCESS_DETAILS. They are reported as ValidationFail, not
                                // BusinessFail.
                                if (bProcessDetFilled && bContinue)
                                {
                                    oReturn = CEnumerator.ReturnCode.BIZ_WARNING;
                                }
                            }
                        }
                        break;

                    case CEnumerator.Objects.Transmittal:
                        {
                            // In this branch the list holds transmittal distribution option
                            // values. They are read with the Transmittal.DistributionOption enum,
                            // not the document association enum.
                            oDistIDs = new List<int>();
                            // The same de-duplication as for revisions is used here, but against
                            // the transmittal distribution options.
                            for (int x = 0; x < oDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows.Count; x++)
                            {
                                if (Enum.TryParse(oDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows[x]["DISTRIBUTION_OPTION"].ToString(), out CEnumerator.Transmittal.DistributionOption oDistributionOption1))
                                {
                                    if (!oDistIDs.Contains((int)oDistributionOption1))
                                    {
                                        oDistIDs.Add((int)oDistributionOption1);
                                    }
                                    else
                                    {
                                        oReplacements = new List<string>();
                                        oReplacements.Add(oTools.GetObjectDescription(oObjectType, false) + "(s)");
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 70, oReplacements, 1), "", -1, -1, "", (int)CEnumerator.Severity.High);
                                        bContinue = false;
                                    }
                                }
                                else
                                {
                                    oReplacements = new List<string>();
                                    oReplacements.Add(oTools.GetObjectDescription(oObjectType, false));
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 103, oReplacements, 1), "", -1, -1, "", (int)CEnumerator.Severity.High);
                                    bContinue = false;
                                }
                            }

                            // Template 29 of BizLogic_Transmittal receives the joined requested
                            // ids. Later steps read IDOC_ID, INT_REV_NO, TRANS_ID, TRANS_REF_NO
                            // and DOC_NO from its first table.
                            oReplacements = new List<string>();
                            oReplacements.Add(sDistIDs);
                            // One transmittal may return several rows, one per document. The count
                            // below therefore uses distinct TRANS_ID values and compares them with
                            // the number of requested objects.
                            oDsIdoc = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Transmittal, 29, oReplacements));
                            // When this check fails, oDsIdoc may still be null or empty, yet the
                            // loops below read oDsIdoc.Tables[0]. An exception there becomes
                            // BusinessFail through the catch.
                            if (oDsIdoc == null || oDsIdoc.Tables.Count <= 0 || oDsIdoc.Tables[0].Rows.Count <= 0 || oDsIdoc.Tables[0].DefaultView.ToTable(true, new string[] { "TRANS_ID" }).Rows.Count != oDsInput.Tables["INPUT_LINK_OBJECT_ADD"].Rows.Count)
                            {
                                // For example, requested ids 5 and 7 with rows for transmittal 5
                                // twice and for transmittal 7 once give two distinct TRANS_IDs,
                                // which matches the two requested rows and passes. As in the
                                // revision branch, a failure here blocks success but processing
                                // goes on.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Transmittal, 91), "", -1, -1, "", (int)CEnumerator.Severity.High);
                                bContinue = false;
                            }

                            // Template 147 is used here instead of 146, with the same three
                            // replacements and the same "=" then "<>" order.
                            if (oDistIDs.Count > 0)
                            {
                                ssw = string.Join(",", oDistIDs.ToArray());
                                oLinkCopyList = new List<string>();
                                oReplacements = new List<string>();
                                oReplacements.Add(ssw);
                                oReplacements.Add(sDistIDs);
                                oReplacements.Add("=");
                                oLinkCopyList.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Utility, 147, oReplacements), "OBJECT_ID, OBJECT_DESC,LINK_OBJECT_ID,LINK_OBJECT_INT_REV_NO, FILE_ID, ASSOCIATION_TYPE, DOC_TYPE"));
                                // Only the operator replacement is swapped. The option list and
                                // the id list stay in place for the second query.
                                oReplacements.RemoveAt(2);
                                oReplacements.Add("<>");
                                oLinkCopyList.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Utility, 147, oReplacements), "OBJECT_ID, OBJECT_DESC,LINK_OBJECT_ID,LINK_OBJECT_INT_REV_NO, FILE_ID, ASSOCIATION_TYPE, DOC_TYPE"));
                                oDsLinkCopy = oDBManager.GetData(oLinkCopyList);
                            }
                            else
                            {
                                oReplacements = new List<string>();
                                oReplacements.Add(oTools.GetObjectDescription(oObjectType, false));
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 123, oReplacements, 1), "", -1, -1, "", (int)CEnumerator.Severity.High);
                                bContinue = false;
                            }

                            //START**********ALREADY COPY or FAILURE details()***************START
                            for (i = 0; i < oDsIdoc.Tables[0].Rows.Count; i++)
                            {
                                // Here j is the index into the option list, while the object id is
                                // held in iTransId.
                                for (j = 0; j < oDistIDs.Count; j++)
                                {
                                    bCanCopy = false;
                                    bCanView = false;
                                    // The ids default to the row's document IDOC_ID and
                                    // INT_REV_NO. Only the two transmittal-level options below
                                    // switch them to TRANS_ID and revision 0. A transmittal with
                                    // two documents returns two rows, so its transmittal-level
                                    // options are looked up once per row.
                                    Int32.TryParse(oDsIdoc.Tables[0].Rows[i]["IDOC_ID"].ToString(), out int iTransId);
                                    Int32.TryParse(oDsIdoc.Tables[0].Rows[i]["INT_REV_NO"].ToString(), out int iTransIRevNo);
                                    // Re-parsing the stored int gives back the option that was
                                    // read from the input.
                                    Enum.TryParse(oDistIDs[j].ToString(), out CEnumerator.Transmittal.DistributionOption oDistributionOption);
                                    switch (oDistributionOption)
                                    {
                                        case CEnumerator.Transmittal.DistributionOption.Main:
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 328));
                                            break;
                                        case CEnumerator.Transmittal.DistributionOption.Native:
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 329));
                                            break;
                                        case CEnumerator.Transmittal.DistributionOption.Associate:
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 330));
                                            break;
                                        case CEnumerator.Transmittal.DistributionOption.TradePackage:
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 331));
                                            break;
                                        case CEnumerator.Transmittal.DistributionOption.Attachment:
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 332));
                                            break;
                                        case CEnumerator.Transmittal.DistributionOption.Markup:
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 333));
                                            break;
                                        case CEnumerator.Transmittal.DistributionOption.Model:
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 334));
                                            break;
                                        case CEnumerator.Transmittal.DistributionOption.Vendor:
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 335));
                                            break;
                                        case CEnumerator.Transmittal.DistributionOption.Transmittal_Report:
                                            // Transmittal-level options are looked up against the
                                            // transmittal id with internal revision 0, not against
                                            // the document revision of the row.
                                            Int32.TryParse(oDsIdoc.Tables[0].Rows[i]["TRANS_ID"].ToString(), out iTransId);
                                            iTransIRevNo = 0;//Transmittal Always have int.rev.no =0
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 336));
                                            break;
                                        case CEnumerator.Transmittal.DistributionOption.Transmittal_Attachment:
                                            Int32.TryParse(oDsIdoc.Tables[0].Rows[i]["TRANS_ID"].ToString(), out iTransId);
                                            iTransIRevNo = 0;//Transmittal Always have int.rev.no =0
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 337));
                                            break;

                                        default:
                                            // This continue moves on to the next option for the
                                            // same row.
                                            continue;
                                    }

                                    // For example, a Transmittal_Report option on transmittal 5
                                    // filters with "LINK_OBJECT_ID = 5 AND LINK_OBJECT_INT_REV_NO
                                    // = 0 AND ASSOCIATION_TYPE = " followed by the option's
                                    // numeric value.
                                    oDrCopy = oDsLinkCopy.Tables[0].Select("LINK_OBJECT_ID = " + iTransId + " AND LINK_OBJECT_INT_REV_NO = " + iTransIRevNo + " AND ASSOCIATION_TYPE = " + (int)oDistributionOption);
                                    // When no "=" row matches, nothing is recorded for this option
                                    // in this branch. Only the "<>" rows below add option entries.
                                    if (oDrCopy != null && oDrCopy.Length > 0)
                                    {
                                        // k is a fresh loop index here. It is unrelated to the
                                        // internal revision number that k held in the revision
                                        // branch.
                                        for (int k = 0; k < oDrCopy.Length; k++)
                                        {
                                            bCanCopy = false;
                                            bCanView = false;
                                            // For these four options the validator receives
                                            // iTransId and iTransIRevNo, which still hold the
                                            // document values from the row.
                                            if (oDistributionOption == CEnumerator.Transmittal.DistributionOption.Attachment || oDistributionOption == CEnumerator.Transmittal.DistributionOption.Native || oDistributionOption == CEnumerator.Transmittal.DistributionOption.TradePackage || oDistributionOption == CEnumerator.Transmittal.DistributionOption.Associate)
                                            {
                                                Enum.TryParse(oDrCopy[k]["DOC_TYPE"].ToString(), out CEnumerator.Document.DocumentType oDocType);
                                                if (oDocument.ValidateCopyAssoDocument(iTransId, iTransIRevNo, oDocType, ref bCanCopy, ref bCanView, null, Convert.ToInt32(oDrCopy[k]["FILE_ID"].ToString())) == CEnumerator.ReturnCode.BusinessFail)
                                                {
                                                    bProcessDetFilled = true;
                                                    oReplacements = new List<string>();
                                                    oReplacements.Add(sIDOC_IDs);
                                                    // The object type is recorded as Document_Revision
                                                    // even in this transmittal branch.
                                                    oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, sProcessDetProcessAs, CEnumerator.Objects.Document_Revision, Convert.ToInt32(oDrCopy[k]["OBJECT_ID"].ToString()), oDrCopy[k]["OBJECT_DESC"].ToString(), CEnumerator.ReturnCode.ValidationFail, Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 129, oReplacements, 1)) + (moBaton.Messages.Count > 0 ? " " + moBaton.Messages[moBaton.Messages.Count - 1] : ""), CMsgManager.GetErrorCode(CEnumerator.Modules.BizLogic_Utility, 129), CEnumerator.ErrorType.Error);
                                                    // As in the revision branch, continue skips the
                                                    // non-copyable grouping for this file.
                                                    continue;
                                                }
                                            }
                                            else if (oDistributionOption != CEnumerator.Transmittal.DistributionOption.Main && oDistributionOption != CEnumerator.Transmittal.DistributionOption.Markup
                                                && oDistributionOption != CEnumerator.Transmittal.DistributionOption.Model && oDistributionOption != CEnumerator.Transmittal.DistributionOption.Vendor
                                                && oDistributionOption != CEnumerator.Transmittal.DistributionOption.Transmittal_Report
                                                && oDistributionOption != CEnumerator.Transmittal.DistributionOption.Transmittal_Attachment)
                                            {
                                                continue;
                                            }
                                            else
                                            {
                                                // The single-file check covers Main, Markup, Model,
                                                // Vendor and the two transmittal-level options. Each
                                                // file is checked through a fresh copy-document
                                                // schema.
                                                oDs = new DataSet();
                                                oDs = oDocument.GetSchemaCopyDocument();

                                                oDrCopyLink = oDs.Tables["INPUT_MAIN"].NewRow();
                                                oDrCopyLink["PROCESS_ID"] = iProcessId;
                                                oDrCopyLink["FILE_ID"] = oDrCopy[k]["FILE_ID"];
                                                oDs.Tables["INPUT_MAIN"].Rows.Add(oDrCopyLink);

                                                // CAN_COPY and CAN_VIEW are read back from the
                                                // schema row the same way as in the revision branch.
                                                if (oDocument.ValidateLinkCopyDocument(oDs) == CEnumerator.ReturnCode.BusinessSuccess)
                                                {
                                                    bCanCopy = Convert.ToInt32(oDs.Tables["INPUT_MAIN"].Rows[0]["CAN_COPY"].ToString()) == 1 ? true : false;
                                                    bCanView = Convert.ToInt32(oDs.Tables["INPUT_MAIN"].Rows[0]["CAN_VIEW"].ToString()) == 1 ? true : false;
                                                }
                                                else
                                                {
                                                    bProcessDetFilled = true;
                                                    oReplacements = new List<string>();
                                                    oReplacements.Add(sIDOC_IDs);
                                                    oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, sProcessDetProcessAs, CEnumerator.Objects.Document_Revision, Convert.ToInt32(oDrCopy[k]["OBJECT_ID"].ToString()), oDrCopy[k]["OBJECT_DESC"].ToString(), CEnumerator.ReturnCode.ValidationFail, Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 129, oReplacements, 1)) + (moBaton.Messages.Count > 0 ? " " + moBaton.Messages[moBaton.Messages.Count - 1] : ""), CMsgManager.GetErrorCode(CEnumerator.Modules.BizLogic_Utility, 129), CEnumerator.ErrorType.Error);
                                                    continue;
                                                }
                                            }

                                            // Unlike the revision branch, a non-copyable file here
                                            // does not set bContinue = false. The request
                                            // therefore ends as BIZ_WARNING and is not blocked.
                                            if (!bCanCopy)
                                            {
                                                // The key is iTransId. A transmittal-level option is
                                                // therefore grouped under the TRANS_ID, and any
                                                // other option under the document IDOC_ID. The
                                                // report step below relies on this when it chooses
                                                // the column to look up.
                                                oLinkCopyList = new List<string>();
                                                if (oMessage_Copy_UnsucceedDoc.ContainsKey(iTransId))
                                                {
                                                    oMessage_Copy_UnsucceedDoc.TryGetValue(iTransId, out oLinkCopyList);
                                                    if (!oLinkCopyList.Contains(sIDOC_IDs))
                                                    {
                                                        oLinkCopyList.Add(sIDOC_IDs);
                                                        oMessage_Copy_UnsucceedDoc[iTransId] = oLinkCopyList;
                                                    }
                                                }
                                                else
                                                {
                                                    oLinkCopyList.Add(sIDOC_IDs);
                                                    oMessage_Copy_UnsucceedDoc.Add(iTransId, oLinkCopyList);
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // The "<>" rows of the transmittal query are grouped per
                            // LINK_OBJECT_ID with the same merge pattern as before.
                            if (oDsLinkCopy != null && oDsLinkCopy.Tables.Count > 1 && oDsLinkCopy.Tables[1].Rows.Count > 0)
                            {
                                for (i = 0; i < oDsLinkCopy.Tables[1].Rows.Count; i++)
                                {
                                    oMessage_Copy_UnsucceedDistOPtionItem = new Dictionary<CMessage, List<string>>();
                                    // Every "<>" row is recorded under message 168 instead of 126.
                                    // The key is the row's LINK_OBJECT_ID, which may be either a
                                    // transmittal id or a document id.
                                    Int32.TryParse(oDsLinkCopy.Tables[1].Rows[i]["LINK_OBJECT_ID"].ToString(), out int iExceptd_Main_LINK_OBJECT_ID);
                                    // The option is read with the transmittal enum. A value with
                                    // no display case is dropped by the default branch.
                                    Enum.TryParse(oDsLinkCopy.Tables[1].Rows[i]["ASSOCIATION_TYPE"].ToString(), out CEnumerator.Transmittal.DistributionOption oDistributionOption);
                                    switch (oDistributionOption)
                                    {
                                        case CEnumerator.Transmittal.DistributionOption.Main:
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 328));
                                            break;
                                        case CEnumerator.Transmittal.DistributionOption.Native:
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 329));
                                            break;
                                        case CEnumerator.Transmittal.DistributionOption.Associate:
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 330));
                                            break;

                                        case CEnumerator.Transmittal.DistributionOption.TradePackage:
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 331));
                                            break;
                                        case CEnumerator.Transmittal.DistributionOption.Attachment:
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 332));
                                            break;
                                        case CEnumerator.Transmittal.DistributionOption.Markup:
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 333));
                                            break;
                                        case CEnumerator.Transmittal.DistributionOption.Model:
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 334));
                                            break;
                                        case CEnumerator.Transmittal.DistributionOption.Vendor:
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 335));
                                            break;
                                        case CEnumerator.Transmittal.DistributionOption.Transmittal_Report:
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 336));
                                            break;
                                        case CEnumerator.Transmittal.DistributionOption.Transmittal_Attachment:
                                            sIDOC_IDs = Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 337));
                                            break;
                                        default:
                                            // This continue moves on to the next "<>" row.
                                            continue;
                                    }

                                    // The merging follows the revision branch, but message 168 is
                                    // the code for the grouped entry.
                                    if (oMessage_Copy_UnsucceedDistOPtion.ContainsKey(iExceptd_Main_LINK_OBJECT_ID))
                                    {
                                        oMessage_Copy_UnsucceedDistOPtion.TryGetValue(iExceptd_Main_LINK_OBJECT_ID, out oMessage_Copy_UnsucceedDistOPtionItem);
                                        if (oMessage_Copy_UnsucceedDistOPtionItem.Count(x => x.Key.Code == CMsgManager.GetErrorCode(CEnumerator.Modules.BizLogic_Utility, 168)) > 0)
                                        {
                                            oLinkCopyList = new List<string>();
                                            oMessage_Copy_UnsucceedDistOPtionItem.TryGetValue(oMessage_Copy_UnsucceedDistOPtionItem.First(x => x.Key.Code == CMsgManager.GetErrorCode(CEnumerator.Modules.BizLogic_Utility, 168)).Key, out oLinkCopyList);
                                            if (!oLinkCopyList.Contains(sIDOC_IDs))
                                            {
                                                oLinkCopyList.Add(sIDOC_IDs);
                                                oMessage_Copy_UnsucceedDistOPtionItem[oMessage_Copy_UnsucceedDistOPtionItem.First(x => x.Key.Code == CMsgManager.GetErrorCode(CEnumerator.Modules.BizLogic_Utility, 168)).Key] = oLinkCopyList;
                                                oMessage_Copy_UnsucceedDistOPtion[iExceptd_Main_LINK_OBJECT_ID] = oMessage_Copy_UnsucceedDistOPtionItem;
                                            }
                                        }
                                        else
                                        {
                                            oMessage_Copy_UnsucceedDistOPtionItem.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 168), new List<string> { sIDOC_IDs });
                                            oMessage_Copy_UnsucceedDistOPtion[iExceptd_Main_LINK_OBJECT_ID] = oMessage_Copy_UnsucceedDistOPtionItem;
                                        }
                                    }
                                    else
                                    {
                                        oMessage_Copy_UnsucceedDistOPtionItem.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 168), new List<string> { sIDOC_IDs });
                                        oMessage_Copy_UnsucceedDistOPtion.Add(iExceptd_Main_LINK_OBJECT_ID, oMessage_Copy_UnsucceedDistOPtionItem);
                                    }
                                }
                            }
                            //END**********ALREADY COPY or FAILURE details()***************END

                            if (oMessage_Copy_UnsucceedDoc.Count > 0 || oMessage_Copy_UnsucceedDistOPtion.Count > 0)
                            {
                                // Unlike the revision branch, copy failures and option entries are
                                // both reported here, one after the other.
                                if (oMessage_Copy_UnsucceedDoc.Count > 0)
                                {
                                    for (i = 0; i < oMessage_Copy_UnsucceedDoc.Count; i++)
                                    {
                                        oLinkCopyList = new List<string>();
                                        oLinkCopyList = oMessage_Copy_UnsucceedDoc.ElementAt(i).Value;
                                        oReplacements = new List<string>();
                                        if (oLinkCopyList.Count > 1)
                                        {
                                            oReplacements.Add("(" + string.Join(",", oLinkCopyList.ToArray()) + ")");
                                        }
                                        else
                                        {
                                            oReplacements.Add(string.Join(",", oLinkCopyList.ToArray()));
                                        }
                                        // Entries that name a transmittal-level option are
                                        // reported against the transmittal. They are looked up by
                                        // TRANS_ID and labelled with TRANS_REF_NO.
                                        if (oLinkCopyList.Contains("Transmittal Report") || oLinkCopyList.Contains("Transmittal Attachment") ||
                                            oLinkCopyList.Contains(Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 336))) ||
                                            oLinkCopyList.Contains(Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 337))))
                                        {
                                            // Transmittal-level names keep the " in this " suffix
                                            // with the transmittal description, even when only one
                                            // name is present.
                                            oReplacements.Add(" in this " + oTools.GetObjectDescription(oObjectType, false));
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 122, oReplacements, 1), "", -1, -1, "", (int)CEnumerator.Severity.High);
                                            // A transmittal with several documents matches several
                                            // rows here, and oDrCopy[0] takes TRANS_REF_NO from
                                            // the first of them.
                                            oDrCopy = oDsIdoc.Tables[0].Select("TRANS_ID = " + oMessage_Copy_UnsucceedDoc.ElementAt(i).Key);
                                            // The detail row is recorded against the Transmittal
                                            // object type with the ValidationFail code and error
                                            // code -1.
                                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, sProcessDetProcessAs, CEnumerator.Objects.Transmittal, oMessage_Copy_UnsucceedDoc.ElementAt(i).Key, oDrCopy[0]["TRANS_REF_NO"].ToString(), CEnumerator.ReturnCode.ValidationFail, moBaton.Messages[moBaton.Messages.Count - 1], -1, CEnumerator.ErrorType.Error);
                                        }
                                        else
                                        {
                                            // When the only failing option is the main document or
                                            // vendor, the " in this …" suffix is dropped from
                                            // message 122.
                                            if (oLinkCopyList.Count == 1 && (oLinkCopyList[0] == "Main Document" || oLinkCopyList[0] == Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 335))))
                                            {
                                                oReplacements.Add("");
                                            }
                                            else
                                            {
                                                // For document-level names the suffix uses the
                                                // document revision description, as in the revision
                                                // branch.
                                                oReplacements.Add(" in this " + oTools.GetObjectDescription(CEnumerator.Objects.Document_Revision, false));
                                            }
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 122, oReplacements, 1), "", -1, -1, "", (int)CEnumerator.Severity.High);
                                            // The key is used as a document IDOC_ID. When no row
                                            // matches, oDrCopy[0] throws and the catch turns the
                                            // result into BusinessFail.
                                            oDrCopy = oDsIdoc.Tables[0].Select("IDOC_ID = " + oMessage_Copy_UnsucceedDoc.ElementAt(i).Key);
                                            // Unlike the revision branch, this detail row carries
                                            // ValidationFail rather than BusinessFail.
                                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, sProcessDetProcessAs, CEnumerator.Objects.Document_Revision, oMessage_Copy_UnsucceedDoc.ElementAt(i).Key, oDrCopy[0]["DOC_NO"].ToString(), CEnumerator.ReturnCode.ValidationFail, moBaton.Messages[moBaton.Messages.Count - 1], -1, CEnumerator.ErrorType.Error);
                                        }
                                    }
                                    // The warning is set after all copy-failure entries are
                                    // reported, and only when bContinue is still true. In this
                                    // branch, non-copyable files do not clear it.
                                    if (bContinue)
                                    {
                                        oReturn = CEnumerator.ReturnCode.BIZ_WARNING;
                                    }
                                }
                                // This step runs whether or not copy failures were reported above.
                                if (oMessage_Copy_UnsucceedDistOPtion.Count > 0)
                                {
                                    for (i = 0; i < oMessage_Copy_UnsucceedDistOPtion.Count; i++)
                                    {
                                        oMessage_Copy_UnsucceedDistOPtionItem = new Dictionary<CMessage, List<string>>();
                                        oMessage_Copy_UnsucceedDistOPtionItem = oMessage_Copy_UnsucceedDistOPtion.ElementAt(i).Value;
                                        // j is again reused as an index into the message entries
                                        // of one object.
                                        for (j = 0; j < oMessage_Copy_UnsucceedDistOPtionItem.Count; j++)
                                        {
                                            oLinkCopyList = oMessage_Copy_UnsucceedDistOPtionItem.ElementAt(j).Value;
                                            oReplacements = new List<string>();
                                            if (oLinkCopyList.Count > 1)
                                            {
                                                oReplacements.Add("(" + string.Join(",", oLinkCopyList.ToArray()) + ")");
                                            }
                                            else
                                            {
                                                oReplacements.Add(string.Join(",", oLinkCopyList.ToArray()));
                                            }
                                            CMessage oMsg = oMessage_Copy_UnsucceedDistOPtionItem.ElementAt(j).Key;
                                            oMsg.Text = string.Format((string)oMessage_Copy_UnsucceedDistOPtionItem.ElementAt(j).Key, oReplacements.ToArray());
                                            moBaton.Messages.Add(oMessage_Copy_UnsucceedDistOPtionItem.ElementAt(j).Key, "", -1, -1, "", (int)CEnumerator.Severity.High);

                                            // The row that the detail is attributed to is chosen
                                            // by whether the option names include a
                                            // transmittal-level option. When they do, it is the
                                            // transmittal row; otherwise it is the document row.
                                            if (oMessage_Copy_UnsucceedDistOPtionItem.ElementAt(j).Value.Contains("Transmittal Report") ||
                                                oMessage_Copy_UnsucceedDistOPtionItem.ElementAt(j).Value.Contains("Transmittal Attachment") ||
                                                oMessage_Copy_UnsucceedDistOPtionItem.ElementAt(j).Value.Contains(Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 336))) ||
                                                oMessage_Copy_UnsucceedDistOPtionItem.ElementAt(j).Value.Contains(Convert.ToString(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 337))))
                                            {
                                                // The detail row goes to the transmittal row found
                                                // by TRANS_ID, labelled with TRANS_REF_NO, and
                                                // carries the message's own code.
                                                oDrCopy = oDsIdoc.Tables[0].Select("TRANS_ID = " + oMessage_Copy_UnsucceedDistOPtion.ElementAt(i).Key);
                                                oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, sProcessDetProcessAs, CEnumerator.Objects.Transmittal, oMessage_Copy_UnsucceedDistOPtion.ElementAt(i).Key, oDrCopy[0]["TRANS_REF_NO"].ToString(), CEnumerator.ReturnCode.ValidationFail, moBaton.Messages[moBaton.Messages.Count - 1], oMessage_Copy_UnsucceedDistOPtionItem.ElementAt(j).Key.Code, CEnumerator.ErrorType.Error);
                                            }
                                            else
                                            {
                                                oDrCopy = oDsIdoc.Tables[0].Select("IDOC_ID = " + oMessage_Copy_UnsucceedDistOPtion.ElementAt(i).Key);
                                                // Otherwise the row is found by IDOC_ID and labelled
                                                // with DOC_NO, as a document revision.
                                                oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, sProcessDetProcessAs, CEnumerator.Objects.Document_Revision, oMessage_Copy_UnsucceedDistOPtion.ElementAt(i).Key, oDrCopy[0]["DOC_NO"].ToString(), CEnumerator.ReturnCode.ValidationFail, moBaton.Messages[moBaton.Messages.Count - 1], oMessage_Copy_UnsucceedDistOPtionItem.ElementAt(j).Key.Code, CEnumerator.ErrorType.Error);
                                            }
                                        }
                                        // The warning is set once per object entry, and only while
                                        // no blocking problem has cleared bContinue.
                                        if (bContinue)
                                        {
                                            oReturn = CEnumerator.ReturnCode.BIZ_WARNING;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (bProcessDetFilled && bContinue)
                                {
                                    oReturn = CEnumerator.ReturnCode.BIZ_WARNING;
                                }
                            }
                        }
                        break;

                    // These object types pass through with no option checks. They succeed unless
                    // an earlier check already set bContinue to false.
                    case CEnumerator.Objects.Document:
                    // Document, WIR and RFA share this empty case. They go only through the
                    // expiry, OTP and duplicate-object checks.
                    case CEnumerator.Objects.WIR:
                    case CEnumerator.Objects.RFA:
                        break;

                    // Reached for numeric object types that parse but are not handled above.
                    default:
                        // Message 2 is reused for an object type that parsed but has no case of
                        // its own.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 2), "", -1, -1, "", (int)CEnumerator.Severity.High);
                        // The assignment keeps the BusinessFail the result already held. Clearing
                        // bContinue stops the final step from turning it into success.
                        oReturn = CEnumerator.ReturnCode.BusinessFail;
                        bContinue = false;
                        break;
                }

                // Success requires that no blocking failure occurred (bContinue) and that no soft
                // failure was recorded (ValidationFail). Any other state keeps the current result.
                if (bContinue == true && oReturn != CEnumerator.ReturnCode.BIZ_WARNING)
                    oReturn = CEnumerator.ReturnCode.BusinessSuccess;

                // For example, a revision request with one option entry and nothing blocking
                // returns BIZ_WARNING. A Document request with no problems returns
                // BusinessSuccess.
                return oReturn;
            }
            catch (Exception ex)
            {
                // Any exception in the steps above, including failed conversions and missing rows,
                // is reported through message 1 with the exception text. The result keeps whatever
                // value it held at that moment, which is usually BusinessFail.
                oReplacements = new List<string>();
                // ex.Message becomes the only replacement of message 1.
                oReplacements.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, 1, oReplacements, 1), "", -1, -1, "", (int)CEnumerator.Severity.High);
                // For example, a transmittal request whose copy failures already set BIZ_WARNING,
                // and whose option-report lookup then throws, returns BIZ_WARNING with message 1
                // added.
                return oReturn;
            }
            finally
            {
                // The diagnosis End trigger runs on every exit path, including the early returns.
                oWrenchDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                // The finally block only clears local references and never assigns oReturn, so the
                // value picked by the return statement reaches the caller unchanged. The table and
                // columns added to oDsInput stay with the caller.
                oWrenchDiag = null;
                oDBManager = null;
                oDocument = null;
                oReplacements = null;
                oRepl = null;
                oMessage_Copy_UnsucceedDoc = null;
                oMessage_Copy_UnsucceedDistOPtion = null;
                oDs = null;
                oDsIdoc = null;
                oDsLinkCopy = null;
                oLinkCopyList = null;
                oDistIDs = null;
            }
        }
        #endregion CreateLink

    }
}
