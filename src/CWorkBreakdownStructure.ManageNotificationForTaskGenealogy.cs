/*
 * Saves and reads the notification settings attached to one genealogy key, for users and for
 * groups, and checks a comma-separated calendar list against the database.
 * ManageNotificationForTaskGenealogy turns six input tables into delete, insert and update
 * statements, in a fixed order, and submits them all in one ExecuteSQL call.
 * GetNotificationForTaskGenealogy runs two queries for the key and names the two result tables for
 * callers. The shared moBaton supplies the login name and client time zone and collects error
 * messages. All three methods call diagnostic MethodStart first and MethodEnd in a finally block,
 * so the two calls stay paired even on early returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Microsoft.Exchange.WebServices.Data;
using DiagnosisTrigger = Wrench_Shared.CEnumerator.DiagnosisTrigger;
using Modules = Wrench_Shared.CEnumerator.Modules;
using TimeAccuracy = Wrench_Shared.CEnumerator.TimeAccuracy;
using RuleCondition = Wrench_Shared.CEnumerator.RuleCondition;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;
using DataTypes = Wrench_Shared.CEnumerator.DBManager.DataTypes;
using DBOperators = Wrench_Shared.CEnumerator.DBManager.DBOperators;
using AnalysisType = Wrench_Shared.CEnumerator.Radar.AnalysisTypes;
using Identifiers = Wrench_Shared.CEnumerator.WorkBreakdownStructure.Identifiers;
using MessageType = Wrench_Shared.CEnumerator.MessageType;
using System.Linq;
using Wrench_FileManager;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region NOTIFICATION for Genealogy
        /// <summary>
        /// Purpose : To Manage Notification
        /// </summary>
        /// <param name="odsInputData"></param>
        /// <returns></returns>
        public ReturnCode ManageNotificationForTaskGenealogy(ref DataSet odsInputData)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            // Starts as NoResults, so every early return and every caught exception reports
            // failure; only the step just before the catch sets Successful.
            ReturnCode oReturnCode = ReturnCode.NoResults;
            DataSet odsInput = new DataSet();

            int iGenoKey = -1;
            int iNotificationId = -1;
            int iNotificationGenoId = -1;
            // osOutput is rebuilt for each statement as that statement's replacement values;
            // osBind collects every statement so they run together in one call at the end.
            List<string> osOutput = null;
            List<string> osBind = new List<string>();
            string sSet = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodStart);

                // If validation fails, the method returns NoResults before any statement is built
                // or anything touches the database.
                if (ValidateManageNotificationForTaskGenealogy(odsInputData) != ReturnCode.Successful)
                {
                    return oReturnCode;
                }

                // Only the first row of INPUT_MAIN is read. int.TryParse writes 0, not the initial
                // -1, when the value cannot be parsed, so a bad key would be stamped on every
                // inserted row as 0.
                int.TryParse(odsInputData.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);
                osBind = new List<string>();

                // User deletes are queued first, then user inserts and user updates, then the same
                // three for groups; osBind keeps that order when the statements are executed.
                if (odsInputData.Tables["INPUT_DELETE_TASK_GENO_USER_NOTIFICATION"].Rows.Count > 0)
                {
                    for (int i = 0; i < odsInputData.Tables["INPUT_DELETE_TASK_GENO_USER_NOTIFICATION"].Rows.Count; i++)
                    {
                        osOutput = new List<string>();

                        // An unparsable NOTIFICATION_GENO_ID becomes 0, and that 0 is still passed
                        // to template 2037. iNotificationGenoId is reused and overwritten on each
                        // row and in each later loop.
                        int.TryParse(odsInputData.Tables["INPUT_DELETE_TASK_GENO_USER_NOTIFICATION"].Rows[i]["NOTIFICATION_GENO_ID"].ToString(), out iNotificationGenoId);
                        osOutput.Add(iNotificationGenoId.ToString());
                        osBind.Add(CSQLManager.GetSQL(Modules.WBS, 2037, osOutput));
                    }
                }

                if (odsInputData.Tables["INPUT_ADD_TASK_GENO_USER_NOTIFICATION"].Rows.Count > 0)
                {
                    for (int j = 0; j < odsInputData.Tables["INPUT_ADD_TASK_GENO_USER_NOTIFICATION"].Rows.Count; j++)
                    {
                        // Each added row gets its own new id before its parameters are built, so
                        // three input rows use three ids.
                        iNotificationId = GetNextId(Identifiers.NOTIFICATION_GENO_ID);
                        // A fresh parameter set for each row keeps the previous row's values out
                        // of this statement.
                        odsInput = new DataSet();
                        CSQLManager.MakeParm(ref odsInput, "GENO_KEY", DataTypes.Integer, iGenoKey.ToString(), DBOperators.NA);
                        CSQLManager.MakeParm(ref odsInput, "LOGIN_NAME", DataTypes.String, odsInputData.Tables["INPUT_ADD_TASK_GENO_USER_NOTIFICATION"].Rows[j]["LOGIN_NAME"].ToString(), DBOperators.NA);
                        CSQLManager.MakeParm(ref odsInput, "NOTIFICATION_GENO_ID", DataTypes.Integer, iNotificationId.ToString(), DBOperators.NA);
                        CSQLManager.MakeParm(ref odsInput, "NOTIFICATION_EVENT_TYPE", DataTypes.Integer, odsInputData.Tables["INPUT_ADD_TASK_GENO_USER_NOTIFICATION"].Rows[j]["NOTIFICATION_EVENT_TYPE"].ToString(), DBOperators.NA);
                        CSQLManager.MakeParm(ref odsInput, "ON_EVENT", DataTypes.Integer, odsInputData.Tables["INPUT_ADD_TASK_GENO_USER_NOTIFICATION"].Rows[j]["ON_EVENT"].ToString(), DBOperators.NA);
                        CSQLManager.MakeParm(ref odsInput, "BEFORE_EVENT", DataTypes.Decimal, odsInputData.Tables["INPUT_ADD_TASK_GENO_USER_NOTIFICATION"].Rows[j]["BEFORE_EVENT"].ToString(), DBOperators.NA);
                        CSQLManager.MakeParm(ref odsInput, "AFTER_EVENT", DataTypes.Decimal, odsInputData.Tables["INPUT_ADD_TASK_GENO_USER_NOTIFICATION"].Rows[j]["AFTER_EVENT"].ToString(), DBOperators.NA);
                        CSQLManager.MakeParm(ref odsInput, "ON_DELAY_EVENT", DataTypes.Integer, odsInputData.Tables["INPUT_ADD_TASK_GENO_USER_NOTIFICATION"].Rows[j]["ON_DELAY_EVENT"].ToString(), DBOperators.NA);
                        // Both the CREATED and the LAST_EDITED audit columns come from the current
                        // login, and each timestamp column gets its own GetDate call.
                        CSQLManager.MakeParm(ref odsInput, "CREATED_BY", DataTypes.String, moBaton.msLoginName, DBOperators.NA);
                        CSQLManager.MakeParm(ref odsInput, "CREATED_ON", DataTypes.DateTime, oTools.GetDate(TimeAccuracy.Millisecond), DBOperators.NA);
                        CSQLManager.MakeParm(ref odsInput, "LAST_EDITED_BY", DataTypes.String, moBaton.msLoginName, DBOperators.NA);
                        CSQLManager.MakeParm(ref odsInput, "LAST_EDITED_ON", DataTypes.DateTime, oTools.GetDate(TimeAccuracy.Millisecond), DBOperators.NA);
                        // Builds the statement for the user notification table from the parameter
                        // set alone, with no statement template number, unlike the delete and
                        // update paths.
                        osBind.Add(CSQLManager.GetSQL("WBS_TASK_GENO_USER_NOTIFICATION", odsInput));
                    }
                }

                if (odsInputData.Tables["INPUT_UPDATE_TASK_GENO_USER_NOTIFICATION"].Rows.Count > 0)
                {
                    for (int j = 0; j < odsInputData.Tables["INPUT_UPDATE_TASK_GENO_USER_NOTIFICATION"].Rows.Count; j++)
                    {
                        // A fresh parameter set per row matters here because the row's optional
                        // columns differ from one row to the next.
                        odsInput = new DataSet();

                        //+++++++++++++++++++++++++++ FOR UPDATE ++++++++++++++++++++++
                        if (odsInputData.Tables["INPUT_UPDATE_TASK_GENO_USER_NOTIFICATION"].Rows[j]["ON_EVENT"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref odsInput, "ON_EVENT", DataTypes.Integer, odsInputData.Tables["INPUT_UPDATE_TASK_GENO_USER_NOTIFICATION"].Rows[j]["ON_EVENT"].ToString(), DBOperators.NA);
                        }
                        if (odsInputData.Tables["INPUT_UPDATE_TASK_GENO_USER_NOTIFICATION"].Rows[j]["BEFORE_EVENT"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref odsInput, "BEFORE_EVENT", DataTypes.Decimal, odsInputData.Tables["INPUT_UPDATE_TASK_GENO_USER_NOTIFICATION"].Rows[j]["BEFORE_EVENT"].ToString(), DBOperators.NA);
                        }
                        if (odsInputData.Tables["INPUT_UPDATE_TASK_GENO_USER_NOTIFICATION"].Rows[j]["AFTER_EVENT"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref odsInput, "AFTER_EVENT", DataTypes.Decimal, odsInputData.Tables["INPUT_UPDATE_TASK_GENO_USER_NOTIFICATION"].Rows[j]["AFTER_EVENT"].ToString(), DBOperators.NA);
                        }
                        if (odsInputData.Tables["INPUT_UPDATE_TASK_GENO_USER_NOTIFICATION"].Rows[j]["ON_DELAY_EVENT"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref odsInput, "ON_DELAY_EVENT", DataTypes.Integer, odsInputData.Tables["INPUT_UPDATE_TASK_GENO_USER_NOTIFICATION"].Rows[j]["ON_DELAY_EVENT"].ToString(), DBOperators.NA);
                        }
                        // The edit stamp is always added, so even a row with all four event
                        // columns null still produces an update statement.
                        CSQLManager.MakeParm(ref odsInput, "LAST_EDITED_BY", DataTypes.String, moBaton.msLoginName, DBOperators.NA);
                        CSQLManager.MakeParm(ref odsInput, "LAST_EDITED_ON", DataTypes.DateTime, oTools.GetDate(TimeAccuracy.Millisecond, true), DBOperators.NA);

                        // The SET text is formatted using the client time zone. It then becomes
                        // the first replacement value for template 1115, and the row's id becomes
                        // the second.
                        sSet = CSQLManager.GetSetStatement(moBaton.clientTimeZone, odsInput);

                        osOutput = new List<string>();

                        osOutput.Add(sSet);
                        // As with deletes, an id that cannot be parsed becomes 0 and is still sent
                        // with the update.
                        int.TryParse(odsInputData.Tables["INPUT_UPDATE_TASK_GENO_USER_NOTIFICATION"].Rows[j]["NOTIFICATION_GENO_ID"].ToString(), out iNotificationGenoId);
                        osOutput.Add(iNotificationGenoId.ToString());
                        osBind.Add(CSQLManager.GetSQL(Modules.WBS, 1115, osOutput));
                    }
                }

                // Group deletes mirror the user deletes, but use template 2038.
                if (odsInputData.Tables["INPUT_DELETE_TASK_GENO_GROUP_NOTIFICATION"].Rows.Count > 0)
                {
                    for (int i = 0; i < odsInputData.Tables["INPUT_DELETE_TASK_GENO_GROUP_NOTIFICATION"].Rows.Count; i++)
                    {
                        osOutput = new List<string>();

                        int.TryParse(odsInputData.Tables["INPUT_DELETE_TASK_GENO_GROUP_NOTIFICATION"].Rows[i]["NOTIFICATION_GENO_ID"].ToString(), out iNotificationGenoId);
                        osOutput.Add(iNotificationGenoId.ToString());
                        osBind.Add(CSQLManager.GetSQL(Modules.WBS, 2038, osOutput));
                    }
                }

                // Group inserts mirror the user inserts, with GROUP_CODE in place of LOGIN_NAME,
                // and take a new id for each row from the same identifier as the user rows.
                if (odsInputData.Tables["INPUT_ADD_TASK_GENO_GROUP_NOTIFICATION"].Rows.Count > 0)
                {
                    for (int j = 0; j < odsInputData.Tables["INPUT_ADD_TASK_GENO_GROUP_NOTIFICATION"].Rows.Count; j++)
                    {
                        iNotificationId = GetNextId(Identifiers.NOTIFICATION_GENO_ID);
                        odsInput = new DataSet();

                        CSQLManager.MakeParm(ref odsInput, "NOTIFICATION_GENO_ID", DataTypes.Integer, iNotificationId.ToString(), DBOperators.NA);
                        CSQLManager.MakeParm(ref odsInput, "GENO_KEY", DataTypes.Integer, iGenoKey.ToString(), DBOperators.NA);
                        CSQLManager.MakeParm(ref odsInput, "GROUP_CODE", DataTypes.String, odsInputData.Tables["INPUT_ADD_TASK_GENO_GROUP_NOTIFICATION"].Rows[j]["GROUP_CODE"].ToString(), DBOperators.NA);
                        CSQLManager.MakeParm(ref odsInput, "NOTIFICATION_EVENT_TYPE", DataTypes.Integer, odsInputData.Tables["INPUT_ADD_TASK_GENO_GROUP_NOTIFICATION"].Rows[j]["NOTIFICATION_EVENT_TYPE"].ToString(), DBOperators.NA);
                        CSQLManager.MakeParm(ref odsInput, "ON_EVENT", DataTypes.Integer, odsInputData.Tables["INPUT_ADD_TASK_GENO_GROUP_NOTIFICATION"].Rows[j]["ON_EVENT"].ToString(), DBOperators.NA);
                        CSQLManager.MakeParm(ref odsInput, "BEFORE_EVENT", DataTypes.Decimal, odsInputData.Tables["INPUT_ADD_TASK_GENO_GROUP_NOTIFICATION"].Rows[j]["BEFORE_EVENT"].ToString(), DBOperators.NA);
                        CSQLManager.MakeParm(ref odsInput, "AFTER_EVENT", DataTypes.Decimal, odsInputData.Tables["INPUT_ADD_TASK_GENO_GROUP_NOTIFICATION"].Rows[j]["AFTER_EVENT"].ToString(), DBOperators.NA);
                        CSQLManager.MakeParm(ref odsInput, "ON_DELAY_EVENT", DataTypes.Integer, odsInputData.Tables["INPUT_ADD_TASK_GENO_GROUP_NOTIFICATION"].Rows[j]["ON_DELAY_EVENT"].ToString(), DBOperators.NA);
                        CSQLManager.MakeParm(ref odsInput, "CREATED_BY", DataTypes.String, moBaton.msLoginName, DBOperators.NA);
                        CSQLManager.MakeParm(ref odsInput, "CREATED_ON", DataTypes.DateTime, oTools.GetDate(TimeAccuracy.Millisecond), DBOperators.NA);
                        CSQLManager.MakeParm(ref odsInput, "LAST_EDITED_BY", DataTypes.String, moBaton.msLoginName, DBOperators.NA);
                        CSQLManager.MakeParm(ref odsInput, "LAST_EDITED_ON", DataTypes.DateTime, oTools.GetDate(TimeAccuracy.Millisecond), DBOperators.NA);

                        osBind.Add(CSQLManager.GetSQL("WBS_TASK_GENO_GROUP_NOTIFICATION", odsInput));
                    }
                }

                if (odsInputData.Tables["INPUT_UPDATE_TASK_GENO_GROUP_NOTIFICATION"].Rows.Count > 0)
                {
                    for (int j = 0; j < odsInputData.Tables["INPUT_UPDATE_TASK_GENO_GROUP_NOTIFICATION"].Rows.Count; j++)
                    {
                        // Group updates follow the user update rules: DBNull columns are skipped
                        // and the edit stamp is always added.
                        odsInput = new DataSet();
                        //+++++++++++++++++++++++++++ FOR UPDATE ++++++++++++++++++++++
                        if (odsInputData.Tables["INPUT_UPDATE_TASK_GENO_GROUP_NOTIFICATION"].Rows[j]["ON_EVENT"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref odsInput, "ON_EVENT", DataTypes.Integer, odsInputData.Tables["INPUT_UPDATE_TASK_GENO_GROUP_NOTIFICATION"].Rows[j]["ON_EVENT"].ToString(), DBOperators.NA);
                        }
                        if (odsInputData.Tables["INPUT_UPDATE_TASK_GENO_GROUP_NOTIFICATION"].Rows[j]["BEFORE_EVENT"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref odsInput, "BEFORE_EVENT", DataTypes.Decimal, odsInputData.Tables["INPUT_UPDATE_TASK_GENO_GROUP_NOTIFICATION"].Rows[j]["BEFORE_EVENT"].ToString(), DBOperators.NA);
                        }
                        if (odsInputData.Tables["INPUT_UPDATE_TASK_GENO_GROUP_NOTIFICATION"].Rows[j]["AFTER_EVENT"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref odsInput, "AFTER_EVENT", DataTypes.Decimal, odsInputData.Tables["INPUT_UPDATE_TASK_GENO_GROUP_NOTIFICATION"].Rows[j]["AFTER_EVENT"].ToString(), DBOperators.NA);
                        }
                        if (odsInputData.Tables["INPUT_UPDATE_TASK_GENO_GROUP_NOTIFICATION"].Rows[j]["ON_DELAY_EVENT"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref odsInput, "ON_DELAY_EVENT", DataTypes.Integer, odsInputData.Tables["INPUT_UPDATE_TASK_GENO_GROUP_NOTIFICATION"].Rows[j]["ON_DELAY_EVENT"].ToString(), DBOperators.NA);
                        }
                        CSQLManager.MakeParm(ref odsInput, "LAST_EDITED_BY", DataTypes.String, moBaton.msLoginName, DBOperators.NA);
                        CSQLManager.MakeParm(ref odsInput, "LAST_EDITED_ON", DataTypes.DateTime, oTools.GetDate(TimeAccuracy.Millisecond, true), DBOperators.NA);

                        sSet = CSQLManager.GetSetStatement(moBaton.clientTimeZone, odsInput);

                        osOutput = new List<string>();

                        osOutput.Add(sSet);
                        int.TryParse(odsInputData.Tables["INPUT_UPDATE_TASK_GENO_GROUP_NOTIFICATION"].Rows[j]["NOTIFICATION_GENO_ID"].ToString(), out iNotificationGenoId);
                        osOutput.Add(iNotificationGenoId.ToString());
                        // The group update uses template 1116, with the same two replacement
                        // values in the same order as the user update.
                        osBind.Add(CSQLManager.GetSQL(Modules.WBS, 1116, osOutput));
                    }
                }

                // When all six input tables are empty, no database call is made, yet the method
                // still falls through to Successful.
                if (osBind.Count > 0)
                {
                    CDBManager Manager = new CDBManager(ref moBaton);

                    // Every queued statement goes in a single call. On failure, BASE message 26 is
                    // added and NoResults is returned.
                    if (Manager.ExecuteSQL(osBind) != ReturnCode.Successful)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BASE, 26));
                        return oReturnCode;
                    }
                }

                oReturnCode = ReturnCode.Successful;
            }
            catch (Exception oException)
            {
                // Any exception, such as one from a missing input table or column, is recorded as
                // its raw message, and NoResults is returned.
                moBaton.Messages.Add(oException.Message);
            }
            finally
            {
                // The finally block runs on the early returns as well, so MethodEnd is logged for
                // every exit path.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodEnd);

                oDiagnostics = null;
                odsInput = null;
                osBind = null;
                osOutput = null;
                oTools = null;
            }

            return oReturnCode;
        }

        /// <summary>
        /// Purpose  : To Get Notificaton For Task Genealogy
        /// </summary>
        /// <param name="iGenoKey"></param>
        /// <returns></returns>
        public DataSet GetNotificationForTaskGenealogy(int iGenoKey)
        {
            // No catch block here, so exceptions, including the one thrown below, reach the caller
            // after the finally block has logged MethodEnd.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet odsOutput = null;
            List<string> osReplacement = null;
            List<string> osBind = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodStart);
                CDBManager oManager = new CDBManager(ref moBaton);

                osBind = new List<string>();
                osReplacement = new List<string>();

                // The same single replacement value, the key, feeds both templates 198 and 199.
                osReplacement.Add(iGenoKey.ToString());
                osBind.Add(CSQLManager.GetSQL(Modules.WBS, 198, osReplacement));
                osBind.Add(CSQLManager.GetSQL(Modules.WBS, 199, osReplacement));

                // Both queries run through one GetData call. The code relies on the result holding
                // one table per query, in the order queued.
                odsOutput = oManager.GetData(osBind);

                // A null result or fewer than two tables throws NucleusException with BASE message
                // 26, instead of returning a partial data set.
                if (odsOutput == null || odsOutput.Tables.Count < 2)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.BASE, 26));
                }

                // Tables are renamed by position: the first query's result becomes
                // NOTIFICATION_USER and the second's becomes NOTIFICATION_GROUP, the names callers
                // look up.
                odsOutput.Tables[0].TableName = "NOTIFICATION_USER";
                odsOutput.Tables[1].TableName = "NOTIFICATION_GROUP";
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodEnd);

                oDiagnostics = null;
                osReplacement = null;
                osBind = null;
            }

            return odsOutput;
        }
        /// <summary>
        /// Purpose  : To Check whether Calendar value is valid or not
        /// </summary>
        /// <param name="sCalendar"></param>
        /// <returns></returns>
        private bool IsValidCalendar(string sCalendar)
        {
            // Returns true only when the database count matches the number of distinct
            // comma-separated entries in sCalendar; every other path returns false.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet odsOutput = null;
            List<string> osOutput = null;
            List<string> osBind = null;
            bool bValid = false;
            string sSQL = string.Empty;
            int iCount = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodStart);

                // An empty string is rejected with WBS message 2. A null string throws here
                // instead, and the catch below turns that into BASE message 1 with a false result.
                if (sCalendar.Equals(string.Empty))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WBS, 2));
                    return bValid;
                }

                CDBManager oDBManager = new CDBManager(ref moBaton);

                odsOutput = new DataSet();
                osBind = new List<string>();

                // The whole comma-separated string is passed as one replacement value to template
                // UTIL 48; it is not split first.
                osBind.Add(sCalendar.ToString());
                sSQL = CSQLManager.GetSQL(Modules.UTIL, 48, osBind);

                odsOutput = oDBManager.GetData(sSQL);

                // An empty or missing query result returns false without adding any message.
                if (odsOutput == null || odsOutput.Tables.Count <= 0 || odsOutput.Tables[0].Rows.Count <= 0)
                {
                    return bValid;
                }

                // A COUNT value that cannot be parsed becomes 0, which matches no non-empty list,
                // so the calendar is rejected.
                int.TryParse(odsOutput.Tables[0].Rows[0]["COUNT"].ToString(), out iCount);

                // Duplicate entries are collapsed before comparing. For example, "A,B,A" gives two
                // distinct entries and passes only if COUNT is 2. Split does not trim spaces, so
                // "A, B" yields "A" and " B" as separate entries.
                if(sCalendar.Split(',').Distinct().ToArray().Length != iCount)
                {
                    return bValid;
                }

                bValid = true;
            }
            catch (Exception ex)
            {
                // The exception text becomes the replacement value of BASE message 1, and bValid
                // stays false.
                osOutput = new List<string>();
                osOutput.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BASE, 1, osOutput));
            }
            finally
            {
                // MethodEnd is logged on every exit, including the early returns for empty input
                // or no rows.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodEnd);

                oDiagnostics = null;
                odsOutput = null;
                osBind = null;
                osOutput = null;
            }

            return bValid;
        }
        #endregion
    }
}
