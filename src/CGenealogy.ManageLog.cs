/*
 * Turns the lists inside a genealogy settings object into readable text and writes that text to
 * the operation log through CUtility.LogOperation. ManageLog first loads project, user and group
 * lookup tables in one batch. It then walks each settings list, splits it by OPERATION_ID 0, 1 and
 * 2, and appends one semicolon-ended entry per item to a shared text buffer. AddOperation files
 * each group's text in a dictionary keyed by category code and operation id, and empties the
 * buffer for the next group. Only after every list has been summarized does a final loop send each
 * non-empty entry to the log, so a failure while the text is being built logs nothing. Any
 * exception is reported through moBaton.Messages and ends in a Failed return.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_FileManager;
using Wrench_Radar;

namespace PelvaNix
{
    public partial class CGenealogy
    {
        /// <summary>
        /// Files sText under diOperations[iCategory][iOperation], creating the inner dictionary the
        /// first time a category code appears, and then empties the caller's buffer through ref.
        /// For example, a call with 420, 0 and " Approval Status Code :3,...;" on an empty
        /// dictionary leaves {420: {0: that text}} and sets the caller's string to empty. If that
        /// operation id already exists under the category, the inner Add throws ArgumentException
        /// before the clear, so the text stays in the buffer and the exception goes to the caller.
        /// </summary>
        private static void AddOperation(Dictionary<int, Dictionary<int, string>> diOperations, int iCategory, int iOperation, ref string sText)
        {
            // Without this check, the second group filed under the same category (for example
            // operation 1 after operation 0 under 420) would call Dictionary.Add on an existing
            // outer key and throw.
            if (!diOperations.ContainsKey(iCategory))
            {
                diOperations.Add(iCategory, new Dictionary<int, string>());
            }
            // Strings are immutable, so the dictionary keeps the text it receives here even though
            // the next line reassigns the caller's variable.
            diOperations[iCategory].Add(iOperation, sText);
            // Every summary loop appends to the same buffer, so clearing it here keeps one group's
            // entries out of the next group's text.
            sText = string.Empty;
        }

        /// <summary>
        /// Builds a readable summary of each added, changed or removed document-management setting
        /// in oGenoSettings and writes one operation-log entry per setting category. iObjectSubType
        /// is passed through to every log call unchanged. Returns Success only when all categories
        /// have been processed and logged. Any exception becomes a user message and a Failed
        /// return.
        /// </summary>
        private CEnumerator.ReturnCode ManageLog(
            Wrench_DataContract.Genealogy.GenealogySettings oGenoSettings,int iObjectSubType)
        {
            // Starts as Failed and becomes Success only as the last statement of the try block, so
            // a run that stops partway never returns Success.
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Failed;
            // Every helper here is built on the same moBaton passed by ref, and the Messages list
            // that both error paths write to also lives on that object.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            // Used only by the logging loop at the end, after all summaries have been built.
            CUtility _CUtility = new CUtility(ref moBaton);
            // This empty DataSet is replaced by the GetData result before any of its tables is
            // read.
            DataSet dsDetails = new DataSet();
            List<string> sParams = new List<string>();
            List<string> sSQLList = new List<string>();
            // Collects every summary before anything is logged. The outer key is a category code
            // such as 420 or 222, and the inner key is an operation id of 0, 1 or 2. A run with
            // approval items under operation ids 0 and 2 only ends with {420: {0: text, 2: text}}.
            Dictionary<int, Dictionary<int, string>> diOperations = new Dictionary<int, Dictionary<int, string>>();
            // Shared text buffer for all categories. Each group appends to it and AddOperation
            // empties it, so the buffer is empty whenever a new group starts.
            string sDataToLog = string.Empty;
            // Holds the most recent lookup result across all categories: an ORDER_NO, a GROUP_DESC
            // or a USER_NAME, depending on which table was read last. It is never cleared between
            // items or between categories.
            string sProjectName = string.Empty;

            try
            {
                // Starts the diagnosis for this call. The matching call in finally runs on every
                // exit path, including the early return and the catch.
                oDiag.WrenchDiagnosis();

                sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.MAESTRO, (int)CEnumerator.WrenchFunctions.GENEALOGY_LOG));
                sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.MAESTRO, (int)CEnumerator.WrenchFunctions.WF_USER_GRP_USER_LIST));
                sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.MAESTRO, (int)CEnumerator.WrenchFunctions.WF_USER_GRP_GRP_LIST));

                // The three queries run as one batch, and the table order follows the order they
                // were added to sSQLList. Tables[0] is read for project ORDER_ID to ORDER_NO,
                // Tables[1] for USER_ID to USER_NAME, and Tables[2] for GROUP_CODE to GROUP_DESC.
                // Reordering the GetSQL calls above would make every lookup below read the wrong
                // table.
                dsDetails = oDBManager.GetData(sSQLList, false);

                // A null DataSet means the lookup data could not be loaded, so nothing is logged.
                // The method reports the problem as a message and returns Failed before any
                // category is processed.
                if (dsDetails == null)
                {
                    // A fresh list gives this message exactly one parameter, the fixed text on the
                    // next line.
                    sParams = new List<string>();
                    sParams.Add("Failed to get log details");
                    // The message is added with empty strings and -1 for its other arguments and
                    // MessageType.Any, the same pattern the catch uses.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAESTRO, (int)MessageCodes.JSON_SYNTAX_EXCEPTION, sParams), "", -1, -1, "", (int)CEnumerator.MessageType.Any);
                    // Returning here skips every category, so no operation is logged. The literal
                    // Failed is returned directly instead of going through oReturnCode.
                    return CEnumerator.ReturnCode.Failed;
                }

               
                #region DOC Approval Matrix

                // Each category is split by OPERATION_ID into three groups: 0, 1 and 2. Each group
                // that has items produces one summary under that category's code. A null or empty
                // list skips the category entirely.
                if (oGenoSettings.genoDOCApprMap != null && oGenoSettings.genoDOCApprMap.Count > 0)
                {
                    // Where never returns null, so the null test on the result always passes. Only
                    // the Count check decides whether the group is processed.
                    List<Wrench_DataContract.Genealogy.GenoDOCApprMap> oTempMap = oGenoSettings.genoDOCApprMap.Where(x => x.OPERATION_ID == 0).ToList();

                    if (oTempMap != null && oTempMap.Count > 0)
                    {
                        // Items are appended in list order with no separator other than the
                        // leading space, so two items read as " Approval Status Code :3,...;
                        // Approval Status Code :4,...;".
                        for (int i = 0; i < oTempMap.Count; i++)
                        {               
                            // Each field is written as "Label :value" and separated by commas,
                            // with ";" ending the item. For example, code 3 with description
                            // "Approved" and no other values gives " Approval Status Code
                            // :3,Description :Approved,Client Code :,First Anticipated :,Response
                            // Value :,Revision required :;".
                            sDataToLog = sDataToLog + " Approval Status Code :" + oTempMap[i].APP_STAT_CODE.ToString();
                            // Null fields are written as empty strings, so every label always
                            // appears in the text even when it has no value.
                            sDataToLog = sDataToLog + ",Description :" + (oTempMap[i].DESCRIPTION == null ? string.Empty : oTempMap[i].DESCRIPTION.ToString());
                            // CLIENT_CODE gets the same null test as DESCRIPTION. A non-null value
                            // is written with its own ToString.
                            sDataToLog = sDataToLog + ",Client Code :" + (oTempMap[i].CLIENT_CODE == null ? string.Empty : oTempMap[i].CLIENT_CODE.ToString());                            
                            // The remaining three fields use the reversed form of the same null
                            // test and write an empty value when the field is null.
                            sDataToLog = sDataToLog + ",First Anticipated :" + (oTempMap[i].FIRST_ANTICIPATED != null ? oTempMap[i].FIRST_ANTICIPATED.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Response Value :" + (oTempMap[i].RESPONSE_VALUE != null ? oTempMap[i].RESPONSE_VALUE.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Revision required :" + (oTempMap[i].REVISION_REQUIRED != null ? oTempMap[i].REVISION_REQUIRED.ToString() : string.Empty);
                            // The semicolon closes one item, which also means the buffer cannot be
                            // empty after a loop that ran at least once.
                            sDataToLog = sDataToLog + ";";
                        }

                        // The buffer is empty at the start of each group and the loop above
                        // appended at least one item, so this test holds whenever it runs. It only
                        // guards against filing empty text.
                        if (sDataToLog.Length > 0)
                        {
                            // Approval summaries are filed under category code 420. The group's
                            // OPERATION_ID is the operation id that the logging loop later casts
                            // to LogOperations.
                            AddOperation(diOperations, 420, 0, ref sDataToLog);
                        }
                    }

                    // The same list is filtered again, now for operation id 1. Items whose
                    // OPERATION_ID is anything other than 0, 1 or 2 fall into no group and are
                    // never written.
                    oTempMap = oGenoSettings.genoDOCApprMap.Where(x => x.OPERATION_ID == 1).ToList();

                    if (oTempMap != null && oTempMap.Count > 0)
                    {
                        for (int i = 0; i < oTempMap.Count; i++)
                        {
                            // Group 1 items use exactly the same field layout and null handling as
                            // group 0.
                            sDataToLog = sDataToLog + " Approval Status Code :" + oTempMap[i].APP_STAT_CODE.ToString();                            
                            sDataToLog = sDataToLog + ",Description :" + (oTempMap[i].DESCRIPTION == null ? string.Empty : oTempMap[i].DESCRIPTION.ToString());
                            sDataToLog = sDataToLog + ",Client Code :" + (oTempMap[i].CLIENT_CODE == null ? string.Empty : oTempMap[i].CLIENT_CODE.ToString());                            
                            sDataToLog = sDataToLog + ",First Anticipated :" + (oTempMap[i].FIRST_ANTICIPATED != null ? oTempMap[i].FIRST_ANTICIPATED.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Response Value :" + (oTempMap[i].RESPONSE_VALUE != null ? oTempMap[i].RESPONSE_VALUE.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Revision required :" + (oTempMap[i].REVISION_REQUIRED != null ? oTempMap[i].REVISION_REQUIRED.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ";";
                        }

                        if (sDataToLog.Length > 0)
                        {
                            // Stored as 420 / 1. The buffer is empty again when the group 2 filter
                            // below starts.
                            AddOperation(diOperations, 420, 1, ref sDataToLog);
                        }
                    }

                    // Third and last pass over the approval list.
                    oTempMap = oGenoSettings.genoDOCApprMap.Where(x => x.OPERATION_ID == 2).ToList();

                    if (oTempMap != null && oTempMap.Count > 0)
                    {
                        for (int i = 0; i < oTempMap.Count; i++)
                        {
                            // For group 2 only the status code is recorded, with none of the other
                            // fields.
                            sDataToLog = sDataToLog + " Approval Status Code :" + oTempMap[i].APP_STAT_CODE.ToString();                            
                            // Each group 2 item therefore reads like " Approval Status Code :3;".
                            sDataToLog = sDataToLog + ";";
                        }

                        if (sDataToLog.Length > 0)
                        {
                            // Stored as 420 / 2, which completes the approval category's inner
                            // dictionary with up to three entries.
                            AddOperation(diOperations, 420, 2, ref sDataToLog);
                        }
                    }                    
                }

                #endregion

                #region Checkout Path
                // Checkout path items are summarized with a project lookup against Tables[0] and
                // filed under category 222.
                if (oGenoSettings.genoDOCCheckoutPathConfig != null && oGenoSettings.genoDOCCheckoutPathConfig.Count > 0)
                {
                    // Items are split by OPERATION_ID exactly as in the approval block.
                    List<Wrench_DataContract.Genealogy.GenoDOCCheckoutPathConfig> oTempProjPath = oGenoSettings.genoDOCCheckoutPathConfig.Where(x => x.OPERATION_ID == 0).ToList();

                    if (oTempProjPath != null && oTempProjPath.Count > 0)
                    {
                        for (int i = 0; i < oTempProjPath.Count; i++)
                        {                            
                            // sProjectName is assigned only when PROJECT_ID is set. The null case
                            // is written out as "Non Project Documents" on the Project line
                            // instead of using the lookup.
                            if (oTempProjPath[i].PROJECT_ID != null)
                            {
                                // The row filter is built from the numeric project id, for example
                                // "ORDER_ID = 57". Indexing [0] assumes a matching row exists.
                                // With no match an IndexOutOfRangeException is raised and handled
                                // by the catch below, so the whole log call returns Failed.
                                sProjectName = dsDetails.Tables[0].Select("ORDER_ID = " + oTempProjPath[i].PROJECT_ID.ToString())[0]["ORDER_NO"].ToString();                                
                            }

                            // This line appends to sDataToLog instead of resetting it, so earlier
                            // items of this group stay in front of this item.
                            sDataToLog = sDataToLog + " Check out path :" + oTempProjPath[i].CHKOUT_PATH.ToString();
                            // The ternary writes the literal text for a null PROJECT_ID, so a name
                            // left in sProjectName by an earlier item is not used. For example, an
                            // item with project 57 followed by one with no project gives ",Project
                            // :" plus the ORDER_NO of 57, then ",Project :Non Project Documents".
                            sDataToLog = sDataToLog + ",Project :" + (oTempProjPath[i].PROJECT_ID == null ? "Non Project Documents" : sProjectName);
                            // IS_OVERRIDE_PATH is written with its own ToString when set, or as an
                            // empty value when null.
                            sDataToLog = sDataToLog + ",Allow Override :" + (oTempProjPath[i].IS_OVERRIDE_PATH != null ? oTempProjPath[i].IS_OVERRIDE_PATH.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ";";
                        }

                        if (sDataToLog.Length > 0)
                        {
                            // Stored as 222 / 0. The outer 222 entry is created by whichever of
                            // the three checkout AddOperation calls runs first.
                            AddOperation(diOperations, 222, 0, ref sDataToLog);
                        }

                    }

                    // Second checkout pass, over the items with operation id 1.
                    oTempProjPath = oGenoSettings.genoDOCCheckoutPathConfig.Where(x => x.OPERATION_ID == 1).ToList();

                    if (oTempProjPath != null && oTempProjPath.Count > 0)
                    {
                        for (int i = 0; i < oTempProjPath.Count; i++)
                        {
                            if (oTempProjPath[i].PROJECT_ID != null)
                            {
                                // Each item with a PROJECT_ID runs its own Select on Tables[0], so
                                // a group of n such items scans the project table n times.
                                sProjectName = dsDetails.Tables[0].Select("ORDER_ID = " + oTempProjPath[i].PROJECT_ID.ToString())[0]["ORDER_NO"].ToString();
                            }                            

                            // CHKOUT_PATH is converted without a null test. A null path raises
                            // NullReferenceException, which the catch turns into a Failed return
                            // with nothing logged.
                            sDataToLog = sDataToLog + " Check out path :" + oTempProjPath[i].CHKOUT_PATH.ToString();
                            sDataToLog = sDataToLog + ",Project :" + (oTempProjPath[i].PROJECT_ID == null ? "Non Project Documents" : sProjectName);
                            sDataToLog = sDataToLog + ",Allow Override :" + (oTempProjPath[i].IS_OVERRIDE_PATH != null ? oTempProjPath[i].IS_OVERRIDE_PATH.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ";";
                        }

                        if (sDataToLog.Length > 0)
                        {
                            // Group 1 checkout text is stored as 222 / 1.
                            AddOperation(diOperations, 222, 1, ref sDataToLog);
                        }
                    }

                    // The last checkout pass records only the project of each item.
                    oTempProjPath = oGenoSettings.genoDOCCheckoutPathConfig.Where(x => x.OPERATION_ID == 2).ToList();

                    if (oTempProjPath != null && oTempProjPath.Count > 0)
                    {
                        for (int i = 0; i < oTempProjPath.Count; i++)
                        {                            
                            if (oTempProjPath[i].PROJECT_ID != null)
                            {
                                // The lookup still runs for group 2 because the project name is
                                // the only field these items write.
                                sProjectName = dsDetails.Tables[0].Select("ORDER_ID = " + oTempProjPath[i].PROJECT_ID.ToString())[0]["ORDER_NO"].ToString();
                            }

                            // For group 2 only the project is recorded, written as its ORDER_NO or
                            // as "Non Project Documents".
                            sDataToLog = sDataToLog + " Project :" + (oTempProjPath[i].PROJECT_ID == null ? "Non Project Documents" : sProjectName);
                            // Each group 2 item ends up as " Project :" plus the ORDER_NO or the
                            // literal, followed by a semicolon.
                            sDataToLog = sDataToLog + ";";
                        }

                        if (sDataToLog.Length > 0)
                        { 
                            // Stored as 222 / 2.
                            AddOperation(diOperations, 222, 2, ref sDataToLog);
                        }
                    }
                }

                #endregion

                #region CopyOut Path
                // Copy-out configuration follows the checkout layout, reading COPYOUT_PATH in
                // place of CHKOUT_PATH and filing under category 228.
                if (oGenoSettings.genoDOCCopyoutPathConfig != null && oGenoSettings.genoDOCCopyoutPathConfig.Count > 0)
                {
                    List<Wrench_DataContract.Genealogy.GenoDOCCopyoutPathConfig> oTempProjPath = oGenoSettings.genoDOCCopyoutPathConfig.Where(x => x.OPERATION_ID == 0).ToList();

                    if (oTempProjPath != null && oTempProjPath.Count > 0)
                    {
                        for (int i = 0; i < oTempProjPath.Count; i++)
                        {                            
                            if (oTempProjPath[i].PROJECT_ID != null)
                            {
                                // As in the checkout block, a PROJECT_ID with no ORDER_ID row
                                // makes the [0] index throw, and the catch then ends the whole
                                // method.
                                sProjectName = dsDetails.Tables[0].Select("ORDER_ID = " + oTempProjPath[i].PROJECT_ID.ToString())[0]["ORDER_NO"].ToString();
                            }

                            // Each copy-out item is written as path, project and override flag.
                            // For example, path "D:\out" with no project gives " Copy out path
                            // :D:\out,Project :Non Project Documents,Allow Override :;".
                            sDataToLog = sDataToLog + " Copy out path :" + oTempProjPath[i].COPYOUT_PATH.ToString();
                            sDataToLog = sDataToLog + ",Project :" + (oTempProjPath[i].PROJECT_ID == null ? "Non Project Documents" : sProjectName);
                            // The override flag gets the same null handling as in the checkout
                            // block.
                            sDataToLog = sDataToLog + ",Allow Override :" + (oTempProjPath[i].IS_OVERRIDE_PATH != null ? oTempProjPath[i].IS_OVERRIDE_PATH.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ";";
                        }

                        if (sDataToLog.Length > 0)
                        {
                            // Stored as 228 / 0.
                            AddOperation(diOperations, 228, 0, ref sDataToLog);
                        }

                    }

                    // Copy-out items with operation id 1 are handled next, in the same layout.
                    oTempProjPath = oGenoSettings.genoDOCCopyoutPathConfig.Where(x => x.OPERATION_ID == 1).ToList();

                    if (oTempProjPath != null && oTempProjPath.Count > 0)
                    {
                        for (int i = 0; i < oTempProjPath.Count; i++)
                        {
                            if (oTempProjPath[i].PROJECT_ID != null)
                            {
                                // sProjectName may still hold an ORDER_NO from the checkout block
                                // at this point. It is overwritten whenever PROJECT_ID is set and
                                // ignored whenever it is not.
                                sProjectName = dsDetails.Tables[0].Select("ORDER_ID = " + oTempProjPath[i].PROJECT_ID.ToString())[0]["ORDER_NO"].ToString();
                            }

                            // COPYOUT_PATH has no null test either, so a null path ends the run
                            // through the catch.
                            sDataToLog = sDataToLog + " Copy out path :" + oTempProjPath[i].COPYOUT_PATH.ToString();
                            sDataToLog = sDataToLog + ",Project :" + (oTempProjPath[i].PROJECT_ID == null ? "Non Project Documents" : sProjectName);
                            sDataToLog = sDataToLog + ",Allow Override :" + (oTempProjPath[i].IS_OVERRIDE_PATH != null ? oTempProjPath[i].IS_OVERRIDE_PATH.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ";";
                        }

                        if (sDataToLog.Length > 0)
                        { 
                            // Stored as 228 / 1.
                            AddOperation(diOperations, 228, 1, ref sDataToLog);
                        }

                    }

                    // Final copy-out pass, recording only each item's project.
                    oTempProjPath = oGenoSettings.genoDOCCopyoutPathConfig.Where(x => x.OPERATION_ID == 2).ToList();

                    if (oTempProjPath != null && oTempProjPath.Count > 0)
                    {
                        for (int i = 0; i < oTempProjPath.Count; i++)
                        {                            
                            if (oTempProjPath[i].PROJECT_ID != null)
                            {
                                // The project lookup is the only source for the single field this
                                // group writes.
                                sProjectName = dsDetails.Tables[0].Select("ORDER_ID = " + oTempProjPath[i].PROJECT_ID.ToString())[0]["ORDER_NO"].ToString();
                            }

                            // This line writes the looked-up ORDER_NO held in sProjectName.
                            sDataToLog = sDataToLog + " Project :" + (oTempProjPath[i].PROJECT_ID == null ? "Non Project Documents" : sProjectName);
                            sDataToLog = sDataToLog + ";";
                        }

                        if (sDataToLog.Length > 0)
                        {
                            // Stored as 228 / 2.
                            AddOperation(diOperations, 228, 2, ref sDataToLog);
                        }

                    }
                }

                #endregion

                #region Distribution Option

                // Distribution options need no lookup table. The document type becomes a name
                // through Enum.GetName, and the entries go under category 200.
                if (oGenoSettings.genoDocDistributionOption != null && oGenoSettings.genoDocDistributionOption.Count > 0)
                {
                    List<Wrench_DataContract.Genealogy.GenoDocDistributionOption> oDocDist = oGenoSettings.genoDocDistributionOption.Where(x => x.OPERATION_ID == 0).ToList();

                    if (oDocDist != null && oDocDist.Count > 0)
                    {
                        for (int i = 0; i < oDocDist.Count; i++)
                        {                            
                            // Enum.GetName returns null for a DOC_TYPE that is not defined in
                            // DocumentType. Concatenating null adds nothing, so the line reads "
                            // Document Type :" with an empty value.
                            sDataToLog = sDataToLog + " Document Type :" + Enum.GetName(typeof(CEnumerator.Document.DocumentType), oDocDist[i].DOC_TYPE);
                            // NEED_REF_DOC is written through its ToString when set, and a null
                            // value leaves the field empty.
                            sDataToLog = sDataToLog + ",Need reference  :" + (oDocDist[i].NEED_REF_DOC != null ? oDocDist[i].NEED_REF_DOC.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ";";
                        }

                        if (sDataToLog.Length > 0)
                        {
                            // Stored as 200 / 0.
                            AddOperation(diOperations, 200, 0, ref sDataToLog);
                        }

                    }

                    oDocDist = oGenoSettings.genoDocDistributionOption.Where(x => x.OPERATION_ID == 1).ToList();

                    if (oDocDist != null && oDocDist.Count > 0)
                    {
                        for (int i = 0; i < oDocDist.Count; i++)
                        {                            
                            // Group 1 uses the same type-and-reference layout as group 0.
                            sDataToLog = sDataToLog + " Document Type :" + Enum.GetName(typeof(CEnumerator.Document.DocumentType), oDocDist[i].DOC_TYPE);
                            sDataToLog = sDataToLog + ",Need reference  :" + (oDocDist[i].NEED_REF_DOC != null ? oDocDist[i].NEED_REF_DOC.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ";";
                        }

                        if (sDataToLog.Length > 0)
                        {
                            // Stored as 200 / 1.
                            AddOperation(diOperations, 200, 1, ref sDataToLog);
                        }

                    }

                    // Group 2 of the distribution options writes the type only.
                    oDocDist = oGenoSettings.genoDocDistributionOption.Where(x => x.OPERATION_ID == 2).ToList();

                    if (oDocDist != null && oDocDist.Count > 0)
                    {
                        for (int i = 0; i < oDocDist.Count; i++)
                        {                            
                            // Each item reads as " Document Type :" followed by the enum name,
                            // then a semicolon.
                            sDataToLog = sDataToLog + " Document Type :" + Enum.GetName(typeof(CEnumerator.Document.DocumentType), oDocDist[i].DOC_TYPE);
                            sDataToLog = sDataToLog + ";";
                        }

                        if (sDataToLog.Length > 0)
                        {
                            // Stored as 200 / 2.
                            AddOperation(diOperations, 200, 2, ref sDataToLog);
                        }

                    }
                }

                #endregion

                #region DOC Notification group Pool

                // Notification group entries resolve GROUP_CODE against Tables[2] and are filed
                // under category 308.
                if (oGenoSettings.genoDOCNotificationGroupPool != null && oGenoSettings.genoDOCNotificationGroupPool.Count > 0)
                {
                    List<Wrench_DataContract.Genealogy.GenoDOCNotificationGroupPool> oTemp = oGenoSettings.genoDOCNotificationGroupPool.Where(x => x.OPERATION_ID == 0).ToList();

                    if (oTemp != null && oTemp.Count > 0)
                    {
                        for (int i = 0; i < oTemp.Count; i++)
                        {                           

                            if (oTemp[i].GROUP_CODE != null)
                            {
                                // sProjectName is reused here to hold a group description from
                                // Tables[2]. When GROUP_CODE is null the value is not reassigned,
                                // so the text carries over from the previous lookup.
                                sProjectName = dsDetails.Tables[2].Select("GROUP_CODE = " + oTemp[i].GROUP_CODE.ToString())[0]["GROUP_DESC"].ToString();
                            }

                            // Each item in a notification group is written as the group
                            // description, then duration, project filter and calendar, followed by
                            // each notify flag. Null flags are written as empty.
                            sDataToLog = sDataToLog + " Group Desc :" + sProjectName;
                            // DURATION, FILTER_PROJECTS and CALENDAR_ID are written as raw values.
                            // The calendar id is not looked up in any table.
                            sDataToLog = sDataToLog + ",Duration  :" + (oTemp[i].DURATION != null ? oTemp[i].DURATION.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Filter Projects  :" + (oTemp[i].FILTER_PROJECTS != null ? oTemp[i].FILTER_PROJECTS.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Calendar  :" + (oTemp[i].CALENDAR_ID != null ? oTemp[i].CALENDAR_ID.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Notify on Modification  :" + (oTemp[i].NOTIFY_DOC_MODIFIED_USERS != null ? oTemp[i].NOTIFY_DOC_MODIFIED_USERS.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Notify on Addition  :" + (oTemp[i].NOTIFY_ON_ADD != null ? oTemp[i].NOTIFY_ON_ADD.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Notify on Client Comment  :" + (oTemp[i].NOTIFY_ON_CLENT_COMMENT != null ? oTemp[i].NOTIFY_ON_CLENT_COMMENT.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Notify on Edit  :" + (oTemp[i].NOTIFY_ON_EDIT != null ? oTemp[i].NOTIFY_ON_EDIT.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Notify on Live Comment Expiry  :" + (oTemp[i].NOTIFY_ON_LIVE_COMMENT_EXPIRY != null ? oTemp[i].NOTIFY_ON_LIVE_COMMENT_EXPIRY.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Notify on Obselete  :" + (oTemp[i].NOTIFY_ON_OBSOLETE != null ? oTemp[i].NOTIFY_ON_OBSOLETE.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Notify on Release  :" + (oTemp[i].NOTIFY_ON_RELEASE != null ? oTemp[i].NOTIFY_ON_RELEASE.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Notify on Revoke  :" + (oTemp[i].NOTIFY_ON_REVOKE != null ? oTemp[i].NOTIFY_ON_REVOKE.ToString() : string.Empty);
                            // The semicolon ends one group item after its last flag,
                            // NOTIFY_ON_REVOKE.
                            sDataToLog = sDataToLog + ";";
                        }

                        if (sDataToLog.Length > 0)
                        {                            
                            // Stored as 308 / 0.
                            AddOperation(diOperations, 308, 0, ref sDataToLog);
                        }

                    }

                    // Second pass over the notification group pool, for operation id 1.
                    oTemp = oGenoSettings.genoDOCNotificationGroupPool.Where(x => x.OPERATION_ID == 1).ToList();

                    if (oTemp != null && oTemp.Count > 0)
                    {
                        for (int i = 0; i < oTemp.Count; i++)
                        {

                            if (oTemp[i].GROUP_CODE != null)
                            {
                                // If the first item of a run has a null GROUP_CODE, sProjectName
                                // still holds whatever an earlier category looked up, or its
                                // initial empty string if no lookup has run yet.
                                sProjectName = dsDetails.Tables[2].Select("GROUP_CODE = " + oTemp[i].GROUP_CODE.ToString())[0]["GROUP_DESC"].ToString();
                            }

                            // The group description comes first, followed by the same fields and
                            // null handling used in group 0.
                            sDataToLog = sDataToLog + " Group Desc :" + sProjectName;
                            sDataToLog = sDataToLog + ",Duration  :" + (oTemp[i].DURATION != null ? oTemp[i].DURATION.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Filter Projects  :" + (oTemp[i].FILTER_PROJECTS != null ? oTemp[i].FILTER_PROJECTS.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Calendar  :" + (oTemp[i].CALENDAR_ID != null ? oTemp[i].CALENDAR_ID.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Notify on Modification  :" + (oTemp[i].NOTIFY_DOC_MODIFIED_USERS != null ? oTemp[i].NOTIFY_DOC_MODIFIED_USERS.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Notify on Addition  :" + (oTemp[i].NOTIFY_ON_ADD != null ? oTemp[i].NOTIFY_ON_ADD.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Notify on Client Comment  :" + (oTemp[i].NOTIFY_ON_CLENT_COMMENT != null ? oTemp[i].NOTIFY_ON_CLENT_COMMENT.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Notify on Edit  :" + (oTemp[i].NOTIFY_ON_EDIT != null ? oTemp[i].NOTIFY_ON_EDIT.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Notify on Live Comment Expiry  :" + (oTemp[i].NOTIFY_ON_LIVE_COMMENT_EXPIRY != null ? oTemp[i].NOTIFY_ON_LIVE_COMMENT_EXPIRY.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Notify on Obselete  :" + (oTemp[i].NOTIFY_ON_OBSOLETE != null ? oTemp[i].NOTIFY_ON_OBSOLETE.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Notify on Release  :" + (oTemp[i].NOTIFY_ON_RELEASE != null ? oTemp[i].NOTIFY_ON_RELEASE.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Notify on Revoke  :" + (oTemp[i].NOTIFY_ON_REVOKE != null ? oTemp[i].NOTIFY_ON_REVOKE.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ";";
                        }

                        if (sDataToLog.Length > 0)
                        {
                            // Stored as 308 / 1.
                            AddOperation(diOperations, 308, 1, ref sDataToLog);
                        }

                    }

                    // Final pass over the notification group pool.
                    oTemp = oGenoSettings.genoDOCNotificationGroupPool.Where(x => x.OPERATION_ID == 2).ToList();

                    if (oTemp != null && oTemp.Count > 0)
                    {
                        for (int i = 0; i < oTemp.Count; i++)
                        {                            
                            if (oTemp[i].GROUP_CODE != null)
                            {
                                // The lookup feeds the only field this group writes.
                                sProjectName = dsDetails.Tables[2].Select("GROUP_CODE = " + oTemp[i].GROUP_CODE.ToString())[0]["GROUP_DESC"].ToString();
                            }

                            // For group 2 only the group description is recorded.
                            sDataToLog = sDataToLog + " Group Desc :" + sProjectName;                            
                            sDataToLog = sDataToLog + ";";
                        }

                        if (sDataToLog.Length > 0)
                        {
                            // Stored as 308 / 2.
                            AddOperation(diOperations, 308, 2, ref sDataToLog);
                        }

                    }                   
                }

                #endregion

                #region DOC Notification Pool

                // The user notification pool resolves USER_ID against Tables[1] and is filed under
                // category 304.
                if (oGenoSettings.genoDOCNotificationPool != null && oGenoSettings.genoDOCNotificationPool.Count > 0)
                {
                    List<Wrench_DataContract.Genealogy.GenoDOCNotificationPool> oTemp = oGenoSettings.genoDOCNotificationPool.Where(x => x.OPERATION_ID == 0).ToList();

                    if (oTemp != null && oTemp.Count > 0)
                    {
                        for (int i = 0; i < oTemp.Count; i++)
                        {                            
                            // A null USER_ID leaves sProjectName unchanged, so the User field
                            // repeats the last name looked up. That name can even be a group
                            // description from the block above.
                            if (oTemp[i].USER_ID != null)
                            {
                                // sProjectName is reused here to hold a user name from Tables[1],
                                // matched on USER_ID. The [0] index needs a matching row, or an
                                // exception is raised and handled by the catch.
                                sProjectName = dsDetails.Tables[1].Select("USER_ID = " + oTemp[i].USER_ID.ToString())[0]["USER_NAME"].ToString();
                            }

                            // Each item in the user notification pool lists the same notify flags
                            // as the group pool, but is identified by the user's name instead of a
                            // group description.
                            sDataToLog = sDataToLog + " User :" + sProjectName;
                            // The fields after the user name match the notification group layout,
                            // including its null handling.
                            sDataToLog = sDataToLog + ",Duration  :" + (oTemp[i].DURATION != null ? oTemp[i].DURATION.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Filter Projects  :" + (oTemp[i].FILTER_PROJECTS != null ? oTemp[i].FILTER_PROJECTS.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Calendar  :" + (oTemp[i].CALENDAR_ID != null ? oTemp[i].CALENDAR_ID.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Notify on Modification  :" + (oTemp[i].NOTIFY_DOC_MODIFIED_USERS != null ? oTemp[i].NOTIFY_DOC_MODIFIED_USERS.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Notify on Addition  :" + (oTemp[i].NOTIFY_ON_ADD != null ? oTemp[i].NOTIFY_ON_ADD.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Notify on Client Comment  :" + (oTemp[i].NOTIFY_ON_CLENT_COMMENT != null ? oTemp[i].NOTIFY_ON_CLENT_COMMENT.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Notify on Edit  :" + (oTemp[i].NOTIFY_ON_EDIT != null ? oTemp[i].NOTIFY_ON_EDIT.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Notify on Live Comment Expiry  :" + (oTemp[i].NOTIFY_ON_LIVE_COMMENT_EXPIRY != null ? oTemp[i].NOTIFY_ON_LIVE_COMMENT_EXPIRY.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Notify on Obselete  :" + (oTemp[i].NOTIFY_ON_OBSOLETE != null ? oTemp[i].NOTIFY_ON_OBSOLETE.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Notify on Release  :" + (oTemp[i].NOTIFY_ON_RELEASE != null ? oTemp[i].NOTIFY_ON_RELEASE.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Notify on Revoke  :" + (oTemp[i].NOTIFY_ON_REVOKE != null ? oTemp[i].NOTIFY_ON_REVOKE.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ";";
                        }

                        if (sDataToLog.Length > 0)
                        {
                            // Stored as 304 / 0.
                            AddOperation(diOperations, 304, 0, ref sDataToLog);
                        }

                    }

                    // Second pass over the user notification pool, for operation id 1.
                    oTemp = oGenoSettings.genoDOCNotificationPool.Where(x => x.OPERATION_ID == 1).ToList();

                    if (oTemp != null && oTemp.Count > 0)
                    {
                        for (int i = 0; i < oTemp.Count; i++)
                        {

                            if (oTemp[i].USER_ID != null)
                            {
                                // Same Tables[1] lookup as group 0. A USER_ID with no row throws
                                // at the [0] index.
                                sProjectName = dsDetails.Tables[1].Select("USER_ID = " + oTemp[i].USER_ID.ToString())[0]["USER_NAME"].ToString();
                            }

                            // The name written here is the one just looked up, or the carried-over
                            // value when USER_ID is null.
                            sDataToLog = sDataToLog + " User :" + sProjectName;
                            sDataToLog = sDataToLog + ",Duration  :" + (oTemp[i].DURATION != null ? oTemp[i].DURATION.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Filter Projects  :" + (oTemp[i].FILTER_PROJECTS != null ? oTemp[i].FILTER_PROJECTS.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Calendar  :" + (oTemp[i].CALENDAR_ID != null ? oTemp[i].CALENDAR_ID.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Notify on Modification  :" + (oTemp[i].NOTIFY_DOC_MODIFIED_USERS != null ? oTemp[i].NOTIFY_DOC_MODIFIED_USERS.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Notify on Addition  :" + (oTemp[i].NOTIFY_ON_ADD != null ? oTemp[i].NOTIFY_ON_ADD.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Notify on Client Comment  :" + (oTemp[i].NOTIFY_ON_CLENT_COMMENT != null ? oTemp[i].NOTIFY_ON_CLENT_COMMENT.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Notify on Edit  :" + (oTemp[i].NOTIFY_ON_EDIT != null ? oTemp[i].NOTIFY_ON_EDIT.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Notify on Live Comment Expiry  :" + (oTemp[i].NOTIFY_ON_LIVE_COMMENT_EXPIRY != null ? oTemp[i].NOTIFY_ON_LIVE_COMMENT_EXPIRY.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Notify on Obselete  :" + (oTemp[i].NOTIFY_ON_OBSOLETE != null ? oTemp[i].NOTIFY_ON_OBSOLETE.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Notify on Release  :" + (oTemp[i].NOTIFY_ON_RELEASE != null ? oTemp[i].NOTIFY_ON_RELEASE.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Notify on Revoke  :" + (oTemp[i].NOTIFY_ON_REVOKE != null ? oTemp[i].NOTIFY_ON_REVOKE.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ";";
                        }

                        if (sDataToLog.Length > 0)
                        {
                            // Stored as 304 / 1.
                            AddOperation(diOperations, 304, 1, ref sDataToLog);
                        }

                    }

                    // Final pass over the user notification pool, writing only the user.
                    oTemp = oGenoSettings.genoDOCNotificationPool.Where(x => x.OPERATION_ID == 2).ToList();

                    if (oTemp != null && oTemp.Count > 0)
                    {
                        for (int i = 0; i < oTemp.Count; i++)
                        {                            
                            if (oTemp[i].USER_ID != null)
                            {
                                sProjectName = dsDetails.Tables[1].Select("USER_ID = " + oTemp[i].USER_ID.ToString())[0]["USER_NAME"].ToString();
                            }

                            // For group 2 only the user name is recorded.
                            sDataToLog = sDataToLog + " User :" + sProjectName;
                            // Each group 2 item reads as " User :" plus the name, then a
                            // semicolon.
                            sDataToLog = sDataToLog + ";";
                        }

                        if (sDataToLog.Length > 0)
                        {
                            // Stored as 304 / 2.
                            AddOperation(diOperations, 304, 2, ref sDataToLog);
                        }

                    }
                }

                #endregion

                #region DOC Resource Group Pool

                // Resource group entries resolve GROUP_CODE against Tables[2] and are filed under
                // category 299.
                if (oGenoSettings.genoDOCResourceGroupPool != null && oGenoSettings.genoDOCResourceGroupPool.Count > 0)
                {
                    List<Wrench_DataContract.Genealogy.GenoDOCResourceGroupPool> oTemp = oGenoSettings.genoDOCResourceGroupPool.Where(x => x.OPERATION_ID == 0).ToList();

                    if (oTemp != null && oTemp.Count > 0)
                    {
                        for (int i = 0; i < oTemp.Count; i++)
                        {                           

                            // As in the notification group pool, a null GROUP_CODE leaves the
                            // previous description in sProjectName.
                            if (oTemp[i].GROUP_CODE != null)
                            {
                                sProjectName = dsDetails.Tables[2].Select("GROUP_CODE = " + oTemp[i].GROUP_CODE.ToString())[0]["GROUP_DESC"].ToString();
                            }

                            // Each resource group item records the group description, duration and
                            // workflow resource filter.
                            sDataToLog = sDataToLog + " Group Desc :" + sProjectName;
                            sDataToLog = sDataToLog + ",Duration  :" + (oTemp[i].DURATION != null ? oTemp[i].DURATION.ToString() : string.Empty);
                            // FLTR_WF_RES is written with its own ToString, or as an empty value
                            // when null.
                            sDataToLog = sDataToLog + ",Filter WF Resource  :" + (oTemp[i].FLTR_WF_RES != null ? oTemp[i].FLTR_WF_RES.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ";";
                        }

                        if (sDataToLog.Length > 0)
                        {
                            // Stored as 299 / 0. This call creates the outer 299 entry when no
                            // earlier group has.
                            AddOperation(diOperations, 299, 0, ref sDataToLog);
                        }

                    }

                    // Second pass over the resource group pool, for operation id 1.
                    oTemp = oGenoSettings.genoDOCResourceGroupPool.Where(x => x.OPERATION_ID == 1).ToList();

                    if (oTemp != null && oTemp.Count > 0)
                    {
                        for (int i = 0; i < oTemp.Count; i++)
                        {

                            if (oTemp[i].GROUP_CODE != null)
                            {
                                sProjectName = dsDetails.Tables[2].Select("GROUP_CODE = " + oTemp[i].GROUP_CODE.ToString())[0]["GROUP_DESC"].ToString();
                            }

                            // Group 1 uses the same description, duration and filter layout as
                            // group 0.
                            sDataToLog = sDataToLog + " Group Desc :" + sProjectName;
                            sDataToLog = sDataToLog + ",Duration  :" + (oTemp[i].DURATION != null ? oTemp[i].DURATION.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Filter WF Resource  :" + (oTemp[i].FLTR_WF_RES != null ? oTemp[i].FLTR_WF_RES.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ";";
                        }

                        if (sDataToLog.Length > 0)
                        {
                            // Stored as 299 / 1.
                            AddOperation(diOperations, 299, 1, ref sDataToLog);
                        }

                    }

                    // Final pass over the resource group pool, writing the description only.
                    oTemp = oGenoSettings.genoDOCResourceGroupPool.Where(x => x.OPERATION_ID == 2).ToList();

                    if (oTemp != null && oTemp.Count > 0)
                    {
                        for (int i = 0; i < oTemp.Count; i++)
                        {                            
                            if (oTemp[i].GROUP_CODE != null)
                            {
                                sProjectName = dsDetails.Tables[2].Select("GROUP_CODE = " + oTemp[i].GROUP_CODE.ToString())[0]["GROUP_DESC"].ToString();
                            }

                            // Each group 2 item reads as " Group Desc :" plus the description,
                            // then a semicolon.
                            sDataToLog = sDataToLog + " Group Desc :" + sProjectName;                            
                            sDataToLog = sDataToLog + ";";
                        }

                        if (sDataToLog.Length > 0)
                        {
                            // Stored as 299 / 2.
                            AddOperation(diOperations, 299, 2, ref sDataToLog);
                        }

                    }                    
                }

                #endregion

                #region DOC Resource Pool

                // User entries in the resource pool are the last settings list summarized before
                // logging starts.
                if (oGenoSettings.genoDOCResourcePool != null && oGenoSettings.genoDOCResourcePool.Count > 0)
                {
                    List<Wrench_DataContract.Genealogy.GenoDOCResourcePool> oTemp = oGenoSettings.genoDOCResourcePool.Where(x => x.OPERATION_ID == 0).ToList();

                    if (oTemp != null && oTemp.Count > 0)
                    {
                        for (int i = 0; i < oTemp.Count; i++)
                        {                            
                            if (oTemp[i].USER_ID != null)
                            {
                                // The [0] index needs a matching USER_ID row in Tables[1]. Without
                                // one, the catch ends the method before any entry is logged.
                                sProjectName = dsDetails.Tables[1].Select("USER_ID = " + oTemp[i].USER_ID.ToString())[0]["USER_NAME"].ToString();
                            }

                            // Each resource pool item records the user name, duration and workflow
                            // resource filter. It is filed under category code 299, the same code
                            // used by the resource group pool.
                            sDataToLog = sDataToLog + " User :" + sProjectName;
                            sDataToLog = sDataToLog + ",Duration  :" + (oTemp[i].DURATION != null ? oTemp[i].DURATION.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Filter WF Resource  :" + (oTemp[i].FLTR_WF_RES != null ? oTemp[i].FLTR_WF_RES.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ";";
                        }

                        if (sDataToLog.Length > 0)
                        {
                            AddOperation(diOperations, 299, 0, ref sDataToLog);
                        }

                    }

                    // Second pass over the resource pool, for operation id 1.
                    oTemp = oGenoSettings.genoDOCResourcePool.Where(x => x.OPERATION_ID == 1).ToList();

                    if (oTemp != null && oTemp.Count > 0)
                    {
                        for (int i = 0; i < oTemp.Count; i++)
                        {

                            if (oTemp[i].USER_ID != null)
                            {
                                sProjectName = dsDetails.Tables[1].Select("USER_ID = " + oTemp[i].USER_ID.ToString())[0]["USER_NAME"].ToString();
                            }

                            // As in the notification pool, a null USER_ID writes whichever name
                            // sProjectName last held.
                            sDataToLog = sDataToLog + " User :" + sProjectName;
                            sDataToLog = sDataToLog + ",Duration  :" + (oTemp[i].DURATION != null ? oTemp[i].DURATION.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ",Filter WF Resource  :" + (oTemp[i].FLTR_WF_RES != null ? oTemp[i].FLTR_WF_RES.ToString() : string.Empty);
                            sDataToLog = sDataToLog + ";";
                        }

                        if (sDataToLog.Length > 0)
                        {
                            AddOperation(diOperations, 299, 1, ref sDataToLog);
                        }

                    }

                    // Final pass over the resource pool, writing the user only.
                    oTemp = oGenoSettings.genoDOCResourcePool.Where(x => x.OPERATION_ID == 2).ToList();

                    if (oTemp != null && oTemp.Count > 0)
                    {
                        for (int i = 0; i < oTemp.Count; i++)
                        {                            
                            if (oTemp[i].USER_ID != null)
                            {
                                sProjectName = dsDetails.Tables[1].Select("USER_ID = " + oTemp[i].USER_ID.ToString())[0]["USER_NAME"].ToString();
                            }

                            // Each group 2 item reads as " User :" plus the name, then a
                            // semicolon.
                            sDataToLog = sDataToLog + " User :" + sProjectName;                            
                            sDataToLog = sDataToLog + ";";
                        }

                        if (sDataToLog.Length > 0)
                        {
                            // This is the last AddOperation call. After it, diOperations holds
                            // every summary and the buffer is empty.
                            AddOperation(diOperations, 299, 2, ref sDataToLog);
                        }

                    }
                }

                #endregion

                // diOperations is keyed by the category code given to each Add call. Each inner
                // dictionary maps an operation id (0, 1 or 2) to its summary text. Every inner
                // entry is read, and its key is cast to
                // LogOperations, so the operation ids must line up with that enum's values.
                for (int i = 0; i < diOperations.Count; i++)
                for (int j = 0; j < diOperations.ElementAt(i).Value.Count; j++)
                {
                    // Entries with empty text are skipped, so a category produces no log row when
                    // its summary came out blank.
                    if (diOperations.ElementAt(i).Value.ElementAt(j).Value.Length > 0)
                    {
                        // Arguments in order are: the module, the operation from the inner key,
                        // the category code from the outer key, the constant 10, the caller's
                        // sub-type, the settings key, and the summary text.
                        _CUtility.LogOperation(Wrench_Shared.CEnumerator.Modules.Genealogy, (Wrench_Shared.CEnumerator.LogOperations)diOperations.ElementAt(i).Value.ElementAt(j).Key, diOperations.ElementAt(i).Key, 10, iObjectSubType, oGenoSettings.GENO_KEY, diOperations.ElementAt(i).Value.ElementAt(j).Value);
                    }
                }

                // Success is set only after every category has been built and the logging loop has
                // finished.
                oReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // The exception text is passed as the message parameter. Only ex.Message is kept,
                // not the stack trace.
                sParams = new List<string>();
                sParams.Add(ex.Message);
                // The exception message is built under CEnumerator.Modules.Pool with
                // EXCEPTION_MESSAGE, using the same empty and -1 arguments as the null-DataSet
                // message.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Pool, (int)MessageCodes.EXCEPTION_MESSAGE, sParams), "", -1, -1, "", (int)CEnumerator.MessageType.Any);
                // Failed is kept even when the exception came from LogOperation partway through
                // the logging loop. Entries logged before that point are not undone.
                oReturnCode = CEnumerator.ReturnCode.Failed;
            }
            finally
            {
                // Closes the diagnosis with a log trigger. Because this is in finally, it runs
                // whether or not the method succeeded.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WrenchLog);
                // The helpers are released only after the closing diagnosis call, which still
                // needs oDiag.
                oDiag = null;
                // sParams and oDBManager are cleared here as well, while _CUtility, oTools and
                // dsDetails are simply left to go out of scope.
                sParams = null;
                oDBManager = null;
            }

            // Returns Success only when the try block ran to its end. The null-DataSet path has
            // already returned Failed before reaching this point.
            return oReturnCode;
        }  
    }
}
