/*
 * Validates a batch of control setting values before they are saved, and builds audit text
 * describing how a single config value changed. ValidateSaveControlSettings first runs the basic
 * input check in ValidateDataSaveControlSettings. It then loads config metadata for every
 * submitted CONFIG_ID, checks the prerequisite object and the user's rights for the master object
 * type, and checks each value against its reference table, list of values or data type.
 * AuditChanges reads the same kind of metadata for one config, fetches the stored value and turns
 * the old and new values into readable descriptions. All three methods report problems by adding
 * messages to moBaton.Messages and signal the outcome through a ReturnCode that starts as FAILURE.
 */
#region Wrench System Namespace

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

#endregion

#region Wrench Specific Namespaces

using Wrench_DataContract.Utilities;

using Wrench_MessageBank;

using Wrench_SQLBank;

using Wrench_Shared;

using Wrench_Utilities;

#endregion


namespace PelvaNix
{

    public partial class CUtility
    {

        #region AGGREGATE FUNCTIONS

        #region Master

        /// <summary>
        /// This function audit changes that made to Config data changes
        /// </summary>
        /// <param name="iObjectID">Object ID</param>
        /// <param name="iConfigID">Config ID</param>
        /// <param name="sValue">Current value</param>
        /// <param name="oChange">Dictionary containing Audit Type ID and Audit Message</param>
        /// <returns>ReturnCode</returns>
        private CEnumerator.ReturnCode AuditChanges(int iObjectID, int iConfigID, String sValue, ref Dictionary<int, String> oChange)
        {
            // Stays FAILURE on every early return and in the catch; only the end of a complete run
            // sets SUCCESS.
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.FAILURE;

            // START here is paired with END in the finally block, so both calls happen even on an
            // early return or an exception.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            #region MANAGER DECLARATION
            CDBManager oDBManager = new CDBManager(ref moBaton);
            #endregion

            #region LOCAL VARIABLE DECLARATION

            #region COMMON DECLARATION
            DataSet oResultDataset = null;
            DataSet oCompareDataset = null;
            DataSet oParameters = null;
            DataRow[] odrLOV = null;
            List<string> oParameter = new List<string>();
            List<string> replaceParameters = null;
            #endregion

            #region SQL
            String sSQL = String.Empty;
            String sObjectPrimaryKeyField = String.Empty;
            #endregion

            #region VARIABLE DECLARATION

            String sConfigDesc = String.Empty;
            String sOrigValue = String.Empty;
            String sMessage = String.Empty;

            String sValueDesc = String.Empty;

            String sReferenceFieldPKs = String.Empty;
            int iObjectTypeID = -1;
            bool bIsBoolean = false;
            #endregion
            #endregion

            try
            {

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                // The caller's dictionary is replaced, not added to, so after a successful run it
                // holds exactly one UPDATE entry.
                oChange = new Dictionary<int, string>();

                replaceParameters = new List<string>();
                replaceParameters.Add(iConfigID.ToString());

                // Query 235, filled with this one config ID, supplies the row later read for
                // CONFIG_DESCRIPTION, OBJECT_TYPE, CONFIG_TABLE_NAME, CONFIG_FIELD_NAME,
                // CONFIG_DATA_TYPE, REFERENCE_TABLE and REFERENCE_FIELD, plus the IS_LOV and
                // LOV_VALUE columns used for list lookups.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, 235, replaceParameters);
                oResultDataset = oDBManager.GetData(sSQL, false);

                // Without a metadata row nothing can be described, so the method stops with
                // FAILURE and message 231.
                if (oResultDataset == null || oResultDataset.Tables.Count < 1 || oResultDataset.Tables[0].Rows.Count < 1)
                {
                    #region ADD MEESAGES

                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 231, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.JavaScriptAlert, null, CEnumerator.ReturnCode.FAILURE, null);

                    #endregion


                    return oReturnCode;
                }

                //obtain Config Description
                sConfigDesc = oResultDataset.Tables[0].Rows[0]["CONFIG_DESCRIPTION"].ToString();

                // A positive object ID limits the stored-value query to that object's row; for
                // example, ID 42 gives "<key field> = 42", where GetObjectPrimaryKeyField names
                // the key field for the config's OBJECT_TYPE. Otherwise "1 = 1" matches every row,
                // and the first row returned is used.
                if (iObjectID > 0)
                {
                    int.TryParse(oResultDataset.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectTypeID);
                    sObjectPrimaryKeyField = GetObjectPrimaryKeyField((CEnumerator.Objects)iObjectTypeID) + " = " + iObjectID.ToString() + "";
                }

                else
                {
                    sObjectPrimaryKeyField = "1 = 1";
                }

                // Query 227 is filled with the config's table name and the filter built above, to
                // fetch the row currently stored before the change.
                replaceParameters = new List<string>();
                replaceParameters.Add(oResultDataset.Tables[0].Rows[0]["CONFIG_TABLE_NAME"].ToString());
                replaceParameters.Add(sObjectPrimaryKeyField);

                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, 227, replaceParameters);
                oCompareDataset = oDBManager.GetData(sSQL, false);


                if (oCompareDataset == null || oCompareDataset.Tables.Count < 0)
                {
                    #region ADD MEESAGES

                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 232, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.JavaScriptAlert, null, CEnumerator.ReturnCode.FAILURE, null);

                    #endregion

                    return oReturnCode;
                }

                //obtain original value
                if (oCompareDataset.Tables[0].Rows.Count > 0 && oCompareDataset.Tables[0].Rows[0][oResultDataset.Tables[0].Rows[0]["CONFIG_FIELD_NAME"].ToString().Trim()] != null && oCompareDataset.Tables[0].Rows[0][oResultDataset.Tables[0].Rows[0]["CONFIG_FIELD_NAME"].ToString().Trim()].ToString().Length > 0)
                {
                    sOrigValue = oCompareDataset.Tables[0].Rows[0][oResultDataset.Tables[0].Rows[0]["CONFIG_FIELD_NAME"].ToString().Trim()].ToString();
                }


                /// <remarks>This is to process retrieved values for comparison</remarks>
                if (Convert.ToInt32(oResultDataset.Tables[0].Rows[0]["CONFIG_DATA_TYPE"]) == 4)
                {
                    // Data type 4 is handled as an on/off flag: only the new value gets a
                    // description, and the comparison below uses the raw stored and new strings.
                    bIsBoolean = true;

                    // Only "0" and "1" get a description; any other input, such as "true", gives
                    // "Not specified".
                    switch (sValue.ToUpper())
                    {

                            case "0":
                                sValueDesc = "Disabled";
                                break;

                            case "1":
                                sValueDesc = "Enabled";
                                break;

                            default:
                                sValueDesc = "Not specified";
                                break;
                    }


                }
                else
                {
                    //if there a table referenced
                    if (oResultDataset.Tables[0].Rows[0]["REFERENCE_TABLE"].ToString().Length > 0)
                    {
                        // GetTableKeyFields supplies the key field(s) of the reference table.
                        // GetFieldValue then reads them into the ref string for the row whose
                        // REFERENCE_FIELD equals the ID, so on success the numeric ID is replaced
                        // by the looked-up value.
                        sReferenceFieldPKs = GetTableKeyFields(oResultDataset.Tables[0].Rows[0]["REFERENCE_TABLE"].ToString(), CEnumerator.Utilities.KeyFieldType.PK);

                        //Get Original values
                        if (sOrigValue.Length > 0 && !sOrigValue.Equals("0"))
                        {
                            oParameters = new DataSet();
                            CSQLManager.MakeParm(ref oParameters, oResultDataset.Tables[0].Rows[0]["REFERENCE_FIELD"].ToString(), CEnumerator.DBManager.DataTypes.INTEGER, sOrigValue.ToString(), CEnumerator.DBManager.DBOperators.Is_EqualTo);

                            #region ERROR HANDLING

                            // A failed lookup adds message 3 naming the config but does not stop
                            // the method; the audit text is still built from whatever the ref
                            // string then holds.
                            if (oDBManager.GetFieldValue(oResultDataset.Tables[0].Rows[0]["REFERENCE_TABLE"].ToString(), sReferenceFieldPKs, ref sOrigValue, oParameters) != CEnumerator.ReturnCode.SUCCESS)
                            {
                                oParameter = new List<string>();
                                oParameter.Add(oResultDataset.Tables[0].Rows[0]["CONFIG_DESCRIPTION"].ToString());

                                
                                #region ADD MESSAGES

                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 3, oParameter, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.JavaScriptAlert, null, CEnumerator.ReturnCode.FAILURE, null);

                                #endregion

                            }

                            #endregion

                        }


                        //Get New value
                        if (sValue.Length > 0 && !sValue.Equals("0"))
                        {
                            // The new value follows the same rule, writing its looked-up value
                            // into sValueDesc. An empty or "0" new value leaves sValueDesc empty,
                            // which the comparison reports as a removal when a previous value
                            // exists.
                            oParameters = new DataSet();
                            CSQLManager.MakeParm(ref oParameters, oResultDataset.Tables[0].Rows[0]["REFERENCE_FIELD"].ToString(), CEnumerator.DBManager.DataTypes.INTEGER, sValue, CEnumerator.DBManager.DBOperators.Is_EqualTo);

                            #region ERROR HANDLING

                            if (oDBManager.GetFieldValue(oResultDataset.Tables[0].Rows[0]["REFERENCE_TABLE"].ToString(), sReferenceFieldPKs, ref sValueDesc, oParameters) != CEnumerator.ReturnCode.SUCCESS)
                            {
                                oParameter = new List<string>();
                                oParameter.Add(oResultDataset.Tables[0].Rows[0]["CONFIG_DESCRIPTION"].ToString());

                                #region ADD MESSAGES

                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 3, oParameter, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.JavaScriptAlert, null, CEnumerator.ReturnCode.FAILURE, null);

                                #endregion

                            }

                            #endregion

                        }


                    }

                    //if this config is a LOV
                    else if (oResultDataset.Tables[0].Select("IS_LOV > 0").Length > 0)
                    {

                        //obtain original value description
                        if (sOrigValue.Length > 0)
                        {
                            //Get values via lookup
                            odrLOV = oResultDataset.Tables[0].Select("LOV_VALUE = '" + EscapeFilterLiteral(sOrigValue.ToString()) + "'");

                            // The filter literal is escaped with EscapeFilterLiteral, so a value
                            // containing a quote still matches. When no LOV row matches,
                            // sOrigValue keeps the raw value and message 3 is added.
                            if (odrLOV.Length > 0)
                                sOrigValue = odrLOV[0]["LOV_DESCRIPTION"].ToString();
                            else
                            {
                                #region ERROR HANDLING

                                oParameter = new List<string>();
                                oParameter.Add(oResultDataset.Tables[0].Rows[0]["CONFIG_DESCRIPTION"].ToString());

                                #region ADD MESSAGES

                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 3, oParameter, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.JavaScriptAlert, null, CEnumerator.ReturnCode.FAILURE, null);

                                #endregion

                                #endregion
                            }


                        }

                        //obtain new value description
                        if (sValue.Length > 0)
                        {
                            //Get values via lookup
                            odrLOV = oResultDataset.Tables[0].Select("LOV_VALUE = '" + EscapeFilterLiteral(sValue) + "'");

                            // Same lookup for the new value; without a match sValueDesc stays
                            // empty and message 3 is added, so the comparison below may report the
                            // old value as removed.
                            if (odrLOV.Length > 0)
                                sValueDesc = odrLOV[0]["LOV_DESCRIPTION"].ToString();
                            else
                            {
                                #region ERROR HANDLING

                                oParameter = new List<string>();
                                oParameter.Add(oResultDataset.Tables[0].Rows[0]["CONFIG_DESCRIPTION"].ToString());

                                #region ADD MESSAGES

                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 3, oParameter, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.JavaScriptAlert, null, CEnumerator.ReturnCode.FAILURE, null);

                                #endregion

                                #endregion
                            }
                        }

                    }

                    //If not tables or lov is referenced
                    else
                    {
                        // Plain values are compared as entered, with no lookup.
                        sValueDesc = sValue;
                    }

                }

                #region COMPARE RESULTS

                // Builds at most one sentence. For a non-flag config described as Region, stored
                // 'North' and new 'South' give "'Region' changed from 'North' to 'South'."; equal
                // values, or both empty, leave sMessage empty.
                if (sMessage.Length == 0)
                {
                    // For flags, any difference between the raw stored and new strings reports the
                    // new state; stored "0" and new "1" for a config described as Notify give
                    // "'Notify' is Enabled.".
                    if (bIsBoolean && sOrigValue != sValue)
                    {
                        sMessage = "'" + sConfigDesc + "'" + " is " + sValueDesc + ".";
                    }

                    else if (!bIsBoolean)
                    {
                        if (sOrigValue.Length > 0 && sValueDesc.Length > 0 && sOrigValue != sValueDesc)
                        {
                            sMessage = "'" + sConfigDesc + "'" + " changed from '" + sOrigValue + "' to '" + sValueDesc + "'" + ".";
                        }
                        else if (sOrigValue.Length > 0 && sValueDesc.Length == 0)
                        {
                            sMessage = "'" + sConfigDesc + "'" + " '" + sOrigValue + "' removed" + ".";
                        }
                        else if (sValueDesc.Length > 0 && sOrigValue.Length == 0)
                        {
                            sMessage = "'" + sConfigDesc + "'" + " '" + sValueDesc + "' added" + ".";
                        }
                    }

                }



                #endregion

                // The UPDATE entry is added even when sMessage is empty, so callers get an entry
                // whether or not anything changed.
                oChange.Add((int)CEnumerator.Masters.Operations.UPDATE, sMessage);

                oReturnCode = CEnumerator.ReturnCode.SUCCESS;

            }



            #region GENERIC ERROR HANDLER

            catch (Exception oException)
            {

                /// <remarks>
                /// This catch all exception AT LAST
                /// </remarks>

                oReturnCode = CEnumerator.ReturnCode.FAILURE;

                // Any exception, including a missing column in the metadata or stored row, ends up
                // here; its text is passed to message 1 and FAILURE is returned.
                oParameter = new List<string>();
                oParameter.Add(oException.Message);

                #region ADD MESSAGES

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 1, oParameter, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.JavaScriptAlert, null, CEnumerator.ReturnCode.FAILURE, null);

                #endregion
            }

            #endregion

            #region FINALLY

            finally
            {
                /// <remarks>
                /// Destructing diagnosis
                /// </remarks>

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                // The locals are cleared after END is signalled; oReturnCode is kept for the
                // return below.
                oDBManager = null;
                oParameter = null;
                oDiagnostics = null;
                replaceParameters = null;
                oResultDataset = null;
                oCompareDataset = null;
                oParameters = null;
            }

            #endregion


            return oReturnCode;
        }

        #region ValidateControlSettings


        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted DataTable.Select filter
        /// literal; for example, it's becomes 'it''s', and null becomes an empty string.
        /// </summary>
        private static string EscapeFilterLiteral(string sLiteral)
        {
            return (sLiteral ?? String.Empty).Replace("'", "''");
        }

        /// <summary>
        /// Performs the first, structural check of a ControlSetting. Null gives message 2 and
        /// FAILURE; otherwise CTools.ValidateInputData decides, and SUCCESS is returned only when
        /// it returns true. The messages it collects in poMsgList are copied to moBaton.Messages in
        /// the finally block, so they reach the caller even if an exception occurs.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataSaveControlSettings(ControlSetting oControlSetting)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = null;

            #region LOCAL VARIABLE DECLARATION

            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.FAILURE;

            List<CMessage> poMsgList = null;
            List<String> replaceParameters = null;

            #endregion

            try
            {

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                oTools = new CTools(ref moBaton); //Tools class

                poMsgList = new List<CMessage>();

                if (oControlSetting != null)
                {

                    // validate InputData; 
                    if (oTools.ValidateInputData(oControlSetting, ref poMsgList))
                    {
                        oReturnCode = CEnumerator.ReturnCode.SUCCESS;
                    }

                }

                //Invalid control setting object passed
                else
                {
                    #region ADD MESSAGES

                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.JavaScriptAlert, null, CEnumerator.ReturnCode.FAILURE, null);

                    #endregion

                }


            }


            #region GENERIC ERROR HANDLER

            catch (Exception oException)
            {

                /// <remarks>
                /// This catch all exception AT LAST
                /// </remarks>

                #region ERROR HANDLING REDIMENSION

                replaceParameters = new List<string>();

                #endregion

                replaceParameters.Add(oException.Message);

                #region ADD MESSAGES

                // Unlike the catch blocks of the other two methods here, this one uses message 1
                // of the MASTERS module.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 1, replaceParameters, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.JavaScriptAlert, null, CEnumerator.ReturnCode.FAILURE, null);

                #endregion
            }

            #endregion

            #region FINALLY

            finally
            {
                /// <remarks>
                /// Destructing diagnosis
                /// </remarks>

                if (poMsgList != null && poMsgList.Count > 0)
                {
                    // Appending in finally keeps the input-check messages in the same shared list
                    // that every other failure in this class writes to.
                    moBaton.Messages.AddRange(poMsgList);
                }

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oTools = null;
                replaceParameters = null;
                poMsgList = null;
                oDiagnostics = null;
            }

            #endregion


            return oReturnCode;
        }


        /// <summary>
        /// Runs the full pre-save validation of a control setting batch and returns SUCCESS only
        /// when every stage passes. Security denials return at once. Value and metadata problems
        /// only clear bPassedValidation, so every message for the batch is gathered before the
        /// result is decided.
        /// </summary>
        private CEnumerator.ReturnCode ValidateSaveControlSettings(ref ControlSetting oControlSetting)
        {

            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.FAILURE;
            DataSet oResultDataset = null;
            DataSet oCompareDataset = null;

            #region MANAGER DECLARATION

            CTools oTools = new CTools(ref moBaton);
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);

            #endregion

            DataSet oPreReqResultDataset = null;

            DataSet oParameters = null;
            DataRow[] odrConfigList = null;


            #region SQL

            String sSQL = String.Empty;
            String sConfigList = String.Empty;

            #endregion

            List<String> poParameter = null;
            List<String> replaceParameters = null;

            #region LOCAL VARIABLE DECLARATION

            bool bIsNonAdminUser = false;
            

            // Starts true and is only ever set to false; each failed check clears it and adds its
            // own message.
            bool bPassedValidation = true;
            bool bSkipSecurityCheck = false;
            int iMasterObjectID = -1;
            
            int iOriginValue = -1;
            int iObjectID = -1;

            decimal dValue = -1;

            #endregion

            try
            {

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                // validate InputData; 
                if (ValidateDataSaveControlSettings(oControlSetting) == CEnumerator.ReturnCode.FAILURE)
                {
                    return oReturnCode;
                }


                #region DATA ASSOCIATION

                if (oControlSetting == null || oControlSetting.oControlSettingMain == null || oControlSetting.oConfig.Count < 0)
                {
                    #region ADD MESSAGES

                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.JavaScriptAlert, null, CEnumerator.ReturnCode.FAILURE, null);

                    #endregion

                    return oReturnCode;

                }

                // OBJECT_TYPE_ID selects which prerequisite query and which security rules apply
                // below.
                iMasterObjectID = oControlSetting.oControlSettingMain.OBJECT_TYPE_ID;

                // Duplicate IDs are collapsed, so configs 5, 7, 5 give "5,7". This list fills
                // query 228 here and query 235 in the input check.
                sConfigList = String.Join(",", oControlSetting.oConfig.Select(oItem => oItem.CONFIG_ID).Distinct());
                replaceParameters = new List<string>();
                replaceParameters.Add(sConfigList);
                replaceParameters.Add(iMasterObjectID.ToString());
                replaceParameters.Add(((iMasterObjectID == 10)?iOriginValue.ToString():"-1"));
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, 228, replaceParameters);
                oResultDataset = oDBManager.GetData(sSQL, false);

                #region CHECK RESULTS

                // Query 228 is expected to return one row per distinct config ID; with "5,7",
                // anything other than 2 rows adds message 255. Only a null result stops the
                // method; a count mismatch lets the remaining checks run and add their messages
                // too.
                if (oResultDataset == null || (oResultDataset != null && oResultDataset.Tables.Count > 0 && sConfigList.Length > 0 && (oResultDataset.Tables[0].Rows.Count != (sConfigList.Split(',').ToArray().Distinct().Count())) ))
                {
                    bPassedValidation = false;

                    #region ADD MESSAGES

                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CONTROLSETTING, 255, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.JavaScriptAlert, null, CEnumerator.ReturnCode.FAILURE, null);

                    #endregion

                    if (oResultDataset == null)
                    {
                        return oReturnCode;
                    }

                }

                #endregion

                #endregion

                // The security stage runs only when at least one loaded config has CONFIG_TYPE 1;
                // otherwise every user passes it.
                if (oResultDataset.Tables[0].Select("CONFIG_TYPE = 1").Count() > 0)
                {
                    bSkipSecurityCheck = false;
                }
                else
                {
                    bSkipSecurityCheck = true;
                }

                // Master object types 10, 20 and 38 refer to a concrete object, so its record is
                // loaded first by OBJECT_ID with a type-specific query; other types skip this
                // step.
                switch (iMasterObjectID)
                {
                    case 10:
                    case 20:
                    case 38:

                        #region CHECK OBJECT DETAILS

                        iObjectID = oControlSetting.oControlSettingMain.OBJECT_ID;

                        replaceParameters = new List<string>();
                        replaceParameters.Add(iObjectID.ToString());

                        if (iMasterObjectID == 10)
                        {
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENTLIBRARY, 3, replaceParameters);
                        }
                        else if (iMasterObjectID == 20)
                        {
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CONTROLSETTING, 246, replaceParameters);
                        }
                        else if (iMasterObjectID == 38)
                        {
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CONTROLSETTING, 104, replaceParameters);
                        }

                        oPreReqResultDataset = oDBManager.GetData(sSQL, false);

                        // A missing object fails validation with message 2 and also forces the
                        // security stage to be skipped, because that stage reads origin values
                        // from this prerequisite row.
                        if (oPreReqResultDataset == null || oPreReqResultDataset.Tables.Count < 1 || oPreReqResultDataset.Tables[0].Rows.Count < 1)
                        {
                            #region ADD MESSAGES

                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.JavaScriptAlert, null, CEnumerator.ReturnCode.FAILURE, null);

                            #endregion

                            bPassedValidation = false;
                            bSkipSecurityCheck = true;

                        }

                        #endregion

                        break;
                }

                #region CHECK SECURITY

                // Any branch below that returns leaves oReturnCode at FAILURE without adding a
                // message of its own.
                if (!bSkipSecurityCheck)
                {
                    if (iMasterObjectID == 10)
                    {
                        // For type 10, the OBJECT column chooses whose CREATE_PROJECT_TEMPLATE
                        // right the object ID is checked against: 0 document, 1 task, 2 part, 5
                        // project. Other values, and admin users, need no check.
                        iOriginValue = System.Convert.ToInt32(oPreReqResultDataset.Tables[0].Rows[0]["OBJECT"].ToString());

                        if (!oTools.IsAdminUser(moBaton.msLoginName))
                        {
                            if (iOriginValue == 0)
                            {
                                if (oSecurity.CheckSecurity(CEnumerator.Objects.DOCUMENT, iObjectID, CEnumerator.Document.Security.CREATE_PROJECT_TEMPLATE, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.ALLOW_ACCESS)
                                {
                                    return oReturnCode;
                                }
                            }
                            else if (iOriginValue == 1)
                            {
                                if (oSecurity.CheckSecurity(CEnumerator.Objects.TASK, iObjectID, CEnumerator.Task.Security.CREATE_PROJECT_TEMPLATE, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.ALLOW_ACCESS)
                                {
                                    return oReturnCode;
                                }
                            }
                            else if (iOriginValue == 2)
                            {
                                if (oSecurity.CheckSecurity(CEnumerator.Objects.PART, iObjectID, CEnumerator.Part.Security.CREATE_PROJECT_TEMPLATE, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.ALLOW_ACCESS)
                                {
                                    return oReturnCode;
                                }
                            }
                            else if (iOriginValue == 5)
                            {
                                if (oSecurity.CheckSecurity(CEnumerator.Objects.PROJECT, iObjectID, CEnumerator.Project.Security.CREATE_PROJECT_TEMPLATE, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.ALLOW_ACCESS)
                                {
                                    return oReturnCode;
                                }
                            }
                        }
                    }
                    else if (iMasterObjectID == 20)
                    {
                        // For type 20, a user editing their own user ID passes without a check.
                        // For anyone else, the login ADMIN (compared in upper case) or a user for
                        // whom IsAdminUser is true passes, and all others need
                        // ADD_UPDATE_CONTROL_SETTINGS on masters item 88.
                        if ((iObjectID != moBaton.iUserId))
                        {
                            bIsNonAdminUser = oTools.IsAdminUser(moBaton.msLoginName);

                            if (!(moBaton.msLoginName.ToUpper().Equals("ADMIN") || bIsNonAdminUser))
                            {

                                #region INITIALIZE USER SECURITY

                                oSecurity = new CSecurity(ref moBaton);

                                #endregion

                                if (oSecurity.CheckSecurity(CEnumerator.Objects.MASTERS, 88, CEnumerator.Masters.Security.ADD_UPDATE_CONTROL_SETTINGS, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.ALLOW_ACCESS)
                                {
                                    return oReturnCode;
                                }
                            }

                        }
                    }
                    else if (iMasterObjectID == 38)
                    {
                        // For type 38, the ORIGIN column picks one masters item for each value
                        // from 0 to 3 for the ADD_UPDATE_CONTROL_SETTINGS check. Other origin
                        // values pass, and this type has no admin bypass.
                        iOriginValue = System.Convert.ToInt32(oPreReqResultDataset.Tables[0].Rows[0]["ORIGIN"].ToString());

                        if (iOriginValue == 0)
                        {
                            if (oSecurity.CheckSecurity(CEnumerator.Objects.MASTERS, 67, CEnumerator.Masters.Security.ADD_UPDATE_CONTROL_SETTINGS, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.ALLOW_ACCESS)
                            {
                                return oReturnCode;
                            }
                        }

                        else if (iOriginValue == 1)
                        {
                            if (oSecurity.CheckSecurity(CEnumerator.Objects.MASTERS, 71, CEnumerator.Masters.Security.ADD_UPDATE_CONTROL_SETTINGS, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.ALLOW_ACCESS)
                            {
                                return oReturnCode;
                            }
                        }

                        else if (iOriginValue == 2)
                        {
                            if (oSecurity.CheckSecurity(CEnumerator.Objects.MASTERS, 69, CEnumerator.Masters.Security.ADD_UPDATE_CONTROL_SETTINGS, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.ALLOW_ACCESS)
                            {
                                return oReturnCode;
                            }
                        }

                        else if (iOriginValue == 3)
                        {
                            if (oSecurity.CheckSecurity(CEnumerator.Objects.MASTERS, 50, CEnumerator.Masters.Security.ADD_UPDATE_CONTROL_SETTINGS, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.ALLOW_ACCESS)
                            {
                                return oReturnCode;
                            }
                        }
                    }

                    //  This is to check if non-admin users try to apply it. The current version allows only admin users to create, update and delete it.
                    else if (!moBaton.msLoginName.ToUpper().Equals("ADMIN") && !oTools.IsAdminUser(moBaton.msLoginName))
                    {
                        #region ADD MESSAGES

                        // Types other than 10, 20 and 38 are limited to the ADMIN login or admin
                        // users. Others fail validation with message 170 but, unlike the branches
                        // above, the method continues to the input checks.
                        bPassedValidation = false;

                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 170, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.JavaScriptAlert, null, CEnumerator.ReturnCode.FAILURE, null);

                        #endregion
                    }
                }

                #endregion

                #region CHECK INPUT

                replaceParameters = new List<string>();
                replaceParameters.Add(sConfigList);

                // Reloads the config metadata with query 235 for the whole ID list. One config may
                // produce several rows here, which is why the LOV check filters the rows copied
                // from a CONFIG_ID selection.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, 235, replaceParameters);
                oCompareDataset = oDBManager.GetData(sSQL, false);

                List<Config> lsConfig = new List<Config>();
                lsConfig = oControlSetting.oConfig;

                for (int i = 0; i < lsConfig.Count; i++)
                {
                    // Each submitted entry, duplicates included, is matched to its metadata by
                    // CONFIG_ID; no match adds message 177 with that ID.
                    odrConfigList = oCompareDataset.Tables[0].Select("CONFIG_ID = " + lsConfig[i].CONFIG_ID.ToString());

                    if (odrConfigList.Length > 0)
                    {

                        if (lsConfig[i].VALUE != null)
                        {

                            // Checks run in a fixed order and only the first that applies is used:
                            // reference table, then list of values, then data type 4, then data
                            // type 0. Other data types are accepted unchecked, and an empty value
                            // with a reference table skips the reference check and falls through
                            // to the later ones.
                            if (odrConfigList[0]["REFERENCE_TABLE"].ToString().Length > 0
                                    && lsConfig[i].VALUE != null && lsConfig[i].VALUE.ToString().Length > 0)
                            {
                                oParameters = new DataSet();
                                CSQLManager.MakeParm(ref oParameters, odrConfigList[0]["REFERENCE_FIELD"].ToString(), CEnumerator.DBManager.DataTypes.INTEGER, lsConfig[i].VALUE.ToString(), CEnumerator.DBManager.DBOperators.Is_EqualTo);

                                // The value must exist in REFERENCE_FIELD of the reference table;
                                // zero matching rows fails with message 176.
                                if (oDBManager.GetRowCount(odrConfigList[0]["REFERENCE_TABLE"].ToString(), odrConfigList[0]["REFERENCE_FIELD"].ToString(), oParameters) < 1)
                                {
                                    bPassedValidation = false;

                                    #region ADD MESSAGES

                                    poParameter = new List<string>();
                                    poParameter.Add(odrConfigList[0]["CONFIG_DESCRIPTION"].ToString());

                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 176, poParameter, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.JavaScriptAlert, null, CEnumerator.ReturnCode.FAILURE, null);

                                    #endregion
                                }
                            }

                            else if (odrConfigList.CopyToDataTable().Select("IS_LOV > 0").Length > 0)
                            {
                                // The value must equal one LOV_VALUE among this config's rows; the
                                // quote escaping keeps a value such as it's inside the filter
                                // literal.
                                if (odrConfigList.CopyToDataTable().Select("LOV_VALUE = '" + EscapeFilterLiteral(lsConfig[i].VALUE.ToString()) + "'").Length == 0)
                                {
                                    bPassedValidation = false;

                                    #region ADD MESSAGES

                                    poParameter = new List<string>();
                                    poParameter.Add(odrConfigList[0]["CONFIG_DESCRIPTION"].ToString());

                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 176, poParameter, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.JavaScriptAlert, null, CEnumerator.ReturnCode.FAILURE, null);

                                    #endregion
                                }
                            }

                            else if (Convert.ToInt32(odrConfigList[0]["CONFIG_DATA_TYPE"]) == 4)
                            {
                                // Data type 4 accepts only "0" or "1", the same two values that
                                // AuditChanges describes as Disabled and Enabled.
                                switch (lsConfig[i].VALUE.ToString().ToUpper())
                                {
                                    case "0":
                                    case "1":
                                        break;

                                    default:

                                        bPassedValidation = false;

                                        #region ADD MESSAGES

                                        poParameter = new List<string>();
                                        poParameter.Add(odrConfigList[0]["CONFIG_DESCRIPTION"].ToString());

                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 176, poParameter, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.JavaScriptAlert, null, CEnumerator.ReturnCode.FAILURE, null);

                                        #endregion
                                        break;
                                }
                            }
                            else if ( Convert.ToInt32(odrConfigList[0]["CONFIG_DATA_TYPE"]) == 0 )
                            {
                                // Data type 0 must parse as a decimal, and dValue serves only as
                                // the out target. Parsing uses the current culture, so whether
                                // "1,5" is accepted depends on it.
                                if(!decimal.TryParse(lsConfig[i].VALUE.ToString(), out dValue))
                                {
                                    bPassedValidation = false;

                                    #region ADD MESSAGES

                                    poParameter = new List<string>();
                                    poParameter.Add(odrConfigList[0]["CONFIG_DESCRIPTION"].ToString());

                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 176, poParameter, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.JavaScriptAlert, null, CEnumerator.ReturnCode.FAILURE, null);

                                    #endregion
                                }
                            }
                        }

                        else
                        {
                            #region CHECK FOR MANDATORY VALUES

                            // A null value fails only when the config's IS_MANDATORY cell equals
                            // the string "1"; otherwise leaving a config unset is allowed.
                            if (odrConfigList[0]["IS_MANDATORY"] != DBNull.Value && odrConfigList[0]["IS_MANDATORY"].Equals("1"))
                            {
                                bPassedValidation = false;

                                #region ADD MESSAGES

                                poParameter = new List<string>();
                                poParameter.Add(odrConfigList[0]["CONFIG_DESCRIPTION"].ToString());

                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 176, poParameter, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.JavaScriptAlert, null, CEnumerator.ReturnCode.FAILURE, null);

                                #endregion

                            }


                            #endregion
                        }

                    }

                    else
                    {
                        bPassedValidation = false;
                        #region ADD MEESAGES

                        poParameter = new List<string>();
                        poParameter.Add(lsConfig[i].CONFIG_ID.ToString());
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 177, poParameter, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.JavaScriptAlert, null, CEnumerator.ReturnCode.FAILURE, null);

                        #endregion

                    }

                }

                #endregion CHECK INPUT

                //Additional Validation.......
                if (AdditionalValidationSaveControlSetting(oControlSetting, oCompareDataset) != CEnumerator.ReturnCode.SUCCESS)
                {
                    // AdditionalValidationSaveControlSetting gets the same metadata set; its
                    // failure only clears the flag, so its result joins the checks above rather
                    // than stopping the method.
                    bPassedValidation = false;
                }

                #region VALIDATION RESULT

                if (bPassedValidation)
                {
                    // Reached only when every stage above kept bPassedValidation true.
                    oReturnCode = CEnumerator.ReturnCode.SUCCESS;
                }

                #endregion


            }


            #region GENERIC ERROR HANDLER

            catch (Exception oException)
            {

                #region ERROR HANDLING REDIMENSION

                poParameter = new List<string>();

                #endregion

                poParameter.Add(oException.Message);

                #region ADD MESSAGES

                // An exception, such as reading Tables[0] when a query returned no table, adds
                // message 1 with its text and returns FAILURE.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 1, poParameter, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.JavaScriptAlert, null, CEnumerator.ReturnCode.FAILURE, null);

                #endregion
            }
            #endregion

            #region FINALLY

            finally
            {
                // END is signalled on every exit, including the early returns of the security
                // checks.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);

                oDBManager = null;
                oTools = null;
                poParameter = null;
                oDiagnostics = null;
            }

            #endregion

            return oReturnCode;
        }

        #endregion

        #endregion

        #endregion
    }
}
