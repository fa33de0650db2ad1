/*
 * Applies one request's changes to the people assigned to an order: internal users listed in
 * remove, add and update tables, and external contacts listed in the matching external tables.
 * Every change becomes SQL text appended to a single list, and nothing in that list runs until
 * ExecuteSQL executes the whole list near the end; validation, the order lookup and the
 * address-book call can each stop the method before that. Internal removals and additions also
 * queue a mail entry and record the user's ID for later steps. Only after the batch succeeds does
 * the method start the mail send on a background task, create drive access flags when configured,
 * and clear personal-folder caches for the affected users. The outcome is a
 * CEnumerator.ReturnCode, with details added to moBaton.Messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_MessageBank;
using System.IO;

namespace PelvaNix
{
    public partial class CProjects
    {
        #region "Manage Resource"
        /// <summary>
        /// Returns RC_Success when the queued SQL executed, RC_NoChange when the input produced no
        /// statement, and RC_Failure on any early exit. The order ID and PROCESS_ID are always read
        /// from row 0 of C_INPUT_MAIN. The remove, add and update tables are looked up by name, and
        /// DataTableCollection returns null for a missing name, so an absent table is skipped
        /// rather than raising an error.
        /// </summary>
        public CEnumerator.ReturnCode ManageResource(DataSet oDsInput)
        {
            // Diagnosis is started inside the try and ended in the finally block, so every exit
            // path closes it, including the early returns and the caught exception.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Starts as failure so that every early return reports RC_Failure. It becomes
            // RC_Success only once ExecuteSQL succeeds, and RC_NoChange when no statement was
            // queued at all.
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.RC_Failure;
            CDBManager oDBManager = null;
            CUtility oUtility = null;
            List<string> lsMessageParameters = null;
            List<string> oSql = null;
            List<string> oParms = null;
            string sSetStatement = string.Empty;
            string sWindows_User_Name = string.Empty;
            string sFields = string.Empty;
            // Holds the USER_ID looked up for the current removed or added row. It is set to -1
            // before each lookup so that, if the lookup leaves it untouched, the previous row's ID
            // is not carried into this row's mail recipient and cache list.
            int iLogin_Id = CEnumerator.iINVALID;
            int iDrive_Login_Id = CEnumerator.iINVALID;
            // Filled from the main row's order ID by int.TryParse, which sets it to 0 when the
            // text is not numeric. It is only used for the OBJECT_ID of the drive flag rows; every
            // other use reads the order ID from the input again.
            int iOrder_ID = CEnumerator.iINVALID;
            // Config value read from C_CONFIG_ORDER. When it equals YESNO.Yes, each added resource
            // also gets an INS_ORDERS_USERS statement in the batch.
            int iAddUserRole = 0;
            DataSet oDsTempmax = null;
            DataSet oDsPMDet = null;
            DataSet oDsUser = null;
            DataSet oDsOrder = null;
            DataSet oDsWrenchDrive = null;
            DataRow oDrInputRes = null;
            // Collects one mail entry per removed or added internal resource. The entries are
            // framed and sent only after the SQL batch has succeeded.
            Wrench_DataContract.Mail.MailRequest oEmailList = null;
            DataSet oDsMailDetails = null;
            CMail moCMail = null;
            // Mail sender for the background task. It is built on the baton returned by CopyBaton
            // rather than on moBaton.
            CMail oMailThread;
            // Receives the INTEGRATE_WRENCH_DRIVE config value. A value equal to YESNO.Yes turns
            // on the drive flag step after the batch.
            int iEmailProcessId = CEnumerator.iINVALID;
            // Running PROCESS_ID for mail entries. It starts at 1 and is incremented after each
            // entry, so removals take the first numbers and additions continue from there. With
            // two removals and one addition, the IDs are 1, 2 and 3.
            int iEmailProcess = 1;
            // IDs of removed and added internal users whose personal-folder cache is cleared at
            // the end. Update rows never add to this list.
            List<int> liUserId = new List<int>();
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);
                moCMail = new CMail(ref moBaton);
                // The mailList starts empty, so the Count check after execution can tell whether
                // any internal removal or addition queued a mail.
                oEmailList = new Wrench_DataContract.Mail.MailRequest();
                oEmailList.mailList = new List<Wrench_DataContract.Mail.MailList>();
                CTools oTools = new CTools(ref moBaton);

                // A null dataset, fewer than seven tables, or a missing or empty main table
                // throws. This method's own catch block catches the exception, reports it as an
                // unexpected error and returns RC_Failure.
                if (oDsInput == null || oDsInput.Tables.Count < 7 ||
                    !oDsInput.Tables.Contains(C_INPUT_MAIN) || oDsInput.Tables[C_INPUT_MAIN].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.RESOURCE,
                       (int)CMSgEnumerator.MSG_RESOURCE_MANAGEMENT.MSG_MANAGE_RESOURCE,
                       null, (int)CEnumerator.MessageType.Error));
                }

                // The whole input is checked by ValidateManageResource before any statement is
                // queued. On failure, RC_Failure is returned immediately.
                if (ValidateManageResource(oDsInput) == CEnumerator.ReturnCode.RC_Failure)
                {
                    return iRetVal;
                }
                // For example, order ID text "1042" gives 1042, while non-numeric text gives 0.
                int.TryParse(oDsInput.Tables[C_INPUT_MAIN].Rows[0][InputManageResource.Order_Id].ToString(), out iOrder_ID);
                oParms = new List<string>();
                oParms.Add(oDsInput.Tables[C_INPUT_MAIN].Rows[0][InputManageResource.Order_Id].ToString());
                oSql = new List<string>();
                // The leading space and comma-separated column names form the field list handed to
                // FilterFields together with the SELMASTER_RESOURCE query for this order.
                // PROJECT_MANAGER is the column compared with added and updated logins below.
                sFields = " " + DBMembers.PROJECT_ENQUIRY + "," + DBMembers.PROJECT_MANAGER;
                oSql.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.RESOURCE,
                        (int)CRMSEnumerator.SEL_RESOURCEMAN.SELMASTER_RESOURCE,
                        oParms), sFields));
                // The first row of this result supplies PROJECT_MANAGER for the rest of the
                // method. An empty result is treated as an invalid order ID and stops the method
                // with that message.
                oDsUser = new DataSet();
                oDsUser = oDBManager.GetData(oSql, false);

                if (oDsUser == null || oDsUser.Tables.Count < 1 || oDsUser.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDER,
                        (int)CMSgEnumerator.MSG_ORDER_MANAGEMENT.MSG_INVALID_ORDER_ID, null),
                        CFileConstants.C_EMPTY, CEnumerator.iINVALID, CEnumerator.iINVALID,
                        CFileConstants.C_EMPTY, CEnumerator.iDEFAULT_PROC, null,
                        CEnumerator.MessageType.Error, null,
                        CEnumerator.ReturnCode.RC_Failure, null);
                    return iRetVal;
                }

                // If the AUTO_ADD_USER_ROLE config read fails, RC_Failure is returned before any
                // statement is queued.
                if (oDBManager.GetFieldValue(C_CONFIG_ORDER, CConfigOrder.AUTO_ADD_USER_ROLE, ref iAddUserRole) == CEnumerator.ReturnCode.RC_Failure)
                {
                    return iRetVal;
                }
                // The list is recreated so the lookup query above does not become part of the
                // batch. From here on, statements are only appended, and all of them are executed
                // together later.
                oSql = new List<string>();

                // Internal removals. For each row, the method appends the
                // DEL_ORDER_RESOURCES_TIMELOG, DEL_ORDERRESOURCES_TS, DEL_ORDERRESOURCE and
                // DEL_CONFIG_ORDERS_USERS statements in that order. It then appends the Windows
                // access deletes, looks up the user and queues a removal mail.
                if ((oDsInput.Tables[C_REMOVE_ORDER_RESOURCES] != null && oDsInput.Tables[C_REMOVE_ORDER_RESOURCES].Rows.Count > 0))
                {
                    for (int i = 0; i < oDsInput.Tables[C_REMOVE_ORDER_RESOURCES].Rows.Count; i++)
                    {
                        // Each of these templates gets a fresh parameter list with the order ID
                        // first and the login name second.
                        oParms = new List<string>();
                        oParms.Add(oDsInput.Tables[C_INPUT_MAIN].Rows[0][InputManageResource.Order_Id].ToString());
                        oParms.Add(oDsInput.Tables[C_REMOVE_ORDER_RESOURCES].Rows[i][InputManageResourceRemoveOrderResources.Login_Name].ToString());
                        oSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.RESOURCE,
                                (int)CRMSEnumerator.DEL_RESOURCEMAN.DEL_ORDER_RESOURCES_TIMELOG,
                                oParms));

                        oParms = new List<string>();
                        oParms.Add(oDsInput.Tables[C_INPUT_MAIN].Rows[0][InputManageResource.Order_Id].ToString());
                        oParms.Add(oDsInput.Tables[C_REMOVE_ORDER_RESOURCES].Rows[i][InputManageResourceRemoveOrderResources.Login_Name].ToString());
                        oSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.RESOURCE,
                                (int)CRMSEnumerator.DEL_RESOURCEMAN.DEL_ORDERRESOURCES_TS,
                                oParms));

                        oParms = new List<string>();
                        oParms.Add(oDsInput.Tables[C_INPUT_MAIN].Rows[0][InputManageResource.Order_Id].ToString());
                        oParms.Add(oDsInput.Tables[C_REMOVE_ORDER_RESOURCES].Rows[i][InputManageResourceRemoveOrderResources.Login_Name].ToString());
                        oSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.RESOURCE,
                                (int)CRMSEnumerator.DEL_RESOURCEMAN.DEL_ORDERRESOURCE,
                                oParms));

                        oParms = new List<string>();
                        oParms.Add(oDsInput.Tables[C_INPUT_MAIN].Rows[0][InputManageResource.Order_Id].ToString());
                        oParms.Add(oDsInput.Tables[C_REMOVE_ORDER_RESOURCES].Rows[i][InputManageResourceRemoveOrderResources.Login_Name].ToString());
                        oSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.RESOURCE,
                                (int)CRMSEnumerator.DEL_RESOURCEMAN.DEL_CONFIG_ORDERS_USERS,
                                oParms));

                        // The two WRENCH access deletes share one four-part list: the order ID,
                        // the Order operation type as a number, the login name, and the Internal
                        // access type.
                        oParms = new List<string>();
                        oParms.Add(oDsInput.Tables[C_INPUT_MAIN].Rows[0][InputManageResource.Order_Id].ToString());
                        oParms.Add((int)CEnumerator.OperationType.Order + CFileConstants.C_EMPTY);
                        oParms.Add(oDsInput.Tables[C_REMOVE_ORDER_RESOURCES].Rows[i][InputManageResourceRemoveOrderResources.Login_Name].ToString());
                        oParms.Add((int)CEnumerator.UserAccessType.Internal + CFileConstants.C_EMPTY); // Permission type
                        oSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH,
                        (int)CWRMSEnumerator.DEL_WINDOWS_ACCESS.SEC_USER, oParms));
                        oSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH,
                        (int)CWRMSEnumerator.DEL_WINDOWS_ACCESS.DEL_PERMISSIONS, oParms));

                        // Reset before the lookup, so a failed or empty lookup cannot reuse the ID
                        // from the previous row.
                        iLogin_Id = -1;
                        oDsPMDet = new DataSet();
                        CSQLManager.MakeParm(ref oDsPMDet, InputManageResourceRemoveOrderResources.Login_Name, CEnumerator.DBManager.DataTypes.String,
                                                      oDsInput.Tables[C_REMOVE_ORDER_RESOURCES].Rows[i][InputManageResourceRemoveOrderResources.Login_Name].ToString(),
                                                      CEnumerator.DBManager.DBOperators.Equal);
                        // The return code of this USER_MSTR lookup is not checked. If the lookup
                        // does not set iLogin_Id, -1 is used for the mail recipient and the cache
                        // list.
                        oDBManager.GetFieldValue(DBMembers.USER_MSTR, DBMembers.USER_ID, ref iLogin_Id, oDsPMDet);


                        // One mail entry per removed user. PROCESS_ID comes from the running
                        // counter, and the header's object and sub-object are both the order ID.
                        // SUB_OPERATION_ID is 3 here and 1 for additions below.
                        Wrench_DataContract.Mail.MailList oEmail = new Wrench_DataContract.Mail.MailList();
                        ((Wrench_DataContract.Utilities.ProcessRequest)oEmail).PROCESS_ID = iEmailProcess;
                        // Convert.ToInt32 on the order ID throws for non-numeric text, and that
                        // exception ends the method through the catch block before any SQL runs.
                        oEmail.mailHeader = new Wrench_DataContract.Mail.MailHeader()
                        {
                            OBJECT_ID = new List<int>() { Convert.ToInt32(oDsInput.Tables[C_INPUT_MAIN].Rows[0][InputManageResource.Order_Id]) },
                            SUB_OBJECT_ID = new List<int>() { Convert.ToInt32(oDsInput.Tables[C_INPUT_MAIN].Rows[0][InputManageResource.Order_Id]) },
                            OPERATION_ID = 57,
                            SUB_OPERATION_ID = 3,
                            EXT_MAIL_TYPE = 1,
                            CONTENT_TYPE = (int)Wrench_DataContract.Mail.clsEnumerator.MailContentType.PURE_HTML
                        };
                        // The only recipient is the user just removed, with MAIL_MODE 0.
                        oEmail.mailInternalUsers = new List<Wrench_DataContract.Mail.MailInternalUser>();
                        oEmail.mailInternalUsers.Add(new Wrench_DataContract.Mail.MailInternalUser()
                        {
                            USER_ID = iLogin_Id,
                            MAIL_MODE = 0
                        });
                        oEmailList.mailList.Add(oEmail);
                        // Advanced once per queued entry, so PROCESS_IDs stay unique across
                        // removal and addition mails.
                        iEmailProcess++;

                        // Records the removed user for the personal-folder cache clear after a
                        // successful batch.
                        liUserId.Add(iLogin_Id);
                    }
                }

                // Internal additions. For each row, the method builds a column/value parameter set
                // for ORDER_RESOURCES and appends its statement. It optionally appends the
                // order-user role, then looks up the user and queues an addition mail.
                if ((oDsInput.Tables[C_ADD_ORDER_RESOURCES] != null && oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows.Count > 0))
                {
                    for (int i = 0; i < oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows.Count; i++)
                    {
                        // A fresh parameter set per row. The order ID, login name, position code
                        // and budgeted duration are always included; the other columns are
                        // included only under the conditions below.
                        oDsTempmax = new DataSet();
                        CSQLManager.MakeParm(ref oDsTempmax, InputManageResourceAddOrderResources.Order_Id, CEnumerator.DBManager.DataTypes.Int,
                                    oDsInput.Tables[C_INPUT_MAIN].Rows[0][InputManageResource.Order_Id].ToString(),
                                    CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDsTempmax, InputManageResourceAddOrderResources.Login_Name, CEnumerator.DBManager.DataTypes.String,
                                       oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputManageResourceAddOrderResources.Login_Name].ToString(),
                                       CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDsTempmax, InputManageResourceAddOrderResources.Position_Code, CEnumerator.DBManager.DataTypes.String,
                                        oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputManageResourceAddOrderResources.Position_Code].ToString(),
                                        CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDsTempmax, InputManageResourceAddOrderResources.Budgeted_Duration, CEnumerator.DBManager.DataTypes.Float,
                                        oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputManageResourceAddOrderResources.Budgeted_Duration].ToString(),
                                        CEnumerator.DBManager.DBOperators.Equal);
                        // Allow_Timelog falls back to 0 when the cell is DBNull or empty text. For
                        // example, "" becomes 0, while "1" is passed through.
                        if (oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputManageResourceAddOrderResources.Allow_Timelog] == DBNull.Value
                            || oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputManageResourceAddOrderResources.Allow_Timelog].ToString().Length == 0)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputManageResourcesUpdateOrderResources.Allow_Timelog, CEnumerator.DBManager.DataTypes.Int, 0.ToString(),
                                            CEnumerator.DBManager.DBOperators.Equal);
                        }
                        else
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputManageResourcesUpdateOrderResources.Allow_Timelog, CEnumerator.DBManager.DataTypes.Int,
                                            oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputManageResource.Allow_Timelog].ToString(),
                                            CEnumerator.DBManager.DBOperators.Equal);
                        }

                        // When the added login is the order's PROJECT_MANAGER, Edit_WBS and
                        // Edit_Project are forced to 1 whatever the row says. string.Equals is an
                        // exact, case-sensitive match, so "abc" and "ABC" count as different
                        // logins.
                        if (oDsUser.Tables[0].Rows[0][DBMembers.PROJECT_MANAGER].ToString().Equals(oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputManageResourceAddOrderResources.Login_Name].ToString()))
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputManageResourceAddOrderResources.Edit_WBS, CEnumerator.DBManager.DataTypes.Int,
                                           1.ToString(),
                                           CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDsTempmax, InputManageResourceAddOrderResources.Edit_Project, CEnumerator.DBManager.DataTypes.Int,
                                        1.ToString(),
                                        CEnumerator.DBManager.DBOperators.Equal);
                        }
                        else
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputManageResourceAddOrderResources.Edit_WBS, CEnumerator.DBManager.DataTypes.Int,
                                           oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputManageResourceAddOrderResources.Edit_WBS].ToString(),
                                           CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDsTempmax, InputManageResourceAddOrderResources.Edit_Project, CEnumerator.DBManager.DataTypes.Int,
                                        oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputManageResourceAddOrderResources.Edit_Project].ToString(),
                                        CEnumerator.DBManager.DBOperators.Equal);

                        }
                        // Calendar_Id and Cost_Per_Hour are left out of the parameter set when the
                        // cell is blank after trimming. For example, "  " is omitted, while "7" is
                        // passed as an Int.
                        if (oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputManageResourceAddOrderResources.Calendar_Id].ToString().Trim().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputManageResourcesUpdateOrderResources.Calendar_Id, CEnumerator.DBManager.DataTypes.Int,
                                oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputManageResourceAddOrderResources.Calendar_Id].ToString(),
                                CEnumerator.DBManager.DBOperators.Equal);
                        }
                        if (oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputManageResourceAddOrderResources.Cost_Per_Hour].ToString().Trim().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputManageResourceAddOrderResources.Cost_Per_Hour, CEnumerator.DBManager.DataTypes.Float,
                                       oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputManageResourceAddOrderResources.Cost_Per_Hour].ToString(),
                                       CEnumerator.DBManager.DBOperators.Equal);
                        }
                        // Each permission flag from here down is included only when its cell is
                        // not DBNull. Empty text is not DBNull, so "" is passed through as the Int
                        // parameter's value.
                        if (oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputAddResources.Edit_CST_BUDGET] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputAddResources.Edit_CST_BUDGET, CEnumerator.DBManager.DataTypes.Int,
                                        oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputAddResources.Edit_CST_BUDGET].ToString(),
                                        CEnumerator.DBManager.DBOperators.Equal);
                        }
                        if (oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputAddResources.Edit_CST_CMTMNT] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputAddResources.Edit_CST_CMTMNT, CEnumerator.DBManager.DataTypes.Int,
                                        oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputAddResources.Edit_CST_CMTMNT].ToString(),
                                        CEnumerator.DBManager.DBOperators.Equal);
                        }
                        if (oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputAddResources.Edit_CST_CHG_ORD] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputAddResources.Edit_CST_CHG_ORD, CEnumerator.DBManager.DataTypes.Int,
                                        oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputAddResources.Edit_CST_CHG_ORD].ToString(),
                                        CEnumerator.DBManager.DBOperators.Equal);
                        }
                        if (oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputAddResources.Appr_Rej_CST_CHG_ORD] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputAddResources.Appr_Rej_CST_CHG_ORD, CEnumerator.DBManager.DataTypes.Int,
                                        oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputAddResources.Appr_Rej_CST_CHG_ORD].ToString(),
                                        CEnumerator.DBManager.DBOperators.Equal);
                        }
                        if (oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputAddResources.Edit_CST_CR] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputAddResources.Edit_CST_CR, CEnumerator.DBManager.DataTypes.Int,
                                        oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputAddResources.Edit_CST_CR].ToString(),
                                        CEnumerator.DBManager.DBOperators.Equal);
                        }
                        if (oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputAddResources.Edit_RISK] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputAddResources.Edit_RISK, CEnumerator.DBManager.DataTypes.Int,
                                        oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputAddResources.Edit_RISK].ToString(),
                                        CEnumerator.DBManager.DBOperators.Equal);
                        }
                        if (oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputAddResources.Edit_SNAG] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputAddResources.Edit_SNAG, CEnumerator.DBManager.DataTypes.Int,
                                        oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputAddResources.Edit_SNAG].ToString(),
                                        CEnumerator.DBManager.DBOperators.Equal);
                        }
                        if (oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputAddResources.Edit_ISSUE] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputAddResources.Edit_ISSUE, CEnumerator.DBManager.DataTypes.Int,
                                        oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputAddResources.Edit_ISSUE].ToString(),
                                        CEnumerator.DBManager.DBOperators.Equal);
                        }
                        if (oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputAddResources.Edit_NCR_QUALITY] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputAddResources.Edit_NCR_QUALITY, CEnumerator.DBManager.DataTypes.Int,
                                        oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputAddResources.Edit_NCR_QUALITY].ToString(),
                                        CEnumerator.DBManager.DBOperators.Equal);
                        }
                        if (oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputAddResources.Edit_NCR_SAFETY] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputAddResources.Edit_NCR_SAFETY, CEnumerator.DBManager.DataTypes.Int,
                                        oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputAddResources.Edit_NCR_SAFETY].ToString(),
                                        CEnumerator.DBManager.DBOperators.Equal);
                        }
                        if (oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputAddResources.Manage_BOQ] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputAddResources.Manage_BOQ, CEnumerator.DBManager.DataTypes.Int,
                                        oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputAddResources.Manage_BOQ].ToString(),
                                        CEnumerator.DBManager.DBOperators.Equal);
                        }
                        if (oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputAddResources.View_CST] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputAddResources.View_CST, CEnumerator.DBManager.DataTypes.Int,
                                        oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputAddResources.View_CST].ToString(),
                                        CEnumerator.DBManager.DBOperators.Equal);
                        }
                        // GetSQL turns the collected parameter set into the statement for
                        // ORDER_RESOURCES. The statement is only appended here and runs with the
                        // rest of the batch.
                        oSql.Add(CSQLManager.GetSQL(DBMembers.ORDER_RESOURCES, oDsTempmax));
                        // Added only when AUTO_ADD_USER_ROLE equals YESNO.Yes. Its parameters are
                        // the order ID followed by the login name.
                        if (iAddUserRole == (int)CEnumerator.YESNO.Yes)
                        {
                            oParms = new List<string>();
                            oParms.Add(oDsInput.Tables[C_INPUT_MAIN].Rows[0][InputManageResource.Order_Id].ToString());
                            oParms.Add(oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputManageResourceRemoveOrderResources.Login_Name].ToString());
                            oSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.RESOURCE,
                                    (int)CRMSEnumerator.INS_RESOURCEMAN.INS_ORDERS_USERS,
                                    oParms));
                        }

                        // Same user lookup as for removals, and its return code is likewise
                        // ignored, so -1 remains when the lookup does not set the ID.
                        iLogin_Id = -1;
                        oDsPMDet = new DataSet();
                        CSQLManager.MakeParm(ref oDsPMDet, InputManageResourceRemoveOrderResources.Login_Name, CEnumerator.DBManager.DataTypes.String,
                                                      oDsInput.Tables[C_ADD_ORDER_RESOURCES].Rows[i][InputManageResourceAddOrderResources.Login_Name].ToString(),
                                                      CEnumerator.DBManager.DBOperators.Equal);
                        oDBManager.GetFieldValue(DBMembers.USER_MSTR, DBMembers.USER_ID, ref iLogin_Id, oDsPMDet);


                        // Mirrors the removal mail but with SUB_OPERATION_ID 1. Its PROCESS_ID
                        // continues from the numbering used by the removal entries.
                        Wrench_DataContract.Mail.MailList oEmail = new Wrench_DataContract.Mail.MailList();
                        ((Wrench_DataContract.Utilities.ProcessRequest)oEmail).PROCESS_ID = iEmailProcess;
                        oEmail.mailHeader = new Wrench_DataContract.Mail.MailHeader()
                        {
                            OBJECT_ID = new List<int>() { Convert.ToInt32(oDsInput.Tables[C_INPUT_MAIN].Rows[0][InputManageResource.Order_Id]) },
                            SUB_OBJECT_ID = new List<int>() { Convert.ToInt32(oDsInput.Tables[C_INPUT_MAIN].Rows[0][InputManageResource.Order_Id]) },
                            OPERATION_ID = 57,
                            SUB_OPERATION_ID = 1,
                            EXT_MAIL_TYPE = 1,
                            CONTENT_TYPE = (int)Wrench_DataContract.Mail.clsEnumerator.MailContentType.PURE_HTML
                        };
                        oEmail.mailInternalUsers = new List<Wrench_DataContract.Mail.MailInternalUser>();
                        oEmail.mailInternalUsers.Add(new Wrench_DataContract.Mail.MailInternalUser()
                        {
                            USER_ID = iLogin_Id,
                            MAIL_MODE = 0
                        });
                        oEmailList.mailList.Add(oEmail);
                        iEmailProcess++;

                        // Added users join the cache-clear list alongside the removed ones.
                        liUserId.Add(iLogin_Id);
                    }
                }

                // Internal updates. For each row, only the columns the row supplies are collected,
                // then turned into a SET clause for UPD_ORDERRESOURCES. Updates send no mail and
                // do not add to the cache list.
                if ((oDsInput.Tables[C_UPDATE_ORDER_RESOURCES] != null &&
                       oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows.Count > 0))
                {
                    for (int i = 0; i < oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows.Count; i++)
                    {
                        // A fresh set per row. It may stay empty, and that decides below whether
                        // the row produces an update at all.
                        oDsTempmax = new DataSet();

                        // Same rule as for additions: the project manager's Edit_WBS and
                        // Edit_Project are always set to 1, using an exact, case-sensitive login
                        // comparison.
                        if (oDsUser.Tables[0].Rows[0][DBMembers.PROJECT_MANAGER].ToString().Equals(oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputManageResourceAddOrderResources.Login_Name].ToString()))
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputManageResourceAddOrderResources.Edit_WBS, CEnumerator.DBManager.DataTypes.Int,
                                           1.ToString(),
                                           CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDsTempmax, InputManageResourceAddOrderResources.Edit_Project, CEnumerator.DBManager.DataTypes.Int,
                                        1.ToString(),
                                        CEnumerator.DBManager.DBOperators.Equal);
                        }
                        else
                        {
                            // For other users, a DBNull Edit_WBS adds no parameter, empty text
                            // sets it to 0, and any other text is passed through. Edit_Project
                            // below follows the same three cases.
                            if (oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputManageResourceAddOrderResources.Edit_WBS] != DBNull.Value)
                            {
                                if (oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputManageResourceAddOrderResources.Edit_WBS].ToString().Length == 0)
                                {
                                    CSQLManager.MakeParm(ref oDsTempmax, InputManageResourceAddOrderResources.Edit_WBS, CEnumerator.DBManager.DataTypes.Int,
                                                   0.ToString(),
                                                   CEnumerator.DBManager.DBOperators.Equal);
                                }
                                else
                                {
                                    CSQLManager.MakeParm(ref oDsTempmax, InputManageResourceAddOrderResources.Edit_WBS, CEnumerator.DBManager.DataTypes.Int,
                                                oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputManageResourceAddOrderResources.Edit_WBS].ToString(),
                                                CEnumerator.DBManager.DBOperators.Equal);
                                }
                            }
                            if (oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputManageResourceAddOrderResources.Edit_Project] != DBNull.Value)
                            {
                                if (oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputManageResourceAddOrderResources.Edit_Project].ToString().Length == 0)
                                {
                                    CSQLManager.MakeParm(ref oDsTempmax, InputManageResourceAddOrderResources.Edit_Project, CEnumerator.DBManager.DataTypes.Int,
                                            0.ToString(),
                                            CEnumerator.DBManager.DBOperators.Equal);
                                }
                                else
                                {
                                    CSQLManager.MakeParm(ref oDsTempmax, InputManageResourceAddOrderResources.Edit_Project, CEnumerator.DBManager.DataTypes.Int,
                                            oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputManageResourceAddOrderResources.Edit_Project].ToString(),
                                            CEnumerator.DBManager.DBOperators.Equal);
                                }
                            }
                        }

                        // Position_Code is included whenever the cell is not DBNull, so empty text
                        // is sent as an empty string rather than skipped.
                        if (oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputManageResourceAddOrderResources.Position_Code] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputManageResourceAddOrderResources.Position_Code, CEnumerator.DBManager.DataTypes.String,
                                            oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputManageResourceAddOrderResources.Position_Code].ToString(),
                                            CEnumerator.DBManager.DBOperators.Equal);
                        }
                        // Mail_FETCH_ON has three cases. DBNull adds nothing, empty text adds a
                        // Date parameter with a null value, and any other text is passed as the
                        // date value.
                        if (oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputManageResourcesUpdateOrderResources.Mail_FETCH_ON] != DBNull.Value)
                        {
                            if (oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputManageResourcesUpdateOrderResources.Mail_FETCH_ON].ToString().Length > 0)
                            {
                                CSQLManager.MakeParm(ref oDsTempmax, InputManageResourcesUpdateOrderResources.Mail_FETCH_ON, CEnumerator.DBManager.DataTypes.Date,
                                        oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputManageResourcesUpdateOrderResources.Mail_FETCH_ON].ToString(),
                                        CEnumerator.DBManager.DBOperators.Equal);
                            }
                            else
                            {
                                CSQLManager.MakeParm(ref oDsTempmax, InputManageResourcesUpdateOrderResources.Mail_FETCH_ON, CEnumerator.DBManager.DataTypes.Date,
                                        null,
                                        CEnumerator.DBManager.DBOperators.Equal);
                            }

                        }
                        // Budgeted_Duration follows the same three cases. DBNull adds nothing,
                        // empty text adds a null Float, and "12.5" is passed as 12.5.
                        if (oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputManageResourceAddOrderResources.Budgeted_Duration] != DBNull.Value
                            && oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputManageResourceAddOrderResources.Budgeted_Duration].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputManageResourceAddOrderResources.Budgeted_Duration, CEnumerator.DBManager.DataTypes.Float,
                                            oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputManageResourceAddOrderResources.Budgeted_Duration].ToString(),
                                            CEnumerator.DBManager.DBOperators.Equal);
                        }
                        else if (oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputManageResourceAddOrderResources.Budgeted_Duration] != DBNull.Value
                           && oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputManageResourceAddOrderResources.Budgeted_Duration].ToString().Length == 0)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputManageResourceAddOrderResources.Budgeted_Duration, CEnumerator.DBManager.DataTypes.Float,
                                            null,
                                            CEnumerator.DBManager.DBOperators.Equal);
                        }
                        // Allow_Timelog differs from the fields above. Empty text becomes 0 rather
                        // than null, non-empty text is passed through, and DBNull adds nothing.
                        if (oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputManageResourceAddOrderResources.Allow_Timelog] != DBNull.Value
                            && oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputManageResourceAddOrderResources.Allow_Timelog].ToString().Length == 0)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputManageResourcesUpdateOrderResources.Allow_Timelog, CEnumerator.DBManager.DataTypes.Int, 0.ToString(),
                                            CEnumerator.DBManager.DBOperators.Equal);
                        }
                        else if (oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputManageResourceAddOrderResources.Allow_Timelog] != DBNull.Value
                            && oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputManageResourceAddOrderResources.Allow_Timelog].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputManageResourcesUpdateOrderResources.Allow_Timelog, CEnumerator.DBManager.DataTypes.Int,
                                            oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputManageResourceAddOrderResources.Allow_Timelog].ToString(),
                                            CEnumerator.DBManager.DBOperators.Equal);
                        }
                        // Calendar_Id: empty text adds a null Int, non-empty text is passed
                        // through, and DBNull adds nothing.
                        if (oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputManageResourcesUpdateOrderResources.Calendar_Id] != DBNull.Value
                           && oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputManageResourcesUpdateOrderResources.Calendar_Id].ToString().Length == 0)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputManageResourcesUpdateOrderResources.Calendar_Id, CEnumerator.DBManager.DataTypes.Int,
                                            null,
                                            CEnumerator.DBManager.DBOperators.Equal);
                        }
                        else if (oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputManageResourcesUpdateOrderResources.Calendar_Id] != DBNull.Value
                           && oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputManageResourcesUpdateOrderResources.Calendar_Id].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputManageResourcesUpdateOrderResources.Calendar_Id, CEnumerator.DBManager.DataTypes.Int,
                                            oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputManageResourcesUpdateOrderResources.Calendar_Id].ToString(),
                                            CEnumerator.DBManager.DBOperators.Equal);
                        }
                        // Cost_Per_Hour: non-empty text is passed as a Float and empty text
                        // becomes 0. For example, "" gives 0, and "40" gives 40.
                        if (oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputManageResource.Cost_Per_Hour] != DBNull.Value
                           && oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputManageResource.Cost_Per_Hour].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputManageResource.Cost_Per_Hour, CEnumerator.DBManager.DataTypes.Float,
                                            oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputManageResource.Cost_Per_Hour].ToString(),
                                            CEnumerator.DBManager.DBOperators.Equal);
                        }
                        else if (oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputManageResourcesUpdateOrderResources.Cost_Per_Hour] != DBNull.Value
                           && oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputManageResourcesUpdateOrderResources.Cost_Per_Hour].ToString().Length == 0)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputManageResourcesUpdateOrderResources.Cost_Per_Hour, CEnumerator.DBManager.DataTypes.Float,
                                            0.ToString(),
                                            CEnumerator.DBManager.DBOperators.Equal);
                        }
                        // As for additions, each permission flag is included only when its cell is
                        // not DBNull.
                        if (oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputUpdateResources.Edit_CST_BUDGET] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputUpdateResources.Edit_CST_BUDGET, CEnumerator.DBManager.DataTypes.Int,
                                        oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputUpdateResources.Edit_CST_BUDGET].ToString(),
                                        CEnumerator.DBManager.DBOperators.Equal);
                        }
                        if (oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputUpdateResources.Edit_CST_CMTMNT] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputUpdateResources.Edit_CST_CMTMNT, CEnumerator.DBManager.DataTypes.Int,
                                        oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputUpdateResources.Edit_CST_CMTMNT].ToString(),
                                        CEnumerator.DBManager.DBOperators.Equal);
                        }
                        if (oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputUpdateResources.Edit_CST_CHG_ORD] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputUpdateResources.Edit_CST_CHG_ORD, CEnumerator.DBManager.DataTypes.Int,
                                        oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputUpdateResources.Edit_CST_CHG_ORD].ToString(),
                                        CEnumerator.DBManager.DBOperators.Equal);
                        }
                        if (oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputUpdateResources.Appr_Rej_CST_CHG_ORD] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputUpdateResources.Appr_Rej_CST_CHG_ORD, CEnumerator.DBManager.DataTypes.Int,
                                        oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputUpdateResources.Appr_Rej_CST_CHG_ORD].ToString(),
                                        CEnumerator.DBManager.DBOperators.Equal);
                        }
                        if (oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputUpdateResources.Edit_CST_CR] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputUpdateResources.Edit_CST_CR, CEnumerator.DBManager.DataTypes.Int,
                                        oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputUpdateResources.Edit_CST_CR].ToString(),
                                        CEnumerator.DBManager.DBOperators.Equal);
                        }
                        if (oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputUpdateResources.Edit_RISK] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputUpdateResources.Edit_RISK, CEnumerator.DBManager.DataTypes.Int,
                                        oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputUpdateResources.Edit_RISK].ToString(),
                                        CEnumerator.DBManager.DBOperators.Equal);
                        }
                        if (oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputUpdateResources.Edit_SNAG] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputUpdateResources.Edit_SNAG, CEnumerator.DBManager.DataTypes.Int,
                                        oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputUpdateResources.Edit_SNAG].ToString(),
                                        CEnumerator.DBManager.DBOperators.Equal);
                        }
                        if (oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputUpdateResources.Edit_ISSUE] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputUpdateResources.Edit_ISSUE, CEnumerator.DBManager.DataTypes.Int,
                                        oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputUpdateResources.Edit_ISSUE].ToString(),
                                        CEnumerator.DBManager.DBOperators.Equal);
                        }
                        if (oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputUpdateResources.Edit_NCR_QUALITY] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputUpdateResources.Edit_NCR_QUALITY, CEnumerator.DBManager.DataTypes.Int,
                                        oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputUpdateResources.Edit_NCR_QUALITY].ToString(),
                                        CEnumerator.DBManager.DBOperators.Equal);
                        }
                        if (oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputUpdateResources.Edit_NCR_SAFETY] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputUpdateResources.Edit_NCR_SAFETY, CEnumerator.DBManager.DataTypes.Int,
                                        oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputUpdateResources.Edit_NCR_SAFETY].ToString(),
                                        CEnumerator.DBManager.DBOperators.Equal);
                        }
                        if (oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputUpdateResources.Manage_BOQ] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputUpdateResources.Manage_BOQ, CEnumerator.DBManager.DataTypes.Int,
                                        oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputUpdateResources.Manage_BOQ].ToString(),
                                        CEnumerator.DBManager.DBOperators.Equal);
                        }
                        if (oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputUpdateResources.View_CST] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsTempmax, InputUpdateResources.View_CST, CEnumerator.DBManager.DataTypes.Int,
                                        oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputUpdateResources.View_CST].ToString(),
                                        CEnumerator.DBManager.DBOperators.Equal);
                        }
                        // An update statement is appended only when at least one parameter was
                        // collected. A non-manager row whose cells are all DBNull therefore
                        // contributes nothing. A project manager row always carries at least the
                        // two forced flags.
                        if (oDsTempmax != null && oDsTempmax.Tables.Count > 0 && oDsTempmax.Tables[0].Rows.Count > 0)
                        {
                            oParms = new List<string>();
                            // GetSetStatement builds the SET text from the collected parameters,
                            // using moBaton.clientTimeZone.
                            sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsTempmax);
                            oParms.Add(sSetStatement.ToString());
                            // The UPD_ORDERRESOURCES parameters are ordered SET text, login name,
                            // then order ID. This is not the order-then-login layout used by the
                            // deletes.
                            oParms.Add(oDsInput.Tables[C_UPDATE_ORDER_RESOURCES].Rows[i][InputManageResourceRemoveOrderResources.Login_Name].ToString());
                            oParms.Add(oDsInput.Tables[C_INPUT_MAIN].Rows[0][InputManageResource.Order_Id].ToString());
                            oSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.RESOURCE,
                                (int)CRMSEnumerator.UPD_RESOURCEMAN.UPD_ORDERRESOURCES,
                                oParms));
                        }
                    }
                }

                // External contacts are handled only when at least one of the three external
                // tables has rows. Their address-book entries go through
                // CUtility.ManageAddressBook first, and the resulting order links are appended to
                // the same batch.
                if ((oDsInput.Tables[C_REMOVE_ORDER_RESOURCES_EXTERNAL] != null &&
                     oDsInput.Tables[C_REMOVE_ORDER_RESOURCES_EXTERNAL].Rows.Count > 0) ||
                   (oDsInput.Tables[C_ADD_ORDER_RESOURCES_EXTERNAL] != null &&
                     oDsInput.Tables[C_ADD_ORDER_RESOURCES_EXTERNAL].Rows.Count > 0) ||
                   (oDsInput.Tables[C_UPDATE_ORDER_RESOURCES_EXTERNAL] != null &&
                     oDsInput.Tables[C_UPDATE_ORDER_RESOURCES_EXTERNAL].Rows.Count > 0))
                {
                    oDsOrder = new DataSet();
                    oUtility = new CUtility(ref moBaton);
                    // The request dataset comes from GetSchemaManageAddressBook. Its main row ties
                    // every change to this order through OBJECT_TYPE Order and OBJECT_ID; the
                    // input columns are read here by literal names such as PROCESS_ID and
                    // ORDER_ID.
                    oDsOrder = oUtility.GetSchemaManageAddressBook();
                    oDrInputRes = oDsOrder.Tables[C_INPUT_MAIN].NewRow();
                    oDrInputRes["PROCESS_ID"] = oDsInput.Tables[C_INPUT_MAIN].Rows[0]["PROCESS_ID"].ToString();
                    oDrInputRes["OBJECT_TYPE"] = ((int)CEnumerator.ObjectType.Order).ToString();
                    oDrInputRes["OBJECT_ID"] = oDsInput.Tables[C_INPUT_MAIN].Rows[0]["ORDER_ID"].ToString();
                    oDsOrder.Tables[C_INPUT_MAIN].Rows.Add(oDrInputRes);

                    // Removal rows copy only EMAIL_ADDRESS_ID, tagged with the request's
                    // PROCESS_ID.
                    if (oDsInput.Tables[C_REMOVE_ORDER_RESOURCES_EXTERNAL] != null &&
                        oDsInput.Tables[C_REMOVE_ORDER_RESOURCES_EXTERNAL].Rows.Count > 0)
                    {
                        for (int i = 0; i < oDsInput.Tables[C_REMOVE_ORDER_RESOURCES_EXTERNAL].Rows.Count; i++)
                        {
                            oDrInputRes = oDsOrder.Tables[C_INPUT_REMOVE_EMAIL_ADDRESS].NewRow();
                            oDrInputRes["PROCESS_ID"] = oDsInput.Tables[C_INPUT_MAIN].Rows[0]["PROCESS_ID"].ToString();
                            oDrInputRes["EMAIL_ADDRESS_ID"] = oDsInput.Tables[C_REMOVE_ORDER_RESOURCES_EXTERNAL].Rows[i]["EMAIL_ADDRESS_ID"];
                            oDsOrder.Tables[C_INPUT_REMOVE_EMAIL_ADDRESS].Rows.Add(oDrInputRes);
                        }
                    }

                    if (oDsInput.Tables[C_ADD_ORDER_RESOURCES_EXTERNAL] != null &&
                        oDsInput.Tables[C_ADD_ORDER_RESOURCES_EXTERNAL].Rows.Count > 0)
                    {
                        // EMAIL_ADDRESS_ID is added to the caller's external add table when it is
                        // missing, so the IDs present after ManageAddressBook can be written back
                        // into oDsInput further down. The caller's dataset therefore changes as a
                        // side effect.
                        if (!oDsInput.Tables[C_ADD_ORDER_RESOURCES_EXTERNAL].Columns.Contains("EMAIL_ADDRESS_ID"))
                        {
                            oDsInput.Tables[C_ADD_ORDER_RESOURCES_EXTERNAL].Columns.Add("EMAIL_ADDRESS_ID", typeof(int));
                        }
                        for (int i = 0; i < oDsInput.Tables[C_ADD_ORDER_RESOURCES_EXTERNAL].Rows.Count; i++)
                        {
                            oDrInputRes = oDsOrder.Tables[C_INPUT_ADD_EMAIL_ADDRESS].NewRow();
                            oDrInputRes["PROCESS_ID"] = oDsInput.Tables[C_INPUT_MAIN].Rows[0]["PROCESS_ID"].ToString();
                            // Only non-DBNull fields are copied. Absent values stay at the new
                            // request row's defaults.
                            if (oDsInput.Tables[C_ADD_ORDER_RESOURCES_EXTERNAL].Rows[i]["EMAIL_NAME"] != DBNull.Value)
                            {
                                oDrInputRes["EMAIL_NAME"] = oDsInput.Tables[C_ADD_ORDER_RESOURCES_EXTERNAL].Rows[i]["EMAIL_NAME"].ToString();
                            }
                            if (oDsInput.Tables[C_ADD_ORDER_RESOURCES_EXTERNAL].Rows[i]["EMAIL_ADDRESS"] != DBNull.Value)
                            {
                                oDrInputRes["EMAIL_ADDRESS"] = oDsInput.Tables[C_ADD_ORDER_RESOURCES_EXTERNAL].Rows[i]["EMAIL_ADDRESS"].ToString();
                            }
                            if (oDsInput.Tables[C_ADD_ORDER_RESOURCES_EXTERNAL].Rows[i]["DESIGNATION"] != DBNull.Value)
                            {
                                oDrInputRes["DESIGNATION"] = oDsInput.Tables[C_ADD_ORDER_RESOURCES_EXTERNAL].Rows[i]["DESIGNATION"].ToString();
                            }
                            if (oDsInput.Tables[C_ADD_ORDER_RESOURCES_EXTERNAL].Rows[i]["COMPANY"] != DBNull.Value)
                            {
                                oDrInputRes["COMPANY"] = oDsInput.Tables[C_ADD_ORDER_RESOURCES_EXTERNAL].Rows[i]["COMPANY"].ToString();
                            }
                            if (oDsInput.Tables[C_ADD_ORDER_RESOURCES_EXTERNAL].Rows[i]["PHONE"] != DBNull.Value)
                            {
                                oDrInputRes["PHONE"] = oDsInput.Tables[C_ADD_ORDER_RESOURCES_EXTERNAL].Rows[i]["PHONE"].ToString();
                            }
                            oDsOrder.Tables[C_INPUT_ADD_EMAIL_ADDRESS].Rows.Add(oDrInputRes);
                        }
                    }

                    // Update rows carry EMAIL_ADDRESS_ID, which identifies the entry, plus
                    // whichever of the five fields are not DBNull.
                    if (oDsInput.Tables[C_UPDATE_ORDER_RESOURCES_EXTERNAL] != null &&
                        oDsInput.Tables[C_UPDATE_ORDER_RESOURCES_EXTERNAL].Rows.Count > 0)
                    {
                        for (int i = 0; i < oDsInput.Tables[C_UPDATE_ORDER_RESOURCES_EXTERNAL].Rows.Count; i++)
                        {
                            oDrInputRes = oDsOrder.Tables[C_INPUT_UPDATE_EMAIL_ADDRESS].NewRow();
                            oDrInputRes["PROCESS_ID"] = oDsInput.Tables[C_INPUT_MAIN].Rows[0]["PROCESS_ID"].ToString();
                            oDrInputRes["EMAIL_ADDRESS_ID"] = oDsInput.Tables[C_UPDATE_ORDER_RESOURCES_EXTERNAL].Rows[i]["EMAIL_ADDRESS_ID"];
                            if (oDsInput.Tables[C_UPDATE_ORDER_RESOURCES_EXTERNAL].Rows[i]["EMAIL_NAME"] != DBNull.Value)
                            {
                                oDrInputRes["EMAIL_NAME"] = oDsInput.Tables[C_UPDATE_ORDER_RESOURCES_EXTERNAL].Rows[i]["EMAIL_NAME"].ToString();
                            }
                            if (oDsInput.Tables[C_UPDATE_ORDER_RESOURCES_EXTERNAL].Rows[i]["EMAIL_ADDRESS"] != DBNull.Value)
                            {
                                oDrInputRes["EMAIL_ADDRESS"] = oDsInput.Tables[C_UPDATE_ORDER_RESOURCES_EXTERNAL].Rows[i]["EMAIL_ADDRESS"].ToString();
                            }
                            if (oDsInput.Tables[C_UPDATE_ORDER_RESOURCES_EXTERNAL].Rows[i]["DESIGNATION"] != DBNull.Value)
                            {
                                oDrInputRes["DESIGNATION"] = oDsInput.Tables[C_UPDATE_ORDER_RESOURCES_EXTERNAL].Rows[i]["DESIGNATION"].ToString();
                            }
                            if (oDsInput.Tables[C_UPDATE_ORDER_RESOURCES_EXTERNAL].Rows[i]["COMPANY"] != DBNull.Value)
                            {
                                oDrInputRes["COMPANY"] = oDsInput.Tables[C_UPDATE_ORDER_RESOURCES_EXTERNAL].Rows[i]["COMPANY"].ToString();
                            }
                            if (oDsInput.Tables[C_UPDATE_ORDER_RESOURCES_EXTERNAL].Rows[i]["PHONE"] != DBNull.Value)
                            {
                                oDrInputRes["PHONE"] = oDsInput.Tables[C_UPDATE_ORDER_RESOURCES_EXTERNAL].Rows[i]["PHONE"].ToString();
                            }
                            oDsOrder.Tables[C_INPUT_UPDATE_EMAIL_ADDRESS].Rows.Add(oDrInputRes);
                        }
                    }
                    // The request is passed by ref. On failure, RC_Failure is returned before
                    // ExecuteSQL, so none of the internal statements queued above are executed
                    // either.
                    if (oUtility.ManageAddressBook(ref oDsOrder) == CEnumerator.ReturnCode.RC_Success)
                    {
                        // For each removed contact, the method appends SEL_EMAIL_MAP_DETAIL,
                        // DEL_EMAIL_MAP_DTL, DEL_EMAIL_MAP and DEL_ORDER_EXTERNAL_RESOURCE in that
                        // order, all sharing one list holding just the email address ID. It then
                        // appends the external access deletes.
                        if (oDsOrder.Tables[C_INPUT_REMOVE_EMAIL_ADDRESS] != null &&
                            oDsOrder.Tables[C_INPUT_REMOVE_EMAIL_ADDRESS].Rows.Count > 0)
                        {
                            for (int i = 0; i < oDsOrder.Tables[C_INPUT_REMOVE_EMAIL_ADDRESS].Rows.Count; i++)
                            {
                                oParms = new List<string>();
                                oParms.Add(oDsOrder.Tables[C_INPUT_REMOVE_EMAIL_ADDRESS].Rows[i]["EMAIL_ADDRESS_ID"].ToString());
                                oSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.RESOURCE,
                                    (int)CRMSEnumerator.SEL_RESOURCEMAN.SEL_EMAIL_MAP_DETAIL,
                                    oParms));
                                oSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.RESOURCE,
                                    (int)CRMSEnumerator.DEL_RESOURCEMAN.DEL_EMAIL_MAP_DTL,
                                    oParms));
                                oSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.RESOURCE,
                                    (int)CRMSEnumerator.DEL_RESOURCEMAN.DEL_EMAIL_MAP,
                                    oParms));
                                oSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.RESOURCE,
                                    (int)CRMSEnumerator.DEL_RESOURCEMAN.DEL_ORDER_EXTERNAL_RESOURCE,
                                    oParms));

                                // Same four-part layout as the internal access deletes. The email
                                // address ID takes the place of the login name, and the External
                                // access type takes the place of Internal.
                                oParms = new List<string>();
                                oParms.Add(oDsInput.Tables[C_INPUT_MAIN].Rows[0]["ORDER_ID"].ToString());
                                oParms.Add(((int)CEnumerator.OperationType.Order).ToString());
                                oParms.Add(oDsOrder.Tables[C_INPUT_REMOVE_EMAIL_ADDRESS].Rows[i]["EMAIL_ADDRESS_ID"].ToString());
                                oParms.Add(((int)CEnumerator.UserAccessType.External).ToString()); // Permission type
                                oSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH,
                                    (int)CWRMSEnumerator.DEL_WINDOWS_ACCESS.SEC_EXTERNAL, oParms));
                                oSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH,
                                    (int)CWRMSEnumerator.DEL_WINDOWS_ACCESS.DEL_EXTERNAL, oParms));
                            }
                        }
                        // For each added contact, an ORDER_RESOURCES_EXT statement links the order
                        // to the EMAIL_ADDRESS_ID present in the request after ManageAddressBook.
                        if (oDsOrder.Tables[C_INPUT_ADD_EMAIL_ADDRESS] != null &&
                            oDsOrder.Tables[C_INPUT_ADD_EMAIL_ADDRESS].Rows.Count > 0)
                        {
                            for (int i = 0; i < oDsOrder.Tables[C_INPUT_ADD_EMAIL_ADDRESS].Rows.Count; i++)
                            {
                                oDsTempmax = new DataSet();
                                // The order ID comes from the request's OBJECT_ID, which was
                                // copied from the input's ORDER_ID above.
                                CSQLManager.MakeParm(ref oDsTempmax, InputManageResourceAddOrderResources.Order_Id, CEnumerator.DBManager.DataTypes.Int,
                                            oDsOrder.Tables[C_INPUT_MAIN].Rows[0]["OBJECT_ID"].ToString(),
                                            CEnumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref oDsTempmax, InputManageResourceRemoveOrderResources.Email_Address_Id, CEnumerator.DBManager.DataTypes.Int,
                                               oDsOrder.Tables[C_INPUT_ADD_EMAIL_ADDRESS].Rows[i]["EMAIL_ADDRESS_ID"].ToString(),
                                               CEnumerator.DBManager.DBOperators.Equal);
                                oSql.Add(CSQLManager.GetSQL(DBMembers.ORDER_RESOURCES_EXT, oDsTempmax));
                                // The ID is copied back by row index, which relies on the
                                // request's add rows staying in the same order as the input's
                                // external add rows. For example, input row 2 receives the ID held
                                // in request row 2.
                                oDsInput.Tables[C_ADD_ORDER_RESOURCES_EXTERNAL].Rows[i]["EMAIL_ADDRESS_ID"] = oDsOrder.Tables[C_INPUT_ADD_EMAIL_ADDRESS].Rows[i]["EMAIL_ADDRESS_ID"];
                            }
                        }
                    }
                    else
                    {
                        return iRetVal;
                    }
                }
                // An empty list means nothing was queued, and the method reports RC_NoChange. This
                // happens, for example, when the only input is update rows for non-manager users
                // with every cell DBNull.
                if (oSql.Count > 0)
                {
                    // ExecuteSQL receives every queued statement in one call. On failure,
                    // RC_Failure is returned and the mail, drive and cache steps below are
                    // skipped.
                    if (oDBManager.ExecuteSQL(oSql) == CEnumerator.ReturnCode.RC_Success)
                    {
                        iRetVal = CEnumerator.ReturnCode.RC_Success;
                    }
                    else
                    {
                        return iRetVal;
                    }
                    // Mail is considered only when at least one internal removal or addition
                    // queued an entry.
                    if (oEmailList != null && oEmailList.mailList != null && oEmailList.mailList.Count > 0)
                    {
                        oDsMailDetails = new DataSet();
                        // Sending requires FrameMailStructure to succeed and to produce at least
                        // one row in its first table. Otherwise the method continues without mail
                        // and without adding a message.
                        if (moCMail.FrameMailStructure(oEmailList, ref oDsMailDetails) == CEnumerator.ReturnCode.RC_Success
                            && oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                        {
                            oUtility = new CUtility(ref moBaton);
                            // The background task works on the baton returned by CopyBaton and on
                            // its own CMail, not on moBaton.
                            CBaton oBaton = oUtility.CopyBaton(moBaton);
                            oMailThread = new CMail(ref oBaton);
                            // The task is neither awaited nor stored, so the method returns
                            // without waiting for the send. Its outcome and exceptions are not
                            // seen here, and oDsMailDetails is captured by the lambda.
                            Task.Factory.StartNew(() =>
                            {
                                oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.Create, ref oDsMailDetails, true, true);
                            });
                        }
                    }
                    // && binds tighter than ||, so this reads as "either the remove table or the
                    // add table has rows". The tables are looked up by literal name here.
                    if (oDsInput.Tables["REMOVE_ORDER_RESOURCES"] != null && oDsInput.Tables["REMOVE_ORDER_RESOURCES"].Rows.Count > 0
                       || oDsInput.Tables["ADD_ORDER_RESOURCES"] != null && oDsInput.Tables["ADD_ORDER_RESOURCES"].Rows.Count > 0)
                    {
                        // A failed read of INTEGRATE_WRENCH_DRIVE adds an error message and
                        // returns. The batch has already run at this point, so iRetVal holds
                        // RC_Success, and only the drive and cache steps are skipped.
                        if (oDBManager.GetFieldValue(DBMembers.CONFIG_INTEGRATION, CConfigIntegration.INTEGRATE_WRENCH_DRIVE, ref iEmailProcessId) == CEnumerator.ReturnCode.RC_Failure)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NUCLEUS,
                            (int)CNMSEnumerator.MSG_NUCLEUS_WRENCH_DRIVE.MSG_INVALID_SERVER_ID, null),
                            CFileConstants.C_EMPTY, CEnumerator.iINVALID, CEnumerator.iINVALID,
                            CFileConstants.C_EMPTY, CEnumerator.iDEFAULT_PROC, null,
                            CEnumerator.MessageType.Error, null,
                            CEnumerator.ReturnCode.RC_Failure, null);
                            return iRetVal;
                        }
                        // Only YESNO.Yes turns the drive step on. Any other value goes straight on
                        // to the cache clear.
                        if (iEmailProcessId == (int)CEnumerator.YESNO.Yes)
                        {
                            oUtility = new CUtility(ref moBaton);
                            // Main rows and user-security rows for CreateWindowsAffectivityFlag
                            // are collected in this schema.
                            oDsWrenchDrive = oUtility.GetSchemaCreateWindowsAffectivityFlag();
                            if (oDsInput.Tables["REMOVE_ORDER_RESOURCES"] != null && oDsInput.Tables["REMOVE_ORDER_RESOURCES"].Rows.Count > 0)
                            {
                                for (int i = 0; i < oDsInput.Tables["REMOVE_ORDER_RESOURCES"].Rows.Count; i++)
                                {
                                    // Cleared before each lookup, so a lookup that leaves it unset
                                    // makes the row be skipped instead of reusing the previous
                                    // login's Windows name.
                                    sWindows_User_Name = string.Empty;
                                    oDsPMDet = new DataSet();
                                    CSQLManager.MakeParm(ref oDsPMDet, InputManageResourceRemoveOrderResources.Login_Name, CEnumerator.DBManager.DataTypes.String,
                                                  oDsInput.Tables["REMOVE_ORDER_RESOURCES"].Rows[i][InputManageResourceRemoveOrderResources.Login_Name].ToString(),
                                                  CEnumerator.DBManager.DBOperators.Equal);

                                    // A failed lookup adds an error message and returns. The batch
                                    // has already been executed, so iRetVal is RC_Success at this
                                    // point.
                                    if (oDBManager.GetFieldValue(DBMembers.USER_AUTHENTICATION_DETAILS, DBMembers.WINDOWS_USER_NAME, ref sWindows_User_Name, oDsPMDet) == CEnumerator.ReturnCode.RC_Failure)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NUCLEUS,
                                        (int)CNMSEnumerator.MSG_NUCLEUS_WRENCH_DRIVE.MSG_INVALID_SERVER_ID, null),
                                        CFileConstants.C_EMPTY, CEnumerator.iINVALID, CEnumerator.iINVALID,
                                        CFileConstants.C_EMPTY, CEnumerator.iDEFAULT_PROC, null,
                                        CEnumerator.MessageType.Error, null,
                                        CEnumerator.ReturnCode.RC_Failure, null);
                                        return iRetVal;
                                    }
                                    // Users without a Windows user name get no drive rows. For the
                                    // others, LOGIN_ID is read from USER_MSTR by the same login
                                    // name.
                                    if (sWindows_User_Name != null && sWindows_User_Name.Trim().Length > 0)
                                    {
                                        oDsPMDet = new DataSet();
                                        CSQLManager.MakeParm(ref oDsPMDet, InputManageResourceRemoveOrderResources.Login_Name, CEnumerator.DBManager.DataTypes.String,
                                                  oDsInput.Tables["REMOVE_ORDER_RESOURCES"].Rows[i][InputManageResourceRemoveOrderResources.Login_Name].ToString(),
                                                  CEnumerator.DBManager.DBOperators.Equal);
                                        if (oDBManager.GetFieldValue(DBMembers.USER_MSTR, DBMembers.LOGIN_ID, ref iDrive_Login_Id, oDsPMDet) == CEnumerator.ReturnCode.RC_Failure)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NUCLEUS,
                                            (int)CNMSEnumerator.MSG_NUCLEUS_WRENCH_DRIVE.MSG_INVALID_SERVER_ID, null),
                                            CFileConstants.C_EMPTY, CEnumerator.iINVALID, CEnumerator.iINVALID,
                                            CFileConstants.C_EMPTY, CEnumerator.iDEFAULT_PROC, null,
                                            CEnumerator.MessageType.Error, null,
                                            CEnumerator.ReturnCode.RC_Failure, null);
                                            return iRetVal;
                                        }
                                        // Each qualifying login adds a main row and a
                                        // user-security row that share PROCESS_ID i + 1, its
                                        // 1-based position in the input table. For example, the
                                        // third removed login gets PROCESS_ID 3 in both, and a
                                        // skipped login leaves a gap in the numbering.
                                        oDrInputRes = oDsWrenchDrive.Tables[C_INPUT_MAIN].NewRow();
                                        oDrInputRes["PROCESS_ID"] = i + 1;
                                        oDrInputRes["OBJECT_ID"] = iOrder_ID;
                                        oDrInputRes["OBJECT_TYPE"] = (int)CEnumerator.ObjectType.Order;
                                        oDrInputRes["SERVER_ID"] = moBaton.iServerId;
                                        oDsWrenchDrive.Tables[C_INPUT_MAIN].Rows.Add(oDrInputRes);
                                        // OPERATION_TYPE is remove here; the addition loop below
                                        // writes add instead.
                                        oDrInputRes = oDsWrenchDrive.Tables[C_INPUT_USER_SECURITY].NewRow();
                                        oDrInputRes["PROCESS_ID"] = i + 1;
                                        oDrInputRes["LOGIN_ID"] = iDrive_Login_Id;
                                        oDrInputRes["OPERATION_TYPE"] = (int)CEnumerator.MasterOperationTypes.remove;
                                        oDsWrenchDrive.Tables[C_INPUT_USER_SECURITY].Rows.Add(oDrInputRes);
                                    }
                                }
                            }
                            // Additions mirror the removal loop: same lookups, same early returns
                            // on failure, same paired rows, but with OPERATION_TYPE add.
                            if (oDsInput.Tables["ADD_ORDER_RESOURCES"] != null && oDsInput.Tables["ADD_ORDER_RESOURCES"].Rows.Count > 0)
                            {
                                for (int i = 0; i < oDsInput.Tables["ADD_ORDER_RESOURCES"].Rows.Count; i++)
                                {
                                    sWindows_User_Name = string.Empty;
                                    oDsPMDet = new DataSet();
                                    CSQLManager.MakeParm(ref oDsPMDet, InputManageResourceAddOrderResources.Login_Name, CEnumerator.DBManager.DataTypes.String,
                                                  oDsInput.Tables["ADD_ORDER_RESOURCES"].Rows[i][InputManageResourceAddOrderResources.Login_Name].ToString(),
                                                  CEnumerator.DBManager.DBOperators.Equal);
                                    // A failed lookup returns after the batch has already run, as
                                    // in the removal loop.
                                    if (oDBManager.GetFieldValue(DBMembers.USER_AUTHENTICATION_DETAILS, DBMembers.WINDOWS_USER_NAME, ref sWindows_User_Name, oDsPMDet) == CEnumerator.ReturnCode.RC_Failure)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NUCLEUS,
                                        (int)CNMSEnumerator.MSG_NUCLEUS_WRENCH_DRIVE.MSG_INVALID_SERVER_ID, null),
                                        CFileConstants.C_EMPTY, CEnumerator.iINVALID, CEnumerator.iINVALID,
                                        CFileConstants.C_EMPTY, CEnumerator.iDEFAULT_PROC, null,
                                        CEnumerator.MessageType.Error, null,
                                        CEnumerator.ReturnCode.RC_Failure, null);
                                        return iRetVal;
                                    }
                                    if (sWindows_User_Name != null && sWindows_User_Name.Trim().Length > 0)
                                    {
                                        oDsPMDet = new DataSet();
                                        CSQLManager.MakeParm(ref oDsPMDet, InputManageResourceAddOrderResources.Login_Name, CEnumerator.DBManager.DataTypes.String,
                                                  oDsInput.Tables["ADD_ORDER_RESOURCES"].Rows[i][InputManageResourceAddOrderResources.Login_Name].ToString(),
                                                  CEnumerator.DBManager.DBOperators.Equal);
                                        if (oDBManager.GetFieldValue(DBMembers.USER_MSTR, DBMembers.LOGIN_ID, ref iDrive_Login_Id, oDsPMDet) == CEnumerator.ReturnCode.RC_Failure)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NUCLEUS,
                                            (int)CNMSEnumerator.MSG_NUCLEUS_WRENCH_DRIVE.MSG_INVALID_SERVER_ID, null),
                                            CFileConstants.C_EMPTY, CEnumerator.iINVALID, CEnumerator.iINVALID,
                                            CFileConstants.C_EMPTY, CEnumerator.iDEFAULT_PROC, null,
                                            CEnumerator.MessageType.Error, null,
                                            CEnumerator.ReturnCode.RC_Failure, null);
                                            return iRetVal;
                                        }
                                        // The PROCESS_ID numbering for this loop again starts at
                                        // 1, following the row's position in the add table.
                                        oDrInputRes = oDsWrenchDrive.Tables[C_INPUT_MAIN].NewRow();
                                        oDrInputRes["PROCESS_ID"] = i + 1;
                                        oDrInputRes["OBJECT_ID"] = iOrder_ID;
                                        oDrInputRes["OBJECT_TYPE"] = (int)CEnumerator.ObjectType.Order;
                                        oDrInputRes["SERVER_ID"] = moBaton.iServerId;
                                        oDsWrenchDrive.Tables[C_INPUT_MAIN].Rows.Add(oDrInputRes);
                                        oDrInputRes = oDsWrenchDrive.Tables[C_INPUT_USER_SECURITY].NewRow();
                                        oDrInputRes["PROCESS_ID"] = i + 1;
                                        oDrInputRes["LOGIN_ID"] = iDrive_Login_Id;
                                        oDrInputRes["OPERATION_TYPE"] = (int)CEnumerator.MasterOperationTypes.add;
                                        oDsWrenchDrive.Tables[C_INPUT_USER_SECURITY].Rows.Add(oDrInputRes);
                                    }
                                }
                            }
                            // CreateWindowsAffectivityFlag is called only when the schema's first
                            // table received rows. Its return code is not checked, so it does not
                            // affect iRetVal.
                            if (oDsWrenchDrive != null && oDsWrenchDrive.Tables.Count > 0 && oDsWrenchDrive.Tables[0].Rows.Count > 0)
                            {
                                oUtility.CreateWindowsAffectivityFlag(ref oDsWrenchDrive);
                            }
                        }

                    }
                    // Runs after every successful batch whose removals or additions recorded a
                    // user, whether or not the drive step produced anything.
                    if (liUserId != null && liUserId.Count() > 0)
                    {
                        // Any exception from the cache clear is swallowed, so it can neither
                        // change iRetVal nor add a message.
                        try
                        {
                            CPersonalFolder oCPF = new CPersonalFolder(ref moBaton);
                            oCPF.ClearPersonalFolderStructureUserCache(liUserId);
                        }
                        catch
                        { }
                    }
                }
                else
                {
                    // No statements were queued, so neither the database, mail, drive nor cache
                    // steps ran.
                    iRetVal = CEnumerator.ReturnCode.RC_NoChange;
                }

            }
            catch (Exception ex)
            {
                // Any exception, including the NucleusException from the input check, is reported
                // as MSG_UNEXPECTED_ERROR with the exception text as its parameter. iRetVal is
                // left unchanged, so an exception raised after a successful ExecuteSQL still
                // returns RC_Success alongside this message.
                lsMessageParameters = new List<string>();
                lsMessageParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RESOURCE,
                    (int)CMSgEnumerator.MSG_RESOURCE_MANAGEMENT.MSG_UNEXPECTED_ERROR, lsMessageParameters),
                    CFileConstants.C_EMPTY, CEnumerator.iINVALID, CEnumerator.iINVALID,
                    CFileConstants.C_EMPTY, CEnumerator.iDEFAULT_PROC, null,
                    CEnumerator.MessageType.Error, null,
                    CEnumerator.ReturnCode.RC_Failure, null);
            }
            finally
            {
                // Ends the diagnosis on every path. The null assignments that follow only drop
                // local references.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oParms = null;
                oSql = null;
                sFields = null;
                oDBManager = null;
                oDsUser = null;
                oDsTempmax = null;
                oUtility = null;
                oDsPMDet = null;
                lsMessageParameters = null;
            }
            // Reached after normal completion or a caught exception. Early returns inside the try
            // leave directly once the finally block has run.
            return iRetVal;
        }
        #endregion
    }
}
