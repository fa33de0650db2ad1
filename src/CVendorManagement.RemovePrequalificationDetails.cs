/*
 * Removes a vendor prequalification, maps prequalification property rows into objects, and
 * validates a request to process a prequalification, all as members of a partial class that share
 * the moBaton instance field. Each method reports problems by adding messages to moBaton and
 * returning Failed, and its catch block turns exceptions into a message, so callers should read
 * the messages rather than expect an exception. Removal reads the header and detail rows, frames
 * one notification mail per detail row, runs five delete statements in a fixed order, logs the
 * removal, and only then hands the mails to a background task. Processing validation first calls
 * ValidateDataProcessPrequalificationRequest, which may write a default OPERATION_ID into the
 * caller's request. It then checks the stored header, each detail and each scored property against
 * the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.VendorManagement;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_FileManager;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Mail = Wrench_DataContract.Mail;
using VendorManagement = Wrench_DataContract.VendorManagement;


namespace PelvaNix
{
  public partial class CVendorManagement
  {
      /// <summary>
      /// Returns Success once the delete batch has run and the removal is logged; mail dispatch
      /// starts afterwards and does not change the result.
      /// </summary>
      public CEnumerator.ReturnCode RemovePrequalificationDetails(VendorManagement.VendorPrequalificationInfo oRemoveVendorPrequalificationInfo)
      {
          // Mailer for the background task; it is built on the baton returned by CopyBaton rather
          // than on moBaton.
          CMail oMailThread = null;

          CEnumerator.ReturnCode oReturn = CEnumerator.ReturnCode.Failed;
          CDiagnostics oDiag = new CDiagnostics(ref moBaton);
          CDBManager oDB = null;
          List<string> loSubs = null;
          List<string> loValues = null;
          List<string> loTables = null;
          DataSet odsPrequalificationDetails = null;
          // Stays -1 until it is read from the request header after validation.
          int lnPrequalificationId = -1;
          string lcSql = string.Empty;
          List<SQL> oSQLs = null;
          string lcRefNo = string.Empty;
          Mail.MailList oMailList = null;
          Mail.MailRequest oMailRequest = null;
          DataSet oDsMailDetails = null;
          CMail oMail = null;
          // Numbers the mail entries in detail-row order, so three detail rows give PROCESS_ID
          // values 1, 2 and 3.
          int lnProcessId = 1;

          try
          {
              // Pairs with the End trigger in the finally block, which runs on every exit, early
              // returns included.
              oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
              oDB = new CDBManager(ref moBaton);
              CTools oTool = new CTools(ref moBaton);

              #region Validation

              if (oRemoveVendorPrequalificationInfo == null)
              {
                  moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, (int)CEnumerator.VendorManagement.Messages.NullObject), "", -1, -1, "", 1);
                  return oReturn;
              }

              // The called validator adds its own messages, so none is added here on failure.
              if (ValidateRemovePrequalificationDetails(oRemoveVendorPrequalificationInfo) == CEnumerator.ReturnCode.Failed)
                  return oReturn;

              lnPrequalificationId = (int)oRemoveVendorPrequalificationInfo.vendorPrequalificationHeader.PREQUALIFICATION_ID;
              loValues = new List<string>();
              oSQLs = new List<SQL>();
              loValues.Add(lnPrequalificationId.ToString());
              // The header query carries its id in the Parameter list of the SQL object, while the
              // detail query below has its values passed to GetSQL when it is built.
              lcSql = CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, (int)CEnumerator.VendorManagement.Queries.ReadPrequalificationHeader);
              oSQLs.Add(new SQL { Query = lcSql, Parameter = loValues, TableName = Tables.VENDOR_PREQUALIFICATION_HDR.ToString() });

              loValues = new List<string>();
              loValues.Add(lnPrequalificationId.ToString());
              loValues.Add(string.Empty);
              lcSql = CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, (int)CEnumerator.VendorManagement.Queries.ReadPrequalificationDetails, loValues);
              oSQLs.Add(new SQL { Query = lcSql, TableName = Tables.VENDOR_PREQUALIFICATION_DTL.ToString() });

              odsPrequalificationDetails = new DataSet();
              // Both queries run in one GetData call, and the lookups below find the result tables
              // by the TableName given to each SQL object.
              odsPrequalificationDetails = oDB.GetData(oSQLs);

              // Only the header table is required to have rows; a prequalification with no details
              // still gets removed.
              if (odsPrequalificationDetails == null || odsPrequalificationDetails.Tables.Count < 1 ||
                  odsPrequalificationDetails.Tables[0].Rows.Count < 1)
              {
                  moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, (int)CEnumerator.VendorManagement.Messages.InvalidPrequalification), "", -1, -1, "", 1);
                  return oReturn;
              }

              // The reference number from the first header row is kept only for the log message.
              lcRefNo = odsPrequalificationDetails.Tables[Tables.VENDOR_PREQUALIFICATION_HDR.ToString()].Rows[0][VENDOR_PREQUALIFICATION_HDR.PREQUALIFICATION_REF_NO.ToString()].ToString();
              oMail = new CMail(ref moBaton);

              // oDsMailDetails is created only when detail rows exist; otherwise it stays null
              // unless FrameMailStructure assigns it through the ref parameter.
              if (odsPrequalificationDetails != null && odsPrequalificationDetails.Tables.Count > 1 &&
                  odsPrequalificationDetails.Tables[Tables.VENDOR_PREQUALIFICATION_DTL.ToString()].Rows.Count > 0)
                  oDsMailDetails = new DataSet();

              oMailRequest = new Mail.MailRequest();
              oMailRequest.mailList = new List<Mail.MailList>();

              // Builds one mail entry per detail row, each addressed to that single detail id.
              for (int i = 0; i < odsPrequalificationDetails.Tables[Tables.VENDOR_PREQUALIFICATION_DTL.ToString()].Rows.Count; i++)
              {
                  oMailList = new Mail.MailList();
                  oMailList.PROCESS_ID = lnProcessId;
                  // Every entry uses operation 101, the Invitation sub-operation, no external mail
                  // type and content type 1.
                  oMailList.mailHeader = new Mail.MailHeader
                  {
                      OBJECT_ID = new List<int>()
                      {
                          Convert.ToInt32(odsPrequalificationDetails.Tables[Tables.VENDOR_PREQUALIFICATION_DTL.ToString()].Rows[i][VENDOR_PREQUALIFICATION_DTL.PREQUALIFICATION_DTL_ID.ToString()])
                      },
                      OPERATION_ID = 101,
                      SUB_OPERATION_ID = (int)CEnumerator.VendorManagement.SubOperations.Invitation,
                      EXT_MAIL_TYPE = (int)CEnumerator.Mail.ExternalMailTypes.NONE,
                      CONTENT_TYPE = 1
                  };
                  oMailRequest.mailList.Add(oMailList);
                  lnProcessId++;
              }

              // The mail data is framed here, before any delete statement runs, and is sent only
              // after the deletes succeed.
              oMail.FrameMailStructure(oMailRequest, ref oDsMailDetails);

              #endregion

              #region Removal 

              // Despite its name, loTables holds SQL statements, each built with the same single
              // prequalification id.
              loTables = new List<string>();
              loValues = new List<string>();
              loValues.Add(lnPrequalificationId.ToString());

              // The statements are listed in this order: vendor access, staff access, detail,
              // properties, then header, and all of them go to one ExecuteSQL call.
              loTables.Add(CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, (int)CEnumerator.VendorManagement.Queries.RemovePrequalificationAccessToVendors, loValues));
              loTables.Add(CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, (int)CEnumerator.VendorManagement.Queries.RemovePrequalificationAccessToStaff, loValues));
              loTables.Add(CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, (int)CEnumerator.VendorManagement.Queries.RemovePrequalificationDetail, loValues));
              loTables.Add(CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, (int)CEnumerator.VendorManagement.Queries.RemovePrequalificationProperties, loValues));
              loTables.Add(CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, (int)CEnumerator.VendorManagement.Queries.RemovePrequalificationHeader, loValues));

              // Any result other than Success returns Failed without a message from this method
              // and skips both logging and mail.
              if (oDB.ExecuteSQL(loTables) != CEnumerator.ReturnCode.Success)
                  return oReturn;

              LogOperation(CEnumerator.VendorManagement.Operations.RemovePrequalification, lnPrequalificationId, "Vendor prequalification '" + lcRefNo + "' removed successfully.", true);

              // Success is set before mail dispatch, so a later mail problem inside the task
              // cannot change the return value.
              oReturn = CEnumerator.ReturnCode.Success;

              // Mail goes out only when framing produced at least one row in the first table.
              if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
              {
                  CUtility oUtility = new CUtility(ref moBaton);
                  CBaton oBatonNew = oUtility.CopyBaton(moBaton);
                  oMailThread = new CMail(ref oBatonNew);
                  // The task is not awaited, so this method returns without waiting for it, and
                  // exceptions inside it never reach the catch below.
                  Task.Factory.StartNew(() =>
                  {
                      oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.Create, ref oDsMailDetails,
                          true, true);
                  });
              }

              #endregion

          }
          catch (Exception ex)
          {
              // The exception text fills the ExceptionOccured message. oReturn keeps its current
              // value, so an exception after it was set to Success still returns Success.
              loSubs = new List<string>();
              loSubs.Add(ex.Message);
              moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, (int)CEnumerator.VendorManagement.Messages.ExceptionOccured, loSubs), "", -1, -1, "", 1);
          }
          finally
          {
              oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
              oDiag = null;
              oDB = null;
              loTables = null;
              loSubs = null;
          }

          return oReturn;
      }

      /// <summary>
      /// Expects property rows in Tables[0] and list-of-values rows in Tables[1], with ids stored
      /// as strings. Each property gets the LOV rows whose PROPERTY_ID equals its own; for example,
      /// property "7" with LOV rows "7", "7" and "9" gets two LOVs. A DBNull id reads as a null
      /// string, which Convert.ToInt32 turns into 0. The result is assigned to the ref object only
      /// after the whole projection succeeds.
      /// </summary>
      public CEnumerator.ReturnCode ReadPrequalificationProperties(DataSet oDsProperty, ref VendorManagement.VendorPrequalification oVendorPrequalification)
    {
        CDiagnostics oDiag = new CDiagnostics(ref moBaton);
        CEnumerator.ReturnCode oReturn = CEnumerator.ReturnCode.Failed;
        List<VendorManagement.VendorPrequalificationProperty> loPrequalificationProperty = null;
        List<string> loSubs = null;

        try
        {
            // ToList forces the query to run inside the try, so a missing second table or a bad
            // number is caught here.
            loPrequalificationProperty = oDsProperty.Tables[0].AsEnumerable().Select(row => new VendorManagement.VendorPrequalificationProperty
            {
                OPERATION_ID = (int)CEnumerator.VendorManagement.Operations.ReadPrequalification,
                PROPERTY_ID = Convert.ToInt32(row.Field<string>(VENDOR_PREQUALIFICATION_PROPERTIES_HDR.PROPERTY_ID.ToString())),
                PROPERTY_VALUE = row.Field<string>(VENDOR_PREQUALIFICATION_PROPERTIES_HDR.PROPERTY_VALUE.ToString()),
                PROPERTY_INFO = row.Field<string>(VENDOR_PREQUALIFICATION_PROPERTIES_HDR.PROPERTY_INFO.ToString()),

                vendorPrequalificationPropertyLOVs = oDsProperty.Tables[1].AsEnumerable().Where(row1 => Convert.ToInt32(row1.Field<string>(VENDOR_PREQUALIFICATION_PROPERTIES_HDR.PROPERTY_ID.ToString())) == Convert.ToInt32(row.Field<string>(VENDOR_PREQUALIFICATION_PROPERTIES_HDR.PROPERTY_ID.ToString())))
                .Select(row1 => new VendorManagement.VendorPrequalificationPropertyLOV
                {
                    OPERATION_ID = (int)CEnumerator.VendorManagement.Operations.ReadPrequalification,
                    PROPERTY_ID = Convert.ToInt32(row1.Field<string>(VENDOR_PREQUALIFICATION_PROPERTIES_HDR.PROPERTY_ID.ToString())),
                    LOV_ID = Convert.ToInt32(row1.Field<string>(VENDOR_PREQUALIFICATION_PROPERTIES_HDR.LOV_ID.ToString())),
                    LOV_VALUE = row1.Field<string>(VENDOR_PREQUALIFICATION_PROPERTIES_HDR.LOV_VALUE.ToString())
                }).ToList()
            }).ToList();

            // Replaces the whole properties list on the caller's object; when an exception occurs,
            // the list is left as it was.
            oVendorPrequalification.vendorPrequalificationProperties = loPrequalificationProperty;
            oReturn = CEnumerator.ReturnCode.Success;
        }
        catch (Exception ex)
        {
            loSubs = new List<string>();
            loSubs.Add(ex.Message);
            // Exceptions here are reported under the Payroll module's ExceptionOccured message.
            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Payroll, (int)CEnumerator.Payroll.Messages.ExceptionOccured, loSubs), "", -1, -1, "", 1);
        }
        finally
        {
            // Only the End trigger is written; no Start trigger is issued in this method.
            oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
            oDiag = null;
            loPrequalificationProperty = null;
            loSubs = null;
        }

        return oReturn;
    }

    #region Helper

    /// <summary>
    /// Requires both the header and the details list to be present, fills in a default operation,
    /// then runs generic input validation. The request itself must not be null;
    /// ValidateProcessPrequalificationRequest checks that before calling here.
    /// </summary>
    private CEnumerator.ReturnCode ValidateDataProcessPrequalificationRequest(VendorManagement.ProcessPrequalification oProcessPrequalification)
    {
        CDiagnostics oDiag = new CDiagnostics(ref moBaton);
        CEnumerator.ReturnCode oReturn = CEnumerator.ReturnCode.Failed;
        List<string> loSubs = null;

        try
        {
            CUtility oUtility = new CUtility(ref moBaton);

            if (oProcessPrequalification.vendorPrequalificationHeader == null ||
                oProcessPrequalification.vendorPrequalificationDetails == null)
            {
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, (int)CEnumerator.VendorManagement.Messages.NullObject), "", -1, -1, "", 1);
                return oReturn;
            }

            // The default is written into the caller's request, so ValidateInputData and all later
            // steps see UpdatePrequalification.
            if (oProcessPrequalification.vendorPrequalificationHeader.OPERATION_ID == null)
                oProcessPrequalification.vendorPrequalificationHeader.OPERATION_ID = (int)CEnumerator.VendorManagement.Operations.UpdatePrequalification;

            if (oUtility.ValidateInputData(oProcessPrequalification) == CEnumerator.ReturnCode.Failed)
                return oReturn;

            oReturn = CEnumerator.ReturnCode.Success;
        }
        catch (Exception ex)
        {
            loSubs = new List<string>();
            loSubs.Add(ex.Message);
            // Exceptions here are reported under the BidPackageBLL module's ExceptionOccured
            // message.
            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BidPackageBLL, (int)CEnumerator.BidPackageBLL.Messages.ExceptionOccured, loSubs), "", -1, -1, "", 1);
            oReturn = CEnumerator.ReturnCode.Failed;
        }
        finally
        {
            oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
            oDiag = null;
            loSubs = null;
        }

        return oReturn;
    }

    /// <summary>
    /// Collects failures in lbSucess instead of stopping at the first one, so due date, status,
    /// detail and score messages can all be reported in one call. It returns early only when data
    /// is missing or an earlier validation fails. It returns Success only when no check cleared
    /// lbSucess.
    /// </summary>
    private CEnumerator.ReturnCode ValidateProcessPrequalificationRequest(VendorManagement.ProcessPrequalification oProcessPrequalification)
    {
        CDiagnostics oDiag = new CDiagnostics(ref moBaton);
        CEnumerator.ReturnCode oReturn = CEnumerator.ReturnCode.Failed;
        List<string> loSubs = null;
        CDBManager oDB = null;
        List<string> loValues = null;
        List<string> loTables = null;
        DataSet odsPrequalification = null;
        DataSet odsPrequalificationProperty = null;
        CUtility oUtility = null;
        CTools oTool = null;
        int lnDetailsCount = 0;
        int lnProgressCount = 0;
        int lnStatus = 0;
        int lnStatusDtl = 0;
        bool lbSucess = true;
        DataSet odsTemplateProperty = null;
        decimal dMaxScore;
        decimal dPropertyScore;
        int iPrequalificationId = 0;

        try
        {
            if (oProcessPrequalification == null)
            {
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, (int)CEnumerator.VendorManagement.Messages.NullObject), "", -1, -1, "", 1);
                return oReturn;
            }

            if (ValidateDataProcessPrequalificationRequest(oProcessPrequalification) == CEnumerator.ReturnCode.Failed)
                return oReturn;

            oUtility = new CUtility(ref moBaton);
            oDB = new CDBManager(ref moBaton);
            oTool = new CTools(ref moBaton);

            #region master
            odsPrequalification = new DataSet();
            loValues = new List<string>();
            loTables = new List<string>();
            // An id whose text does not parse leaves iPrequalificationId at 0, and every query
            // below uses that value.
            int.TryParse(oProcessPrequalification.vendorPrequalificationHeader.PREQUALIFICATION_ID.ToString(), out iPrequalificationId);
            loValues.Add(iPrequalificationId.ToString());
            // FilterFields narrows the header query to the due date and status columns, which are
            // the only two read below.
            loTables.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, (int)CEnumerator.VendorManagement.Queries.ReadPrequalificationHeader, loValues), VENDOR_PREQUALIFICATION_HDR.SUBMISSION_DUE_DATE.ToString() + "," + VENDOR_PREQUALIFICATION_HDR.STATUS.ToString()));
            odsPrequalification = oDB.GetData(loTables);
            // A missing header ends validation at once with NoPreqDataFound.
            if(odsPrequalification == null || odsPrequalification.Tables.Count == 0 || odsPrequalification.Tables[0].Rows.Count == 0)
            {
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement,
                    (int)CEnumerator.VendorManagement.Messages.NoPreqDataFound), "", -1, -1, "", 1);
                lbSucess = false;
                return oReturn;
            }
            //checking duedate
            if (Convert.ToDateTime(odsPrequalification.Tables[0].Rows[0][VENDOR_PREQUALIFICATION_HDR.SUBMISSION_DUE_DATE.ToString()]) > Convert.ToDateTime(oTool.GetDate(CEnumerator.TimeAccuracy.Microseconds)))
            {
                loSubs = new List<string>();
                loSubs.Add(oTool.FormatDate(odsPrequalification.Tables[0].Rows[0][VENDOR_PREQUALIFICATION_HDR.SUBMISSION_DUE_DATE.ToString()].ToString(), CEnumerator.Utilities.CustomDateFormat.DD_MONTH_YY_HH_MM_AMPM));
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement,
                    (int)CEnumerator.VendorManagement.Messages.SubmissionDueDate, loSubs), "", -1, -1, "", 1);
                lbSucess = false;
            }
            
            // The stored header status must be Validated, Terminated or Submitted; a status that
            // does not parse as an integer skips this check.
            if (int.TryParse(odsPrequalification.Tables[0].Rows[0][VENDOR_PREQUALIFICATION_HDR.STATUS.ToString()].ToString(), out lnStatus))
            {
                if ((lnStatus != (int)CEnumerator.VendorManagement.Progress.Validated) && (lnStatus != (int)CEnumerator.VendorManagement.Progress.Terminated)
                    && (lnStatus != (int)CEnumerator.VendorManagement.Progress.Submitted))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement,
                    (int)CEnumerator.VendorManagement.Messages.InvalidStatus), "", -1, -1, "", 1);
                    lbSucess = false;
                }
            }
            #endregion

            #region details
            // A null details list leaves the count at 0, so the loop below does not run.
            if (oProcessPrequalification.vendorPrequalificationDetails != null)
                int.TryParse(oProcessPrequalification.vendorPrequalificationDetails.Count().ToString(), out lnDetailsCount);

            // For each requested detail, the stored status is read by prequalification id and
            // detail id; a missing row stops validation immediately with NoDtlsDataFound.
            for (int lnCounter = 0; lnCounter < lnDetailsCount; lnCounter++)
            {
                loValues = new List<string>();
                loTables = new List<string>();
                odsPrequalification = new DataSet();
                loValues.Add(iPrequalificationId.ToString());
                loValues.Add(oProcessPrequalification.vendorPrequalificationDetails[lnCounter].PREQUALIFICATION_DTL_ID.ToString());
                
                loTables.Add(CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, (int)CEnumerator.VendorManagement.Queries.ReadPrequalificationDetailStatus, loValues));
                odsPrequalification = oDB.GetData(loTables);
                if (odsPrequalification == null || odsPrequalification.Tables.Count == 0 || odsPrequalification.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement,
                    (int)CEnumerator.VendorManagement.Messages.NoDtlsDataFound), "", -1, -1, "", 1);
                    return oReturn;
                }

                // lnProgressCount holds the stored detail status here and is reused later as the
                // property count.
                int.TryParse(odsPrequalification.Tables[0].Rows[0][VENDOR_PREQUALIFICATION_DTL.STATUS.ToString()].ToString(), out lnProgressCount);
                
                //progress validation
                if (lnProgressCount != (int)CEnumerator.VendorManagement.Progress.Declined
                    && lnProgressCount != (int)CEnumerator.VendorManagement.Progress.Approved
                    && lnProgressCount != (int)CEnumerator.VendorManagement.Progress.Submitted)
                {
                    loSubs = new List<string>();
                    loSubs.Add(odsPrequalification.Tables[0].Rows[0]["ORIGIN_NAME"].ToString());
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement,
                    (int)CEnumerator.VendorManagement.Messages.ProgressNotSaveable, loSubs), "", -1, -1, "", 1);
                    
                    lbSucess = false;
                }

                // The requested new status must be Declined or Approved; a status that does not
                // parse skips this check.
                if (int.TryParse(oProcessPrequalification.vendorPrequalificationDetails[lnCounter].STATUS.ToString(), out lnStatusDtl))
                {
                    if ((lnStatusDtl != (int)CEnumerator.VendorManagement.Progress.Declined) && (lnStatusDtl != (int)CEnumerator.VendorManagement.Progress.Approved))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement,
                        44), "", -1, -1, "", 1);
                        lbSucess = false;
                    }
                }
            }
            #endregion

            #region properties
            // Each property in the request must carry a SCORE that does not exceed MAX_SCORE of
            // the template property whose TEMPLATE_PROPERTY_ID equals its PROPERTY_ID. For
            // example, score 12 against a maximum of 10 adds InvalidScore, while 10 against 10
            // passes.
            odsTemplateProperty = new DataSet();
            if (oProcessPrequalification.vendorPrequalificationProperty != null)
            {
                int.TryParse(oProcessPrequalification.vendorPrequalificationProperty.Count().ToString(), out lnProgressCount);
                for (int lnCounter = 0; lnCounter < lnProgressCount; lnCounter++)
                {
                    //getting score from template property
                    if (oProcessPrequalification.vendorPrequalificationProperty[lnCounter].SCORE != null)
                    {
                        odsTemplateProperty = new DataSet();

                        // A fresh parameter DataSet per property keeps filters from earlier
                        // properties out of this lookup.
                        CSQLManager.MakeParm(ref odsTemplateProperty, VENDOR_PREQUALIFICATION_PROPERTIES_HDR.TEMPLATE_PROPERTY_ID.ToString(), CEnumerator.DBManager.DataTypes.String, oProcessPrequalification.vendorPrequalificationProperty[lnCounter].PROPERTY_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        dMaxScore = 0;
                        dPropertyScore = 0;
                        // A score that does not parse stays 0 and so passes any non-negative
                        // maximum.
                        decimal.TryParse(oProcessPrequalification.vendorPrequalificationProperty[lnCounter].SCORE.ToString(), out dPropertyScore);
                        // A failed MAX_SCORE lookup marks the request invalid without adding a
                        // message here.
                        if (oDB.GetFieldValue<decimal>(VendorManagement.Tables.TEMPLATE_PROPERTIES.ToString(), TEMPLATE_PROPERTIES.MAX_SCORE.ToString(), ref dMaxScore, odsTemplateProperty) == CEnumerator.ReturnCode.Success)
                        {
                            if (dMaxScore < dPropertyScore)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement,
                                    (int)CEnumerator.VendorManagement.Messages.InvalidScore), "", -1, -1, "", 1);
                                lbSucess = false;
                            }
                        }
                        else
                            lbSucess = false;
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement,
                            (int)CEnumerator.VendorManagement.Messages.InvalidScore), "", -1, -1, "", 1);
                        lbSucess = false;
                    }
                }
            }
            #endregion


            // bolean to success
            if (lbSucess)
                oReturn = CEnumerator.ReturnCode.Success;
        }
        catch (Exception ex)
        {
            loSubs = new List<string>();
            loSubs.Add(ex.Message);
            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, (int)CEnumerator.VendorManagement.Messages.ExceptionOccured, loSubs), "", -1, -1, "", 1);
            oReturn = CEnumerator.ReturnCode.Failed;
        }
        finally
        {
            oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
            oDiag = null;
            loSubs = null;
            oDB = null;
            loValues = null;
            loTables = null;
            odsPrequalification = null;
            odsPrequalificationProperty = null;
            odsTemplateProperty = null;
        }

        return oReturn;
    }

    #endregion
}
}
