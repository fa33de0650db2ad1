/*
 * Validates a request that adds, updates and removes resources on an order, along with external
 * address entries. ValidateManageResource first checks the input's shape and runs
 * ValidateDataManageResource, then reads the order header. For each of the ADD, UPDATE and REMOVE
 * resource tables it builds one batch of SQL texts through CSQLManager, runs the batch with a
 * single CDBManager.GetData call, and compares each returned COUNT with a count taken from the
 * input. A failed check adds a message to moBaton.Messages and clears one shared flag, so the
 * later checks still run and the caller gets every message together. External rows are copied into
 * a CUtility address-book dataset and checked there; the result is Success only when every check
 * passed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using PelvaNix;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Radar;

using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Returns Success or Unsuccess and reports each failure through moBaton.Messages rather
        /// than by throwing. The input must carry at least four tables, including an INPUT_MAIN
        /// table whose first row supplies ORDER_ID and PROCESS_ID. The ADD, UPDATE and REMOVE
        /// resource tables and their _EXTERNAL variants are each optional.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateManageResource(DataSet oDsInput)
        {
            // The diagnostics object is opened with the default trigger here and closed with
            // DiagnosisTrigger.Out in the finally block, so the two calls pair up on every exit
            // path, early returns included.
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            CDBManager oDBManager = null;
            CUtility oCUtility = null;           
            // Starts as Unsuccess, so every early return and the catch path report failure without
            // setting it again.
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Unsuccess;
            DataSet oDsData = null;
			DataSet oDsEmailAddressInput = null;
            DataRow dr;
            string sEmailAddressID = string.Empty;
            string sEmailAddress = string.Empty;
            string sOrderResouceCount = string.Empty;
            string sResourceContactID = string.Empty;
            string sPositionCode = string.Empty;
            List<string> arrParam = null;
            List<string> arrParamVal = null;
            List<string> arrSQLs = null;
            // Cleared by any failed check and never set back to true, so one failure anywhere
            // decides the result while the rest of the checks keep adding their messages.
            bool bDataValidated = true;
            int iCount = -1;
            // Reused for two different numbers: first the parsed ORDER_STATUS, then the
            // position-code count returned by the database in the ADD branch.
            int iUpdateEmpty = -1;
            int iUpdateNotEmpty = -1;
            // Holds the index of the result table that carries the calendar count; it changes
            // because that table's position depends on how many queries went into the batch before
            // it.
            int iEmptyCount = 0;
            int iIsProjectEnquiry = 0;
            try
            {
                oDiag.WrenchDiagnosis();
                oDBManager = new CDBManager(ref this.moBaton);
                
                // Failing the shape check throws instead of returning; the catch below turns the
                // exception into message 1 and the method returns Unsuccess.
                if (oDsInput == null || oDsInput.Tables.Count < 4 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw (new Wrench_Shared.NucleusException(CMsgManager.GetMessage((int)CEnumerator.Modules.Bizlogic, 2, null, 1)));
                }
                else
                {
                    // If the field-level checks fail, no database checks run at all and the method
                    // returns Unsuccess at once.
                    if(this.ValidateDataManageResource(oDsInput)==CEnumerator.ReturnCode.Unsuccess)
                    {
                        return eReturnCode;
                    }
                    if (oDBManager == null)
                    {
                        oDBManager = new CDBManager(ref this.moBaton);
                    }
                    /*3417 - added code to validate the order status*/
                    arrParam = new List<string>();
                    // The order id is the only parameter for the header query, which is cut down
                    // to the two fields named next.
                    arrParam.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());
                    oDsData = new DataSet();
                    // Despite its name, sEmailAddress holds the comma-separated field list that
                    // FilterFields keeps from the header query.
                    sEmailAddress = "PROJECT_ENQUIRY,ORDER_STATUS";
                    oDsData = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL((int)CEnumerator.Modules.Bizlogic, 1, arrParam), sEmailAddress),false);
                    // If the header query returns no row, the status check is skipped and
                    // validation goes on.
                    if (oDsData != null && oDsData.Tables.Count > 0 && oDsData.Tables[0].Rows.Count > 0)
                    {
                        // A value that fails to parse leaves 0 in iUpdateEmpty, so an unreadable
                        // status never counts as status 1.
                        Int32.TryParse(oDsData.Tables[0].Rows[0]["ORDER_STATUS"].ToString(), out iUpdateEmpty);
                        Int32.TryParse(oDsData.Tables[0].Rows[0]["PROJECT_ENQUIRY"].ToString(), out iIsProjectEnquiry);
                        // Only status 1 blocks the request; the message chosen depends on whether
                        // PROJECT_ENQUIRY is 1.
                        if (iUpdateEmpty == 1)
                        {
                            arrSQLs = new List<string>();                                                                                       
                            if(iIsProjectEnquiry==1)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.Bizlogic, 379, null, 1));
                            }
                            else
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.Bizlogic, 380, null, 1));
                            }
                            bDataValidated = false;
                        }
                    }
                    /*added code to check for the duplicate names (3376) - start*/
                    if (oDsInput.Tables["ADD_ORDER_RESOURCES"] != null && oDsInput.Tables["ADD_ORDER_RESOURCES"].Rows.Count > 0)
                    {
                        // The row count is kept as a string because the later comparisons are
                        // string equality against COUNT values read with ToString().
                        sOrderResouceCount = oDsInput.Tables["ADD_ORDER_RESOURCES"].Rows.Count.ToString();
                        // Checks for duplicate logins. For example, three rows with logins a, b, a
                        // give 2 distinct names, which does not equal "3", so the else branch
                        // reports message 340 and none of the database checks for added resources
                        // run.
                        if (oDsInput.Tables["ADD_ORDER_RESOURCES"].AsEnumerable().Select(row => row.Field<string>("LOGIN_NAME")).Distinct().Count().ToString().Equals(sOrderResouceCount))
                        {
                            // Each login is wrapped between copies of the marker text, with an N
                            // in front, and the results are joined with commas to form the list
                            // parameter for the queries.
                            sResourceContactID = string.Join(",", oDsInput.Tables["ADD_ORDER_RESOURCES"].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>("LOGIN_NAME") + "*_NCS_SINGLE_QUOTES_*"));
                            string[] arrPositionCodes = oDsInput.Tables["ADD_ORDER_RESOURCES"].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>("POSITION_CODE") + "*_NCS_SINGLE_QUOTES_*").ToArray();
                            // Drops entries whose position code was empty: the wrapper around an
                            // empty string, or around a null that concatenates as empty, matches
                            // this exact text.
                            arrPositionCodes = arrPositionCodes.Where(removeValue => removeValue != "N*_NCS_SINGLE_QUOTES_**_NCS_SINGLE_QUOTES_*").ToArray();
                            // sPositionCode is assigned only when at least one code remains; every
                            // later use is guarded by the same length test.
                            if (arrPositionCodes.Length != 0) { sPositionCode = string.Join(",", arrPositionCodes); }
                            // A null CALENDAR_ID makes the >= 0 comparison false, so that row is
                            // left out; duplicates are merged. For example, ids 4, null, 7 and 4
                            // give {4, 7}, which is joined as "4,7".
                            Nullable<int>[] arrCalendarIDs = oDsInput.Tables["ADD_ORDER_RESOURCES"].AsEnumerable().Where(row => row.Field<Nullable<int>>("CALENDAR_ID") >= 0).Select(row => row.Field<Nullable<int>>("CALENDAR_ID")).Distinct().ToArray();
                            sEmailAddressID = string.Join(",", arrCalendarIDs);
                            arrParam = new List<string>();
                            arrParamVal = new List<string>();
                            // Result tables follow the order in which queries are added: [0]
                            // Utility 8 on the logins, [1] Bizlogic 17 on the logins and order,
                            // [2] Utility 26 when there are position codes, then Utility 48 for
                            // the calendars.
                            arrParam.Add(sResourceContactID);
                            arrParamVal.Add(CSQLManager.GetSQL((int)CEnumerator.Modules.Utility, 8, arrParam));
                            arrParam = new List<string>();
                            arrParam.Add(sResourceContactID);
                            arrParam.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());
                            arrParamVal.Add(CSQLManager.GetSQL((int)CEnumerator.Modules.Bizlogic, 17, arrParam));
                            if (arrPositionCodes.Length != 0)
                            {
                                arrParam = new List<string>();
                                arrParam.Add(sPositionCode);
                                arrParamVal.Add(CSQLManager.GetSQL((int)CEnumerator.Modules.Utility, 26, arrParam));
                            }
							//Get the count of the calendar ids and validate it against the resource count
                            if (sEmailAddressID.Length > 0)
                            {
                                arrParam = new List<string>();
                                arrParam.Add(sEmailAddressID);
                                arrParamVal.Add(CSQLManager.GetSQL((int)CEnumerator.Modules.Utility, 48, arrParam));
                            }
							
                            oDsData = new DataSet();
                            // All queued statements run in one call and come back as separate
                            // tables in the same order.
                            oDsData = oDBManager.GetData(arrParamVal, false);

                            // A null result stops validation with DBManager message 26 and
                            // Unsuccess.
                            if (oDsData == null)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.DBManager, 26, null, 1));
                                return eReturnCode;
                            }

                            // The first table's COUNT must equal the number of input rows; any
                            // difference gives message 290.
                            if (!oDsData.Tables[0].Rows[0]["COUNT"].ToString().Equals(sOrderResouceCount))
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.Bizlogic, 290, null, 1));
                                bDataValidated = false;
                            }

                            if (arrPositionCodes.Length != 0)
                            {
                                // Table 2 holds the position-code count only when Utility 26 was
                                // queued, which is why this block shares the same guard.
                                Int32.TryParse(oDsData.Tables[2].Rows[0]["COUNT"].ToString(), out iUpdateEmpty);
                                // Counts distinct non-empty position codes in the input. A DBNull
                                // value becomes "" through ToString(), so it is dropped as well.
                                // For example, codes P1, "", P1 and P2 give 2.
                                Int32.TryParse(oDsInput.Tables["ADD_ORDER_RESOURCES"].AsEnumerable().Select(row => row["POSITION_CODE"]).ToArray().Where(removeValue => removeValue.ToString() != "").Distinct().Count().ToString(), out iUpdateNotEmpty);
                                if (iUpdateEmpty != iUpdateNotEmpty)
                                {
                                    this.moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.Bizlogic, 326, null, 1));
                                    bDataValidated = false;
                                }
                            }

                            // This is a string comparison, so any count such as "1" or "12" sorts
                            // after "0" and triggers message 340, while "0" does not.
                            if (oDsData.Tables[1].Rows[0]["COUNT"].ToString() != null && oDsData.Tables[1].Rows[0]["COUNT"].ToString().CompareTo("0") > 0)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.Bizlogic, 340, null, 1));
                                bDataValidated = false;
                            }
							//Get the count of the calendar ids and validate it against the resource count
                            if (sEmailAddressID.Length > 0)
                            {
                                // With position codes the calendar result is the fourth table
                                // (index 3); without them it is the third (index 2).
                                if (arrPositionCodes.Length != 0) { iEmptyCount = 3; } else { iEmptyCount = 2; }
                                // If the calendar table is missing or empty, this check is skipped
                                // rather than failed.
                                if (oDsData.Tables.Count > iEmptyCount && oDsData.Tables[iEmptyCount].Rows.Count > 0)
                                {
                                    Int32.TryParse(oDsData.Tables[iEmptyCount].Rows[0]["COUNT"].ToString(), out iCount);
                                    // The number of distinct calendar ids sent must equal the
                                    // COUNT the database returns; a mismatch gives Utility message
                                    // 257.
                                    if (arrCalendarIDs.Length != iCount)
                                    {
                                        this.moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.Utility, 257, null, 1));
                                        bDataValidated = false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A duplicate login reuses message 340, the same message as a positive
                            // count from the second query.
                            this.moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.Bizlogic, 340, null, 1));
                            bDataValidated = false;
                        }
                    }

                    if (oDsInput.Tables["UPDATE_ORDER_RESOURCES"] != null && oDsInput.Tables["UPDATE_ORDER_RESOURCES"].Rows.Count > 0)
                    {
                        // These are reset so that the calendar list and table index from the ADD
                        // branch cannot carry into this branch. sPositionCode needs no reset
                        // because it is reassigned whenever it is used.
                        iEmptyCount = -1;
                        sEmailAddressID = string.Empty;
                        sResourceContactID = string.Join(",", oDsInput.Tables["UPDATE_ORDER_RESOURCES"].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>("LOGIN_NAME") + "*_NCS_SINGLE_QUOTES_*"));
                        // Empty position codes are filtered out before wrapping. Nulls pass this
                        // filter, but they become the empty wrapper and are removed on the next
                        // line.
                        string[] arrPositionCodes = oDsInput.Tables["UPDATE_ORDER_RESOURCES"].AsEnumerable().Where(row => row.Field<string>("POSITION_CODE") != string.Empty).Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>("POSITION_CODE") + "*_NCS_SINGLE_QUOTES_*").ToArray();
                        arrPositionCodes = arrPositionCodes.Where(removeValue => removeValue != "N*_NCS_SINGLE_QUOTES_**_NCS_SINGLE_QUOTES_*").ToArray();
                        if (arrPositionCodes.Length != 0) { sPositionCode = string.Join(",", arrPositionCodes); }
                        // Calendar ids are read as strings here, not as nullable ints; empty and
                        // null values are dropped and duplicates are merged.
                        string[] arrCalendarIDs = oDsInput.Tables["UPDATE_ORDER_RESOURCES"].AsEnumerable().Where(row => row.Field<string>("CALENDAR_ID") != string.Empty && row.Field<string>("CALENDAR_ID") != null).Select(row => row.Field<string>("CALENDAR_ID")).Distinct().ToArray();
                        if (arrCalendarIDs.Length != 0) { sEmailAddressID = string.Join(",", arrCalendarIDs); }
                        arrParam = new List<string>();
                        arrParamVal = new List<string>();
                        // No Utility 8 query is queued for updates, so the tables shift down by
                        // one: [0] Bizlogic 17, [1] Utility 26 when there are codes, then the
                        // calendar count.
                        arrParam.Add(sResourceContactID);
                        arrParam.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());
                        arrParamVal.Add(CSQLManager.GetSQL((int)CEnumerator.Modules.Bizlogic, 17, arrParam));
                        if (arrPositionCodes.Length != 0)
                        {
                            arrParam = new List<string>();
                            arrParam.Add(sPositionCode);
                            arrParamVal.Add(CSQLManager.GetSQL((int)CEnumerator.Modules.Utility, 26, arrParam));
                        }
						//Get the count of the calendar ids and validate it against the resource count
                        if (sEmailAddressID.Length > 0)
                        {
                            arrParam = new List<string>();
                            arrParam.Add(sEmailAddressID);
                            arrParamVal.Add(CSQLManager.GetSQL((int)CEnumerator.Modules.Utility, 48, arrParam));
                        }
						
                        oDsData = new DataSet();
                        oDsData = oDBManager.GetData(arrParamVal, false);

                        // As in the ADD branch, a null result returns Unsuccess with DBManager
                        // message 26.
                        if (oDsData == null)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.DBManager, 26, null, 1));
                            return eReturnCode;
                        }

                        // Anonymous types compare by their property values, so Distinct merges
                        // rows that repeat a login. For example, logins a, a and b give "2".
                        sOrderResouceCount = oDsInput.Tables["UPDATE_ORDER_RESOURCES"].AsEnumerable().Select(row => new { Row = row["LOGIN_NAME"] }).Distinct().Count().ToString();
                        if (!oDsData.Tables[0].Rows[0]["COUNT"].ToString().Equals(sOrderResouceCount))
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.Bizlogic, 290, null, 1));
                            bDataValidated = false;
                        }

                        if (arrPositionCodes.Length != 0)
                        {
                            // The expected count is the number of distinct non-empty position
                            // codes, compared as text with the COUNT in table 1.
                            sOrderResouceCount = oDsInput.Tables["UPDATE_ORDER_RESOURCES"].AsEnumerable().Where(row => row.Field<string>("POSITION_CODE") != string.Empty).Select(row => new { Row = row["POSITION_CODE"] }).Distinct().Count().ToString();
                            if (!oDsData.Tables[1].Rows[0]["COUNT"].ToString().Equals(sOrderResouceCount))
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.Bizlogic, 326, null, 1));
                                bDataValidated = false;
                            }
                        }
						//Get the count of the calendar ids and validate it against the resource count
                        if (sEmailAddressID.Length > 0)
                        {
                            // Calendar result index: 2 when the position query was queued,
                            // otherwise 1.
                            if (arrPositionCodes.Length != 0) { iEmptyCount = 2; } else { iEmptyCount = 1; }
                            if (oDsData.Tables.Count > iEmptyCount && oDsData.Tables[iEmptyCount].Rows.Count > 0)
                            {
                                Int32.TryParse(oDsData.Tables[iEmptyCount].Rows[0]["COUNT"].ToString(), out iCount);
                                if (arrCalendarIDs.Length != iCount)
                                {
                                    this.moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.Utility, 257, null, 1));
                                    bDataValidated = false;
                                }
                            }
                        }
                    }
                    
                    if (oDsInput.Tables["REMOVE_ORDER_RESOURCES"] != null && oDsInput.Tables["REMOVE_ORDER_RESOURCES"].Rows.Count > 0)
                    {
                         // Builds the same wrapped, comma-joined login list for the resources
                         // being removed.
                         sResourceContactID = string.Join(",", oDsInput.Tables["REMOVE_ORDER_RESOURCES"].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>("LOGIN_NAME") + "*_NCS_SINGLE_QUOTES_*"));
                        arrParam = new List<string>();
                        arrParam.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());
                        arrSQLs = new List<string>();
                        // Field list for the header query in this branch; the text starts with a
                        // space.
                        sEmailAddress = " PROJECT_ENQUIRY,PROJECT_MANAGER";
                        // Batch order: [0] PROJECT_ENQUIRY and PROJECT_MANAGER from the header,
                        // [1] Bizlogic 65, [2] Bizlogic 17, [3] Bizlogic 268. Bizlogic 268 takes
                        // the order id before the login list.
                        arrSQLs.Add(CSQLManager.FilterFields(CSQLManager.GetSQL((int)CEnumerator.Modules.Bizlogic, 1, arrParam), sEmailAddress));
                        arrParam = new List<string>();
                        arrParam.Add(sResourceContactID);
                        arrParam.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());
                        arrSQLs.Add(CSQLManager.GetSQL((int)CEnumerator.Modules.Bizlogic, 65, arrParam));
                        arrParam = new List<string>();
                        arrParam.Add(sResourceContactID);
                        arrParam.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());
                        arrSQLs.Add(CSQLManager.GetSQL((int)CEnumerator.Modules.Bizlogic, 17, arrParam));
                        arrParam = new List<string>();
                        arrParam.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());
                        arrParam.Add(sResourceContactID);
                        arrSQLs.Add(CSQLManager.GetSQL((int)CEnumerator.Modules.Bizlogic, 268, arrParam));

                        oDsData = new DataSet();
                        oDsData = oDBManager.GetData(arrSQLs, false);

                        // Every later check indexes tables 0 to 3 directly, so fewer than four
                        // tables stops validation here.
                        if (oDsData == null || oDsData.Tables.Count < 4)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.DBManager, 26, null, 1));
                            return eReturnCode;
                        }

                        //Check 2 The Order should not be a guest order [Remove the Project Manager[either internal user or contact] in order header]
                        if (oDsData.Tables[0].Rows[0]["PROJECT_ENQUIRY"].ToString().Equals(0.ToString()) && oDsInput.Tables["REMOVE_ORDER_RESOURCES"].AsEnumerable().Any(row => oDsData.Tables[0].Rows[0]["PROJECT_MANAGER"].ToString() == row.Field<string>("LOGIN_NAME")))
                        {

                            // arrParam still holds the last query's parameters (the order id and
                            // the login list), and they are passed into message 42.
                            this.moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.Bizlogic, 42, arrParam, 1));
                            bDataValidated = false;

                        }

                        //Check 3 Order should not be guest and should have atleast 1 resource
                        if (oDsInput.Tables["ADD_ORDER_RESOURCES"].Rows.Count <= 0 && oDsData.Tables[1].Rows[0]["COUNT"].ToString().Equals("0"))
                        {
                            // The message follows the enquiry flag: "0" gives message 42 and "1"
                            // gives message 43. Any other value fails the check without adding a
                            // message.
                            if (oDsData.Tables[0].Rows[0]["PROJECT_ENQUIRY"].ToString().Equals(0.ToString()))
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.Bizlogic, 42, null, 1));
                            }
                            else if (oDsData.Tables[0].Rows[0]["PROJECT_ENQUIRY"].ToString().Equals(1.ToString()))
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.Bizlogic, 43, null, 1));
                            }
                            bDataValidated = false;

                        }
                        // The number of distinct removed logins must equal table 2's COUNT;
                        // otherwise message 295 is added.
                        sOrderResouceCount = oDsInput.Tables["REMOVE_ORDER_RESOURCES"].AsEnumerable().Select(row => new { Row = row["LOGIN_NAME"] }).Distinct().Count().ToString();
                        if (!oDsData.Tables[2].Rows[0]["COUNT"].ToString().Equals(sOrderResouceCount))
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.Bizlogic, 295, null, 1));
                            bDataValidated = false;
                        }

                        //Invoice is generated for the order then the order should not be deleted. 
                        if (oDsData != null && oDsData.Tables.Count > 3 && oDsData.Tables[3].Rows.Count > 0)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.Bizlogic, 387, null, 1));
                            bDataValidated = false;
                        }
                    }

                    // Runs when any of the three external tables has rows; all of them are
                    // gathered into one address-book request.
                    if ((oDsInput.Tables["REMOVE_ORDER_RESOURCES_EXTERNAL"] != null && oDsInput.Tables["REMOVE_ORDER_RESOURCES_EXTERNAL"].Rows.Count > 0) || (oDsInput.Tables["ADD_ORDER_RESOURCES_EXTERNAL"] != null && oDsInput.Tables["ADD_ORDER_RESOURCES_EXTERNAL"].Rows.Count > 0) || (oDsInput.Tables["UPDATE_ORDER_RESOURCES_EXTERNAL"] != null && oDsInput.Tables["UPDATE_ORDER_RESOURCES_EXTERNAL"].Rows.Count > 0))
                    {
                        oDsEmailAddressInput = new DataSet();
                        oCUtility = new CUtility(ref this.moBaton);
						// The dataset comes from CUtility, so its table and column names have to
						// match the names filled in below.
						oDsEmailAddressInput = oCUtility.GetSchemaManageAddressBook();

                        dr = oDsEmailAddressInput.Tables["INPUT_MAIN"].NewRow();
                        dr["PROCESS_ID"]=oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString();
                        // The address-book request is tied to the order: the object type is
                        // ProjectAddress and the object id is the order's ORDER_ID.
                        dr["OBJECT_TYPE"]= ((int)CEnumerator.ActorType.ProjectAddress).ToString();
                        dr["OBJECT_ID"]=oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString();
                        oDsEmailAddressInput.Tables["INPUT_MAIN"].Rows.Add(dr);

                        if (oDsInput.Tables["REMOVE_ORDER_RESOURCES_EXTERNAL"] != null && oDsInput.Tables["REMOVE_ORDER_RESOURCES_EXTERNAL"].Rows.Count > 0)
                        {
                            for (int iRow = 0; iRow < oDsInput.Tables["REMOVE_ORDER_RESOURCES_EXTERNAL"].Rows.Count; iRow++)
                            {
                                dr = oDsEmailAddressInput.Tables["INPUT_REMOVE_EMAIL_ADDRESS"].NewRow();
                                dr["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString();
                                // A removal needs only the address id; the value is copied as is,
                                // without converting it to a string.
                                dr["EMAIL_ADDRESS_ID"] = oDsInput.Tables["REMOVE_ORDER_RESOURCES_EXTERNAL"].Rows[iRow]["EMAIL_ADDRESS_ID"];
                                oDsEmailAddressInput.Tables["INPUT_REMOVE_EMAIL_ADDRESS"].Rows.Add(dr);
                            }

                        }
                        if (oDsInput.Tables["ADD_ORDER_RESOURCES_EXTERNAL"] != null && oDsInput.Tables["ADD_ORDER_RESOURCES_EXTERNAL"].Rows.Count > 0)
                        {
                            for (int iRow = 0; iRow < oDsInput.Tables["ADD_ORDER_RESOURCES_EXTERNAL"].Rows.Count; iRow++)
                            {
                                dr = oDsEmailAddressInput.Tables["INPUT_ADD_EMAIL_ADDRESS"].NewRow();
                                dr["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString();
                                // Each optional field is copied only when it is not DBNull;
                                // otherwise the new row keeps that column's default.
                                if (oDsInput.Tables["ADD_ORDER_RESOURCES_EXTERNAL"].Rows[iRow]["EMAIL_NAME"] != System.DBNull.Value)
                                {
                                    dr["EMAIL_NAME"] = oDsInput.Tables["ADD_ORDER_RESOURCES_EXTERNAL"].Rows[iRow]["EMAIL_NAME"].ToString();
                                }
                                if (oDsInput.Tables["ADD_ORDER_RESOURCES_EXTERNAL"].Rows[iRow]["EMAIL_ADDRESS"] != System.DBNull.Value)
                                {
                                    dr["EMAIL_ADDRESS"] = oDsInput.Tables["ADD_ORDER_RESOURCES_EXTERNAL"].Rows[iRow]["EMAIL_ADDRESS"].ToString();
                                }
                                if (oDsInput.Tables["ADD_ORDER_RESOURCES_EXTERNAL"].Rows[iRow]["DESIGNATION"] != System.DBNull.Value)
                                {
                                    dr["DESIGNATION"] = oDsInput.Tables["ADD_ORDER_RESOURCES_EXTERNAL"].Rows[iRow]["DESIGNATION"].ToString();
                                }
                                if (oDsInput.Tables["ADD_ORDER_RESOURCES_EXTERNAL"].Rows[iRow]["COMPANY"] != System.DBNull.Value)
                                {
                                    dr["COMPANY"] = oDsInput.Tables["ADD_ORDER_RESOURCES_EXTERNAL"].Rows[iRow]["COMPANY"].ToString();
                                }
                                oDsEmailAddressInput.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows.Add(dr);
                            }
                        }
                        if (oDsInput.Tables["UPDATE_ORDER_RESOURCES_EXTERNAL"] != null && oDsInput.Tables["UPDATE_ORDER_RESOURCES_EXTERNAL"].Rows.Count > 0)
                        {
                            for (int iRow = 0; iRow < oDsInput.Tables["UPDATE_ORDER_RESOURCES_EXTERNAL"].Rows.Count; iRow++)
                            {
                                dr = oDsEmailAddressInput.Tables["INPUT_UPDATE_EMAIL_ADDRESS"].NewRow();
                                dr["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString();
                                // An update carries the address id plus whichever optional fields
                                // are present, using the same DBNull rule as for adds.
                                dr["EMAIL_ADDRESS_ID"] = oDsInput.Tables["UPDATE_ORDER_RESOURCES_EXTERNAL"].Rows[iRow]["EMAIL_ADDRESS_ID"];
                                if (oDsInput.Tables["UPDATE_ORDER_RESOURCES_EXTERNAL"].Rows[iRow]["EMAIL_NAME"] != System.DBNull.Value)
                                {
                                    dr["EMAIL_NAME"] = oDsInput.Tables["UPDATE_ORDER_RESOURCES_EXTERNAL"].Rows[iRow]["EMAIL_NAME"].ToString();
                                }
                                if (oDsInput.Tables["UPDATE_ORDER_RESOURCES_EXTERNAL"].Rows[iRow]["EMAIL_ADDRESS"] != System.DBNull.Value)
                                {
                                    dr["EMAIL_ADDRESS"] = oDsInput.Tables["UPDATE_ORDER_RESOURCES_EXTERNAL"].Rows[iRow]["EMAIL_ADDRESS"].ToString();
                                }
                                if (oDsInput.Tables["UPDATE_ORDER_RESOURCES_EXTERNAL"].Rows[iRow]["DESIGNATION"] != System.DBNull.Value)
                                {
                                    dr["DESIGNATION"] = oDsInput.Tables["UPDATE_ORDER_RESOURCES_EXTERNAL"].Rows[iRow]["DESIGNATION"].ToString();
                                }
                                if (oDsInput.Tables["UPDATE_ORDER_RESOURCES_EXTERNAL"].Rows[iRow]["COMPANY"] != System.DBNull.Value)
                                {
                                    dr["COMPANY"] = oDsInput.Tables["UPDATE_ORDER_RESOURCES_EXTERNAL"].Rows[iRow]["COMPANY"].ToString();
                                }
                                oDsEmailAddressInput.Tables["INPUT_UPDATE_EMAIL_ADDRESS"].Rows.Add(dr);
                            }
                        }

						
                        // Only the address book's own result is used here; any messages it
                        // produces are its own.
                        if (oCUtility.ValidateManageAddressBook(oDsEmailAddressInput)==CEnumerator.ReturnCode.Unsuccess)
						 {
						    bDataValidated = false;
						 }
                    }

                    // Success is set only here, after every branch has run without clearing the
                    // flag.
                    if (bDataValidated)
                    {
                        eReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
            }
            catch (Exception oEx)
            {
                // arrSQLs is reused to carry the exception text as the parameter of message 1;
                // eReturnCode stays Unsuccess.
                arrSQLs = new List<string>();
                arrSQLs.Add(oEx.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.Bizlogic, 1, arrSQLs, 1));
            }
            finally
            {
                // Closes the diagnostics opened on entry. Because it sits in finally, it also runs
                // after the early returns and the catch.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Out);
                oDiag = null;
                oDBManager = null;
                oDsData = null;                
                arrSQLs = null;
                sOrderResouceCount = null;
                sPositionCode = null;
                arrParamVal = null;
                arrParam = null;
            }
            return eReturnCode;
        }
    }
}
