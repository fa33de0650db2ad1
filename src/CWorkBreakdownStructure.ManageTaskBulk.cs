/*
 * Checks a task's custom rule criteria against characteristic data held in a DataSet, and runs
 * task operations in bulk. The two criteria methods work the same way. They narrow OBJECT_INFO to
 * the given documents, then check the value criteria (LOV_TYPE 0) and the list-of-values criteria
 * (LOV_TYPE 1) for object types 1 and 0, collecting the matched characteristic and LOV ids as
 * comma-separated lists. Only after every check passes do they turn those lists into SQL text
 * through CSQLManager.GetSQL, appended to the caller's list. ManageTaskBulk splits its input by
 * PROCESS_ID, calls ManageTask for each process and merges the status and messages back into the
 * input. When a bulk operation id is given, it also reports total, progress and final status
 * through CUtility.UpdateBulkOperation.
 */
using System;


using System.Data;


using Wrench_Shared;


using Wrench_Utilities;


using Wrench_FileManager;


using Wrench_SQLBank;


using Wrench_MessageBank;


using System.Collections.Generic;



namespace PelvaNix 


{

    /// <summary>


    /// Summary description for CWorkBreakdownStructure.


    /// </summary>

    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Returns true and fills sSql only when every criterion of iRuleID is met for iTaskID. A
        /// failed criterion returns false, with sSql left as the empty list created below. The
        /// method changes oDsObjectAndRuleInfo in place: OBJECT_INFO is narrowed to the given
        /// documents and date VALUE cells in RULE_CUSTOM_INFO are rewritten, so a caller that
        /// reuses the DataSet sees both changes. Type 1 list lookups here search OBJECT_INFO
        /// without limiting OBJECT_ID to the task.
        /// </summary>
        private bool CustomCriteriaProcessingOld(int iTaskID, int iRuleID, string sDocIds, DataSet oDsObjectAndRuleInfo, ref List<string> sSql)
        {

            CDiagnostics loDiagnosis = new CDiagnostics(ref moBaton);
            List<string> sErrorDescription = null;
            List<string> lsValue = null;
            DataRow[] drRulesCustom = null;
            DataRow[] drRules = null;
            DataRow[] drRuleOnly = null;
            DataTable dtRules = new DataTable();
            DataTable dtRulesObject = new DataTable();
            DataTable dtRulesDoc = new DataTable();
            DataTable oDtTempDocInfo = new DataTable();
            DataRow[] drDocInfo = null;
            DataTable dtDistinctChars = new DataTable();
            DateTime oDateTime;

            int iCharID = 0, iObjectType = 0, iConsiderAllLOV = 0, iLovID = 0, iDataType = 0;
            string sObjectCharIDs = string.Empty, sDocCharIDs = string.Empty, sDocLovIds = string.Empty;
            string sDocObjCharIDs = string.Empty, sDocObjLovIds = string.Empty;
            bool bResult = false, blnFlag = false;


            try
            {

                loDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // This guard returns false before sSql is touched, so the caller's list is kept.
                // If the DataSet lacks OBJECT_INFO or RULE_CUSTOM_INFO, the table indexer returns
                // null and the Rows access throws, which the catch turns into a message and false.
                if (iRuleID <= 0 || oDsObjectAndRuleInfo == null || oDsObjectAndRuleInfo.Tables.Count < 1 || oDsObjectAndRuleInfo.Tables["OBJECT_INFO"].Rows.Count == 0
                    || oDsObjectAndRuleInfo.Tables["RULE_CUSTOM_INFO"].Rows.Count == 0)
                    return bResult;

                // From here on, every early return hands back this empty list. Statements are
                // added only at the end, after all checks have passed.
                sSql = new List<string>();

                // sDocIds is spliced into an IN filter and must be a comma-separated list of
                // numbers; for example "5,7" gives IDOC_ID IN(5,7). A null sDocIds throws here and
                // ends in the catch.
                if (sDocIds.Length > 0)
                {
                    if (oDsObjectAndRuleInfo.Tables["OBJECT_INFO"].Select("IDOC_ID IN(" + sDocIds + ")").Length > 0)
                        oDtTempDocInfo = oDsObjectAndRuleInfo.Tables["OBJECT_INFO"].Select("IDOC_ID IN(" + sDocIds + ")").CopyToDataTable();

                    if (oDtTempDocInfo != null && oDtTempDocInfo.Rows.Count > 0)
                    {
                        // All document rows (OBJECT_TYPE 0) are removed, and the copies of the
                        // selected documents' rows are merged back, so the type 0 lookups below
                        // only see the selected documents. The copy was taken before the removal,
                        // which is why it still holds those rows.
                        drRules = oDsObjectAndRuleInfo.Tables["OBJECT_INFO"].Select("OBJECT_TYPE=0");

                        if (drRules != null && drRules.Length > 0)
                        {
                            for (int ri = 0; ri < drRules.Length; ri++)
                                oDsObjectAndRuleInfo.Tables["OBJECT_INFO"].Rows.Remove(drRules[ri]);
                        }

                        oDsObjectAndRuleInfo.Tables["OBJECT_INFO"].Merge(oDtTempDocInfo);
                    }
                    // When document ids were given but none were found, any type 0 criterion in
                    // RULE_CUSTOM_INFO, for this rule or any other, fails the check at once.
                    if (oDtTempDocInfo == null || oDtTempDocInfo.Rows.Count == 0)
                    {
                        if (oDsObjectAndRuleInfo.Tables["RULE_CUSTOM_INFO"].Select("OBJECT_TYPE=0").Length > 0)
                            return bResult;
                    }
                }


                CDBManager loDBManager = new CDBManager(ref moBaton);


                //Fetching category + text LOV chars with OR condition



                drRulesCustom = oDsObjectAndRuleInfo.Tables["RULE_CUSTOM_INFO"].Select("LOV_TYPE= 0 AND RULE_ID=" + iRuleID + " ");

                // Every LOV_TYPE 0 criterion of the rule must be matched by a row of this task.
                // The first miss returns false. Each matched CHAR_ID is appended to
                // sObjectCharIDs, giving for example "12,15" after two matches.
                if (drRulesCustom != null && drRulesCustom.Length > 0)
                {
                    for (int i = 0; i < drRulesCustom.Length; i++)
                    {

                        // Ids that fail to parse become 0 and are used as 0 in the filters below.
                        int.TryParse(drRulesCustom[i]["CHAR_ID"].ToString(), out iCharID);
                        int.TryParse(drRulesCustom[i]["OBJECT_TYPE"].ToString(), out iObjectType);
                        
                        int.TryParse(drRulesCustom[i]["DATA_TYPE"].ToString(), out iDataType);

                        // DATA_TYPE 3 values are parsed as dates and rewritten in place as
                        // dd-MM-yyyy text, so they compare as text with OBJECT_INFO. A value that
                        // fails to parse becomes the text of DateTime.MinValue.
                        if (iDataType == 3 && drRulesCustom[i]["VALUE"].ToString().Length > 0)
                        {
                            DateTime.TryParse(drRulesCustom[i]["VALUE"].ToString(), out oDateTime);
                            drRulesCustom[i]["VALUE"] = oDateTime.ToString("dd-MM-yyyy");
                        }


                        // The filter column is built from the char id. For example, char 12, value
                        // Red, type 1 and task 40 give CHAR_12='Red' AND OBJECT_TYPE = 1 AND
                        // OBJECT_ID = 40. If OBJECT_INFO has no such CHAR_ column, Select throws
                        // and the method ends in the catch.
                        if (oDsObjectAndRuleInfo.Tables["OBJECT_INFO"].Select("CHAR_" + iCharID + "='" + drRulesCustom[i]["VALUE"].ToString() + "'"
                             + " AND OBJECT_TYPE = " + iObjectType + " AND OBJECT_ID = " + iTaskID + "").Length == 0)
                            return bResult;
                        if (sObjectCharIDs.Length == 0)
                            sObjectCharIDs = iCharID.ToString();
                        else
                            sObjectCharIDs = sObjectCharIDs + "," + iCharID.ToString();

                    }
                }


                // LOV_TYPE 1 criteria are copied into dtRules. When there are none, dtRules stays
                // the empty table from the declaration and the whole block below is skipped.
                if (oDsObjectAndRuleInfo.Tables["RULE_CUSTOM_INFO"].Select("LOV_TYPE= 1 AND RULE_ID=" + iRuleID + " ").Length > 0)
                {
                    dtRules = oDsObjectAndRuleInfo.Tables["RULE_CUSTOM_INFO"].Select("LOV_TYPE= 1 AND RULE_ID=" + iRuleID + " ").CopyToDataTable();
                }


                if (dtRules != null && dtRules.Rows.Count > 0)
                {
                    // Type 1 list criteria are grouped by distinct CHAR_ID. Each characteristic is
                    // then checked against all of its own LOV rows.
                    if (dtRules.Select("OBJECT_TYPE = 1 AND RULE_ID=" + iRuleID + " ").Length > 0)
                        dtRulesObject = dtRules.Select("OBJECT_TYPE = 1 AND RULE_ID=" + iRuleID + " ").CopyToDataTable();


                    if (dtRulesObject != null && dtRulesObject.Rows.Count > 0)
                    {
                        DataView oView = new DataView(dtRulesObject);
                        dtDistinctChars = oView.ToTable(true, new string[] { "CHAR_ID" });
                        if (dtDistinctChars != null && dtDistinctChars.Rows.Count > 0)
                        {
                            for (int k = 0; k < dtDistinctChars.Rows.Count; k++)
                            {                               

                                int.TryParse(dtDistinctChars.Rows[k]["CHAR_ID"].ToString(), out iCharID);
                                drRuleOnly = dtRulesObject.Select("CHAR_ID=" + iCharID);

                                if (drRuleOnly != null && drRuleOnly.Length > 0)
                                {
                                    // CONSIDER_ALL_LOV is read from the characteristic's first row
                                    // only. When it is 0, every listed LOV must be present and the
                                    // first missing one returns false. Otherwise missing LOVs are
                                    // skipped, but at least one must match, which blnFlag tracks.
                                    // Example: char 8 with LOVs 3 and 4, where only 3 is present,
                                    // fails with 0 and passes with 1, adding 8 and 3 to the lists.
                                    int.TryParse(drRuleOnly[0]["CONSIDER_ALL_LOV"].ToString(), out iConsiderAllLOV);
                                    blnFlag = false;
                                    for (int l = 0; l < drRuleOnly.Length; l++)
                                    {

                                        int.TryParse(drRuleOnly[l]["LOV_ID"].ToString(), out iLovID);

                                        if (oDsObjectAndRuleInfo.Tables["OBJECT_INFO"].Select("OBJECT_TYPE = 1 AND CHAR_ID =" + iCharID
                                            + " AND LOV_ID =" + iLovID + "").Length == 0)
                                        {
                                            if (iConsiderAllLOV == 0)
                                                return bResult;
                                            continue;
                                        }

                                        blnFlag = true;

                                        // The char id is appended once per matched LOV. So two
                                        // matched LOVs of char 8 give sDocCharIDs "8,8" beside
                                        // sDocLovIds "3,4", and the two lists stay aligned by
                                        // position.
                                        if (sDocCharIDs.Length == 0)
                                            sDocCharIDs = iCharID.ToString();
                                        else
                                            sDocCharIDs = sDocCharIDs + "," + iCharID.ToString();

                                        if (sDocLovIds.Length == 0)
                                            sDocLovIds = iLovID.ToString();
                                        else
                                            sDocLovIds = sDocLovIds + "," + iLovID.ToString();
                                    }

                                    if (!blnFlag)
                                        return bResult;
                                }
                            }
                        }
                    }


                    // Type 0 criteria go through the same per-characteristic check against the
                    // document rows, collecting into sDocObjCharIDs and sDocObjLovIds. This lookup
                    // does not filter on OBJECT_ID.
                    if (dtRules.Select("OBJECT_TYPE = 0 AND RULE_ID=" + iRuleID + " ").Length > 0)
                        dtRulesDoc = dtRules.Select("OBJECT_TYPE = 0 AND RULE_ID=" + iRuleID + " ").CopyToDataTable();


                    if (dtRulesDoc != null && dtRulesDoc.Rows.Count > 0)
                    {
                        DataView oView = new DataView(dtRulesDoc);
                        dtDistinctChars = oView.ToTable(true, new string[] { "CHAR_ID" });
                        if (dtDistinctChars != null && dtDistinctChars.Rows.Count > 0)
                        {
                            for (int k = 0; k < dtDistinctChars.Rows.Count; k++)
                            {
                                int.TryParse(dtDistinctChars.Rows[k]["CHAR_ID"].ToString(), out iCharID);
                                drRuleOnly = dtRulesDoc.Select("CHAR_ID=" + iCharID);

                                if (drRuleOnly != null && drRuleOnly.Length > 0)
                                {
                                    int.TryParse(drRuleOnly[0]["CONSIDER_ALL_LOV"].ToString(), out iConsiderAllLOV);
                                    blnFlag = false;
                                    for (int l = 0; l < drRuleOnly.Length; l++)
                                    {

                                        int.TryParse(drRuleOnly[l]["LOV_ID"].ToString(), out iLovID);

                                        if (oDsObjectAndRuleInfo.Tables["OBJECT_INFO"].Select("OBJECT_TYPE = 0 AND CHAR_ID =" + iCharID
                                            + " AND LOV_ID =" + iLovID + "").Length == 0)
                                        {
                                            if (iConsiderAllLOV == 0)
                                                return bResult;
                                            continue;
                                        }

                                        blnFlag = true;

                                        if (sDocObjCharIDs.Length == 0)
                                            sDocObjCharIDs = iCharID.ToString();
                                        else
                                            sDocObjCharIDs = sDocObjCharIDs + "," + iCharID.ToString();

                                        if (sDocObjLovIds.Length == 0)
                                            sDocObjLovIds = iLovID.ToString();
                                        else
                                            sDocObjLovIds = sDocObjLovIds + "," + iLovID.ToString();
                                    }

                                    if (!blnFlag)
                                        return bResult;
                                }
                            }
                        }
                    }
                }
                // Each non-empty list becomes one GetSQL statement. The statement ids 1126, 1127
                // and 1128 are resolved by the SQL bank. Positions in lsValue follow the indexed
                // comments; note that 1128 takes the LOV list second and the rule id third.
                if (sObjectCharIDs.Length > 0)
                {
                    lsValue = new List<string>();
                    lsValue.Add(iTaskID.ToString());    //0                    
                    lsValue.Add(iRuleID.ToString());        //1
                    lsValue.Add(sObjectCharIDs);        //2
                    sSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.OBA, 1126, lsValue));
                }

                if (sDocCharIDs.Length > 0)
                {
                    lsValue = new List<string>();
                    lsValue.Add(iTaskID.ToString());    //0                    
                    lsValue.Add(iRuleID.ToString());        //1
                    lsValue.Add(sDocCharIDs.ToString());        //2
                    // The trailing flag is 1 for the list built from type 1 criteria. The same
                    // statement ids below receive 0 for the type 0 list.
                    lsValue.Add("1");        //3
                    sSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.OBA, 1127, lsValue));

                    if (sDocLovIds.Length > 0)
                    {
                        lsValue = new List<string>();
                        lsValue.Add(iTaskID.ToString());    //0                    
                        lsValue.Add(sDocLovIds.ToString());        //1
                        lsValue.Add(iRuleID.ToString());        //2
                        lsValue.Add(sDocCharIDs.ToString());        //3
                        lsValue.Add("1");        //4
                        sSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.OBA, 1128, lsValue));          
                    }
                }

                if (sDocObjCharIDs.Length > 0)
                {
                    lsValue = new List<string>();
                    lsValue.Add(iTaskID.ToString());    //0                    
                    lsValue.Add(iRuleID.ToString());        //1
                    lsValue.Add(sDocObjCharIDs);        //2
                    lsValue.Add("0");        //3
                    sSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.OBA, 1127, lsValue));

                    if (sDocObjLovIds.Length > 0)
                    {
                        lsValue = new List<string>();
                        lsValue.Add(iTaskID.ToString());    //0                    
                        lsValue.Add(sDocObjLovIds.ToString());        //1
                        lsValue.Add(iRuleID.ToString());        //2
                        lsValue.Add(sDocObjCharIDs);        //3
                        lsValue.Add("0");        //4
                        sSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.OBA, 1128, lsValue));
                        
                    }
                }
                bResult = true;
            }
            catch (Exception e)
            {
                // Any exception, including a Select error from unusable filter text, is reported
                // as OBA message 1 carrying the exception text, and false is returned.
                sErrorDescription = new List<string>();
                sErrorDescription.Add(e.Message);
                bResult = false;
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.OBA, 1, sErrorDescription, (int)(CEnumerator.MessageType.Task)));
            }

            finally
            {
                // This runs on every exit, including the early returns, so each Entry diagnostic
                // is matched by an Exit.
                loDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                loDiagnosis = null;
                sErrorDescription = null;
                lsValue = null;
                drRulesCustom = null;
                drRules = null;
                drRuleOnly = null;
                dtRules = null;
                dtRulesObject = null;
                dtRulesDoc = null;
                oDtTempDocInfo = null;
                drDocInfo = null;
                dtDistinctChars = null;
            }
            return bResult;
        }

        /// <summary>
        /// Same check and outputs as CustomCriteriaProcessingOld, with these differences. Value
        /// criteria read the CHAR_&lt;id&gt;_001 column for type 1 and CHAR_&lt;id&gt;_000 for type
        /// 0, and rows of any other type are neither checked nor collected. Single quotes in values
        /// are doubled. Type 1 list lookups are limited to iTaskID. The missing-document check only
        /// considers iRuleID. It changes oDsObjectAndRuleInfo in the same ways.
        /// </summary>
        private bool CustomCriteriaProcessing(int iTaskID, int iRuleID, string sDocIds, DataSet oDsObjectAndRuleInfo, ref List<string> sSql)
        {
            CDiagnostics loDiagnosis = new CDiagnostics(ref moBaton);
            List<string> sErrorDescription = null;
            List<string> lsValue = null;
            DataRow[] drRulesCustom = null;
            DataRow[] drRules = null;
            DataRow[] drRuleOnly = null;
            DataTable dtRules = new DataTable();
            DataTable dtRulesObject = new DataTable();
            DataTable dtRulesDoc = new DataTable();
            DataTable oDtTempDocInfo = new DataTable();
            DataRow[] drDocInfo = null;
            DataTable dtDistinctChars = new DataTable();
            DateTime oDateTime;
            int iCharID = 0, iObjectType = 0, iConsiderAllLOV = 0, iLovID = 0, iDataType = 0;
            string sObjectCharIDs = string.Empty, sDocCharIDs = string.Empty, sDocLovIds = string.Empty;
            string sDocObjCharIDs = string.Empty, sDocObjLovIds = string.Empty;
            bool bResult = false, blnFlag = false;
            try
            {
                loDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // Returns false, with the caller's sSql untouched, when the rule id is not
                // positive or either table is empty.
                if (iRuleID <= 0 || oDsObjectAndRuleInfo == null || oDsObjectAndRuleInfo.Tables.Count < 1 || oDsObjectAndRuleInfo.Tables["OBJECT_INFO"].Rows.Count == 0
                    || oDsObjectAndRuleInfo.Tables["RULE_CUSTOM_INFO"].Rows.Count == 0)
                    return bResult;
                // Every later early return leaves this empty list in sSql; statements are added
                // only once all checks pass.
                sSql = new List<string>();
                // OBJECT_INFO is narrowed to the documents in sDocIds, a comma-separated number
                // list spliced into an IN filter. All type 0 rows are removed and the selected
                // documents' copied rows are merged back.
                if (sDocIds.Length > 0)
                {
                    if (oDsObjectAndRuleInfo.Tables["OBJECT_INFO"].Select("IDOC_ID IN(" + sDocIds + ")").Length > 0)
                        oDtTempDocInfo = oDsObjectAndRuleInfo.Tables["OBJECT_INFO"].Select("IDOC_ID IN(" + sDocIds + ")").CopyToDataTable();
                    if (oDtTempDocInfo != null && oDtTempDocInfo.Rows.Count > 0)
                    {
                        drRules = oDsObjectAndRuleInfo.Tables["OBJECT_INFO"].Select("OBJECT_TYPE=0");
                        if (drRules != null && drRules.Length > 0)
                        {
                            for (int ri = 0; ri < drRules.Length; ri++)
                                oDsObjectAndRuleInfo.Tables["OBJECT_INFO"].Rows.Remove(drRules[ri]);
                        }
                        oDsObjectAndRuleInfo.Tables["OBJECT_INFO"].Merge(oDtTempDocInfo);
                    }
                    if (oDtTempDocInfo == null || oDtTempDocInfo.Rows.Count == 0)
                    {
                        // If none of the given documents appear in OBJECT_INFO, any rule with a
                        // document criterion fails. The filter is limited to the criteria of
                        // iRuleID.
                        if (oDsObjectAndRuleInfo.Tables["RULE_CUSTOM_INFO"].Select("OBJECT_TYPE=0 AND RULE_ID=" + iRuleID).Length > 0)
                            return bResult;
                    }
                }
                CDBManager loDBManager = new CDBManager(ref moBaton);
                //Fetching category + text LOV chars with OR condition
                drRulesCustom = oDsObjectAndRuleInfo.Tables["RULE_CUSTOM_INFO"].Select("LOV_TYPE= 0 AND RULE_ID=" + iRuleID + " ");
                if (drRulesCustom != null && drRulesCustom.Length > 0)
                {
                    for (int i = 0; i < drRulesCustom.Length; i++)
                    {
                        int.TryParse(drRulesCustom[i]["CHAR_ID"].ToString(), out iCharID);
                        int.TryParse(drRulesCustom[i]["OBJECT_TYPE"].ToString(), out iObjectType);
                        int.TryParse(drRulesCustom[i]["DATA_TYPE"].ToString(), out iDataType);
                        // Dates (DATA_TYPE 3) are normalised to dd-MM-yyyy in the RULE_CUSTOM_INFO
                        // row itself before the comparison.
                        if (iDataType == 3 && drRulesCustom[i]["VALUE"].ToString().Length > 0)
                        {
                            DateTime.TryParse(drRulesCustom[i]["VALUE"].ToString(), out oDateTime);
                            drRulesCustom[i]["VALUE"] = oDateTime.ToString("dd-MM-yyyy");
                        }
                        // Type 1 compares against the _001 column. For char 12 and value A'B, the
                        // filter reads CHAR_12_001 ='A''B', with the quote doubled as DataTable
                        // expressions require.
                        if (iObjectType == 1)
                        {
                            if (oDsObjectAndRuleInfo.Tables["OBJECT_INFO"].Select("CHAR_" + iCharID + "_001 ='" + drRulesCustom[i]["VALUE"].ToString().Replace("'", "''") + "'"
                              + " AND OBJECT_TYPE = " + iObjectType + " AND OBJECT_ID = " + iTaskID + "").Length == 0)
                                return bResult;

                            if (sObjectCharIDs.Length == 0)
                                sObjectCharIDs = iCharID.ToString();
                            else
                                sObjectCharIDs = sObjectCharIDs + "," + iCharID.ToString();
                        }
                        else if (iObjectType == 0)
                        {
                            // Type 0 rows must also match OBJECT_ID = iTaskID. Each match adds the
                            // char id to the same sObjectCharIDs list used for type 1.
                            if (oDsObjectAndRuleInfo.Tables["OBJECT_INFO"].Select("CHAR_" + iCharID + "_000 ='" + drRulesCustom[i]["VALUE"].ToString().Replace("'", "''") + "'"
                              + " AND OBJECT_TYPE = " + iObjectType + " AND OBJECT_ID = " + iTaskID + "").Length == 0)
                                return bResult;

                            if (sObjectCharIDs.Length == 0)
                                sObjectCharIDs = iCharID.ToString();
                            else
                                sObjectCharIDs = sObjectCharIDs + "," + iCharID.ToString();
                        }

                      

                    }
                }
                // LOV_TYPE 1 criteria for this rule are copied out. dtRules remains the empty
                // declared table when none exist.
                if (oDsObjectAndRuleInfo.Tables["RULE_CUSTOM_INFO"].Select("LOV_TYPE= 1 AND RULE_ID=" + iRuleID + " ").Length > 0)
                {
                    dtRules = oDsObjectAndRuleInfo.Tables["RULE_CUSTOM_INFO"].Select("LOV_TYPE= 1 AND RULE_ID=" + iRuleID + " ").CopyToDataTable();
                }
                if (dtRules != null && dtRules.Rows.Count > 0)
                {
                    if (dtRules.Select("OBJECT_TYPE = 1 AND RULE_ID=" + iRuleID + " ").Length > 0)
                        dtRulesObject = dtRules.Select("OBJECT_TYPE = 1 AND RULE_ID=" + iRuleID + " ").CopyToDataTable();
                    if (dtRulesObject != null && dtRulesObject.Rows.Count > 0)
                    {
                        DataView oView = new DataView(dtRulesObject);
                        dtDistinctChars = oView.ToTable(true, new string[] { "CHAR_ID" });

                        if (dtDistinctChars != null && dtDistinctChars.Rows.Count > 0)
                        {
                            for (int k = 0; k < dtDistinctChars.Rows.Count; k++)
                            {                               

                                // Each distinct characteristic of the type 1 list criteria is
                                // checked against its own LOV rows only.
                                int.TryParse(dtDistinctChars.Rows[k]["CHAR_ID"].ToString(), out iCharID);
                                drRuleOnly = dtRulesObject.Select("CHAR_ID=" + iCharID);

                                if (drRuleOnly != null && drRuleOnly.Length > 0)
                                {
                                    // CONSIDER_ALL_LOV from the first row sets the mode. A value
                                    // of 0 requires every listed LOV; any other value requires at
                                    // least one, tracked by blnFlag.
                                    int.TryParse(drRuleOnly[0]["CONSIDER_ALL_LOV"].ToString(), out iConsiderAllLOV);
                                    blnFlag = false;
                                    for (int l = 0; l < drRuleOnly.Length; l++)
                                    {

                                        int.TryParse(drRuleOnly[l]["LOV_ID"].ToString(), out iLovID);

                                        // This lookup is limited to iTaskID. A type 1 row of this
                                        // task carrying this char and value counts as a
                                        // match.
                                        if (oDsObjectAndRuleInfo.Tables["OBJECT_INFO"].Select("OBJECT_TYPE = 1 AND CHAR_ID =" + iCharID
                                            + " AND LOV_ID =" + iLovID + " AND OBJECT_ID = " + iTaskID + "").Length == 0)
                                        {
                                            if (iConsiderAllLOV == 0)
                                                return bResult;
                                            continue;
                                        }

                                        blnFlag = true;

                                        // Char ids are appended once per matched LOV, so the char
                                        // and LOV lists stay aligned by position.
                                        if (sDocCharIDs.Length == 0)
                                            sDocCharIDs = iCharID.ToString();
                                        else
                                            sDocCharIDs = sDocCharIDs + "," + iCharID.ToString();

                                        if (sDocLovIds.Length == 0)
                                            sDocLovIds = iLovID.ToString();
                                        else
                                            sDocLovIds = sDocLovIds + "," + iLovID.ToString();
                                    }

                                    if (!blnFlag)
                                        return bResult;
                                }
                            }
                        }
                    }


                    // Type 0 list criteria are checked the same way against the document rows.
                    // When ids were given, the narrowing above limited those rows to sDocIds.
                    if (dtRules.Select("OBJECT_TYPE = 0 AND RULE_ID=" + iRuleID + " ").Length > 0)
                        dtRulesDoc = dtRules.Select("OBJECT_TYPE = 0 AND RULE_ID=" + iRuleID + " ").CopyToDataTable();
                    if (dtRulesDoc != null && dtRulesDoc.Rows.Count > 0)
                    {
                        DataView oView = new DataView(dtRulesDoc);
                        dtDistinctChars = oView.ToTable(true, new string[] { "CHAR_ID" });
                        if (dtDistinctChars != null && dtDistinctChars.Rows.Count > 0)
                        {
                            for (int k = 0; k < dtDistinctChars.Rows.Count; k++)
                            {
                                int.TryParse(dtDistinctChars.Rows[k]["CHAR_ID"].ToString(), out iCharID);
                                drRuleOnly = dtRulesDoc.Select("CHAR_ID=" + iCharID);
                                if (drRuleOnly != null && drRuleOnly.Length > 0)
                                {
                                    int.TryParse(drRuleOnly[0]["CONSIDER_ALL_LOV"].ToString(), out iConsiderAllLOV);
                                    blnFlag = false;
                                    for (int l = 0; l < drRuleOnly.Length; l++)
                                    {
                                        // A missing LOV fails at once in all-LOV mode; otherwise
                                        // it is skipped, and the blnFlag check after the loop
                                        // requires at least one match.
                                        int.TryParse(drRuleOnly[l]["LOV_ID"].ToString(), out iLovID);
                                        if (oDsObjectAndRuleInfo.Tables["OBJECT_INFO"].Select("OBJECT_TYPE = 0 AND CHAR_ID =" + iCharID
                                            + " AND LOV_ID =" + iLovID + "").Length == 0)
                                        {
                                            if (iConsiderAllLOV == 0)
                                                return bResult;
                                            continue;
                                        }
                                        blnFlag = true;
                                        if (sDocObjCharIDs.Length == 0)
                                            sDocObjCharIDs = iCharID.ToString();
                                        else
                                            sDocObjCharIDs = sDocObjCharIDs + "," + iCharID.ToString();
                                        if (sDocObjLovIds.Length == 0)
                                            sDocObjLovIds = iLovID.ToString();
                                        else
                                            sDocObjLovIds = sDocObjLovIds + "," + iLovID.ToString();
                                    }
                                    if (!blnFlag)
                                        return bResult;
                                }
                            }
                        }
                    }
                }
                // Statements are built only once every criterion has passed. Each list holds
                // comma-separated ids such as "8,8" and "3,4".
                if (sObjectCharIDs.Length > 0)
                {
                    lsValue = new List<string>();
                    lsValue.Add(iTaskID.ToString());    //0                    
                    lsValue.Add(iRuleID.ToString());        //1
                    lsValue.Add(sObjectCharIDs);        //2
                    sSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.OBA, 1126, lsValue));
                }
                if (sDocCharIDs.Length > 0)
                {
                    lsValue = new List<string>();
                    lsValue.Add(iTaskID.ToString());    //0                    
                    lsValue.Add(iRuleID.ToString());        //1
                    lsValue.Add(sDocCharIDs.ToString());        //2
                    // Flag 1 marks the type 1 list; the type 0 list below passes 0 to the same
                    // statement ids.
                    lsValue.Add("1");        //3
                    sSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.OBA, 1127, lsValue));
                    if (sDocLovIds.Length > 0)
                    {
                        lsValue = new List<string>();
                        lsValue.Add(iTaskID.ToString());    //0                    
                        lsValue.Add(sDocLovIds.ToString());        //1
                        lsValue.Add(iRuleID.ToString());        //2
                        lsValue.Add(sDocCharIDs.ToString());        //3
                        lsValue.Add("1");        //4
                        sSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.OBA, 1128, lsValue));
                    }
                }
                if (sDocObjCharIDs.Length > 0)
                {
                    lsValue = new List<string>();
                    lsValue.Add(iTaskID.ToString());    //0                    
                    lsValue.Add(iRuleID.ToString());        //1
                    lsValue.Add(sDocObjCharIDs);        //2
                    lsValue.Add("0");        //3
                    sSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.OBA, 1127, lsValue));
                    if (sDocObjLovIds.Length > 0)
                    {
                        lsValue = new List<string>();
                        lsValue.Add(iTaskID.ToString());    //0                    
                        lsValue.Add(sDocObjLovIds.ToString());        //1
                        lsValue.Add(iRuleID.ToString());        //2
                        lsValue.Add(sDocObjCharIDs);        //3
                        lsValue.Add("0");        //4
                        sSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.OBA, 1128, lsValue));
                    }
                }
                bResult = true;
            }
            catch (Exception e)
            {
                // An exception is reported as OBA message 1 with its text, and false is returned.
                sErrorDescription = new List<string>();
                sErrorDescription.Add(e.Message);
                bResult = false;
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.OBA, 1, sErrorDescription, (int)(CEnumerator.MessageType.Task)));
            }
            finally
            {
                // This runs on every exit, early returns included, so each Entry diagnostic has a
                // matching Exit.
                loDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                loDiagnosis = null;
                sErrorDescription = null;
                lsValue = null;
                drRulesCustom = null;
                drRules = null;
                drRuleOnly = null;
                dtRules = null;
                dtRulesObject = null;
                dtRulesDoc = null;
                oDtTempDocInfo = null;
                drDocInfo = null;
                dtDistinctChars = null;
            }
            return bResult;
        }

        /// <summary>
        /// Runs the task operation for every process in the input and records the status of each.
        /// </summary>
        public CEnumerator.ReturnCode ManageTaskBulk(CEnumerator.Task.Operations eTaskOperation, ref DataSet roDsInput)
        {
            // lnRetVal ends as the result of the last ManageTask call, not a summary of all rows.
            // The aggregate status computed later only goes to the bulk operation record.
            CEnumerator.ReturnCode lnRetVal = CEnumerator.ReturnCode.Failure;
            CUtility loUtility = new CUtility(ref moBaton);
            CDiagnostics loDiagnosis = new CDiagnostics(ref moBaton);
            CTools loTools;
            DataSet loSSingleRecordDS;
            string sErrDescription = string.Empty;
            int iInputRows = 0;
            int iProcessID = 0;
            DataTable dtObjectInfo = null;
            DataSet loInput = null;
            DataRow loInputRow = null;
            DataRow[] dtDataRows;
            int iReturnStatus = -5;  // Default is NA. Hence, start with Neither Failed nor Success (-5)

            int iBulkOperationID = -1;

            string sStatusDescription = string.Empty;
            try
            {
                loDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                

                if (roDsInput == null || !roDsInput.Tables.Contains("INPUT_MAIN")
                    || roDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0 || !roDsInput.Tables["INPUT_MAIN"].Columns.Contains("PROCESS_ID"))
                {
                    // The input must have an INPUT_MAIN table with rows and a PROCESS_ID column.
                    // Otherwise OBA message 2 is queued, no process runs and Failure is returned.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.OBA,
                        2, null, (int)(CEnumerator.MessageType.Task)));
                    lnRetVal = CEnumerator.ReturnCode.Failure;
                }

                else
                {
                    loTools = new CTools(ref moBaton);
                    if (eTaskOperation == CEnumerator.Task.Operations.Create || eTaskOperation == CEnumerator.Task.Operations.Modify
                        || eTaskOperation == CEnumerator.Task.Operations.Move)
                    {                       


                        // For Create, Modify and Move, a PROCESS_DETAILS table is added when
                        // missing, so the per-process detail rows merged at the end of each
                        // iteration have a target.
                        if (!roDsInput.Tables.Contains("PROCESS_DETAILS"))
                        {
                            dtObjectInfo = new DataTable();
                            dtObjectInfo = loTools.CreateTableProcessDetails();
                            roDsInput.Tables.Add(dtObjectInfo);
                        }                        
                        
                        
                    }

                    iInputRows = roDsInput.Tables["INPUT_MAIN"].Rows.Count;


                    // The bulk operation id is taken from the first row only. If the column is
                    // absent, the id stays -1; if its text does not parse, TryParse sets 0. Either
                    // way the > 0 checks below skip progress and final status, but this first
                    // update is still sent with the total count.
                    if (roDsInput.Tables["INPUT_MAIN"].Columns.Contains("BULK_OPERATION_ID"))
                    {
                        int.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[0]["BULK_OPERATION_ID"].ToString(), out iBulkOperationID);

                        loInput = new DataSet();
                        loInput = loUtility.GetSchemaBulkOperation();

                        loInputRow = loInput.Tables["INPUT_MAIN"].NewRow();
                        loInputRow["PROCESS_ID"] = 1;
                        loInputRow["BULK_OPERATION_ID"] = iBulkOperationID;
                        loInputRow["TOTAL_COUNT"] = iInputRows;                        
                        loInput.Tables["INPUT_MAIN"].Rows.Add(loInputRow);
                        loUtility.UpdateBulkOperation(loInput);
                    }

                    for (int i = 0; i < iInputRows; i++)
                    {
                        loSSingleRecordDS = new DataSet();
                        // A PROCESS_ID that does not parse becomes 0 and is still passed on.
                        int.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[i]["PROCESS_ID"].ToString(), out iProcessID);

                        // Extracts one process's data into its own DataSet, which ManageTask takes
                        // by reference and may replace.
                        loSSingleRecordDS = loTools.GetSingleProcessInputData<DataSet>(iProcessID, roDsInput, true);
                        if (iBulkOperationID > 0)
                        {
                            // With a bulk operation id, each ManageTask call is followed by a
                            // progress update.
                            lnRetVal = ManageTask(ref loSSingleRecordDS, eTaskOperation);


                            loInput = new DataSet();
                            loInput = loUtility.GetSchemaBulkOperation();

                            loInputRow = loInput.Tables["INPUT_MAIN"].NewRow();
                            loInputRow["PROCESS_ID"] = 1;
                            loInputRow["BULK_OPERATION_ID"] = iBulkOperationID;
                            
                            // Progress is the 1-based count of processed rows, so with three rows
                            // the updates carry 1, 2 and 3.
                            loInputRow["PROCESS_COUNT"] = i + 1;
                            loInput.Tables["INPUT_MAIN"].Rows.Add(loInputRow);
                            loUtility.UpdateBulkOperation(loInput);
                        }
                        else
                        {
                            // Without a bulk operation id, the process runs with no progress
                            // reporting.
                            lnRetVal = ManageTask(ref loSSingleRecordDS, eTaskOperation);  
                        }
                       
                        // Both strings are reset before each call, so text from the previous
                        // process is not carried over when nothing is written for this one.
                        sErrDescription = string.Empty;
                        sStatusDescription = string.Empty;
                        loTools.ManageMessage(iProcessID, ref sErrDescription, ref sStatusDescription);
                        // Status and message columns are added to the single-record table when
                        // missing. The status column is typed string and receives the numeric
                        // return code as text.
                        if (!loSSingleRecordDS.Tables["INPUT_MAIN"].Columns.Contains("_PROCESS_STATUS_"))
                            loSSingleRecordDS.Tables["INPUT_MAIN"].Columns.Add("_PROCESS_STATUS_", typeof(string));
                        loSSingleRecordDS.Tables["INPUT_MAIN"].Rows[0]["_PROCESS_STATUS_"] = (int)lnRetVal;

                        if (!loSSingleRecordDS.Tables["INPUT_MAIN"].Columns.Contains("_NUCLEUS_ERROR_MESSAGE_"))
                            loSSingleRecordDS.Tables["INPUT_MAIN"].Columns.Add("_NUCLEUS_ERROR_MESSAGE_", typeof(string));
                        loSSingleRecordDS.Tables["INPUT_MAIN"].Rows[0]["_NUCLEUS_ERROR_MESSAGE_"] = sErrDescription;

                        if (!loSSingleRecordDS.Tables["INPUT_MAIN"].Columns.Contains("_NUCLEUS_ERROR_CODE_"))
                            loSSingleRecordDS.Tables["INPUT_MAIN"].Columns.Add("_NUCLEUS_ERROR_CODE_", typeof(string));
                        loSSingleRecordDS.Tables["INPUT_MAIN"].Rows[0]["_NUCLEUS_ERROR_CODE_"] = sStatusDescription;                        
                        

                        // DataTable.Merge adds the new columns to the caller's INPUT_MAIN. Whether
                        // the row updates the original or is appended depends on the table's
                        // primary key.
                        roDsInput.Tables["INPUT_MAIN"].Merge(loSSingleRecordDS.Tables["INPUT_MAIN"]);

                        // Process details are merged only when this process produced a
                        // PROCESS_DETAILS table.
                        if (loSSingleRecordDS.Tables.Contains("PROCESS_DETAILS"))
                            roDsInput.Tables["PROCESS_DETAILS"].Merge(loSSingleRecordDS.Tables["PROCESS_DETAILS"]);
                        
                      
                    }
                    

                    dtDataRows = null;

                    // Rows whose status is not 1 count as failures. Example: with four rows and
                    // one failure the status is -3, with four failures it is -1, and with none it
                    // is 1.
                    dtDataRows = roDsInput.Tables["INPUT_MAIN"].Select("_PROCESS_STATUS_" + " <> " + 1);

                    if (dtDataRows.Length > 0)
                    {

                        if (dtDataRows.Length == roDsInput.Tables["INPUT_MAIN"].Rows.Count)
                        {
                            iReturnStatus = -1; // Operation failed for all the rows
                        }

                        else
                        {
                            iReturnStatus = -3; // Operation failed for some rows
                        }
                            
                    }
                    else
                    {
                        iReturnStatus = 1;// Operation success for all rows
                       
                    }

                    // The final status goes to the bulk operation record only when an id above 0
                    // was read.
                    if (iBulkOperationID > 0)
                    {
                        loInput = new DataSet();
                        loInput = loUtility.GetSchemaBulkOperation();

                        loInputRow = loInput.Tables["INPUT_MAIN"].NewRow();
                        loInputRow["PROCESS_ID"] = 1;
                        loInputRow["BULK_OPERATION_ID"] = iBulkOperationID;                       
                        loInputRow["PROCESS_STATUS"] = iReturnStatus;
                        loInput.Tables["INPUT_MAIN"].Rows.Add(loInputRow);
                        loUtility.UpdateBulkOperation(loInput);
                    }

                }
            }


            catch (Exception e)
            {
                // The exception text is added to the messages and Failure is returned.
                moBaton.Messages.Add(e.Message);
                lnRetVal = CEnumerator.ReturnCode.Failure;
            }
            
            finally
            {
                // Runs on every exit, so each Entry diagnostic has a matching Exit.
                loDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                loDiagnosis = null;
                loTools = null;
                dtObjectInfo = null;                
                loInput = null;
                loInputRow = null;
                dtDataRows = null;

                loUtility = null;
            }

            
            return lnRetVal;
        }

    }
}
