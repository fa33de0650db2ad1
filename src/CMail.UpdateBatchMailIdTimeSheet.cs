/*
 * Groups the rows of the SUBMIT_DTL table by recipient and gives each recipient with more than one
 * row a shared batch mail id. The id is stored in a BATCH_MAIL_ID column of the input and, through
 * one SQL update per mail, in the database. Ids come from GetNextId and statements from TIMESHEET
 * SQL template 1003. All statements run in a single ExecuteSQL call after the loop. Errors go to
 * moBaton.Messages with a Failure return code.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_DataContract;
using Wrench_MessageBank;
using Microsoft.Exchange.WebServices.Data;
using System.Web.Services.Description;
using Microsoft.CSharp;
using Wrench_Radar;

namespace PelvaNix
{
    public partial class CMail
    {
        public CEnumerator.ReturnCode UpdateBatchMailIdTimeSheet(ref DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            CEnumerator.ReturnCode eRc = CEnumerator.ReturnCode.Failure;
            DataSet oDs = null;
            List<string> sSQLs;
            string sRecipient = string.Empty;
            int nBatchId = -1;
            int nMailId = -1;
            DataRow[] oDrs = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // Either MAIL_IDS or MAIL_ID is enough, and the row loop prefers MAIL_IDS when
                // both exist. RECIPIENTS is not checked, so if it is absent the Field call below
                // throws and the catch returns Failure.
                if (oDsInput == null || oDsInput.Tables.Count <= 0 || !oDsInput.Tables.Contains("SUBMIT_DTL") || (!oDsInput.Tables["SUBMIT_DTL"].Columns.Contains("MAIL_IDS") && !oDsInput.Tables["SUBMIT_DTL"].Columns.Contains("MAIL_ID")))
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESHEET, 2));
                    return CEnumerator.ReturnCode.Failure;
                }
                sRecipient = string.Empty;
                // Rows whose RECIPIENTS is null are left out here, so they never receive a batch
                // id.
                string[] recipientToBeUpdated = oDsInput.Tables["SUBMIT_DTL"].AsEnumerable().Where(row => row.Field<string>("RECIPIENTS") != null).Select(row => row.Field<string>("RECIPIENTS")).Distinct().ToArray();
                sSQLs = new List<string>();
                if (!oDsInput.Tables["SUBMIT_DTL"].Columns.Contains("BATCH_MAIL_ID"))
                {
                    oDsInput.Tables["SUBMIT_DTL"].Columns.Add("BATCH_MAIL_ID", typeof(int));
                }
                for (int i = 0; i < recipientToBeUpdated.Length; i++)
                {
                    // A new id is drawn for every distinct recipient, including those whose single
                    // row is then left unchanged.
                    nBatchId = GetNextId(CEnumerator.Mail.Identifier.BatchMail, 1);
                    oDrs = null;
                    // Single quotes are doubled so the recipient can sit inside a quoted
                    // DataTable.Select filter literal.
                    oDrs = oDsInput.Tables["SUBMIT_DTL"].Select("RECIPIENTS = '" + recipientToBeUpdated[i].Replace("'", "''") + "'");

                        // For example, rows for A, A and B give both A rows one id, while B's
                        // BATCH_MAIL_ID stays DBNull.
                        if (oDrs.Length > 1)
                        {
                            for (int j = 0; j < oDrs.Length; j++)
                            {
                                oDrs[j]["BATCH_MAIL_ID"] = nBatchId;
                                // If the value is not an integer, TryParse sets nMailId to 0 and
                                // the update is still queued with that id.
                                int.TryParse(oDrs[j][oDrs[j].Table.Columns.Contains("MAIL_IDS") ? "MAIL_IDS" : "MAIL_ID"].ToString(), out nMailId);

                                oDs = new DataSet();
                                CSQLManager.MakeParm(ref oDs, "BATCH_MAIL_ID", CEnumerator.DBManager.DataTypes.Int, nBatchId.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                            List<string> lSetValues = new List<string>();
                                // The SET clause goes first and the mail id second; this order
                                // must match what template 1003 expects.
                                lSetValues.Add(CSQLManager.GetSetStatement(this.moBaton.clientTimeZone, oDs));
                                lSetValues.Add(nMailId.ToString());
                                sSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.TIMESHEET, 1003, lSetValues));
                            }
                    }
                }
                // The new BATCH_MAIL_ID values are accepted before the database write, so they
                // stay in the input even if that write fails.
                oDsInput.AcceptChanges();
                if (sSQLs.Count > 0)
                {
                    // Nothing is executed when no recipient has two or more rows.
                    if (new CDBManager(ref this.moBaton).ExecuteSQL(sSQLs) != CEnumerator.ReturnCode.Success)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SYSTEM, 26));
                        return CEnumerator.ReturnCode.Failure;
                    }
                }
                eRc = CEnumerator.ReturnCode.Success;
                return eRc;
            }
            catch (Exception ex)
            {
                this.moBaton.Messages.Add(ex.Message);
                eRc = CEnumerator.ReturnCode.Failure;
                return eRc;
            }
            finally
            {
                // The exit diagnosis runs on every return path, including the early validation
                // failure.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDs = null;
                oDrs = null;
                oDiag = null;
                sSQLs = null;
                sRecipient = string.Empty;
            }
        }
    }
}
