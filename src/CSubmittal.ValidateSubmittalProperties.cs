/*
 * Validates submittal requests at two levels. The two ValidateData methods check the shape of the
 * input DataSet table by table through CTools.ValidateInputDataTable. ValidateSubmittalProperties
 * then checks the request against stored data: reference-number conflicts, the order and submittal
 * type, the recipient list after removals and additions, user validity, duplicate recipients and
 * project membership. Each method starts from FunctionError and only switches to Successful when
 * every check it runs passes. All of them report problems by adding messages to the shared
 * moBaton.Messages collection, and they record diagnostics on entry and exit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
namespace PelvaNix
{
    public partial class CSubmittal
    {
        #region "Validate Data"
        /// <summary>
        /// Checks structure only, not data meaning: INPUT_MAIN and the two recipient tables are
        /// always validated, and SUBMITTAL_CUSTOM_PROPERTY is validated with or without rows.
        /// Messages go into a local list first and are copied to moBaton in the finally block.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataUpdateSubmittal(DataSet oDsInput)
        {
            CDiagnostics objDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.FunctionError;
            string sTable = string.Empty;
            string sRequiredFields = string.Empty;
            string sKeyFields = string.Empty;
            List<CMessage> oMessages = null;
            List<string> oMessageParam = null;
            bool bStatus1 = false;
            bool bStatus2 = false;
            bool bStatus3 = false;
            bool bStatus4 = false;
            try
            {
                objDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                CTools objTools = new CTools(ref moBaton);
                oMessages = new List<CMessage>();
                if (oDsInput != null)
                {
                    // Fewer than three tables fails at once with Radar message 36. The finally
                    // block still runs, so the exit diagnostic is recorded.
                    if (oDsInput.Tables.Count < 3)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Radar, 36, null, 1));
                        return oReturnCode;
                    }
                    CTools oTools = new CTools(ref moBaton);
                    sTable = "INPUT_MAIN";
                    sRequiredFields = "PROCESS_ID, SUBMITTAL_ID, SUBMITTAL_REF_NO,SUBMITTAL_DESC, SUBMITTAL_TYPE, ORDER_ID,EXT_AGENCY_TRN_NO,REPORT_FILE_NAME,REPORT_FILE_URL,REMOVE_REPORT";
                    sKeyFields = "PROCESS_ID,SUBMITTAL_ID";
                    // INPUT_MAIN is the only one of the first three tables that is given key
                    // fields. The two recipient tables below are passed null for keys.
                    bStatus1 = oTools.ValidateInputDataTable(CEnumerator.Modules.Submittal, ref oMessages, ref oDsInput, sTable, sRequiredFields, sKeyFields, null);
                    sTable = "INPUT_SUBMITTAL_RECIPIENTS_ADD";
                    sRequiredFields = "PROCESS_ID,LOGIN_NAME,RECIPIENT_TYPE";
                    bStatus2 = oTools.ValidateInputDataTable(CEnumerator.Modules.Submittal, ref oMessages, ref oDsInput, sTable, sRequiredFields, null, null);
                    sTable = "INPUT_SUBMITTAL_RECIPIENTS_REMOVE";
                    sRequiredFields = "PROCESS_ID,LOGIN_NAME,RECIPIENT_TYPE";
                    bStatus3 = oTools.ValidateInputDataTable(CEnumerator.Modules.Submittal, ref oMessages, ref oDsInput, sTable, sRequiredFields, null, null);
                    sTable = "SUBMITTAL_CUSTOM_PROPERTY";
                    sRequiredFields = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,CHAR_FIELD,CHAR_VALUE,LOV_ID";
                    // Key fields are passed only when the custom-property table exists and has
                    // rows. Otherwise an empty key list is passed, but the table is still
                    // validated.
                    if (oDsInput.Tables["SUBMITTAL_CUSTOM_PROPERTY"] != null && oDsInput.Tables["SUBMITTAL_CUSTOM_PROPERTY"].Rows.Count > 0)
                    {
                        sKeyFields = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,CHAR_FIELD";
                    }
                    else
                    {
                        sKeyFields = string.Empty;
                    }
                    bStatus4 = oTools.ValidateInputDataTable(CEnumerator.Modules.Submittal, ref oMessages, ref oDsInput, sTable, sRequiredFields, sKeyFields, null);
                    // All four validations run before their results are combined. A failure in one
                    // table therefore does not hide the messages for the tables after it.
                    if (bStatus1 && bStatus2 && bStatus3 && bStatus4)
                    {
                        oReturnCode = CEnumerator.ReturnCode.Successful;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Submittal, 2, null, 1));
                }
            }
            catch (Exception ex)
            {
                oMessageParam = new List<string>();
                oMessageParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Submittal, 1, oMessageParam));
            }
            finally
            {
                // Runs even after an exception, so messages collected before the failure still
                // reach moBaton alongside the exception message.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }
                objDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oMessageParam = null;
                oMessages = null;
                objDiagnostics = null;
            }
            return oReturnCode;
        }

        /// <summary>
        /// The removal check needs only INPUT_MAIN, with PROCESS_ID and SUBMITTAL_ID serving as
        /// both required and key fields. A DataSet with at least one table passes the first guard.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataRemoveSubmittal(DataSet oDsInput)
        {
            CDiagnostics objDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.FunctionError;
            string sTable = string.Empty, sRequiredFields = string.Empty, sKeyFields = string.Empty;
            List<CMessage> oMessages = null;
            List<string> oMessageParam = null;
            try
            {
                objDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                CTools objTools = new CTools(ref moBaton);
                oMessages = new List<CMessage>();
                if (oDsInput != null)
                {
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Radar, 36, null, 1));
                        return oReturnCode;
                    }
                    CTools oTools = new CTools(ref moBaton);
                    sTable = "INPUT_MAIN";
                    sRequiredFields = "PROCESS_ID, SUBMITTAL_ID";
                    sKeyFields = "PROCESS_ID, SUBMITTAL_ID";
                    if (oTools.ValidateInputDataTable(CEnumerator.Modules.Submittal, ref oMessages, ref oDsInput, sTable, sRequiredFields, sKeyFields, null))
                    {
                        oReturnCode = CEnumerator.ReturnCode.Successful;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Submittal, 2, null, 1));
                }
            }
            catch (Exception ex)
            {
                oMessageParam = new List<string>();
                oMessageParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Submittal, 1, oMessageParam));
            }
            finally
            {
                if (oMessages != null && oMessages.Count > 0) moBaton.Messages.AddRange(oMessages);
                objDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oMessageParam = null;
                oMessages = null;
                objDiagnostics = null;
            }
            return oReturnCode;
        }        
        #endregion
        #region "Validation functions"
        /// <summary>
        /// Runs checks in order and records each failure. Most failures only clear bIsValid so
        /// later checks still add their messages. A query with no result, an unknown order, or an
        /// order with no type rows returns at once instead. Duplicate-recipient messages share the
        /// bprojcheck flag, so at most one of messages 76, 58 and 16 is raised per call.
        /// </summary>
        private CEnumerator.ReturnCode ValidateSubmittalProperties(DataSet oDsInput)
        {
            CDiagnostics objDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager objCDBManager = null;
            CTools objTools = null;
            CUtility oUtility = null;
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.FunctionError;
            DataSet oDs = null;
            DataSet oDs1 = null;
            DataRow[] drUserList = null;
            DataRow[] drResult = null;
            DataTable dtRouters = null;
            DataTable dtSignBy = null;
            DataTable dtExists = null;
            List<string> oMessageParam = null;
            List<string> arrParams = null;
            List<string> pkList = new List<string>();
            string sSql = string.Empty;
            string sValidUserList = string.Empty;
            string sNotValidUserList = string.Empty;
            string sSubmittalRefNo = string.Empty;
            string sSubmittalType = string.Empty;
            int iSubmittalId = -1;
            int iCnt = 0;
            int iOrderId = 0;
            int iRecipientCnt = 0;
            bool bIsValid = true;
            bool bprojcheck = false;
            List<string> personlist = null;
            try
            {
                objDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                // Unlike the ValidateData methods, this guard also requires INPUT_MAIN to exist
                // and hold at least one row. Only row 0 is read after this.
                if (oDsInput == null || oDsInput.Tables.Count < 3 || (!oDsInput.Tables.Contains("INPUT_MAIN")) || (oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Submittal, 2, null, 1));
                    return oReturnCode;
                }
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SUBMITTAL_ID"))
                {
                    // int.TryParse writes 0 on failure, so an unparseable SUBMITTAL_ID ends up 0,
                    // the same as a missing column. The initial -1 never survives past here.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_ID"].ToString(), out iSubmittalId);
                }
                else
                {
                    iSubmittalId = 0;
                }
                // Unlike SUBMITTAL_ID, this column is read without a Contains check. If it is
                // absent, the exception is handled by the catch block below.
                sSubmittalRefNo = oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_REF_NO"].ToString();
                arrParams = new List<string>();
                arrParams.Add(sSubmittalRefNo);
                arrParams.Add(iSubmittalId.ToString());
                // Submittal statement 1 takes the reference number and the submittal id, in that
                // order. Its result must supply a CNT column in its first row.
                sSql = CSQLManager.GetSQL(CEnumerator.Modules.Submittal, 1, arrParams);
                oDs = new DataSet();
                objCDBManager = new CDBManager(ref moBaton);
                oDs = objCDBManager.GetData(sSql, false);
                if (oDs == null || oDs.Tables.Count < 1 || oDs.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Submittal, 35, null, 1));
                    return oReturnCode;
                }
                int.TryParse(oDs.Tables[0].Rows[0]["CNT"].ToString(), out iCnt);
                // A positive count adds message 11 and marks the input invalid, but checking
                // continues. No result at all, handled above, returns immediately with message 35.
                if (iCnt > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Submittal, 11, null, 1));
                    bIsValid = false;
                }
                sSubmittalType = oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_TYPE"].ToString();
                // A null or empty ORDER_ID leaves iOrderId at 0. An unparseable one also gives 0
                // through TryParse. Either way the no-order branch is chosen.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString().Length > 0)
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                }
                if (iOrderId > 0)
                {
                    oDs = new DataSet();
                    CSQLManager.MakeParm(ref oDs, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // The order must exist in ORDER_MASTER. If it does not, the method returns at
                    // once, so none of the recipient checks below run.
                    if (objCDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", oDs) < 1)
                    {
                        bIsValid = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PWMS, 11, null, 1));
                        return oReturnCode;
                    }
                    arrParams = new List<string>();
                    arrParams.Add(iOrderId.ToString());
                    arrParams.Add("1");
                    // PWMS statement 123 gets the order id and "1". Its columns are filtered to
                    // TRANS_TYPE_CODE and NUM_TEMPLATE_ID, and the submittal type must match one
                    // of the returned TRANS_TYPE_CODE values.
                    pkList.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PWMS, 123, arrParams), "TRANS_TYPE_CODE,NUM_TEMPLATE_ID"));
                    oDs1 = null;
                    oDs1 = new DataSet();
                    oDs1 = objCDBManager.GetData(pkList, false);
                    if (oDs1 == null || oDs1.Tables.Count < 1 || oDs1.Tables[0].Rows.Count < 1)
                    {
                        bIsValid = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Submittal, 12, null, 1));
                        return oReturnCode;
                    }
                    objTools = new CTools(ref moBaton);
                    // The submittal type passes through CompileSQL before being placed inside the
                    // quoted Select filter.
                    if (oDs1.Tables[0].Select("TRANS_TYPE_CODE = '" + objTools.CompileSQL(sSubmittalType) + "'").Length < 1)
                    {
                        bIsValid = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Submittal, 13, null, 1));
                    }
                }
                else
                {
                    // Without an order, the type must instead exist in TRANSMITTAL_TYPE_MSTR as a
                    // TRANS_CODE with CATEGORY "1".
                    oDs = new DataSet();
                    CSQLManager.MakeParm(ref oDs, "TRANS_CODE", CEnumerator.DBManager.DataTypes.String, sSubmittalType, CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDs, "CATEGORY", CEnumerator.DBManager.DataTypes.String, "1", CEnumerator.DBManager.DBOperators.Equal);
                    if (objCDBManager.GetRowCount("TRANSMITTAL_TYPE_MSTR", "TRANS_CODE", oDs) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Submittal, 38, null, 1));
                        bIsValid = false;
                    }
                }
                dtRouters = new DataTable();
                arrParams = new List<string>();
                arrParams.Add(iSubmittalId.ToString());
                // Loads the submittal's current recipients. Only LOGIN_NAME and RECIPIENT_TYPE are
                // kept, plus a constant PROCESS_ID of 1, so the columns line up with the recipient
                // input tables.
                sSql = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Submittal, 2, arrParams), "LOGIN_NAME,RECIPIENT_TYPE, 1 AS PROCESS_ID");
                oDs = new DataSet();
                oDs = objCDBManager.GetData(sSql, false);
                dtRouters = oDs.Tables[0].Copy();
                // With this key, Merge updates a matching row instead of adding one. Adding login
                // u with type 1 twice leaves one row. Adding u with types 0 and 1 leaves two rows,
                // which the duplicate checks below catch.
                dtRouters.PrimaryKey = new DataColumn[] { dtRouters.Columns["LOGIN_NAME"], dtRouters.Columns["RECIPIENT_TYPE"] };
                if (oDsInput.Tables.Contains("INPUT_SUBMITTAL_RECIPIENTS_REMOVE") && oDsInput.Tables["INPUT_SUBMITTAL_RECIPIENTS_REMOVE"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["INPUT_SUBMITTAL_RECIPIENTS_REMOVE"].Rows.Count; i++)
                    {
                        drUserList = null;
                        // Single quotes are doubled to build the Select expression. Because of the
                        // primary key, at most one row can match, so removing drUserList[0] covers
                        // it. A removal that matches nothing is ignored.
                        drUserList = dtRouters.Select("LOGIN_NAME = " + "'" + oDsInput.Tables["INPUT_SUBMITTAL_RECIPIENTS_REMOVE"].Rows[i]["LOGIN_NAME"].ToString().Replace("'", "''") + "'" + " AND RECIPIENT_TYPE = '" + oDsInput.Tables["INPUT_SUBMITTAL_RECIPIENTS_REMOVE"].Rows[i]["RECIPIENT_TYPE"].ToString().Replace("'", "''") + "'");
                        if (drUserList != null && drUserList.Length > 0)
                        {
                            dtRouters.Rows.Remove(drUserList[0]);
                        }
                    }
                }
                if (oDsInput.Tables.Contains("INPUT_SUBMITTAL_RECIPIENTS_ADD") && oDsInput.Tables["INPUT_SUBMITTAL_RECIPIENTS_ADD"].Rows.Count > 0)
                {
                    try
                    {
                        // Additions are applied after removals, so a login that is both removed
                        // and added ends up present. An exception from Merge is discarded and
                        // validation continues.
                        dtRouters.Merge(oDsInput.Tables["INPUT_SUBMITTAL_RECIPIENTS_ADD"]);
                    }
                    catch
                    { }
                }
                dtRouters.AcceptChanges();
                dtExists = null;
                // After removals and additions, at least one recipient of type 0 must remain.
                // Otherwise message 15 is added.
                drResult = dtRouters.Select("RECIPIENT_TYPE =  0");
                dtExists = drResult.Length > 0 ? drResult.CopyToDataTable() : null;
                if (dtExists == null || dtExists.Rows.Count < 1)
                {
                    bIsValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Submittal, 15, null, 1));
                }

                oUtility = new CUtility(ref moBaton);

                personlist = new List<string>();
                // The Contains test sits in the loop condition, so a missing additions table
                // simply gives zero iterations.
                for (int i = 0; oDsInput.Tables.Contains("INPUT_SUBMITTAL_RECIPIENTS_ADD") && i < oDsInput.Tables["INPUT_SUBMITTAL_RECIPIENTS_ADD"].Rows.Count; i++)
                {
                    // Every added login is collected here untrimmed, whether valid, invalid or
                    // repeated. This list feeds the project-resource check at the end.
                    personlist.Add(oDsInput.Tables["INPUT_SUBMITTAL_RECIPIENTS_ADD"].Rows[i]["LOGIN_NAME"].ToString());
                    if (!oUtility.IsValidUser(oDsInput.Tables["INPUT_SUBMITTAL_RECIPIENTS_ADD"].Rows[i]["LOGIN_NAME"].ToString().Trim()))
                    {
                        #region
                        // If any message has ProcessDesc "IsValidUser", the last message in
                        // moBaton is removed. The duplicate-login message 76 may then be added in
                        // its place.
                        if (moBaton.Messages.MessageDetails.Exists(x => x.ProcessDesc == "IsValidUser"))
                        {
                            moBaton.Messages.Remove(moBaton.Messages[moBaton.Messages.Count - 1]);
                        }
                        if (sNotValidUserList.Length == 0)
                        {
                            // Invalid logins build a comma-separated list, each wrapped in the
                            // "*_NCS_SINGLE_QUOTES_*" marker. For "a" then "b" it becomes
                            // marker+a+marker,marker+b+marker. The wrapping makes Contains match
                            // whole logins only.
                            sNotValidUserList = "*_NCS_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_SUBMITTAL_RECIPIENTS_ADD"].Rows[i]["LOGIN_NAME"].ToString().Trim() + "*_NCS_SINGLE_QUOTES_*";
                        }
                        else
                        {
                            // The first repeated invalid login, while bprojcheck is still clear,
                            // adds message 76 and sets the flag. Any later repeat is neither
                            // reported nor appended.
                            if (sNotValidUserList.Contains("*_NCS_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_SUBMITTAL_RECIPIENTS_ADD"].Rows[i]["LOGIN_NAME"].ToString().Trim() + "*_NCS_SINGLE_QUOTES_*") && !bprojcheck)
                            {
                                bIsValid = false;
                                bprojcheck = true;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CommonFuction, 76, null, 1));
                                continue;
                            }
                            else if (!sNotValidUserList.Contains("*_NCS_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_SUBMITTAL_RECIPIENTS_ADD"].Rows[i]["LOGIN_NAME"].ToString().Trim() + "*_NCS_SINGLE_QUOTES_*"))
                            {
                                sNotValidUserList = sNotValidUserList + "," + "*_NCS_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_SUBMITTAL_RECIPIENTS_ADD"].Rows[i]["LOGIN_NAME"].ToString().Trim() + "*_NCS_SINGLE_QUOTES_*";
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        #region
                        if (sValidUserList.Length == 0)
                        {
                            // Valid logins are wrapped the same way with an "N" prefix. They are
                            // stored untrimmed, while IsValidUser was given the trimmed value.
                            sValidUserList = "N" + "*_NCS_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_SUBMITTAL_RECIPIENTS_ADD"].Rows[i]["LOGIN_NAME"].ToString() + "*_NCS_SINGLE_QUOTES_*";
                        }
                        else
                        {
                            // A repeated valid login is skipped without being counted. Only the
                            // first repeat, and only while bprojcheck is clear, adds message 58.
                            // For logins x, y, x the list holds x and y, iRecipientCnt is 2, and
                            // message 58 is raised once.
                            if (sValidUserList.Contains("N" + "*_NCS_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_SUBMITTAL_RECIPIENTS_ADD"].Rows[i]["LOGIN_NAME"].ToString() + "*_NCS_SINGLE_QUOTES_*") && !bprojcheck)
                            {
                                bIsValid = false;
                                bprojcheck = true;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CommonFuction, 58, null, 1));
                                continue;
                            }
                            else if (!sValidUserList.Contains("N" + "*_NCS_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_SUBMITTAL_RECIPIENTS_ADD"].Rows[i]["LOGIN_NAME"].ToString() + "*_NCS_SINGLE_QUOTES_*"))
                            {
                                sValidUserList = sValidUserList + "," + "N" + "*_NCS_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_SUBMITTAL_RECIPIENTS_ADD"].Rows[i]["LOGIN_NAME"].ToString() + "*_NCS_SINGLE_QUOTES_*";
                            }
                            else
                            {
                                continue;
                            }
                        }
                        #endregion
                        // Reached only for the first occurrence of each valid login, so the count
                        // equals the number of entries in sValidUserList.
                        iRecipientCnt++;
                    }
                }
                // Assignment statement 8 receives the whole list. Its first cell is compared as
                // text with the distinct count: for two logins, a result of "1" adds Assignment
                // message 13. If the query returns no rows, nothing is compared.
                if (sValidUserList.Length > 0)
                {
                    arrParams = new List<string>();
                    arrParams.Add(sValidUserList);
                    sSql = CSQLManager.GetSQL(CEnumerator.Modules.Assignment, 8, arrParams);
                    oDs = new DataSet();
                    oDs = objCDBManager.GetData(sSql, false);
                    if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                    {
                        if (!oDs.Tables[0].Rows[0][0].ToString().Equals(iRecipientCnt.ToString()))
                        {
                            bIsValid = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Assignment, 13, null, 1));
                        }
                    }
                }
                drResult = null;
                // Types 0 and 1 are checked as one group. Rows (u,0), (u,1) and (v,0) give 2
                // distinct logins against 3 rows, which adds message 16 unless a duplicate message
                // was already raised.
                drResult = dtRouters.Select("RECIPIENT_TYPE =  0 OR RECIPIENT_TYPE =  1");
                if (drResult.Length != 0)
                {
                    oDs1 = null;
                    oDs1 = new DataSet();
                    try
                    {
                        // Merging the row array into an empty DataSet creates a table with those
                        // rows' schema, which is then read as Tables[0].
                        oDs1.Merge(drResult);
                    }
                    catch
                    { }
                    dtSignBy = new DataTable();
                    dtSignBy = oDs1.Tables[0].Copy();
                    dtExists = new DataTable();
                    // ToTable with distinct set to true keeps one row per LOGIN_NAME. Any
                    // difference from the row count means some login appears under two types in
                    // this group.
                    dtExists = dtSignBy.DefaultView.ToTable(true, "LOGIN_NAME");
                    if (dtExists.Rows.Count != dtSignBy.Rows.Count && !bprojcheck)
                    {
                        bIsValid = false;
                        bprojcheck = true;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Submittal, 16, null, 1));
                    }
                }
                drResult = null;
                // Type 2 is checked on its own. A login that is type 2 and also type 0 or 1 is not
                // treated as a duplicate.
                drResult = dtRouters.Select("RECIPIENT_TYPE = 2");
                if (drResult.Length != 0)
                {
                    oDs1 = null;
                    oDs1 = new DataSet();
                    try
                    {
                        oDs1.Merge(drResult);
                    }
                    catch
                    { }
                    dtSignBy = new DataTable();
                    dtSignBy = oDs1.Tables[0].Copy();
                    dtExists = new DataTable();
                    dtExists = dtSignBy.DefaultView.ToTable(true, "LOGIN_NAME");
                    if (dtExists.Rows.Count != dtSignBy.Rows.Count && !bprojcheck)
                    {
                        bIsValid = false;
                        bprojcheck = true;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Submittal, 16, null, 1));
                    }
                }
                // Runs only when an order was given and the additions table supplied at least one
                // login. A failure here only clears bIsValid and adds no message.
                if (personlist != null && personlist.Count > 0 && iOrderId > 0)
                {
                    CProjects oProject = new CProjects(ref moBaton);
                    bool bIsProjectResource = oProject.IsProjectResource(personlist, iOrderId);
                    if (!bIsProjectResource)
                    {
                        bIsValid = false;
                    }

                }

                // Reached only if no early return happened. Every failure recorded above clears
                // bIsValid, so Successful means all checks passed.
                if (bIsValid)
                {
                    oReturnCode = CEnumerator.ReturnCode.Successful;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a missing column or a null query result, becomes
                // Submittal message 1 carrying the exception text. The method then returns
                // FunctionError.
                oMessageParam = new List<string>();
                oMessageParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Submittal, 1, oMessageParam));
            }
            finally
            {
                // Records the exit diagnostic on every path, including early returns and
                // exceptions, before the locals are cleared.
                objDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                objDiagnostics = null;
                objCDBManager = null;
                objTools = null;
                oDs = null;
                oDs1 = null;
                drUserList = null;
                dtRouters = null;
                dtExists = null;
                dtSignBy = null;
                oMessageParam = null;
                pkList = null;
                sSql = null;
                sValidUserList = null;
                sNotValidUserList = null;
            }
            return oReturnCode;
        }
        #endregion
    }
}
