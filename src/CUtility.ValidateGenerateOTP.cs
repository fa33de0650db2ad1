/*
 * Validates requests for a link's one-time passcode, generates and stores the code, and describes
 * and checks the input for removing a link. GenerateOTP is the entry point. It checks its input
 * and calls ValidateGenerateOTP. It then draws an unused six-digit code from
 * GenerateRandomLinkOTP, inserts or updates a LINK_OTP_DTLS row, and writes the code back into the
 * caller's INPUT_MAIN row. Problems are reported by adding messages to the shared moBaton.Messages
 * and returning GSBFailure; only GenerateRandomLinkOTP and GetSchemaRemoveLink let exceptions
 * escape. Each method brackets its work with CDiagnostics Begin and End calls. GetSchemaRemoveLink
 * and ValidateDataRemoveLink stand apart from the OTP flow and cover the INPUT_MAIN table of a
 * link removal.
 */
#region "Imports"
using System;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_SQLBank;
using System.Data;
using System.Text;
using Wrench_DataContract;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
#endregion
namespace PelvaNix
{
    public partial class CUtility
    {
        #region "Methods"
        #region "Public"
        #region"logotp"

        #region "Method"
        /// <summary>
        /// Returns GSBSuccess only after every check on the link and recipient in INPUT_MAIN
        /// passes. Each failed check adds one message to moBaton.Messages and returns at once, so
        /// only the first problem is reported. It also changes the caller's dataset: it may add a
        /// PROCESS_DETAILS table, it adds and fills an OBJECT_TYPE column, and on recipient
        /// failures it writes a process-details row.
        /// </summary>
        private CEnumerator.ReturnCode ValidateGenerateOTP(DataSet oDsInput)
        {
            #region "Variable declaration"
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            CDBManager moDBManager;
            CTools moTools;
            List<CEnumerator.Link.LinkProperties> loLnkTypes = null;
            string lsSQL = string.Empty;
            string lsRecipient = string.Empty;
            CEnumerator.Objects lenObjectType;
            // Starts as failure and is set to success only as the last step of the try block, so
            // every early return and any caught exception yield GSBFailure.
            CEnumerator.ReturnCode lenReturnValue = CEnumerator.ReturnCode.GSBFailure;
            DataSet loDs = null;
            DataSet loDataSetSaved = null;
            DataTable ltbProcessDtails = null;
            string processName = "Generate OTP";
            List<string> laMsgParams = null;
            List<string> lasMsg = null;
            int liProcessID = -1;
            int liLinkId = -1;
            int liObjectID = -1;
            int liEnableOTP = 0;
            // Stays 0 when REGENERATE_OTP is null or empty; the status checks at the end treat 0
            // and 1 differently.
            int liGenerateOTPRegardless = 0;
            int liOTPStatus = -1;
            int liIsValidRecipient = 0;

            #endregion
            try
            {
                // Begin is paired with End in the finally block, which also runs on each early
                // return. INPUT_MAIN is read by name after only a table count check, so a dataset
                // without that table throws, and the catch reports a system error.
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                //Null Check
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)

                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RADARSERV, CEnumerator.Messages.InvalidFunctionParam, null), String.Empty, -1, -1, String.Empty);
                    return lenReturnValue;
                }
                //Validate Data
                if (ValidateDataGenerateOTP(oDsInput) != CEnumerator.ReturnCode.GSBSuccess)
                {
                    // No message is added at this step; the failure result is returned as it is.
                    return lenReturnValue;
                }
                //Input Params
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out liProcessID);
                // TryParse stores 0 when the text does not parse, so a bad LINK_ID is rejected by
                // the check below along with negative IDs.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["LINK_ID"].ToString(), out liLinkId);

                if (liLinkId <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RADARSERV, CEnumerator.Messages.InvalidFunctionParam, null), String.Empty, -1, -1, String.Empty);
                    return lenReturnValue;
                }
                //Output
                moDBManager = new CDBManager(ref moBaton);
                moTools = new CTools(ref moBaton);
                //Add Table For Response 
                if (!oDsInput.Tables.Contains("PROCESS_DETAILS"))
                {
                    ltbProcessDtails = new DataTable();
                    ltbProcessDtails.TableName = "PROCESS_DETAILS";
                    ltbProcessDtails = moTools.CreateTableProcessDetails();
                    // The table is created only when absent; a PROCESS_DETAILS table supplied by
                    // the caller is reused, and FillProcessDetails writes into whichever one is
                    // present.
                    oDsInput.Tables.Add(ltbProcessDtails);
                }

                #region "Validating Link Details"
                //Get Link details
                loDs = new DataSet();
                loLnkTypes = new List<CEnumerator.Link.LinkProperties>();
                loLnkTypes.Add(CEnumerator.Link.LinkProperties.BasicDetails);
                // GetLinkDetails fills loDs by reference, and the LINK_DETAILS table it should
                // hold is checked right after.
                GetLinkDetails(liLinkId, ref loDs, loLnkTypes, false);

                // A missing dataset, a missing table and an empty table are all reported as an
                // invalid or expired link, so the row-0 reads below never meet an empty table.
                if (loDs == null || !loDs.Tables.Contains("LINK_DETAILS") || (loDs.Tables.Contains("LINK_DETAILS") && loDs.Tables["LINK_DETAILS"].Rows.Count == 0))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RADARSERV, CEnumerator.Messages.LinkInvalidOrExpired, null), String.Empty, -1, -1, String.Empty);
                    return lenReturnValue;
                }
                //Add Object Type
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("OBJECT_TYPE"))
                {
                    // The column is added only when absent; a caller-supplied OBJECT_TYPE value is
                    // overwritten.
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("OBJECT_TYPE", typeof(int));
                }
                //Convert Object type String to Enum
                Enum.TryParse(loDs.Tables["LINK_DETAILS"].Rows[0]["OBJECT_TYPE"].ToString(), out lenObjectType);
                // When Enum.TryParse fails, the out variable holds the enum's default value, and
                // that value is what gets stored.
                oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"] = (int)lenObjectType;
                //Check Expiry Date
                if (DateTime.TryParse(loDs.Tables["LINK_DETAILS"].Rows[0]["EXPIRY_DATE"].ToString(), out DateTime expiryDate) && expiryDate < DateTime.Parse(moTools.GetDate(CEnumerator.TimeAccuracy.FullDate, false, CEnumerator.Utilities.CustomDateFormat.DateTimeSeconds)))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RADARSERV, CEnumerator.Messages.ExpiredLink, null), String.Empty, -1, -1, String.Empty);
                    return lenReturnValue;
                }
                //Validate Regenerate OTP

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REGENERATE_OTP"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["REGENERATE_OTP"].ToString().Length > 0)
                {
                    // The row indexer throws if REGENERATE_OTP is not a column at all, and the
                    // catch below turns that into a system error.
                    Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["REGENERATE_OTP"].ToString(), out liGenerateOTPRegardless);
                }
                // Only the value 1 enables OTP; null, blank or any other number stops at the next
                // check.
                Int32.TryParse(loDs.Tables["LINK_DETAILS"].Rows[0]["ENABLE_OTP"].ToString(), out liEnableOTP);
                //Check Enable OTP
                if (liEnableOTP != 1)
                {
                    // laMsgParams is still null here, so this message is built without parameters,
                    // like the calls that pass null.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RADARSERV, CEnumerator.Messages.LinkOTPNotRequired, laMsgParams), String.Empty, -1, -1, String.Empty);
                    return lenReturnValue;
                }
                //Validate Recipient
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIPIENT"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIPIENT"].ToString().Length > 0)
                {
                    lsRecipient = oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIPIENT"].ToString();
                    if (ValidateEmailID(lsRecipient) == CEnumerator.ReturnCode.GSBFailure)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RADARSERV, CEnumerator.Messages.InvalidEmailId, null), String.Empty, -1, -1, String.Empty);
                        //Fill Process Data
                        moTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], liProcessID, processName, CEnumerator.Objects.Processes, liLinkId, String.Empty, CEnumerator.ReturnCode.GSBFailure, moBaton.Messages[moBaton.Messages.Count - 1], CMsgManager.GetErrorCode(CEnumerator.Modules.RADARSERV, (int)CEnumerator.Messages.InvalidEmailId), CEnumerator.ErrorType.Common);
                        return lenReturnValue;
                    }
                }
                else
                {
                    // A null or empty recipient stops here without a process-details row, unlike
                    // the invalid-address case above.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RADARSERV, CEnumerator.Messages.MobieNoRequired, laMsgParams), String.Empty, -1, -1, String.Empty);
                    return lenReturnValue;
                }

                laMsgParams = new List<string>();
                laMsgParams.Add(liLinkId.ToString());
                // Single quotes are doubled so the recipient can sit inside a quoted SQL literal
                // in the template; for example a'b becomes a''b.
                laMsgParams.Add(lsRecipient.Replace("'", "''"));
                // Parameters reach the template in order: link ID, escaped recipient, then
                // liObjectID, which is still -1 at this point in both branches.
                laMsgParams.Add(liObjectID.ToString());
                //Pass Object Type
                if (lenObjectType == CEnumerator.Objects.Form)
                {
                    // Form links use the ValidateLinkMobileNo template with the three parameters
                    // above.
                    lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.RADARSERV, (int)CEnumerator.RadarServ.ValidateLinkMobileNo, laMsgParams);

                }
                else if (lenObjectType == CEnumerator.Objects.RadarItem)
                {
                    // For RadarItem links, OBJECT_ID is looked up in LINK_OBJECTS by LINK_ID and
                    // appended as a fourth parameter for the ValidateEventMobileNo template.
                    loDataSetSaved = new DataSet();
                    CSQLManager.MakeParm(ref loDataSetSaved, "LINK_ID", CEnumerator.DBManager.DataTypes.Number, liLinkId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    moDBManager.GetFieldValue("LINK_OBJECTS", "OBJECT_ID", ref liObjectID, loDataSetSaved);
                    laMsgParams.Add(@liObjectID.ToString());
                    lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.RADARSERV, (int)CEnumerator.RadarServ.ValidateEventMobileNo, laMsgParams);
                }


                // lsSQL is still empty when the object type is neither Form nor RadarItem.
                loDs = moDBManager.GetData(lsSQL);
                if (loDs == null || loDs.Tables.Count < 1 || loDs.Tables[0].Rows.Count == 0)
                {

                    // No row back from the template means the link and recipient pair could not be
                    // checked, which is reported as data not found.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RADARSERV, CEnumerator.Messages.DataNotFound, null), String.Empty, -1, -1, String.Empty);
                    return lenReturnValue;
                }
                //Validate Recipient  
                Int32.TryParse(loDs.Tables[0].Rows[0]["IS_VALID_RECIPIENT"].ToString(), out liIsValidRecipient);
                if (liIsValidRecipient != GSB_ONE)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RADARSERV, CEnumerator.Messages.InvalidEmailId, null), String.Empty, -1, -1, String.Empty);
                    //Fill Process Data
                    moTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], liProcessID, processName, CEnumerator.Objects.Processes, liLinkId, String.Empty, CEnumerator.ReturnCode.GSBFailure, moBaton.Messages[moBaton.Messages.Count - 1], CMsgManager.GetErrorCode(CEnumerator.Modules.RADARSERV, (int)CEnumerator.Messages.InvalidEmailId), CEnumerator.ErrorType.Common);
                    return lenReturnValue;
                }
                //Validate OTP needed or not
                Int32.TryParse(loDs.Tables[0].Rows[0]["OTP_STATUS"].ToString(), out liOTPStatus);
                // OTP_STATUS and the regenerate flag choose the outcome. Status 0 without
                // regenerate is refused with the three-minute message, and a negative status with
                // regenerate 1 is refused as already sent. Every other pair passes, for example
                // status 0 with regenerate 1, or any positive status. An OTP_STATUS that does not
                // parse becomes 0.
                if (liOTPStatus == 0 && liGenerateOTPRegardless == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RADARSERV, CEnumerator.Messages.OTPSendInLessThreeMinutes, null), String.Empty, -1, -1, String.Empty);
                    return lenReturnValue;
                }
                else if (liOTPStatus < 0 && liGenerateOTPRegardless == 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RADARSERV, CEnumerator.Messages.OTPSentAlready, null), String.Empty, -1, -1, String.Empty);
                    return lenReturnValue;
                }
                #endregion
                lenReturnValue = CEnumerator.ReturnCode.GSBSuccess;
            }
            catch (Exception Ex)
            {
                //Error
                lasMsg = new List<string>();
                lasMsg.Add(Ex.Message);
                // The exception text is passed as the message parameter, and the method then
                // returns GSBFailure.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RADARSERV, CEnumerator.Messages.SystemError, lasMsg), String.Empty, -1, -1, String.Empty);
            }
            finally
            {
                // Runs on every exit, early returns included, so the End trace always follows
                // Begin.
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                //Release Objects
                moDiag = null;
                moDBManager = null;
                loDs = null;
                loDataSetSaved = null;
                laMsgParams = null;
                lasMsg = null;
                moTools = null;
            }
            return lenReturnValue;
        }

        #region "Validate number, OTP"

        /// <summary>
        /// Method to generate OTP for Link.
        /// </summary>
        /// <returns>CEnumerator.ReturnCode</returns>
        private CEnumerator.ReturnCode GenerateOTP(ref DataSet roDsInput)
        {
            //Variable Declaration
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            CDBManager moDBManager = null;
            CTools moTools = null;
            // Set to success only after the SQL has run and the code is written back, so every
            // early exit returns failure.
            CEnumerator.ReturnCode lenReturnValue = CEnumerator.ReturnCode.GSBFailure;
            List<string> lsSQLs = new List<string>();
            List<string> lasMsgParams = new List<string>();
            List<string> lstParamsUpdate = null;
            DataColumn lOTP = null;
            DataSet ldsParams = null;
            string lsSQL = string.Empty;
            string lsRecipient = string.Empty;
            int liGenerateOTPRegardless = 0;
            int liLinkId = -1;
            int liLinkOTPId = -1;
            int liOTP = -1;

            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                //Check Input DataSet
                if (roDsInput == null || roDsInput.Tables.Count == 0 || roDsInput.Tables[0].Rows.Count == 0 || !int.TryParse(roDsInput.Tables[0].Rows[0]["LINK_ID"].ToString(), out liLinkId))
                {
                    // This check reads the first table by position, while later reads use
                    // INPUT_MAIN by name. LINK_ID must parse as an integer or nothing further
                    // runs.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RADARSERV, CEnumerator.Messages.InvalidFunctionParam, null), String.Empty, -1, -1, String.Empty);
                    return lenReturnValue;
                }
                moDBManager = new CDBManager(ref moBaton);
                moTools = new CTools(ref moBaton);
                //Validate Generate OTP
                if (ValidateGenerateOTP(roDsInput) != CEnumerator.ReturnCode.GSBSuccess)
                {
                    // ValidateGenerateOTP has already added its own messages and may have added
                    // OBJECT_TYPE and PROCESS_DETAILS to this same dataset.
                    return lenReturnValue;
                }
                //Validate Data
                int.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[0]["LINK_ID"].ToString(), out liLinkId);

                //OTP Regenerate
                int.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[0]["REGENERATE_OTP"].ToString(), out liGenerateOTPRegardless);


                // Draws a code that no LINK_OTP_DTLS row for this link already holds.
                liOTP = GenerateRandomLinkOTP(liLinkId);
                // If the date text does not parse, liGeneratedOn is DateTime.MinValue and that
                // value is what gets stored.
                DateTime.TryParse(moTools.GetDate(CEnumerator.TimeAccuracy.FullDate, false, CEnumerator.Utilities.CustomDateFormat.DateTimeSeconds), out DateTime liGeneratedOn);
                // RECIPIENT has already passed ValidateGenerateOTP, so it is non-empty and a valid
                // address here.
                lsRecipient = roDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIPIENT"].ToString();
                /* Check if the OTP need to be sent regardless while retrieving other details */
                ldsParams = new DataSet();
                CSQLManager.MakeParm(ref ldsParams, "LINK_ID", CEnumerator.DBManager.DataTypes.Number, liLinkId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref ldsParams, "RECIPIENT", CEnumerator.DBManager.DataTypes.Text, lsRecipient, CEnumerator.DBManager.DBOperators.Equal);
                // Looks up an existing OTP row for this exact link and recipient pair. liLinkOTPId
                // starts at -1, and a value of zero or less afterwards counts as no row.
                moDBManager.GetFieldValue("LINK_OTP_DTLS", "OTP_ID", ref liLinkOTPId, ldsParams);
                // A new row is inserted only when regeneration was not requested and no row was
                // found. Every other case takes the update branch with the looked-up ID, including
                // any request whose REGENERATE_OTP equals GSB_ONE.
                if (liGenerateOTPRegardless != GSB_ONE && liLinkOTPId <= 0)
                {
                    //Get New Link OTP Id
                    liLinkOTPId = GetNextId(CEnumerator.Utilities.Identifiers.LinkOTPId);
                    //Insert OTP
                    ldsParams = new DataSet();
                    CSQLManager.MakeParm(ref ldsParams, "OTP_ID", CEnumerator.DBManager.DataTypes.Number, liLinkOTPId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref ldsParams, "LINK_ID", CEnumerator.DBManager.DataTypes.Number, liLinkId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref ldsParams, "RECIPIENT", CEnumerator.DBManager.DataTypes.Text, lsRecipient, CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref ldsParams, "OTP", CEnumerator.DBManager.DataTypes.Number, liOTP.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref ldsParams, "STATUS", CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.LinkOTPStatus.Sent).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref ldsParams, "GENERATED_ON", CEnumerator.DBManager.DataTypes.DateTime, liGeneratedOn.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture), CEnumerator.DBManager.DBOperators.Equal); // mseconds not required in Date time field
                    // The statement built from the table name and these six values is only queued
                    // here. It runs at ExecuteSQL below, with status Sent.
                    lsSQLs.Add(CSQLManager.GetSQL("LINK_OTP_DTLS", ldsParams));
                }
                else
                {
                    ldsParams = new DataSet();
                    CSQLManager.MakeParm(ref ldsParams, "OTP", CEnumerator.DBManager.DataTypes.Number, liOTP.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref ldsParams, "STATUS", CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.LinkOTPStatus.Resent).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref ldsParams, "GENERATED_ON", CEnumerator.DBManager.DataTypes.DateTime, liGeneratedOn.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture), CEnumerator.DBManager.DBOperators.Equal); // No mseconds in Date time field
                    // VERIFIED_ON is set to null, which clears any earlier verification time, and
                    // the status becomes Resent.
                    CSQLManager.MakeParm(ref ldsParams, "VERIFIED_ON", CEnumerator.DBManager.DataTypes.DateTime, null, CEnumerator.DBManager.DBOperators.Equal);
                    // The set clause is built from the four values using the client's time zone.
                    // It is then placed into the UpdateLinkOTP template together with the OTP ID.
                    lsSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, ldsParams);
                    lstParamsUpdate = new List<string>();
                    lstParamsUpdate.Add(lsSQL);
                    lstParamsUpdate.Add(liLinkOTPId.ToString());
                    lsSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.RADARSERV, (int)CEnumerator.RadarServ.UpdateLinkOTP, lstParamsUpdate));
                }
                //Execute SQL
                if (moDBManager.ExecuteSQL(lsSQLs) != CEnumerator.ReturnCode.GSBSuccess)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RADARSERV, CEnumerator.Messages.ProcessingFailed, null), String.Empty, -1, -1, String.Empty);
                    return lenReturnValue;
                }
                //Add OTP in input dataset
                if (!roDsInput.Tables["INPUT_MAIN"].Columns.Contains("OTP"))
                {
                    lOTP = new DataColumn("OTP", typeof(int));
                    roDsInput.Tables["INPUT_MAIN"].Columns.Add(lOTP);
                }
                // The code is written into the caller's own INPUT_MAIN row, which is how
                // GenerateOTP hands it back.
                roDsInput.Tables["INPUT_MAIN"].Rows[0]["OTP"] = liOTP;
                // Commits every pending edit in the dataset, including OBJECT_TYPE and any
                // process-details rows added during validation, so all rows read as Unchanged
                // afterwards.
                roDsInput.AcceptChanges();
                //Success
                lenReturnValue = CEnumerator.ReturnCode.GSBSuccess;
            }
            catch (Exception Ex)
            {
                //Error
                lasMsgParams = new List<string>();
                lasMsgParams.Add(Ex.Message);
                // Exceptions from GenerateRandomLinkOTP, which has no catch of its own, also end
                // up here.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RADARSERV, CEnumerator.Messages.SystemError, lasMsgParams), String.Empty, -1, -1, String.Empty);
            }
            finally
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                //Release Objects
                moDiag = null;
                moDBManager = null;
                moTools = null;
                lOTP = null;
                lsSQLs = null;
                lasMsgParams = null;
                lstParamsUpdate = null;
            }
            return lenReturnValue;
        }

        /// <summary>
        /// Returns a six-digit code from 100000 to 999998 that no LINK_OTP_DTLS row for iLinkID
        /// already uses, drawing again until the candidate's row count is zero. There is no catch
        /// block, so database or generator exceptions pass to the caller.
        /// </summary>
        private int GenerateRandomLinkOTP(int iLinkID)
        {
            //Variable Declaration
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            RandomNumberGenerator loRandom = null;
            CDBManager moDBManager;
            byte[] labRandom = new byte[4];


            // Starts at 1 so the loop body runs at least once.
            int liCount = 1;
            int liOTP = -1;

            DataSet ldsParams = null;
            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                //Instantiate
                moDBManager = new CDBManager(ref moBaton);
                loRandom = RandomNumberGenerator.Create();
                //Check for Unique OTP's 
                while (liCount > 0)
                {
                    loRandom.GetBytes(labRandom);
                    // Four random bytes form an unsigned 32-bit value. Its remainder by 899999
                    // lies in 0..899998, and adding 100000 keeps every code at six digits. For
                    // example, 1000000 % 899999 = 100001, giving the code 200001. The remainder
                    // always fits in an int, so the cast cannot overflow.
                    liOTP = 100000 + (int)(BitConverter.ToUInt32(labRandom, 0) % 899999);
                    ldsParams = new DataSet();
                    CSQLManager.MakeParm(ref ldsParams, "LINK_ID", CEnumerator.DBManager.DataTypes.Number, iLinkID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // The candidate is compared as text and only within the same link, so the same
                    // code may exist under other links.
                    CSQLManager.MakeParm(ref ldsParams, "OTP", CEnumerator.DBManager.DataTypes.Text, liOTP.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // A count of zero means the candidate is unused. A negative count would also
                    // end the loop and return the candidate.
                    liCount = moDBManager.GetRowCount("LINK_OTP_DTLS", "LINK_ID", ldsParams);
                    //If OTP does not exist | return OTP
                    if (liCount == 0)
                    {
                        break;
                    }
                }

            }
            finally
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                //Release Objects
                if (loRandom != null)
                {
                    // The generator is disposed on every exit, including when an exception leaves
                    // the loop.
                    loRandom.Dispose();
                }
                loRandom = null;
                moDBManager = null;
                moDiag = null;
                ldsParams = null;
            }
            return liOTP;
        }

        #endregion


        #endregion
        #endregion
        #region "Remove Link Process"
        /// <summary>
        /// Builds the expected input shape for removing a link: one INPUT_MAIN table with number
        /// columns PROCESS_ID and LINK_ID, keyed on PROCESS_ID. Exceptions are not caught here.
        /// </summary>
        private DataSet GetSchemaRemoveLink()
        {
            //Variable Declaration
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);

            DataSet loDsSchema = new DataSet();
            DataTable Dt = null;

            try
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                CTools moTools = new CTools(ref moBaton);

                Dt = new DataTable();
                Dt.TableName = "INPUT_MAIN";

                //Add columns to datatable
                // Add table columns
                moTools.AddInputDataColumn(ref Dt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Number, bIsNullable: true, bDoRequiredFieldValidation: true);
                // PROCESS_ID is created nullable but flagged for required-field validation;
                // LINK_ID uses the helper's defaults. Once PROCESS_ID becomes the primary key,
                // ADO.NET also makes it unique and disallows nulls.
                moTools.AddInputDataColumn(ref Dt, "LINK_ID", CEnumerator.DBManager.DataTypes.Number);
                // Add table to data set.
                loDsSchema.Tables.Add(Dt);
                // Set table primary key
                loDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[]{
                    (loDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"])};
            }
            finally
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                loDiag = null;
                Dt = null;
            }
            return loDsSchema;
        }
        /// <summary>
        /// Method to validate the input data of Remove Link Service
        /// </summary>
        /// <returns>Returns a CEnumerator.ReturnCode (SUCCESS for pass, FAILURE for validation fails)</returns>
        private CEnumerator.ReturnCode ValidateDataRemoveLink(DataSet oDsInput)
        {
            //Variable Declaration
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            // Success is set only when ValidateInputDataTable returns true. A false result adds no
            // message of its own and relies on the column messages it collected.
            CEnumerator.ReturnCode lenReturnValue = CEnumerator.ReturnCode.GSBFailure;

            string lsColumnToValidate = string.Empty;
            string lsDataType = string.Empty;
            string lsValue = string.Empty;

            List<CMessage> loColMessages = null;
            List<string> lasMsg = null;

            try
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                //Check if the input data is null,return empty result set
                if (oDsInput == null || oDsInput.Tables.Count < GSB_ONE)
                {
                    //invalid function param
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RADARSERV, CEnumerator.Messages.InvalidFunctionParam, null), String.Empty, -1, -1, String.Empty);
                    // Only the table count is checked here; whether INPUT_MAIN exists is left to
                    // ValidateInputDataTable.
                    return lenReturnValue;
                }

                CTools loTools = new CTools(ref moBaton);

                loColMessages = new List<CMessage>();

                // lsDataType holds the name of the table to validate, and both strings name the
                // same two columns, comma-separated.
                lsDataType = "INPUT_MAIN";
                lsColumnToValidate = @"PROCESS_ID,LINK_ID";
                lsValue = @"PROCESS_ID,LINK_ID";

                //Validate Necessary Input Columns
                if (loTools.ValidateInputDataTable(CEnumerator.Modules.RADARSERV, ref loColMessages, ref oDsInput, lsDataType, lsColumnToValidate, lsValue))
                {
                    lenReturnValue = CEnumerator.ReturnCode.GSBSuccess;
                }

            }
            catch (Exception Ex)
            {
                //Error
                lasMsg = new List<string>();
                lasMsg.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RADARSERV, CEnumerator.Messages.SystemError, lasMsg), String.Empty, -1, -1, String.Empty);
            }
            finally
            {
                // Column messages are moved to moBaton in finally, so they are kept even when the
                // validation call throws after adding some. On the early return above, the list is
                // still null and nothing is added.
                if (loColMessages != null && loColMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(loColMessages);
                }
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                //release objects
                loColMessages = null;
                loDiag = null;
                lasMsg = null;
            }
            return lenReturnValue;
        }
        #endregion
        #endregion
        #endregion
    }
}
