/*
 * Checks request DataSets and looks up publishing and licence settings for document operations.
 * Problems are reported as messages on the shared moBaton rather than thrown to the caller. The
 * input validators pass an INPUT_MAIN table name and comma-separated column lists to
 * CTools.ValidateInputDataTable, then turn its boolean answer into a return code. The delete-file
 * check runs that validation first, then reads the file's properties to refuse a checked-out file.
 * The publish-server lookup works through a chain of database queries until one gives a usable
 * server, and the licence check decrypts a stored mode and expiry date and compares them with the
 * current time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Returns ValidationSuccess only when CTools accepts the INPUT_MAIN table. A null DataSet,
        /// a rejected table or an exception all leave the initial UnknownError, and the reason goes
        /// to moBaton.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataDeleteDocumentLinks(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.UnknownError;

            string sTableNames = string.Empty;
            string sKeys = string.Empty;
            string sUniqueKeys = string.Empty;

            // CTools fills lMessages through its ref parameter, and finally merges them into
            // moBaton. They therefore come after any message added directly in the body or in the
            // catch.
            List<CMessage> lMessages = null;
            List<string> lMsgValues = null;

            try
            {
                // Entry is logged inside try and the matching exit is logged in finally, so the
                // exit record is written on every return path, including after an exception.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEntry);

                if (oDsInput != null)
                {
                    lMessages = new List<CMessage>();

                    // An empty DataSet is only reported here, not rejected. Execution still
                    // reaches ValidateInputDataTable with zero tables, and the return code then
                    // depends on its answer.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DB, CMsgManager.MSG.DS_IS_EMPTY));
                    }

                    CTools oTools = new CTools(ref moBaton);

                    // PROCESS_ID and IDOC_ID are in both lists, while INT_REV_NO is only in sKeys.
                    // The strings are passed to CTools unchanged.
                    sTableNames = "INPUT_MAIN";
                    sKeys = "PROCESS_ID,IDOC_ID,INT_REV_NO";
                    sUniqueKeys = "PROCESS_ID,IDOC_ID";

                    if (oTools.ValidateInputDataTable(CEnumerator.Modules.Document, ref lMessages, ref oDsInput, sTableNames, sKeys, sUniqueKeys))
                    {
                        iRetVal = CEnumerator.ReturnCode.ValidationSuccess;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, CMsgManager.MSG.INVALID_INPUT));
                }
            }
            catch (Exception oExp)
            {
                // The exception text is the only value of the APPLICATION_EXCEPTION message, and
                // iRetVal stays UnknownError.
                lMsgValues = new List<string>();
                lMsgValues.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, CMsgManager.MSG.APPLICATION_EXCEPTION, lMsgValues));
            }
            finally
            {
                if (lMessages != null && lMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(lMessages);
                }
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionExit);
                oDiagnostics = null;
                lMessages = null;
                lMsgValues = null;
            }
            return iRetVal;
        }

        /// <summary>
        /// Follows the same flow as the document-link validator with a longer column list. Here the
        /// empty-DataSet message goes into lMessages, so it reaches moBaton together with CTools'
        /// messages in finally instead of at once.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataCheckOut(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.UnknownError;

            List<CMessage> lMessages = null;
            List<string> lMsgValues = null;

            string sTableNames = string.Empty;
            string sKeys = string.Empty;
            string sUniqueKeys = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEntry);
                if (oDsInput != null)
                {
                    lMessages = new List<CMessage>();

                    if (oDsInput.Tables.Count < 1)
                    {
                        lMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DB, CMsgManager.MSG.DS_IS_EMPTY));
                    }

                    CTools oTools = new CTools(ref moBaton);

                    sTableNames = "INPUT_MAIN";
                    // Thirteen columns are listed here, and only PROCESS_ID and FILE_ID also
                    // appear in sUniqueKeys.
                    sKeys = "PROCESS_ID,FILE_ID,MAC_ID,COUT_PATH,COUT_COMMENT,PRESERVE_ORIGINAL_FILE,LCS_CODE,USER_REV_SERIES_ID,USER_REV_NO_INDEX,USER_REV_NO_VALUE,REV_NO_INDEX,REV_NO_VALUE,REV_REQUIRED";
                    sUniqueKeys = "PROCESS_ID,FILE_ID";

                    if (oTools.ValidateInputDataTable(CEnumerator.Modules.Document, ref lMessages, ref oDsInput, sTableNames, sKeys, sUniqueKeys))
                    {
                        iRetVal = CEnumerator.ReturnCode.ValidationSuccess;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, CMsgManager.MSG.INVALID_INPUT));
                }
            }
            catch (Exception oExp)
            {
                lMsgValues = new List<string>();
                lMsgValues.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, CMsgManager.MSG.APPLICATION_EXCEPTION, lMsgValues));
            }
            finally
            {
                if (lMessages != null && lMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(lMessages);
                }

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionExit);
                oDiagnostics = null;
                lMessages = null;
                lMsgValues = null;
            }
            return iRetVal;
        }

        /// <summary>
        /// Validates INPUT_MAIN with PROCESS_ID and FILE_ID as both the key list and the unique-key
        /// list. Return codes and message handling match the document-link validator.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataUndoCheckOut(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.UnknownError;

            string sTableNames = string.Empty;
            string sKeys = string.Empty;
            string sUniqueKeys = string.Empty;

            List<CMessage> lMessages = null;
            List<string> lMsgValues = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEntry);
                if (oDsInput != null)
                {
                    lMessages = new List<CMessage>();
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DB, CMsgManager.MSG.DS_IS_EMPTY));
                    }
                    CTools oTools = new CTools(ref moBaton);
                    sTableNames = "INPUT_MAIN";
                    sKeys = "PROCESS_ID,FILE_ID";
                    sUniqueKeys = "PROCESS_ID,FILE_ID";

                    if (oTools.ValidateInputDataTable(CEnumerator.Modules.Document, ref lMessages, ref oDsInput, sTableNames, sKeys, sUniqueKeys))
                    {
                        iRetVal = CEnumerator.ReturnCode.ValidationSuccess;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, CMsgManager.MSG.INVALID_INPUT));
                }
            }
            catch (Exception oExp)
            {
                lMsgValues = new List<string>();
                lMsgValues.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, CMsgManager.MSG.APPLICATION_EXCEPTION, lMsgValues));
            }
            finally
            {
                if (lMessages != null && lMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(lMessages);
                }
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionExit);
                oDiagnostics = null;
                lMessages = null;
                lMsgValues = null;
            }
            return iRetVal;
        }

        /// <summary>
        /// Fills the ref URL and id by trying, in order: the server tied to the login name, the
        /// least-used server, a file-size choice among several least-used servers, and finally the
        /// full server list when it holds exactly one entry. Those steps return Success or Failed,
        /// and UnknownError comes back only when an exception is caught.
        /// </summary>
        private CEnumerator.ReturnCode GetPublishServerDetails(int iServerID, string sLogin_name, ref int iPublishServerId, ref string sPublishServerURL)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.UnknownError;

            DataSet oDsOutput = null;
            DataSet oDsOutput_dummy = null;
            List<string> lMsgValues = null;
            List<string> lParams = null;
            // This value is sent as the text "-1" to both least-used-server queries. It is a
            // separate variable from the ref parameter iPublishServerId, which differs only in the
            // case of one letter.
            int iPublishServerID = -1;
            DataRow[] drSelectedServer = null;
            DataRow[] drSelectedServer_dummy = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEntry);

                lParams = new List<string>();
                // A null login name throws here, and the catch turns it into UnknownError.
                lParams.Add(sLogin_name.ToString());

                // The first row of the login query supplies both columns, and any further rows are
                // ignored.
                oDsOutput = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DocBasic, CSQLManager.SQL.USER_ID_FROM_LOGIN_NAME, lParams), false);
                if (oDsOutput != null && oDsOutput.Tables.Count > 0 && oDsOutput.Tables[0].Rows.Count > 0)
                {
                    sPublishServerURL = oDsOutput.Tables[0].Rows[0]["PUBLISH_SERVER_URL"].ToString();
                    // TryParse writes straight into the ref id. A missing or non-numeric
                    // PUBLISH_SERV_ID therefore sets it to 0, while the URL is still set and
                    // Success is returned.
                    int.TryParse(oDsOutput.Tables[0].Rows[0]["PUBLISH_SERV_ID"].ToString(), out iPublishServerId);
                    return CEnumerator.ReturnCode.Success;
                }
                else
                {
                    lMsgValues = new List<string>();
                    lMsgValues.Add(iPublishServerID.ToString());
                    oDsOutput = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DocBasic, CSQLManager.SQL.GET_LEAST_USED_SERVER_URL, lMsgValues), false);
                    // Exactly one least-used row is taken as the answer. More than one row moves
                    // on to the file-size tie-break, and none falls back to the full server list.
                    if (oDsOutput != null && oDsOutput.Tables.Count > 0 && oDsOutput.Tables[0].Rows.Count == 1)  // automatically which server to publish
                    {
                        sPublishServerURL = oDsOutput.Tables[0].Rows[0]["PUBLISH_SERVER_URL"].ToString();
                        int.TryParse(oDsOutput.Tables[0].Rows[0]["PUBLISH_SERV_ID"].ToString(), out iPublishServerId);
                        return CEnumerator.ReturnCode.Success;
                    }
                    else if (oDsOutput != null && oDsOutput.Tables.Count > 0 && oDsOutput.Tables[0].Rows.Count > 1) // automatically which server to publish
                    {
                        // The copy keeps the least-used result because the next query overwrites
                        // oDsOutput. The URL finally returned is read from this copy, not from the
                        // file-size result.
                        oDsOutput_dummy = oDsOutput.Copy();
                        lMsgValues = new List<string>();
                        lMsgValues.Add(iPublishServerID.ToString());
                        oDsOutput = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DocBasic, CSQLManager.SQL.GET_LEAST_USED_SERVER_URL_BASED_ON_FILESIZE, lMsgValues), false);
                        if (oDsOutput != null && oDsOutput.Tables.Count > 0 && oDsOutput.Tables[0].Rows.Count > 0)
                        {
                            // The filter returns the rows whose COUNT equals MIN(COUNT), and the
                            // first of them is used; a null COUNT matches nothing and leaves the
                            // array empty.
                            drSelectedServer = oDsOutput.Tables[0].Select("COUNT = MIN(COUNT)");
                            if (drSelectedServer.Length > 0)
                            {
                                // The id from the file-size row is matched against the copy.
                                // Example: file-size rows with ids 7, 4 and 9 and COUNT values 3,
                                // 1 and 1 keep ids 4 and 9; the first of these returned is looked
                                // up in the copy, and that row's URL and id are returned. The id
                                // is joined into the filter unquoted, so a DBNull id gives the
                                // filter "PUBLISH_SERV_ID=", which throws and is reported through
                                // the catch.
                                drSelectedServer_dummy = oDsOutput_dummy.Tables[0].Select("PUBLISH_SERV_ID=" + drSelectedServer[0]["PUBLISH_SERV_ID"]);
                                if (drSelectedServer_dummy.Length > 0)
                                {
                                    sPublishServerURL = drSelectedServer_dummy[0]["PUBLISH_SERVER_URL"].ToString();
                                    int.TryParse(drSelectedServer_dummy[0]["PUBLISH_SERV_ID"].ToString(), out iPublishServerId);
                                    return CEnumerator.ReturnCode.Success;
                                }
                            }
                        }
                    }
                    else if (oDsOutput == null || oDsOutput.Tables.Count < 1 || oDsOutput.Tables[0].Rows.Count < 1)
                    {
                        oDsOutput = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DocBasic, CSQLManager.SQL.GET_PUBLISHSERVER_LIST), false);
                        // Only a list with exactly one server is used. Zero or several servers
                        // return Failed and leave the ref values as the caller passed them.
                        if (oDsOutput != null && oDsOutput.Tables.Count > 0 && oDsOutput.Tables[0].Rows.Count == 1) // automatically which server to publish
                        {
                            sPublishServerURL = oDsOutput.Tables[0].Rows[0]["PUBLISH_SERVER_URL"].ToString();
                            int.TryParse(oDsOutput.Tables[0].Rows[0]["PUBLISH_SERV_ID"].ToString(), out iPublishServerId);
                            return CEnumerator.ReturnCode.Success;
                        }
                        else
                        {
                            return CEnumerator.ReturnCode.Failed;
                        }
                    }
                    // Reached when the file-size query returns no rows, or when no
                    // matching row is found in the copy. Success is then returned while the ref
                    // URL and id keep whatever the caller passed in.
                    iRetVal = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oExp)
            {
                // An exception leaves iRetVal as UnknownError, and the message carries the
                // exception text.
                lMsgValues = new List<string>();
                lMsgValues.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, CMsgManager.MSG.APPLICATION_EXCEPTION, lMsgValues));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionExit);
                oDiagnostics = null;
                oDBManager = null;
                lMsgValues = null;
                lParams = null;
            }
            return iRetVal;
        }

        /// <summary>
        /// Sets bValidLicence to true and returns Success only for a perpetual licence not yet past
        /// its expiry, or a trial licence that is unexpired or has no expiry date. A missing
        /// licence row, an empty or unrecognised mode, the expired mode, a passed expiry or an
        /// exception all return UnknownError with the flag false. Of these, only the expired mode,
        /// a passed expiry and an exception add a message.
        /// </summary>
        public CEnumerator.ReturnCode ValidatePdfGenerationLicence(ref Boolean bValidLicence)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.UnknownError;

            DataSet oDsOutput = new DataSet();
            String sValidateLicense = string.Empty;
            String sEndDate = string.Empty;
            // The flag is reset first, so every early return reports false unless a success branch
            // sets it.
            bValidLicence = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEntry);

                oDsOutput = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Document, CSQLManager.SQL.GET_PDF_SERVER_LICENSE_DETAILS), false);

                if (oDsOutput != null && oDsOutput.Tables.Count > 0 && oDsOutput.Tables[0].Rows.Count > 0)
                {
                    CCryptography crypt = new CCryptography(ref moBaton);
                    // Only the first row is read. Both stored values are trimmed before
                    // decryption, and the decrypted mode is then compared as text.
                    sValidateLicense = crypt.DecryptString(oDsOutput.Tables[0].Rows[0]["PDF_SERVER_LICENSE_MODE"].ToString().Trim());
                    sEndDate = crypt.DecryptString(oDsOutput.Tables[0].Rows[0]["LICENSE_EXPIRY_DATE"].ToString().Trim());

                    if (sValidateLicense.Length > 0)
                    {
                        // The mode is matched against the text of the enum member's GetHashCode().
                        // For an int-backed enum, that is its numeric value written as digits.
                        if (sValidateLicense.Equals(CEnumerator.CompanyLicenseType.Perpetual.GetHashCode().ToString().Trim()))
                        {
                            // Both times are printed with the en-US "yyyy/MM/dd HH:mm:ss" pattern
                            // and parsed again, which drops fractions of a second, so the
                            // comparison works at whole-second precision. The licence counts as
                            // expired only when now is strictly later than the end, so a time
                            // equal to the end is still valid. An empty or unparsable sEndDate
                            // makes Convert.ToDateTime throw, and the catch turns that into a
                            // message and UnknownError.
                            if (Convert.ToDateTime(Convert.ToDateTime(System.DateTime.Now.ToString()).ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.CreateSpecificCulture("en-US"))) > Convert.ToDateTime(Convert.ToDateTime(sEndDate).ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.CreateSpecificCulture("en-US"))))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 142));
                                return iRetVal;
                            }
                            else
                            {
                                bValidLicence = true;
                                iRetVal = CEnumerator.ReturnCode.Success;
                                return iRetVal;
                            }
                        }
                        else if (sValidateLicense.Equals(CEnumerator.CompanyLicenseType.Trail.GetHashCode().ToString().Trim()))
                        {
                            // For a trial licence, an empty expiry date means there is no end, so
                            // the licence counts as valid.
                            if (sEndDate.Length > 0)
                            {
                                if (Convert.ToDateTime(Convert.ToDateTime(System.DateTime.Now.ToString()).ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.CreateSpecificCulture("en-US"))) > Convert.ToDateTime(Convert.ToDateTime(sEndDate).ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.CreateSpecificCulture("en-US"))))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, CMsgManager.MSG.TRAIL_EXPIRED_GENERATE_PDF));
                                    return iRetVal;
                                }
                                else
                                {
                                    bValidLicence = true;
                                    iRetVal = CEnumerator.ReturnCode.Success;
                                    return iRetVal;
                                }
                            }
                            else
                            {
                                bValidLicence = true;
                                iRetVal = CEnumerator.ReturnCode.Success;
                                return iRetVal;
                            }
                        }
                        else if (sValidateLicense.Equals(CEnumerator.CompanyLicenseType.Expired.GetHashCode().ToString().Trim()))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, CMsgManager.MSG.LICENSE_EXPIRED_GENERATE_PDF));
                            return iRetVal;
                        }
                    }
                }
            }
            catch (Exception oExp)
            {
                // The raw exception text is passed to Messages.Add instead of an
                // APPLICATION_EXCEPTION message. Finally still runs before this return.
                moBaton.Messages.Add(oExp.Message);
                return iRetVal;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionExit);
                oDiagnostics = null;
                oDBManager = null;
                oDsOutput = null;
                sValidateLicense = string.Empty;
                sEndDate = string.Empty;
            }
            // Reached when no licence row exists, the decrypted mode is empty, or the mode matches
            // none of the three types. The flag stays false and no message is added.
            return iRetVal;
        }

        /// <summary>
        /// Unlike the other validators, this one starts at Success and can return only Success or
        /// ValidationFailed. A null or table-less DataSet is thrown as a NucleusException, and the
        /// catch converts it into ValidationFailed plus an APPLICATION_EXCEPTION message.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataDeleteFile(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.Success;

            string sTableNames = string.Empty;
            string sKeys = string.Empty;
            string sUniqueKeys = string.Empty;

            List<CMessage> lMessages = null;
            List<string> lMsgValues = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEntry);
                if (oDsInput == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Document, CMsgManager.MSG.INVALID_INPUT));
                }

                if (oDsInput.Tables.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.DB, CMsgManager.MSG.DS_IS_EMPTY));
                }

                CTools oTools = new CTools(ref moBaton);
                // lMessages is created only after both guards, so a thrown guard leaves it null
                // and finally merges nothing from CTools.
                lMessages = new List<CMessage>();

                sTableNames = "INPUT_MAIN";
                sKeys = "PROCESS_ID,FILE_ID";
                sUniqueKeys = "PROCESS_ID,FILE_ID";

                // A rejection by CTools lowers the result to ValidationFailed, and its messages
                // reach moBaton in finally.
                if (!oTools.ValidateInputDataTable(CEnumerator.Modules.Document, ref lMessages, ref oDsInput, sTableNames, sKeys, sUniqueKeys))
                {
                    iRetVal = CEnumerator.ReturnCode.ValidationFailed;
                }
            }
            catch (Exception oExp)
            {
                iRetVal = CEnumerator.ReturnCode.ValidationFailed;
                lMsgValues = new List<string>();
                lMsgValues.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, CMsgManager.MSG.APPLICATION_EXCEPTION, lMsgValues));
            }
            finally
            {
                if (lMessages != null && lMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(lMessages);
                }
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionExit);
                oDiagnostics = null;
                lMessages = null;
                lMsgValues = null;
            }
            return iRetVal;
        }

        /// <summary>
        /// Allows a delete only when input validation passes, the first INPUT_MAIN row has a
        /// positive FILE_ID, and the file's properties show it is not checked out. Every other path
        /// returns UnknownError.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDeleteFile(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.UnknownError;
            Boolean bCheckin = false;
            List<string> lMsgValues = null;
            DataTable oDataTable = null;
            int iDocID = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEntry);

                // Only ValidationFailed stops here. Because the validator returns nothing else
                // besides Success, the rows below are read only from a DataSet it has accepted.
                if (ValidateDataDeleteFile(oDsInput) == CEnumerator.ReturnCode.ValidationFailed)
                {
                    return iRetVal;
                }
                // Only the first row's FILE_ID is checked. A non-numeric value leaves iDocID at 0,
                // which fails the next test, and a table with no rows throws on Rows[0] and ends
                // in the catch.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out iDocID);
                if (iDocID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, CMsgManager.MSG.INVALID_INPUT));
                    return iRetVal;
                }
                oDataTable = GetFileProperties(iDocID);
                if (oDataTable != null && oDataTable.Rows.Count > 0)
                {
                    // Only the exact text "1" counts as checked out. Any other value, including
                    // the empty text of a DBNull, lets the delete go ahead.
                    if (oDataTable.Rows[0]["IS_CHECKEDOUT"].ToString().Equals("1"))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, CMsgManager.MSG.DOCUMENT_HAS_BEEN_CHECKED_OUT));
                        bCheckin = false;
                    }
                    else
                    {
                        bCheckin = true;
                    }
                }
                else
                {
                    // Finding no property row for the id also blocks the delete, with its own
                    // message.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, CMsgManager.MSG.NO_RECORDS_RETURNED));
                    bCheckin = false;
                }
                if (bCheckin)
                {
                    iRetVal = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oExp)
            {
                lMsgValues = new List<string>();
                lMsgValues.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, CMsgManager.MSG.APPLICATION_EXCEPTION, lMsgValues));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionExit);
                oDiagnostics = null;
                lMsgValues = null;
                oDataTable = null;
            }
            return iRetVal;
        }
    }
}
