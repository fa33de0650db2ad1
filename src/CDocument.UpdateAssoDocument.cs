/*
 * Handles editing an existing document association. GetSchemaUpdateAssoDocument builds the input
 * DataSet, ValidateUpdateAssoDocument checks a filled request against the stored association and
 * the caller's rights, and UpdateAssoDocument writes the changes. UpdateAssoDocument calls the
 * validation first, and the validation in turn runs the structural check in
 * ValidateDataUpdateAssoDocument, so a caller only fills the schema and calls UpdateAssoDocument.
 * The validation and the update read only the first input row and reload the stored association by
 * ASSO_ID through query 229. The stored association type, file id and linked object decide which
 * branches run. Problems are reported as messages added to the shared moBaton, and the return
 * codes tell the caller whether to go on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_FileManager;
using Wrench_SQLBank;
using System.Data;
using System.Data.SqlClient;
using System.IO.Compression;
using System.Xml.Xsl;

namespace PelvaNix
{
    public partial class CDocument
    {
        #region Update Association Document

        #region Schema

        /// <summary>
        /// Builds an empty input DataSet holding a single INPUT_MAIN table that the caller fills
        /// before calling UpdateAssoDocument. There is no catch, so a failure while building
        /// propagates after the end diagnosis is logged in finally.
        /// </summary>
        public DataSet GetSchemaUpdateAssoDocument()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref this.moBaton);
            CTools oTools = null;
            DataSet oDataSet = null;
            DataTable oDataTable = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
				oTools = new CTools(ref this.moBaton);
				oDataTable = new DataTable();
                oDataSet = new DataSet();

                //Input Main
                oDataTable.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int, true, true);
                oTools.AddInputDataColumn(ref oDataTable, "ASSO_ID", CEnumerator.DBManager.DataTypes.Int, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "DESCRIPTION", CEnumerator.DBManager.DataTypes.String, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "ASSO_PURPOSE", CEnumerator.DBManager.DataTypes.String, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "REGD_IDOC_ID", CEnumerator.DBManager.DataTypes.Int, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "REGD_IDOC_ID_INT_REV_NO", CEnumerator.DBManager.DataTypes.Int, true, false);
                // SHARE_TYPE and IS_DEFAULT are not in the mandatory list used by
                // ValidateDataUpdateAssoDocument, so callers may leave them empty. An empty
                // SHARE_TYPE skips the share-type checks and update, and an empty IS_DEFAULT
                // parses to 0.
                oTools.AddInputDataColumn(ref oDataTable, "SHARE_TYPE", CEnumerator.DBManager.DataTypes.Int, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "IS_DEFAULT", CEnumerator.DBManager.DataTypes.Int, true, false);


                oDataSet.Tables.Add(oDataTable);
                // With PROCESS_ID as the primary key, adding a second row with the same PROCESS_ID
                // throws a ConstraintException from ADO.NET.
                oDataSet.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDataSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null; oDataTable = null;
            }
            return oDataSet;
        }
        /// <summary>
        /// Structural check of the input: confirms the DataSet exists and has tables, then
        /// delegates to ValidateInputDataTable with the table name, mandatory fields and key
        /// fields. Returns Success only when that call returns true, and every other path leaves
        /// GenericError.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataUpdateAssoDocument(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            CTools oTools = null;
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.GenericError;

            string sModifiedTableName = "", sMandatoryFields = "", sKeyFields = "";
            List<CMessage> oMsgs = null;
            List<string> oParms = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oTools = new CTools(ref this.moBaton);

                oMsgs = new List<CMessage>();
                if (oDsInput != null)
                {
                    // An empty DataSet is reported with a DOCUMENT-module message, unlike the null
                    // case below, which uses the ASSOCIATION module. The return still runs the
                    // finally block.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 36, null), "",
                            -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError, null);
                        return iRetVal;
                    }
                    oTools = new CTools(ref moBaton);

                    sModifiedTableName = "INPUT_MAIN";
                    // SHARE_TYPE and IS_DEFAULT are absent from the mandatory list, so only the
                    // six listed fields must be present. The key is PROCESS_ID together with
                    // ASSO_ID.
                    sMandatoryFields = "PROCESS_ID,ASSO_ID,DESCRIPTION,ASSO_PURPOSE,REGD_IDOC_ID,REGD_IDOC_ID_INT_REV_NO";
                    sKeyFields = "PROCESS_ID,ASSO_ID";

                    // Messages produced by the table check are collected in oMsgs and copied to
                    // moBaton only in finally, so they are reported whether the check passes,
                    // fails or throws.
                    if (oTools.ValidateInputDataTable(CEnumerator.Modules.ASSOCIATION, ref oMsgs, ref oDsInput, sModifiedTableName, sMandatoryFields, sKeyFields, null))
                    {
                        iRetVal = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    // A null DataSet gets ASSOCIATION message 2, the same message the public
                    // methods use for missing input.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ASSOCIATION, 2, null), "",
                        -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError, null);
                }
            }
            catch (Exception oExc)
            {
                // Exceptions are reported as message 1 carrying the exception text, and iRetVal
                // stays GenericError.
                oParms = new List<string>();
                oParms.Add(oExc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ASSOCIATION, 1, oParms), "",
                    -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError, null);
            }
            finally
            {
                if (oMsgs != null && oMsgs.Count > 0)
                {
                    moBaton.Messages.AddRange(oMsgs);
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oParms = null; oMsgs = null; oDiag = null;
            }

            return iRetVal;
        }
        #endregion

        #region Validations
        /// <summary>
        /// Checks an update request against the stored association before UpdateAssoDocument writes
        /// anything. It runs the structural check, reloads the association, and checks the caller's
        /// right on the linked document according to the association type. It then checks the
        /// registered-document and share-type fields. Permission, registration and share-type
        /// failures only clear bIsSuccess and let later checks run, so one call can collect
        /// messages from several checks. A missing association, an unsupported type or a failed PDF
        /// check returns at once.
        /// </summary>
        public CEnumerator.ReturnCode ValidateUpdateAssoDocument(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            CSecurity oSecurity = null;
            CDBManager oDBMgr = null;
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.GenericError;

            CEnumerator.Document.AssociationType eAssociationType = CEnumerator.Document.AssociationType.Unknown;
            DataSet oDsRegDoc = null;

            List<string> oParms = null, oParameters = null;
            // iIDocIDIntRevNo keeps its starting -1 only when the input revision is DBNull,
            // because int.TryParse writes 0 on any failed parse. In the same way iIsDefault
            // becomes 0 when IS_DEFAULT is empty.
            int iAssoId = 0, iObjId = 0, iObjType = 0, iOriginType = 0, iRegDocId = 0, iRegDocIntRevNo = 0, iIDocID = 0, iIDocIDIntRevNo = -1, iIsDefault = -1;
            bool bIsSuccess = true;
            DataSet oDsFileRights = null;
			DataRow oNewRow = null;
			int iFileId = -1, iShareType = -1, iOriginID = -1;
			DataSet oDataSet = null;
			string sFileName = string.Empty;
			try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                #region Validations
                // ASSO_ID must parse from the first row before anything else runs. The
                // NucleusException thrown here is caught by this method's own catch, which turns
                // it into message 1 with the exception text and returns GenericError.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 ||
                   !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ASSO_ID"].ToString(), out iAssoId))
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.ASSOCIATION, 2, null));
                }

                //Validate data integrity
                if (ValidateDataUpdateAssoDocument(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    // The structural check has already added its own messages, so this return adds
                    // none.
                    return iRetVal;
                }

                oDBMgr = new CDBManager(ref this.moBaton);

                oParms = new List<string>();
                oParms.Add(iAssoId.ToString());
                // Query 229 loads the stored association by ASSO_ID, trimmed by FilterFields to
                // the listed columns. Only the first row of the result is read.
                oDsRegDoc = oDBMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ASSOCIATION, 229, oParms), "LINK_OBJECT_ID,ASSOCIATION_TYPE,LINK_OBJECT_TYPE,REGD_IDOC_ID,REGD_IDOC_ID_INT_REV_NO,FILE_ID,IS_DEFAULT"), false);
                if (oDsRegDoc == null || oDsRegDoc.Tables.Count < 1 || oDsRegDoc.Tables[0].Rows.Count < 1)
                {
                    bIsSuccess = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ASSOCIATION, 263, null), "",
                            -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError, null);
                    return iRetVal;
                }

                // Association type, linked object and file come from the stored row. Only
                // IS_DEFAULT is taken from the input here, and it is read from the DataSet's first
                // table rather than by table name.
                int.TryParse(oDsRegDoc.Tables[0].Rows[0]["ASSOCIATION_TYPE"].ToString(), out iOriginType);
                int.TryParse(oDsRegDoc.Tables[0].Rows[0]["LINK_OBJECT_ID"].ToString(), out iObjId);
                int.TryParse(oDsRegDoc.Tables[0].Rows[0]["LINK_OBJECT_TYPE"].ToString(), out iObjType);
				int.TryParse(oDsRegDoc.Tables[0].Rows[0]["FILE_ID"].ToString(), out iFileId);
				int.TryParse(oDsInput.Tables[0].Rows[0]["IS_DEFAULT"].ToString(), out iIsDefault);

				eAssociationType = (CEnumerator.Document.AssociationType)iOriginType;

                oSecurity = new CSecurity(ref this.moBaton);
                // Only link object type 0 is handled. Any other type is rejected with message 263
                // before any further check.
                switch (iObjType)
                {
                    case 0: //Search for Document module rights
                        // Each association type maps to a different right the caller must hold on
                        // the linked document, checked by login name. For example, Reference and
                        // Attachment need Edit, Context_Document needs Edit_Link and Email needs
                        // Savetoworkspace. A missing right only clears bIsSuccess, so the
                        // remaining checks still run.
                        switch (eAssociationType)
                        {
                            case CEnumerator.Document.AssociationType.Reference:
                                if (oSecurity.CheckSecurity(CEnumerator.Objects.Document, iObjId, CEnumerator.Document.Security.Edit, this.moBaton.msLoginName) != CEnumerator.SecurityAccess.Authorized)
                                {
                                    bIsSuccess = false;
                                }
                                break;
                            case CEnumerator.Document.AssociationType.Attachment:
                                if (oSecurity.CheckSecurity(CEnumerator.Objects.Document, iObjId, CEnumerator.Document.Security.Edit, this.moBaton.msLoginName) != CEnumerator.SecurityAccess.Authorized)
                                {
                                    bIsSuccess = false;
                                }
                                break;
							// A compiled document file needs the Upload right. When the request
							// marks it as default (IS_DEFAULT 1), the stored file must also be a
							// PDF.
							case CEnumerator.Document.AssociationType.Compiled_Doc_File:
								if (oSecurity.CheckSecurity(CEnumerator.Objects.Document, iObjId, CEnumerator.Document.Security.Upload, this.moBaton.msLoginName) != CEnumerator.SecurityAccess.Authorized)
								{
									bIsSuccess = false;
								}
								if (iIsDefault == 1)
								{
									oDataSet = new DataSet();
									CSQLManager.MakeParm(ref oDataSet, "FILE_ID", CEnumerator.DBManager.DataTypes.Int, iFileId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
									// Reads FILE_TYPE from FILE_INDEX for the stored FILE_ID into
									// sFileName, and a Failed lookup returns at once with message
									// 313. The comparison below upper-cases the value, so ".pdf"
									// and ".PDF" both pass, while "PDF" without the dot or ".docx"
									// returns with message 495.
									if (oDBMgr.GetFieldValue("FILE_INDEX", "FILE_TYPE", ref sFileName, oDataSet) == CEnumerator.ReturnCode.Failed)
									{
										moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ASSOCIATION, 313, null), "",
											-1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError, null);
										return iRetVal;
									}
									if (sFileName.ToUpper() != ".PDF")
									{
										moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ASSOCIATION, 495, null), "",
											-1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError, null);
										return iRetVal;
									}
								}
								break;
							case CEnumerator.Document.AssociationType.Context_Document:
                                if (oSecurity.CheckSecurity(CEnumerator.Objects.Document, iObjId, CEnumerator.Document.Security.Edit_Link, this.moBaton.msLoginName) != CEnumerator.SecurityAccess.Authorized)
                                {
                                    bIsSuccess = false;
                                }
                                break;
                            case CEnumerator.Document.AssociationType.Other_Document_Association:
                                if (oSecurity.CheckSecurity(CEnumerator.Objects.Document, iObjId, CEnumerator.Document.Security.ViewOnly, this.moBaton.msLoginName) != CEnumerator.SecurityAccess.Authorized)
                                {
                                    bIsSuccess = false;
                                }
                                break;
                            case CEnumerator.Document.AssociationType.Email:
                                if (oSecurity.CheckSecurity(CEnumerator.Objects.Document, iObjId, CEnumerator.Document.Security.Savetoworkspace, this.moBaton.msLoginName) != CEnumerator.SecurityAccess.Authorized)
                                {
                                    bIsSuccess = false;
                                }
                                break;
                            case CEnumerator.Document.AssociationType.Document_Selected_While_Creating:
                                if (oSecurity.CheckSecurity(CEnumerator.Objects.Document, iObjId, CEnumerator.Document.Security.EditDetails, this.moBaton.msLoginName) != CEnumerator.SecurityAccess.Authorized)
                                {
                                    bIsSuccess = false;
                                }
                                break;
                            case CEnumerator.Document.AssociationType.Mail_Attached_Document:
                                if (oSecurity.CheckSecurity(CEnumerator.Objects.Document, iObjId, CEnumerator.Document.Security.CreateMail, this.moBaton.msLoginName) != CEnumerator.SecurityAccess.Authorized)
                                {
                                    bIsSuccess = false;
                                }
                                break;
                            // Association types not listed, including Unknown, are rejected with
                            // the same message used for a missing association.
                            default:
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ASSOCIATION, 263, null), "",
                                        -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError, null);
                                return iRetVal;
                        }
                        break;
                    default:
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ASSOCIATION, 263, null), "",
                                        -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError, null);
                        return iRetVal;
                }

                // Stored registration values come from the association row and requested ones from
                // INPUT_MAIN. A DBNull or non-numeric value parses to 0, so 0 counts as not
                // registered in the test below.
                int.TryParse(oDsRegDoc.Tables[0].Rows[0]["REGD_IDOC_ID"].ToString(), out iRegDocId);
                int.TryParse(oDsRegDoc.Tables[0].Rows[0]["REGD_IDOC_ID_INT_REV_NO"].ToString(), out iRegDocIntRevNo);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["REGD_IDOC_ID"].ToString(), out iIDocID);

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REGD_IDOC_ID_INT_REV_NO"] != DBNull.Value)
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["REGD_IDOC_ID_INT_REV_NO"].ToString(), out iIDocIDIntRevNo);

                // If both the stored and the requested registered document ids are positive, the
                // request fails with message 422. For example, stored 12 with requested 57 fails,
                // while stored 0 with requested 57 goes on to the existence check.
                if (iIDocID > 0 && iRegDocId > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ASSOCIATION, 422, null), "",
                            -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError, null);
                    bIsSuccess = false;
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REGD_IDOC_ID"] != DBNull.Value)
                {
                    // The requested registered document must exist at the given revision. Query
                    // 322 receives the id and the revision as text, with revision -1 when the
                    // input revision was DBNull, and an empty result gives message 423.
                    oDataSet = new DataSet();
                    oParameters = new List<string>();
                    oParameters.Add(iIDocID.ToString());
                    oParameters.Add(iIDocIDIntRevNo.ToString());
                    oDataSet = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.ASSOCIATION, 322, oParameters), false);
                    if (oDataSet == null || oDataSet.Tables.Count == 0 || oDataSet.Tables[0].Rows.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ASSOCIATION, 423, null), "",
                        -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError, null);
                        bIsSuccess = false;
                    }
                }

                // DBNull.ToString() is empty, so a DBNull SHARE_TYPE skips this block. Unlike
                // UpdateAssoDocument, a value of "0" is still validated here.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SHARE_TYPE") &&
					oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHARE_TYPE"] != null &&
					oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHARE_TYPE"].ToString().Length > 0)
                {
                    // Share type is checked only for Reference and Attachment associations. Other
                    // types ignore the field.
                    if (iOriginType == (int)CEnumerator.Document.AssociationType.Reference ||
                        iOriginType == (int)CEnumerator.Document.AssociationType.Attachment)
                    {
						oDataSet = new DataSet();
						// The caller's ORIGIN_ID is read from USER_MSTR by the session user id and
						// used as the origin in the file-origin request below.
						CSQLManager.MakeParm(ref oDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
						oDBMgr.GetFieldValue("USER_MSTR", "ORIGIN_ID", ref iOriginID, oDataSet);
						int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHARE_TYPE"].ToString(), out iShareType);
						// Builds a one-row request in the file-origin schema, with the stored file
						// in INPUT_MAIN and the origin and share type in INPUT_FILE_ORIGIN_UPDATE,
						// both under PROCESS_ID 1. ValidateManageFileOrigin then checks it, and
						// only a GenericError result clears bIsSuccess.
						oDsFileRights = new DataSet();
						oDsFileRights = GetSchemaManageFileOrigin();
						oNewRow = oDsFileRights.Tables["INPUT_MAIN"].NewRow();
						oNewRow["PROCESS_ID"] = 1;
						oNewRow["FILE_ID"] = iFileId;
						oDsFileRights.Tables["INPUT_MAIN"].Rows.Add(oNewRow);
						oNewRow = oDsFileRights.Tables["INPUT_FILE_ORIGIN_UPDATE"].NewRow();
						oNewRow["PROCESS_ID"] = 1;
						oNewRow["ORIGIN_ID"] = iOriginID;
						oNewRow["SHARE_TYPE"] = iShareType;
						oDsFileRights.Tables["INPUT_FILE_ORIGIN_UPDATE"].Rows.Add(oNewRow);
						if (ValidateManageFileOrigin(oDsFileRights) == CEnumerator.ReturnCode.GenericError)
						{
							bIsSuccess = false;
						}
					}
				}

				// Success is returned only when every check above left bIsSuccess true and no
				// early return occurred.
				if (bIsSuccess)
				{
					iRetVal = CEnumerator.ReturnCode.Success;
				}
                #endregion
            }
            catch (Exception oExc)
            {
                oParms = new List<string>();
                oParms.Add(oExc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ASSOCIATION, 1, oParms), "",
                    -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError, null);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                oDiag = null; oSecurity = null; oDBMgr = null; 
				oDsRegDoc = null; oParms = null; oParameters = null; oDsFileRights = null;
				oNewRow = null; oDataSet = null;
            }
            return iRetVal;
        }
        #endregion

        #region Update
        /// <summary>
        /// Applies an update to one association. It validates first, reloads the stored
        /// association, and builds a SET clause from the supplied fields. It then runs the
        /// association update together with any share-type change in one ExecuteSQL call, and for
        /// compiled document files runs a second statement afterwards. iRetVal starts at Success;
        /// the validation, execution and exception paths set GenericError.
        /// </summary>
        public CEnumerator.ReturnCode UpdateAssoDocument(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.Success;

            List<string> oParms = null, oParameters = null, oTextParms = null, oListSQL = null;
            int iAssoId = 0, iOriginType = 0, iIsDefault = -1;
            CDBManager oDBMgr = new CDBManager(ref this.moBaton);
            DataSet oDataSet = null, oDsRegDoc = null;
            CTools oTools = null;
            string sSQL = string.Empty;

			int iFileId = -1, iShareType = -1, iLinkObjId = -1, iLinkObjIntRevNo = -1, iLinkObjVerNo = -1;
			try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                #region Validations
                // Missing input throws NucleusException, which the catch below turns into message
                // 1 and GenericError.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.ASSOCIATION, 2, null));
                }

                //Validate data integrity
                if (ValidateUpdateAssoDocument(oDsInput) == CEnumerator.ReturnCode.GenericError)
                {
                    // Only GenericError stops the update here. Every shown path of the validation
                    // returns either Success or GenericError.
                    iRetVal = CEnumerator.ReturnCode.GenericError;
                    return iRetVal;
                }
                #endregion

                // IS_DEFAULT parses to 0 when it is empty, so a compiled document file update
                // without IS_DEFAULT writes 0.
                int.TryParse(oDsInput.Tables[0].Rows[0]["ASSO_ID"].ToString(), out iAssoId);
                int.TryParse(oDsInput.Tables[0].Rows[0]["IS_DEFAULT"].ToString(), out iIsDefault);

                oParameters = new List<string>();
                oParameters.Add(iAssoId.ToString());
                // Reloads the stored association with extra columns the validation did not read,
                // including the linked object's internal revision and version numbers, which query
                // 1065 uses.
                oDsRegDoc = oDBMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ASSOCIATION, 229, oParameters), "LINK_OBJECT_ID,ASSOCIATION_TYPE,LINK_OBJECT_TYPE,REGD_IDOC_ID,REGD_IDOC_ID_INT_REV_NO,FILE_ID,CREATED_BY,LINK_OBJECT_INT_REV_NO,LINK_OBJECT_VER_NO"), false);
                if (oDsRegDoc == null || oDsRegDoc.Tables.Count < 1 || oDsRegDoc.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ASSOCIATION, 263, null), "",
                            -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError, null);
                    return iRetVal;
                }

                int.TryParse(oDsRegDoc.Tables[0].Rows[0]["ASSOCIATION_TYPE"].ToString(), out iOriginType);
				int.TryParse(oDsRegDoc.Tables[0].Rows[0]["FILE_ID"].ToString(), out iFileId);
				int.TryParse(oDsRegDoc.Tables[0].Rows[0]["LINK_OBJECT_ID"].ToString(), out iLinkObjId);
				int.TryParse(oDsRegDoc.Tables[0].Rows[0]["LINK_OBJECT_INT_REV_NO"].ToString(), out iLinkObjIntRevNo);
				int.TryParse(oDsRegDoc.Tables[0].Rows[0]["LINK_OBJECT_VER_NO"].ToString(), out iLinkObjVerNo);
				// oDataSet collects one parameter per column to set. A field is included only when
				// its input value is not DBNull, so DBNull leaves the stored column unchanged,
				// while an empty string still overwrites it.
				oDataSet = new DataSet();

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DESCRIPTION"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDataSet, "DESCRIPTION", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DESCRIPTION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ASSO_PURPOSE"] != DBNull.Value)
                {
                    // The input column ASSO_PURPOSE is written to the database column
                    // ASSOC_PURPOSE.
                    CSQLManager.MakeParm(ref oDataSet, "ASSOC_PURPOSE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ASSO_PURPOSE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                // Registering a document also stamps REGISTERED_BY with the session user and
                // REGISTERED_ON with the current date from CTools.GetDate. REGD_IDOC_ID and its
                // revision are passed with the String data type, and a DBNull revision becomes an
                // empty string.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REGD_IDOC_ID"] != DBNull.Value)
                {
                    oTools = new CTools(ref this.moBaton);
                    CSQLManager.MakeParm(ref oDataSet, "REGD_IDOC_ID", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["REGD_IDOC_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDataSet, "REGISTERED_BY", CEnumerator.DBManager.DataTypes.Int, this.moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDataSet, "REGISTERED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Second, false, CEnumerator.Utilities.CustomDateFormat.DateOnlyFormat), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDataSet, "REGD_IDOC_ID_INT_REV_NO", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["REGD_IDOC_ID_INT_REV_NO"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                // IS_DEFAULT is written only for compiled document files, and the input value is
                // ignored for other types.
                if (iOriginType == (int)CEnumerator.Document.AssociationType.Compiled_Doc_File)
                {
                    CSQLManager.MakeParm(ref oDataSet, "IS_DEFAULT", CEnumerator.DBManager.DataTypes.Int, iIsDefault.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
				// When no field was supplied, the parameter DataSet has no rows, so no SQL is
				// built and the share-type update inside this block is skipped as well.
				if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
				{
					// GetSetStatement turns the collected parameters into a SET clause using the
					// client's time zone. Query 1019 then receives that clause and ASSO_ID as its
					// two parameters.
					sSQL = CSQLManager.GetSetStatement(this.moBaton.clientTimeZone, oDataSet);
					oListSQL = new List<string>();
					oTextParms = new List<string>();
					oTextParms.Add(sSQL);
					oTextParms.Add(iAssoId.ToString());

					oListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.ASSOCIATION, 1019, oTextParms));
					// Share type is updated only when it is present and not "0", and only for
					// Reference and Attachment. Query 1059 takes the stored FILE_ID and the parsed
					// share type and is queued in the same list as the association update.
					if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SHARE_TYPE") &&
						oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHARE_TYPE"] != null &&
						oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHARE_TYPE"].ToString().Length > 0 &&
						oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHARE_TYPE"].ToString() != "0")
					{
						if (iOriginType == (int)CEnumerator.Document.AssociationType.Reference ||
							iOriginType == (int)CEnumerator.Document.AssociationType.Attachment)
						{
							int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHARE_TYPE"].ToString(), out iShareType);
							oParameters = new List<string>();
							oParameters.Add(iFileId.ToString());
							oParameters.Add(iShareType.ToString());
							oListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.ASSOCIATION, 1059, oParameters));
						}
					}
				}
				// Both queued statements go through one ExecuteSQL call, and only a GenericError
				// result stops the method. If oListSQL was never built, nothing runs here.
				if (oListSQL != null && oListSQL.Count > 0 && oDBMgr.ExecuteSQL(oListSQL) == CEnumerator.ReturnCode.GenericError)
                {
                    iRetVal = CEnumerator.ReturnCode.GenericError;
                    return iRetVal;
                }
                // For compiled document files, a second statement, query 1065, runs after the
                // first batch with the association id and the linked object's id, internal
                // revision and version numbers. It runs even when no field was supplied above.
                // Here any non-Success result fails, whereas the first batch fails only on
                // GenericError.
                if (iOriginType == (int)CEnumerator.Document.AssociationType.Compiled_Doc_File)
                {
					oListSQL = new List<string>();
					oTextParms = new List<string>();
					oTextParms.Add(iAssoId.ToString());
					oTextParms.Add(iLinkObjId.ToString());
					oTextParms.Add(iLinkObjIntRevNo.ToString());
					oTextParms.Add(iLinkObjVerNo.ToString());
					oDBMgr = new CDBManager(ref this.moBaton);
					oListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.ASSOCIATION, 1065, oTextParms));
					if (oListSQL.Count > 0 && oDBMgr.ExecuteSQL(oListSQL) != CEnumerator.ReturnCode.Success)
					{
						iRetVal = CEnumerator.ReturnCode.GenericError;
						return iRetVal;
					}
				}
			}
			catch (Exception exc)
            {
                // Any exception, including the missing-input NucleusException, is reported as
                // message 1 carrying the exception text.
                iRetVal = CEnumerator.ReturnCode.GenericError;
                oParms = new List<string>();
                oParms.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ASSOCIATION, 1, oParms), "",
                    -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError, null);
            }
            finally
            {
                // The end diagnosis runs on every exit, including the early returns inside try.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null; oParms = null; oParameters = null; oDBMgr = null;
                oDataSet = null; oTools = null; oListSQL = null;
            }

            return iRetVal;
        }
		#endregion
		#endregion
	}
}
