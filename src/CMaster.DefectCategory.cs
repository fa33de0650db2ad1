/*
 * Validates and applies updates and removals of defect category records for CMaster, reporting
 * problems through the shared moBaton message list rather than by throwing. Each public operation
 * is paired with a validator: UpdateDefectCategory calls ValidateUpdateDefectCategory and
 * RemoveDefectCategory calls ValidateRemoveDefectCategory before it changes the database. The
 * validators check permissions through CSecurity and read the existing row through CDBManager.
 * Every method wraps its work in a CDiagnostics start/stop trace, turns any exception into a
 * generic error message, and returns a ReturnCode that stays Error unless every step succeeds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Master;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary>
        /// udpate Defect category.
        /// </summary>
        /// <param name="oDefectCategory">defect category property.</param>
        /// <returns>return code.</returns>
        public CEnumerator.ReturnCode ValidateUpdateDefectCategory(DefectCategory oDefectCategory)
        {
            // Returns Success only when all of these hold: the input is non-null, the login has
            // Update permission, the stored parent and defect type can be read, and, if a code is
            // supplied, the count query finds no match. Every other path leaves oReturn at Error.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            int nValue = -1;
            CEnumerator.ReturnCode oReturn = CEnumerator.ReturnCode.Error;
            CDBManager oDBManager = null;
            DataSet oDatasetResultSet = null;
            List<string> values = null;
            // Starts at -1, and any value not above 0 is sent to the count query as 0.
            int nParentDefectCategory = -1;
            DataSet odata = null;
            List<string> oQueryParam = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);
                if (oDefectCategory == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_MASTER, 2), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
                    return oReturn;
                }

                CSecurity oSecurity = new CSecurity(ref moBaton);
                // A denied check returns Error without adding any message in this method.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.Master, (int)CEnumerator.Objects.DefectCategory, CEnumerator.Masters.Security.Update, moBaton.msLoginName) != CEnumerator.SecurityAccess.Granted)
                {
                    return oReturn;
                }

                oDatasetResultSet = new DataSet();
                // The row is identified only by the input id; a null DEFECT_CATEGORY_ID turns into
                // an empty string here, because ToString on an empty nullable returns one.
                CSQLManager.MakeParm(ref oDatasetResultSet, "DEFECT_CATEGORY_ID", CEnumerator.DBManager.DataTypes.Integer, oDefectCategory.DEFECT_CATEGORY_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                // The parent id is read from the database rather than the input, so the uniqueness
                // check is scoped by the stored parent. Only an Error result stops here; other
                // non-Success codes continue with whatever value nParentDefectCategory holds.
                if (oDBManager.GetFieldValue("DEFECT_CATEGORY_MASTER", "PARENT_CATEGORY_ID", ref nParentDefectCategory, oDatasetResultSet) == CEnumerator.ReturnCode.Error)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_MASTER, 182), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
                    return oReturn;
                }

                oDatasetResultSet = new DataSet();
                CSQLManager.MakeParm(ref oDatasetResultSet, "DEFECT_CATEGORY_ID", CEnumerator.DBManager.DataTypes.Integer, oDefectCategory.DEFECT_CATEGORY_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // Unlike the parent lookup, this one fails on any result other than Success,
                // because the defect type goes into the count query with no fallback value.
                if (oDBManager.GetFieldValue("DEFECT_CATEGORY_MASTER", "DEFECT_TYPE", ref nValue, oDatasetResultSet) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_MASTER, 182), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
                    return oReturn;
                }

                // The duplicate check runs only when a code is supplied; a null or empty code
                // skips it entirely.
                if (!string.IsNullOrEmpty(oDefectCategory.CATEGORY_CODE))
                {
                    odata = new DataSet();
                    oQueryParam = new List<string>();
                    // Single quotes are doubled because the code is placed into SQL text by
                    // GetSQL; for example, A'1 becomes A''1.
                    oQueryParam.Add(oDefectCategory.CATEGORY_CODE.ToString().Replace("'", "''"));
                    // For example, a stored parent of 5 is sent as 5, while a stored 0 or the
                    // initial -1 is sent as 0.
                    oQueryParam.Add((nParentDefectCategory > 0) ? nParentDefectCategory.ToString() : (0).ToString());
                    oQueryParam.Add(nValue.ToString());
                    // Four values go to the query template in this order: code, parent, defect
                    // type, then the category's own id.
                    oQueryParam.Add(oDefectCategory.DEFECT_CATEGORY_ID.ToString());
                    odata = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_MASTER, 277, oQueryParam), false);
                    // Any COUNT whose text is not exactly 0 counts as a conflict, so 1 or 2 both
                    // block the update. A null result, no table or no rows lets the update
                    // proceed.
                    if (odata != null && odata.Tables.Count > 0 && odata.Tables[0].Rows.Count > 0 && !odata.Tables[0].Rows[0]["COUNT"].ToString().Equals("0"))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_MASTER, 178), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
                        return oReturn;
                    }
                }

                oReturn = CEnumerator.ReturnCode.Success;
            }
            catch (Exception e)
            {
                // Any exception ends here: its message is wrapped into a generic error and the
                // method returns Error.
                values = new List<string>();
                values.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_MASTER, 1, values), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
            }
            finally
            {
                // Runs on every exit, including the early returns above, so each Start trace is
                // matched by a Stop.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                oDiagnostics = null;
                oDBManager = null;
                values = null;
                oDatasetResultSet = null;
                odata = null;
                oQueryParam = null;
            }

            return oReturn;
        }

        /// <summary>
        /// udpate Defect category.
        /// </summary>
        /// <param name="oDefectCategory">defect category property.</param>
        /// <returns>return code.</returns>
        public CEnumerator.ReturnCode UpdateDefectCategory(DefectCategory oDefectCategory)
        {
            // Writes only the fields the caller set, then logs the change and adjusts the category
            // level. Success needs validation, the update statement, the optional code lookup and
            // ManageDefectCategoryLevel all to succeed.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oReturn = CEnumerator.ReturnCode.Error;
            CDBManager oDBManager = null;
            CTools oTools = null;
            DataSet oDatasetResultSet = null;
            List<string> values = null;
            List<string> query = null;
            List<string> param = null;
            string sSetStatement = string.Empty;
            // Filled either from the input code or, when that is null or empty, from the stored
            // row; it is used only in the log text.
            string sCategoryCode = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                if (oDefectCategory == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_MASTER, 2), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
                    return oReturn;
                }

                // The validator repeats the null check and also runs the permission and uniqueness
                // checks; only an Error result blocks, and its messages are already in moBaton.
                if (this.ValidateUpdateDefectCategory(oDefectCategory) == CEnumerator.ReturnCode.Error)
                {
                    return oReturn;
                }

                oDatasetResultSet = new DataSet();
                // Only non-null properties become parameters, so a null field is left out of the
                // set statement. An empty string is not null and is still added.
                if (oDefectCategory.CATEGORY_DESCRIPTION != null)
                {
                    CSQLManager.MakeParm(ref oDatasetResultSet, "CATEGORY_DESCRIPTION", CEnumerator.DBManager.DataTypes.Text, oDefectCategory.CATEGORY_DESCRIPTION.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oDefectCategory.CATEGORY_CODE != null)
                {
                    CSQLManager.MakeParm(ref oDatasetResultSet, "CATEGORY_CODE", CEnumerator.DBManager.DataTypes.Text, oDefectCategory.CATEGORY_CODE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oDefectCategory.IS_OBSOLETE != null)
                {
                    CSQLManager.MakeParm(ref oDatasetResultSet, "IS_OBSOLETE", CEnumerator.DBManager.DataTypes.Integer, oDefectCategory.IS_OBSOLETE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                // The editor and timestamp are always added, so the set statement has content even
                // when the caller changed no other field.
                CSQLManager.MakeParm(ref oDatasetResultSet, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Integer, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDatasetResultSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.Second, false), CEnumerator.DBManager.DBOperators.Equal);
                // The set statement is built with the caller's client time zone passed along with
                // the parameters.
                sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDatasetResultSet);
                param = new List<string>();
                param.Add(sSetStatement);
                // Value throws if the id is null; that exception lands in the catch and the method
                // returns Error.
                param.Add(oDefectCategory.DEFECT_CATEGORY_ID.Value.ToString());
                query = new List<string>();
                query.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_MASTER, 1054, param));
                // If ExecuteSQL does not return Success, no message is added here and Error is
                // returned.
                if (query.Count > 0 && oDBManager.ExecuteSQL(query) == CEnumerator.ReturnCode.Success)
                {
                    // A null or empty input code gives no name for the log, so the stored code is
                    // read back after the update.
                    if (string.IsNullOrEmpty(oDefectCategory.CATEGORY_CODE))
                    {
                        oDatasetResultSet = new DataSet();
                        CSQLManager.MakeParm(ref oDatasetResultSet, "DEFECT_CATEGORY_ID", CEnumerator.DBManager.DataTypes.Integer, oDefectCategory.DEFECT_CATEGORY_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        if (oDBManager.GetFieldValue("DEFECT_CATEGORY_MASTER", "CATEGORY_CODE", ref sCategoryCode, oDatasetResultSet) == CEnumerator.ReturnCode.Error)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_MASTER, 182), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
                            return oReturn;
                        }
                    }
                    else
                    {
                        sCategoryCode = oDefectCategory.CATEGORY_CODE;
                    }

                    // Logging happens before ManageDefectCategoryLevel. If the level step then
                    // fails, the update has already run and been logged, yet the method still
                    // returns Error.
                    this.LogOperation(CEnumerator.Masters.Operations.Update, (int)CEnumerator.Objects.DefectCategory, oDefectCategory.DEFECT_CATEGORY_ID.Value, "Defect category " + sCategoryCode + " has been updated.");
                    if (this.ManageDefectCategoryLevel(Convert.ToInt32(oDefectCategory.DEFECT_CATEGORY_ID), CEnumerator.Masters.Operations.Update) != CEnumerator.ReturnCode.Success)
                    {
                        return oReturn;
                    }

                    oReturn = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception e)
            {
                values = new List<string>();
                values.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_MASTER, 1, values), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                oDiagnostics = null;
                oDBManager = null;
                values = null;
                oDatasetResultSet = null;
                oTools = null;
                query = null;
            }

            return oReturn;
        }

        /// <summary>
        /// remove defect category.
        /// </summary>
        /// <param name="oDefectCategory">defect category property.</param>
        /// <returns>return code.</returns>
        public CEnumerator.ReturnCode ValidateRemoveDefectCategory(DefectCategory oDefectCategory)
        {
            // Allows removal only when the input is non-null, the login has Delete permission, and
            // the reference query does not flag the category.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oReturn = CEnumerator.ReturnCode.Error;
            CDBManager oDBManager = null;
            List<string> values = null;
            List<string> oQueryParam = null;
            DataSet odata = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);
                if (oDefectCategory == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_MASTER, 2), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
                    return oReturn;
                }

                CSecurity oSecurity = new CSecurity(ref moBaton);
                if (oSecurity.CheckSecurity(CEnumerator.Objects.Master, (int)CEnumerator.Objects.DefectCategory, CEnumerator.Masters.Security.Delete, moBaton.msLoginName) != CEnumerator.SecurityAccess.Granted)
                {
                    return oReturn;
                }

                oQueryParam = new List<string>();
                oQueryParam.Add(oDefectCategory.DEFECT_CATEGORY_ID.ToString());
                odata = new DataSet();

                // The query returns an EXIST column, and a first-row value of 1 blocks removal. A
                // value of 0, no rows or no table lets removal through; a DBNull value makes
                // Convert.ToInt32 throw into the catch.
                odata = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_REFERENCES, 56, oQueryParam), false);
                if (odata != null && odata.Tables.Count > 0 && odata.Tables[0].Rows.Count > 0 && Convert.ToInt32(odata.Tables[0].Rows[0]["EXIST"]) == 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_MASTER, 181), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
                    return oReturn;
                }

                oReturn = CEnumerator.ReturnCode.Success;
            }
            catch (Exception e)
            {
                values = new List<string>();
                values.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW_ENGINE, 1, values), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                oDiagnostics = null;
                oDBManager = null;
                values = null;
                odata = null;
                oQueryParam = null;
            }

            return oReturn;
        }

        /// <summary>
        /// remove defect category.
        /// </summary>
        /// <param name="oDefectCategory">defect category property.</param>
        /// <returns>return code.</returns>
        public CEnumerator.ReturnCode RemoveDefectCategory(DefectCategory oDefectCategory)
        {
            // Removes the category after validation, reading its code first so the log entry can
            // name it.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oReturn = CEnumerator.ReturnCode.Error;
            CDBManager oDBManager = null;
            DataSet oDatasetResultSet = null;
            List<string> values = null;
            List<string> query = null;
            List<string> param = null;
            // Holds the stored code only for the log message.
            string sCategoryCode = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);
                if (oDefectCategory == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_MASTER, 2), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
                    return oReturn;
                }

                if (this.ValidateRemoveDefectCategory(oDefectCategory) == CEnumerator.ReturnCode.Error)
                {
                    return oReturn;
                }

                param = new List<string>();
                param.Add(oDefectCategory.DEFECT_CATEGORY_ID.Value.ToString());
                query = new List<string>();
                // The removal statement is prepared here but runs only after the code lookup
                // below.
                query.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_MASTER, 2126, param));
                oDatasetResultSet = new DataSet();

                CSQLManager.MakeParm(ref oDatasetResultSet, "DEFECT_CATEGORY_ID", CEnumerator.DBManager.DataTypes.Integer, oDefectCategory.DEFECT_CATEGORY_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // The code is read before the removal statement runs, since afterwards the row may
                // no longer be readable. An Error result here aborts before anything is executed.
                if (oDBManager.GetFieldValue("DEFECT_CATEGORY_MASTER", "CATEGORY_CODE", ref sCategoryCode, oDatasetResultSet) == CEnumerator.ReturnCode.Error)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_MASTER, 182), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
                    return oReturn;
                }

                // The operation is logged only when ExecuteSQL returns Success; otherwise Error is
                // returned with no message added here.
                if (query.Count > 0 && oDBManager.ExecuteSQL(query) == CEnumerator.ReturnCode.Success)
                {
                    this.LogOperation(CEnumerator.Masters.Operations.Delete, (int)CEnumerator.Objects.DefectCategory, oDefectCategory.DEFECT_CATEGORY_ID.Value, "Defect category " + sCategoryCode + " has been removed.");
                    oReturn = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception e)
            {
                values = new List<string>();
                values.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW_ENGINE, 1, values), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                oDiagnostics = null;
                oDBManager = null;
                values = null;
                oDatasetResultSet = null;
                query = null;
            }

            return oReturn;
        }
    }
}
