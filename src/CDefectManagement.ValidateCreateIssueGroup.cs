/*
 * Checks a proposed issue group before it is created: the order must exist, the caller must be
 * allowed to create issues on it, and the group name must be unused within that order. It then
 * checks each optional value against lookup tables or user validation. Mandatory failures return
 * at once. Optional failures only clear a flag, so every optional problem is reported through
 * moBaton.Messages in one pass. At least one optional value must be supplied, and the result is
 * ReturnCode True only when every check passes, otherwise Undefined.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.DirectoryServices;

using Wrench_MessageBank;
using Wrench_Radar;

using Wrench_Shared;

using Wrench_Utilities;
using Wrench_SQLBank;


using Wrench_DataContract;
using Wrench_DataContract.DefectManagement;

namespace PelvaNix
{
    public partial class CDefectManagement
    {

        #region Issue Group Management

        /// <summary>
        /// This Function validate the instance of IssueGroup, to verify availability of Required DataPoint.
        /// </summary>
        /// <param name="oCreateIssueGroup">Instance of IssueGroup DataModel, containing the Data Variables that are to be Validated</param>
        /// <returns>Wrench_Shared.CEnumerator.ReturnCode Undefined when parsed Instance is null or validation fails, True on success</returns>
        /// <remarks>This function will validate if minimum requirement of datapoints is available in the parsed instance of Issue Group, or not.
        /// This function will also validate the correctness of user entered data with the database.
        /// </remarks>
        public Wrench_Shared.CEnumerator.ReturnCode ValidateCreateIssueGroup(IssueGroup oCreateIssueGroup)
        {
            // Starts as Undefined and is set to True only at the very end, so every early return
            // and the catch path report failure without assigning it again.
            Wrench_Shared.CEnumerator.ReturnCode oReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Undefined;

            // Diagnosis is started at the top of the try block and stopped in finally, so it is
            // closed on every exit, including the early returns.
            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            DataSet oDataSet = null;
            string iAge = string.Empty;
            List<string> MsgParam = null;

            //Utilities External functions, used heavily in Job Management
            CUtility oUtilities = new CUtility(ref moBaton);
            DataSetMapper oSetMapper = new DataSetMapper();

            // Set by any optional section that is present, whether its value turns out valid or
            // not; if it stays false, the method ends with message 35.
            bool HasOptionalData = false;
            // Cleared by any failing optional check without returning, so the remaining checks
            // still run and add their own messages.
            bool bValidReturnState = true;

            try
            {
                //Turn Diagnosis On
                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);


                #region Null Check

                // A null instance adds message 2 of the DefectManagement module and returns
                // Undefined before any database work.
                if (oCreateIssueGroup == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DefectManagement, 2),
                       "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Critical, null);
                    return oReturnCode;
                }

                #endregion


                // A new DataSet is built before each query so that only that query's parameters
                // are passed to GetRowCount.
                oDataSet = new DataSet();
                // ORDER_ID.Value throws if ORDER_ID has no value, and a null header throws as
                // well; the catch turns either case into message 1 carrying the exception text,
                // and the method returns Undefined.
                CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.NumDbField,
                        oCreateIssueGroup.issueGroupHeader.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                // The order must exist in ORDER_MASTER; zero rows adds message 11 taken from the
                // ProjectManagement module rather than DefectManagement, then returns.
                if (oDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", oDataSet) <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.ProjectManagement, 11),
                       "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Critical, null);
                    return oReturnCode;
                }

                
                //Security Check Project Blocker
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Any answer other than Allow returns Undefined, and this method adds no message
                // of its own for that case.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.ProjectBlocker,
                        oCreateIssueGroup.issueGroupHeader.ORDER_ID.Value,
                        CEnumerator.IssueList.Security.CanCreateIssue,
                        moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allow)
                    return oReturnCode;


                //Unique GroupName Check
                oDataSet = new DataSet();
                // Name uniqueness is scoped to the order because both GROUP_NAME and ORDER_ID are
                // filtered; the same name under a different order passes.
                CSQLManager.MakeParm(ref oDataSet, "GROUP_NAME", CEnumerator.DBManager.DataTypes.TextDbField,
                        oCreateIssueGroup.issueGroupHeader.GROUP_NAME.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.NumDbField,
                        oCreateIssueGroup.issueGroupHeader.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                // One or more matching rows in ISSUE_GROUP_HDR means the name is taken, which adds
                // message 11 and returns.
                if (oDBManager.GetRowCount("ISSUE_GROUP_HDR", "ISSUE_GROUP_ID", oDataSet) > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DefectManagement, 11),
                       "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Critical, null);
                    return oReturnCode;
                }

                //check if origin id is valid
                if (oCreateIssueGroup.issueGroupHeader.ORIGIN_ID != null)
                {
                    // From here on, failed checks only clear bValidReturnState, so a request with
                    // several bad optional values gets one message for each.
                    HasOptionalData = true;

                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.NumDbField,
                            oCreateIssueGroup.issueGroupHeader.ORIGIN_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    // The origin must exist in ORIGIN; no match adds message 14.
                    if (oDBManager.GetRowCount("ORIGIN", "ORIGIN_ID", oDataSet) <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DefectManagement, 14),
                           "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Critical, null);
                        bValidReturnState = false;
                    }

                }

                //Check if OrderAreaId is valid
                if (oCreateIssueGroup.issueGroupHeader.ORD_AREA_ID != null)
                {
                    HasOptionalData = true;

                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "ORD_AREA_ID", CEnumerator.DBManager.DataTypes.NumDbField,
                            oCreateIssueGroup.issueGroupHeader.ORD_AREA_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                    // Filtering on ORDER_ID as well requires the area to belong to this order; an
                    // area that exists only under another order still fails with message 15.
                    CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.NumDbField,
                            oCreateIssueGroup.issueGroupHeader.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                    if (oDBManager.GetRowCount("ORDER_AREA", "ORD_AREA_ID", oDataSet) <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DefectManagement, 15),
                           "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Critical, null);
                        bValidReturnState = false;

                    }
                }

                //check if ApproverId is valid
                if (oCreateIssueGroup.issueGroupHeader.APPROVER != null)
                {
                    HasOptionalData = true;

                    // The approver is checked through IsValidUser, and an unknown user adds
                    // message 21.
                    if (!oUtilities.IsValidUser(oCreateIssueGroup.issueGroupHeader.APPROVER.Value))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DefectManagement, 21),
                       "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Critical, null);
                        bValidReturnState = false;
                    }

                }

                //check if specialisation id is valid
                if (oCreateIssueGroup.issueGroupHeader.SPECIALISATION_ID != null && oCreateIssueGroup.issueGroupHeader.SPECIALISATION_ID != int.MinValue)
                {
                    // A SPECIALISATION_ID of int.MinValue is treated like null: it neither counts
                    // as optional data nor is queried. For example, a request whose only optional
                    // value is a specialisation of int.MinValue ends with message 35.
                    HasOptionalData = true;

                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "SPECIALISATION_ID", CEnumerator.DBManager.DataTypes.NumDbField,
                            oCreateIssueGroup.issueGroupHeader.SPECIALISATION_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    // A count below 1 means no such specialisation exists, which adds message 123.
                    if (oDBManager.GetRowCount("SPECIALISATION_MASTER", "SPECIALISATION_ID", oDataSet) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DefectManagement, 123),
                           "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Critical, null);
                        bValidReturnState = false;
                    }

                }

                //check if vendor id is valid
                if (oCreateIssueGroup.issueGroupHeader.VENDOR_ID != null && oCreateIssueGroup.issueGroupHeader.VENDOR_ID != int.MinValue)
                {
                    // As with specialisation, a VENDOR_ID of int.MinValue is skipped entirely and
                    // does not count as optional data.
                    HasOptionalData = true;

                    oDataSet = new DataSet();
                    // The vendor id is looked up in the ORIGIN_ID column of the ORIGIN table, and
                    // no match adds message 124.
                    CSQLManager.MakeParm(ref oDataSet, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.NumDbField,
                            oCreateIssueGroup.issueGroupHeader.VENDOR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    if (oDBManager.GetRowCount("ORIGIN", "ORIGIN_ID", oDataSet) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DefectManagement, 124),
                           "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Critical, null);
                        bValidReturnState = false;
                    }

                }

                //check if received list is available
                if (oCreateIssueGroup.issueGroupResolveUsers != null && oCreateIssueGroup.issueGroupResolveUsers.Count > 0)
                {
                    // An empty list is treated the same as a null one and does not count as
                    // optional data.
                    HasOptionalData = true;
                    //only a single resolve user is allowed
                    if (oCreateIssueGroup.issueGroupResolveUsers.Count > 1)
                    {
                        // More than one resolve user adds message 121, but the loop and the
                        // duplicate check below still run, so more messages can follow.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DefectManagement, 121),
                           "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Critical, null);
                        bValidReturnState = false;
                    }
                    // Entries with a null USER_ID are skipped here; an entry that fails
                    // IsValidUser clears the flag, and this loop adds no message for it.
                    for (int rowId = 0; rowId < oCreateIssueGroup.issueGroupResolveUsers.Count; rowId++)
                    {
                        if (oCreateIssueGroup.issueGroupResolveUsers[rowId].USER_ID != null)
                        {
                            if (!oUtilities.IsValidUser(oCreateIssueGroup.issueGroupResolveUsers[rowId].USER_ID.Value))
                            {
                                bValidReturnState = false;
                            }
                        }
                    }


                    // Duplicates are found by comparing the list size with the number of distinct
                    // USER_IDs, and nulls compare equal. For example, [5, 5, 7] gives 3 against 2,
                    // which adds message 26, and two null entries give 2 against 1. Since any
                    // duplicate means more than one entry, message 121 is also raised in that
                    // case.
                    if (oCreateIssueGroup.issueGroupResolveUsers.Count != (oCreateIssueGroup.issueGroupResolveUsers.Select(x => x.USER_ID).Distinct()).Count())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DefectManagement, 26),
                           "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Critical, null);
                        bValidReturnState = false;
                    }

                }

                //check if received list is available
                if (oCreateIssueGroup.issueGroupNotificationUsers != null && oCreateIssueGroup.issueGroupNotificationUsers.Count > 0)
                {
                    HasOptionalData = true;
                    // Notification users follow the resolve-user pattern without an upper limit on
                    // the count; entries with a null USER_ID are skipped.
                    for (int rowId = 0; rowId < oCreateIssueGroup.issueGroupNotificationUsers.Count; rowId++)
                    {
                        if (oCreateIssueGroup.issueGroupNotificationUsers[rowId].USER_ID != null)
                        {
                            if (!oUtilities.IsValidUser(oCreateIssueGroup.issueGroupNotificationUsers[rowId].USER_ID.Value))
                            {
                                bValidReturnState = false;
                            }
                        }
                    }


                    // A repeated USER_ID, with nulls counted as equal, adds message 27.
                    if (oCreateIssueGroup.issueGroupNotificationUsers.Count != (oCreateIssueGroup.issueGroupNotificationUsers.Select(x => x.USER_ID).Distinct()).Count())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DefectManagement, 27),
                           "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Critical, null);
                        bValidReturnState = false;
                    }

                }


                //check if received list is available
                if (oCreateIssueGroup.issueGroupClosureUsers != null && oCreateIssueGroup.issueGroupClosureUsers.Count > 0)
                {
                    HasOptionalData = true;
                    // Closure users are validated the same way, again with no limit on how many
                    // there are.
                    for (int rowId = 0; rowId < oCreateIssueGroup.issueGroupClosureUsers.Count; rowId++)
                    {
                        if (oCreateIssueGroup.issueGroupClosureUsers[rowId].USER_ID != null)
                        {
                            if (!oUtilities.IsValidUser(oCreateIssueGroup.issueGroupClosureUsers[rowId].USER_ID.Value))
                            {
                                bValidReturnState = false;
                            }
                        }
                    }


                    // A repeated closure USER_ID adds message 28.
                    if (oCreateIssueGroup.issueGroupClosureUsers.Count != (oCreateIssueGroup.issueGroupClosureUsers.Select(x => x.USER_ID).Distinct()).Count())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DefectManagement, 28),
                           "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Critical, null);
                        bValidReturnState = false;
                    }

                }

                
				// Reached only after all optional sections have been examined. If none was
				// supplied (all null, empty or int.MinValue), message 35 is added and Undefined is
				// returned even though every mandatory check passed.
				if (!(HasOptionalData))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DefectManagement, 35),
                       "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Critical, null);
                    return oReturnCode;
                }

              
                // The flag stays true only when no optional check failed; otherwise the result
                // stays Undefined and the messages added above explain why.
                if (bValidReturnState )
                {
                    oReturnCode = Wrench_Shared.CEnumerator.ReturnCode.True;
                }



            }
            catch (Exception Ex)
            {
                // The exception text becomes the single parameter of message 1, and oReturnCode
                // keeps its Undefined value because nothing in the try block can throw after it is
                // set to True.
                MsgParam = new List<string>();
                MsgParam.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DefectManagement, 1, MsgParam),
                        "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Critical, null);
            }
            finally
            {
                // Runs on every exit path, including the early returns, so each Start is matched
                // by a Stop.
                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Stop);
                oDiagnosis = null;
                oDBManager = null;
                MsgParam = null;
                oUtilities = null;

            }

            // Reached after normal completion or after the catch, and returns True or Undefined as
            // decided above.
            return oReturnCode;
        }

        #endregion

    }

}
