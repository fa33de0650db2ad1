/*
 * Records the outcome of a vendor prequalification request. It validates the request and reads the
 * header row for the vendor name and template file id. For each detail entry it writes the
 * property scores, reads back a consolidated score and stores it with the status, logs the result
 * and adds approve or reject mails to one shared dataset. After the loop it sets the header status
 * to Qualified if the count query finds any qualified detail, and to Disqualified otherwise.
 * Queued mails go out on a background task, and errors are added to moBaton.Messages with Failure
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Wrench_DataContract.Mail;
using Wrench_DataContract.VendorManagement;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using Task = System.Threading.Tasks.Task;

namespace PelvaNix
{
    public partial class CVendorManagement
    {
        #region Process Prequalification Request

        /// <summary>
        /// Method to process a prequalification request.
        /// </summary>
        public CEnumerator.ReturnCode ProcessPrequalificationRequest(ProcessPrequalification oProcessPrequalification)
        {
            // The diagnostics object is built from the shared baton, and its WrenchDiagnosis call
            // in the finally block runs on every exit path, early returns included.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Starts as Failure so every early return reports failure; it only becomes Success
            // once the header status update and the mail dispatch have been reached.
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Failure;
            List<string> oMessageDetails = null;
            int? iPreQualificationId = null;
            int iPreQualificationIdValue = default;
            List<string> olstSQL = null;
            List<string> olstParm = null;
            DataSet dsPreQualification = null;
            CDBManager oDBManager = null;
            int iPrequalDtlsCount = default;
            int? iScore = null;
            int iProperyId = default;
            int iPreQualificationDtlId = default;
            DataSet oDSSQLParm = null;
            decimal decConsolidatedScore = default;
            int iTemplateFileIdValue = default;
            DataSet dsPreQualifcationDetails = null;
            int? iStatus = null;
            int iStatusValue = default;
            DataSet dsScore = null;
            string strStatementForLog = default;
            string strVendorName = String.Empty;
            List<VendorPrequalificationProperty> oVendorPrequalificationProperty = null;
            // The -1 sentinel stays if the count query returns no rows, and the header then takes
            // the Disqualified branch, the same as a count of 0.
            int iTotalQualifiedCount = -1;
            MailList oMail = null;
            MailRequest oMailRequest = null;
            // Mail PROCESS_ID counter; the first queued mail gets 1, the next 2, and so on, rising
            // only when a mail is actually framed.
            int iID = 1;
            DataSet oDsMailDetails = null;
            // -1 means no mail for this detail; any other value is the mail sub-operation to send.
            int iQualificationEmail = -1;
            try
            {
                CUtility oUtility = new CUtility(ref moBaton);
                // A null request adds the InvalidRequestObject error and returns Failure before
                // any database work.
                if (oProcessPrequalification == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, (int)CEnumerator.VendorManagement.MessageCatalogue.InvalidRequestObject), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return oReturnCode;
                }
                // A failed validation returns Failure without adding a message here.
                if (ValidateProcessPrequalificationRequest(oProcessPrequalification) == CEnumerator.ReturnCode.Failure)
                {
                    return oReturnCode;
                }
                oDBManager = new CDBManager(ref moBaton);
                iPreQualificationId = oProcessPrequalification.vendorPrequalificationHeader.PREQUALIFICATION_ID;
                // Converting the nullable id through ToString and TryParse turns a null id into 0,
                // because null gives "" and the failed parse sets the out value to 0.
                int.TryParse(iPreQualificationId.ToString(), out iPreQualificationIdValue);
                dsPreQualification = new DataSet();
                olstParm = new List<string>();
                olstSQL = new List<string>();
                olstParm.Add(iPreQualificationIdValue.ToString());
                olstParm.Add("");
                // FilterFields limits the header query to the three named columns, and only
                // VENDOR_NAME and TEMPLATE_FILE_ID are read below.
                olstSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, (int)CEnumerator.VendorManagement.SQLBank.SelectPrequalificationHeader, olstParm), "VENDOR_NAME,TEMPLATE_FILE_ID,PREQUALIFICATION_DTL_ID"));
                dsPreQualification = oDBManager.GetData(olstSQL);
                if (dsPreQualification == null || (dsPreQualification != null && dsPreQualification.Tables.Count > 0 && dsPreQualification.Tables[0].Rows.Count == 0))
                {
                    return oReturnCode;
                }
                // A DBNull or non-numeric TEMPLATE_FILE_ID leaves the value 0, and that 0 is what
                // every LogOperation call receives.
                int.TryParse(dsPreQualification.Tables[0].Rows[0]["TEMPLATE_FILE_ID"].ToString(), out iTemplateFileIdValue);
                // A DBNull column value is not null, so this check passes for it, and ToString
                // then yields an empty vendor name in the log text.
                if (dsPreQualification.Tables[0].Rows[0]["VENDOR_NAME"] != null)
                {
                    strVendorName = dsPreQualification.Tables[0].Rows[0]["VENDOR_NAME"].ToString();
                }
                if (oProcessPrequalification.vendorPrequalificationDetails != null)
                {
                    // With no detail list the count stays 0, so the loop is skipped but the header
                    // still receives a status update below.
                    int.TryParse(oProcessPrequalification.vendorPrequalificationDetails.Count().ToString(), out iPrequalDtlsCount);
                }
                oDsMailDetails = new DataSet();
                for (int iIndex = 0; iIndex < iPrequalDtlsCount; iIndex++)
                {
                    // Reset on each pass so one detail's approve or reject choice cannot leak into
                    // the next.
                    iQualificationEmail = -1;
                    // The iPreQualificationId variable now holds the detail id; the header id
                    // stays in iPreQualificationIdValue for the queries after the loop.
                    iPreQualificationId = oProcessPrequalification.vendorPrequalificationDetails[iIndex].PREQUALIFICATION_DTL_ID;
                    int.TryParse(iPreQualificationId.ToString(), out iPreQualificationDtlId);
                    iStatus = oProcessPrequalification.vendorPrequalificationDetails[iIndex].STATUS;
                    // The out parameter is always assigned, so a null STATUS sets iStatusValue to
                    // 0 rather than keeping the previous detail's value.
                    int.TryParse(iStatus.ToString(), out iStatusValue);
                    if (oProcessPrequalification.vendorPrequalificationProperty != null && oProcessPrequalification.vendorPrequalificationProperty.Count > 0)
                    {
                        oVendorPrequalificationProperty = new List<VendorPrequalificationProperty>();
                        // Only properties of the current detail that have a score are kept; a
                        // property whose PREQUALIFICATION_DTL_ID is null makes .Value throw, and
                        // the catch block turns that into Failure.
                        oVendorPrequalificationProperty = oProcessPrequalification.vendorPrequalificationProperty.Where(x => x.PREQUALIFICATION_DTL_ID.Value == iPreQualificationDtlId && x.SCORE.HasValue).ToList();
                        olstSQL = new List<string>();
                        // One score update per scored property is collected into olstSQL, and they
                        // all run in a single ExecuteSQL call.
                        for (int iIndex1 = 0; iIndex1 < oVendorPrequalificationProperty.Count; iIndex1++)
                        {
                            iScore = oVendorPrequalificationProperty[iIndex1].PROPERTY_ID;
                            int.TryParse(iScore.ToString(), out iProperyId);
                            if (oVendorPrequalificationProperty[iIndex1].SCORE.HasValue)
                            {
                                olstParm = new List<string>();
                                oDSSQLParm = new DataSet();
                                CSQLManager.MakeParm(ref oDSSQLParm, "SCORE", DBManager.DataTypes.Decimal, oVendorPrequalificationProperty[iIndex1].SCORE.ToString(), DBManager.DBOperators.Equal);
                                // The SET text built from the SCORE parameter fills the first slot
                                // of the PrequalificationPropertyScore statement, followed by the
                                // detail id and property id.
                                olstParm.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDSSQLParm));
                                olstParm.Add(iPreQualificationDtlId.ToString());
                                olstParm.Add(iProperyId.ToString());
                                olstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, (int)CEnumerator.VendorManagement.SQLBank.PrequalificationPropertyScore, olstParm));
                            }
                        }
                        // Runs only if at least one property of this detail had a score; a failure
                        // returns at once, and updates already run by earlier calls are not undone
                        // here.
                        if (olstSQL != null && olstSQL.Count() > 0)
                        {
                            if (oDBManager.ExecuteSQL(olstSQL) == CEnumerator.ReturnCode.Failure)
                            {
                                return oReturnCode;
                            }
                        }
                    }
                    dsScore = new DataSet();
                    olstParm = new List<string>();
                    olstSQL = new List<string>();
                    olstParm.Add(iPreQualificationDtlId.ToString());
                    // The consolidated score is read after the property updates run, so the value
                    // it returns reflects the scores just written for this detail.
                    olstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, (int)CEnumerator.VendorManagement.SQLBank.TotalPropertyScore, olstParm));
                    dsScore = oDBManager.GetData(olstSQL);
                    if (dsScore != null && dsScore.Tables.Count > 0 && dsScore.Tables[0].Rows.Count > 0)
                    {
                        // An empty or non-numeric CONSOLIDATED_SCORE is stored as 0.
                        decimal.TryParse(dsScore.Tables[0].Rows[0]["CONSOLIDATED_SCORE"].ToString(), out decConsolidatedScore);
                        olstParm = new List<string>();
                        oDSSQLParm = new DataSet();
                        olstSQL = new List<string>();
                        CSQLManager.MakeParm(ref oDSSQLParm, "CONSOLIDATED_SCORE", DBManager.DataTypes.Decimal, decConsolidatedScore.ToString(), DBManager.DBOperators.Equal);
                        iStatus = oProcessPrequalification.vendorPrequalificationDetails[iIndex].STATUS;
                        // STATUS is added to the update only when the request supplied one;
                        // otherwise only the consolidated score changes.
                        if (iStatus.HasValue)
                        {
                            CSQLManager.MakeParm(ref oDSSQLParm, "STATUS", DBManager.DataTypes.Integer, iStatusValue.ToString(), DBManager.DBOperators.Equal);
                        }
                        olstParm.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDSSQLParm));
                        olstParm.Add(iPreQualificationDtlId.ToString());
                        olstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, (int)CEnumerator.VendorManagement.SQLBank.PrequalificationDtlsScore, olstParm));
                        if (olstSQL != null && olstSQL.Count() > 0)
                        {
                            if (oDBManager.ExecuteSQL(olstSQL) == CEnumerator.ReturnCode.Failure)
                            {
                                return oReturnCode;
                            }
                        }
                    }
                    // The default wording "evaluated" covers a null status and any status other
                    // than Qualified or Disqualified; those cases also send no mail.
                    strStatementForLog = "evaluated";
                    iStatus = oProcessPrequalification.vendorPrequalificationDetails[iIndex].STATUS;
                    if (iStatus.HasValue)
                    {
                        if (iStatusValue == (int)CEnumerator.VendorManagement.PrequalificationStatus.Qualified)
                        {
                            strStatementForLog = "qualified";
                            iQualificationEmail = (int)CEnumerator.VendorManagement.SubOperations.PrequalificationApprove;
                        }
                        else if (iStatusValue == (int)CEnumerator.VendorManagement.PrequalificationStatus.Disqualified)
                        {
                            strStatementForLog = "disqualified";
                            iQualificationEmail = (int)CEnumerator.VendorManagement.SubOperations.PrequalificationReject;
                        }
                    }
                    // For vendor X marked Qualified the log text reads "Prequalification request
                    // of X has been qualified." and is tied to the detail id.
                    LogOperation(CEnumerator.VendorManagement.Operations.ProcessPrequalification, iPreQualificationDtlId, "Prequalification request of " + strVendorName + " has been " + strStatementForLog + ".", true, iTemplateFileIdValue);
                    // Mail is framed only for the approve and reject sub-operations chosen above.
                    if (iQualificationEmail == (int)CEnumerator.VendorManagement.SubOperations.PrequalificationApprove || iQualificationEmail == (int)CEnumerator.VendorManagement.SubOperations.PrequalificationReject)
                    {
                        CMail oCMail = new CMail(ref moBaton);
                        oMail = new MailList();
                        oMailRequest = new MailRequest();
                        oMailRequest.mailList = new List<MailList>();
                        oMail.PROCESS_ID = iID;
                        // Each request carries one mail entry whose object is this detail, sent as
                        // a To mail of execution-request content.
                        oMail.mailHeader = new MailHeader()
                        {
                            OBJECT_ID = new List<int>() { iPreQualificationDtlId },
                            OPERATION_ID = (int)CEnumerator.Mail.Operations.EmailNotification,
                            SUB_OPERATION_ID = iQualificationEmail,
                            EXT_MAIL_TYPE = (int)CEnumerator.Mail.ExtMailType.ToMail,
                            CONTENT_TYPE = (int)CEnumerator.Mail.ContentType.ExecutionRequest
                        };
                        oMailRequest.mailList.Add(oMail);
                        // The same oDsMailDetails is passed by ref on every call, and that dataset
                        // is what gets sent after the loop.
                        oCMail.FrameMailStructure(oMailRequest, ref oDsMailDetails);
                        iID++;
                    }
                }
                dsPreQualifcationDetails = new DataSet();
                olstParm = new List<string>();
                olstSQL = new List<string>();
                olstParm.Add(iPreQualificationIdValue.ToString());
                // This count runs after all detail updates, so it sees the statuses written in
                // this call.
                olstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, (int)CEnumerator.VendorManagement.SQLBank.SelectPrequalDetailCountQualified, olstParm));
                dsPreQualifcationDetails = oDBManager.GetData(olstSQL);
                if (dsPreQualifcationDetails != null && dsPreQualifcationDetails.Tables.Count > 0 && dsPreQualifcationDetails.Tables[0].Rows.Count > 0)
                {
                    // A CNT of 2 gives the header Qualified below; a CNT of 0, or a value that
                    // fails to parse, gives Disqualified.
                    int.TryParse(dsPreQualifcationDetails.Tables[0].Rows[0]["CNT"].ToString(), out iTotalQualifiedCount);
                }
                olstParm = new List<string>();
                oDSSQLParm = new DataSet();
                olstSQL = new List<string>();
                // Any positive count of qualified details is enough to mark the whole header
                // Qualified.
                if (iTotalQualifiedCount > 0)
                {
                    CSQLManager.MakeParm(ref oDSSQLParm, "STATUS", DBManager.DataTypes.Integer, ((int)CEnumerator.VendorManagement.PrequalificationHeaderStatus.Qualified).ToString(), DBManager.DBOperators.Equal);
                }
                else
                {
                    CSQLManager.MakeParm(ref oDSSQLParm, "STATUS", DBManager.DataTypes.Integer, ((int)CEnumerator.VendorManagement.PrequalificationHeaderStatus.Disqualified).ToString(), DBManager.DBOperators.Equal);
                }
                olstParm.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDSSQLParm));
                olstParm.Add(iPreQualificationIdValue.ToString());
                // The header update is keyed by the header id from the request, not by any detail
                // id.
                olstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, (int)CEnumerator.VendorManagement.SQLBank.PrequalificationStatus, olstParm));
                if (olstSQL != null && olstSQL.Count() > 0)
                {
                    if (oDBManager.ExecuteSQL(olstSQL) == CEnumerator.ReturnCode.Failure)
                    {
                        return oReturnCode;
                    }
                }

                // Mails are sent only when framing produced at least one row in the first table.
                if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                {
                    CUtility oCUtility = new CUtility(ref moBaton);
                    // The background task works with a copy of the baton made by CopyBaton and not
                    // with moBaton itself.
                    CBaton oMoBaton = oCUtility.CopyBaton(moBaton);
                    CMail oMailThread = new CMail(ref oMoBaton);
                    // The task is not awaited, so this method returns Success before sending
                    // finishes, and send errors do not change its return code.
                    Task.Factory.StartNew(() =>
                    {
                        oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.Send, ref oDsMailDetails, true, true);
                    });
                }
                // Success is set only after the header status update has run.
                oReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // The exception text is put into the ProcessPrequalificationRequestException
                // catalogue message so the caller sees the cause.
                oMessageDetails = new List<string>();
                oMessageDetails.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, (int)CEnumerator.VendorManagement.MessageCatalogue.ProcessPrequalificationRequestException, oMessageDetails), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                oReturnCode = CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.CATCH);
                // Locals are cleared after diagnostics run; the mail dataset used by the
                // background task is not among them.
                oDiag = null;
                oMessageDetails = null;
                olstSQL = null;
                olstParm = null;
                dsPreQualification = null;
                oDSSQLParm = null;
                dsScore = null;
                dsPreQualifcationDetails = null;
                oMail = null;
                oMailRequest = null;
            }
            return oReturnCode;
        }
        #endregion
    }
}
