/*
 * Validates a request to add or update task-genealogy notification entries for users and groups,
 * before anything is saved. After the shape and field checks, it confirms that the genealogy key
 * belongs to a task and that the caller is an admin or has the manage-notification right. It then
 * checks four input tables in turn: added users, updated users, added groups and updated groups.
 * Each block builds comma lists or OR-joined conditions from its rows, runs batched count queries
 * and compares the counts with the input. Most failures add a moBaton message and clear the shared
 * bIsValid flag, while a few return at once.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.Contracts;
using System.Linq;

//Wrench Dependencies
using Wrench_FileManager;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region private functions        
        /// <summary>
        /// The caller should act only on INPUT_DATA_IS_VALID. Every early return, the catch block
        /// and any cleared bIsValid leave eReturnCode at FAILED. The reasons are left as messages
        /// in moBaton.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageNotificationForTaskGenealogy(DataSet odsInputData)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILED;
            CSecurity oSecurity = null;
            DataSet odsDataCheck = null;
            string sQueryCheck = string.Empty;
            string sGenoKeys = string.Empty;
            string sGroupCodes = string.Empty;
            List<string> oQueryStrings = new List<string>();
            List<string> oOutputMsg = null;
            List<string> oOutputParameters = null;
            int iDuplicateRecordCount = 0;
            DataSet odsParm = null;
            int iGenoKey = 0;
            int iObjectTypeTask = 0;
            bool bIsValid = true;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartFunction);
                // At least five tables and one INPUT_MAIN row are required. The four notification
                // tables are later fetched by name without a Contains test. A dataset with five
                // tables but a missing name makes the Rows access throw, which ends in the catch
                // block with ERR_TASK_VALIDATION.
                if (odsInputData == null || odsInputData.Tables.Count < 5 || odsInputData.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKBREAKDOWNSTRUCTURE, MsgCode.ERR_INVALID_PARAMETER), "", -1, -1, "", 1);
                    return eReturnCode;
                }

                // Field-level checks in the companion method run first. Any result other than
                // INPUT_DATA_IS_VALID returns FAILED, and this method adds no message of its own.
                if (ValidateDataManageNotificationForTaskGenealogy(odsInputData) != CEnumerator.ReturnCode.INPUT_DATA_IS_VALID)
                    return eReturnCode;

                oDBManager = new CDBManager(ref moBaton);
                odsParm = new DataSet();

                //validate geno key
                int.TryParse(odsInputData.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);
                iObjectTypeTask = (int)CEnumerator.Task.WrenchTaskObjectType.Task;
                // GENO_KEY was parsed just above. A non-numeric value becomes 0 because
                // int.TryParse writes 0 on failure, and that 0 is what both this filter and the
                // later security check receive.
                CSQLManager.MakeParm(ref odsParm, "GENO_KEY", CEnumerator.DBManager.DataTypes.NumberType, iGenoKey.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref odsParm, "OBJECT", CEnumerator.DBManager.DataTypes.NumberType, iObjectTypeTask.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // The count is filtered on GENO_KEY and on OBJECT equal to the task object type,
                // so the key must refer to a task entry. A failure records a message but does not
                // return, so the remaining blocks still run and add their own messages.
                if (oDBManager.GetRowCount("GENEALOGY", "GENO_KEY", odsParm) <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKBREAKDOWNSTRUCTURE, MsgCode.ERR_INVALID_TASK_GENO_KEY), "", -1, -1, "", 1);
                    bIsValid = false;
                }

                oSecurity = new CSecurity(ref moBaton);
                // Because && short-circuits, admins skip the genealogy security check entirely.
                // For anyone else, any answer other than PERMITTED returns FAILED at once, and
                // this method adds no message.
                if (!new CTools(ref moBaton).IsAdminUser(moBaton.msLoginName) && oSecurity.CheckGenealogySecurity(iGenoKey, CEnumerator.Task.Security.ManageNotification, moBaton.msLoginName) != CEnumerator.SecurityAccess.PERMITTED)
                    return eReturnCode;

                //validate user notification
                if (odsInputData.Tables["INPUT_ADD_TASK_GENO_USER_NOTIFICATION"].Rows.Count > 0)
                {
                    // Builds the distinct non-empty login names, each wrapped in the marker token
                    // on both sides, to be joined with commas as the only parameter of query 8.
                    // Repeated logins collapse here, so two rows for one user with different event
                    // types give one entry.
                    string[] arrayInput = odsInputData.Tables["INPUT_ADD_TASK_GENO_USER_NOTIFICATION"].AsEnumerable().Where(row => row.Field<string>("LOGIN_NAME") != string.Empty).Select(row => "*_NCS_SINGLE_QUOTES_*" + row.Field<string>("LOGIN_NAME") + "*_NCS_SINGLE_QUOTES_*").Distinct().ToArray();

                    IEnumerable<int> oDistinct = from alpha in odsInputData.Tables["INPUT_ADD_TASK_GENO_USER_NOTIFICATION"].AsEnumerable()
                                                 select alpha.Field<int>("NOTIFICATION_EVENT_TYPE");

                    int[] arrayOfInt = oDistinct.Distinct().ToArray();

                    string resultString = string.Join(",", arrayInput);

                    string result_NotificationEvent = string.Join(",", arrayOfInt);

                    // Joins each input row with the members of NotificationEventType on its event
                    // value, so a row whose value is not a defined member produces no output.
                    // Comparing this count with the row count below catches undefined types.
                    // Example: three rows, one with an undefined value, give two matches.
                    var arrValidEventRows = from alpha in odsInputData.Tables["INPUT_ADD_TASK_GENO_USER_NOTIFICATION"].AsEnumerable()
                                     join enu in Enum.GetValues(typeof(CEnumerator.WorkBreakdownStructure.NotificationEventType)).Cast<CEnumerator.WorkBreakdownStructure.NotificationEventType>()
                                     on alpha.Field<CEnumerator.WorkBreakdownStructure.NotificationEventType>("NOTIFICATION_EVENT_TYPE") equals enu
                                     select
                                    alpha;

                    List<string> objOfStatus = new List<string>();
                    List<string> arrOfStatus = arrValidEventRows.Select<DataRow, string>(r => r["NOTIFICATION_EVENT_TYPE"].ToString()).ToList<string>();

                    // Builds one condition per row with a non-empty login, pairing that login with
                    // its event type; Distinct drops repeated pairs. The array serves as the
                    // duplicate test below and, joined with OR, as the filter for query 194.
                    string[] arrayConditon = odsInputData.Tables["INPUT_ADD_TASK_GENO_USER_NOTIFICATION"].AsEnumerable().Where(row => row.Field<string>("LOGIN_NAME") != string.Empty).Select(row => "(LOGIN_NAME = " + "*_NCS_SINGLE_QUOTES_*" + row.Field<string>("LOGIN_NAME") + "*_NCS_SINGLE_QUOTES_*" + " AND NOTIFICATION_EVENT_TYPE = " + row.Field<int>("NOTIFICATION_EVENT_TYPE") + ")").Distinct().ToArray();

                    string whereClause = String.Join("OR", arrayConditon);

                    oQueryStrings = new List<string>();
                    oOutputParameters = new List<string>();

                    oOutputParameters.Add(resultString);
                    // Query 8 receives the comma list of logins. Its COUNT in Tables[0] must equal
                    // the number of distinct logins, not the number of rows.
                    sQueryCheck = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_PROJECTGENEALOGY, 8, oOutputParameters);
                    oQueryStrings.Add(sQueryCheck);

                    oOutputParameters = new List<string>();
                    oOutputParameters.Add(iGenoKey.ToString());
                    oOutputParameters.Add(whereClause);

                    // Query 194 receives the genealogy key and the OR-joined login and event
                    // pairs. Any COUNT above zero in its result is reported as an entry that
                    // already exists.
                    sQueryCheck = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WORKBREAKDOWNSTRUCTURE, 194, oOutputParameters);
                    oQueryStrings.Add(sQueryCheck);

                    odsDataCheck = new DataSet();
                    // Both queries run in one GetData call. The code reads their results as
                    // Tables[0] and Tables[1], in the order the queries were added.
                    odsDataCheck = oDBManager.GetData(oQueryStrings, false);

                    //validate same user and same template codes allowed to notify event type(duplicate)
                    if (arrayConditon.Length != odsInputData.Tables["INPUT_ADD_TASK_GENO_USER_NOTIFICATION"].Rows.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKBREAKDOWNSTRUCTURE, MsgCode.ERR_INVALID_USER_NOTIFICATION_RECORD), "", -1, -1, "", 1);
                        bIsValid = false;
                    }

                    // validate user notifications validate if notification event type are accepted
                    if (arrOfStatus.Count != odsInputData.Tables["INPUT_ADD_TASK_GENO_USER_NOTIFICATION"].Rows.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKBREAKDOWNSTRUCTURE, MsgCode.ERR_INVALID_CONFIG_NOTIFICATION_EVENT_TYPE), "", -1, -1, "", 1);
                        bIsValid = false;
                    }

                    //validate if added user notifications exist in table
                    if (odsDataCheck != null && odsDataCheck.Tables.Count > 0)
                    {
                        if (odsDataCheck.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(odsDataCheck.Tables[0].Rows[0]["COUNT"].ToString(), out iDuplicateRecordCount);

                            // Compares against distinct logins. Example: three rows for two users
                            // need a COUNT of 2.
                            if (arrayInput.Length != iDuplicateRecordCount)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_PROJECTGENEALOGY, MsgCode.ERR_INVALID_USER_NOTIFICATION), "", -1, -1, "", 1);
                                bIsValid = false;
                            }


                        }

                        //validate if new user login name or notifications exist in table
                        if (odsDataCheck.Tables[1].Rows.Count > 0)
                        {
                            int.TryParse(odsDataCheck.Tables[1].Rows[0]["COUNT"].ToString(), out iDuplicateRecordCount);

                            if (iDuplicateRecordCount > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKBREAKDOWNSTRUCTURE, MsgCode.ERR_INVALID_USER_NOTIFICATION_ALREADY_EXIST), "", -1, -1, "", 1);
                                bIsValid = false;
                            }
                        }
                    }
                }

                // Updated user rows are identified only by NOTIFICATION_GENO_ID.
                if (odsInputData.Tables["INPUT_UPDATE_TASK_GENO_USER_NOTIFICATION"].Rows.Count > 0)
                {
                    // The distinct IDs feed both the duplicate test and query 37. Example: IDs 5,
                    // 5 and 7 give two values against three rows, so
                    // ERR_INVALID_USER_NOTIFICATION_ID is added. Query 37 must then count exactly
                    // 2 to avoid ERR_INVALID_USER_NOTIFICATION_UPDATE.
                    int[] arrayInput = odsInputData.Tables["INPUT_UPDATE_TASK_GENO_USER_NOTIFICATION"].AsEnumerable().Select(row => row.Field<int>("NOTIFICATION_GENO_ID")).Distinct().ToArray();
                    sGenoKeys = string.Join(",", arrayInput);

                    oQueryStrings = new List<string>();
                    oOutputParameters = new List<string>();

                    oOutputParameters.Add(sGenoKeys);
                    sQueryCheck = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WORKBREAKDOWNSTRUCTURE, 37, oOutputParameters);
                    oQueryStrings.Add(sQueryCheck);

                    odsDataCheck = new DataSet();
                    odsDataCheck = oDBManager.GetData(oQueryStrings, false);

                    //validate if added user notification ID exist in config table
                    if (arrayInput.Length != odsInputData.Tables["INPUT_UPDATE_TASK_GENO_USER_NOTIFICATION"].Rows.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKBREAKDOWNSTRUCTURE, MsgCode.ERR_INVALID_USER_NOTIFICATION_ID), "", -1, -1, "", 1);
                        bIsValid = false;
                    }

                    if (odsDataCheck != null && odsDataCheck.Tables.Count > 0 && odsDataCheck.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(odsDataCheck.Tables[0].Rows[0]["COUNT"].ToString(), out iDuplicateRecordCount);

                        if (arrayInput.Length != iDuplicateRecordCount)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKBREAKDOWNSTRUCTURE, MsgCode.ERR_INVALID_USER_NOTIFICATION_UPDATE), "", -1, -1, "", 1);
                            bIsValid = false;
                        }
                    }
                }

                //validate group notification
                if (odsInputData.Tables["INPUT_ADD_TASK_GENO_GROUP_NOTIFICATION"].Rows.Count > 0)
                {
                    // Anonymous types compare by value, so Distinct collapses rows that share a
                    // group code and event type. The count goes through a string into
                    // iGroupRowCount, which starts at -1 and is overwritten by the parse.
                    int iGroupRowCount = -1;
                    int.TryParse((from dr in odsInputData.Tables["INPUT_ADD_TASK_GENO_GROUP_NOTIFICATION"].AsEnumerable()
                                  select new
                                  {
                                      GROUP_CODE = dr.Field<int>("GROUP_CODE"),
                                      NOTIFICATION_EVENT_TYPE = dr.Field<int>("NOTIFICATION_EVENT_TYPE")
                                  }).Distinct().Count().ToString(), out iGroupRowCount);

                    // Unlike the other checks, a repeated group pair returns FAILED immediately,
                    // so the later group and update checks do not run. Example: (10,1), (10,1) and
                    // (11,2) give two distinct pairs against three rows.
                    if (iGroupRowCount != odsInputData.Tables["INPUT_ADD_TASK_GENO_GROUP_NOTIFICATION"].Rows.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKBREAKDOWNSTRUCTURE, MsgCode.ERR_INVALID_USER_NOTIFICATION_ID), "", -1, -1, "", 1);
                        return eReturnCode;
                    }

                    // Builds the distinct group codes, joined with commas for query 54. That
                    // query's COUNT must equal this array's length.
                    int[] arrayInput = odsInputData.Tables["INPUT_ADD_TASK_GENO_GROUP_NOTIFICATION"].AsEnumerable().Select(row => row.Field<int>("GROUP_CODE")).Distinct().ToArray();
                    sGroupCodes = string.Join(",", arrayInput);

                    IEnumerable<int> oDistinct = from alpha in odsInputData.Tables["INPUT_ADD_TASK_GENO_GROUP_NOTIFICATION"].AsEnumerable()
                                                 select alpha.Field<int>("NOTIFICATION_EVENT_TYPE");

                    int[] arrayOfInt = oDistinct.Distinct().ToArray();

                    string result_NotificationEvent = string.Join(",", arrayOfInt);

                    // Uses the same enum join as the user block: a row with an undefined event
                    // type drops out and makes the count fall short.
                    var arrValidEventRows = from alpha in odsInputData.Tables["INPUT_ADD_TASK_GENO_GROUP_NOTIFICATION"].AsEnumerable()
                                     join enu in Enum.GetValues(typeof(CEnumerator.WorkBreakdownStructure.NotificationEventType)).Cast<CEnumerator.WorkBreakdownStructure.NotificationEventType>()
                                     on alpha.Field<CEnumerator.WorkBreakdownStructure.NotificationEventType>("NOTIFICATION_EVENT_TYPE") equals enu
                                     select
                                    alpha;

                    List<string> objOfStatus = new List<string>();
                    List<string> arrOfStatus = arrValidEventRows.Select<DataRow, string>(r => r["NOTIFICATION_EVENT_TYPE"].ToString()).ToList<string>();

                    // Unlike the user conditions, no rows are filtered out here. Group codes are
                    // integers, so they go into the text without the marker token.
                    string[] arrayConditon = odsInputData.Tables["INPUT_ADD_TASK_GENO_GROUP_NOTIFICATION"].AsEnumerable().Select(row => "(GROUP_CODE = " + row.Field<int>("GROUP_CODE") + " AND NOTIFICATION_EVENT_TYPE = " + row.Field<int>("NOTIFICATION_EVENT_TYPE") + ")").Distinct().ToArray();

                    string whereClause = String.Join("OR", arrayConditon);

                    oQueryStrings = new List<string>();
                    oOutputParameters = new List<string>();

                    oOutputParameters.Add(sGroupCodes);
                    oQueryStrings.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_PROJECTGENEALOGY, 54, oOutputParameters));

                    oOutputParameters = new List<string>();
                    oOutputParameters.Add(iGenoKey.ToString());
                    oOutputParameters.Add(whereClause);

                    // Query 195 takes the genealogy key and the OR-joined group pairs. A COUNT
                    // above zero in Tables[1] means a group entry already exists.
                    oQueryStrings.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WORKBREAKDOWNSTRUCTURE, 195, oOutputParameters));

                    odsDataCheck = new DataSet();
                    odsDataCheck = oDBManager.GetData(oQueryStrings, false);

                    // validate group notifications validate if notification event type are accepted
                    if (arrOfStatus.Count != odsInputData.Tables["INPUT_ADD_TASK_GENO_GROUP_NOTIFICATION"].Rows.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKBREAKDOWNSTRUCTURE, MsgCode.ERR_INVALID_CONFIG_NOTIFICATION_EVENT_TYPE), "", -1, -1, "", 1);
                        bIsValid = false;
                    }

                    if (odsDataCheck != null && odsDataCheck.Tables.Count > 0)
                    {
                        //validate group code exist in table
                        if (odsDataCheck.Tables.Count > 0 && odsDataCheck.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(odsDataCheck.Tables[0].Rows[0]["COUNT"].ToString(), out iDuplicateRecordCount);

                            if (arrayInput.Length != iDuplicateRecordCount)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_PROJECTGENEALOGY, MsgCode.ERR_INVALID_USER_NOTIFICATION_GROUP), "", -1, -1, "", 1);
                                bIsValid = false;
                            }
                        }

                        //validate if new group notifications exist in table
                        if (odsDataCheck.Tables.Count > 1 && odsDataCheck.Tables[1].Rows.Count > 0)
                        {
                            int.TryParse(odsDataCheck.Tables[1].Rows[0]["COUNT"].ToString(), out iDuplicateRecordCount);

                            if (iDuplicateRecordCount > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKBREAKDOWNSTRUCTURE, MsgCode.ERR_INVALID_USER_NOTIFICATION_ALREADY_EXIST_GROUP), "", -1, -1, "", 1);
                                bIsValid = false;
                            }
                        }
                    }
                }

                if (odsInputData.Tables["INPUT_UPDATE_TASK_GENO_GROUP_NOTIFICATION"].Rows.Count > 0)
                {
                    // Follows the same pattern as updated users, but uses query 40. A COUNT
                    // mismatch reports message 297 with the text user group(s) as its parameter.
                    int[] arrayInput = odsInputData.Tables["INPUT_UPDATE_TASK_GENO_GROUP_NOTIFICATION"].AsEnumerable().Select(row => row.Field<int>("NOTIFICATION_GENO_ID")).Distinct().ToArray();
                    sGenoKeys = string.Join(",", arrayInput);

                    oQueryStrings = new List<string>();
                    oOutputParameters = new List<string>();

                    oOutputParameters.Add(sGenoKeys);
                    sQueryCheck = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WORKBREAKDOWNSTRUCTURE, 40, oOutputParameters);
                    oQueryStrings.Add(sQueryCheck);

                    odsDataCheck = new DataSet();
                    odsDataCheck = oDBManager.GetData(oQueryStrings, false);

                    //validate if added group notification ID exist in config table
                    if (arrayInput.Length != odsInputData.Tables["INPUT_UPDATE_TASK_GENO_GROUP_NOTIFICATION"].Rows.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_PROJECTGENEALOGY, MsgCode.ERR_INVALID_USER_NOTIFICATION_ID), "", -1, -1, "", 1);
                        bIsValid = false;
                    }

                    if (odsDataCheck != null && odsDataCheck.Tables.Count > 0 && odsDataCheck.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(odsDataCheck.Tables[0].Rows[0]["COUNT"].ToString(), out iDuplicateRecordCount);

                        if (arrayInput.Length != iDuplicateRecordCount)
                        {
                            oOutputMsg = new List<string>();
                            oOutputMsg.Add("user group(s)");
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_PROJECTGENEALOGY, 297, oOutputMsg), "", -1, -1, "", 1);
                            bIsValid = false;
                        }
                    }
                }

                // Reached only when no check returned early. A cleared bIsValid still leaves
                // FAILED.
                if (bIsValid)
                    eReturnCode = CEnumerator.ReturnCode.INPUT_DATA_IS_VALID;
            }
            catch (Exception Ex)
            {
                // Any exception, including one from a missing named table or a failed query,
                // becomes ERR_TASK_VALIDATION with the exception text, and FAILED is returned.
                oOutputMsg = new List<string>();
                oOutputMsg.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WORKBREAKDOWNSTRUCTURE, MsgCode.ERR_TASK_VALIDATION, oOutputMsg), "", -1, -1, "", 1);
            }
            finally
            {
                // Runs on every exit, including the early returns inside try, so each path that
                // logged StartFunction also logs EndFunction.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndFunction);

                oDiagnostics = null;
                oDBManager = null;
                odsParm = null;
                oOutputMsg = null;
                oSecurity = null;
                odsDataCheck = null;
            }

            return eReturnCode;
        }

        #endregion
    }
}
