/*
 * Validates a requested update of a stored WBS, and adds a WBS's resources to an order that lacks
 * them. ValidateUpdateWBS reads WBS_ID from the first input table and loads the stored status and
 * order id. It then checks the order change, the resources, the progress date and the notification
 * contents. Most failed checks add an error to moBaton.Messages and clear blContinue, so later
 * checks still run and report, while failed lookups return at once. LinkProjectAndWBS compares the
 * order's resources with the WBS's resources, queues statements for the logins missing from the
 * order, and runs them in one ExecuteSQL call. Both methods report through moBaton and a
 * ReturnCode that stays Failure unless every step succeeds.
 */
#region USING DIRECTIVES
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
#endregion

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {

        #region HELPERS

        /// <summary>
        /// Returns Success only when no check failed. Each failing check adds its message and
        /// validation continues, so the caller sees every reason together. Early returns for bad
        /// input or failed lookups skip the remaining checks and leave Failure, and the finally
        /// block still runs.
        /// </summary>
        private ReturnCode ValidateUpdateWBS(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDb;
            CUtility oUtil;
            // Only the last statement of the try sets Success, so any early return or exception
            // yields Failure.
            ReturnCode eReturnCode = ReturnCode.Failure;

            DataSet ds = null;
            DataSet dsW = null;
            DataSet dsRes = null;
            DataSet dsCon = null;
            DataSet dsParm = null;

            List<string> oArgList;
            List<string> con = null;

            string sSQL = string.Empty;
            string os;
            string sResLoginIds = string.Empty;
          

            bool blContinue = true;

            int iOrderStatus = -1;
            int iWBSId = -1;
            int iOrderId = -1;
            int iInputOrderId;
            int iResCount = -1;
            int mailEvent = 0;
            int objectType = -1;

            string[] msgVars = new string[2];

            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Constructor);                   
                 
                // The WBS id comes from row 0 of the first table. A missing set, table or row, or
                // a non-numeric WBS_ID, gives message 2 and stops before any database work.
                if (oDsInput == null || oDsInput.Tables.Count == 0 || oDsInput.Tables[0].Rows.Count == 0 || !int.TryParse(oDsInput.Tables[0].Rows[0]["WBS_ID"].ToString(), out iWBSId))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WORK_BREAKDOWN_STRUCTURE, 2), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure);
                    return eReturnCode;
                }

                //Security Check.
                CSecurity oSec = new CSecurity(ref moBaton);
                // Anything below Full edit access blocks the update, but no message is added here
                // and the remaining checks still run.
                if (oSec.CheckSecurity<WorkBreakdownStructure.Security>(Objects.WORK_BREAKDOWN_STRUCTURE, iWBSId, WorkBreakdownStructure.Security.Edit, moBaton.msLoginName) != SecurityAccess.Full)
                    blContinue = false;

                oDb = new CDBManager(ref moBaton);
                oUtil = new CUtility(ref moBaton);
                con = new List<string>();
               

                //Get Task Status from Input WBS.
                con.Add(iWBSId.ToString());                
                // Loads the stored STATUS, WBS_REF_NO and ORDER_ID of the WBS from WBS query 1,
                // trimmed to those columns.
                dsW = oDb.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.WORK_BREAKDOWN_STRUCTURE, 1, con), "STATUS,WBS_REF_NO,ORDER_ID"));
                // No result set means the query failed (general message 26), and an empty table
                // means the WBS row was not found (message 558); both end validation.
                if (dsW == null || dsW.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.GENERAL, 26), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure);
                    return eReturnCode;
                }
                else if (dsW.Tables[0].Rows.Count > 0)
                {
                    // TryParse leaves iOrderStatus or iOrderId at 0 when the stored value is null
                    // or non-numeric.
                    int.TryParse(dsW.Tables[0].Rows[0]["STATUS"].ToString(), out iOrderStatus);
                    os = dsW.Tables[0].Rows[0]["WBS_REF_NO"].ToString();;
                    int.TryParse(dsW.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WORK_BREAKDOWN_STRUCTURE, 558), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure);
                    return eReturnCode;
                }
                // A WBS in ClosePending status cannot be updated.
                if (iOrderStatus == (int)WorkBreakdownStructure.Status.ClosePending)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WORK_BREAKDOWN_STRUCTURE, 21), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure);
                    blContinue = false;
                }

                //See if Input order id is different.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iInputOrderId);
                // The requested order id is read from INPUT_MAIN; if that table is missing, the
                // access throws and lands in the catch. A null ORDER_ID is set to the stored id,
                // so it counts as unchanged. A non-numeric value parses to 0.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"] == DBNull.Value)
                    iInputOrderId = iOrderId;
                con = new List<string>();
                con.Add(iWBSId.ToString());
                // WBS query 90 returns a count in column 0 of its first row.
                sSQL = CSQLManager.GetSQL(Modules.WORK_BREAKDOWN_STRUCTURE, 90, con);
                dsCon = oDb.GetData(sSQL, false);
                if (dsCon == null || dsCon.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.GENERAL, 26), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure);
                    return eReturnCode;
                }

                // An order change is refused while that count is above 0. Example: stored order
                // 10, input 12 and count 3 give message 128 with argument "update". A null input
                // order (10 equals 10) or a count of 0 passes.
                if (dsCon.Tables[0].Rows.Count > 0 && Int32.TryParse(dsCon.Tables[0].Rows[0][0].ToString(), out iResCount) && iResCount > 0 && iInputOrderId != iOrderId)
                {
                    oArgList = new List<string>();
                    oArgList.Add("update");
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WORK_BREAKDOWN_STRUCTURE, 128, oArgList), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure);
                    blContinue = false;
                }

                // Below 1 covers 0 from a non-numeric or unlinked order; in that case only the
                // resources to be created are checked.
                if (iInputOrderId < 1)
                {
                    if (oDsInput.Tables.Contains("INPUT_RESOURCE_CREATE") && oDsInput.Tables["INPUT_RESOURCE_CREATE"].Rows.Count > 0)
                    {
                        for (int i = 0; i < oDsInput.Tables["INPUT_RESOURCE_CREATE"].Rows.Count; i++)
                        {
                            // Builds a comma-separated list of the LOGIN_NAME values, each wrapped
                            // in the marker strings shown, and passes it to WBS query 53 as its
                            // second argument.
                            if (sResLoginIds.Length == 0)
                                sResLoginIds = "N*_ZENDAVO_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_RESOURCE_CREATE"].Rows[i]["LOGIN_NAME"].ToString() + "*_ZENDAVO_SINGLE_QUOTES_*";
                            else
                                sResLoginIds = sResLoginIds + "," + "N*_ZENDAVO_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_RESOURCE_CREATE"].Rows[i]["LOGIN_NAME"].ToString() + "*_ZENDAVO_SINGLE_QUOTES_*";
                        }
                        con = new List<string>();
                        con.Add(iWBSId.ToString());
                        con.Add(sResLoginIds);
                        sSQL = CSQLManager.GetSQL(Modules.WORK_BREAKDOWN_STRUCTURE, 53, con);
                        dsRes = oDb.GetData(sSQL, false);
                        // A CNT above 0 from query 53 rejects the new resources with message 98. A
                        // blank CNT or an empty result passes.
                        if (dsRes != null && dsRes.Tables.Count > 0 && dsRes.Tables[0].Rows.Count > 0 &&
                            dsRes.Tables[0].Rows[0]["CNT"].ToString().Length > 0 && 
                            Int32.Parse(dsRes.Tables[0].Rows[0]["CNT"].ToString()) > 0)
                        {
                            blContinue = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WORK_BREAKDOWN_STRUCTURE, 98), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure);
                        }
                    }
                }
                else
                {
                    // With an order linked, any resource create, update or remove rows are
                    // rejected with message 99.
                    if ((oDsInput.Tables.Contains("INPUT_RESOURCE_CREATE") && oDsInput.Tables["INPUT_RESOURCE_CREATE"].Rows.Count > 0)
                        || (oDsInput.Tables.Contains("INPUT_RESOURCE_UPDATE") && oDsInput.Tables["INPUT_RESOURCE_UPDATE"].Rows.Count > 0)
                        || (oDsInput.Tables.Contains("INPUT_RESOURCE_REMOVE") && oDsInput.Tables["INPUT_RESOURCE_REMOVE"].Rows.Count > 0))
                    {
                        blContinue = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WORK_BREAKDOWN_STRUCTURE, 99), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure);
                    }

                    con = new List<string>();
                    con.Add(iInputOrderId.ToString());
                    // WBS query 65 is run with the input order id; its first row supplies that
                    // order's WBS_ID, START_DATE and END_DATE.
                    sSQL = CSQLManager.GetSQL(Modules.WORK_BREAKDOWN_STRUCTURE, 65, con);
                    dsCon = oDb.GetData(sSQL, false);
                    // A missing table returns at once (message 561). No row (495), or a row whose
                    // non-null WBS_ID differs from this WBS (497), blocks the update but checking
                    // continues. A null WBS_ID passes.
                    if (dsCon == null || dsCon.Tables.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WORK_BREAKDOWN_STRUCTURE, 561), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure);
                        return eReturnCode;
                    }
                    else if (dsCon.Tables[0].Rows.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WORK_BREAKDOWN_STRUCTURE, 495), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure);
                        blContinue = false;
                    }
                    else if (dsCon.Tables[0].Rows[0]["WBS_ID"] != DBNull.Value && int.Parse(dsCon.Tables[0].Rows[0]["WBS_ID"].ToString()) != iWBSId)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WORK_BREAKDOWN_STRUCTURE, 497), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure);
                        blContinue = false;
                    }

                    // The Rows.Count test keeps the date checks from indexing an empty table after
                    // message 495. PROGRESS_AS_ON_DATE must lie between START_DATE and END_DATE,
                    // and each bound is checked only when non-blank. Both violations use message
                    // 459. Convert.ToDateTime throws on an unparseable value, which lands in the
                    // catch.
                    if (dsCon.Tables[0].Rows.Count > 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROGRESS_AS_ON_DATE"].ToString().Trim().Length > 0)
                    {
                        if (dsCon.Tables[0].Rows[0]["START_DATE"].ToString().Trim().Length > 0 && Convert.ToDateTime(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROGRESS_AS_ON_DATE"].ToString()) < Convert.ToDateTime(dsCon.Tables[0].Rows[0]["START_DATE"].ToString()))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WORK_BREAKDOWN_STRUCTURE, 459), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure);
                            blContinue = false;
                        }
                        if (dsCon.Tables[0].Rows[0]["END_DATE"].ToString().Trim().Length > 0 && Convert.ToDateTime(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROGRESS_AS_ON_DATE"].ToString()) > Convert.ToDateTime(dsCon.Tables[0].Rows[0]["END_DATE"].ToString()))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WORK_BREAKDOWN_STRUCTURE, 459), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure);
                            blContinue = false;
                        }
                    }
                }

                // Each new notification row needs a MAIL_EVENT that is a defined NotificationEvent
                // value; a blank or non-numeric value parses to 0. The first failure stops this
                // loop but not the update and delete checks below.
                if (oDsInput.Tables.Contains("INPUT_NOTIFICATION_CONTENTS_CREATE") && oDsInput.Tables["INPUT_NOTIFICATION_CONTENTS_CREATE"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["INPUT_NOTIFICATION_CONTENTS_CREATE"].Rows.Count; i++)
                    {
                        Int32.TryParse(oDsInput.Tables["INPUT_NOTIFICATION_CONTENTS_CREATE"].Rows[i]["MAIL_EVENT"].ToString(), out mailEvent);
                        if (!Enum.IsDefined(typeof(WorkBreakdownStructure.NotificationEvent), mailEvent))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WORK_BREAKDOWN_STRUCTURE, 498), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure);
                            blContinue = false;
                            break;
                        }
                        // A fresh two-slot array is made for each row: slot 0 holds the subject
                        // and slot 1 the message, each left null when blank, so one row's text
                        // never carries into the next.
                        msgVars = new string[2];
                        if (oDsInput.Tables["INPUT_NOTIFICATION_CONTENTS_CREATE"].Rows[i]["MAIL_SUBJECT"] != DBNull.Value && oDsInput.Tables["INPUT_NOTIFICATION_CONTENTS_CREATE"].Rows[i]["MAIL_SUBJECT"].ToString().Length > 0)
                        {
                            msgVars[0] = oDsInput.Tables["INPUT_NOTIFICATION_CONTENTS_CREATE"].Rows[i]["MAIL_SUBJECT"].ToString();
                        }
                        if (oDsInput.Tables["INPUT_NOTIFICATION_CONTENTS_CREATE"].Rows[i]["MAIL_MESSAGE"] != DBNull.Value && oDsInput.Tables["INPUT_NOTIFICATION_CONTENTS_CREATE"].Rows[i]["MAIL_MESSAGE"].ToString().Length > 0)
                        {
                            msgVars[1] = oDsInput.Tables["INPUT_NOTIFICATION_CONTENTS_CREATE"].Rows[i]["MAIL_MESSAGE"].ToString();
                        }

                        dsParm = new DataSet();
                        // The event's OBJECT_TYPE comes from WBS_NOTIFICATION_EVENTS_MASTER. A -1
                        // result from GetFieldValue ends validation with message 383.
                        CSQLManager.MakeParm(ref dsParm, "NOTIFICATION_EVENT_ID", DBManager.DataTypes.Integer, mailEvent.ToString(), DBManager.DBOperators.Equal);
                        if ((int)oDb.GetFieldValue<int>("WBS_NOTIFICATION_EVENTS_MASTER", "OBJECT_TYPE", ref objectType, dsParm) == -1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WORK_BREAKDOWN_STRUCTURE, 383), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure);
                            return eReturnCode;
                        }
                        // MessageInterpreter is given the subject and message with that object
                        // type. A -1 result blocks the update and stops the loop; no message is
                        // added here.
                        if ((int)oUtil.MessageInterpreter(ref msgVars, objectType, -1, 0, 0, 0, null) == -1)
                        {
                            blContinue = false;
                            break;
                        }
                    }
                }

                // Update rows are not checked against the enum. Instead, a
                // WBS_NOTIFICATION_CONTENTS row must already exist for this WBS and MAIL_EVENT,
                // otherwise message 498 is added.
                if (oDsInput.Tables.Contains("INPUT_NOTIFICATION_CONTENTS_UPDATE") && oDsInput.Tables["INPUT_NOTIFICATION_CONTENTS_UPDATE"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["INPUT_NOTIFICATION_CONTENTS_UPDATE"].Rows.Count; i++)
                    {
                        Int32.TryParse(oDsInput.Tables["INPUT_NOTIFICATION_CONTENTS_UPDATE"].Rows[i]["MAIL_EVENT"].ToString(), out mailEvent);
                        dsParm = new DataSet();
                        CSQLManager.MakeParm(ref dsParm, "WBS_ID", DBManager.DataTypes.Integer, iWBSId.ToString(), DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref dsParm, "MAIL_EVENT", DBManager.DataTypes.Integer, mailEvent.ToString(), DBManager.DBOperators.Equal);
                        if (oDb.GetRowCount("WBS_NOTIFICATION_CONTENTS", "MAIL_EVENT", dsParm) == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WORK_BREAKDOWN_STRUCTURE, 498), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure);
                            blContinue = false;
                            break;                            
                        }
                        msgVars = new string[2];
                        if (oDsInput.Tables["INPUT_NOTIFICATION_CONTENTS_UPDATE"].Rows[i]["MAIL_SUBJECT"] != DBNull.Value && oDsInput.Tables["INPUT_NOTIFICATION_CONTENTS_UPDATE"].Rows[i]["MAIL_SUBJECT"].ToString().Length > 0)
                        {
                            msgVars[0] = oDsInput.Tables["INPUT_NOTIFICATION_CONTENTS_UPDATE"].Rows[i]["MAIL_SUBJECT"].ToString();
                        }
                        if (oDsInput.Tables["INPUT_NOTIFICATION_CONTENTS_UPDATE"].Rows[i]["MAIL_MESSAGE"] != DBNull.Value && oDsInput.Tables["INPUT_NOTIFICATION_CONTENTS_UPDATE"].Rows[i]["MAIL_MESSAGE"].ToString().Length > 0)
                        {
                            msgVars[1] = oDsInput.Tables["INPUT_NOTIFICATION_CONTENTS_UPDATE"].Rows[i]["MAIL_MESSAGE"].ToString();
                        }

                        // The same object-type lookup and interpretation as for created rows.
                        dsParm = new DataSet();
                        CSQLManager.MakeParm(ref dsParm, "NOTIFICATION_EVENT_ID", DBManager.DataTypes.Integer, mailEvent.ToString(), DBManager.DBOperators.Equal);
                        if ((int)oDb.GetFieldValue<int>("WBS_NOTIFICATION_EVENTS_MASTER", "OBJECT_TYPE", ref objectType, dsParm) == -1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WORK_BREAKDOWN_STRUCTURE, 383), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure);
                            return eReturnCode;
                        }
                        if ((int)oUtil.MessageInterpreter(ref msgVars, objectType, -1, 0, 0, 0, null) == -1)
                        {
                            blContinue = false;
                            break;
                        }
                    }
                }

                // Deleted rows need only an existing WBS_NOTIFICATION_CONTENTS row for this WBS
                // and event; their text is not interpreted.
                if (oDsInput.Tables.Contains("INPUT_NOTIFICATION_CONTENTS_DELETE") && oDsInput.Tables["INPUT_NOTIFICATION_CONTENTS_DELETE"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["INPUT_NOTIFICATION_CONTENTS_DELETE"].Rows.Count; i++)
                    {
                        Int32.TryParse(oDsInput.Tables["INPUT_NOTIFICATION_CONTENTS_DELETE"].Rows[i]["MAIL_EVENT"].ToString(), out mailEvent);
                        dsParm = new DataSet();
                        CSQLManager.MakeParm(ref dsParm, "WBS_ID", DBManager.DataTypes.Integer, iWBSId.ToString(), DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref dsParm, "MAIL_EVENT", DBManager.DataTypes.Integer, mailEvent.ToString(), DBManager.DBOperators.Equal);
                        if (oDb.GetRowCount("WBS_NOTIFICATION_CONTENTS", "MAIL_EVENT", dsParm) == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WORK_BREAKDOWN_STRUCTURE, 498), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure);
                            blContinue = false;
                            break;                            
                        }
                    }
                }

                // Success only when no check above cleared blContinue.
                if (blContinue)
                    eReturnCode = ReturnCode.Success;
            }
            catch (Exception exc)
            {
                // Any exception, such as a missing table or column or a bad date, becomes message
                // 1 carrying the exception text, and eReturnCode stays Failure.
                oArgList = new List<string>();
                oArgList.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WORK_BREAKDOWN_STRUCTURE, 1, oArgList), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure);
            }
            finally
            {
                // Runs on every exit, including the early returns, so the Constructor diagnosis
                // always gets its Destructor call.
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Destructor);
                ds = null;
                dsW = null;
                oDb = null;
                oDiag = null;
                con = null;
                oArgList = null;
                dsParm = null;
                msgVars = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Adds to order iOrderId every login that is a resource of WBS iWBSId but not of the
        /// order, with EDIT_WBS 0. For each such login it also adds one ORDER_RES_GROUP statement
        /// per group code of the logged-in user. All statements are collected first and run in a
        /// single ExecuteSQL call, so an early return before that call executes none of them.
        /// </summary>
        private ReturnCode LinkProjectAndWBS(int iOrderId, int iWBSId)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDb = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            ReturnCode eReturnCode = ReturnCode.Failure;

           
            string os;
            DataSet ds;
            DataSet dsGroup;
            DataSet dsParm;
            DataRow[] dr;
            List<string> hc;
            List<string> oArg;
            string sSQL = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Constructor);

                // Ids below 1 are rejected with message 2 before any query.
                if (iWBSId < 1 || iOrderId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WORK_BREAKDOWN_STRUCTURE, 2), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure);
                    return eReturnCode;
                }

                hc = new List<string>();
                oArg = new List<string>();
                oArg.Add(iOrderId.ToString());
                // Both queries run in one GetData call. Table 0 holds the order's resources, with
                // a constant 'O' ROW_STATUS column, and table 1 holds the WBS's resources. Fewer
                // than two tables gives message 3.
                hc.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.PROJECT, 5, oArg), "ORDER_ID, LOGIN_NAME, EDIT_WBS,'O' AS ROW_STATUS"));
                oArg = new List<string>();
                oArg.Add(iWBSId.ToString());
                hc.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.WORK_BREAKDOWN_STRUCTURE, 12, oArg), "LOGIN_NAME, WBS_PERMISSION"));

                ds = oDb.GetData(hc);
                if (ds == null || ds.Tables.Count < 2)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WORK_BREAKDOWN_STRUCTURE, 3), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure);
                    return eReturnCode;
                }

                // hc is reused to collect the write statements.
                hc = new List<string>();
                for (int i = 0; i < ds.Tables[1].Rows.Count; i++)
                {
                    // Looks up the WBS login among the order's rows. Single quotes are doubled so
                    // that a name such as d'x forms the valid filter LOGIN_NAME='d''x'.
                    dr = ds.Tables[0].Select("LOGIN_NAME='" + ds.Tables[1].Rows[i]["LOGIN_NAME"].ToString().Replace("'", "''") + "'");
                    // An empty match means the login is not yet on the order.
                    if (dr!=null && dr.Length < 1)
                    {
                        dsParm = new DataSet();
                        CSQLManager.MakeParm(ref dsParm, "ORDER_ID", DBManager.DataTypes.Integer, iOrderId.ToString(), DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref dsParm, "LOGIN_NAME", DBManager.DataTypes.String, ds.Tables[1].Rows[i]["LOGIN_NAME"].ToString(), DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref dsParm, "EDIT_WBS", DBManager.DataTypes.Integer, "0", DBManager.DBOperators.Equal);
                        // Statement for ORDER_RESOURCES, built from ORDER_ID, LOGIN_NAME and
                        // EDIT_WBS 0.
                        hc.Add(CSQLManager.GetSQL("ORDER_RESOURCES", dsParm));

                        oArg = new List<string>();
                        oArg.Add(moBaton.msLoginName);
                        // Group codes are fetched for moBaton.msLoginName, not for the login being
                        // added, and they are queried again for each missing login.
                        os = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.ORDER_RESOURCES, 5, oArg), "GROUP_CODE");
                        dsGroup = oDb.GetData(os);
                        // No group codes ends the method with message 237. Nothing has been
                        // executed yet, so statements queued in earlier iterations are dropped.
                        if (dsGroup == null || dsGroup.Tables.Count == 0 || dsGroup.Tables[0].Rows.Count == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ORDER_RESOURCES, 237), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure);
                            return eReturnCode;
                        }
                        // Example: 2 missing logins and 3 group codes queue 2 + 2×3 = 8
                        // statements.
                        for (int j = 0; j < dsGroup.Tables[0].Rows.Count; j++)
                        {
                            dsParm = new DataSet();
                            CSQLManager.MakeParm(ref dsParm, "ORDER_ID", DBManager.DataTypes.Integer, iOrderId.ToString(), DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref dsParm, "USER_GROUP_ID", DBManager.DataTypes.Integer, dsGroup.Tables[0].Rows[j]["GROUP_CODE"].ToString(), DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref dsParm, "LOGIN_NAME", DBManager.DataTypes.String, ds.Tables[1].Rows[i]["LOGIN_NAME"].ToString(), DBManager.DBOperators.Equal);
                            hc.Add(CSQLManager.GetSQL("ORDER_RES_GROUP", dsParm));
                        }
                    }
                }
                // When every WBS login is already on the order, nothing is executed and the method
                // still returns Success.
                if (hc.Count > 0)
                {
                    if (oDb.ExecuteSQL(hc) != ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.GENERAL, 26), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure);
                        return eReturnCode;
                    }
                }
                eReturnCode = ReturnCode.Success;
            }
            catch (Exception exe)
            {
                // The raw exception text is added, unlike the coded messages elsewhere, and
                // eReturnCode stays Failure.
                moBaton.Messages.Add(exe.Message);
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Destructor);
                ds = null;
                dsGroup = null;
                dr=null;
                oDiag = null;
                oDb = null;
                dsParm = null;
                hc = null;
                oArg = null;
            }
            return eReturnCode;
        }
        #endregion
    }
}
