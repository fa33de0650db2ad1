/*
 * Checks a request to add, update or remove the units (origins) a file is shared with before
 * anything is changed. ValidateManageFileOrigin first checks INPUT_MAIN and its FILE_ID, then
 * calls ValidateDataManageFileOrigin for column-level checks of the four input tables. It then
 * loads the file's properties, the current user's origin, the file's existing origin rows and a
 * shared-origin list from the database. After that it runs the remove, add and update rules in
 * that order, and the add block reuses the remove list built first. Both methods report failures
 * through moBaton.Messages and return OBSANIX_INTERNAL_ERR.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CDocument
    {
        #region ValidateManageFileOrigin
        /// <summary>
        /// Validates a request to add, update or remove the organisational units a file is shared
        /// with. It returns OBSANIX_SUCCESS only when every check passes. On the first failed rule
        /// it adds one message to moBaton.Messages and returns OBSANIX_INTERNAL_ERR, and the
        /// remaining checks are not run.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageFileOrigin(DataSet oDsInput)
        {
            // Each call to WrenchDiagnosis with METHOD_START is paired with METHOD_END in the
            // finally block, so every exit path is logged.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            // Starts as the error code, so every early return below reports failure; only the line
            // just before the catch sets success.
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.OBSANIX_INTERNAL_ERR;

            CDBManager oDBManager = null;
            DataSet odsData = null;
            DataSet odsSharedData = null;
            DataTable odtFileProperties = null;
            List<string> osParams = null;

            int iFileId = 0;
            DataRow[] odrShareData = null;
            // Origin of the calling user (moBaton.iUserId), filled by reference from USER_MSTR; -1
            // is only the starting value.
            int iReceiverOriginId = -1;
            // Origin of the file owner's login, looked up again in each of the remove, add and
            // update blocks.
            int iOriginId = -1;
            int iSharingType = -1;
            // Starts as an empty list so the add block can test Contains even when no remove table
            // was sent.
            List<int> oiAllOriginRemove = new List<int>();
            List<int> oiSelectedOriginId = new List<int>();
            int iDocType = -1;
            List<int> oiAllShareType = null;
            int iDdTotalRowCount = 0;

            DataSet odsOrigin = new DataSet();
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_START);

                oDBManager = new CDBManager(ref moBaton);

                //validate input table 
                if (oDsInput == null || 
                    oDsInput.Tables.Count < 1 ||
                    !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || 
                    !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out iFileId))
                {
                    // The checks short-circuit left to right, so Rows[0] is read only after a row
                    // is known to exist; a FILE_ID that does not parse as int is rejected here as
                    // well.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_DOCUMENT, 2));
                    return iReturn;
                }

                //validate data input table in information item layer
                if (ValidateDataManageFileOrigin(oDsInput) != CEnumerator.ReturnCode.OBSANIX_SUCCESS)
                {
                    // ValidateDataManageFileOrigin has already added its own messages, so none is
                    // added here.
                    return iReturn;
                }

                if (!IsFileExists(iFileId))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_DOCUMENT, 19));
                    return iReturn;
                }
                else
                {
                    // The new DataTable is replaced at once by the result of GetFileProperties.
                    odtFileProperties = new DataTable();
                    odtFileProperties = GetFileProperties(iFileId);
                    if (odtFileProperties == null || (odtFileProperties != null && odtFileProperties.Rows.Count == 0))
                    {
                        // Row 0 of these properties is read later for DOC_TYPE and LOGIN_NAME, so
                        // an empty result has to stop here.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_DOCUMENT, 261));
                        return iReturn;

                    }
                    // int.TryParse sets iDocType to 0 when DOC_TYPE does not parse.
                    int.TryParse(odtFileProperties.Rows[0]["DOC_TYPE"].ToString(), out iDocType);
                }

                odsData = new DataSet();
                // Builds a USER_ID equality filter from the current user so the next call can read
                // that user's ORIGIN_ID.
                CSQLManager.MakeParm(ref odsData, "USER_ID", CEnumerator.DBManager.DataTypes.OBSANIX_NUMBER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.OBSANIX_EQUAL);
                oDBManager.GetFieldValue<int>("USER_MSTR", "ORIGIN_ID", ref iReceiverOriginId, odsData);

                //get all existing data
                osParams = new List<string>();
                odsOrigin = new DataSet();
                osParams.Add(iFileId.ToString());
                // Query 338 with the file id returns the file's current origin rows; Tables[0] is
                // later filtered on ORIGIN_ID, SHARED_ORIGIN_ID and SHARE_TYPE.
                odsOrigin = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BL_DOCUMENT, 338, osParams));
                // Only a null result or one with no tables is rejected; an empty table passes and
                // means the file has no origin rows yet.
                if (odsOrigin == null || (odsOrigin != null && odsOrigin.Tables.Count == 0))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_DOCUMENT, 445));
                    return iReturn;
                }

                odsSharedData = new DataSet();
                // Query 355 takes no parameters; its result is not checked here, and each later
                // use tests it for null and for tables first.
                odsSharedData = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BL_DOCUMENT, 355));

                // DataTableCollection returns null for a missing table name, so a missing table
                // and an empty one both skip this block.
                if (oDsInput.Tables["INPUT_FILE_ORIGIN_REMOVE"] != null && oDsInput.Tables["INPUT_FILE_ORIGIN_REMOVE"].Rows.Count > 0)
                {
                    DataRow[] odrData = null;

                    //Prevent File Owner from being remove
                    odsData = new DataSet();
                    // Filters USER_MSTR on the file's LOGIN_NAME to find the owner's origin.
                    CSQLManager.MakeParm(ref odsData, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.OBSANIX_STRING, odtFileProperties.Rows[0]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.OBSANIX_EQUAL);
                    oDBManager.GetFieldValue<int>("USER_MSTR", "ORIGIN_ID", ref iOriginId, odsData);
                    oiAllOriginRemove = new List<int>();
                    // Field<int> throws when ORIGIN_ID is null or not an int; the catch block then
                    // reports message 1.
                    oiAllOriginRemove = oDsInput.Tables["INPUT_FILE_ORIGIN_REMOVE"].AsEnumerable().Select(x => x.Field<int>("ORIGIN_ID")).ToList();

                    // The owner's own origin can never be removed from the file.
                    if (oiAllOriginRemove.Contains(iOriginId))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_DOCUMENT, 449));
                        return iReturn;
                    }

                    for (int iRemove = 0; iRemove < oDsInput.Tables["INPUT_FILE_ORIGIN_REMOVE"].Rows.Count; iRemove++)
                    {
                        //get existing data
                        odrData = odsOrigin.Tables[0].Select($"ORIGIN_ID={oDsInput.Tables["INPUT_FILE_ORIGIN_REMOVE"].Rows[iRemove]["ORIGIN_ID"].ToString()}");

                        // A row for this origin that was shared by the caller's own origin passes
                        // without further checks. For example, with the caller in origin 2,
                        // removing origin 5 passes when the file has a row ORIGIN_ID=5,
                        // SHARED_ORIGIN_ID=2.
                        if (odsOrigin.Tables[0].Select($"ORIGIN_ID={oDsInput.Tables["INPUT_FILE_ORIGIN_REMOVE"].Rows[iRemove]["ORIGIN_ID"].ToString()} AND SHARED_ORIGIN_ID={iReceiverOriginId}").Length == 0)
                        {
                            //validate valid input
                            if (odrData == null || odrData.Length == 0 || 
                                odsSharedData == null || odsSharedData.Tables.Count <= 0 ||
                                odsSharedData.Tables[0].Select($"ORIGIN_ID={odrData[0]["SHARED_ORIGIN_ID"].ToString()}").Length == 0 || 
                                odsSharedData.Tables[0].Select($"ORIGIN_ID={iReceiverOriginId}").Length == 0)
                            {
                                // Otherwise the origin must already be on the file, its sharer
                                // must appear in the shared list and the caller's origin must
                                // appear there too; the || chain stops before odrData[0] when no
                                // row exists.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_DOCUMENT, 444));
                                return iReturn;
                            }
                        }


                    }
                }

                if (oDsInput.Tables["INPUT_FILE_ORIGIN_ADD"] != null && oDsInput.Tables["INPUT_FILE_ORIGIN_ADD"].Rows.Count > 0)
                {
                    //Prevent to add same origin for file
                    if (oDsInput.Tables["INPUT_FILE_ORIGIN_ADD"].AsEnumerable().Select(x => x.Field<int>("ORIGIN_ID")).ToList().Distinct().Count() != oDsInput.Tables["INPUT_FILE_ORIGIN_ADD"].AsEnumerable().Select(x => x.Field<int>("ORIGIN_ID")).ToList().Count())
                    {
                        // Duplicate ORIGIN_ID values in the add table are rejected. For example,
                        // [4, 4, 7] has 2 distinct values against 3 rows, so message 448 is
                        // returned.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_DOCUMENT, 448));
                        return iReturn;
                    }

                    //all share type are not null
                    if (oDsInput.Tables["INPUT_FILE_ORIGIN_ADD"].AsEnumerable().Where(x => x.Field<int?>("SHARE_TYPE") == null).ToList().Count > 0)
                    {
                        // Null SHARE_TYPE is tested through int? before the int reads below, which
                        // would throw on a null field.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_DOCUMENT, 451));
                        return iReturn;
                    }

                    //validate share type
                    oiAllShareType = new List<int>();
                    // Only distinct share types are checked, since each value needs testing once.
                    oiAllShareType = oDsInput.Tables["INPUT_FILE_ORIGIN_ADD"].AsEnumerable().Select(x => x.Field<int>("SHARE_TYPE")).ToList().Distinct().ToList();

                    for (int iAdd = 0; iAdd < oiAllShareType.Count; iAdd++)
                    {
                        // Enum.IsDefined accepts only values declared in ShareType, so any other
                        // integer gets message 450.
                        if (!Enum.IsDefined(typeof(CEnumerator.Document.ShareType), oiAllShareType[iAdd]))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_DOCUMENT, 450));
                            return iReturn;
                        }
                    }

                    //get distinct origin id
                    oiSelectedOriginId = new List<int>();
                    // All added origin ids in row order; duplicates were already rejected above.
                    oiSelectedOriginId = oDsInput.Tables["INPUT_FILE_ORIGIN_ADD"].AsEnumerable().Select(x => x.Field<int>("ORIGIN_ID")).ToList();

                    osParams = new List<string>();
                    odsData = new DataSet();
                    // Joins the distinct ids into one parameter, e.g. "4,7", for query 306, which
                    // returns a CNT column.
                    osParams.Add(string.Join(",", oiSelectedOriginId.Distinct()));
                    odsData = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BL_SHARED, 306, osParams));

                    if (odsData != null && odsData.Tables.Count > 0 && odsData.Tables[0].Rows.Count > 0)
                    {
                        // If no row comes back, iDdTotalRowCount stays 0 and the count check below
                        // fails for any non-empty add list.
                        int.TryParse(odsData.Tables[0].Rows[0]["CNT"].ToString(), out iDdTotalRowCount);
                    }

                    // The count from the database must match the number of distinct ids sent. For
                    // example, ids 4 and 7 with CNT 1 give message 287.
                    if (iDdTotalRowCount != oiSelectedOriginId.Distinct().Count())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_SHARED, 287));
                        return iReturn;
                    }

                    for (int iAdd = 0; iAdd < oiSelectedOriginId.Count; iAdd++)
                    {
                        // An origin that is also in this request's remove list skips the
                        // already-present check, so removing and re-adding the same origin in one
                        // request passes.
                        if (oiAllOriginRemove == null || oiAllOriginRemove.Count == 0 || !oiAllOriginRemove.Contains(oiSelectedOriginId[iAdd]))
                        {
                            //validate info already in db
                            if (odsOrigin.Tables[0].Select($"ORIGIN_ID={oiSelectedOriginId[iAdd].ToString()}").Length != 0)
                            {
                                // An origin already on the file cannot be added a second time.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_DOCUMENT, 447));
                                return iReturn;
                            }
                        }
                    }

                    //Prevent File Owner from being add
                    odsData = new DataSet();
                    CSQLManager.MakeParm(ref odsData, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.OBSANIX_STRING, odtFileProperties.Rows[0]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.OBSANIX_EQUAL);
                    // Looks up the owner's origin again, since the remove block may not have run.
                    oDBManager.GetFieldValue<int>("USER_MSTR", "ORIGIN_ID", ref iOriginId, odsData);

                    // A caller whose origin equals the owner's origin skips the remaining add
                    // check.
                    if (iReceiverOriginId != iOriginId)
                    {
                        // The shared-list test repeats odsSharedData == null; when either origin
                        // is missing from that list, the caller's origin must already be on the
                        // file.
                        if (odsSharedData == null || odsSharedData == null || odsSharedData.Tables.Count <= 0 || 
                            odsSharedData.Tables[0].Select($"ORIGIN_ID={iReceiverOriginId}").Length == 0 ||
                            odsSharedData.Tables[0].Select($"ORIGIN_ID={iOriginId}").Length == 0)
                        {
                            if (odsOrigin.Tables[0].Rows.Count > 0)
                            {
                                //validate valid input
                                if (odsOrigin.Tables[0].Select($"ORIGIN_ID={iReceiverOriginId}").Length == 0)
                                {
                                    // The file has origin rows but none for the caller's origin.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_DOCUMENT, 446));
                                    return iReturn;
                                }
                            }
                            else
                            {
                                // A file with no origin rows gives the same message 446 whenever
                                // the shared-list test failed.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_DOCUMENT, 446));
                                return iReturn;
                            }
                        }
                    }


                }

                if (oDsInput.Tables["INPUT_FILE_ORIGIN_UPDATE"] != null && oDsInput.Tables["INPUT_FILE_ORIGIN_UPDATE"].Rows.Count > 0)
                {
                    //all share type are not null
                    if (oDsInput.Tables["INPUT_FILE_ORIGIN_UPDATE"].AsEnumerable().Where(x => x.Field<int?>("SHARE_TYPE") == null).ToList().Count > 0)
                    {
                        // Same null SHARE_TYPE rule as the add table, run before the int reads
                        // below.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_DOCUMENT, 451));
                        return iReturn;
                    }

                    //validate share type
                    oiAllShareType = new List<int>();
                    oiAllShareType = oDsInput.Tables["INPUT_FILE_ORIGIN_UPDATE"].AsEnumerable().Select(x => x.Field<int>("SHARE_TYPE")).ToList().Distinct().ToList();

                    for (int iUpdate = 0; iUpdate < oiAllShareType.Count; iUpdate++)
                    {
                        if (!Enum.IsDefined(typeof(CEnumerator.Document.ShareType), oiAllShareType[iUpdate]))
                        {
                            // Same ShareType check as for additions, with the same message 450.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_DOCUMENT, 450));
                            return iReturn;
                        }
                    }

                    //Prevent File Owner from being update
                    odsData = new DataSet();
                    CSQLManager.MakeParm(ref odsData, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.OBSANIX_STRING, odtFileProperties.Rows[0]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.OBSANIX_EQUAL);
                    // Owner origin lookup repeated for the update block.
                    oDBManager.GetFieldValue<int>("USER_MSTR", "ORIGIN_ID", ref iOriginId, odsData);

                    if (iReceiverOriginId != iOriginId)
                    {
                        if (odsSharedData == null || odsSharedData == null || odsSharedData.Tables.Count <= 0 ||
                            odsSharedData.Tables[0].Select($"ORIGIN_ID={iReceiverOriginId}").Length == 0 ||
                            odsSharedData.Tables[0].Select($"ORIGIN_ID={iOriginId}").Length == 0)
                        {
                            // Unlike the add block there is no fallback to the file's own rows: a
                            // caller outside the owner's origin needs both origins in the shared
                            // list.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_DOCUMENT, 442));
                            return iReturn;
                        }
                    }

                    // Update rows are compared only when the file already has origin rows;
                    // otherwise this loop is skipped.
                    if (odsOrigin != null && odsOrigin.Tables.Count > 0 && odsOrigin.Tables[0].Rows.Count > 0)
                    {
                        for (int iUpdate = 0; iUpdate < oDsInput.Tables["INPUT_FILE_ORIGIN_UPDATE"].Rows.Count; iUpdate++)
                        {
                            //get existing data
                            odrShareData = odsOrigin.Tables[0].Select($"ORIGIN_ID={oDsInput.Tables["INPUT_FILE_ORIGIN_UPDATE"].Rows[iUpdate]["ORIGIN_ID"].ToString()}");

                            //validate valid input
                            if (odrShareData != null && odrShareData.Length != 0)
                            {
                                List<int> oiFileOwnerOriginId = new List<int>();
                                int iFileOwnerScore = -1;

                                // The current share type is read from the first matching row only.
                                int.TryParse(odrShareData[0]["SHARE_TYPE"].ToString(), out iSharingType);
                                //validate that we don't update file owner            
                                if (iSharingType == (int)CEnumerator.Document.ShareType.FILE_OWNER && 
                                    iSharingType.ToString() != oDsInput.Tables["INPUT_FILE_ORIGIN_UPDATE"].Rows[iUpdate]["SHARE_TYPE"].ToString())
                                {
                                    // Runs only when the existing type is FILE_OWNER and the
                                    // requested type differs, compared as strings; collects every
                                    // distinct origin that holds FILE_OWNER on this file.
                                    oiFileOwnerOriginId = odsOrigin.Tables[0].AsEnumerable().Where(x => x.Field<int>("SHARE_TYPE") == (int)CEnumerator.Document.ShareType.FILE_OWNER).Select(x => x.Field<int>("ORIGIN_ID")).Distinct().ToList();

                                    if (oiAllOriginRemove != null && oiAllOriginRemove.Count > 0)
                                    {
                                        // Units removed in this request are not counted. For
                                        // example, with owners 3 and 8 and unit 8 removed, the
                                        // score is 1 and the change is rejected.
                                        iFileOwnerScore = oiFileOwnerOriginId.Except(oiAllOriginRemove).Distinct().Count();
                                    }
                                    else
                                    {
                                        // With no removals in the request every owner origin
                                        // counts, e.g. owners 3 and 8 give a score of 2 and the
                                        // change passes.
                                        iFileOwnerScore = oiFileOwnerOriginId.Distinct().Count();
                                    }

                                    // Moving a unit away from FILE_OWNER is allowed only when
                                    // more than one owner unit is counted.
                                    if (iFileOwnerScore <= 1)
                                    {
                                        // Message 443 stops the update when it would leave the
                                        // file with at most one counted owner origin.
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_DOCUMENT, 443));
                                        return iReturn;
                                    }
                                }

                            }
                        }
                    }


                    
                }

                    // Reached only when no rule above returned early.
                    iReturn = CEnumerator.ReturnCode.OBSANIX_SUCCESS;
                
            }
            catch (Exception oException)
            {
                // The exception text is passed as the parameter of message 1, and iReturn keeps
                // the error code.
                osParams = new List<string>() { oException.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_DOCUMENT, 1, osParams));
            }
            finally
            {
                // The finally block also runs on every early return, so METHOD_END is logged for
                // each exit.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_END);
                oDiagnostics = null;
                odtFileProperties = null;
                osParams = null;
                oDBManager = null;
                oiAllOriginRemove = null;
                oiSelectedOriginId = null;
                odsData = null;
                odsOrigin = null;
                odrShareData = null;
                oiAllShareType = null;
            }

            return iReturn;
        }
        #endregion ValidateManageFileOrigin

        /// <summary>
        /// Runs CTools.ValidateInputDataTable on INPUT_MAIN and the three origin tables, collecting
        /// messages in a local list that the finally block copies to moBaton.Messages. All four
        /// tables are checked even after one fails, so one call can report problems in several
        /// tables, and success requires all four results to be true.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataManageFileOrigin(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            // Stays the error code unless all four table checks pass.
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.OBSANIX_INTERNAL_ERR;
            string sMasterTable = string.Empty;
            string sNonEmptyColumns = string.Empty;
            string sPrimaryColumns = string.Empty;

            List<CMessage> oMessages = null;
            List<string> sParams = null;

            bool bIsMainDataValueValid = false;
            bool bIsOriginAddedDataValueValid = false;
            bool bIsOriginUpdatedDataValueValid = false;
            bool bIsOriginRemovedDataValueValid = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_START);

                if (oDsInput != null)
                {
                    // Table validators add their messages to this list, not straight to
                    // moBaton.Messages.
                    oMessages = new List<CMessage>();

                    if (oDsInput.Tables.Count < 1)
                    {
                        // A DataSet with no tables is reported with the BL_PROCESS message, not
                        // the document one.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_PROCESS, 36));
                        return iReturn;
                    }

                    CTools oCTool = new CTools(ref moBaton);

                    #region INPUT_MAIN
                    sMasterTable = "INPUT_MAIN";
                    // PROCESS_ID and FILE_ID must be non-empty and form the primary columns of
                    // INPUT_MAIN.
                    sNonEmptyColumns = "PROCESS_ID,FILE_ID";
                    sPrimaryColumns = "PROCESS_ID,FILE_ID";

                    bIsMainDataValueValid = oCTool.ValidateInputDataTable(CEnumerator.Modules.BL_DOCUMENT, ref oMessages, ref oDsInput, sMasterTable, sNonEmptyColumns, sPrimaryColumns);
                    #endregion INPUT_MAIN

                    #region INPUT_FILE_ORIGIN_ADD
                    sMasterTable = "INPUT_FILE_ORIGIN_ADD";
                    sNonEmptyColumns = "PROCESS_ID,ORIGIN_ID,SHARE_TYPE";
                    // Primary columns are passed only when the add table has rows; otherwise an
                    // empty string is passed.
                    if (oDsInput.Tables["INPUT_FILE_ORIGIN_ADD"] != null && oDsInput.Tables["INPUT_FILE_ORIGIN_ADD"].Rows.Count > 0)
                    {
                        sPrimaryColumns = "PROCESS_ID,ORIGIN_ID,SHARE_TYPE";
                    }
                    else
                    {
                        sPrimaryColumns = string.Empty;
                    }

                    // The result is kept and the next table is checked regardless of it.
                    bIsOriginAddedDataValueValid = oCTool.ValidateInputDataTable(CEnumerator.Modules.BL_DOCUMENT, ref oMessages, ref oDsInput, sMasterTable, sNonEmptyColumns, sPrimaryColumns);
                    #endregion INPUT_FILE_ORIGIN_ADD

                    #region INPUT_FILE_ORIGIN_UPDATE
                    sMasterTable = "INPUT_FILE_ORIGIN_UPDATE";
                    sNonEmptyColumns = "PROCESS_ID,ORIGIN_ID,SHARE_TYPE";
                    // Same rule as the add table: primary columns only when update rows exist.
                    if (oDsInput.Tables["INPUT_FILE_ORIGIN_UPDATE"] != null && oDsInput.Tables["INPUT_FILE_ORIGIN_UPDATE"].Rows.Count > 0)
                    {
                        sPrimaryColumns = "PROCESS_ID,ORIGIN_ID,SHARE_TYPE";
                    }
                    else
                    {
                        sPrimaryColumns = string.Empty;
                    }

                    bIsOriginUpdatedDataValueValid = oCTool.ValidateInputDataTable(CEnumerator.Modules.BL_DOCUMENT, ref oMessages, ref oDsInput, sMasterTable, sNonEmptyColumns, sPrimaryColumns);
                    #endregion INPUT_FILE_ORIGIN_UPDATE

                    #region INPUT_FILE_ORIGIN_REMOVE
                    sMasterTable = "INPUT_FILE_ORIGIN_REMOVE";
                    sNonEmptyColumns = "PROCESS_ID,ORIGIN_ID";
                    // Removal rows need only PROCESS_ID and ORIGIN_ID, since no share type is set
                    // when an origin is removed.
                    if (oDsInput.Tables["INPUT_FILE_ORIGIN_REMOVE"] != null && oDsInput.Tables["INPUT_FILE_ORIGIN_REMOVE"].Rows.Count > 0)
                    {
                        sPrimaryColumns = "PROCESS_ID,ORIGIN_ID";
                    }
                    else
                    {
                        sPrimaryColumns = string.Empty;
                    }

                    bIsOriginRemovedDataValueValid = oCTool.ValidateInputDataTable(CEnumerator.Modules.BL_DOCUMENT, ref oMessages, ref oDsInput, sMasterTable, sNonEmptyColumns, sPrimaryColumns);
                    #endregion INPUT_FILE_ORIGIN_REMOVE

                    // One false result from any table leaves iReturn at the error code.
                    if (bIsMainDataValueValid && bIsOriginAddedDataValueValid && bIsOriginUpdatedDataValueValid && bIsOriginRemovedDataValueValid)
                    {
                        iReturn = CEnumerator.ReturnCode.OBSANIX_SUCCESS;
                    }
                }
                else
                {
                    // A null DataSet gets the same message 2 that the caller uses for a bad
                    // INPUT_MAIN.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_DOCUMENT, 2));
                }
            }
            catch (Exception oException)
            {
                sParams = new List<string>() { oException.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_DOCUMENT, 1, sParams));
            }
            finally
            {
                if(oMessages != null && oMessages.Count > 0)
                {
                    // Copies the collected table messages even when an exception was caught, so
                    // they appear together with message 1.
                    moBaton.Messages.AddRange(oMessages);
                }

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_END);

                sParams = null;
                oMessages = null;
                oDiagnostics = null;
            }
            return iReturn;
        }
    }
}
