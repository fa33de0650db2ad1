/*
 * Resolves a scanned QR code string to the stored object it identifies, and copies a folder's menu
 * settings onto another folder. It also reads cache rows for the current login. ReadQRCode handles
 * three code forms: a WRENCH## form that is first rewritten into the delimited form; a delimited
 * key:value form whose pairs become a WHERE condition; and free text that is cut into field values
 * by database-held templates. It then hands the built SQL to CDBManager. Every method logs Enter
 * and Exit through CDiagnostics and reports problems by adding messages to moBaton.
 * EscapeQuotedSQLValue prepares values for SQL text that marks its quotes with a placeholder
 * token.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using Utils = Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CUtility
    {
        #region Class Methods
        /// <summary>
        /// Reads QR_CODE and OBJECT_TYPE from the request properties and looks up the matching
        /// object. It fills DataList only when the lookup finds at most one row. Early returns for
        /// a bad code, a wrong system or an unmatched pattern give an empty response and leave
        /// ProcessStatus untouched.
        /// </summary>
        public DataResponse ReadQRCode(DataRequest oDataRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            DataSet oDataSet = new DataSet();
            DataSet oDataSet1 = new DataSet();
            DataRow[] oDataRows = null;
            List<string> oParameters = null;
            List<string> oParams = null;
            // Distinct template ids from the template query, tried in the order they appear.
            List<int> iQRCodeTemplates = null;
            string sQRCode = string.Empty;
            string sRegex = string.Empty;
            string sValue = string.Empty;
            string sCondition = string.Empty;
            string sKey = string.Empty;
            string sSQLSelect = string.Empty;
            string sSQL = string.Empty;
            // -1 means no template has matched yet. It is also set back to -1 when a template
            // fails a bounds check.
            int iQRCodeTemplateID = -1;
            int iObjType = -1;
            int iStartIndex = -1;
            int iEndIndex = -1;


            try
            {
                oDiagnostics.WrenchDiagnosis(Utils.DiagnosisTrigger.Enter);
                oDBManager = new CDBManager(ref moBaton);
                // The property names are compared upper-cased. If a property occurs twice, its
                // last value wins.
                if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {
                    for (int iProperties = 0; iProperties < oDataRequest.objectProperties.Count; iProperties++)
                    {
                        if (oDataRequest.objectProperties[iProperties].PROPERTY is string && oDataRequest.objectProperties[iProperties].PROPERTY.ToUpper() == "QR_CODE")
                        {
                            sQRCode = Convert.ToString(oDataRequest.objectProperties[iProperties].PROPERTY_VALUE);
                        }
                        else
                        {
                            if (oDataRequest.objectProperties[iProperties].PROPERTY is string && oDataRequest.objectProperties[iProperties].PROPERTY.ToUpper() == "OBJECT_TYPE")
                            {
                                iObjType = Convert.ToInt32(oDataRequest.objectProperties[iProperties].PROPERTY_VALUE);
                            }
                        }
                    }
                }
                // No QR_CODE property, or an empty value, gives message 2 and an empty response.
                if (sQRCode == string.Empty)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Utility, 2));
                    return oDataResponse;
                }

                // Legacy form, for example "WRENCH##OBJTYPE:5##OBJID:12##END". The text between
                // the markers is taken out, its short keys are renamed to column names, and its ##
                // separators become the delimited-form tokens. A missing ##END makes Substring
                // throw, which the catch turns into a system message.
                if (sQRCode.Contains("WRENCH##"))
                {
                    iStartIndex = sQRCode.IndexOf("WRENCH##") + "WRENCH##".Length;
                    iEndIndex = sQRCode.LastIndexOf("##END");
                    sValue = sQRCode.Substring(iStartIndex, iEndIndex - (iStartIndex));
                    if (sValue.Contains("DOCUMENTID:"))
                    {
                        // A DOCUMENTID code carries no type of its own, so OBJECT_TYPE:0 is put
                        // first. Later steps read the object type from the first pair.
                        sValue = "OBJECT_TYPE:" + 0.ToString() + "_#WQRCS#_" + sValue;
                    }
                    sValue = sValue.Replace("DOCUMENTID:", "OBJECT_ID:").Replace("REVISIONNO:", "REVISION_NO:").Replace("VERSIONNO:", "VERSION_NO:");
                    sValue = sValue.Replace("OBJTYPE:", "OBJECT_TYPE:").Replace("OBJID:", "OBJECT_ID:").Replace("REVNO:", "REVISION_NO:").Replace("VERNO:", "VERSION_NO:");
                    // Example: "OBJTYPE:5##OBJID:12" becomes
                    // "_#SWQRC#_OBJECT_TYPE:5_#WQRCS#_OBJECT_ID:12_#EWQRC#_".
                    sQRCode = "_#SWQRC#_" + sValue.Replace("##", "_#WQRCS#_") + "_#EWQRC#_";
                }

                // Delimited form. All three tokens must be present; anything else is treated as
                // free text and matched against the templates.
                if (sQRCode.Contains("_#SWQRC#_") && sQRCode.Contains("_#EWQRC#_") && sQRCode.Contains("_#WQRCS#_"))
                {
                    iStartIndex = sQRCode.IndexOf("_#SWQRC#_") + "_#SWQRC#_".Length;
                    iEndIndex = sQRCode.LastIndexOf("_#EWQRC#_");
                    sValue = sQRCode.Substring(iStartIndex, iEndIndex - (iStartIndex));
                    string[] aValue = sValue.Split(new string[] { "_#WQRCS#_" }, StringSplitOptions.None);
                    // A leading SYSTEM_ID pair must equal SYS_CONFIG.SYSTEM_ID. A missing
                    // configured id gives message 5, and a different id gives message 1422.
                    if (aValue[0].Split(':')[0].Equals("SYSTEM_ID"))
                    {
                        oDBManager.GetFieldValue("SYS_CONFIG", "SYSTEM_ID", ref sKey);
                        if (sKey == null || sKey.Length < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WrenchSecurity, 5));
                            return oDataResponse;
                        }
                        if (aValue[0].Split(':')[1] != sKey)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Utility, 1422));
                            return oDataResponse;
                        }
                        // Every pair whose text contains SYSTEM_ID is dropped, so it never reaches
                        // the WHERE condition.
                        aValue = aValue.ToList().Where(X => !X.Contains("SYSTEM_ID")).ToArray();

                    }

                    // Each pair must be word characters, a colon, then word characters or dots,
                    // such as "OBJECT_ID:12". This keeps quotes, spaces and operators out of the
                    // condition, which is built from the raw text. Any other pair returns an empty
                    // response.
                    if (aValue.Any(X => !Regex.IsMatch(X, @"^\w+:[\w.]+$")))
                    {
                        return oDataResponse;
                    }

                    // The first remaining pair's value is taken as the object type, so that pair
                    // must be OBJECT_TYPE.
                    iObjType = Convert.ToInt32(aValue[0].Split(':')[1]);
                    // "OBJECT_TYPE:5", "OBJECT_ID:12" becomes "OBJECT_TYPE=5 AND OBJECT_ID=12".
                    sCondition = string.Join(" AND ", aValue).Replace(':', '=');
                    if (sCondition.Length < 1)
                    {
                        return oDataResponse;
                    }
                    oParams = new List<string>();
                    oParams.Add(string.Empty);
                    // Select 386 is built with an empty first parameter and fragment 389 as its
                    // second. Query 387 then combines that select with the condition.
                    oParams.Add(CSQLManager.GetSQL(Modules.Utility, 389, oParams));
                    sSQLSelect = CSQLManager.GetSQL(Modules.Utility, 386, oParams);
                    oParams = new List<string>();
                    oParams.Add(sSQLSelect);
                    oParams.Add(sCondition);
                    // The SQL templates mark quotes with _NCS_SINGLE_QUOTES1_, which becomes a
                    // real apostrophe only in the finished statement.
                    sSQL = CSQLManager.GetSQL(Modules.Utility, 387, oParams).Replace("_NCS_SINGLE_QUOTES1_", "'");
                    oDataSet1 = oDBManager.GetData(sSQL);
                }
                else
                {
                    sRegex = sQRCode;
                    oDataSet = oDBManager.GetData(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Utility, 385));
                    if (oDataSet == null || oDataSet.Tables.Count == 0 || oDataSet.Tables[0].Rows.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Utility, 235));
                        return oDataResponse;
                    }
                    // Query 385 returns one row per template field. Its columns are DIRECTION,
                    // SEPARATOR, START_POSITION, END_POSITION, OBJECT_TYPE, IS_OBJECT_IDENTIFIER
                    // and FIELD_NAME, plus VALUE, which this loop fills.
                    iQRCodeTemplates = oDataSet.Tables[0].AsEnumerable().Select(x => x["QR_CODE_TEMPLATE_ID"].ToString()).Select(int.Parse).Distinct().ToList();
                    for (int i = 0; i < iQRCodeTemplates.Count; i++)
                    {
                        // Each template starts again from the full scanned text. Its rows consume
                        // sKey piece by piece.
                        sKey = sRegex;
                        iQRCodeTemplateID = iQRCodeTemplates[i];
                        oDataRows = oDataSet.Tables[0].Select("QR_CODE_TEMPLATE_ID = " + iQRCodeTemplateID);
                        if (oDataRows != null)
                        {
                            for (int dr = 0; dr < oDataRows.Length; dr++)
                            {
                                // DIRECTION 1 takes its piece from the end. For sKey "AB-123-X"
                                // with separator "-", LastIndexOf gives 6, so the value is "X" and
                                // sKey becomes "AB-123". With no separator column, or a separator
                                // not found, the start is 0 and the whole rest is taken.
                                if (Convert.ToInt32(oDataRows[dr]["DIRECTION"].ToString()) == 1)
                                {
                                    iStartIndex = oDataRows[dr]["SEPARATOR"] != DBNull.Value ? (sKey.LastIndexOf(oDataRows[dr]["SEPARATOR"].ToString()) + 1) : 0;
                                    if ((sKey.Length == 0) || iStartIndex > sKey.Length)
                                    {
                                        iQRCodeTemplateID = -1;
                                        break;
                                    }
                                    sValue = sKey.Substring(iStartIndex, sKey.Length - (iStartIndex));
                                    oDataRows[dr]["VALUE"] = sValue;

                                    // The separator before the taken piece is dropped as well. A
                                    // start of 0 leaves sKey empty.
                                    if (iStartIndex <= sKey.Length) { sKey = sKey.Substring(0, iStartIndex == 0 ? 0 : iStartIndex - 1); }
                                }
                                else if (Convert.ToInt32(oDataRows[dr]["DIRECTION"].ToString()) == 0)
                                {
                                    // DIRECTION 0 takes its piece from the front. It ends at the
                                    // first separator, at END_POSITION when positions are given,
                                    // or at the end of the text when neither is set.
                                    iStartIndex = 0;
                                    if (oDataRows[dr]["SEPARATOR"] != DBNull.Value)
                                    {
                                        // Example: sKey "AB-123" with separator "-" gives end 2
                                        // and value "AB". The remainder is then "123". A separator
                                        // that is not found gives -1, which fails the template
                                        // below.
                                        iEndIndex = (sKey.IndexOf(oDataRows[dr]["SEPARATOR"].ToString()));
                                    }
                                    else if (oDataRows[dr]["START_POSITION"] != DBNull.Value && oDataRows[dr]["END_POSITION"] != DBNull.Value)
                                    {
                                        int.TryParse(oDataRows[dr]["START_POSITION"].ToString(), out iStartIndex);
                                        int.TryParse(oDataRows[dr]["END_POSITION"].ToString(), out iEndIndex);
                                    }
                                    else
                                    {
                                        iEndIndex = sKey.Length;
                                    }
                                    // An empty remainder or an end outside the text marks this
                                    // template as failed. The break leaves only the row loop; the
                                    // next template is then tried.
                                    if ((sKey.Length == 0) || iEndIndex < 0 || iEndIndex > sKey.Length)
                                    {
                                        iQRCodeTemplateID = -1;
                                        break;
                                    }

                                    sValue = sKey.Substring(iStartIndex, iEndIndex - iStartIndex);
                                    oDataRows[dr]["VALUE"] = sValue;

                                    // The remainder skips one character after the end, which is
                                    // the separator in the separator case.
                                    if (iEndIndex < sKey.Length) { sKey = sKey.Substring(iEndIndex + 1, sKey.Length - iEndIndex - 1); }
                                    else { sKey = string.Empty; }
                                }
                                // The object type follows the last row handled, and becomes -1
                                // when that row's OBJECT_TYPE is not an integer.
                                if (!int.TryParse(oDataRows[dr]["OBJECT_TYPE"].ToString(), out iObjType))
                                {
                                    iObjType = -1;
                                }
                            }
                            // A template matches only when it consumed the whole text and passed
                            // every bounds check. That ends the search.
                            if ((sKey.Length < 1) && (iQRCodeTemplateID != -1))
                            {
                                break;
                            }
                        }

                    }
                    // After the loop, iQRCodeTemplateID is the matched template. It is -1 if the
                    // last template tried failed a check, or otherwise the last template tried. An
                    // id of -1 selects no rows, so the condition stays empty and an empty response
                    // is returned.
                    oDataRows = oDataSet.Tables[0].Select("QR_CODE_TEMPLATE_ID = " + iQRCodeTemplateID);
                    for (int dr = 0; dr < oDataRows.Length; dr++)
                    {
                        if (oDataRows[dr]["IS_OBJECT_IDENTIFIER"] != null && oDataRows[dr]["IS_OBJECT_IDENTIFIER"].ToString() == "1")
                        {
                            sCondition += sCondition.Length > 0 ? " AND " : "";
                            // Only identifier rows enter the condition, as FIELD_NAME = 'VALUE',
                            // using the values the loop stored in the table rows.
                            sCondition += oDataRows[dr]["FIELD_NAME"].ToString() + " = " + "_NCS_SINGLE_QUOTES1_" + EscapeQuotedSQLValue(oDataRows[dr]["VALUE"].ToString(), "_NCS_SINGLE_QUOTES1_") + "_NCS_SINGLE_QUOTES1_";
                        }
                    }
                    if (sCondition.Length < 1)
                    {
                        return oDataResponse;
                    }
                    oParameters = new List<string>();
                    oParameters.Add(" WHERE " + sCondition);
                   
                    // For object type 0, fragment 389 is added as a second parameter when the
                    // condition names VERSION_NO, and an empty string otherwise.
                    if (iObjType == 0)
                    {
                        if (sCondition.Contains("VERSION_NO ="))
                        {
                            oParameters.Add(CSQLManager.GetSQL(Modules.Utility, 389, oParameters));
                        }
                        else
                        {
                            oParameters.Add(string.Empty);
                        }
                        sSQL = (CSQLManager.GetSQL(Modules.Utility, 386, oParameters)).Replace("_NCS_SINGLE_QUOTES1_", "'");
                    }
                    oDataSet1 = oDBManager.GetData(sSQL);
                }

                // More than one matching row is ambiguous, so it gives message 1421 and a Failure
                // status.
                if (oDataSet1 != null && oDataSet1.Tables.Count > 0 && oDataSet1.Tables[0].Rows.Count > 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Utility, 1421));
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
                }
                else
                {
                    // Zero or one row reaches this branch. The table is renamed OBJECT_INFO before
                    // conversion.
                    if (oDataSet1 != null && oDataSet1.Tables.Count > 0)
                    {
                        oDataSet1.Tables[0].TableName = "OBJECT_INFO";
                    }
                    oDataResponse.DataList = ConvertDataSetToDataResponse(oDataSet1).DataList;
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception excp)
            {
                // Any exception, including a failed integer conversion or a Substring out of
                // range, becomes system message 1. ProcessStatus is not changed here.
                oParameters = new List<string>();
                oParameters.Add(excp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.System, 1, oParameters));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Utils.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oParameters = null;
                oParams = null;
            }
            return oDataResponse;
        }
        /// <summary>
        /// Copies each menu settings row of the source folder into new rows owned by the
        /// destination folder. It returns Success after the inserts run, and Failure when the batch
        /// or any step fails. When the source folder has no rows, it returns the enum's default
        /// value and makes no inserts.
        /// </summary>
        public CEnumerator.ReturnCode CopyPasteSFMenus(int iSourceFolderid, int iDestinationFolderid)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Failure;
            DataSet oDataSetSource = new DataSet();
            List<string> oException = null;
            CDBManager oDBManager;
            List<string> oSQLs = new List<string>();
            List<string> oParams;
            int iMenuSettingsID = 0;
            DataSet oDataSetInsert = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(Utils.DiagnosisTrigger.Enter);
                oDBManager = new CDBManager(ref moBaton);
                oParams = new List<string>();
                oParams.Add(iSourceFolderid.ToString());
                oSQLs.Add(CSQLManager.GetSQL(Modules.Utility, 399, oParams));
                oDataSetSource = oDBManager.GetData(oSQLs);

                if (oDataSetSource != null && oDataSetSource.Tables.Count > 0 && oDataSetSource.Tables[0].Rows.Count > 0)
                {
                    // The ids are treated as one block of consecutive values sized to the row
                    // count. For example, 3 rows with 500 returned give ids 500, 501 and 502.
                    iMenuSettingsID = GetNextId(Utils.Utilities.Identifiers.MENU_SETTINGS, oDataSetSource.Tables[0].Rows.Count);
                    oSQLs.Clear();
                    for (int iCount = 0; iCount < oDataSetSource.Tables[0].Rows.Count; iCount++)
                    {
                        oDataSetInsert = new DataSet();
                        CSQLManager.MakeParm(ref oDataSetInsert, "MENU_SETTINGS_ID", CEnumerator.DBManager.DataTypes.INT, (iMenuSettingsID + iCount).ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        CSQLManager.MakeParm(ref oDataSetInsert, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.VARCHAR, oDataSetSource.Tables[0].Rows[iCount]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        CSQLManager.MakeParm(ref oDataSetInsert, "GROUP_ID", CEnumerator.DBManager.DataTypes.INT, oDataSetSource.Tables[0].Rows[iCount]["GROUP_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        CSQLManager.MakeParm(ref oDataSetInsert, "MENU_ID", CEnumerator.DBManager.DataTypes.INT, oDataSetSource.Tables[0].Rows[iCount]["MENU_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        CSQLManager.MakeParm(ref oDataSetInsert, "MENU_ORDER", CEnumerator.DBManager.DataTypes.INT, oDataSetSource.Tables[0].Rows[iCount]["MENU_ORDER"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        CSQLManager.MakeParm(ref oDataSetInsert, "PRIMARY_PIN", CEnumerator.DBManager.DataTypes.INT, oDataSetSource.Tables[0].Rows[iCount]["PRIMARY_PIN"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        CSQLManager.MakeParm(ref oDataSetInsert, "SETTINGS_TYPE", CEnumerator.DBManager.DataTypes.INT, oDataSetSource.Tables[0].Rows[iCount]["SETTINGS_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        // Every other column is copied from the source row. Only the id and the
                        // owning object change.
                        CSQLManager.MakeParm(ref oDataSetInsert, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INT, iDestinationFolderid.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        oSQLs.Add(CSQLManager.GetSQL("MENU_SETTINGS", oDataSetInsert));
                    }
                    // All inserts go through one ExecuteSQL call, and a non-Success result returns
                    // Failure.
                    if (oDBManager.ExecuteSQL(oSQLs) != CEnumerator.ReturnCode.Success)
                    {
                        return iReturn;
                    }
                    oSQLs.Clear();
                    iReturn = CEnumerator.ReturnCode.Success;
                }
                else
                {
                    iReturn = default(CEnumerator.ReturnCode);
                }
            }
            catch (Exception excp)
            {
                oException = new List<string>();
                oException.Add(excp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Utility, 1, oException));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Utils.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDataSetSource = null;
                oDataSetInsert = null;
                oSQLs = null;
            }
            return iReturn;
        }
        /// <summary>
        /// Returns the cache rows of the current login for the given cache types and item type. An
        /// empty item id matches rows whose item id is NULL. Validation failures are thrown to the
        /// caller and not caught here.
        /// </summary>
        public DataSet GetCacheDetails(int[] iCacheType, int iCacheItemType, string sCacheItemID)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDataSet = null;
            List<string> oParams = null;
            string sSQL = string.Empty;
            string sCacheType = string.Empty;
            try
            {
                // A null or empty type list, or a negative item type, throws NucleusException
                // before Enter is logged. The finally block still logs Exit.
                if ((iCacheType == null || iCacheType.Length == 0) || iCacheItemType < 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Utility, 2));
                }
                oDiagnostics.WrenchDiagnosis(Utils.DiagnosisTrigger.Enter);
                // Types {1, 4, 7} become "1,4,7" for an IN-style list in query 5.
                IEnumerable<string> iCacheTypeStrings = iCacheType.Select(e => e.ToString());
                sCacheType = string.Join(",", iCacheTypeStrings);
                CDBManager oDBManager = new CDBManager(ref moBaton);
                oParams = new List<string>();
                oParams.Add(moBaton.msLoginName);
                oParams.Add(sCacheType);
                oParams.Add(iCacheItemType.ToString());
                // A non-empty id becomes an equality test. Its quotes are doubled and the value is
                // wrapped in the *_NCS_SINGLE_QUOTES_* token that query 5 uses for quotes.
                if (sCacheItemID.Length > 0)
                {
                    oParams.Add('=' + "*_NCS_SINGLE_QUOTES_*" + EscapeQuotedSQLValue(sCacheItemID, "*_NCS_SINGLE_QUOTES_*") + "*_NCS_SINGLE_QUOTES_*");
                }
                else
                {
                    oParams.Add("IS NULL");
                }
                sSQL = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Utility, 5, oParams);
                CDBManager OCDBManager1 = new CDBManager(ref moBaton);
                oDataSet = new DataSet();
                oDataSet = OCDBManager1.GetData(sSQL);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oParams = null;
            }
            return oDataSet;
        }
        /// <summary>
        /// Prepares a value for SQL text whose quotes are written as sQuoteToken. Null or empty
        /// values are returned unchanged.
        /// </summary>
        private static string EscapeQuotedSQLValue(string sValue, string sQuoteToken)
        {
            if (string.IsNullOrEmpty(sValue))
            {
                return sValue;
            }
            // "O'Brien" becomes "O''Brien". A value that itself contains the token has it doubled,
            // so that once the caller turns each token into an apostrophe it reads as an escaped
            // quote rather than the end of the string.
            return sValue.Replace("'", "''").Replace(sQuoteToken, sQuoteToken + sQuoteToken);
        }
        #endregion
    }
}
