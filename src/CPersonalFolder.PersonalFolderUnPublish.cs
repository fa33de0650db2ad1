/*
 * Withdraws the shares of a personal folder and checks that a folder id exists in PERSONAL_FOLDER.
 * PersonalFolderUnPublish checks its input and can unpublish sub-folders first through
 * UnPublishChild. It then turns each entry of personalFolderPublish into one or more delete
 * statements, chosen by OBJECT_TYPE, and gathers the ids of users whose folder view may change.
 * The statements run as a single ExecuteSQL batch. Only when that batch succeeds is the operation
 * logged through ManageLog and LogOperation and the gathered users' structure cache cleared. Both
 * methods use the shared moBaton context for messages and entry/exit diagnostics.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_FileManager;
using System.Linq;
using Newtonsoft.Json;
using PersonalFolder = Wrench_DataContract.PersonalFolder;

namespace PelvaNix
{
    public partial class CPersonalFolder
    {

        /// <summary>
        /// Removes the sharing records of a personal folder for every target in
        /// personalFolderPublish and returns GSB_SUCCESS or GSB_FAILURE; error details are left in
        /// moBaton.Messages. With bExtentToChild set, sub-folders are unpublished first.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode PersonalFolderUnPublish(PersonalFolder.PersonalFolder oUnPublishPersonalFolder, bool bExtentToChild = false)
        {
            CTools oTools;
            // Starts as failure, so every early return and every caught exception gives
            // GSB_FAILURE unless a success branch below changes it.
            Wrench_Shared.CEnumerator.ReturnCode lngRetVal = Wrench_Shared.CEnumerator.ReturnCode.GSB_FAILURE;
            // Created outside the try so the finally block can always record the Exit diagnosis,
            // including on the early returns inside the try.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            List<string> lstMsgParms;
            List<string> lstSQLs;
            List<string> lstParms;
            DataSet mySet;
            string strPersonalFolderName = string.Empty;
            string strOperation = string.Empty;
            // Collects the user ids whose personal folder structure cache is cleared once the
            // deletes succeed; it is filled while the statements are built, before anything runs.
            List<int> lstUsers = new List<int>();

            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);
                oDBMgr = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                // A null request adds OBJECT_IS_NULL and returns failure before any validation or
                // database work.
                if (oUnPublishPersonalFolder == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, CEnumerator.Message_Id.OBJECT_IS_NULL));
                    return lngRetVal;
                }

                //Validate unpublish personal folder details
                if (ValidateUnPublishPersonalFolder(oUnPublishPersonalFolder) == Wrench_Shared.CEnumerator.ReturnCode.GSB_FAILURE)
                {
                    // This method adds no message of its own here; it only returns failure.
                    return lngRetVal;
                }

                //UnPublish Child
                if (bExtentToChild && UnPublishChild(oUnPublishPersonalFolder) == Wrench_Shared.CEnumerator.ReturnCode.GSB_FAILURE)
                {
                    // The && short-circuits, so UnPublishChild is called only when bExtentToChild
                    // is set. A child failure returns before any statement for this folder is
                    // built, so this folder's shares stay untouched.
                    lngRetVal = Wrench_Shared.CEnumerator.ReturnCode.GSB_FAILURE;
                    return lngRetVal;
                }

                // Every statement for every publish entry is gathered here and executed together
                // after the loop.
                lstSQLs = new List<string>();

                //1) Build UnPublish statements
                for (int iObj = 0; iObj < oUnPublishPersonalFolder.personalFolderPublish.Count; iObj++)
                {
                    if (oUnPublishPersonalFolder.personalFolderPublish[iObj].OBJECT_TYPE == (int)PersonalFolder.PersonalFolder.PublishedTo.Folder)
                    {
                        lstParms = new List<string>();
                        // Each delete gets the folder id first and the target OBJECT_ID second;
                        // the same order is used for every statement built in this loop.
                        lstParms.Add(oUnPublishPersonalFolder.personalFolderHeader.FOLDER_ID.ToString());
                        lstParms.Add(oUnPublishPersonalFolder.personalFolderPublish[iObj].OBJECT_ID.ToString());

                        // For a direct folder share, the target OBJECT_ID itself is added to
                        // lstUsers as a user id, with no lookup.
                        lstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)PersonalFolder.PersonalFolder_SQL_Keys.DELETE_FOLDER, lstParms));

                        //Users
                        lstUsers.Add(Convert.ToInt32(oUnPublishPersonalFolder.personalFolderPublish[iObj].OBJECT_ID));
                    }
                    else if (oUnPublishPersonalFolder.personalFolderPublish[iObj].OBJECT_TYPE == (int)PersonalFolder.PersonalFolder.PublishedTo.ChildFolderOfFolder)
                    {

                        lstParms = new List<string>();
                        lstParms.Add(oUnPublishPersonalFolder.personalFolderHeader.FOLDER_ID.ToString());
                        lstParms.Add(oUnPublishPersonalFolder.personalFolderPublish[iObj].OBJECT_ID.ToString());

                        lstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)PersonalFolder.PersonalFolder_SQL_Keys.DELETE_CHILD_FOLDER, lstParms));

                        //Users
                        try
                        {
                            // For a child-folder share, the affected users are looked up by the
                            // target OBJECT_ID. A lookup exception is swallowed, so the delete is
                            // still queued and those users are simply left out of the cache clear.
                            List<int> lstChildSharedUsers = GetPersonalFolderAccessUserDetails((int)PersonalFolder.PersonalFolder.AccessUserTypes.Folders, Convert.ToInt32(oUnPublishPersonalFolder.personalFolderPublish[iObj].OBJECT_ID));
                            if (lstChildSharedUsers != null && lstChildSharedUsers.Count() > 0)
                            {
                                lstUsers.AddRange(lstChildSharedUsers);
                            }
                        }
                        catch (Exception ex) { }

                    }
                    else if (oUnPublishPersonalFolder.personalFolderPublish[iObj].OBJECT_TYPE == (int)PersonalFolder.PersonalFolder.PublishedTo.DocumentClass)
                    {
                        // A document class with no sub-types is withdrawn as a whole, removing
                        // both the class share and its document category share. If sub-types are
                        // listed, only those individual classes are withdrawn and the class-level
                        // rows are left in place.
                        if (oUnPublishPersonalFolder.personalFolderPublish[iObj].objectSubTypes == null || oUnPublishPersonalFolder.personalFolderPublish[iObj].objectSubTypes.Count == 0)
                        {
                            lstParms = new List<string>();
                            lstParms.Add(oUnPublishPersonalFolder.personalFolderHeader.FOLDER_ID.ToString());
                            lstParms.Add(oUnPublishPersonalFolder.personalFolderPublish[iObj].OBJECT_ID.ToString());

                            // Both statements reuse the same parameter list, so they receive the
                            // same folder id and class id.
                            lstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)PersonalFolder.PersonalFolder_SQL_Keys.DELETE_DC, lstParms));
                            lstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)PersonalFolder.PersonalFolder_SQL_Keys.DELETE_DC_DOCUMENT_CATEGORY, lstParms));

                            //Users
                            try
                            {
                                // Users are found through the class-level access type, keyed on
                                // the class OBJECT_ID; as elsewhere, lookup errors only drop users
                                // from the cache clear.
                                List<int> lstSharedUsers = GetPersonalFolderAccessUserDetails((int)PersonalFolder.PersonalFolder.AccessUserTypes.DCC,
                                                                                                Convert.ToInt32(oUnPublishPersonalFolder.personalFolderPublish[iObj].OBJECT_ID));
                                if (lstSharedUsers != null && lstSharedUsers.Count() > 0)
                                {
                                    lstUsers.AddRange(lstSharedUsers);
                                }
                            }
                            catch (Exception ex) { }
                        }
                        else
                        {
                            // One delete per sub-type, each keyed on folder, class and the
                            // sub-type's PROPERTY_VALUE; users are looked up by that sub-type
                            // value rather than by the class OBJECT_ID.
                            for (int iSub = 0; iSub < oUnPublishPersonalFolder.personalFolderPublish[iObj].objectSubTypes.Count; iSub++)
                            {
                                lstParms = new List<string>();
                                lstParms.Add(oUnPublishPersonalFolder.personalFolderHeader.FOLDER_ID.ToString());
                                lstParms.Add(oUnPublishPersonalFolder.personalFolderPublish[iObj].OBJECT_ID.ToString());
                                // PROPERTY_VALUE is converted with ToString here, and with
                                // Convert.ToInt32 for the user lookup below, so a value that is
                                // not an integer fails only the lookup, which is swallowed.
                                lstParms.Add(oUnPublishPersonalFolder.personalFolderPublish[iObj].objectSubTypes[iSub].PROPERTY_VALUE.ToString());

                                lstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)PersonalFolder.PersonalFolder_SQL_Keys.DELETE_INDIVIDUAL_DC, lstParms));

                                //Users
                                try
                                {
                                    List<int> lstSharedUsers = GetPersonalFolderAccessUserDetails((int)PersonalFolder.PersonalFolder.AccessUserTypes.DC,
                                                                                                    Convert.ToInt32(oUnPublishPersonalFolder.personalFolderPublish[iObj].objectSubTypes[iSub].PROPERTY_VALUE));
                                    if (lstSharedUsers != null && lstSharedUsers.Count() > 0)
                                    {
                                        lstUsers.AddRange(lstSharedUsers);
                                    }
                                }
                                catch (Exception ex) { }
                            }
                        }
                    }
                }

                // An empty publish list, or one with only unrecognised OBJECT_TYPE values, builds
                // no statements and counts as success without logging or clearing any cache.
                if (lstSQLs.Count() > 0)
                {
                    // The log entry and cache refresh run only after the whole batch of deletes
                    // reports success; if ExecuteSQL fails, the method returns failure with
                    // nothing logged and no caches cleared.
                    if (oDBMgr.ExecuteSQL(lstSQLs) == Wrench_Shared.CEnumerator.ReturnCode.GSB_SUCCESS)
                    {
                        // The criteria set holds one integer FOLDER_ID equality, used only to read
                        // the folder name.
                        mySet = new DataSet();
                        CSQLManager.MakeParm(ref mySet, "FOLDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.gsbINTEGER, 
                                                oUnPublishPersonalFolder.personalFolderHeader.FOLDER_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.gsbEQUALS);
                        // The folder name is read after the deletes, from PERSONAL_FOLDER, which
                        // those deletes do not name, so the name is still available for the log
                        // text.
                        oDBMgr.GetFieldValue<string>("PERSONAL_FOLDER", "FOLDER_NAME", ref strPersonalFolderName, mySet);
                        // ManageLog fills strOperation by reference with the base log text for
                        // this unpublish.
                        ManageLog(oUnPublishPersonalFolder, Wrench_Shared.CEnumerator.PersonalFolder.Operations.UnPublish, ref strOperation);
                        if (bExtentToChild)
                        {
                            // Appended after ManageLog has built the base text, so child extension
                            // is recorded as a suffix on the same log entry.
                            strOperation += ":(Extended to Childs).";
                        }
                        // The log entry is keyed on the header FOLDER_ID, not on any target id.
                        LogOperation(Wrench_Shared.CEnumerator.PersonalFolder.Operations.UnPublish, Convert.ToInt32(oUnPublishPersonalFolder.personalFolderHeader.FOLDER_ID), strOperation);

                        // Success is set before the cache clear, and that clear swallows its own
                        // exceptions, so a cache problem cannot turn the result back into failure.
                        lngRetVal = Wrench_Shared.CEnumerator.ReturnCode.GSB_SUCCESS;
                        // lstUsers may hold the same user more than once when several shares reach
                        // them; it is passed on as is.
                        if (lstUsers != null && lstUsers.Count() > 0)
                        {
                            // Clear Cache
                            try
                            {
                                ClearPersonalFolderStructureUserCache(lstUsers);
                            }
                            catch (Exception ex) { }
                        }
                    }
                }
                else
                {
                    // Nothing was executed here, so no cache clear or log entry happens on this
                    // path.
                    lngRetVal = Wrench_Shared.CEnumerator.ReturnCode.GSB_SUCCESS;
                }

            }
            catch (Exception E)
            {
                // The exception text is passed as the single parameter of SYSTEM_ERROR. Every call
                // that can throw sits before success is set, or inside a swallowing try, so this
                // path returns GSB_FAILURE.
                lstMsgParms = new List<string>();
                lstMsgParms.Add(E.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, CEnumerator.Message_Id.SYSTEM_ERROR, lstMsgParms, 1));
            }
            finally
            {
                // Finally runs on the early returns as well, so each entry diagnosis is paired
                // with an exit diagnosis.
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDBMgr = null;
                lstMsgParms = null;
                lstSQLs = null;
                lstSQLs = null;
                lstParms = null;
                mySet = null;
            }
            return lngRetVal;
        }

        /// <summary>
        /// Confirms the header FOLDER_ID exists in PERSONAL_FOLDER; returns GSB_FAILURE with a
        /// FOLDER_ID_NOT_AVAILABLE message when no row matches.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode ValidateUnPublishChild(PersonalFolder.PersonalFolder oUnPublishChildPersonalFolder)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            // Starts as failure so the null path, the not-found path and the exception path all
            // return GSB_FAILURE.
            Wrench_Shared.CEnumerator.ReturnCode lngRetVal = Wrench_Shared.CEnumerator.ReturnCode.GSB_FAILURE;
            CDBManager oDBMgr = null;
            List<string> lstMsgParms;
            bool blnRowCnt = true;
            DataSet oDSet;
            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);
                oDBMgr = new CDBManager(ref moBaton);

                if (oUnPublishChildPersonalFolder == null)
                {
                    // The null check runs after the database manager is created but before any
                    // query, so a null request costs no database call.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, CEnumerator.Message_Id.OBJECT_IS_NULL));
                    return lngRetVal;
                }

                //1) To check if header field is being properly passed.
                #region check for FOLDER_ID

                oDSet = new DataSet();
                // A null personalFolderHeader throws at this line and is reported through the
                // SYSTEM_ERROR message in the catch block.
                CSQLManager.MakeParm(ref oDSet, "FOLDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.gsbINTEGER, 
                                        oUnPublishChildPersonalFolder.personalFolderHeader.FOLDER_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.gsbEQUALS);

                // Example: FOLDER_ID 42 with no matching PERSONAL_FOLDER row gives a count of 0,
                // adds FOLDER_ID_NOT_AVAILABLE and returns failure; any count above 0 goes on to
                // success.
                if (oDBMgr.GetRowCount("PERSONAL_FOLDER", "FOLDER_ID", oDSet) == 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, CEnumerator.Message_Id.FOLDER_ID_NOT_AVAILABLE));
                    return lngRetVal;
                }
                #endregion

                // blnRowCnt is never cleared, so reaching this point always yields success.
                if (blnRowCnt)
                {
                    lngRetVal = Wrench_Shared.CEnumerator.ReturnCode.GSB_SUCCESS;
                }
            }
            catch (Exception E)
            {
                lstMsgParms = new List<string>();
                lstMsgParms.Add(E.Message);
                // As in PersonalFolderUnPublish, the exception message is the only parameter and
                // the return value stays GSB_FAILURE.
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, CEnumerator.Message_Id.SYSTEM_ERROR, lstMsgParms, 1));
            }
            finally
            {
                // Records the exit diagnosis on every path, including both early returns.
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDBMgr = null;
                lstMsgParms = null;
                oDSet = null;
            }
            return lngRetVal;
        }


    }
}
