/*
 * Compares a project's data as saved against a snapshot taken before the save, and turns each
 * difference into audit-log text. ManageLog reads change tables from oDsInput: INPUT_MAIN for the
 * header, and ADD_/UPDATE_/REMOVE_ style tables for child lists. It finds the matching rows in
 * oDsOldData and, where needed, resolves ids to display names through CDBManager.GetFieldValue.
 * Each difference goes to CTools.AuditChange. A section runs only when its input tables exist, its
 * snapshot table exists and sProcessStatus holds its success flag. Each section's collected
 * entries are then joined, sent to LogOperation under an operation category and cleared from
 * moBaton.AuditChange.
 */
using System;
using System.Linq;
using System.Data;
using System.Reflection;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Globalization;
using System.DirectoryServices;


using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_DataContract;
using System.Xml.Serialization;
using System.IO;

using EWS = Microsoft.Exchange.WebServices.Data;


using Wrench_MessageBank;
using Microsoft.Identity.Client;

namespace PelvaNix
{
	public partial class CProjects
	{
        /// <summary>
        /// To audit the Log
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <param name="oDsOldData"></param>
        public void ManageLog(DataSet oDsInput, DataSet oDsOldData, List<string> sProcessStatus)
        {
            // The diagnostics object shares moBaton and is started here. The finally block ends
            // it, so every exit gets the Start/End pair, including the early return on bad input
            // and any exception.
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

            // Never an independent list. At each flush it is pointed at moBaton.AuditChange, the
            // same list object and not a copy, just before that list is joined.
            List<string> sErrorParams = null;
            // sNewValue and sOldValue are scratch strings shared by every section and every
            // lookup. A section that adds a new AuditChange call should set both first, because
            // earlier sections can leave text in them.
            string sNewValue = string.Empty;
            string sOldValue = string.Empty;
            // sWhere changes role from place to place. Sometimes it holds a context phrase such as
            // "for Area 'X'". Sometimes it is the target of a lookup, such as a group description,
            // attribute name, order number or list-of-values display text.
            string sWhere = string.Empty;
            string sField = string.Empty;
            // Holds the space-joined audit text for one section, the text that LogOperation
            // receives.
            string sReturnID = string.Empty;
            // Holds the raw text of the current input cell before any lookup. The resource
            // sections reuse it to build comma-separated login lists.
            string sUpdate = string.Empty;
            // Usually the context phrase passed as the fifth AuditChange argument, for example
            // "for System 'S1'". Several lookups also write a name into it before it is wrapped in
            // such a phrase.
            string sAltHelpPgPath = string.Empty;
            // DateTime.TryParse writes these out parameters. When a parse fails the value becomes
            // DateTime.MinValue, which formats as "0001/01/01 00:00:00".
            DateTime dtNewValue;
            DateTime dtOldvalue;
            // It stays -1 only when the snapshot has no ORDER_DETAILS table. If that table exists
            // but its ORDER_ID does not parse, TryParse sets it to 0. Every LogOperation call
            // passes this id.
            int iOrderID = -1;
            // General-purpose scratch integer. It holds the locking interval enum value, then the
            // parent area id, then the number of extra rows in a rule-detail group that the loop
            // must skip.
            int iOrderType = -1;
            // Revision number passed with iOrderID to every LogOperation call. It is read once
            // from the snapshot header.
            int iRevNo = -1;
            // Holds RULE_SET_SL_NO while a newly added rule is linked to its newly added rule set.
            int iOldValue = -1;
            // Numeric comparison targets. A decimal column's old and new text are parsed here, so
            // "5.00" and "5" both become 5 and produce no entry. Text that fails to parse becomes
            // 0.
            double dblOldValue = 0d;
            double dblNewValue = 0d;
            // TrimEnd strips the trailing comma from comma-joined login lists, turning "u1,u2,"
            // into "u1,u2".
            char[] arrTrimmer = new char[] { ',' };
            // DataTable.Select returns an empty array, not null, when no row matches. So
            // throughout, the Length check decides whether a snapshot row was found.
            DataRow[] dr = null;
            // oCTools supplies AuditChange and CompileSQL. oCDBManager supplies GetFieldValue and
            // GetData. Both are built on moBaton by ref, so they work against the same shared
            // state this method flushes.
            Wrench_Utilities.CTools oCTools = new Wrench_Utilities.CTools(ref moBaton);
            Wrench_Utilities.CDBManager oCDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
            // Parameter holder for GetFieldValue lookups and result holder for GetData. It is
            // rebuilt before each lookup. Lookups that need two conditions call MakeParm twice on
            // the same set.
            DataSet ods = null;
            try
            {
                // The trimmed DataSet replaces oDsInput, so every later comparison sees the
                // trimmed values. It runs only when the input has tables, because the guard below
                // rejects the other cases anyway.
                if (oDsInput != null && oDsInput.Tables.Count > 0)
                {
                    //trim String
                    oDsInput = CUtilities.TrimData(ref oDsInput);
                }

                // Nothing is audited when the input, the snapshot or the status list is missing or
                // empty. sProcessStatus must not be null at this point, since its Count is read
                // here directly.
                if ( oDsInput == null || oDsInput.Tables.Count == 0 || oDsOldData == null || oDsOldData.Tables.Count == 0 || sProcessStatus.Count == 0 )
                {
                    // The caller sees the failure only through this error message in
                    // moBaton.Messages. The return still passes through finally, so diagnostics
                    // are closed.
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.Organisation, CMessages.ErrorInputtingData, null), Wrench_Shared.CEnumerator.MessageType.Error);
                    // Returning here skips all sections, so no LogOperation call happens for this
                    // save.
                    return;
                }


                //Collect all the new DataSet Table Name into OldDsInputTableCollection array from Input DataSet
                List<string> oDsInputTableCollection = new List<string>();
                // Input table names are gathered once, so each section's gate is a plain list
                // lookup.
                for (int i = 0; i < oDsInput.Tables.Count; i++)
                {
                    // Names are compared exactly as written, so a section's gate fails if a table
                    // name differs in any character.
                    oDsInputTableCollection.Add(oDsInput.Tables[i].TableName);
                }

                //Collect all the new DataSet Table Name into DsOldTableCollection array from OldDataSet
                List<string> DsOldTableCollection = new List<string>();
                // Snapshot table names are gathered the same way. Each section also needs its own
                // snapshot table before it compares anything.
                for (int i = 0; i < oDsOldData.Tables.Count; i++)
                {
                    // Order of the collected names does not matter; only membership is checked.
                    DsOldTableCollection.Add(oDsOldData.Tables[i].TableName);
                }

                //consolidate the Audit Log
                if (DsOldTableCollection.Contains("ORDER_DETAILS"))
                {
                    // The header's first row gives the order id and revision used by every log
                    // call. If ORDER_DETAILS exists but has no rows, Rows[0] throws and the catch
                    // ends the method before any section runs.
                    int.TryParse(oDsOldData.Tables["ORDER_DETAILS"].Rows[0]["ORDER_ID"].ToString(), out iOrderID);
                    // The revision is parsed the same way, so an unparsable value also becomes 0.
                    int.TryParse(oDsOldData.Tables["ORDER_DETAILS"].Rows[0]["PROJ_INT_REV_NO"].ToString(), out iRevNo);
                }



                // Every section below lives inside this block. Names such as sOrderHeaderSuccess
                // act as flags: a section is audited only if its flag is in the list, so sections
                // whose save did not succeed are left out.
                if (sProcessStatus != null && sProcessStatus.Count > 0)
                {
                    // Header auditing needs INPUT_MAIN. The replication-server section is nested
                    // inside this check, so replication changes are audited only when INPUT_MAIN
                    // is also present.
                    if ((oDsInputTableCollection.Contains("INPUT_MAIN")))
                    {
                        // Besides the flag, the snapshot header must exist, because every column
                        // below is compared against its first row.
                        if (DsOldTableCollection.Contains("ORDER_DETAILS") &&  sProcessStatus.Contains("sOrderHeaderSuccess"))
                        {
                            #region "Order Master Updation"
                            // Walks every input column of INPUT_MAIN. Only row 0 is read, so the
                            // header is treated as one record.
                            for (int i = 0; i < oDsInput.Tables["INPUT_MAIN"].Columns.Count; i++)
                            {
                                // Both values are reset per column. Without this, a column that
                                // the switch leaves unset would be compared using the previous
                                // column's text.
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                // The input column name is also the snapshot column name; the two
                                // tables are matched by name.
                                sField = oDsInput.Tables["INPUT_MAIN"].Columns[i].ColumnName;

                                // The column must exist in the snapshot and be non-null in the
                                // input. A DBNull input cell never produces an entry, even when
                                // the old value was set.
                                if (oDsOldData.Tables["ORDER_DETAILS"].Columns.Contains(sField) && oDsInput.Tables["INPUT_MAIN"].Rows[0][sField] != DBNull.Value)
                                {


                                    // The branch is chosen by the snapshot column's type. Dates on
                                    // both sides are formatted with one fixed pattern and en-US
                                    // culture, so equal moments compare as equal text regardless
                                    // of how each side was stored.
                                    if (oDsOldData.Tables["ORDER_DETAILS"].Columns[sField].DataType == typeof(DateTime))
                                    {
                                        // A null old date stays empty. Setting a date that was
                                        // previously blank then logs "" against the new formatted
                                        // date.
                                        if (oDsOldData.Tables["ORDER_DETAILS"].Rows[0][sField] != DBNull.Value)
                                        {
                                            // The parse result is not checked here. An old value
                                            // that fails to parse is logged as "0001/01/01
                                            // 00:00:00".
                                            DateTime.TryParse(oDsOldData.Tables["ORDER_DETAILS"].Rows[0][sField].ToString(), out dtOldvalue);
                                            sOldValue = dtOldvalue.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"));
                                        }
                                        else
                                        {
                                            sOldValue = string.Empty;
                                        }
                                        // A new value that fails to parse becomes empty. So an
                                        // input that clears or garbles a date logs the old
                                        // formatted date against "".
                                        if (DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0][sField].ToString(), out dtNewValue))
                                        {
                                            sNewValue = dtNewValue.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"));
                                        }
                                        else
                                        {
                                            sNewValue = string.Empty;
                                        }

                                    }
                                    else
                                    {
                                        sOldValue = string.Empty;
                                        sNewValue = string.Empty;
                                        // Raw input text, which the lookup cases below use as the
                                        // id to resolve.
                                        sUpdate = oDsInput.Tables["INPUT_MAIN"].Rows[0][sField].ToString();
                                        // Id columns are turned into display names before
                                        // comparing, so the log shows readable text and two ids
                                        // that resolve to the same name produce no entry. Columns
                                        // without a case compare raw text.
                                        switch (sField)
                                        {

                                            // The new genealogy key is resolved to
                                            // GENEALOGY_STRING in the GENEALOGY table. An empty
                                            // key skips the lookup and leaves the new value empty.
                                            case "MAIL_GENO_KEY":

                                                if (sUpdate.Length > 0)
                                                {
                                                    ods = new DataSet();
                                                    // The single condition is GENO_KEY equal to the
                                                    // input key, sent as text.
                                                    CSQLManager.MakeParm(ref ods, "GENO_KEY", CEnumerator.DBManager.DataTypes.Text, sUpdate, CEnumerator.DBManager.DBOperators.EqualTo);
                                                    oCDBManager.GetFieldValue("GENEALOGY", "GENEALOGY_STRING", ref sNewValue, ods);
                                                    // A lookup that finds nothing can leave null. It is
                                                    // normalised to empty so the comparison and
                                                    // AuditChange always receive a string.
                                                    if (sNewValue == null)
                                                    {
                                                        sNewValue = string.Empty;
                                                    }
                                                }

                                                // The old key is resolved the same way, but only
                                                // when the snapshot cell is non-null and non-empty.
                                                // Otherwise the old value stays empty and any new
                                                // key produces an entry.
                                                if (oDsOldData.Tables["ORDER_DETAILS"].Rows[0]["MAIL_GENO_KEY"] != DBNull.Value && oDsOldData.Tables["ORDER_DETAILS"].Rows[0]["MAIL_GENO_KEY"].ToString().Length > 0)
                                                {
                                                    ods = new DataSet();
                                                    CSQLManager.MakeParm(ref ods, "GENO_KEY", CEnumerator.DBManager.DataTypes.Text, oDsOldData.Tables["ORDER_DETAILS"].Rows[0]["MAIL_GENO_KEY"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                                    oCDBManager.GetFieldValue("GENEALOGY", "GENEALOGY_STRING", ref sOldValue, ods);
                                                    if (sOldValue == null)
                                                    {
                                                        sOldValue = string.Empty;
                                                    }
                                                }

                                                break;

                                            // GENO_KEY follows the same pattern as MAIL_GENO_KEY:
                                            // both old and new keys are turned into
                                            // GENEALOGY_STRING text before comparing.
                                            case "GENO_KEY":

                                                if (sUpdate.Length > 0)
                                                {
                                                    ods = new DataSet();
                                                    CSQLManager.MakeParm(ref ods, "GENO_KEY", CEnumerator.DBManager.DataTypes.Text, sUpdate, CEnumerator.DBManager.DBOperators.EqualTo);
                                                    oCDBManager.GetFieldValue("GENEALOGY", "GENEALOGY_STRING", ref sNewValue, ods);
                                                    // Null after the lookup means no matching genealogy;
                                                    // empty text is logged in its place.
                                                    if (sNewValue == null)
                                                    {
                                                        sNewValue = string.Empty;
                                                    }
                                                }

                                                // The old key is looked up only when present, so a
                                                // previously unset key compares as "".
                                                if (oDsOldData.Tables["ORDER_DETAILS"].Rows[0]["GENO_KEY"] != DBNull.Value && oDsOldData.Tables["ORDER_DETAILS"].Rows[0]["GENO_KEY"].ToString().Length > 0)
                                                {
                                                    ods = new DataSet();
                                                    CSQLManager.MakeParm(ref ods, "GENO_KEY", CEnumerator.DBManager.DataTypes.Text, oDsOldData.Tables["ORDER_DETAILS"].Rows[0]["GENO_KEY"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                                    oCDBManager.GetFieldValue("GENEALOGY", "GENEALOGY_STRING", ref sOldValue, ods);
                                                    if (sOldValue == null)
                                                    {
                                                        sOldValue = string.Empty;
                                                    }
                                                }

                                                break;

                                            // The new revision series id is resolved to DESCR in
                                            // REV_SERIES_HDR_MST.
                                            case "DOC_REV_SERIES_ID":

                                                if (sUpdate.Length > 0)
                                                {
                                                    ods = new DataSet();
                                                    CSQLManager.MakeParm(ref ods, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Text, sUpdate, CEnumerator.DBManager.DBOperators.EqualTo);
                                                    oCDBManager.GetFieldValue("REV_SERIES_HDR_MST", "DESCR", ref sNewValue, ods);
                                                    if (sNewValue == null)
                                                    {
                                                        sNewValue = string.Empty;
                                                    }
                                                }

                                                // The old side needs no lookup: the snapshot already
                                                // carries the description in DOC_REV_SERIES_DESCR.
                                                sOldValue = oDsOldData.Tables["ORDER_DETAILS"].Rows[0]["DOC_REV_SERIES_DESCR"].ToString();



                                                break;

                                            // The new calendar id is resolved to CALENDAR_NAME.
                                            // The old name comes straight from the snapshot's
                                            // CALENDAR_NAME column.
                                            case "CALENDAR_ID":

                                                if (sUpdate.Length > 0)
                                                {
                                                    ods = new DataSet();
                                                    CSQLManager.MakeParm(ref ods, "CALENDAR_ID", CEnumerator.DBManager.DataTypes.Text, sUpdate, CEnumerator.DBManager.DBOperators.EqualTo);
                                                    // The result lands in sNewValue, which is then
                                                    // compared with the snapshot name below.
                                                    oCDBManager.GetFieldValue("CALENDAR_MASTER", "CALENDAR_NAME", ref sNewValue, ods);
                                                    if (sNewValue == null)
                                                    {
                                                        sNewValue = string.Empty;
                                                    }
                                                }

                                                sOldValue = oDsOldData.Tables["ORDER_DETAILS"].Rows[0]["CALENDAR_NAME"].ToString();

                                                break;

                                            // Carriage returns are removed on both sides. Remarks
                                            // that differ only in "\r\n" versus "\n" line endings
                                            // then compare equal and are not logged.
                                            case "REMARKS":
                                                sNewValue = oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"].ToString();
                                                sNewValue = sNewValue.Replace("\r", "");
                                                sOldValue = oDsOldData.Tables["ORDER_DETAILS"].Rows[0]["REMARKS"].ToString();
                                                sOldValue = sOldValue.Replace("\r", "");
                                                break;

                                            // Both sides are blanked, so this column can never
                                            // produce an audit entry.
                                            case "PERCENTAGE_COMPLETED_ORDER":

                                                sNewValue = "";
                                                sOldValue = "";

                                                break;
                                            // The new folder id is resolved to FOLDER_NAME in
                                            // PERSONAL_FOLDER. The old name comes from the
                                            // snapshot's FOLDER_NAME column.
                                            case "PF_FOLDER_ID":

                                                if (sUpdate.Length > 0)
                                                {
                                                    ods = new DataSet();
                                                    CSQLManager.MakeParm(ref ods, "FOLDER_ID", CEnumerator.DBManager.DataTypes.Text, sUpdate, CEnumerator.DBManager.DBOperators.EqualTo);
                                                    oCDBManager.GetFieldValue("PERSONAL_FOLDER", "FOLDER_NAME", ref sNewValue, ods);
                                                    if (sNewValue == null)
                                                    {
                                                        sNewValue = string.Empty;
                                                    }
                                                }

                                                sOldValue = oDsOldData.Tables["ORDER_DETAILS"].Rows[0]["FOLDER_NAME"].ToString();

                                                break;


                                            // The new approver's user id is resolved to USER_NAME
                                            // in USER_MSTR, so the log shows names rather than
                                            // ids.
                                            case "TIME_SHEET_OVER_TIME_APPROVER":

                                                if (sUpdate.Length > 0)
                                                {
                                                    ods = new DataSet();
                                                    CSQLManager.MakeParm(ref ods, "USER_ID", CEnumerator.DBManager.DataTypes.Text, sUpdate, CEnumerator.DBManager.DBOperators.EqualTo);
                                                    oCDBManager.GetFieldValue("USER_MSTR", "USER_NAME", ref sNewValue, ods);
                                                    if (sNewValue == null)
                                                    {
                                                        sNewValue = string.Empty;
                                                    }
                                                }

                                                // The old name is read only when the snapshot
                                                // carries the _USER_NAME column; otherwise it stays
                                                // empty. DataRow cells hold DBNull rather than null,
                                                // and DBNull.ToString() gives "", so an unset
                                                // approver reads as empty text.
                                                if (oDsOldData.Tables["ORDER_DETAILS"].Columns.Contains("TIME_SHEET_OVER_TIME_APPROVER_USER_NAME") && oDsOldData.Tables["ORDER_DETAILS"].Rows[0]["TIME_SHEET_OVER_TIME_APPROVER_USER_NAME"] != null)
                                                {
                                                    sOldValue = oDsOldData.Tables["ORDER_DETAILS"].Rows[0]["TIME_SHEET_OVER_TIME_APPROVER_USER_NAME"].ToString();
                                                }


                                                break;

                                            // The numeric locking interval code becomes a label
                                            // for the log. iOrderType is scratch here; a parse
                                            // failure makes it 0.
                                            case "LOCKING_INTERVAL_TYPE":

                                                if (sUpdate.Length > 0)
                                                {
                                                    // TryParse fills iOrderType in place; the enum check
                                                    // below decides whether it maps to anything.
                                                    int.TryParse(sUpdate, out iOrderType);
                                                    // Enum.IsDefined rejects numbers that are not
                                                    // members. A defined member other than the three
                                                    // listed leaves the label empty.
                                                    if (Enum.IsDefined(typeof(CEnumerator.Project.LockingIntervelType), iOrderType))
                                                    {
                                                        if (iOrderType == (int)CEnumerator.Project.LockingIntervelType.Monthly)
                                                        {
                                                            sNewValue = "Date of each month";
                                                        }
                                                        else if (iOrderType == (int)CEnumerator.Project.LockingIntervelType.Weekly)
                                                        {
                                                            sNewValue = "Day of each week";
                                                        }
                                                        else if (iOrderType == (int)CEnumerator.Project.LockingIntervelType.EachEndMonth)
                                                        {
                                                            sNewValue = "End of the month";
                                                        }

                                                    }




                                                    if (sNewValue == null)
                                                    {
                                                        sNewValue = string.Empty;
                                                    }
                                                }

                                                // The old code is mapped the same way when the
                                                // snapshot column exists and is non-empty. For
                                                // example, old Weekly and new Monthly log "Day of
                                                // each week" against "Date of each month".
                                                if (oDsOldData.Tables["ORDER_DETAILS"].Columns.Contains("LOCKING_INTERVAL_TYPE") && oDsOldData.Tables["ORDER_DETAILS"].Rows[0]["LOCKING_INTERVAL_TYPE"] != null && oDsOldData.Tables["ORDER_DETAILS"].Rows[0]["LOCKING_INTERVAL_TYPE"].ToString().Length > 0)
                                                {
                                                    // The same scratch integer is reused for the old
                                                    // code; the new label is already stored in
                                                    // sNewValue.
                                                    int.TryParse(oDsOldData.Tables["ORDER_DETAILS"].Rows[0]["LOCKING_INTERVAL_TYPE"].ToString(), out iOrderType);
                                                    if (Enum.IsDefined(typeof(CEnumerator.Project.LockingIntervelType), iOrderType))
                                                    {
                                                        if (iOrderType == (int)CEnumerator.Project.LockingIntervelType.Monthly)
                                                        {
                                                            sOldValue = "Date of each month";
                                                        }
                                                        else if (iOrderType == (int)CEnumerator.Project.LockingIntervelType.Weekly)
                                                        {
                                                            sOldValue = "Day of each week";
                                                        }
                                                        else if (iOrderType == (int)CEnumerator.Project.LockingIntervelType.EachEndMonth)
                                                        {
                                                            sOldValue = "End of the month";
                                                        }
                                                    }                                                
                                                }


                                                break;

                                            // Columns without a special case compare their raw
                                            // text on both sides.
                                            default:

                                                //set the old and new values
                                                sNewValue = oDsInput.Tables["INPUT_MAIN"].Rows[0][sField].ToString();
                                                // This snapshot column is known to exist because of
                                                // the Contains check before the switch.
                                                sOldValue = oDsOldData.Tables["ORDER_DETAILS"].Rows[0][sField].ToString();

                                                break;
                                        }
                                    }

                                    //compare the values

                                    if (oDsOldData.Tables["ORDER_DETAILS"].Columns[sField].DataType == typeof(decimal))
                                    {
                                        // For decimal columns both texts are parsed to double.
                                        // "10.50" and "10.5" compare equal and are not logged.
                                        // Unparsable text becomes 0, so two unparsable values also
                                        // count as equal.
                                        double.TryParse(sOldValue, out dblOldValue);
                                        double.TryParse(sNewValue, out dblNewValue);
                                       
                                        // Exact double equality after parsing decides whether an
                                        // entry is made.
                                        if (dblOldValue != dblNewValue)
                                        {
                                            // Arguments are table, field, old value, new value and
                                            // context. Header entries carry no context.
                                            oCTools.AuditChange("ORDER_DETAILS", sField, sOldValue, sNewValue, "");
                                        }
                                    }
                                    else if (sOldValue != sNewValue)
                                    {
                                        oCTools.AuditChange("ORDER_DETAILS", sField, sOldValue, sNewValue, "");
                                    }



                                }
                            }

                            // Flushes the header section under GeneralInformationUpdate. Whatever
                            // the AuditChange calls above left in moBaton.AuditChange becomes one
                            // log record.
                            if (moBaton.AuditChange != null && moBaton.AuditChange.Count > 0)
                            {
                                sErrorParams = moBaton.AuditChange;
                                // Entries are joined with one space. Two entries "a;" and "b;"
                                // become "a; b;".
                                sReturnID = String.Join(" ", sErrorParams);
                                // Trailing semicolons are then removed, so "a; b;" becomes "a; b".
                                // A list holding only ";" trims to nothing and skips the log call.
                                sReturnID = sReturnID.TrimEnd(new char[] { ';' });
                                if (sReturnID.Length > 0)
                                {
                                    // The record is tied to the order id and revision read from
                                    // the snapshot header.
                                    LogOperation(CEnumerator.Project.Operations.GeneralInformationUpdate, CEnumerator.Objects.Project, iOrderID, iRevNo, sReturnID);
                                }
                                // Clearing after each flush keeps these entries out of the next
                                // section's record.
                                moBaton.AuditChange.Clear();
                            }
                            #endregion

                        }

                        //Replication Server Details
                        if ((oDsInputTableCollection.Contains("ADD_REPLICATION_SERVER") || oDsInputTableCollection.Contains("REMOVE_REPLICATION_SERVER")))
                        {
                            // Replication changes are audited only when the server-configuration
                            // save reported success.
                            if (DsOldTableCollection.Contains("ORDER_DETAILS") && sProcessStatus.Contains("sOrderServerConfigurationSuccess"))
                            {
                                #region "Order Replication Server Updation"

                                //Remove Server
                                if (oDsInput.Tables["REMOVE_REPLICATION_SERVER"].Rows.Count > 0)
                                {
                                    sNewValue = string.Empty;
                                    sOldValue = string.Empty;
                                    sUpdate = string.Empty;
                                    for (int i = 0; i < oDsInput.Tables["REMOVE_REPLICATION_SERVER"].Rows.Count; i++)
                                    {
                                        ods = new DataSet();
                                        // Each removed server id is sent as text to look up
                                        // SERVER_DESC in SERVER_MST.
                                        CSQLManager.MakeParm(ref ods, "SERVER_ID", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["REMOVE_REPLICATION_SERVER"].Rows[i]["SERVER_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        oCDBManager.GetFieldValue("SERVER_MST", "SERVER_DESC", ref sNewValue, ods);
                                        // The description was read into sNewValue but is passed in
                                        // the old-value position. A removed server therefore shows
                                        // as the prior value, with an empty new value.
                                        oCTools.AuditChange("ORDER_REPLICATION_SERVER", "SERVER_NAME", sNewValue, sOldValue, "");
                                    }
                                }

                                //Add Server
                                if (oDsInput.Tables["ADD_REPLICATION_SERVER"].Rows.Count > 0)
                                {
                                    sNewValue = string.Empty;
                                    sOldValue = string.Empty;
                                    sUpdate = string.Empty;
                                    for (int i = 0; i < oDsInput.Tables["ADD_REPLICATION_SERVER"].Rows.Count; i++)
                                    {
                                        ods = new DataSet();
                                        // Each added server id is resolved the same way.
                                        CSQLManager.MakeParm(ref ods, "SERVER_ID", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["ADD_REPLICATION_SERVER"].Rows[i]["SERVER_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        oCDBManager.GetFieldValue("SERVER_MST", "SERVER_DESC", ref sOldValue, ods);
                                        // Here the description is in sOldValue and is passed in
                                        // the new-value position, so an added server shows as the
                                        // new value after an empty old one.
                                        oCTools.AuditChange("ORDER_REPLICATION_SERVER", "SERVER_NAME", sNewValue, sOldValue, "");
                                    }
                                }

                                // Flushes replication entries under ServerConfiguration, as a
                                // separate record from the header changes.
                                if (moBaton.AuditChange != null && moBaton.AuditChange.Count > 0)
                                {
                                    sErrorParams = moBaton.AuditChange;
                                    sReturnID = String.Join(" ", sErrorParams);
                                    sReturnID = sReturnID.TrimEnd(new char[] { ';' });
                                    if (sReturnID.Length > 0)
                                    {
                                        // LogOperation receives the joined text only when trimming
                                        // left something.
                                        LogOperation(CEnumerator.Project.Operations.ServerConfiguration, CEnumerator.Objects.Project, iOrderID, iRevNo, sReturnID);
                                    }
                                    moBaton.AuditChange.Clear();
                                }

                                #endregion

                            }
                        }




                    }


                    //System Details
                    if ((oDsInputTableCollection.Contains("ADD_SYSTEM") || oDsInputTableCollection.Contains("UPDATE_SYSTEM") || oDsInputTableCollection.Contains("REMOVE_SYSTEM") || 
                        oDsInputTableCollection.Contains("ADD_SYSTEM_RESOURCES") || oDsInputTableCollection.Contains("REMOVE_SYSTEM_RESOURCES") ||
                        oDsInputTableCollection.Contains("ADD_SYSTEM_VENDORS") || oDsInputTableCollection.Contains("REMOVE_SYSTEM_VENDORS")))
                    {
                        // The snapshot's SYSTEM_DETAILS supplies system codes for removed systems
                        // and old values for updates.
                        if (DsOldTableCollection.Contains("SYSTEM_DETAILS") && sProcessStatus.Contains("sOrderSystemSuccess"))
                        {
                            #region "Order System Updation"
                            //Remove System
                            if (oDsInput.Tables["REMOVE_SYSTEM"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                // Each removed system is looked up in the snapshot by ORD_SYS_ID.
                                // int.Parse throws on a non-numeric id and aborts the whole
                                // method; ids missing from the snapshot are skipped silently.
                                for (int i = 0; i < oDsInput.Tables["REMOVE_SYSTEM"].Rows.Count; i++)
                                {
                                    dr = oDsOldData.Tables["SYSTEM_DETAILS"].Select("ORD_SYS_ID =" + int.Parse(oDsInput.Tables["REMOVE_SYSTEM"].Rows[i]["ORD_SYS_ID"].ToString()));
                                    if (dr != null && dr.Length > 0)
                                    {
                                        // The removed system's code is the old value; the new
                                        // value is empty.
                                        oCTools.AuditChange("ORDER_SYSTEM", "SYSTEM_CODE", dr[0]["SYSTEM_CODE"].ToString(), sNewValue, "");
                                    }
                                }
                            }
                            //add systems
                            if (oDsInput.Tables["ADD_SYSTEM"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["ADD_SYSTEM"].Rows.Count; i++)
                                {
                                    // Additions come straight from the input's SYSTEM_CODE with an
                                    // empty old value; the snapshot is not consulted.
                                    oCTools.AuditChange("ORDER_SYSTEM", "SYSTEM_CODE", sOldValue, oDsInput.Tables["ADD_SYSTEM"].Rows[i]["SYSTEM_CODE"].ToString(), "");
                                }
                            }

                            //update System
                            if (oDsInput.Tables["UPDATE_SYSTEM"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["UPDATE_SYSTEM"].Rows.Count; i++)
                                {
                                    sAltHelpPgPath = string.Empty;
                                    // The updated system is found in the snapshot to give both the
                                    // old values and its code for the context phrase.
                                    DataRow[] row = oDsOldData.Tables["SYSTEM_DETAILS"].Select("ORD_SYS_ID =" + int.Parse(oDsInput.Tables["UPDATE_SYSTEM"].Rows[i]["ORD_SYS_ID"].ToString()));
                                    if (row != null && row.Length > 0)
                                    {
                                        // Context example: a system with code S1 gives "for System
                                        // 'S1'".
                                        sAltHelpPgPath = "for System '" + row[0]["SYSTEM_CODE"].ToString() + "'";
                                        // Every input column is visited, but only the five named
                                        // below are audited.
                                        for (int j = 0; j < oDsInput.Tables["UPDATE_SYSTEM"].Columns.Count; j++)
                                        {
                                            sOldValue = string.Empty;
                                            sNewValue = string.Empty;

                                            sField = oDsInput.Tables["UPDATE_SYSTEM"].Columns[j].ColumnName;
                                            // The column must exist in the snapshot and be
                                            // non-null in the input.
                                            if (oDsOldData.Tables["SYSTEM_DETAILS"].Columns.Contains(sField) && oDsInput.Tables["UPDATE_SYSTEM"].Rows[i][sField] != DBNull.Value)
                                            {
                                                sUpdate = oDsInput.Tables["UPDATE_SYSTEM"].Rows[i][sField].ToString();
                                                if (sField == "PART_ID" || sField == "UOM" || sField == "QTY" || sField=="FILTER_TASK_RES_SYSTEM" || sField== "WF_TEAM_ID")
                                                {
                                                    // WF_TEAM_ID is compared by team name. The new id is
                                                    // resolved in WF_TEAM_MST, and the old name comes
                                                    // from the snapshot's WF_TEAM_NAME column.
                                                    if (sField== "WF_TEAM_ID")
                                                    {
                                                        if (sUpdate.Length > 0)
                                                        {
                                                            ods = new DataSet();
                                                            CSQLManager.MakeParm(ref ods, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Text, sUpdate, CEnumerator.DBManager.DBOperators.EqualTo);
                                                            oCDBManager.GetFieldValue("WF_TEAM_MST", "WF_TEAM_NAME", ref sNewValue, ods);
                                                            if (sNewValue == null)
                                                            {
                                                                sNewValue = string.Empty;
                                                            }
                                                        }
                                                        sOldValue = row[0]["WF_TEAM_NAME"].ToString();
                                                    }
                                                    else
                                                    {
                                                        // The other four columns compare their raw text
                                                        // against the snapshot.
                                                        sOldValue = row[0][sField].ToString();

                                                        sNewValue = oDsInput.Tables["UPDATE_SYSTEM"].Rows[i][sField].ToString();
                                                    }

                                                    //compare the values

                                                    if (oDsOldData.Tables["SYSTEM_DETAILS"].Columns[sField].DataType == typeof(decimal))
                                                    {
                                                        double.TryParse(sOldValue, out dblOldValue);
                                                        double.TryParse(sNewValue, out dblNewValue);

                                                        if (dblOldValue != dblNewValue)
                                                        {
                                                            oCTools.AuditChange("ORDER_SYSTEM", sField , sOldValue, sNewValue, sAltHelpPgPath);
                                                        }
                                                    }
                                                    else if (sOldValue != sNewValue)
                                                    {
                                                        // Non-decimal columns compare exact text.
                                                        oCTools.AuditChange("ORDER_SYSTEM", sField, sOldValue, sNewValue, sAltHelpPgPath);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            //Remove System Resources
                            if (oDsInput.Tables["REMOVE_SYSTEM_RESOURCES"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                sAltHelpPgPath = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["REMOVE_SYSTEM_RESOURCES"].Rows.Count; i++)
                                {

                                    sWhere = string.Empty;
                                    ods = new DataSet();
                                    // A resource is audited only if its system is in the snapshot,
                                    // which supplies the system code for the context.
                                    dr = oDsOldData.Tables["SYSTEM_DETAILS"].Select("ORD_SYS_ID =" + int.Parse(oDsInput.Tables["REMOVE_SYSTEM_RESOURCES"].Rows[i]["ORD_SYS_ID"].ToString()));
                                    if (dr != null && dr.Length > 0)
                                    {
                                        // The group id is looked up in USER_GROUP_MSTR, and its
                                        // GROUP_DESC lands in sWhere.
                                        CSQLManager.MakeParm(ref ods, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["REMOVE_SYSTEM_RESOURCES"].Rows[i]["USER_GROUP_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        oCDBManager.GetFieldValue("USER_GROUP_MSTR", "GROUP_DESC", ref sWhere, ods);
                                        // The value splices the login and group description with
                                        // quote marks between them. Login u1 in group G1 gives
                                        // "u1' in Group 'G1".
                                        sOldValue = oDsInput.Tables["REMOVE_SYSTEM_RESOURCES"].Rows[i]["LOGIN_NAME"].ToString() + "' in Group '" + sWhere;
                                        // The context names the system the resource left, such as
                                        // "from System 'S1'".
                                        sAltHelpPgPath = "from System '" + dr[0]["SYSTEM_CODE"].ToString() + "'";
                                        oCTools.AuditChange("ORDER_SYSTEM_RESOURCES", "LOGIN_NAME", sOldValue, sNewValue, sAltHelpPgPath);
                                    }
                                }
                            }

                            //Add System Resources
                            if (oDsInput.Tables["ADD_SYSTEM_RESOURCES"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                sAltHelpPgPath = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["ADD_SYSTEM_RESOURCES"].Rows.Count; i++)
                                {

                                    sWhere = string.Empty;
                                    ods = new DataSet();
                                    // Added resources follow the same rules as removals, with the
                                    // text in the new-value position.
                                    dr = oDsOldData.Tables["SYSTEM_DETAILS"].Select("ORD_SYS_ID =" + int.Parse(oDsInput.Tables["ADD_SYSTEM_RESOURCES"].Rows[i]["ORD_SYS_ID"].ToString()));
                                    if (dr != null && dr.Length > 0)
                                    {
                                        CSQLManager.MakeParm(ref ods, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["ADD_SYSTEM_RESOURCES"].Rows[i]["USER_GROUP_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        oCDBManager.GetFieldValue("USER_GROUP_MSTR", "GROUP_DESC", ref sWhere, ods);
                                        sNewValue = oDsInput.Tables["ADD_SYSTEM_RESOURCES"].Rows[i]["LOGIN_NAME"].ToString() + "' in Group '" + sWhere;
                                        // The context uses "to System" in place of "from System".
                                        sAltHelpPgPath = "to System '" + dr[0]["SYSTEM_CODE"].ToString() + "'";
                                        oCTools.AuditChange("ORDER_SYSTEM_RESOURCES", "LOGIN_NAME", sOldValue, sNewValue, sAltHelpPgPath);
                                    }
                                }
                            }

                            //Remove System Vendors
                            if (oDsInput.Tables["REMOVE_SYSTEM_VENDORS"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                sAltHelpPgPath = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["REMOVE_SYSTEM_VENDORS"].Rows.Count; i++)
                                {
                                    // Vendor removals still need the system in the snapshot,
                                    // though the vendor code itself comes from the input.
                                    dr = oDsOldData.Tables["SYSTEM_DETAILS"].Select("ORD_SYS_ID =" + int.Parse(oDsInput.Tables["REMOVE_SYSTEM_VENDORS"].Rows[i]["ORD_SYS_ID"].ToString()));
                                    if (dr != null && dr.Length > 0)
                                    {
                                        // The vendor code is logged as the old value.
                                        sOldValue = oDsInput.Tables["REMOVE_SYSTEM_VENDORS"].Rows[i]["VENDOR_CODE"].ToString();
                                        sAltHelpPgPath = "from System '" + dr[0]["SYSTEM_CODE"].ToString() + "'";
                                        oCTools.AuditChange("ORDER_SYSTEM_VENDORS", "VENDOR_CODE", sOldValue, sNewValue, sAltHelpPgPath);
                                    }
                                }
                            }

                            //Add System Vendors
                            if (oDsInput.Tables["ADD_SYSTEM_VENDORS"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                sAltHelpPgPath = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["ADD_SYSTEM_VENDORS"].Rows.Count; i++)
                                {
                                    // Vendor additions need the system in the snapshot for the
                                    // context; the vendor code is the new value.
                                    dr = oDsOldData.Tables["SYSTEM_DETAILS"].Select("ORD_SYS_ID =" + int.Parse(oDsInput.Tables["ADD_SYSTEM_VENDORS"].Rows[i]["ORD_SYS_ID"].ToString()));
                                    if (dr != null && dr.Length > 0)
                                    {
                                        sNewValue = oDsInput.Tables["ADD_SYSTEM_VENDORS"].Rows[i]["VENDOR_CODE"].ToString();
                                        sAltHelpPgPath = "to System '" + dr[0]["SYSTEM_CODE"].ToString() + "'";
                                        oCTools.AuditChange("ORDER_SYSTEM_VENDORS", "VENDOR_CODE", sOldValue, sNewValue, sAltHelpPgPath);
                                    }
                                }
                            }

                            // Flushes every system, resource and vendor entry as one record under
                            // Systems.
                            if (moBaton.AuditChange != null && moBaton.AuditChange.Count > 0)
                            {
                                sErrorParams = moBaton.AuditChange;
                                sReturnID = String.Join(" ", sErrorParams);
                                sReturnID = sReturnID.TrimEnd(new char[] { ';' });
                                if (sReturnID.Length > 0)
                                {
                                    LogOperation(CEnumerator.Project.Operations.Systems, CEnumerator.Objects.Project, iOrderID, iRevNo, sReturnID);
                                }
                                moBaton.AuditChange.Clear();
                            }
                            #endregion

                        }
                    }

                    //Area Details
                    if ((oDsInputTableCollection.Contains("ADD_AREA") || oDsInputTableCollection.Contains("UPDATE_AREA") || oDsInputTableCollection.Contains("REMOVE_AREA") || 
                        oDsInputTableCollection.Contains("ADD_AREA_RESOURCES") || oDsInputTableCollection.Contains("REMOVE_AREA_RESOURCES")))
                    {
                        // The snapshot's AREA_DETAILS supplies codes for removed and updated
                        // areas.
                        if (DsOldTableCollection.Contains("AREA_DETAILS") && sProcessStatus.Contains("sOrderAreaSuccess"))
                        {
                            #region "Order Areas Updation"
                            //Remove areas
                            if (oDsInput.Tables["REMOVE_AREA"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                sErrorParams = new List<string>();                              
                                sWhere = string.Empty;


                                for (int i = 0; i < oDsInput.Tables["REMOVE_AREA"].Rows.Count; i++)
                                {

                                    // The removed area's code comes from the snapshot; an id that
                                    // is not there logs nothing.
                                    dr = oDsOldData.Tables["AREA_DETAILS"].Select("ORD_AREA_ID =" + int.Parse(oDsInput.Tables["REMOVE_AREA"].Rows[i]["ORD_AREA_ID"].ToString()));
                                    if (dr != null && dr.Length > 0)
                                    {
                                        // A DELETE_SUB_AREA value of 1 adds "along with its Sub
                                        // Area(s)" as context. int.Parse throws when that cell is
                                        // empty or DBNull.
                                        if (int.Parse(oDsInput.Tables["REMOVE_AREA"].Rows[i]["DELETE_SUB_AREA"].ToString()) == 1)
                                        {
                                            sWhere = "along with its Sub Area(s)";
                                        }
                                        else
                                        {
                                            sWhere = string.Empty;
                                        }
                                        // Old value is the area code; new value is empty.
                                        oCTools.AuditChange("ORDER_AREA", "AREA_CODE", dr[0]["AREA_CODE"].ToString(), sNewValue, sWhere);
                                    }


                                }
                            }

                            //Add areas
                            if (oDsInput.Tables["ADD_AREA"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                sUpdate = string.Empty;
                                sAltHelpPgPath = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["ADD_AREA"].Rows.Count; i++)
                                {
                                    iOrderType = -1;
                                    dr = null;
                                    sAltHelpPgPath = string.Empty;
                                    // PARENT_ORD_AREA_ID is parsed into iOrderType. Only a
                                    // positive id looks for a parent, so a top-level area (0 or
                                    // empty) is logged with no context.
                                    if (int.TryParse(oDsInput.Tables["ADD_AREA"].Rows[i]["PARENT_ORD_AREA_ID"].ToString(), out iOrderType) && iOrderType > 0)
                                    {
                                        // The parent is looked up in the snapshot first.
                                        dr = oDsOldData.Tables["AREA_DETAILS"].Select("ORD_AREA_ID =" + iOrderType);
                                    }
                                    if (dr != null && dr.Length > 0)
                                    {
                                        // The parent's code goes through oCTools.CompileSQL before
                                        // being wrapped in the context phrase.
                                        sAltHelpPgPath = "to Area '" + oCTools.CompileSQL(dr[0]["AREA_CODE"].ToString()) + "'";
                                    }
                                    else if (iOrderType > 0)
                                    {
                                        // If the parent is not in the snapshot, ORDER_AREA is
                                        // queried by area id and this order's id, which covers
                                        // parents the snapshot does not hold.
                                        ods = new DataSet();
                                        CSQLManager.MakeParm(ref ods, "ORD_AREA_ID", CEnumerator.DBManager.DataTypes.Text, iOrderType.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        CSQLManager.MakeParm(ref ods, "ORDER_ID", CEnumerator.DBManager.DataTypes.Text, iOrderID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        oCDBManager.GetFieldValue("ORDER_AREA", "AREA_CODE", ref sUpdate, ods);
                                        if (sUpdate != null && sUpdate.Length > 0)
                                        {
                                            sAltHelpPgPath = "to Area '" + oCTools.CompileSQL(sUpdate) + "'";
                                        }
                                    }
                                    // The new area's code comes from the input, with an empty old
                                    // value.
                                    oCTools.AuditChange("ORDER_AREA", "AREA_CODE", sOldValue, oDsInput.Tables["ADD_AREA"].Rows[i]["AREA_CODE"].ToString(), sAltHelpPgPath);

                                }
                            }


                            //update areas
                            if (oDsInput.Tables["UPDATE_AREA"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["UPDATE_AREA"].Rows.Count; i++)
                                {
                                    sWhere = string.Empty;
                                    // The updated area must be in the snapshot, which supplies old
                                    // values for every audited column.
                                    dr = oDsOldData.Tables["AREA_DETAILS"].Select("ORD_AREA_ID =" + int.Parse(oDsInput.Tables["UPDATE_AREA"].Rows[i]["ORD_AREA_ID"].ToString()));
                                    if (dr != null && dr.Length > 0)
                                    {
                                        for (int j = 0; j < oDsInput.Tables["UPDATE_AREA"].Columns.Count; j++)
                                        {
                                            sOldValue = string.Empty;
                                            sNewValue = string.Empty;
                                            sField = oDsInput.Tables["UPDATE_AREA"].Columns[j].ColumnName;
                                            // Unlike other update loops, this one does not check
                                            // that the snapshot has the column. Each audited field
                                            // must exist in AREA_DETAILS, or reading it throws.
                                            if (oDsInput.Tables["UPDATE_AREA"].Rows[i][sField] != DBNull.Value)
                                            {
                                                sUpdate = oDsInput.Tables["UPDATE_AREA"].Rows[i][sField].ToString();
                                                //Make Audit String
                                                if (oDsInput.Tables["UPDATE_AREA"].Rows[i]["AREA_CODE"] != DBNull.Value && oDsInput.Tables["UPDATE_AREA"].Rows[i]["AREA_CODE"].ToString().Length > 0)
                                                {
                                                    sWhere = "for Area '" + oDsInput.Tables["UPDATE_AREA"].Rows[i]["AREA_CODE"].ToString() + "'";
                                                }
                                                else
                                                {
                                                    sWhere = "for Area '" + dr[0]["AREA_CODE"].ToString() + "'";
                                                }
                                                // Only these six columns produce entries; other
                                                // input columns are read but ignored.
                                                if (sField == "AREA_CODE" || sField == "AREA_DESCRIPTION" || sField == "EXTEND_TO_CHILD" || sField== "FILTER_TASK_RES_AREA" || sField== "WF_TEAM_ID" || sField== "WEIGHTAGE")
                                                {
                                                    switch (sField)
                                                    {
                                                        // A code change clears the context, because the old
                                                        // and new codes already identify the area.
                                                        case "AREA_CODE":

                                                            sOldValue = dr[0][sField].ToString();
                                                            sNewValue = oDsInput.Tables["UPDATE_AREA"].Rows[i][sField].ToString();
                                                            sWhere = string.Empty;
                                                            break;
                                                        // EXTEND_TO_CHILD is compared with a fixed "0" and
                                                        // the snapshot is not read. Any input value other
                                                        // than "0" is logged.
                                                        case "EXTEND_TO_CHILD":
                                                            sNewValue = sUpdate;
                                                            sOldValue = "0";
                                                            break;
                                                        // Team changes are logged by name: the new id goes
                                                        // through WF_TEAM_MST, and the old name comes from
                                                        // the snapshot.
                                                        case "WF_TEAM_ID":
                                                            if (sUpdate.Length > 0)
                                                            {
                                                                ods = new DataSet();
                                                                CSQLManager.MakeParm(ref ods, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Text, sUpdate, CEnumerator.DBManager.DBOperators.EqualTo);
                                                                oCDBManager.GetFieldValue("WF_TEAM_MST", "WF_TEAM_NAME", ref sNewValue, ods);
                                                                if (sNewValue == null)
                                                                {
                                                                    sNewValue = string.Empty;
                                                                }
                                                            }
                                                            sOldValue = dr[0]["WF_TEAM_NAME"].ToString();
                                                            break;
                                                        // When the trimmed texts differ, both are parsed to
                                                        // double and reformatted. "25.00" and "25" both
                                                        // become "25", and the check below drops the pair.
                                                        // Unparsable text becomes "0".
                                                        case "WEIGHTAGE":
                                                            sOldValue = dr[0][sField].ToString();
                                                            sNewValue = oDsInput.Tables["UPDATE_AREA"].Rows[i][sField].ToString();
                                                            if (sOldValue.Trim() != sNewValue.Trim())
                                                            {
                                                                
                                                                double.TryParse(sOldValue, out dblOldValue);
                                                                double.TryParse(sNewValue, out dblNewValue);
                                                                sOldValue = dblOldValue.ToString();
                                                                sNewValue = dblNewValue.ToString();
                                                            }
                                                            break;
                                                        default:
                                                            sOldValue = dr[0][sField].ToString();
                                                            sNewValue = oDsInput.Tables["UPDATE_AREA"].Rows[i][sField].ToString();
                                                            break;
                                                    }

                                                    // Trimmed text decides the entry for all six
                                                    // columns.
                                                    if (sOldValue.Trim() != sNewValue.Trim())
                                                    {
                                                        oCTools.AuditChange("ORDER_AREA", sField, sOldValue, sNewValue, sWhere);
                                                    }
                                                }
                                            }

                                        }
                                    }

                                }
                            }

                            //remove area resources
                            if (oDsInput.Tables["REMOVE_AREA_RESOURCES"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["REMOVE_AREA_RESOURCES"].Rows.Count; i++)
                                {
                                    ods = new DataSet();
                                    sWhere = string.Empty;
                                    // When areas were also updated in this save, the area is first
                                    // sought in UPDATE_AREA, so a renamed area appears under its
                                    // new code.
                                    if (oDsInput.Tables["UPDATE_AREA"].Rows.Count > 0)
                                    {
                                        dr = oDsInput.Tables["UPDATE_AREA"].Select("ORD_AREA_ID =" + int.Parse(oDsInput.Tables["REMOVE_AREA_RESOURCES"].Rows[i]["ORD_AREA_ID"].ToString()));
                                        // If the area is not among the updates, the snapshot is
                                        // used instead.
                                        if (dr == null || dr.Length == 0)
                                        {
                                            dr = oDsOldData.Tables["AREA_DETAILS"].Select("ORD_AREA_ID =" + int.Parse(oDsInput.Tables["REMOVE_AREA_RESOURCES"].Rows[i]["ORD_AREA_ID"].ToString()));
                                        }
                                    }
                                    else
                                    {
                                        dr = oDsOldData.Tables["AREA_DETAILS"].Select("ORD_AREA_ID =" + int.Parse(oDsInput.Tables["REMOVE_AREA_RESOURCES"].Rows[i]["ORD_AREA_ID"].ToString()));
                                    }

                                    if (dr != null && dr.Length > 0)
                                    {

                                        // The group id is resolved to GROUP_DESC. sWhere first
                                        // holds that description and is then reused for the
                                        // context phrase.
                                        CSQLManager.MakeParm(ref ods, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["REMOVE_AREA_RESOURCES"].Rows[i]["USER_GROUP_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        oCDBManager.GetFieldValue("USER_GROUP_MSTR", "GROUP_DESC", ref sWhere, ods);
                                        // Example: login u1 in group G1 gives "u1' from Group
                                        // 'G1".
                                        sOldValue = oDsInput.Tables["REMOVE_AREA_RESOURCES"].Rows[i]["LOGIN_NAME"].ToString() + "' from Group '"+ sWhere;
                                        // The context names the area, for instance "from Area
                                        // 'A1'".
                                        sWhere = "from Area '" + dr[0]["AREA_CODE"].ToString() + "'";
                                        oCTools.AuditChange("ORDER_AREA_RESOURCES", "LOGIN_NAME", sOldValue, sNewValue, sWhere);
                                    }
                                }
                            }

                            //add area resources
                            if (oDsInput.Tables["ADD_AREA_RESOURCES"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["ADD_AREA_RESOURCES"].Rows.Count; i++)
                                {
                                    ods = new DataSet();
                                    sWhere = string.Empty;
                                    if (oDsInput.Tables["UPDATE_AREA"].Rows.Count > 0)
                                    {
                                        // Added area resources choose the area row the same way as
                                        // removals, preferring the updated code.
                                        dr = oDsInput.Tables["UPDATE_AREA"].Select("ORD_AREA_ID =" + int.Parse(oDsInput.Tables["ADD_AREA_RESOURCES"].Rows[i]["ORD_AREA_ID"].ToString()));
                                        if (dr == null || dr.Length == 0)
                                        {
                                            dr = oDsOldData.Tables["AREA_DETAILS"].Select("ORD_AREA_ID =" + int.Parse(oDsInput.Tables["ADD_AREA_RESOURCES"].Rows[i]["ORD_AREA_ID"].ToString()));
                                        }
                                    }
                                    else
                                    {
                                        dr = oDsOldData.Tables["AREA_DETAILS"].Select("ORD_AREA_ID =" + int.Parse(oDsInput.Tables["ADD_AREA_RESOURCES"].Rows[i]["ORD_AREA_ID"].ToString()));
                                    }

                                    if (dr != null && dr.Length > 0)
                                    {

                                        CSQLManager.MakeParm(ref ods, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["ADD_AREA_RESOURCES"].Rows[i]["USER_GROUP_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        oCDBManager.GetFieldValue("USER_GROUP_MSTR", "GROUP_DESC", ref sWhere, ods);
                                        // The value takes the form "login' in Group 'desc" and is
                                        // logged as new.
                                        sNewValue = oDsInput.Tables["ADD_AREA_RESOURCES"].Rows[i]["LOGIN_NAME"].ToString() + "' in Group '" + sWhere;
                                        sWhere = "to Area '" + dr[0]["AREA_CODE"].ToString() + "'";
                                        oCTools.AuditChange("ORDER_AREA_RESOURCES", "LOGIN_NAME", sOldValue, sNewValue, sWhere);
                                    }
                                }
                            }
                            // Flushes every area, sub-area and area-resource entry as one record
                            // under Areas.
                            if (moBaton.AuditChange != null && moBaton.AuditChange.Count > 0)
                            {
                                sErrorParams = moBaton.AuditChange;
                                sReturnID = String.Join(" ", sErrorParams);
                                sReturnID = sReturnID.TrimEnd(new char[] { ';' });
                                if (sReturnID.Length > 0)
                                {
                                    LogOperation(CEnumerator.Project.Operations.Areas, CEnumerator.Objects.Project, iOrderID, iRevNo, sReturnID);
                                }
                                moBaton.AuditChange.Clear();
                            }
                            #endregion

                        }
                    }

                    //Rule Details
                    if ((oDsInputTableCollection.Contains("ADD_RULE_DTL") || oDsInputTableCollection.Contains("UPDATE_RULE_DTL") || oDsInputTableCollection.Contains("REMOVE_RULE_DTL") || oDsInputTableCollection.Contains("ADD_CUSTOM_RULE_DTL") || oDsInputTableCollection.Contains("REMOVE_CUSTOM_RULE_DTL")))
                    {
                        // Three snapshot tables must be present: rule details, the attribute list
                        // and attribute details.
                        if (DsOldTableCollection.Contains("RULE_DETAILS") && DsOldTableCollection.Contains("RULE_ATTRIBUTE_LIST") && DsOldTableCollection.Contains("RULE_ATTRIBUTE_DETAILS") && sProcessStatus.Contains("sOrderRuleSuccess"))
                        {
                            sOldValue = string.Empty;
                            sNewValue = string.Empty;
                            // ADD_RULE_DTL is read in the loop as well, so both tables must be in
                            // the input.
                            if (oDsInput.Tables["REMOVE_RULE_DTL"].Rows.Count > 0)
                            {
                                for (int i = 0; i < oDsInput.Tables["REMOVE_RULE_DTL"].Rows.Count; i++)
                                {
                                    sAltHelpPgPath = string.Empty;
                                    

                                    // A detail removed and re-added with the same attribute and
                                    // rule in one save is skipped here. The ADD_RULE_DTL loop
                                    // skips the matching pair too, so neither side logs it.
                                    if (oDsInput.Tables["ADD_RULE_DTL"].Rows.Count > 0)
                                    {
                                        dr = oDsInput.Tables["ADD_RULE_DTL"].Select(" ATTRIBUTE_ID =" + int.Parse(oDsInput.Tables["REMOVE_RULE_DTL"].Rows[i]["ATTRIBUTE_ID"].ToString()) + " AND RULE_ID =" + int.Parse(oDsInput.Tables["REMOVE_RULE_DTL"].Rows[i]["RULE_ID"].ToString()));
                                        if (dr != null && dr.Length > 0)
                                        {
                                            continue;
                                        }

                                    }
                                    // Only non-custom attributes (IS_CUSTOM = 0) are matched, and
                                    // the attribute's display name comes from the snapshot.
                                    dr = oDsOldData.Tables["RULE_ATTRIBUTE_DETAILS"].Select("IS_CUSTOM = 0 AND ATTRIBUTE_ID =" + int.Parse(oDsInput.Tables["REMOVE_RULE_DTL"].Rows[i]["ATTRIBUTE_ID"].ToString()) + " AND RULE_ID =" + int.Parse(oDsInput.Tables["REMOVE_RULE_DTL"].Rows[i]["RULE_ID"].ToString()));
                                    if (dr != null && dr.Length > 0)
                                    {                                   
                                        sOldValue = dr[0]["ATTRIBUTE_NAME"].ToString();
                                        // The rule row supplies the rule description and rule set
                                        // caption for the context.
                                        dr = oDsOldData.Tables["RULE_DETAILS"].Select("RULE_ID =" + int.Parse(oDsInput.Tables["REMOVE_RULE_DTL"].Rows[i]["RULE_ID"].ToString()));
                                        if (dr != null && dr.Length > 0)
                                        {
                                            // Example context: "from Rule 'R1' in Rule Set 'S1'".
                                            sAltHelpPgPath = "from Rule '" + dr[0]["RULE_DESCRIPTION"].ToString() + "' in Rule Set '" + dr[0]["RULE_SET_CAPTION"].ToString() + "'";
                                            oCTools.AuditChange("ORDER_RULE_DETAIL", "ATTRIBUTE_NAME", sOldValue, sNewValue, sAltHelpPgPath);
                                        }
                                    }



                                }

                            }

                            // Custom rule-detail removals are matched against additions by
                            // CHAR_ID, CLASS_ID and OBJECT_TYPE only; RULE_ID is not part of that
                            // check.
                            if (oDsInput.Tables["REMOVE_CUSTOM_RULE_DTL"].Rows.Count > 0)
                            {
                                //custom rules
                                for (int i = 0; i < oDsInput.Tables["REMOVE_CUSTOM_RULE_DTL"].Rows.Count; i++)
                                {
                                    sAltHelpPgPath = string.Empty;

                                    if (oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows.Count > 0)
                                    {
                                        dr = oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Select("CHAR_ID =" + int.Parse(oDsInput.Tables["REMOVE_CUSTOM_RULE_DTL"].Rows[i]["CHAR_ID"].ToString()) + " AND CLASS_ID =" + int.Parse(oDsInput.Tables["REMOVE_CUSTOM_RULE_DTL"].Rows[i]["CLASS_ID"].ToString()) + " AND OBJECT_TYPE =" + int.Parse(oDsInput.Tables["REMOVE_CUSTOM_RULE_DTL"].Rows[i]["OBJECT_TYPE"].ToString()));
                                        if (dr != null && dr.Length > 0)
                                        {
                                            continue;
                                        }

                                    }
                                    // The snapshot stores custom characteristics with IS_CUSTOM =
                                    // 1 and the CHAR_ID in ATTRIBUTE_ID, so the lookup maps
                                    // CHAR_ID onto that column.
                                    dr = oDsOldData.Tables["RULE_ATTRIBUTE_DETAILS"].Select("IS_CUSTOM = 1 AND RULE_ID =" + int.Parse(oDsInput.Tables["REMOVE_CUSTOM_RULE_DTL"].Rows[i]["RULE_ID"].ToString()) + " AND ATTRIBUTE_ID =" + int.Parse(oDsInput.Tables["REMOVE_CUSTOM_RULE_DTL"].Rows[i]["CHAR_ID"].ToString()) + " AND CLASS_ID =" + int.Parse(oDsInput.Tables["REMOVE_CUSTOM_RULE_DTL"].Rows[i]["CLASS_ID"].ToString()) + " AND OBJECT_TYPE =" + int.Parse(oDsInput.Tables["REMOVE_CUSTOM_RULE_DTL"].Rows[i]["OBJECT_TYPE"].ToString()));
                                    if (dr != null && dr.Length > 0)
                                    {
                                        sOldValue = dr[0]["ATTRIBUTE_NAME"].ToString();
                                        dr = oDsOldData.Tables["RULE_DETAILS"].Select("RULE_ID =" + int.Parse(oDsInput.Tables["REMOVE_CUSTOM_RULE_DTL"].Rows[i]["RULE_ID"].ToString()));
                                        if (dr != null && dr.Length > 0)
                                        {
                                            sAltHelpPgPath = "from Rule '" + dr[0]["RULE_DESCRIPTION"].ToString() + "' in Rule Set '" + dr[0]["RULE_SET_CAPTION"].ToString() + "'";
                                            oCTools.AuditChange("ORDER_RULE_DETAIL", "ATTRIBUTE_NAME", sOldValue, sNewValue, sAltHelpPgPath);
                                        }
                                    }
                                }

                            }
                        }
                    }


                    // Rule removals, like rule-detail changes, are collected for the combined rule
                    // flush further down.
                    if (oDsInputTableCollection.Contains("ADD_RULE") || oDsInputTableCollection.Contains("UPDATE_RULE") || oDsInputTableCollection.Contains("REMOVE_RULE"))
                    {
                        if (DsOldTableCollection.Contains("RULE_DETAILS")  && sProcessStatus.Contains("sOrderRuleSuccess"))
                        {

                            //Remove Rule
                             if (oDsInput.Tables["REMOVE_RULE"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                sErrorParams = new List<string>();
                                sWhere = string.Empty;
                               


                                for (int i = 0; i < oDsInput.Tables["REMOVE_RULE"].Rows.Count; i++)
                                {

                                    // The removed rule's description comes from the snapshot. A
                                    // rule id missing there is not logged.
                                    dr = oDsOldData.Tables["RULE_DETAILS"].Select("RULE_ID =" + int.Parse(oDsInput.Tables["REMOVE_RULE"].Rows[i]["RULE_ID"].ToString()));
                                    if (dr != null && dr.Length > 0)
                                    {
                                        // The context names the rule set from the snapshot
                                        // caption.
                                        sWhere = "from Rule Set '" + dr[0]["RULE_SET_CAPTION"].ToString() + "'";
                                        oCTools.AuditChange("ORDER_RULE", "RULE_DESCRIPTION", dr[0]["RULE_DESCRIPTION"].ToString(), sNewValue, sWhere);
                                    }


                                }
                            }

                          
                        }
                    }

                    // Rule-set removals need a RULE_SET table in the snapshot, but the caption is
                    // read from RULE_DETAILS.
                    if ((oDsInputTableCollection.Contains("ADD_RULE_SET") || oDsInputTableCollection.Contains("UPDATE_RULE_SET") || oDsInputTableCollection.Contains("REMOVE_RULE_SET") || oDsInputTableCollection.Contains("ADD_RULE_DTL_WITH_RULESET") || oDsInputTableCollection.Contains("ADD_CUSTOM_RULE_DTL_WITH_RULESET") || oDsInputTableCollection.Contains("ADD_RULE_WITH_RULESET")))
                    {
                        if (DsOldTableCollection.Contains("RULE_SET") && sProcessStatus.Contains("sOrderRuleSuccess"))
                        {
                            if (oDsInput.Tables["REMOVE_RULE_SET"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["REMOVE_RULE_SET"].Rows.Count; i++)
                                {
                                    // The first snapshot rule in the set supplies the caption. A
                                    // set with no rules in RULE_DETAILS logs nothing.
                                    dr = oDsOldData.Tables["RULE_DETAILS"].Select("RULE_SET_ID =" + int.Parse(oDsInput.Tables["REMOVE_RULE_SET"].Rows[i]["RULE_SET_ID"].ToString()));
                                    if (dr != null && dr.Length > 0)
                                    {

                                        oCTools.AuditChange("ORDER_RULE_SET", "RULE_SET_NAME", dr[0]["RULE_SET_CAPTION"].ToString(), sNewValue, "");
                                    }

                                }
                            }
                        }
                    }

                    // The same condition opens a second block for rule-set updates; those entries
                    // also wait for the combined rule flush.
                    if ((oDsInputTableCollection.Contains("ADD_RULE_SET") || oDsInputTableCollection.Contains("UPDATE_RULE_SET") || oDsInputTableCollection.Contains("REMOVE_RULE_SET") || oDsInputTableCollection.Contains("ADD_RULE_DTL_WITH_RULESET") || oDsInputTableCollection.Contains("ADD_CUSTOM_RULE_DTL_WITH_RULESET") || oDsInputTableCollection.Contains("ADD_RULE_WITH_RULESET")))
                    {
                        if (DsOldTableCollection.Contains("RULE_SET") && sProcessStatus.Contains("sOrderRuleSuccess"))
                        {
                            if (oDsInput.Tables["UPDATE_RULE_SET"].Rows.Count > 0)
                            {
                                for (int i = 0; i < oDsInput.Tables["UPDATE_RULE_SET"].Rows.Count; i++)
                                {
                                    sWhere = string.Empty;
                                    // The old values for a rule set come from the RULE_SET table,
                                    // matched by RULE_SET_ID.
                                    dr = oDsOldData.Tables["RULE_SET"].Select("RULE_SET_ID =" + int.Parse(oDsInput.Tables["UPDATE_RULE_SET"].Rows[i]["RULE_SET_ID"].ToString()));
                                    if (dr != null && dr.Length > 0)
                                    {
                                        // Context example: "for Ruleset 'S1'".
                                        sWhere = "for Ruleset '" + dr[0]["RULE_SET_NAME"].ToString() + "'";
                                        for (int j = 0; j < oDsInput.Tables["UPDATE_RULE_SET"].Columns.Count; j++)
                                        {
                                            sOldValue = string.Empty;
                                            sNewValue = string.Empty;
                                            sField = oDsInput.Tables["UPDATE_RULE_SET"].Columns[j].ColumnName;
                                            if (oDsOldData.Tables["RULE_SET"].Columns.Contains(sField) && oDsInput.Tables["UPDATE_RULE_SET"].Rows[i][sField] != DBNull.Value)
                                            {



                                                sUpdate = oDsInput.Tables["UPDATE_RULE_SET"].Rows[i][sField].ToString();

                                                // Only name, type and progress value type are
                                                // audited, by trimmed text.
                                                if (sField == "RULE_SET_NAME" || sField == "RULE_SET_TYPE" || sField == "PROGRESS_VALUE_TYPE")
                                                {
                                                    sOldValue = dr[0][sField].ToString();
                                                    sNewValue = oDsInput.Tables["UPDATE_RULE_SET"].Rows[i][sField].ToString();
                                                    if (sOldValue.Trim() != sNewValue.Trim())
                                                    {
                                                        oCTools.AuditChange("ORDER_RULE_SET", sField, sOldValue, sNewValue, sWhere);
                                                    }
                                                }
                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }

                    // Rule updates are collected for the combined rule flush as well.
                    if (oDsInputTableCollection.Contains("ADD_RULE") || oDsInputTableCollection.Contains("UPDATE_RULE") || oDsInputTableCollection.Contains("REMOVE_RULE"))
                    {
                        //Update Rule
                        if (DsOldTableCollection.Contains("RULE_DETAILS") && sProcessStatus.Contains("sOrderRuleSuccess"))
                        {
                            if (oDsInput.Tables["UPDATE_RULE"].Rows.Count > 0)
                            {
                                for (int i = 0; i < oDsInput.Tables["UPDATE_RULE"].Rows.Count; i++)
                                {
                                    sWhere = string.Empty;
                                    // The rule's snapshot row gives old values and the set
                                    // caption.
                                    dr = oDsOldData.Tables["RULE_DETAILS"].Select("RULE_ID =" + int.Parse(oDsInput.Tables["UPDATE_RULE"].Rows[i]["RULE_ID"].ToString()));
                                    if (dr != null && dr.Length > 0)
                                    {
                                        for (int j = 0; j < oDsInput.Tables["UPDATE_RULE"].Columns.Count; j++)
                                        {
                                            sOldValue = string.Empty;
                                            sNewValue = string.Empty;
                                            // The rule set context is rebuilt for every column, so
                                            // each entry names its set.
                                            sWhere = "in Rule Set '" + dr[0]["RULE_SET_CAPTION"].ToString() + "'";
                                            sField = oDsInput.Tables["UPDATE_RULE"].Columns[j].ColumnName;
                                            if (oDsOldData.Tables["RULE_DETAILS"].Columns.Contains(sField) && oDsInput.Tables["UPDATE_RULE"].Rows[i][sField] != DBNull.Value)
                                            {
                                                sUpdate = oDsInput.Tables["UPDATE_RULE"].Rows[i][sField].ToString();

                                                if (sField == "RULE_DESCRIPTION" || sField == "COMPLETION_PERCENTAGE_RULE" || sField == "FORECAST_FINISH_DATE" || sField == "PLAN_FINISH_DATE" || sField == "APPLY_ONLY_WHILE_ROUTING" || sField== "COMPLETION_CUST_PERCENTAGE_RULE")
                                                {
                                                    // A prefix naming the rule is added unless the
                                                    // changed field is the description itself, since
                                                    // that entry already shows the old and new
                                                    // descriptions.
                                                    if (sField != "RULE_DESCRIPTION")
                                                    {
                                                        sAltHelpPgPath = "for Rule '" + dr[0]["RULE_DESCRIPTION"].ToString() + "' ";
                                                    }
                                                    else
                                                    {
                                                        sAltHelpPgPath = string.Empty;
                                                    }
                                                    // Date columns such as planned or forecast finish
                                                    // are formatted with the fixed pattern used for the
                                                    // header, so the two sides compare as equal text
                                                    // when the moments match.
                                                    if (oDsOldData.Tables["RULE_DETAILS"].Columns[sField].DataType == typeof(DateTime))
                                                    {
                                                        if (dr[0][sField] != DBNull.Value)
                                                        {
                                                            // An old date that fails to parse is logged as
                                                            // "0001/01/01 00:00:00".
                                                            DateTime.TryParse(dr[0][sField].ToString(), out dtOldvalue);
                                                            sOldValue = dtOldvalue.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"));
                                                        }
                                                        else
                                                        {
                                                            sOldValue = string.Empty;
                                                        }


                                                        // A new date that fails to parse is logged as empty.
                                                        if (DateTime.TryParse(oDsInput.Tables["UPDATE_RULE"].Rows[i][sField].ToString(), out dtNewValue))
                                                        {
                                                            sNewValue = dtNewValue.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"));
                                                        }
                                                        else
                                                        {
                                                            sNewValue = string.Empty;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        sOldValue = dr[0][sField].ToString();
                                                        sNewValue = oDsInput.Tables["UPDATE_RULE"].Rows[i][sField].ToString();
                                                    }

                                                    // Decimal columns compare as numbers; all others
                                                    // compare trimmed text.
                                                    if (oDsOldData.Tables["RULE_DETAILS"].Columns[sField].DataType == typeof(decimal))
                                                    {
                                                        double.TryParse(sOldValue, out dblOldValue);
                                                        double.TryParse(sNewValue, out dblNewValue);
                                                        if (dblOldValue != dblNewValue)
                                                        {
                                                            // The two context parts are joined directly. The
                                                            // prefix ends with a space, giving "for Rule 'R1' in
                                                            // Rule Set 'S1'".
                                                            oCTools.AuditChange("ORDER_RULE", sField, sOldValue, sNewValue, sAltHelpPgPath + sWhere);
                                                        }
                                                    }
                                                    else if (sOldValue.Trim() != sNewValue.Trim())
                                                    {
                                                        oCTools.AuditChange("ORDER_RULE", sField, sOldValue, sNewValue, sAltHelpPgPath + sWhere);
                                                    }
                                                }
                                            }
                                        }
                                    }


                                }
                            }
                        }
                    }

                    // This block holds rule-detail updates and, further in, items added together
                    // with brand-new rule sets.
                    if ((oDsInputTableCollection.Contains("ADD_RULE_DTL") || oDsInputTableCollection.Contains("UPDATE_RULE_DTL") || oDsInputTableCollection.Contains("REMOVE_RULE_DTL") || oDsInputTableCollection.Contains("ADD_CUSTOM_RULE_DTL") || oDsInputTableCollection.Contains("REMOVE_CUSTOM_RULE_DTL")))
                    {
                        if (DsOldTableCollection.Contains("RULE_DETAILS") && DsOldTableCollection.Contains("RULE_ATTRIBUTE_LIST") && DsOldTableCollection.Contains("RULE_ATTRIBUTE_DETAILS") && sProcessStatus.Contains("sOrderRuleSuccess"))
                        {
                            if (oDsInput.Tables["UPDATE_RULE_DTL"].Rows.Count > 0)
                            {
                                for (int i = 0; i < oDsInput.Tables["UPDATE_RULE_DTL"].Rows.Count; i++)
                                {
                                    sAltHelpPgPath = string.Empty;
                                    ods = new DataSet();
                                    // The attribute's display name is read from
                                    // ORDER_RULE_ATTR_MSTR into sAltHelpPgPath, for use in the
                                    // context.
                                    CSQLManager.MakeParm(ref ods, "ATTRIBUTE_ID", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["UPDATE_RULE_DTL"].Rows[i]["ATTRIBUTE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    oCDBManager.GetFieldValue("ORDER_RULE_ATTR_MSTR", "ATTRIBUTE_NAME", ref sAltHelpPgPath, ods);
                                    sNewValue = oDsInput.Tables["UPDATE_RULE_DTL"].Rows[i]["ATTRIBUTE_VALUE"].ToString();
                                    // The old value is the ATTRIBUTE_VALUE of the first snapshot
                                    // row for the rule id.
                                    dr = oDsOldData.Tables["RULE_DETAILS"].Select("RULE_ID =" + int.Parse(oDsInput.Tables["UPDATE_RULE_DTL"].Rows[i]["RULE_ID"].ToString()));
                                    if (dr != null && dr.Length > 0)
                                    {
                                        sOldValue = dr[0]["ATTRIBUTE_VALUE"].ToString();

                         
                                        // The context names property, rule and set. The rule
                                        // description comes from the input row and the set caption
                                        // from the snapshot.
                                        sWhere = "for Rule Property '" + sAltHelpPgPath + "' of Rule '" + oDsInput.Tables["UPDATE_RULE_DTL"].Rows[i]["RULE_DESCRIPTION"].ToString() + "' in Rule Set '" + dr[0]["RULE_SET_CAPTION"].ToString()+"'";

                                        // Only a difference in trimmed text produces an entry.
                                        if (sOldValue.Trim() != sNewValue.Trim())
                                        {
                                            oCTools.AuditChange("ORDER_RULE_DETAIL", "ATTRIBUTE_VALUE", sOldValue, sNewValue, sWhere);
                                        }
                                    }
                                }
                            }
                        }

                        // Sits inside the rule-detail condition, so it also needs one of those
                        // input tables. ADD_RULE_SET, ADD_RULE_WITH_RULESET and both
                        // DTL_WITH_RULESET tables are read below unconditionally.
                        if (DsOldTableCollection.Contains("RULE_SET") && sProcessStatus.Contains("sOrderRuleSuccess"))
                        {
                            if (oDsInput.Tables["ADD_RULE_SET"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;

                                for (int i = 0; i < oDsInput.Tables["ADD_RULE_SET"].Rows.Count; i++)
                                {
                                    // Each new rule set is logged by name with an empty old value.
                                    oCTools.AuditChange("ORDER_RULE_SET", "RULE_SET_NAME", sOldValue, oDsInput.Tables["ADD_RULE_SET"].Rows[i]["RULE_SET_NAME"].ToString(), "");
                                }
                            }
                            if (oDsInput.Tables["ADD_RULE_WITH_RULESET"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;

                                for (int i = 0; i < oDsInput.Tables["ADD_RULE_WITH_RULESET"].Rows.Count; i++)
                                {
                                    // New rules are linked to their new set through
                                    // RULE_SET_SL_NO, a serial number shared by the two input
                                    // tables, since new sets have no stored id to match.
                                    dr = oDsInput.Tables["ADD_RULE_SET"].Select("RULE_SET_SL_NO = " + int.Parse(oDsInput.Tables["ADD_RULE_WITH_RULESET"].Rows[i]["RULE_SET_SL_NO"].ToString()));
                                    if (dr != null && dr.Length > 0)
                                    {
                                        // The context names the new set, such as "to Rule Set
                                        // 'S1'".
                                        sAltHelpPgPath = "to Rule Set '" + dr[0]["RULE_SET_NAME"].ToString() + "'";
                                        oCTools.AuditChange("ORDER_RULE", "RULE_DESCRIPTION", sOldValue, oDsInput.Tables["ADD_RULE_WITH_RULESET"].Rows[i]["RULE_DESCRIPTION"].ToString(), sAltHelpPgPath);
                                    }
                                }
                            }

                            if (oDsInput.Tables["ADD_RULE_DTL_WITH_RULESET"].Rows.Count > 0)
                            {
                                for (int i = 0; i < oDsInput.Tables["ADD_RULE_DTL_WITH_RULESET"].Rows.Count; i++)
                                {
                                    // Per-row scratch values are reset, so a row without a
                                    // matching rule logs nothing stale.
                                    iOrderType = 0;
                                    string sDescription = string.Empty;
                                    sOldValue = string.Empty;
                                    sNewValue = string.Empty;
                                    sAltHelpPgPath = string.Empty;
                                    ods = new DataSet();
                                    CSQLManager.MakeParm(ref ods, "ATTRIBUTE_ID", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["ADD_RULE_DTL_WITH_RULESET"].Rows[i]["ATTRIBUTE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    // The attribute's display name is read into sWhere for the
                                    // context.
                                    oCDBManager.GetFieldValue("ORDER_RULE_ATTR_MSTR", "ATTRIBUTE_NAME", ref sWhere, ods);
                                    // Every input row with the same rule id and attribute id is
                                    // collected, and their values are joined into one
                                    // comma-separated text.
                                    dr = oDsInput.Tables["ADD_RULE_DTL_WITH_RULESET"].Select("RULE_ID =" + int.Parse(oDsInput.Tables["ADD_RULE_DTL_WITH_RULESET"].Rows[i]["RULE_ID"].ToString()) + " AND ATTRIBUTE_ID = " + int.Parse(oDsInput.Tables["ADD_RULE_DTL_WITH_RULESET"].Rows[i]["ATTRIBUTE_ID"].ToString()));
                                    if (dr != null && dr.Length > 0)
                                    {
                                        // iOrderType counts the extra rows in the group; this loop
                                        // does not use it to advance.
                                        iOrderType = dr.Length - 1;
                                        for (int j = 0; j < dr.Length; j++)
                                        {
                                            // Attachment-format codes 1 to 6 map to the labels
                                            // listed; any other code adds nothing.
                                            if (int.Parse(dr[j]["ATTRIBUTE_ID"].ToString()) == (int)CEnumerator.GenericMasters.ATTACHEMENT_FORMAT)
                                            {
                                                switch (dr[j]["ATTRIBUTE_VALUE"].ToString())
                                                {
                                                    case "1":
                                                        sDescription = sDescription + "," + "Link document";
                                                        break;
                                                    case "2":
                                                        sDescription = sDescription + "," + "Refer document";
                                                        break;
                                                    case "3":
                                                        sDescription = sDescription + "," + "Link/Refer document";
                                                        break;
                                                    case "4":
                                                        sDescription = sDescription + "," + "Link document with Physical file";
                                                        break;
                                                    case "5":
                                                        sDescription = sDescription + "," + "Refer document with Physical file";
                                                        break;
                                                    case "6":
                                                        sDescription = sDescription + "," + "Link/Refer document with Physical file";
                                                        break;
                                                  
                                                    default:
                                                        break;
                                                }
                                            }
                                            else if (int.Parse(dr[j]["ATTRIBUTE_ID"].ToString()) == (int)CEnumerator.GenericMasters.COMMENT_ATTCHMENT_TYPE)
                                            {
                                                switch (dr[j]["ATTRIBUTE_VALUE"].ToString())
                                                {
                                                    case "4":
                                                        sDescription = sDescription + "," + "Specter";
                                                        break;
                                                    case "6":
                                                        sDescription = sDescription + "," + "Related Files";
                                                        break;
                                                    case "1":
                                                        sDescription = sDescription + "," + "Comments";
                                                        break;
                                                    case "11":
                                                        sDescription = sDescription + "," + "Client Comments";
                                                        break;

                                                    case "0":
                                                        sDescription = sDescription + "," + "Markups";
                                                        break;
                                                    case "10":
                                                        sDescription = sDescription + "," + "Squad Check Comments";
                                                        break;
                                                    case "12":
                                                        sDescription = sDescription + "," + "Referenced document";
                                                        break;

                                                    default:
                                                        break;
                                                }
                                            }
                                            else if (int.Parse(dr[j]["ATTRIBUTE_ID"].ToString()) == (int)CEnumerator.GenericMasters.TZ_DL_FLAG)
                                            {
                                                switch (dr[j]["ATTRIBUTE_VALUE"].ToString())
                                                {
                                                    case "0":
                                                        sDescription = sDescription + "," + "Link";
                                                        break;
                                                    case "1":
                                                        sDescription = sDescription + "," + "Refer";
                                                        break;
                                                    case "2":
                                                        sDescription = sDescription + "," + "Link/Refer";
                                                        break;
                                                    default:
                                                        break;
                                                }
                                            }
                                            else
                                            {
                                                // Any other attribute keeps its raw value in the
                                                // joined text.
                                                sDescription = sDescription + "," + dr[j]["ATTRIBUTE_VALUE"].ToString();
                                            }
                                          
                                        }
                                        // Every piece was added with a leading comma, so the first
                                        // character is dropped: ",Link,Refer" becomes
                                        // "Link,Refer". If nothing was added, the new value stays
                                        // empty.
                                        if (sDescription.Length > 0)
                                        {
                                            sDescription = sDescription.Remove(0, 1);
                                            sNewValue = sDescription;
                                        }
                                      
                                    }

                                    // The rule is found in ADD_RULE_WITH_RULESET by description.
                                    // The text passes through oCTools.CompileSQL before being
                                    // quoted into the filter.
                                    dr = oDsInput.Tables["ADD_RULE_WITH_RULESET"].Select("RULE_DESCRIPTION ='" + oCTools.CompileSQL(oDsInput.Tables["ADD_RULE_DTL_WITH_RULESET"].Rows[i]["RULE_DESCRIPTION"].ToString()) + "'");
                                    if (dr != null && dr.Length > 0)
                                    {
                                        sDescription = "for Rule Property '" + sWhere + "' of Rule '" + dr[0]["RULE_DESCRIPTION"].ToString() + "'";
                                        // The rule's set serial number then finds the new set in
                                        // ADD_RULE_SET.
                                        iOldValue = int.Parse(dr[0]["RULE_SET_SL_NO"].ToString());
                                        dr = oDsInput.Tables["ADD_RULE_SET"].Select("RULE_SET_SL_NO = " + iOldValue);
                                        if (dr != null && dr.Length > 0)
                                        {
                                            // Context example: "for Rule Property 'Format' of Rule
                                            // 'R1' in Rule Set 'S1'".
                                            sAltHelpPgPath = sDescription + " in Rule Set '" + dr[0]["RULE_SET_NAME"].ToString() + "'";

                                            // The entry is recorded under ATTRIBUTE_NAME with an
                                            // empty old value.
                                            oCTools.AuditChange("ORDER_RULE_DETAIL", "ATTRIBUTE_NAME", sOldValue, sNewValue, sAltHelpPgPath);
                                        }
                                    }
                                }
                            }

                            if (oDsInput.Tables["ADD_CUSTOM_RULE_DTL_WITH_RULESET"].Rows.Count > 0)
                            {
                                for (int i = 0; i < oDsInput.Tables["ADD_CUSTOM_RULE_DTL_WITH_RULESET"].Rows.Count; i++)
                                {
                                    iOrderType = 0;
                                    string sDescription = string.Empty;
                                    sOldValue = string.Empty;
                                    sNewValue = string.Empty;
                                    sAltHelpPgPath = string.Empty;
                                    ods = new DataSet();
                                    CSQLManager.MakeParm(ref ods, "CHAR_ID", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["ADD_CUSTOM_RULE_DTL_WITH_RULESET"].Rows[i]["CHAR_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    // The custom characteristic's name comes from CUSTOM_CHAR_MSTR
                                    // and is wrapped as "for Rule Property'name'".
                                    oCDBManager.GetFieldValue("CUSTOM_CHAR_MSTR", "CHAR_NAME", ref sWhere, ods);
                                    sWhere = "for Rule Property'" + sWhere + "'";
                                    sDescription = string.Empty;
                                    // A group is all rows sharing a rule description, CHAR_ID,
                                    // CLASS_ID and OBJECT_TYPE.
                                    dr = oDsInput.Tables["ADD_CUSTOM_RULE_DTL_WITH_RULESET"].Select(" RULE_DESCRIPTION ='" + oCTools.CompileSQL(oDsInput.Tables["ADD_CUSTOM_RULE_DTL_WITH_RULESET"].Rows[i]["RULE_DESCRIPTION"].ToString()) + "'" + " AND CHAR_ID =" + int.Parse(oDsInput.Tables["ADD_CUSTOM_RULE_DTL_WITH_RULESET"].Rows[i]["CHAR_ID"].ToString()) + " AND CLASS_ID =" + int.Parse(oDsInput.Tables["ADD_CUSTOM_RULE_DTL_WITH_RULESET"].Rows[i]["CLASS_ID"].ToString()) + " AND OBJECT_TYPE =" + int.Parse(oDsInput.Tables["ADD_CUSTOM_RULE_DTL_WITH_RULESET"].Rows[i]["OBJECT_TYPE"].ToString()));
                                    if (dr != null && dr.Length > 0)
                                    {
                                        iOrderType = dr.Length - 1;

                                        for (int j = 0; j < dr.Length; j++)
                                        {

                                            // A row with a LOV_ID shows that list entry's
                                            // LOV_DISPLAY text; a row without one shows its free
                                            // VALUE.
                                            if (dr[j]["LOV_ID"] != DBNull.Value)
                                            {
                                                ods = new DataSet();
                                                CSQLManager.MakeParm(ref ods, "LOV_ID", CEnumerator.DBManager.DataTypes.Text, dr[j]["LOV_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                                // sNewValue is only scratch inside the loop; after
                                                // the loop it is replaced by the joined text.
                                                oCDBManager.GetFieldValue("CUSTOM_LOV_MSTR", "LOV_DISPLAY", ref sNewValue, ods);
                                                sDescription = sDescription + "," + sNewValue;
                                            }
                                            else
                                            {
                                                sDescription = sDescription + "," + dr[j]["VALUE"].ToString();
                                            }

                                        }
                                        if (sDescription.Length > 0)
                                        {
                                            // The leading comma is dropped as in the built-in
                                            // detail case.
                                            sDescription = sDescription.Remove(0, 1);
                                            sNewValue = sDescription;
                                        }
                                    }
                                    // The rule and its new set are found through
                                    // ADD_RULE_WITH_RULESET and RULE_SET_SL_NO, as for built-in
                                    // details.
                                    dr = oDsInput.Tables["ADD_RULE_WITH_RULESET"].Select("RULE_DESCRIPTION ='" + oCTools.CompileSQL(oDsInput.Tables["ADD_CUSTOM_RULE_DTL_WITH_RULESET"].Rows[i]["RULE_DESCRIPTION"].ToString()) + "'");
                                    if (dr != null && dr.Length > 0)
                                    {


                                        sDescription = sWhere + " of Rule '" + dr[0]["RULE_DESCRIPTION"].ToString() + "'";
                                        iOldValue = int.Parse(dr[0]["RULE_SET_SL_NO"].ToString());
                                        dr = oDsInput.Tables["ADD_RULE_SET"].Select("RULE_SET_SL_NO = " + iOldValue);
                                        if (dr != null && dr.Length > 0)
                                        {
                                            sAltHelpPgPath = sDescription + " in Rule Set '" + dr[0]["RULE_SET_NAME"].ToString() + "'";

                                            oCTools.AuditChange("ORDER_RULE_DETAIL", "ATTRIBUTE_NAME", sOldValue, sNewValue, sAltHelpPgPath);
                                        }
                                    }
                                    // Skips the rest of the group. Three matching rows at indexes
                                    // 0, 1 and 2 give iOrderType 2, so i becomes 2 and the loop's
                                    // increment moves to 3. This relies on a group's rows being
                                    // adjacent in the table.
                                    i = i + iOrderType;
                                }
                            }

                        }
                    }
                    // Rule additions to existing sets are also held for the combined rule flush.
                    if (oDsInputTableCollection.Contains("ADD_RULE") || oDsInputTableCollection.Contains("UPDATE_RULE") || oDsInputTableCollection.Contains("REMOVE_RULE"))
                    {
                        if (DsOldTableCollection.Contains("RULE_DETAILS") && sProcessStatus.Contains("sOrderRuleSuccess"))
                        {
                            //rule add
                            if (oDsInput.Tables["ADD_RULE"].Rows.Count > 0)
                            {
                                sOldValue = "";
                                sNewValue = string.Empty;

                                for (int i = 0; i < oDsInput.Tables["ADD_RULE"].Rows.Count; i++)
                                {
                                    sAltHelpPgPath = string.Empty;
                                    // The first snapshot rule in the target set supplies the set
                                    // caption. Adding to a set that has no rules yet gives empty
                                    // context.
                                    dr = oDsOldData.Tables["RULE_DETAILS"].Select("RULE_SET_ID =" + int.Parse(oDsInput.Tables["ADD_RULE"].Rows[i]["RULE_SET_ID"].ToString()));
                                    if (dr != null && dr.Length > 0)
                                    {
                                        sAltHelpPgPath = "to Rule Set '" + dr[0]["RULE_SET_CAPTION"].ToString() + "'";
                                    }

                                    // The new rule's description is logged with an empty old
                                    // value.
                                    oCTools.AuditChange("ORDER_RULE", "RULE_DESCRIPTION", sOldValue, oDsInput.Tables["ADD_RULE"].Rows[i]["RULE_DESCRIPTION"].ToString(), sAltHelpPgPath);

                                }
                            }
                        }
                      
                    }

                    if (oDsInputTableCollection.Contains("ADD_RULE_DTL") || oDsInputTableCollection.Contains("UPDATE_RULE_DTL") || oDsInputTableCollection.Contains("REMOVE_RULE_DTL") || oDsInputTableCollection.Contains("ADD_CUSTOM_RULE_DTL") || oDsInputTableCollection.Contains("REMOVE_CUSTOM_RULE_DTL"))
                    {
                        if (DsOldTableCollection.Contains("RULE_DETAILS") && DsOldTableCollection.Contains("RULE_ATTRIBUTE_LIST") && DsOldTableCollection.Contains("RULE_ATTRIBUTE_DETAILS") && sProcessStatus.Contains("sOrderRuleSuccess"))
                        {
                            if (oDsInput.Tables["ADD_RULE_DTL"].Rows.Count > 0)
                            {
                                for (int i = 0; i < oDsInput.Tables["ADD_RULE_DTL"].Rows.Count; i++)
                                {
                                    // Per-row values are reset, so a row skipped by continue
                                    // leaves nothing for the next row.
                                    iOrderType = 0;
                                    string sDescription = string.Empty;
                                    sOldValue = string.Empty;
                                    sNewValue = string.Empty;
                                    sAltHelpPgPath = string.Empty;
                                    ods = new DataSet();
                                    // Skips a detail that is also in REMOVE_RULE_DTL, mirroring
                                    // the check in the removal loop.
                                    if (oDsInput.Tables["REMOVE_RULE_DTL"].Rows.Count > 0)
                                    {
                                        dr = oDsInput.Tables["REMOVE_RULE_DTL"].Select(" ATTRIBUTE_ID =" + int.Parse(oDsInput.Tables["ADD_RULE_DTL"].Rows[i]["ATTRIBUTE_ID"].ToString()) + " AND RULE_ID =" + int.Parse(oDsInput.Tables["ADD_RULE_DTL"].Rows[i]["RULE_ID"].ToString()));
                                        if (dr != null && dr.Length > 0)
                                        {
                                            continue;
                                        }
                                    }
                                    CSQLManager.MakeParm(ref ods, "ATTRIBUTE_ID", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["ADD_RULE_DTL"].Rows[i]["ATTRIBUTE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    // The attribute's display name, for the context, comes from
                                    // ORDER_RULE_ATTR_MSTR.
                                    oCDBManager.GetFieldValue("ORDER_RULE_ATTR_MSTR", "ATTRIBUTE_NAME", ref sAltHelpPgPath, ods);
                                    // Rows sharing rule id and attribute id are joined into one
                                    // value, as with new rule sets.
                                    dr = oDsInput.Tables["ADD_RULE_DTL"].Select(" RULE_ID =" + int.Parse(oDsInput.Tables["ADD_RULE_DTL"].Rows[i]["RULE_ID"].ToString()) + " AND ATTRIBUTE_ID = " + int.Parse(oDsInput.Tables["ADD_RULE_DTL"].Rows[i]["ATTRIBUTE_ID"].ToString()));
                                    if (dr != null && dr.Length > 0)
                                    {
                                        iOrderType = dr.Length - 1;
                                        for (int j = 0; j < dr.Length; j++)
                                        {
                                            // A team attribute's value is a team id, shown by its
                                            // WF_TEAM_NAME. An empty id adds nothing.
                                            if (int.Parse(dr[j]["ATTRIBUTE_ID"].ToString()) == (int)CEnumerator.GenericMasters.CAPTURE_WF_TEAM)
                                            {
                                                if (dr[j]["ATTRIBUTE_VALUE"].ToString().Length > 0)
                                                {
                                                    ods = new DataSet();
                                                    CSQLManager.MakeParm(ref ods, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Text, dr[j]["ATTRIBUTE_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                                    oCDBManager.GetFieldValue("WF_TEAM_MST", "WF_TEAM_NAME", ref sWhere, ods);
                                                    sDescription = sDescription + "," + sWhere;
                                                }
                                            }
                                            else if (int.Parse(dr[j]["ATTRIBUTE_ID"].ToString()) == (int)CEnumerator.GenericMasters.RULE_CATEGORY)
                                            {
                                                switch (dr[j]["ATTRIBUTE_VALUE"].ToString())
                                                {
                                                    case "0":
                                                        sDescription = sDescription + "," + "Entry";
                                                        break;
                                                    case "1":
                                                        sDescription = sDescription + "," + "Exit";
                                                        break;
                                                    default:
                                                        break;
                                                }
                                            }
                                            else if (int.Parse(dr[j]["ATTRIBUTE_ID"].ToString()) == (int)CEnumerator.GenericMasters.ATTACHEMENT_FORMAT)
                                            {
                                                switch (dr[j]["ATTRIBUTE_VALUE"].ToString())
                                                {
                                                    case "1":
                                                        sDescription = sDescription + "," + "Link document";
                                                        break;
                                                    case "2":
                                                        sDescription = sDescription + "," + "Refer document";
                                                        break;
                                                    case "3":
                                                        sDescription = sDescription + "," + "Link/Refer document";
                                                        break;
                                                    case "4":
                                                        sDescription = sDescription + "," + "Link document with Physical file";
                                                        break;
                                                    case "5":
                                                        sDescription = sDescription + "," + "Refer document with Physical file";
                                                        break;
                                                    case "6":
                                                        sDescription = sDescription + "," + "Link/Refer document with Physical file";
                                                        break;
                                                    default:
                                                        break;
                                                }
                                            }
                                            else if (int.Parse(dr[j]["ATTRIBUTE_ID"].ToString()) == (int)CEnumerator.GenericMasters.COMMENT_ATTCHMENT_TYPE)
                                            {
                                                switch (dr[j]["ATTRIBUTE_VALUE"].ToString())
                                                {
                                                    case "4":
                                                        sDescription = sDescription + "," + "Specter";
                                                        break;
                                                    case "6":
                                                        sDescription = sDescription + "," + "Related Files";
                                                        break;
                                                    case "1":
                                                        sDescription = sDescription + "," + "Comments";
                                                        break;
                                                    case "11":
                                                        sDescription = sDescription + "," + "Client Comments";
                                                        break;
                                                    case "0":
                                                        sDescription = sDescription + "," + "Markups";
                                                        break;
                                                    case "10":
                                                        sDescription = sDescription + "," + "Squad Check Comments";
                                                        break;
                                                    case "12":
                                                        sDescription = sDescription + "," + "Referenced document";
                                                        break;

                                                    default:
                                                        break;
                                                }
                                            }
                                            else if (int.Parse(dr[j]["ATTRIBUTE_ID"].ToString()) == (int)CEnumerator.GenericMasters.TZ_DL_FLAG)
                                            {
                                                switch (dr[j]["ATTRIBUTE_VALUE"].ToString())
                                                {
                                                    case "0":
                                                        sDescription = sDescription + "," + "Link";
                                                        break;
                                                    case "1":
                                                        sDescription = sDescription + "," + "Refer";
                                                        break;
                                                    case "2":
                                                        sDescription = sDescription + "," + "Link/Refer";
                                                        break;
                                                    default:
                                                        break;
                                                }
                                            }
                                            else if (int.Parse(dr[j]["ATTRIBUTE_ID"].ToString()) == (int)CEnumerator.GenericMasters.TRANSACTION_NATURE)
                                            {
                                                switch (dr[j]["ATTRIBUTE_VALUE"].ToString())
                                                {
                                                    case "0":
                                                        sDescription = sDescription + "," + "Enabled";
                                                        break;
                                                    case "1":
                                                        sDescription = sDescription + "," + "Disabled";
                                                        break;
                                                    default:
                                                        break;
                                                }
                                            }
                                            else
                                            {
                                                // Attributes without a mapping keep their raw value.
                                                sDescription = sDescription + "," + dr[j]["ATTRIBUTE_VALUE"].ToString();
                                                
                                            }
                                        }
                                        if (sDescription.Length > 0)
                                        {
                                            // Drops the leading comma added with the first piece.
                                            sDescription = sDescription.Remove(0, 1);
                                            sNewValue = sDescription;
                                        }
                                    }

                                    // The rule must be in the snapshot, which gives the set
                                    // caption. The rule description comes from the input row.
                                    dr = oDsOldData.Tables["RULE_DETAILS"].Select("RULE_ID =" + int.Parse(oDsInput.Tables["ADD_RULE_DTL"].Rows[i]["RULE_ID"].ToString()));
                                    if (dr != null && dr.Length > 0)
                                    {
                                        sDescription = "for Rule Property '" + sAltHelpPgPath + "' of Rule '" + oDsInput.Tables["ADD_RULE_DTL"].Rows[i]["RULE_DESCRIPTION"].ToString() + "' in Rule Set '" + dr[0]["RULE_SET_CAPTION"].ToString()+"'";

                                        // The old value is always empty here, so an entry is made
                                        // whenever the joined text is not blank.
                                        if (sOldValue.Trim() != sNewValue.Trim())
                                        {
                                            oCTools.AuditChange("ORDER_RULE_DETAIL", "ATTRIBUTE_VALUE", sOldValue, sNewValue, sDescription);
                                        }
                                    }


                                    // Skips the group's remaining rows, as in the custom-rule
                                    // loop; it is not reached for rows skipped by continue.
                                    i = i + iOrderType;


                                }
                            }

                            if (oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows.Count > 0)
                            {
                                for (int i = 0; i < oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows.Count; i++)
                                {
                                    iOrderType = 0;
                                    string sDescription = string.Empty;
                                    sOldValue = string.Empty;
                                    sNewValue = string.Empty;
                                    dr = null;
                                    sAltHelpPgPath = string.Empty;
                                    ods = new DataSet();
                                    // Looks for the characteristic's existing values on this rule
                                    // in the snapshot, to tell whether the rule already had it.
                                    dr = oDsOldData.Tables["RULE_ATTRIBUTE_DETAILS"].Select("IS_CUSTOM = 1" +" AND RULE_ID =" + int.Parse(oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[i]["RULE_ID"].ToString()) + " AND ATTRIBUTE_ID =" + int.Parse(oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[i]["CHAR_ID"].ToString()) + " AND CLASS_ID =" + int.Parse(oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[i]["CLASS_ID"].ToString()) + " AND OBJECT_TYPE =" + int.Parse(oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[i]["OBJECT_TYPE"].ToString()));
                                    if (dr != null && dr.Length > 0)
                                    {
                                        // The snapshot gives the display name, and all existing
                                        // values are joined as the old text.
                                        sAltHelpPgPath = dr[0]["ATTRIBUTE_NAME"].ToString();
                                        for (int j = 0; j < dr.Length; j++)
                                        {
                                            sDescription = sDescription + "," + dr[j]["ATTRIBUTE_VALUE"].ToString();
                                        }
                                        if (sDescription.Length > 0)
                                        {
                                            sDescription = sDescription.Remove(0, 1);
                                            sOldValue = sDescription;
                                        }
                                        sDescription = string.Empty;



                                        // The new values come from every input row of the same
                                        // group, with LOV entries shown by display text.
                                        dr = oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Select(" RULE_ID =" + int.Parse(oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[i]["RULE_ID"].ToString()) + " AND CHAR_ID =" + int.Parse(oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[i]["CHAR_ID"].ToString()) + " AND CLASS_ID =" + int.Parse(oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[i]["CLASS_ID"].ToString()) + " AND OBJECT_TYPE =" + int.Parse(oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[i]["OBJECT_TYPE"].ToString()));
                                        if (dr != null && dr.Length > 0)
                                        {
                                            iOrderType = dr.Length - 1;

                                            for (int j = 0; j < dr.Length; j++)
                                            {

                                                if (dr[j]["LOV_ID"] != DBNull.Value)
                                                {
                                                    ods = new DataSet();
                                                    CSQLManager.MakeParm(ref ods, "LOV_ID", CEnumerator.DBManager.DataTypes.Text, dr[j]["LOV_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                                    oCDBManager.GetFieldValue("CUSTOM_LOV_MSTR", "LOV_DISPLAY", ref sWhere, ods);
                                                    sDescription = sDescription + "," + sWhere;

                                                }
                                                else
                                                {
                                                    sDescription = sDescription + "," + dr[j]["VALUE"].ToString();
                                                }

                                            }
                                            if (sDescription.Length > 0)
                                            {
                                                sDescription = sDescription.Remove(0, 1);
                                                sNewValue = sDescription;
                                            }
                                        }

                                        dr = oDsOldData.Tables["RULE_DETAILS"].Select("RULE_ID =" + int.Parse(oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[i]["RULE_ID"].ToString()));
                                        if (dr != null && dr.Length > 0)
                                        {
                                            sDescription = "for Rule Property '" + sAltHelpPgPath + "' of Rule '" + dr[0]["RULE_DESCRIPTION"].ToString() + "' in Rule Set '" + dr[0]["RULE_SET_CAPTION"].ToString()+"'";
                                            // A change in the joined values is logged under
                                            // ATTRIBUTE_VALUE only when the trimmed texts differ.
                                            if (sOldValue.Trim() != sNewValue.Trim())
                                            {
                                                oCTools.AuditChange("ORDER_RULE_DETAIL", "ATTRIBUTE_VALUE", sOldValue, sNewValue, sDescription);
                                            }
                                        }
                                        // Skips the rest of the group after the
                                        // existing-characteristic case.
                                        i = i + iOrderType;
                                    }
                                    else
                                    {
                                        // No existing values means a new characteristic. Its name
                                        // comes from CUSTOM_CHAR_MSTR, and it is logged under
                                        // ATTRIBUTE_NAME with an empty old value.
                                        ods = new DataSet();
                                        CSQLManager.MakeParm(ref ods, "CHAR_ID", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[i]["CHAR_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        oCDBManager.GetFieldValue("CUSTOM_CHAR_MSTR", "CHAR_NAME", ref sAltHelpPgPath, ods);
                                        dr = oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Select(" RULE_ID =" + int.Parse(oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[i]["RULE_ID"].ToString()) + " AND CHAR_ID =" + int.Parse(oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[i]["CHAR_ID"].ToString()) + " AND CLASS_ID =" + int.Parse(oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[i]["CLASS_ID"].ToString()) + " AND OBJECT_TYPE =" + int.Parse(oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[i]["OBJECT_TYPE"].ToString()));
                                        if (dr != null && dr.Length > 0)
                                        {
                                            iOrderType = dr.Length - 1;

                                            for (int j = 0; j < dr.Length; j++)
                                            {

                                                if (dr[j]["LOV_ID"] != DBNull.Value)
                                                {
                                                    ods = new DataSet();
                                                    CSQLManager.MakeParm(ref ods, "LOV_ID", CEnumerator.DBManager.DataTypes.Text, dr[j]["LOV_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                                    oCDBManager.GetFieldValue("CUSTOM_LOV_MSTR", "LOV_DISPLAY", ref sWhere, ods);
                                                    sDescription = sDescription + "," + sWhere;

                                                }
                                                else
                                                {
                                                    sDescription = sDescription + "," + dr[j]["VALUE"].ToString();
                                                }

                                            }
                                            if (sDescription.Length > 0)
                                            {
                                                sDescription = sDescription.Remove(0, 1);
                                                sNewValue = sDescription;
                                            }
                                        }
                                        dr = oDsOldData.Tables["RULE_DETAILS"].Select("RULE_ID =" + int.Parse(oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[i]["RULE_ID"].ToString()));
                                        if (dr != null && dr.Length > 0)
                                        {
                                            // The context uses the rule description from the input
                                            // row and the set caption from the snapshot.
                                            sDescription = "for Rule Property '" + sAltHelpPgPath + "' of Rule '" + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[i]["RULE_DESCRIPTION"].ToString() + "' in Rule Set '" + dr[0]["RULE_SET_CAPTION"].ToString()+"'";
                                            oCTools.AuditChange("ORDER_RULE_DETAIL", "ATTRIBUTE_NAME", sOldValue, sNewValue, sDescription);
                                        }
                                        // The same group skip applies to new characteristics.
                                        i = i + iOrderType;
                                    }




                                }
                            }
                        }
                    }
                    // Flushes all rule, rule-set and rule-detail entries under RuleMangement. It
                    // runs on every call with no section gate. Each earlier flushing section has
                    // cleared the list, so it holds only entries added since the last flush.
                    if (moBaton.AuditChange != null && moBaton.AuditChange.Count > 0)
                    {
                        sErrorParams = moBaton.AuditChange;
                        sReturnID = String.Join(" ", sErrorParams);
                        sReturnID = sReturnID.TrimEnd(new char[] { ';' });
                        if (sReturnID.Length > 0)
                        {
                            LogOperation(CEnumerator.Project.Operations.RuleMangement, CEnumerator.Objects.Project, iOrderID, iRevNo, sReturnID);
                        }
                        moBaton.AuditChange.Clear();
                    }

                    //Lifecycle details 
                    if (oDsInputTableCollection.Contains("ADD_LCS") || oDsInputTableCollection.Contains("UPDATE_LCS") || oDsInputTableCollection.Contains("REMOVE_LCS"))
                    {
                        //Remove Lifecycle
                        if (DsOldTableCollection.Contains("LCS_DETAILS") && sProcessStatus.Contains("sOrderLifecycleSuccess"))
                        {
                            if (oDsInput.Tables["REMOVE_LCS"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                sErrorParams = new List<string>();
                                sWhere = string.Empty;
                                // Each removed status code is the old value, with an empty new
                                // value.
                                for (int i = 0; i < oDsInput.Tables["REMOVE_LCS"].Rows.Count; i++)
                                {
                                    oCTools.AuditChange("ORDER_LCS", "STATUS_CODE", oDsInput.Tables["REMOVE_LCS"].Rows[i]["STATUS_CODE"].ToString(), sNewValue, "");
                                }
                            }

                            //Add Lifecycle
                            if (oDsInput.Tables["ADD_LCS"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["ADD_LCS"].Rows.Count; i++)
                                {
                                    // Each added status code is the new value, with an empty old
                                    // value.
                                    oCTools.AuditChange("ORDER_LCS", "STATUS_CODE", sOldValue, oDsInput.Tables["ADD_LCS"].Rows[i]["STATUS_CODE"].ToString(), "");
                                }
                            }

                            //Update Lifecycle
                            if (oDsInput.Tables["UPDATE_LCS"].Rows.Count > 0)
                            {

                                for (int i = 0; i < oDsInput.Tables["UPDATE_LCS"].Rows.Count; i++)
                                {
                                    sAltHelpPgPath = string.Empty;
                                    // The old row is matched by STATUS_CODE, quoted into the
                                    // filter after oCTools.CompileSQL.
                                    dr = oDsOldData.Tables["LCS_DETAILS"].Select("STATUS_CODE ='" + oCTools.CompileSQL(oDsInput.Tables["UPDATE_LCS"].Rows[i]["STATUS_CODE"].ToString()) + "'");
                                    if (dr != null && dr.Length > 0)
                                    {
                                        // Context example: "for Life cycle Status/Issue Purpose
                                        // 'ST1'".
                                        sAltHelpPgPath = "for Life cycle Status/Issue Purpose '" + dr[0]["STATUS_CODE"].ToString() + "'";
                                        for (int j = 0; j < oDsInput.Tables["UPDATE_LCS"].Columns.Count; j++)
                                        {
                                            sField = oDsInput.Tables["UPDATE_LCS"].Columns[j].ColumnName;
                                            if (oDsOldData.Tables["LCS_DETAILS"].Columns.Contains(sField) && oDsInput.Tables["UPDATE_LCS"].Rows[i][sField] != DBNull.Value)
                                            {
                                                // A fresh parameter set per column serves the single
                                                // lookup the revision series case may need.
                                                ods = new DataSet();
                                                sOldValue = string.Empty;
                                                sNewValue = string.Empty;
                                                sUpdate = oDsInput.Tables["UPDATE_LCS"].Rows[i][sField].ToString();
                                                // Only these six columns are audited.
                                                if (sField == "STATUS_CODE" || sField == "REV_SERIES_ID" || sField == "ESTIMATED_EFFORT" || sField == "STATUS_DESC" || sField == "TRANS_TYPE_CODE" || sField== "AGING_DAYS")
                                                {
                                                    // A revision series change is logged by description.
                                                    // The new id is resolved in REV_SERIES_HDR_MST, and
                                                    // the old text comes from the snapshot's DESCR.
                                                    if (sField == "REV_SERIES_ID")
                                                    {
                                                        if (sUpdate.Length > 0)
                                                        {
                                                            CSQLManager.MakeParm(ref ods, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Text, sUpdate, CEnumerator.DBManager.DBOperators.EqualTo);
                                                            oCDBManager.GetFieldValue("REV_SERIES_HDR_MST", "DESCR", ref sNewValue, ods);
                                                            if (sNewValue == null)
                                                            {
                                                                sNewValue = string.Empty;
                                                            }
                                                        }
                                                        sOldValue = dr[0]["DESCR"].ToString();
                                                    }
                                                    else
                                                    {
                                                        // Other columns compare their raw snapshot and input
                                                        // text.
                                                        sOldValue = dr[0][sField].ToString();
                                                        sNewValue = oDsInput.Tables["UPDATE_LCS"].Rows[i][sField].ToString();
                                                    }
                                                    if (sOldValue.Trim() != sNewValue.Trim())
                                                    {
                                                        oCTools.AuditChange("ORDER_LCS", sField, sOldValue, sNewValue, sAltHelpPgPath);
                                                    }
                                                }
                                            }
                                        }


                                    }


                                }
                            }

                            // Flushes lifecycle entries under LCSManagement.
                            if (moBaton.AuditChange != null && moBaton.AuditChange.Count > 0)
                            {
                                sErrorParams = moBaton.AuditChange;
                                sReturnID = String.Join(" ", sErrorParams);
                                sReturnID = sReturnID.TrimEnd(new char[] { ';' });
                                if (sReturnID.Length > 0)
                                {
                                    LogOperation(CEnumerator.Project.Operations.LCSManagement, CEnumerator.Objects.Project, iOrderID, iRevNo, sReturnID);
                                }
                                moBaton.AuditChange.Clear();
                            }

                        }
                    }

                    // All four distribution tables are read below, so each must be in the input
                    // whenever any opens the section.
                    if (oDsInputTableCollection.Contains("INPUT_ADD_LCS_DIST_OPTION_USERS") || oDsInputTableCollection.Contains("INPUT_ADD_LCS_DIST_OPTION_GROUP") || oDsInputTableCollection.Contains("INPUT_REMOVE_LCS_DIST_OPTION_USERS") || oDsInputTableCollection.Contains("INPUT_REMOVE_LCS_DIST_OPTION_GROUP"))
                    {
                        // Both snapshot tables must exist for the section to run. The comparisons
                        // below use only the input tables.
                        if ((DsOldTableCollection.Contains("LCS_DIST_OPTION_USER_DTL") && DsOldTableCollection.Contains("LCS_DIST_OPTION_USER_GROUP_DTL")) && sProcessStatus.Contains("sOrderLifecycleSuccess"))
                        {
                            if (oDsInput.Tables["INPUT_REMOVE_LCS_DIST_OPTION_USERS"].Rows.Count > 0)
                            {
                                sNewValue = string.Empty;
                                sOldValue = string.Empty;
                                sAltHelpPgPath = string.Empty;
                            

                                for (int i = 0; i < oDsInput.Tables["INPUT_REMOVE_LCS_DIST_OPTION_USERS"].Rows.Count; i++)
                                {
                                    // A user removed and re-added for the same status code in one
                                    // save is skipped; the addition loop skips the same pair.
                                    if (oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS"].Rows.Count > 0)
                                    {
                                        dr = oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS"].Select(" LOGIN_NAME ='" + oCTools.CompileSQL(oDsInput.Tables["INPUT_REMOVE_LCS_DIST_OPTION_USERS"].Rows[i]["LOGIN_NAME"].ToString()) + "'" + " AND STATUS_CODE ='" + oCTools.CompileSQL(oDsInput.Tables["INPUT_REMOVE_LCS_DIST_OPTION_USERS"].Rows[i]["STATUS_CODE"].ToString())+"'");
                                        if (dr != null && dr.Length > 0)
                                        {
                                            continue;
                                        }
                                        
                                    }
                                    // The login sits in sNewValue but is passed in the old-value
                                    // position, so a removed user shows as the prior value.
                                    sNewValue = oDsInput.Tables["INPUT_REMOVE_LCS_DIST_OPTION_USERS"].Rows[i]["LOGIN_NAME"].ToString();
                                    // The context names the status code from the input row.
                                    sAltHelpPgPath = "from Life cycle status/Issue purpose Code '" + oDsInput.Tables["INPUT_REMOVE_LCS_DIST_OPTION_USERS"].Rows[i]["STATUS_CODE"].ToString() + "'";
                                    oCTools.AuditChange("ORDER_LCS_DIST", "LOGIN_NAME", sNewValue, sOldValue, sAltHelpPgPath);
                                }
                            }

                            if (oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                sAltHelpPgPath = string.Empty;
                              


                                for (int i = 0; i < oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS"].Rows.Count; i++)
                                {
                                    // Mirrors the removal check: a login with the same status code
                                    // in both tables is skipped.
                                    if (oDsInput.Tables["INPUT_REMOVE_LCS_DIST_OPTION_USERS"].Rows.Count > 0)
                                    {
                                        dr = oDsInput.Tables["INPUT_REMOVE_LCS_DIST_OPTION_USERS"].Select(" LOGIN_NAME ='" + oCTools.CompileSQL(oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS"].Rows[i]["LOGIN_NAME"].ToString()) + "'" + " AND STATUS_CODE ='" + oCTools.CompileSQL(oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS"].Rows[i]["STATUS_CODE"].ToString())+"'");
                                        if (dr != null && dr.Length > 0)
                                        {
                                            continue;
                                        }
                                        
                                    }
                                    sNewValue = oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS"].Rows[i]["LOGIN_NAME"].ToString();
                                    sAltHelpPgPath = "to Life cycle status/Issue purpose code '" + oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS"].Rows[i]["STATUS_CODE"].ToString() + "'";
                                    // Added users are logged as the new value, with an empty old
                                    // one.
                                    oCTools.AuditChange("ORDER_LCS_DIST", "LOGIN_NAME", sOldValue, sNewValue, sAltHelpPgPath);
                                }
                            }

                            if (oDsInput.Tables["INPUT_REMOVE_LCS_DIST_OPTION_GROUP"].Rows.Count > 0)
                            {
                                sNewValue = string.Empty;
                                sOldValue = string.Empty;
                                sAltHelpPgPath = string.Empty;
                                


                                for (int i = 0; i < oDsInput.Tables["INPUT_REMOVE_LCS_DIST_OPTION_GROUP"].Rows.Count; i++)
                                {
                                    // Groups are matched on group code and status code before
                                    // skipping.
                                    if (oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_GROUP"].Rows.Count > 0)
                                    {
                                        dr = oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_GROUP"].Select(" GROUP_CODE ='" + oCTools.CompileSQL(oDsInput.Tables["INPUT_REMOVE_LCS_DIST_OPTION_GROUP"].Rows[i]["GROUP_CODE"].ToString()) + "'" + " AND STATUS_CODE ='" + oCTools.CompileSQL(oDsInput.Tables["INPUT_REMOVE_LCS_DIST_OPTION_GROUP"].Rows[i]["STATUS_CODE"].ToString()) + "'");
                                        if (dr != null && dr.Length > 0)
                                        {
                                            continue;
                                        }

                                    }

                                    ods = new DataSet();
                                    CSQLManager.MakeParm(ref ods, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_REMOVE_LCS_DIST_OPTION_GROUP"].Rows[i]["GROUP_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    // The removed group's description is read into sNewValue and
                                    // passed in the old-value position.
                                    oCDBManager.GetFieldValue("USER_GROUP_MSTR", "GROUP_DESC", ref sNewValue, ods);
                                    sAltHelpPgPath = "from Life cycle status/Issue purpose code '" + oDsInput.Tables["INPUT_REMOVE_LCS_DIST_OPTION_GROUP"].Rows[i]["STATUS_CODE"].ToString() + "'";
                                    oCTools.AuditChange("ORDER_LCS_DIST", "GROUP_CODE", sNewValue, sOldValue, sAltHelpPgPath);
                                }
                            }

                            if (oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_GROUP"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                sAltHelpPgPath = string.Empty;
                                


                                for (int i = 0; i < oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_GROUP"].Rows.Count; i++)
                                {
                                    if (oDsInput.Tables["INPUT_REMOVE_LCS_DIST_OPTION_GROUP"].Rows.Count > 0)
                                    {
                                        // Added groups also found among removals are skipped.
                                        dr = oDsInput.Tables["INPUT_REMOVE_LCS_DIST_OPTION_GROUP"].Select(" GROUP_CODE ='" + oCTools.CompileSQL(oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_GROUP"].Rows[i]["GROUP_CODE"].ToString()) + "'" + " AND STATUS_CODE ='" + oCTools.CompileSQL(oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_GROUP"].Rows[i]["STATUS_CODE"].ToString()) + "'");
                                        if (dr != null && dr.Length > 0)
                                        {
                                            continue;
                                        }

                                    }

                                    ods = new DataSet();
                                    CSQLManager.MakeParm(ref ods, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_GROUP"].Rows[i]["GROUP_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    // The added group's description is read into sOldValue and
                                    // passed in the new-value position.
                                    oCDBManager.GetFieldValue("USER_GROUP_MSTR", "GROUP_DESC", ref sOldValue, ods);
                                    
                                    sAltHelpPgPath = "to Life cycle status/Issue purpose code '" + oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_GROUP"].Rows[i]["STATUS_CODE"].ToString() + "'";
                                    oCTools.AuditChange("ORDER_LCS_DIST", "GROUP_CODE", sNewValue, sOldValue, sAltHelpPgPath);
                                }
                            }



                            // Flushes distribution-list entries under LCSDistribution, the
                            // category the group-wise LCS section also uses.
                            if (moBaton.AuditChange != null && moBaton.AuditChange.Count > 0)
                            {
                                sErrorParams = moBaton.AuditChange;
                                sReturnID = String.Join(" ", sErrorParams);
                                sReturnID = sReturnID.TrimEnd(new char[] { ';' });
                                if (sReturnID.Length > 0)
                                {
                                    LogOperation(CEnumerator.Project.Operations.LCSDistribution, CEnumerator.Objects.Project, iOrderID, iRevNo, sReturnID);
                                }
                                moBaton.AuditChange.Clear();
                            }

                        }
                    }

                    //Transmittal Type Audit Track
                    if (oDsInputTableCollection.Contains("ADD_TRANS_TYPE") || oDsInputTableCollection.Contains("UPDATE_TRANS_TYPE") || oDsInputTableCollection.Contains("REMOVE_TRANS_TYPE"))
                    {
                        if (DsOldTableCollection.Contains("TRANSMITTAL_DETAILS") && sProcessStatus.Contains("sOrderTranstypeSuccess"))
                        {
                            if (oDsInput.Tables["REMOVE_TRANS_TYPE"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["REMOVE_TRANS_TYPE"].Rows.Count; i++)
                                {
                                    // The removed type code is the old value.
                                    oCTools.AuditChange("ORDER_TRANS_TYPE", "TRANS_TYPE_CODE", 
                                        oDsInput.Tables["REMOVE_TRANS_TYPE"].Rows[i]["TRANS_TYPE_CODE"].ToString(), sNewValue, "");
                                }
                            }


                            if (oDsInput.Tables["ADD_TRANS_TYPE"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["ADD_TRANS_TYPE"].Rows.Count; i++)
                                {
                                    // The added type code is the new value.
                                    oCTools.AuditChange("ORDER_TRANS_TYPE", "TRANS_TYPE_CODE", 
                                        sOldValue, oDsInput.Tables["ADD_TRANS_TYPE"].Rows[i]["TRANS_TYPE_CODE"].ToString(), "");
                                }
                            }

                            if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows.Count > 0)
                            {

                                for (int i = 0; i < oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows.Count; i++)
                                {
                                    // The old row is matched by TRANS_TYPE_CODE, quoted after
                                    // oCTools.CompileSQL.
                                    dr = oDsOldData.Tables["TRANSMITTAL_DETAILS"].Select("TRANS_TYPE_CODE ='" + oCTools.CompileSQL(oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i]["TRANS_TYPE_CODE"].ToString()) + "'");
                                    if (dr != null && dr.Length > 0)
                                    {
                                        // Context example: "for Transmittal/Submittal/Package Type
                                        // 'T1'".
                                        sAltHelpPgPath = "for Transmittal/Submittal/Package Type '" + dr[0]["TRANS_TYPE_CODE"].ToString() + "'";
                                        for (int j = 0; j < oDsInput.Tables["UPDATE_TRANS_TYPE"].Columns.Count; j++)
                                        {
                                            sField = oDsInput.Tables["UPDATE_TRANS_TYPE"].Columns[j].ColumnName;
                                            if (oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i][sField] != DBNull.Value)
                                            {

                                                sOldValue = string.Empty;
                                                sNewValue = string.Empty;
                                                ods = new DataSet();
                                                sUpdate = oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i][sField].ToString();
                                                // Only the listed columns are audited; other input
                                                // columns are ignored.
                                                if (sField == "NUM_TEMPLATE_ID" || sField == "REV_REQ_EXT_AGENCY_DOCS" || 
                                                    sField == "IS_CLIENT_DOC_NO_MANDATORY" || sField == "CONVERT_RPT_TO_PDF" || 
                                                    sField == "START_SERIAL_NO" || sField == "LAST_GENERATED_NO" || sField == "IS_LCS_MANDATORY" ||
                                                    sField == "DISTR_OPTION" || sField == "OVERRIDE_DISTR_OPTION" || sField == "REQ_MAIL_ATTACH_DISTR_USERS" ||
                                                    sField == "ROUTE_ON_RELEASE" || sField == "AGING_DAYS" || sField== "FILTER_RESOURCES" || sField== "ALLOW_MULT_TRANS_FOR_SAME_DOC_REV" || sField== "SEND_MAILS_IN_BCC"
                                                     || sField== "REPORT_TEMPLATE_ID" || sField== "TRANS_CATEGORY" || sField== "ALLOW_DOC_WITH_TRANS_LCS" || sField== "ALLOW_DOC_WITH_SAME_LCS" || sField== "ENABLE_OTP_AUTH_IN_TRANSMITTAL_DIST_LINK")

                                                {
                                                    switch (sField)
                                                    {
                                                        // A numbering template change is logged by
                                                        // description. The new id is resolved in
                                                        // NGEN_TEMPLATE_MASTER, and the old text is the
                                                        // snapshot's TEMPLATE_DESC.
                                                        case "NUM_TEMPLATE_ID":

                                                            if (sUpdate.Length > 0)
                                                            {
                                                                CSQLManager.MakeParm(ref ods, "TEMPLATE_ID", CEnumerator.DBManager.DataTypes.Text, sUpdate, CEnumerator.DBManager.DBOperators.EqualTo);
                                                                oCDBManager.GetFieldValue("NGEN_TEMPLATE_MASTER", "TEMPLATE_DESC", ref sNewValue, ods);
                                                                if (sNewValue == null)
                                                                {
                                                                    sNewValue = string.Empty;
                                                                }
                                                            }


                                                            sOldValue = dr[0]["TEMPLATE_DESC"].ToString();



                                                            break;

                                                        // A report template change is logged by name, with
                                                        // TRANSMITTAL_TEMPLATE giving the new name and
                                                        // REPORT_TEMPLATE_NAME the old.
                                                        case "REPORT_TEMPLATE_ID":

                                                            if (sUpdate.Length > 0)
                                                            {
                                                                CSQLManager.MakeParm(ref ods, "TEMPLATE_ID", CEnumerator.DBManager.DataTypes.Text, sUpdate, CEnumerator.DBManager.DBOperators.EqualTo);
                                                                oCDBManager.GetFieldValue("TRANSMITTAL_TEMPLATE", "TEMPLATE_NAME", ref sNewValue, ods);
                                                                if (sNewValue == null)
                                                                {
                                                                    sNewValue = string.Empty;
                                                                }
                                                            }


                                                            sOldValue = dr[0]["REPORT_TEMPLATE_NAME"].ToString();



                                                            break;

                                                        // The snapshot stores this flag under
                                                        // REQ_MAIL_ATTCH_DISTR_USERS, so the old value is
                                                        // read from that differently spelled column.
                                                        case "REQ_MAIL_ATTACH_DISTR_USERS":
                                                            sOldValue = dr[0]["REQ_MAIL_ATTCH_DISTR_USERS"].ToString();
                                                            sNewValue = oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i][sField].ToString();


                                                            break;
                                                        case "OVERRIDE_DISTR_OPTION":

                                                            // The old value comes from the snapshot's
                                                            // IS_OVERRIDE_DISTRIBUTIONOPTION column.
                                                            sOldValue = dr[0]["IS_OVERRIDE_DISTRIBUTIONOPTION"].ToString();
                                                            sNewValue = oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i][sField].ToString();


                                                            break;
                                                        case "CONVERT_RPT_TO_PDF":

                                                            // The old value comes from the snapshot's
                                                            // IS_CONVERT_RPT_TO_PDF column.
                                                            sOldValue = dr[0]["IS_CONVERT_RPT_TO_PDF"].ToString();
                                                            sNewValue = oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i][sField].ToString();

                                                            break;

                                                        case "TRANS_CATEGORY":

                                                            sOldValue = dr[0]["TRANS_CATEGORY"].ToString();
                                                            sNewValue = oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i][sField].ToString();
                                                            // "0" is treated as blank on both sides, so 0
                                                            // against an empty category logs nothing, while 0
                                                            // against 2 logs "" and "2".
                                                            if (sOldValue == "0")
                                                            {
                                                                sOldValue = "";
                                                            }
                                                            if (sNewValue == "0")
                                                            {
                                                                sNewValue = "";
                                                            }
                                                            break;

                                                        default:
                                                            // Columns without a case need a snapshot column of
                                                            // the same name.
                                                            sOldValue = dr[0][sField].ToString();
                                                            sNewValue = oDsInput.Tables["UPDATE_TRANS_TYPE"].Rows[i][sField].ToString();
                                                            break;
                                                    }

                                                    // Trimmed text decides the entry for every listed
                                                    // column.
                                                    if (sOldValue.Trim() != sNewValue.Trim())
                                                    {
                                                        oCTools.AuditChange("ORDER_TRANS_TYPE", sField, sOldValue, sNewValue, sAltHelpPgPath);
                                                    }
                                                }
                                            }

                                        }


                                    }


                                }
                            }

                            // Flushes transmittal type entries under TT9Management; the group-wise
                            // transmittal and submittal sections log under the same category.
                            if (moBaton.AuditChange != null && moBaton.AuditChange.Count > 0)
                            {
                                sErrorParams = moBaton.AuditChange;
                                sReturnID = String.Join(" ", sErrorParams);
                                sReturnID = sReturnID.TrimEnd(new char[] { ';' });
                                if (sReturnID.Length > 0)
                                {
                                    LogOperation(CEnumerator.Project.Operations.TT9Management, CEnumerator.Objects.Project, iOrderID, iRevNo, sReturnID);
                                }
                                moBaton.AuditChange.Clear();
                            }
                        }
                    }

                    //Approval Status Codes Details 
                    if (oDsInputTableCollection.Contains("ADD_APP_STATUS_CODE") || oDsInputTableCollection.Contains("UPDATE_APP_STATUS_CODE") || oDsInputTableCollection.Contains("REMOVE_APP_STATUS_CODE"))
                    {
                        //Remove App Status Code
                        if (DsOldTableCollection.Contains("APP_CODE_DETAILS") && sProcessStatus.Contains("sOrderApprovalStatusCodeSuccess"))
                        {
                            if (oDsInput.Tables["REMOVE_APP_STATUS_CODE"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                sErrorParams = new List<string>();
                                sWhere = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["REMOVE_APP_STATUS_CODE"].Rows.Count; i++)
                                {

                                    // The removed code is the old value.
                                    oCTools.AuditChange("ORDER_APP_STATUS_CODE", "APP_STAT_CODE", oDsInput.Tables["REMOVE_APP_STATUS_CODE"].Rows[i]["APP_STAT_CODE"].ToString(), sNewValue, "");
                                }
                            }

                            //Add App Status Code
                            if (oDsInput.Tables["ADD_APP_STATUS_CODE"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["ADD_APP_STATUS_CODE"].Rows.Count; i++)
                                {
                                    // The added code is the new value.
                                    oCTools.AuditChange("ORDER_APP_STATUS_CODE", "APP_STAT_CODE", sOldValue, oDsInput.Tables["ADD_APP_STATUS_CODE"].Rows[i]["APP_STAT_CODE"].ToString(), "");
                                }
                            }

                            //Update App Status Code
                            if (oDsInput.Tables["UPDATE_APP_STATUS_CODE"].Rows.Count > 0)
                            {
                                sNewValue = string.Empty;
                                sOldValue = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["UPDATE_APP_STATUS_CODE"].Rows.Count; i++)
                                {
                                    // The old row is matched by APP_STAT_CODE.
                                    dr = oDsOldData.Tables["APP_CODE_DETAILS"].Select("APP_STAT_CODE ='" + oCTools.CompileSQL(oDsInput.Tables["UPDATE_APP_STATUS_CODE"].Rows[i]["APP_STAT_CODE"].ToString()) + "'");
                                    if (dr != null && dr.Length > 0)
                                    {
                                        sAltHelpPgPath = "for Approval Status Code '" + dr[0]["APP_STAT_CODE"].ToString() + "'";
                                        for (int j = 0; j < oDsInput.Tables["UPDATE_APP_STATUS_CODE"].Columns.Count; j++)
                                        {
                                            sField = oDsInput.Tables["UPDATE_APP_STATUS_CODE"].Columns[j].ColumnName;
                                            if (oDsInput.Tables["UPDATE_APP_STATUS_CODE"].Rows[i][sField] != DBNull.Value)
                                            {
                                                sOldValue = string.Empty;
                                                sNewValue = string.Empty;

                                                sUpdate = oDsInput.Tables["UPDATE_APP_STATUS_CODE"].Rows[i][sField].ToString();
                                                // Five columns are audited, each by trimmed text.
                                                if (sField == "DESCRIPTION" || sField == "CLIENT_CODE" || sField == "PERCENTAGE_APPROVAL" ||
                                                    sField == "FIRST_ANTICIPATED" || sField == "REVISION_REQUIRED")
                                                {
                                                    sOldValue = dr[0][sField].ToString();
                                                    sNewValue = oDsInput.Tables["UPDATE_APP_STATUS_CODE"].Rows[i][sField].ToString();
                                                    if (sOldValue.Trim() != sNewValue.Trim())
                                                    {
                                                        oCTools.AuditChange("ORDER_APP_STATUS_CODE", sField, sOldValue, sNewValue, sAltHelpPgPath);
                                                    }
                                                }
                                            }
                                        }


                                    }


                                }
                            }

                            // Flushes approval code entries under ApprovalStatusCodes.
                            if (moBaton.AuditChange != null && moBaton.AuditChange.Count > 0)
                            {
                                sErrorParams = moBaton.AuditChange;
                                sReturnID = String.Join(" ", sErrorParams);
                                sReturnID = sReturnID.TrimEnd(new char[] { ';' });
                                if (sReturnID.Length > 0)
                                {
                                    LogOperation(CEnumerator.Project.Operations.ApprovalStatusCodes, CEnumerator.Objects.Project, iOrderID, iRevNo, sReturnID);
                                }
                                moBaton.AuditChange.Clear();
                            }
                        }
                    }

                    //Internal Status Code Details 
                    if (oDsInputTableCollection.Contains("ADD_INT_STATUS_CODE") || oDsInputTableCollection.Contains("UPDATE_INT_STATUS_CODE") || oDsInputTableCollection.Contains("REMOVE_INT_STATUS_CODE"))
                    {
                        //Remove internal Status Code
                        if (DsOldTableCollection.Contains("INT_STATUS_CODE_DETAILS") && sProcessStatus.Contains("sOrderInternalStatusCodeSuccess"))
                        {
                            if (oDsInput.Tables["REMOVE_INT_STATUS_CODE"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                sErrorParams = new List<string>();
                                sWhere = string.Empty;

                                for (int i = 0; i < oDsInput.Tables["REMOVE_INT_STATUS_CODE"].Rows.Count; i++)
                                {
                                    // The removed code is logged as the old value.
                                    oCTools.AuditChange("ORDER_INT_STATUS_CODE", "INT_STATUS_CODE", oDsInput.Tables["REMOVE_INT_STATUS_CODE"].Rows[i]["INT_STATUS_CODE"].ToString(), sNewValue, "");
                                }
                            }

                            //Add internal Status Code
                            if (oDsInput.Tables["ADD_INT_STATUS_CODE"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["ADD_INT_STATUS_CODE"].Rows.Count; i++)
                                {
                                    oCTools.AuditChange("ORDER_INT_STATUS_CODE", "INT_STATUS_CODE", sOldValue, oDsInput.Tables["ADD_INT_STATUS_CODE"].Rows[i]["INT_STATUS_CODE"].ToString(), "");
                                }
                            }

                            //Update internal Status Code
                            if (oDsInput.Tables["UPDATE_INT_STATUS_CODE"].Rows.Count > 0)
                            {
                                sNewValue = string.Empty;
                                sOldValue = string.Empty;
                                sAltHelpPgPath = string.Empty;
                               
                                for (int i = 0; i < oDsInput.Tables["UPDATE_INT_STATUS_CODE"].Rows.Count; i++)
                                {
                                    // The old row is matched by INT_STATUS_CODE.
                                    dr = oDsOldData.Tables["INT_STATUS_CODE_DETAILS"].Select("INT_STATUS_CODE ='" + oCTools.CompileSQL(oDsInput.Tables["UPDATE_INT_STATUS_CODE"].Rows[i]["INT_STATUS_CODE"].ToString()) + "'");
                                    if (dr != null && dr.Length > 0)
                                    {
                                        // The context's leading label is message text from
                                        // CMsgManager (SQLInternalStatusCode), followed by the
                                        // quoted code.
                                        sAltHelpPgPath = "for " + CMsgManager.GetMessage((int)CEnumerator.Modules.Organisation, (int)CDocuments.SQLInternalStatusCode)+" '" + dr[0]["INT_STATUS_CODE"].ToString() + "'";
                                        for (int j = 0; j < oDsInput.Tables["UPDATE_INT_STATUS_CODE"].Columns.Count; j++)
                                        {
                                            sField = oDsInput.Tables["UPDATE_INT_STATUS_CODE"].Columns[j].ColumnName;
                                            if (oDsInput.Tables["UPDATE_INT_STATUS_CODE"].Rows[i][sField] != DBNull.Value)
                                            {
                                                sOldValue = string.Empty;
                                                sNewValue = string.Empty;

                                                sUpdate = oDsInput.Tables["UPDATE_INT_STATUS_CODE"].Rows[i][sField].ToString();
                                                // Only the description and the revision-required
                                                // flag are audited.
                                                if (sField == "INT_STATUS_DESC" ||  sField== "REVISION_REQUIRED")
                                                {
                                                    sOldValue = dr[0][sField].ToString();
                                                    sNewValue = oDsInput.Tables["UPDATE_INT_STATUS_CODE"].Rows[i][sField].ToString();

                                                    if (sOldValue.Trim() != sNewValue.Trim())
                                                    {
                                                        oCTools.AuditChange("ORDER_INT_STATUS_CODE", sField, sOldValue, sNewValue, sAltHelpPgPath);
                                                    }
                                                }
                                            }
                                        }


                                    }


                                }
                            }

                            // Flushes internal status code entries under InternalStatusCode.
                            if (moBaton.AuditChange != null && moBaton.AuditChange.Count > 0)
                            {
                                sErrorParams = moBaton.AuditChange;
                                sReturnID = String.Join(" ", sErrorParams);
                                sReturnID = sReturnID.TrimEnd(new char[] { ';' });
                                if (sReturnID.Length > 0)
                                {
                                    LogOperation(CEnumerator.Project.Operations.InternalStatusCode, CEnumerator.Objects.Project, iOrderID, iRevNo, sReturnID);
                                }
                                moBaton.AuditChange.Clear();
                            }
                        }
                    }

                    //Mom Boards
                    if (oDsInputTableCollection.Contains("ADD_MOM_BOARD") || oDsInputTableCollection.Contains("UPDATE_MOM_BOARD") || oDsInputTableCollection.Contains("REMOVE_MOM_BOARD"))
                    {
                        //Remove Mom Boards
                        if (DsOldTableCollection.Contains("BOARDS_DETAILS") && sProcessStatus.Contains("sOrderMeetingBoardSuccess"))
                        {
                            if (oDsInput.Tables["REMOVE_MOM_BOARD"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                sErrorParams = new List<string>();
                                sWhere = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["REMOVE_MOM_BOARD"].Rows.Count; i++)
                                {

                                    // The removed board code is the old value.
                                    oCTools.AuditChange("ORDER_MOM_BOARD", "BOARD_CODE", oDsInput.Tables["REMOVE_MOM_BOARD"].Rows[i]["BOARD_CODE"].ToString(), sNewValue, "");
                                }
                            }

                            //Add Mom Board

                            if (oDsInput.Tables["ADD_MOM_BOARD"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["ADD_MOM_BOARD"].Rows.Count; i++)
                                {
                                    oCTools.AuditChange("ORDER_MOM_BOARD", "BOARD_CODE", sOldValue, oDsInput.Tables["ADD_MOM_BOARD"].Rows[i]["BOARD_CODE"].ToString(), "");
                                }
                            }

                            //Update Mom Board
                            if (oDsInput.Tables["UPDATE_MOM_BOARD"].Rows.Count > 0)
                            {
                                sNewValue = string.Empty;
                                sOldValue = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["UPDATE_MOM_BOARD"].Rows.Count; i++)
                                {
                                    // The old board row is matched by BOARD_CODE.
                                    dr = oDsOldData.Tables["BOARDS_DETAILS"].Select("BOARD_CODE ='" + oCTools.CompileSQL(oDsInput.Tables["UPDATE_MOM_BOARD"].Rows[i]["BOARD_CODE"].ToString()) + "'");
                                    if (dr != null && dr.Length > 0)
                                    {
                                        sAltHelpPgPath = "for Meeting Board '" + dr[0]["BOARD_CODE"].ToString() + "'";
                                        for (int j = 0; j < oDsInput.Tables["UPDATE_MOM_BOARD"].Columns.Count; j++)
                                        {
                                            sField = oDsInput.Tables["UPDATE_MOM_BOARD"].Columns[j].ColumnName;
                                            if (oDsInput.Tables["UPDATE_MOM_BOARD"].Rows[i][sField] != DBNull.Value)
                                            {
                                                sOldValue = string.Empty;
                                                sNewValue = string.Empty;

                                                sUpdate = oDsInput.Tables["UPDATE_MOM_BOARD"].Rows[i][sField].ToString();
                                                // Only the next serial number and the default flag
                                                // are audited.
                                                if (sField == "NEXT_SERIAL_NO" || sField == "IS_DEFAULT")
                                                {
                                                    sOldValue = dr[0][sField].ToString();
                                                    sNewValue = oDsInput.Tables["UPDATE_MOM_BOARD"].Rows[i][sField].ToString();
                                                    if (sOldValue.Trim() != sNewValue.Trim())
                                                    {
                                                        oCTools.AuditChange("ORDER_MOM_BOARD", sField, sOldValue, sNewValue, sAltHelpPgPath);
                                                    }
                                                }
                                            }


                                        }





                                    }
                                }
                            }

                            // Flushes meeting board entries under BoardsManagement.
                            if (moBaton.AuditChange != null && moBaton.AuditChange.Count > 0)
                            {
                                sErrorParams = moBaton.AuditChange;
                                sReturnID = String.Join(" ", sErrorParams);
                                sReturnID = sReturnID.TrimEnd(new char[] { ';' });
                                if (sReturnID.Length > 0)
                                {
                                    LogOperation(CEnumerator.Project.Operations.BoardsManagement, CEnumerator.Objects.Project, iOrderID, iRevNo, sReturnID);
                                }
                                moBaton.AuditChange.Clear();
                            }
                        }
                    }

                    //Order Type
                    if (oDsInputTableCollection.Contains("ADD_ORDER_TYPE") || oDsInputTableCollection.Contains("UPDATE_ORDER_TYPE") || oDsInputTableCollection.Contains("REMOVE_ORDER_TYPE"))
                    {
                        // Project types are identified by ORD_ITEM_ID in the snapshot and by
                        // ORDER_TYPE_ID in the master table.
                        if (DsOldTableCollection.Contains("TYPE_DETAILS") && sProcessStatus.Contains("sOrderTypesSuccess"))
                        {
                            //Remove Order Type
                            if (oDsInput.Tables["REMOVE_ORDER_TYPE"].Rows.Count > 0)
                            {
                                sNewValue = string.Empty;
                                sOldValue = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["REMOVE_ORDER_TYPE"].Rows.Count; i++)
                                {
                                    // The removed item's type description is the old value,
                                    // recorded under the ORDER_TYPE_ID field.
                                    dr = oDsOldData.Tables["TYPE_DETAILS"].Select("ORD_ITEM_ID =" + int.Parse(oDsInput.Tables["REMOVE_ORDER_TYPE"].Rows[i]["ORD_ITEM_ID"].ToString()));
                                    if (dr != null && dr.Length > 0)
                                    {
                                        oCTools.AuditChange("ORDER_TYPE", "ORDER_TYPE_ID", dr[0]["ORDER_TYPE_DESC"].ToString(), sNewValue, "");
                                    }

                                }
                            }

                            //Add Order Type
                            if (oDsInput.Tables["ADD_ORDER_TYPE"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["ADD_ORDER_TYPE"].Rows.Count; i++)
                                {
                                    ods = new DataSet();
                                    // An added type id is resolved to ORDER_TYPE_DESC in
                                    // ORDER_TYPE_MSTR for the new value.
                                    CSQLManager.MakeParm(ref ods, "ORDER_TYPE_ID", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["ADD_ORDER_TYPE"].Rows[i]["ORDER_TYPE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    oCDBManager.GetFieldValue("ORDER_TYPE_MSTR", "ORDER_TYPE_DESC", ref sNewValue, ods);
                                    oCTools.AuditChange("ORDER_TYPE", "ORDER_TYPE_ID", sOldValue, sNewValue, "");
                                }
                            }

                            //Update Order Type
                            sOldValue = string.Empty;
                            sNewValue = string.Empty;
                            if (oDsInput.Tables["UPDATE_ORDER_TYPE"].Rows.Count > 0)
                            {
                                for (int i = 0; i < oDsInput.Tables["UPDATE_ORDER_TYPE"].Rows.Count; i++)
                                {
                                    iOrderType = -1;
                                    // The item id text goes into the filter without int.Parse, so
                                    // it must already be a valid number for Select.
                                    dr = oDsOldData.Tables["TYPE_DETAILS"].Select("ORD_ITEM_ID =" + oDsInput.Tables["UPDATE_ORDER_TYPE"].Rows[i]["ORD_ITEM_ID"].ToString());
                                    if (dr != null && dr.Length > 0)
                                    {

                                        for (int j = 0; j < oDsInput.Tables["UPDATE_ORDER_TYPE"].Columns.Count; j++)
                                        {

                                            // The context is rebuilt at the start of every column,
                                            // naming the type by its old description.
                                            sAltHelpPgPath = "for Project Type '" + dr[0]["ORDER_TYPE_DESC"].ToString() + "'";
                                            sField = oDsInput.Tables["UPDATE_ORDER_TYPE"].Columns[j].ColumnName;
                                            if (oDsInput.Tables["UPDATE_ORDER_TYPE"].Rows[i][sField] != DBNull.Value)
                                            {
                                                sUpdate = oDsInput.Tables["UPDATE_ORDER_TYPE"].Rows[i][sField].ToString();
                                                sOldValue = string.Empty;
                                                sNewValue = string.Empty;
                                                if (sField == "ORDER_TYPE_ID" || sField == "SITE_NAME" || sField == "ITEM_NAME")
                                                {
                                                    // A type change is logged by description on both
                                                    // sides. A non-empty new id clears the context for
                                                    // this column only, since the descriptions already
                                                    // name the type.
                                                    if (sField == "ORDER_TYPE_ID")
                                                    {
                                                        if (sUpdate.Length > 0)
                                                        {
                                                            ods = new DataSet();
                                                            CSQLManager.MakeParm(ref ods, "ORDER_TYPE_ID", CEnumerator.DBManager.DataTypes.Text, sUpdate, CEnumerator.DBManager.DBOperators.EqualTo);
                                                            oCDBManager.GetFieldValue("ORDER_TYPE_MSTR", "ORDER_TYPE_DESC", ref sNewValue, ods);
                                                            if (sNewValue == null)
                                                            {
                                                                sNewValue = string.Empty;
                                                            }
                                                            sAltHelpPgPath = string.Empty;
                                                        }
                                                        sOldValue = dr[0]["ORDER_TYPE_DESC"].ToString();
                                                    }
                                                    else
                                                    {
                                                        sOldValue = dr[0][sField].ToString();
                                                        sNewValue = oDsInput.Tables["UPDATE_ORDER_TYPE"].Rows[i][sField].ToString();
                                                    }

                                                    // Site name and item name compare their raw trimmed
                                                    // text.
                                                    if (sOldValue.Trim() != sNewValue.Trim())
                                                    {
                                                        oCTools.AuditChange("ORDER_TYPE", sField, sOldValue, sNewValue, sAltHelpPgPath);
                                                    }
                                                }
                                            }

                                        }
                                    }

                                }
                            }

                            // Flushes project type entries under OrderTypeManagement.
                            if (moBaton.AuditChange != null && moBaton.AuditChange.Count > 0)
                            {
                                sErrorParams = moBaton.AuditChange;
                                sReturnID = String.Join(" ", sErrorParams);
                                sReturnID = sReturnID.TrimEnd(new char[] { ';' });
                                if (sReturnID.Length > 0)
                                {
                                    LogOperation(CEnumerator.Project.Operations.OrderTypeManagement, CEnumerator.Objects.Project, iOrderID, iRevNo, sReturnID);
                                }
                                moBaton.AuditChange.Clear();
                            }


                        }

                    }

                    //Order Reference
                    if (oDsInputTableCollection.Contains("ADD_ORDER_REF") || oDsInputTableCollection.Contains("REMOVE_ORDER_REF"))
                    {
                        // References are logged by the referenced order's ORDER_NO.
                        if (DsOldTableCollection.Contains("REF_DETAILS") && sProcessStatus.Contains("sOrderReferenceSuccess"))
                        {
                            //Remove Order Reference
                            if (oDsInput.Tables["REMOVE_ORDER_REF"].Rows.Count > 0)
                            {
                                sErrorParams = new List<string>();
                                sNewValue = string.Empty;
                                sOldValue = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["REMOVE_ORDER_REF"].Rows.Count; i++)
                                {
                                    // The removed reference's order number comes from the
                                    // snapshot's REF_DETAILS.
                                    dr = oDsOldData.Tables["REF_DETAILS"].Select("REF_ORDER_ID =" + int.Parse(oDsInput.Tables["REMOVE_ORDER_REF"].Rows[i]["REF_ORDER_ID"].ToString()));
                                    if (dr != null && dr.Length > 0)
                                    {
                                        oCTools.AuditChange("ORDER_REF", "ORDER_NO", dr[0]["ORDER_NO"].ToString(), sNewValue, "");
                                    }
                                }
                            }

                            //Add Order Reference
                            sNewValue = string.Empty;
                            sOldValue = string.Empty;

                            if (oDsInput.Tables["ADD_ORDER_REF"].Rows.Count > 0)
                            {
                                for (int i = 0; i < oDsInput.Tables["ADD_ORDER_REF"].Rows.Count; i++)
                                {
                                    sAltHelpPgPath = string.Empty;
                                    ods = new DataSet();
                                    // The added reference's order id is resolved to ORDER_NO in
                                    // ORDER_MASTER.
                                    CSQLManager.MakeParm(ref ods, "ORDER_ID", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["ADD_ORDER_REF"].Rows[i]["REF_ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    oCDBManager.GetFieldValue("ORDER_MASTER", "ORDER_NO", ref sNewValue, ods);
                                    // sAltHelpPgPath was just cleared and serves as the empty old
                                    // value.
                                    oCTools.AuditChange("ORDER_REF", "ORDER_NO", sAltHelpPgPath, sNewValue, "");
                                }
                            }

                            // Flushes reference entries under OrderReferences.
                            if (moBaton.AuditChange != null && moBaton.AuditChange.Count > 0)
                            {
                                sErrorParams = moBaton.AuditChange;
                                sReturnID = String.Join(" ", sErrorParams);
                                sReturnID = sReturnID.TrimEnd(new char[] { ';' });
                                if (sReturnID.Length > 0)
                                {
                                    LogOperation(CEnumerator.Project.Operations.OrderReferences, CEnumerator.Objects.Project, iOrderID, iRevNo, sReturnID);
                                }
                                moBaton.AuditChange.Clear();
                            }
                        }
                    }

                    //Doc Templates Free Text (Index Card)
                    if (oDsInputTableCollection.Contains("ADD_DOC_TEMPLATES") || oDsInputTableCollection.Contains("REMOVE_DOC_TEMPLATES"))
                    {
                        // Free-text document templates on the index card are logged by
                        // TEMPLATE_NAME.
                        if (DsOldTableCollection.Contains("TEMPLATE_DETAILS") && sProcessStatus.Contains("sOrderDocTemplatesSuccess"))
                        {
                            if (oDsInput.Tables["REMOVE_DOC_TEMPLATES"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["REMOVE_DOC_TEMPLATES"].Rows.Count; i++)
                                {
                                    // The removed template's name comes from the snapshot's
                                    // TEMPLATE_DETAILS.
                                    dr = oDsOldData.Tables["TEMPLATE_DETAILS"].Select("TEMPLATE_ID =" + int.Parse(oDsInput.Tables["REMOVE_DOC_TEMPLATES"].Rows[i]["TEMPLATE_ID"].ToString()));
                                    if (dr != null && dr.Length > 0)
                                    {
                                        oCTools.AuditChange("ORDER_DOC_TEMPLATES", "TEMPLATE_NAME", dr[0]["TEMPLATE_NAME"].ToString(), sNewValue, "");
                                    }

                                }
                            }

                            //Add docs

                            if (oDsInput.Tables["ADD_DOC_TEMPLATES"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["ADD_DOC_TEMPLATES"].Rows.Count; i++)
                                {
                                    ods = new DataSet();
                                    int iTemplateID = 0;
                                    // A template id that fails to parse becomes 0 and is still
                                    // used in the query.
                                    int.TryParse(oDsInput.Tables["ADD_DOC_TEMPLATES"].Rows[i]["TEMPLATE_ID"].ToString(), out iTemplateID);
                                    List<string> sReplacedSQL = new List<string>() { iTemplateID.ToString() };
                                    // The id is the single replacement value for the
                                    // GetLogDataTemplates statement, which GetData runs.
                                    ods = oCDBManager.GetData(CSQLManager.GetSQL((int)CEnumerator.Modules.Organisation, (int)CEnumerator.Projects.GetLogDataTemplates, sReplacedSQL), false);
                                    // Only a query returning at least one row produces an entry,
                                    // using the first row's TEMPLATE_NAME.
                                    if (ods != null && ods.Tables.Count > 0 && ods.Tables[0].Rows.Count > 0 && ods.Tables[0].Rows[0]["TEMPLATE_NAME"] != null)
                                    {
                                        sNewValue = ods.Tables[0].Rows[0]["TEMPLATE_NAME"].ToString();
                                        oCTools.AuditChange("ORDER_DOC_TEMPLATES", "TEMPLATE_NAME", sOldValue, sNewValue, "");
                                    }
                                }
                            }

                            // Flushes template entries under IndexCard.
                            if (moBaton.AuditChange != null && moBaton.AuditChange.Count > 0)
                            {
                                sErrorParams = moBaton.AuditChange;
                                sReturnID = String.Join(" ", sErrorParams);
                                sReturnID = sReturnID.TrimEnd(new char[] { ';' });
                                if (sReturnID.Length > 0)
                                {
                                    LogOperation(CEnumerator.Project.Operations.IndexCard, CEnumerator.Objects.Project, iOrderID, iRevNo, sReturnID);
                                }
                                moBaton.AuditChange.Clear();
                            }
                        }
                    }

                    //Normal Documents (Index Card)
                    if (oDsInputTableCollection.Contains("ATTACH_DOCUMENT") || oDsInputTableCollection.Contains("DETACH_DOCUMENT"))
                    {
                        // Normal documents are logged by DOC_NO.
                        if (DsOldTableCollection.Contains("DOC_DETAILS") && sProcessStatus.Contains("sOrderDocumentSuccess"))
                        {
                            if (oDsInput.Tables["DETACH_DOCUMENT"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["DETACH_DOCUMENT"].Rows.Count; i++)
                                {
                                    // A detached document's number comes from the snapshot by
                                    // IDOC_ID.
                                    dr = oDsOldData.Tables["DOC_DETAILS"].Select("IDOC_ID =" + int.Parse(oDsInput.Tables["DETACH_DOCUMENT"].Rows[i]["IDOC_ID"].ToString()));
                                    if (dr != null && dr.Length > 0)
                                    {
                                        oCTools.AuditChange("ORDER_DOCUMENT", "DOC_NO", dr[0]["DOC_NO"].ToString(), sNewValue, "");
                                    }
                                }
                            }

                            //Add docs

                            if (oDsInput.Tables["ATTACH_DOCUMENT"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["ATTACH_DOCUMENT"].Rows.Count; i++)
                                {
                                    sAltHelpPgPath = string.Empty;
                                    ods = new DataSet();
                                    CSQLManager.MakeParm(ref ods, "IDOC_ID", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["ATTACH_DOCUMENT"].Rows[i]["IDOC_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    // An attached document's number is read from DOC_INFO.
                                    oCDBManager.GetFieldValue("DOC_INFO", "DOC_NO", ref sNewValue, ods);
                                    oCTools.AuditChange("ORDER_DOCUMENT", "DOC_NO", sAltHelpPgPath, sNewValue, "");

                                }
                            }

                            // Flushes document entries under IndexCardNormalDocs.
                            if (moBaton.AuditChange != null && moBaton.AuditChange.Count > 0)
                            {
                                sErrorParams = moBaton.AuditChange;
                                sReturnID = String.Join(" ", sErrorParams);
                                sReturnID = sReturnID.TrimEnd(new char[] { ';' });
                                if (sReturnID.Length > 0)
                                {
                                    LogOperation(CEnumerator.Project.Operations.IndexCardNormalDocs, CEnumerator.Objects.Project, iOrderID, iRevNo, sReturnID);
                                }
                                moBaton.AuditChange.Clear();
                            }
                        }

                    }

                    //Correspondence Docs
                    if (oDsInputTableCollection.Contains("ATTACH_CORRESPONDENCE") || oDsInputTableCollection.Contains("UPDATE_CORRESPONDENCE") || oDsInputTableCollection.Contains("DETACH_CORRESPONDENCE"))
                    {
                        if (DsOldTableCollection.Contains("CORRESPONDENCE_DETAILS") && sProcessStatus.Contains("sOrderCorrespondenceSuccess"))
                        {
                            //Remove Correspondence Link
                            if (oDsInput.Tables["DETACH_CORRESPONDENCE"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["DETACH_CORRESPONDENCE"].Rows.Count; i++)
                                {
                                    // A detached correspondence's number comes from
                                    // CORRESPONDENCE_DETAILS by CORR_ID.
                                    dr = oDsOldData.Tables["CORRESPONDENCE_DETAILS"].Select("CORR_ID =" + int.Parse(oDsInput.Tables["DETACH_CORRESPONDENCE"].Rows[i]["CORR_ID"].ToString()));
                                    if (dr != null && dr.Length > 0)
                                    {
                                        oCTools.AuditChange("ORDER_CORRESPONDENCE", "DOC_NO", dr[0]["DOC_NO"].ToString(), sNewValue, "");
                                    }

                                }
                            }

                            //Add Correspondence Link

                            if (oDsInput.Tables["ATTACH_CORRESPONDENCE"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["ATTACH_CORRESPONDENCE"].Rows.Count; i++)
                                {
                                    ods = new DataSet();
                                    int iCorrID = 0;
                                    int.TryParse(oDsInput.Tables["ATTACH_CORRESPONDENCE"].Rows[i]["CORR_ID"].ToString(), out iCorrID);
                                    List<string> sReplacedSQL = new List<string>() { iCorrID.ToString() };
                                    // The correspondence id is the replacement value for the
                                    // GetCorrespondenceTemplates statement; the first row's DOC_NO
                                    // is logged.
                                    ods = oCDBManager.GetData(CSQLManager.GetSQL((int)CEnumerator.Modules.Organisation, (int)CDocuments.GetCorrespondenceTemplates, sReplacedSQL), false);
                                    if (ods != null && ods.Tables.Count > 0 && ods.Tables[0].Rows.Count > 0)
                                    {
                                        sNewValue = ods.Tables[0].Rows[0]["DOC_NO"].ToString();
                                        oCTools.AuditChange("ORDER_CORRESPONDENCE", "DOC_NO", sOldValue, sNewValue, "");
                                    }

                                }
                            }

                            // Flushes correspondence entries under IndexCardCorrespondences.
                            if (moBaton.AuditChange != null && moBaton.AuditChange.Count > 0)
                            {
                                sErrorParams = moBaton.AuditChange;
                                sReturnID = String.Join(" ", sErrorParams);
                                sReturnID = sReturnID.TrimEnd(new char[] { ';' });
                                if (sReturnID.Length > 0)
                                {
                                    LogOperation(CEnumerator.Project.Operations.IndexCardCorrespondences, CEnumerator.Objects.Project, iOrderID, iRevNo, sReturnID);
                                }
                                moBaton.AuditChange.Clear();
                            }
                        }

                    }

                    //View Resource
                    if (oDsInputTableCollection.Contains("ADD_ORDER_VIEW_RESOURCES") || oDsInputTableCollection.Contains("REMOVE_ORDER_VIEW_RESOURCES"))
                    {
                        // View resources produce one entry per direction, listing every login in a
                        // single text.
                        if (DsOldTableCollection.Contains("VIEW_RESOURCES_DETAILS") && sProcessStatus.Contains("sOrderViewResourcesSuccess"))
                        {
                            if (oDsInput.Tables["REMOVE_ORDER_VIEW_RESOURCES"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                sUpdate = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["REMOVE_ORDER_VIEW_RESOURCES"].Rows.Count; i++)
                                {
                                    // Logins are joined with a trailing comma. Two rows u1 and u2
                                    // give "u1,u2,".
                                    sUpdate = sUpdate + oDsInput.Tables["REMOVE_ORDER_VIEW_RESOURCES"].Rows[i]["LOGIN_NAME"].ToString() + ",";
                                }

                                // TrimEnd removes every trailing comma. If all logins were empty,
                                // ",," trims to "" and the next check makes no entry.
                                if (sUpdate.Length > 0)
                                {
                                    sUpdate = sUpdate.TrimEnd(arrTrimmer);
                                }
                                if (sUpdate.Length > 0)
                                {
                                    sNewValue = sUpdate;
                                    // The list is passed in the old-value position, so removed
                                    // viewers show as the prior value.
                                    oCTools.AuditChange("ORDER_VIEW_RESOURCES", "LOGIN_NAME", sNewValue, sOldValue, "");
                                }

                            }

                            if (oDsInput.Tables["ADD_ORDER_VIEW_RESOURCES"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                sUpdate = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["ADD_ORDER_VIEW_RESOURCES"].Rows.Count; i++)
                                {
                                    sUpdate = sUpdate + oDsInput.Tables["ADD_ORDER_VIEW_RESOURCES"].Rows[i]["LOGIN_NAME"].ToString() + ",";
                                }

                                if (sUpdate.Length > 0)
                                {
                                    sUpdate = sUpdate.TrimEnd(arrTrimmer);
                                }
                                if (sUpdate.Length > 0)
                                {
                                    // For additions the list sits in sOldValue but is passed in
                                    // the new-value position.
                                    sOldValue = sUpdate;
                                    oCTools.AuditChange("ORDER_VIEW_RESOURCES", "LOGIN_NAME", sNewValue, sOldValue, "");
                                }
                            }
                            // Flushes viewer entries under OrderViewResources.
                            if (moBaton.AuditChange != null && moBaton.AuditChange.Count > 0)
                            {
                                sErrorParams = moBaton.AuditChange;
                                sReturnID = String.Join(" ", sErrorParams);
                                sReturnID = sReturnID.TrimEnd(new char[] { ';' });
                                if (sReturnID.Length > 0)
                                {
                                    LogOperation(CEnumerator.Project.Operations.OrderViewResources, CEnumerator.Objects.Project, iOrderID, iRevNo, sReturnID);
                                }
                                moBaton.AuditChange.Clear();
                            }
                        }

                    }

                    //FIle Matching Options
                    if (oDsInputTableCollection.Contains("ADD_FILE_OPTIONS") || oDsInputTableCollection.Contains("ADD_FILE_OPTIONS_DTL")
                        || oDsInputTableCollection.Contains("UPDATE_FILE_OPTIONS") || oDsInputTableCollection.Contains("UPDATE_FILE_OPTIONS_DTL")
                        || oDsInputTableCollection.Contains("REMOVE_FILE_OPTIONS") || oDsInputTableCollection.Contains("REMOVE_FILE_OPTIONS_DTL"))
                    {
                        // Header and detail snapshot tables must both exist, and all six input
                        // tables are read below.
                        if (DsOldTableCollection.Contains("FILE_MATCHING_HDR") && DsOldTableCollection.Contains("FILE_MATCHING_DTL") && sProcessStatus.Contains("sOrderFileMatchingOptionSuccess"))
                        {

                            //Remove File Options

                            if (oDsInput.Tables["REMOVE_FILE_OPTIONS"].Rows.Count > 0)
                            {

                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["REMOVE_FILE_OPTIONS"].Rows.Count; i++)
                                {
                                    // A removed option's description comes from FILE_MATCHING_HDR.
                                    dr = oDsOldData.Tables["FILE_MATCHING_HDR"].Select("FILE_MATCHING_ID =" + int.Parse(oDsInput.Tables["REMOVE_FILE_OPTIONS"].Rows[i]["FILE_MATCHING_ID"].ToString()));
                                    if (dr != null && dr.Length > 0)
                                    {
                                        // A non-empty description becomes the old value. An option
                                        // with DBNull description logs the literal "removed" as
                                        // the new value.
                                        if (dr[0]["FILE_MATCHING_DESC"] != DBNull.Value)
                                        {
                                            sOldValue = dr[0]["FILE_MATCHING_DESC"].ToString();
                                            if (sOldValue.Length > 0)
                                            {
                                                oCTools.AuditChange("ORDER_FILE_OPTIONS", "FILE_MATCHING_DESC", sOldValue, sNewValue, "");
                                            }
                                        }
                                        else
                                        {
                                            oCTools.AuditChange("ORDER_FILE_OPTIONS", "FILE_MATCHING_DESC", sOldValue, "removed", "");
                                        }
                                    }


                                }
                            }

                            //Add File Options

                            if (oDsInput.Tables["ADD_FILE_OPTIONS"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["ADD_FILE_OPTIONS"].Rows.Count; i++)
                                {
                                    // An added option logs its description, or the literal "added"
                                    // when the description is DBNull.
                                    if (oDsInput.Tables["ADD_FILE_OPTIONS"].Rows[i]["FILE_MATCHING_DESC"] != DBNull.Value)
                                    {
                                        sNewValue = oDsInput.Tables["ADD_FILE_OPTIONS"].Rows[i]["FILE_MATCHING_DESC"].ToString();
                                        if (sNewValue.Length > 0)
                                        {
                                            oCTools.AuditChange("ORDER_FILE_OPTIONS", "FILE_MATCHING_DESC", sOldValue, sNewValue, "");
                                        }
                                    }
                                    else
                                    {
                                        oCTools.AuditChange("ORDER_FILE_OPTIONS", "FILE_MATCHING_DESC", sOldValue, "added", "");
                                    }


                                }
                            }

                            //Update File Options

                            if (oDsInput.Tables["UPDATE_FILE_OPTIONS"].Rows.Count > 0)
                            {
                                sNewValue = string.Empty;
                                sOldValue = string.Empty;
                                sAltHelpPgPath = string.Empty;
                              
                                for (int i = 0; i < oDsInput.Tables["UPDATE_FILE_OPTIONS"].Rows.Count; i++)
                                {
                                    // The header id text goes straight into the filter, so it must
                                    // be numeric.
                                    dr = oDsOldData.Tables["FILE_MATCHING_HDR"].Select("FILE_MATCHING_ID =" + oDsInput.Tables["UPDATE_FILE_OPTIONS"].Rows[i]["FILE_MATCHING_ID"].ToString());
                                    if (dr != null && dr.Length > 0)
                                    {
                                        for (int j = 0; j < oDsInput.Tables["UPDATE_FILE_OPTIONS"].Columns.Count; j++)
                                        {

                                            sField = oDsInput.Tables["UPDATE_FILE_OPTIONS"].Columns[j].ColumnName;
                                            if (oDsInput.Tables["UPDATE_FILE_OPTIONS"].Rows[i][sField] != DBNull.Value)
                                            {
                                                sUpdate = oDsInput.Tables["UPDATE_FILE_OPTIONS"].Rows[i][sField].ToString();
                                                // Only the description column is compared.
                                                if (sField == "FILE_MATCHING_DESC")
                                                {
                                                    sOldValue = dr[0][sField].ToString();
                                                    sNewValue = oDsInput.Tables["UPDATE_FILE_OPTIONS"].Rows[i][sField].ToString();
                                                    if (sOldValue.Trim() != sNewValue.Trim())
                                                    {
                                                        oCTools.AuditChange("ORDER_FILE_OPTIONS", sField, sOldValue, sNewValue, sAltHelpPgPath);
                                                    }
                                                }
                                            }

                                        }
                                        // After the column loop every matched header gets one more
                                        // entry with the literal "changed", whether or not a
                                        // column differed. Its old value is whatever sOldValue
                                        // last held.
                                        oCTools.AuditChange("ORDER_FILE_OPTIONS", "FILE_MATCHING_DESC", sOldValue, "changed", sAltHelpPgPath);
                                    }

                                }
                            }

                            //Remove File Options DTL
                            if (oDsInput.Tables["REMOVE_FILE_OPTIONS_DTL"].Rows.Count > 0)
                            {
                                sNewValue = string.Empty;
                                sOldValue = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["REMOVE_FILE_OPTIONS_DTL"].Rows.Count; i++)
                                {
                                    sAltHelpPgPath = string.Empty;
                                    // The removed detail's header supplies the context "from File
                                    // Matching Option 'X'". A header without a description leaves
                                    // the context empty.
                                    dr = oDsOldData.Tables["FILE_MATCHING_HDR"].Select("FILE_MATCHING_ID =" + int.Parse(oDsInput.Tables["REMOVE_FILE_OPTIONS_DTL"].Rows[i]["FILE_MATCHING_ID"].ToString()));
                                    if (dr != null && dr.Length > 0)
                                    {

                                        if (dr[0]["FILE_MATCHING_DESC"] != DBNull.Value)
                                        {
                                            sAltHelpPgPath = "from File Matching Option '" + dr[0]["FILE_MATCHING_DESC"].ToString() + "'";
                                        }


                                    }
                                    // The removed detail's caption comes from FILE_MATCHING_DTL by
                                    // option id and SL_NO.
                                    dr = oDsOldData.Tables["FILE_MATCHING_DTL"].Select(" FILE_MATCHING_ID =" + int.Parse(oDsInput.Tables["REMOVE_FILE_OPTIONS_DTL"].Rows[i]["FILE_MATCHING_ID"].ToString()) + " AND SL_NO =" + int.Parse(oDsInput.Tables["REMOVE_FILE_OPTIONS_DTL"].Rows[i]["SL_NO"].ToString()));
                                    if (dr != null && dr.Length > 0)
                                    {

                                        // The caption is the old value; sOldValue, empty here, is
                                        // the new value.
                                        oCTools.AuditChange("ORDER_FILE_OPTIONS", "PROPERTY_CAPTION", dr[0]["PROPERTY_CAPTION"].ToString(), sOldValue, sAltHelpPgPath);

                                    }


                                }
                            }

                            //Add File Options DTL
                            if (oDsInput.Tables["ADD_FILE_OPTIONS_DTL"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["ADD_FILE_OPTIONS_DTL"].Rows.Count; i++)
                                {
                                    sAltHelpPgPath = string.Empty;
                                    sNewValue = string.Empty;
                                    // Added details take their context from the header in the
                                    // snapshot, using the same "from" wording.
                                    dr = oDsOldData.Tables["FILE_MATCHING_HDR"].Select("FILE_MATCHING_ID =" + int.Parse(oDsInput.Tables["ADD_FILE_OPTIONS_DTL"].Rows[i]["FILE_MATCHING_ID"].ToString()));
                                    if (dr != null && dr.Length > 0)
                                    {

                                        if (dr[0]["FILE_MATCHING_DESC"] != DBNull.Value)
                                        {
                                            sAltHelpPgPath = "from File Matching Option '" + dr[0]["FILE_MATCHING_DESC"].ToString() + "'";
                                        }


                                    }
                                    // The caption comes from the input row, with an empty old
                                    // value.
                                    oCTools.AuditChange("ORDER_FILE_OPTIONS", "PROPERTY_CAPTION", sNewValue, oDsInput.Tables["ADD_FILE_OPTIONS_DTL"].Rows[i]["PROPERTY_CAPTION"].ToString(), sAltHelpPgPath);
                                }
                            }

                            //Update File Options DTL

                            if (oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows.Count > 0)
                            {

                                for (int i = 0; i < oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows.Count; i++)
                                {
                                    sAltHelpPgPath = string.Empty;
                                    // The detail row is matched by option id and serial number.
                                    dr = oDsOldData.Tables["FILE_MATCHING_DTL"].Select(" FILE_MATCHING_ID =" + int.Parse(oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["FILE_MATCHING_ID"].ToString()) + " AND SL_NO =" + int.Parse(oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["SL_NO"].ToString()));
                                    if (dr != null && dr.Length > 0)
                                    {
                                        // Context example: "for File Matching Option Property
                                        // 'Prefix'".
                                        sAltHelpPgPath = "for File Matching Option Property '" + dr[0]["PROPERTY_CAPTION"].ToString() + "'";
                                        for (int j = 0; j < oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Columns.Count; j++)
                                        {

                                            sField = oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Columns[j].ColumnName;
                                            if (oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i][sField] != DBNull.Value)
                                            {
                                                sUpdate = oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i][sField].ToString();
                                                // Caption and the five position or character
                                                // settings are compared by trimmed text.
                                                if (sField == "PROPERTY_CAPTION" || sField == "FROM_POSITION" || sField == "FROM_CHARACTER" || sField == "TO_POSITION" || sField == "TO_CHARACTER" || sField == "NO_OF_CHARACTER")
                                                {
                                                    sOldValue = dr[0][sField].ToString();
                                                    sNewValue = oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i][sField].ToString();
                                                    if (sOldValue.Trim() != sNewValue.Trim())
                                                    {
                                                        oCTools.AuditChange("ORDER_FILE_OPTIONS", sField, sOldValue, sNewValue, sAltHelpPgPath);
                                                    }
                                                }
                                            }

                                        }
                                    }

                                }
                            }

                            // Flushes file matching entries under FileMatchingOption.
                            if (moBaton.AuditChange != null && moBaton.AuditChange.Count > 0)
                            {
                                sErrorParams = moBaton.AuditChange;
                                sReturnID = String.Join(" ", sErrorParams);
                                sReturnID = sReturnID.TrimEnd(new char[] { ';' });
                                if (sReturnID.Length > 0)
                                {
                                    LogOperation(CEnumerator.Project.Operations.FileMatchingOption, CEnumerator.Objects.Project, iOrderID, iRevNo, sReturnID);
                                }
                                moBaton.AuditChange.Clear();
                            }
                        }
                    }

                    //Order Resources

                    if (oDsInputTableCollection.Contains("ADD_ORDER_RESOURCES") || oDsInputTableCollection.Contains("UPDATE_ORDER_RESOURCES") || oDsInputTableCollection.Contains("REMOVE_ORDER_RESOURCES"))
                    {
                        //Remove Project Resources
                        if (DsOldTableCollection.Contains("ORDER_RESOURCES") && sProcessStatus.Contains("sOrderResourceSuccess"))
                        {

                            #region "Order Resources Updation"
                            if (oDsInput.Tables["REMOVE_ORDER_RESOURCES"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                sUpdate = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["REMOVE_ORDER_RESOURCES"].Rows.Count; i++)
                                {
                                    // Removed logins are joined into one comma list and produce a
                                    // single entry.
                                    sUpdate = sUpdate + oDsInput.Tables["REMOVE_ORDER_RESOURCES"].Rows[i]["LOGIN_NAME"].ToString() + ",";
                                }

                                if (sUpdate.Length > 0)
                                {
                                    // Trailing commas are removed: "u1,u2," becomes "u1,u2".
                                    sUpdate = sUpdate.TrimEnd(arrTrimmer);
                                }
                                if (sUpdate.Length > 0)
                                {
                                    sNewValue = sUpdate;
                                    // The joined list is passed in the old-value position.
                                    oCTools.AuditChange("ORDER_RESOURCES", "LOGIN_NAME", sNewValue, sOldValue, "");
                                }

                            }

                            //Add Project Resources

                            if (oDsInput.Tables["ADD_ORDER_RESOURCES"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                sUpdate = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["ADD_ORDER_RESOURCES"].Rows.Count; i++)
                                {
                                    sUpdate = sUpdate + oDsInput.Tables["ADD_ORDER_RESOURCES"].Rows[i]["LOGIN_NAME"].ToString() + ",";
                                }

                                if (sUpdate.Length > 0)
                                {
                                    sUpdate = sUpdate.TrimEnd(arrTrimmer);
                                }
                                if (sUpdate.Length > 0)
                                {
                                    sOldValue = sUpdate;
                                    // The added list sits in sOldValue and is passed in the
                                    // new-value position.
                                    oCTools.AuditChange("ORDER_RESOURCES", "LOGIN_NAME", sNewValue, sOldValue, "");
                                }
                            }

                            //Update Project Resources

                            if (oDsInput.Tables["UPDATE_ORDER_RESOURCES"].Rows.Count > 0)
                            {
                                sNewValue = string.Empty;
                                sOldValue = string.Empty;
                                sAltHelpPgPath = string.Empty;
                              
                                for (int i = 0; i < oDsInput.Tables["UPDATE_ORDER_RESOURCES"].Rows.Count; i++)
                                {
                                    // The old resource row is matched by LOGIN_NAME.
                                    dr = oDsOldData.Tables["ORDER_RESOURCES"].Select("LOGIN_NAME ='" + oCTools.CompileSQL(oDsInput.Tables["UPDATE_ORDER_RESOURCES"].Rows[i]["LOGIN_NAME"].ToString()) + "'");
                                    if (dr != null && dr.Length > 0)
                                    {
                                        // Context example: "for Project Resource 'u1'".
                                        sAltHelpPgPath = "for Project Resource '" + dr[0]["LOGIN_NAME"].ToString() + "'";
                                        for (int j = 0; j < oDsInput.Tables["UPDATE_ORDER_RESOURCES"].Columns.Count; j++)
                                        {

                                            sField = oDsInput.Tables["UPDATE_ORDER_RESOURCES"].Columns[j].ColumnName;
                                            // Only these eight columns are audited; other input
                                            // columns are skipped before any reading.
                                            if (sField == "EDIT_WBS" || sField == "ALLOW_TIMELOG" || sField == "POSITION_CODE" || sField == "MAIL_FETCH_ON" || sField== "BUDGETED_DURATION" || sField== "EDIT_PROJECT" || sField== "CALENDAR_ID"|| sField== "COST_PER_HOUR")
                                            {
                                                if (oDsInput.Tables["UPDATE_ORDER_RESOURCES"].Rows[i][sField] != DBNull.Value)
                                                {
                                                    // Date handling applies only when the snapshot has
                                                    // the column and it is a DateTime.
                                                    if (oDsOldData.Tables["ORDER_RESOURCES"].Columns.Contains(sField) && oDsOldData.Tables["ORDER_RESOURCES"].Columns[sField].DataType == typeof(DateTime))
                                                    {
                                                        if (dr[0][sField] != DBNull.Value)
                                                        {
                                                            DateTime.TryParse(dr[0][sField].ToString(), out dtOldvalue);
                                                            sOldValue = dtOldvalue.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"));
                                                        }
                                                        else
                                                        {
                                                            sOldValue = string.Empty;
                                                        }
                                                        if (DateTime.TryParse(oDsInput.Tables["UPDATE_ORDER_RESOURCES"].Rows[i][sField].ToString(), out dtNewValue))
                                                        {
                                                            sNewValue = dtNewValue.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"));
                                                        }
                                                        else
                                                        {
                                                            sNewValue = string.Empty;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        sOldValue = string.Empty;
                                                        sNewValue = string.Empty;
                                                        sUpdate = oDsInput.Tables["UPDATE_ORDER_RESOURCES"].Rows[i][sField].ToString();
                                                        switch (sField)
                                                        {
                                                            // A calendar change is logged by name:
                                                            // CALENDAR_MASTER gives the new one and the
                                                            // snapshot's CALENDAR_NAME the old.
                                                            case "CALENDAR_ID":

                                                                if (sUpdate.Length > 0)
                                                                {
                                                                    ods = new DataSet();
                                                                    CSQLManager.MakeParm(ref ods, "CALENDAR_ID", CEnumerator.DBManager.DataTypes.Text, sUpdate, CEnumerator.DBManager.DBOperators.EqualTo);
                                                                    oCDBManager.GetFieldValue("CALENDAR_MASTER", "CALENDAR_NAME", ref sNewValue, ods);
                                                                    if (sNewValue == null)
                                                                    {
                                                                        sNewValue = string.Empty;
                                                                    }
                                                                }

                                                                sOldValue = dr[0]["CALENDAR_NAME"].ToString();

                                                                break;

                                                            case "BUDGETED_DURATION":

                                                                // The old duration comes from the snapshot's
                                                                // B_DURATION_ORG column.
                                                                sOldValue = dr[0]["B_DURATION_ORG"].ToString();
                                                                sNewValue = oDsInput.Tables["UPDATE_ORDER_RESOURCES"].Rows[i][sField].ToString();
                                                                // When the trimmed texts differ, both are parsed and
                                                                // reformatted, so "8.0" and "8" become "8" and "8"
                                                                // and log nothing.
                                                                if (sOldValue.Trim() != sNewValue.Trim())
                                                                {
                                                                    double.TryParse(sOldValue, out dblOldValue);
                                                                    double.TryParse(sNewValue, out dblNewValue);
                                                                    sOldValue = dblOldValue.ToString();
                                                                    sNewValue = dblNewValue.ToString();

                                                                }

                                                                break;

                                                            default:
                                                                // Other listed columns need a snapshot column of the
                                                                // same name.
                                                                sOldValue = dr[0][sField].ToString();
                                                                sNewValue = oDsInput.Tables["UPDATE_ORDER_RESOURCES"].Rows[i][sField].ToString();
                                                              
                                                                break;
                                                               
                                                        }
                                                    }
                                                    // One trimmed-text check covers the date, lookup and
                                                    // raw cases.
                                                    if (sOldValue.Trim() != sNewValue.Trim())
                                                    {
                                                        oCTools.AuditChange("ORDER_RESOURCES", sField, sOldValue, sNewValue, sAltHelpPgPath);
                                                    }
                                                }


                                            }




                                        }
                                    }
                                }
                            }
                            #endregion

                        }
                        // User roles also need ORDER_GROUP_RESOURCE in the snapshot; the three
                        // role tables must be in the input.
                        if (DsOldTableCollection.Contains("ORDER_RESOURCES") && DsOldTableCollection.Contains("ORDER_GROUP_RESOURCE") && sProcessStatus.Contains("sOrderResourceSuccess"))
                        {
                            #region "Order user role Updation"
                            if (oDsInput.Tables["REMOVE_USER_ROLE"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                sAltHelpPgPath = string.Empty;

                                for (int i = 0; i < oDsInput.Tables["REMOVE_USER_ROLE"].Rows.Count; i++)
                                {
                                    sWhere = string.Empty;
                                    ods = new DataSet();
                                    // A removed role is found by USER_GROUP_ID alone, and the
                                    // first matching row's GROUP_DESC is logged.
                                    dr = oDsOldData.Tables["ORDER_GROUP_RESOURCE"].Select("USER_GROUP_ID =" + int.Parse(oDsInput.Tables["REMOVE_USER_ROLE"].Rows[i]["USER_GROUP_ID"].ToString()));
                                    if (dr != null && dr.Length > 0)
                                    {
                                        sOldValue = dr[0]["GROUP_DESC"].ToString();
                                        // The context names the resource's login from the input
                                        // row.
                                        sAltHelpPgPath = "for Project Resource '" + oDsInput.Tables["REMOVE_USER_ROLE"].Rows[i]["LOGIN_NAME"].ToString() + "'";
                                        oCTools.AuditChange("ORDER_USER_ROLE", "GROUP_DESC", sOldValue, sNewValue, sAltHelpPgPath);
                                    }


                                }
                            }

                            //Add User role

                            if (oDsInput.Tables["ADD_USER_ROLE"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                sAltHelpPgPath = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["ADD_USER_ROLE"].Rows.Count; i++)
                                {
                                    ods = new DataSet();
                                    // An added role's group id is resolved to GROUP_DESC in
                                    // USER_GROUP_MSTR.
                                    CSQLManager.MakeParm(ref ods, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["ADD_USER_ROLE"].Rows[i]["USER_GROUP_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    oCDBManager.GetFieldValue("USER_GROUP_MSTR", "GROUP_DESC", ref sNewValue, ods);
                                    sAltHelpPgPath = "for Project Resource '" + oDsInput.Tables["ADD_USER_ROLE"].Rows[i]["LOGIN_NAME"].ToString() + "'";
                                    oCTools.AuditChange("ORDER_USER_ROLE", "GROUP_DESC", sOldValue, sNewValue, sAltHelpPgPath);
                                }
                            }

                            //Update User role

                            if (oDsInput.Tables["UPDATE_USER_ROLE"].Rows.Count > 0)
                            {
                                sNewValue = string.Empty;
                                sOldValue = string.Empty;
                                sAltHelpPgPath = string.Empty;
     
                                for (int i = 0; i < oDsInput.Tables["UPDATE_USER_ROLE"].Rows.Count; i++)
                                {
                                    // A role update is matched on both group id and login.
                                    dr = oDsOldData.Tables["ORDER_GROUP_RESOURCE"].Select(" USER_GROUP_ID =" + int.Parse(oDsInput.Tables["UPDATE_USER_ROLE"].Rows[i]["USER_GROUP_ID"].ToString()) + " AND LOGIN_NAME ='" + oCTools.CompileSQL(oDsInput.Tables["UPDATE_USER_ROLE"].Rows[i]["LOGIN_NAME"].ToString()) +"'");
                                    if (dr != null && dr.Length > 0)
                                    {
                                        for (int j = 0; j < oDsInput.Tables["UPDATE_USER_ROLE"].Columns.Count; j++)
                                        {

                                            sField = oDsInput.Tables["UPDATE_USER_ROLE"].Columns[j].ColumnName;
                                            // Only budgeted duration is audited for roles.
                                            if (sField == "BUDGETED_DURATION" && oDsInput.Tables["UPDATE_USER_ROLE"].Rows[i][sField] != DBNull.Value)
                                            {
                                                sUpdate = oDsInput.Tables["UPDATE_USER_ROLE"].Rows[i][sField].ToString();
                                                sOldValue = dr[0][sField].ToString();
                                                sNewValue = oDsInput.Tables["UPDATE_USER_ROLE"].Rows[i][sField].ToString();
                                                // A decimal snapshot column compares as numbers;
                                                // otherwise trimmed text decides.
                                                if (oDsOldData.Tables["ORDER_GROUP_RESOURCE"].Columns.Contains(sField) && oDsOldData.Tables["ORDER_GROUP_RESOURCE"].Columns[sField].DataType == typeof(decimal))
                                                {
                                                    double.TryParse(sOldValue, out dblOldValue);
                                                    double.TryParse(sNewValue, out dblNewValue);
                                                    if (dblOldValue != dblNewValue)
                                                    {
                                                        oCTools.AuditChange("ORDER_USER_ROLE", sField, sOldValue, sNewValue, sAltHelpPgPath);
                                                    }
                                                }
                                                else if (sOldValue.Trim() != sNewValue.Trim())
                                                {
                                                    oCTools.AuditChange("ORDER_USER_ROLE", sField, sOldValue, sNewValue, sAltHelpPgPath);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            #endregion

                        }
                        // Discipline codes are logged straight from the input for both removal and
                        // addition.
                        if (DsOldTableCollection.Contains("ORDER_RESOURCES") && sProcessStatus.Contains("sOrderResourceSuccess"))
                        {
                            #region "user Discipline Updation"
                            if (oDsInput.Tables["REMOVE_USER_DISCIPLINE"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                sAltHelpPgPath = string.Empty;

                                for (int i = 0; i < oDsInput.Tables["REMOVE_USER_DISCIPLINE"].Rows.Count; i++)
                                {
                                    // The removed code is the old value, and the context names the
                                    // resource.
                                    sOldValue = oDsInput.Tables["REMOVE_USER_DISCIPLINE"].Rows[i]["DISCIPLINE_CODE"].ToString();
                                    sAltHelpPgPath = "for Project Resource '" + oDsInput.Tables["REMOVE_USER_DISCIPLINE"].Rows[i]["LOGIN_NAME"].ToString() + "'";
                                    oCTools.AuditChange("ORDER_USER_DISCIPLINE", "DISCIPLINE_CODE", sOldValue, sNewValue, sAltHelpPgPath);
                                }
                            }

                            //Add user Discipline

                            if (oDsInput.Tables["ADD_USER_DISCIPLINE"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                sAltHelpPgPath = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["ADD_USER_DISCIPLINE"].Rows.Count; i++)
                                {
                                    // The added code is the new value.
                                    sNewValue = oDsInput.Tables["ADD_USER_DISCIPLINE"].Rows[i]["DISCIPLINE_CODE"].ToString();
                                    sAltHelpPgPath = "for Project Resource '" + oDsInput.Tables["ADD_USER_DISCIPLINE"].Rows[i]["LOGIN_NAME"].ToString() + "'";
                                    oCTools.AuditChange("ORDER_USER_DISCIPLINE", "DISCIPLINE_CODE", sOldValue, sNewValue, sAltHelpPgPath);
                                }
                            }
                            #endregion
                        }

                        // Timesheet user links are logged as the user, with the approver named in
                        // the context.
                        if (DsOldTableCollection.Contains("ORDER_RESOURCES") && sProcessStatus.Contains("sOrderResourceSuccess"))
                        {
                            #region "Timehsheet users Updation"
                            if (oDsInput.Tables["REMOVE_TIMESHEET_USERS"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                sAltHelpPgPath = string.Empty;

                                for (int i = 0; i < oDsInput.Tables["REMOVE_TIMESHEET_USERS"].Rows.Count; i++)
                                {
                                    // Example: user u1 removed under approver u2 logs "u1" with
                                    // "for Timesheet Approver 'u2'".
                                    sOldValue = oDsInput.Tables["REMOVE_TIMESHEET_USERS"].Rows[i]["USER"].ToString();
                                    sAltHelpPgPath = "for Timesheet Approver '" + oDsInput.Tables["REMOVE_TIMESHEET_USERS"].Rows[i]["APPROVER"].ToString() + "'";
                                    oCTools.AuditChange("ORDER_TIMESHEET_USERS", "USER", sOldValue, sNewValue, sAltHelpPgPath);
                                }
                            }

                            //Add Timehsheet users

                            if (oDsInput.Tables["ADD_TIMESHEET_USERS"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                sAltHelpPgPath = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["ADD_TIMESHEET_USERS"].Rows.Count; i++)
                                {
                                    // Added links put the user in the new-value position.
                                    sNewValue = oDsInput.Tables["ADD_TIMESHEET_USERS"].Rows[i]["USER"].ToString();
                                    sAltHelpPgPath = "for Timesheet Approver '" + oDsInput.Tables["ADD_TIMESHEET_USERS"].Rows[i]["APPROVER"].ToString() + "'";
                                    oCTools.AuditChange("ORDER_TIMESHEET_USERS", "USER", sOldValue, sNewValue, sAltHelpPgPath);
                                }
                            }
                            #endregion
                        }

                        // Timesheet activities are logged by description.
                        if (DsOldTableCollection.Contains("ORDER_RESOURCES") && sProcessStatus.Contains("sOrderResourceSuccess"))
                        {
                            #region "Timehsheet Activity Updation"
                            if (oDsInput.Tables["REMOVE_TIMESHEET_ACTIVITY"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                sAltHelpPgPath = string.Empty;
                    

                                for (int i = 0; i < oDsInput.Tables["REMOVE_TIMESHEET_ACTIVITY"].Rows.Count; i++)
                                {
                                    ods = new DataSet();
                                    CSQLManager.MakeParm(ref ods, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["REMOVE_TIMESHEET_ACTIVITY"].Rows[i]["ACTIVITY_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    // The removed activity id is resolved to ACTIVITY_DESCRIPTION
                                    // in TSHT_ACTIVITY_MASTER.
                                    oCDBManager.GetFieldValue("TSHT_ACTIVITY_MASTER", "ACTIVITY_DESCRIPTION", ref sOldValue, ods);

                                    oCTools.AuditChange("ORDER_TIMESHEET_ACTIVITY", "ACTIVITY_DESCRIPTION", sOldValue, sNewValue, sAltHelpPgPath);
                                }
                            }

                            //Add Timehsheet Activity

                            if (oDsInput.Tables["ADD_TIMESHEET_ACTIVITY"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                sAltHelpPgPath = string.Empty;
           
                                for (int i = 0; i < oDsInput.Tables["ADD_TIMESHEET_ACTIVITY"].Rows.Count; i++)
                                {
                                    ods = new DataSet();
                                    CSQLManager.MakeParm(ref ods, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["ADD_TIMESHEET_ACTIVITY"].Rows[i]["ACTIVITY_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    // The added activity is resolved the same way into the new
                                    // value.
                                    oCDBManager.GetFieldValue("TSHT_ACTIVITY_MASTER", "ACTIVITY_DESCRIPTION", ref sNewValue, ods);
                                    oCTools.AuditChange("ORDER_TIMESHEET_ACTIVITY", "ACTIVITY_DESCRIPTION", sOldValue, sNewValue, sAltHelpPgPath);
                                }
                            }


                            #endregion
                        }
                        // One flush under OrderResources covers resources, roles, disciplines,
                        // timesheet users and activities. It sits outside the five flag checks but
                        // inside the section's table check.
                        if (moBaton.AuditChange != null && moBaton.AuditChange.Count > 0)
                        {
                            sErrorParams = moBaton.AuditChange;
                            sReturnID = String.Join(" ", sErrorParams);
                            sReturnID = sReturnID.TrimEnd(new char[] { ';' });
                            if (sReturnID.Length > 0)
                            {
                                LogOperation(CEnumerator.Project.Operations.OrderResources, CEnumerator.Objects.Project, iOrderID, iRevNo, sReturnID);
                            }
                            moBaton.AuditChange.Clear();
                        }
                    }

                    //Transmittal GroupWise Transmittal Type
                    if (oDsInputTableCollection.Contains("INPUT_TRANS_TYPE_CODE_ADD") || oDsInputTableCollection.Contains("INPUT_TRANS_TYPE_CODE_REMOVE"))
                    {
                        // Group-wise transmittal types pair a user group with a type code.
                        if (DsOldTableCollection.Contains("TRANS_TYPE_DETAILS") && sProcessStatus.Contains("sOrderGroupWiseTransmittalTypeSuccess"))
                        {
                            if (oDsInput.Tables["INPUT_TRANS_TYPE_CODE_REMOVE"].Rows.Count > 0)
                            {

                                for (int i = 0; i < oDsInput.Tables["INPUT_TRANS_TYPE_CODE_REMOVE"].Rows.Count; i++)
                                {
                                    sAltHelpPgPath = string.Empty;
                                    // A pair removed and re-added in the same save is skipped.
                                    if (oDsInput.Tables["INPUT_TRANS_TYPE_CODE_ADD"].Rows.Count > 0)
                                    {

                                        dr = oDsInput.Tables["INPUT_TRANS_TYPE_CODE_ADD"].Select(" GROUP_CODE ='" + oCTools.CompileSQL(oDsInput.Tables["INPUT_TRANS_TYPE_CODE_REMOVE"].Rows[i]["GROUP_CODE"].ToString()) + "'" + " AND TRANS_TYPE_CODE ='" + oCTools.CompileSQL(oDsInput.Tables["INPUT_TRANS_TYPE_CODE_REMOVE"].Rows[i]["TRANS_TYPE_CODE"].ToString())+"'");
                                        if (dr != null && dr.Length > 0)
                                        {
                                            continue;
                                        }

                                    }
                                    sAltHelpPgPath = "for Transmittal Type '" + oDsInput.Tables["INPUT_TRANS_TYPE_CODE_REMOVE"].Rows[i]["TRANS_TYPE_CODE"].ToString() + "'";
                                    ods = new DataSet();
                                    // The removed group's description is the old value. The new
                                    // value is whatever sNewValue holds at this point.
                                    CSQLManager.MakeParm(ref ods, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_TRANS_TYPE_CODE_REMOVE"].Rows[i]["GROUP_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    oCDBManager.GetFieldValue("USER_GROUP_MSTR", "GROUP_DESC", ref sOldValue, ods);
                                    oCTools.AuditChange("GROUP_WISE_TRANS_TYPE_CODE", "GROUP_CODE", sOldValue, sNewValue, sAltHelpPgPath);
                                }
                            }

                            if (oDsInput.Tables["INPUT_TRANS_TYPE_CODE_ADD"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                sAltHelpPgPath = string.Empty;
      
                                for (int i = 0; i < oDsInput.Tables["INPUT_TRANS_TYPE_CODE_ADD"].Rows.Count; i++)
                                {
                                    // An addition is skipped when the snapshot already marks that
                                    // group and type with IS_EXISTS = 1.
                                    if (oDsOldData.Tables["TRANS_TYPE_DETAILS"].Rows.Count > 0)
                                    {
                                        dr = oDsOldData.Tables["TRANS_TYPE_DETAILS"].Select("IS_EXISTS = 1 AND " + " GROUP_CODE ='" + oCTools.CompileSQL(oDsInput.Tables["INPUT_TRANS_TYPE_CODE_ADD"].Rows[i]["GROUP_CODE"].ToString()) + "'" + " AND TRANS_TYPE_CODE ='" + oCTools.CompileSQL(oDsInput.Tables["INPUT_TRANS_TYPE_CODE_ADD"].Rows[i]["TRANS_TYPE_CODE"].ToString())+"'");
                                        if (dr != null && dr.Length > 0)
                                        {
                                            continue;
                                        }

                                    }
                                    sAltHelpPgPath = "for Transmittal Type '" + oDsInput.Tables["INPUT_TRANS_TYPE_CODE_ADD"].Rows[i]["TRANS_TYPE_CODE"].ToString() + "'";
                                    ods = new DataSet();
                                    CSQLManager.MakeParm(ref ods, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_TRANS_TYPE_CODE_ADD"].Rows[i]["GROUP_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    // The added group's description is the new value, and the
                                    // context names the type.
                                    oCDBManager.GetFieldValue("USER_GROUP_MSTR", "GROUP_DESC", ref sNewValue, ods);
                                    oCTools.AuditChange("GROUP_WISE_TRANS_TYPE_CODE", "GROUP_CODE", sOldValue, sNewValue, sAltHelpPgPath);
                                }

                            }



                            // Flushes these entries under TT9Management, the same category as
                            // transmittal types.
                            if (moBaton.AuditChange != null && moBaton.AuditChange.Count > 0)
                            {
                                sErrorParams = moBaton.AuditChange;
                                sReturnID = String.Join(" ", sErrorParams);
                                sReturnID = sReturnID.TrimEnd(new char[] { ';' });
                                if (sReturnID.Length > 0)
                                {
                                    LogOperation(CEnumerator.Project.Operations.TT9Management, CEnumerator.Objects.Project, iOrderID, iRevNo, sReturnID);
                                }
                                moBaton.AuditChange.Clear();
                            }
                        }
                    }

                    //Transmittal GroupWise Submittal Type
                    if (oDsInputTableCollection.Contains("INPUT_SUBMITTAL_TYPE_CODE_ADD") || oDsInputTableCollection.Contains("INPUT_SUBMITTAL_TYPE_CODE_REMOVE"))
                    {
                        // Group-wise submittal types follow the transmittal pattern.
                        if (DsOldTableCollection.Contains("SUBMITTAL_TYPE_DETAILS") && sProcessStatus.Contains("sOrderGroupWiseSubmittalTypeSuccess"))
                        {
                            if (oDsInput.Tables["INPUT_SUBMITTAL_TYPE_CODE_REMOVE"].Rows.Count > 0)
                            {

                                for (int i = 0; i < oDsInput.Tables["INPUT_SUBMITTAL_TYPE_CODE_REMOVE"].Rows.Count; i++)
                                {
                                    sAltHelpPgPath = string.Empty;
                                    if (oDsInput.Tables["INPUT_SUBMITTAL_TYPE_CODE_ADD"].Rows.Count > 0)
                                    {

                                        // Skips pairs present in both the removal and addition
                                        // tables.
                                        dr = oDsInput.Tables["INPUT_SUBMITTAL_TYPE_CODE_ADD"].Select(" GROUP_CODE ='" + oCTools.CompileSQL(oDsInput.Tables["INPUT_SUBMITTAL_TYPE_CODE_REMOVE"].Rows[i]["GROUP_CODE"].ToString()) + "'" + " AND SUBMITTAL_TYPE_CODE ='" + oCTools.CompileSQL(oDsInput.Tables["INPUT_SUBMITTAL_TYPE_CODE_REMOVE"].Rows[i]["SUBMITTAL_TYPE_CODE"].ToString())+"'");
                                        if (dr != null && dr.Length > 0)
                                        {
                                            continue;
                                        }

                                    }
                                    sAltHelpPgPath = "for Submittal Type '" + oDsInput.Tables["INPUT_SUBMITTAL_TYPE_CODE_REMOVE"].Rows[i]["SUBMITTAL_TYPE_CODE"].ToString() + "'";
                                    ods = new DataSet();
                                    CSQLManager.MakeParm(ref ods, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_SUBMITTAL_TYPE_CODE_REMOVE"].Rows[i]["GROUP_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    oCDBManager.GetFieldValue("USER_GROUP_MSTR", "GROUP_DESC", ref sOldValue, ods);
                                    oCTools.AuditChange("GROUP_WISE_SUBMITTAL_TYPE_CODE", "GROUP_CODE", sOldValue, sNewValue, sAltHelpPgPath);
                                }
                            }

                            if (oDsInput.Tables["INPUT_SUBMITTAL_TYPE_CODE_ADD"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                sAltHelpPgPath = string.Empty;

                                for (int i = 0; i < oDsInput.Tables["INPUT_SUBMITTAL_TYPE_CODE_ADD"].Rows.Count; i++)
                                {
                                    if (oDsOldData.Tables["SUBMITTAL_TYPE_DETAILS"].Rows.Count > 0)
                                    {
                                        // The snapshot's TRANS_TYPE_CODE column is compared with
                                        // the input's SUBMITTAL_TYPE_CODE to find pairs that
                                        // already exist.
                                        dr = oDsOldData.Tables["SUBMITTAL_TYPE_DETAILS"].Select("IS_EXISTS = 1 AND " + " GROUP_CODE ='" + oCTools.CompileSQL(oDsInput.Tables["INPUT_SUBMITTAL_TYPE_CODE_ADD"].Rows[i]["GROUP_CODE"].ToString()) + "'" + " AND TRANS_TYPE_CODE ='" + oCTools.CompileSQL(oDsInput.Tables["INPUT_SUBMITTAL_TYPE_CODE_ADD"].Rows[i]["SUBMITTAL_TYPE_CODE"].ToString())+"'");
                                        if (dr != null && dr.Length > 0)
                                        {
                                            continue;
                                        }

                                    }
                                    sAltHelpPgPath = "for Submittal Type '" + oDsInput.Tables["INPUT_SUBMITTAL_TYPE_CODE_ADD"].Rows[i]["SUBMITTAL_TYPE_CODE"].ToString() + "'";
                                    ods = new DataSet();
                                    CSQLManager.MakeParm(ref ods, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_SUBMITTAL_TYPE_CODE_ADD"].Rows[i]["GROUP_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    oCDBManager.GetFieldValue("USER_GROUP_MSTR", "GROUP_DESC", ref sNewValue, ods);
                                    oCTools.AuditChange("GROUP_WISE_SUBMITTAL_TYPE_CODE", "GROUP_CODE", sOldValue, sNewValue, sAltHelpPgPath);
                                }

                            }



                            // Flushes submittal entries under TT9Management too.
                            if (moBaton.AuditChange != null && moBaton.AuditChange.Count > 0)
                            {
                                sErrorParams = moBaton.AuditChange;
                                sReturnID = String.Join(" ", sErrorParams);
                                sReturnID = sReturnID.TrimEnd(new char[] { ';' });
                                if (sReturnID.Length > 0)
                                {
                                    LogOperation(CEnumerator.Project.Operations.TT9Management, CEnumerator.Objects.Project, iOrderID, iRevNo, sReturnID);
                                }
                                moBaton.AuditChange.Clear();
                            }
                        }
                    }

                    //Transmittal GroupWise LCS
                    if (oDsInputTableCollection.Contains("INPUT_LCS_GRP_ADD") || oDsInputTableCollection.Contains("INPUT_LCS_GRP_REMOVE"))
                    {
                        // Uses the LCS_DETAILS snapshot table name, and its rows must carry
                        // IS_EXISTS, GROUP_CODE and STATUS_CODE for the lookups below.
                        if (DsOldTableCollection.Contains("LCS_DETAILS") && sProcessStatus.Contains("sOrderGroupWiseLCSSuccess"))
                        {
                            if (oDsInput.Tables["INPUT_LCS_GRP_REMOVE"].Rows.Count > 0)
                            {

                                for (int i = 0; i < oDsInput.Tables["INPUT_LCS_GRP_REMOVE"].Rows.Count; i++)
                                {
                                    sAltHelpPgPath = string.Empty;
                                    if (oDsInput.Tables["INPUT_LCS_GRP_ADD"].Rows.Count > 0)
                                    {

                                        // Skips a group and status pair found in both tables.
                                        dr = oDsInput.Tables["INPUT_LCS_GRP_ADD"].Select(" GROUP_CODE ='" + oCTools.CompileSQL(oDsInput.Tables["INPUT_LCS_GRP_REMOVE"].Rows[i]["GROUP_CODE"].ToString()) + "'" + " AND STATUS_CODE ='" + oCTools.CompileSQL(oDsInput.Tables["INPUT_LCS_GRP_REMOVE"].Rows[i]["STATUS_CODE"].ToString()) +"'");
                                        if (dr != null && dr.Length > 0)
                                        {
                                            continue;
                                        }

                                    }
                                    sAltHelpPgPath = "for Life cycle status code/Issue purpose '" + oDsInput.Tables["INPUT_LCS_GRP_REMOVE"].Rows[i]["STATUS_CODE"].ToString() + "'";
                                    ods = new DataSet();
                                    CSQLManager.MakeParm(ref ods, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_LCS_GRP_REMOVE"].Rows[i]["GROUP_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    // The removed group's description is the old value.
                                    oCDBManager.GetFieldValue("USER_GROUP_MSTR", "GROUP_DESC", ref sOldValue, ods);
                                    oCTools.AuditChange("GROUP_WISE_LCS", "GROUP_CODE", sOldValue, sNewValue, sAltHelpPgPath);
                                }
                            }

                            if (oDsInput.Tables["INPUT_LCS_GRP_ADD"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                sAltHelpPgPath = string.Empty;
                          
                                for (int i = 0; i < oDsInput.Tables["INPUT_LCS_GRP_ADD"].Rows.Count; i++)
                                {
                                    if (oDsOldData.Tables["LCS_DETAILS"].Rows.Count > 0)
                                    {
                                        // An addition already marked IS_EXISTS = 1 in the snapshot
                                        // is skipped.
                                        dr = oDsOldData.Tables["LCS_DETAILS"].Select("IS_EXISTS = 1 AND " + " GROUP_CODE ='" + oCTools.CompileSQL(oDsInput.Tables["INPUT_LCS_GRP_ADD"].Rows[i]["GROUP_CODE"].ToString()) + "'" + " AND STATUS_CODE ='" + oCTools.CompileSQL(oDsInput.Tables["INPUT_LCS_GRP_ADD"].Rows[i]["STATUS_CODE"].ToString()) +"'");
                                        if (dr != null && dr.Length > 0)
                                        {
                                            continue;
                                        }

                                    }
                                    sAltHelpPgPath = "for Life cycle status code/Issue purpose '" + oDsInput.Tables["INPUT_LCS_GRP_ADD"].Rows[i]["STATUS_CODE"].ToString() + "'";
                                    ods = new DataSet();
                                    CSQLManager.MakeParm(ref ods, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_LCS_GRP_ADD"].Rows[i]["GROUP_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    oCDBManager.GetFieldValue("USER_GROUP_MSTR", "GROUP_DESC", ref sNewValue, ods);
                                    oCTools.AuditChange("GROUP_WISE_LCS", "GROUP_CODE", sOldValue, sNewValue, sAltHelpPgPath);
                                }

                            }



                            if (moBaton.AuditChange != null && moBaton.AuditChange.Count > 0)
                            {
                                sErrorParams = moBaton.AuditChange;
                                sReturnID = String.Join(" ", sErrorParams);
                                sReturnID = sReturnID.TrimEnd(new char[] { ';' });
                                if (sReturnID.Length > 0)
                                {
                                    // Flushes group-wise LCS entries under LCSDistribution.
                                    LogOperation(CEnumerator.Project.Operations.LCSDistribution, CEnumerator.Objects.Project, iOrderID, iRevNo, sReturnID);
                                }
                                moBaton.AuditChange.Clear();
                            }
                        }
                    }

                    //Document Numbering Template
                    if (oDsInputTableCollection.Contains("ADD_DOC_NUM_TEMPLATE") || oDsInputTableCollection.Contains("REMOVE_DOC_NUM_TEMPLATE"))
                    {
                        // Numbering templates are logged by template description.
                        if (DsOldTableCollection.Contains("DOC_NUM_TEMPLATES") && sProcessStatus.Contains("sOrderNumberingTemplate"))
                        {
                            if (oDsInput.Tables["REMOVE_DOC_NUM_TEMPLATE"].Rows.Count > 0)
                            {
                                sNewValue = string.Empty;
                                sOldValue = string.Empty;
                                sErrorParams = new List<string>();
                                sWhere = string.Empty;

                                for (int i = 0; i < oDsInput.Tables["REMOVE_DOC_NUM_TEMPLATE"].Rows.Count; i++)
                                {
                                    if (oDsInput.Tables["ADD_DOC_NUM_TEMPLATE"].Rows.Count > 0)
                                    {
                                        // A template removed and re-added in one save is skipped;
                                        // the addition loop mirrors this check.
                                        dr = oDsInput.Tables["ADD_DOC_NUM_TEMPLATE"].Select("DOC_NUM_TEMPLATE_ID =" + int.Parse(oDsInput.Tables["REMOVE_DOC_NUM_TEMPLATE"].Rows[i]["DOC_NUM_TEMPLATE_ID"].ToString()));
                                        if (dr != null && dr.Length > 0)
                                        {
                                            continue;
                                        }

                                    }
                                    dr = oDsOldData.Tables["DOC_NUM_TEMPLATES"].Select("DOC_NUM_TEMPLATE_ID =" + int.Parse(oDsInput.Tables["REMOVE_DOC_NUM_TEMPLATE"].Rows[i]["DOC_NUM_TEMPLATE_ID"].ToString()));
                                    if (dr != null && dr.Length > 0)
                                    {
                                        // The description from the snapshot is recorded under the
                                        // DOC_NUM_TEMPLATE_ID field.
                                        oCTools.AuditChange("DOC_NUM_TEMPLATE", "DOC_NUM_TEMPLATE_ID", dr[0]["TEMPLATE_DESC"].ToString(), sNewValue, "");
                                    }

                                }
                            }

                            if (oDsInput.Tables["ADD_DOC_NUM_TEMPLATE"].Rows.Count > 0)
                            {
                                sNewValue = string.Empty;
                                sOldValue = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["ADD_DOC_NUM_TEMPLATE"].Rows.Count; i++)
                                {
                                    if (oDsInput.Tables["REMOVE_DOC_NUM_TEMPLATE"].Rows.Count > 0)
                                    {
                                        // Skips an addition that is also in the removals.
                                        dr = oDsInput.Tables["REMOVE_DOC_NUM_TEMPLATE"].Select("DOC_NUM_TEMPLATE_ID =" + int.Parse(oDsInput.Tables["ADD_DOC_NUM_TEMPLATE"].Rows[i]["DOC_NUM_TEMPLATE_ID"].ToString()));
                                        if (dr != null && dr.Length > 0)
                                        {
                                            continue;
                                        }

                                    }
                                    ods = new DataSet();
                                    CSQLManager.MakeParm(ref ods, "TEMPLATE_ID", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["ADD_DOC_NUM_TEMPLATE"].Rows[i]["DOC_NUM_TEMPLATE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    // The added template id is resolved to TEMPLATE_DESC in
                                    // NGEN_TEMPLATE_MASTER.
                                    oCDBManager.GetFieldValue("NGEN_TEMPLATE_MASTER", "TEMPLATE_DESC", ref sNewValue, ods);
                                    oCTools.AuditChange("DOC_NUM_TEMPLATE", "DOC_NUM_TEMPLATE_ID", sOldValue, sNewValue, "");
                                }
                            }



                            // Flushes template entries under OrderNumberingTemplate.
                            if (moBaton.AuditChange != null && moBaton.AuditChange.Count > 0)
                            {
                                sErrorParams = moBaton.AuditChange;
                                sReturnID = String.Join(" ", sErrorParams);
                                sReturnID = sReturnID.TrimEnd(new char[] { ';' });
                                if (sReturnID.Length > 0)
                                {
                                    LogOperation(CEnumerator.Project.Operations.OrderNumberingTemplate, CEnumerator.Objects.Project, iOrderID, iRevNo, sReturnID);
                                }
                                moBaton.AuditChange.Clear();
                            }
                        }
                    }

                    //Manage ageing Days
                    if (oDsInputTableCollection.Contains("ADD_GENO_AGEING_DAYS") || oDsInputTableCollection.Contains("REMOVE_GENO_AGEING_DAYS") || oDsInputTableCollection.Contains("UPDATE_GENO_AGEING_DAYS"))
                    {
                        // Ageing day rows are identified by genealogy key.
                        if (DsOldTableCollection.Contains("AGEING_DAYS_DETAILS") && sProcessStatus.Contains("sOrderManageAgeingDaysSuccess"))
                        {
                            if (oDsInput.Tables["REMOVE_GENO_AGEING_DAYS"].Rows.Count > 0)
                            {
                                sNewValue = string.Empty;
                                sOldValue = string.Empty;
                                sErrorParams = new List<string>();
                                sWhere = string.Empty;

                                for (int i = 0; i < oDsInput.Tables["REMOVE_GENO_AGEING_DAYS"].Rows.Count; i++)
                                {

                                    ods = new DataSet();

                                    CSQLManager.MakeParm(ref ods, "GENO_KEY", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["REMOVE_GENO_AGEING_DAYS"].Rows[i]["GENO_KEY"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    // The removed key is shown by its LEVEL_DESCRIPTION from
                                    // GENEALOGY.
                                    oCDBManager.GetFieldValue("GENEALOGY", "LEVEL_DESCRIPTION", ref sOldValue, ods);
                                    oCTools.AuditChange("ORDER_GENO_AGEING_DAYS", "GENO_KEY", sOldValue, sNewValue, "");




                                }
                            }

                            //Add geno ageing Days
                            if (oDsInput.Tables["ADD_GENO_AGEING_DAYS"].Rows.Count > 0)
                            {
                                sNewValue = string.Empty;
                                sOldValue = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["ADD_GENO_AGEING_DAYS"].Rows.Count; i++)
                                {

                                    ods = new DataSet();

                                    CSQLManager.MakeParm(ref ods, "GENO_KEY", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["ADD_GENO_AGEING_DAYS"].Rows[i]["GENO_KEY"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    // The added key is resolved the same way for the new value.
                                    oCDBManager.GetFieldValue("GENEALOGY", "LEVEL_DESCRIPTION", ref sNewValue, ods);
                                    oCTools.AuditChange("ORDER_GENO_AGEING_DAYS", "GENO_KEY", sOldValue, sNewValue, "");

                                }
                            }

                            //update geno ageing Days
                            if (oDsInput.Tables["UPDATE_GENO_AGEING_DAYS"].Rows.Count > 0)
                            {
                                sNewValue = string.Empty;
                                sOldValue = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["UPDATE_GENO_AGEING_DAYS"].Rows.Count; i++)
                                {
                                    // The (int) cast unboxes the cell, so GENO_KEY in this input
                                    // table must hold an Int32. Any other stored type throws and
                                    // ends in the catch.
                                    dr = oDsOldData.Tables["AGEING_DAYS_DETAILS"].Select("GENO_KEY =" + (int)oDsInput.Tables["UPDATE_GENO_AGEING_DAYS"].Rows[i]["GENO_KEY"]);
                                    if (dr != null && dr.Length > 0)
                                    {
                                        ods = new DataSet();

                                        CSQLManager.MakeParm(ref ods, "GENO_KEY", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["UPDATE_GENO_AGEING_DAYS"].Rows[i]["GENO_KEY"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        // The key's level description is read to build the context
                                        // "for Genealogy 'X'".
                                        oCDBManager.GetFieldValue("GENEALOGY", "LEVEL_DESCRIPTION", ref sAltHelpPgPath, ods);

                                        sWhere = "for Genealogy '" + sAltHelpPgPath + "'";
                                        for (int j = 0; j < oDsInput.Tables["UPDATE_GENO_AGEING_DAYS"].Columns.Count; j++)
                                        {
                                            sField = oDsInput.Tables["UPDATE_GENO_AGEING_DAYS"].Columns[j].ColumnName;
                                            if (oDsInput.Tables["UPDATE_GENO_AGEING_DAYS"].Rows[i][sField] != DBNull.Value)
                                            {
                                                sOldValue = string.Empty;
                                                sNewValue = string.Empty;

                                                sUpdate = oDsInput.Tables["UPDATE_GENO_AGEING_DAYS"].Rows[i][sField].ToString();
                                                // Only the low, medium and high ageing days are
                                                // compared.
                                                if (sField == "AGEING_DAYS_LOW" || sField == "AGEING_DAYS_MEDIUM" || sField == "AGEING_DAYS_HIGH")
                                                {
                                                    sOldValue = dr[0][sField].ToString();
                                                    sNewValue = oDsInput.Tables["UPDATE_GENO_AGEING_DAYS"].Rows[i][sField].ToString();
                                                    if (sOldValue.Trim() != sNewValue.Trim())
                                                    {
                                                        oCTools.AuditChange("ORDER_GENO_AGEING_DAYS", sField, sOldValue, sNewValue, sWhere);
                                                    }
                                                }




                                            }
                                        }
                                    }

                                }
                            }

                            // Flushes ageing day entries under GenealogyAgeingDays.
                            if (moBaton.AuditChange != null && moBaton.AuditChange.Count > 0)
                            {
                                sErrorParams = moBaton.AuditChange;
                                sReturnID = String.Join(" ", sErrorParams);
                                sReturnID = sReturnID.TrimEnd(new char[] { ';' });
                                if (sReturnID.Length > 0)
                                {
                                    LogOperation(CEnumerator.Project.Operations.GenealogyAgeingDays, CEnumerator.Objects.Project, iOrderID, iRevNo, sReturnID);
                                }
                                moBaton.AuditChange.Clear();
                            }
                        }
                    }

                    if (oDsInputTableCollection.Contains("ADD_GENEALOGY") || oDsInputTableCollection.Contains("REMOVE_GENEALOGY") || oDsInputTableCollection.Contains("UPDATE_GENEALOGY"))
                    {
                        if (DsOldTableCollection.Contains("GENEALOGY_DETAILS") && sProcessStatus.Contains("sOrderManageGenealogySuccess"))
                        {
                            // Issue purpose description for the context; reset per row so one
                            // row's purpose does not carry into the next.
                            string sIssuepurposeDesc = string.Empty;

                            if (oDsInput.Tables["ADD_GENEALOGY"].Rows.Count > 0)
                            {
                                sNewValue = string.Empty;
                                sOldValue = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["ADD_GENEALOGY"].Rows.Count; i++)
                                {
                                    sIssuepurposeDesc = string.Empty;

                                    ods = new DataSet();
                                    // Three lookups build the entry: genealogy level description,
                                    // team name and order number.
                                    CSQLManager.MakeParm(ref ods, "GENO_KEY", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["ADD_GENEALOGY"].Rows[i]["GENO_KEY"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    oCDBManager.GetFieldValue("GENEALOGY", "LEVEL_DESCRIPTION", ref sAltHelpPgPath, ods);

                                    ods = new DataSet();
                                    CSQLManager.MakeParm(ref ods, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["ADD_GENEALOGY"].Rows[i]["WF_TEAM_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    oCDBManager.GetFieldValue("WF_TEAM_MST", "WF_TEAM_NAME", ref sNewValue, ods);

                                    ods = new DataSet();
                                    // The order number uses INPUT_MAIN's ORDER_ID, so INPUT_MAIN
                                    // must be in the input whenever genealogies are added or
                                    // updated.
                                    CSQLManager.MakeParm(ref ods, "ORDER_ID", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    oCDBManager.GetFieldValue("ORDER_MASTER", "ORDER_NO", ref sWhere, ods);


                                    // The issue purpose is looked up only for a non-empty
                                    // ORD_LCS_ID other than "0"; otherwise the context says "is
                                    // blank".
                                    if (oDsInput.Tables["ADD_GENEALOGY"].Rows[i]["ORD_LCS_ID"] != DBNull.Value &&  oDsInput.Tables["ADD_GENEALOGY"].Rows[i]["ORD_LCS_ID"].ToString().Length > 0 && oDsInput.Tables["ADD_GENEALOGY"].Rows[i]["ORD_LCS_ID"].ToString() != "0")
                                    {

                                        ods = new DataSet();
                                        CSQLManager.MakeParm(ref ods, "ORD_LCS_ID", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["ADD_GENEALOGY"].Rows[i]["ORD_LCS_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        CSQLManager.MakeParm(ref ods, "ORDER_ID", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        oCDBManager.GetFieldValue("ORDER_LCS", "STATUS_DESC", ref sIssuepurposeDesc, ods);

                                    }


                                    // Example: order P1, genealogy G1 and no purpose give "to
                                    // project P1 and genealogy G1 and issue purpose is blank".
                                    sAltHelpPgPath = "to project " + sWhere + " and genealogy " + sAltHelpPgPath+ " and issue purpose " + (sIssuepurposeDesc.Length>0 ? sIssuepurposeDesc : "is blank"); 
                                    // The team name is the new value, recorded under WF_TEAM_ID.
                                    oCTools.AuditChange("ORDER_GENEALOGY", "WF_TEAM_ID", sOldValue, sNewValue, sAltHelpPgPath);

                                }
                            }

                            //update genealogy
                            if (oDsInput.Tables["UPDATE_GENEALOGY"].Rows.Count > 0)
                            {
                                sNewValue = string.Empty;
                                sOldValue = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["UPDATE_GENEALOGY"].Rows.Count; i++)
                                {
                                    sIssuepurposeDesc = string.Empty;
                                    // The old row is matched by WF_TEAM_ID through a direct (int)
                                    // unbox, so that input column must hold an Int32.
                                    dr = oDsOldData.Tables["GENEALOGY_DETAILS"].Select("WF_TEAM_ID =" + (int)oDsInput.Tables["UPDATE_GENEALOGY"].Rows[i]["WF_TEAM_ID"]);
                                    if (dr != null && dr.Length > 0)
                                    {

                                        ods = new DataSet();

                                        CSQLManager.MakeParm(ref ods, "GENO_KEY", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["UPDATE_GENEALOGY"].Rows[i]["GENO_KEY"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        oCDBManager.GetFieldValue("GENEALOGY", "LEVEL_DESCRIPTION", ref sAltHelpPgPath, ods);

                                        ods = new DataSet();
                                        CSQLManager.MakeParm(ref ods, "ORDER_ID", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        oCDBManager.GetFieldValue("ORDER_MASTER", "ORDER_NO", ref sWhere, ods);

                                        // As for additions, the issue purpose is looked up only
                                        // for a real ORD_LCS_ID.
                                        if (oDsInput.Tables["UPDATE_GENEALOGY"].Rows[i]["ORD_LCS_ID"] != DBNull.Value && oDsInput.Tables["UPDATE_GENEALOGY"].Rows[i]["ORD_LCS_ID"].ToString().Length > 0 && oDsInput.Tables["UPDATE_GENEALOGY"].Rows[i]["ORD_LCS_ID"].ToString() != "0" )
                                        {

                                            ods = new DataSet();
                                            CSQLManager.MakeParm(ref ods, "ORD_LCS_ID", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["UPDATE_GENEALOGY"].Rows[i]["ORD_LCS_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                            CSQLManager.MakeParm(ref ods, "ORDER_ID", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                            oCDBManager.GetFieldValue("ORDER_LCS", "STATUS_DESC", ref sIssuepurposeDesc, ods);

                                        }


                                        // Context example: "for Genealogy 'G1' and project 'P1'
                                        // and issue purpose 'IP1'".
                                        sAltHelpPgPath = "for Genealogy '" + sAltHelpPgPath + "'" + " and project '" + sWhere + "'"+ " and issue purpose '" + (sIssuepurposeDesc.Length > 0 ? sIssuepurposeDesc : "is blank") + "'";//set Audit Message Place

                                        for (int j = 0; j < oDsInput.Tables["UPDATE_GENEALOGY"].Columns.Count; j++)
                                        {
                                            sField = oDsInput.Tables["UPDATE_GENEALOGY"].Columns[j].ColumnName;
                                            if (oDsInput.Tables["UPDATE_GENEALOGY"].Rows[i][sField] != DBNull.Value)
                                            {
                                                sOldValue = string.Empty;
                                                sNewValue = string.Empty;

                                                sUpdate = oDsInput.Tables["UPDATE_GENEALOGY"].Rows[i][sField].ToString();
                                                switch (sField)
                                                {
                                                    // A team change resolves both the snapshot id and
                                                    // the input id to names and compares the names.
                                                    case "WF_TEAM_ID":

                                                        ods = new DataSet();
                                                        CSQLManager.MakeParm(ref ods, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Text, dr[0][sField].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                                        oCDBManager.GetFieldValue("WF_TEAM_MST", "WF_TEAM_NAME", ref sOldValue, ods);

                                                        ods = new DataSet();
                                                        CSQLManager.MakeParm(ref ods, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["UPDATE_GENEALOGY"].Rows[i][sField].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                                        oCDBManager.GetFieldValue("WF_TEAM_MST", "WF_TEAM_NAME", ref sNewValue, ods);


                                                        if (sOldValue.Trim() != sNewValue.Trim())
                                                        {
                                                            oCTools.AuditChange("ORDER_GENEALOGY", sField, sOldValue, sNewValue, sAltHelpPgPath);
                                                        }

                                                        break;
                                                    // A genealogy key change compares level descriptions
                                                    // on both sides.
                                                    case "GENO_KEY":

                                                        ods = new DataSet();
                                                        CSQLManager.MakeParm(ref ods, "GENO_KEY", CEnumerator.DBManager.DataTypes.Text, dr[0][sField].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                                        oCDBManager.GetFieldValue("GENEALOGY", "LEVEL_DESCRIPTION", ref sOldValue, ods);
                                                        ods = new DataSet();
                                                        CSQLManager.MakeParm(ref ods, "GENO_KEY", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["UPDATE_GENEALOGY"].Rows[i][sField].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                                        oCDBManager.GetFieldValue("GENEALOGY", "LEVEL_DESCRIPTION", ref sNewValue, ods);
                                                        if (sOldValue.Trim() != sNewValue.Trim())
                                                        {
                                                            oCTools.AuditChange("ORDER_GENEALOGY", sField, sOldValue, sNewValue, sAltHelpPgPath);
                                                        }

                                                        break;

                                                    // Other columns are read but not audited.
                                                    default:

                                                        break;
                                                }
                                             
                                            }
                                        }
                                    }

                                }
                            }

                            // Flushes genealogy entries under Genealogy.
                            if (moBaton.AuditChange != null && moBaton.AuditChange.Count > 0)
                            {
                                sErrorParams = moBaton.AuditChange;
                                sReturnID = String.Join(" ", sErrorParams);
                                sReturnID = sReturnID.TrimEnd(new char[] { ';' });
                                if (sReturnID.Length > 0)
                                {
                                    LogOperation(CEnumerator.Project.Operations.Genealogy, CEnumerator.Objects.Project, iOrderID, iRevNo, sReturnID);
                                }
                                moBaton.AuditChange.Clear();
                            }
                        }
                    }

                    if (oDsInputTableCollection.Contains("UPDATE_ORDER_DOC_LINK_TYPES"))
                    {
                        if (DsOldTableCollection.Contains("DOC_LINK_TYPES") && sProcessStatus.Contains("sManageDocLinkTypesSuccess"))
                        {
                            if (oDsInput.Tables.Contains("UPDATE_ORDER_DOC_LINK_TYPES"))
                            {
                                //update DocLinkTypes
                                if (oDsInput.Tables["UPDATE_ORDER_DOC_LINK_TYPES"].Rows.Count > 0)
                                {
                                    sNewValue = string.Empty;
                                    sOldValue = string.Empty;
                                    for (int i = 0; i < oDsInput.Tables["UPDATE_ORDER_DOC_LINK_TYPES"].Rows.Count; i++)
                                    {
                                        // The old link type is matched through a direct (int)
                                        // unbox, so LINK_TYPE_ID must hold an Int32.
                                        dr = oDsOldData.Tables["DOC_LINK_TYPES"].Select("LINK_TYPE_ID =" + (int)oDsInput.Tables["UPDATE_ORDER_DOC_LINK_TYPES"].Rows[i]["LINK_TYPE_ID"]);
                                        if (dr != null && dr.Length > 0)
                                        {
                                            // The snapshot's EXTENSION text names the link type in
                                            // the context.
                                            sAltHelpPgPath = dr[0]["EXTENSION"].ToString();

                                            ods = new DataSet();
                                            CSQLManager.MakeParm(ref ods, "ORDER_ID", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                            // The order number for the context comes from
                                            // ORDER_MASTER via INPUT_MAIN's ORDER_ID.
                                            oCDBManager.GetFieldValue("ORDER_MASTER", "ORDER_NO", ref sWhere, ods);

                                            sAltHelpPgPath = "for Link type '" + sAltHelpPgPath + "'" + " and project '" + sWhere + "'"; //set Audit Message Place

                                            for (int j = 0; j < oDsInput.Tables["UPDATE_ORDER_DOC_LINK_TYPES"].Columns.Count; j++)
                                            {
                                                sField = oDsInput.Tables["UPDATE_ORDER_DOC_LINK_TYPES"].Columns[j].ColumnName;
                                                if (oDsInput.Tables["UPDATE_ORDER_DOC_LINK_TYPES"].Rows[i][sField] != DBNull.Value)
                                                {
                                                    sOldValue = string.Empty;
                                                    sNewValue = string.Empty;

                                                    sUpdate = oDsInput.Tables["UPDATE_ORDER_DOC_LINK_TYPES"].Rows[i][sField].ToString();

                                                    switch (sField)
                                                    {
                                                        // The three flags share one comparison: snapshot
                                                        // text against input text, both trimmed.
                                                        case "ALLOW_LINKING":
                                                        case "IS_XREF_MANDATORY":
                                                        case "PROCESS_XREF_AUTOMATICALLY":

                                                            sOldValue = dr[0][sField].ToString();
                                                            sNewValue = sUpdate;

                                                            if (sOldValue.Trim() != sNewValue.Trim())
                                                            {
                                                                oCTools.AuditChange("ORDER_DOC_LINK_TYPES", sField, sOldValue, sNewValue, sAltHelpPgPath);
                                                            }

                                                            break;

                                                        default:

                                                            break;
                                                    }
                                                }
                                            }
                                        }

                                    }
                                }

                                // This flush sits inside the table check, so it runs only when the
                                // link-type input table is present.
                                if (moBaton.AuditChange != null && moBaton.AuditChange.Count > 0)
                                {
                                    sErrorParams = moBaton.AuditChange;
                                    sReturnID = String.Join(" ", sErrorParams);
                                    sReturnID = sReturnID.TrimEnd(new char[] { ';' });
                                    if (sReturnID.Length > 0)
                                    {
                                        LogOperation(CEnumerator.Project.Operations.ManageDocLinkTypes, CEnumerator.Objects.Project, iOrderID, iRevNo, sReturnID);
                                    }
                                    moBaton.AuditChange.Clear();
                                }
                            }
                        }
                    }

                    //role cost
                    if (oDsInputTableCollection.Contains("INPUT_ADD_ROLE_COST") || oDsInputTableCollection.Contains("INPUT_UPDATE_ROLE_COST") || oDsInputTableCollection.Contains("INPUT_REMOVE_ROLE_COST"))
                    {
                        //Remove Order Group
                        if (DsOldTableCollection.Contains("ROLE_COST_DETAILS") && sProcessStatus.Contains("sOrderRoleCostSuccess"))
                        {
                            if (oDsInput.Tables["INPUT_REMOVE_ROLE_COST"].Rows.Count > 0)
                            {
                                sNewValue = string.Empty;
                                sOldValue = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["INPUT_REMOVE_ROLE_COST"].Rows.Count; i++)
                                {
                                    dr = oDsOldData.Tables["ROLE_COST_DETAILS"].Select("ORDER_GROUP_ID =" + int.Parse(oDsInput.Tables["INPUT_REMOVE_ROLE_COST"].Rows[i]["ORDER_GROUP_ID"].ToString()));
                                    if (dr != null && dr.Length > 0)
                                    {
                                        // A removed role with a description logs that description
                                        // as the old value. One without a description logs the
                                        // literal "removed" as the new value.
                                        if (dr[0]["GROUP_DESC"] != DBNull.Value)
                                        {
                                            sOldValue = dr[0]["GROUP_DESC"].ToString();
                                            if (sOldValue.Length > 0)
                                            {
                                                oCTools.AuditChange("ORDER_GROUP", "GROUP_DESC", sOldValue, sNewValue, "");
                                            }
                                        }
                                        else
                                        {
                                            oCTools.AuditChange("ORDER_GROUP", sField, sOldValue, "removed", "");
                                        }
                                    }


                                }
                            }

                            //Add order Group
                            if (oDsInput.Tables["INPUT_ADD_ROLE_COST"].Rows.Count > 0)
                            {
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["INPUT_ADD_ROLE_COST"].Rows.Count; i++)
                                {
                                    ods = new DataSet();
                                    // The added role's GROUP_ID is resolved to GROUP_DESC. The
                                    // literal "added" is passed as the fifth, context argument.
                                    CSQLManager.MakeParm(ref ods, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_ADD_ROLE_COST"].Rows[i]["GROUP_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    oCDBManager.GetFieldValue("USER_GROUP_MSTR", "GROUP_DESC", ref sNewValue, ods);
                                    oCTools.AuditChange("ORDER_GROUP", "GROUP_ID", sOldValue, sNewValue, "added");
                                }
                            }

                            //Update order Group
                            if (oDsInput.Tables["INPUT_UPDATE_ROLE_COST"].Rows.Count > 0)
                            {
                                sNewValue = string.Empty;
                                sOldValue = string.Empty;
                                for (int i = 0; i < oDsInput.Tables["INPUT_UPDATE_ROLE_COST"].Rows.Count; i++)
                                {
                                    // The group id text goes straight into the filter, so it must
                                    // be numeric.
                                    dr = oDsOldData.Tables["ROLE_COST_DETAILS"].Select("ORDER_GROUP_ID =" + oDsInput.Tables["INPUT_UPDATE_ROLE_COST"].Rows[i]["ORDER_GROUP_ID"].ToString());
                                    if (dr != null && dr.Length > 0)
                                    {
                                        // Context example: "Role'Designer'".
                                        sAltHelpPgPath = "Role'" + dr[0]["GROUP_DESC"].ToString() + "'";
                                        for (int j = 0; j < oDsInput.Tables["INPUT_UPDATE_ROLE_COST"].Columns.Count; j++)
                                        {

                                            sField = oDsInput.Tables["INPUT_UPDATE_ROLE_COST"].Columns[j].ColumnName;
                                            if (oDsInput.Tables["INPUT_UPDATE_ROLE_COST"].Rows[i][sField] != DBNull.Value)
                                            {
                                                sOldValue = string.Empty;
                                                sNewValue = string.Empty;
                         
                                                sUpdate = oDsInput.Tables["INPUT_UPDATE_ROLE_COST"].Rows[i][sField].ToString();

                                                // Only cost, currency and overtime rate are
                                                // compared.
                                                if (sField == "COST" || sField == "CURRENCY_ID" || sField== "OVERTIME_RATE")
                                                {
                                                   
                                                    switch (sField)
                                                    {
                                                        case "COST":

                                                            // An empty cost text leaves the new value empty, so
                                                            // a cleared cost logs the old cost against "".
                                                            if (sUpdate.Length > 0)
                                                            {
                                                                sNewValue = oDsInput.Tables["INPUT_UPDATE_ROLE_COST"].Rows[i][sField].ToString();

                                                            }

                                                            sOldValue = dr[0]["COST"].ToString();

                                                            break;
                                                        case "OVERTIME_RATE":

                                                            if (sUpdate.Length > 0)
                                                            {
                                                                sNewValue = oDsInput.Tables["INPUT_UPDATE_ROLE_COST"].Rows[i][sField].ToString();

                                                            }

                                                            sOldValue = dr[0]["COST"].ToString();

                                                            break;
                                                           
                                                        // A currency change is logged by description:
                                                        // CURRENCY_MASTER gives the new one and the
                                                        // snapshot's CURRENCY_DESC the old.
                                                        case "CURRENCY_ID":

                                                            if (sUpdate.Length > 0)
                                                            {
                                                                ods = new DataSet();
                                                                CSQLManager.MakeParm(ref ods, "CURRENCY_ID", CEnumerator.DBManager.DataTypes.Text, sUpdate, CEnumerator.DBManager.DBOperators.EqualTo);
                                                                oCDBManager.GetFieldValue("CURRENCY_MASTER", "CURRENCY_DESC", ref sNewValue, ods);
                                                                if (sNewValue == null)
                                                                {
                                                                    sNewValue = string.Empty;
                                                                }
                                                            }


                                                            sOldValue = dr[0]["CURRENCY_DESC"].ToString();

                                                            break;
                                                           
                                                        default:
                                                        
                                                            sOldValue = dr[0][sField].ToString();
                                                            sNewValue = oDsInput.Tables["INPUT_UPDATE_ROLE_COST"].Rows[i][sField].ToString();
                                                            break;
                                                    }


                                                    // Trimmed text decides the entry for all three
                                                    // columns.
                                                    if (sOldValue.Trim() != sNewValue.Trim())
                                                    {
                                                        oCTools.AuditChange("ORDER_GROUP", sField, sOldValue, sNewValue, sAltHelpPgPath);
                                                    }
                                                }


                                            }
                                        }

                                    }

                                }




                            }

                            // Flushes role cost entries under Role_Cost, the last section.
                            if (moBaton.AuditChange != null && moBaton.AuditChange.Count > 0)
                            {
                                sErrorParams = moBaton.AuditChange;
                                sReturnID = String.Join(" ", sErrorParams);
                                sReturnID = sReturnID.TrimEnd(new char[] { ';' });
                                if (sReturnID.Length > 0)
                                {
                                    LogOperation(CEnumerator.Project.Operations.Role_Cost, CEnumerator.Objects.Project, iOrderID, iRevNo, sReturnID);
                                }
                                moBaton.AuditChange.Clear();
                            }
                        }


                    }

                }



                // Drops the last lookup DataSet before leaving the try.
                ods = null;
            }
            catch (Exception oOrgExp)
            {
                // Any failure is logged with the method name and swallowed, so the caller gets no
                // sign of it. Sections flushed before the failure stay logged, later sections are
                // skipped, and entries from the failing section stay in moBaton.AuditChange.
                CUtility.LogBack("", "CProjects.ManageLog " + oOrgExp.Message, this);

            }
            finally
            {
                // Ends the diagnostics started at entry, whether the method returned early,
                // finished or failed.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                // Local references are cleared. moBaton itself is untouched, so anything left in
                // its AuditChange list remains.
                oDiagnostics = null;
                sErrorParams = null;
                dr = null;
                oCTools = null;
                oCDBManager = null;
                ods = null;
            }
        }
	}
}
