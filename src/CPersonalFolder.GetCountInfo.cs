/*
 * Builds a table of counts for the personal folder, with one row per requested activity holding
 * its numeric id, the activity and a count. At most two queries run, both keyed on the caller's
 * login name: one shared by the three TO activities and one shared by the three FROM activities.
 * Each result is split by ROUTE_SUB_TYPE: 2 for RADAR, 1 for WORKINPROCESS and 0 for EXECUTE.
 * Failures become an error message on the baton and an ERR return code instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
	public partial class CPersonalFolder
	{

		/// <summary>
		/// Fills roDsInfo in place and works on its Tables[0]. An activity listed twice still
		/// yields one row, because each activity is tested with Contains. An empty list yields a
		/// table with no rows and returns OK.
		/// </summary>
		public CEnumerator.ReturnCode GetCountInfo(List<CEnumerator.CountRequiredActivity> eActivities, ref DataSet roDsInfo)
		{
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			CDBManager oDB = null;
			// Stays ERR unless the try block runs to its end.
			CEnumerator.ReturnCode eRet = CEnumerator.ReturnCode.ERR;
			List<string> osSQL = null;
			List<string> osParams = null;
			List<string> osMsgParams = null;
			DataSet oDsUnite = new DataSet();

			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTERING_CLASS);
				oDB = new CDBManager(ref moBaton);

				roDsInfo.Tables.Add();

				roDsInfo.Tables[0].Columns.Add("ACTIVITY_ID", typeof(int));
				roDsInfo.Tables[0].Columns.Add("ACTIVITY", typeof(string));
				roDsInfo.Tables[0].Columns.Add("COUNT", typeof(int));

				// One query serves all three TO counts, so it runs only when at least one of them
				// is requested.
				if (eActivities.Contains(CEnumerator.CountRequiredActivity.TO_RADAR)
					|| eActivities.Contains(CEnumerator.CountRequiredActivity.TO_WORKINPROCESS)
					|| eActivities.Contains(CEnumerator.CountRequiredActivity.TO_EXECUTE)
					)
				{
					osSQL = new List<string>();
					osParams = new List<string>();
					osParams.Add(moBaton.msLoginName);
					osParams.Add("");
					osParams.Add("");
					osParams.Add("");
					osSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, 88, osParams), "ROUTE_SUB_TYPE"));
					oDsUnite = oDB.GetData(osSQL, true);
				}

				if (eActivities.Contains(CEnumerator.CountRequiredActivity.TO_RADAR))
				{
					DataRow oRow = roDsInfo.Tables[0].NewRow();
					oRow["ACTIVITY_ID"] = (int)CEnumerator.CountRequiredActivity.TO_RADAR;
					oRow["ACTIVITY"] = CEnumerator.CountRequiredActivity.TO_RADAR;
					// Select returns the rows matching the filter, so Length is the count. For
					// example, result rows with sub types 2, 1 and 2 give TO_RADAR a count of 2.
					oRow["COUNT"] = oDsUnite.Tables[0].Select("ROUTE_SUB_TYPE = " + 2.ToString()).Length;
					roDsInfo.Tables[0].Rows.Add(oRow);
				}

				if (eActivities.Contains(CEnumerator.CountRequiredActivity.TO_WORKINPROCESS))
				{
					DataRow oRow = roDsInfo.Tables[0].NewRow();
					oRow["ACTIVITY_ID"] = (int)CEnumerator.CountRequiredActivity.TO_WORKINPROCESS;
					oRow["ACTIVITY"] = CEnumerator.CountRequiredActivity.TO_WORKINPROCESS;
					oRow["COUNT"] = oDsUnite.Tables[0].Select("ROUTE_SUB_TYPE = " + 1.ToString()).Length;
					roDsInfo.Tables[0].Rows.Add(oRow);
				}

				if (eActivities.Contains(CEnumerator.CountRequiredActivity.TO_EXECUTE))
				{
					DataRow oRow = roDsInfo.Tables[0].NewRow();
					oRow["ACTIVITY_ID"] = (int)CEnumerator.CountRequiredActivity.TO_EXECUTE;
					oRow["ACTIVITY"] = CEnumerator.CountRequiredActivity.TO_EXECUTE;
					oRow["COUNT"] = oDsUnite.Tables[0].Select("ROUTE_SUB_TYPE = " + 0.ToString()).Length;
					roDsInfo.Tables[0].Rows.Add(oRow);
				}

				// The FROM query overwrites oDsUnite, so the TO rows must be counted before this
				// block runs.
				if (eActivities.Contains(CEnumerator.CountRequiredActivity.FROM_RADAR)
					|| eActivities.Contains(CEnumerator.CountRequiredActivity.FROM_WORKINPROCESS)
					|| eActivities.Contains(CEnumerator.CountRequiredActivity.FROM_EXECUTE)
					)
				{
					osSQL = new List<string>();
					osParams = new List<string>();
					osParams.Add(moBaton.msLoginName);
					osParams.Add("");
					osParams.Add("");
					osParams.Add("");
					osParams.Add("");
					osParams.Add("");
					// Query 93 takes six parameters where query 88 takes four, again starting with
					// the login name.
					osSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, 93, osParams), "ROUTE_SUB_TYPE"));
					oDsUnite = new DataSet();
					oDsUnite = oDB.GetData(osSQL, true);
				}

				if (eActivities.Contains(CEnumerator.CountRequiredActivity.FROM_RADAR))
				{
					DataRow oRow = roDsInfo.Tables[0].NewRow();
					oRow["ACTIVITY_ID"] = (int)CEnumerator.CountRequiredActivity.FROM_RADAR;
					oRow["ACTIVITY"] = CEnumerator.CountRequiredActivity.FROM_RADAR;
					oRow["COUNT"] = oDsUnite.Tables[0].Select("ROUTE_SUB_TYPE = " + 2.ToString()).Length;
					roDsInfo.Tables[0].Rows.Add(oRow);
				}

				if (eActivities.Contains(CEnumerator.CountRequiredActivity.FROM_WORKINPROCESS))
				{
					DataRow oRow = roDsInfo.Tables[0].NewRow();
					oRow["ACTIVITY_ID"] = (int)CEnumerator.CountRequiredActivity.FROM_WORKINPROCESS;
					oRow["ACTIVITY"] = CEnumerator.CountRequiredActivity.FROM_WORKINPROCESS;
					oRow["COUNT"] = oDsUnite.Tables[0].Select("ROUTE_SUB_TYPE = " + 1.ToString()).Length;
					roDsInfo.Tables[0].Rows.Add(oRow);

				}

				if (eActivities.Contains(CEnumerator.CountRequiredActivity.FROM_EXECUTE))
				{
					DataRow oRow = roDsInfo.Tables[0].NewRow();
					oRow["ACTIVITY_ID"] = (int)CEnumerator.CountRequiredActivity.FROM_EXECUTE;
					oRow["ACTIVITY"] = CEnumerator.CountRequiredActivity.FROM_EXECUTE;
					oRow["COUNT"] = oDsUnite.Tables[0].Select("ROUTE_SUB_TYPE = " + 0.ToString()).Length;
					roDsInfo.Tables[0].Rows.Add(oRow);
				}

				// Rows added before an exception stay in roDsInfo even though the method then
				// returns ERR.
				eRet = CEnumerator.ReturnCode.OK;
			}
			catch (Exception oExcp)
			{
				osMsgParams = new List<string>();
				osMsgParams.Add(oExcp.Message);
				// The exception text fills message 1, which is logged as an error on the baton,
				// and nothing is rethrown.
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, 1, osMsgParams, 1), "", MessageType: CEnumerator.MessageType.ERROR);
			}
			finally
			{
				// Running in finally pairs this exit diagnosis with the entering call on both the
				// success path and the error path.
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXITING_CLASS);
				oDiag = null;
				oDB = null;
				osSQL = null;
				osParams = null;
				osMsgParams = null;
				oDsUnite = null;
			}

			return eRet;
		}
	}
}
