/*
 * Checks a DataSet before a booking-code link or delink operation. It first confirms the DataSet
 * holds at least seven tables, then passes each expected table, with its required and compulsory
 * column lists, to CTools.ValidateInputDataTable. Messages from those checks are collected in a
 * local list and appended to moBaton.Messages in the finally block, after any message added by an
 * early exit or a caught exception. The method returns Successful only when all seven table checks
 * return true; a null DataSet, too few tables, an exception or any one failed check leaves it
 * Failed. Diagnosis START and END calls bracket the work on every path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Resources;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Serialization;

using Wrench_Utilities;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_MessageBank;
using System.Security.Cryptography;
using System.Security.Principal;

namespace PelvaNix
{
    public partial class CProjects
    {
        #region "ManageTimeSheetBookingCodeLink"

        // Validation methods
        private CEnumerator.ReturnCode ValidateDataValidateManageTimeSheetBookingCodeLink(DataSet oDsInput)
        {
            // Created before the try so the finally block can always log the END trigger,
            // including after the early return for too few tables.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Defaults to Failed so that every exit that does not reach the final all-true test
            // reports failure.
            CEnumerator.ReturnCode rReturnCode = CEnumerator.ReturnCode.Failed;
            string sTableList = string.Empty;
            string sRequiredList = string.Empty;
            string sCompulsoryList = string.Empty;
            // Stays null until the DataSet is confirmed non-null, and the finally block checks for
            // null before appending, so the null-input path adds nothing from here.
            List<CMessage> objMessages = null;
            List<string> sMsgDetailList = null;
            // One flag per ValidateInputDataTable call, in call order; each starts false so a
            // check that is never reached counts as failed.
            bool bValidHeaders = false;
            bool bValidBookingCode = false;
            bool bValidDiscipline = false;
            bool bValidActivity = false;
            bool bValidRole = false;
            bool bValidDesignation = false;
            bool bValidTimecard = false;
            try
            {
                // diagnosis start
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                if (oDsInput != null)
                {
                    objMessages = new List<CMessage>();

                    // The DataSet must carry at least seven tables, one for each name validated
                    // below; with six, for example, message 36 is added, Failed is returned and
                    // the finally block still runs.
                    if (oDsInput.Tables.Count < 7)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIWM, 36));
                        return rReturnCode;
                    }

                    CTools oTools = new CTools(ref moBaton);

                    // The main table's compulsory list is set unconditionally, unlike the six link
                    // and delink tables that follow.
                    sTableList = "INPUT_MAIN";
                    sRequiredList = "PROCESS_ID,ORDER_ID";
                    sCompulsoryList = "PROCESS_ID,ORDER_ID";
                    bValidHeaders = oTools.ValidateInputDataTable(CEnumerator.Modules.BIPM, 
                        ref objMessages, ref oDsInput, sTableList, sRequiredList, sCompulsoryList);

                    sTableList = "BOOKINGCODE_DISCIPLINE_LINK";
                    sRequiredList = "PROCESS_ID,BOOKING_CODE_ID,ORIGIN_ID";
                    // Tables.Contains is tested first because the DataTableCollection string
                    // indexer returns null for an absent name, and reading Rows from null would
                    // throw. A table that is present with rows gets the same columns as
                    // compulsory; a missing or empty one gets an empty compulsory list, while the
                    // required list is sent either way.
                    if (oDsInput.Tables.Contains("BOOKINGCODE_DISCIPLINE_LINK") && oDsInput.Tables["BOOKINGCODE_DISCIPLINE_LINK"].Rows.Count > 0)
                    {
                        sCompulsoryList = "PROCESS_ID,BOOKING_CODE_ID,ORIGIN_ID";
                    }
                    else
                    {
                        sCompulsoryList = string.Empty;
                    }
                    // Stored in bValidBookingCode; the next five blocks repeat this pattern, each
                    // with its own table name, column lists and flag.
                    bValidBookingCode = oTools.ValidateInputDataTable(CEnumerator.Modules.BIPM, 
                        ref objMessages, ref oDsInput, sTableList, sRequiredList, sCompulsoryList);

                    sTableList = "BOOKINGCODE_ACTIVITY_LINK";
                    sRequiredList = "PROCESS_ID,BOOKING_CODE_ID,ORIGIN_ID,ACTIVITY_ID";
                    // Same presence-and-rows test as above, so ACTIVITY_ID joins the compulsory
                    // columns only when BOOKINGCODE_ACTIVITY_LINK has at least one row.
                    if (oDsInput.Tables.Contains("BOOKINGCODE_ACTIVITY_LINK") && oDsInput.Tables["BOOKINGCODE_ACTIVITY_LINK"].Rows.Count > 0)
                    {
                        sCompulsoryList = "PROCESS_ID,BOOKING_CODE_ID,ORIGIN_ID,ACTIVITY_ID";
                    }
                    else
                    {
                        sCompulsoryList = string.Empty;
                    }
                    bValidDiscipline = oTools.ValidateInputDataTable(CEnumerator.Modules.BIPM, 
                        ref objMessages, ref oDsInput, sTableList, sRequiredList, sCompulsoryList);

                    sTableList = "BOOKINGCODE_ROLE_LINK";
                    sRequiredList = "PROCESS_ID,BOOKING_CODE_ID,ORIGIN_ID,GROUP_CODE";
                    if (oDsInput.Tables.Contains("BOOKINGCODE_ROLE_LINK") && oDsInput.Tables["BOOKINGCODE_ROLE_LINK"].Rows.Count > 0)
                    {
                        sCompulsoryList = "PROCESS_ID,BOOKING_CODE_ID,ORIGIN_ID,GROUP_CODE";
                    }
                    else
                    {
                        sCompulsoryList = string.Empty;
                    }
                    bValidActivity = oTools.ValidateInputDataTable(CEnumerator.Modules.BIPM, 
                        ref objMessages, ref oDsInput, sTableList, sRequiredList, sCompulsoryList);

                    sTableList = "BOOKINGCODE_DISCIPLINE_DELINK";
                    // The delink tables identify the link by BOOKING_CODE_ORIGIN_ID instead of the
                    // separate BOOKING_CODE_ID and ORIGIN_ID columns used by the link tables.
                    sRequiredList = "PROCESS_ID,BOOKING_CODE_ORIGIN_ID";
                    if (oDsInput.Tables.Contains("BOOKINGCODE_DISCIPLINE_DELINK") && oDsInput.Tables["BOOKINGCODE_DISCIPLINE_DELINK"].Rows.Count > 0)
                    {
                        sCompulsoryList = "PROCESS_ID,BOOKING_CODE_ORIGIN_ID";
                    }
                    else
                    {
                        sCompulsoryList = string.Empty;
                    }
                    bValidRole = oTools.ValidateInputDataTable(CEnumerator.Modules.BIPM, 
                        ref objMessages, ref oDsInput, sTableList, sRequiredList, sCompulsoryList);

                    sTableList = "BOOKINGCODE_ACTIVITY_DELINK";
                    sRequiredList = "PROCESS_ID,BOOKING_CODE_ORIGIN_ID,ACTIVITY_ID";
                    if (oDsInput.Tables.Contains("BOOKINGCODE_ACTIVITY_DELINK") && oDsInput.Tables["BOOKINGCODE_ACTIVITY_DELINK"].Rows.Count > 0)
                    {
                        sCompulsoryList = "PROCESS_ID,BOOKING_CODE_ORIGIN_ID,ACTIVITY_ID";
                    }
                    else
                    {
                        sCompulsoryList = string.Empty;
                    }
                    bValidDesignation = oTools.ValidateInputDataTable(CEnumerator.Modules.BIPM,
                        ref objMessages, ref oDsInput, sTableList, sRequiredList, sCompulsoryList);

                    sTableList = "BOOKINGCODE_ROLE_DELINK";
                    sRequiredList = "PROCESS_ID,BOOKING_CODE_ORIGIN_ID,GROUP_CODE";
                    if (oDsInput.Tables.Contains("BOOKINGCODE_ROLE_DELINK") && oDsInput.Tables["BOOKINGCODE_ROLE_DELINK"].Rows.Count > 0)
                    {
                        sCompulsoryList = "PROCESS_ID,BOOKING_CODE_ORIGIN_ID,GROUP_CODE";
                    }
                    else
                    {
                        sCompulsoryList = string.Empty;
                    }
                    bValidTimecard = oTools.ValidateInputDataTable(CEnumerator.Modules.BIPM,
                        ref objMessages, ref oDsInput, sTableList, sRequiredList, sCompulsoryList);

                    // All seven flags must be true. For example, if only the
                    // BOOKINGCODE_ROLE_DELINK check returns false, bValidTimecard is false and
                    // Failed is returned, and that check's messages are still reported.
                    if (bValidHeaders && bValidBookingCode && bValidDiscipline && bValidActivity && bValidRole && bValidDesignation && bValidTimecard)
                    {
                        rReturnCode = CEnumerator.ReturnCode.Successful;
                    }
                }
                else
                {
                    // Null input is reported with message 2, and no table check runs.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIPM, 2));
                }
            }
            catch (Exception oEx)
            {
                // The exception text is passed as the detail list for message 1; flags not yet set
                // stay false, so the result remains Failed.
                sMsgDetailList = new List<string>();
                sMsgDetailList.Add(oEx.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIPM, 1, sMsgDetailList));
            }
            finally
            {
                // This block runs after the catch, so messages collected before an exception
                // follow the exception's message in moBaton.Messages.
                if (objMessages != null && objMessages.Count > 0)
                {
                   moBaton.Messages.AddRange(objMessages);
                }
                // diagnosis end
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);

                oDiagnostics = null;
                objMessages = null;
                sRequiredList = null;
                sMsgDetailList = null;
            }
            // Reached after the finally block; the early return for too few tables skips this line
            // but returns the same Failed value.
            return rReturnCode;
        }
        #endregion
    }
}
