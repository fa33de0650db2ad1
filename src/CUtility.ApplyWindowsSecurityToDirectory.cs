/*
 * Changes Windows access control lists on directories and files, driven by rows of an input
 * DataSet and handled one process id at a time. For each directory or file row, the entry point
 * takes that process's slice of the input and checks that the path exists. For each user row it
 * then reads the current security object, removes that user's matching rules, adds Allow or Deny
 * rules chosen by a numeric right code, and writes the object back to disk. Private helpers only
 * edit the in-memory security object, and the entry points do the saving. Schema and validation
 * helpers describe and check the file action's two tables, INPUT_FILE and INPUT_USER_SECURITY,
 * which are linked by PROCESS_ID. Entry points report problems as messages on moBaton and return a
 * status code.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.IO;
using Wrench_DataContract;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using System.Security.AccessControl;
using System.Security.Principal;

namespace PelvaNix
{
    public partial class CUtility
    {
        #region NONSAPBizRules
        #region ApplyWindowsSecurityToDirectory
        /// <summary>
        /// Applies windows right on a selected directory
        /// </summary>
        /// <param name="oDsInput">The incoming input data of the action</param>
        /// <returns>Status of the execution</returns>
        public CEnumerator.ReturnCode ApplyWindowsSecurityToDirectory(DataSet oDsInput)
        {
            CDiagnostics oRpaDiag = new CDiagnostics(ref moBaton);
            DataSet oDataSet = new DataSet();
            string sUserName = string.Empty;
            List<string> oMessageParameters = null;
            int nPermission = -1;
            int nProcessID = -1;
            int nAccessType = -1;
            // controlType is set only when the access type is 0 or 1. Any other value keeps the
            // type chosen for the previous user row, or Allow on the first row.
            AccessControlType controlType = AccessControlType.Allow;
            CTools oRpaTools = null;
            DirectorySecurity dSecurity = null;
            DirectoryInfo dInfo = null;
            FileSystemAccessRule fileRule = null;
            try
            {
                oRpaDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfMethod);
                oRpaTools = new CTools(ref moBaton);
                // Each INPUT_DIRECTORY row is one job. A null oDsInput or a missing table makes
                // this line throw, and the outer catch then returns Failed.
                for (int inx = 0; inx < oDsInput.Tables["INPUT_DIRECTORY"].Rows.Count; inx++)
                {
                    // If PROCESS_ID doesn't parse, int.TryParse sets nProcessID to 0, and 0 is
                    // then used as the lookup key.
                    int.TryParse(oDsInput.Tables["INPUT_DIRECTORY"].Rows[inx]["PROCESS_ID"].ToString(), out nProcessID);
                    // The result is read below as this process's slice: row 0 of its
                    // INPUT_DIRECTORY table gives the path, and every INPUT_USER_SECURITY row is
                    // applied to that path. The lookup must therefore return at least one
                    // directory row, or Rows[0] throws and the whole call returns Failed.
                    oDataSet = oRpaTools.GetSingleProcessInputData<DataSet>((long)nProcessID, oDsInput, true);
                    string directoryPath = oDataSet.Tables["INPUT_DIRECTORY"].Rows[0]["DIRECTORY_PATH"].ToString();
                    // Only a path that exists reaches the rule loop in the else branch, so a
                    // missing directory is never changed by this action.
                    if (!System.IO.Directory.Exists(directoryPath))
                    {
                        //If specified directory does not exist then check its parent directory
                        directoryPath = System.IO.Directory.GetParent(directoryPath).FullName;
                        
                        // GetParent returns null for a root path, so a missing root makes FullName
                        // throw just above and the whole call fails. If the parent exists, nothing
                        // is applied and no message is added. If the parent is missing too,
                        // UTILITY message 25, carrying the parent path, is added as a Reject.
                        if (!System.IO.Directory.Exists(directoryPath))
                        {
                            // if parent directory does not exist then also add failed message
                            oMessageParameters = new List<string>();
                            oMessageParameters.Add(directoryPath);
                            // Adding this Reject neither stops the outer loop nor changes the
                            // Success return, so later directory rows are still processed.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 25, oMessageParameters, 1), "", -1, -1, "", CEnumerator.MessageType.Reject.GetHashCode());
                        }
                    }
                    else
                    {
                        // Each user row is handled on its own and ends with its own write to disk,
                        // so a row that fails later does not undo rows already saved.
                        for (int ind = 0; ind < oDataSet.Tables["INPUT_USER_SECURITY"].Rows.Count; ind++)
                        {
                            // The name is compared case-insensitively with the NTAccount form of
                            // existing rules. It must be written the same way, including any
                            // domain or BUILTIN prefix, or no existing rule is removed.
                            sUserName = oDataSet.Tables["INPUT_USER_SECURITY"].Rows[ind]["WINDOWS_USER_NAME"].ToString();
                            // Right codes: 0 is full control, 1 is read, 2 is write. A cell that
                            // doesn't parse becomes 0 and so means full control. Any other number
                            // adds no rule, but the removal below is still saved.
                            int.TryParse(oDataSet.Tables["INPUT_USER_SECURITY"].Rows[ind]["WINDOWS_RIGHT"].ToString(), out nPermission);
                            // ACCESS_TYPE 0 means Allow and 1 means Deny. A cell that doesn't
                            // parse becomes 0, which means Allow.
                            int.TryParse(oDataSet.Tables["INPUT_USER_SECURITY"].Rows[ind]["ACCESS_TYPE"].ToString(), out nAccessType);
                            if (nAccessType == 0)
                            {
                                controlType = AccessControlType.Allow;
                            }
                            else if (nAccessType == 1)
                            {
                                controlType = AccessControlType.Deny;
                            }

                            dInfo = new DirectoryInfo(directoryPath);
                            // The security object is read fresh for every user row. It therefore
                            // includes what the previous row saved, and it drops the edits of any
                            // row that was skipped with continue.
                            dSecurity = System.IO.Directory.GetAccessControl(directoryPath);
                            //Remove existing rules for that user
                            var accessRules = dSecurity.GetAccessRules(true, true, typeof(NTAccount));
                            // Any exception while removing rules skips to the next user row before
                            // SetAccessControl, so nothing for this user is saved.
                            try
                            {
                                // accessRules was built before this loop from explicit and
                                // inherited rules, translated to NTAccount names. Removing rules
                                // from dSecurity does not alter the collection being walked.
                                foreach (AuthorizationRule rule in accessRules)
                                {
                                    // Every matching rule is removed, whether it is Allow or Deny.
                                    // The rules added next therefore replace the user's old rules
                                    // instead of stacking on top of them.
                                    if (rule is FileSystemAccessRule && sUserName.ToUpper().Equals(rule.IdentityReference.ToString().ToUpper()))
                                    {
                                        FileSystemAccessRule accessRule = (FileSystemAccessRule)rule;
                                        dSecurity.RemoveAccessRule(accessRule);
                                    }
                                }
                            }
                            catch
                            {
                                continue;
                            }

                            // Right code 0 selects full control over the directory, its subfolders
                            // and the files below it.
                            if (nPermission.Equals(0))
                            {
                                try
                                {
                                    // fileRule is passed by value as null and serves only as a
                                    // scratch variable inside the helper. The new rules go into
                                    // dSecurity, which is saved at the end of this iteration.
                                    ApplyFullPermissionsToDirectory(sUserName, fileRule, dSecurity, controlType);
                                    // logic to apply full rights to a directory.
                                }
                                catch (Exception ex)
                                {
                                    // The helper's message is logged, and continue skips
                                    // SetAccessControl. Neither the removed nor the added rules
                                    // for this user are saved, and the next user row starts from a
                                    // fresh read.
                                    moBaton.Messages.Add(ex.Message);
                                    continue;
                                }

                            }
                            else if (nPermission.Equals(1))
                            {
                                try
                                {
                                    // The read helper adds no inheritance flags, so its rule
                                    // covers only the directory itself and not its contents.
                                    ApplyReadPermissionsToDirectory(sUserName, fileRule, dSecurity, controlType);
                                    // logic to apply read rights to a directory.
                                }
                                catch (Exception ex)
                                {
                                    moBaton.Messages.Add(ex.Message);
                                    continue;
                                }

                            }
                            else if (nPermission.Equals(2))
                            {
                                try
                                {
                                    // On Allow, the write helper also grants read, execute and
                                    // extended-attribute read rights, each in three scopes.
                                    ApplyWritePermissionsToDirectory(sUserName, fileRule, dSecurity, controlType);
                                    // logic to apply write rights to a directory.
                                }
                                catch (Exception ex)
                                {
                                    moBaton.Messages.Add(ex.Message);
                                    continue;
                                }
                            }
                            // Writes the whole edited security object to the directory, which is
                            // the only step here that changes the disk. It runs for right codes
                            // other than 0, 1 and 2 as well, and then saves only the removal of
                            // the user's matching rules.
                            dInfo.SetAccessControl(dSecurity);
                        }
                    }
                }
                // Success is returned even when rows were rejected or skipped. Those outcomes are
                // visible only in moBaton.Messages.
                return CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // An exception outside the per-row catches ends the whole loop with Failed.
                // Examples are a missing table, Rows[0] on an empty slice, or a failing
                // GetAccessControl. Directories already saved keep their changes.
                moBaton.Messages.Add(ex.Message);
                return CEnumerator.ReturnCode.Failed;
            }
            finally
            {
                // Runs on every exit, so the end diagnosis always pairs with the start diagnosis,
                // even when the call fails.
                oRpaDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfMethod);
                oRpaDiag = null;
                dSecurity = null;
                dInfo = null;
                fileRule = null;
                oDataSet = null;
                oRpaTools = null;
                oMessageParameters = null;
            }
        }

        /// <summary>
        /// To assign full permission to selected direcory
        /// </summary>
        /// <param name="account">Windows User</param>
        /// <param name="fileRule">Windows File System Directory Rule </param>
        /// <param name="directorySecurity">Windows Directory Security File</param>
        /// <param name="controlType">AccessControlType</param>
        /// <returns>Status of the execution</returns>
        private int ApplyFullPermissionsToDirectory(string account, FileSystemAccessRule fileRule, DirectorySecurity directorySecurity, AccessControlType controlType)
        {
            // Adds three FullControl rules for the account to directorySecurity in memory, and the
            // caller writes the object to disk. There is no catch, only a finally, so any
            // exception from building or adding a rule reaches the caller's per-row catch.
            CDiagnostics oRpaDiag = new CDiagnostics(ref moBaton);
            try
            {
                oRpaDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfMethod);
                // Both branches build the same three scopes and differ only in Allow versus Deny.
                if (controlType == AccessControlType.Allow)
                {
                    // ObjectInherit with InheritOnly makes the rule apply to files inside the
                    // directory and its subfolders, but not to the directory itself.
                    fileRule = new FileSystemAccessRule(account, FileSystemRights.FullControl, InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);
                    directorySecurity.AddAccessRule(fileRule);

                    // ContainerInherit with InheritOnly makes the rule apply to subfolders but not
                    // to the directory itself.
                    fileRule = new FileSystemAccessRule(account, FileSystemRights.FullControl, InheritanceFlags.ContainerInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);
                    directorySecurity.AddAccessRule(fileRule);

                    // With no inheritance flags, this rule covers the directory itself and
                    // completes the three scopes.
                    fileRule = new FileSystemAccessRule(account, FileSystemRights.FullControl, controlType);
                    directorySecurity.AddAccessRule(fileRule);
                }
                else
                {
                    // Deny uses the same three scopes as the Allow branch: files below,
                    // subfolders, and the directory itself.
                    directorySecurity.AddAccessRule(new FileSystemAccessRule(account, FileSystemRights.FullControl, InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, AccessControlType.Deny));
                    directorySecurity.AddAccessRule(new FileSystemAccessRule(account, FileSystemRights.FullControl, InheritanceFlags.ContainerInherit, PropagationFlags.InheritOnly, AccessControlType.Deny));
                    directorySecurity.AddAccessRule(new FileSystemAccessRule(account, FileSystemRights.FullControl, AccessControlType.Deny));
                }
                // Callers discard this value. For an int-backed enum, GetHashCode yields its
                // numeric value.
                return CEnumerator.ReturnCode.Success.GetHashCode();
            }
            finally
            {
                oRpaDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfMethod);
                oRpaDiag = null;
            }
        }

        /// <summary>
        /// To assign write permission to selected direcory
        /// </summary>
        /// <param name="account">Windows User</param>
        /// <param name="fileRule">Windows File System Directory Rule </param>
        /// <param name="directorySecurity">Windows Directory Security File</param>
        /// <param name="controlType">AccessControlType</param>
        /// <returns>Status of the execution</returns>
        public int ApplyWritePermissionsToDirectory(string account, FileSystemAccessRule fileRule, DirectorySecurity directorySecurity, AccessControlType controlType)
        {
            // Like the other helpers, this only edits the security object it is given and does not
            // save it. Exceptions pass through to the caller because there is no catch.
            CDiagnostics oRpaDiag = new CDiagnostics(ref moBaton);
            try
            {
                oRpaDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfMethod);
                // Allow grants seven separate rights, each in the three scopes of files below,
                // subfolders and the directory itself, for 7 × 3 = 21 rules. Read, ExecuteFile and
                // ReadExtendedAttributes come with the four writing rights.
                if (controlType == AccessControlType.Allow)
                {
                    fileRule = new FileSystemAccessRule(account, FileSystemRights.Read, InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);
                    directorySecurity.AddAccessRule(fileRule);

                    fileRule = new FileSystemAccessRule(account, FileSystemRights.Read, InheritanceFlags.ContainerInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);
                    directorySecurity.AddAccessRule(fileRule);

                    fileRule = new FileSystemAccessRule(account, FileSystemRights.Read, controlType);
                    directorySecurity.AddAccessRule(fileRule);

                    fileRule = new FileSystemAccessRule(account, FileSystemRights.ExecuteFile, InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);
                    directorySecurity.AddAccessRule(fileRule);

                    fileRule = new FileSystemAccessRule(account, FileSystemRights.ExecuteFile, InheritanceFlags.ContainerInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);
                    directorySecurity.AddAccessRule(fileRule);

                    fileRule = new FileSystemAccessRule(account, FileSystemRights.ExecuteFile, controlType);
                    directorySecurity.AddAccessRule(fileRule);

                    fileRule = new FileSystemAccessRule(account, FileSystemRights.ReadExtendedAttributes, InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);
                    directorySecurity.AddAccessRule(fileRule);

                    fileRule = new FileSystemAccessRule(account, FileSystemRights.ReadExtendedAttributes, InheritanceFlags.ContainerInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);
                    directorySecurity.AddAccessRule(fileRule);

                    fileRule = new FileSystemAccessRule(account, FileSystemRights.ReadExtendedAttributes, controlType);
                    directorySecurity.AddAccessRule(fileRule);

                    fileRule = new FileSystemAccessRule(account, FileSystemRights.WriteData, InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);
                    directorySecurity.AddAccessRule(fileRule);

                    fileRule = new FileSystemAccessRule(account, FileSystemRights.WriteData, InheritanceFlags.ContainerInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);
                    directorySecurity.AddAccessRule(fileRule);

                    fileRule = new FileSystemAccessRule(account, FileSystemRights.WriteData, controlType);
                    directorySecurity.AddAccessRule(fileRule);

                    fileRule = new FileSystemAccessRule(account, FileSystemRights.AppendData, InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);
                    directorySecurity.AddAccessRule(fileRule);

                    fileRule = new FileSystemAccessRule(account, FileSystemRights.AppendData, InheritanceFlags.ContainerInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);
                    directorySecurity.AddAccessRule(fileRule);

                    fileRule = new FileSystemAccessRule(account, FileSystemRights.AppendData, controlType);
                    directorySecurity.AddAccessRule(fileRule);

                    fileRule = new FileSystemAccessRule(account, FileSystemRights.WriteAttributes, InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);
                    directorySecurity.AddAccessRule(fileRule);

                    fileRule = new FileSystemAccessRule(account, FileSystemRights.WriteAttributes, InheritanceFlags.ContainerInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);
                    directorySecurity.AddAccessRule(fileRule);

                    fileRule = new FileSystemAccessRule(account, FileSystemRights.WriteAttributes, controlType);
                    directorySecurity.AddAccessRule(fileRule);

                    fileRule = new FileSystemAccessRule(account, FileSystemRights.WriteExtendedAttributes, InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);
                    directorySecurity.AddAccessRule(fileRule);

                    fileRule = new FileSystemAccessRule(account, FileSystemRights.WriteExtendedAttributes, InheritanceFlags.ContainerInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);
                    directorySecurity.AddAccessRule(fileRule);

                    fileRule = new FileSystemAccessRule(account, FileSystemRights.WriteExtendedAttributes, controlType);
                    directorySecurity.AddAccessRule(fileRule);

                }
                else
                {
                    // Deny uses the combined Write right, which covers WriteData, AppendData,
                    // WriteAttributes and WriteExtendedAttributes. Denying write therefore leaves
                    // the account's read and execute rights in place.
                    directorySecurity.AddAccessRule(new FileSystemAccessRule(account, FileSystemRights.Write, InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, AccessControlType.Deny));
                    directorySecurity.AddAccessRule(new FileSystemAccessRule(account, FileSystemRights.Write, InheritanceFlags.ContainerInherit, PropagationFlags.InheritOnly, AccessControlType.Deny));
                    directorySecurity.AddAccessRule(new FileSystemAccessRule(account, FileSystemRights.Write, AccessControlType.Deny));
                }
                // The value is discarded by the caller, as with the other helpers.
                return CEnumerator.ReturnCode.Success.GetHashCode();
            }
            finally
            {
                oRpaDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfMethod);
                oRpaDiag = null;
            }
        }

        /// <summary>
        /// To assign read permission to selected direcory
        /// </summary>
        /// <param name="account">Windows User</param>
        /// <param name="fileRule">Windows File System Directory Rule </param>
        /// <param name="dirSecurity">Windows Directory Security File </param>
        /// <param name="controlType">AccessControlType</param>
        /// <returns>Status of the execution</returns>
        private int ApplyReadPermissionsToDirectory(string account, FileSystemAccessRule fileRule, DirectorySecurity dirSecurity, AccessControlType controlType)
        {
            // Adds one Read rule with no inheritance flags, so it applies to the directory itself
            // only. The full and write helpers, by contrast, also reach files and subfolders.
            CDiagnostics oRpaDiag = new CDiagnostics(ref moBaton);
            try
            {
                oRpaDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfMethod);
                if (controlType == AccessControlType.Allow)
                {
                    fileRule = new FileSystemAccessRule(account, FileSystemRights.Read, controlType);
                    dirSecurity.AddAccessRule(fileRule);
                }
                else
                {
                    // Deny covers the same single scope as the Allow rule.
                    dirSecurity.AddAccessRule(new FileSystemAccessRule(account, FileSystemRights.Read, AccessControlType.Deny));
                }
                return CEnumerator.ReturnCode.Success.GetHashCode();
            }
            finally
            {
                oRpaDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfMethod);
                oRpaDiag = null;
            }
        }
        #endregion
        #endregion

        #region Helpers
        /// <summary>
        /// Get INPUT schema for ApplyWindowsSecurityToFile action
        /// </summary>
        /// <returns>Input DataSet</returns>
        public DataSet GetSchemaApplyWindowsSecurityToFile()
        {
            // Builds an empty input template for the file action, containing the two tables that
            // ApplyWindowsSecurityToFile and its validator read.
            CDiagnostics oRpaDiag = new CDiagnostics(ref moBaton);
            DataSet oDsInput = new DataSet();
            DataTable oDtTemp = null;
            try
            {

                oRpaDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfMethod);
                CTools oTool = new CTools(ref moBaton);
                oDtTemp = new DataTable();
                oDtTemp.TableName = "INPUT_FILE";
                // PROCESS_ID appears in both tables and is the key that ties a file row to its
                // user rows.
                oTool.AddInputDataColumn(ref oDtTemp, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NUMBER);
                oTool.AddInputDataColumn(ref oDtTemp, "FILE_PATH", CEnumerator.DBManager.DataTypes.VARCHAR2);
                oDsInput.Tables.Add(oDtTemp);

                oDtTemp = new DataTable();
                oDtTemp.TableName = "INPUT_USER_SECURITY";
                oTool.AddInputDataColumn(ref oDtTemp, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NUMBER);
                oTool.AddInputDataColumn(ref oDtTemp, "WINDOWS_USER_NAME", CEnumerator.DBManager.DataTypes.VARCHAR2);
                oTool.AddInputDataColumn(ref oDtTemp, "WINDOWS_RIGHT", CEnumerator.DBManager.DataTypes.NUMBER);
                oTool.AddInputDataColumn(ref oDtTemp, "ACCESS_TYPE", CEnumerator.DBManager.DataTypes.NUMBER);
                oDsInput.Tables.Add(oDtTemp);
                // Only INPUT_FILE gets a primary key. Each process id can hold one file row, while
                // INPUT_USER_SECURITY can hold several user rows per id. Adding a duplicate file
                // row to this set fails on the key constraint.
                oDsInput.Tables["INPUT_FILE"].PrimaryKey = new DataColumn[] { oDsInput.Tables["INPUT_FILE"].Columns["PROCESS_ID"] };



            }
            finally
            {

                oRpaDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfMethod);
                oRpaDiag = null;
                oDtTemp = null;
            }
            // There is no catch, so an exception while building the schema propagates to the
            // caller after the finally block has run.
            return oDsInput;
        }


        /// <summary>
        /// This method validates the data passed to action ApplyWindowsSecurityToFile
        /// </summary>
        /// <param name="oDsInput">This contains the data which need validation</param>
        /// <returns>Status of the data validation</returns>
        private CEnumerator.ReturnCode ValidateDataApplyWindowsSecurityToFile(DataSet oDsInput)
        {


            CDiagnostics oRpaDiag = new CDiagnostics(ref moBaton);
            // retCode starts as Failed and becomes Success only when both table checks pass.
            CEnumerator.ReturnCode retCode = CEnumerator.ReturnCode.Failed;
            List<CMessage> oFailValidateMessages = null;
            List<string> oMessageParameters = null;

            string sTableName = string.Empty;
            string sColumns = string.Empty;
            string sValidationColumns = string.Empty;

            bool blnFileInput = false;
            bool blnUserSecurity = false;
            try
            {
                oRpaDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfMethod);

                if (oDsInput != null)
                {
                    oFailValidateMessages = new List<CMessage>();
                    // Fewer than two tables adds message 36, but the checks below still run, so
                    // more than one problem can be reported.
                    if (oDsInput.Tables.Count < 2)
                    {
                        oFailValidateMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 36));
                    }
                    CTools oTool = new CTools(ref moBaton);

                    sTableName = "INPUT_FILE";
                    // Here the expected columns and the columns to validate are the same list.
                    sColumns = "PROCESS_ID,FILE_PATH";
                    sValidationColumns = "PROCESS_ID,FILE_PATH";


                    // Both tables are checked even when the first check fails, so every problem is
                    // gathered in oFailValidateMessages in one pass.
                    blnFileInput = oTool.ValidateInputDataTable(CEnumerator.Modules.VALIDATE,
                                                                    ref oFailValidateMessages,
                                                                    ref oDsInput,
                                                                    sTableName, sColumns,
                                                                    sValidationColumns);

                    sTableName = "INPUT_USER_SECURITY";
                    sColumns = "PROCESS_ID,WINDOWS_USER_NAME,WINDOWS_RIGHT,ACCESS_TYPE";
                    sValidationColumns = "PROCESS_ID,WINDOWS_USER_NAME,WINDOWS_RIGHT,ACCESS_TYPE";


                    blnUserSecurity = oTool.ValidateInputDataTable(CEnumerator.Modules.VALIDATE,
                                                                    ref oFailValidateMessages,
                                                                    ref oDsInput,
                                                                    sTableName, sColumns,
                                                                    sValidationColumns);

                    // Success needs both results to be true. Any single failure leaves retCode at
                    // Failed.
                    if (blnFileInput)
                    {
                        if (blnUserSecurity)
                        {
                            retCode = CEnumerator.ReturnCode.Success;
                        }

                    }
                }
                else
                {
                    // A null DataSet adds VALIDATE message 2 directly to moBaton as a Reject, and
                    // retCode stays Failed.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VALIDATE, 2), "", -1, -1, "", CEnumerator.MessageType.Reject.GetHashCode());
                }
            }
            catch (Exception ex)
            {
                oMessageParameters = new List<string>();
                oMessageParameters.Add(ex.Message);
                // The exception text becomes the parameter of UTILITY message 1, reported as a
                // Reject, and retCode stays Failed.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 1, oMessageParameters, 1), "", -1, -1, "", CEnumerator.MessageType.Reject.GetHashCode());
            }
            finally
            {
                // The collected validation messages are copied in the finally block, so they reach
                // moBaton even when an exception cut the checks short.
                if (oFailValidateMessages != null && oFailValidateMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oFailValidateMessages);
                }
                oRpaDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfMethod);
                oRpaDiag = null;
                oFailValidateMessages = null;
                oMessageParameters = null;


            }

            return retCode;


        }
        #endregion

        #region ApplyWindowsSecurityToFile
        /// <summary>
        /// Applies windows right on a selected file
        /// </summary>
        /// <param name="oDsInput">The incoming input data of the action</param>
        /// <returns>Status of the execution</returns>
        public CEnumerator.ReturnCode ApplyWindowsSecurityToFile(DataSet oDsInput)
        {
            // Follows the same row-by-row flow as the directory action, applied to files and
            // driven by the INPUT_FILE table.
            CDiagnostics oRpaDiag = new CDiagnostics(ref moBaton);
            DataSet oDataSet = new DataSet();
            string sUserName = string.Empty;
            int nPermission = -1;
            int nProcessID = -1;
            int nAccessType = -1;
            AccessControlType controlType = AccessControlType.Allow;
            CTools oRpaTools = null;
            FileSecurity dSecurity = null;
            FileInfo fInfo = null;
            FileSystemAccessRule fileRule = null;
            try
            {
                oRpaDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfMethod);
                oRpaTools = new CTools(ref moBaton);
                // Each INPUT_FILE row is one job. A null input or a missing table throws, and the
                // outer catch returns Failed.
                for (int inx = 0; inx < oDsInput.Tables["INPUT_FILE"].Rows.Count; inx++)
                {
                    // A PROCESS_ID that doesn't parse becomes 0 and is used as the lookup key.
                    int.TryParse(oDsInput.Tables["INPUT_FILE"].Rows[inx]["PROCESS_ID"].ToString(), out nProcessID);
                    oDataSet = oRpaTools.GetSingleProcessInputData<DataSet>((long)nProcessID, oDsInput, true);
                    // Row 0 of the slice's INPUT_FILE table must exist, or the whole call fails.
                    string filePath = oDataSet.Tables["INPUT_FILE"].Rows[0]["FILE_PATH"].ToString();
                    // There is no parent-directory fallback here. A missing file adds UTILITY
                    // message 39, which does not name the path, and the row is skipped.
                    if (!System.IO.File.Exists(filePath))
                    {
                        //If specified file does not exist then add failed messages
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 39), "", -1, -1, "", CEnumerator.MessageType.Reject.GetHashCode());
                    }
                    else
                    {

                        // Each user row ends with its own write to disk, so rows are saved
                        // independently of each other.
                        for (int ind = 0; ind < oDataSet.Tables["INPUT_USER_SECURITY"].Rows.Count; ind++)
                        {
                            sUserName = oDataSet.Tables["INPUT_USER_SECURITY"].Rows[ind]["WINDOWS_USER_NAME"].ToString();
                            int.TryParse(oDataSet.Tables["INPUT_USER_SECURITY"].Rows[ind]["WINDOWS_RIGHT"].ToString(), out nPermission);
                            int.TryParse(oDataSet.Tables["INPUT_USER_SECURITY"].Rows[ind]["ACCESS_TYPE"].ToString(), out nAccessType);
                            // As in the directory action, an access type other than 0 or 1 keeps
                            // the previous row's controlType.
                            if (nAccessType == 0)
                            {
                                controlType = AccessControlType.Allow;
                            }
                            else if (nAccessType == 1)
                            {
                                controlType = AccessControlType.Deny;
                            }

                            fInfo = new FileInfo(filePath);
                            // The file's security object is read fresh for every user row, so
                            // edits from a skipped row are dropped.
                            dSecurity = System.IO.File.GetAccessControl(filePath);
                            //Remove existing rules for that user
                            var accessRules = dSecurity.GetAccessRules(true, true, typeof(NTAccount));
                            try
                            {
                                foreach (AuthorizationRule rule in accessRules)
                                {
                                    // Matching is case-insensitive on the NTAccount form, and
                                    // every matching Allow or Deny rule is removed.
                                    if (rule is FileSystemAccessRule && sUserName.ToUpper().Equals(rule.IdentityReference.ToString().ToUpper()))
                                    {
                                        FileSystemAccessRule accessRule = (FileSystemAccessRule)rule;
                                        dSecurity.RemoveAccessRule(accessRule);
                                    }
                                }
                            }
                            catch
                            {
                                // An exception during removal skips this user row without saving
                                // anything.
                                continue;
                            }

                            // Only right code 2 adds rules here. Any other code, including 0 from
                            // a cell that doesn't parse, saves just the removal of the user's
                            // rules.
                            if (nPermission.Equals(2))
                            {
                                try
                                {
                                    ApplyWritePermissionsToFile(sUserName, fileRule, dSecurity, controlType);
                                    // logic to apply write rights to a file.
                                }
                                catch (Exception ex)
                                {
                                    // Logging and continuing skips SetAccessControl, so this
                                    // user's removals are not saved either.
                                    moBaton.Messages.Add(ex.Message);
                                    continue;
                                }
                            }
                            // Writes the edited FileSecurity to the file, which is the only step
                            // that changes the disk.
                            fInfo.SetAccessControl(dSecurity);
                        }
                    }
                }
                // Success is returned even if files were missing or rows were skipped, and
                // moBaton.Messages shows which.
                return CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // Any other exception stops the remaining rows. Files already saved keep their
                // changes.
                moBaton.Messages.Add(ex.Message);
                return CEnumerator.ReturnCode.Failed;
            }
            finally
            {
                oRpaDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfMethod);
                oRpaDiag = null;
                dSecurity = null;
                fInfo = null;
                fileRule = null;
                oDataSet = null;
                oRpaTools = null;
            }
        }
        #endregion

        #region Utilities
        /// <summary>
        /// To assign full permission to selected direcory
        /// </summary>
        /// <param name="account">Windows User</param>
        /// <param name="fileRule">Windows File System Directory Rule </param>
        /// <param name="directorySecurity">Windows Directory Security File</param>
        /// <param name="controlType">AccessControlType</param>
        /// <returns>Status of the execution</returns>
        private int ApplyFullPermissionsToFile(string account, FileSystemAccessRule fileRule, DirectorySecurity directorySecurity, AccessControlType controlType)
        {
            // Takes a DirectorySecurity, so it edits a directory's security object, and adds the
            // same three FullControl scopes as ApplyFullPermissionsToDirectory: files below,
            // subfolders, and the directory itself. Exceptions pass to the caller because there is
            // no catch.
            CDiagnostics oRpaDiag = new CDiagnostics(ref moBaton);
            try
            {
                oRpaDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfMethod);
                if (controlType == AccessControlType.Allow)
                {
                    // ObjectInherit with InheritOnly reaches files beneath the directory but not
                    // the directory itself.
                    fileRule = new FileSystemAccessRule(account, FileSystemRights.FullControl, InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);
                    directorySecurity.AddAccessRule(fileRule);

                    // ContainerInherit with InheritOnly reaches subfolders only.
                    fileRule = new FileSystemAccessRule(account, FileSystemRights.FullControl, InheritanceFlags.ContainerInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);
                    directorySecurity.AddAccessRule(fileRule);

                    // With no inheritance flags, this rule applies to the directory itself.
                    fileRule = new FileSystemAccessRule(account, FileSystemRights.FullControl, controlType);
                    directorySecurity.AddAccessRule(fileRule);
                }
                else
                {
                    // Deny uses the same three scopes as Allow.
                    directorySecurity.AddAccessRule(new FileSystemAccessRule(account, FileSystemRights.FullControl, InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, AccessControlType.Deny));
                    directorySecurity.AddAccessRule(new FileSystemAccessRule(account, FileSystemRights.FullControl, InheritanceFlags.ContainerInherit, PropagationFlags.InheritOnly, AccessControlType.Deny));
                    directorySecurity.AddAccessRule(new FileSystemAccessRule(account, FileSystemRights.FullControl, AccessControlType.Deny));
                }
                return CEnumerator.ReturnCode.Success.GetHashCode();
            }
            finally
            {
                // Runs on every exit, pairing the end diagnosis with the start diagnosis.
                oRpaDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfMethod);
                oRpaDiag = null;
            }
        }
        #endregion
    }
}
