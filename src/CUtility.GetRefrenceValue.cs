/*
 * Resolves raw field values, mostly numeric ids taken from log property details, into readable
 * references by looking them up in master tables, and also supplies server date, date-time format
 * and calendar or holiday data sets. Every method follows the same pattern: it starts a
 * CDiagnostics trace, does its work inside try, and on any exception adds a system-error message
 * carrying ex.Message to moBaton.Messages instead of throwing, then ends the trace in finally.
 * GetRefrenceValue picks its lookup by field name, and riPropertyID flows both ways: several cases
 * write it, while the default case reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
    public partial class CUtility
    {
        /// <summary>
        /// Returns psValue unchanged when no case applies or a lookup fails, otherwise the
        /// looked-up text. For example, with psFieldName "UOM_ID" and psValue "5", it returns
        /// UOM_CODE of the UOM_MSTR row whose UOM_ID is 5 and sets riPropertyID to the PROPERTY_ID
        /// recorded for UOM_CODE. If an exception occurs, the value assigned so far is returned and
        /// the error is only logged.
        /// </summary>
        public string GetRefrenceValue(string psTableName, string psFieldName, string psValue, List<LogPropertyDetails> plLogPrptyDtls, ref int riPropertyID)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = new CDBManager(ref moBaton);
            List<string> oErrParams = null;
            DataSet oDS = new DataSet();
            // Seeding the result with psValue is what makes every failed or skipped lookup fall
            // back to the raw value.
            string strRefValue = psValue;
            string strRef = string.Empty;
            // -1 means no object type was found in plLogPrptyDtls, and the OBJECT_ID case stops on
            // it.
            int iObjType = -1;
            List<string> oParams = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Matching is exact and case-sensitive, so field names must arrive in upper case
                // to hit a dedicated case; anything else goes to default.
                switch (psFieldName)
                {
                    // These user-reference fields all resolve to LOGIN_NAME in USER_MSTR by
                    // USER_ID. Only a Failure return keeps the raw id; any other return code
                    // copies whatever strRef holds.
                    case "USER_ID":
                    case "SUBMITTED_BY":
                    case "APPROVED_BY":
                    case "CREATED_BY":
                    case "LAST_EDITED_BY":
                    case "RISK_OWNER":
                        oDS = new DataSet();
                        CSQLManager.MakeParm(ref oDS, "USER_ID", CEnumerator.DBManager.DataTypes.Number, psValue, CEnumerator.DBManager.DBOperators.Equals);
                        if (oDBMgr.GetFieldValue<string>("USER_MSTR", "LOGIN_NAME", ref strRef, oDS) == CEnumerator.ReturnCode.Failure)
                        {
                            break;
                        }
                        strRefValue = strRef;
                        break;

                    // The id is passed as the only parameter to a module SQL statement, and the
                    // NAMES column of the first row is used. A null result, no tables or no rows
                    // leaves the raw value.
                    case "NOTIFY_USER_ID":
                    case "ACTIONEE":
                        oParams = new List<string>();
                        oParams.Add(psValue.ToString());
                        oDS = new DataSet();
                        // The DataSet created on the previous line is replaced by what GetData
                        // returns, which may be null; the check below covers that.
                        oDS = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PS, (int)CEnumerator.PS.GetUserNamesIncGrps, oParams));
                        if (oDS == null || oDS.Tables.Count <= 0 || oDS.Tables[0].Rows.Count <= 0)
                        {
                            break;
                        }
                        strRefValue = oDS.Tables[0].Rows[0]["NAMES"].ToString();
                        break;

                    // This is a two-step lookup: first the code text, then the property id of the
                    // UOM_CODE field among OBJECT_PROPERTIES rows of the UOM object type. If the
                    // first step fails, riPropertyID is left as the caller passed it.
                    case "UOM_ID":
                        oDS = new DataSet();
                        CSQLManager.MakeParm(ref oDS, "UOM_ID", CEnumerator.DBManager.DataTypes.Number, psValue, CEnumerator.DBManager.DBOperators.Equals);
                        if (oDBMgr.GetFieldValue<string>("UOM_MSTR", "UOM_CODE", ref strRef, oDS) == CEnumerator.ReturnCode.Failure)
                        {
                            break;
                        }
                        strRefValue = strRef;
                        oDS = new DataSet();
                        CSQLManager.MakeParm(ref oDS, "FIELD_NAME", CEnumerator.DBManager.DataTypes.Text, "UOM_CODE", CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDS, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.ObjectTypes.UOM).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        // This check treats anything but Success as a miss and forces -1, while
                        // the code text already stored in strRefValue is kept.
                        if (oDBMgr.GetFieldValue<int>("OBJECT_PROPERTIES", "PROPERTY_ID", ref riPropertyID, oDS) != CEnumerator.ReturnCode.Success)
                        {
                            riPropertyID = -1;
                        }
                        break;

                    // This case follows the UOM pattern, but the property lookup filters on
                    // FIELD_NAME alone, with no OBJECT_TYPE parameter.
                    case "ORDER_ID":
                        oDS = new DataSet();
                        CSQLManager.MakeParm(ref oDS, "ORDER_ID", CEnumerator.DBManager.DataTypes.Number, psValue, CEnumerator.DBManager.DBOperators.Equals);
                        if (oDBMgr.GetFieldValue<string>("ORDER_MASTER", "ORDER_NO", ref strRef, oDS) == CEnumerator.ReturnCode.Failure)
                        {
                            break;
                        }
                        strRefValue = strRef;
                        oDS = new DataSet();
                        CSQLManager.MakeParm(ref oDS, "FIELD_NAME", CEnumerator.DBManager.DataTypes.Text, "ORDER_NO", CEnumerator.DBManager.DBOperators.Equals);
                        if (oDBMgr.GetFieldValue<int>("OBJECT_PROPERTIES", "PROPERTY_ID", ref riPropertyID, oDS) != CEnumerator.ReturnCode.Success)
                        {
                            riPropertyID = -1;
                        }
                        break;

                    // This case resolves to COMMITMENT_REF_NO, then sets riPropertyID from the
                    // OBJECT_PROPERTIES row for that field name, or -1 if none is found.
                    case "COMMITMENT_ID":
                        oDS = new DataSet();
                        CSQLManager.MakeParm(ref oDS, "COMMITMENT_ID", CEnumerator.DBManager.DataTypes.Number, psValue, CEnumerator.DBManager.DBOperators.Equals);
                        if (oDBMgr.GetFieldValue<string>("COST_COMMITMENT", "COMMITMENT_REF_NO", ref strRef, oDS) == CEnumerator.ReturnCode.Failure)
                        {
                            break;
                        }
                        strRefValue = strRef;
                        oDS = new DataSet();
                        CSQLManager.MakeParm(ref oDS, "FIELD_NAME", CEnumerator.DBManager.DataTypes.Text, "COMMITMENT_REF_NO", CEnumerator.DBManager.DBOperators.Equals);
                        if (oDBMgr.GetFieldValue<int>("OBJECT_PROPERTIES", "PROPERTY_ID", ref riPropertyID, oDS) != CEnumerator.ReturnCode.Success)
                        {
                            riPropertyID = -1;
                        }
                        break;

                    // This case resolves to BOQ_ITEM_CODE, then sets riPropertyID from
                    // OBJECT_PROPERTIES by field name, falling back to -1.
                    case "BOQ_ITEM_ID":
                        oDS = new DataSet();
                        CSQLManager.MakeParm(ref oDS, "BOQ_ITEM_ID", CEnumerator.DBManager.DataTypes.Number, psValue, CEnumerator.DBManager.DBOperators.Equals);
                        if (oDBMgr.GetFieldValue<string>("BOQ_ITEM_DTL", "BOQ_ITEM_CODE", ref strRef, oDS) == CEnumerator.ReturnCode.Failure)
                        {
                            break;
                        }
                        strRefValue = strRef;
                        oDS = new DataSet();
                        CSQLManager.MakeParm(ref oDS, "FIELD_NAME", CEnumerator.DBManager.DataTypes.Text, "BOQ_ITEM_CODE", CEnumerator.DBManager.DBOperators.Equals);
                        if (oDBMgr.GetFieldValue<int>("OBJECT_PROPERTIES", "PROPERTY_ID", ref riPropertyID, oDS) != CEnumerator.ReturnCode.Success)
                        {
                            riPropertyID = -1;
                        }
                        break;

                    // This case resolves to RISK_CATEGORY_CODE and sets riPropertyID the same way
                    // as the cases above.
                    case "RISK_CATEGORY_ID":
                        oDS = new DataSet();
                        CSQLManager.MakeParm(ref oDS, "RISK_CATEGORY_ID", CEnumerator.DBManager.DataTypes.Number, psValue, CEnumerator.DBManager.DBOperators.Equals);
                        if (oDBMgr.GetFieldValue<string>("RISK_CATEGORY_MASTER", "RISK_CATEGORY_CODE", ref strRef, oDS) == CEnumerator.ReturnCode.Failure)
                        {
                            break;
                        }
                        strRefValue = strRef;
                        oDS = new DataSet();
                        CSQLManager.MakeParm(ref oDS, "FIELD_NAME", CEnumerator.DBManager.DataTypes.Text, "RISK_CATEGORY_CODE", CEnumerator.DBManager.DBOperators.Equals);
                        if (oDBMgr.GetFieldValue<int>("OBJECT_PROPERTIES", "PROPERTY_ID", ref riPropertyID, oDS) != CEnumerator.ReturnCode.Success)
                        {
                            riPropertyID = -1;
                        }
                        break;

                    // This case resolves to RISK_SOURCE_CODE and sets riPropertyID the same way,
                    // with -1 when the property row is missing.
                    case "RISK_SOURCE_ID":
                        oDS = new DataSet();
                        CSQLManager.MakeParm(ref oDS, "RISK_SOURCE_ID", CEnumerator.DBManager.DataTypes.Number, psValue, CEnumerator.DBManager.DBOperators.Equals);
                        if (oDBMgr.GetFieldValue<string>("RISK_SOURCE_MASTER", "RISK_SOURCE_CODE", ref strRef, oDS) == CEnumerator.ReturnCode.Failure)
                        {
                            break;
                        }
                        strRefValue = strRef;
                        oDS = new DataSet();
                        CSQLManager.MakeParm(ref oDS, "FIELD_NAME", CEnumerator.DBManager.DataTypes.Text, "RISK_SOURCE_CODE", CEnumerator.DBManager.DBOperators.Equals);
                        if (oDBMgr.GetFieldValue<int>("OBJECT_PROPERTIES", "PROPERTY_ID", ref riPropertyID, oDS) != CEnumerator.ReturnCode.Success)
                        {
                            riPropertyID = -1;
                        }
                        break;

                    // This case uses the PG module statement with the id as its single parameter
                    // and reads NAMES from the first row; empty or null results keep the raw
                    // value.
                    case "BUDGET_LINEITEM_ID":
                        oParams = new List<string>();
                        oParams.Add(psValue.ToString());
                        oDS = new DataSet();
                        oDS = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PG, (int)CEnumerator.PG.GetBISCode, oParams));
                        if (oDS == null || oDS.Tables.Count <= 0 || oDS.Tables[0].Rows.Count <= 0)
                        {
                            break;
                        }
                        strRefValue = oDS.Tables[0].Rows[0]["NAMES"].ToString();
                        break;

                    // This case is the same single-parameter PG statement pattern as the budget
                    // line item, using a different statement.
                    case "TASK_ID":
                        oParams = new List<string>();
                        oParams.Add(psValue.ToString());
                        oDS = new DataSet();
                        oDS = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PG, (int)CEnumerator.PG.GetTaskNameCode, oParams));
                        if (oDS == null || oDS.Tables.Count <= 0 || oDS.Tables[0].Rows.Count <= 0)
                        {
                            break;
                        }
                        strRefValue = oDS.Tables[0].Rows[0]["NAMES"].ToString();
                        break;

                    // An object id alone does not say which table it belongs to, so the companion
                    // OBJECT_TYPE entry in plLogPrptyDtls, matched case-insensitively, decides. A
                    // null FIELD_NAME or a non-numeric value makes this throw; the catch below
                    // logs it and the raw value is returned.
                    case "OBJECT_ID":
                        if (plLogPrptyDtls != null && plLogPrptyDtls.Count > 0 && plLogPrptyDtls.Where(x => x.FIELD_NAME.ToUpper() == "OBJECT_TYPE").Count() > 0)
                        {
                            List<LogPropertyDetails> objList = plLogPrptyDtls.Where(x => x.FIELD_NAME.ToUpper() == "OBJECT_TYPE").ToList();
                            if (objList != null && objList.Count > 0)
                            {
                                // OLD_VALUE wins over NEW_VALUE. For example, OLD_VALUE "3" with
                                // NEW_VALUE "7" gives iObjType 3, and NEW_VALUE is read only when
                                // OLD_VALUE is null.
                                if (objList[0].OLD_VALUE != null)
                                {
                                    iObjType = Convert.ToInt32(objList[0].OLD_VALUE);
                                }
                                else if (objList[0].NEW_VALUE != null)
                                {
                                    iObjType = Convert.ToInt32(objList[0].NEW_VALUE);
                                }
                            }
                        }

                        if (iObjType == -1)
                        {
                            break;
                        }

                        // Only Documents and File types are handled; any other type number falls
                        // through and leaves the raw value.
                        switch (iObjType)
                        {
                            case (int)CEnumerator.ObjectTypes.Documents:
                                oDS = new DataSet();
                                // The id is matched against the IDOC_ID column of DOC_INFO, and
                                // DOC_NO is returned.
                                CSQLManager.MakeParm(ref oDS, "IDOC_ID", CEnumerator.DBManager.DataTypes.Number, psValue, CEnumerator.DBManager.DBOperators.Equals);
                                if (oDBMgr.GetFieldValue<string>("DOC_INFO", "DOC_NO", ref strRef, oDS) == CEnumerator.ReturnCode.Failure)
                                {
                                    break;
                                }
                                strRefValue = strRef;
                                break;

                            case (int)CEnumerator.ObjectTypes.File:
                                oDS = new DataSet();
                                // The id is matched against FILE_ID in FILE_INDEX, and
                                // ORIGINAL_F_NAME is returned.
                                CSQLManager.MakeParm(ref oDS, "FILE_ID", CEnumerator.DBManager.DataTypes.Number, psValue, CEnumerator.DBManager.DBOperators.Equals);
                                if (oDBMgr.GetFieldValue<string>("FILE_INDEX", "ORIGINAL_F_NAME", ref strRef, oDS) == CEnumerator.ReturnCode.Failure)
                                {
                                    break;
                                }
                                strRefValue = strRef;
                                break;
                        }
                        break;

                    // For fields with no dedicated case, riPropertyID is an input supplied by the
                    // caller. If OBJECT_PROPERTIES_LOV holds any rows for that property, psValue
                    // is translated to the DESCRIPTION whose PROPERTY_VALUE matches; otherwise the
                    // raw value is kept.
                    default:
                        oDS = new DataSet();
                        CSQLManager.MakeParm(ref oDS, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.Number, riPropertyID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        if (oDBMgr.GetRowCount("OBJECT_PROPERTIES_LOV", "DESCRIPTION", oDS) > 0)
                        {
                            // A fresh DataSet is built so the lookup carries both PROPERTY_ID and
                            // PROPERTY_VALUE rather than reusing the single-filter set from the
                            // count. PROPERTY_VALUE is typed Number, so psValue must be numeric
                            // text here.
                            oDS = new DataSet();
                            CSQLManager.MakeParm(ref oDS, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.Number, riPropertyID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref oDS, "PROPERTY_VALUE", CEnumerator.DBManager.DataTypes.Number, psValue, CEnumerator.DBManager.DBOperators.Equals);
                            // Only Success replaces the value; a property that has a list but no
                            // entry for this value keeps psValue.
                            if (oDBMgr.GetFieldValue<string>("OBJECT_PROPERTIES_LOV", "DESCRIPTION", ref strRef, oDS) == CEnumerator.ReturnCode.Success)
                            {
                                strRefValue = strRef;
                            }
                        }
                        else
                        {
                            strRefValue = psValue;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors are reported through moBaton.Messages only, so callers must inspect that
                // list; the return value alone cannot show a failure.
                oErrParams = new List<string>();
                oErrParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PS, CEnumerator.MSG.SYSTEM_ERR_OCCURRED__ERR_MSG_0, oErrParams, (int)CEnumerator.LogType.Error));
            }
            finally
            {

                // This runs on every path, including after an exception, so each Start trace is
                // paired with an End.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;

                oErrParams = null;
            }
            return strRefValue;
        }

        /// <summary>
        /// Builds a DataResponse whose DataList entry "SERVER_INFO" holds one row of two fields:
        /// SERVER_DATE from CTools.GetDate at date-only accuracy, and DATETIME_FORMAT. On an
        /// exception the response is still returned, possibly without that entry.
        /// </summary>
        public DataResponse GetServerDate()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            List<string> oErrParams = null;
            DataResponse oDR = new DataResponse();
            List<List<BaseDataType>> lstBasicData = new List<List<BaseDataType>>();
            List<BaseDataType> lstBase = new List<BaseDataType>();
            BaseDataType oBasicData = new BaseDataType();
            CTools oTools = new CTools(ref moBaton);
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // The format comes from the current culture of the server thread, so it reflects
                // server settings, not the client's.
                string strSysDateFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
                string strSysTimeFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
                // Short date and short time patterns are joined by one space; under en-US this
                // gives "M/d/yyyy h:mm tt".
                string strSysDateTimeFormat = strSysDateFormat + " " + strSysTimeFormat;
                oBasicData = new BaseDataType();
                oBasicData.FieldName = "SERVER_DATE";
                oBasicData.Value = oTools.GetDate(CEnumerator.TimeAccuracy.DateOnly);
                oBasicData.ValueType = 1;
                lstBase.Add(oBasicData);
                oBasicData = new BaseDataType();
                oBasicData.FieldName = "DATETIME_FORMAT";
                oBasicData.Value = strSysDateTimeFormat;
                oBasicData.ValueType = 1;
                lstBase.Add(oBasicData);
                // Each inner list is one row, so SERVER_INFO always holds exactly one row when
                // this line is reached.
                lstBasicData.Add(lstBase);
                oDR.DataList.Add("SERVER_INFO", lstBasicData);
            }
            catch (Exception ex)
            {
                oErrParams = new List<string>();
                oErrParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PS, CEnumerator.MSG.SYSTEM_ERR_OCCURRED__ERR_MSG_0, oErrParams, (int)CEnumerator.LogType.Error));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oErrParams = null;
            }
            return oDR;
        }

        /// <summary>
        /// Fills the caller's DataSet with the result of the non-working-days statement. Success
        /// means only that no exception was thrown; it says nothing about rows, or about whether
        /// GetData returned null. On an exception, rCode stays Failure, the error is logged, and
        /// the ref argument keeps its previous value.
        /// </summary>
        public CEnumerator.ReturnCode GetAllNonWorkingDays(ref DataSet oDsCalendarHoliday)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = new CDBManager(ref moBaton);
            CEnumerator.ReturnCode rCode = CEnumerator.ReturnCode.Failure;
            List<string> oErrParams = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // This statement takes no parameters, so it returns non-working days without any
                // project or date filter.
                oDsCalendarHoliday = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PS, (int)CEnumerator.PS.GetNonWorkingDays));
                rCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                oErrParams = new List<string>();
                oErrParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PS, CEnumerator.MSG.SYSTEM_ERR_OCCURRED__ERR_MSG_0, oErrParams, (int)CEnumerator.LogType.Error));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oErrParams = null;
                oDiag = null;
                oDBMgr = null;
            }
            return rCode;
        }

        /// <summary>
        /// Loads project calendars and then calendar holidays into the two ref data sets, in that
        /// order. If the second query throws, the first data set has already been replaced even
        /// though the method returns Failure.
        /// </summary>
        public CEnumerator.ReturnCode GetCalendars(ref DataSet oDsProjectCalendars, ref DataSet oDsCalendarHolidays)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = new CDBManager(ref moBaton);
            CEnumerator.ReturnCode rCode = CEnumerator.ReturnCode.Failure;
            List<string> oErrParams = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // Project calendars are loaded first; a caller checking only rCode cannot tell
                // whether this assignment happened before a failure.
                oDsProjectCalendars = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PS, (int)CEnumerator.PS.GetProjCalendar));
                // Holidays are loaded by a separate parameterless statement, and nothing links
                // their rows to the calendars at this point.
                oDsCalendarHolidays = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PS, (int)CEnumerator.PS.GetCalHoliday));
                rCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                oErrParams = new List<string>();
                oErrParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PS, CEnumerator.MSG.SYSTEM_ERR_OCCURRED__ERR_MSG_0, oErrParams, (int)CEnumerator.LogType.Error));
            }
            finally
            {
                // The diagnostics trace ends here whether or not either query succeeded.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oErrParams = null;
                oDiag = null;
                oDBMgr = null;
            }
            return rCode;
        }
    }
}
