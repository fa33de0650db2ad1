/*
 * Validates an update request for an existing distribution list before it is applied, recording
 * each problem as a message on the shared baton and returning SUCCESS only when no check failed.
 * It first checks the contract and that the list exists, then loads the stored type, name,
 * OBJECT_TYPE and OBJECT_ID, and writes the stored owner fields back onto the request so every
 * later check uses them. Security comes next, then name uniqueness when the type or name changes,
 * then checks on users, groups and external users whose OPERATION_ID is 0. Most failed checks only
 * clear a flag and go on, so several messages can be reported at once; a few return straight away.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Wrench_Shared;
using Wrench_Utilities;
using TSI = Wrench_Shared;
using DC = Wrench_DataContract;
using CSM = Wrench_SQLBank.CSQLManager;
using Msg = Wrench_MessageBank;
using BL = PelvaNix;
using CE = Wrench_Shared.CEnumerator;
using TU = Wrench_Utilities;
using SE = Wrench_Shared.CEnumerator;
using BT = Wrench_Shared.CEnumerator.BatonType;
using DB = Wrench_Shared.CEnumerator.DBManager;
using TR = Wrench_Shared.CEnumerator.DiagnosisTrigger;
using MS = Wrench_Shared.CEnumerator.MessageBank;
using TRC = Wrench_Shared.CEnumerator.ReturnCode;
using TRR = Wrench_Shared.CEnumerator.ResponseType;
using TR_SEC = Wrench_Shared.CEnumerator.SecurityAccess;
using TRE = Wrench_Shared.CEnumerator.SecurityResult;
using TRS = Wrench_Shared.CEnumerator.ServiceOperation;
using TRP = Wrench_Shared.CEnumerator.Project;
using System.DirectoryServices;
using System.Net.Mail;
using Wrench_DataContract.Master;
using CM = Wrench_MessageBank.CMsgManager;
using WU = Wrench_Utilities;

namespace PelvaNix
{
    /// <summary>
    /// Class for processing Master requests information
    /// </summary>
    public partial class CMaster
    {
        // Validate the distribution list update request along with its users, groups and external users
        private TRC ValidateUpdateDistributionList(DistributonList oDistributionList)
        {
            // Stays UNKNOWN on every early return and on the exception path; it becomes SUCCESS
            // only when execution reaches the end of the try block with bRetVal still true.
            TRC iRetVal = TRC.UNKNOWN;
            // Each helper is built on moBaton by reference, so they share its message list, user
            // id and login name with this method.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);

            CSecurity oSecurity = new CSecurity(ref moBaton);
            DataSet dsSQLResult = new DataSet();
            DataSet dsResourceCheck = new DataSet();
            DataSet dsUsers = new DataSet();
            DataSet dsExtUniqueCheck = new DataSet();
            // Null until a user or group check fills it as message parameters; the last user block
            // reuses it to collect login names.
            List<string> aUniqueIndexValues = null;
            List<string> strSQLParams = null;
            List<CMessage> objMsgs = new List<CMessage>();
            // Cleared by each failed check that keeps going, and read once at the end of the try
            // block to decide the result.
            Boolean bRetVal = true;
            string strUserIds = string.Empty;
            string strDLName = string.Empty;
            // Both stay -1 until the stored row has been read, and are used only after that.
            int iDLId = -1;
            int iExistingDLType = -1;
            CProjects objprjManager = null;
            try
            {
                // Paired with the DIAGNOSIS_END call in finally, which runs on every exit,
                // including the early returns.
                oDiag.WrenchDiagnosis(TR.DIAGNOSIS_START);

                // Validate the data contract object integrity
                if (!oTools.ValidateInputData(oDistributionList, ref objMsgs))
                {
                    // Messages produced by the contract validation are copied onto the baton, and
                    // the method returns UNKNOWN without running any other check.
                    if (objMsgs != null && objMsgs.Count > 0)
                        moBaton.Messages.AddRange(objMsgs);
                    return iRetVal;
                }

                // A missing request or header gives message 2 and an immediate return.
                if (oDistributionList == null || oDistributionList.dlHeader == null)
                {
                    bRetVal = false;
                    moBaton.Messages.Add(Msg.CMsgManager.GetMessage(CE.Modules.MASTER, 2));
                    return iRetVal;
                }

                // Data contract object required checks
                if (!oDistributionList.dlHeader.DL_ID.HasValue || oDistributionList.dlHeader.DL_ID < 0)
                {
                    // A DL_ID of 0 passes this test and is left to the existence lookup below.
                    bRetVal = false;
                    moBaton.Messages.Add(Msg.CMsgManager.GetMessage(CE.Modules.MASTER, 2));
                    return iRetVal;
                }

                // Validation for DL_ID
                strSQLParams = new List<string>();
                // The parameter is a SQL fragment appended to query 192; DL_ID is an int, so the
                // fragment holds only its digits, for example " AND DL_ID = 42".
                strSQLParams.Add(" AND DL_ID = " + oDistributionList.dlHeader.DL_ID.ToString());
                dsSQLResult = oDBManager.GetData(CSM.GetSQL(CE.Modules.MASTER, 192, strSQLParams), false);
                // No matching row means the list does not exist: message 412 is added and the
                // method returns.
                if (dsSQLResult == null || dsSQLResult.Tables.Count == 0 || dsSQLResult.Tables[0].Rows.Count == 0)
                {
                    bRetVal = false;
                    moBaton.Messages.Add(Msg.CMsgManager.GetMessage(CE.Modules.MASTER, 412));
                    return iRetVal;
                }

                iDLId = oDistributionList.dlHeader.DL_ID.Value;
                // Values come from the first row and are parsed from their string form; an empty
                // DL_TYPE would make Convert.ToInt32 throw, which the catch turns into message 1.
                iExistingDLType = System.Convert.ToInt32(dsSQLResult.Tables[0].Rows[0]["DL_TYPE"].ToString());
                strDLName = dsSQLResult.Tables[0].Rows[0]["DL_DESC"].ToString();
                // The request's OBJECT_TYPE and OBJECT_ID are replaced by the stored ones, so the
                // security and uniqueness checks below run against the list's stored owner rather
                // than what was sent.
                oDistributionList.dlHeader.OBJECT_TYPE = System.Convert.ToInt32(dsSQLResult.Tables[0].Rows[0]["OBJECT_TYPE"].ToString());
                oDistributionList.dlHeader.OBJECT_ID = System.Convert.ToInt32(dsSQLResult.Tables[0].Rows[0]["OBJECT_ID"].ToString());

                #region Security Validation
                // For OBJECT_TYPE 20 the stored OBJECT_ID must equal the baton's user id;
                // otherwise message 2 is added and the method returns.
                if (oDistributionList != null && ((oDistributionList.dlHeader.OBJECT_TYPE == 20) && (oDistributionList.dlHeader.OBJECT_ID != null && oDistributionList.dlHeader.OBJECT_ID != moBaton.iUserId)))
                {
                    bRetVal = false;
                    moBaton.Messages.Add(Msg.CMsgManager.GetMessage(CE.Modules.MASTER, 2));
                    return iRetVal;
                }
                else if ((oDistributionList != null && oDistributionList.dlHeader.OBJECT_TYPE == 5) && (!moBaton.msLoginName.ToUpper().Equals("ADMIN"))
                    && oSecurity.CheckSecurity(CE.Objects.PROJECT, oDistributionList.dlHeader.OBJECT_ID.Value, TRP.Security.MANAGE_PROJECT_SETTINGS, moBaton.msLoginName) != TR_SEC.AUTHORIZED)
                {
                    // For OBJECT_TYPE 5 a login named ADMIN in any letter case skips the project
                    // check; any other user must be AUTHORIZED for MANAGE_PROJECT_SETTINGS on the
                    // project OBJECT_ID, or the method returns UNKNOWN without adding a message
                    // here.
                    bRetVal = false;
                    return iRetVal;
                }
                #endregion
                //Validation on DL_TYPE
                if ((oDistributionList.dlHeader.DL_TYPE != null && oDistributionList.dlHeader.DL_TYPE != iExistingDLType) ||
                    (oDistributionList.dlHeader.DL_DESC != null && !oDistributionList.dlHeader.DL_DESC.Equals(strDLName)))
                {

                    // A null DL_TYPE counts as the stored type here. The new name must be unique among type
                    // 0 lists with the same OBJECT_TYPE and OBJECT_ID.
                    if ((oDistributionList.dlHeader.DL_TYPE ?? iExistingDLType) == 0)
                    {
                        // Reached only when the request sends a DL_TYPE or DL_DESC that differs
                        // from the stored value (a null field counts as unchanged) and the
                        // resulting type is 0.
                        dsResourceCheck = new DataSet();
                        // The DL_ID NOT_EQUALS filter leaves this list out of the count, so
                        // keeping its own name is not a clash; for example, renaming list 42 to a
                        // name already used by type 0 list 7 with the same owner gives a count of
                        // 1.
                        CSM.MakeParm(ref dsResourceCheck, "DL_DESC", DB.DataTypes.VARCHAR, oDistributionList.dlHeader.DL_DESC, DB.DBOperators.EQUALS);
                        CSM.MakeParm(ref dsResourceCheck, "OBJECT_TYPE", DB.DataTypes.NUMERIC, oDistributionList.dlHeader.OBJECT_TYPE.ToString(), DB.DBOperators.EQUALS);
                        CSM.MakeParm(ref dsResourceCheck, "OBJECT_ID", DB.DataTypes.NUMERIC, oDistributionList.dlHeader.OBJECT_ID.ToString(), DB.DBOperators.EQUALS);
                        CSM.MakeParm(ref dsResourceCheck, "DL_TYPE", DB.DataTypes.NUMERIC, 0.ToString(), DB.DBOperators.EQUALS);
                        CSM.MakeParm(ref dsResourceCheck, "DL_ID", DB.DataTypes.NUMERIC, iDLId.ToString(), DB.DBOperators.NOT_EQUALS);
                        if (oDBManager.GetRowCount("DISTRIBUTION_LIST", "DL_ID", dsResourceCheck) > 0)
                        {
                            // The failure is recorded and the later checks still run.
                            bRetVal = false;
                            moBaton.Messages.Add(Msg.CMsgManager.GetMessage(CE.Modules.MASTER, 152, aUniqueIndexValues));
                        }
                    }
                    if ((oDistributionList.dlHeader.DL_TYPE ?? iExistingDLType) == 1 && oDistributionList.dlHeader.OBJECT_TYPE == 20)
                    {
                        // For type 1 lists owned by OBJECT_TYPE 20, query 266 receives the new
                        // name (or the stored one when DL_DESC is null), the fixed values 20 and
                        // 1, and this list's id; any returned row gives message 153.
                        strSQLParams = new List<string>();
                        strSQLParams.Add(oTools.CompileSQL((oDistributionList.dlHeader.DL_DESC ?? strDLName).ToString()));
                        strSQLParams.Add(20.ToString());
                        strSQLParams.Add(1.ToString());
                        strSQLParams.Add(iDLId.ToString());
                        dsUsers = oDBManager.GetData(CSM.GetSQL(CE.Modules.MASTER, 266, strSQLParams), false);
                        if (dsUsers != null && dsUsers.Tables.Count > 0 && dsUsers.Tables[0].Rows.Count > 0)
                        {
                            bRetVal = false;
                            moBaton.Messages.Add(Msg.CMsgManager.GetMessage(CE.Modules.MASTER, 153, aUniqueIndexValues));
                        }
                    }
                    if (oDistributionList.dlHeader.OBJECT_TYPE == 5)
                    {
                        // For OBJECT_TYPE 5, whatever the resulting type, the name is compared
                        // with type 1 lists whose OBJECT_TYPE is 20, leaving out this list; no
                        // OBJECT_ID filter is applied, so a match under any owner counts.
                        dsResourceCheck = new DataSet();
                        CSM.MakeParm(ref dsResourceCheck, "DL_DESC", DB.DataTypes.VARCHAR, oDistributionList.dlHeader.DL_DESC, DB.DBOperators.EQUALS);
                        CSM.MakeParm(ref dsResourceCheck, "OBJECT_TYPE", DB.DataTypes.NUMERIC, 20.ToString(), DB.DBOperators.EQUALS);
                        CSM.MakeParm(ref dsResourceCheck, "DL_TYPE", DB.DataTypes.NUMERIC, 1.ToString(), DB.DBOperators.EQUALS);
                        CSM.MakeParm(ref dsResourceCheck, "DL_ID", DB.DataTypes.NUMERIC, iDLId.ToString(), DB.DBOperators.NOT_EQUALS);
                        if (oDBManager.GetRowCount("DISTRIBUTION_LIST", "DL_ID", dsResourceCheck) > 0)
                        {
                            bRetVal = false;
                            moBaton.Messages.Add(Msg.CMsgManager.GetMessage(CE.Modules.MASTER, 153, aUniqueIndexValues));
                        }
                    }
                }

                // Validation for USER input user list object
                if (oDistributionList.dlUsers != null)
                {
                    // Only entries with OPERATION_ID 0 are checked here; entries with any other
                    // value are skipped by every user check in this method.
                    if (oDistributionList.dlUsers.Where(x => x.OPERATION_ID == 0).Count() > 0)
                    {
                        // Ids are joined after Distinct, so users 3, 5 and 3 give "3,5", which
                        // both queries 109 and 197 receive.
                        strUserIds = string.Join(",", oDistributionList.dlUsers.Where(x => x.OPERATION_ID == 0).Select(x => x.USER_ID.ToString()).Distinct().ToList());
                        if (strUserIds.Length > 0)
                        {
                            strSQLParams = new List<string>();
                            strSQLParams.Add(strUserIds);
                            // Any row from query 109 adds message 12, whose parameter lists the
                            // returned item values in parentheses, for example "(5)".
                            dsSQLResult = oDBManager.GetData(CSM.GetSQL(CE.Modules.MASTER, 109, strSQLParams), false);
                            if (dsSQLResult != null && dsSQLResult.Tables.Count > 0 && dsSQLResult.Tables[0].Rows.Count > 0)
                            {
                                bRetVal = false;
                                aUniqueIndexValues = new List<string>();
                                aUniqueIndexValues.Add("(" + string.Join(",", dsSQLResult.Tables[0].AsEnumerable().Select(s => s.Field<int>("item").ToString()).ToArray()) + ")");
                                moBaton.Messages.Add(Msg.CMsgManager.GetMessage(CE.Modules.MASTER, 12, aUniqueIndexValues));
                            }
                            strSQLParams = new List<string>();
                            strSQLParams.Add(strUserIds);
                            strSQLParams.Add(iDLId.ToString());
                            // Query 197 receives the ids and this list's id; the USER_NAME values
                            // of any returned rows are joined with commas into message 150.
                            dsSQLResult = oDBManager.GetData(CSM.GetSQL(CE.Modules.MASTER, 197, strSQLParams), false);
                            if (dsSQLResult != null && dsSQLResult.Tables.Count > 0 && dsSQLResult.Tables[0].Rows.Count > 0)
                            {
                                bRetVal = false;
                                aUniqueIndexValues = new List<string>();
                                aUniqueIndexValues.Add(string.Join(",", dsSQLResult.Tables[0].AsEnumerable().Select(s => s.Field<String>("USER_NAME").ToString()).ToArray()) + "");
                                moBaton.Messages.Add(Msg.CMsgManager.GetMessage(CE.Modules.MASTER, 150, aUniqueIndexValues));
                            }
                        }
                    }
                    // OPERATION_ID is always 0 after the filter, so the grouping is in effect by
                    // USER_ID; two entries for user 5 form one group of 2 and add message 151
                    // once.
                    if (oDistributionList.dlUsers.Where(x => x.OPERATION_ID == 0).GroupBy(i => new { i.USER_ID, i.OPERATION_ID }).Where(g => g.Count() > 1).Select(g => g.Key).Count() > 0)
                    {
                        bRetVal = false;
                        moBaton.Messages.Add(Msg.CMsgManager.GetMessage(CE.Modules.MASTER, 151));
                    }
                }
                // Validation for Groups input group list object
                if (oDistributionList.dlGroups != null)
                {
                    if (oDistributionList.dlGroups.Where(x => x.OPERATION_ID == 0).Count() > 0)
                    {
                        // strUserIds is reused here for group codes, each passed through
                        // CompileSQL before Distinct and the comma join.
                        strUserIds = string.Join(",", oDistributionList.dlGroups.Where(x => x.OPERATION_ID == 0).Select(x => oTools.CompileSQL(x.GROUP_CODE.ToString())).Distinct().ToList());
                        if (strUserIds.Length > 0)
                        {
                            strSQLParams = new List<string>();
                            strSQLParams.Add(strUserIds);
                            // Any row from query 124 adds message 64, with the returned item
                            // values listed in parentheses.
                            dsSQLResult = oDBManager.GetData(CSM.GetSQL(CE.Modules.MASTER, 124, strSQLParams), false);
                            if (dsSQLResult != null && dsSQLResult.Tables.Count > 0 && dsSQLResult.Tables[0].Rows.Count > 0)
                            {
                                bRetVal = false;
                                aUniqueIndexValues = new List<string>();
                                aUniqueIndexValues.Add("(" + string.Join(",", dsSQLResult.Tables[0].AsEnumerable().Select(s => s.Field<int>("item").ToString()).ToArray()) + ")");
                                moBaton.Messages.Add(Msg.CMsgManager.GetMessage(CE.Modules.MASTER, 64, aUniqueIndexValues));
                            }
                            strSQLParams = new List<string>();
                            strSQLParams.Add(strUserIds);
                            strSQLParams.Add(iDLId.ToString());
                            // Any row from query 198, which also receives this list's id, adds
                            // message 151, the same message used for duplicates within the
                            // request.
                            dsSQLResult = oDBManager.GetData(CSM.GetSQL(CE.Modules.MASTER, 198, strSQLParams), false);
                            if (dsSQLResult != null && dsSQLResult.Tables.Count > 0 && dsSQLResult.Tables[0].Rows.Count > 0)
                            {
                                bRetVal = false;
                                moBaton.Messages.Add(Msg.CMsgManager.GetMessage(CE.Modules.MASTER, 151));
                            }
                        }
                    }
                    // Duplicate GROUP_CODE values among OPERATION_ID 0 entries add message 151
                    // once, however many codes repeat.
                    if (oDistributionList.dlGroups.Where(x => x.OPERATION_ID == 0).GroupBy(i => new { i.GROUP_CODE, i.OPERATION_ID }).Where(g => g.Count() > 1).Select(g => g.Key).Count() > 0)
                    {
                        bRetVal = false;
                        moBaton.Messages.Add(Msg.CMsgManager.GetMessage(CE.Modules.MASTER, 151));
                    }
                }
                // Validation for External Users input external user object
                if (oDistributionList.dlHeader.OBJECT_TYPE == 5)
                {
                    // Project-owned lists check external users by EXTERNAL_USER_ID, first for
                    // duplicates within the request and then against rows already stored for this
                    // list.
                    if (oDistributionList.dlExternalUsers != null)
                    {
                        if (oDistributionList.dlExternalUsers.Where(x => x.OPERATION_ID == 0).GroupBy(i => new { i.EXTERNAL_USER_ID, i.OPERATION_ID }).Where(g => g.Count() > 1).Select(g => g.Key).Count() > 0)
                        {
                            bRetVal = false;
                            moBaton.Messages.Add(Msg.CMsgManager.GetMessage(CE.Modules.MASTER, 151));
                        }
                        if (oDistributionList.dlExternalUsers != null && oDistributionList.dlExternalUsers.Count() > 0)
                        {
                            for (int i = 0; i < oDistributionList.dlExternalUsers.Count; i++)
                            {
                                if (oDistributionList.dlExternalUsers[i].OPERATION_ID == 0)
                                {
                                    // A new parameter DataSet is built for each entry so the
                                    // filters of the previous entry are not reused; the
                                    // DISTRIBUTION_LIST_USERS_EXTERNAL count runs once per
                                    // OPERATION_ID 0 entry.
                                    dsSQLResult = new DataSet();
                                    CSM.MakeParm(ref dsSQLResult, "DL_ID", DB.DataTypes.NUMERIC, oDistributionList.dlHeader.DL_ID.Value.ToString(), DB.DBOperators.EQUALS);
                                    CSM.MakeParm(ref dsSQLResult, "EXTERNAL_USER_ID", DB.DataTypes.NUMERIC, oDistributionList.dlExternalUsers[i].EXTERNAL_USER_ID.ToString(), DB.DBOperators.EQUALS);
                                    if (oDBManager.GetRowCount("DISTRIBUTION_LIST_USERS_EXTERNAL", "DL_ID", dsSQLResult) > 0)
                                    {
                                        bRetVal = false;
                                        strSQLParams = new List<string>();
                                        strSQLParams.Add(oDistributionList.dlExternalUsers[i].EMAIL_ID);
                                        // The entry's EMAIL_ID is the message parameter, so each
                                        // clashing entry adds its own message 149.
                                        moBaton.Messages.Add(Msg.CMsgManager.GetMessage(CE.Modules.MASTER, 149, strSQLParams));
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // For any OBJECT_TYPE other than 5 and 20, external users in the request are
                    // not checked at all.
                    if (oDistributionList.dlHeader.OBJECT_TYPE == 20 && oDistributionList.dlExternalUsers != null && oDistributionList.dlExternalUsers.Count() > 0)
                    {
                        if (oDistributionList.dlExternalUsers != null)
                        {
                            // Grouping is by exact EMAIL_ID string, so two addresses that differ
                            // only in letter case are not counted as duplicates.
                            if (oDistributionList.dlExternalUsers.Where(x => x.OPERATION_ID == 0).GroupBy(i => new { i.EMAIL_ID, i.OPERATION_ID }).Where(g => g.Count() > 1).Select(g => g.Key).Count() > 0)
                            {
                                bRetVal = false;
                                moBaton.Messages.Add(Msg.CMsgManager.GetMessage(CE.Modules.MASTER, 151));
                            }
                        }

                        // Email address uniqueness check in the distribution list
                        strSQLParams = new List<string>();
                        // Query 194 loads this list's stored external emails once; each entry
                        // below is then matched against that table in memory instead of querying
                        // again.
                        strSQLParams.Add(" AND DL.DL_ID = " + iDLId.ToString());
                        dsExtUniqueCheck = oDBManager.GetData(CSM.GetSQL(CE.Modules.MASTER, 194, strSQLParams), false);
                        // If the table is missing, message 434 is added and the loop below skips
                        // the in-memory uniqueness check.
                        if (dsExtUniqueCheck == null || dsExtUniqueCheck.Tables.Count == 0)
                        {
                            // With no table returned, message 434 is added and the in-memory email
                            // match below is skipped, while the name and email presence checks
                            // still run.
                            bRetVal = false;
                            moBaton.Messages.Add(Msg.CMsgManager.GetMessage(CE.Modules.MASTER, 434));
                        }

                        // External user info validation and duplicate check for each external email id validation
                        for (int i = 0; i < oDistributionList.dlExternalUsers.Count; i++)
                        {
                            // One entry can add several messages: 356 for an empty name, 357 for
                            // an empty email and 149 for an email already on the list.
                            if (oDistributionList.dlExternalUsers[i].OPERATION_ID == 0)
                            {
                                // Null checks                                
                                if (oDistributionList.dlExternalUsers[i].USER_NAME == null || oDistributionList.dlExternalUsers[i].USER_NAME.Length == 0)
                                {
                                    bRetVal = false;
                                    moBaton.Messages.Add(Msg.CMsgManager.GetMessage(CE.Modules.MASTER, 356));
                                }

                                if (oDistributionList.dlExternalUsers[i].EMAIL_ID == null || oDistributionList.dlExternalUsers[i].EMAIL_ID.Length == 0)
                                {
                                    bRetVal = false;
                                    moBaton.Messages.Add(Msg.CMsgManager.GetMessage(CE.Modules.MASTER, 357));
                                }

                                //Email uniqueness in the DL check
                                if (dsExtUniqueCheck != null && dsExtUniqueCheck.Tables.Count > 0 && dsExtUniqueCheck.Tables[0].Select("EMAIL_ID = '" + oTools.CompileSQL(oDistributionList.dlExternalUsers[i].EMAIL_ID) + "'").Length > 0)
                                {
                                    // The email is passed through CompileSQL and quoted inside a
                                    // DataTable.Select filter on EMAIL_ID; any match adds message
                                    // 149 with the email as its parameter.
                                    bRetVal = false;
                                    strSQLParams = new List<string>();
                                    strSQLParams.Add(oDistributionList.dlExternalUsers[i].EMAIL_ID);
                                    moBaton.Messages.Add(Msg.CMsgManager.GetMessage(CE.Modules.MASTER, 149, strSQLParams));
                                }
                            }
                        }
                    }
                }

                // Validation for USER input user list object
                if (oDistributionList.dlUsers != null && oDistributionList.dlUsers.Count() > 0)
                {
                    // This block runs after the checks above and resets aUniqueIndexValues, which
                    // from here on holds login names rather than message parameters.
                    aUniqueIndexValues = new List<string>();
                    strSQLParams = new List<string>();

                    // These ids are not deduplicated, and when no entry has OPERATION_ID 0 the
                    // string is empty and the block is skipped.
                    strUserIds = string.Join(",", oDistributionList.dlUsers.Where(x => x.OPERATION_ID == 0).Select(c => c.USER_ID.ToString()).ToArray());
                    if (strUserIds.Length > 0)
                    {
                        strSQLParams.Add(strUserIds);
                        dsUsers = new DataSet();
                        dsUsers = oDBManager.GetData(CSM.GetSQL(CE.Modules.MASTER, 196, strSQLParams), false);
                        if (dsUsers == null || dsUsers.Tables.Count == 0 || dsUsers.Tables[0].Rows.Count == 0)
                        {
                            // If query 196 returns no rows, message 237 is added and the method
                            // returns UNKNOWN at once, without any later check.
                            moBaton.Messages.Add(Msg.CMsgManager.GetMessage(CE.Modules.MASTER, 237));
                            return iRetVal;
                        }
                        // Each login name is added only once, so the project check receives a
                        // distinct list.
                        for (int i = 0; i < dsUsers.Tables[0].Rows.Count; i++)
                        {
                            if (!aUniqueIndexValues.Contains(dsUsers.Tables[0].Rows[i]["LOGIN_NAME"].ToString()))
                                aUniqueIndexValues.Add(dsUsers.Tables[0].Rows[i]["LOGIN_NAME"].ToString());
                        }
                        if (oDistributionList.dlHeader.OBJECT_TYPE == 5)
                        {
                            // For project-owned lists with a positive OBJECT_ID, IsProjectResource
                            // receives the collected logins and the project id.
                            objprjManager = new CProjects(ref moBaton);
                            if (aUniqueIndexValues != null && aUniqueIndexValues.Count > 0)
                            {
                                if (oDistributionList.dlHeader.OBJECT_ID.HasValue && oDistributionList.dlHeader.OBJECT_ID.Value > 0)
                                {
                                    if (!objprjManager.IsProjectResource(aUniqueIndexValues, oDistributionList.dlHeader.OBJECT_ID.Value))
                                    {
                                        // When the check fails, the last message on the baton,
                                        // whichever step added it, is removed before PROJECT
                                        // message 431 is added, and the method returns.
                                        moBaton.Messages.Remove(moBaton.Messages[moBaton.Messages.Count - 1]);
                                        moBaton.Messages.Add(Msg.CMsgManager.GetMessage(CE.Modules.PROJECT, 431));
                                        return iRetVal;
                                    }
                                }                                
                            }
                        }
                    }
                }
                // bRetVal is still true only when no check above recorded a failure.
                if (bRetVal)
                    iRetVal = TRC.SUCCESS;

            }
            catch (Exception ex)
            {
                // The exception text becomes the parameter of message 1; iRetVal stays UNKNOWN
                // because the SUCCESS assignment is the last statement in the try block.
                List<string> sParam = new List<string>();
                sParam.Add(ex.Message);
                moBaton.Messages.Add(Msg.CMsgManager.GetMessage(CE.Modules.MASTER, 1, sParam));
            }
            finally
            {
                // Runs after the early returns in the try block as well, so each start marker gets
                // a matching end.
                oDiag.WrenchDiagnosis(TR.DIAGNOSIS_END);
                oDiag = null;
                oDBManager = null;
                oTools = null;
                aUniqueIndexValues = null;
                oSecurity = null;
                dsSQLResult = null;
                dsUsers = null;
                dsResourceCheck = null;
                dsExtUniqueCheck = null;
            }
            // Reached after normal completion or the catch; the early returns inside the try block
            // leave the method before this line but still pass through finally.
            return iRetVal;
        }
    }
}
