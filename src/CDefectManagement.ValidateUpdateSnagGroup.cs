/*
 * Validates a requested snag group update before it is saved, and reports whether the update may
 * go ahead. It reads the group's stored order, checks modify rights and name uniqueness, and stops
 * at the first of those to fail. It then checks each supplied header reference and user list
 * against the database, collecting every failure into moBaton.Messages. The method returns
 * xFunctionOK only when at least one updatable part was supplied and every check passed; otherwise
 * it returns xUnknown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wrench_DataContract.DefectManagement;
using System.Data;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CDefectManagement
    {
		/// <summary>
		/// Returns xFunctionOK or xUnknown and never throws, because any exception is caught and
		/// turned into a save-failed message. The caller reads the reasons for a rejection from
		/// moBaton.Messages, not from the return code.
		/// </summary>
		private Wrench_Shared.CEnumerator.ReturnCode ValidateUpdateSnagGroup(Wrench_DataContract.DefectManagement.SnagGroup oUpdateSnagGroup)
        {
            // Starts as the failure code, so every early return and the catch path report failure
            // without setting it again.
            Wrench_Shared.CEnumerator.ReturnCode eRC = Wrench_Shared.CEnumerator.ReturnCode.xUnknown;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            string sGeneratedSQL = string.Empty;
            List<string> sLogMessage = null;
            CUtility oUtility = new CUtility(ref moBaton);

            DataSetMapper oMapper = new Wrench_Utilities.DataSetMapper();
            DataSet oDS = null;
            int iSnagGroupID = -1;
            string sUpdatedFormTypeIds = string.Empty;
            // Becomes true as soon as any optional header field or user list is present; if it
            // stays false, the request had nothing to update.
            bool isRecordChangedForValidation = false;
            // Cleared by any failed check but never set back, so one failure anywhere fails the
            // whole validation while the later checks still run and add their messages.
            bool blbValidationChecks = true;
            List<Wrench_DataContract.DefectManagement.SnagGroupResolveUser> oSnagGroupResolveUsersToCheck = null;
            List<Wrench_DataContract.DefectManagement.SnagGroupNotificationUser> oSnagGroupNotificationUsersToCheck = null;
            List<Wrench_DataContract.DefectManagement.SnagGroupClosureUser> oSnagGroupClosureUsersToCheck = null;
            string SnagUserIdsInCommaSep = string.Empty;
            List<string> generatedSQLList = null;
            List<Wrench_DataContract.Utilities.SQL> sqlList = null;
            // Holds the ORDER_ID stored for this group, used in place of the request's ORDER_ID
            // when the request leaves it null.
            int NewORderID = -1;
            DataSet oDSDup = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.xMethodIn);
                oDBMgr = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);

                // A null request is rejected at once with a message, before any database access.
                if (oUpdateSnagGroup == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SnagList, Messages.MSG_SNAG_NOT_PASSED), "");
                    return eRC;
                }
                // If the header has no SNAG_GROUP_ID, .Value throws, and the catch turns that into
                // a save-failed message.
                iSnagGroupID = oUpdateSnagGroup.snagGroupHeader.SNAG_GROUP_ID.Value;
                oDS = new DataSet();
                CSQLManager.MakeParm(ref oDS, "SNAG_GROUP_ID", CEnumerator.DBManager.DataTypes.xTypeNumber, iSnagGroupID.ToString(), CEnumerator.DBManager.DBOperators.xEquals);
                // Reads this group's stored ORDER_ID into NewORderID through the ref argument,
                // filtering SNAG_GROUP_HDR on the group id set up just above.
                oDBMgr.GetFieldValue("SNAG_GROUP_HDR", "ORDER_ID", ref NewORderID, oDS);
               
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Anything other than xGranted for modify rights ends validation at once; this
                // method adds no message of its own here.
                if (oSecurity.CheckSecurity(Wrench_Shared.CEnumerator.Objects.xDefectGroup, oUpdateSnagGroup.snagGroupHeader.SNAG_GROUP_ID.Value, Wrench_Shared.CEnumerator.SnagList.Security.xModify, moBaton.msLoginName) != Wrench_Shared.CEnumerator.SecurityAccess.xGranted)
                {
                    return eRC;
                }

                // A new DataSet is needed for each query because MakeParm adds to the set it is
                // given, as the three calls below show. Reusing the old set would carry over its
                // SNAG_GROUP_ID filter.
                oDS = new DataSet();
                CSQLManager.MakeParm(ref oDS, "GROUP_NAME", CEnumerator.DBManager.DataTypes.xTypeString, Convert.ToString(oUpdateSnagGroup.snagGroupHeader.GROUP_NAME), CEnumerator.DBManager.DBOperators.xEquals);
                CSQLManager.MakeParm(ref oDS, "SNAG_GROUP_ID", CEnumerator.DBManager.DataTypes.xTypeNumber, oUpdateSnagGroup.snagGroupHeader.SNAG_GROUP_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.xNotEqual);
                CSQLManager.MakeParm(ref oDS, "ORDER_ID", CEnumerator.DBManager.DataTypes.xTypeNumber, oUpdateSnagGroup.snagGroupHeader.ORDER_ID == null ? NewORderID.ToString() : oUpdateSnagGroup.snagGroupHeader.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.xEquals);
                // Counts rows that have the same name and the same order but a different group id.
                // For example, renaming group 12 to a name that group 15 already uses in the same
                // order gives a count of 1, so the update is rejected. The check is skipped when
                // no name is sent, and a clash returns at once instead of collecting further
                // messages.
                if (oUpdateSnagGroup.snagGroupHeader.GROUP_NAME != null && oDBMgr.GetRowCount("SNAG_GROUP_HDR", "GROUP_NAME", oDS) > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SnagList, Messages.MSG_SNAG_NAME_EXIST), "");
                    return eRC;
                }

                // Both null and int.MinValue mean the field was not supplied; each header check
                // below skips the field in either case.
                if (oUpdateSnagGroup.snagGroupHeader.ORIGIN_ID.HasValue && oUpdateSnagGroup.snagGroupHeader.ORIGIN_ID != int.MinValue)
                {
                    isRecordChangedForValidation = true;
                    oDS = new DataSet();
                    CSQLManager.MakeParm(ref oDS, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.xTypeNumber, oUpdateSnagGroup.snagGroupHeader.ORIGIN_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.xEquals);
                    if (oDBMgr.GetRowCount("ORIGIN", "ORIGIN_ID", oDS) <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SnagList, Messages.MSG_TYPE_NOT_EXIST), "");
                        blbValidationChecks = false;
                    }
                }

                // The area must exist in ORDER_AREA for this order. The order is the one in the
                // request, or the stored one when the request leaves ORDER_ID null.
                if (oUpdateSnagGroup.snagGroupHeader.ORD_AREA_ID.HasValue && oUpdateSnagGroup.snagGroupHeader.ORD_AREA_ID != int.MinValue)
                {
                    isRecordChangedForValidation = true;
                    oDS = new DataSet();
                    CSQLManager.MakeParm(ref oDS, "ORD_AREA_ID", CEnumerator.DBManager.DataTypes.xTypeNumber, oUpdateSnagGroup.snagGroupHeader.ORD_AREA_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.xEquals);
                    CSQLManager.MakeParm(ref oDS, "ORDER_ID", CEnumerator.DBManager.DataTypes.xTypeNumber, oUpdateSnagGroup.snagGroupHeader.ORDER_ID == null ? NewORderID.ToString() : oUpdateSnagGroup.snagGroupHeader.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.xEquals);
                   
                    if (oDBMgr.GetRowCount("ORDER_AREA", "ORD_AREA_ID", oDS) <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SnagList, Messages.MSG_AREA_NOT_EXIST), "");
                        blbValidationChecks = false;
                    }
                }

                // The approver id is checked by CUtility.IsValidUser rather than by a table
                // lookup.
                if (oUpdateSnagGroup.snagGroupHeader.APPROVER.HasValue && oUpdateSnagGroup.snagGroupHeader.APPROVER != int.MinValue)
                {
                    isRecordChangedForValidation = true;
                    if (!oUtility.IsValidUser(oUpdateSnagGroup.snagGroupHeader.APPROVER.Value))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SnagList, Messages.MSG_APPROVER_NOT_EXIST), "");
                        blbValidationChecks = false;
                    }
                }

			   // The specialisation must appear at least once in SPECIALISATION_MASTER.
			   if (oUpdateSnagGroup.snagGroupHeader.SPECIALISATION_ID.HasValue && oUpdateSnagGroup.snagGroupHeader.SPECIALISATION_ID != int.MinValue)
                {
                    isRecordChangedForValidation = true;
                    oDS = new DataSet();
                    CSQLManager.MakeParm(ref oDS, "SPECIALISATION_ID", CEnumerator.DBManager.DataTypes.xTypeNumber, oUpdateSnagGroup.snagGroupHeader.SPECIALISATION_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.xEquals);
                    if (oDBMgr.GetRowCount("SPECIALISATION_MASTER", "SPECIALISATION_ID", oDS) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SnagList, Messages.MSG_SPEC_NOT_EXIST), "");
                        blbValidationChecks = false;
                    }
                }
				
				// The vendor id is looked up in the ORIGIN table under the ORIGIN_ID column, the
				// same lookup used for ORIGIN_ID above.
				if (oUpdateSnagGroup.snagGroupHeader.VENDOR_ID.HasValue && oUpdateSnagGroup.snagGroupHeader.VENDOR_ID != int.MinValue)
                {
                    isRecordChangedForValidation = true;
                    oDS = new DataSet();
                    CSQLManager.MakeParm(ref oDS, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.xTypeNumber, oUpdateSnagGroup.snagGroupHeader.VENDOR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.xEquals);
                    if (oDBMgr.GetRowCount("ORIGIN","ORIGIN_ID", oDS) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SnagList, Messages.MSG_VENDOR_NOT_EXIST), "");
                        blbValidationChecks = false;
                    }
                }

                // Only rows with OPERATION_ID 3 are validated; any non-empty list still counts as
                // a change even if it has no such rows.
                if (oUpdateSnagGroup.snagGroupResolveUsers != null && oUpdateSnagGroup.snagGroupResolveUsers.Count > 0)
                {
					isRecordChangedForValidation = true;
                    oSnagGroupResolveUsersToCheck = oUpdateSnagGroup.snagGroupResolveUsers.Where(x => x.OPERATION_ID == 3).ToList();
                    if (oSnagGroupResolveUsersToCheck != null && oSnagGroupResolveUsersToCheck.Count > 0)
                    {
                        for (int idx = 0; idx < oSnagGroupResolveUsersToCheck.Count; idx++)
                        {
                            // Entries with a null USER_ID are skipped here. An unknown user fails
                            // validation without adding a message of its own.
                            if (oSnagGroupResolveUsersToCheck[idx].USER_ID != null)
                            {
                                if (!oUtility.IsValidUser(oSnagGroupResolveUsersToCheck[idx].USER_ID.Value))
                                {
                                    blbValidationChecks = false;
                                }
                            }
                        }

                        // Compares the count of OPERATION_ID 3 rows with the count of their
                        // distinct user ids. For example, users 5, 5 and 7 give 3 against 2, so
                        // the duplicate message is added. Two rows with null USER_ID also count as
                        // a duplicate, since Distinct treats the nulls as one value.
                        if (oUpdateSnagGroup.snagGroupResolveUsers.Where(x => x.OPERATION_ID == 3).Count() != oUpdateSnagGroup.snagGroupResolveUsers.Where(x => x.OPERATION_ID == 3).Select(x => x.USER_ID).Distinct().Count())
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SnagList, Messages.MSG_RESOLVE_DUP_USER), "");
                            blbValidationChecks = false;
                        }


                        if (oUpdateSnagGroup.snagGroupResolveUsers.Any(x => x.OPERATION_ID == 3))
                        {
                            // Takes the user ids added with OPERATION_ID 3 and removes any also
                            // listed with OPERATION_ID 4. For example, additions {5, 7} and
                            // removals {7} leave {5}.
                            List<int?> UserIdsUdpated = oUpdateSnagGroup.snagGroupResolveUsers.Where(x => x.OPERATION_ID == 3).Select(x => x.USER_ID).ToList().Except(oUpdateSnagGroup.snagGroupResolveUsers.Where(x => x.OPERATION_ID == 4).Select(x => x.USER_ID).ToList()).Distinct().ToList();
                            // More than one remaining resolve user is rejected outright, and no
                            // database query runs. Exactly one goes on to the cross-group check
                            // below, and none skips it.
                            if (UserIdsUdpated.Count() > 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SnagList, Messages.MSG_USER_ALREADY_ACTIVE), "");
                                blbValidationChecks = false;
                            }
                            else
                            {
                                SnagUserIdsInCommaSep = string.Empty;
                                // Joins the ids for the SQL template. A single id gives "5"; a
                                // null id joins as an empty string, so the length check below
                                // skips the query.
                                SnagUserIdsInCommaSep = string.Join(",", UserIdsUdpated);
                                if (SnagUserIdsInCommaSep.Length > 0)
                                {
                                    oDBMgr = new CDBManager(ref moBaton);
                                    CTools oTool = new CTools(ref moBaton);
                                    oDSDup = new DataSet();
                                    
                                    generatedSQLList = new List<string>();
                                    generatedSQLList.Add(SnagUserIdsInCommaSep);
                                    generatedSQLList.Add(oUpdateSnagGroup.snagGroupHeader.SNAG_GROUP_ID.ToString());
									// The template receives the comma-separated ids and this
									// group's id, in that order. SNAG_GROUP_ID is nullable, so
									// ToString gives its number, or an empty string if it is null.
									sGeneratedSQL = CSQLManager.GetSQL(Modules.SnagList, CEnumerator.SnagList.SQL.xSNGCheckIfAnyOtherUserActiveOnSnagGroup,generatedSQLList);
                                    sqlList = new List<Wrench_DataContract.Utilities.SQL>();
                                    sqlList.Add(new Wrench_DataContract.Utilities.SQL {  Query = sGeneratedSQL });
                                    
                                    oDSDup = new DataSet();
                                    oDSDup = oDBMgr.GetData(sqlList, false);
                                    // The query is expected to return a COUNT column in its first
                                    // row. Any value other than "0" means a user is already active
                                    // in another group. An empty or missing result is treated as
                                    // passing.
                                    if (oDSDup != null && oDSDup.Tables.Count > 0 && oDSDup.Tables[0].Rows.Count > 0 && oDSDup.Tables[0].Rows[0]["COUNT"].ToString() != "0")
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SnagList, Messages.MSG_USERS_ACTIVE_IN_ANOTHER_GROUUP), "");
                                        blbValidationChecks = false;
                                    }
                                }
                            }
                        }
                    }
                    
                }

                // Notification users follow the same steps as resolve users, but with OPERATION_ID
                // 5 for additions and 6 for removals, and with no limit on how many may be added.
                if (oUpdateSnagGroup.snagGroupNotificationUsers != null && oUpdateSnagGroup.snagGroupNotificationUsers.Count > 0)
                {
                    isRecordChangedForValidation = true;
                    oSnagGroupNotificationUsersToCheck = oUpdateSnagGroup.snagGroupNotificationUsers.Where(x => x.OPERATION_ID == 5).ToList();
                    if (oSnagGroupNotificationUsersToCheck != null && oSnagGroupNotificationUsersToCheck.Count > 0)
                    {
                        for (int idx = 0; idx < oSnagGroupNotificationUsersToCheck.Count; idx++)
                        {
                            if (oSnagGroupNotificationUsersToCheck[idx].USER_ID != null)
                            {
                                if (!oUtility.IsValidUser(oSnagGroupNotificationUsersToCheck[idx].USER_ID.Value))
                                {
                                    blbValidationChecks = false;
                                }
                            }
                        }

                        // Same duplicate test as for resolve users, applied to OPERATION_ID 5
                        // rows, with the notification duplicate message.
                        if (oUpdateSnagGroup.snagGroupNotificationUsers.Where(x => x.OPERATION_ID == 5).Count() != oUpdateSnagGroup.snagGroupNotificationUsers.Where(x => x.OPERATION_ID == 5).Select(x => x.USER_ID).Distinct().Count())
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SnagList, Messages.MSG_NOTI_DUP_USER), "");
                            blbValidationChecks = false;
                        }


                        if (oUpdateSnagGroup.snagGroupNotificationUsers.Any(x => x.OPERATION_ID == 5))
                        {
                            List<int?> UserIdsUdpated = oUpdateSnagGroup.snagGroupNotificationUsers.Where(x => x.OPERATION_ID == 5).Select(x => x.USER_ID).ToList().Except(oUpdateSnagGroup.snagGroupNotificationUsers.Where(x => x.OPERATION_ID == 6).Select(x => x.USER_ID).ToList()).Distinct().ToArray().ToList();
                            // Any number of added notification users is allowed. All of them go
                            // into one query, for example "5,9", instead of being rejected when
                            // there is more than one.
                            if (UserIdsUdpated.Count() > 0)
                            {
                                SnagUserIdsInCommaSep = string.Empty;
                                SnagUserIdsInCommaSep = string.Join(",", UserIdsUdpated);
                                if (SnagUserIdsInCommaSep.Length > 0)
                                {
                                    oDBMgr = new CDBManager(ref moBaton);
                                    CTools oTool = new CTools(ref moBaton);
                                    oDSDup = new DataSet();
                                   
                                    generatedSQLList = new List<string>();
                                    generatedSQLList.Add(SnagUserIdsInCommaSep);
                                    generatedSQLList.Add(oUpdateSnagGroup.snagGroupHeader.SNAG_GROUP_ID.ToString());
									sGeneratedSQL = CSQLManager.GetSQL(Modules.SnagList, CEnumerator.SnagList.SQL.xSNGCheckIfAnyOtherUserActiveOnSnagGroupNoti,generatedSQLList);
                                    sqlList = new List<Wrench_DataContract.Utilities.SQL>();
                                    sqlList.Add(new Wrench_DataContract.Utilities.SQL { Query = sGeneratedSQL });
                                    
                                    oDSDup = new DataSet();
                                    oDSDup = oDBMgr.GetData(sqlList, false);
                                    // A non-zero COUNT means at least one of the listed
                                    // notification users is active in another group.
                                    if (oDSDup != null && oDSDup.Tables.Count > 0 && oDSDup.Tables[0].Rows.Count > 0 && oDSDup.Tables[0].Rows[0]["COUNT"].ToString() != "0")
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SnagList, Messages.MSG_NOTI_USERS_ACTIVE_IN_ANOTHER_GROUP), "");
                                        blbValidationChecks = false;
                                    }
                                }
                            }
                        }
                    }
                }
                
                // Closure users follow the same steps again, with OPERATION_ID 7 for additions and
                // 8 for removals, and any number of additions goes into one query.
                if (oUpdateSnagGroup.snagGroupClosureUsers != null && oUpdateSnagGroup.snagGroupClosureUsers.Count > 0)
                {
                    isRecordChangedForValidation = true;
                    oSnagGroupClosureUsersToCheck = oUpdateSnagGroup.snagGroupClosureUsers.Where(x => x.OPERATION_ID == 7).ToList();
                    if (oSnagGroupClosureUsersToCheck != null && oSnagGroupClosureUsersToCheck.Count > 0)
                    {
                        for (int idx = 0; idx < oSnagGroupClosureUsersToCheck.Count; idx++)
                        {
                            if (oSnagGroupClosureUsersToCheck[idx].USER_ID != null)
                            {
                                if (!oUtility.IsValidUser(oSnagGroupClosureUsersToCheck[idx].USER_ID.Value))
                                {
                                    blbValidationChecks = false;
                                }
                            }
                        }

                        // The duplicate test here counts OPERATION_ID 7 rows against their
                        // distinct user ids.
                        if (oUpdateSnagGroup.snagGroupClosureUsers.Where(x => x.OPERATION_ID == 7).Count() != oUpdateSnagGroup.snagGroupClosureUsers.Where(x => x.OPERATION_ID == 7).Select(x => x.USER_ID).Distinct().Count())
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SnagList, Messages.MSG_CLOSURE_DUP_USER), "");
                            blbValidationChecks = false;
                        }


                        if (oUpdateSnagGroup.snagGroupClosureUsers.Any(x => x.OPERATION_ID == 7))
                        {
                            // Closure users added with OPERATION_ID 7 minus those removed with
                            // OPERATION_ID 8; for example, {3, 4} minus {4} leaves {3} to check.
                            List<int?> UserIdsUdpated = oUpdateSnagGroup.snagGroupClosureUsers.Where(x => x.OPERATION_ID == 7).Select(x => x.USER_ID).ToList().Except(oUpdateSnagGroup.snagGroupClosureUsers.Where(x => x.OPERATION_ID == 8).Select(x => x.USER_ID).ToList()).Distinct().ToArray().ToList();
                            if (UserIdsUdpated.Count() > 0)
                            {
                                SnagUserIdsInCommaSep = string.Empty;
                                SnagUserIdsInCommaSep = string.Join(",", UserIdsUdpated);
                                if (SnagUserIdsInCommaSep.Length > 0)
                                {
                                    oDBMgr = new CDBManager(ref moBaton);
                                    CTools oTool = new CTools(ref moBaton);
                                    oDSDup = new DataSet();
                                    
                                    generatedSQLList = new List<string>();
                                    generatedSQLList.Add(SnagUserIdsInCommaSep);
                                    generatedSQLList.Add(oUpdateSnagGroup.snagGroupHeader.SNAG_GROUP_ID.ToString());
									sGeneratedSQL = CSQLManager.GetSQL(Modules.SnagList, CEnumerator.SnagList.SQL.xSNGCheckIfAnyOtherUserActiveOnSnagGroupClosure,generatedSQLList);
                                    sqlList = new List<Wrench_DataContract.Utilities.SQL>();
                                    sqlList.Add(new Wrench_DataContract.Utilities.SQL {  Query = sGeneratedSQL });
                                    
                                    oDSDup = new DataSet();
                                    oDSDup = oDBMgr.GetData(sqlList, false);
                                    // As in the other two lists, only a first-row COUNT other than
                                    // "0" fails this check.
                                    if (oDSDup != null && oDSDup.Tables.Count > 0 && oDSDup.Tables[0].Rows.Count > 0 && oDSDup.Tables[0].Rows[0]["COUNT"].ToString() != "0")
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SnagList, Messages.MSG_CLOSURE_USERS_ACTIVE_IN_ANOTHER_GROUP), "");
                                        blbValidationChecks = false;
                                    }
                                }
                            }
                        }
                    }
                }
                // A request with only an id and possibly a name fails here, even if the name
                // passed its check.
                if (isRecordChangedForValidation == false)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SnagList, Messages.MSG_NO_RECORDS_FOR_UPDATE), "");
                    return eRC;
                }
                else
                {
                    // With changes present but a failed check, eRC stays xUnknown, and the
                    // messages gathered above explain why.
                    if (blbValidationChecks)
                    {
                        eRC = Wrench_Shared.CEnumerator.ReturnCode.xFunctionOK;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text goes into the save-failed message as its parameter, and eRC
                // stays xUnknown.
                sLogMessage = new List<string>();
                sLogMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SnagList, Messages.MSG_SAVE_FAILED, sLogMessage), "");
            }
            finally
            {
                // Runs on every exit, including the early returns, so the method-out diagnosis
                // always pairs with the method-in call at the start.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.xMethodOut);
                oDiag = null;
                oDBMgr = null;
                sLogMessage = null;
                oUtility = null;
                oDS = null;
                oSnagGroupResolveUsersToCheck = null;
                oSnagGroupNotificationUsersToCheck = null;
                oSnagGroupClosureUsersToCheck = null;
                generatedSQLList = null;
                sqlList = null;
                oDSDup = null;
            }

            return eRC;
        }
    }
}
