/*
 * Checks a request to create a workflow team master and returns ValidationSuccessful only when
 * every check passes; otherwise it returns Failure. The generic input validator runs first, then
 * the Create permission check. After that the workflow id must be at least 2, must exist and must
 * have STATUS 1, and the team name must be given and not already present in WF_TEAM_MST. For each
 * team stage, the stage must belong to that workflow, and its responsible, escalation and mail-to
 * users and groups, calendars and origins are checked through SQL texts fetched by constant; each
 * link id is then matched against the workflow's links. Structural failures return at once, while
 * duplicate and lookup failures only clear a shared flag and add a message, so later lists and
 * stages are still checked.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_DataContract.Master;

using Wrench_FileManager;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix

{
    public partial class CMaster
    {
            /// <summary>
            /// Each early return below gives Failure, and only reaching the final flag test with
            /// the flag still set gives ValidationSuccessful. Exceptions raised inside the try are
            /// caught and turned into a message, so the caller gets a return code rather than a
            /// throw.
            /// </summary>
            private ReturnCode ValidateCreateWFTeamMaster(WorkFlowTeamMaster oWFTeamMaster)
        {
            // Stays Failure unless the final flag test changes it. The early returns return
            // Failure directly and never touch this variable.
            ReturnCode nRetVal = ReturnCode.Failure;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Every database lookup in this method goes through this one manager, using SQL text
            // that CSQLManager builds from a module and a constant.
            CDBManager oDB = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);

            CSecurity oSecurity = new CSecurity(ref moBaton);

            DataSet dataInput = new DataSet();
            DataSet dsWFTeamMstRecordExists;
            DataSet dsResUserRecordExists;
            DataSet dsResGroupRecordExists;
            DataSet dsWFStageExists = new DataSet();
            DataSet dsWFEscalateUserRecordExists;
            DataSet dsWFEscalateGroupRecordExists;
            DataSet dsWFEscalateCalendarRecordExists;
            List<string> aMessage = null;
            // Holds the one-element parameter list given to GetSQL or GetMessage. A new list
            // replaces it before each use, carrying either the workflow id, a comma-joined id list
            // or a single offending id.
            List<string> aIdList = null;
            List<CMessage> aMessageInput = new List<CMessage>();
            // Every failed check clears this flag, including the ones that then return at once.
            // Only its value at the end of the try decides between ValidationSuccessful and
            // Failure.
            bool bIsSuccessful = true;
            // The comma-joined distinct ids of whichever list is being checked, recomputed for
            // each list. For example, USER_IDs 4, 4, 9 give "4,9".
            string strIDs = string.Empty;
            // Starts at -1 and is set from WF_ID only after WF_ID passes the null and range check;
            // every later workflow, stage and link lookup uses it.
            int WFID = -1;
            DataSet dsWFMailToUserRecordExists;
            DataSet dsWFMailToGroupRecordExists;
            DataSet dsWFStageLinkExists;
            DataSet dsWFOriginUserRecordExists;
            try
            {
                // Paired with the BizLogicExit call in finally, which runs on every exit path,
                // including the early returns.
                oDiag.WrenchDiagnosis(DiagnosisTrigger.BizLogic);

                // The generic validation of the request runs before the permission check. On
                // failure, any messages it produced are copied into moBaton and Failure is
                // returned.
                if (!oTools.ValidateInputData(oWFTeamMaster, ref aMessageInput))
                {
                    if (aMessageInput != null)
                    {
                        if (aMessageInput.Count > 0)
                        {
                            moBaton.Messages.AddRange(aMessageInput);
                        }
                    }
                    return ReturnCode.Failure;
                }

                // (START)--Rights Checking---
                if (new CSecurity(ref moBaton).CheckSecurity<CEnumerator.Workflow.Security>(CEnumerator.Objects.WorkflowTeamMaster, -1, CEnumerator.Workflow.Security.Create, moBaton.msLoginName,false) != SecurityAccess.Allow) return ReturnCode.Failure;

                // (END)--Rights Checking---

                //Checking Validation
                if (oWFTeamMaster == null || oWFTeamMaster.wfTeamMasterInfo == null || oWFTeamMaster.wfTeamMasterInfo.WF_ID == null || (oWFTeamMaster.wfTeamMasterInfo.WF_ID < 2))
                {
                    // Reached when the team master or its info is missing, or WF_ID is null or
                    // below 2. For example, WF_ID 1 lands here, and the method returns Failure at
                    // once.
                    bIsSuccessful = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC, (int)MessageConstants.WF_TEAM_MST_ID_CANT_BE_LESS_THAN_TWO, null, 1), "", -1, -1, "", 1, null, MessageType.ERROR, null);
                    return ReturnCode.Failure;
                }


                // The check above has ruled out null, so this yields the id itself, which is at
                // least 2.
                WFID = Convert.ToInt32(oWFTeamMaster.wfTeamMasterInfo.WF_ID);

               
                aIdList = new List<string>();
                aIdList.Add(WFID.ToString());
                // Looks up the workflow by id. The variable that receives the result is reused
                // later for the mail-to user lookups; here it holds only the workflow row.
                dsWFMailToUserRecordExists = oDB.GetData(CSQLManager.GetSQL(Modules.BIZLOGIC, (int)Message_Constants.IS_WF_ID_EXISTS, aIdList), false);

                // No dataset, no table or no row all mean the workflow id is unknown, and the
                // method returns at once.
                if (dsWFMailToUserRecordExists == null || dsWFMailToUserRecordExists.Tables.Count == 0 || dsWFMailToUserRecordExists.Tables[0].Rows.Count == 0)
                {

                    bIsSuccessful = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC, (int)MessageConstants.WF_ID_DOES_NOT_EXIST, null, 1), "", -1, -1, "", 1, null, MessageType.ERROR, null);
                    return ReturnCode.Failure;
                }

                // Only the first returned row is read, and its STATUS must be exactly 1. A
                // workflow with STATUS 0, for example, is rejected as not active.
                if (Convert.ToInt32(dsWFMailToUserRecordExists.Tables[0].Rows[0]["STATUS"]) != 1)
                {
                    bIsSuccessful = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC, (int)MessageConstants.WF_ID_NOT_ACTIVE, null, 1), "", -1, -1, "", 1, null, MessageType.ERROR, null);
                    return ReturnCode.Failure;
                }

                
                // A null or empty team name returns at once. A name made only of spaces has a
                // length above zero and passes this test.
                if (oWFTeamMaster.wfTeamMasterInfo.WF_TEAM_NAME == null || (oWFTeamMaster.wfTeamMasterInfo.WF_TEAM_NAME).Length < 1)
                {
                    bIsSuccessful = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC, (int)MessageConstants.TEAM_MASTER_NAME_CANT_BE_NULL, null, 1), "", -1, -1, "", 1, null, MessageType.ERROR, null);
                    return ReturnCode.Failure;
                }

                // A fresh one-parameter dataset carries the team name to GetRowCount, which counts
                // the WF_TEAM_MST rows whose WF_TEAM_NAME matches it.
                dataInput = new DataSet();
                CSQLManager.MakeParm(ref dataInput, "WF_TEAM_NAME", DBManager.DataTypes.String, oWFTeamMaster.wfTeamMasterInfo.WF_TEAM_NAME);
               
                // A single existing row with that name is enough to reject the request at once.
                if ((oDB.GetRowCount("WF_TEAM_MST", "WF_TEAM_NAME", dataInput)) > 0)
                {
                    bIsSuccessful = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC, (int)MessageConstants.TEAM_MASTER_NAME_ALREADY_EXIST, null, 1), "", -1, -1, "", 1, null, MessageType.ERROR, null);
                    return ReturnCode.Failure;
                }

              
                // The stage list of this workflow is fetched once, and only when team stages are
                // sent; every pass of the loop below reuses it. With no team stages the loop does
                // not run, so the empty dataset set up at the start is never read.
                if (oWFTeamMaster.wfTeamStageDetails.Count > 0)
                {
                   
                    aIdList = new List<string>();
                    aIdList.Add(WFID.ToString());
                    dsWFStageExists = oDB.GetData(CSQLManager.GetSQL(Modules.BIZLOGIC, (int)Message_Constants.IS_WF_STAGE_EXISTS_FOR_WF_ID, aIdList), false);


                    // An empty result means the workflow returned no stages. This reuses the
                    // workflow-not-found message and returns at once.
                    if (dsWFStageExists == null || dsWFStageExists.Tables.Count == 0 || dsWFStageExists.Tables[0].Rows.Count == 0)
                    {

                        bIsSuccessful = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC, (int)MessageConstants.WF_ID_DOES_NOT_EXIST, null, 1), "", -1, -1, "", 1, null, MessageType.ERROR, null);
                        return ReturnCode.Failure;

                    }
                }

                //Checking Series       
                for (int iCnt = 0; iCnt < oWFTeamMaster.wfTeamStageDetails.Count; iCnt++)
                {

                    // A stage entry without properties has no STAGE_ID to look up, so the method
                    // returns at once instead of collecting further messages.
                    if (oWFTeamMaster.wfTeamStageDetails[iCnt].wfTeamStageProperties == null)
                    {
                        bIsSuccessful = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC, (int)MessageConstants.WF_ID_STAGE_PROPERTIES_DOES_NOT_EXIST, null, 1), "", -1, -1, "", 1, null, MessageType.ERROR, null);
                        return ReturnCode.Failure;
                    }

                    //Added to check validity of WF_ID_Stage
                    DataRow[] drStage = dsWFStageExists.Tables[0].Select("STAGE_ID = " + oWFTeamMaster.wfTeamStageDetails[iCnt].wfTeamStageProperties.STAGE_ID.Value.ToString());

                    // The filter above is built from the stage id, for example "STAGE_ID = 12",
                    // and run against the stage rows returned for this workflow. No matching row
                    // returns Failure, with the id passed as the message parameter.
                    if (drStage.Length == 0)
                    {

                        bIsSuccessful = false;
                        aIdList = new List<string>();
                        aIdList.Add(oWFTeamMaster.wfTeamStageDetails[iCnt].wfTeamStageProperties.STAGE_ID.Value.ToString());
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC, (int)MessageConstants.WF_ID_STAGE_ID_DOESNOT_EXIST, aIdList, 1), "", -1, -1, "", 1, null, MessageType.ERROR, null);
                        return ReturnCode.Failure;
                    }

                    //Checking Users     
                    if (oWFTeamMaster.wfTeamStageDetails[iCnt].wfTeamResUsers != null && oWFTeamMaster.wfTeamStageDetails[iCnt].wfTeamResUsers.Count > 0)
                    {
                        // Groups the responsible users by USER_ID and keeps only the ids that
                        // appear more than once. For example, ids 3, 3, 7, 7, 9 yield the keys 3
                        // and 7.
                        var queryUserId = from i in oWFTeamMaster.wfTeamStageDetails[iCnt].wfTeamResUsers
                                          group i by new { i.USER_ID } into g
                                          where g.Count() > 1
                                          select g.Key;

                        // Any duplicates add one message listing all repeated ids, such as "User
                        // ID (3,7)". This clears the flag but does not stop the loop.
                        if (queryUserId != null & queryUserId.Count() > 0)
                        {
                            bIsSuccessful = false;
                            aMessage = new List<string>() { "User ID (" + string.Join(",", queryUserId.Select(a => a.USER_ID).ToArray()) + ")" };
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC, (int)MessageConstants.DUPLICATE_USER_ID_FOUND, aMessage, 1), "", -1, -1, "", 1, null, MessageType.ERROR, null);
                        }

                        //valid user check
                        strIDs = string.Join(",", oWFTeamMaster.wfTeamStageDetails[iCnt].wfTeamResUsers.Select(x => x.USER_ID.ToString()).Distinct().ToList());
                        // The length test keeps an empty id string from being sent. Otherwise the
                        // whole distinct list goes to the lookup as one text parameter.
                        if (strIDs.Length > 0)
                        {
                            aIdList = new List<string>();
                            aIdList.Add(strIDs);
                            // The same id list goes to two lookups in turn. For both, any returned
                            // row counts as a failure, and the item column of each row names an
                            // offending id.
                            dsResUserRecordExists = oDB.GetData(CSQLManager.GetSQL(Modules.BIZLOGIC, (int)Message_Constants.IS_USERS_EXISTS, aIdList), false);


                            if (dsResUserRecordExists != null && dsResUserRecordExists.Tables.Count > 0 && dsResUserRecordExists.Tables[0].Rows.Count > 0)
                            {
                                bIsSuccessful = false;
                                // Each row's item column is read as an int, so the message lists
                                // those ids, for example "User ID (5,8)".
                                aMessage = new List<string>() { "User ID (" + string.Join(",", (from DataRow s in dsResUserRecordExists.Tables[0].AsEnumerable() select (int)s.Field<int>("item")).ToArray()) + ")" };
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC, (int)MessageConstants.WF_TEAM_USER_DONT_EXIST, aMessage, 1), "", -1, -1, "", 1, null, MessageType.ERROR, null);
                            }
                        }

                        if (strIDs.Length > 0)
                        {
                            aIdList = new List<string>();
                            aIdList.Add(strIDs);
                            // The second lookup on the same ids reports its rows under the
                            // separate message WF_TEAM_USER_DONT_EXIST_2. Both lookups run even
                            // when the first one already returned rows.
                            dsResUserRecordExists = oDB.GetData(CSQLManager.GetSQL(Modules.BIZLOGIC, (int)Message_Constants.IS_INVALID_USERS_EXISTS, aIdList), false);


                            if (dsResUserRecordExists != null && dsResUserRecordExists.Tables.Count > 0 && dsResUserRecordExists.Tables[0].Rows.Count > 0)
                            {
                                bIsSuccessful = false;
                                aMessage = new List<string>() { "User ID (" + string.Join(",", (from DataRow s in dsResUserRecordExists.Tables[0].AsEnumerable() select (int)s.Field<int>("item")).ToArray()) + ")" };
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC, (int)MessageConstants.WF_TEAM_USER_DONT_EXIST_2, aMessage, 1), "", -1, -1, "", 1, null, MessageType.ERROR, null);
                            }
                        }
                    }

                    //Checking Groups
                    if (oWFTeamMaster.wfTeamStageDetails[iCnt].wfTeamResGroups != null && oWFTeamMaster.wfTeamStageDetails[iCnt].wfTeamResGroups.Count > 0)
                    {
                        // Responsible groups follow the user pattern. Repeated GROUP_CODE values
                        // are reported first, then the distinct codes go to a single lookup whose
                        // returned rows count as failures.
                        var query = from i in oWFTeamMaster.wfTeamStageDetails[iCnt].wfTeamResGroups
                                    group i by new { i.GROUP_CODE } into g
                                    where g.Count() > 1
                                    select g.Key;

                        if (query != null & query.Count() > 0)
                        {
                            bIsSuccessful = false;
                            // Repeated group codes use the same message constant as repeated user
                            // ids, and the "Group Code (...)" parameter tells the two apart in the
                            // text.
                            aMessage = new List<string>() { "Group Code (" + string.Join(",", query.Select(a => a.GROUP_CODE).ToArray()) + ")" };
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC, (int)MessageConstants.DUPLICATE_USER_ID_FOUND, aMessage, 1), "", -1, -1, "", 1, null, MessageType.ERROR, null);
                        }


                        strIDs = string.Join(",", oWFTeamMaster.wfTeamStageDetails[iCnt].wfTeamResGroups.Select(x => x.GROUP_CODE.ToString()).Distinct().ToList());

                        if (strIDs.Length > 0)
                        {
                            aIdList = new List<string>();
                            aIdList.Add(strIDs);
                            // Only one lookup runs for groups. Any returned rows name the
                            // offending codes through their item column, which is read as an int.
                            dsResGroupRecordExists = oDB.GetData(CSQLManager.GetSQL(Modules.BIZLOGIC, (int)Message_Constants.IS_GROUP_CODES_EXISTS, aIdList), false);

                            if (dsResGroupRecordExists != null && dsResGroupRecordExists.Tables.Count > 0 && dsResGroupRecordExists.Tables[0].Rows.Count > 0)
                            {
                                bIsSuccessful = false;
                                aMessage = new List<string>() { "Group Code (" + string.Join(",", (from DataRow s in dsResGroupRecordExists.Tables[0].AsEnumerable() select (int)s.Field<int>("item")).ToArray()) + ")" };
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC, (int)MessageConstants.WF_TEAM_USER_DONT_EXIST, aMessage, 1), "", -1, -1, "", 1, null, MessageType.ERROR, null);
                            }
                        }
                    }

                    //Checking Escalation Users     
                    if (oWFTeamMaster.wfTeamStageDetails[iCnt].wfTeamEscalUser != null && oWFTeamMaster.wfTeamStageDetails[iCnt].wfTeamEscalUser.Count > 0)
                    {
                        // Escalation users get the same duplicate check and the same two user
                        // lookups as responsible users, followed by a check on their CALENDAR_ID
                        // values.
                        var queryUserId = from i in oWFTeamMaster.wfTeamStageDetails[iCnt].wfTeamEscalUser
                                          group i by new { i.USER_ID } into g
                                          where g.Count() > 1
                                          select g.Key;

                        if (queryUserId != null & queryUserId.Count() > 0)
                        {
                            bIsSuccessful = false;
                            aMessage = new List<string>() { "User ID (" + string.Join(",", queryUserId.Select(a => a.USER_ID).ToArray()) + ")" };
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC, (int)MessageConstants.DUPLICATE_USER_ID_FOUND, aMessage, 1), "", -1, -1, "", 1, null, MessageType.ERROR, null);
                        }

                        //valid user check
                        strIDs = string.Join(",", oWFTeamMaster.wfTeamStageDetails[iCnt].wfTeamEscalUser.Select(x => x.USER_ID.ToString()).Distinct().ToList());
                        if (strIDs.Length > 0)
                        {
                            aIdList = new List<string>();
                            aIdList.Add(strIDs);
                            // As with responsible users, a returned row here counts as a failure
                            // and its item value is listed in the message.
                            dsWFEscalateUserRecordExists = oDB.GetData(CSQLManager.GetSQL(Modules.BIZLOGIC, (int)Message_Constants.IS_USERS_EXISTS, aIdList), false);


                            if (dsWFEscalateUserRecordExists != null && dsWFEscalateUserRecordExists.Tables.Count > 0 && dsWFEscalateUserRecordExists.Tables[0].Rows.Count > 0)
                            {
                                bIsSuccessful = false;
                                aMessage = new List<string>() { "User ID (" + string.Join(",", (from DataRow s in dsWFEscalateUserRecordExists.Tables[0].AsEnumerable() select (int)s.Field<int>("item")).ToArray()) + ")" };
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC, (int)MessageConstants.WF_TEAM_USER_DONT_EXIST, aMessage, 1), "", -1, -1, "", 1, null, MessageType.ERROR, null);
                            }
                        }

                        if (strIDs.Length > 0)
                        {
                            aIdList = new List<string>();
                            aIdList.Add(strIDs);
                            dsWFEscalateUserRecordExists = oDB.GetData(CSQLManager.GetSQL(Modules.BIZLOGIC, (int)Message_Constants.IS_INVALID_USERS_EXISTS, aIdList), false);


                            if (dsWFEscalateUserRecordExists != null && dsWFEscalateUserRecordExists.Tables.Count > 0 && dsWFEscalateUserRecordExists.Tables[0].Rows.Count > 0)
                            {
                                bIsSuccessful = false;
                                aMessage = new List<string>() { "User ID (" + string.Join(",", (from DataRow s in dsWFEscalateUserRecordExists.Tables[0].AsEnumerable() select (int)s.Field<int>("item")).ToArray()) + ")" };
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC, (int)MessageConstants.WF_TEAM_USER_DONT_EXIST_2, aMessage, 1), "", -1, -1, "", 1, null, MessageType.ERROR, null);
                            }
                        }


                        //valid calendar check
                        strIDs = string.Join(",", oWFTeamMaster.wfTeamStageDetails[iCnt].wfTeamEscalUser.Select(x => x.CALENDAR_ID.ToString()).Distinct().ToList());

                        // The calendar ids of all escalation users are joined distinct and checked
                        // in one lookup. Any returned row adds a message that names no id.
                        if (strIDs.Length > 0)
                        {
                            aIdList = new List<string>();
                            aIdList.Add(strIDs);
                            dsWFEscalateCalendarRecordExists = oDB.GetData(CSQLManager.GetSQL(Modules.BIZLOGIC, (int)Message_Constants.IS_CALENDAR_IDS_EXISTS, aIdList), false);


                            if (dsWFEscalateCalendarRecordExists != null && dsWFEscalateCalendarRecordExists.Tables.Count > 0 && dsWFEscalateCalendarRecordExists.Tables[0].Rows.Count > 0)
                            {
                                bIsSuccessful = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC, (int)MessageConstants.CALENDAR_ID_DONT_EXISTS, null, 1), "", -1, -1, "", 1, null, MessageType.ERROR, null);
                            }
                        }
                    }


                    //Checking Escalation Groups
                    if (oWFTeamMaster.wfTeamStageDetails[iCnt].wfTeamEscalGroup != null && oWFTeamMaster.wfTeamStageDetails[iCnt].wfTeamEscalGroup.Count > 0)
                    {
                        // Escalation groups get a duplicate-code check, a single group lookup, and
                        // then the same calendar lookup used for escalation users.
                        var query = from i in oWFTeamMaster.wfTeamStageDetails[iCnt].wfTeamEscalGroup
                                    group i by new { i.GROUP_CODE } into g
                                    where g.Count() > 1
                                    select g.Key;

                        if (query != null & query.Count() > 0)
                        {
                            bIsSuccessful = false;
                            aMessage = new List<string>() { "Group Code (" + string.Join(",", query.Select(a => a.GROUP_CODE).ToArray()) + ")" };
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC, (int)MessageConstants.DUPLICATE_USER_ID_FOUND, aMessage, 1), "", -1, -1, "", 1, null, MessageType.ERROR, null);
                        }


                        strIDs = string.Join(",", oWFTeamMaster.wfTeamStageDetails[iCnt].wfTeamEscalGroup.Select(x => x.GROUP_CODE.ToString()).Distinct().ToList());

                        if (strIDs.Length > 0)
                        {
                            aIdList = new List<string>();
                            aIdList.Add(strIDs);
                            dsWFEscalateGroupRecordExists = oDB.GetData(CSQLManager.GetSQL(Modules.BIZLOGIC, (int)Message_Constants.IS_GROUP_CODES_EXISTS, aIdList), false);

                            if (dsWFEscalateGroupRecordExists != null && dsWFEscalateGroupRecordExists.Tables.Count > 0 && dsWFEscalateGroupRecordExists.Tables[0].Rows.Count > 0)
                            {
                                bIsSuccessful = false;
                                // This group failure uses its own message with no parameter, so,
                                // unlike the responsible group check, the offending codes are not
                                // listed.
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC, (int)MessageConstants.WF_UGCONFIG_GROUP_DONT_EXISTS, null, 1), "", -1, -1, "", 1, null, MessageType.ERROR, null);
                            }
                        }


                        //valid calendar check
                        strIDs = string.Join(",", oWFTeamMaster.wfTeamStageDetails[iCnt].wfTeamEscalGroup.Select(x => x.CALENDAR_ID.ToString()).Distinct().ToList());

                        if (strIDs.Length > 0)
                        {
                            aIdList = new List<string>();
                            aIdList.Add(strIDs);
                            dsWFEscalateCalendarRecordExists = oDB.GetData(CSQLManager.GetSQL(Modules.BIZLOGIC, (int)Message_Constants.IS_CALENDAR_IDS_EXISTS, aIdList), false);


                            // The calendar message can be added twice for one stage: once from the
                            // escalation users and once from the escalation groups.
                            if (dsWFEscalateCalendarRecordExists != null && dsWFEscalateCalendarRecordExists.Tables.Count > 0 && dsWFEscalateCalendarRecordExists.Tables[0].Rows.Count > 0)
                            {
                                bIsSuccessful = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC, (int)MessageConstants.CALENDAR_ID_DONT_EXISTS, null, 1), "", -1, -1, "", 1, null, MessageType.ERROR, null);

                            }
                        }
                    }


                    //Checking Mail To Users     
                    if (oWFTeamMaster.wfTeamStageDetails[iCnt].wfTeamCustMailResUser != null && oWFTeamMaster.wfTeamStageDetails[iCnt].wfTeamCustMailResUser.Count > 0)
                    {
                        // Mail-to users repeat the responsible user checks: the duplicate check
                        // first, then the two user lookups on the distinct ids.
                        var queryUserId = from i in oWFTeamMaster.wfTeamStageDetails[iCnt].wfTeamCustMailResUser
                                          group i by new { i.USER_ID } into g
                                          where g.Count() > 1
                                          select g.Key;

                        if (queryUserId != null & queryUserId.Count() > 0)
                        {
                            bIsSuccessful = false;
                            aMessage = new List<string>() { "User ID (" + string.Join(",", queryUserId.Select(a => a.USER_ID).ToArray()) + ")" };
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC, (int)MessageConstants.DUPLICATE_USER_ID_FOUND, aMessage, 1), "", -1, -1, "", 1, null, MessageType.ERROR, null);
                        }

                        //valid user check
                        strIDs = string.Join(",", oWFTeamMaster.wfTeamStageDetails[iCnt].wfTeamCustMailResUser.Select(x => x.USER_ID.ToString()).Distinct().ToList());
                        if (strIDs.Length > 0)
                        {
                            aIdList = new List<string>();
                            aIdList.Add(strIDs);
                            // The variable that held the workflow row earlier now holds this
                            // lookup's result; the workflow row is no longer needed at this point.
                            dsWFMailToUserRecordExists = oDB.GetData(CSQLManager.GetSQL(Modules.BIZLOGIC, (int)Message_Constants.IS_USERS_EXISTS, aIdList), false);


                            if (dsWFMailToUserRecordExists != null && dsWFMailToUserRecordExists.Tables.Count > 0 && dsWFMailToUserRecordExists.Tables[0].Rows.Count > 0)
                            {
                                bIsSuccessful = false;
                                aMessage = new List<string>() { "User ID (" + string.Join(",", (from DataRow s in dsWFMailToUserRecordExists.Tables[0].AsEnumerable() select (int)s.Field<int>("item")).ToArray()) + ")" };
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC, (int)MessageConstants.WF_TEAM_USER_DONT_EXIST, aMessage, 1), "", -1, -1, "", 1, null, MessageType.ERROR, null);
                            }
                        }

                        if (strIDs.Length > 0)
                        {
                            aIdList = new List<string>();
                            aIdList.Add(strIDs);
                            dsWFMailToUserRecordExists = oDB.GetData(CSQLManager.GetSQL(Modules.BIZLOGIC, (int)Message_Constants.IS_INVALID_USERS_EXISTS, aIdList), false);


                            if (dsWFMailToUserRecordExists != null && dsWFMailToUserRecordExists.Tables.Count > 0 && dsWFMailToUserRecordExists.Tables[0].Rows.Count > 0)
                            {
                                bIsSuccessful = false;
                                aMessage = new List<string>() { "User ID (" + string.Join(",", (from DataRow s in dsWFMailToUserRecordExists.Tables[0].AsEnumerable() select (int)s.Field<int>("item")).ToArray()) + ")" };
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC, (int)MessageConstants.WF_TEAM_USER_DONT_EXIST_2, aMessage, 1), "", -1, -1, "", 1, null, MessageType.ERROR, null);
                            }
                        }
                    }

                    //Checking Mail To Groups
                    if (oWFTeamMaster.wfTeamStageDetails[iCnt].wfTeamCustMailResGroup != null && oWFTeamMaster.wfTeamStageDetails[iCnt].wfTeamCustMailResGroup.Count > 0)
                    {
                        // Mail-to groups repeat the responsible group checks and add the same
                        // messages.
                        var query = from i in oWFTeamMaster.wfTeamStageDetails[iCnt].wfTeamCustMailResGroup
                                    group i by new { i.GROUP_CODE } into g
                                    where g.Count() > 1
                                    select g.Key;

                        if (query != null & query.Count() > 0)
                        {
                            bIsSuccessful = false;
                            aMessage = new List<string>() { "Group Code (" + string.Join(",", query.Select(a => a.GROUP_CODE).ToArray()) + ")" };
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC, (int)MessageConstants.DUPLICATE_USER_ID_FOUND, aMessage, 1), "", -1, -1, "", 1, null, MessageType.ERROR, null);
                        }


                        strIDs = string.Join(",", oWFTeamMaster.wfTeamStageDetails[iCnt].wfTeamCustMailResGroup.Select(x => x.GROUP_CODE.ToString()).Distinct().ToList());

                        if (strIDs.Length > 0)
                        {
                            aIdList = new List<string>();
                            aIdList.Add(strIDs);
                            dsWFMailToGroupRecordExists = oDB.GetData(CSQLManager.GetSQL(Modules.BIZLOGIC, (int)Message_Constants.IS_GROUP_CODES_EXISTS, aIdList), false);

                            if (dsWFMailToGroupRecordExists != null && dsWFMailToGroupRecordExists.Tables.Count > 0 && dsWFMailToGroupRecordExists.Tables[0].Rows.Count > 0)
                            {
                                bIsSuccessful = false;
                                aMessage = new List<string>() { "Group Code (" + string.Join(",", (from DataRow s in dsWFMailToGroupRecordExists.Tables[0].AsEnumerable() select (int)s.Field<int>("item")).ToArray()) + ")" };
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC, (int)MessageConstants.WF_TEAM_USER_DONT_EXIST, aMessage, 1), "", -1, -1, "", 1, null, MessageType.ERROR, null);
                            }
                        }

                        
                    }

                    //Checking Origins 
                    if (oWFTeamMaster.wfTeamStageDetails[iCnt].wfTeamOriginLink != null && oWFTeamMaster.wfTeamStageDetails[iCnt].wfTeamOriginLink.Count > 0)
                    {
                        // Origins have no duplicate check. Their distinct ORIGIN_ID values go
                        // straight to one lookup, and any returned row adds a message that lists
                        // no ids.
                        strIDs = string.Join(",", oWFTeamMaster.wfTeamStageDetails[iCnt].wfTeamOriginLink.Select(x => x.ORIGIN_ID.ToString()).Distinct().ToList());

                        if (strIDs.Length > 0)
                        {
                            aIdList = new List<string>();
                            aIdList.Add(strIDs);
                            dsWFOriginUserRecordExists = oDB.GetData(CSQLManager.GetSQL(Modules.BIZLOGIC, (int)Message_Constants.IS_INVALID_ORIGIN_EXISTS, aIdList), false);


                            if (dsWFOriginUserRecordExists != null && dsWFOriginUserRecordExists.Tables.Count > 0 && dsWFOriginUserRecordExists.Tables[0].Rows.Count > 0)
                            {
                                bIsSuccessful = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC, (int)MessageConstants.ORIGINS_DONT_EXIST, null, 1), "", -1, -1, "", 1, null, MessageType.ERROR, null);
                            }
                        }
                    }
                }
                // Link checks run after all stages and are skipped when no links are sent.
                // Otherwise the workflow's links are fetched once, and each sent LINK_ID must
                // appear among them.
                if (oWFTeamMaster.wfTeamStageLinkDetails != null && oWFTeamMaster.wfTeamStageLinkDetails.Count > 0)
                {
                    aIdList = new List<string>();
                    aIdList.Add(WFID.ToString());
                    dsWFStageLinkExists = oDB.GetData(CSQLManager.GetSQL(Modules.BIZLOGIC, (int)Message_Constants.IS_WF_STAGE_LINK_EXISTS_FOR_WF_ID, aIdList), false);


                    // No rows means the workflow returned no links. This reuses the
                    // workflow-not-found message and returns at once.
                    if (dsWFStageLinkExists == null || dsWFStageLinkExists.Tables.Count == 0 || dsWFStageLinkExists.Tables[0].Rows.Count == 0)
                    {

                        bIsSuccessful = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC, (int)MessageConstants.WF_ID_DOES_NOT_EXIST, null, 1), "", -1, -1, "", 1, null, MessageType.ERROR, null);
                        return ReturnCode.Failure;

                    }

                    for (int iCnt = 0; iCnt < oWFTeamMaster.wfTeamStageLinkDetails.Count; iCnt++)
                    {
                        // A missing link id, or one below 1 such as 0, returns at once, so the
                        // later links are not checked.
                        if (oWFTeamMaster.wfTeamStageLinkDetails[iCnt].LINK_ID == null || oWFTeamMaster.wfTeamStageLinkDetails[iCnt].LINK_ID < 1)
                        {
                            bIsSuccessful = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC, (int)MessageConstants.WF_TEAM_LINK_ID_CANT_BE_LESS_THAN_ONE, null, 1), "", -1, -1, "", 1, null, MessageType.ERROR, null);
                            return ReturnCode.Failure;
                        }

                        //Added to check validity of LINK_ID
                        DataRow[] drStage = dsWFStageLinkExists.Tables[0].Select("LINK_ID = " + oWFTeamMaster.wfTeamStageLinkDetails[iCnt].LINK_ID.Value.ToString());

                        // The filter is built the same way as the stage filter, for example
                        // "LINK_ID = 4". No matching row returns Failure, with the id passed as
                        // the message parameter.
                        if (drStage.Length == 0)
                        {

                            bIsSuccessful = false;
                            aIdList = new List<string>();
                            aIdList.Add(oWFTeamMaster.wfTeamStageLinkDetails[iCnt].LINK_ID.Value.ToString());
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC, (int)MessageConstants.WF_TEAM_LINK_ID_DOES_NOT_EXIST, aIdList, 1), "", -1, -1, "", 1, null, MessageType.ERROR, null);
                            return ReturnCode.Failure;
                        }
                    }
                }


                // Reached only when no check returned early. Any collected duplicate or lookup
                // failure will already have cleared the flag, which leaves Failure together with
                // all of those messages.
                if (bIsSuccessful) nRetVal = ReturnCode.ValidationSuccessful;
            }
            catch (Exception oEx)
            {
                // Any exception, whether from a lookup, a conversion or a row read, becomes one
                // message carrying the exception text. The return value stays Failure.
                aMessage = new List<string>();
                aMessage.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC, (int)MessageConstants.ERROR_CREATING_WF_TEAM, aMessage, 1), "", -1, -1, "", 1, null, MessageType.ERROR, null);

            }
            finally
            {
                // Runs on every exit, including each early return, and closes the diagnosis opened
                // at the start.
                oDiag.WrenchDiagnosis(DiagnosisTrigger.BizLogicExit);
                // Clearing these locals has no effect on the return value, which has already been
                // decided.
                oDiag = null;
                oDB = null;
                oTools = null;
                aMessage = null;
                dsWFMailToGroupRecordExists = null;
                dsWFStageLinkExists = null;                             
                aIdList = null;
                dsResUserRecordExists = null;

                dataInput = null;
                dsWFTeamMstRecordExists = null;
                aMessageInput = null;
            }

            return nRetVal;
        }
    }
}
