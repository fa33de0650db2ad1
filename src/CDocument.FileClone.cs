using System;
using System.IO;
using System.Data;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_Radar;

namespace PelvaNix
{
	public partial class CDocument
	{
		#region CloneFile
		/// <summary>
		/// This method clones image in database and vault/or radar document.
		/// </summary>
		/// <param name="iFileId">Original File Id</param>
		/// <param name="iCloneFileId">Cloned File Id</param>
		/// <param name="sWrenchDrivePath">Source Path (Optional)</param>
		/// <returns>ReturnCode: Failure or Success</returns>
		public CEnumerator.ReturnCode FileClone(int iFileId, ref int iCloneFileId,
				string sWrenchDrivePath = "",
				CEnumerator.Document.DocumentType eDocType = CEnumerator.Document.DocumentType.For_Image)
		{
			// initialise diagnostics
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			CDBManager oDBManager = null;
			CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.Failure;
			FileInfo oFileInfo = null;
			string sDocPath = "";
			DataTable oTable = new DataTable();
			DataSet oDS = new DataSet();
			DataSet oRetDS = null;
			List<string> Msgs = null;
			List<string> saParams = null;
			List<string> Params = null;
			string sSourcePath = string.Empty;
			string sDestPath = string.Empty;
			string sSourceLocation = string.Empty;
			string sOriginalFileName = string.Empty;
			string sDocContent = string.Empty;
			string sFileType = string.Empty;
			int iServerId = 0;
			int iStatus = -1;
			int iVaultType = -1;
			long iFileSize_B = 0;
			long iFileSize_KB = 0;

			string sDocRemarks = string.Empty;
			CTools oTools = null;

			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

				// Ids below 1 are rejected before any database work, so nothing is created for
				// them.
				if (iFileId < 1)
				{
					// Error, document not found
					moBaton.Messages.Add(
						CMsgManager.GetMessage(CEnumerator.Modules.Document, 2),
						"", -1, -1, "", 1, null, CEnumerator.MessageType.Internal_Server_Error, null, CEnumerator.ReturnCode.Failure);
					return rc = CEnumerator.ReturnCode.Failure;
				}

				// create database manager object
				oDBManager = new CDBManager(ref moBaton);

				oTable = GetFileProperties(iFileId);
				// A missing source record returns Failure without adding a message here.
				if (oTable == null || oTable.Rows.Count < 1)
				{
					return rc;
				}

				// Get the Server Id, Content, FileType and UploadStatus values
				int.TryParse(oTable.Rows[0]["SERVER_ID"].ToString(), out iServerId);
				sSourceLocation = oTable.Rows[0]["SOURCE_LOCATION"].ToString();
				sOriginalFileName = oTable.Rows[0]["ORIGINAL_F_NAME"].ToString();
				sFileType = oTable.Rows[0]["FILE_TYPE"].ToString();
				sDocContent = oTable.Rows[0]["UPLOAD_STATUS"].ToString();
				int.TryParse(oTable.Rows[0]["VAULT_TYPE"].ToString(), out iVaultType);
				//Get Orignal File Remarks
				sDocRemarks = oTable.Rows[0]["CIN_COMMENT"].ToString();

				// The clone record is created before any file is copied. Every later failure
				// returns with that record already made, and with whatever CreateFileInfo stored
				// in it.
				if ((CreateFileInfo(eDocType, ref iCloneFileId, iServerId, true) != CEnumerator.ReturnCode.Success))
				{
					return rc;
				}

				// Attempt to get Source vault path
				if (sWrenchDrivePath.Trim().Length > 0)
				{
					// override the vault path
					// for eg this is called for w2w transfer
					sSourcePath = sWrenchDrivePath;

					// for a w2w transfer, sWrenchDrivePath will have the destination path return by the webservice
					// we need to store to source path for the destination vault path
					CSQLManager.MakeParm(ref oRetDS, "SERVER_ID", CEnumerator.DBManager.DataTypes.DB_Integer, moBaton.iServerId.ToString(), CEnumerator.DBManager.DBOperators.DB_Equal);
					// A return of -1 means the vault path lookup failed. The failure is only
					// logged and execution goes on with an empty sDestPath.
					if ((int)oDBManager.GetFieldValue("SERVER_MST", "SERVER_VAULT_PATH", ref sDestPath, oRetDS) == -1)
					{
						saParams = new List<string>();
						saParams.Add("document");

						// log a warning since the caller barfed to pass in the source path
						moBaton.Messages.Add(
								CMsgManager.GetMessage(CEnumerator.Modules.Document, 3),
								"", -1, -1, "", 1, null, CEnumerator.MessageType.Internal_Server_Error, null, CEnumerator.ReturnCode.Failure);
					}
				}
				else
				{
					if (iVaultType == 1) // for 4K vault
					{
						// This is the same lookup as in the drive-path branch. A 4K vault clone is
						// always written under this server's vault path, wherever the source file
						// lives.
						CSQLManager.MakeParm(ref oRetDS, "SERVER_ID", CEnumerator.DBManager.DataTypes.DB_Integer, moBaton.iServerId.ToString(), CEnumerator.DBManager.DBOperators.DB_Equal);
						if ((int)oDBManager.GetFieldValue("SERVER_MST", "SERVER_VAULT_PATH", ref sDestPath, oRetDS) == -1)
						{
							saParams = new List<string>();
							saParams.Add("document");

							// log a warning since the caller barfed to pass in the source path
							moBaton.Messages.Add(
									CMsgManager.GetMessage(CEnumerator.Modules.Document, 3),
									"", -1, -1, "", 1, null, CEnumerator.MessageType.Internal_Server_Error, null, CEnumerator.ReturnCode.Failure);
						}
					}

					// Check if the source file exists
					sSourcePath = oTable.Rows[0]["VAULT_PATH"].ToString();

					// When the recorded path is missing on this machine, the physical file row for
					// this server is used instead. Its path is taken only if its status is
					// Uploaded, so a pending upload is never copied.
					if (!File.Exists(sSourcePath))
					{
						sSourcePath = string.Empty;
						saParams = new List<string>();
						saParams.Add(iFileId.ToString());
						saParams.Add(moBaton.iServerId.ToString());

						oDS = oDBManager.GetData(
							CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.DocumentSearch.GetPhysicalFileDetails, saParams), false);

						if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
						{
							int.TryParse(oDS.Tables[0].Rows[0]["STATUS"].ToString(), out iStatus);
							if (iStatus == (int)CEnumerator.Document.UploadStatus.Uploaded)
							{
								sSourcePath = oDS.Tables[0].Rows[0]["VAULT_PATH"].ToString();
							}
						}
					}
				}

				// Proceed only if the file exists
				if (!(sSourcePath.Equals(string.Empty)))
				{
					// The clone goes to the server vault folder (sDestPath) whenever a drive path
					// was passed in or the vault type is 1. If the vault path lookup above failed,
					// sDestPath is still empty and the clone lands in a bare relative file name.
					if (sWrenchDrivePath.Trim().Length > 0 || iVaultType == 1)
					{
						// Destination is wrench drive
						sDocPath = Path.Combine(sDestPath, iCloneFileId+"_"+sOriginalFileName);
					}
					else
					{
						// Destination is any other location
						sDocPath = Path.GetDirectoryName(sSourcePath);
						sDocPath = Path.Combine(sDocPath, iCloneFileId + "_" + sOriginalFileName);
					}

					// Delegate file copy
					if (new CFileManager(ref moBaton).CopyFile(sSourcePath, sDocPath, ref Msgs) != 1)
					{
						if (Msgs != null && Msgs.Count > 0)
						{
							moBaton.Messages.AddRange(Msgs);
						}
						return rc;
					}

					if (File.Exists(sDocPath))
					{
						oFileInfo = new FileInfo(sDocPath);
						iFileSize_B = oFileInfo.Length;
						// Rounds the size up to whole kilobytes: 1 byte gives 1, 1024 gives 1,
						// 1025 gives 2. A zero-length copy leaves both sizes at 0, so neither size
						// column is written.
						iFileSize_KB = (oFileInfo.Length / 1024) + (oFileInfo.Length % 1024 > 0 ? 1 : 0);
					}
				}

				oTools = new CTools(ref moBaton);

				oDS = null;
				CSQLManager.MakeParm(ref oDS, "ORIGINAL_F_NAME", CEnumerator.DBManager.DataTypes.DB_Text, sOriginalFileName, CEnumerator.DBManager.DBOperators.DB_Equal);
				// VAULT_PATH and SERVER_ID are set only when a copy path was built. When no source
				// file was found, the clone record keeps its metadata but gets no path and no
				// server.
				if (sDocPath.Length > 0)
				{
					CSQLManager.MakeParm(ref oDS, "VAULT_PATH", CEnumerator.DBManager.DataTypes.DB_Text, sDocPath, CEnumerator.DBManager.DBOperators.DB_Equal);
					// Set ServerId, whenever sDocPath is set
					CSQLManager.MakeParm(ref oDS, "SERVER_ID", CEnumerator.DBManager.DataTypes.DB_Integer, moBaton.iServerId.ToString(), CEnumerator.DBManager.DBOperators.DB_Equal);
				}
				CSQLManager.MakeParm(ref oDS, "SOURCE_LOCATION", CEnumerator.DBManager.DataTypes.DB_Text, sSourceLocation, CEnumerator.DBManager.DBOperators.DB_Equal);
				if (sFileType.Length > 0)
				{
					// The file type is stored in upper case. An empty type is still written, so
					// the column is set to the empty string rather than left out.
					CSQLManager.MakeParm(ref oDS, "FILE_TYPE", CEnumerator.DBManager.DataTypes.DB_Text, sFileType.ToString().ToUpper(), CEnumerator.DBManager.DBOperators.DB_Equal);
				}
				else
				{
					CSQLManager.MakeParm(ref oDS, "FILE_TYPE", CEnumerator.DBManager.DataTypes.DB_Text, sFileType, CEnumerator.DBManager.DBOperators.DB_Equal);
				}
				CSQLManager.MakeParm(ref oDS, "UPLOAD_STATUS", CEnumerator.DBManager.DataTypes.DB_Text, sDocContent, CEnumerator.DBManager.DBOperators.DB_Equal);
				if (iFileSize_B > 0)
				{
					CSQLManager.MakeParm(ref oDS, "FILE_SIZE_B", CEnumerator.DBManager.DataTypes.DB_Integer, iFileSize_B.ToString(), CEnumerator.DBManager.DBOperators.DB_Equal);
				}
				if (iFileSize_KB > 0)
				{
					CSQLManager.MakeParm(ref oDS, "FILE_SIZE_KB", CEnumerator.DBManager.DataTypes.DB_Integer, iFileSize_KB.ToString(), CEnumerator.DBManager.DBOperators.DB_Equal);
				}
				CSQLManager.MakeParm(ref oDS, "CIN_COMMENT", CEnumerator.DBManager.DataTypes.DB_Text, sDocRemarks, CEnumerator.DBManager.DBOperators.DB_Equal);
				CSQLManager.MakeParm(ref oDS, "UPLOADED_BY", CEnumerator.DBManager.DataTypes.DB_Integer, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.DB_Equal);
				CSQLManager.MakeParm(ref oDS, "FILE_UPLOADED_ON", CEnumerator.DBManager.DataTypes.DB_DateTime,
					oTools.GetDate(CEnumerator.TimeAccuracy.Day, false, CEnumerator.Utilities.CustomDateFormat.dd_mmm_yyyy_hh_mm_ss_ttt), CEnumerator.DBManager.DBOperators.DB_Equal);

				// Update database
				string sUploadedOn = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDS);

				List<string> sArgs = new List<string>();
				sArgs.Add(sUploadedOn);
				sArgs.Add(iCloneFileId.ToString());
				// The update targets the clone's id. If it fails, the copied file stays on disk
				// with no path recorded for it.
				if (oDBManager.ExecuteSQL(CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.Document.SubModule.SQL_UpdateFile, sArgs))
					!= CEnumerator.ReturnCode.Success)
				{
					// Error, Database query error
					moBaton.Messages.Add(
							CMsgManager.GetMessage(CEnumerator.Modules.Common, 26),
							"", -1, -1, "", 1, null, CEnumerator.MessageType.Internal_Server_Error, null, CEnumerator.ReturnCode.Failure);

					return CEnumerator.ReturnCode.Failure;
				}

				return rc = CEnumerator.ReturnCode.Success;
			}
			catch (System.Exception Exc)
			{
				// Any exception is turned into a baton message and rc stays Failure, so callers
				// only ever see a return code.
				Params = new List<string>();
				Params.Add(Exc.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document,
							(int)CEnumerator.Document.CallType.SQL_SelectDocumentDetails,
							Params), "", -1, -1, "", 1, null, CEnumerator.MessageType.Internal_Server_Error, null, CEnumerator.ReturnCode.Failure);
			}
			finally
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				oDiag = null;
				oDBManager = null;
				oDS = null;
				oTable = null;
				oRetDS = null;
				sSourcePath = string.Empty;
				sDestPath = string.Empty;
				sOriginalFileName = string.Empty;
				sDocContent = string.Empty;
				sFileType = string.Empty;
				Params = null;
				Msgs = null;
				saParams = null;
			}
			return rc;
		}
		#endregion CloneFile

		#region UpdateNextLCS
		/// <summary>
		/// This method updates next lcs of a document or project.
		/// </summary>
		/// <param name="iRunId">Run Id</param>
		/// <returns>ReturnCode: Failure or Success</returns>
		public CEnumerator.ReturnCode UpdateNextLCS(int iRunId)
		{
			//variable declarations
			// initialise diagnostics
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.Failure;
			List<string> Params = null;

			// initialise database manager
			List<string> sArgs = null;
			CDBManager oDBManager;
			DataSet oDS = null, oUpdateDS = null;
			DataRow oUpdateRow = null;
			int iDocId = -1, iObjectType = -1, iNxtUsrRevId = -1,
				iDocNxtUsrRevId = -1, iNxtRevNoIdx = -1, iDocNxtRevNoIdx = -1, iNxtRevOverridden = -1;
			string sObjectType = string.Empty, sNxtUsrRevCode = string.Empty;
			try
			{
				//Trace Entry
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

				//get the image information assigned to the input Run Id and project code or run code
				sArgs = new List<string>();
				sArgs.Add(iRunId.ToString());

				oDBManager = new CDBManager(ref moBaton);

				oDS = oDBManager.GetData(CSQLManager.FilterFields(
						CSQLManager.GetSQL(CEnumerator.Modules.OWM, (int)CEnumerator.OWM.SubModule.RoutedItems_UpdateDocument, sArgs),
					"OBJECT_ID,OBJECT_TYPE"), false);

				//Trace Exit: database query fail
				if (oDS == null || oDS.Tables.Count < 1)
				{
					moBaton.Messages.Add(
						CMsgManager.GetMessage(CEnumerator.Modules.Common, 26),
						"", -1, -1, "", 1, null, CEnumerator.MessageType.Internal_Server_Error, null, CEnumerator.ReturnCode.Failure);

					return rc;
				}

				// With no routed row, sObjectType stays empty and neither branch below matches, so
				// the method returns Success without doing anything.
				if (oDS.Tables[0].Rows.Count > 0)
				{
					int.TryParse(oDS.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out iDocId);
					sObjectType = oDS.Tables[0].Rows[0]["OBJECT_TYPE"].ToString();
				}
				//Check if the object type is a project
				if (CSQLManager.GetObjectTypeId(sObjectType) == (int)CEnumerator.Project.LifeCycle_ObjectTypes.Project)
				{
					//get all the documents for the current project
					sArgs = new List<string>();
					sArgs.Add(iDocId.ToString());
					// The second argument is passed as 0 to GetAssignedObjects.
					sArgs.Add(0.ToString());
					oDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.Document.SubModule.GetAssignedObjects, sArgs), false);

					//Check if any Documents are available or not
					if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
					{
						//loop through and update the next LCS, Revision Series and Revision Index
						for (int iIndex = 0; iIndex < oDS.Tables[0].Rows.Count; iIndex++)
						{
							sNxtUsrRevCode = string.Empty;
							//set the fields as appropriate
							int.TryParse(oDS.Tables[0].Rows[iIndex]["USER_REV_SERIES_ID"].ToString(), out iDocNxtUsrRevId);
							int.TryParse(oDS.Tables[0].Rows[iIndex]["USER_REV_NO_INDEX"].ToString(), out iDocNxtRevNoIdx);
							int.TryParse(oDS.Tables[0].Rows[iIndex]["NEXT_REV_OVERRIDDEN"].ToString(), out iNxtRevOverridden);
							if (oDS.Tables[0].Rows[iIndex]["NEXT_USER_REV_NO_VALUE"] != System.DBNull.Value)
							{
								sNxtUsrRevCode = oDS.Tables[0].Rows[iIndex]["NEXT_USER_REV_NO_VALUE"].ToString();
							}
							//Validate if the next LCS and Revisions are having data
							if (oDS.Tables[0].Rows[iIndex]["NEXT_LCS_CODE"].ToString().Length > 0 &&
							int.TryParse(oDS.Tables[0].Rows[iIndex]["NEXT_LCS_REV_SER_ID"].ToString(), out iNxtUsrRevId) &&
							int.TryParse(oDS.Tables[0].Rows[iIndex]["NEXT_USER_REV_NO_INDEX"].ToString(), out iNxtRevNoIdx))
							{
								//check if the current and next LCS and Revisions Values are different
								//do not proceed in case they are exactly same in whichcase no need to update all individual documents
								if (oDS.Tables[0].Rows[iIndex]["NEXT_LCS_CODE"].ToString() != oDS.Tables[0].Rows[iIndex]["LCS_CODE"].ToString()
									|| iNxtUsrRevId != iDocNxtUsrRevId || iNxtRevNoIdx != iDocNxtRevNoIdx)
								{
									//create dataset and datatable to have all input parameters for the update
									oUpdateDS = new DataSet();
									oUpdateDS = GetSchemaUpdateDocument();

									// GetSchemaUpdateDocument may not include this column, so it
									// is added as needed before the row is filled.
									if (!oUpdateDS.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
									{
										oUpdateDS.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));
									}
									//create a new row and update individual columns with input values
									oUpdateRow = oUpdateDS.Tables["INPUT_MAIN"].NewRow();
									oUpdateRow["PROCESS_ID"] = 1;
									oUpdateRow["IDOC_ID"] = oDS.Tables[0].Rows[iIndex]["IDOC_ID"];
									oUpdateRow["LCS_CODE"] = oDS.Tables[0].Rows[iIndex]["NEXT_LCS_CODE"].ToString();

									// Revision fields are written only when a next revision value
									// exists. Otherwise only the lifecycle state changes and the
									// current revision is kept.
									if (sNxtUsrRevCode.Length > 0)
									{
										oUpdateRow["USER_REV_SERIES_ID"] = iNxtUsrRevId;
										// A NEXT_REV_OVERRIDDEN value of 1 marks the new number as
										// overridden. Any other value, including an unparsable
										// one, marks it as assigned.
										if (iNxtRevOverridden == 1)
										{
											oUpdateRow["USER_REV_NO_STATUS"] = (int)CEnumerator.Document.RevisionNoStatus.Overridden;
										}
										else
										{
											oUpdateRow["USER_REV_NO_STATUS"] = (int)CEnumerator.Document.RevisionNoStatus.Assigned;
										}
										oUpdateRow["USER_REV_NO_INDEX"] = iNxtRevNoIdx;
										oUpdateRow["USER_REV_NO_VALUE"] = sNxtUsrRevCode;
									}
									// Edit security is skipped because the routing flow drives
									// this move rather than a user edit.
									oUpdateRow["SKIP_EDIT_SECURITY"] = 1;
									//Add the row once the individual items are updated
									oUpdateDS.Tables["INPUT_MAIN"].Rows.Add(oUpdateRow);
									// AcceptChanges is called after the row is added.
									// UpdateDocument is given the row in the Unchanged state.
									oUpdateDS.AcceptChanges();

									//call the method to update the document
									if (this.UpdateDocument(oUpdateDS, false, false) == CEnumerator.ReturnCode.Failure)
									{
										// The first failed document stops the loop. Documents
										// updated before it keep their new state, since nothing is
										// rolled back here.
										return rc;
									}
								}
							}
						}
					}
				}
				else if (CSQLManager.GetObjectTypeId(sObjectType) == (int)CEnumerator.OWM.RouteItemObjectType.Image)
				{
					//Get the information assigned to the current image
					sArgs = new List<string>();
					sArgs.Add(iDocId.ToString());

					oDS = oDBManager.GetData(CSQLManager.FilterFields(
						CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.Document.CallType.SQL_SelectDocumentDetails, sArgs),
						"IDOC_ID, LCS_CODE, USER_REV_SERIES_ID, USER_REV_NO_INDEX, USER_REV_NO_VALUE, NEXT_LCS_CODE, NEXT_LCS_REV_SER_ID, NEXT_USER_REV_NO_INDEX, NEXT_USER_REV_NO_VALUE, NEXT_REV_OVERRIDDEN"), false);

					//Check if Data is successfully retrieved or not
					if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
					{
						//Set the values of current and next LCS and Revisions
						sNxtUsrRevCode = string.Empty;
						int.TryParse(oDS.Tables[0].Rows[0]["USER_REV_SERIES_ID"].ToString(), out iDocNxtUsrRevId);
						int.TryParse(oDS.Tables[0].Rows[0]["USER_REV_NO_INDEX"].ToString(), out iDocNxtRevNoIdx);
						int.TryParse(oDS.Tables[0].Rows[0]["NEXT_REV_OVERRIDDEN"].ToString(), out iNxtRevOverridden);
						if (oDS.Tables[0].Rows[0]["NEXT_USER_REV_NO_VALUE"] != System.DBNull.Value)
						{
							sNxtUsrRevCode = oDS.Tables[0].Rows[0]["NEXT_USER_REV_NO_VALUE"].ToString();
						}
						//Validate if the values are set and have valid data
						if (oDS.Tables[0].Rows[0]["NEXT_LCS_CODE"].ToString().Length > 0 &&
							int.TryParse(oDS.Tables[0].Rows[0]["NEXT_LCS_REV_SER_ID"].ToString(), out iNxtUsrRevId) &&
							int.TryParse(oDS.Tables[0].Rows[0]["NEXT_USER_REV_NO_INDEX"].ToString(), out iNxtRevNoIdx))
						{
							//Check if the next and current values are different or not
							//do not proceed in case no change is there
							if (oDS.Tables[0].Rows[0]["NEXT_LCS_CODE"].ToString() != oDS.Tables[0].Rows[0]["LCS_CODE"].ToString()
								|| iNxtUsrRevId != iDocNxtUsrRevId || iNxtRevNoIdx != iDocNxtRevNoIdx)
							{
								//create dataset and datatable to have all input parameters for the update
								oUpdateDS = new DataSet();
								oUpdateDS = GetSchemaUpdateDocument();
								if (!oUpdateDS.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
								{
									oUpdateDS.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));
								}
								//Create a new row and update individual columns with the corresponding values
								oUpdateRow = oUpdateDS.Tables["INPUT_MAIN"].NewRow();
								oUpdateRow["PROCESS_ID"] = 1;
								oUpdateRow["IDOC_ID"] = oDS.Tables[0].Rows[0]["IDOC_ID"];
								oUpdateRow["LCS_CODE"] = oDS.Tables[0].Rows[0]["NEXT_LCS_CODE"].ToString();

								if (sNxtUsrRevCode.Length > 0)
								{
									oUpdateRow["USER_REV_SERIES_ID"] = iNxtUsrRevId;
									if (iNxtRevOverridden == 1)
									{
										oUpdateRow["USER_REV_NO_STATUS"] = (int)CEnumerator.Document.RevisionNoStatus.Overridden;
									}
									else
									{
										oUpdateRow["USER_REV_NO_STATUS"] = (int)CEnumerator.Document.RevisionNoStatus.Assigned;
									}
									oUpdateRow["USER_REV_NO_INDEX"] = iNxtRevNoIdx;
									oUpdateRow["USER_REV_NO_VALUE"] = sNxtUsrRevCode;
								}
								//Skip Edit Security Check
								oUpdateRow["SKIP_EDIT_SECURITY"] = 1;

								//Add Row to DataTable and accept changes post the row is added
								oUpdateDS.Tables["INPUT_MAIN"].Rows.Add(oUpdateRow);
								oUpdateDS.AcceptChanges();
								//Call the UpdateDocument method to update the information
								if (this.UpdateDocument(oUpdateDS, false, false) == CEnumerator.ReturnCode.Failure)
								{
									return rc;
								}
							}
						}
					}
				}
				// Reached also when no documents qualified, so Success does not mean anything was
				// changed.
				return rc = CEnumerator.ReturnCode.Success;
			}
			catch (System.Exception Exc)
			{
				Params = new List<string>();
				Params.Add(Exc.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document,
							(int)CEnumerator.Document.CallType.SQL_SelectDocumentDetails,
							Params), "", -1, -1, "", 1, null, CEnumerator.MessageType.Internal_Server_Error, null, CEnumerator.ReturnCode.Failure);
			}
			finally
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				oDiag = null;
				Params = null;
				sArgs = null;
				oDBManager = null;
				oDS = null;
				oUpdateDS = null;
			}
			return rc;
		}
		#endregion UpdateNextLCS
	}


}
