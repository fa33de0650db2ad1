/*
 * Three jobs are handled here, and all of them report through the shared moBaton, which holds
 * messages, process id/status, the user id and the workstation id. UnPublishChild detaches child
 * items (files, folders, projects) from a personal folder: it validates the request, queues one
 * SQL statement per item and runs them as one batch. It then clears the cached folder structure
 * for the users gathered along the way. PersoanlFolderBulkImport validates a batch with
 * ValidatePersonalFolderBulkImport and creates the folders in SL_NO order, passing each new
 * FOLDER_ID to its child rows. LogOperation writes one row to the operation log.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Linq;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract.PersonalFolder;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_DataContract.Utilities;

using Wrench_SQLBank;
using System.Data;

using Wrench_Radar;

#endregion

namespace PelvaNix
{
    public partial class CPersonalFolder
    {

        #region  PUBLIC METHODS
        /// <summary>
        /// Returns Success when the batch runs or there is nothing to run. Returns Failure on null
        /// input, failed validation, a failed batch or any exception; the exception's text is added
        /// as module message 1. Entry and exit diagnostics bracket every path, including early
        /// returns.
        /// </summary>
        public CEnumerator.ReturnCode UnPublishChild(PersonalFolder oPublishUnChildPersonalFolder)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Failure;

            CDBManager oDBManager = null;

            List<string> sMessageTokens = null;

            string sMessage = string.Empty;
            string sItemType = string.Empty;
            string sTask = string.Empty;

            List<string> sReturnSQL = null;

            // Collects the ids passed to ClearPersonalFolderStructureUserCache after a successful
            // batch. Lists are appended without removing duplicates, so the same id can appear
            // more than once.
            List<int> TheListAccessUser = new List<int>();


            try
            {

                #region DIAGNOSTICS

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PublicMethodEntry);

                #endregion


                oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);



                #region VALIDATION

                // A null request is rejected with message 2 before any SQL is built.
                if (oPublishUnChildPersonalFolder == null)
                {
                    moBaton.Messages.Add
                        (
                        CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure
                        );
                    return iReturn;
                }

                // ValidateUnPublishChild adds its own messages, so a failure only needs to return.
                if (ValidateUnPublishChild(oPublishUnChildPersonalFolder) == CEnumerator.ReturnCode.Failure)
                {
                    return iReturn;
                }

                #endregion

                #region GENERATE SQL


                sReturnSQL = new List<string>();


                // Each publish entry is matched on OBJECT_TYPE, and the continue at the end of
                // each branch skips the later checks. An entry matching none of the three types
                // produces no SQL and no cache ids.
                for (int iCount = 0; iCount < oPublishUnChildPersonalFolder.personalFolderPublish.Count; iCount++)
                {
                    #region UN PUBLISH FOR FILE
                    if (oPublishUnChildPersonalFolder.personalFolderPublish[iCount].OBJECT_TYPE == Convert.ToInt32(CEnumerator.ItemType.FILE_ATTACHMENT))
                    {

                        List<string> Parms = new List<string>();
                        // The parameters are positional for the GetSQL template: the parent folder
                        // id first, then the child's OBJECT_ID.
                        Parms.Add(oPublishUnChildPersonalFolder.personalFolderHeader.FOLDER_ID.ToString());
                        Parms.Add(oPublishUnChildPersonalFolder.personalFolderPublish[iCount].OBJECT_ID.ToString());



                        sReturnSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, Convert.ToInt32(CEnumerator.SQL.PersonalFolder.UNCHILD_FILE), Parms));
                        // For a file, the entry's OBJECT_ID itself is queued for cache clearing;
                        // no access lookup is made.
                        TheListAccessUser.Add(Convert.ToInt32(oPublishUnChildPersonalFolder.personalFolderPublish[iCount].OBJECT_ID));
                        continue;
                    }
                    #endregion

                    #region UN PUBLISH FOR FOLDER
                    if (oPublishUnChildPersonalFolder.personalFolderPublish[iCount].OBJECT_TYPE == Convert.ToInt32(CEnumerator.ItemType.FOLDER_ITEM))
                    {

                        List<string> Parms = new List<string>();
                        Parms.Add(oPublishUnChildPersonalFolder.personalFolderHeader.FOLDER_ID.ToString());
                        Parms.Add(oPublishUnChildPersonalFolder.personalFolderPublish[iCount].OBJECT_ID.ToString());



                        sReturnSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, Convert.ToInt32(CEnumerator.SQL.PersonalFolder.UNCHILD_FOLDER), Parms));

                        // The lookup of folder users (kind 2) is inside an empty catch, so a
                        // lookup failure never stops the unpublish. The UNCHILD_FOLDER statement
                        // is already queued; only the cache ids for that folder are lost.
                        try
                        {
                            List<int> PersonalFolderUserAccessDetails = GetPersonalFolderAccessUserDetails(2, Convert.ToInt32(oPublishUnChildPersonalFolder.personalFolderPublish[iCount].OBJECT_ID));
                            if (PersonalFolderUserAccessDetails != null && PersonalFolderUserAccessDetails.Count() > 0)
                            {
                                TheListAccessUser.AddRange(PersonalFolderUserAccessDetails);
                            }

                        }
                        catch { }

                        continue;
                    }
                    #endregion

                    #region UN PUBLISH FOR PROJECT
                    if (oPublishUnChildPersonalFolder.personalFolderPublish[iCount].OBJECT_TYPE == Convert.ToInt32(CEnumerator.ItemType.PROJECT))
                    {
                        // With sub-types, one placeholder statement is queued per sub-type, with
                        // PROPERTY_VALUE as a third parameter, and users are looked up with kind
                        // 4. For example, folder 5, project 7 and sub-types with values 11 and 12
                        // give statements with (5,7,11) and (5,7,12), plus lookups for 11 and 12.
                        // Without sub-types, the else branch runs instead.
                        if (oPublishUnChildPersonalFolder.personalFolderPublish[iCount].objectSubTypes != null && oPublishUnChildPersonalFolder.personalFolderPublish[iCount].objectSubTypes.Count > 0)
                        {
                            for (int iTempCount = 0; iTempCount < oPublishUnChildPersonalFolder.personalFolderPublish[iCount].objectSubTypes.Count; iTempCount++)
                            {

                                List<string> Parms = new List<string>();
                                Parms.Add(oPublishUnChildPersonalFolder.personalFolderHeader.FOLDER_ID.ToString());
                                Parms.Add(oPublishUnChildPersonalFolder.personalFolderPublish[iCount].OBJECT_ID.ToString());
                                Parms.Add(oPublishUnChildPersonalFolder.personalFolderPublish[iCount].objectSubTypes[iTempCount].PROPERTY_VALUE.ToString());

                                sReturnSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, Convert.ToInt32(CEnumerator.SQL.PersonalFolder.UNCHILD_PROJECT_PLACEHOLDER), Parms));

                                try
                                {
                                    // Convert.ToInt32 on PROPERTY_VALUE runs inside this try. If
                                    // it throws, the exception is swallowed and the statement
                                    // queued just above still stays in the batch.
                                    List<int> PersonalFolderUserAccessDetails = GetPersonalFolderAccessUserDetails(4, Convert.ToInt32(oPublishUnChildPersonalFolder.personalFolderPublish[iCount].objectSubTypes[iTempCount].PROPERTY_VALUE));
                                    if (PersonalFolderUserAccessDetails != null && PersonalFolderUserAccessDetails.Count() > 0)
                                    {
                                        TheListAccessUser.AddRange(PersonalFolderUserAccessDetails);
                                    }

                                }
                                catch { }
                            }

                        }
                        else
                        {

                            // A project with no sub-types gets two statements built from the same
                            // (folder id, project id) parameters, UNCHILD_PROJECT and
                            // UNCHILD_PROJECT_HITCOUNT, followed by a kind 3 user lookup on the
                            // project id.
                            List<string> Parms = new List<string>();
                            Parms.Add(oPublishUnChildPersonalFolder.personalFolderHeader.FOLDER_ID.ToString());
                            Parms.Add(oPublishUnChildPersonalFolder.personalFolderPublish[iCount].OBJECT_ID.ToString());



                            sReturnSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, Convert.ToInt32(CEnumerator.SQL.PersonalFolder.UNCHILD_PROJECT), Parms));
                            sReturnSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, Convert.ToInt32(CEnumerator.SQL.PersonalFolder.UNCHILD_PROJECT_HITCOUNT), Parms));

                            try
                            {
                                List<int> PersonalFolderUserAccessDetails = GetPersonalFolderAccessUserDetails(3, Convert.ToInt32(oPublishUnChildPersonalFolder.personalFolderPublish[iCount].OBJECT_ID));
                                if (PersonalFolderUserAccessDetails != null && PersonalFolderUserAccessDetails.Count() > 0)
                                {
                                    TheListAccessUser.AddRange(PersonalFolderUserAccessDetails);
                                }

                            }
                            catch { }
                        }
                        continue;

                    }
                    #endregion
                }

                #endregion

                #region EXECUTE SQL


                // An empty batch counts as Success with no database call. This happens when the
                // publish list is empty or holds only unmatched types.
                if (sReturnSQL.Count > 0)
                {
                    // The whole list goes to ExecuteSQL in one call. Cache clearing happens only
                    // after it reports Success. On a failed batch the method returns Failure and
                    // adds no message itself.
                    if (oDBManager.ExecuteSQL(sReturnSQL) == CEnumerator.ReturnCode.Success)
                    {

                        DataSet DSPersonalFoldersPublishDetails = new DataSet();

                        iReturn = CEnumerator.ReturnCode.Success;

                        if (TheListAccessUser != null && TheListAccessUser.Count() > 0)
                        {
                            try
                            {
                                // A cache-clearing failure is swallowed, so the Success already
                                // set still stands.
                                ClearPersonalFolderStructureUserCache(TheListAccessUser);
                            }
                            catch { }
                        }

                    }
                    else
                    {
                        return iReturn;
                    }
                }
                else
                {
                    iReturn = CEnumerator.ReturnCode.Success;
                }



                #endregion



                #region PACKAGE RESPONSE
                #endregion

            }

            catch (Exception e)
            {
                // Any exception that escapes the per-item catches lands here. iReturn is still
                // Failure at this point, because Success is set only after the batch runs.
                sMessageTokens = new List<string>() { e.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, 1, sMessageTokens), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
            }
            finally
            {
                #region DIAGNOSTICS
                // The finally block runs on every exit, so the exit diagnostic is logged even
                // after the early returns above.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PublicMethodExit);

                oDiagnostics = null;

                #endregion

                #region RELEASE MEMORY
                oDBManager = null;


                sReturnSQL = null;

                sMessageTokens = null;
                #endregion
            }
            return iReturn;

        }
        #endregion

        #region personal folder bulk import
        /// <summary>
        /// Rejects a null list (message 2) or any entry whose header SL_NO is null (message 35,
        /// ProcessStatus -1), and otherwise returns Success. An entry with a null
        /// personalFolderHeader throws inside the Where and ends as message 1 with Failure.
        /// </summary>
        public CEnumerator.ReturnCode ValidatePersonalFolderBulkImport(

           List<PersonalFolder> oPersonalFolderBulkImport

           )
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Failure;


            List<string> sMessageTokens = null;

            bool breturn = true;

            try
            {
                #region DIAGNOSTICS

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PublicMethodEntry);

                #endregion

                CDBManager oDBManager = new CDBManager(ref moBaton);

                #region VALIDATION

                if (oPersonalFolderBulkImport == null)
                {
                    moBaton.Messages.Add
                        (
                        CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure
                        );
                    return iReturn;
                }

                // SL_NO is required because the import sorts by it and matches PARENT_SL_NO
                // against it to find parents. An empty list passes this check.
                if (oPersonalFolderBulkImport.Where(x => x.personalFolderHeader.SL_NO == null).Count() > 0)
                {
                    moBaton.Messages.Add
                        (
                        CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, 35, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure
                        );
                    moBaton.Messages.ProcessStatus = -1;
                    return iReturn;

                }

                #endregion


                #region EXECUTE SQL



                if (breturn == true)
                {
                    iReturn = CEnumerator.ReturnCode.Success;
                }
                else
                {
                    return iReturn;
                }


                #endregion



                return iReturn;

            }

            catch (Exception e)
            {
                sMessageTokens = new List<string>() { e.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, 1, sMessageTokens), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
            }
            finally
            {
                #region DIAGNOSTICS
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PublicMethodExit);

                oDiagnostics = null;
                #endregion

                #region RELEASE MEMORY

                sMessageTokens = null;
                #endregion
            }
            return iReturn;

        }
        /// <summary>
        /// Creates the folders one at a time and stops at the first failed PersonalFolderCreate.
        /// Folders created before that point are not undone here. The result is the last create's
        /// return code, so an empty list returns Failure with no message, because the loop never
        /// runs.
        /// </summary>
        public CEnumerator.ReturnCode PersoanlFolderBulkImport
        (
            List<PersonalFolder> oPublishPersonalFolderBulkImport
        )
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Failure;
            List<string> sMessageTokens = null;

            string sItemType = string.Empty;
            string sTask = string.Empty;

            try
            {
                #region DIAGNOSTICS

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PublicMethodEntry);

                #endregion


                CDBManager oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);

                #region VALIDATION

                if (oPublishPersonalFolderBulkImport == null)
                {
                    moBaton.Messages.Add
                        (
                        CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure
                        );
                    return iReturn;
                }

                if (ValidatePersonalFolderBulkImport(oPublishPersonalFolderBulkImport) == CEnumerator.ReturnCode.Failure)
                {
                    return iReturn;
                }

                #endregion

                #region PROCESS
                List<PersonalFolder> listPersonalFolder = new List<PersonalFolder>();

                // Sorting ascending by SL_NO makes a parent run before its children only if its
                // SL_NO is lower. Example: row SL_NO 1 has no PARENT_FOLDER_ID and gets 16; once
                // it is created, its FOLDER_ID is copied into row 2, whose PARENT_SL_NO is 1,
                // before row 2 is created. A child sorted ahead of its parent still has a null
                // PARENT_FOLDER_ID when its turn comes, so it gets 16.
                listPersonalFolder = oPublishPersonalFolderBulkImport.OrderBy(x => x.personalFolderHeader.SL_NO).ToList();
                int j;

                for (j = 0; j < listPersonalFolder.Count; j++)
                {
                    // ProcessId is set before each create, so the messages and ProcessStatus that
                    // follow refer to this row. A null PROCESS_ID makes .Value throw, which ends
                    // in the catch below.
                    moBaton.Messages.ProcessId = listPersonalFolder[j].PROCESS_ID.Value;

                    // Only a null PARENT_FOLDER_ID is replaced. A value set by the caller, or
                    // copied from an earlier parent row, is kept.
                    if(listPersonalFolder[j].personalFolderHeader.PARENT_FOLDER_ID == null)
                    {
                        listPersonalFolder[j].personalFolderHeader.PARENT_FOLDER_ID = 16;
                    }


                    iReturn = PersonalFolderCreate(listPersonalFolder[j]);
                    if (iReturn == CEnumerator.ReturnCode.Failure)
                    {
                        // On failure ProcessStatus becomes -1 and the loop returns at once,
                        // leaving the later rows unprocessed.
                        moBaton.Messages.ProcessStatus = -1;
                        return iReturn;
                    }

                    // After a successful create, ProcessStatus becomes 1. The next statement runs
                    // a Select whose projection assigns this row's FOLDER_ID to every entry whose
                    // PARENT_SL_NO equals this row's SL_NO. ToList forces that lazy query to run;
                    // the result list itself is discarded.
                    moBaton.Messages.ProcessStatus = 1;

                    // logic to update parent folder id by folder id

                    oPublishPersonalFolderBulkImport.Where(x => x.personalFolderHeader.PARENT_SL_NO == listPersonalFolder[j].personalFolderHeader.SL_NO).Select(y => y.personalFolderHeader.PARENT_FOLDER_ID = listPersonalFolder[j].personalFolderHeader.FOLDER_ID).ToList();

                }





                #endregion

                #region PACKAGE RESPONSE
                #endregion

            }

            catch (Exception e)
            {
                sMessageTokens = new List<string>() { e.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, 1, sMessageTokens), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
            }
            finally
            {
                #region DIAGNOSTICS
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PublicMethodExit);

                oDiagnostics = null;
                #endregion

                #region RELEASE MEMORY
                sMessageTokens = null;
                #endregion
            }
            return iReturn;

        }
        #endregion

        #region LOG
        /// <summary>
        /// Inserts one operation-log row for a folder and returns Success only if ExecuteSQL
        /// succeeds. Failures use AUTOMATION module messages: 26 for a failed insert and 1 for an
        /// exception. The PERSONAL_FOLDER message 2 is used for a bad folder id.
        /// </summary>
        public CEnumerator.ReturnCode LogOperation(
                                                CEnumerator.PersonalFolder.Operations eOperation,
                                                int iFolderId,
                                                string sDescription
                                                )
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = null;

            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Failure;

            DataSet DSParm = null;
            List<string> sMessageTokens = null;

            string sReturnSQL = string.Empty;
            int iNextIdentifier = 0;

            try
            {
                #region Diagnosis Entry

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PublicMethodEntry);

                #endregion

                #region VALIDATION
                // Folder ids below 1 are rejected before any id is drawn or any SQL is built.
                if (iFolderId < 1)
                {
                    moBaton.Messages.Add
                        (
                        CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure
                        );
                    return iReturn;
                }
                #endregion

                CDBManager oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                #region PROCESS

                // The row's ID comes from GetNextId for the operation-log identifier, with 1 as
                // its second argument, and is fetched before the statement is built.
                iNextIdentifier = GetNextId(CEnumerator.PersonalFolder.Identifiers.PERSONAL_FOLDER_OPERATION_LOG, 1);

                // DSParm starts null and is passed by ref to each MakeParm call. Each call names a
                // column with its data type and value, and every one uses the Ignore operator.
                CSQLManager.MakeParm(ref DSParm, Convert.ToString(CEnumerator.Primary.ID), CEnumerator.DBManager.DataTypes.Number, Convert.ToString(iNextIdentifier), CEnumerator.DBManager.DBOperators.Ignore);
                CSQLManager.MakeParm(ref DSParm, Convert.ToString(CEnumerator.Primary.OPERATION_TYPE), CEnumerator.DBManager.DataTypes.Number, Convert.ToString((int)eOperation), CEnumerator.DBManager.DBOperators.Ignore);
                CSQLManager.MakeParm(ref DSParm, Convert.ToString(CEnumerator.Primary.OBJECT_ID), CEnumerator.DBManager.DataTypes.Number, Convert.ToString(iFolderId), CEnumerator.DBManager.DBOperators.Ignore);
                // OBJECT_TYPE is always written as 27 for rows logged here.
                CSQLManager.MakeParm(ref DSParm, Convert.ToString(CEnumerator.Primary.OBJECT_TYPE), CEnumerator.DBManager.DataTypes.Number, Convert.ToString(27), CEnumerator.DBManager.DBOperators.Ignore);
                // USER_ID is sent as Text, although iUserId is converted from a number.
                CSQLManager.MakeParm(ref DSParm, Convert.ToString(CEnumerator.Primary.USER_ID), CEnumerator.DBManager.DataTypes.Text, Convert.ToString(moBaton.iUserId), CEnumerator.DBManager.DBOperators.Ignore);
                CSQLManager.MakeParm(ref DSParm, Convert.ToString(CEnumerator.Primary.LOG_TIME), CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Instant), CEnumerator.DBManager.DBOperators.Ignore);
                CSQLManager.MakeParm(ref DSParm, Convert.ToString(CEnumerator.Primary.DESCRIPTION), CEnumerator.DBManager.DataTypes.Text, sDescription, CEnumerator.DBManager.DBOperators.Ignore);
                // The IP_ADDRESS column is filled from moBaton.msWorkStationID.
                CSQLManager.MakeParm(ref DSParm, Convert.ToString(CEnumerator.Primary.IP_ADDRESS), CEnumerator.DBManager.DataTypes.Text, moBaton.msWorkStationID, CEnumerator.DBManager.DBOperators.Ignore);                

                // The statement comes from the named PERSONAL_FOLDER_OPERATION_LOG template filled
                // from DSParm. This differs from UnPublishChild, which picks templates by module
                // and number and passes a list of strings.
                sReturnSQL = CSQLManager.GetSQL(Convert.ToString(CEnumerator.PersonalFolder.SQLStatements.PERSONAL_FOLDER_OPERATION_LOG), DSParm);


                // Success is set only here. A failed insert adds AUTOMATION message 26 and returns
                // Failure.
                if (oDBManager.ExecuteSQL(sReturnSQL) == CEnumerator.ReturnCode.Success)
                {
                    iReturn = CEnumerator.ReturnCode.Success;
                }
                else
                {
                    moBaton.Messages.Add
                    (
                        CMsgManager.GetMessage(CEnumerator.Modules.AUTOMATION, 26, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure
                    );
                    return iReturn;
                }
                #endregion



                #region PACKAGE RESPONSE

                #endregion
            }
            catch (Exception e)
            {
                sMessageTokens = new List<string>() { e.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AUTOMATION, 1, sMessageTokens), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                // iReturn is set to Failure again here, so an exception always returns Failure
                // even if it is thrown after the insert has succeeded.
                iReturn = CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                #region Diagnosis Exit

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PublicMethodExit);

                oDiagnostics = null;
                #endregion

                #region RELEASE MEMORY

                DSParm = null;

                oTools = null;

                sMessageTokens = null;
                #endregion
            }
            return iReturn;
        }
        #endregion

    }
}
