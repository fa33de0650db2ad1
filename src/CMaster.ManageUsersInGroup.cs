/*
 * Validates and applies membership changes for one user group, and checks whether a group may be
 * removed. ManageUsersInGroup gathers every USER_ID from the member and admin lists and loads
 * those users in one query. It then queues one SQL statement for each add or remove request that
 * matched a loaded user, and runs the whole list in a single ExecuteSQL call. Audit log entries
 * and the personal folder cache clear happen only after that call succeeds. Both methods report
 * problems by adding messages to moBaton.Messages and return GENERIC_FAILURE unless every step
 * passed, and each helper they create receives the same moBaton.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using WrenchEnumerator = Wrench_Shared.CEnumerator;
namespace PelvaNix
{
	/// <summary>
	/// Summary description for CMaster.
	/// </summary>
	public partial class CMaster
	{
		/// <summary>
		/// Returns SUCCESSFULL only when the input validates, the login is an admin, GROUP_CODE is
		/// present and non-negative, the group has a row in USER_GROUP_MSTR and USERS_IN_GROUP has
		/// no row for it. In any other case it returns GENERIC_FAILURE and the reasons are added to
		/// moBaton.Messages.
		/// </summary>
		private WrenchEnumerator.ReturnCode ValidateRemoveUserGroupMaster(Wrench_DataContract.Master.UserGroupMaster oUserGroup)
		{
			// Starts as failure so that every early return and the catch path report failure
			// without setting it again.
			WrenchEnumerator.ReturnCode nRetVal = WrenchEnumerator.ReturnCode.GENERIC_FAILURE;
			Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
			Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
			Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
			CSecurity oSecurity = new CSecurity(ref moBaton);
			DataSet oData = new DataSet();
			DataSet oParms = new DataSet();
			DataSet oUsers = new DataSet();
			List<string> lstParams = null;
			List<Wrench_Shared.CMessage> oMessageList = new List<Wrench_Shared.CMessage>();
			bool bValid = true;
			string sGroupDesc = string.Empty;

			try
			{
				//Log Performance.
				oDiagnostics.WrenchDiagnosis(WrenchEnumerator.DiagnosisTrigger.PerformanceMonitorStart);

				//Validate the the record values which will be used in the code.
				if (oTools.ValidateInputData<Wrench_DataContract.Master.UserGroupMaster>(oUserGroup, ref oMessageList) == false)
				{
					// ValidateInputData fills oMessageList by reference, and its messages are
					// copied to the baton so the caller can see why the input was rejected.
					if (oMessageList != null && oMessageList.Count > 0)
					{
						moBaton.Messages.AddRange(oMessageList);
					}

					return nRetVal;
				}

				// The input and admin checks return at once, while the group checks further down
				// set bValid to false and carry on, so one call can report several group problems
				// together.
				if (oTools.IsAdminUser(moBaton.msLoginName) == false)
				{
					lstParams = new List<string>();
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(WrenchEnumerator.Modules.MASTER,177));

					return nRetVal;
				}

				//Validate the incoming object
				if (oUserGroup == null)
				{
					bValid = false;
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(WrenchEnumerator.Modules.BIZ_MASTER,2));
					return nRetVal;
				}

				// A null or negative GROUP_CODE adds a message but does not return, so the
				// row-count queries below still run with that value.
				if (oUserGroup.GROUP_CODE==null || oUserGroup.GROUP_CODE < 0)
				{
					bValid = false;
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(WrenchEnumerator.Modules.BIZ_MASTER,2));
				}

				// MakeParm adds to the DataSet passed by reference, as the four calls on one set
				// further down show. A new set for each query keeps it to the single GROUP_CODE
				// condition.
				oParms = new DataSet();
				Wrench_SQLBank.CSQLManager.MakeParm(ref oParms, "GROUP_CODE", WrenchEnumerator.DBManager.DataTypes.INTEGER, oUserGroup.GROUP_CODE.ToString(), WrenchEnumerator.DBManager.DBOperators.EQUAL );

				//Validate the group existance.
				if (oDBManager.GetRowCount("USER_GROUP_MSTR", "GROUP_CODE", oParms) == 0)
				{
					bValid = false;					
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(WrenchEnumerator.Modules.BIZ_MASTER,286));
				}

				oParms = new DataSet();
				Wrench_SQLBank.CSQLManager.MakeParm(ref oParms, "GROUP_CODE", WrenchEnumerator.DBManager.DataTypes.INTEGER, oUserGroup.GROUP_CODE.ToString(), WrenchEnumerator.DBManager.DBOperators.EQUAL );

				// A group that still has members fails. Its description is read only in this case,
				// to name the group in message 160.
				if (oDBManager.GetRowCount("USERS_IN_GROUP", "GROUP_CODE", oParms) > 0)
				{
					oParms = new DataSet();
					Wrench_SQLBank.CSQLManager.MakeParm(ref oParms, "GROUP_CODE", WrenchEnumerator.DBManager.DataTypes.INTEGER, oUserGroup.GROUP_CODE.ToString(), WrenchEnumerator.DBManager.DBOperators.EQUAL );
					oDBManager.GetFieldValue("USER_GROUP_MSTR", "GROUP_DESC", ref sGroupDesc, oParms);

					bValid = false;					
					
					lstParams = new List<string>();
					lstParams.Add(sGroupDesc);
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(WrenchEnumerator.Modules.BIZ_MASTER, 160, lstParams));					
				}

				//Get out if then record does not pass the validation
				if (bValid)
				{
					// Reached only when no check above cleared bValid and nothing threw.
					nRetVal = WrenchEnumerator.ReturnCode.SUCCESSFULL;
				}
			}
			catch(Exception oEx)
			{
				// Any exception becomes message 1 carrying the exception text, and the method
				// still returns GENERIC_FAILURE.
				lstParams = new List<string>();
				lstParams.Add(oEx.Message);
				moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(WrenchEnumerator.Modules.BIZ_MASTER,	1, lstParams) );
			}
			finally
			{
				//End performance Log.
				oDiagnostics.WrenchDiagnosis(WrenchEnumerator.DiagnosisTrigger.PerformanceMonitorEnd);
				// The finally block also runs after the early returns in try, so the performance
				// end marker is written on those paths too.
				oDiagnostics = null;
				oDBManager = null;
				oTools = null;
				lstParams = null;
				oMessageList = null;
				oParms = null;
				oTools = null;
			}
			return nRetVal;
		}


	/// <summary>
	/// Applies the add and remove requests in oUSER_GROUPS_INFO to one group. It returns
	/// SUCCESSFULL once statements were queued and ExecuteSQL reported success. A request that
	/// queues nothing returns GENERIC_FAILURE without adding a message.
	/// </summary>
	public WrenchEnumerator.ReturnCode ManageUsersInGroup(Wrench_DataContract.Master.GroupUsersInfo oUSER_GROUPS_INFO)
		{
			WrenchEnumerator.ReturnCode nRetVal = WrenchEnumerator.ReturnCode.GENERIC_FAILURE;
			Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
			Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
			Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
			CCustomProperties objCustomProperties = new CCustomProperties(ref moBaton);
			DataSet oParms = new DataSet();
			DataSet oUsers = new DataSet();
			DataRow[] oUsersInGroup = null;
			List<string> lstParams = null;
			List<string> lstUserList = null;
			List<string> lstSQL = new List<string>();
			List<string> lstUsers = new List<string>();
			string sLoginName = string.Empty;
			string sUserName = string.Empty;
			string sGroupDesc = string.Empty;

			List<int> oUsersToUpdate = new List<int>();
			string groupClearoffMessage = string.Empty;
			string sUsersAsGroupAdmin = string.Empty;
			string sUsersAsGroupAdminToBeRemoved = string.Empty;
			string sUsersAsGroupAdminToBeAdded = string.Empty;

			try
			{
				//Log Performance.
				oDiagnostics.WrenchDiagnosis(WrenchEnumerator.DiagnosisTrigger.PerformanceMonitorStart);

				// Only GENERIC_FAILURE from ValidateManageUsersInGroup stops here, and any other
				// return code lets processing continue.
				if (ValidateManageUsersInGroup(oUSER_GROUPS_INFO) == WrenchEnumerator.ReturnCode.GENERIC_FAILURE)
				{
					return nRetVal;
				}

				if (oUSER_GROUPS_INFO.groupUsers != null && oUSER_GROUPS_INFO.groupUsers.Count > 0)
				{
					// Member ids are joined first and admin ids are appended after them, with the
					// separating comma added only when the member part is not empty.
					sUsersAsGroupAdmin = string.Join(",", oUSER_GROUPS_INFO.groupUsers.Select(x => x.USER_ID).ToArray());
				}

				if (oUSER_GROUPS_INFO.groupAdminUsers != null && oUSER_GROUPS_INFO.groupAdminUsers.Count > 0)
				{
					if (sUsersAsGroupAdmin.Length > 0)
					{
						sUsersAsGroupAdmin = sUsersAsGroupAdmin + "," + string.Join(",", oUSER_GROUPS_INFO.groupAdminUsers.Select(x => x.USER_ID).ToArray());
					}
					else
					{
						sUsersAsGroupAdmin = string.Join(",", oUSER_GROUPS_INFO.groupAdminUsers.Select(x => x.USER_ID).ToArray());
					}
				}
					
				// With neither list populated there is no user to act on, so message 237 is added
				// and the method stops.
				if (sUsersAsGroupAdmin.Length == 0)
				{
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(WrenchEnumerator.Modules.BIZ_MASTER,237));
					return nRetVal;
				}

				//Check if all the users are valid.
				lstUserList = new List<string>();
				// Template 108 receives two pieces that form an IN list. For member ids 5 and 7
				// and admin id 9 they are "IN (" and "5,7,9)". A user that is in both lists
				// appears twice in the text.
				lstUserList.Add("IN (");
				lstUserList.Add(sUsersAsGroupAdmin +")");
				oUsers = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(WrenchEnumerator.Modules.BIZ_MASTER, 108, lstUserList), false);

				//If no users are returned, it will be invalid.
				if (oUsers == null || oUsers.Tables.Count == 0 || oUsers.Tables[0].Rows.Count == 0)
				{
					// The request is rejected only when no id matches a row. Ids that are missing
					// individually are skipped in the loops below, where a failed lookup queues
					// nothing.
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(WrenchEnumerator.Modules.BIZ_MASTER,237));
					return nRetVal;
				}

				oParms = new DataSet();
				Wrench_SQLBank.CSQLManager.MakeParm(ref oParms, "GROUP_CODE", WrenchEnumerator.DBManager.DataTypes.INTEGER, oUSER_GROUPS_INFO.GROUP_CODE.ToString(), WrenchEnumerator.DBManager.DBOperators.EQUAL );

				// The group description is needed for the member log texts. Failing to read it
				// ends the call with message 435 before anything is queued.
				if (oDBManager.GetFieldValue("USER_GROUP_MSTR", "GROUP_DESC", ref sGroupDesc, oParms) != WrenchEnumerator.ReturnCode.SUCCESSFULL)
				{
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(WrenchEnumerator.Modules.BIZ_MASTER, 435));
					return nRetVal;
				}

				// Only the value 1 clears the group. Its statement is queued first, so in lstSQL
				// it comes before every per-user statement built below.
				if (oUSER_GROUPS_INFO.removeAllUsersFromGroup == 1)
				{

					lstParams = new List<string>();
					lstParams.Add( oUSER_GROUPS_INFO.GROUP_CODE.ToString());
					lstSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(WrenchEnumerator.Modules.BIZ_MASTER, 2128, lstParams));

					// Non-empty text here later triggers the group-cleared log entry against the
					// group code.
					groupClearoffMessage="Group Cleared";
				}
				
				if (oUSER_GROUPS_INFO.groupUsers != null && oUSER_GROUPS_INFO.groupUsers.Count > 0)				
				{
					//Remove Users to the group.
                    var groupUsersForDelete = oUSER_GROUPS_INFO.groupUsers.Where(x => x.OPERATION_ID == 2).ToList();

                    // Entries with OPERATION_ID 2 go through the removal loop and entries with 0
                    // go through the add loop, so any other value queues nothing and is never
                    // logged.
                    if (groupUsersForDelete != null && groupUsersForDelete.Count > 0)
                    {
                        for (int i = 0; i < groupUsersForDelete.Count; i++)
                        {
                            // DataTable.Select matches the request against the users loaded by
                            // template 108. An id that the query did not return gets no statement,
                            // no log entry and no cache refresh.
                            oUsersInGroup = oUsers.Tables[0].Select("USER_ID = " + groupUsersForDelete[i].USER_ID);
                            if (oUsersInGroup != null && oUsersInGroup.Length > 0)
                            {
                                sLoginName = oUsersInGroup[0]["LOGIN_NAME"].ToString();
                                sUserName = oUsersInGroup[0]["USER_NAME"].ToString();

                                lstParams = new List<string>();
                                lstParams.Add(oUSER_GROUPS_INFO.GROUP_CODE.ToString());
                                lstParams.Add(groupUsersForDelete[i].USER_ID.ToString());
                                // Template 2004 takes the group code and user id of each member
                                // being removed.
                                lstSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(WrenchEnumerator.Modules.BIZ_MASTER, 2004, lstParams));

                                //Get Modified Users.
                                oUsersToUpdate.Add(Convert.ToInt32(groupUsersForDelete[i].USER_ID.ToString()));
                            }
                        }
                    }


                    //Add Users to the group.
                    var groupUsersForAdd = oUSER_GROUPS_INFO.groupUsers.Where(x => x.OPERATION_ID == 0).ToList();

                    if (groupUsersForAdd != null && groupUsersForAdd.Count > 0)
                    {
                        for (int i = 0; i < groupUsersForAdd.Count; i++)
                        {
                            // A new parameter set for each user keeps every statement built by
                            // GetSQL to this user's four values, not the ones from earlier
                            // iterations.
                            oParms = new DataSet();

                            oUsersInGroup = oUsers.Tables[0].Select("USER_ID = " + groupUsersForAdd[i].USER_ID);
                            if (oUsersInGroup != null && oUsersInGroup.Length > 0)
                            {
                                sLoginName = oUsersInGroup[0]["LOGIN_NAME"].ToString();
                                sUserName = oUsersInGroup[0]["USER_NAME"].ToString();

                                Wrench_SQLBank.CSQLManager.MakeParm(ref oParms, "GROUP_CODE", WrenchEnumerator.DBManager.DataTypes.INTEGER, oUSER_GROUPS_INFO.GROUP_CODE.ToString(), WrenchEnumerator.DBManager.DBOperators.EQUAL);
                                Wrench_SQLBank.CSQLManager.MakeParm(ref oParms, "USER_ID", WrenchEnumerator.DBManager.DataTypes.INTEGER, groupUsersForAdd[i].USER_ID.ToString(), WrenchEnumerator.DBManager.DBOperators.EQUAL);
                                Wrench_SQLBank.CSQLManager.MakeParm(ref oParms, "LOGIN_NAME", WrenchEnumerator.DBManager.DataTypes.STRING, sLoginName.ToString(), WrenchEnumerator.DBManager.DBOperators.EQUAL);
                                // Members added through this path are stored with IS_PRIMARY 0.
                                Wrench_SQLBank.CSQLManager.MakeParm(ref oParms, "IS_PRIMARY", WrenchEnumerator.DBManager.DataTypes.INTEGER, "0", WrenchEnumerator.DBManager.DBOperators.EQUAL);
                                lstSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL("USERS_IN_GROUP", oParms));

                                //Get Modified Users.
                                oUsersToUpdate.Add(Convert.ToInt32(groupUsersForAdd[i].USER_ID.ToString()));
                            }
                        }
                    }
				}

				//Get the Users List and Admins List 
				if (oUSER_GROUPS_INFO.groupAdminUsers != null && oUSER_GROUPS_INFO.groupAdminUsers.Count > 0)
				{
                    // Admin changes queue statements but add no ids to oUsersToUpdate, so only
                    // member changes refresh the personal folder cache.
                    lstUsers = new List<string>();
                    //Users To Delete As Admin
                    var groupAdminForDel= oUSER_GROUPS_INFO.groupAdminUsers.Where(x => x.OPERATION_ID == 2).ToList();

                    if (groupAdminForDel != null && groupAdminForDel.Count > 0)
                    {
                        lstUsers = new List<string>();
                        for (int i = 0; i < groupAdminForDel.Count; i++)
                        {
                            oUsersInGroup = oUsers.Tables[0].Select("USER_ID = " + groupAdminForDel[i].USER_ID);
                            if (oUsersInGroup != null && oUsersInGroup.Length > 0)
                            {
                                sLoginName = oUsersInGroup[0]["LOGIN_NAME"].ToString();
                                sUserName = oUsersInGroup[0]["USER_NAME"].ToString();

                                lstParams = new List<string>();
                                lstParams.Add(oUSER_GROUPS_INFO.GROUP_CODE.ToString());
                                lstParams.Add(groupAdminForDel[i].USER_ID.ToString());
                                // Template 2121 takes the group code and user id of each admin
                                // being removed.
                                lstSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(WrenchEnumerator.Modules.BIZ_MASTER, 2121, lstParams));
                                lstUsers.Add(sUserName);
                            }
                            // The summary is rebuilt after each admin in the loop, so after the
                            // last pass it names every removed admin that was found in oUsers.
                            if (lstUsers != null && lstUsers.Count > 0)
                            {
                                sUsersAsGroupAdminToBeRemoved = "The Users " + string.Join(", ", lstUsers.ToArray()) + " are removed from the group admin.";
                            }
                        }
                    }

                    //Users To Add As Admin
                    lstUsers = new List<string>();
                    // lstUsers was reset just above, so the added-admin summary does not pick up
                    // names collected for the removal summary.
                    var groupAdminForAdd = oUSER_GROUPS_INFO.groupAdminUsers.Where(x => x.OPERATION_ID == 0).ToList();

                    if (groupAdminForAdd != null && groupAdminForAdd.Count > 0)
                    {
                        for (int i = 0; i < groupAdminForAdd.Count; i++)
                        {
                            oParms = new DataSet();

                            oUsersInGroup = oUsers.Tables[0].Select("USER_ID = " + groupAdminForAdd[i].USER_ID);
                            if (oUsersInGroup != null && oUsersInGroup.Length > 0)
                            {
                                sLoginName = oUsersInGroup[0]["LOGIN_NAME"].ToString();
                                sUserName = oUsersInGroup[0]["USER_NAME"].ToString();

                                lstParams = new List<string>();
                                lstParams.Add(oUSER_GROUPS_INFO.GROUP_CODE.ToString());
                                lstParams.Add(groupAdminForAdd[i].USER_ID.ToString());
                                lstParams.Add(sLoginName.ToString());

                                // Template 3011 takes the group code, user id and login name of
                                // each new admin.
                                lstSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(WrenchEnumerator.Modules.BIZ_MASTER, 3011, lstParams));
                                lstUsers.Add(sUserName);
                            }
                        }
                        if (lstUsers != null && lstUsers.Count > 0)
                        {
                            // The summary is built once after the loop and is empty when none of
                            // the requested admins matched a loaded user.
                            sUsersAsGroupAdminToBeAdded = "The Users " + string.Join(", ", lstUsers.ToArray()) + " are added to the group admin.";
                        }
                    }

                }

				// An empty statement list skips execution and logging, which leaves the return
				// value at GENERIC_FAILURE.
				if (lstSQL.Count > 0 )
				{
					// Log entries and the cache clear follow only a successful execution, so a
					// failed execution writes no audit entries and clears no cache.
					if (oDBManager.ExecuteSQL(lstSQL) == WrenchEnumerator.ReturnCode.SUCCESSFULL)
					{
						nRetVal = WrenchEnumerator.ReturnCode.SUCCESSFULL;

						//Log the operation.
						if (groupClearoffMessage.Length > 0)
						{
							LogOperation(Wrench_Shared.CEnumerator.Masters.Operations.MODIFY, 94, oUSER_GROUPS_INFO.GROUP_CODE, groupClearoffMessage);
						}

						// Member changes are logged from the request entries with OPERATION_ID 0
						// or 2 that produced a statement, one log entry per user.
						if(oUSER_GROUPS_INFO.groupUsers!=null &&oUSER_GROUPS_INFO.groupUsers.Count > 0)
						{
							for(int nRow=0; nRow<oUSER_GROUPS_INFO.groupUsers.Count; nRow++)
							{
								// For example, a removal request for user 7 that matched a row
								// logs "Removed from the User Group" followed by the description
								// read earlier.
								if(oUSER_GROUPS_INFO.groupUsers[nRow].OPERATION_ID == 0 && oUsersToUpdate.Contains(Convert.ToInt32(oUSER_GROUPS_INFO.groupUsers[nRow].USER_ID.ToString())))
								{
									LogOperation(Wrench_Shared.CEnumerator.Masters.Operations.MODIFY, 88, oUSER_GROUPS_INFO.groupUsers[nRow].USER_ID, "Added to the User Group " + sGroupDesc );
								}
								else if(oUSER_GROUPS_INFO.groupUsers[nRow].OPERATION_ID == 2 && oUsersToUpdate.Contains(Convert.ToInt32(oUSER_GROUPS_INFO.groupUsers[nRow].USER_ID.ToString())))
								{
									LogOperation(Wrench_Shared.CEnumerator.Masters.Operations.MODIFY, 88, oUSER_GROUPS_INFO.groupUsers[nRow].USER_ID, "Removed from the User Group " + sGroupDesc );
								}
							}
						}

						//Log the group admin changes.
						if (sUsersAsGroupAdminToBeAdded.Length > 0)
						{
							// Admin summaries are logged against the group code, additions as ADD
							// and removals as DELETE.
							LogOperation(Wrench_Shared.CEnumerator.Masters.Operations.ADD, 94, oUSER_GROUPS_INFO.GROUP_CODE, sUsersAsGroupAdminToBeAdded);
						}
							
						if (sUsersAsGroupAdminToBeRemoved.Length > 0)
						{
							LogOperation(Wrench_Shared.CEnumerator.Masters.Operations.DELETE, 94, oUSER_GROUPS_INFO.GROUP_CODE, sUsersAsGroupAdminToBeRemoved);
						}

						try
						{
							// Exceptions from the cache clear are swallowed by the empty catch, so
							// the method still returns SUCCESSFULL after the statements ran.
							if (oUsersToUpdate != null && oUsersToUpdate.Count() > 0)
							{
								CPersonalFolder objCPersonalFolder = new CPersonalFolder(ref moBaton);
								objCPersonalFolder.ClearPersonalFolderStructureUserCache(oUsersToUpdate);
							}
						}
						catch
						{ }
					}
				}
			}
			catch(Exception oEx)
			{
				// If LogOperation throws after ExecuteSQL succeeded, nRetVal is already
				// SUCCESSFULL and stays so, while message 1 with the exception text is still
				// added.
				lstParams = new List<string>();
				lstParams.Add(oEx.Message);
				moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(WrenchEnumerator.Modules.BIZ_MASTER,	1, lstParams) );
			}
			finally
			{
				//End performance Log.
				oDiagnostics.WrenchDiagnosis(WrenchEnumerator.DiagnosisTrigger.PerformanceMonitorEnd);
				// The finally block runs on every exit, including the early returns, and closes
				// the performance measurement started in try.
				oDiagnostics = null;
				oDBManager = null;
				lstParams = null;
				lstUserList = null;
				lstSQL = null;
				oParms = null;
				oUsers = null;
				oUsersInGroup = null;
			}

			return nRetVal;
		}
	}
}
