/*
 * Looks up the genealogy key stored on a document, task, order, part or event-log record, and
 * reads whether a given genealogy key is marked secured. Both methods use the baton passed to the
 * constructor to report messages and create database managers. Both bracket their work with
 * diagnostics Begin and End calls. The key lookup reports problems as feedback messages and
 * returns early, while the security check throws instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
	public partial class CGenealogy
	{
		//Member Vars
		CBaton moBaton;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="roBaton">The Baton Object</param>
		public CGenealogy(ref CBaton roBaton)
		{
			// The baton is kept for later calls, and each method builds its own diagnostics and
			// database manager from it rather than caching them.
			moBaton = roBaton;
		}

		/// <summary>
		/// Get the GENO_KEY property of DOC_INFO, WBS_DETAILS, ORDER_MASTER, PART_MASTER and EVENT_LOG records.
		/// </summary>
		/// <param name="eObjectType">The Source Object Type</param>
		/// <param name="iObjectId">The Object's ID</param>
		/// <returns>Either the GENO_KEY of the object or -1 for failure</returns>
		public int GetObjectGenokey(CEnumerator.Objects eObjectType, int iObjectId)
		{
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			int iGenoKey = -1;
			CDBManager oDBManager;
			DataSet oParms;
			List<string> olParms;
			DataSet ods;

			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

				// Ids below 1 are rejected before any database work, so a zero or negative id
				// yields -1 with a feedback message and no query.
				if (iObjectId < 1)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Feedback, null, CEnumerator.ReturnCode.Empty, null);
					return iGenoKey;
				}

				oDBManager = new CDBManager(ref moBaton);
				oParms = new DataSet();

				// Each table branch filters by that table's id column and needs exactly one
				// matching row; anything else adds a feedback message and returns early. For
				// example, ORDER with id 42 reads GENO_KEY from ORDER_MASTER where ORDER_ID = 42.
				switch (eObjectType)
				{
					// This enum member reads the DOC_INFO table, keyed on IDOC_ID.
					case CEnumerator.Objects.DATA_INFO:
						CSQLManager.MakeParm(ref oParms, "IDOC_ID", CEnumerator.DBManager.DataTypes.INT, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
						if (oDBManager.GetFieldValue("DOC_INFO", "GENO_KEY", ref iGenoKey, oParms) != CEnumerator.ReturnCode.SingleRowFound)
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 3), "", -1, -1, "", 1, null, CEnumerator.MessageType.Feedback, null, CEnumerator.ReturnCode.Empty, null);
							return iGenoKey;
						}
						break;
					case CEnumerator.Objects.WBS_DETAILS:
						CSQLManager.MakeParm(ref oParms, "TASK_ID", CEnumerator.DBManager.DataTypes.INT, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
						if (oDBManager.GetFieldValue("WBS_DETAILS", "GENO_KEY", ref iGenoKey, oParms) != CEnumerator.ReturnCode.SingleRowFound)
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 3), "", -1, -1, "", 1, null, CEnumerator.MessageType.Feedback, null, CEnumerator.ReturnCode.Empty, null);
							return iGenoKey;
						}
						break;
					case CEnumerator.Objects.ORDER_MASTER:
					// ORDER_MASTER, ORDER and ORDERS share one branch against the ORDER_MASTER
					// table.
					case CEnumerator.Objects.ORDER:
					case CEnumerator.Objects.ORDERS:
						CSQLManager.MakeParm(ref oParms, "ORDER_ID", CEnumerator.DBManager.DataTypes.INT, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
						if (oDBManager.GetFieldValue("ORDER_MASTER", "GENO_KEY", ref iGenoKey, oParms) != CEnumerator.ReturnCode.SingleRowFound)
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 3), "", -1, -1, "", 1, null, CEnumerator.MessageType.Feedback, null, CEnumerator.ReturnCode.Empty, null);
							return iGenoKey;
						}
						break;
					case CEnumerator.Objects.PART_MASTER:
						CSQLManager.MakeParm(ref oParms, "PART_ID", CEnumerator.DBManager.DataTypes.INT, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
						if (oDBManager.GetFieldValue("PART_MASTER", "GENO_KEY", ref iGenoKey, oParms) != CEnumerator.ReturnCode.SingleRowFound)
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 3), "", -1, -1, "", 1, null, CEnumerator.MessageType.Feedback, null, CEnumerator.ReturnCode.Empty, null);
							return iGenoKey;
						}
						break;
					case CEnumerator.Objects.EVENT_LOG:
						olParms = new List<string>();
						olParms.Add(iObjectId.ToString());
						// Event-log records use prepared SQL text from the WPLOG module with the
						// id as its only parameter, rather than a single-field lookup, and only
						// the first returned row is read.
						ods = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.WPLOG, 1, olParms), false);
						if ((ods == null) || (ods.Tables.Count == 0) || (ods.Tables[0].Rows.Count == 0) || (!int.TryParse(ods.Tables[0].Rows[0]["GENO_KEY"].ToString(), out iGenoKey)))
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Feedback, null, CEnumerator.ReturnCode.Empty, null);
							// A failed TryParse leaves the out variable at 0, so -1 is restored to
							// keep the failure value.
							iGenoKey = -1;
							return iGenoKey;
						}
						break;
					// Any other object type is unsupported and gets the same message as an invalid
					// id.
					default:
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Feedback, null, CEnumerator.ReturnCode.Empty, null);
						return iGenoKey;
				}
			}
			finally
			{
				// The finally block also runs on early returns and exceptions, so every Begin is
				// matched by an End.
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
				oParms = null;
				oDiag = null;
				oDBManager = null;
				olParms = null;
			}
			return iGenoKey;
		}

		/// <summary>
		/// Check if Genealogy is Secured
		/// </summary>
		/// <param name="iGenoKey">Genealogy Key</param>
		/// <returns>True if genealogy is secured, false if not</returns>
		public bool IsSecuredGenealogy(int iGenoKey)
		{
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			bool bSecured = false;
			DataSet oParms;
			int iValue = -1;

			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

				// Unlike the key lookup, invalid input here throws rather than returning false, so
				// a false result only comes from a row that was found with a value other than 1.
				if (iGenoKey < 1)
				{
					throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2));
				}

				oParms = new DataSet();
				CSQLManager.MakeParm(ref oParms, "GENO_KEY", CEnumerator.DBManager.DataTypes.INT, iGenoKey.ToString(), CEnumerator.DBManager.DBOperators.Equal);
				// The flag comes from the SEC_GENO_WF_RES column of the single DP_LEVEL_DOC row
				// for this key; a missing or duplicated row throws.
				if (new CDBManager(ref moBaton).GetFieldValue("DP_LEVEL_DOC", "SEC_GENO_WF_RES", ref iValue, oParms) != CEnumerator.ReturnCode.SingleRowFound)
				{
					throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 3));
				}

				// Only exactly 1 counts as secured; 0, 2 or any other stored value returns false.
				if (iValue == 1)
				{
					bSecured = true;
				}
			}
			finally
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
				oParms = null;
				oDiag = null;
			}

			return bSecured;
		}
	}
}
