/*
 * Manages vendor registration data for a vendor identified by vendorAuthentication: attachment
 * rows, template properties with their value lists, and the create, update and submit steps of the
 * registration header. Each method rejects a null request or missing vendorAuthentication, reports
 * its own failures by adding to moBaton.Messages and returning FAILED, and turns any exception
 * into the SqlException message. ManageVendorRegistration relies on
 * ValidateManageVendorRegistration having written the authenticated vendor's id into the header
 * before UpdateVendorRegistration or SubmitVendorRegistration run. Every method traces entry and
 * exit through CDiagnostics, with the exit call in finally so that early returns are traced too.
 */
using Wrench_Shared;
using DataContract = Wrench_DataContract;
using Wrench_Utilities;
using Wrench_SQLBank;
using System.Collections.Generic;
using System.Data;
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using Wrench_Radar;
using Newtonsoft.Json;
using Wrench_DataContract.VendorManagement;

namespace PelvaNix
{
    public partial class CVendorManagement
    {
        /// <summary>
        /// OPERATION_ID values that decide what ManageVendorRegistrationAttachment does with each
        /// attachment row: 8 queues an insert, 9 a delete and 15 a description update. Rows with
        /// any other value produce no statement.
        /// </summary>
        private const int AttachmentOperationCreate = 8;
        private const int AttachmentOperationDelete = 9;
        private const int AttachmentOperationUpdate = 15;

        /// <summary>
        /// Applies a batch of attachment changes for one registration. Rows are split by
        /// OPERATION_ID, one SQL string is built per row (deletes, then inserts, then updates), and
        /// all strings go to the database in one ExecuteSQL call. The result is FAILED on invalid
        /// input, failed validation, a failed ExecuteSQL or an exception. It is
        /// SUCCESSFUL_WITH_ERRORS when a file upload failed and its row was skipped, and SUCCESSFUL
        /// otherwise.
        /// </summary>
        public CEnumerator.ReturnCode ManageVendorRegistrationAttachment(DataContract.VendorManagement.VendorRegistration oManageVendorRegistrationAttachment)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> lostrParameters = null;
            List<string> lostrParms = null;
            List<string> lostrSQLStatements = null;
            CDocument document = null;
            List<DataContract.VendorManagement.VendorRegistrationAttachement> lstDelVendorRegistration = null;
            List<DataContract.VendorManagement.VendorRegistrationAttachement> lstInsVendorRegistration = null;
            List<DataContract.VendorManagement.VendorRegistrationAttachement> lstUpdVendorRegistration = null;
            CDBManager oManageVendorRegistrationAttachmentHelper = null;
            DataSet manageVendorRegistrationAttachmentDataset = null;
            bool blnSuccess = true;
            int fileId = -1;
            int vendorRegistrationId = -1;
            string vendorId = string.Empty;
            string fileName = string.Empty;
            string fileInBase64 = string.Empty;
            string strSetStatement = string.Empty;
            CEnumerator.ReturnCode returnCode = CEnumerator.ReturnCode.FAILED;
           
            try
            {
                oDiagnostics.WrenchDiagnosis();
                if (oManageVendorRegistrationAttachment == null || oManageVendorRegistrationAttachment.vendorAuthentication == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.WrenchBiz, 2, null), string.Empty);
                    return returnCode;
                }
                // When this validation fails, this method returns FAILED without adding a message
                // of its own.
                if (ValidateManageVendorRegistrationAttachment(oManageVendorRegistrationAttachment) == CEnumerator.ReturnCode.FAILED)
                {
                    return returnCode;
                }
                oManageVendorRegistrationAttachmentHelper = new CDBManager(ref moBaton);
                lostrSQLStatements = new List<string>();

                lstDelVendorRegistration = new List<DataContract.VendorManagement.VendorRegistrationAttachement>();
                // ToList always returns a list, so only Count matters in the check below. An empty
                // result queues no delete.
                lstDelVendorRegistration = oManageVendorRegistrationAttachment.vendorRegistrationAttachement.Where(r => r.OPERATION_ID == AttachmentOperationDelete).ToList();

                if (lstDelVendorRegistration != null && lstDelVendorRegistration.Count > 0)
                {
                    for (int i = 0; i < lstDelVendorRegistration.Count; i++)
                    {
                        lostrParms = new List<string>();
                        // Each delete is keyed by the header's registration id and the
                        // attachment's FILE_ID. Calling .Value on a null header id throws, and the
                        // catch block reports that as the SqlException message.
                        lostrParms.Add(oManageVendorRegistrationAttachment.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.Value.ToString());
                        lostrParms.Add(lstDelVendorRegistration[i].FILE_ID.ToString());
                        lostrSQLStatements.Add(CSQLManager.GetSQL(CEnumerator.Modules.VnD, CEnumerator.VendorManagementSQLID.DeleteVendorRegistrationAttachmentId, lostrParms));
                    }
                }

                lstInsVendorRegistration = new List<DataContract.VendorManagement.VendorRegistrationAttachement>();
                lstInsVendorRegistration = oManageVendorRegistrationAttachment.vendorRegistrationAttachement.Where(r => r.OPERATION_ID == AttachmentOperationCreate).ToList();

                if (lstInsVendorRegistration != null && lstInsVendorRegistration.Count > 0)
                {
                    // One CDocument is created for the whole insert batch and reused for each
                    // uploaded file.
                    document = new CDocument(ref moBaton);
                    for (int i = 0; i < lstInsVendorRegistration.Count; i++)
                    {
                        // The reset makes each ManageFile call start from -1 rather than from the
                        // previous row's file id.
                        fileId = -1;
                        // A non-empty FILE_URL means the file must be stored first through
                        // ManageFile, which returns the new file id through the ref argument.
                        // Without a URL the row must already carry FILE_ID, and .Value throws if
                        // it is null.
                        if (lstInsVendorRegistration[i].FILE_URL != null && lstInsVendorRegistration[i].FILE_URL.Length > 0)
                        {
                            if (document.ManageFile(CEnumerator.Document.DocumentType.ProjectProposal, lstInsVendorRegistration[i].FILE_NAME, lstInsVendorRegistration[i].FILE_URL, string.Empty, 0, ref fileId, "", -1, string.Empty, string.Empty, 0, 0, 0, null, -1, -1) == CEnumerator.ReturnCode.FAILED)
                            {
                                // A failed upload does not stop the batch. The row is skipped, no
                                // insert is queued for it, and the final result becomes
                                // SUCCESSFUL_WITH_ERRORS if ExecuteSQL succeeds. For example,
                                // three inserts where the second upload fails queue two inserts.
                                blnSuccess = false;
                                continue;
                            }
                        }
                        else
                        {
                            fileId = lstInsVendorRegistration[i].FILE_ID.Value;

                        }
                        // A new DataSet per row keeps one insert's parameters out of the next.
                        // GetSQL then builds the statement for the VENDOR_REGISTRATION_ATTACHMENT
                        // table from the three parameters made here.
                        manageVendorRegistrationAttachmentDataset = new DataSet();
                        CSQLManager.MakeParm(ref manageVendorRegistrationAttachmentDataset, "VENDOR_REGISTRATION_ID", CEnumerator.DBManager.DataTypes.Integer, oManageVendorRegistrationAttachment.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref manageVendorRegistrationAttachmentDataset, "FILE_ID", CEnumerator.DBManager.DataTypes.Integer, fileId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref manageVendorRegistrationAttachmentDataset, "ATTACHMENT_DESC", CEnumerator.DBManager.DataTypes.String, lstInsVendorRegistration[i].ATTACHMENT_DESC, CEnumerator.DBManager.DBOperators.Equal);
                        lostrSQLStatements.Add(CSQLManager.GetSQL("VENDOR_REGISTRATION_ATTACHMENT", manageVendorRegistrationAttachmentDataset));
                    }
                }

                lstUpdVendorRegistration = new List<DataContract.VendorManagement.VendorRegistrationAttachement>();
                lstUpdVendorRegistration = oManageVendorRegistrationAttachment.vendorRegistrationAttachement.Where(r => r.OPERATION_ID == AttachmentOperationUpdate).ToList();

                if (lstUpdVendorRegistration != null && lstUpdVendorRegistration.Count > 0)
                {
                    for (int i = 0; i < lstUpdVendorRegistration.Count; i++)
                    {
                        // Only ATTACHMENT_DESC changes through an update. GetSetStatement turns
                        // that single parameter into the set clause using moBaton.clientTimeZone,
                        // and the stored statement receives that clause, the registration id and
                        // the FILE_ID, in that order.
                        manageVendorRegistrationAttachmentDataset = new DataSet();
                        CSQLManager.MakeParm(ref manageVendorRegistrationAttachmentDataset, "ATTACHMENT_DESC", CEnumerator.DBManager.DataTypes.String, lstUpdVendorRegistration[i].ATTACHMENT_DESC, CEnumerator.DBManager.DBOperators.Equal);
                        strSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, manageVendorRegistrationAttachmentDataset);
                        lostrParameters = new List<string>();
                        lostrParameters.Add(strSetStatement);
                        // Here the nullable header id is converted without .Value. When it holds a
                        // value, the text matches what the delete and insert paths produce.
                        lostrParameters.Add(oManageVendorRegistrationAttachment.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.ToString());
                        lostrParameters.Add(lstUpdVendorRegistration[i].FILE_ID.ToString());
                        lostrSQLStatements.Add(CSQLManager.GetSQL(CEnumerator.Modules.VnD, CEnumerator.VendorManagementSQLID.UpdateVendorRegistrationAttachmentId, lostrParameters));
                    }
                }

                // When no row carried 8, 9 or 15, the database is not called at all and the method
                // still returns SUCCESSFUL.
                if (lostrSQLStatements.Count > 0)
                {
                    // Deletes, inserts and updates reach the database in one call, in the order
                    // they were queued. A failed call returns FAILED even when some uploads also
                    // failed.
                    if (oManageVendorRegistrationAttachmentHelper.ExecuteSQL(lostrSQLStatements) == CEnumerator.ReturnCode.FAILED)
                    {
                        return returnCode;
                    }
                }

                // For example, rows with OPERATION_ID 9, 8 and 15, where the 8 row has a FILE_URL
                // whose upload fails, give two statements: one delete and one update. If
                // ExecuteSQL succeeds, blnSuccess is false and the result is
                // SUCCESSFUL_WITH_ERRORS.
                if (blnSuccess)
                {
                    returnCode = CEnumerator.ReturnCode.SUCCESSFUL;
                }
                else
                {
                    returnCode = CEnumerator.ReturnCode.SUCCESSFUL_WITH_ERRORS;
                }
            }
            catch (Exception objException)
            {
                // Any exception, including a null reference from missing header or attachment
                // data, is reported with its message under the SqlException message id, and the
                // result becomes FAILED.
                lostrParameters = new List<string>();
                lostrParameters.Add(objException.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.WrenchBiz, CEnumerator.VendorManagementMessageID.SqlException, lostrParameters));
                returnCode = CEnumerator.ReturnCode.FAILED;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitFunction);
                oDiagnostics = null;
                lostrParameters = null;
                oManageVendorRegistrationAttachmentHelper = null;
            }
            return returnCode;
        }

        /// <summary>
        /// Loads the property values of a vendor registration template into the request. The header
        /// supplies FILE_URL and VENDOR_REGISTER_INDEX_ID, and the index row gives the TEMPLATE_ID.
        /// ManageVendorManagementTemplate then fills a DataSet whose first table holds property
        /// values and whose second holds value-list entries. Properties are appended to
        /// vendorRegistrationTemplateProperty, and each property receives the list entries whose
        /// PROPERTY_ID matches.
        /// </summary>
        public CEnumerator.ReturnCode ReadVendorRegistrationTemplate(DataContract.VendorManagement.VendorRegistration oReadVendorRegistrationTemplate)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> lostrParameters = null;
            DataContract.VendorManagement.VendorRegistrationTemplateProperty oVendorRegistrationTemplateProperty = null;
            DataContract.VendorManagement.VendorRegistrationTemplatePropertyLov oVendorRegistrationTemplatePropertyLov = null;
            DataRow[] drmGetVendorRegistrationTemplateProperty = null;
            DataSet manageVendorRegistrationDataSet = null;
            int templateId = -1;
            int vendorRegisterIndexId = -1;
            DataSet dsVendorRegisterIndextemplate = null;
            string fileUrl = string.Empty;
            string vendorId = string.Empty;
            string requestorId = string.Empty;
            string documentInBase64 = string.Empty;
            string strpullVendorDocumentsCall = string.Empty;
            CEnumerator.ReturnCode returnCode = CEnumerator.ReturnCode.FAILED;

            try
            {
                oDiagnostics.WrenchDiagnosis();
                if (oReadVendorRegistrationTemplate == null || oReadVendorRegistrationTemplate.vendorAuthentication == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.WrenchBiz, 2, null), string.Empty);
                    return returnCode;
                }

                manageVendorRegistrationDataSet = new DataSet();
                // A null vendorRegistrationHeader makes this line throw, and the catch block turns
                // that into FAILED with the SqlException message.
                fileUrl = oReadVendorRegistrationTemplate.vendorRegistrationHeader.FILE_URL;
                CDBManager oReadVendorRegistrationTemplateTemplateDBhelper = new CDBManager(ref moBaton);
                vendorRegisterIndexId = oReadVendorRegistrationTemplate.vendorRegistrationHeader.VENDOR_REGISTER_INDEX_ID;

                dsVendorRegisterIndextemplate = new DataSet();
                CSQLManager.MakeParm(ref dsVendorRegisterIndextemplate, "VENDOR_REGISTER_INDEX_ID", CEnumerator.DBManager.DataTypes.Integer, vendorRegisterIndexId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                // The template is found through the registration index, not passed by the caller.
                // When this lookup reports FAILED, the NovendorRegistration message is added and
                // nothing is read.
                if (oReadVendorRegistrationTemplateTemplateDBhelper.GetFieldValue<int>("VENDOR_REGISTER_INDEX", "TEMPLATE_ID", ref templateId, dsVendorRegisterIndextemplate) == CEnumerator.ReturnCode.FAILED)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.VnD, CEnumerator.VendorRegistrationMessageID.NovendorRegistration, null));
                    return returnCode;
                }

                // ManageVendorManagementTemplate receives the file URL and template id and fills
                // manageVendorRegistrationDataSet by ref. This method reads only tables 0 and 1 of
                // the result, and adds no message of its own if the call fails.
                if (ManageVendorManagementTemplate(fileUrl, templateId, ref manageVendorRegistrationDataSet) == CEnumerator.ReturnCode.FAILED)
                {
                    return returnCode;
                }

                // Table 0 rows become properties, added after any entries the caller already put
                // in the list. PROPERTY_ID goes through ToString and then Convert.ToInt32, so a
                // DBNull value becomes an empty string, throws FormatException and ends in FAILED.
                if (manageVendorRegistrationDataSet != null && manageVendorRegistrationDataSet.Tables.Count > 0 && manageVendorRegistrationDataSet.Tables[0].Rows.Count > 0)
                {
                    if (oReadVendorRegistrationTemplate.vendorRegistrationTemplateProperty == null)
                    {
                        oReadVendorRegistrationTemplate.vendorRegistrationTemplateProperty = new List<DataContract.VendorManagement.VendorRegistrationTemplateProperty>();
                    }
                    for (int i = 0; i < manageVendorRegistrationDataSet.Tables[0].Rows.Count; i++)
                    {
                        oVendorRegistrationTemplateProperty = new DataContract.VendorManagement.VendorRegistrationTemplateProperty();
                        oVendorRegistrationTemplateProperty.PROPERTY_ID = Convert.ToInt32(manageVendorRegistrationDataSet.Tables[0].Rows[i]["PROPERTY_ID"].ToString());
                        oVendorRegistrationTemplateProperty.PROPERTY_VALUE = manageVendorRegistrationDataSet.Tables[0].Rows[i]["PROPERTY_VALUE"].ToString();
                        oReadVendorRegistrationTemplate.vendorRegistrationTemplateProperty.Add(oVendorRegistrationTemplateProperty);
                    }
                }
                // Value lists are attached only when table 1 has rows and the property list is not
                // empty. The matching also covers property entries the caller supplied before this
                // call.
                if (manageVendorRegistrationDataSet != null && manageVendorRegistrationDataSet.Tables.Count > 1 && manageVendorRegistrationDataSet.Tables[1].Rows.Count > 0 && oReadVendorRegistrationTemplate.vendorRegistrationTemplateProperty != null && oReadVendorRegistrationTemplate.vendorRegistrationTemplateProperty.Count>0)
                {
                    // Only the first property gets an empty list up front. The others get a list
                    // inside the loop when a matching row appears, so any property other than the
                    // first keeps its earlier LOV list, possibly null, when nothing matches.
                    if (oReadVendorRegistrationTemplate.vendorRegistrationTemplateProperty[0].vendorRegistrationTemplatePropertyLov == null)
                    {
                        oReadVendorRegistrationTemplate.vendorRegistrationTemplateProperty[0].vendorRegistrationTemplatePropertyLov = new List<DataContract.VendorManagement.VendorRegistrationTemplatePropertyLov>();
                    }
                    for (int j = 0; j < oReadVendorRegistrationTemplate.vendorRegistrationTemplateProperty.Count; j++)
                    {
                        // The filter compares PROPERTY_ID numerically with the property's id. For
                        // example, with properties 5 and 7 and table 1 rows (5, 1, A) and (5, 2,
                        // B), property 5 gains two list entries while property 7 matches nothing
                        // and keeps its list as it was.
                        drmGetVendorRegistrationTemplateProperty = manageVendorRegistrationDataSet.Tables[1].Select("PROPERTY_ID =" + oReadVendorRegistrationTemplate.vendorRegistrationTemplateProperty[j].PROPERTY_ID);
                    
                        if (drmGetVendorRegistrationTemplateProperty != null && drmGetVendorRegistrationTemplateProperty.Length != 0)
                        {
                            for (int i = 0; i < drmGetVendorRegistrationTemplateProperty.Length; i++)
                            {
                                if (oReadVendorRegistrationTemplate.vendorRegistrationTemplateProperty[j].vendorRegistrationTemplatePropertyLov == null)
                                {
                                    oReadVendorRegistrationTemplate.vendorRegistrationTemplateProperty[j].vendorRegistrationTemplatePropertyLov = new List<DataContract.VendorManagement.VendorRegistrationTemplatePropertyLov>();
                                }
                                oVendorRegistrationTemplatePropertyLov = new DataContract.VendorManagement.VendorRegistrationTemplatePropertyLov();
                                oVendorRegistrationTemplatePropertyLov.PROPERTY_ID = Convert.ToInt32(drmGetVendorRegistrationTemplateProperty[i]["PROPERTY_ID"].ToString());
                                oVendorRegistrationTemplatePropertyLov.LOV_ID = Convert.ToInt32(drmGetVendorRegistrationTemplateProperty[i]["LOV_ID"].ToString());
                                oVendorRegistrationTemplatePropertyLov.LOV_VALUE = drmGetVendorRegistrationTemplateProperty[i]["LOV_VALUE"].ToString();
                                oReadVendorRegistrationTemplate.vendorRegistrationTemplateProperty[j].vendorRegistrationTemplatePropertyLov.Add(oVendorRegistrationTemplatePropertyLov);
                            }
                        }
                    }
                }
                // Success is reported even when the template returned no rows. In that case the
                // request is left unchanged.
                returnCode = CEnumerator.ReturnCode.SUCCESSFUL;
            }
            catch (Exception objException)
            {
                lostrParameters = new List<string>();
                lostrParameters.Add(objException.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.WrenchBiz, CEnumerator.VendorManagementMessageID.SqlException, lostrParameters));
                returnCode = CEnumerator.ReturnCode.FAILED;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitFunction);
                oDiagnostics = null;
                lostrParameters = null;
                oVendorRegistrationTemplateProperty = null;
                oVendorRegistrationTemplatePropertyLov = null;
                drmGetVendorRegistrationTemplateProperty = null;
                manageVendorRegistrationDataSet = null;
            }
            return returnCode;

        }

        /// <summary>
        /// Authenticates the vendor from vendorAuthentication and resolves its id.
        /// GUEST_USER_AUTHENTICATION is searched for a row whose AUTHENTICATION_ID and PASSWORD
        /// equal the supplied values and whose OBJECT_TYPE is the vendor type, and that row's
        /// OBJECT_ID is read. The id is written into the header as VENDOR_REGISTRATION_ID,
        /// replacing any id the caller sent, so later steps act on the authenticated vendor's
        /// registration.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageVendorRegistration(DataContract.VendorManagement.VendorRegistration oManageVendorRegistration)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> lostrParameters = null;
            DataSet dsAuth = null;
            int vendorId = -1;
            string emailId = string.Empty;
            string password = string.Empty;
            string shortDescription = string.Empty;
            CEnumerator.ReturnCode returnCode = CEnumerator.ReturnCode.FAILED;
            try
            {
                oDiagnostics.WrenchDiagnosis();
                if (oManageVendorRegistration == null || oManageVendorRegistration.vendorAuthentication == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.WrenchBiz, 2, null));
                    return returnCode;
                }
                CDBManager oVendorAuthentication = new CDBManager(ref moBaton);
                dsAuth = new DataSet();
                CSQLManager.MakeParm(ref dsAuth, "AUTHENTICATION_ID", CEnumerator.DBManager.DataTypes.String, oManageVendorRegistration.vendorAuthentication.AUTHENTICATION_ID, CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsAuth, "PASSWORD", CEnumerator.DBManager.DataTypes.String, oManageVendorRegistration.vendorAuthentication.PASSWORD, CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsAuth, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.WrenchCore.Vendor).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // When this lookup reports FAILED, the VnDIdValidation message is added and the
                // header is left untouched.
                if (oVendorAuthentication.GetFieldValue<int>("GUEST_USER_AUTHENTICATION", "OBJECT_ID", ref vendorId, dsAuth) == CEnumerator.ReturnCode.FAILED)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.VnD, CEnumerator.VendorManagementMessageID.VnDIdValidation, null));
                    return returnCode;
                }
                // Creating a header when none was sent gives the id a place to be stored.
                // ManageVendorRegistration can then read header fields afterwards without its own
                // null check.
                if (oManageVendorRegistration.vendorRegistrationHeader == null)
                {
                    oManageVendorRegistration.vendorRegistrationHeader = new DataContract.VendorManagement.VendorRegistrationHeader();
                }
                oManageVendorRegistration.vendorRegistrationHeader.VENDOR_REGISTRATION_ID = vendorId;
                returnCode = CEnumerator.ReturnCode.SUCCESSFUL;
            }
            catch (Exception objException)
            {
                lostrParameters = new List<string>();
                lostrParameters.Add(objException.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.WrenchBiz, CEnumerator.VendorManagementMessageID.SqlException, lostrParameters));
                returnCode = CEnumerator.ReturnCode.FAILED;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitFunction);
                oDiagnostics = null;
                lostrParameters = null;
            }
            return returnCode;
        }

        /// <summary>
        /// Runs the registration steps chosen by the header's OPERATION_ID once the vendor is
        /// authenticated. Create runs UpdateVendorRegistration only, and Submit runs
        /// SubmitVendorRegistration only. Update runs UpdateVendorRegistration and then submits
        /// only while the stored STATUS is not Signed. Any other OPERATION_ID runs neither step and
        /// still returns SUCCESSFUL.
        /// </summary>
        public CEnumerator.ReturnCode ManageVendorRegistration(DataContract.VendorManagement.VendorRegistration oManageVendorRegistration)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> lostrParameters = null;
            DataSet dsVendorRegistrationStatus = null;
            int intStatus = -1;
            string emailId = string.Empty;
            string password = string.Empty;
            string shortDescription = string.Empty;
            CEnumerator.ReturnCode returnCode = CEnumerator.ReturnCode.FAILED;
            try
            {
                oDiagnostics.WrenchDiagnosis();
                if (oManageVendorRegistration == null || oManageVendorRegistration.vendorAuthentication == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.WrenchBiz, 2, null), string.Empty);
                    return returnCode;
                }
                // Validation must come first: it guarantees the header exists and fills
                // VENDOR_REGISTRATION_ID, which the status lookup below reads with .Value.
                if (ValidateManageVendorRegistration(oManageVendorRegistration) == CEnumerator.ReturnCode.FAILED)
                {
                    return returnCode;
                }
                // Create and Update both save the registration data before any submit step, so an
                // Update that fails here never reaches the status check.
                if (oManageVendorRegistration.vendorRegistrationHeader.OPERATION_ID == (int)CEnumerator.WrenchCore.Create ||
                    oManageVendorRegistration.vendorRegistrationHeader.OPERATION_ID == (int)CEnumerator.WrenchCore.Update)
                {
                    if (UpdateVendorRegistration(oManageVendorRegistration) == CEnumerator.ReturnCode.FAILED)
                    {
                        return returnCode;
                    }
                }
                if (oManageVendorRegistration.vendorRegistrationHeader.OPERATION_ID == (int)CEnumerator.WrenchCore.Submit ||
                    oManageVendorRegistration.vendorRegistrationHeader.OPERATION_ID == (int)CEnumerator.WrenchCore.Update)
                {
                    if (oManageVendorRegistration.vendorRegistrationHeader.OPERATION_ID == (int)CEnumerator.WrenchCore.Update)
                    {
                        // For Update, the current STATUS is read from VENDOR_REGISTRATION by
                        // registration id. A failed read adds the VendorRegistrationIdValidation
                        // message and returns FAILED, after UpdateVendorRegistration has already
                        // run.
                        dsVendorRegistrationStatus = new DataSet();
                        CSQLManager.MakeParm(ref dsVendorRegistrationStatus, "VENDOR_REGISTRATION_ID", CEnumerator.DBManager.DataTypes.Integer, oManageVendorRegistration.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CDBManager ValidateVendorRegistration = new CDBManager(ref moBaton);

                        if (ValidateVendorRegistration.GetFieldValue<int>("VENDOR_REGISTRATION", "STATUS", ref intStatus, dsVendorRegistrationStatus) == CEnumerator.ReturnCode.FAILED)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.VnD, CEnumerator.VendorRegistrationMessageID.VendorRegistrationIdValidation, null));
                            return returnCode;
                        }
                        // A registration that is already Signed is not submitted again, and the
                        // method still returns SUCCESSFUL. For example, Update on a Signed
                        // registration runs UpdateVendorRegistration only, while Update on any
                        // other status runs both steps.
                        if (intStatus != (int)CEnumerator.StatusReview.Signed)
                        {
                            if (SubmitVendorRegistration(oManageVendorRegistration) == CEnumerator.ReturnCode.FAILED)
                            {
                                return returnCode;
                            }
                        }
                    }
                    else
                    {
                        if (SubmitVendorRegistration(oManageVendorRegistration) == CEnumerator.ReturnCode.FAILED)
                        {
                            return returnCode;
                        }
                    }
                }
                returnCode = CEnumerator.ReturnCode.SUCCESSFUL;
            }
            catch (Exception objException)
            {
                lostrParameters = new List<string>();
                lostrParameters.Add(objException.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.WrenchBiz, CEnumerator.VendorManagementMessageID.SqlException, lostrParameters));
                returnCode = CEnumerator.ReturnCode.FAILED;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitFunction);
                oDiagnostics = null;
                lostrParameters = null;
                lostrParameters = null;
                dsVendorRegistrationStatus = null;
            }
            return returnCode;
        }
    }
}
