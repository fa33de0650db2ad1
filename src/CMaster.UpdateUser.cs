/*
 * Applies an edit of one existing user to the user master row and its related rows, then to
 * groups, projects, roles, settings, passwords and stored files. UpdateUser validates the input
 * and reads the stored user row, then builds a list of update statements for the master row,
 * external email, plants, Windows logins and cost rows. A database transaction opens once that
 * list is built. Group changes, the queued statements, change logging, disabling, custom
 * properties, project and role updates, control settings, password resets and file uploads then
 * run in that order. The finally block commits when every step reported success and rolls back
 * otherwise. Soft failures from validation, project updates or password resets turn an otherwise
 * successful result into Failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Data;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_FileManager;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.Master;
using System.Security.Principal;
using System.Xml.Linq;
using System.DirectoryServices;
using static Wrench_Shared.CEnumerator.Masters;
using static Wrench_Shared.CEnumerator.Utilities;
using Operations = Wrench_Shared.CEnumerator.Masters.Operations;
using Modules = Wrench_Shared.CEnumerator.Modules;
using Masters = Wrench_Shared.CEnumerator.Masters;
using Identifiers = Wrench_Shared.CEnumerator.Masters.Identifiers;

namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary>
        /// Returns Success, Failure or GenericError. Every helper below is built over the shared
        /// moBaton, and user-facing messages and audit lines are collected there rather than
        /// thrown. Any early return leaves through the finally block, which decides between commit
        /// and rollback.
        /// </summary>
        public CEnumerator.ReturnCode UpdateUser(Wrench_DataContract.Master.User oUser)
        {
            // rcA is the result and stays GenericError until the very end of the try block, so
            // every early "return rcA" reports GenericError. rcRt gathers soft failures that do
            // not stop the update. rcTrans records the outcome of opening the transaction and
            // tells the finally block whether there is anything to commit or roll back.
            CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.GenericError, rcA = CEnumerator.ReturnCode.GenericError, rcRt = CEnumerator.ReturnCode.Success, rcTrans = 0;
            // All helpers share moBaton by reference, so the messages, audit changes and
            // transaction they touch are the same ones the finally block later commits or rolls
            // back.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CCustomProperties oLocalCustomProperties = new CCustomProperties(ref moBaton);
            CUtility oLocalUtils = new CUtility(ref moBaton);
            CAccessControl oLocalAccessControl = new CAccessControl(ref moBaton);
            CProjects oLocalProjects = new CProjects(ref moBaton);
            DataSet oDataSet = new DataSet(), dsEmail = new DataSet(), dsOrigin = new DataSet(), dsOldData = new DataSet(), dsOldValues = new DataSet(), dsUserGrp = new DataSet(), oParamsList = new DataSet(), dsUserNamePk = new DataSet(), dsMaster = new DataSet();
            DataSet oLocalProject = new DataSet();
            CDocument oLocalDocument = new CDocument(ref moBaton);
            DataSet oDs;
            Wrench_DataContract.CustomProperties.CustomProperty oLocalProperty = null;
            ControlSetting oControlSetting = null;
            DataRow drUpdateProject;
            DisableUser oDisable = null;
            List<string> sqlParameters, dbParams = null, lsSQLParameters = new List<string>();
            List<string> lsAudits;
            // newcount receives the stored disabled flag. intCount receives a system configuration
            // value that steers the project and role loops. Both start at -1 until read.
            int newcount = -1, userId = -1;
            int intCount = -1;
            string strLogin = string.Empty, strOrigin = string.Empty, originCode = string.Empty;
            string messageText = string.Empty;
            try
            {
                // Paired with the BizLogicExit call in the finally block, which runs on every exit
                // path.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicEntry);
                // GenericError from validation ends the call before any database read or
                // transaction. Failure only sets rcRt, so the update still runs but the final
                // result is downgraded at the end of the method.
                rc = ValidateUpdateUser(oUser);

                if (rc == CEnumerator.ReturnCode.GenericError)
                    return rcA;
                else if (rc == CEnumerator.ReturnCode.Failure)
                    rcRt = CEnumerator.ReturnCode.Failure;

                // USER_ID is nullable. Reading Value on an empty one throws
                // InvalidOperationException, which lands in the catch block and yields
                // GenericError.
                userId = oUser.userInfo.USER_ID.Value;
                dbParams = new List<string>();
                dbParams.Add(oUser.userInfo.USER_ID.ToString());
                // The stored user row is read before anything is written. If it is missing, the
                // call aborts while no transaction is open, so there is nothing to roll back.
                oDs = oDBManager.GetData(CSQLManager.GetSQL(Modules.Masters, (int)Masters.OldUserNames, dbParams), false);
                if (oDs == null || oDs.Tables.Count == 0 || oDs.Tables[0].Rows.Count == 0)//(Old user name/Login Name fails)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Masters, (int)Masters.mOldUserNamesFail, null));
                    return rcA;
                }
                // messageText keeps the stored user name; it is compared with the requested name
                // later to decide whether ResolveUserNames runs. strLogin is the stored login and
                // becomes LOGIN_NAME on the plant, authentication, project and role rows.
                messageText = oDs.Tables[0].Rows[0]["USER_NAME"].ToString();
                strLogin = oDs.Tables[0].Rows[0]["LOGIN_NAME"].ToString();

                // The stored disabled flag arrives as text. A value that is not an integer makes
                // Convert.ToInt32 throw, which ends in the catch block.
                newcount = Convert.ToInt32(oDs.Tables[0].Rows[0]["IS_USER_DISABLED"].ToString());

                // The origin lookup runs only for a positive id. The check below catches only a
                // missing table; a table with no rows reaches Rows[0], which throws and ends in
                // the catch block.
                if (oUser.userInfo.ORIGIN_ID != null && oUser.userInfo.ORIGIN_ID > 0)
                {
                    dbParams = new List<string>();
                    dbParams.Add(oUser.userInfo.ORIGIN_ID.ToString());
                    dsOrigin = oDBManager.GetData(CSQLManager.GetSQL(Modules.Masters, (int)Masters.NationalityId, dbParams), false);
                    if (dsOrigin == null || dsOrigin.Tables.Count == 0)//(Nationality get fails)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Masters, (int)Masters.mNationalityIdFail, null));
                        return rcA;
                    }
                    strOrigin = dsOrigin.Tables[0].Rows[0]["ORIGIN_STR"].ToString();
                    originCode = dsOrigin.Tables[0].Rows[0]["ORIGIN_CODE"].ToString();
                }
                // -1 means leave the file column alone. 0 means the caller sent an empty string,
                // not null, to clear the file, and the column is then written as null. For
                // example, IMAGE_FILE_URL = "" gives iImage 0, while a null URL or "a.png" leaves
                // it at -1.
                int iImage = -1, iSign = -1;
                if (oUser.userInfo.IMAGE_FILE_URL != null && oUser.userInfo.IMAGE_FILE_URL == string.Empty)
                    iImage = 0;
                if (oUser.userInfo.SIGN_FILE_URL != null && oUser.userInfo.SIGN_FILE_URL == string.Empty)
                    iSign = 0;
                // Each field that is not null adds one parameter row to oDataSet. A null field
                // adds nothing, so its column keeps its stored value.
                sqlParameters = new List<string>();
                oDataSet = new DataSet();

                if (oUser.userInfo.USER_NAME != null)
                {
                    CSQLManager.MakeParm(ref oDataSet, "USER_NAME", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.USER_NAME.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                }
                if (oUser.userInfo.ADDRESS1 != null)                
                    CSQLManager.MakeParm(ref oDataSet, "ADD1", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.ADDRESS1.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);

                if (oUser.userInfo.ADDRESS2 != null)                
                    CSQLManager.MakeParm(ref oDataSet, "ADD2", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.ADDRESS2.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);

                if (oUser.userInfo.ADDRESS3 != null)                
                    CSQLManager.MakeParm(ref oDataSet, "ADD3", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.ADDRESS3.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);                
                
                if (oUser.userInfo.ADDRESS4 != null)                
                    CSQLManager.MakeParm(ref oDataSet, "ADD4", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.ADDRESS4.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                
                if (oUser.userInfo.CITY != null)                
                    CSQLManager.MakeParm(ref oDataSet, "CITY", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.CITY.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                
                if (oUser.userInfo.PIN != null)                
                    CSQLManager.MakeParm(ref oDataSet, "PIN", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.PIN.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                
                if (oUser.userInfo.PHONE != null)                
                    CSQLManager.MakeParm(ref oDataSet, "PHONE", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.PHONE.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                
                if (oUser.userInfo.MOBILE_NO != null)                
                    CSQLManager.MakeParm(ref oDataSet, "MOBILE_NO", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.MOBILE_NO.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);

                if (oUser.userInfo.MOBILE_COUNTRY_CODE != null)                
                    CSQLManager.MakeParm(ref oDataSet, "COUNTRY_CODE", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.MOBILE_COUNTRY_CODE.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);

                // MOBILE stores the country code and number joined with no separator. For example,
                // code "44" and number "7000" give "447000"; a code with a null number gives just
                // "44".
                if (oUser.userInfo.MOBILE_NO != null || oUser.userInfo.MOBILE_COUNTRY_CODE != null)                
                    CSQLManager.MakeParm(ref oDataSet, "MOBILE", CEnumerator.DBManager.DataTypes.String, (oUser.userInfo.MOBILE_COUNTRY_CODE == null ? string.Empty : oUser.userInfo.MOBILE_COUNTRY_CODE)
                        + (oUser.userInfo.MOBILE_NO == null ? string.Empty : oUser.userInfo.MOBILE_NO), CEnumerator.DBManager.DBOperators.AssignValue);
                
                if (oUser.userInfo.FAX != null)                
                    CSQLManager.MakeParm(ref oDataSet, "FAX", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.FAX.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                
                if (oUser.userInfo.DESIGNATION != null)                
                    CSQLManager.MakeParm(ref oDataSet, "DESIGNATION", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.DESIGNATION.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                
                if (oUser.userInfo.EXTERNAL_EMAIL_ID != null)
                {
                    CSQLManager.MakeParm(ref oDataSet, "EXT_MAIL_ID", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.EXTERNAL_EMAIL_ID.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                }

                // At this point iSign can only be -1 or 0. With 0, SIGN_FILE_ID is written as
                // null; with -1, no parameter is added.
                if (iSign > 0)
                    CSQLManager.MakeParm(ref oDataSet, "SIGN_FILE_ID", CEnumerator.DBManager.DataTypes.Number, iSign.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                else if (iSign == 0)
                    CSQLManager.MakeParm(ref oDataSet, "SIGN_FILE_ID", CEnumerator.DBManager.DataTypes.Number, null, CEnumerator.DBManager.DBOperators.AssignValue);


                // An explicit IMAGE_FILE_ID takes priority over the clear marker. Only when it is
                // null does an empty image URL, with iImage at 0, set the column to null.
                if (oUser.userInfo.IMAGE_FILE_ID != null)
                    CSQLManager.MakeParm(ref oDataSet, "IMAGE_FILE_ID", CEnumerator.DBManager.DataTypes.Number, oUser.userInfo.IMAGE_FILE_ID.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                else if (iImage > 0)                
                    CSQLManager.MakeParm(ref oDataSet, "IMAGE_FILE_ID", CEnumerator.DBManager.DataTypes.Number, iImage.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                else if (iImage == 0)                
                    CSQLManager.MakeParm(ref oDataSet, "IMAGE_FILE_ID", CEnumerator.DBManager.DataTypes.Number, null, CEnumerator.DBManager.DBOperators.AssignValue);                
                
                if (oUser.userInfo.VALID_FROM != null)                
                    CSQLManager.MakeParm(ref oDataSet, "VALID_FROM", CEnumerator.DBManager.DataTypes.Date, oUser.userInfo.VALID_FROM.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);

                if (oUser.userInfo.VALID_TO != null)                
                    CSQLManager.MakeParm(ref oDataSet, "VALID_TO", CEnumerator.DBManager.DataTypes.Date, oUser.userInfo.VALID_TO.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);

                if (oUser.userInfo.WITH_VALID_FROM != null)                
                    CSQLManager.MakeParm(ref oDataSet, "WITH_VALID_FROM", CEnumerator.DBManager.DataTypes.Date, oUser.userInfo.WITH_VALID_FROM.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);

                if (oUser.userInfo.COST_PER_HR != null)                
                    CSQLManager.MakeParm(ref oDataSet, "COST_PER_HR", CEnumerator.DBManager.DataTypes.Currency, oUser.userInfo.COST_PER_HR.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                
                if (oUser.userInfo.STAFF_CODE != null)                
                    CSQLManager.MakeParm(ref oDataSet, "STAFF_CODE", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.STAFF_CODE.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);

                // Runs for any non-null ORIGIN_ID, including 0 or negative. In that case the
                // lookup above was skipped, so ORIGIN_CODE and DISPLN_CODE are written as empty
                // strings. ORIGIN_CODE takes the ORIGIN_STR column and DISPLN_CODE takes the
                // ORIGIN_CODE column.
                if (oUser.userInfo.ORIGIN_ID != null)
                {
                    CSQLManager.MakeParm(ref oDataSet, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.Number, oUser.userInfo.ORIGIN_ID.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                    CSQLManager.MakeParm(ref oDataSet, "ORIGIN_CODE", CEnumerator.DBManager.DataTypes.String, strOrigin.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                    CSQLManager.MakeParm(ref oDataSet, "DISPLN_CODE", CEnumerator.DBManager.DataTypes.String, originCode.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                }

                if (oUser.userInfo.SHORT_NAME != null)                
                    CSQLManager.MakeParm(ref oDataSet, "INITIAL", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.SHORT_NAME.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);

                if (oUser.userInfo.NATIONALITY != null)                
                    CSQLManager.MakeParm(ref oDataSet, "NATIONALITY", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.NATIONALITY.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);

                if (oUser.userInfo.IS_VIP_USER != null)                
                    CSQLManager.MakeParm(ref oDataSet, "IS_VIP_USER", CEnumerator.DBManager.DataTypes.Number, oUser.userInfo.IS_VIP_USER.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                if (oUser.userInfo.AUTHENTICATION_MODE != null)                
                    CSQLManager.MakeParm(ref oDataSet, "AUTHENTICATION_MODE", CEnumerator.DBManager.DataTypes.Number, oUser.userInfo.AUTHENTICATION_MODE.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);                
                
                // Only a value of 0 is handled here: it writes the flag and blanks DISABLED_BY and
                // DISABLED_ON. A value of 1 is left to DisableUser further down, after the queued
                // statements have run.
                if (oUser.userInfo.IS_USER_DISABLED != null)
                {
                    if (oUser.userInfo.IS_USER_DISABLED.Value == 0)
                    {
                        CSQLManager.MakeParm(ref oDataSet, "USERDISABLED", CEnumerator.DBManager.DataTypes.Number, oUser.userInfo.IS_USER_DISABLED.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                        CSQLManager.MakeParm(ref oDataSet, "DISABLED_BY", CEnumerator.DBManager.DataTypes.Number, string.Empty, CEnumerator.DBManager.DBOperators.AssignValue);
                        CSQLManager.MakeParm(ref oDataSet, "DISABLED_ON", CEnumerator.DBManager.DataTypes.Date, string.Empty, CEnumerator.DBManager.DBOperators.AssignValue);
                    }
                }

                if (oUser.userInfo.LANGUAGE != null)                
                    CSQLManager.MakeParm(ref oDataSet, "LANGUAGE", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.LANGUAGE.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);

                // The master update is queued only if at least one field produced a parameter row,
                // and the editor's login and timestamp are then appended. For example, a request
                // that sets only CITY yields a SET clause of CITY, LAST_EDITED_BY and
                // LAST_EDITED_ON. A request with no fields queues no master update at all.
                if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                {
                    CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                    CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.TimeAsSeconds), CEnumerator.DBManager.DBOperators.AssignValue);

                    dbParams = new List<string>();
                    // The UpdateUser template takes the SET clause first and the user id second;
                    // the order of dbParams must match the template's placeholders.
                    dbParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet));
                    dbParams.Add(userId.ToString());
                    sqlParameters.Add(CSQLManager.GetSQL(Modules.Masters, (int)Masters.UpdateUser, dbParams));

                    // Update Of USER_MASTER  EXT_USER_ACCOUNTS
                }
                // The external email goes into a separate statement. It is queued right after the
                // master update, so both run in the same ExecuteSQL call.
                if (oUser.userInfo.EXTERNAL_EMAIL_ID != null)
                {
                    dsEmail = new DataSet();
                    CSQLManager.MakeParm(ref dsEmail, "EMAIL", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.EXTERNAL_EMAIL_ID, CEnumerator.DBManager.DBOperators.AssignValue);
                    dbParams = new List<string>();
                    dbParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsEmail));
                    dbParams.Add(userId.ToString());
                    sqlParameters.Add(CSQLManager.GetSQL(Modules.Masters, (int)Masters.UpdateExtUserAccounts, dbParams));
                }

                // Each plant entry is handled by its OPERATION_ID. Add inserts a row through the
                // table-name form of GetSQL, Update rewrites the default flag, and Remove deletes.
                // Entries with any other operation id queue nothing.
                if (oUser.userPlants != null && oUser.userPlants.Count > 0)
                {

                    for (int j = 0; j < oUser.userPlants.Count; j++)
                    {
                        if (oUser.userPlants[j].OPERATION_ID == (int)Wrench_Shared.CEnumerator.OperationType.Add)
                        {
                            dsOldValues = new DataSet();
                            CSQLManager.MakeParm(ref dsOldValues, "USER_ID", CEnumerator.DBManager.DataTypes.Number, oUser.userInfo.USER_ID.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                            CSQLManager.MakeParm(ref dsOldValues, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, strLogin, CEnumerator.DBManager.DBOperators.AssignValue);
                            CSQLManager.MakeParm(ref dsOldValues, "PLANT_ID", CEnumerator.DBManager.DataTypes.String, oUser.userPlants[j].PLANT_ID.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                            CSQLManager.MakeParm(ref dsOldValues, "IS_DEFAULT", CEnumerator.DBManager.DataTypes.Date, oUser.userPlants[j].IS_DEFAULT.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);

                            sqlParameters.Add(CSQLManager.GetSQL("USER_PLANTS", dsOldValues));
                        }
                        else if (oUser.userPlants[j].OPERATION_ID == (int)Wrench_Shared.CEnumerator.OperationType.Update)
                        {
                            dsOldValues = new DataSet();
                            // For an Update, the user's default flag is first reset to 0 through
                            // SetDefaultPlantForUser, and then the chosen plant's flag is written.
                            // Both statements are queued in that order, so the reset runs first.
                            // These templates take the user id before the SET clause, unlike
                            // UpdateUser.
                            CSQLManager.MakeParm(ref dsOldValues, "IS_DEFAULT", CEnumerator.DBManager.DataTypes.Date, "0", CEnumerator.DBManager.DBOperators.AssignValue);
                            dbParams = new List<string>();
                            dbParams.Add(userId.ToString());
                            dbParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsOldValues));
                            sqlParameters.Add(CSQLManager.GetSQL(Modules.Masters, (int)Masters.SetDefaultPlantForUser, dbParams));

                            dsOldValues = new DataSet();
                            CSQLManager.MakeParm(ref dsOldValues, "IS_DEFAULT", CEnumerator.DBManager.DataTypes.Date, oUser.userPlants[j].IS_DEFAULT.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                            dbParams = new List<string>();
                            dbParams.Add(userId.ToString());
                            dbParams.Add(oUser.userPlants[j].PLANT_ID.ToString());
                            dbParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsOldValues));
                            sqlParameters.Add(CSQLManager.GetSQL(Modules.Masters, (int)Masters.UpdateUserPlants, dbParams));
                        }
                        else if (oUser.userPlants[j].OPERATION_ID == (int)Wrench_Shared.CEnumerator.OperationType.Remove)
                        {
                            dbParams = new List<string>();
                            dbParams.Add(userId.ToString());
                            dbParams.Add(oUser.userPlants[j].PLANT_ID.ToString());
                            sqlParameters.Add(CSQLManager.GetSQL(Modules.Masters, (int)Masters.RemoveUserPlants, dbParams));
                        }
                    }
                }

                // Windows login entries follow the same operation split. Add draws a new
                // USER_AUTHENTICATION_ID from GetNextId at the moment the statement is built,
                // still before any transaction opens. Update and Remove address an existing row by
                // the USER_AUTHENTICATION_ID the caller supplies.
                if (oUser.windowsAuthenticationList != null && oUser.windowsAuthenticationList.Count > 0)
                {
                    for (int j = 0; j < oUser.windowsAuthenticationList.Count; j++)
                    {
                        if (oUser.windowsAuthenticationList[j].OPERATION_ID == (int)Wrench_Shared.CEnumerator.OperationType.Add)
                        {
                            dsOldValues = new DataSet();
                            CSQLManager.MakeParm(ref dsOldValues, "USER_AUTHENTICATION_ID", CEnumerator.DBManager.DataTypes.Number, GetNextId(Identifiers.USER_AUTHENTICATION_MASTER).ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                            CSQLManager.MakeParm(ref dsOldValues, "USER_ID", CEnumerator.DBManager.DataTypes.Number, oUser.userInfo.USER_ID.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                            CSQLManager.MakeParm(ref dsOldValues, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, strLogin, CEnumerator.DBManager.DBOperators.AssignValue);
                            CSQLManager.MakeParm(ref dsOldValues, "WINDOWS_USER_NAME", CEnumerator.DBManager.DataTypes.String, oUser.windowsAuthenticationList[j].AD_USER_NAME.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                            CSQLManager.MakeParm(ref dsOldValues, "DOMAIN_MACID", CEnumerator.DBManager.DataTypes.String, oUser.windowsAuthenticationList[j].AD_DOMAIN_NAME.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);

                            sqlParameters.Add(CSQLManager.GetSQL("USER_AUTHENTICATION_DETAILS", dsOldValues));
                        }
                        else if (oUser.windowsAuthenticationList[j].OPERATION_ID == (int)Wrench_Shared.CEnumerator.OperationType.Update)
                        {
                            dsOldValues = new DataSet();
                            CSQLManager.MakeParm(ref dsOldValues, "WINDOWS_USER_NAME", CEnumerator.DBManager.DataTypes.String, oUser.windowsAuthenticationList[j].AD_USER_NAME.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                            CSQLManager.MakeParm(ref dsOldValues, "DOMAIN_MACID", CEnumerator.DBManager.DataTypes.String, oUser.windowsAuthenticationList[j].AD_DOMAIN_NAME.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                            dbParams = new List<string>();
                            dbParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsOldValues));
                            dbParams.Add(oUser.windowsAuthenticationList[j].USER_AUTHENTICATION_ID.ToString());
                            sqlParameters.Add(CSQLManager.GetSQL(Modules.Masters, (int)Masters.UpdateUserAuthentication, dbParams));

                        }
                        else if (oUser.windowsAuthenticationList[j].OPERATION_ID == (int)Wrench_Shared.CEnumerator.OperationType.Remove)
                        {
                            dbParams = new List<string>();
                            dbParams.Add(oUser.windowsAuthenticationList[j].USER_AUTHENTICATION_ID.ToString());
                            sqlParameters.Add(CSQLManager.GetSQL(Modules.Masters, (int)Masters.RemoveUserAuthentication, dbParams));

                        }
                    }
                }

                // Cost rows follow the same Add/Update/Remove pattern. New rows get IDs from
                // GetNextId. After the loop, an UpdateUSER_MSTR statement is queued with the user
                // ID alone.
                if (oUser.userCostDetails != null && oUser.userCostDetails.Count > 0)
                {
                    for (int j = 0; j < oUser.userCostDetails.Count; j++)
                    {
                        if (oUser.userCostDetails[j].OPERATION_ID == (int)Wrench_Shared.CEnumerator.OperationType.Add)
                        {
                            dsOldValues = new DataSet();
                            CSQLManager.MakeParm(ref dsOldValues, "USER_COST_ID", CEnumerator.DBManager.DataTypes.Number, GetNextId(Identifiers.USER_COST_DETAILS).ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                            CSQLManager.MakeParm(ref dsOldValues, "USER_ID", CEnumerator.DBManager.DataTypes.Number, oUser.userInfo.USER_ID.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                            CSQLManager.MakeParm(ref dsOldValues, "WITH_EFFECT_FROM", CEnumerator.DBManager.DataTypes.Date, oUser.userCostDetails[j].WITH_EEFECT_FROM.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                            CSQLManager.MakeParm(ref dsOldValues, "COST_INTERNAL", CEnumerator.DBManager.DataTypes.Currency, oUser.userCostDetails[j].COST_INTERNAL.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);

                            sqlParameters.Add(CSQLManager.GetSQL("USER_COST_DETAILS", dsOldValues));
                        }
                        else if (oUser.userCostDetails[j].OPERATION_ID == (int)Wrench_Shared.CEnumerator.OperationType.Update)
                        {
                            dsOldValues = new DataSet();
                            CSQLManager.MakeParm(ref dsOldValues, "WITH_EFFECT_FROM", CEnumerator.DBManager.DataTypes.Date, oUser.userCostDetails[j].WITH_EEFECT_FROM.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                            CSQLManager.MakeParm(ref dsOldValues, "COST_INTERNAL", CEnumerator.DBManager.DataTypes.String, oUser.userCostDetails[j].COST_INTERNAL.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                            dbParams = new List<string>();
                            dbParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsOldValues));
                            dbParams.Add(oUser.userCostDetails[j].USER_COST_ID.ToString());
                            sqlParameters.Add(CSQLManager.GetSQL(Modules.Masters, (int)Masters.UpdateUserCostDetails, dbParams));

                        }
                        else if (oUser.userCostDetails[j].OPERATION_ID == (int)Wrench_Shared.CEnumerator.OperationType.Remove)
                        {
                            dbParams = new List<string>();
                            dbParams.Add(oUser.userCostDetails[j].USER_COST_ID.ToString());
                            sqlParameters.Add(CSQLManager.GetSQL(Modules.Masters, (int)Masters.RemoveUserCostDetails, dbParams));

                        }
                    }
                    dbParams = new List<string>();
                    dbParams.Add(userId.ToString());
                    sqlParameters.Add(CSQLManager.GetSQL(Modules.Masters, (int)Masters.UpdateUSER_MSTR, dbParams));
                }
                // The stored master row is captured before the transaction opens and before any
                // queued statement runs. ManageLog later compares these pre-edit values with the
                // new ones.
                dsOldData = GetMasterOldData("USER_MSTR", userId, "", "");
                // The transaction opens only after all validation reads and queue building. A
                // GenericError here returns at once; because rcTrans is not Success, the finally
                // block then neither commits nor rolls back.
                rcTrans = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Transaction);
                if (rcTrans == CEnumerator.ReturnCode.GenericError)
                    return CEnumerator.ReturnCode.GenericError;

                // Group changes run after the transaction opens. A failure to read group
                // descriptions only adds a message; processing continues.
                if (oUser.userGroup != null && oUser.userGroup.Count > 0)
                {
                    dbParams = new List<string>();
                    // Group codes are sent as one comma-separated list. For example, codes 3 and 7
                    // give "3,7".
                    dbParams.Add(string.Join(",", oUser.userGroup.Select(x => x.GROUP_CODE).ToArray()));
                    dsUserGrp = oDBManager.GetData(CSQLManager.GetSQL(Modules.Masters, (int)Masters.GetUserGroupDesc, dbParams), false);
                    if (dsUserGrp == null || dsUserGrp.Tables.Count == 0 || dsUserGrp.Tables[0].Rows.Count == 0)//(Fetching User groups failed)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Masters, (int)Masters.mFetchingUserGroupfailure, null));
                    }

                    // If any group in the request is marked primary, every group of the user is
                    // reset to IS_PRIMARY 0 through its own ExecuteSQL call. That call runs
                    // immediately, so it always precedes the queued UpdateUserGroup statements
                    // that set the new primary.
                    if (oUser.userGroup.Where(x => x.IS_PRIMARY == 1).Count() > 0)
                    {
                        lsSQLParameters = new List<string>();
                        oParamsList = new DataSet();
                        CSQLManager.MakeParm(ref oParamsList, "IS_PRIMARY", CEnumerator.DBManager.DataTypes.Number, "0", CEnumerator.DBManager.DBOperators.AssignValue);
                        dbParams = new List<string>();
                        dbParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParamsList));
                        dbParams.Add(userId.ToString());
                        lsSQLParameters.Add(CSQLManager.GetSQL(Modules.Masters, (int)Masters.UpdatePrimaryUserGroup, dbParams));
                        if (oDBManager.ExecuteSQL(lsSQLParameters) != CEnumerator.ReturnCode.Success)
                        {
                            return rcA;//User group update failed
                        }
                    }
                    List<UserGroup> lstUserGroup = new List<UserGroup>();
                    // Every group entry except Update (Add, Remove or any other id) goes to
                    // ManageUsersInGroup one at a time, wrapped as a single-member group. For
                    // example, entries A Add, B Update and C Remove send A and C here; B is only
                    // considered below if it is primary.
                    lstUserGroup = oUser.userGroup.Where(x => x.OPERATION_ID != (int)Wrench_Shared.CEnumerator.OperationType.Update).ToList();
                    if (lstUserGroup != null && lstUserGroup.Count > 0)
                    {
                        for (int i = 0; i < lstUserGroup.Count; i++)
                        {
                            GroupUsersInfo oGrpUsr = new GroupUsersInfo();
                            oGrpUsr.GROUP_CODE = lstUserGroup[i].GROUP_CODE;
                            GroupUsers oUsrGrp = new GroupUsers();
                            oUsrGrp.OPERATION_ID = lstUserGroup[i].OPERATION_ID;
                            oUsrGrp.USER_ID = userId;
                            oGrpUsr.groupUsers = new List<GroupUsers>();
                            oGrpUsr.groupUsers.Add(oUsrGrp);
                            if (ManageUsersInGroup(oGrpUsr) != CEnumerator.ReturnCode.Success)
                            {
                                return rcA;//User group update failed
                            }
                        }

                    }
                    List<UserGroup> lstUserGroup1 = new List<UserGroup>();
                    // Primary groups that are not being removed get an UpdateUserGroup statement
                    // appended to sqlParameters. These run in the same ExecuteSQL call as the
                    // statements queued before the transaction.
                    lstUserGroup1 = oUser.userGroup.Where(x => x.IS_PRIMARY == 1 && x.OPERATION_ID != (int)Wrench_Shared.CEnumerator.OperationType.Remove).ToList();
                    if (lstUserGroup1 != null && lstUserGroup1.Count > 0)
                    {
                        for (int k = 0; k < lstUserGroup1.Count; k++)
                        {
                            oDataSet = new DataSet();
                            CSQLManager.MakeParm(ref oDataSet, "IS_PRIMARY", CEnumerator.DBManager.DataTypes.Number, lstUserGroup1[k].IS_PRIMARY.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                            dbParams = new List<string>();
                            dbParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet));
                            dbParams.Add(lstUserGroup1[k].GROUP_CODE.ToString());
                            dbParams.Add(userId.ToString());
                            sqlParameters.Add(CSQLManager.GetSQL(Modules.Masters, (int)Masters.UpdateUserGroup, dbParams));
                            DataTable dt = new DataTable();
                            dt = dsUserGrp.Tables[0];
                            // The description comes from the rows fetched above by matching
                            // GROUP_CODE as a number and taking the first match. If no row
                            // matches, indexing [0] throws and the method ends in the catch block.
                            String strGroupdesc = dt.Select("GROUP_CODE = " + lstUserGroup1[k].GROUP_CODE)[0]["GROUP_DESC"].ToString();
                            if (lstUserGroup1[k].IS_PRIMARY == 1)
                            {
                                // Each audit line ends with ";". The join below removes only the
                                // last one before logging.
                                moBaton.AuditChange.Add("Updated the User Group " + strGroupdesc + " as Primary User Group;");
                            }
                        }
                    }
                }

                // The queued statements, change logging and audit remark all sit inside this
                // block. A request that queued nothing skips all three and goes straight to
                // disabling and the later steps.
                if (sqlParameters.Count > 0)
                {
                    rc = oDBManager.ExecuteSQL(sqlParameters);

                    if (rc != CEnumerator.ReturnCode.Success)
                        return rcA;
                    DataTable dtAddUpdateUser = null;
                    // The new user info becomes a one-table data set named USER_MSTR. ManageLog
                    // pairs it with the pre-edit snapshot taken before the transaction.
                    dtAddUpdateUser = CUtility.CreateDataTable<UserInfo>(oUser.userInfo);
                    dtAddUpdateUser.TableName = "USER_MSTR";
                    List<string> lsSuccessParams = new List<string>();
                    lsSuccessParams.Add("sUSERMSTRSuccess");
                    dsUserNamePk.Tables.Add(dtAddUpdateUser);
                    rc = ManageLog(dsUserNamePk, dsOldData, lsSuccessParams);
                    if (rc != CEnumerator.ReturnCode.Success)
                        return rcA;

                    lsAudits = moBaton.AuditChange;
                    // Audit lines are joined with spaces and a single trailing semicolon is
                    // dropped. For example, "Updated the User Group X as Primary User Group;" and
                    // "Updated the User Group Y as Primary User Group;" become one remark ending
                    // in "Primary User Group" with no final ";".
                    String strRemark = String.Join(" ", lsAudits);
                    if (string.IsNullOrEmpty(strRemark) == false && strRemark.EndsWith(";"))
                        strRemark = strRemark.Remove(strRemark.Length - 1, 1);
                    // The remark is logged only when it is non-empty. A logging failure aborts,
                    // and the transaction is rolled back.
                    if (!string.IsNullOrEmpty(strRemark) && LogOperation(Operations.Updated, 88, userId, strRemark) != CEnumerator.ReturnCode.Success)
                    {
                        return rcA;
                    }
                }
                if (oUser.userInfo.IS_USER_DISABLED != null)
                {
                    // DisableUser runs only when the request asks for 1 and the stored flag read
                    // earlier was not already 1. For example, stored 0 and request 1 triggers it,
                    // while stored 1 and request 1 skips it.
                    if (oUser.userInfo.IS_USER_DISABLED.Value == 1 && (newcount != 1))
                    {
                        oDisable = new DisableUser();
                        oDisable.PROCESS_ID = oUser.PROCESS_ID;
                        oDisable.USER_ID = userId;


                        rc = DisableUser(oDisable);
                        if (rc != CEnumerator.ReturnCode.Success)
                            return rcA;
                    }
                }
                if (oUser.customProperty != null && oUser.customProperty.Count > 0)
                {
                    // The custom property header is keyed by the user's id with object type 20 and
                    // revision 0. Any save failure aborts the whole update.
                    oLocalProperty = new Wrench_DataContract.CustomProperties.CustomProperty();
                    oLocalProperty.PROCESS_ID = oUser.PROCESS_ID;
                    oLocalProperty.CustomPropertyHeader = new Wrench_DataContract.CustomProperties.CustomPropertyHeader();
                    oLocalProperty.CustomPropertyHeader.OBJECT_ID = oUser.userInfo.USER_ID;
                    oLocalProperty.CustomPropertyHeader.OBJECT_TYPE = 20;
                    oLocalProperty.CustomPropertyHeader.INT_REV_NO = 0;
                    oLocalProperty.CustomPropertyDetails = oUser.customProperty;

                    rc = oLocalCustomProperties.SaveCustomProperties(oLocalProperty);
                    if (rc != CEnumerator.ReturnCode.Success)
                        return rcA;
                }

                // The configuration value is read once and serves both the project loop and the
                // role loop below.
                oDBManager.GetFieldValue<int>("SYS_CONFIG", "ENABLE_ORIGIN_WISE_USER_ACCOUNT", ref intCount);
                if (oUser.userProjects != null && oUser.userProjects.Count > 0)
                {
                    for (int j = 0; j < oUser.userProjects.Count; j++)
                    {
                        // Each project entry gets a fresh schema data set and its own
                        // UpdateProject call. An entry whose operation is neither Add nor Remove
                        // adds no rows, but UpdateProject is still called. A failed UpdateProject
                        // only sets rcRt, while a missing schema aborts.
                        oLocalProject = oLocalProjects.GetSchemaUpdateProject((int)CEnumerator.CopyProjectUpdateType.Resource);
                        if (oLocalProject == null)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Masters, (int)Masters.mGettingUpdateProjectTypeschemafailure, null));
                            return rcA;
                        }

                        // The columns are added when the schema lacks them, because assigning a
                        // DataRow column that does not exist throws ArgumentException.
                        if (!oLocalProject.Tables["INPUT_MAIN"].Columns.Contains("SKIP_CUSTOM_PROPERTY"))
                        {
                            oLocalProject.Tables["INPUT_MAIN"].Columns.Add("SKIP_CUSTOM_PROPERTY", typeof(int));
                        }
                        if (intCount == 1)
                        {
                            if (!oLocalProject.Tables["INPUT_MAIN"].Columns.Contains("SKIP_SECURITY"))
                            {
                                oLocalProject.Tables["INPUT_MAIN"].Columns.Add("SKIP_SECURITY", typeof(int));
                            }
                        }

                        if (oUser.userProjects[j].OPERATION_ID == (int)Wrench_Shared.CEnumerator.OperationType.Add)
                        {
                            drUpdateProject = oLocalProject.Tables["INPUT_MAIN"].NewRow();
                            drUpdateProject["PROCESS_ID"] = 1;
                            drUpdateProject["SKIP_CUSTOM_PROPERTY"] = 1;
                            drUpdateProject["ORDER_ID"] = oUser.userProjects[j].ORDER_ID;
                            // SKIP_SECURITY is set only when the configuration value is 1 and the
                            // acting login (moBaton.msLoginName), not the edited user, already has
                            // a row in ORDER_RESOURCES for that order.
                            if (intCount == 1)
                            {
                                oDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.Number, oUser.userProjects[j].ORDER_ID.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                                CSQLManager.MakeParm(ref oDataSet, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String,moBaton.msLoginName, CEnumerator.DBManager.DBOperators.AssignValue);
                                if (oDBManager.GetRowCount("ORDER_RESOURCES", "LOGIN_NAME", oDataSet) > 0)
                                {
                                    drUpdateProject["SKIP_SECURITY"] = 1;
                                }
                            }
                            
                            oLocalProject.Tables["INPUT_MAIN"].Rows.Add(drUpdateProject);

                            // The resource row names the edited user's stored login, with both
                            // edit permissions set to 0.
                            drUpdateProject = oLocalProject.Tables["ADD_ORDER_RESOURCES"].NewRow();
                            drUpdateProject["PROCESS_ID"] = 1;
                            drUpdateProject["LOGIN_NAME"] = strLogin;
                            drUpdateProject["EDIT_WBS"] = 0;
                            drUpdateProject["EDIT_PROJECT"] = 0;


                            oLocalProject.Tables["ADD_ORDER_RESOURCES"].Rows.Add(drUpdateProject);
                        }
                        else if (oUser.userProjects[j].OPERATION_ID == (int)Wrench_Shared.CEnumerator.OperationType.Remove)
                        {
                            drUpdateProject = oLocalProject.Tables["INPUT_MAIN"].NewRow();
                            drUpdateProject["PROCESS_ID"] = 1;
                            drUpdateProject["SKIP_CUSTOM_PROPERTY"] = 1;
                            drUpdateProject["ORDER_ID"] = oUser.userProjects[j].ORDER_ID;
                            if (intCount == 1)
                            {
                                oDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.Number, oUser.userProjects[j].ORDER_ID.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                                CSQLManager.MakeParm(ref oDataSet, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.AssignValue);
                                if (oDBManager.GetRowCount("ORDER_RESOURCES", "LOGIN_NAME", oDataSet) > 0)
                                {
                                    drUpdateProject["SKIP_SECURITY"] = 1;
                                }
                            }
                            oLocalProject.Tables["INPUT_MAIN"].Rows.Add(drUpdateProject);

                            drUpdateProject = oLocalProject.Tables["REMOVE_ORDER_RESOURCES"].NewRow();
                            drUpdateProject["PROCESS_ID"] = 1;
                            drUpdateProject["LOGIN_NAME"] = strLogin;
                            oLocalProject.Tables["REMOVE_ORDER_RESOURCES"].Rows.Add(drUpdateProject);
                        }

                        // AcceptChanges marks the rows just added as unchanged before the data set
                        // is handed to UpdateProject.
                        oLocalProject.AcceptChanges();
                        if (oLocalProjects.UpdateProject(oLocalProject) != CEnumerator.ReturnCode.Success)
                            rcRt = CEnumerator.ReturnCode.Failure;
                    }
                }
                if (oUser.userConfigs != null && oUser.userConfigs.Count > 0)
                {
                    // Control settings are saved against the user's id with object type 20 and the
                    // Updated operation. Any failure aborts.
                    oControlSetting = new ControlSetting();
                    oControlSetting.PROCESS_ID = oUser.PROCESS_ID;
                    oControlSetting.oControlSettingMain = new Wrench_DataContract.Utilities.ControlSettingMain();
                    oControlSetting.oControlSettingMain.OBJECT_TYPE_ID = 20;
                    oControlSetting.oControlSettingMain.OBJECT_ID = userId;
                    oControlSetting.oControlSettingMain.OPERATION_ID = (int)CEnumerator.Masters.Operations.Updated;
                    oControlSetting.oConfig = oUser.userConfigs;
                    rc = oLocalUtils.SaveControlSettings(oControlSetting);
                    if (rc != CEnumerator.ReturnCode.Success)
                        return rcA;
                }
                // ResolveUserNames runs only when a new name was sent and it differs from the
                // stored one. Its result is not checked.
                if (oUser.userInfo.USER_NAME != null && oUser.userInfo.USER_NAME != messageText)
                {
                    oLocalUtils.ResolveUserNames(strLogin);
                }

                // Project roles follow the same per-entry pattern as projects, using the UserRoles
                // schema. The group code goes into USER_GROUP_ID of ADD_USER_ROLE or
                // REMOVE_USER_ROLE.
                if (oUser.userProjectRoles != null && oUser.userProjectRoles.Count > 0)
                {
                    for (int j = 0; j < oUser.userProjectRoles.Count; j++)
                    {
                        oLocalProject = oLocalProjects.GetSchemaUpdateProject((int)CEnumerator.CopyProjectUpdateType.UserRoles);
                        if (oLocalProject == null)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Masters, (int)Masters.mGettingUpdateProjectTypeschemafailure, null));
                            return rcA;
                        }

                        if (!oLocalProject.Tables["INPUT_MAIN"].Columns.Contains("SKIP_CUSTOM_PROPERTY"))
                        {
                            oLocalProject.Tables["INPUT_MAIN"].Columns.Add("SKIP_CUSTOM_PROPERTY", typeof(int));
                        }
                        if (intCount == 1)
                        {
                            if (!oLocalProject.Tables["INPUT_MAIN"].Columns.Contains("SKIP_SECURITY"))
                            {
                                oLocalProject.Tables["INPUT_MAIN"].Columns.Add("SKIP_SECURITY", typeof(int));
                            }
                        }
                        if (oUser.userProjectRoles[j].OPERATION_ID == (int)Wrench_Shared.CEnumerator.OperationType.Add)
                        {
                            drUpdateProject = oLocalProject.Tables["INPUT_MAIN"].NewRow();
                            drUpdateProject["PROCESS_ID"] = 1;
                            drUpdateProject["SKIP_CUSTOM_PROPERTY"] = 1;
                            drUpdateProject["ORDER_ID"] = oUser.userProjectRoles[j].ORDER_ID;
                            if (intCount == 1)
                            {
                                oDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.Number, oUser.userProjectRoles[j].ORDER_ID.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                                CSQLManager.MakeParm(ref oDataSet, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.AssignValue);
                                if (oDBManager.GetRowCount("ORDER_RESOURCES", "LOGIN_NAME", oDataSet) > 0)
                                {
                                    drUpdateProject["SKIP_SECURITY"] = 1;
                                }
                            }
                            
                            oLocalProject.Tables["INPUT_MAIN"].Rows.Add(drUpdateProject);

                            drUpdateProject = oLocalProject.Tables["ADD_USER_ROLE"].NewRow();
                            drUpdateProject["PROCESS_ID"] = 1;
                            drUpdateProject["USER_GROUP_ID"] = oUser.userProjectRoles[j].GROUP_CODE;
                            drUpdateProject["LOGIN_NAME"] = strLogin;
                            oLocalProject.Tables["ADD_USER_ROLE"].Rows.Add(drUpdateProject);
                        }
                        else if (oUser.userProjectRoles[j].OPERATION_ID == (int)Wrench_Shared.CEnumerator.OperationType.Remove)
                        {
                            drUpdateProject = oLocalProject.Tables["INPUT_MAIN"].NewRow();
                            drUpdateProject["PROCESS_ID"] = 1;
                            drUpdateProject["SKIP_CUSTOM_PROPERTY"] = 1;
                            drUpdateProject["ORDER_ID"] = oUser.userProjectRoles[j].ORDER_ID;
                            if (intCount == 1)
                            {
                                oDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.Number, oUser.userProjectRoles[j].ORDER_ID.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                                CSQLManager.MakeParm(ref oDataSet, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.AssignValue);
                                if (oDBManager.GetRowCount("ORDER_RESOURCES", "LOGIN_NAME", oDataSet) > 0)
                                {
                                    drUpdateProject["SKIP_SECURITY"] = 1;
                                }
                            }
                            
                            oLocalProject.Tables["INPUT_MAIN"].Rows.Add(drUpdateProject);

                            drUpdateProject = oLocalProject.Tables["REMOVE_USER_ROLE"].NewRow();
                            drUpdateProject["PROCESS_ID"] = 1;
                            drUpdateProject["USER_GROUP_ID"] = oUser.userProjectRoles[j].GROUP_CODE;
                            drUpdateProject["LOGIN_NAME"] = strLogin;
                            oLocalProject.Tables["REMOVE_USER_ROLE"].Rows.Add(drUpdateProject);
                        }

                        oLocalProject.AcceptChanges();
                        if (oLocalProjects.UpdateProject(oLocalProject) != CEnumerator.ReturnCode.Success)
                            rcRt = CEnumerator.ReturnCode.Failure;
                    }
                }
                // Update Input For Reset Password
                if ((oUser.userInfo.PASSWORD != null) || (oUser.userInfo.CREATE_PASSWORD_AUTOMATICALLY != null && oUser.userInfo.CREATE_PASSWORD_AUTOMATICALLY == 1))
                {
                    // Runs when a password is supplied or automatic creation is requested with the
                    // flag 1. A GenericError from ResetPassword aborts, while Failure only sets
                    // rcRt.
                    UserPassword oPwdInfo = new UserPassword();
                    oPwdInfo.PROCESS_ID = 1;
                    oPwdInfo.USER_ID = userId;
                    oPwdInfo.NEW_PASSWORD = oUser.userInfo.PASSWORD;
                    oPwdInfo.CREATE_PASSWORD_AUTOMATICALLY = oUser.userInfo.CREATE_PASSWORD_AUTOMATICALLY;
                    oPwdInfo.PASSWORD_TYPE = (int)CEnumerator.UserMasters.LoginPassword;

                    rc = ResetPassword(oPwdInfo);
                    if (rc == CEnumerator.ReturnCode.GenericError)
                        return rcA;
                    else if (rc == CEnumerator.ReturnCode.Failure)
                        rcRt = CEnumerator.ReturnCode.Failure;
                }
                if (oUser.userInfo.STAMP_PASSWORD != null)
                {
                    // The stamp password is reset separately, as the authorization password type,
                    // with the same GenericError and Failure handling as the login password.
                    UserPassword oPwdInfo = new UserPassword();
                    oPwdInfo.PROCESS_ID = 1;
                    oPwdInfo.USER_ID = userId;
                    oPwdInfo.NEW_PASSWORD = oUser.userInfo.STAMP_PASSWORD;
                    oPwdInfo.PASSWORD_TYPE = (int)CEnumerator.UserMasters.AuthorizatonPassword;

                    rc = ResetPassword(oPwdInfo);
                    if (rc == CEnumerator.ReturnCode.GenericError)
                        return rcA;
                    else if (rc == CEnumerator.ReturnCode.Failure)
                        rcRt = CEnumerator.ReturnCode.Failure;
                }
                if (oUser.userInfo.IMAGE_FILE_URL != null && oUser.userInfo.IMAGE_FILE_URL.Length > 0)
                {
                    // A non-empty URL is stored through ManageFile, which writes the resulting
                    // file id back into iImage by reference. That id feeds the final master update
                    // below.
                    if (oLocalDocument.ManageFile(CEnumerator.Document.DocumentType.UserImageFolderPath, oUser.userInfo.IMAGE_FILE_NAME, oUser.userInfo.IMAGE_FILE_URL,
                        string.Empty, 0, ref iImage, string.Empty) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Masters, (int)Masters.mUserImageUpdationFailure, null));

                        return rcA;
                    }
                }

                if (oUser.userInfo.SIGN_FILE_URL != null && oUser.userInfo.SIGN_FILE_URL.Length > 0)
                {
                    if (oLocalDocument.ManageFile(CEnumerator.Document.DocumentType.UserSignatureFolderPath, oUser.userInfo.SIGN_FILE_NAME, oUser.userInfo.SIGN_FILE_URL,
                        string.Empty, 0, ref iSign, string.Empty) != CEnumerator.ReturnCode.Success)
                    {
                        // A signature failure reports the same message as an image failure.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Masters, (int)Masters.mUserImageUpdationFailure, null));
                        return rcA;
                    }
                }

                // File ids exist only after the uploads, so they are written in a second
                // UpdateUser statement run by its own ExecuteSQL call inside the still-open
                // transaction. Only positive ids are written. For example, an upload returning 512
                // gives SET IMAGE_FILE_ID 512, while the clear marker 0 adds nothing here.
                dsMaster = new DataSet();

                if (iSign > 0)
                    CSQLManager.MakeParm(ref dsMaster, "SIGN_FILE_ID", CEnumerator.DBManager.DataTypes.Number, iSign.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);
                
                if (iImage > 0)
                    CSQLManager.MakeParm(ref dsMaster, "IMAGE_FILE_ID", CEnumerator.DBManager.DataTypes.Number, iImage.ToString(), CEnumerator.DBManager.DBOperators.AssignValue);

                if (dsMaster != null && dsMaster.Tables.Count > 0 && dsMaster.Tables[0].Rows.Count > 0)
                {
                    sqlParameters = new List<string>();
                    dbParams = new List<string>();
                    dbParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsMaster));
                    dbParams.Add(userId.ToString());
                    sqlParameters.Add(CSQLManager.GetSQL(Modules.Masters, (int)Masters.UpdateUser, dbParams));
                    if (sqlParameters.Count > 0)
                    {
                        if (oDBManager.ExecuteSQL(sqlParameters) != CEnumerator.ReturnCode.Success)
                        {
                            return rcA;
                        }
                    }
                }

                // Reached only when every step above returned without aborting. It is the sole
                // place rcA becomes Success, which is what lets the finally block commit.
                rcA = CEnumerator.ReturnCode.Success;
            }
            catch (Exception Ex)
            {
                // The exception text is passed as a message parameter. rcA is still GenericError,
                // so the finally block rolls back if the transaction had opened.
                List<string> param = new List<string>();
                param.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Masters, (int)Masters.sErrorDBManagerFailure, param));
            }
            finally
            {
                // Do transaction (Commit / RollBack)
                if (rcA == CEnumerator.ReturnCode.Success)
                {
                    // A commit is attempted only when the transaction actually opened. A commit
                    // failure is logged and turns the result into GenericError. That change
                    // reaches the caller only on the normal exit path, because early returns
                    // already fixed their value before this block ran.
                    if (rcTrans == CEnumerator.ReturnCode.Success)
                    {
                        // rcTrans is reset so it no longer reads as Success once the commit has
                        // been attempted.
                        rcTrans = 0;
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.CommitTransaction) != CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : " + nameof(UpdateUser) + "\t" + " Transaction Commit Failed", null);
                            rcA = CEnumerator.ReturnCode.GenericError;
                        }
                        // The user id is written back to the caller's object after any commit
                        // attempt.
                        oUser.userInfo.USER_ID = userId;
                    }
                }
                else
                {
                    // Any non-success result rolls back an opened transaction, including results
                    // from early returns and from the catch block.
                    if (rcTrans == CEnumerator.ReturnCode.Success)
                    {
                        rcTrans = 0;
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.RollBack) != CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : " + nameof(UpdateUser) + "\t" + " Transaction Rollback Failed", null);
                            rcA = CEnumerator.ReturnCode.GenericError;
                        }
                    }
                }

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicExit);
                // Releases the helper references and data sets once diagnostics have recorded the
                // exit.
                oDiagnostics = null;
                oDBManager = null;
                oLocalDocument = null;
                oTools = null;
                oLocalCustomProperties = null;
                oLocalUtils = null;
                sqlParameters = null;
                oLocalProperty = null;
                dsMaster = null;
                dsUserNamePk = null;
                oLocalProjects = null;
                oLocalProject = null;
                oControlSetting = null;
            }

            // Soft failures surface only when everything else succeeded. For example, a successful
            // commit with one failed UpdateProject returns Failure, while a GenericError stays
            // GenericError.
            if (rcA == CEnumerator.ReturnCode.Success && rcRt == CEnumerator.ReturnCode.Failure)
                rcA = CEnumerator.ReturnCode.Failure;
            return rcA;
        }
    }
}
