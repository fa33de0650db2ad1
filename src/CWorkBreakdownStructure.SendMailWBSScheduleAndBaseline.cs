/*
 * Builds and queues a notification mail telling an order's resources that a WBS has been scheduled
 * and baselined. One database call fetches two result sets, the WBS details and the order
 * resources' login names. These feed a subject line and an HTML body with a name/value table. The
 * mail component then supplies an input schema, which is filled with one main row and one
 * recipient row per login before the mail operation is submitted. Failures are reported through
 * moBaton.Messages, and the return code stays at general exception unless every step succeeds.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_DataContract;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// send mail to the order resources regarding WBS schedule and baseline
        /// </summary>
        /// <param name="iWBSId">WBS whose schedule and baseline is announced</param>
        /// <param name="iOrderId">order whose resources receive the mail</param>
        private CEnumerator.ReturnCode SendMailWBSScheduleAndBaseline(int iWBSId, int iOrderId)
        {
            CDiagnostics oDiagonostics = new CDiagnostics(ref moBaton);
            CTools oTools;
            CMail oMail;
            // Starting at RetGenException means every early return and the catch path report
            // failure; only the assignment after the mail operation sets success.
            CEnumerator.ReturnCode lReturnCode = CEnumerator.ReturnCode.RetGenException;
            DataSet oDataSet = null;
            DataSet oInputDataset = null;
            DataRow dr;
            DataTable dtResult = null;

            List<string> lsMessage = null;
            List<string> lArguments = null;
            List<string> lArgumentList = null;
            string strMessage = string.Empty;
            string strSubject = string.Empty;
            try
            {
                oDiagonostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.InsideMethod);

                // Zero and negative ids are rejected before any database or mail object is
                // created.
                if (iWBSId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SysWBS, 2));
                    return lReturnCode;
                }
                CDBManager oDbManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                oMail = new CMail(ref moBaton);

                lArgumentList = new List<string>();
                lArguments = new List<string>();
                lArguments.Add(iWBSId.ToString());
                // The order of entries in lArgumentList fixes the table indexes used below: table
                // 0 holds the WBS info restricted to four columns, table 1 holds the resource
                // login names.
                lArgumentList.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.SysWBS, (int)CEnumerator.WBSSQL.WBS_INFO, lArguments), "ORDER_DESCRIPTION,ORDER_NO,WBS_NAME,WBS_REF_NO"));
                lArguments = new List<string>();
                lArguments.Add(iOrderId.ToString());
                lArgumentList.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.SysOrder, (int)CEnumerator.OrderSQL.GetOrdrResource, lArguments), "LOGIN_NAME"));

                // Both queries go through a single GetData call, and the code expects the tables
                // back in the same order as the queries.
                oDataSet = oDbManager.GetData(lArgumentList, false);
                // Fewer than two tables means the dataset cannot be read by index below, so the
                // method stops with a mail-module message.
                if (oDataSet == null || oDataSet.Tables.Count < 2)
                {
                    lReturnCode = CEnumerator.ReturnCode.RetGenException;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SysMail, 26));
                    return lReturnCode;
                }

                // CHECK PROJECT AND RESOURCES
                if (oDataSet.Tables[0].Rows.Count < 1 || oDataSet.Tables[1].Rows.Count < 1)
                {
                    lReturnCode = CEnumerator.ReturnCode.RetGenException;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SysWBS, 558));
                    return lReturnCode;
                }

                // Only the first WBS row is used; for example, a WBS named Design gives the
                // subject "The WBS (Design) is scheduled and baselined".
                strSubject = "The WBS (" + oDataSet.Tables[0].Rows[0][CSQLManager.WBS_NAME].ToString() + ") is scheduled and baselined";

                lsMessage = new List<string>();
                lsMessage.Add("<p>The following WBS is scheduled and baselined  </p>");
                
                // The two-column table holds four fixed rows: project, WBS name, the logged-in
                // user from moBaton, and the current time from GetDate.
                dtResult = new DataTable();
                dtResult.Columns.Add("Name");
                dtResult.Columns.Add("Result");
                dtResult.Rows.Add("Project", oDataSet.Tables[0].Rows[0]["ORDER_DESCRIPTION"].ToString());
                dtResult.Rows.Add("WBS Name", oDataSet.Tables[0].Rows[0][CSQLManager.WBS_NAME].ToString());
                dtResult.Rows.Add("Scheduled and Baselined by", moBaton.msLoginName);
                dtResult.Rows.Add("Scheduled and Baselined on", oTools.GetDate(CEnumerator.TimeAccuracy.NanoSec, true));

                lsMessage.Add(oTools.CreateHTMLTable(dtResult));
                // AlignText merges the intro paragraph and the rendered HTML table into the single
                // body string.
                strMessage = oTools.AlignText(lsMessage);

                // OPEN INPUT DATASETS TO ADD RECORDS
                oInputDataset = new DataSet();
                // The schema supplies the INPUT_MAIN and INPUT_MAIL_RECIPIENTS_INTERNAL tables, so
                // it must load before any row is created.
                if (oMail.GetInputSchema(CEnumerator.Mail.Operations.NewMailMessage, ref oInputDataset) != CEnumerator.ReturnCode.RetSuccess)
                {
                    lReturnCode = CEnumerator.ReturnCode.RetGenException;
                    return lReturnCode;
                }

                //MAIL BODY
                dr = oInputDataset.Tables[CSQLManager.INPUT_MAIN].NewRow();
                // PROCESS_ID 1 appears on the main row and on every recipient row.
                dr[CSQLManager.PROCESS_ID] = 1;
                dr[CSQLManager.SUBJECT] = strSubject;
                dr[CSQLManager.MESSAGE] = strMessage;
                dr[CSQLManager.OBJECT_ID] = iWBSId;
                dr[CSQLManager.OBJECT_TYPE] = ((int)CEnumerator.ObjectType.WorkBreakdownStructure).ToString();
                dr[CSQLManager.PRIORITY] = 0;     //DEFAULT
                dr[CSQLManager.OPERATION_ID] = ((int)CEnumerator.Mail.Operations.UpdateAppointmentRecipientsMailMessage).ToString();     //UPDATE APPOINTMENT RECIPIENTS
                dr[CSQLManager.EXT_MAIL_TYPE] = ((int)CEnumerator.MailType.Outlook).ToString();
                oInputDataset.Tables[CSQLManager.INPUT_MAIN].Rows.Add(dr);
                oInputDataset.AcceptChanges();

                // MAIL RECIPIENTS TYPE
                for (int i = 0; i < oDataSet.Tables[1].Rows.Count; i++)
                {
                    dr = oInputDataset.Tables[CSQLManager.INPUT_MAIL_RECIPIENTS_INTERNAL].NewRow();
                    dr[CSQLManager.PROCESS_ID] = 1;
                    dr[CSQLManager.LOGIN_NAME] = oDataSet.Tables[1].Rows[i][CSQLManager.LOGIN_NAME].ToString();
                    dr[CSQLManager.MAIL_MODE] = (int)CEnumerator.MailMode.To;
                    oInputDataset.Tables[CSQLManager.INPUT_MAIL_RECIPIENTS_INTERNAL].Rows.Add(dr);
                    oInputDataset.AcceptChanges();
                }

                //ADD 
                if (oMail.MailOperations(CEnumerator.Mail.Operations.NewMailMessage, ref oInputDataset, true) == CEnumerator.ReturnCode.RetGenException)
                {
                    lReturnCode = CEnumerator.ReturnCode.RetGenException;
                    return lReturnCode;
                }
                lReturnCode = CEnumerator.ReturnCode.RetSuccess;
            }
            catch (Exception exc)
            {
                // The exception text is passed as an argument to message 1 of the WBS module, and
                // the return code remains RetGenException.
                lArguments = new List<string>();
                lArguments.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SysWBS, 1, lArguments));
            }
            finally
            {
                // The exit diagnosis runs on every path, including the early returns inside the
                // try block.
                oDiagonostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.InsideMethodExit);

                oDiagonostics = null;
                oTools = null;
                oMail = null;
                oInputDataset = null;
                oDataSet = null;
                dr = null;
                strMessage = null;
                lArguments = null;
                lArgumentList = null;
                oDataSet = null;
                dr = null;
                lsMessage = null;
                lArguments = null;
                lArgumentList = null;
                lsMessage = null;
                strMessage = null;
                strMessage = null;
                strSubject = null;
                dtResult = null;
            }
        
            // Reached after normal completion or after the catch; the early returns leave the
            // method before this line.
            return lReturnCode;            
        }
    }
}
