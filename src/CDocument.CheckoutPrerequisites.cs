using System.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_FileManager;
using CEnum = Wrench_Shared.CEnumerator;
using Wrench_DataContract;

namespace PelvaNix
{
	public partial class CDocument
	{
		#region IGenericProcessor Members
		/// <summary>
		///    Description: Checks whether a revision is required before checking out the document
		/// </summary>
		/// <param name="iDocID">Document id</param>
		/// <param name="oDsDetails">DataSet receiving the revision flags</param>
		/// <returns>Return code</returns>
		public CEnum.ReturnCode CheckoutPrerequisites(int iDocID, ref DataSet oDsDetails)
		{
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			CEnum.ReturnCode iReturnCode = CEnum.ReturnCode.ERR_NO_ACTION;
			List<string> aryData = null;
			DataSet oDSData = null;
			DataTable oDtRevisionRequired = null;
			List<string> aryIn = null;
			DataRow oDrNewRow = null;
			bool blnCheckRevision = false; //Boolean to say if we care about revision no
			string strErr = ""; //LOD: 068335 - Reduce the incidents of Automatic Document Processing Is Hung message
			// Stays -1 if GetFieldValue finds nothing, which routes the document down the
			// non-status-3 path.
			int iDocsStatus = -1;
			int iRevStatus = 0;

			try
			{
				oDiag.WrenchDiagnosis(CEnum.DiagnosisTrigger.StartMethod);

				// The caller's DataSet is replaced, not filled, so anything it held before is
				// discarded.
				oDsDetails = new DataSet();

				//Add a DataTable to the DataSet to store temprarily all the information.
				oDtRevisionRequired = new DataTable();

				oDtRevisionRequired.Columns.Add("REVISION_REQUIRED", typeof(int));
				oDtRevisionRequired.Columns.Add("USER_REVISION_REQUIRED", typeof(int));

				oDsDetails.Tables.Add(oDtRevisionRequired);
				oDsDetails.AcceptChanges();

				//Add a New row.
				oDrNewRow = oDsDetails.Tables[0].NewRow();
				oDrNewRow["REVISION_REQUIRED"] = 0;
				oDrNewRow["USER_REVISION_REQUIRED"] = 0;
				oDsDetails.Tables[0].Rows.Add(oDrNewRow);

				CDBManager oDBMgr = new CDBManager(ref moBaton);

				DataSet oDSInput = new DataSet();
				CSQLManager.MakeParm(ref oDSInput, "IDOC_ID", CEnum.DBManager.DataTypes.DBTYPE_NUM, iDocID.ToString(), CEnum.DBManager.DBOperators.DB_EQUAL_TO);

				//Get the doc status of document. If the doc status is 3 then use Doc Revision for check_out
				oDBMgr.GetFieldValue("DOC_INFO", "DOC_STATUS", ref iDocsStatus, oDSInput);

				aryData = new List<string>();
				
				aryIn = new List<string>();
				aryIn.Add(iDocID.ToString());
				
				// Status 3 takes a different query and skips the revision-number comparison
				// entirely. There the flags depend only on the checkout state.
				if (iDocsStatus != 3)
					aryData.Add(CSQLManager.GetSQL(CEnum.Modules.IFACE_ACCESS, 59, aryIn));
				else
				{
					// LOD: Change the SQL to get all docs Rev info even for doc status = 3
					aryData.Add(CSQLManager.GetSQL(CEnum.Modules.BIZ_LOGIC, 235, aryIn));
				}

				oDSData = new DataSet();
				oDSData = oDBMgr.GetData(aryData, false);

				// When no row comes back, both flags keep their default 0 and the method still
				// returns SUCCESS.
				if (oDSData != null && oDSData.Tables.Count > 0 && oDSData.Tables[0].Rows.Count > 0)
				{
					if (iDocsStatus != 3)
					{
						//VSTS 62876 Added check for XLANG check in Sch_App Service to validate if we can checkout a doc or not
						if (oDSData.Tables[0].Columns.Contains("REVISION_STATUS"))
						{
							// If the column is absent or the value does not parse, iRevStatus
							// stays 0, which never equals 2, so the user-revision check still
							// applies.
							int.TryParse(oDSData.Tables[0].Rows[0]["REVISION_STATUS"].ToString(), out iRevStatus);
						}

						if (!oDSData.Tables[0].Rows[0]["ALLOW_MULT_DOC_REV"].ToString().Equals("1"))
						{
							blnCheckRevision = true;
							//VSTS 63512: Set the user Revision Flag based on new logic.
							if (oDSData.Tables[0].Rows[0]["USER_REV_NO_VALUE_DOC"].ToString() == oDSData.Tables[0].Rows[0]["USER_REV_NO_VALUE_TRANS"].ToString() && iRevStatus != 2)
							{
								//Document can not be checked out, Trigger user revision
								oDsDetails.Tables[0].Rows[0]["USER_REVISION_REQUIRED"] = 1;
							}
						}
						// Runs even when ALLOW_MULT_DOC_REV is "1", so a matching internal
						// revision number always raises REVISION_REQUIRED; the user flag follows
						// only when blnCheckRevision was set above.
						if (oDSData.Tables[0].Rows[0]["INT_REV_NO_DOC"].ToString() == oDSData.Tables[0].Rows[0]["INT_REV_NO_TRANS"].ToString())
						{
							//Document can not be checked out, Trigger internal revision
							oDsDetails.Tables[0].Rows[0]["REVISION_REQUIRED"] = 1;

							//VSTS 63512: Set the user Revision Flag based on new logic.
							if (blnCheckRevision)
								oDsDetails.Tables[0].Rows[0]["USER_REVISION_REQUIRED"] = 1;
						}
					}
					else//LOD: 068335 - Reduce the incidents of Automatic Document Processing Is Hung message
					{
						//This means doc could not be checked out because already Checked out by some one else.
						//Thus we need to launch Doc Rev.
						if (!IsDocCheckedOut(iDocID, ref strErr))
						{
							oDsDetails.Tables[0].Rows[0]["REVISION_REQUIRED"] = 1;
							//VSTS 63512: Set the user Revision Flag based on new logic.
							if (!oDSData.Tables[0].Rows[0]["ALLOW_MULT_DOC_REV"].ToString().Equals("1"))
							{
								oDsDetails.Tables[0].Rows[0]["USER_REVISION_REQUIRED"] = 1;
							}
						}
					}
				}

				// Reached only if nothing threw. On an exception the message is queued on moBaton
				// and ERR_NO_ACTION is returned, with oDsDetails possibly partly built.
				iReturnCode = CEnum.ReturnCode.SUCCESS;
			}
			catch (Exception ex)
			{
				aryData = new List<string>();
				aryData.Add(ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnum.Modules.BIZ_LOGIC, 1, aryData, 1), "");
			}
			finally
			{
				oDiag.WrenchDiagnosis(CEnum.DiagnosisTrigger.EndMethod);
				oDiag = null;
				aryData = null;
				oDSData = null;
			}

			return iReturnCode;
		}

		/// <summary>
		/// Get schema for CheckoutPrerequisites
		/// </summary>
		/// <returns>DataSet output schema</returns>
		public DataSet GetSchemaCheckoutPrerequisites()
		{
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			DataTable oDtInputMain = null;
			DataSet oDSOutput = new DataSet();

			try
			{
				oDiag.WrenchDiagnosis(CEnum.DiagnosisTrigger.StartMethod);

				CTools oTools = new CTools(ref moBaton);
				oDtInputMain = new DataTable();

				oDtInputMain.TableName = "INPUT_MAIN";

				oTools.AddInputDataColumn(ref oDtInputMain, "PROCESS_ID", CEnum.DBManager.DataTypes.DBTYPE_NUM, true, true, null, null, null, false, false, 0);
				oTools.AddInputDataColumn(ref oDtInputMain, "IDOC_ID", CEnum.DBManager.DataTypes.DBTYPE_NUM, true, false, null, null, null, false, false, 0);

				oDSOutput.Tables.Add(oDtInputMain);
				// PROCESS_ID is the key, so every input row must carry a distinct PROCESS_ID.
				oDSOutput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDSOutput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
			}
			finally
			{
				oDiag.WrenchDiagnosis(CEnum.DiagnosisTrigger.EndMethod);
				oDiag = null;
				oDtInputMain = null;
			}

			return oDSOutput;
		}

		/// <summary>
		///     Description: This function is used to Check if can check Out a document
		///     Parameters: <param name="oDsInput">DataSet containing the input values</param>
		///     Returns: Return code
		/// </summary>
		public CEnum.ReturnCode CheckoutPrerequisites(ref DataSet oDsInput)
		{
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			CEnum.ReturnCode iReturnCode = CEnum.ReturnCode.ERR_NO_ACTION;
			List<string> aryData = null;
			DataSet oDsDetails = null;
			DataTable oDtRevisionRequired = null;
			DataRow oDrNewRow = null;
			int iIDocID = 0;
			int iRevisionRequired = 0;
			int iUserRevisionRequired = 0;
			try
			{
				oDiag.WrenchDiagnosis(CEnum.DiagnosisTrigger.StartMethod);
				
				if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !oDsInput.Tables["INPUT_MAIN"].Columns.Contains("IDOC_ID"))
				{
					// Missing table, rows or IDOC_ID column is reported through the catch below,
					// so the method returns ERR_NO_ACTION rather than throwing.
					throw new NucleusException(CMsgManager.GetMessage(CEnum.Modules.BIZ_LOGIC, 2));
				}

				//Remove the existing "REVISION_REQUIRED_INFORMATION" table
				if (oDsInput.Tables.Contains("REVISION_REQUIRED_INFORMATION"))
				{
					// Removing any result table from an earlier call keeps repeated calls on the
					// same DataSet from failing on a duplicate table name.
					oDsInput.Tables.Remove("REVISION_REQUIRED_INFORMATION");
				}

				oDtRevisionRequired = new DataTable();
				oDtRevisionRequired.Columns.Add("REVISION_REQUIRED", typeof(int));
				oDtRevisionRequired.Columns.Add("USER_REVISION_REQUIRED", typeof(int));
				oDtRevisionRequired.Columns.Add("IDOC_ID", typeof(int));
				oDtRevisionRequired.TableName = "REVISION_REQUIRED_INFORMATION";

				//Add it to the existing Input DataSet.
				oDsInput.Tables.Add(oDtRevisionRequired);
				oDsInput.AcceptChanges();
				
				// Tables[0] is assumed to be INPUT_MAIN. The result table was just appended, so it
				// comes after any existing tables.
				if (oDsInput != null && oDsInput.Tables.Count > 0 && oDsInput.Tables[0].Rows.Count > 0)
				{
					for (int rowCounter = 0; rowCounter < oDsInput.Tables[0].Rows.Count; rowCounter++)
					{
						// An IDOC_ID that does not parse becomes 0 and is still looked up as
						// document 0.
						int.TryParse(oDsInput.Tables[0].Rows[rowCounter]["IDOC_ID"].ToString(), out iIDocID);
						oDsDetails = new DataSet();
						//Default values for the variables
						iRevisionRequired = 0;
						iUserRevisionRequired = 0;

						iReturnCode = CheckoutPrerequisites(iIDocID, ref oDsDetails);

						// A document whose check fails gets no result row, so callers must match
						// rows by IDOC_ID rather than by position.
						if (iReturnCode == CEnum.ReturnCode.SUCCESS && oDsDetails != null && oDsDetails.Tables.Count > 0 && oDsDetails.Tables[0].Rows.Count > 0)
						{
							int.TryParse(oDsDetails.Tables[0].Rows[0]["REVISION_REQUIRED"].ToString(), out iRevisionRequired);
							int.TryParse(oDsDetails.Tables[0].Rows[0]["USER_REVISION_REQUIRED"].ToString(), out iUserRevisionRequired);

							//Add the row as input to this function
							oDrNewRow = oDsInput.Tables["REVISION_REQUIRED_INFORMATION"].NewRow();
							oDrNewRow["REVISION_REQUIRED"] = iRevisionRequired;
							oDrNewRow["USER_REVISION_REQUIRED"] = iUserRevisionRequired;
							oDrNewRow["IDOC_ID"] = iIDocID;
							oDsInput.Tables["REVISION_REQUIRED_INFORMATION"].Rows.Add(oDrNewRow);
						}
					}
				}

				// The batch reports SUCCESS even if individual documents failed; only their
				// missing rows show it.
				iReturnCode = CEnum.ReturnCode.SUCCESS;
			}
			catch (Exception ex)
			{
				aryData = new List<string>();
				aryData.Add(ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnum.Modules.BIZ_LOGIC, 1, aryData, 1), "");
			}
			finally
			{
				oDiag.WrenchDiagnosis(CEnum.DiagnosisTrigger.EndMethod);
				oDiag = null;
				aryData = null;
			}

			return iReturnCode;
		}
        #endregion
    }
}
