/*
 * Decides whether an access link may be used: it returns Success only after every check passes and
 * Functional_Error otherwise, adding an error message to moBaton.Messages on most failure paths.
 * The INPUT_MAIN row supplies LINK_ID, PROCESS_ID, RECIPIENT and OTP. After ValidateDataAccessLink
 * accepts the input, the link's object type, OTP flag and expiry date are read from the database,
 * and the object type is written back into INPUT_MAIN. When OTP is enabled, a well-formed
 * recipient and an OTP are required and the database confirms both. The linked object is then
 * resolved, and for IDoc, Transmittal and FormType objects the recipient must be a resource of the
 * related order or project.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System;
using System.Data;
using System.Linq;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;
using System.Net.Mail;
using System.Net.Mime;
using System.Diagnostics;
using Newtonsoft.Json;

namespace PelvaNix
{
    public partial class CUtility
    {
        /// <summary>
        /// Exceptions are caught inside, so callers learn the outcome only through the return code
        /// and moBaton.Messages; the input DataSet may also gain an OBJECT_TYPE column and a
        /// PROCESS_DETAILS table.
        /// </summary>
        private CEnumerator.ReturnCode ValidateAccessLink(DataSet oDsInput)
        {
            // Starts as Functional_Error so that every early return reports failure; only the
            // assignment at the end of the try block changes it.
            CEnumerator.ReturnCode ReturnValue = CEnumerator.ReturnCode.Functional_Error;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDbMgr;
            CTools oTools;

            DataSet oDS = null;
            DataSet oDS2 = null;
            DataSet oDS3 = null;
            DataSet oDS4 = null;
            DataSet oDS5 = null;
            DataTable oDT = null;
            DateTime dExpiryDate = new DateTime();

            string sSQL = string.Empty;
            string sPassword = string.Empty;
            string sNewpassword = string.Empty;
            string sProjName = string.Empty;
            string sGUID = string.Empty;
            List<string> Params = null;
            List<string> oReceivers = null;

            int iENABLE_OTP = -1;
            string sOTP = string.Empty;
            string RecipeintMailAddress = string.Empty;
            string ProcessName = "Access Link";
            int iOTP = -1;
            int iLinkId = -1;
            int ProcessID = -1;
            int iRecordsAffected = 0;
            int iIsValidOTP = 0;
            int iIsValidRecipient = 0;
            int iObjectID = -1;
            int iOtpType = -1;
            int iProjectID = -1;
            int iOrderID = -1;
            CEnumerator.Objects iObjectType;
            try
            {
                // Paired with the exit trace in the finally block, which runs on every return
                // path, including the early ones.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Methods);

                #region Basic validations
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return ReturnValue;
                }
                if (ValidateDataAccessLink(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return ReturnValue;
                }
                // int.TryParse writes 0 on failure, so a missing or non-numeric LINK_ID such as
                // "abc" becomes 0 and is rejected below; PROCESS_ID gets no such check and can end
                // up 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["LINK_ID"].ToString(), out iLinkId);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out ProcessID);
                if (iLinkId <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return ReturnValue;
                }
                #endregion

                oDbMgr = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                #region [Process Details Table]
                // FillProcessDetails below writes log rows into PROCESS_DETAILS, so the table must
                // exist first; the table added is the one CreateTableProcessDetails returns.
                if (!oDsInput.Tables.Contains("PROCESS_DETAILS"))
                {
                    oDT = new DataTable();
                    oDT.TableName = "PROCESS_DETAILS";
                    oDT = oTools.CreateTableProcessDetails();
                    oDsInput.Tables.Add(oDT);
                }
                #endregion

                oDS = new DataSet();
                Params = new List<string>();
                Params.Add(iLinkId.ToString());
                // Query 153 is keyed by the link id and cut down to three fields; only the first
                // row is read, and no row at all stops the method with message 322.
                oDS = oDbMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 153, Params), "OBJECT_TYPE,ENABLE_OTP,EXPIRY_DATE"), false);
                if (oDS == null || oDS.Tables.Count == 0 || oDS.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 322), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return ReturnValue;
                }
                // The column is created when absent so that the resolved object type can be handed
                // back to the caller inside its own input DataSet.
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("OBJECT_TYPE"))
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("OBJECT_TYPE", typeof(int));
                }

                // Enum.TryParse accepts a name or a numeric string; a numeric string such as "7"
                // succeeds even when 7 is not a defined member, and a failed parse leaves the
                // default value 0.
                Enum.TryParse<CEnumerator.Objects>(oDS.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectType);
                oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"] = (int)iObjectType;
                // Only the value 1 switches on the OTP checks; a null or non-numeric ENABLE_OTP
                // parses to 0 and they are skipped.
                int.TryParse(oDS.Tables[0].Rows[0]["ENABLE_OTP"].ToString(), out iENABLE_OTP);

                // An empty or unparseable EXPIRY_DATE skips the expiry check entirely. Only date
                // parts are compared, so a link expiring later today is still accepted, while one
                // that expired on the previous day is rejected with message 323.
                if (DateTime.TryParse(oDS.Tables[0].Rows[0]["EXPIRY_DATE"].ToString(), out dExpiryDate))
                {
                    if (dExpiryDate.Date < DateTime.Parse(oTools.GetDate(CEnumerator.TimeAccuracy.Date, false)))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 323), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                        return ReturnValue;
                    }
                }

                if (iENABLE_OTP == 1)
                {
                    // With OTP enabled a recipient is mandatory; an address that ValidateEmailID
                    // rejects is both reported and logged to PROCESS_DETAILS.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIPIENT"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIPIENT"].ToString().Length > 0)
                    {
                        RecipeintMailAddress = oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIPIENT"].ToString();
                        if (ValidateEmailID(RecipeintMailAddress) == CEnumerator.ReturnCode.Functional_Error)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 110), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                            // Logs the message just added, taken as the last entry of
                            // moBaton.Messages, together with the error code for message 110.
                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], ProcessID, ProcessName, CEnumerator.Objects.Log, iLinkId, "", CEnumerator.ReturnCode.Functional_Error, moBaton.Messages[moBaton.Messages.Count - 1], CMsgManager.GetErrorCode(CEnumerator.Modules.BIZLOGIC, 110), CEnumerator.ErrorType.Error);
                            return ReturnValue;
                        }

                    }
                    else
                    {
                        // Params still holds only the link id here, which is passed as the message
                        // parameter.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 109, Params), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                        return ReturnValue;
                    }

                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["OTP"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["OTP"].ToString().Length > 0)
                    {
                        // A non-numeric OTP parses to 0 and is still sent to the database check,
                        // which then decides whether it matches.
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OTP"].ToString(), out iOTP);
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 111, Params), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                        return ReturnValue;
                    }
                    // Params is rebuilt in the order query 149 expects: link id, recipient
                    // address, then OTP.
                    Params = new List<string>();
                    Params.Add(iLinkId.ToString());
                    Params.Add(RecipeintMailAddress.ToString());
                    Params.Add(iOTP.ToString());
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 149, Params);

                    // An empty result is reported with message 234 rather than as a wrong
                    // recipient or OTP.
                    oDS4 = oDbMgr.GetData(sSQL, false);
                    if (oDS4 == null || oDS4.Tables.Count < 1 || oDS4.Tables[0].Rows.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 234), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                        return ReturnValue;
                    }

                    // The recipient is checked before the OTP, so a wrong recipient yields message
                    // 110 with a log entry, while a wrong OTP yields message 112 without one; any
                    // value other than 1, including null, fails.
                    int.TryParse(oDS4.Tables[0].Rows[0]["IS_VALID_RECIPIENT"].ToString(), out iIsValidRecipient);
                    if (iIsValidRecipient !=1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 110), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                        oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], ProcessID, ProcessName, CEnumerator.Objects.Log, iLinkId, "", CEnumerator.ReturnCode.Functional_Error, moBaton.Messages[moBaton.Messages.Count - 1], CMsgManager.GetErrorCode(CEnumerator.Modules.BIZLOGIC, 110), CEnumerator.ErrorType.Error);
                        return ReturnValue;
                    }
                    int.TryParse(oDS4.Tables[0].Rows[0]["IS_VALID_OTP"].ToString(), out iIsValidOTP);
                    if (iIsValidOTP != 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 112), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                        return ReturnValue;
                    }
                }
                #region [Internal recpt validation based on otype]
                oDS2 = new DataSet();
                Params = new List<string>();
                Params.Add(iLinkId.ToString());
                // A second lookup by link id returns the object type and id; this type replaces
                // the one from query 153 and drives the switch below.
                oDS3 = oDbMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 154, Params), "OBJECT_TYPE,OBJECT_ID"), false);
                if (oDS3 == null || oDS3.Tables.Count == 0 || oDS3.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 234), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return ReturnValue;
                }

                int.TryParse(oDS3.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out iObjectID);
                int.TryParse(oDS3.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iOtpType);
                // The cast accepts any integer, so a value matching none of the cases below simply
                // falls through the switch.
                iObjectType = (CEnumerator.Objects)iOtpType;

                oDbMgr = new CDBManager(ref moBaton);
                oReceivers = new List<string>();
                // The receiver list holds the single RECIPIENT address that IsProjectResource
                // checks.
                oReceivers.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIPIENT"].ToString());
                CProjects oProjects = null;
                oProjects = new CProjects(ref moBaton);
                // Only these three object types get a membership check; any other type reaches
                // Success once the earlier checks have passed.
                switch (iObjectType)
                {
                    case CEnumerator.Objects.IDoc:
                        oDS = new DataSet();

                        CSQLManager.MakeParm(ref oDS, "IDOC_ID", CEnumerator.DBManager.DataTypes.INT, iObjectID.ToString(), CEnumerator.DBManager.DBOperators.opEqual);
                        // For an IDoc, ORDER_ID is read from DOC_INFO by IDOC_ID; the membership
                        // check below runs only for a positive order id, so a non-positive one
                        // lets the link through.
                        if (oDbMgr.GetFieldValue<int>("DOC_INFO", "ORDER_ID", ref iOrderID, oDS) == CEnumerator.ReturnCode.Functional_Error)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.IDOC, 258), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                            return ReturnValue;
                        }
                        oReceivers = new List<string>();
                        oReceivers.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIPIENT"].ToString());
                        // A recipient who is not a project resource returns Functional_Error
                        // without adding a message here.
                        if (iOrderID > 0 && oReceivers != null && oReceivers.Count > 0 && oProjects.IsProjectResource(oReceivers, iOrderID) == false)
                        {
                            return ReturnValue;
                        }
                        break;
                    case CEnumerator.Objects.Transmittal:
                        oDS = new DataSet();
                        CSQLManager.MakeParm(ref oDS, "TRANS_ID", CEnumerator.DBManager.DataTypes.INT, iObjectID.ToString(), CEnumerator.DBManager.DBOperators.opEqual);
                        // For a transmittal, PROJECT_ID is read from TRANSMITTAL_MST by TRANS_ID,
                        // and the same positive-id rule decides whether membership is checked.
                        if (oDbMgr.GetFieldValue<int>("TRANSMITTAL_MST", "PROJECT_ID", ref iProjectID, oDS) == CEnumerator.ReturnCode.Functional_Error)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 90), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                            return ReturnValue;
                        }
                        oReceivers = new List<string>();
                        oReceivers.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIPIENT"].ToString());
                        if (iProjectID > 0 && oReceivers != null && oReceivers.Count > 0 && oProjects.IsProjectResource(oReceivers, iProjectID) == false)
                        {
                            return ReturnValue;
                        }
                        break;
                    case CEnumerator.Objects.FormType:
                        Params = new List<string>();
                        Params.Add(iObjectID.ToString());
                        // For a form type, query 399 supplies ORDER_ID; an empty result stops with
                        // message 288, and an ORDER_ID that does not parse becomes 0, which skips
                        // the membership check.
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.IDOC, 399, Params);
                        oDS5 = oDbMgr.GetData(sSQL, false);
                        if (oDS5 == null || oDS5.Tables.Count == 0 || oDS5.Tables[0].Rows.Count == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.IDOC, 288), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                            return ReturnValue;
                        }
                        int.TryParse(oDS5.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderID);
                        oReceivers = new List<string>();
                        oReceivers.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIPIENT"].ToString());
                        if (iOrderID > 0 && oReceivers != null && oReceivers.Count > 0 && oProjects.IsProjectResource(oReceivers, iOrderID) == false)
                        {
                            return ReturnValue;
                        }
                        break;
                }
                #endregion
                // Reached only when no check above returned early.
                ReturnValue = CEnumerator.ReturnCode.Success;
            }
            catch (Exception exc)
            {
                // The exception text becomes the parameter of message 1; ReturnValue is still
                // Functional_Error because Success is set only as the last step of the try block.
                List<String> oMessage = new List<string>();
                oMessage.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, oMessage), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                // Runs after every return, so the exit trace always matches the entry trace.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Methodo);
                oDiag = null;
                oDbMgr = null;
                oDS = null;
                Params = null;
                oReceivers = null;
                oTools = null;
            }
            return ReturnValue;
        }
    }
}
