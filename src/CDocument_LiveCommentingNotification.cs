/*
 * Implements four CDocument operations. One queues live-commenting notification mails, one builds
 * and stores image thumbnails as base64 text, one saves base64 image text to a file, and one is a
 * ManageFile entry point. LiveCommentingNotification turns each request entry into a mail list,
 * frames them through CMail and hands the framed rows to a background task. ManageThumbnail either
 * takes a supplied base64 string or generates one, through a remote FileManager service or a local
 * CFileManager depending on the server type. ManageFile unpacks its request, can call
 * ManageThumbnail first, and then delegates to a ManageFile overload. Every method reports
 * problems as messages on moBaton, starts with Failed and only sets Success on the normal path.
 */
using Wrench_DataContract.Document;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data;
using System.Net;
using System.Threading.Tasks;


namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Builds one mail list per notification entry, sends them through FrameMailStructure, and
        /// starts bulk mailing on a background task when framing returns rows.
        /// </summary>
        public CEnumerator.ReturnCode LiveCommentingNotification(Wrench_DataContract.Document.LiveCommentingNotificationRequest oLiveCommentingNotification)
        {
            CDiagnostics oWrenchDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Failed;
            CDBManager oDBManager = null;
            CMail oMail = new CMail(ref moBaton);
            List<string> sbErrorMsg = null;
            CMail oMailThread;
            DataSet oDsMailDetails = null;
            // Mail lists are numbered 1, 2, 3 and so on in request order, one per notification
            // entry.
            int iProcessId = 1;
            Wrench_DataContract.Mail.MailList oMailList = null;
            Wrench_DataContract.Mail.MailRequest oMailListRequest = null;

            List<string> asSearchParams = null;
            DataSet dsTaggedUsers = null;
            List<int> aiSubObjIds = null;

            try
            {
                // Start is paired with Finish in the finally block, so early returns and
                // exceptions also close the diagnosis.
                oWrenchDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                CUtility oUtility = new CUtility(ref moBaton);
                oDBManager = new CDBManager(ref moBaton);

                // A null or empty list adds Mail message 2 and returns Failed before any database
                // work.
                if (oLiveCommentingNotification.LiveCommentingNotification == null || oLiveCommentingNotification.LiveCommentingNotification.Count == 0)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Mail, 2, null));
                    return iReturn;
                }

                /**** Initializing mail list request ****/
                oMailListRequest = new Wrench_DataContract.Mail.MailRequest();
                oMailListRequest.mailList = new List<Wrench_DataContract.Mail.MailList>();
                /* Iterating through Live commenting notification list to create Mail request */
            
                for (int iCtr = 0; iCtr < oLiveCommentingNotification.LiveCommentingNotification.Count; iCtr++)
                {
                    // Reset for each entry so that an entry without tagged users sends a null
                    // SUB_OBJECT_ID and does not reuse the previous entry's ids.
                    aiSubObjIds = null;
                    asSearchParams = new List<string>();
                    asSearchParams.Add(oLiveCommentingNotification.LiveCommentingNotification[iCtr].SESSION_ID.ToString());
                    
                    // The tagged-user query takes the entry's SESSION_ID as its only parameter.
                    dsTaggedUsers = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.SubModules.GetTaggedUsers, asSearchParams), false);
                    // Duplicate ids are dropped, so rows with IDOC_ID 5, 5 and 7 give [5, 7].
                    // Field<int> throws on a DBNull value, which ends in the catch block with
                    // Failed.
                    if (dsTaggedUsers != null && dsTaggedUsers.Tables.Count > 0 && dsTaggedUsers.Tables[0].Rows.Count > 0)
                       aiSubObjIds = dsTaggedUsers.Tables[0].AsEnumerable().Select(row => row.Field<int>("IDOC_ID")).Distinct().ToList();

                    // The header always uses the session id as the object and the
                    // SavePageCommentsImage operation, with the sub-operation, external mail type
                    // and content type fixed at 1.
                    oMailList = new Wrench_DataContract.Mail.MailList();
                    oMailList.PROCESS_ID = iProcessId;
                    oMailList.mailHeader = new Wrench_DataContract.Mail.MailHeader
                    {
                        OBJECT_ID = new List<int> { oLiveCommentingNotification.LiveCommentingNotification[iCtr].SESSION_ID },
                        SUB_OBJECT_ID = aiSubObjIds,
                        OPERATION_ID = (int)CEnumerator.Mail.Operations.SavePageCommentsImage,
                        SUB_OPERATION_ID = 1,
                        EXT_MAIL_TYPE = 1,
                        CONTENT_TYPE = 1
                    };
                    // Internal recipients are copied into new objects that carry only USER_ID and
                    // MAIL_MODE. With no recipients, mailInternalUsers is left unset.
                    if (oLiveCommentingNotification.LiveCommentingNotification[iCtr].MailInternalUser != null && oLiveCommentingNotification.LiveCommentingNotification[iCtr].MailInternalUser.Count > 0)
                    {
                        oMailList.mailInternalUsers = new List<Wrench_DataContract.Mail.MailInternalUser>();
                        oMailList.mailInternalUsers.AddRange(oLiveCommentingNotification.LiveCommentingNotification[iCtr].MailInternalUser.Select
                        (x => new Wrench_DataContract.Mail.MailInternalUser
                        {
                            USER_ID = x.USER_ID,
                            MAIL_MODE = x.MAIL_MODE
                        }));
                    }

                    // External recipients are copied the same way, keeping only the address and
                    // MAIL_MODE.
                    if (oLiveCommentingNotification.LiveCommentingNotification[iCtr].MailExternalUser != null && oLiveCommentingNotification.LiveCommentingNotification[iCtr].MailExternalUser.Count > 0)
                    {
                        oMailList.mailExternalUsers = new List<Wrench_DataContract.Mail.MailExternalUser>();
                        oMailList.mailExternalUsers.AddRange(oLiveCommentingNotification.LiveCommentingNotification[iCtr].MailExternalUser.Select
                        (x => new Wrench_DataContract.Mail.MailExternalUser
                        {
                            EXTERNAL_EMAIL_ID = x.EXTERNAL_EMAIL_ID,
                            MAIL_MODE = x.MAIL_MODE
                        }));
                    }

                    oMailListRequest.mailList.Add(oMailList);
                    iProcessId++;
                }

                /* Call Mail Framestructure to insert into Mail Outbox(SESSION_MAIL_OBJECTS)  */
                if (oMailListRequest != null && oMailListRequest.mailList != null && oMailListRequest.mailList.Count > 0)
                {
                    oDsMailDetails = new DataSet();
                    // FrameMailStructure fills oDsMailDetails. Sending starts only when it returns
                    // Success and the first table has rows.
                    if (oMail.FrameMailStructure(oMailListRequest, ref oDsMailDetails) == CEnumerator.ReturnCode.Success)
                        if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                        {
                            CUtility oUtilityThread = new CUtility(ref moBaton);
                            // The background CMail is built on the baton returned by CopyBaton,
                            // not on moBaton, which this method keeps using after the task starts.
                            CBaton oBatonThread = oUtilityThread.CopyBaton(moBaton);
                            oMailThread = new CMail(ref oBatonThread);
                            // The task is not awaited, so its outcome never changes this method's
                            // return value. The lambda captures oDsMailDetails and passes it on by
                            // ref.
                            Task.Factory.StartNew(() => oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.AppSaveTask, ref oDsMailDetails));
                        }
                }

                // Success is also returned when framing fails or yields no rows, because those
                // cases only skip the background send.
                iReturn = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex) //Handling Application level Exception
            {
                // The exception text becomes the parameter of Document message 1.
                sbErrorMsg = new List<string>();
                sbErrorMsg.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, sbErrorMsg));
            }
            finally
            {
                oWrenchDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oWrenchDiagnostics = null;
            }
            return iReturn;
        }

		/// <summary>
		/// Returns base64 image text through sBase64String. When FILE_ID is positive, it also saves
		/// that text in FILE_THUMBNAIL_INDEX.
		/// </summary>
		public Wrench_Shared.CEnumerator.ReturnCode ManageThumbnail(Wrench_DataContract.Document.ThumbnailHeader oThumbnailHeader, ref string sBase64String)
		{
			Wrench_Utilities.CDiagnostics oWrenchDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
			Wrench_Utilities.CDBManager oDBManager = null;
			PelvaNix.WrenchSatelliteFileServer.FileManager oFileManager = null;
			Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
			System.Net.WebProxy oWebProxy = null;
			System.Net.NetworkCredential oNetworkCredential = null;
			Wrench_Shared.CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Failed;
			List<string> sbErrorMsg = null;
			DataSet oDataSet = null;
			DataSet oDS = null;
			string FileName = "";
            string sSelectSQL = "";
			string sImagePath = string.Empty;
			string sImageType = string.Empty;
			string Webpath = string.Empty;
			string sTableFullName = string.Empty;
			string sBaseImageType = string.Empty;
			string s64Value = string.Empty;
            string[] saStatus = null;
            int iFileId = -1;
			int iSize = -1;
			int iServerType = -1;
			List<string> sbErrorList = null;
			List<string> Queries;
			string sSetStatement = string.Empty;
			bool bGenString = true;


			try
			{ 	
				oWrenchDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
				if (oThumbnailHeader == null )
				{
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Document, 2, null));					
					return iReturn;
				}
				// A positive FILE_ID selects the stored-file path. Otherwise a non-empty FILE_URL
				// is required. For example, FILE_ID 0 with an empty FILE_URL adds message 2 and
				// returns Failed.
				if (oThumbnailHeader.FILE_ID != null && oThumbnailHeader.FILE_ID.Value > 0)
					iFileId = oThumbnailHeader.FILE_ID.Value;
				if (oThumbnailHeader.FILE_ID == null || oThumbnailHeader.FILE_ID.Value <= 0)
				{
					if (oThumbnailHeader.FILE_URL == null || oThumbnailHeader.FILE_URL == string.Empty)
					{
						moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Document, 2, null));						
						return iReturn;
					}
				}
				// A missing SIZE defaults to 64. A supplied SIZE must be a defined ImageSize
				// value, or the Preview message is added.
				if (oThumbnailHeader.SIZE == null)
				{
                    iSize = 64; // default
				}
				else
				{
					iSize = (int)oThumbnailHeader.SIZE;
					if (!Enum.IsDefined(typeof(CEnumerator.ImageSize), iSize))
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.SubModules.Preview, null));
						return iReturn;
					}
				}

				// The caller's value is overwritten by the header's BASE_64_STRING. A non-blank
				// value skips generation and is saved as given.
				sBase64String = oThumbnailHeader.BASE_64_STRING;
				Webpath = oThumbnailHeader.FILE_URL;
				FileName = oThumbnailHeader.FILE_NAME;
				oDBManager = new CDBManager(ref moBaton);

				if (iFileId > 0)
				{
					// ImageIndex with FILE_ID
					List<string> asImageIndex = new List<string>();
					// The file-details query is narrowed to its FILE_TYPE column.
					asImageIndex.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.SubModules.GetFileDetails, new List<string> { iFileId.ToString() }), "FILE_TYPE"));

					oDataSet = new DataSet();
					oDataSet = oDBManager.GetData(asImageIndex, false);
					if (oDataSet == null || oDataSet.Tables.Count < 1 || oDataSet.Tables[0].Rows.Count < 1)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.SubModules.MIMEType, null));						
						return iReturn;
					}
					// Types are compared with a leading dot, so a stored ".png" passes as ".PNG"
					// while a stored "png" is rejected.
					sImageType = oDataSet.Tables[0].Rows[0]["FILE_TYPE"].ToString().ToUpper();

					// bGenString is true on the stored-file path and false on the name path. It is
					// passed unchanged to whichever GenerateBase64String runs.
					bGenString = true;
				}
				else
				{
					// The type comes from FILE_NAME, not FILE_URL, so "photo.jpg" gives ".JPG".
					sImageType = Path.GetExtension(FileName).ToUpper();

					bGenString = false;
				}

				// Only these six extensions are accepted. Anything else adds the WrongImageType
				// message.
				if (sImageType != ".JPEG" && sImageType != ".BMP" && sImageType != ".PNG" && sImageType != ".GIF" && sImageType != ".JPG" && sImageType != ".HEIC")
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.SubModules.WrongImageType, null));			
					return iReturn;
				}

				if (sBase64String == null || sBase64String.ToString().Trim().Length == 0)
				{
                    if (iFileId > 0)
                    {
                        // On the stored-file path, CopyFromVault rewrites Webpath through ref to
                        // the location used for generation. A failure returns Failed without
                        // adding a message here.
                        if (CopyFromVault(iFileId, moBaton.iServerId, ref Webpath) != CEnumerator.ReturnCode.Success)
                            return iReturn;
                    }

					oDataSet = new DataSet();
					// The server type is looked up by the baton's server id, and -1 from
					// GetFieldValue means the lookup failed.
					CSQLManager.MakeParm(ref oDataSet, "SERVER_ID", CEnumerator.DBManager.DataTypes.Int32, moBaton.iServerId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

					if ((int)oDBManager.GetFieldValue("SERVER_MST", "SERVER_TYPE", ref iServerType, oDataSet) == -1)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.SubModules.Server, null));
						return iReturn;
					}

					if (iServerType == (int)CEnumerator.AccessControl.ServerType.Cloud)
					{
						try
						{
        						// Creating FileManager service reference						
							sSelectSQL = oTools.GetServerURL(moBaton.iServerId, CEnumerator.AccessControl.ConnectedService.WrenchFileServerService);
							oFileManager = new PelvaNix.WrenchSatelliteFileServer.FileManager();
							oFileManager.Timeout = -1;
							// The FileManager address comes from the service URL by replacing the
							// endpoint name, ignoring case. For example,
							// ".../WrenchENTService.asmx" becomes ".../FileManager.asmx".
							oFileManager.Url = System.Text.RegularExpressions.Regex.Replace(sSelectSQL, "WrenchENTService.asmx", "FileManager.asmx", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
							
							try
							{
								Wrench_Utilities.CConfigurator oconfigurator = new Wrench_Utilities.CConfigurator(ref moBaton);
								string sProxyServerName, sProxyUserName, sProxyPassword;
								sProxyServerName = string.Empty;
								sProxyUserName = string.Empty;
								sProxyPassword = string.Empty;
								oconfigurator.GetProxyDetails(ref sProxyServerName, ref sProxyUserName, ref sProxyPassword);
								// A proxy is used only when a server name is configured. Proxy
								// credentials are attached only when both the user name and the
								// password are non-blank.
								if (sProxyServerName.Trim().Length > 0)
								{
									oWebProxy = new WebProxy(sProxyServerName, true);

									if (sProxyUserName.Trim().Length > 0 && sProxyPassword.Trim().Length > 0)
									{
										oNetworkCredential = new NetworkCredential(sProxyUserName, sProxyPassword);
										oWebProxy.Credentials = oNetworkCredential;
									}
									oFileManager.Proxy = oWebProxy;
								}
							}
							catch { }
							// Any failure while setting up the proxy is swallowed above, and the
							// call goes ahead without a proxy. The reset makes
							// GetServerCredentials start from null, and server credentials are
							// applied only on Success.
							oNetworkCredential = null;
							if (oTools.GetServerCredentials(moBaton.iServerId, ref oNetworkCredential) == CEnumerator.ReturnCode.Success)
								oFileManager.Credentials = oNetworkCredential;

                                // initializing the web services
							oFileManager.InitializeService(moBaton.msToken, ref saStatus);
                            // A return of 1 means success. On failure, the status entries are
                            // joined with commas, so {"A","B"} becomes the message "A,B".
                            if (oFileManager.GenerateBase64String(ref moBaton.msToken, Webpath, iSize, bGenString, ref sBase64String, ref saStatus) != 1)
							{
								if (saStatus != null && saStatus.Length > 0)
								{
									moBaton.Messages.Add(string.Join(",", saStatus));
								}
								return iReturn;
							}
						}
						catch (Exception Ex)
						{
							// Errors from the remote call add the raw exception text, not the
							// wrapped Document message 1 that the outer catch uses.
							this.moBaton.Messages.Add(Ex.Message);
							return iReturn;
						}
					}
					// local connection
					else
					{
						// Servers that are not cloud generate the string locally from Webpath with
						// the same size and flag.
						CFileManager lcl_oFM = new CFileManager(ref moBaton);
						if (lcl_oFM.GenerateBase64String(Webpath, bGenString, ref sBase64String, ref sbErrorList, iSize) != 1)
						{
							moBaton.Messages.AddRange(sbErrorList);
							return iReturn;
						}
					}
				}

				// Success needs non-blank text. A blank result returns Failed with no message, and
				// a request by URL or name gets the text back without saving it.
				if (sBase64String.Trim().Length > 0)
				{
					// save image thumbnail
					Queries = new List<string>();
                    if (iFileId > 0)
                    {
                        oDataSet = new DataSet();
                        CSQLManager.MakeParm(ref oDataSet, "FILE_ID", CEnumerator.DBManager.DataTypes.Int32, iFileId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                        // This is an upsert keyed on FILE_ID. An existing row has its
                        // BASE64_STRING updated, and otherwise a new row is inserted.
                        if (oDBManager.GetRowCount("FILE_THUMBNAIL_INDEX", "FILE_ID", oDataSet) > 0)
                        {
                            oDataSet = new DataSet();
                            CSQLManager.MakeParm(ref oDataSet, "BASE64_STRING", CEnumerator.DBManager.DataTypes.String, sBase64String, CEnumerator.DBManager.DBOperators.EqualTo);
                            // The SET clause is built with the client time zone from the baton.
                            sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet);

                            Queries.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.SubModules.UpdateFileThumbnailIndex, new List<string> { sSetStatement, iFileId.ToString() }));
                        }
                        else
                        {
                            oDataSet = new DataSet();
                            CSQLManager.MakeParm(ref oDataSet, "FILE_ID", CEnumerator.DBManager.DataTypes.Int32, iFileId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            CSQLManager.MakeParm(ref oDataSet, "BASE64_STRING", CEnumerator.DBManager.DataTypes.String, sBase64String, CEnumerator.DBManager.DBOperators.EqualTo);

                            Queries.Add(CSQLManager.GetSQL("FILE_THUMBNAIL_INDEX", oDataSet));
                        }
                        // A failed save returns Failed even though sBase64String already holds the
                        // generated text.
                        if (oDBManager.ExecuteSQL(Queries) != CEnumerator.ReturnCode.Success)
                        {
                            iReturn = CEnumerator.ReturnCode.Failed;
                            return iReturn;
                        }
                    }

					iReturn = CEnumerator.ReturnCode.Success;
				}
			}
			catch (Exception ex) //Handling Application level Exception
			{
				sbErrorMsg = new List<string>();
				sbErrorMsg.Add(ex.Message);
				this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, sbErrorMsg));
			}
			finally
			{
				oWrenchDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
				oWrenchDiagnostics = null;
				oDBManager = null;
				sbErrorMsg = null;
				oFileManager = null;
				oDataSet = null;
				oDS = null;
				oTools = null;
				oWebProxy = null;
				oNetworkCredential = null;
			}
			return iReturn;
		}

		/// <summary>
		/// Saves the base64 text as an image file and writes the resulting path back into the
		/// header's FILE_URL.
		/// </summary>
		public Wrench_Shared.CEnumerator.ReturnCode DecodeFromBase64String(Wrench_DataContract.Document.DecodeFromBase64Header oDecodeFromBase64Header)
		{
			Wrench_Utilities.CDiagnostics oWrenchDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
			CFileManager oFileManager = null;
			Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
			string sFilePath = string.Empty;
			Wrench_Shared.CEnumerator.ReturnCode iReturn =CEnumerator.ReturnCode.Failed;
			List<string> stStatus = null;
			List<string> sbErrorList = null;

			try
			{
				oWrenchDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
				oFileManager = new CFileManager(ref moBaton);

				if (oDecodeFromBase64Header == null )
				{
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Document, 2, null));						
					return iReturn;
				}

				// SaveImageFromBase64 returns 1 on success and gives the new file path through
				// sFilePath. On failure, its status list becomes the messages.
				if (oFileManager.SaveImageFromBase64(oDecodeFromBase64Header.BASE_64_STRING, ref sFilePath, oDecodeFromBase64Header.FILE_TYPE, ref stStatus) != 1)
				{
					moBaton.Messages.AddRange(stStatus);
					return iReturn;
				}
				// The path is written back only after a successful save, so callers read the
				// result from the header they passed in.
				oDecodeFromBase64Header.FILE_URL = sFilePath;
				iReturn = CEnumerator.ReturnCode.Success;
			}
			catch (Exception ex) //Handling Application level Exception
			{
				sbErrorList = new List<string>();
				sbErrorList.Add(ex.Message);
				this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, sbErrorList));
			}
			finally
			{
				oWrenchDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
				oWrenchDiagnostics = null;
				sbErrorList = null;
				oFileManager = null;
			}
			return iReturn;
		}

		/// <summary>
		/// Copies the nullable request fields into locals with defaults, can produce a thumbnail
		/// first, then calls the detailed ManageFile overload.
		/// </summary>
		public Wrench_Shared.CEnumerator.ReturnCode ManageFile(Wrench_DataContract.Document.ManageFile oManageFile)
		{
			Wrench_Utilities.CDiagnostics oWrenchDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
			Wrench_Shared.CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Failed;
			List<string> sbErrorList = null;
			// Ids, the operation, the document type and the thumbnail flag default to -1, meaning
			// not supplied. Encryption and the GPS numbers default to 0.
			int iOperationId = -1;
			int iFileId = -1;
			string sFileName = string.Empty;
			string sFileURL = string.Empty;
			string sSourceLocation = string.Empty;
			int iDeleteVault = -1;
			int iIsEncrypted = 0;
			string sMimeType = string.Empty;
			int iDocType = -1;
			string sSourcePath = string.Empty;
			decimal dGPSLatitude = 0;
			decimal dGPSLongitude = 0;
			float fGPSAltitude = 0;
			string sGPSLocation = string.Empty;
			string sBase64String = string.Empty;
			int iRelatedFileId = -1;
			int iParentFileId = -1;
			int iIsThumbnailReq = -1;
            
			try
			{
				oWrenchDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
				if (oManageFile.OPERATION_ID != null)
					iOperationId = (int)oManageFile.OPERATION_ID;
				if (oManageFile.FILE_ID != null)
					iFileId = (int)oManageFile.FILE_ID;
				if (oManageFile.DOC_TYPE != null)
					iDocType = (int)oManageFile.DOC_TYPE;
				if (oManageFile.IS_ENCRYPTED != null)
					iIsEncrypted = (int)oManageFile.IS_ENCRYPTED;
				if (oManageFile.FILE_TYPE != null)
					sMimeType = oManageFile.FILE_TYPE;
				if (oManageFile.FILE_NAME != null)
					sFileName = oManageFile.FILE_NAME;
				if (oManageFile.FILE_URL != null)
					sFileURL = oManageFile.FILE_URL;
				if (oManageFile.SOURCE_LOCATION != null)
					sSourceLocation = oManageFile.SOURCE_LOCATION;
				if (oManageFile.SOURCE_PATH != null)
					sSourcePath = oManageFile.SOURCE_PATH;
				if (oManageFile.GPS_LATITUDE.HasValue)
					dGPSLatitude = (decimal)oManageFile.GPS_LATITUDE;
				if (oManageFile.GPS_LONGITUDE.HasValue)
					dGPSLongitude = (decimal)oManageFile.GPS_LONGITUDE;
				if (oManageFile.GPS_ALTITUDE.HasValue)
					fGPSAltitude = (float)oManageFile.GPS_ALTITUDE;
				// Unlike the other text fields, a missing GPS_LOCATION stays null instead of
				// becoming empty.
				if (oManageFile.GPS_LOCATION != null)
					sGPSLocation = oManageFile.GPS_LOCATION;
				else
					sGPSLocation = null;
				if (oManageFile.RELATED_FILE_ID != null)
					iRelatedFileId = (int)oManageFile.RELATED_FILE_ID;
				if (oManageFile.IS_THUMBNAIL_REQUIRED != null)
					iIsThumbnailReq = (int)oManageFile.IS_THUMBNAIL_REQUIRED;
				if (oManageFile.BASE64_STRING != null)
					sBase64String = oManageFile.BASE64_STRING;
				if (oManageFile.PARENT_FILE_ID != null)
					iParentFileId = (int)oManageFile.PARENT_FILE_ID;

				// A thumbnail is made only when IS_THUMBNAIL_REQUIRED is 1 and no base64 text was
				// supplied.
				if (iIsThumbnailReq == 1)
				{
					if (sBase64String.Length == 0)
					{
						ThumbnailHeader oThumbnailHeader = new ThumbnailHeader()
						{
							FILE_ID = iFileId,
                            FILE_URL = sFileURL,
                            FILE_NAME = sFileName
						};
						// The return code is ignored. ManageThumbnail sets the string from this
						// header's BASE_64_STRING, which is not set here, so a failure past its
						// early checks leaves sBase64String null rather than empty.
						this.ManageThumbnail(oThumbnailHeader, ref sBase64String);
						// The request is updated so the caller sees the thumbnail text, or the
						// null or empty value, used in the save.
						oManageFile.BASE64_STRING = sBase64String;
					}
				}

				// The document type is parsed only for new files. Existing files pass None.
				CEnumerator.Document.DocumentType eDocType = CEnumerator.Document.DocumentType.None;
				if (iFileId < 1)
				{
					// TryParse accepts any numeric text, so a missing DOC_TYPE of -1 gives the
					// value -1, not None.
					System.Enum.TryParse<CEnumerator.Document.DocumentType>(iDocType.ToString(), out eDocType);
				}

				
				// iFileId is passed by ref so the overload can return the id of a newly created
				// file.
				iReturn = ManageFile(eDocType, sFileName, sFileURL, sSourceLocation, iIsEncrypted, ref iFileId, sMimeType, iOperationId, sSourcePath, sBase64String, dGPSLatitude, dGPSLongitude, fGPSAltitude, sGPSLocation, iRelatedFileId, iParentFileId);
				// Only a positive id is copied back, so a failed create leaves the request's
				// FILE_ID unchanged.
				if (iFileId > 0)
					oManageFile.FILE_ID = iFileId;

			}
			catch (Exception ex) //Handling Application level Exception
			{
				sbErrorList = new List<string>();
				sbErrorList.Add(ex.Message);
				// The exception text becomes the parameter of Document message 1, and the method
				// returns Failed unless the overload had already set a result before the throw.
				this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, sbErrorList));
			}
			finally
			{
				oWrenchDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
				oWrenchDiagnostics = null;
				sbErrorList = null;
			}
			return iReturn;
		}
    }
}
