/*
 * Stored-procedure access for mail replies and external mail results. getMailReplyPostInfo runs
 * the reply-post procedure, then inserts one external reply row for each row of its third result
 * table. saveExterResult writes each ResultExtObj through one of two procedures, chosen by whether
 * a stage is set, and reports true only if every call succeeded. saveSASToken stores a
 * document-sharing token and throws when the procedure reports failure. The two read-and-write
 * methods call DBCommit before running any procedure.
 */
using System;
using System.Collections.Generic;
using Wrench_DataContract.Mail;
using System.Data;
using System.Data.SqlClient;
using Wrench_Utilities;

namespace Wrench_SQLBank.ProcessManager
{ 
    public partial class CMailReplyDA : CActionDA
    {
        /// <summary>
        /// Runs pr_wr_post_mail_reply with the given instance, stage, routing, field and reply
        /// values. The third table of the returned dataset lists the rows to insert as external
        /// mail replies.
        /// </summary>
        public static DataSet getMailReplyPostInfo(string processinstanceid
            , int stageid, string configstageid, string routingid
            , string configassociationobjecttype, string fieldnamestringxml
            , string externalemailid, string slno, int actionid, int logInfoid
            , out MailReplyOutput mailOutObj)
        {
            string proc_name = "pr_wr_post_mail_reply";
            DBCommit();
            // mailOutObj is set to a fresh MailReplyOutput before the query runs.
            mailOutObj = new MailReplyOutput();

            DataSet tempDs = new DataSet();

            SqlParameter[] sqlparam = new SqlParameter[12];
            sqlparam[0] = new SqlParameter("@I_PROCESS_INSTANCE_ID", processinstanceid);
            sqlparam[1] = new SqlParameter("@I_STAGE_ID", stageid);
            sqlparam[2] = new SqlParameter("@I_CONFIG_STAGE_ID", configstageid);
            sqlparam[3] = new SqlParameter("@I_ROUTING_ID", routingid);
            sqlparam[4] = new SqlParameter("@I_CONFIG_ASSOCIATION_OBJECT_TYPE", configassociationobjecttype);
            sqlparam[5] = new SqlParameter("@I_FIELD_NAME_STRING_XML", fieldnamestringxml);
            // The connected user id is always sent as an empty string.
            sqlparam[6] = new SqlParameter("@I_CONNECTED_USER_ID", "");
            sqlparam[7] = new SqlParameter("@I_EXTERNAL_EMAIL_ID", externalemailid);
            sqlparam[8] = new SqlParameter("@I_SL_NO", slno);
            sqlparam[9] = new SqlParameter("@I_ACTION_ID", actionid);
            sqlparam[10] = new SqlParameter("@I_LOGINFO_ID", logInfoid);

            // The structured output parameter takes the last slot, index 11, after the eleven
            // inputs.
            SqlParameter o_cursor = new SqlParameter("@O_CURSOR_MAIL_PERFORMER", SqlDbType.Structured);
            o_cursor.Direction = ParameterDirection.Output;
            sqlparam[11] = o_cursor;

            DataSet ds = CommonDA.ExecuteSPDS_Slave(proc_name, sqlparam);
            // A null dataset skips the inserts. A non-null one must hold at least three tables, or
            // reading Tables[2] throws.
            if (ds != null && ds.Tables[2].Rows.Count > 0)
            {
                proc_name = "pr_wr_insert_ext_mail_reply";
                foreach (DataRow dr in ds.Tables[2].Rows)
                {
                    // A new 20-slot array is built for each row. Most values come from the row;
                    // the config stage, routing, action and log-info ids repeat the method's own
                    // arguments.
                    sqlparam = new SqlParameter[20];
                    sqlparam[0] = new SqlParameter("@I_PROCESS_INSTANCE_ID", dr.Field<string>("PROCESS_INSTANCE_ID"));
                    sqlparam[1] = new SqlParameter("@I_RUN_ID", dr.Field<int>("RUN_ID"));
                    sqlparam[2] = new SqlParameter("@I_PROCESS_ID", dr.Field<int>("PROCESS_ID"));
                    sqlparam[3] = new SqlParameter("@I_MAIL_MODE", dr.Field<int>("MAIL_MODE"));
                    sqlparam[4] = new SqlParameter("@I_STAGE_ID", dr.Field<int>("STAGE_ID"));
                    sqlparam[5] = new SqlParameter("@I_RECIPIENT_USERID", dr.Field<string>("RECIPIENT_USERID"));
                    sqlparam[6] = new SqlParameter("@I_REGISTRATION_TOKEN", dr.Field<string>("REGISTRATION_TOKEN"));
                    sqlparam[7] = new SqlParameter("@I_MAIL_CONTENT", dr.Field<string>("MAIL_CONTENT"));
                    sqlparam[8] = new SqlParameter("@I_MAIL_SUBJECT", dr.Field<string>("MAIL_SUBJECT"));
                    sqlparam[9] = new SqlParameter("@I_FROM_USER", dr.Field<string>("FROM_USER"));
                    sqlparam[10] = new SqlParameter("@I_MAIL_TO", dr.Field<string>("MAIL_TO"));
                    sqlparam[11] = new SqlParameter("@I_MAIL_CC", dr.Field<string>("MAIL_CC"));
                    sqlparam[12] = new SqlParameter("@I_MAIL_BCC", dr.Field<string>("MAIL_BCC"));
                    sqlparam[13] = new SqlParameter("@I_MAIL_ID", dr.Field<string>("MAIL_ID"));
                    sqlparam[14] = new SqlParameter("@I_APPROVER", dr.Field<int>("APPROVER"));
                    sqlparam[15] = new SqlParameter("@I_CONFIG_STAGE_ID", configstageid);
                    sqlparam[16] = new SqlParameter("@I_ROUTING_ID", routingid);
                    sqlparam[17] = new SqlParameter("@I_PROC_NAME", dr.Field<string>("PROC_NAME"));
                    sqlparam[18] = new SqlParameter("@I_ACTION_ID", actionid);
                    sqlparam[19] = new SqlParameter("@I_LOGINFO_ID", logInfoid);

                    // The inserts run one at a time with no result check, so a failed insert stops
                    // the loop with an exception and the dataset is not returned.
                    CommonDA.ExecuteSP_Slave(proc_name, sqlparam);
                }
            }
            // The returned dataset is the procedure's result, with the inserts already applied.
            return ds;
        }

        /// <summary>
        /// Writes each ResultExtObj of the result and returns true only when every procedure call
        /// reports success. A MAIL_TYPE other than 1 or 2 runs no procedure and returns true, as
        /// does an empty resultExtObj.
        /// </summary>
        public static bool saveExterResult(MailReplyOutput result)
        {
            string proc_name = "";
            DBCommit();
            List<(bool, Exception)> res = new List<(bool, Exception)>();

            if (result.MAIL_TYPE == 2)
            {
                // A positive STAGE_ID selects the wait-mail procedure with its @P_ parameters;
                // otherwise the plain external-mail insert with its @I_ parameters runs.
                if (result.STAGE_ID > 0)
                {
                    proc_name = "pr_wr_insert_wait_ext_mail";

                    foreach (ResultExtObj obj in result.resultExtObj)
                    {
                        SqlParameter[] sqlparam = new SqlParameter[9];
                        sqlparam[0] = new SqlParameter("@P_PROCESS_ID", obj.PROCESS_ID);
                        sqlparam[1] = new SqlParameter("@P_RECIPIENT_USERID", obj.RECIPIENT_USERID);
                        sqlparam[2] = new SqlParameter("@P_MAIL_ID", obj.MAIL_ID);
                        // For MAIL_TYPE 2 the stage comes from each entry, while the MAIL_TYPE 1
                        // branch below uses result.STAGE_ID for all entries.
                        sqlparam[3] = new SqlParameter("@P_STAGE_ID", obj.STAGE_ID);
                        sqlparam[4] = new SqlParameter("@P_MAIL_TYPE", obj.MAIL_TYPE);
                        sqlparam[5] = new SqlParameter("@P_APPROVER", obj.APPROVER);
                        sqlparam[6] = new SqlParameter("@P_PROC_NAME", obj.PROC_NAME);
                        sqlparam[7] = new SqlParameter("@P_REGISTRATION_TOKEN", obj.REGISTRATION_TOKEN);

                        res.Add(CommonDA.ExecuteSP(proc_name, sqlparam));
                    }
                }
                else
                {
                    proc_name = "pr_wr_insert_ext_mail";
                    foreach (ResultExtObj obj in result.resultExtObj)
                    {
                        SqlParameter[] sqlparam = new SqlParameter[9];
                        sqlparam[0] = new SqlParameter("@I_PROCESS_INSTANCE_ID", obj.PROCESS_INSTANCE_ID);
                        sqlparam[1] = new SqlParameter("@I_PROCESS_ID", obj.PROCESS_ID);
                        // The entry's MAIL_TYPE is passed as the mail mode.
                        sqlparam[2] = new SqlParameter("@I_MAIL_MODE", obj.MAIL_TYPE);
                        sqlparam[3] = new SqlParameter("@I_RECIPIENT_USERID", obj.RECIPIENT_USERID);
                        sqlparam[4] = new SqlParameter("@I_REGISTRATION_TOKEN", obj.REGISTRATION_TOKEN);
                        sqlparam[5] = new SqlParameter("@I_MAIL_CONTENT", obj.MAIL_CONTENT);
                        sqlparam[6] = new SqlParameter("@I_MAIL_SUBJECT", obj.MAIL_SUBJECT);
                        sqlparam[7] = new SqlParameter("@I_FROM_USER", obj.FROM_USER);
                        sqlparam[8] = new SqlParameter("@I_MAIL_ID", obj.MAIL_ID);

                        res.Add(CommonDA.ExecuteSP(proc_name, sqlparam));
                    }
                }
            }
            else if(result.MAIL_TYPE == 1)
            {
                if (result.STAGE_ID > 0)
                {
                    proc_name = "pr_wr_insert_wait_ext_mail";
                    foreach (ResultExtObj obj in result.resultExtObj)
                    {
                        SqlParameter[] sqlparam = new SqlParameter[9];
                        sqlparam[0] = new SqlParameter("@P_PROCESS_ID", obj.PROCESS_ID);
                        sqlparam[1] = new SqlParameter("@P_RECIPIENT_USERID", obj.RECIPIENT_USERID);
                        sqlparam[2] = new SqlParameter("@P_MAIL_ID", obj.MAIL_ID);
                        // Here every entry gets the parent result's stage, unlike the per-entry
                        // stage in the MAIL_TYPE 2 branch.
                        sqlparam[3] = new SqlParameter("@P_STAGE_ID", result.STAGE_ID);
                        sqlparam[4] = new SqlParameter("@P_MAIL_TYPE", obj.MAIL_TYPE);
                        sqlparam[5] = new SqlParameter("@P_APPROVER", obj.APPROVER);
                        sqlparam[6] = new SqlParameter("@P_PROC_NAME", obj.PROC_NAME);
                        sqlparam[7] = new SqlParameter("@P_REGISTRATION_TOKEN", obj.REGISTRATION_TOKEN);

                        res.Add(CommonDA.ExecuteSP(proc_name, sqlparam));
                    }
                }
                else
                {
                    proc_name = "pr_wr_insert_ext_mail";
                    foreach (ResultExtObj obj in result.resultExtObj)
                    {
                        SqlParameter[] sqlparam = new SqlParameter[9];
                        sqlparam[0] = new SqlParameter("@I_PROCESS_INSTANCE_ID", obj.PROCESS_INSTANCE_ID);
                        sqlparam[1] = new SqlParameter("@I_PROCESS_ID", obj.PROCESS_ID);
                        sqlparam[2] = new SqlParameter("@I_MAIL_MODE", obj.MAIL_TYPE);
                        sqlparam[3] = new SqlParameter("@I_RECIPIENT_USERID", obj.RECIPIENT_USERID);
                        sqlparam[4] = new SqlParameter("@I_REGISTRATION_TOKEN", obj.REGISTRATION_TOKEN);
                        sqlparam[5] = new SqlParameter("@I_MAIL_CONTENT", obj.MAIL_CONTENT);
                        sqlparam[6] = new SqlParameter("@I_MAIL_SUBJECT", obj.MAIL_SUBJECT);
                        sqlparam[7] = new SqlParameter("@I_FROM_USER", obj.FROM_USER);
                        sqlparam[8] = new SqlParameter("@I_MAIL_ID", obj.MAIL_ID);
                        
                        res.Add(CommonDA.ExecuteSP(proc_name, sqlparam));
                    }
                }
            }
            var success = true;
            // Only the success flag is combined; the exceptions in the tuples are dropped.
            // Example: results true, false, true give false.
            foreach(var (da1, da2) in res)
            {
                success &= da1;
            }
            return success;
        }

        /// <summary>
        /// Stores a document-sharing token for a file path. It returns without a call when the
        /// path, token or storage type is null, empty or whitespace.
        /// </summary>
        public static void saveSASToken(string filePath, string docToken, DateTime docCreatedDate, string storageType)
        {
            string proc_name = "pr_wr_save_docsharing_sas_token";

            if (string.IsNullOrWhiteSpace(filePath) || string.IsNullOrWhiteSpace(docToken) || docCreatedDate == null
                || string.IsNullOrWhiteSpace(storageType))
                return;

            SqlParameter[] sqlparam = new SqlParameter[4];
            sqlparam[0] = new SqlParameter("@O_DOCFILE_PATH", filePath);
            sqlparam[1] = new SqlParameter("@p_hash_key", docToken);
            sqlparam[2] = new SqlParameter("@p_hash_date", docCreatedDate);
            sqlparam[3] = new SqlParameter("@P_STORAGE_TYPE", storageType);

            (bool, Exception) res = CommonDA.ExecuteSP(proc_name, sqlparam);
            // A failed call throws InvalidOperationException, with the procedure's exception as
            // the inner exception.
            if (!res.Item1)
                throw new InvalidOperationException("Saving the document sharing token failed.", res.Item2);
        }
    }
}
