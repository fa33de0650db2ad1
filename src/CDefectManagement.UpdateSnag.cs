/*
 * Applies an edit to an existing snag. It validates the request, then queues one update of the
 * snag header that carries only the fields the caller supplied. It also queues add and remove
 * statements for resolve, notification and closure users, images, documents, files and tasks, and
 * runs them all in one CDBManager.ExecuteSQL batch. Image uploads go through CDocument.ManageFile
 * before that batch runs. After the batch, it saves custom properties, logs the update, deletes
 * stored files for removed images and files, and reads the status back. Unless the snag is closed
 * with a notification status other than "1", it frames mails to a changed approver and to added or
 * removed users and inserts them on background tasks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Wrench_DataContract;
using Wrench_DataContract.CustomProperties;
using Wrench_DataContract.DefectManagement;
using Wrench_DataContract.Mail;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.DefectManagement;
using Operations = Wrench_Shared.CEnumerator.DefectManagement.Operations;
using Document = Wrench_Shared.CEnumerator.Document;
using CustomProperty = Wrench_DataContract.CustomProperties.CustomProperty;

namespace PelvaNix
{
	/// <summary>
	/// This class has the business logic for Defect Management
	/// </summary>
	public partial class CDefectManagement
	{
		/// <summary>
		/// This method has the update logic of Snag
		/// </summary>
		/// <param name="oSnagList"></param>
		/// <returns><see cref="Wrench_Shared.CEnumerator.ReturnCode"/></returns>
		public ReturnCode UpdateSnag(Snaglist oSnagList)
		{
			// Starts as Error. It becomes Success only after the batch, the custom properties and
			// the log entry have all gone through, so every earlier return reports Error.
			ReturnCode iReturn = ReturnCode.Error;
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			CDBManager oDBManager = null;
			List<string> lstSQL = null;
			List<string> strSQLs = null;
			List<SnagResolveUser> snagResolveUserAdds = null;
			List<SnagResolveUser> snagResolveUserDeletes = null;
			List<SnagNotificationUser> snagNotificationUserAdds = null;
			List<SnagNotificationUser> snagNotificationUserDeletes = null;
			List<SnagClosureUser> snagApprovalUserAdds = null;
			List<SnagClosureUser> snagApprovalUserDeletes = null;
			List<SnagImage> snagImageAdds = null;
			List<SnagImage> snagImageDeletes = null;
			List<SnagDocument> snagDocumentAdds = null;
			List<SnagDocument> snagDocumentDeletes = null;
			List<Wrench_DataContract.DefectManagement.SnagFile> snagFileAdds = null;
			List<Wrench_DataContract.DefectManagement.SnagFile> snagFileDeletes = null;
			// Collects the file IDs of removed images and removed files. Their stored files are
			// deleted only after the database batch has run.
			List<int> fileIDLst = null;
			bool isMailSend = false;
			// Holds the approver stored on SNAG_HDR before this update. It stays -1 when the
			// request carries no APPROVER, so the later mail checks compare the new approver
			// against the old one.
			int apporver = -1;
			int snagID = -1;
			// Numbers the mail lists in the order they are built. For example, with a changed
			// approver the approver list gets 1 and the next list gets 2.
			int processID = 1;
			int snagStatus = -1;
			int snagFileID = -1;
			MailList oMailList = null;
			MailRequest oMailRequest = null;
			CTools oTools = null;
			CDocument oDoc = null;
			CMail oMail = null;
			DataSet dsSnag, dsUser, dsDelFiles, dsInbox, dsMailDetails, dsDoc;
			dsSnag = dsUser = dsDelFiles = dsInbox = dsMailDetails = dsDoc = null;
			DataRow dr = null;
			string snagReferenceNo = string.Empty;
			List<SnagTask> snagTaskAdds = null;
			List<SnagTask> snagTaskDeletes = null;
			CCustomProperties oCustomProp = new CCustomProperties(ref moBaton);
			CustomProperty customProperty = null;
			// The log list and process header are created here but not read again in this method.
			List<SnagProcessLog> snagProcessLogs = new List<SnagProcessLog>();
			SnagProcessHeader snagProcessHeader = new SnagProcessHeader();

			try
			{
				// Pairs with the CleanUpActions call in the finally block, so every return path,
				// including the early ones, closes the diagnosis.
				oDiag.WrenchDiagnosis(DiagnosisTrigger.EnterExit);
				oDBManager = new CDBManager(ref moBaton);
				oTools = new CTools(ref moBaton);
				oDoc = new CDocument(ref moBaton);
				oMail = new CMail(ref moBaton);
				// A null request gets the REQ_SNAG message and returns Error before anything is
				// built or executed.
				if (oSnagList == null)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DEFECT_MANAGEMENT, Messages.REQ_SNAG, null), string.Empty, -1, -1, string.Empty);
					return iReturn;
				}
				if (ValidateUpdateSnag(oSnagList) == ReturnCode.Error) return iReturn;
				strSQLs = new List<string>();
				fileIDLst = new List<int>();

				// The .Value call throws InvalidOperationException when SNAG_ID is null. The catch
				// below turns that into an EXCEPTION_OCCURED message.
				snagID = oSnagList.snagHeader.SNAG_ID.Value;

				// The stored approver must be read before the batch runs, because afterwards
				// SNAG_HDR already holds the new value and no change could be detected.
				if (oSnagList.snagHeader.APPROVER.HasValue)
				{
					dsSnag = new DataSet();
					CSQLManager.MakeParm(ref dsSnag, "SNAG_ID", DBManager.DataTypes.INTEGER, snagID.ToString(), DBManager.DBOperators.EQUALS);
					oDBManager.GetFieldValue<int>("SNAG_HDR", CSQLManager.FIELDS.APPROVER, ref apporver, dsSnag);
				}
				// Collects only the header fields the caller sent. Reference number and
				// description skip empty strings. Location, remarks, penalty and root cause only
				// skip null, so an empty string is still passed on for them.
				dsUser = new DataSet();
				if (!string.IsNullOrEmpty(oSnagList.snagHeader.SNAG_REF_NO)) CSQLManager.MakeParm(ref dsUser, "SNAG_REF_NO", DBManager.DataTypes.STRING, oSnagList.snagHeader.SNAG_REF_NO, DBManager.DBOperators.EQUALS);
				if (!string.IsNullOrEmpty(oSnagList.snagHeader.SNAG_DESCRIPTION)) CSQLManager.MakeParm(ref dsUser, "SNAG_DESCRIPTION", DBManager.DataTypes.STRING, oSnagList.snagHeader.SNAG_DESCRIPTION, DBManager.DBOperators.EQUALS);
				if (oSnagList.snagHeader.DEFECT_CATEGORY_ID.HasValue) CSQLManager.MakeParm(ref dsUser, "DEFECT_CATEGORY_ID", DBManager.DataTypes.INTEGER, oSnagList.snagHeader.DEFECT_CATEGORY_ID.Value.ToString(), DBManager.DBOperators.EQUALS);
				if (oSnagList.snagHeader.ORIGIN_ID.HasValue) CSQLManager.MakeParm(ref dsUser, "ORIGIN_ID", DBManager.DataTypes.INTEGER, oSnagList.snagHeader.ORIGIN_ID.Value.ToString(), DBManager.DBOperators.EQUALS);
				if (oSnagList.snagHeader.ORD_AREA_ID.HasValue) CSQLManager.MakeParm(ref dsUser, "ORD_AREA_ID", DBManager.DataTypes.INTEGER, oSnagList.snagHeader.ORD_AREA_ID.Value.ToString(), DBManager.DBOperators.EQUALS);
				if (oSnagList.snagHeader.SNAG_LOCATION != null) CSQLManager.MakeParm(ref dsUser, CSQLManager.FIELDS.SNAG_LOCATION, DBManager.DataTypes.STRING, oSnagList.snagHeader.SNAG_LOCATION, DBManager.DBOperators.EQUALS);

				if (oSnagList.snagHeader.SNAG_PRIORITY.HasValue) CSQLManager.MakeParm(ref dsUser, "SNAG_PRIORITY", DBManager.DataTypes.INTEGER, oSnagList.snagHeader.SNAG_PRIORITY.Value.ToString(), DBManager.DBOperators.EQUALS);
				if (oSnagList.snagHeader.TARGET_DATE.HasValue) CSQLManager.MakeParm(ref dsUser, "TARGET_DATE", DBManager.DataTypes.DATETIME, oSnagList.snagHeader.TARGET_DATE.Value.ToString(), DBManager.DBOperators.EQUALS);
				if (oSnagList.snagHeader.SNAG_REMARKS != null) CSQLManager.MakeParm(ref dsUser, "SNAG_REMARKS", DBManager.DataTypes.STRING, oSnagList.snagHeader.SNAG_REMARKS, DBManager.DBOperators.EQUALS);
				if (oSnagList.snagHeader.SEVERITY.HasValue) CSQLManager.MakeParm(ref dsUser, "SEVERITY", DBManager.DataTypes.INTEGER, oSnagList.snagHeader.SEVERITY.Value.ToString(), DBManager.DBOperators.EQUALS);
				if (oSnagList.snagHeader.APPROVER.HasValue) CSQLManager.MakeParm(ref dsUser, "APPROVER", DBManager.DataTypes.INTEGER, oSnagList.snagHeader.APPROVER.Value.ToString(), DBManager.DBOperators.EQUALS);

				if (oSnagList.snagHeader.SPECIALISATION_ID.HasValue) CSQLManager.MakeParm(ref dsUser, "SPECIALISATION_ID", DBManager.DataTypes.INTEGER, oSnagList.snagHeader.SPECIALISATION_ID.Value.ToString(), DBManager.DBOperators.EQUALS);
				if (oSnagList.snagHeader.VENDOR_ID.HasValue) CSQLManager.MakeParm(ref dsUser, "VENDOR_ID", DBManager.DataTypes.INTEGER, oSnagList.snagHeader.VENDOR_ID.Value.ToString(), DBManager.DBOperators.EQUALS);
				if (oSnagList.snagHeader.BOQ_ITEM_ID.HasValue) CSQLManager.MakeParm(ref dsUser, "BOQ_ITEM_ID", DBManager.DataTypes.INTEGER, oSnagList.snagHeader.BOQ_ITEM_ID.Value.ToString(), DBManager.DBOperators.EQUALS);
				if (oSnagList.snagHeader.CREATED_ON.HasValue) CSQLManager.MakeParm(ref dsUser, "CREATED_ON", DBManager.DataTypes.DATETIME, oSnagList.snagHeader.CREATED_ON.Value.ToString(), DBManager.DBOperators.EQUALS);


				if (oSnagList.snagHeader.PENALTY != null) CSQLManager.MakeParm(ref dsUser, "PENALTY", DBManager.DataTypes.STRING, oSnagList.snagHeader.PENALTY, DBManager.DBOperators.EQUALS);
				if (oSnagList.snagHeader.ROOT_CAUSE != null) CSQLManager.MakeParm(ref dsUser, "ROOT_CAUSE", DBManager.DataTypes.STRING, oSnagList.snagHeader.ROOT_CAUSE, DBManager.DBOperators.EQUALS);
				if (oSnagList.snagHeader.COMPLIANCE_DURATION.HasValue) CSQLManager.MakeParm(ref dsUser, "COMPLIANCE_DURATION", DBManager.DataTypes.DECIMAL, oSnagList.snagHeader.COMPLIANCE_DURATION.ToString(), DBManager.DBOperators.EQUALS);
				if (oSnagList.snagHeader.COMPLIANCE_DURATION_TYPE.HasValue)  CSQLManager.MakeParm(ref dsUser, "COMPLIANCE_DURATION_TYPE", DBManager.DataTypes.INTEGER, oSnagList.snagHeader.COMPLIANCE_DURATION_TYPE.ToString(), DBManager.DBOperators.EQUALS);
				if (oSnagList.snagHeader.PARENT_TASK_ID != null) CSQLManager.MakeParm(ref dsUser, CSQLManager.FIELDS.PARENT_TASK_ID, DBManager.DataTypes.INTEGER, oSnagList.snagHeader.PARENT_TASK_ID.ToString(), DBManager.DBOperators.EQUALS);
				// The editor and the edit time are always set, so the SET clause is never empty
				// even when no other field was supplied.
				CSQLManager.MakeParm(ref dsUser, "LAST_EDITED_BY", DBManager.DataTypes.INTEGER, moBaton.iUserId.ToString(), DBManager.DBOperators.EQUALS);
				CSQLManager.MakeParm(ref dsUser, "LAST_EDITED_ON", DBManager.DataTypes.DATETIME, oTools.GetDate(TimeAccuracy.Second), DBManager.DBOperators.EQUALS);

				// The UPDATE_SNAG template takes its values by position: first the SET clause
				// built from dsUser in the client's time zone, then the snag ID.
				lstSQL = new List<string>();
				lstSQL.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsUser));
				lstSQL.Add(snagID.ToString());
				// From here on, statements are only queued in strSQLs. Nothing reaches the
				// database until ExecuteSQL, apart from the ManageFile calls for files.
				strSQLs.Add(CSQLManager.GetSQL(Modules.DEFECT_MANAGEMENT, SQLs.UPDATE_SNAG, lstSQL));

				// Each child list is split by OPERATION_ID into adds and deletes. Items with any
				// other operation ID are ignored.
				if (oSnagList.snagResolveUsers != null && oSnagList.snagResolveUsers.Count > 0)
				{
					#region Add
					snagResolveUserAdds = new List<SnagResolveUser>();
					snagResolveUserAdds = oSnagList.snagResolveUsers.Where(x => x.OPERATION_ID == (int)Operations.SNAG_RESOLVE_USER_ADD).ToList();

					for (int i = 0; i < snagResolveUserAdds.Count; i++)
					{
						lstSQL = new List<string>();
						lstSQL.Add(snagID.ToString());
						// USER_ID is nullable. A null value becomes an empty string here through
						// ToString, while the delete branch calls .Value and throws on null.
						lstSQL.Add(snagResolveUserAdds[i].USER_ID.ToString());
						strSQLs.Add(CSQLManager.GetSQL(Modules.DEFECT_MANAGEMENT, SQLs.ADD_SNAG_RESOLVE_USERS, lstSQL));
					}
					#endregion

					#region Delete
					snagResolveUserDeletes = new List<SnagResolveUser>();
					snagResolveUserDeletes = oSnagList.snagResolveUsers.Where(x => x.OPERATION_ID == (int)Operations.SNAG_RESOLVE_USER_DELETE).ToList();

					for (int i = 0; i < snagResolveUserDeletes.Count; i++)
					{
						// Each removal gets a fresh parameter set keyed by snag and user, so
						// earlier parameters never leak into the next statement.
						dsUser = new DataSet();
						CSQLManager.MakeParm(ref dsUser, "SNAG_ID", DBManager.DataTypes.INTEGER, snagID.ToString(), DBManager.DBOperators.EQUALS);
						CSQLManager.MakeParm(ref dsUser, "USER_ID", DBManager.DataTypes.INTEGER, snagResolveUserDeletes[i].USER_ID.Value.ToString(), DBManager.DBOperators.EQUALS);
						strSQLs.Add(CSQLManager.GetSQL(CSQLManager.TABLES.SNAG_RESOLVE_USERS, dsUser));
					}
					#endregion
				}

				if (oSnagList.snagNotificationUsers != null && oSnagList.snagNotificationUsers.Count > 0)
				{
					#region Add
					snagNotificationUserAdds = new List<SnagNotificationUser>();
					snagNotificationUserAdds = oSnagList.snagNotificationUsers.Where(x => x.OPERATION_ID == (int)Operations.SNAG_NOTIFICATION_USER_ADD).ToList();

					for (int i = 0; i < snagNotificationUserAdds.Count; i++)
					{
						lstSQL = new List<string>();
						lstSQL.Add(snagID.ToString());
						lstSQL.Add(snagNotificationUserAdds[i].USER_ID.ToString());
						strSQLs.Add(CSQLManager.GetSQL(Modules.DEFECT_MANAGEMENT, SQLs.ADD_SNAG_NOTIFICATION_USERS, lstSQL));
					}
					#endregion

					#region Delete
					snagNotificationUserDeletes = new List<SnagNotificationUser>();
					snagNotificationUserDeletes = oSnagList.snagNotificationUsers.Where(x => x.OPERATION_ID == (int)Operations.SNAG_NOTIFICATION_USER_DELETE).ToList();

					for (int i = 0; i < snagNotificationUserDeletes.Count; i++)
					{
						dsUser = new DataSet();
						CSQLManager.MakeParm(ref dsUser, "SNAG_ID", DBManager.DataTypes.INTEGER, snagID.ToString(), DBManager.DBOperators.EQUALS);
						CSQLManager.MakeParm(ref dsUser, "USER_ID", DBManager.DataTypes.INTEGER, snagNotificationUserDeletes[i].USER_ID.Value.ToString(), DBManager.DBOperators.EQUALS);
						strSQLs.Add(CSQLManager.GetSQL(CSQLManager.TABLES.SNAG_NOTIFICATION_USERS, dsUser));
					}
					#endregion
				}

				if (oSnagList.snagClosureUsers != null && oSnagList.snagClosureUsers.Count > 0)
				{
					#region Add
					snagApprovalUserAdds = new List<SnagClosureUser>();
					snagApprovalUserAdds = oSnagList.snagClosureUsers.Where(x => x.OPERATION_ID == (int)Operations.SNAG_CLOSURE_USER_ADD).ToList();

					for (int i = 0; i < snagApprovalUserAdds.Count; i++)
					{
						lstSQL = new List<string>();
						lstSQL.Add(snagID.ToString());
						lstSQL.Add(snagApprovalUserAdds[i].USER_ID.ToString());
						strSQLs.Add(CSQLManager.GetSQL(Modules.DEFECT_MANAGEMENT, SQLs.ADD_SNAG_APPROVAL_USERS, lstSQL));
					}
					#endregion

					#region Delete
					snagApprovalUserDeletes = new List<SnagClosureUser>();
					snagApprovalUserDeletes = oSnagList.snagClosureUsers.Where(x => x.OPERATION_ID == (int)Operations.SNAG_CLOSURE_USER_DELETE).ToList();

					for (int i = 0; i < snagApprovalUserDeletes.Count; i++)
					{
						dsUser = new DataSet();
						CSQLManager.MakeParm(ref dsUser, "SNAG_ID", DBManager.DataTypes.INTEGER, snagID.ToString(), DBManager.DBOperators.EQUALS);
						CSQLManager.MakeParm(ref dsUser, "USER_ID", DBManager.DataTypes.INTEGER, snagApprovalUserDeletes[i].USER_ID.Value.ToString(), DBManager.DBOperators.EQUALS);
						strSQLs.Add(CSQLManager.GetSQL(CSQLManager.TABLES.SNAG_CLOSURE_USERS, dsUser));
					}
					#endregion
				}

				// Removals are handled before additions, and every removed image ID is added to
				// fileIDLst.
				if (oSnagList.snagImages != null && oSnagList.snagImages.Count > 0)
				{
					#region Delete
					snagImageDeletes = new List<SnagImage>();
					snagImageDeletes = oSnagList.snagImages.Where(x => x.OPERATION_ID == (int)Operations.SNAG_IMAGE_DELETE).ToList();

					// Fetches the stored info for all images being removed in one query, using a
					// comma-joined list of their file IDs.
					if (snagImageDeletes.Count() > 0)
					{
						dsDoc = new DataSet();
						lstSQL = new List<string>();
						lstSQL.Add(string.Join(",", snagImageDeletes.Select(X => X.FILE_ID).ToList()));

						dsDoc = oDBManager.GetData(CSQLManager.GetSQL(Modules.DEFECT_MANAGEMENT, SQLs.GET_SNAGS_IMAGES_INFO, lstSQL));
					}

					for (int i = 0; i < snagImageDeletes.Count; i++)
					{
						fileIDLst.Add(snagImageDeletes[i].FILE_ID.Value);
						// Chooses how each image is removed. If the lookup returns a row for this
						// snag and file ID, the image is flagged with IS_DELETED = 1; otherwise
						// its row is deleted. For example, removing files 7 and 9 when only 7 is
						// found flags 7 and deletes 9. If the lookup returns nothing, every
						// removal is a delete.
						if (dsDoc != null && dsDoc.Tables.Count > 0 && dsDoc.Tables[0].Rows.Count > 0)
						{
							DataTable dt = dsDoc.Tables[0];
							// The filter string is built from integer IDs, so each removal matches
							// only its own file on this snag.
							DataRow[] foundRows = dt.Select("SNAG_ID = " + snagID + " AND FILE_ID= " + snagImageDeletes[i].FILE_ID.ToString());

							if (foundRows != null && foundRows.Length > 0)
							{
								dsUser = new DataSet();
								CSQLManager.MakeParm(ref dsUser, "IS_DELETED", DBManager.DataTypes.INTEGER, "1", DBManager.DBOperators.EQUALS);
								lstSQL = new List<string>();
								lstSQL.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsUser));
								lstSQL.Add(snagID.ToString());
								lstSQL.Add(snagImageDeletes[i].FILE_ID.ToString());
								strSQLs.Add(CSQLManager.GetSQL(Modules.DEFECT_MANAGEMENT, SQLs.UPDATE_SNAG_IMAGES, lstSQL));
							}
							else
							{
								lstSQL = new List<string>();
								lstSQL.Add(snagID.ToString());
								lstSQL.Add(snagImageDeletes[i].FILE_ID.ToString());
								strSQLs.Add(CSQLManager.GetSQL(Modules.DEFECT_MANAGEMENT, SQLs.DELETE_SNAG_IMAGES, lstSQL));
							}
						}
						else
						{
							lstSQL = new List<string>();
							lstSQL.Add(snagID.ToString());
							lstSQL.Add(snagImageDeletes[i].FILE_ID.ToString());
							strSQLs.Add(CSQLManager.GetSQL(Modules.DEFECT_MANAGEMENT, SQLs.DELETE_SNAG_IMAGES, lstSQL));
						}
					}
					#endregion

					#region Add
					snagImageAdds = new List<SnagImage>();
					snagImageAdds = oSnagList.snagImages.Where(x => x.OPERATION_ID == (int)Operations.SNAG_IMAGE_ADD).ToList();

					// A new CDocument replaces the one created at the start before the upload loop
					// runs.
					oDoc = new CDocument(ref moBaton);
					for (int i = 0; i < snagImageAdds.Count; i++)
					{
						// Reset so a file ID from the previous image is never reused when the
						// ManageFile path does not assign one.
						snagFileID = -1;
						if (!string.IsNullOrEmpty(snagImageAdds[i].TEMP_FILE_URL))
						{
							// An image with a temporary URL is stored through ManageFile with its
							// base64 content, which returns the new file ID. A failure returns
							// Error before the batch runs, so no queued statement is executed.
							if (oDoc.ManageFile(Document.DocumentType.CNAG, snagImageAdds[i].ORIGINAL_FILE_NAME,
							  snagImageAdds[i].TEMP_FILE_URL, string.Empty, 0, ref snagFileID, string.Empty, -1, string.Empty,
							  snagImageAdds[i].FILE_BASE64_STRING) != ReturnCode.Success)
							{
								return ReturnCode.Error;
							}
						}
						else int.TryParse(snagImageAdds[i].FILE_ID.ToString(), out snagFileID);

						// Only positive file IDs produce a SNAG_IMAGES statement. Both a failed
						// parse and an unassigned ID are skipped.
						if (snagFileID > 0)
						{
							dsUser = new DataSet();
							CSQLManager.MakeParm(ref dsUser, "SNAG_ID", DBManager.DataTypes.INTEGER, snagID.ToString(), DBManager.DBOperators.EQUALS);
							CSQLManager.MakeParm(ref dsUser, "FILE_ID", DBManager.DataTypes.INTEGER, snagFileID.ToString(), DBManager.DBOperators.EQUALS);
							CSQLManager.MakeParm(ref dsUser, "IMAGE_TYPE", DBManager.DataTypes.INTEGER, "1", DBManager.DBOperators.EQUALS);
							strSQLs.Add(CSQLManager.GetSQL(CSQLManager.TABLES.SNAG_IMAGES, dsUser));
						}
					}
					#endregion
				}

				if (oSnagList.snagDocuments != null && oSnagList.snagDocuments.Count > 0)
				{
					#region Add
					// Documents are linked by IDOC_ID through the ADD_SNAG_DOCS template, with the
					// snag ID first and the document ID second.
					snagDocumentAdds = new List<SnagDocument>();
					snagDocumentAdds = oSnagList.snagDocuments.Where(x => x.OPERATION_ID == (int)Operations.SNAG_DOCUMENT_ADD).ToList();

					for (int i = 0; i < snagDocumentAdds.Count; i++)
					{
						lstSQL = new List<string>();
						lstSQL.Add(snagID.ToString());
						lstSQL.Add(snagDocumentAdds[i].IDOC_ID.ToString());
						strSQLs.Add(CSQLManager.GetSQL(Modules.DEFECT_MANAGEMENT, SQLs.ADD_SNAG_DOCS, lstSQL));
					}
					#endregion

					#region Delete
					snagDocumentDeletes = new List<SnagDocument>();
					snagDocumentDeletes = oSnagList.snagDocuments.Where(x => x.OPERATION_ID == (int)Operations.SNAG_DOCUMENT_DELETE).ToList();

					for (int i = 0; i < snagDocumentDeletes.Count; i++)
					{
						dsUser = new DataSet();
						CSQLManager.MakeParm(ref dsUser, "SNAG_ID", DBManager.DataTypes.INTEGER, snagID.ToString(), DBManager.DBOperators.EQUALS);
						CSQLManager.MakeParm(ref dsUser, "IDOC_ID", DBManager.DataTypes.INTEGER, snagDocumentDeletes[i].IDOC_ID.Value.ToString(), DBManager.DBOperators.EQUALS);
						strSQLs.Add(CSQLManager.GetSQL(CSQLManager.TABLES.SNAG_DOCS, dsUser));
					}
					#endregion
				}
				if (oSnagList.snagFiles != null && oSnagList.snagFiles.Count > 0)
				{
					#region Add
					snagFileAdds = new List<Wrench_DataContract.DefectManagement.SnagFile>();
					// Added files take FILE_ID as given and do not go through ManageFile.
					snagFileAdds = oSnagList.snagFiles.Where(x => x.OPERATION_ID == (int)Operations.SNAG_FILE_ADD).ToList();

					for (int i = 0; i < snagFileAdds.Count; i++)
					{
						lstSQL = new List<string>();

						lstSQL.Add(snagID.ToString());

						lstSQL.Add(snagFileAdds[i].FILE_ID.ToString());

						strSQLs.Add(CSQLManager.GetSQL(Modules.DEFECT_MANAGEMENT, SQLs.ADD_SNAG_FILE, lstSQL));
					}

					#endregion

					#region Delete
					snagFileDeletes = new List<Wrench_DataContract.DefectManagement.SnagFile>();
					snagFileDeletes = oSnagList.snagFiles.Where(x => x.OPERATION_ID == (int)Operations.SNAG_FILE_DELETE).ToList();
					// For a removed file with a temporary URL, the ID comes from ManageFile.
					// Otherwise it is parsed from FILE_ID, and a null value gives 0 and is
					// skipped. Each accepted ID gets a SNAG_FILES statement and goes into
					// fileIDLst.
					for (int i = 0; i < snagFileDeletes.Count; i++)
					{
						snagFileID = -1;
						if (!string.IsNullOrEmpty(snagFileDeletes[i].TEMP_FILE_URL))
						{
							if (oDoc.ManageFile(Document.DocumentType.CNAG, snagFileDeletes[i].ORIGINAL_FILE_NAME,
							snagFileDeletes[i].TEMP_FILE_URL, string.Empty, 0, ref snagFileID) != ReturnCode.Success)
							{
								return ReturnCode.Error;
							}
						}
						else int.TryParse(snagFileDeletes[i].FILE_ID.ToString(), out snagFileID);

						if (snagFileID > 0)
						{
							dsUser = new DataSet();
							CSQLManager.MakeParm(ref dsUser, "SNAG_ID", DBManager.DataTypes.INTEGER, snagID.ToString(), DBManager.DBOperators.EQUALS);
							CSQLManager.MakeParm(ref dsUser, "FILE_ID", DBManager.DataTypes.INTEGER, snagFileID.ToString(), DBManager.DBOperators.EQUALS);
							strSQLs.Add(CSQLManager.GetSQL(CSQLManager.TABLES.SNAG_FILES, dsUser));
							fileIDLst.Add(snagFileID);
						}
					}
					#endregion
				}

				if (oSnagList.snagTasks != null && oSnagList.snagTasks.Count > 0)
				{
					#region Add
					// Tasks follow the same pattern, with TASK_ID as the key: a template with
					// positional values for adds and a keyed parameter set for removals.
					snagTaskAdds = new List<SnagTask>();
					snagTaskAdds = oSnagList.snagTasks.Where(x => x.OPERATION_ID == (int)Operations.SNAG_TASK_ADD).ToList();

					for (int i = 0; i < snagTaskAdds.Count; i++)
					{
						lstSQL = new List<string>();
						lstSQL.Add(snagID.ToString());
						lstSQL.Add(snagTaskAdds[i].TASK_ID.ToString());
						strSQLs.Add(CSQLManager.GetSQL(Modules.DEFECT_MANAGEMENT, SQLs.ADD_SNAG_TASK, lstSQL));
					}
					#endregion

					#region Delete
					snagTaskDeletes = new List<SnagTask>();
					snagTaskDeletes = oSnagList.snagTasks.Where(x => x.OPERATION_ID == (int)Operations.SNAG_TASK_DELETE).ToList();

					for (int i = 0; i < snagTaskDeletes.Count; i++)
					{
						dsUser = new DataSet();
						CSQLManager.MakeParm(ref dsUser, "SNAG_ID", DBManager.DataTypes.INTEGER, snagID.ToString(), DBManager.DBOperators.EQUALS);
						CSQLManager.MakeParm(ref dsUser, "TASK_ID", DBManager.DataTypes.INTEGER, snagTaskDeletes[i].TASK_ID.Value.ToString(), DBManager.DBOperators.EQUALS);
						strSQLs.Add(CSQLManager.GetSQL(CSQLManager.TABLES.SNAG_TASKS, dsUser));
					}
					#endregion
				}

				// strSQLs always holds at least the header update, so the batch always runs. An
				// Error result returns before custom properties, logging, file deletion and mail.
				if (strSQLs.Count > 0)
				{
					if (oDBManager.ExecuteSQL(strSQLs) == ReturnCode.Error) return iReturn;
				}

				#region Custom property
				// Runs only after the batch has succeeded. The details are saved against the snag
				// as object type SNAG with revision 0. A failure returns Error even though the
				// batch has already been applied.
				if (oSnagList.customProperty != null && oSnagList.customProperty.Count > 0)
				{
					customProperty = new CustomProperty();
					customProperty.PROCESS_ID = oSnagList.PROCESS_ID;
					customProperty.CustomPropertyHeader = new CustomPropertyHeader();
					customProperty.CustomPropertyHeader.OBJECT_ID = oSnagList.snagHeader.SNAG_ID.Value;
					customProperty.CustomPropertyHeader.OBJECT_TYPE = (int)Objects.SNAG;
					customProperty.CustomPropertyHeader.INT_REV_NO = 0;
					customProperty.CustomPropertyDetails = new List<CustomPropertyDetails>();
					customProperty.CustomPropertyDetails = oSnagList.customProperty;
					if (oCustomProp.SaveCustomProperties(customProperty) != ReturnCode.Success)
					{
						return ReturnCode.Error;
					}
				}
				#endregion

				// When the request carries no reference number, it is read back from SNAG_HDR so
				// the log message can still name the snag.
				if (string.IsNullOrEmpty(oSnagList.snagHeader.SNAG_REF_NO))
				{
					dsSnag = new DataSet();
					CSQLManager.MakeParm(ref dsSnag, "SNAG_ID", DBManager.DataTypes.INTEGER, snagID.ToString(), DBManager.DBOperators.EQUALS);
					oDBManager.GetFieldValue<string>("SNAG_HDR", CSQLManager.FIELDS.SNAG_REF_NO, ref snagReferenceNo, dsSnag);

				}
				else
				{
					snagReferenceNo = oSnagList.snagHeader.SNAG_REF_NO;
				}
				LogOperation(Operations.SNAG_UPDATED, "Snag '" + snagReferenceNo + "' has been updated.", oSnagList.snagHeader.SNAG_ID.Value, (int)Objects.SNAG);

				// Set before file deletion and mail. Failures or exceptions after this point still
				// return Success; an exception only adds a message to the baton.
				iReturn = ReturnCode.Success;

				if (fileIDLst != null && fileIDLst.Count > 0)
				{
					// The same ID can come from both an image removal and a file removal. For
					// example, [12, 15, 12] becomes [12, 15], giving rows with PROCESS_ID 1 for
					// file 12 and 2 for file 15.
					fileIDLst = fileIDLst.Distinct().ToList();

					dsDelFiles = oDoc.GetSchemaDeleteFile();
					for (int i = 0; i < fileIDLst.Count; i++)
					{
						dr = null;
						dr = dsDelFiles.Tables[CSQLManager.TABLES.INPUT_MAIN].NewRow();
						dr[CSQLManager.FIELDS.PROCESS_ID] = i + 1;
						dr[CSQLManager.FIELDS.FILE_ID] = fileIDLst[i];
						dsDelFiles.Tables[CSQLManager.TABLES.INPUT_MAIN].Rows.Add(dr);
						// Commits each added row, so the DataSet passed to DeleteFile holds no
						// pending changes.
						dsDelFiles.AcceptChanges();
					}
					if (oDoc.DeleteFile(dsDelFiles, false) != ReturnCode.Success)
					{
						// iReturn is already Success here, so a failed deletion of the stored
						// files still reports Success.
						return iReturn;
					}
				}

				#region Status update(Close)

				lstSQL = new List<string>();
				lstSQL.Add(snagID.ToString());
				dsInbox = new DataSet();
				// Reads the snag after the update, limited to SNAG_STATUS and NOTIFICATION_STATUS,
				// to decide whether any mail goes out.
				dsInbox = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.DEFECT_MANAGEMENT, SQLs.GET_SNAG_INFO_BY_SNAG_ID, lstSQL), CSQLManager.FIELDS.SNAG_STATUS + "," + CSQLManager.FIELDS.NOTIFICATION_STATUS));

				if (dsInbox != null && dsInbox.Tables.Count > 0 && dsInbox.Tables[0].Rows.Count > 0)
				{
					// If the status cannot be parsed, TryParse leaves snagStatus at 0.
					int.TryParse(dsInbox.Tables[0].Rows[0][CSQLManager.FIELDS.SNAG_STATUS].ToString(), out snagStatus);
					// Mail is sent for any snag that is not closed, and for a closed snag only
					// when NOTIFICATION_STATUS is "1".
					if (snagStatus != (int)SnagStatus.Closed || (snagStatus == (int)SnagStatus.Closed && dsInbox.Tables[0].Rows[0][CSQLManager.FIELDS.NOTIFICATION_STATUS].ToString() == "1"))
					{
						#region Approver
						oMailRequest = new MailRequest();
						oMailRequest.mailList = new List<MailList>();

						// Fires only when a new approver was supplied and differs from the
						// approver stored before the update. The new approver receives a
						// CLOSURE_USER mail.
						if (oSnagList.snagHeader.APPROVER.HasValue && oSnagList.snagHeader.APPROVER.Value != apporver)
						{
							oMailList = new MailList();
							oMailList.PROCESS_ID = processID;
							oMailList.mailHeader = new MailHeader
							{
								OBJECT_ID = new List<int> { snagID },
								OPERATION_ID = (int)ExtMailOperations.SNAGS_BY_USERS,
								SUB_OPERATION_ID = (int)ExtMailSubOperations.CLOSURE_USER,
								EXT_MAIL_TYPE = (int)ExternalEmailTypes.SNAG_CLOSURE_PENDING,
								CONTENT_TYPE = (int)CONTENT_TYPE.PLAIN_TEXT
							};

							oMailList.mailInternalUsers = new List<MailInternalUser>();
							oMailList.mailInternalUsers.Add(new MailInternalUser
							{
								USER_ID = oSnagList.snagHeader.APPROVER.Value,
								MAIL_MODE = (int)ADDRESS_TYPE.TO
							});

							oMailRequest.mailList.Add(oMailList);
							processID++;

							dsMailDetails = new DataSet();
							// This request is framed and queued on its own, before the other lists
							// are built.
							if (oMail.FrameMailStructure(oMailRequest, ref dsMailDetails) == ReturnCode.Success)
							{
								if (dsMailDetails != null && dsMailDetails.Tables.Count > 0 && dsMailDetails.Tables[0].Rows.Count > 0)
								{
									CUtility oCutility = new CUtility(ref moBaton);
									// The background task gets its own CMail built on the baton
									// returned by CopyBaton, not on moBaton.
									CBaton moBatonCopy = oCutility.CopyBaton(moBaton);
									CMail oMailThread = new CMail(ref moBatonCopy);
									// The data set is held in a separate local, so that later
									// assignments to dsMailDetails do not change what this task
									// inserts.
									DataSet dsApproverMail = dsMailDetails;
									// The task is not awaited. The method returns without waiting,
									// and errors inside the task are not reported back to the
									// caller.
									Task.Factory.StartNew(() =>
									{
										oMailThread.MailOperationsBulk(Mail.Operations.INSERT, ref dsApproverMail);
									});
								}
							}
						}
						#endregion

						#region Resolve User
						// A fresh request keeps the approver list from being framed a second time
						// with the lists below.
						oMailRequest = new MailRequest();
						oMailRequest.mailList = new List<MailList>();

						// A DEFECT_BY_USER list is built when notification users or closure users
						// were added, or when the approver changed. The list is attached even if
						// it ends up with no recipients.
						if ((snagNotificationUserAdds != null && snagNotificationUserAdds.Count > 0) || (snagApprovalUserAdds != null && snagApprovalUserAdds.Count > 0) || (oSnagList.snagHeader.APPROVER.HasValue && oSnagList.snagHeader.APPROVER.Value != apporver))
						{
							oMailList = new MailList();
							oMailList.PROCESS_ID = processID;
							oMailList.mailHeader = new MailHeader
							{
								OBJECT_ID = new List<int> { snagID },
								OPERATION_ID = (int)ExtMailOperations.SNAGS_BY_USERS,
								SUB_OPERATION_ID = (int)ExtMailSubOperations.DEFECT_BY_USER,
								EXT_MAIL_TYPE = (int)ExternalEmailTypes.SNAG_CLOSURE_PENDING,
								CONTENT_TYPE = (int)CONTENT_TYPE.PLAIN_TEXT
							};

							oMailList.mailInternalUsers = new List<MailInternalUser>();

							if (snagNotificationUserAdds != null && snagNotificationUserAdds.Count > 0)
							{
								oMailList.mailInternalUsers.AddRange(snagNotificationUserAdds.Select(x => new MailInternalUser
								{
									USER_ID = x.USER_ID.Value,
									MAIL_MODE = (int)ADDRESS_TYPE.TO
								}));
								isMailSend = true;
							}
							if (snagApprovalUserAdds != null && snagApprovalUserAdds.Count > 0)
							{
								oMailList.mailInternalUsers.AddRange(snagApprovalUserAdds.Select(x => new MailInternalUser
								{
									USER_ID = x.USER_ID.Value,
									MAIL_MODE = (int)ADDRESS_TYPE.TO
								}));
								isMailSend = true;
							}
							// The approver stored before the update is added when it is positive.
							// For example, an approver change from 5 to 8 sends the CLOSURE_USER
							// mail to 8 and this mail to 5.
							if (apporver > 0)
							{
								oMailList.mailInternalUsers.Add(new MailInternalUser
								{
									USER_ID = apporver,
									MAIL_MODE = (int)ADDRESS_TYPE.TO
								});
								// isMailSend turns true only when a recipient is actually added,
								// so an empty list alone never triggers framing.
								isMailSend = true;
							}
							oMailRequest.mailList.Add(oMailList);
							processID++;
						}
						#endregion

						#region Closure User
						// Removed notification users receive a NOTIFICATION_USER mail in the same
						// request as the list above.
						if (snagNotificationUserDeletes != null && snagNotificationUserDeletes.Count > 0)
						{
							oMailList = new MailList();
							oMailList.PROCESS_ID = processID;
							oMailList.mailHeader = new MailHeader
							{
								OBJECT_ID = new List<int> { snagID },
								OPERATION_ID = (int)ExtMailOperations.SNAGS_BY_USERS,
								SUB_OPERATION_ID = (int)ExtMailSubOperations.NOTIFICATION_USER,
								EXT_MAIL_TYPE = (int)ExternalEmailTypes.SNAG_CLOSURE_PENDING,
								CONTENT_TYPE = (int)CONTENT_TYPE.PLAIN_TEXT
							};

							oMailList.mailInternalUsers = new List<MailInternalUser>();

							if (snagNotificationUserDeletes != null && snagNotificationUserDeletes.Count > 0)
							{
								oMailList.mailInternalUsers.AddRange(snagNotificationUserDeletes.Select(x => new MailInternalUser
								{
									USER_ID = x.USER_ID.Value,
									MAIL_MODE = (int)ADDRESS_TYPE.TO
								}));
								isMailSend = true;
							}
							oMailRequest.mailList.Add(oMailList);
							processID++;
						}

						// Frames and inserts every list in the request together, but only when at
						// least one of them received a recipient.
						if (isMailSend)
						{
							dsMailDetails = new DataSet();
							if (oMail.FrameMailStructure(oMailRequest, ref dsMailDetails) == ReturnCode.Success)
							{
								if (dsMailDetails != null && dsMailDetails.Tables.Count > 0 && dsMailDetails.Tables[0].Rows.Count > 0)
								{
									CUtility oCutility = new CUtility(ref moBaton);
									CBaton moBatonCopy = oCutility.CopyBaton(moBaton);
									CMail oMailThread = new CMail(ref moBatonCopy);
									Task.Factory.StartNew(() =>
									{
										oMailThread.MailOperationsBulk(Mail.Operations.INSERT, ref dsMailDetails);
									});
								}
							}
						}
						#endregion
					}
				}
				#endregion
			}
			catch (Exception ex)
			{
				// The exception text is passed into the EXCEPTION_OCCURED message. iReturn keeps
				// whatever value it had when the exception was thrown.
				lstSQL = new List<string>();
				lstSQL.Add(ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DEFECT_MANAGEMENT, Messages.EXCEPTION_OCCURED, lstSQL), string.Empty, -1, -1, string.Empty);
			}
			finally
			{
				// Runs after every return inside the try block, including the early Error returns,
				// before the locals are cleared.
				oDiag.WrenchDiagnosis(DiagnosisTrigger.CleanUpActions);
				oDiag = null;
				oDBManager = null;
				strSQLs = null;
				oTools = null;
				lstSQL = null;
				dsUser = null;
				snagResolveUserAdds = null;
				snagResolveUserDeletes = null;
				snagNotificationUserAdds = null;
				snagNotificationUserDeletes = null;
				snagApprovalUserAdds = null;
				snagApprovalUserDeletes = null;
				snagImageAdds = null;
				snagImageDeletes = null;
				snagDocumentAdds = null;
				snagDocumentDeletes = null;
				snagFileAdds = null;
				snagFileDeletes = null;
				fileIDLst = null;
				dsDelFiles = null;
				dr = null;
				dsSnag = null;
				dsInbox = null;
				oMailList = null;
				oMailRequest = null;
				oDoc = null;
				snagTaskAdds = null;
				snagTaskDeletes = null;
			}
			// Reached after the catch, or when the try block finishes without returning. The
			// result is Success once the log step has passed and Error otherwise.
			return iReturn;
		}
	}
	
}
