/*
 * Creates a nonconformance group: it checks the request, reserves a new group id, and builds one
 * insert statement for the header and one for each resolve, notification and closure user, all
 * keyed by that id. The statements are run in a single database call. On success the id is written
 * back into the request and the creation is logged against the order. Errors end up in the baton's
 * message list, and the method returns FatalError.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_DataContract;
using static Wrench_Shared.CEnumerator;
using Wrench_MessageBank;
using Wrench_Radar;
using DefectManagement = Wrench_DataContract.DefectManagement;

namespace PelvaNix
{
	public partial class CDefectManagement
	{
		#region "Methods"


		/// <summary>
		/// Returns OK only after the database call succeeds; every other path returns FatalError.
		/// </summary>
		public CEnumerator.ReturnCode CreateNCRGroup(DefectManagement.NCRGroup oCreateNCRGroup)
		{
			#region "Variables"
			// Starts as FatalError so that any early return or exception reports failure without
			// further assignment.
			CEnumerator.ReturnCode xlReturn = CEnumerator.ReturnCode.FatalError;
			// Start and End diagnosis calls bracket the whole method; End sits in the finally
			// block so it also runs after early returns.
			CDiagnostics xoDiagnostics = new CDiagnostics(ref moBaton);

			CDBManager xoDB = null;
			List<string> xsUpdateSQL = null;
			List<string> xsMessageParser = null;
			CTools xoTools = null;
			#endregion

			try
			{
				#region "Function Diagnostics"
				xoDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
				#endregion
				xoDB = new CDBManager(ref moBaton);
				xoTools = new CTools(ref moBaton);
				int inNextId=-1 ;

				// A null request adds message 2 and stops before any id is reserved or SQL is
				// built.
				if (oCreateNCRGroup == null)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MANAGEMENT, 2, null));
					return xlReturn;
				}
				#region "Validate"

				// A FatalError from validation returns at once, and no message is added here.
				if (ValidateCreateNCRGroup(oCreateNCRGroup)== CEnumerator.ReturnCode.FatalError)
				{
					return xlReturn;
				}
				#endregion
				xsUpdateSQL = new List<string>();
				// The id is taken before any statement is built so that the header row and every
				// child row carry the same NCR_GROUP_ID.
				inNextId = this.GetNextId(CEnumerator.DefectManagement.Identifiers.NCR_GROUP_ID);
				DataSet xoSQLParm = new DataSet();
				CSQLManager.MakeParm(ref xoSQLParm, "NCR_GROUP_ID", CEnumerator.DBManager.DataTypes.Numeric, inNextId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

				// NCR_TYPE_ID and ORDER_ID are read through .Value. If either is empty this
				// throws, and the catch turns that into message 1.
				CSQLManager.MakeParm(ref xoSQLParm, "NCR_TYPE_ID", CEnumerator.DBManager.DataTypes.Numeric, oCreateNCRGroup.nCRGroupHeader.NCR_TYPE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
				CSQLManager.MakeParm(ref xoSQLParm, "ORDER_ID", CEnumerator.DBManager.DataTypes.Numeric, oCreateNCRGroup.nCRGroupHeader.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);


				CSQLManager.MakeParm(ref xoSQLParm, "GROUP_NAME", CEnumerator.DBManager.DataTypes.String, oCreateNCRGroup.nCRGroupHeader.GROUP_NAME.ToString(), CEnumerator.DBManager.DBOperators.Equal);
				// Optional columns are added to the parameter set only when the header has a value
				// for them; otherwise they are left out.
				if (oCreateNCRGroup.nCRGroupHeader.ORD_AREA_ID.HasValue)
				{
					CSQLManager.MakeParm(ref xoSQLParm, "ORD_AREA_ID", CEnumerator.DBManager.DataTypes.Numeric, oCreateNCRGroup.nCRGroupHeader.ORD_AREA_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
				}
				if (oCreateNCRGroup.nCRGroupHeader.ORIGIN_ID.HasValue)
				{
					CSQLManager.MakeParm(ref xoSQLParm, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.Numeric, oCreateNCRGroup.nCRGroupHeader.ORIGIN_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
				}

				if (oCreateNCRGroup.nCRGroupHeader.APPROVER.HasValue)
				{
					CSQLManager.MakeParm(ref xoSQLParm, "APPROVER", CEnumerator.DBManager.DataTypes.Numeric, oCreateNCRGroup.nCRGroupHeader.APPROVER.ToString(), CEnumerator.DBManager.DBOperators.Equal);
				}

				if (oCreateNCRGroup.nCRGroupHeader.SPECIALISATION_ID.HasValue)
				{
					CSQLManager.MakeParm(ref xoSQLParm, "SPECIALISATION_ID", CEnumerator.DBManager.DataTypes.Numeric, oCreateNCRGroup.nCRGroupHeader.SPECIALISATION_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
				}

				if (oCreateNCRGroup.nCRGroupHeader.VENDOR_ID.HasValue)
				{
					CSQLManager.MakeParm(ref xoSQLParm, "VENDOR_ID", CEnumerator.DBManager.DataTypes.Numeric, oCreateNCRGroup.nCRGroupHeader.VENDOR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
				}

				#region "Who"
				// The created and last-edited fields both use the current user. The two times come
				// from separate GetDate calls, so they can differ if a second boundary falls
				// between the calls.
				CSQLManager.MakeParm(ref xoSQLParm, "CREATED_BY", CEnumerator.DBManager.DataTypes.Numeric, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

				CSQLManager.MakeParm(ref xoSQLParm, "CREATED_ON", CEnumerator.DBManager.DataTypes.Date, xoTools.GetDate(CEnumerator.TimeAccuracy.SECOND, false), CEnumerator.DBManager.DBOperators.Equal);

				CSQLManager.MakeParm(ref xoSQLParm, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Numeric, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

				CSQLManager.MakeParm(ref xoSQLParm, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, xoTools.GetDate(CEnumerator.TimeAccuracy.SECOND, false), CEnumerator.DBManager.DBOperators.Equal);
				#endregion

				// The header statement always goes first in the list, ahead of the child rows that
				// refer to its id.
				xsUpdateSQL.Add(CSQLManager.GetSQL("NCR_GROUP_HDR", xoSQLParm));

				#region "NCR Group Resolve Users"
	
				// Each user row gets a fresh DataSet so the previous row's parameters are not
				// carried over. For example, 3 resolve users, 2 notification users and no closure
				// users give 1 + 3 + 2 = 6 statements.
				if (oCreateNCRGroup.nCRGroupResolveUsers != null && oCreateNCRGroup.nCRGroupResolveUsers.Count > 0)
				{
					for (int inIndex = 0; inIndex < oCreateNCRGroup.nCRGroupResolveUsers.Count; inIndex++)
					{
						xoSQLParm = new DataSet();
						CSQLManager.MakeParm(ref xoSQLParm, "NCR_GROUP_ID", CEnumerator.DBManager.DataTypes.Numeric, inNextId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
						CSQLManager.MakeParm(ref xoSQLParm, "USER_ID", CEnumerator.DBManager.DataTypes.Numeric, oCreateNCRGroup.nCRGroupResolveUsers[inIndex].USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
						xsUpdateSQL.Add(CSQLManager.GetSQL("NCR_GROUP_RESOLVE_USERS", xoSQLParm));
					}
				}
				#endregion
				#region "NCR Group Notification Users"

				// A null or empty notification list adds no statements, just like the resolve
				// list.
				if (oCreateNCRGroup.nCRGroupNotificationUsers != null && oCreateNCRGroup.nCRGroupNotificationUsers.Count > 0)
				{
					for (int inIndex = 0; inIndex < oCreateNCRGroup.nCRGroupNotificationUsers.Count; inIndex++)
					{
						xoSQLParm = new DataSet();
						CSQLManager.MakeParm(ref xoSQLParm, "NCR_GROUP_ID", CEnumerator.DBManager.DataTypes.Numeric, inNextId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
						CSQLManager.MakeParm(ref xoSQLParm, "USER_ID", CEnumerator.DBManager.DataTypes.Numeric, oCreateNCRGroup.nCRGroupNotificationUsers[inIndex].USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
						xsUpdateSQL.Add(CSQLManager.GetSQL("NCR_GROUP_NOTIFICATION_USERS", xoSQLParm));
					}
				}
				#endregion
				
				#region "NCR Group Closure Users"

				// Closure users follow the same pattern, one statement per entry with the shared
				// group id.
				if (oCreateNCRGroup.nCRGroupClosureUsers != null && oCreateNCRGroup.nCRGroupClosureUsers.Count > 0)
				{
					for (int inIndex = 0; inIndex < oCreateNCRGroup.nCRGroupClosureUsers.Count; inIndex++)
					{
						xoSQLParm = new DataSet();
						CSQLManager.MakeParm(ref xoSQLParm, "NCR_GROUP_ID", CEnumerator.DBManager.DataTypes.Numeric, inNextId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
						CSQLManager.MakeParm(ref xoSQLParm, "USER_ID", CEnumerator.DBManager.DataTypes.Numeric, oCreateNCRGroup.nCRGroupClosureUsers[inIndex].USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
						xsUpdateSQL.Add(CSQLManager.GetSQL("NCR_GROUP_CLOSURE_USERS", xoSQLParm));
					}
				}
				#endregion
				

				if (xsUpdateSQL.Count > 0)
				{
					// The whole list is passed to one ExecuteSQL call; the id write-back, the
					// logging and the OK result depend on that call returning OK.
					if (xoDB.ExecuteSQL(xsUpdateSQL) == CEnumerator.ReturnCode.OK)
					{
					
						// The reserved id is stored on the caller's header so the caller can see
						// which group was created.
						oCreateNCRGroup.nCRGroupHeader.NCR_GROUP_ID = inNextId;

						// NCR_TYPE_ID 2 logs the CREATE_NCR_QA_GROUP operation and 1 logs
						// CREATE_NCR_QHSE_GROUP, both against the order. Any other type value logs
						// nothing but still returns OK.
						if (oCreateNCRGroup.nCRGroupHeader.NCR_TYPE_ID.Value == 2)
						{
							CProjects xoProjects = new CProjects(ref moBaton);
							xoProjects.LogOperation(Project.Operations.CREATE_NCR_QA_GROUP, Objects.ORD_ORDER, oCreateNCRGroup.nCRGroupHeader.ORDER_ID.Value, 0, "NonConformance Quality Group '" + oCreateNCRGroup.nCRGroupHeader.GROUP_NAME.ToString() + "' has been created.");
						}
						else
						{
							if (oCreateNCRGroup.nCRGroupHeader.NCR_TYPE_ID.Value == 1)
							{
								CProjects xoProjects = new CProjects(ref moBaton);
								xoProjects.LogOperation(Project.Operations.CREATE_NCR_QHSE_GROUP, Objects.ORD_ORDER, oCreateNCRGroup.nCRGroupHeader.ORDER_ID.Value, 0, "NonConformance Safety Group '" + oCreateNCRGroup.nCRGroupHeader.GROUP_NAME.ToString() + "' has been created.");
							}
						}
						
						xlReturn = CEnumerator.ReturnCode.OK;
					}
				}

			}
			catch (Exception er)
			{
				// The exception text is passed as the parser argument to message 1, and the result
				// stays FatalError.
				xsMessageParser = new List<string>();
				xsMessageParser.Add(er.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MANAGEMENT, 1, xsMessageParser));
			}
			finally
			{
				#region "Function Diagnostics"
				xoDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
				#endregion				
				// The locals are cleared after the End diagnosis has been recorded.
				xoDiagnostics = null;
				xoDB = null;
				xsUpdateSQL = null;
				xoTools = null;
				xsMessageParser = null;
				

			}

			return xlReturn;
		}

		#endregion

	
	}
}
