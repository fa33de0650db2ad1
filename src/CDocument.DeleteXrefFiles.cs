/*
 * Four CDocument operations that fill named SQL templates through CSQLManager and run them with a
 * CDBManager. One removes a cross-reference link between a parent file and a child file. The other
 * three load workspace rows and counters for a login into the caller's ref DataSet. Each method
 * runs a CDiagnostics performance clock around its body and reports failures by adding a message
 * to moBaton.Messages and returning General_Err, including exceptions caught in its catch block.
 * The only state shared between these calls is moBaton, which every helper created here receives
 * by reference.
 */
#region "   "
#region " Class CDocument "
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
    public partial class CDocument
    {
        // Code for ECO Delete XRef file start
        /// <summary>
        /// This method is used to delete the xref
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode DeleteXrefFiles(DataSet oDsInput)
        {
            // The child and the parent are resolved separately. A positive file ID is looked up by
            // ID, and a miss there is an error. Otherwise the name and ORDER_ID are looked up, and
            // a miss only sets name_not_found. The outcome picks which one statement is executed.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;

            List<string> saErrParam = null;
            List<string> sql_list = null;
            List<string> saFieldList = null;
            // Starts as General_Err so that every early return reports failure; only the success
            // path near the end changes it.
            CEnumerator.ReturnCode functionReturnValue = CEnumerator.ReturnCode.General_Err;

            DataSet oDs = null;
            DataSet parent_ds = null;
            string file_name = string.Empty;
            string parent_file_name = string.Empty;

            saFieldList = null;
            int parent_doc_id = -1;
            int parent_rev_no = -1;
            int doc_id = -1;
            int rev_no = -1;
            int order_id = -1;
            int version_no = -1;
            // Shared by both name lookups, so a miss on either the child or the parent switches to
            // the name-based statement.
            bool name_not_found = false;
            bool name_found = false;
            int doc_file_id = -1;
            try
            {
                #region "WRENCH DIAGNOSIS EVENT : START"

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PerfSpotClockStart);

                #endregion "WRENCH DIAGNOSIS EVENT : END"

                // INPUT_MAIN must exist with at least one row; only row 0 is read below, and any
                // further rows are ignored.
                if ((oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MOD_WRENCH, CEnumerator.Messages.MSG_001_No_Data_In_The_Object_To_Perform_Operation, null), "", -1, -1, "", (int)CEnumerator.MessageCategory.Err, null, CEnumerator.MessageType.MSG_Err_Alert, null, CEnumerator.ReturnCode.General_Err, null);

                    return functionReturnValue;
                }
                oDBMgr = new CDBManager(ref moBaton);
                // Validation runs before any column is read. On failure the method returns
                // General_Err without adding a message of its own.
                if (ValidateDeleteXrefFiles(oDsInput) != CEnumerator.ReturnCode.Successful_Result)
                {
                    return functionReturnValue;
                }

                // int.TryParse sets its target to 0 when the text is not a number, not to the -1
                // initial value. For example, FILE_ID "" gives doc_file_id 0, so the name lookup
                // below is taken. PARENT_FILE_ID and ORDER_ID behave the same way.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out doc_file_id);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_FILE_ID"].ToString(), out parent_doc_id);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out order_id);
                parent_file_name = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_FILE_NAME"].ToString();
                file_name = oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_NAME"].ToString();
                if (doc_file_id > 0)
                {
                    saFieldList = new List<string>();
                    saFieldList.Add(doc_file_id.ToString());
                    // Fetches the file's IDOC_ID, ORIGINAL_F_NAME and INT_REV_NO. The stored name
                    // then replaces the FILE_NAME given in the input, so the log text and any
                    // name-based statement use the stored name.
                    oDs = oDBMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MOD_WRENCH, (int)CEnumerator.SQL.doc_by_file_id, saFieldList), "IDOC_ID,ORIGINAL_F_NAME,INT_REV_NO"), false);
                    if ((oDs == null || oDs.Tables.Count < 1 || oDs.Tables[0].Rows.Count < 1))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MOD_WRENCH, CEnumerator.Messages.MSG_156_VALID_XREF, null), "", -1, -1, "", (int)CEnumerator.MessageCategory.Err, null, CEnumerator.MessageType.MSG_Err_Alert, null, CEnumerator.ReturnCode.General_Err, null);

                        return functionReturnValue;
                    }
                    file_name = oDs.Tables[0].Rows[0]["ORIGINAL_F_NAME"].ToString();
                }
                else
                {
                    saFieldList = new List<string>();
                    saFieldList.Add(file_name);
                    saFieldList.Add(order_id.ToString());
                    // Looks up the child by external file name within the order. A miss is not an
                    // error here; it only routes the method to the name-based statement.
                    oDs = oDBMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MOD_WRENCH, (int)CEnumerator.SQL.xref_doc_by_ext_file_name_order_id, saFieldList), "FILE_ID,IDOC_ID,INT_REV_NO"), false);

                    if ((oDs == null || oDs.Tables.Count < 1 || oDs.Tables[0].Rows.Count < 1))
                    {
                        name_not_found = true;
                    }
                }

                // Resolves the parent the same way as the child. VERSION_NO is also selected
                // because the history entry written after a successful ID-based statement needs
                // it.
                if (parent_doc_id > 0)
                {
                    {
                        saFieldList = new List<string>();
                        saFieldList.Add(parent_doc_id.ToString());
                        parent_ds = oDBMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MOD_WRENCH, (int)CEnumerator.SQL.doc_by_file_id, saFieldList), "IDOC_ID,ORIGINAL_F_NAME,INT_REV_NO,VERSION_NO"), false);
                        if ((parent_ds == null || parent_ds.Tables.Count < 1 || parent_ds.Tables[0].Rows.Count < 1))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MOD_WRENCH, CEnumerator.Messages.MSG_156_VALID_XREF, null), "", -1, -1, "", (int)CEnumerator.MessageCategory.Err, null, CEnumerator.MessageType.MSG_Err_Alert, null, CEnumerator.ReturnCode.General_Err, null);

                            return functionReturnValue;
                        }
                        parent_file_name = parent_ds.Tables[0].Rows[0]["ORIGINAL_F_NAME"].ToString();
                    }
                }
                else
                {
                    saFieldList = new List<string>();
                    saFieldList.Add(parent_file_name);
                    saFieldList.Add(order_id.ToString());
                    parent_ds = oDBMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MOD_WRENCH, (int)CEnumerator.SQL.xref_doc_by_ext_file_name_order_id, saFieldList), "FILE_ID,IDOC_ID,INT_REV_NO,VERSION_NO"), false);

                    if ((parent_ds == null || parent_ds.Tables.Count < 1 || parent_ds.Tables[0].Rows.Count < 1))
                    {
                        name_not_found = true;
                    }
                }

                sql_list = new List<string>();
                // Taken when either name lookup found no row. The statement is then built from
                // both file names and the order, without any document IDs.
                if (name_not_found)
                {
                    saFieldList = new List<string>();
                    saFieldList.Add(parent_file_name);
                    saFieldList.Add(file_name);
                    if (order_id > 0)
                    {
                        saFieldList.Add(order_id.ToString());
                    }
                    else
                    {
                        // When order_id is not positive, "-2" is passed in the order position
                        // instead.
                        saFieldList.Add("-2");
                    }

                    sql_list.Add(CSQLManager.GetSQL(CEnumerator.Modules.MOD_WRENCH, (int)CEnumerator.SQL.xref_doc_by_ext_file_name, saFieldList));
                }
                else
                {
                    // Reached only when both oDs and parent_ds hold a row, because every ID lookup
                    // miss has already returned. parent_doc_id is overwritten here with the
                    // parent's IDOC_ID, so from this point it is a document ID rather than the
                    // PARENT_FILE_ID from the input.
                    int.TryParse(oDs.Tables[0].Rows[0]["IDOC_ID"].ToString(), out doc_id);
                    int.TryParse(parent_ds.Tables[0].Rows[0]["IDOC_ID"].ToString(), out parent_doc_id);
                    int.TryParse(oDs.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out rev_no);
                    int.TryParse(parent_ds.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out parent_rev_no);
                    int.TryParse(parent_ds.Tables[0].Rows[0]["VERSION_NO"].ToString(), out version_no);

                    // Parameters are positional: parent document, parent revision, child document,
                    // child revision. For example, parent IDOC_ID 10 rev 2 and child IDOC_ID 33
                    // rev 1 give ["10","2","33","1"].
                    saFieldList = new List<string>();
                    saFieldList.Add(parent_doc_id.ToString());
                    saFieldList.Add(parent_rev_no.ToString());
                    saFieldList.Add(doc_id.ToString());
                    saFieldList.Add(rev_no.ToString());
                    sql_list.Add(CSQLManager.GetSQL(CEnumerator.Modules.MOD_WRENCH, (int)CEnumerator.SQL.xref_doc_by_doc_id_rev_id, saFieldList));

                    name_found = true;
                }
                // Exactly one statement has been added by either branch above, so this block is
                // always entered.
                if (sql_list.Count > 0)
                {
                    // A failed execution adds MSG_026 and returns before anything is logged.
                    if (oDBMgr.ExecuteSQL(sql_list) != CEnumerator.ReturnCode.Successful_Result)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MOD_BIZ_LOGIC, CEnumerator.Messages.MSG_026_Unable_To_Update_Information, null), "", -1, -1, "", (int)CEnumerator.MessageCategory.Err, null, CEnumerator.MessageType.MSG_Err_Alert, null, CEnumerator.ReturnCode.General_Err, null);

                        return functionReturnValue;
                    }
                    // Only the ID-based path writes a history entry; the name-based statement runs
                    // without one. The entry is logged against the parent's IDOC_ID, INT_REV_NO
                    // and VERSION_NO, with text such as "Xref 'a.dwg' has been removed."
                    if (name_found)
                    {
                        LogOperation(CEnumerator.Document.Operations.XREF, parent_doc_id, -1, parent_rev_no, version_no, "Xref " + "'" + file_name + "'" + " has been removed.");
                    }
                }
                functionReturnValue = CEnumerator.ReturnCode.Successful_Result;
                return functionReturnValue;
            }
            catch (Exception exc)
            {
                // The exception text becomes the parameter of MSG_000, so the caller sees the
                // message while the method still returns General_Err instead of throwing.
                saErrParam = new List<string>();
                saErrParam.Add(exc.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MOD_WRENCH, CEnumerator.Messages.MSG_000_Error_Encountered_With_Msg, saErrParam), "", -1, -1, "", (int)CEnumerator.MessageCategory.Err, null, CEnumerator.MessageType.MSG_Err_Alert, null, CEnumerator.ReturnCode.General_Err, null);

                return CEnumerator.ReturnCode.General_Err;
            }
            finally
            {
                // Finally runs on every return, including the early validation returns, so the
                // clock started at the top is always stopped before the references are cleared.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PerfSpotClockStop);
                #region "MEMORY DISPOSE"

                oDiagnostics = null;
                oDBMgr = null;
                sql_list = null;
                saErrParam = null;
                oDs = null;
                parent_ds = null;
                saFieldList = null;
                #endregion "MEMORY DISPOSE"
            }
        }
        // Code for ECO Delete XRef file end

        /// <summary>
        /// This overloaded method is used to fetch document workspace data for particular login
        /// This function is used in Create_User_Session PageLoad mothod only
        /// </summary>
        /// <param name="sLoginName">Login ID</param>
        /// <param name="iRowCount">Specifies how many rows need to be fetched</param>
        /// <param name="sFieldList">Specifies specific columns need to be returned from function</param>
        /// <param name="sFilterCondition">Specifies Filters which needs to be append with sql query</param>
        /// <param name="oDsWorkspace">Dataset where the details will be set</param>
        public CEnumerator.ReturnCode GetDocumentWorkspace(string sLoginName, int iRowCount, string sFieldList, string sFilterCondition, ref DataSet oDsWorkspace, bool bAllowDirtyReads = false)
        {
            // Sends four queries in a single GetData call: the workspace rows, then the unread,
            // sent-message and my-actions counters. The same sFilterCondition is appended to each
            // of them.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            CEnumerator.ReturnCode functionReturnValue = CEnumerator.ReturnCode.General_Err;

            List<string> saFieldList = null;
            List<string> sql_list = null;
            List<string> saErrParam = null;

            DataSet oDs = null;
            string top_int = string.Empty;
            string user_char_list = string.Empty;
            string order_by = string.Empty;

            saFieldList = null;
            string filter_condition_in = string.Empty;
            string filter_condition_out = string.Empty;
            int user_organization_id = -1;

            try
            {
                #region "WRENCH DIAGNOSIS EVENT : START"

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PerfSpotClockStart);

                #endregion "WRENCH DIAGNOSIS EVENT : END"

                // Enable dirty reads only for new workspace fetching
                bAllowDirtyReads = true;
                // sLoginName is dereferenced without a null check. An empty value is rejected with
                // MSG_002. A null value throws, and the catch block reports that throw as MSG_000.
                if (sLoginName.Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MOD_WRENCH, CEnumerator.Messages.MSG_002_Invalid_Data_In_The_Input_Dataset, null), "", -1, -1, "", (int)CEnumerator.MessageCategory.Err, null, CEnumerator.MessageType.MSG_Err_Alert, null, CEnumerator.ReturnCode.General_Err, null);

                    return functionReturnValue;
                }
                sql_list = new List<string>();
                // saFieldList is still null at this point, so the active_char_list template is
                // requested without parameters. An empty result is treated as an error because
                // CHAR_LIST in row 0 is required below.
                sql_list.Add(CSQLManager.GetSQL(CEnumerator.Modules.MOD_CUSTOM_PROPERTIES, (int)CEnumerator.SQL.active_char_list, saFieldList));
                oDs = new DataSet();
                oDBMgr = new CDBManager(ref moBaton);
                oDs = (DataSet)(oDBMgr.GetData(sql_list, false));
                if ((oDs == null || oDs.Tables.Count <= 0 || oDs.Tables[0].Rows.Count <= 0))
                {
                    saFieldList = new List<string>();
                    saFieldList.Add(" custom properties list ");
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MOD_CUSTOM_PROPERTIES, CEnumerator.Messages.MSG_169_NO_ACTIVE_CHAR_LIST, saFieldList), "", -1, -1, "", (int)CEnumerator.MessageCategory.Err, null, CEnumerator.MessageType.MSG_Err_Alert, null, CEnumerator.ReturnCode.General_Err, null);

                    return functionReturnValue;
                }
                // A non-empty list gets a leading comma so it can follow another column directly.
                // For example, "C1,C2" becomes ",C1,C2". An empty list stays empty and adds no
                // columns.
                user_char_list = oDs.Tables[0].Rows[0]["CHAR_LIST"].ToString();
                if (user_char_list.Length > 0)
                {
                    user_char_list = "," + user_char_list;
                }
                order_by = "";
                // For example, iRowCount 50 gives "TOP 50" with the newest SENT_DATE first. Zero
                // or a negative value leaves both strings empty, so there is no row limit or
                // ordering.
                if (iRowCount > 0)
                {
                    top_int = "TOP " + iRowCount;
                    order_by = "ORDER BY WR.SENT_DATE DESC";
                }
                // sFieldList must not be null, because ToString is called on it. An empty value is
                // replaced by the full default column list, with the custom-property columns
                // inserted after PROJECT_ENQUIRY.
                if ((sFieldList.ToString().Length == 0))
                {
                    sFieldList = "DOC_BRAND1, DOC_STATUS_STR, IS_TRANS, STAGE_NAME, DISPLAY_STAGE_NAME, APPROVAL_OF_PARALLEL_STAGES,\r\n                        ACCEPTED, REJECTED, OPERATION_TYPE, MOREINFO, TIME_ALLOT, IS_COND, WF_ID, SENT_TO_WS, HAS_FILES_ATTACHED,\r\n                        REFERRED_DOC_COUNT, XREF_COUNT, CORRESPONDANCE_TYPE, REPLY_REQUIRED, EXPECTED_REPLY_DATE, RCV_BACK_DATE,\r\n                        REPLAY_EXPECTED_FROM, TO_BE_REPLIED_BY, LETTER_DATE, CORR_ISSUE_DATE, RECEIPT_DATE, DESCRIPTION, STATUS_DESC,\r\n                        INTR_STAT_DESC, REPLAY_RECEIPT_DATE, CLIENT_CODE, PUBLISH_TYPE_NEW, ITEM_AVAILABLE_WITH, ROUTE_SUB_TYPE,\r\n                        ROUTING_ID, ROUTING_SUB_ID, RUN_ID, GUIDED_UNGUIDED, IS_READ, READ_UNREAD, SENT_BY, MERGE_MESSAGE, USER_NAME,\r\n                        SENT_DATE, SENT_DATE_STR, FROM_STAGE_ID, IS_EXTERNAL, SENT_TO_STAGE_ID, SENT_TO, ROUTING_COMMENTS,\r\n                        USR_ACCESS, REQUEST, PROGRESS_MODE, APPROVAL_OF_STAGE, STAGE_TYPE, STAGE_ID, PROGRESS_AND_CLOSURE,\r\n                        OBJECT_ID, OBJECT_TYPE, WF_TEAM_ID, OBJECT_GUID_UNGUIDED, DUE_DATE, SEQUENCE, MIN_VALUE, IS_HELD,\r\n                        PLAN_DATE_WFRH, IDOC_ID, INT_REV_NO, DOC_REV_SERIES_ID, REV_NO_INDEX, REV_NO_VALUE, DOC_NO, VERSION_NO,\r\n                        REV_REQ, DOC_DESCRIPTION, ORIGINAL_F_NAME, FILE_ID, SHEET_NO, NO_OF_SHEETS, COUT_BY, COUT_STATUS, FILE_ICONS,\r\n                        COUT_ON, COUT_MCID, COUT_PATH, COUT_COMMENT, CIN_COMMENT, DOC_STATUS, FILE_TYPE, DOC_TYPE, ORDER_ID, SRV_ID,\r\n                        CREATED_BY, CREATED_ON, APPROVED_BY, APPROVED_ON, RELEASED_BY, RELEASED_ON, LAST_EDITED_BY, LAST_EDITED_ON,\r\n                        GENO_KEY, CODE, DOC_ORG_DESC, SHT_SIZE, SHT_DESC, ASSOCIATION_STATUS, ORDER_NO, ORDER_NAME, LCS_USER_REV_NO,\r\n                        GENEALOGY_STRING, CLIENT_DOC_NO, VENDOR_DOC_NO, INT_APPR_STATUS_CODE, EXT_AGENCY_TRN_NO,\r\n                        EXT_AGENCY_TRN_RCPT_DATE, EXPECTED_RCPT_DATE, APP_STAT_CODE, IS_PUBLISHED, PERCENTAGE_COMPLETED_DOC,\r\n                        LCS_CODE, SHEET_SIZE, RECIVE_BACK_ON, RECIVE_BACK_ON_STR, FILE_COMPOSITION, ORDER_DESCRIPTION,EXPECTED_RECEIVE_BACK_DATE,\r\n                        ORDER_SHORT_DESCRIPTION, PROJECT_ENQUIRY " + user_char_list + ",C_TRANS_REF_NO, C_TRANS_TYPE_CODE, C_RELEASED_ON, T_ACKNOWLEDGE_ON,P_TRANS_REF_NO,P_TRANS_TYPE_CODE, P_RELEASED_ON,IS_FORWARDED";
                }
                // A filter that begins with AND in any case is given a WHERE clause to attach to.
                // For example, "and DOC_TYPE=1" becomes "WHERE 1=1 and DOC_TYPE=1". Any other
                // filter is appended exactly as given.
                if (sFilterCondition.ToString().Trim().Length >= 3 && sFilterCondition.ToString().Trim().Substring(0, 3).ToUpper() == "AND")
                {
                    sFilterCondition = "WHERE 1=1 " + sFilterCondition;
                }

                // New logic to optimize wokspace queries
                CUtility oDocUt = new CUtility(ref moBaton);
                // Fills user_organization_id and two filter fragments for moBaton.msLoginName, the
                // baton's login, not for the sLoginName parameter. Only filter_condition_in is
                // used below.
                oDocUt.GetUserOrigin(moBaton.msLoginName, ref user_organization_id, ref filter_condition_out, ref filter_condition_in);

                // Template parameters are positional: TOP clause, login, custom-property columns,
                // ORDER BY, then the organisation filter.
                saFieldList = new List<string>();
                saFieldList.Add(top_int); // Top
                saFieldList.Add(sLoginName); // User login
                saFieldList.Add(user_char_list); // Custom properties list
                saFieldList.Add(order_by); //order by
                // When the user's organization id is 3, an empty string is passed instead of the
                // organisation filter fragment.
                if ((user_organization_id == 3))
                {
                    saFieldList.Add("");
                }
                else
                {
                    saFieldList.Add(filter_condition_in);
                }

                sql_list = new List<string>();

                // FilterFields narrows the template's selected columns to sFieldList.
                // sFilterCondition is then appended after the whole filled template text.
                sql_list.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MOD_WRENCH, (int)CEnumerator.SQL.get_workspace, saFieldList), sFieldList) + " " + sFilterCondition);

                // Each counter query gets the login and an empty second parameter, selects only
                // COUNT(1) TOTAL_COUNT, and receives the same sFilterCondition as the row query.
                saFieldList = new List<string>();
                saFieldList.Add(sLoginName);
                saFieldList.Add(string.Empty);
                sql_list.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MOD_WRENCH, (int)CEnumerator.SQL.unread_count, saFieldList), "COUNT(1) TOTAL_COUNT") + " " + sFilterCondition);

                saFieldList = new List<string>();
                saFieldList.Add(sLoginName);
                saFieldList.Add(string.Empty);
                sql_list.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MOD_WRENCH, (int)CEnumerator.SQL.sent_messages_count, saFieldList), "COUNT(1) TOTAL_COUNT") + " " + sFilterCondition);

                saFieldList = new List<string>();
                saFieldList.Add(sLoginName);
                saFieldList.Add(string.Empty);
                sql_list.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MOD_WRENCH, (int)CEnumerator.SQL.my_actions_count, saFieldList), "COUNT(1) TOTAL_COUNT") + " " + sFilterCondition);

                oDsWorkspace = new DataSet();

                if (bAllowDirtyReads == true)
                {
                    oDsWorkspace = oDBMgr.GetData(sql_list, true);
                }
                else
                {
                    oDsWorkspace = oDBMgr.GetData(sql_list, false);
                }

                // Success requires only a non-null DataSet with at least one table. Rows are not
                // checked, so an empty workspace still returns Successful_Result.
                if ((oDsWorkspace != null && oDsWorkspace.Tables.Count > 0))
                {
                    functionReturnValue = CEnumerator.ReturnCode.Successful_Result;
                }
                return functionReturnValue;
            }
            catch (Exception exc)
            {
                saErrParam = new List<string>();
                saErrParam.Add(exc.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MOD_WRENCH, CEnumerator.Messages.MSG_000_Error_Encountered_With_Msg, saErrParam), "", -1, -1, "", (int)CEnumerator.MessageCategory.Err, null, CEnumerator.MessageType.MSG_Err_Alert, null, CEnumerator.ReturnCode.General_Err, null);

                return CEnumerator.ReturnCode.General_Err;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PerfSpotClockStop);
                #region "MEMORY DISPOSE [ "">_ <""]"

                oDiagnostics = null;
                oDBMgr = null;
                oDs = null;
                sql_list = null;
                saErrParam = null;
                saFieldList = null;
                #endregion "MEMORY DISPOSE [ "">_ <""]"
            }
        }

        /// <summary>
        /// This overloaded method is used to fetch the counts for documents based on their types.
        /// This function is used in Create_User_Session PageLoad mothod only
        /// And also in getting the details for LeftNav file counter on PTranz pages.
        /// </summary>
        /// <param name="sLoginName">Login ID</param>
        /// <param name="sFieldList">Specifies specific columns need to be returned from function</param>
        /// <param name="sFilterCondition">Specifies Filters which needs to be append with sql query</param>
        /// <param name="oDsWorkspace">Dataset where the details will be set</param>
        public CEnumerator.ReturnCode GetDocumentWorkspaceCount(string sLoginName, string sFieldList, string sFilterCondition, ref DataSet oDsWorkspace, bool bAllowDirtyReads = false)
        {
            // Sends a single workspace_count query. sCounts names the counter columns that are
            // used when the caller gives no field list. The same names are left out when the extra
            // grouping columns are built below.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            CEnumerator.ReturnCode functionReturnValue = CEnumerator.ReturnCode.General_Err;

            List<string> saErrParam = null;
            List<string> sql_list = null;

            List<string> saFieldList = null;
            string sCounts = "TOTAL_DOCUMENTS_COUNT,UNREAD_COUNT,ACTIONS_COUNT,INFORMATION_COUNT,FORWARD_COUNT,DUE_ON_TODAY,OVERDUE_DOCUMENTS";

            saFieldList = null;
            try
            {
                #region "WRENCH DIAGNOSIS EVENT : START"

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PerfSpotClockStart);

                #endregion "WRENCH DIAGNOSIS EVENT : END"

                // Enable dirty reads only for new workspace fetching
                bAllowDirtyReads = true;
                // Unlike the other readers here, a null login is rejected up front with MSG_002
                // instead of throwing.
                if (((sLoginName == null) || string.IsNullOrEmpty(sLoginName)) || sLoginName.Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MOD_WRENCH, CEnumerator.Messages.MSG_002_Invalid_Data_In_The_Input_Dataset, null), "", -1, -1, "", (int)CEnumerator.MessageCategory.Err, null, CEnumerator.MessageType.MSG_Err_Alert, null, CEnumerator.ReturnCode.General_Err, null);

                    return functionReturnValue;
                }
                // A null or empty field list selects all seven counters named in sCounts.
                if (((sFieldList == null) || string.IsNullOrEmpty(sFieldList)) || sFieldList.ToString().Length == 0)
                {
                    sFieldList = sCounts;
                }
                // A filter that does not start with AND gets one prepended. For example, "DOC_TYPE
                // = 5" becomes "AND DOC_TYPE = 5". Here the filter is passed into the template as
                // a parameter rather than appended after it.
                if (((sFilterCondition != null) && !string.IsNullOrEmpty(sFilterCondition)) && sFilterCondition.ToString().Trim().Length > 0 && sFilterCondition.ToString().Trim().Substring(0, 3).ToUpper() != "AND")
                {
                    sFilterCondition = "AND " + sFilterCondition;
                }

                // New logic to optimize wokspace queries
                sql_list = new List<string>();
                saFieldList = new List<string>();
                saFieldList.Add(sLoginName); //User login
                // A missing filter is passed as an empty string, so the template always receives a
                // second parameter.
                if (sFilterCondition != null && !string.IsNullOrEmpty(sFilterCondition) && sFilterCondition.Length > 0)
                {
                    saFieldList.Add(sFilterCondition);
                }
                else
                {
                    saFieldList.Add(string.Empty);
                }
                // The document columns the field list names beside the counts (IDOC_ID, DOC_TYPE, ...) give the counts of each of their values
                saFieldList.Add(string.Concat(sFieldList.Split(',').Select(f => f.Trim()).Where(f => !sCounts.Split(',').Contains(f.ToUpper())).Select(f => ", " + f)));

                // For example, sFieldList "UNREAD_COUNT, doc_type" gives the third parameter ",
                // doc_type". Counter names are matched after ToUpper, so "unread_count" is also
                // dropped, and a list made only of counters gives "". FilterFields still receives
                // the full sFieldList.
                sql_list.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MOD_WRENCH, (int)CEnumerator.SQL.workspace_count, saFieldList), sFieldList));

                oDsWorkspace = new DataSet();
                oDBMgr = new CDBManager(ref moBaton);

                if (bAllowDirtyReads == true)
                {
                    oDsWorkspace = oDBMgr.GetData(sql_list, true);
                }
                else
                {
                    oDsWorkspace = oDBMgr.GetData(sql_list, false);
                }

                // Same success rule as the other readers: a non-null DataSet with at least one
                // table, whatever its row count.
                if ((oDsWorkspace != null && oDsWorkspace.Tables.Count > 0))
                {
                    functionReturnValue = CEnumerator.ReturnCode.Successful_Result;
                }

                return functionReturnValue;
            }
            catch (Exception exc)
            {
                saErrParam = new List<string>();
                saErrParam.Add(exc.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MOD_WRENCH, CEnumerator.Messages.MSG_000_Error_Encountered_With_Msg, saErrParam), "", -1, -1, "", (int)CEnumerator.MessageCategory.Err, null, CEnumerator.MessageType.MSG_Err_Alert, null, CEnumerator.ReturnCode.General_Err, null);

                return CEnumerator.ReturnCode.General_Err;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PerfSpotClockStop);
                #region "MEMORY DISPOSE"

                oDiagnostics = null;
                oDBMgr = null;
                sql_list = null;
                saErrParam = null;
                saFieldList = null;
                #endregion "MEMORY DISPOSE"
            }
        }

        /// <summary>
        /// This overloaded method is used to fetch "MY" documents workspace data
        /// (for particular login but own document only)
        /// </summary>
        /// <param name="oDsWorkspace">Dataset where the details will be set</param>
        /// <param name="sLoginName">Login ID</param>
        /// <param name="iRowCount">Specifies how many rows need to be fetched</param>
        /// <param name="sFieldList">Specifies specific columns need to be returned from function</param>
        /// <param name="iDocId">Specifies the documents to which the result is restricted</param>
        public CEnumerator.ReturnCode GetMyDocumentWorkspaceData(ref DataSet oDsWorkspace, string sLoginName, int iRowCount, string sFieldList, int[] iDocId)
        {
            // Sends two queries: the get_workspace_my rows and a workspace_my_count total. The
            // count query receives only the login, so neither the iDocId restriction nor the row
            // limit narrows it.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            CEnumerator.ReturnCode functionReturnValue = CEnumerator.ReturnCode.General_Err;

            List<string> saFieldList = null;
            List<string> sql_list = null;
            List<string> saErrParam = null;

            string top_int = string.Empty;
            string sql = string.Empty;
            string user_char_list = string.Empty;
            string doc_id_list = string.Empty;
            string order_by = string.Empty;

            DataSet oDs = null;

            saFieldList = null;

            try
            {
                #region "WRENCH DIAGNOSIS EVENT : START"

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PerfSpotClockStart);

                #endregion "WRENCH DIAGNOSIS EVENT : END"

                // sLoginName is dereferenced without a null check, so a null value throws and is
                // reported as MSG_000. An empty value is rejected with MSG_002.
                if ((sLoginName.Length == 0))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MOD_WRENCH, CEnumerator.Messages.MSG_002_Invalid_Data_In_The_Input_Dataset, null), "", -1, -1, "", (int)CEnumerator.MessageCategory.Err, null, CEnumerator.MessageType.MSG_Err_Alert, null, CEnumerator.ReturnCode.General_Err, null);

                    return functionReturnValue;
                }
                sql_list = new List<string>();
                // As in GetDocumentWorkspace, the active custom-property list is required, and a
                // non-empty list gets a leading comma before it is passed to the template.
                sql_list.Add(CSQLManager.GetSQL(CEnumerator.Modules.MOD_CUSTOM_PROPERTIES, (int)CEnumerator.SQL.active_char_list, saFieldList));
                oDs = new DataSet();
                oDBMgr = new CDBManager(ref moBaton);
                oDs = (DataSet)(oDBMgr.GetData(sql_list, false));
                if ((oDs == null || oDs.Tables.Count <= 0 || oDs.Tables[0].Rows.Count <= 0))
                {
                    saFieldList = new List<string>();
                    saFieldList.Add(" custom properties list ");
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MOD_CUSTOM_PROPERTIES, CEnumerator.Messages.MSG_169_NO_ACTIVE_CHAR_LIST, saFieldList), "", -1, -1, "", (int)CEnumerator.MessageCategory.Err, null, CEnumerator.MessageType.MSG_Err_Alert, null, CEnumerator.ReturnCode.General_Err, null);

                    return functionReturnValue;
                }
                user_char_list = oDs.Tables[0].Rows[0]["CHAR_LIST"].ToString();
                if (user_char_list.Length > 0)
                {
                    user_char_list = "," + user_char_list;
                }
                order_by = "";
                // For example, iRowCount 20 gives "TOP 20" with the newest DOC_INFO.CREATED_ON
                // first.
                if (iRowCount > 0)
                {
                    top_int = "TOP " + iRowCount;
                    order_by = "ORDER BY DOC_INFO.CREATED_ON DESC";
                }
                saFieldList = new List<string>();
                saFieldList.Add(top_int);
                saFieldList.Add(sLoginName);
                saFieldList.Add(user_char_list);
                // After this step order_by is never empty. Both paths sort by DOC_INFO.CREATED_ON
                // DESC; they differ only in a leading space.
                if ((order_by == string.Empty))
                {
                    order_by = " ORDER BY DOC_INFO.CREATED_ON DESC";
                }
                // The fourth parameter is either just the ORDER BY, or an ID restriction followed
                // by it. For example, {4,9} gives " AND DOC_INFO.IDOC_ID IN(4,9) ORDER BY
                // DOC_INFO.CREATED_ON DESC". An empty array gives an empty list, and no fourth
                // parameter is added.
                if ((iDocId == null))
                {
                    saFieldList.Add(order_by);
                }
                else
                {
                    doc_id_list = string.Join(",", iDocId);
                    if (doc_id_list.Trim().Length > 0)
                    {
                        saFieldList.Add(" AND DOC_INFO.IDOC_ID IN(" + doc_id_list + ")" + order_by);
                    }
                }

                sql_list = new List<string>();
                // sFieldList is passed to FilterFields as received; no default column list is
                // substituted here.
                sql = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MOD_WRENCH, (int)CEnumerator.SQL.get_workspace_my, saFieldList), sFieldList);
                sql_list.Add(sql);

                saFieldList = new List<string>();
                saFieldList.Add(sLoginName);

                // The total selects only COUNT(1) TOTAL_COUNT and is sent in the same GetData call
                // as the row query.
                sql_list.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MOD_WRENCH, (int)CEnumerator.SQL.workspace_my_count, saFieldList), "COUNT(1) TOTAL_COUNT"));
                oDBMgr = new CDBManager(ref moBaton);
                oDsWorkspace = new DataSet();
                oDsWorkspace = oDBMgr.GetData(sql_list, false);

                // Success again requires only a non-null DataSet with at least one table.
                if ((oDsWorkspace != null && oDsWorkspace.Tables.Count > 0))
                {
                    functionReturnValue = CEnumerator.ReturnCode.Successful_Result;
                }

                return functionReturnValue;
            }
            catch (Exception exc)
            {
                saErrParam = new List<string>();
                saErrParam.Add(exc.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MOD_WRENCH, CEnumerator.Messages.MSG_000_Error_Encountered_With_Msg, saErrParam), "", -1, -1, "", (int)CEnumerator.MessageCategory.Err, null, CEnumerator.MessageType.MSG_Err_Alert, null, CEnumerator.ReturnCode.General_Err, null);

                return CEnumerator.ReturnCode.General_Err;
            }
            finally
            {
                // Runs on every return, stopping the clock started at the top before the
                // references are cleared.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PerfSpotClockStop);
                #region "MEMORY DISPOSE"

                oDiagnostics = null;
                oDBMgr = null;
                sql_list = null;
                saErrParam = null;
                saFieldList = null;
                doc_id_list = null;
                oDs = null;

                #endregion "MEMORY DISPOSE"
            }
        }
    }

    #endregion " Class CDocument "
}

#endregion "   "
