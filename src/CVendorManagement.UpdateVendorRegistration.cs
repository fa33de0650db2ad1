/*
 * Updates a vendor registration header after checking that the stored registration, its register
 * index and its template file agree with the request. UpdateVendorRegistration loads the
 * registration and calls ValidateUpdateVendorRegistration. It then saves template properties and
 * any uploaded file, and writes one UPDATE whose SET list holds only the supplied fields plus the
 * editor and edit time. Only after that UPDATE succeeds are attachments processed, a notification
 * mail queued for confirmed or declined registrations, and the operation logged. Both methods
 * report problems through moBaton.Messages and return a ReturnCode, catching exceptions rather
 * than passing them on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Timers;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract.Utilities;
using static Wrench_Shared.CEnumerator;
using Wrench_DataContract.VendorManagement;
using Wrench_DataContract.Mail;
using System.Threading.Tasks;
using Document = Wrench_Shared.CEnumerator.Document;
using Task = System.Threading.Tasks.Task;
using VendorRegistration = Wrench_DataContract.VendorManagement.VendorRegistration;
using SQL = Wrench_DataContract.Utilities.SQL;

namespace PelvaNix
{
    public partial class CVendorManagement
    {
        #region PRIVATE METHODS


        /// <summary>
        /// Checks a registration update against the stored row. It can change the caller's header,
        /// because VENDOR_REGISTER_INDEX_ID may be filled from the stored row before the template
        /// is read.
        /// </summary>
        private ReturnCode ValidateUpdateVendorRegistration(VendorRegistration oUpdateVendorRegistration)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> strRetParams = null;
            List<string> strAux = null;
            List<SQL> oSQLList = null;
            CDBManager oDBManager = null;
            DataSet oDsResult = null;
            DataSet oDsExisting = null;
            int iTempId = -1;
            int iFileId = -1;
            int iRecordExists = -1;
            ReturnCode eRetVal = ReturnCode.Failure;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodEntry);

                //------------------------------------------------------------------
                // Validate vendor registration header details
                //------------------------------------------------------------------

                if (oUpdateVendorRegistration == null || oUpdateVendorRegistration.vendorRegistrationHeader == null)
                {
                    //Load messages from CMsgManager
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.vendorManagement, (int)Messages.VendorRegistrationHeaderNotAvailable, messageType: MessageType.Error));
                    return eRetVal;
                }

                oDBManager = new CDBManager(ref moBaton);
                // The lookup here gets only the registration id, while UpdateVendorRegistration
                // passes the same query an extra status value.
                strAux = new List<string> {
                    oUpdateVendorRegistration.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.ToString()
                };
                oSQLList = new List<Wrench_DataContract.Utilities.SQL>();
                oSQLList.Add(
                    new SQL
                    {
                        Query = CSQLManager.GetSQL(Modules.templates, (int)TemplatesSql.GetVendorRegistration),
                        Parameter = strAux
                    });
                oDsResult = new DataSet();
                oDsResult = oDBManager.GetData(oSQLList);
                // When no stored row comes back, every check below is skipped and the method
                // returns Success.
                if (oDsResult != null && oDsResult.Tables.Count > 0 && oDsResult.Tables[0].Rows.Count > 0)
                {
                    // A value that fails to parse leaves the variable at 0. DBNull turns into an
                    // empty string and also gives 0, so a missing FILE_ID or
                    // VENDOR_REGISTER_INDEX_ID is treated the same as 0 below.
                    int.TryParse(oDsResult.Tables[0].Rows[0]["TEMPLATE_ID"].ToString(), out iTempId);
                    int.TryParse(oDsResult.Tables[0].Rows[0]["FILE_ID"].ToString(), out iFileId);
                    int.TryParse(oDsResult.Tables[0].Rows[0]["VENDOR_REGISTER_INDEX_ID"].ToString(), out iRecordExists);

                    // A register index must come from either side. Stored 0 with request 0 fails.
                    // Stored 5 with request 0 passes, and the request may later take 5 in the file
                    // branch below.
                    if (iRecordExists == 0 && oUpdateVendorRegistration.vendorRegistrationHeader.VENDOR_REGISTER_INDEX_ID == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.templates, (int)Messages.TemplateToEditNotAvailable, messageType: MessageType.Error));
                        return eRetVal;
                    }
                    // A non-zero index from the request must exist in VENDOR_REGISTER_INDEX. Fewer
                    // than one matching row ends validation with
                    // TemplateRegisterIndexNotAvailable.
                    if (oUpdateVendorRegistration.vendorRegistrationHeader.VENDOR_REGISTER_INDEX_ID != 0)
                    {
                        oDsExisting = new DataSet();
                        CSQLManager.MakeParm(ref oDsExisting, "VENDOR_REGISTER_INDEX_ID", DBManager.DataTypes.Int, oUpdateVendorRegistration.vendorRegistrationHeader.VENDOR_REGISTER_INDEX_ID.ToString(), DBManager.DBOperators.Equalto);
                        if (oDBManager.GetRowCount("VENDOR_REGISTER_INDEX", "TEMPLATE_ID", oDsExisting) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.templates, (int)Messages.TemplateRegisterIndexNotAvailable, messageType: MessageType.Error));
                            return eRetVal;
                        }
                    }

                    // An empty FILE_URL is rejected only when the registration has no stored file.
                    // For example, FILE_ID 0 with FILE_URL "" fails, while FILE_ID 12 with
                    // FILE_URL "" passes. A null FILE_URL skips both branches.
                    if (iFileId == 0 && oUpdateVendorRegistration.vendorRegistrationHeader.FILE_URL != null && oUpdateVendorRegistration.vendorRegistrationHeader.FILE_URL.ToString().Length == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.templates, (int)Messages.TemplateFileNotAvailable, messageType: MessageType.Error));
                        return eRetVal;
                    }
                    else
                    {
                        if (oUpdateVendorRegistration.vendorRegistrationHeader.FILE_URL != null && oUpdateVendorRegistration.vendorRegistrationHeader.FILE_URL.ToString().Length > 0)
                        {
                            // A request index below 1 takes the stored index, so the template is
                            // read against the registration's current index. This writes into the
                            // caller's header, and UpdateVendorRegistration later saves that value
                            // in its SET list.
                            if (oUpdateVendorRegistration.vendorRegistrationHeader.VENDOR_REGISTER_INDEX_ID < 1)
                            {
                                oUpdateVendorRegistration.vendorRegistrationHeader.VENDOR_REGISTER_INDEX_ID = iRecordExists;
                            }

                            // No message is added here when ReadVendorRegistrationTemplate fails;
                            // the method just returns Failure.
                            if (ReadVendorRegistrationTemplate(oUpdateVendorRegistration) == ReturnCode.Failure)
                                return eRetVal;
                        }
                    }
                }

                //Set return value
                eRetVal = ReturnCode.Success;
            }
            catch (Exception exc)
            {
                // Any exception, including one from the database calls, becomes an
                // UnhandledException message carrying the exception text, and the method returns
                // Failure.
                strRetParams = new List<string>();
                strRetParams.Add(exc.Message);

                //Load messages from CMsgManager
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.vendorManagement, (int)Messages.UnhandledException, strRetParams, messageType: MessageType.Error));

                //Set return value
                eRetVal = ReturnCode.Failure;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodExit);
                oDiagnostics = null;
                strRetParams = null;
                oDBManager = null;
                strAux = null;
                oSQLList = null;
                oDsResult = null;
                oDsExisting = null;
            }

            return eRetVal;
        }

        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// Returns Success when everything is saved, and Warning when the header UPDATE succeeded
        /// but attachment handling did not. It returns Failure otherwise. The lookup, validation,
        /// template properties, file and header UPDATE run in that order, and a failure in any of
        /// them stops the method. A failed header UPDATE returns Failure without adding a message
        /// here.
        /// </summary>
        public ReturnCode UpdateVendorRegistration(VendorRegistration oUpdateVendorRegistration)
        {
            CMail oMailThread;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> strRetParams = null, strAux = null;
            List<string> strReturn = null;
            List<SQL> oSQLList = null;
            CTools oTools = null;
            CDBManager oDBManager = null;
            DataSet oDsSet = null;
            DataSet oDsRetVal = null;
            ReturnCode eRetVal = ReturnCode.Failure;
            string sSetValue = string.Empty;
            string sSPName = string.Empty;
            string sPopUpMessage = string.Empty;
            int iSession = -1;
            int iStatus = -1;
            bool bStatus = true;

            MailList oMailList = null;
            MailRequest oMailRequest = null;
            DataSet oDsMailDetails = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodEntry);

                //------------------------------------------------------------------
                // Validate vendor registration header details
                //------------------------------------------------------------------

                if (oUpdateVendorRegistration == null || oUpdateVendorRegistration.vendorRegistrationHeader == null)
                {
                    //Load messages from CMsgManager
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.vendorManagement, (int)Messages.VendorRegistrationHeaderNotAvailable, messageType: MessageType.Error));
                    return eRetVal;
                }

                oTools = new CTools(ref moBaton);
                oDBManager = new CDBManager(ref moBaton);

                strAux = new List<string>();
                // VENDOR_REGISTRATION_ID.Value throws when the id is null, and the catch below
                // turns that into Failure with an UnhandledException message. The lookup also
                // receives the Pending status as its second parameter.
                strAux.Add(oUpdateVendorRegistration.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.Value.ToString());
                strAux.Add(((int)VendorManagement.RegistrationStatus.Pending).ToString());

                oSQLList = new List<SQL>();
                oSQLList.Add(new SQL
                {
                    Query = CSQLManager.GetSQL(Modules.templates, (int)TemplatesSql.GetVendorRegistration),
                    Parameter = strAux
                });
                oDsRetVal = new DataSet();
                oDsRetVal = oDBManager.GetData(oSQLList);
                // With no row back, the update stops with VendorRegistrationNotAvailable. This
                // same row later supplies STATUS and ORGANISATION_NAME, so those values are the
                // ones read before any change.
                if (oDsRetVal == null || oDsRetVal.Tables.Count < 1 || oDsRetVal.Tables[0].Rows.Count < 1)
                {
                    //Load messages from CMsgManager
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.templates, (int)Messages.VendorRegistrationNotAvailable, messageType: MessageType.Error));
                    return eRetVal;
                }

                // Validation may set VENDOR_REGISTER_INDEX_ID on the request object, and the SET
                // list below writes that value.
                if (ValidateUpdateVendorRegistration(oUpdateVendorRegistration) == ReturnCode.Failure)
                    return eRetVal;

                // Template properties are saved before the header. A Failure here returns before
                // this method handles the file or the header.
                if (oUpdateVendorRegistration.vendorRegistrationTemplateProperty != null && oUpdateVendorRegistration.vendorRegistrationTemplateProperty.Count > 0)
                {
                    if (ManageVendorRegistrationTemplate(oUpdateVendorRegistration) == ReturnCode.Failure)
                        return eRetVal;
                }

                if (oUpdateVendorRegistration.vendorRegistrationHeader.FILE_URL != null && oUpdateVendorRegistration.vendorRegistrationHeader.FILE_URL.Length > 0)
                {
                    // ManageFile receives iSession by ref, and the value it leaves there is stored
                    // as FILE_ID in the SET list. A Failure stops the update before the header is
                    // written.
                    if (new CDocument(ref moBaton).ManageFile(Document.DocumentType.eTemplates, oUpdateVendorRegistration.vendorRegistrationHeader.FILE_NAME,
                            oUpdateVendorRegistration.vendorRegistrationHeader.FILE_URL, "", 0, ref iSession) == ReturnCode.Failure)
                        return eRetVal;
                }

                // Each optional text field is added to the SET list only when it is not null. A
                // null leaves that column as it is, while an empty string is still added.
                oDsSet = new DataSet();
                if (oUpdateVendorRegistration.vendorRegistrationHeader.ORGANISATION_NAME != null)
                    CSQLManager.MakeParm(ref oDsSet, "ORGANISATION_NAME", DBManager.DataTypes.String, oUpdateVendorRegistration.vendorRegistrationHeader.ORGANISATION_NAME, DBManager.DBOperators.Equalto);
                if (oUpdateVendorRegistration.vendorRegistrationHeader.ADDRESS_1 != null)
                    CSQLManager.MakeParm(ref oDsSet, "ADDRESS_1", DBManager.DataTypes.String, oUpdateVendorRegistration.vendorRegistrationHeader.ADDRESS_1, DBManager.DBOperators.Equalto);
                if (oUpdateVendorRegistration.vendorRegistrationHeader.ADDRESS_2 != null)
                    CSQLManager.MakeParm(ref oDsSet, "ADDRESS_2", DBManager.DataTypes.String, oUpdateVendorRegistration.vendorRegistrationHeader.ADDRESS_2, DBManager.DBOperators.Equalto);
                if (oUpdateVendorRegistration.vendorRegistrationHeader.ADDRESS_3 != null)
                    CSQLManager.MakeParm(ref oDsSet, "ADDRESS_3", DBManager.DataTypes.String, oUpdateVendorRegistration.vendorRegistrationHeader.ADDRESS_3, DBManager.DBOperators.Equalto);
                if (oUpdateVendorRegistration.vendorRegistrationHeader.CITY != null)
                    CSQLManager.MakeParm(ref oDsSet, "CITY", DBManager.DataTypes.String, oUpdateVendorRegistration.vendorRegistrationHeader.CITY, DBManager.DBOperators.Equalto);
                if (oUpdateVendorRegistration.vendorRegistrationHeader.PHONE_1 != null)
                    CSQLManager.MakeParm(ref oDsSet, "PHONE_1", DBManager.DataTypes.String, oUpdateVendorRegistration.vendorRegistrationHeader.PHONE_1, DBManager.DBOperators.Equalto);
                if (oUpdateVendorRegistration.vendorRegistrationHeader.PHONE_2 != null)
                    CSQLManager.MakeParm(ref oDsSet, "PHONE_2", DBManager.DataTypes.String, oUpdateVendorRegistration.vendorRegistrationHeader.PHONE_2, DBManager.DBOperators.Equalto);
                if (oUpdateVendorRegistration.vendorRegistrationHeader.EMAIL != null)
                    CSQLManager.MakeParm(ref oDsSet, "EMAIL", DBManager.DataTypes.String, oUpdateVendorRegistration.vendorRegistrationHeader.EMAIL, DBManager.DBOperators.Equalto);
                if (oUpdateVendorRegistration.vendorRegistrationHeader.COUNTRY != null)
                    CSQLManager.MakeParm(ref oDsSet, "COUNTRY", DBManager.DataTypes.String, oUpdateVendorRegistration.vendorRegistrationHeader.COUNTRY, DBManager.DBOperators.Equalto);
                if (oUpdateVendorRegistration.vendorRegistrationHeader.FAX != null)
                    CSQLManager.MakeParm(ref oDsSet, "FAX", DBManager.DataTypes.String, oUpdateVendorRegistration.vendorRegistrationHeader.FAX, DBManager.DBOperators.Equalto);
                // VENDOR_REGISTER_INDEX_ID is always added, using whatever value the request holds
                // after validation.
                CSQLManager.MakeParm(ref oDsSet, "VENDOR_REGISTER_INDEX_ID", DBManager.DataTypes.String, oUpdateVendorRegistration.vendorRegistrationHeader.VENDOR_REGISTER_INDEX_ID.ToString(), DBManager.DBOperators.Equalto);
                // This uses the same condition as the ManageFile call, so FILE_ID is only set when
                // iSession came from that call. Otherwise the stored FILE_ID is not part of the
                // update.
                if (oUpdateVendorRegistration.vendorRegistrationHeader.FILE_URL != null && oUpdateVendorRegistration.vendorRegistrationHeader.FILE_URL.Length > 0)
                    CSQLManager.MakeParm(ref oDsSet, "FILE_ID", DBManager.DataTypes.Int, iSession.ToString(), DBManager.DBOperators.Equalto);
                // The editor and edit time are always added, so the SET list is never empty even
                // when no optional field was supplied.
                CSQLManager.MakeParm(ref oDsSet, "LAST_EDITED_BY", DBManager.DataTypes.Int, moBaton.iUserId.ToString(), DBManager.DBOperators.Equalto);
                CSQLManager.MakeParm(ref oDsSet, "LAST_EDITED_ON", DBManager.DataTypes.DbDate, oTools.GetDate(TimeAccuracy.HighPrecision), DBManager.DBOperators.Equalto);

                // GetSetStatement turns the parameter set into the SET clause text and is given
                // the client time zone for the timestamp value.
                sSetValue = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsSet);

                strReturn = new List<string>();
                strReturn.Add(sSetValue);
                strReturn.Add(oUpdateVendorRegistration.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.Value.ToString());

                // The SET text and the registration id fill the UpdateVendorRegistration
                // statement, which runs alone through ExecuteSQL.
                strAux = new List<string>();
                strAux.Add(CSQLManager.GetSQL(Modules.templates, (int)TemplatesSql.UpdateVendorRegistration, strReturn));
                if (oDBManager.ExecuteSQL(strAux) == ReturnCode.Success)
                {
                    // Attachments are handled only after the header UPDATE succeeds. A failure
                    // here leaves the header update in place and only turns the result into
                    // Warning.
                    if (oUpdateVendorRegistration.vendorRegistrationAttachement != null && oUpdateVendorRegistration.vendorRegistrationAttachement.Count > 0)
                    {
                        if (ManageVendorRegistrationAttachment(oUpdateVendorRegistration) != ReturnCode.Success)
                        {
                            bStatus = false;
                        }
                    }

                    // STATUS comes from the row read before the update, and the SET list here
                    // never includes STATUS.
                    int.TryParse(oDsRetVal.Tables[0].Rows[0]["STATUS"].ToString(), out iStatus);
                    // Only Confirmed or Declined registrations get a mail. Any other status sends
                    // nothing, but the log entry and result below still follow.
                    if (iStatus == (int)VendorManagement.RegistrationStatus.Confirmed || iStatus == (int)VendorManagement.RegistrationStatus.Declined)
                    {

                        CMail oMail = new CMail(ref moBaton);
                        oMailList = new MailList();
                        oMailRequest = new MailRequest();
                        oMailRequest.mailList = new List<MailList>();

                        // One mail is built, numbered 1, with the registration id as its only
                        // object.
                        oMailList.PROCESS_ID = 1;
                        oMailList.mailHeader = new MailHeader
                        {
                            OBJECT_ID = new List<int> { oUpdateVendorRegistration.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.Value },
                            OPERATION_ID = (int)ModuleOperations.VendorManagement.Templates, 
                            SUB_OPERATION_ID = (int)TemplatesSubOperations.UpdationOfTemplates,
                            EXT_MAIL_TYPE = (int)Mail.ExternalMailType.Mail,
                            CONTENT_TYPE = (int)Mail.Content.Body
                        };
                        oMailRequest.mailList.Add(oMailList);

                        oDsMailDetails = new DataSet();
                        oMail.FrameMailStructure(oMailRequest, ref oDsMailDetails);
                        // Mail is sent only when FrameMailStructure put at least one row into the
                        // first table.
                        if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                        {
                            CBaton oBaton;
                            // The baton copy gives the background send its own message state, so
                            // it does not write into the caller's messages after this method
                            // returns.
                            oBaton = new CUtility(ref moBaton).CopyBaton(moBaton);
                            oMailThread = new CMail(ref oBaton);
                            // The send runs on a separate task that is not awaited. The method
                            // returns before sending finishes, and a send failure is not reflected
                            // in the result.
                            Task.Factory.StartNew(() =>
                            {
                                oMailThread.MailOperationsBulk(Wrench_Shared.CEnumerator.Mail.Operations.Send, ref oDsMailDetails, true, true);
                            });
                        }
                    }

                    sSetValue = "Vendor registration of" + oDsRetVal.Tables[0].Rows[0]["ORGANISATION_NAME"].ToString() + "updated succesfuly";
                    // The log entry is written after any successful header update, whether or not
                    // attachments or mail succeeded.
                    LogOperation(VendorManagement.Operations.Update, oUpdateVendorRegistration.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.Value, sSetValue, false, -1);

                    // bStatus is cleared only by a failed attachment step, so Warning means the
                    // header is saved but attachments are not fully handled.
                    if (bStatus)
                        eRetVal = ReturnCode.Success;
                    else
                        eRetVal = ReturnCode.Warning;
                }
            }
            catch (Exception exc)
            {
                strRetParams = new List<string>();
                strRetParams.Add(exc.Message);

                //Load messages from CMsgManager
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.vendorManagement, (int)Messages.UnhandledException, strRetParams, messageType: MessageType.Error));

                //Set return value
                eRetVal = ReturnCode.Failure;
            }
            finally
            {
                // The diagnostics exit entry is written on every path, including the early returns
                // and the catch.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodExit);
                oDiagnostics = null;
                strRetParams = null;
                oTools = null;
                oDBManager = null;
                strAux = null;
                strReturn = null;
                oSQLList = null;
                oDsSet = null;
                oDsRetVal = null;
                oMailList = null;
                oMailRequest = null;
            }

            return eRetVal;
        }

        #endregion
    }
}
