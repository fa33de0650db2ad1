/*
 * Validates and performs tender status changes for the partial CTender class, reporting problems
 * through the shared moBaton message list rather than by throwing. ValidateObsoleteTender reads
 * the tender's status, order and category, then checks team permission, a category-specific
 * project security right and disallowed statuses. ReviseTender validates its input, reads the
 * current internal revision number, and runs a batch of SQL statements that includes an update
 * setting the new status and revision fields. After a successful batch it logs audit details,
 * schedules a task sync and starts outbound mail on a background task using a copied baton.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_DataContract.Tender;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.Mail;
using System.Threading.Tasks;
using Wrench_MessageBank;
using Wrench_SQLBank;

namespace PelvaNix
{
	public partial class CTender
	{

		/// <summary>
		/// Returns Success only if every check passes; any failing check, or any exception, leaves
		/// the result at Failure, usually with a message added to moBaton.Messages.
		/// </summary>
		public CEnumerator.ReturnCode ValidateObsoleteTender(Tender oObsoleteTender)
		{
			CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
			CDBManager oDBMan = null;
			CTools oTools = new CTools(ref moBaton);
			CUtility oBizUtil = null;

			CEnumerator.ReturnCode oReturn = CEnumerator.ReturnCode.Failure;
			List<string> oEventLogParam = null;
			int iTenderStatus = -1;
			int iOrderId = -1;
			int iTenderId = -1;
			int iCategory = -1;

			DataSet oDsTenderDetails = null;

			string msLogInName = string.Empty;
			string msUserName = string.Empty;
			string msDate = string.Empty;

			bool bIsValid = true;

			try
			{
				// Diagnostics bracket the method: this Components trigger here, and MethodExit in
				// finally on every exit path, including early returns.
				oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Components);
				oDBMan = new CDBManager(ref moBaton);
				oBizUtil = new CUtility(ref moBaton);


				if (oObsoleteTender == null)
				{
					moBaton.Messages.Add(
						CMsgManager.GetMessage(CEnumerator.Modules.Tender, 2), "",
						-1, -1, "", 1, null, CEnumerator.MessageType.Error);
					return oReturn; //Exit when the data from UI is null
				}

				// ValidateInputData is assumed to add its own messages, since none is added here
				// before returning Failure.
				if (oBizUtil.ValidateInputData(oObsoleteTender) == CEnumerator.ReturnCode.Failure)
					return oReturn;

				// Without a TENDER_ID the id stays -1 and the lookup and permission checks below
				// still run with -1.
				if (oObsoleteTender.tenderDetails.TENDER_ID.HasValue)
					iTenderId = oObsoleteTender.tenderDetails.TENDER_ID.Value;

				#region "Getting TenderInformation"
				List<string> oSQLParamList = new List<string>();
				oSQLParamList.Add(iTenderId.ToString());

				List<SQL> oSelectTenderStatusSql = new List<SQL>()
				{
					new SQL()
					{
						Query = CSQLManager.GetSQL(CEnumerator.Modules.Tender, 15),
						Parameter = oSQLParamList
					},
				};

				oDsTenderDetails = new DataSet();
				oDsTenderDetails = oDBMan.GetData(oSelectTenderStatusSql);

				// If no row comes back, status, order and category keep their -1 defaults, so
				// neither category security branch nor the status checks match. If a column's text
				// does not parse, int.TryParse sets that value to 0 rather than leaving -1.
				if (oDsTenderDetails != null)
				{
					if (oDsTenderDetails.Tables.Count > 0)
					{
						if (oDsTenderDetails.Tables[0].Rows.Count > 0)
						{
							int.TryParse(oDsTenderDetails.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out iTenderStatus);
							int.TryParse(oDsTenderDetails.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
							int.TryParse(oDsTenderDetails.Tables[0].Rows[0]["CATEGORY"].ToString(), out iCategory);
						}
					}
				}
				#endregion

				#region "Validate Tender Status"

				// Team-level permission is checked before the project-level security rights, so a
				// tender the user's team cannot mark obsolete is rejected whatever its category.
				if (CanUserDoThisOperation(iTenderId, CEnumerator.Tender.TeamOperationsPermission.ObsoleteTender) == CEnumerator.ReturnCode.Failure)
				{
					return oReturn;
				}
				#endregion

				#region "User Task Permission"

				// Only categories 1 and 2 have a project security check; a tender with any other
				// category value skips straight to the status checks.
				if (iCategory == 1)//Cost
				{
					if (new CSecurity(ref moBaton).CheckSecurity(CEnumerator.Objects.Project, iOrderId, CEnumerator.Project.Security.ManageCostTender, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
						return oReturn;
				}
				else if (iCategory == 2)//Tech
				{
					if (new CSecurity(ref moBaton).CheckSecurity(CEnumerator.Objects.Project, iOrderId, CEnumerator.Project.Security.ManageTechTender, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
						return oReturn;
				}
				// Status 12 is rejected for every category, but a message is added only for
				// categories 1 and 2 (messages 50 and 131); other categories fail silently.
				if (iTenderStatus == 12)
				{
					if (iCategory == 1)
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 50), "", -1, -1, "", 1);
					else if (iCategory == 2)
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 131), "", -1, -1, "", 1);
					return oReturn;
				}
				// Status 13 blocks only category 2 tenders; a category 1 tender in status 13
				// passes.
				if (iTenderStatus == 13 && iCategory == 2)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 138), "", -1, -1, "", 1);
					return oReturn;
				}

				#endregion

				if (bIsValid)
					oReturn = CEnumerator.ReturnCode.Success;
			}
			catch (Exception ex)
			{
				oEventLogParam = new List<string>() { ex.Message };
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 1, oEventLogParam), "", -1, -1, "", 1);
			}
			finally
			{
				oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
				oDiagnostic = null;
				oEventLogParam = null;
			}
			return oReturn;
		}

		/// <summary>
		/// Revises a tender in one batch of SQL statements, then logs the audit trail, requests a
		/// task sync and posts mail. Returns Success once the batch succeeds, even if mail framing
		/// or posting later fails.
		/// </summary>
		public CEnumerator.ReturnCode ReviseTender(Tender oReviseTender)
		{	
			CMail oMailThread = null;
			CEnumerator.ReturnCode oReturn = CEnumerator.ReturnCode.Failure;
			CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
			CDBManager oDBMan = null;
			CTools oTools = null;
			List<string> oEventLogParam = null;
			List<string> oDBQueries = null;
			int iTenderId = -1;

			#region "Declaration"

			DataSet oDsTenderDetailForRevision = null;

			List<string> oParam = null;
			DataSet oDsTenderRev = new DataSet();
			string sTenderRefNo = string.Empty;
			DataSet oDsMailDetails = null;
			MailList mailList = null;
			MailRequest mailRequest = null;
			CMail oMail = null;
			int iIF_RESPONSE_DOCUMENTS_AS_FA = 1;
			int nTenderRevNo = -1;
			var aSQL = new List<SQL>();
			var ds = new DataSet();
			var aLogDetails = new List<LogDetails>();
			int iTaskId = -1;

			#endregion

			try
			{
				oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Components);
				oDBMan = new CDBManager(ref moBaton);
				oTools = new CTools(ref moBaton);
				oMail = new CMail(ref moBaton);

				#region "Validate Inputs"

				if (oReviseTender == null)
				{
					moBaton.Messages.Add(
						CMsgManager.GetMessage(CEnumerator.Modules.Tender, 2), "",
						-1, -1, "", 1, null, CEnumerator.MessageType.Error);
					return oReturn;
				}

				// ValidateReviseTender holds the business checks for revision; on Failure nothing
				// is written.
				if (ValidateReviseTender(oReviseTender) == CEnumerator.ReturnCode.Failure)
					return oReturn;

				if (oReviseTender.tenderDetails.TENDER_ID.HasValue)
					iTenderId = oReviseTender.tenderDetails.TENDER_ID.Value;

				#endregion

				oParam = new List<string>();
				oParam.Add(iTenderId.ToString());

				#region "Retrive Tender Information"

				aSQL = new List<SQL>()
				{
					new SQL()
					{
						Query = CSQLManager.GetSQL(CEnumerator.Modules.Tender, 15),
						Parameter = oParam
					}
				};

				ds = new DataSet();
				ds = oDBMan.GetData(aSQL);
				if (ds != null)
				{
					// The current INT_REV_NO is read so the update below can store it plus one. If
					// the row is missing, nTenderRevNo stays -1 and the stored value becomes 0.
					if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0) //Check whether the tender details exists
					{
						sTenderRefNo = ds.Tables[0].Rows[0]["TENDER_REF_NO"].ToString();
						int.TryParse(ds.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out nTenderRevNo);
					}
				}
				#endregion

				string a_strTemp = string.Empty;

				//*-----------*-------------*-----------*-------------*-----------*-------------*
				#region Transaction
				//*-----------*-------------*-----------*-------------*-----------*-------------*
				oDBQueries = new List<string>();
				// One parameter list (tender id, user id, current timestamp) is shared by all
				// twelve numbered statements added below. Their order in oDBQueries is the order
				// passed to ExecuteSQL.
				oParam = new List<string>();
				oParam.Add(oReviseTender.tenderDetails.TENDER_ID.ToString());
				oParam.Add(moBaton.iUserId.ToString());
				oParam.Add(oTools.GetDate(CEnumerator.TimeAccuracy.MilliSeconds, false, CEnumerator.Utilities.CustomDateFormat.MicrosoftCompatibleDate));
				oDBQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, 3001, oParam));
				oDBQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, 3002, oParam));
				oDBQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, 3003, oParam));
				oDBQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, 3004, oParam));
				oDBQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, 3005, oParam));
				oDBQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, 3006, oParam));
				oDBQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, 3007, oParam));
				oDBQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, 3008, oParam));
				oDBQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, 3009, oParam));
				oDBQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, 3010, oParam));
				oDBQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, 3016, oParam));
				oDBQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, 3017, oParam));

				//Edit detail set
				DataSet oDsEditTenderRevision = new DataSet();
				// Each MakeParm call adds one column/value pair to oDsEditTenderRevision, which
				// serves both as the audit input and as the source of the SET clause.
				CSQLManager.MakeParm(ref oDsEditTenderRevision, "TENDER_STATUS", CEnumerator.DBManager.DataTypes.TinyInt,
				5.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
				// Example: a stored INT_REV_NO of 2 is written as 3. The old value (2) is the one
				// passed to AuditChange below.
				CSQLManager.MakeParm(ref oDsEditTenderRevision, "INT_REV_NO", CEnumerator.DBManager.DataTypes.TinyInt,
										(nTenderRevNo + 1).ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
				// Unlike the other values, this one is an SQL expression evaluated against the
				// row's current REVISION. It adds one to it and keeps the rightmost two
				// characters.
				CSQLManager.MakeParm(ref oDsEditTenderRevision, "REVISION", CEnumerator.DBManager.DataTypes.TinyInt,
										"RIGHT(*_NCS_SINGLE_QUOTES_*00*_NCS_SINGLE_QUOTES_* + CAST((CAST(REVISION AS INT) + 1) as NVARCHAR), 2)", CEnumerator.DBManager.DBOperators.EqualTo);
				CSQLManager.MakeParm(ref oDsEditTenderRevision, "REVISED_BY", CEnumerator.DBManager.DataTypes.TinyInt,
										moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
				CSQLManager.MakeParm(ref oDsEditTenderRevision, "REVISED_ON", CEnumerator.DBManager.DataTypes.DateTime,
										oTools.GetDate(CEnumerator.TimeAccuracy.MilliSeconds, false, CEnumerator.Utilities.CustomDateFormat.MicrosoftCompatibleDate), CEnumerator.DBManager.DBOperators.EqualTo);
				CSQLManager.MakeParm(ref oDsEditTenderRevision, "BID_EVAL_OTP_GENERATED_ON", CEnumerator.DBManager.DataTypes.DateTime,
										string.Empty, CEnumerator.DBManager.DBOperators.EqualTo);
				CSQLManager.MakeParm(ref oDsEditTenderRevision, "BID_EVAL_OTP_VERIFIED", CEnumerator.DBManager.DataTypes.TinyInt,
										string.Empty, CEnumerator.DBManager.DBOperators.EqualTo);
				CSQLManager.MakeParm(ref oDsEditTenderRevision, "BID_OPENED_ON", CEnumerator.DBManager.DataTypes.DateTime,
										string.Empty, CEnumerator.DBManager.DBOperators.EqualTo);
				CSQLManager.MakeParm(ref oDsEditTenderRevision, "BID_OPENED_BY", CEnumerator.DBManager.DataTypes.TinyInt,
										string.Empty, CEnumerator.DBManager.DBOperators.EqualTo);

				// The audit entries are only collected into aLogDetails here; they are written by
				// LogOperation after the batch succeeds, so a failed batch leaves no audit record.
				oTools.AuditChange(aLogDetails, CEnumerator.Objects.Tender, iTenderId, nTenderRevNo, 19, CEnumerator.Objects.NCTSProcess, -1, -1,
				  "TENDER_DTL", "TENDER_ID", "", oDsEditTenderRevision);
				// GetSetStatement turns the collected pairs into SET text using the client time
				// zone. Statement 1001 then receives that text together with the tender id.
				a_strTemp = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsEditTenderRevision);
				oParam = new List<string>();
				oParam.Add(a_strTemp);
				oParam.Add(oReviseTender.tenderDetails.TENDER_ID.ToString());
				oDBQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, 1001, oParam));

				oParam = new List<string>();
				oParam.Add(iTenderId.ToString());
				oDBQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, 1022, oParam));

				oParam = new List<string>();
				oParam.Add(iTenderId.ToString());
				oDBQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, 1028, oParam));
				if (oDBQueries.Count > 0)
				{
					// ExecuteSQL receives all statements at once; if it does not return Success,
					// nothing is logged or scheduled and the method returns Failure.
					if (oDBMan.ExecuteSQL(oDBQueries) == CEnumerator.ReturnCode.Success)
					{
						oReturn = CEnumerator.ReturnCode.Success;
						CUtility oUtility = new CUtility(ref moBaton);
						oUtility.LogOperation(aLogDetails);

						ds = new DataSet();
						CSQLManager.MakeParm(ref ds, "TENDER_ID", CEnumerator.DBManager.DataTypes.TinyInt, iTenderId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
						// TASK_ID is read after the update. The ScheduledProcessRequest for the
						// MSTEAM target runs only when a positive task id is linked to the tender.
						oDBMan.GetFieldValue("TENDER_DTL", "TASK_ID", ref iTaskId, ds);
						if (iTaskId > 0)
						{
							oUtility.ScheduledProcessRequest(iTaskId, CEnumerator.Objects.Task, (int)CEnumerator.DBRecord.RecordOperations.SaveEdit, (int)CEnumerator.Schedule.SourceTarget.MSTEAM);
						}
					}
				}

				// Mail is framed only after the database work succeeded. From here on, an
				// exception adds a message in the catch block but the returned value stays
				// Success.
				if (oReturn != CEnumerator.ReturnCode.Success)
					return oReturn;

				#region "Frame Mail details"

				mailList = new MailList();
				mailRequest = new MailRequest();
				mailRequest.mailList = new List<MailList>();
				oDsMailDetails = new DataSet();

				// Process id 1, operation 111 and the SendToVendor sub-operation identify which
				// mail template FrameMailStructure builds for this tender.
				mailList.PROCESS_ID = iIF_RESPONSE_DOCUMENTS_AS_FA;

				mailList.mailHeader = new MailHeader
				{
					OBJECT_ID = new List<int>() { iTenderId },
					OPERATION_ID = 111,
					SUB_OPERATION_ID = (int)CEnumerator.DBRecord.RecordOperations.SendToVendor,
					EXT_MAIL_TYPE = (int)CEnumerator.Mail.MailBox.Outbox,
					CONTENT_TYPE = (int)CEnumerator.Mail.ContentType.MYDesktop
				};

				mailRequest.mailList.Add(mailList);

				#endregion

				#region "Thread Task - Post Mail"
				if (oMail.FrameMailStructure(mailRequest, ref oDsMailDetails) == CEnumerator.ReturnCode.Success
					&& oDsMailDetails != null)
				{
					if (oDsMailDetails.Tables.Count > 0
						&& oDsMailDetails.Tables[0].Rows.Count > 0)
					{
						CUtility oUtil = new CUtility(ref moBaton);
						// The background task gets its own copy of the baton, so the mail work
						// does not share moBaton's messages or state with the caller after this
						// method returns.
						CBaton oThreadBaton = oUtil.CopyBaton(moBaton);
						oMailThread = new CMail(ref oThreadBaton);
						// The task is not awaited: ReviseTender returns while mail posting may
						// still be running, and errors raised inside the task are not reported
						// back here.
						Task.Factory.StartNew(() =>
						{
							oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.PostMessage, ref oDsMailDetails);
						});
					}
				}
				#endregion "Post Mail"

				//*-----------*-------------*-----------*-------------*-----------*-------------*
				#endregion Transaction
				//*-----------*-------------*-----------*-------------*-----------*-------------*
			}
			catch (Exception ex)
			{
				oEventLogParam = new List<string>() { ex.Message };
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 1, oEventLogParam), "", -1, -1, "", 1);
			}
			finally
			{
				oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
				oDiagnostic = null;
				oEventLogParam = null;
				oDBQueries = null;
				oDBMan = null;
				oTools = null;
				oDsTenderDetailForRevision = null;
				oParam = null;

				// These resets only clear local references; they do not affect the returned value
				// or anything written to the database.
				oDsTenderRev = new DataSet();
				oDsTenderRev = null;
			}
			return oReturn;
		}

	}
}
