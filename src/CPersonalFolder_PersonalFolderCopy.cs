/*
 * Copies a personal folder and the folder rows returned for it under a requested parent, giving
 * the top copy a name that no child of that parent already uses. The source details come from
 * numbered SQL queries loaded into one DataSet whose tables are named by position. Each folder row
 * is then recreated through PersonalFolderCreate, followed by its object links, custom
 * characteristics, publish view and menus. Parent ids of rows not yet copied are rewritten in
 * memory as each new folder is created, so rows must arrive parent before child. All created
 * folders share one bulk operation id: DeleteCopyFoldersBulk removes them on failure, and SQL 1015
 * is run with a SET clause for BULK_OPERATION_ID on success.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.PersonalFolder;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
namespace PelvaNix
{
    public partial class CPersonalFolder
    {
        /// <summary>
        /// Returns Success once every folder row with data has been recreated and SQL 1015 has run,
        /// with iNewFolderId set to the first created folder's id. iNewFolderId is left unchanged
        /// when no folder was created. Any other exit returns Failure, and the finally block then
        /// passes the bulk ids to DeleteCopyFoldersBulk, since bParmMade is set only after 1015
        /// succeeds.
        /// </summary>
        public CEnumerator.ReturnCode PersonalFolderCopy(PersonalFolder oCopyPersonalFolder, ref int iNewFolderId)
        {
            // Starts as Failure, so every early return and the catch block report failure without
            // assigning it.
            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics DiagPerfom = new CDiagnostics(ref moBaton);
            CDBManager oLocalDBMgr = null;
            CUtility oLocalUtility = null;
            CTools oLocalTools = null;
            List<string> arrErrorList = null;
            List<string> arrFilterFields = null;
            List<string> arrSQLs = null;
            List<string> arrParams = null;
            List<string> arrSQLsSub = null;
            List<string> arrParamsSub = null;
            DataSet oPersonalFolderDtlSet = null;
            bool bSuccess = true;
            string sFolderName = string.Empty;
            string sUParam = string.Empty;
            int iTempFolderId = -1;
            int iCounter = 0;
            DataRow[] arrSelRows = null;
            bool bNotDone = true;
            // Becomes true only after SQL 1015 succeeds; while it is false, the finally block
            // rolls back the copies tagged with iBulkOperationId.
            bool bParmMade = false;
            DataSet oTempSet = null;
            DataSet oTempParms = null;
            PersonalFolder oLocalPersonalFolder = null;
            DataSet oDTLSet = null;
            int iSourceFolderId = -1;
            int iFolderID = -1;
            int iPParentId = -1;
            // Holds folder ids taken from personalFolderExcludedFolders; when the list is
            // non-empty, these ids shape the folder-row query 0121 through fragment 0122.
            List<int> lstAddtnlFolderIds = null;
            // iBulkOperationId, iObjectMinMax and objValueMinMax stay -1 until the copy phase
            // assigns them. These three values are what DeleteCopyFoldersBulk receives, including
            // from the finally block on early exits.
            int iBulkOperationId = -1;
            int iObjectMinMax = -1;
            int objValueMinMax = -1;
            int iParentFolderId = -1;
            string sPropValue = string.Empty;
            PersonalFolderRule tPFR = null;
            PersonalFolderCustomCharacteristic tPFCC = null;
            string sOriginalFolderName = string.Empty;
            try
            {
                // The ModuleStart diagnostic is paired with the ModuleEnd call in the finally
                // block.
                DiagPerfom.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ModuleStart);
                oLocalDBMgr = new CDBManager(ref moBaton);
                oLocalTools = new CTools(ref moBaton);
                oLocalUtility = new CUtility(ref moBaton);
                lstAddtnlFolderIds = new List<int>();
                // A null request is reported with message 2 and returns before any query runs; the
                // finally block still calls DeleteCopyFoldersBulk, with the initial -1 ids.
                if (oCopyPersonalFolder == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    return nReturnCode;
                }
                // On Failure from validation, nothing is queried or created.
                if (ValidateCopyPersonalFolder(oCopyPersonalFolder) == CEnumerator.ReturnCode.Failure)
                {
                    return nReturnCode; ;
                }

                #region Obtain List of Added Object Ids
                if (oCopyPersonalFolder.personalFolderExcludedFolders != null)
                {
                    if (oCopyPersonalFolder.personalFolderExcludedFolders.Count > 0)
                    {
                        for (int I = 0; I < oCopyPersonalFolder.personalFolderExcludedFolders.Count; I++)
                        {
                            // Only entries whose PROPERTY is a string equal to FOLDER_ID, compared
                            // through ToUpper so case does not matter, contribute ids; other
                            // property names are skipped.
                            if (((oCopyPersonalFolder.personalFolderExcludedFolders[I].PROPERTY is String) && (oCopyPersonalFolder.personalFolderExcludedFolders[I].PROPERTY as string).ToUpper() == "FOLDER_ID"))
                            {
                                // The value is tested as a list of Int64 and then read again as a
                                // list of int before being appended. Duplicates across entries are
                                // kept here and removed when the ids are joined.
                                if (oCopyPersonalFolder.personalFolderExcludedFolders[I].PROPERTY_VALUE.ToObject<List<Int64>>() is List<Int64>)
                                {
                                    lstAddtnlFolderIds.AddRange(oCopyPersonalFolder.personalFolderExcludedFolders[I].PROPERTY_VALUE.ToObject<List<int>>());
                                }
                            }
                        }
                    }
                }
                #endregion
                #region Prepare Obtain List of Added Object Ids

                if (lstAddtnlFolderIds.Count > 0)
                {
                    // Duplicates are dropped and the ids joined with commas, e.g. [5, 7, 5] gives
                    // "5,7", which becomes the single parameter of fragment 0122.
                    sPropValue = String.Join(",", lstAddtnlFolderIds.Select(x => x).Distinct().ToArray());
                    arrParamsSub = new List<string>();
                    arrParamsSub.Add(sPropValue);
                }
                #endregion
                #region PARENT FOLDER FETCH
                // The four queries go out in one GetData call and their result tables are named by
                // position below, so the order 0001, 0010, 0008, 0121 must be kept: parent
                // details, the parent's children, the source folder, and the folder rows to
                // recreate.
                arrSQLs = new List<string>();
                arrFilterFields = new List<string>();
                arrFilterFields.Add(oCopyPersonalFolder.personalFolderHeader.PARENT_FOLDER_ID.ToString());
                // Query 0001 also receives the SYS_CRITERIA_NAME column name resolved for the
                // current language.
                arrFilterFields.Add(oLocalTools.GetLanguageSpecificField("SYS_CRITERIA_NAME"));
                arrSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 0001, arrFilterFields));
                arrFilterFields = new List<string>();
                arrFilterFields.Add(oCopyPersonalFolder.personalFolderHeader.PARENT_FOLDER_ID.ToString());
                arrSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 0010, arrFilterFields));
                arrFilterFields = new List<string>();
                arrFilterFields.Add(oCopyPersonalFolder.personalFolderHeader.FOLDER_ID.ToString());
                arrSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 0008, arrFilterFields));
                // Query 0121 takes the source folder id followed by either fragment 0122, built
                // from the joined ids, or a single space when there are none.
                if (lstAddtnlFolderIds.Count > 0)
                {
                    arrFilterFields.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 0122, arrParamsSub));
                }
                else
                {
                    arrFilterFields.Add(" ");
                }
                arrSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 0121, arrFilterFields));
                oPersonalFolderDtlSet = new DataSet();
                oPersonalFolderDtlSet = oLocalDBMgr.GetData(arrSQLs);
                // The code below expects four tables and at least one FOLDER_INFO row; an index
                // exception from a shorter result ends in the catch block.
                if (oPersonalFolderDtlSet == null || oPersonalFolderDtlSet.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, 63), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    return nReturnCode;
                }
                oPersonalFolderDtlSet.Tables[0].TableName = "PARENT_DTLS";
                oPersonalFolderDtlSet.Tables[1].TableName = "PARENT_CHILD_INFO";
                oPersonalFolderDtlSet.Tables[2].TableName = "FOLDER_INFO";
                oPersonalFolderDtlSet.Tables[3].TableName = "FOLDER_CHILD_INFO";
                // sFolderName is the candidate name for the top copy and is changed by the naming
                // loop, while sOriginalFolderName keeps the source name for the final log message.
                sFolderName = oPersonalFolderDtlSet.Tables["FOLDER_INFO"].Rows[0]["FOLDER_NAME"].ToString();
                sOriginalFolderName = oPersonalFolderDtlSet.Tables["FOLDER_INFO"].Rows[0]["FOLDER_NAME"].ToString();
                // This value is overwritten by the suffix parse in the naming loop before any
                // other use.
                int.TryParse(oPersonalFolderDtlSet.Tables["FOLDER_INFO"].Rows[0]["FOLDER_ID"].ToString(), out iTempFolderId);
                #endregion
                #region  Assign New Name For The Copied Folder
                // Repeats until no child of the target parent has the candidate name. Trace for
                // source Report with siblings Report, Report_copy and Report_copy1: the first pass
                // appends _copy; the second finds Report_copy with nothing after _copy and appends
                // counter 1; the third finds Report_copy1, parses 1 and builds Report_copy2; the
                // fourth finds no match and stops.
                while (bNotDone)
                {
                    // The name goes through CompileSQL before it is placed inside the quoted
                    // Select filter; the lookup runs against the in-memory PARENT_CHILD_INFO
                    // table, not the database.
                    arrSelRows = oPersonalFolderDtlSet.Tables["PARENT_CHILD_INFO"].Select($" FOLDER_NAME = '{oLocalTools.CompileSQL(sFolderName)}'");
                    if (arrSelRows != null && arrSelRows.Length > 0)
                    {
                        // On the first clash the name only gains _copy; later clashes look at the
                        // matched sibling's name to choose a number.
                        if (iCounter != 0)
                        {
                            if (arrSelRows[0]["FOLDER_NAME"].ToString().Contains("_copy"))
                            {
                                // Split cuts at every _copy, so ary[1] is the text between the
                                // first _copy and any second one; for Report_copy3 it is 3, and
                                // the name becomes Report_copy4.
                                var ary = arrSelRows[0]["FOLDER_NAME"].ToString().Split(new string[] { "_copy" }, StringSplitOptions.None);
                                if (ary[1].Length > 0)
                                {
                                    // If the suffix is not a number, TryParse leaves 0 and the
                                    // name gets suffix 1, e.g. Report_copyX gives Report_copy1.
                                    int.TryParse(ary[1], out iTempFolderId);
                                    sFolderName = ary[0] + "_copy" + (iTempFolderId + 1).ToString();
                                }
                                else
                                {
                                    // iCounter is never 0 here because this branch sits under
                                    // iCounter != 0, so the counter is appended as is, turning
                                    // Report_copy into Report_copy1 when iCounter is 1.
                                    sFolderName = sFolderName + (iCounter != 0 ? iCounter.ToString() : (++iCounter).ToString());
                                }
                            }
                            else
                            {
                                sFolderName = sFolderName + (iCounter != 0 ? iCounter.ToString() : (++iCounter).ToString());
                            }
                        }
                        else
                        {
                            sFolderName = sFolderName + "_copy";
                        }
                        iCounter++;
                    }
                    else
                    {
                        bNotDone = false;
                    }
                }
                #endregion
                #region Make Entry In Log
                // A copy log row records source id, target parent id, user and full time before
                // anything is created.
                oTempParms = new DataSet();
                arrSQLsSub = new List<string>();
                CSQLManager.MakeParm(ref oTempParms, "FOLDER_ID", CEnumerator.DBManager.DataTypes.Number, oCopyPersonalFolder.personalFolderHeader.FOLDER_ID.ToString());
                CSQLManager.MakeParm(ref oTempParms, "PARENT_FOLDER_ID", CEnumerator.DBManager.DataTypes.Number, oCopyPersonalFolder.personalFolderHeader.PARENT_FOLDER_ID.ToString());
                CSQLManager.MakeParm(ref oTempParms, "USER_ID", CEnumerator.DBManager.DataTypes.Number, moBaton.iUserId.ToString());
                CSQLManager.MakeParm(ref oTempParms, "CREATED_ON", CEnumerator.DBManager.DataTypes.Date, oLocalTools.GetDate(CEnumerator.TimeAccuracy.FullTime));
                arrSQLsSub.Add(CSQLManager.GetSQL("PERSONAL_FOLDER_COPY_LOG", oTempParms));
                oLocalDBMgr.ExecuteSQL(arrSQLsSub);
                #endregion
                #region EXECUTE MULTIPLE PERSONAL FOLDER CREATE
                oLocalUtility = new CUtility(ref moBaton);
                // One bulk operation id is shared by every folder created below, so
                // DeleteCopyFoldersBulk can remove the whole partial copy at once. The source
                // folder id and target parent id are kept alongside it for that call.
                iBulkOperationId = oLocalUtility.GetNextId(CEnumerator.Utilities.Identifiers.BulkOperation);
                int.TryParse(oCopyPersonalFolder.personalFolderHeader.FOLDER_ID.ToString(), out iObjectMinMax);
                int.TryParse(oCopyPersonalFolder.personalFolderHeader.PARENT_FOLDER_ID.ToString(), out objValueMinMax);
                // Rows are processed in table order. The first row with data becomes the top copy,
                // and each later row relies on its PARENT_FOLDER_ID having been rewritten by an
                // earlier row, so parents must come before their children.
                for (int I = 0; I < (oPersonalFolderDtlSet.Tables["FOLDER_CHILD_INFO"] as DataTable).Rows.Count; I++)
                {
                    arrSQLs = new List<string>();
                    arrFilterFields = new List<string>();
                    arrFilterFields.Add((oPersonalFolderDtlSet.Tables["FOLDER_CHILD_INFO"] as DataTable).Rows[I]["FOLDER_ID"].ToString());
                    // Keyed by the source folder id, 0008 yields the header as table 0, 0012 the
                    // rules as table 1, 0013 the object links as table 2 and 0015 the custom
                    // characteristics as table 3.
                    arrSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 0008, arrFilterFields));
                    arrSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 0012, arrFilterFields));
                    arrSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 0013, arrFilterFields));//Fetch OBJECT LINKS
                    arrSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 0015, arrFilterFields));//Fetch CUST_CHARS
                    oTempSet = new DataSet();
                    oTempSet = oLocalDBMgr.GetData(arrSQLs);
                    if (oTempSet != null && oTempSet.Tables.Count > 0)
                    {
                        // A row whose header query returns nothing is skipped entirely: no folder
                        // is created and its children's parent ids are not rewritten.
                        if ((oTempSet.Tables[0] as DataTable).Rows.Count > 0)
                        {
                            // iPParentId is -1 only before the first folder is created, and that
                            // folder goes under the requested parent. Every later folder uses its
                            // row's already rewritten PARENT_FOLDER_ID; e.g. source 10 copied as
                            // 50 rewrites child row 11 from parent 10 to 50, so 11's copy is
                            // created under 50.
                            if (iPParentId == -1)
                            {
                                iPParentId = Convert.ToInt32(oCopyPersonalFolder.personalFolderHeader.PARENT_FOLDER_ID);
                            }
                            else
                            {
                                iPParentId = Convert.ToInt32((oPersonalFolderDtlSet.Tables["FOLDER_CHILD_INFO"] as DataTable).Rows[I]["PARENT_FOLDER_ID"]);
                            }
                            oLocalPersonalFolder = new PersonalFolder();
                            oLocalPersonalFolder.personalFolderHeader = new PersonalFolderHeader();
                            oLocalPersonalFolder.personalFolderHeader.PARENT_FOLDER_ID = iPParentId;
                            oLocalPersonalFolder.personalFolderHeader.SKIP_VALIDATION = 1;
                            oLocalPersonalFolder.personalFolderHeader.BULK_OPERATION_ID = iBulkOperationId;
                            // sFolderName is non-empty only for the first folder created, because
                            // it is cleared after that creation; every other copy keeps its source
                            // name.
                            if (sFolderName.Length > 0)
                            {
                                oLocalPersonalFolder.personalFolderHeader.FOLDER_NAME = sFolderName;
                            }
                            else
                            {
                                oLocalPersonalFolder.personalFolderHeader.FOLDER_NAME = oTempSet.Tables[0].Rows[0]["FOLDER_NAME"].ToString();
                            }
                            // Header fields are copied only when not DBNull and otherwise keep the
                            // new header's defaults; rules, links and characteristics follow the
                            // same pattern.
                            if (oTempSet.Tables[0].Rows[0]["OBJECT_TYPE"] != DBNull.Value) { oLocalPersonalFolder.personalFolderHeader.OBJECT_TYPE = Convert.ToInt32(oTempSet.Tables[0].Rows[0]["OBJECT_TYPE"]); }
                            if (oTempSet.Tables[0].Rows[0]["RULE_EXTERNAL"] != DBNull.Value) { oLocalPersonalFolder.personalFolderHeader.RULE_EXTERNAL = oTempSet.Tables[0].Rows[0]["RULE_EXTERNAL"].ToString(); }
                            if (oTempSet.Tables[0].Rows[0]["RULE_INTERNAL"] != DBNull.Value) { oLocalPersonalFolder.personalFolderHeader.RULE_INTERNAL = oTempSet.Tables[0].Rows[0]["RULE_INTERNAL"].ToString(); }
                            if (oTempSet.Tables[0].Rows[0]["VIEW_MODE"] != DBNull.Value) { oLocalPersonalFolder.personalFolderHeader.VIEW_MODE = Convert.ToInt32(oTempSet.Tables[0].Rows[0]["VIEW_MODE"]); }
                            if (oTempSet.Tables[0].Rows[0]["OBJECT_SUB_TYPE"] != DBNull.Value) { oLocalPersonalFolder.personalFolderHeader.OBJECT_SUB_TYPE = Convert.ToInt32(oTempSet.Tables[0].Rows[0]["OBJECT_SUB_TYPE"]); }
                            if (oTempSet.Tables[0].Rows[0]["SYS_CRITERIA_ID"] != DBNull.Value) { oLocalPersonalFolder.personalFolderHeader.SYS_CRITERIA_ID = Convert.ToInt32(oTempSet.Tables[0].Rows[0]["SYS_CRITERIA_ID"]); }
                            if (oTempSet.Tables[0].Rows[0]["CUST_CRITERIA_ID"] != DBNull.Value) { oLocalPersonalFolder.personalFolderHeader.CUST_CRITERIA_ID = Convert.ToInt32(oTempSet.Tables[0].Rows[0]["CUST_CRITERIA_ID"]); }
                            if (oTempSet.Tables[0].Rows[0]["COUNT_REQURIED"] != DBNull.Value) { oLocalPersonalFolder.personalFolderHeader.COUNT_REQURIED = Convert.ToInt32(oTempSet.Tables[0].Rows[0]["COUNT_REQURIED"]); }
                            if (oTempSet.Tables[1].Rows.Count > 0)
                            {
                                oLocalPersonalFolder.personalFolderRules = new List<PersonalFolderRule>();
                                for (int rC = 0; rC < (oTempSet.Tables[1] as DataTable).Rows.Count; rC++)
                                {
                                    tPFR = new PersonalFolderRule();
                                    // Each rule copied onto the new folder is marked with the
                                    // Create operation.
                                    tPFR.OPERATION_ID = (int)CEnumerator.CRUD.Create;
                                    if (oTempSet.Tables[1].Rows[rC]["SL_NO"] != DBNull.Value) { tPFR.SL_NO = Convert.ToInt32((oTempSet.Tables[1] as DataTable).Rows[rC]["SL_NO"]); }
                                    if (oTempSet.Tables[1].Rows[rC]["PROPERTY_ID"] != DBNull.Value) { tPFR.PROPERTY_ID = Convert.ToInt32((oTempSet.Tables[1] as DataTable).Rows[rC]["PROPERTY_ID"]); }
                                    if (oTempSet.Tables[1].Rows[rC]["PROPERTY_VALUE"] != DBNull.Value) { tPFR.PROPERTY_VALUE = (oTempSet.Tables[1] as DataTable).Rows[rC]["PROPERTY_VALUE"].ToString(); }
                                    if (oTempSet.Tables[1].Rows[rC]["OPERATOR"] != DBNull.Value) { tPFR.OPERATOR = Convert.ToInt32((oTempSet.Tables[1] as DataTable).Rows[rC]["OPERATOR"]); }
                                    if (oTempSet.Tables[1].Rows[rC]["CONDITION1"] != DBNull.Value) { tPFR.CONDITION1 = (oTempSet.Tables[1] as DataTable).Rows[rC]["CONDITION1"].ToString(); }
                                    if (oTempSet.Tables[1].Rows[rC]["CONDITION2"] != DBNull.Value) { tPFR.CONDITION2 = (oTempSet.Tables[1] as DataTable).Rows[rC]["CONDITION2"].ToString(); }
                                    if (oTempSet.Tables[1].Rows[rC]["CONDITION3"] != DBNull.Value) { tPFR.CONDITION3 = (oTempSet.Tables[1] as DataTable).Rows[rC]["CONDITION3"].ToString(); }
                                    if (oTempSet.Tables[1].Rows[rC]["PROPERTY_TYPE"] != DBNull.Value) { tPFR.PROPERTY_TYPE = Convert.ToInt32((oTempSet.Tables[1] as DataTable).Rows[rC]["PROPERTY_TYPE"]); }
                                    if (oTempSet.Tables[1].Rows[rC]["PROPERTY_KEY_VALUE"] != DBNull.Value)
                                    {
                                        tPFR.PROPERTY_KEY_VALUE = new List<string>();
                                        // The stored key values are split on commas, e.g. "3,8"
                                        // becomes ["3", "8"].
                                        tPFR.PROPERTY_KEY_VALUE = oTempSet.Tables[1].Rows[rC]["PROPERTY_KEY_VALUE"].ToString().Split(',').ToList();
                                    }
                                    oLocalPersonalFolder.personalFolderRules.Add(tPFR);
                                }
                            }
                            // After Success, the new folder's id is read back from the same header
                            // object; a Failure returns at once, and the finally block rolls back
                            // the bulk.
                            if (PersonalFolderCreate(oLocalPersonalFolder) == CEnumerator.ReturnCode.Success)
                            {
                                iParentFolderId = Convert.ToInt32(oLocalPersonalFolder.personalFolderHeader.FOLDER_ID);
                                // Only the first created id, the top copy, is kept; it is later
                                // returned through iNewFolderId.
                                if (iFolderID < 1) iFolderID = iParentFolderId;
                                sFolderName = string.Empty;
                            }
                            else
                            {
                                return nReturnCode;
                            }
                            // Links and custom characteristics are attached in separate calls on
                            // fresh PersonalFolder objects that carry only the new folder id; if
                            // either call fails, the copy ends with Failure.
                            if (oTempSet.Tables[2].Rows.Count > 0)
                            {
                                oLocalPersonalFolder = new PersonalFolder();
                                oLocalPersonalFolder.personalFolderHeader = new PersonalFolderHeader();
                                oLocalPersonalFolder.personalFolderHeader.FOLDER_ID = iParentFolderId;
                                oLocalPersonalFolder.personalFolderHeader.SKIP_VALIDATION = 1;
                                oLocalPersonalFolder.personalFolderLink = new List<PersonalFolderLink>();
                                for (int oLStart = 0; oLStart < (oTempSet.Tables[2] as DataTable).Rows.Count; oLStart++)
                                {
                                    PersonalFolderLink oPersonalFolderLink = new PersonalFolderLink();
                                    if ((oTempSet.Tables[2] as DataTable).Rows[oLStart]["OBJECT_TYPE"] != DBNull.Value) { oPersonalFolderLink.OBJECT_TYPE = Convert.ToInt32((oTempSet.Tables[2] as DataTable).Rows[oLStart]["OBJECT_TYPE"]); }
                                    if ((oTempSet.Tables[2] as DataTable).Rows[oLStart]["OBJECT_ID"] != DBNull.Value) { oPersonalFolderLink.OBJECT_ID = Convert.ToInt32((oTempSet.Tables[2] as DataTable).Rows[oLStart]["OBJECT_ID"]); }
                                    oLocalPersonalFolder.personalFolderLink.Add(oPersonalFolderLink);
                                }
                                if (PersonalFolderObjectLink(oLocalPersonalFolder) == CEnumerator.ReturnCode.Failure)
                                {
                                    return nReturnCode;
                                }
                            }
                            if (oTempSet.Tables[3].Rows.Count > 0)
                            {
                                oLocalPersonalFolder = new PersonalFolder();
                                oLocalPersonalFolder.personalFolderHeader = new PersonalFolderHeader();
                                oLocalPersonalFolder.personalFolderHeader.FOLDER_ID = iParentFolderId;
                                oLocalPersonalFolder.personalFolderCustomCharacteristics = new List<PersonalFolderCustomCharacteristic>();
                                for (int oLStart = 0; oLStart < (oTempSet.Tables[3] as DataTable).Rows.Count; oLStart++)
                                {
                                    tPFCC = new PersonalFolderCustomCharacteristic();
                                    if ((oTempSet.Tables[3] as DataTable).Rows[oLStart]["LOV_ID"] != DBNull.Value) { tPFCC.LOV_ID = Convert.ToInt32((oTempSet.Tables[3] as DataTable).Rows[oLStart]["LOV_ID"]); }
                                    oLocalPersonalFolder.personalFolderCustomCharacteristics.Add(tPFCC);
                                }
                                if (PersonalFolderLinkCustomCharacteristic(oLocalPersonalFolder) == CEnumerator.ReturnCode.Failure)
                                {
                                    return nReturnCode;
                                }
                            }
                            #region Assign Parent Folder Ids To Children 
                            // Rows whose parent is the just-copied source folder are found by its
                            // old id and pointed at the new id; only the in-memory
                            // FOLDER_CHILD_INFO table changes.
                            arrSelRows = oPersonalFolderDtlSet.Tables["FOLDER_CHILD_INFO"].Select($"PARENT_FOLDER_ID = {oPersonalFolderDtlSet.Tables["FOLDER_CHILD_INFO"].Rows[I]["FOLDER_ID"]}");
                            if (arrSelRows != null && arrSelRows.Length > 0)
                            {
                                for (int Z = 0; Z < arrSelRows.Length; Z++)
                                {
                                    arrSelRows[Z]["PARENT_FOLDER_ID"] = iParentFolderId;
                                }
                            }
                            #endregion
                            #region Copy Publish View
                            iSourceFolderId = -1;
                            // The source id is parsed from the row so the publish view and the
                            // menus can be copied from the source folder to the new one; failure
                            // of either returns Failure.
                            int.TryParse(oPersonalFolderDtlSet.Tables["FOLDER_CHILD_INFO"].Rows[I]["FOLDER_ID"].ToString(), out iSourceFolderId);
                            if (oLocalUtility.ManagePublishView(iSourceFolderId, iParentFolderId) == CEnumerator.ReturnCode.Failure)
                            {
                                return nReturnCode;
                            }
                            #endregion
                            #region Copy SFMenu
                            if (oLocalUtility.CopyPasteSFMenus(iSourceFolderId, iParentFolderId) == CEnumerator.ReturnCode.Failure)
                            {
                                return nReturnCode;
                            }
                            #endregion
                        }
                    }
                }
                #endregion
                // The entry is logged against the source folder id as an Update, with the original
                // folder name, not the new one.
                LogOperation(CEnumerator.PersonalFolder.Operations.Update, Convert.ToInt32(oCopyPersonalFolder.personalFolderHeader.FOLDER_ID), "Folder '" + sOriginalFolderName + "' has been copied.");
                // bSuccess is still true here, so reaching this point sets Success; iNewFolderId
                // is written only when at least one folder was created.
                if (bSuccess)
                {
                    nReturnCode = CEnumerator.ReturnCode.Success;
                    if (iFolderID > 0)
                    {
                        iNewFolderId = iFolderID;
                    }
                }
                // Query 2025 runs with the target parent id, source id and user id once the copy
                // loop has completed, before SQL 1015.
                arrSQLs = new List<string>();
                arrFilterFields = new List<string>();
                arrFilterFields.Add(oCopyPersonalFolder.personalFolderHeader.PARENT_FOLDER_ID.ToString());
                arrFilterFields.Add(oCopyPersonalFolder.personalFolderHeader.FOLDER_ID.ToString());
                arrFilterFields.Add(moBaton.iUserId.ToString());
                arrSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 2025, arrFilterFields));
                oLocalDBMgr.ExecuteSQL(arrSQLs);
                if (nReturnCode == CEnumerator.ReturnCode.Success)
                {
                    arrErrorList = new List<string>();
                    oTempParms = new DataSet();
                    // BULK_OPERATION_ID is given an empty value when the SET clause is built for
                    // the client's time zone; SQL 1015 receives the bulk id first and that clause
                    // second.
                    CSQLManager.MakeParm(ref oTempParms, "BULK_OPERATION_ID", CEnumerator.DBManager.DataTypes.Number, string.Empty);
                    sUParam = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oTempParms);

                    arrParams = new List<string>();
                    arrParams.Add(iBulkOperationId.ToString());
                    arrParams.Add(sUParam);
                    arrErrorList.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 1015, arrParams));
                    // A failure here leaves bParmMade false and returns Failure, so the copy is
                    // deleted.
                    if (oLocalDBMgr.ExecuteSQL(arrErrorList) != CEnumerator.ReturnCode.Success)
                    {
                        bSuccess = false;
                        nReturnCode = CEnumerator.ReturnCode.Failure;
                    }
                    else
                    {
                        bParmMade = true;
                    }
                }
                // Only a failed SQL 1015 reaches this branch. A successful rollback zeroes the
                // three ids, so the finally block's call receives 0 instead of the same bulk
                // again.
                if (nReturnCode != CEnumerator.ReturnCode.Success)
                {
                    if (DeleteCopyFoldersBulk(iObjectMinMax, objValueMinMax, iBulkOperationId) == CEnumerator.ReturnCode.Success)
                    {
                        iBulkOperationId = 0;
                        iObjectMinMax = 0;
                        objValueMinMax = 0;
                    }
                }
                return nReturnCode;
            }
            catch (Exception exc)
            {
                // Any exception is reported with message 1, carrying the exception text, and
                // Failure is returned; the finally block then rolls back.
                arrErrorList = new List<string>();
                arrErrorList.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, 1, arrErrorList), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                return nReturnCode;
            }
            finally
            {
                // Runs on every exit, including early returns and exceptions. Unless SQL 1015
                // succeeded, DeleteCopyFoldersBulk receives the current bulk id, source id and
                // parent id, which are still -1 if the copy phase was never reached.
                if (!bParmMade)
                {
                    DeleteCopyFoldersBulk(iObjectMinMax, objValueMinMax, iBulkOperationId);
                }
                DiagPerfom.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ModuleEnd);
                DiagPerfom = null;
                oLocalDBMgr = null;
                arrSQLs = null;
                oLocalTools = null;
                arrParams = null;
                arrErrorList = null;
                arrFilterFields = null;
                oPersonalFolderDtlSet = null;
                tPFR = null;
                tPFCC = null;
                oLocalUtility = null;
            }
        }
    }
}
