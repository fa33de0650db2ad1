/*
 * Checks a request that manages an order's line items before any change is made, and returns
 * Success only when every check passes. The input DataSet needs at least nine tables, including
 * INPUT_MAIN, which carries the ORDER_ID. The order status is checked first. Then each optional
 * table is checked in turn: added, updated, removed, linked, detached, accepted, regretted and
 * reopened line items. For each table the IDs are joined into comma lists, SQL is fetched through
 * CSQLManager, and a COUNT from the database is compared with the number of distinct IDs in the
 * input. Failed checks add messages to moBaton and let later checks run, while a missing database
 * result stops the method at once.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_FileManager;
using Wrench_Shared;
using Wrench_DataContract;
using Radar = Wrench_Radar;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Prepares a COMPLETED_BY value for the quoted lists built below. Any existing quote token
        /// in the text is doubled first, and then each apostrophe becomes two tokens. For example,
        /// "a'b" becomes "a" followed by two tokens and then "b". The tokens are doubled first so
        /// that tokens created from apostrophes are not doubled a second time.
        /// </summary>
        private static string EscapeQuotedLiteral(string value)
        {
            const string quoteToken = "*_NCS_SINGLE_QUOTES_*";
            // Null and empty values are returned unchanged, so a blank COMPLETED_BY produces an
            // entry that the callers filter out afterwards.
            if (string.IsNullOrEmpty(value)) return value;
            return value.Replace(quoteToken, quoteToken + quoteToken).Replace("'", quoteToken + quoteToken);
        }

        /// <summary>
        /// Returns Fail when any check fails, when the database returns nothing, or when an
        /// exception is thrown. All user-facing detail is reported through moBaton.Messages rather
        /// than through the return value.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageLineItems(DataSet oDsInput)
        {
            // The Pre diagnosis here is paired with the Post call in the finally block, so both
            // run on every exit path, including the early returns.
            CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            // Starts as Fail and becomes Success only at the end, so every early return reports
            // failure.
            CEnumerator.ReturnCode enmReturnVal = CEnumerator.ReturnCode.Fail;
            DataSet dsTemp = null;
            string engagementIdSql = string.Empty, estimateIdSql = string.Empty, completedBySql = string.Empty, docsToLinkSql = string.Empty, docsToDetachSql = string.Empty, resultSummarySql = string.Empty;
            List<string> oParameters = null;
            List<string> oWheres = null;
            List<string> oSQLs = null;
            // Cleared by any failed check. Checks keep running after a failure, so one call can
            // report several problems.
            bool blnValidateReturn = true;
            // These stay 0 when the order row is missing or a value does not parse as an integer.
            int iOrderStatus = 0; int iProjectEnquiry = 0;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Pre);

                oDBManager = new CDBManager(ref moBaton);

                // The structure check needs nine or more tables and a row in INPUT_MAIN. The
                // exception thrown here is caught below and turned into a PROJECTS message 1 that
                // carries this message's text.
                if ((oDsInput == null) || (oDsInput.Tables.Count < 9) || (!oDsInput.Tables.Contains("INPUT_MAIN")) || (oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1))
                {
                    // Technical Error
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 2, null));
                }

                // The field-level checks in ValidateDataManageLineItems run before any database
                // lookup. A Fail from them ends the method without further messages from here.
                if (ValidateDataManageLineItems(oDsInput) == CEnumerator.ReturnCode.Fail)
                    return enmReturnVal;

                if (oDBManager == null) oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                oParameters = new List<string>();

                // The order ID from the first INPUT_MAIN row is the only parameter for the order
                // lookup.
                oParameters.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());

                dsTemp = new DataSet();
                resultSummarySql = "PROJECT_ENQUIRY,ORDER_STATUS";
                // The order SQL is narrowed to the two fields read below. If no row comes back,
                // the status check is skipped and validation continues.
                dsTemp = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 1, oParameters), resultSummarySql));

                if (dsTemp != null && dsTemp.Tables.Count > 0 && dsTemp.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(dsTemp.Tables[0].Rows[0]["ORDER_STATUS"].ToString(), out iOrderStatus);
                    int.TryParse(dsTemp.Tables[0].Rows[0]["PROJECT_ENQUIRY"].ToString(), out iProjectEnquiry);

                    // An order in the Open status rejects the whole request. Message 379 is used
                    // for enquiries and message 380 otherwise, but the later checks still run.
                    if (iOrderStatus == (int)CEnumerator.PoQuotationStatus.Open)
                    {
                        oSQLs = new List<string>();

                        if (iProjectEnquiry == (int)CEnumerator.ProjectEnquiry.Enquiry)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 379, null), "", -1, -1, "", 1);
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 380, null), "", -1, -1, "", 1);
                        }
                        blnValidateReturn = false;
                    }
                }

                if (oDsInput.Tables["ADD_LINE_ITEMS"] != null && oDsInput.Tables["ADD_LINE_ITEMS"].Rows.Count > 0)
                {
                    // Builds a comma list of OBJECT_IDs for Engagement-type rows. For example,
                    // rows (Engagement, 5), (Completion, 7) and (Engagement, 9) give "5,9" here
                    // and "7" for the estimate list. The type is matched by comparing the string
                    // forms of the two integers.
                    engagementIdSql = string.Join(",", (from row in oDsInput.Tables["ADD_LINE_ITEMS"].AsEnumerable()
                                                        where row.Field<int>("OBJECT_TYPE").ToString().Equals(((int)CEnumerator.REV.Engagement).ToString())
                                                        select row.Field<int>("OBJECT_ID")));

                    estimateIdSql = string.Join(",", (from row in oDsInput.Tables["ADD_LINE_ITEMS"].AsEnumerable()
                                                      where row.Field<int>("OBJECT_TYPE").ToString().Equals(((int)CEnumerator.REV.Completion).ToString())
                                                      select row.Field<int>("OBJECT_ID")));

                    // Each COMPLETED_BY becomes "N", then a quote token, the escaped value, and a
                    // closing token, and the entries are joined with commas further down.
                    string[] myCompletedBylistfinal = (from row in oDsInput.Tables["ADD_LINE_ITEMS"].AsEnumerable() select "N*_NCS_SINGLE_QUOTES_*" + EscapeQuotedLiteral(row.Field<string>("COMPLETED_BY")) + "*_NCS_SINGLE_QUOTES_*").ToArray();
                    // Removes entries whose COMPLETED_BY was null or empty, since those reduce to
                    // the bare "N" plus two tokens.
                    myCompletedBylistfinal = myCompletedBylistfinal.Where(removeValue => removeValue != "N*_NCS_SINGLE_QUOTES_**_NCS_SINGLE_QUOTES_*" ).ToArray();
                    
                    if (myCompletedBylistfinal.Length >0)
                    {
                        completedBySql = string.Join(",", myCompletedBylistfinal);
                    }
                    
                    // Queries are added in a fixed order: engagement, then estimate, then staff.
                    // The checks below read result tables by that position, so the order must not
                    // change.
                    oSQLs = new List<string>();
                    if (!engagementIdSql.Equals(string.Empty))
                    {
                        oParameters = new List<string>();
                        oParameters.Add(engagementIdSql);
                        oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, 43, oParameters));
                    }
                    if (!estimateIdSql.Equals(string.Empty))
                    {
                        oParameters = new List<string>();
                        oParameters.Add(estimateIdSql);
                        oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, 44, oParameters));
                    }
                    if (myCompletedBylistfinal.Length > 0)
                    {
                        oParameters = new List<string>();
                        oParameters.Add(completedBySql);
                        oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, 8, oParameters));
                    }

                    if (oSQLs.Count > 0)
                    {
                        dsTemp = new DataSet();
                        // One batched call runs all queued lookups. A null result adds DATABASE
                        // message 26 and ends validation with Fail.
                        dsTemp = oDBManager.GetData(oSQLs);

                        if (dsTemp == null)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATABASE, 26, null), "", -1, -1, "", 1);
                            return enmReturnVal;
                        }
                    }

                    // Passes only when the number of distinct engagement IDs equals the COUNT in
                    // the first row of result table 0. Both sides are compared as strings, so "3"
                    // matches "3".
                    if (engagementIdSql != string.Empty)
                    {
                        // Checking for the REV IDs passed in the input (whether they are Engagement type IDs):
                        if (!(from row in oDsInput.Tables["ADD_LINE_ITEMS"].AsEnumerable()
                              where row.Field<int>("OBJECT_TYPE").ToString().Equals(((int)CEnumerator.REV.Engagement).ToString())
                              select row.Field<int>("OBJECT_ID")).Distinct<int>().ToArray<int>().Length.ToString().Equals(dsTemp.Tables[0].Rows[0]["COUNT"].ToString()))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 321, null), "", -1, -1, "", 1);
                            blnValidateReturn = false;
                        }
                    }

                    if (estimateIdSql != string.Empty)
                    {
                        // Checking for the REV IDs passed in the input (whether they are Estimate type IDs):
                        if (!(from row in oDsInput.Tables["ADD_LINE_ITEMS"].AsEnumerable()
                              where row.Field<int>("OBJECT_TYPE").ToString().Equals(((int)CEnumerator.REV.Completion).ToString())
                              select row.Field<int>("OBJECT_ID")).Distinct<int>().ToArray<int>().Length.ToString().Equals(dsTemp.Tables[engagementIdSql != string.Empty ? 1 : 0].Rows[0]["COUNT"].ToString()))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 322, null), "", -1, -1, "", 1);
                            blnValidateReturn = false;
                        }
                    }

                    if (myCompletedBylistfinal.Length > 0)
                    {
                        // Checking for the Staff IDs passed in the input (whether they are valid in the Database):
                        if (!(from row in oDsInput.Tables["ADD_LINE_ITEMS"].AsEnumerable()
                              select row.Field<string>("COMPLETED_BY")).Distinct<string>().ToArray<string>().Length.ToString().Equals(dsTemp.Tables[oSQLs.Count - 1].Rows[0]["COUNT"].ToString()))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 323, null), "", -1, -1, "", 1);
                            blnValidateReturn = false;
                        }
                    }
                }

                if (oDsInput.Tables["UPDATE_LINE_ITEMS"] != null && oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows.Count > 0)
                {
                    // Cleared so that the list built for added items is not reused for updated
                    // items.
                    completedBySql = string.Empty;
                    // Same quoting and blank filtering as for added items, applied to the
                    // UPDATE_LINE_ITEMS rows.
                    string[] myUpdateCompletedBylistfinal = (from row in oDsInput.Tables["UPDATE_LINE_ITEMS"].AsEnumerable() select "N*_NCS_SINGLE_QUOTES_*" + EscapeQuotedLiteral(row.Field<string>("COMPLETED_BY")) + "*_NCS_SINGLE_QUOTES_*").ToArray();
                    myUpdateCompletedBylistfinal = myUpdateCompletedBylistfinal.Where(removeValue => removeValue != "N*_NCS_SINGLE_QUOTES_**_NCS_SINGLE_QUOTES_*").ToArray();

                    if (myUpdateCompletedBylistfinal.Length > 0)
                    {
                        completedBySql = string.Join(",", myUpdateCompletedBylistfinal);
                    }

                    // When every updated row has a blank COMPLETED_BY, no staff lookup or staff
                    // check is done for updates.
                    if (myUpdateCompletedBylistfinal.Length > 0)
                    {
                        oParameters = new List<string>();
                        oSQLs = new List<string>();
                        oParameters.Add(completedBySql);
                        oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, 8, oParameters));
                        dsTemp = new DataSet();
                        dsTemp = oDBManager.GetData(oSQLs);
                        // Unlike the add section, this one also requires at least one table and
                        // one row before it reads COUNT.
                        if (dsTemp == null || dsTemp.Tables.Count < 1 || dsTemp.Tables[0].Rows.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATABASE, 26, null), "", -1, -1, "", 1);
                            return enmReturnVal;
                        }
                        // Checking for the Staff IDs passed in the input (whether they are valid in the Database):
                        if (!(from row in oDsInput.Tables["UPDATE_LINE_ITEMS"].AsEnumerable()
                              select row.Field<string>("COMPLETED_BY")).Distinct<string>().ToArray<string>().Length.ToString().Equals(dsTemp.Tables[0].Rows[0]["COUNT"].ToString()))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 323, null), "", -1, -1, "", 1);
                            blnValidateReturn = false;
                        }
                    }
                }

                if (oDsInput.Tables["REMOVE_LINE_ITEMS"] != null && oDsInput.Tables["REMOVE_LINE_ITEMS"].Rows.Count > 0)
                {
                    // Line item IDs
                    resultSummarySql = string.Join(",", (from row in oDsInput.Tables["REMOVE_LINE_ITEMS"].AsEnumerable() select row.Field<int>("ORD_LINE_ITEM_ID")));

                    oSQLs = new List<string>();
                    oParameters = new List<string>();

                    oParameters.Add(resultSummarySql);
                    oParameters.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());

                    // SQL 28 takes line item IDs together with the order ID, so its COUNT covers
                    // only line items within this order.
                    oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 28, oParameters));

                    dsTemp = new DataSet();
                    dsTemp = oDBManager.GetData(oSQLs);

                    if (dsTemp == null || dsTemp.Tables.Count < 1 || dsTemp.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATABASE, 26, null), "", -1, -1, "", 1);
                        return enmReturnVal;
                    }

                    // A mismatch between the distinct IDs and COUNT adds message 324. A duplicate
                    // ID in the input counts only once here.
                    if (!(from row in oDsInput.Tables["REMOVE_LINE_ITEMS"].AsEnumerable()
                          select row.Field<int>("ORD_LINE_ITEM_ID")).Distinct<int>().ToArray<int>().Length.ToString().Equals(dsTemp.Tables[0].Rows[0]["COUNT"].ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 324, null), "", -1, -1, "", 1);
                        blnValidateReturn = false;
                    }
                }

                if (oDsInput.Tables["LINK_LINE_ITEMS_DOCS"] != null && oDsInput.Tables["LINK_LINE_ITEMS_DOCS"].Rows.Count > 0)
                {
                    // Line item IDs
                    resultSummarySql = string.Empty;
                    // The link section checks two things in one batch: line items through SQL 28
                    // and document IDs through SQL 49.
                    resultSummarySql = string.Join(",", (from row in oDsInput.Tables["LINK_LINE_ITEMS_DOCS"].AsEnumerable() select row.Field<int>("ORD_LINE_ITEM_ID")));

                    // Docs IDs
                    docsToLinkSql = string.Join(",", (from row in oDsInput.Tables["LINK_LINE_ITEMS_DOCS"].AsEnumerable() select row.Field<int>("IDOC_ID")));

                    oSQLs = new List<string>();
                    oParameters = new List<string>();

                    oParameters.Add(resultSummarySql);
                    oParameters.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());

                    // The line item query is queued first and its result is read as table 0.
                    oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 28, oParameters));

                    oParameters = new List<string>();
                    oParameters.Add(docsToLinkSql);

                    // The document query is queued second, so its COUNT is read from table 1.
                    oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 49, oParameters));

                    dsTemp = new DataSet();
                    dsTemp = oDBManager.GetData(oSQLs);

                    if (dsTemp == null || dsTemp.Tables.Count < 1 || dsTemp.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATABASE, 26, null), "", -1, -1, "", 1);
                        return enmReturnVal;
                    }

                    if (!(from row in oDsInput.Tables["LINK_LINE_ITEMS_DOCS"].AsEnumerable()
                          select row.Field<int>("ORD_LINE_ITEM_ID")).Distinct<int>().ToArray<int>().Length.ToString().Equals(dsTemp.Tables[0].Rows[0]["COUNT"].ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 324, null), "", -1, -1, "", 1);
                        blnValidateReturn = false;
                    }

                    if (!(from row in oDsInput.Tables["LINK_LINE_ITEMS_DOCS"].AsEnumerable()
                          select row.Field<int>("IDOC_ID")).Distinct<int>().ToArray<int>().Length.ToString().Equals(dsTemp.Tables[1].Rows[0]["COUNT"].ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 325, null), "", -1, -1, "", 1);
                        blnValidateReturn = false;
                    }
                }

                if (oDsInput.Tables["DETACH_LINE_ITEMS_DOCS"] != null && oDsInput.Tables["DETACH_LINE_ITEMS_DOCS"].Rows.Count > 0)
                {
                    // Line item IDs
                    resultSummarySql = string.Empty;
                    // Detach uses the same two-query pattern as link, with line items in table 0
                    // and documents in table 1.
                    resultSummarySql = string.Join(",", (from row in oDsInput.Tables["DETACH_LINE_ITEMS_DOCS"].AsEnumerable() select row.Field<int>("ORD_LINE_ITEM_ID")));

                    // Docs IDs
                    docsToDetachSql = string.Empty;
                    docsToDetachSql = string.Join(",", (from row in oDsInput.Tables["DETACH_LINE_ITEMS_DOCS"].AsEnumerable() select row.Field<int>("IDOC_ID")));

                    oSQLs = new List<string>();
                    oParameters = new List<string>();

                    oParameters.Add(resultSummarySql);
                    oParameters.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());

                    oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 28, oParameters));

                    oParameters = new List<string>();
                    oParameters.Add(docsToDetachSql);

                    oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 49, oParameters));

                    dsTemp = new DataSet();
                    dsTemp = oDBManager.GetData(oSQLs);

                    if (dsTemp == null || dsTemp.Tables.Count < 1 || dsTemp.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATABASE, 26, null), "", -1, -1, "", 1);
                        return enmReturnVal;
                    }

                    if (!(from row in oDsInput.Tables["DETACH_LINE_ITEMS_DOCS"].AsEnumerable()
                          select row.Field<int>("ORD_LINE_ITEM_ID")).Distinct<int>().ToArray<int>().Length.ToString().Equals(dsTemp.Tables[0].Rows[0]["COUNT"].ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 324, null), "", -1, -1, "", 1);
                        blnValidateReturn = false;
                    }

                    if (!(from row in oDsInput.Tables["DETACH_LINE_ITEMS_DOCS"].AsEnumerable()
                          select row.Field<int>("IDOC_ID")).Distinct<int>().ToArray<int>().Length.ToString().Equals(dsTemp.Tables[1].Rows[0]["COUNT"].ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 325, null), "", -1, -1, "", 1);
                        blnValidateReturn = false;
                    }
                }

                if (oDsInput.Tables["ACCEPT_LINE_ITEMS"] != null && oDsInput.Tables["ACCEPT_LINE_ITEMS"].Rows.Count > 0)
                {
                    // Line item IDs
                    resultSummarySql = string.Empty;
                    // Accept, regret and open each check only that their ORD_LINE_ITEM_IDs belong
                    // to the order, using SQL 28 with one result table.
                    resultSummarySql = string.Join(",", (from row in oDsInput.Tables["ACCEPT_LINE_ITEMS"].AsEnumerable() select row.Field<int>("ORD_LINE_ITEM_ID")));

                    oSQLs = new List<string>();
                    oParameters = new List<string>();

                    oParameters.Add(resultSummarySql);
                    oParameters.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());

                    oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 28, oParameters));

                    dsTemp = new DataSet();
                    dsTemp = oDBManager.GetData(oSQLs);

                    if (dsTemp == null || dsTemp.Tables.Count < 1 || dsTemp.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATABASE, 26, null), "", -1, -1, "", 1);
                        return enmReturnVal;
                    }

                    if (!(from row in oDsInput.Tables["ACCEPT_LINE_ITEMS"].AsEnumerable()
                          select row.Field<int>("ORD_LINE_ITEM_ID")).Distinct<int>().ToArray<int>().Length.ToString().Equals(dsTemp.Tables[0].Rows[0]["COUNT"].ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 324, null), "", -1, -1, "", 1);
                        blnValidateReturn = false;
                    }
                }

                if (oDsInput.Tables["REGRET_LINE_ITEMS"] != null && oDsInput.Tables["REGRET_LINE_ITEMS"].Rows.Count > 0)
                {
                    // Line item IDs
                    resultSummarySql = string.Empty;
                    // Same order-membership check as for accepted items, applied to
                    // REGRET_LINE_ITEMS.
                    resultSummarySql = string.Join(",", (from row in oDsInput.Tables["REGRET_LINE_ITEMS"].AsEnumerable() select row.Field<int>("ORD_LINE_ITEM_ID")));

                    oSQLs = new List<string>();
                    oParameters = new List<string>();

                    oParameters.Add(resultSummarySql);
                    oParameters.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());

                    oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 28, oParameters));

                    dsTemp = new DataSet();
                    dsTemp = oDBManager.GetData(oSQLs);

                    if (dsTemp == null || dsTemp.Tables.Count < 1 || dsTemp.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATABASE, 26, null), "", -1, -1, "", 1);
                        return enmReturnVal;
                    }

                    if (!(from row in oDsInput.Tables["REGRET_LINE_ITEMS"].AsEnumerable()
                          select row.Field<int>("ORD_LINE_ITEM_ID")).Distinct<int>().ToArray<int>().Length.ToString().Equals(dsTemp.Tables[0].Rows[0]["COUNT"].ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 324, null), "", -1, -1, "", 1);
                        blnValidateReturn = false;
                    }
                }

                if (oDsInput.Tables["OPEN_LINE_ITEMS"] != null && oDsInput.Tables["OPEN_LINE_ITEMS"].Rows.Count > 0)
                {
                    // Line item IDs
                    resultSummarySql = string.Empty;
                    // Same order-membership check, applied to OPEN_LINE_ITEMS.
                    resultSummarySql = string.Join(",", (from row in oDsInput.Tables["OPEN_LINE_ITEMS"].AsEnumerable() select row.Field<int>("ORD_LINE_ITEM_ID")));

                    oSQLs = new List<string>();
                    oParameters = new List<string>();

                    oParameters.Add(resultSummarySql);
                    oParameters.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());

                    oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 28, oParameters));

                    dsTemp = new DataSet();
                    dsTemp = oDBManager.GetData(oSQLs);

                    if (dsTemp == null || dsTemp.Tables.Count < 1 || dsTemp.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATABASE, 26, null), "", -1, -1, "", 1);
                        return enmReturnVal;
                    }

                    if (!(from row in oDsInput.Tables["OPEN_LINE_ITEMS"].AsEnumerable()
                          select row.Field<int>("ORD_LINE_ITEM_ID")).Distinct<int>().ToArray<int>().Length.ToString().Equals(dsTemp.Tables[0].Rows[0]["COUNT"].ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 324, null), "", -1, -1, "", 1);
                        blnValidateReturn = false;
                    }
                }

                // Reached only when no early return happened. Success still needs every earlier
                // check to have left the flag set.
                if (blnValidateReturn)
                {
                    enmReturnVal = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oEx)
            {
                // The exception text becomes the single parameter of PROJECTS message 1, and the
                // return value stays Fail.
                oParameters = new List<string>();
                oParameters.Add(oEx.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 1, oParameters), "", -1, -1, "", 1);
            }
            finally
            {
                // Runs after the try block and the catch block on every path, including the early
                // returns inside the try block.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Post);

                // Clean up
                oDiag = null;
                oDBManager = null;
                dsTemp = null;
                oParameters = null;
                oSQLs = null;
                oWheres = null;
                engagementIdSql = null;
                estimateIdSql = null;
                docsToDetachSql = null;
                docsToLinkSql = null;
                completedBySql = null;
                resultSummarySql = null;
            }

            return enmReturnVal;
        }
    }
}
