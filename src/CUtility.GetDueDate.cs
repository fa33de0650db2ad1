/*
 * Deletes cached items and reads cache details, and computes due dates or start dates from
 * working-day calendars, with both flows driven by an INPUT_MAIN DataTable. DeleteCache runs
 * ValidateDeleteCache, which runs ValidateDataDeleteCache, and only then builds and executes a SQL
 * statement. GetSchemaDueDate builds the INPUT_MAIN table that GetDueDate fills with a DUE_DATE
 * per row. Every method shares moBaton: its Messages collection carries the errors and it is
 * handed to every helper object. Each method logs a Monitor diagnosis at entry and an Info
 * diagnosis in its finally block.
 */
using Newtonsoft.Json.Linq;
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
        /// <summary>
        /// Checks the structure of the delete-cache input and returns Succeeded only when
        /// ValidateInputDataTable accepts INPUT_MAIN. Null input adds message 2 and a DataSet with
        /// no tables adds message 36; both return Failed.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataDeleteCache(DataSet oDsInput)
        {
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Failed;
            CDiagnostics oCDiagnostics = new CDiagnostics(ref this.moBaton);
            string sTableName = string.Empty;
            string sMandatoryColumns = string.Empty;
            string sNonEmptyColumns = string.Empty;
            List<CMessage> lMessages = null;
            List<string> lsMessageParameters = null;
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Monitor);
                if (oDsInput != null)
                {
                    // Messages from the table check are collected here and copied to moBaton in
                    // the finally block, so they are reported on success, failure and exception
                    // alike.
                    lMessages = new List<CMessage>();
                    if (oDsInput.Tables.Count < 1)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 36, null, 1), String.Empty);
                        return oReturnCode;
                    }
                    CTools oCTools = new CTools(ref this.moBaton);
                    sTableName = "INPUT_MAIN";
                    // CACHE_ITEM_ID is in the mandatory list but not in the non-empty list, which
                    // matches DeleteCache treating an empty item id as a valid request.
                    sMandatoryColumns = "PROCESS_ID,CACHE_TYPE,CACHE_ITEM_TYPE,CACHE_ITEM_ID";
                    sNonEmptyColumns = "PROCESS_ID,CACHE_TYPE,CACHE_ITEM_TYPE";

                    if (oCTools.ValidateInputDataTable(CEnumerator.Modules.Utilities, ref lMessages, ref oDsInput, sTableName, sMandatoryColumns, sNonEmptyColumns, null))
                    {
                        oReturnCode = CEnumerator.ReturnCode.Succeeded;
                    }
                }
                else
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 2, null, 1), String.Empty);
                }
            }
            catch (Exception Ex)
            {
                lsMessageParameters = new List<string>();
                lsMessageParameters.Add(Ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 1, lsMessageParameters, 1), String.Empty);
            }
            finally
            {
                // This runs before the return value is used, so a caller that sees Failed already
                // has the table-check messages in moBaton.
                if (lMessages != null && lMessages.Count > 0) { this.moBaton.Messages.AddRange(lMessages); }
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Info);
                lsMessageParameters = null;
                lMessages = null;
                oCDiagnostics = null;
            }
            return oReturnCode;
        }
        /// <summary>
        /// Adds value checks to the structural check: both cache type codes must be members of
        /// their enums. Both enum checks run before it returns, so input with two bad codes reports
        /// both messages 277 and 278.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDeleteCache(DataSet oDsInput)
        {
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Failed;
            CDiagnostics oCDiagnostics = new CDiagnostics(ref this.moBaton);
            List<string> lsMessageParameters = null;
            int iCacheType = -1;
            int iCacheItemType = -1;
            bool bProcess = true;
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Monitor);
                // INPUT_MAIN must exist and hold at least one row, because only row 0 is read
                // below.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 2, null, 1), String.Empty);
                    return oReturnCode;
                }
                // Messages from the structural check are already in moBaton, so this returns
                // Failed without adding one.
                if (ValidateDataDeleteCache(oDsInput) == CEnumerator.ReturnCode.Failed) { return oReturnCode; }

                // A value that does not parse leaves 0 in the variable, so for example "abc"
                // passes the next check only if 0 is a defined CacheType member.
                int.TryParse(oDsInput.Tables[0].Rows[0]["CACHE_TYPE"].ToString(), out iCacheType);
                int.TryParse(oDsInput.Tables[0].Rows[0]["CACHE_ITEM_TYPE"].ToString(), out iCacheItemType);

                if (!Enum.IsDefined(typeof(CEnumerator.Utilities.CacheType), iCacheType))
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 277, null, 1), String.Empty);
                    bProcess = false;
                }

                if (!Enum.IsDefined(typeof(CEnumerator.Utilities.CacheItemType), iCacheItemType))
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 278, null, 1), String.Empty);
                    bProcess = false;
                }

                // Succeeded is set only when neither enum check cleared bProcess.
                if (bProcess) { oReturnCode = CEnumerator.ReturnCode.Succeeded; }
            }
            catch (Exception Ex)
            {
                lsMessageParameters = new List<string>();
                lsMessageParameters.Add(Ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 1, lsMessageParameters, 1), String.Empty);
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Info);
                oCDiagnostics = null;
                lsMessageParameters = null;
            }
            return oReturnCode;
        }
        /// <summary>
        /// Deletes cache rows described by row 0 of INPUT_MAIN and returns Succeeded only when the
        /// database call succeeds. Failures are reported through moBaton and the method does not
        /// throw.
        /// </summary>
        public CEnumerator.ReturnCode DeleteCache(DataSet oDsInput)
        {
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Failed;
            CDiagnostics oCDiagnostics = new CDiagnostics(ref this.moBaton);
            List<string> lsMessageParameters = null;
            List<string> lsMessageParams = null;
            string sSQL = string.Empty;
            string sCacheItemId = string.Empty;
            int iCacheType = -1;
            int iCacheItemType = -1;
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Monitor);

                // This repeats the existence check so that a public caller gets message 2 without
                // running the full validation.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 2, null, 1), String.Empty);
                    return oReturnCode;
                }
                // Validation has added its own messages, so this returns Failed without adding
                // one.
                if (ValidateDeleteCache(oDsInput) == CEnumerator.ReturnCode.Failed) { return oReturnCode; }

                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CACHE_TYPE"].ToString(), out iCacheType);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CACHE_ITEM_TYPE"].ToString(), out iCacheItemType);
                // An empty CACHE_ITEM_ID leaves sCacheItemId empty, and that picks the SQL
                // statement further down.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CACHE_ITEM_ID"].ToString().Length > 0)
                {
                    sCacheItemId = oDsInput.Tables["INPUT_MAIN"].Rows[0]["CACHE_ITEM_ID"].ToString();
                }

                // Parameter order is login name, cache type and cache item type, plus the item id
                // when one is given.
                lsMessageParams = new List<string>();
                lsMessageParams.Add(this.moBaton.msLoginName);
                lsMessageParams.Add(iCacheType.ToString());
                lsMessageParams.Add(iCacheItemType.ToString());
                // With an item id, statement 2001 takes four parameters; without one, statement
                // 2096 takes the three parameters built above.
                if (sCacheItemId.Length > 0)
                {
                    lsMessageParams.Add(sCacheItemId);
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Utilities, 2001, lsMessageParams);
                }
                else
                {
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Utilities, 2096, lsMessageParams);
                }
                // An empty SQL string leaves the result as Failed and adds no message.
                if (sSQL.Length > 0)
                {
                    CDBManager oCDBManager = new CDBManager(ref this.moBaton);
                    if (oCDBManager.ExecuteSQL(sSQL) == CEnumerator.ReturnCode.Succeeded) { oReturnCode = CEnumerator.ReturnCode.Succeeded; }
                }
            }
            catch (Exception Ex)
            {
                lsMessageParameters = new List<string>();
                lsMessageParameters.Add(Ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 1, lsMessageParameters, 1), String.Empty);
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Info);
                oCDiagnostics = null;
                lsMessageParameters = null;
                lsMessageParams = null;
            }
            return oReturnCode;
        }
        /// <summary>
        /// Returns the database rows for a login, cache type, cache item type and optional item id.
        /// There is no catch block, so errors reach the caller, but the finally block still logs
        /// the Info diagnosis.
        /// </summary>
        public DataSet GetCacheDetails(int iCacheType, int iCacheItemType, string sCacheItemID)
        {
            CDiagnostics oCDiagnostics = new CDiagnostics(ref this.moBaton);
            DataSet oDs = null;
            List<string> lsMessageParams = null;
            string sSQL = string.Empty;
            try
            {
                // A negative type code throws before the Monitor diagnosis is logged, so only the
                // Info entry from the finally block is recorded.
                if (iCacheType < 0 || iCacheItemType < 0) { throw (new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 2, null, 1))); }

                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Monitor);
                CDBManager oCDBManager = new CDBManager(ref this.moBaton);

                lsMessageParams = new List<string>();
                lsMessageParams.Add(this.moBaton.msLoginName);
                lsMessageParams.Add(iCacheType.ToString());
                lsMessageParams.Add(iCacheItemType.ToString());
                // The fourth parameter is a whole condition fragment: an equality on the quoted
                // item id, or "IS NULL" when the id is empty.
                if (sCacheItemID.Length > 0)
                {
                    lsMessageParams.Add("=" + "*_NCS_SINGLE_QUOTES_*" + sCacheItemID + "*_NCS_SINGLE_QUOTES_*");
                }
                else
                {
                    lsMessageParams.Add("IS NULL");
                }
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Utilities, 5, lsMessageParams);

                CDBManager oCDBManager1 = new CDBManager(ref this.moBaton);
                oDs = new DataSet();
                // The returned DataSet from GetData replaces the empty one, so the caller gets
                // whatever GetData yields.
                oDs = oCDBManager1.GetData(sSQL, false);
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Info);
                oCDiagnostics = null;
                lsMessageParams = null;
            }
            return oDs;
        }
        /// <summary>
        /// Builds an empty INPUT_MAIN table for GetDueDate callers to fill, with PROCESS_ID,
        /// START_DATE, DURATION, ORDER_ID and LOGIN_NAME.
        /// </summary>
        public DataSet GetSchemaDueDate()
        {
            CDiagnostics oCDiagnostics = new CDiagnostics(ref this.moBaton);
            DataTable odtInputMain = null;
            DataSet oDs = new DataSet();
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Monitor);
                CTools oTools = new CTools(ref this.moBaton);

                odtInputMain = new DataTable();
                odtInputMain.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref odtInputMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Numeric);
                oTools.AddInputDataColumn(ref odtInputMain, "START_DATE", CEnumerator.DBManager.DataTypes.Date);
                oTools.AddInputDataColumn(ref odtInputMain, "DURATION", CEnumerator.DBManager.DataTypes.Decimal, true);
                oTools.AddInputDataColumn(ref odtInputMain, "ORDER_ID", CEnumerator.DBManager.DataTypes.Numeric, true);
                oTools.AddInputDataColumn(ref odtInputMain, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, true);

                oDs.Tables.Add(odtInputMain);
                // PROCESS_ID is the primary key, so ADO.NET rejects a second row with the same
                // PROCESS_ID when it is added.
                oDs.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDs.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Info);
                oCDiagnostics = null;
                odtInputMain = null;
            }
            return oDs;
        }
        /// <summary>
        /// Checks the due-date input. Unlike the delete-cache check, it starts at Succeeded and
        /// switches to Failed.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataDueDate(DataSet oDsInput)
        {
            CDiagnostics oCDiagnostics = new CDiagnostics(ref this.moBaton);
            string sTableName = string.Empty;
            string sMandatoryColumns = string.Empty;
            string sNonEmptyColumns = string.Empty;
            List<CMessage> lMessages = null;
            List<string> lsMessageParameters = null;
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Succeeded;
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Monitor);
                // Both throws are caught below, so null or table-less input comes back as Failed
                // with message 1 holding the exception text.
                if (oDsInput == null) { throw (new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 2, null, 1))); }
                if (oDsInput.Tables.Count < 1) { throw (new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 36, null, 1))); }
                lMessages = new List<CMessage>(); 
                CTools oCTools = new CTools(ref this.moBaton);
                sTableName = "INPUT_MAIN";
                sMandatoryColumns = "PROCESS_ID,START_DATE,DURATION,ORDER_ID,LOGIN_NAME";
                // Only PROCESS_ID and START_DATE must hold values. GetDueDate treats an empty
                // DURATION, ORDER_ID or LOGIN_NAME as 0 or empty and moves on to the next calendar
                // source.
                sNonEmptyColumns = "PROCESS_ID,START_DATE";
                if (!oCTools.ValidateInputDataTable(CEnumerator.Modules.Utilities, ref lMessages, ref oDsInput, sTableName, sMandatoryColumns, sNonEmptyColumns, null))
                {
                    oReturnCode = CEnumerator.ReturnCode.Failed;
                }
            }
            catch (Exception Ex)
            {
                oReturnCode = CEnumerator.ReturnCode.Failed;
                lsMessageParameters = new List<string>();
                lsMessageParameters.Add(Ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 1, lsMessageParameters, 1), String.Empty);
            }
            finally
            {
                // The table-check messages are copied to moBaton whatever the outcome, as in
                // ValidateDataDeleteCache.
                if (lMessages != null && lMessages.Count > 0)
                {
                    this.moBaton.Messages.AddRange(lMessages);
                }
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Info);
                oCDiagnostics = null;
                sTableName = null;
                sMandatoryColumns = null;
                sNonEmptyColumns = null;
                lMessages = null;
                lsMessageParameters = null;
            }
            return oReturnCode;
        }
        /// <summary>
        /// Writes a DUE_DATE into each INPUT_MAIN row of the DataSet passed by ref. bForward true
        /// walks forward from START_DATE by DURATION, and false walks backward to get a start date.
        /// The first row that fails ends the call with Failed, and the rows before it keep the
        /// DUE_DATE they were given.
        /// </summary>
        public CEnumerator.ReturnCode GetDueDate(ref DataSet oDsSchemaDueDate, bool bForward = true)
        {
            CDiagnostics oCDiagnostics = new CDiagnostics(ref this.moBaton);
            CEnumerator.ReturnCode lReturnCode = CEnumerator.ReturnCode.Failed;
            CDBManager oCDBManager = null;
            List<string> lsMessageParams = null;
            List<string> lsMessageParameters = null;
            DateTime ldStartDate = DateTime.Now;
            DataSet oDs = null;
            DataSet oDsList = new DataSet();
            decimal ldDuration = 0;
            int liOrderID = 0;
            int liCalendarID = 0;
            string sLoginName = string.Empty;

            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Monitor);
                // The validation adds its own messages, so this returns Failed without adding one.
                if (ValidateGetDueDate(oDsSchemaDueDate, bForward) == CEnumerator.ReturnCode.Failed)
                {
                    return lReturnCode;
                }
                // Every row of the input gets its due date, each on its own project, user or system calendar.
                for (int iRow = 0; iRow < oDsSchemaDueDate.Tables[0].Rows.Count; iRow++)
                {
                    // The calendar id is reset for every row so that one row's calendar never
                    // carries over to the next.
                    liCalendarID = 0;
                    // TryParse sets its out value to the default when it fails, so an unparsable
                    // DURATION becomes 0 and an empty ORDER_ID becomes 0, which skips the order
                    // lookup.
                    DateTime.TryParse(oDsSchemaDueDate.Tables[0].Rows[iRow]["START_DATE"].ToString(), out ldStartDate);
                    decimal.TryParse(oDsSchemaDueDate.Tables[0].Rows[iRow]["DURATION"].ToString(), out ldDuration);
                    int.TryParse(oDsSchemaDueDate.Tables[0].Rows[iRow]["ORDER_ID"].ToString(), out liOrderID);
                    sLoginName = oDsSchemaDueDate.Tables[0].Rows[iRow]["LOGIN_NAME"].ToString();

                    oCDBManager = new CDBManager(ref this.moBaton);

                    // The calendar is picked in priority order: the order's CALENDAR_ID from
                    // ORDER_MASTER, then the user's from USER_MSTR, then SYS_CONFIG. Each later
                    // source is tried only while the id is still 0 or less.
                    if (liOrderID > 0)
                    {
                        oDs = new DataSet();
                        CSQLManager.MakeParm(ref oDs, "ORDER_ID", CEnumerator.DBManager.DataTypes.Numeric, liOrderID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        // A failed lookup ends the whole call with Failed. An id of 0 or less
                        // instead falls through to the next source.
                        if (oCDBManager.GetFieldValue<int>("ORDER_MASTER", "CALENDAR_ID", ref liCalendarID, oDs) == CEnumerator.ReturnCode.Failed)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Order, 154, null, 1), String.Empty);
                            return lReturnCode;
                        }
                    }
                    if (liCalendarID <= 0 && sLoginName.Length > 0)
                    {
                        //Getting user calendar
                        oDs = new DataSet();
                        CSQLManager.MakeParm(ref oDs, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, sLoginName, CEnumerator.DBManager.DBOperators.Equal);
                        if (oCDBManager.GetFieldValue<int>("USER_MSTR", "CALENDAR_ID", ref liCalendarID, oDs) == CEnumerator.ReturnCode.Failed)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Sheet, 237, null, 1), String.Empty);
                            return lReturnCode;
                        }
                    }
                    if (liCalendarID <= 0)
                    {
                        // No filter DataSet is passed, so the CALENDAR_ID is read from SYS_CONFIG
                        // without a condition.
                        if (oCDBManager.GetFieldValue<int>("SYS_CONFIG", "CALENDAR_ID", ref liCalendarID, null) == CEnumerator.ReturnCode.Failed)
                        {
                            lsMessageParameters = new List<string>();
                            lsMessageParameters.Add("Global");

                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 218, null, 1), String.Empty);
                            return lReturnCode;
                        }
                    }

                    // The start date and duration are passed by ref, so the values formatted below
                    // are the ones this call leaves behind.
                    CalculateStartDateandDuration(ref ldStartDate, ref ldDuration, liCalendarID); //calling the utility method to get the date

                    lsMessageParams = new List<string>();
                    // The two branches differ only in the comparison pair and the sort direction,
                    // so the first row of the result is the nearest calendar date after the start
                    // (forward) or before it (backward).
                    if (bForward)
                    {
                        //used for Due date calculation
                        lsMessageParams.Add(Convert.ToDateTime(ldStartDate).ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                        // The date is formatted with the invariant culture as yyyy/MM/dd, so the
                        // SQL text does not depend on the thread culture and the time of day is
                        // dropped.
                        lsMessageParams.Add(liCalendarID.ToString());
                        lsMessageParams.Add("<=");
                        lsMessageParams.Add(">=");
                        lsMessageParams.Add("ASC");
                        lsMessageParams.Add(ldDuration.ToString());
                    }
                    else
                    {
                        //used when its scenario for Start date calculation
                        lsMessageParams.Add(Convert.ToDateTime(ldStartDate).ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                        lsMessageParams.Add(liCalendarID.ToString());
                        lsMessageParams.Add(">=");
                        lsMessageParams.Add("<=");
                        lsMessageParams.Add("DESC");
                        lsMessageParams.Add(ldDuration.ToString());
                    }

                    oDsList = new DataSet();
                    oDsList = oCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Sheet, 70, lsMessageParams), false);
                    // A null DataSet, one with no tables or one with no rows all mean the calendar
                    // gave no date.
                    if (oDsList != null && oDsList.Tables.Count > 0 && oDsList.Tables[0].Rows.Count > 0)
                    {
                        // The DUE_DATE column is added on the first row that succeeds, and later
                        // rows reuse it.
                        if (!oDsSchemaDueDate.Tables["INPUT_MAIN"].Columns.Contains("DUE_DATE"))
                        {
                            oDsSchemaDueDate.Tables["INPUT_MAIN"].Columns.Add("DUE_DATE", typeof(System.DateTime));
                        }
                        // Only the CALENDAR_DATE of the first result row is used. It is the
                        // nearest date in the walk direction because of the ASC or DESC ordering.
                        oDsSchemaDueDate.Tables["INPUT_MAIN"].Rows[iRow]["DUE_DATE"] = oDsList.Tables[0].Rows[0]["CALENDAR_DATE"];
                    }
                    else
                    {
                        // This returns without adding a message, and rows already processed keep
                        // their DUE_DATE.
                        lReturnCode = CEnumerator.ReturnCode.Failed;
                        return lReturnCode;
                    }
                }
                // Succeeded is reached only when every row got a date. An empty INPUT_MAIN that
                // passes validation also succeeds and changes nothing.
                lReturnCode = CEnumerator.ReturnCode.Succeeded;
            }
            catch (Exception Ex)
            {
                // Exceptions, including ones thrown by the data-access helpers, are turned into
                // message 1 with the exception text, and the result stays Failed.
                lsMessageParameters = new List<string>();
                lsMessageParameters.Add(Ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 1, lsMessageParameters, 1), String.Empty);
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Info);
                oCDiagnostics = null;

                lsMessageParams = null;
                lsMessageParameters = null;
            }
            return lReturnCode;
        }
    }
}
