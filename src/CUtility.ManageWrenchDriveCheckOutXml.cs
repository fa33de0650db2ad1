/*
 * Grants or denies file and folder rights, defines the input and link table layouts, and keeps the
 * Checkout.xml file under a server's shared drive in step with the database.
 * ManageWrenchDriveCheckOutXml takes an INPUT_MAIN table built like the one from
 * GetSchemaManageWrenchDriveCheckOutXml and checks it with
 * ValidateDataManageWrenchDriveCheckOutXml. It then works only when the server's DOC_DIRTY flag is
 * 1. In that case it reads TEMP\Checkout.xml, adds or removes one FILE_ID row or rebuilds the
 * whole list from the database, writes the file back and clears the flag. Each method reports to
 * the diagnostics object at its start and end, and the validation and main methods add failures to
 * moBaton.Messages instead of throwing.
 */
using System;
using System.Collections.Generic;

using System.Data;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Data.SqlClient;
using System.IO;

using System.Security.Principal;
using System.DirectoryServices;
using System.Security.AccessControl;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml.Schema;

using System.Net.Mime;
using System.Net.Http;
using System.IO.Compression;
using callbyref = System.Reflection;

using System.Web;

using System.Text.Json;
using System.Security.Cryptography.X509Certificates;
using System.Net.NetworkInformation;

namespace PelvaNix
{
    public partial class CUtility
    {
        /// <summary>
        /// Edits only the FileSecurity object passed in, and nothing reaches disk until the caller
        /// applies it to a file. Allow removes matching Write denials and then adds a Write allow.
        /// Any other control type does the reverse.
        /// </summary>
        public int ApplyWritePermissionsToFile(string account, FileSystemAccessRule fileRule,
             FileSecurity FileSecurity, AccessControlType controlType)
        {
            // This object is created before the try so the finally block can always log the method
            // end, even when a rule call throws.
            Wrench_Utilities.CDiagnostics oDiagnosis = new Wrench_Utilities.CDiagnostics(ref moBaton);
            try
            {

                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.eMethodStart);


                // Any value other than Allow, including Deny, takes the else branch and adds a
                // Write deny.
                if (controlType == AccessControlType.Allow)
                {
                    // Write is stripped from Deny entries in three shapes: no inheritance,
                    // object-inherit only and container-inherit only. If the removals throw, the
                    // exception is swallowed so the allow below is still added.
                    try
                    {
                        //// Check if a DENY rule for the same accountname and rights exists, if yes then remove the DENY rule first
                        //// and then add the new rule. So the account will be denied for all other rights except for what is permissted
                        FileSecurity.RemoveAccessRule(new FileSystemAccessRule(account, FileSystemRights.Write, AccessControlType.Deny));

                        //// Check if a DENY rule for the same accountname and rights exists, if yes then remove the DENY rule first
                        //// and then add the new rule. So the account will be denied for all other rights except for what is permissted
                        FileSecurity.RemoveAccessRule(new FileSystemAccessRule(account, FileSystemRights.Write,
                            InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, AccessControlType.Deny));

                        //// Check if a DENY rule for the same accountname and rights exists, if yes then remove the DENY rule first
                        //// and then add the new rule. So the account will be denied for all other rights except for what is permissted
                        FileSecurity.RemoveAccessRule(new FileSystemAccessRule(account, FileSystemRights.Write,
                            InheritanceFlags.ContainerInherit, PropagationFlags.InheritOnly, AccessControlType.Deny));

                    }
                    catch { }

                    // This call sits outside the inner try. If it throws, the finally block logs
                    // the method end and the exception goes to the caller.
                    FileSecurity.AddAccessRule(new FileSystemAccessRule(account, FileSystemRights.Write, AccessControlType.Allow));
                }
                else
                {
                    // This mirrors the allow branch. Write is first removed from the account's
                    // Allow entries in the same three inheritance shapes, so the deny added below
                    // is not paired with a leftover allow for Write.
                    try
                    {
                        //// Check if a ALLOW rule for the same accountname and rights exists, if yes then remove the ALLOW rule first
                        //// and then add the new DENY rule. So the account will be ALLOWED for all other rights except for what has been denied
                        FileSecurity.RemoveAccessRule(new FileSystemAccessRule(account, FileSystemRights.Write, AccessControlType.Allow));

                        FileSecurity.RemoveAccessRule(new FileSystemAccessRule(account, FileSystemRights.Write,
                            InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, AccessControlType.Allow));

                        FileSecurity.RemoveAccessRule(new FileSystemAccessRule(account, FileSystemRights.Write,
                            InheritanceFlags.ContainerInherit, PropagationFlags.InheritOnly, AccessControlType.Allow));
                    }
                    catch { }

                    // Because the allow branch strips its matching denials, calling this method
                    // again with the opposite control type replaces the earlier Write rule rather
                    // than adding beside it.
                    FileSecurity.AddAccessRule(new FileSystemAccessRule(account, FileSystemRights.Write, AccessControlType.Deny));
                }
            }
            finally
            {
                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.eMethodEnd);
                oDiagnosis = null;
            }

            // The method returns 1 whenever it returns normally. A failure shows only as an
            // exception, never as a different value.
            return 1;
        }

        /// <summary>
        /// Adds a Read allow or deny to the DirectorySecurity passed in. Unlike the write method,
        /// it removes no opposite rule first, so both kinds of rule can end up present for the
        /// account.
        /// </summary>
        private int ApplyReadPermissionsToFile(string account, FileSystemAccessRule fileRule,
            DirectorySecurity dirSecurity, AccessControlType controlType)
        {
            Wrench_Utilities.CDiagnostics oDiagnosis = new Wrench_Utilities.CDiagnostics(ref moBaton);
            try
            {

                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.eMethodStart);


                if (controlType == AccessControlType.Allow)
                {
                    // Assigning to fileRule changes only this method's copy of the parameter, so
                    // the caller's variable is left as it was.
                    fileRule = new FileSystemAccessRule(account, FileSystemRights.Read, controlType);
                    dirSecurity.AddAccessRule(fileRule);
                }
                else
                {
                    // Every control type other than Allow is written as an explicit Deny for Read.
                    dirSecurity.AddAccessRule(new FileSystemAccessRule(account, FileSystemRights.Read, AccessControlType.Deny));
                }
            }
            finally
            {
                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.eMethodEnd);
                oDiagnosis = null;
            }

            // The method always returns 1, and exceptions from AddAccessRule propagate after the
            // finally block.
            return 1;
        }

        /// <summary>
        /// Builds the empty input DataSet that callers fill before calling
        /// ManageWrenchDriveCheckOutXml. It holds one INPUT_MAIN table with three integer columns,
        /// keyed on PROCESS_ID.
        /// </summary>
        public DataSet GetSchemaManageWrenchDriveCheckOutXml()
        {
            Wrench_Utilities.CDiagnostics oDiagnosis = new Wrench_Utilities.CDiagnostics(ref moBaton);
            DataTable oDtbInput = null;
            DataSet oDsSchema = null;
            try
            {

                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.eMethodStart);

                Wrench_Utilities.CTools oTool = new Wrench_Utilities.CTools(ref moBaton);
                oDtbInput = new DataTable();
                oDsSchema = new DataSet();
                // The name INPUT_MAIN must match the table name that the validation and main
                // methods look up.
                oDtbInput.TableName = "INPUT_MAIN";
                oTool.AddInputDataColumn(ref oDtbInput, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.eInteger,
                                        true, true, null, null, null, false, false, 0);
                oTool.AddInputDataColumn(ref oDtbInput, "FILE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.eInteger,
                                        true, false, null, null, null, false, false, 0);
                oTool.AddInputDataColumn(ref oDtbInput, "ADD_REMOVE", Wrench_Shared.CEnumerator.DBManager.DataTypes.eInteger,
                                        true, false, null, null, null, false, false, 0);

                // The table is added to the DataSet before the key is set through the DataSet's
                // table collection. The key on PROCESS_ID means two rows with the same PROCESS_ID
                // cannot be added.
                oDsSchema.Tables.Add(oDtbInput);
                oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] {
                        oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]
                    };
            }
            finally
            {
                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.eMethodEnd);
                oDiagnosis = null;
                // Only the local reference is cleared here. The DataSet still holds the table, so
                // the returned schema is intact.
                oDtbInput = null;
            }
            return oDsSchema;
        }

        /// <summary>
        /// Returns eSuccess only when ValidateInputDataTable accepts INPUT_MAIN with the three
        /// named columns. Otherwise it returns eFuncFailure, and the reasons are in
        /// moBaton.Messages.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateDataManageWrenchDriveCheckOutXml(DataSet oDsInput)
        {
            Wrench_Utilities.CDiagnostics oDiagnosis = new Wrench_Utilities.CDiagnostics(ref moBaton);
            // The result starts as failure, so every path that does not reach the success
            // assignment, including the catch, returns eFuncFailure.
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.eFuncFailure;
            string strTableName = string.Empty, strColumnsExpected = string.Empty, strMandatoryColumns = string.Empty;
            List<Wrench_Shared.CMessage> oMessages = null;
            List<string> strDetails = null;
            try
            {

                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.eMethodStart);
                if (oDsInput != null)
                {
                    oMessages = new List<Wrench_Shared.CMessage>();
                    // A DataSet with no tables records an empty-input message but does not return.
                    // Control still reaches the table check below, which adds its own messages.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage
                                 (Wrench_Shared.CEnumerator.Modules.eManageWrenchDriveXml,
                                  (int)Wrench_Shared.CEnumerator.CommonMessages.EMPTYINPUTDATASET,
                                  null, (int)Wrench_Shared.CEnumerator.MessageType.eSystem),
                                "", -1, -1, "", (int)Wrench_Shared.CEnumerator.LogTypes.eErrorLog);
                    }

                    Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
                    strTableName = "INPUT_MAIN";
                    strColumnsExpected = "PROCESS_ID,FILE_ID,ADD_REMOVE";
                    strMandatoryColumns = "PROCESS_ID,FILE_ID,ADD_REMOVE";
                    // The same comma list serves as both the expected and the mandatory columns,
                    // so all three of PROCESS_ID, FILE_ID and ADD_REMOVE must be present.
                    if (oTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.eManageWrenchDriveXml, 
                                                    ref oMessages, ref oDsInput, strTableName, strColumnsExpected, strMandatoryColumns))
                    {
                        eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.eSuccess;
                    }
                }
                else
                {
                    // A null DataSet records the input message and returns failure without calling
                    // the table check.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage
                                    (Wrench_Shared.CEnumerator.Modules.eManageWrenchDriveXml,
                                     (int)Wrench_Shared.CEnumerator.InputMessages.INPUTDATASET,
                                     null, (int)Wrench_Shared.CEnumerator.MessageType.eSystem),
                                   "", -1, -1, "", (int)Wrench_Shared.CEnumerator.LogTypes.eErrorLog);
                }
            }
            catch (Exception ex)
            {
                // An exception is turned into an unknown-error message that carries its text, and
                // the method returns failure instead of rethrowing.
                strDetails = new List<string>();
                strDetails.Add(ex.Message);

                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage
                                        (Wrench_Shared.CEnumerator.Modules.eManageWrenchDriveXml,
                                         (int)Wrench_Shared.CEnumerator.ApplicationMessages.UNKNOWNERROR,
                                         strDetails, (int)Wrench_Shared.CEnumerator.MessageType.eSystem),
                                       "", -1, -1, "", (int)Wrench_Shared.CEnumerator.LogTypes.eErrorLog);
            }
            finally
            {
                // Messages that the table check gathered are moved into moBaton.Messages in the
                // finally block, so they are kept on the success, failure and exception paths.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }
                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.eMethodEnd);
                oDiagnosis = null;
                oMessages = null;
                strDetails = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Applies one add or remove request from INPUT_MAIN to the server's Checkout.xml, but only
        /// while the server's DOC_DIRTY is 1. It returns eSuccess after a write and flag reset, or
        /// when there is nothing to write, and eFuncFailure otherwise. Every exception is caught
        /// and logged as an unknown error.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode ManageWrenchDriveCheckOutXml(DataSet oDsInput)
        {
            Wrench_Utilities.CDiagnostics oDiagnosis = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDbManager = null;
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.eFuncFailure;
            List<string> strDetails;
            List<string> oParameterValues = new List<string>();
            string Query = string.Empty;
            List<string> strSqlQueries = new List<string>();
            string strWrenchDriveQueryPath = string.Empty;
            string strWrenchDrivePath = string.Empty;
            string strTempPath = string.Empty;
            
            string strXmlPath = string.Empty;

            DataSet oDsCheckOutXml = null;
            DataSet oDsDocsCheckOut = null;
            DataSet oDsWrenchDrive = null;
            DataSet oDsReturn = new DataSet();
            DataRow[] oDrArray;

            List<string> oParamValues = null;
            List<string> strWrenchDriveSqlQueries = null;

            int iServerId = -1;
            int iDocDirty = -1;
            int iFileId = -1;
            int iAddRemove = -1;

            try
            {

                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.eMethodStart);
                // If the DataSet has tables but none named INPUT_MAIN, the lookup gives null and
                // the Rows access throws. Like the exception thrown below, that lands in this
                // method's own catch and is logged as an unknown error.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage
                                        (Wrench_Shared.CEnumerator.Modules.eManageWrenchDriveXml,
                                         (int)Wrench_Shared.CEnumerator.InputMessages.INPUTDATASET,
                                         null, (int)Wrench_Shared.CEnumerator.MessageType.eSystem));
                }

                // Validation writes its own messages, so this path returns failure without adding
                // another one.
                if (ValidateDataManageWrenchDriveCheckOutXml(oDsInput) != Wrench_Shared.CEnumerator.ReturnCode.eSuccess)
                {
                    eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.eFuncFailure;
                    return eReturnCode;
                }

                // Only the first row is used. If TryParse fails, it sets the value to 0 rather
                // than keeping -1, so an unreadable FILE_ID becomes 0 and the add or remove step
                // below is skipped.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out iFileId);
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ADD_REMOVE"].ToString(), out iAddRemove);
                // The integer is cast without a range check. A value that is neither Add nor
                // Remove goes through the flow with no row change.
                Wrench_Shared.CEnumerator.Document.CheckOutXml eAddRemove = (Wrench_Shared.CEnumerator.Document.CheckOutXml)iAddRemove;

                oDbManager = new Wrench_Utilities.CDBManager(ref moBaton);

                #region CHECK DOC_DIRTY STATUS FOR THE SERVER

                iServerId = moBaton.iServerId;

                oDsDocsCheckOut = new DataSet();
                oParamValues = new List<string>();
                oParamValues.Add(iServerId.ToString());
                // Query 82 is given the server id. Only the first row's DOC_DIRTY column is read.
                oDsDocsCheckOut = oDbManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL
                                                        (Wrench_Shared.CEnumerator.Modules.eManageWrenchDriveXml,
                                                         82, oParamValues), false);

                // If there is no row, or DOC_DIRTY does not parse, iDocDirty stays at -1 or
                // becomes 0. Either way the later test fails.
                if (oDsDocsCheckOut != null && oDsDocsCheckOut.Tables.Count > 0 && oDsDocsCheckOut.Tables[0].Rows.Count > 0)
                {
                    Int32.TryParse(oDsDocsCheckOut.Tables[0].Rows[0]["DOC_DIRTY"].ToString(), out iDocDirty);
                }


                #endregion CHECK DOC_DIRTY STATUS FOR THE SERVER

                // Only a DOC_DIRTY of 1 leads to any file work. Any other value, including a
                // missing row, goes to the else branch below, which returns eFuncFailure without
                // adding a message.
                if (iDocDirty == 1)
                {
                    #region GET SERVER WISE WRENCH DRIVE DETAILS

                    oDsWrenchDrive = new DataSet();
                    // Query 83 takes no parameters. The filter below picks this server's row from
                    // its result, which is expected to have SERVER_ID and WRENCH_DRIVE_SHARED_PATH
                    // columns.
                    oDsWrenchDrive = oDbManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL
                                                            (Wrench_Shared.CEnumerator.Modules.eManageWrenchDriveXml,
                                                             83), false);

                    // With no drive configuration, the call counts as a success. Nothing is
                    // written and DOC_DIRTY is left at 1.
                    if (oDsWrenchDrive == null || oDsWrenchDrive.Tables.Count == 0 || oDsWrenchDrive.Tables[0].Rows.Count == 0)
                    {
                        eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.eSuccess;
                        return eReturnCode;
                    }

                    // SERVER_ID is an int, so concatenating it into the Select filter cannot
                    // inject filter syntax. If no row matches, the call returns as it does when
                    // there is no drive configuration at all.
                    oDrArray = oDsWrenchDrive.Tables[0].Select("SERVER_ID = " + iServerId + "");
                    if (oDrArray.Length > 0)
                    {
                        // If more than one row has the same SERVER_ID, the first one's shared path
                        // is used.
                        strWrenchDrivePath = oDrArray[0]["WRENCH_DRIVE_SHARED_PATH"].ToString();
                    }
                    else
                    {
                        eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.eSuccess;
                        return eReturnCode;
                    }

                    // The file always lives in a TEMP subfolder of the shared drive path. For
                    // example, a path of \\host\drive gives \\host\drive\TEMP.
                    strTempPath = System.IO.Path.Combine(strWrenchDrivePath, "TEMP");

                    if (!System.IO.Directory.Exists(strTempPath))
                    {
                        // Path.Combine with a single element returns that element, so this creates
                        // strTempPath itself, along with any missing parent folders.
                        System.IO.Directory.CreateDirectory(System.IO.Path.Combine(new string[]
                            {
                                strTempPath
                            }));
                    }

                    // The final path is TEMP\Checkout.xml. It is both read below and overwritten
                    // later.
                    strXmlPath = System.IO.Path.Combine(strTempPath, "Checkout.xml");

                    #endregion GET SERVER WISE WRENCH DRIVE DETAILS

                    #region GET CHECHOUT.XML FILE

                    //// Read Existing Checkout File
                    oDsCheckOutXml = new DataSet();
                    // A missing file leaves an empty DataSet with no tables. The add branch then
                    // replaces it with the query result, and the remove branch has nothing to do.
                    if (System.IO.File.Exists(strXmlPath))
                    {
                        oDsCheckOutXml.ReadXml(strXmlPath);
                    }

                    // A file that has rows but no FILE_ID column is treated as unusable. It is
                    // replaced with query 108's full result, and this request's FILE_ID and
                    // ADD_REMOVE are ignored.
                    if (oDsCheckOutXml != null && oDsCheckOutXml.Tables.Count > 0 && oDsCheckOutXml.Tables[0].Rows.Count > 0 &&
                            !oDsCheckOutXml.Tables[0].Columns.Contains("FILE_ID"))
                    {
                        oDsCheckOutXml = new DataSet();
                        oParamValues = null;
                        oParamValues = new List<string>();
                        oParamValues.Add("1");
                        oDsCheckOutXml = oDbManager.GetData(
                            Wrench_SQLBank.CSQLManager.GetSQL(
                            Wrench_Shared.CEnumerator.Modules.eManageWrenchDriveXml, 108, oParamValues), false);
                    }
                    else
                    {
                        // FILE_ID values of 0 or below, including a value that failed to parse,
                        // change nothing. The file as read may still be rewritten below and
                        // DOC_DIRTY cleared.
                        if (iFileId > 0)
                        {
                            if (eAddRemove == Wrench_Shared.CEnumerator.Document.CheckOutXml.Remove)
                            {
                                if (oDsCheckOutXml != null && oDsCheckOutXml.Tables.Count > 0 && oDsCheckOutXml.Tables[0].Rows.Count > 0)
                                {
                                    // Set Primary
                                    try
                                    {
                                        // If the file holds duplicate FILE_ID values, the key
                                        // cannot be set. That failure is swallowed, and the Select
                                        // below still works without the key.
                                        oDsCheckOutXml.Tables[0].PrimaryKey = new DataColumn[]
                                    {
                                        oDsCheckOutXml.Tables[0].Columns["FILE_ID"]
                                    };
                                    }
                                    catch
                                    { }


                                    oDrArray = null;
                                    // iFileId is an int here, so the filter string holds only
                                    // digits and a sign. It is quoted: read back from the XML, FILE_ID
                                    // is text, and a number sought in that text key misses ids of
                                    // another length (1099 beside 10100).
                                    oDrArray = oDsCheckOutXml.Tables[0].Select("FILE_ID = '" + iFileId + "'");
                                    if (oDrArray != null && oDrArray.Length > 0)
                                    {
                                        // Only the first matching row is removed. With duplicates
                                        // and no key, the other copies stay in the file.
                                        oDsCheckOutXml.Tables[0].Rows.Remove(oDrArray[0]);
                                    }
                                }
                            }
                            else if (eAddRemove == Wrench_Shared.CEnumerator.Document.CheckOutXml.Add)
                            {
                                // Query 107 is given the file id and "1". Its rows are merged into
                                // the file, or become the file's content when the file has no
                                // rows.
                                oDsReturn = new DataSet();
                                oParamValues = null;
                                oParamValues = new List<string>();
                                oParamValues.Add(iFileId.ToString());
                                oParamValues.Add("1");
                                oDsReturn = oDbManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL
                                                                (Wrench_Shared.CEnumerator.Modules.eManageWrenchDriveXml,
                                                                 107, oParamValues), false);

                                if (oDsCheckOutXml != null && oDsCheckOutXml.Tables.Count > 0 && oDsCheckOutXml.Tables[0].Rows.Count > 0)
                                {
                                    // Set Primary
                                    try
                                    {
                                        // With FILE_ID set as the key, Merge updates an existing
                                        // row with the same key instead of adding a second copy.
                                        oDsCheckOutXml.Tables[0].PrimaryKey = new DataColumn[]
                                    {
                                        oDsCheckOutXml.Tables[0].Columns["FILE_ID"]
                                    };
                                    }
                                    catch
                                    { }

                                    try
                                    {
                                        if (oDsReturn != null && oDsReturn.Tables.Count > 0 &&
                                            oDsReturn.Tables[0].Rows.Count > 0)
                                        {
                                            // Merge failures, such as a column type clash between
                                            // the file's schema and the query result, are
                                            // passed on to the outer catch. When that happens the
                                            // file is not rewritten and DOC_DIRTY stays set.
                                            oDsCheckOutXml.Tables[0].Merge(oDsReturn.Tables[0]);
                                        }
                                    }
                                    catch
                                    { throw; }
                                }
                                else
                                {
                                    // When the file is missing or has no rows, the query result,
                                    // even an empty one, becomes the whole content to write. It is
                                    // written with the result's own table names.
                                    oDsCheckOutXml = oDsReturn;
                                }

                            }
                        }
                    }


                    #endregion

                    // An empty result writes nothing and leaves DOC_DIRTY at 1, except after a
                    // remove request, where an emptied table is still written so the file on disk
                    // no longer lists the removed row.
                    if (oDsCheckOutXml != null && oDsCheckOutXml.Tables.Count > 0 &&
                        (oDsCheckOutXml.Tables[0].Rows.Count > 0 || eAddRemove == Wrench_Shared.CEnumerator.Document.CheckOutXml.Remove))
                    {
                        // WriteXml with no mode writes no inline schema. The next ReadXml
                        // therefore infers every column as text, which is why the FILE_ID lookup
                        // above quotes its value.
                        oDsCheckOutXml.WriteXml(strXmlPath);

                        strWrenchDriveSqlQueries = new List<string>();

                        #region UPDATE DOC_DIRTY

                        // Query 1007 is given this server's id and "0". By its region name, this
                        // is the DOC_DIRTY update that ends the dirty state once the file is
                        // written.
                        oParameterValues = new List<string>();
                        oParameterValues.Add(moBaton.iServerId.ToString());
                        oParameterValues.Add("0");


                        strWrenchDriveSqlQueries.Add(Wrench_SQLBank.CSQLManager.GetSQL
                                                           (Wrench_Shared.CEnumerator.Modules.eManageWrenchDriveXml,
                                                            1007, oParameterValues));

                        #endregion UPDATE DOC_DIRTY

                        // The file is written before this update runs. If the update fails, the
                        // new file stays on disk while the method reports failure and DOC_DIRTY
                        // keeps its old value.
                        if (strWrenchDriveSqlQueries.Count > 0 && oDbManager.ExecuteSQL(strWrenchDriveSqlQueries) != Wrench_Shared.CEnumerator.ReturnCode.eSuccess)
                        {
                            eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.eFuncFailure;
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage
                                                (Wrench_Shared.CEnumerator.Modules.eManageWrenchDriveXml,
                                                    (int)Wrench_Shared.CEnumerator.MessageConstants.UPDATE_FAILED,
                                                    null, (int)Wrench_Shared.CEnumerator.MessageType.eSystem),
                                                "", -1, -1,
                                                "", (int)Wrench_Shared.CEnumerator.LogTypes.eErrorLog);
                            return eReturnCode;
                        }

                    }

                    // This point is reached after a successful write and flag update, and also
                    // when the write condition was false, with nothing written and DOC_DIRTY still
                    // 1.
                    eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.eSuccess;
                }
                else
                {
                    // eReturnCode is still eFuncFailure here, so a server whose DOC_DIRTY is not 1
                    // gets a failure result with no message.
                    return eReturnCode;
                }

            }
            catch (Exception ex)
            {
                // Any exception, including the NucleusException thrown above for bad input, is
                // logged with its text as an unknown error, and the method returns the current
                // eReturnCode. That value may still be the initial failure.
                strDetails = new List<string>();
                strDetails.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage
                                        (Wrench_Shared.CEnumerator.Modules.eManageWrenchDriveXml,
                                         (int)Wrench_Shared.CEnumerator.ApplicationMessages.UNKNOWNERROR,
                                         strDetails, (int)Wrench_Shared.CEnumerator.MessageType.eSystem),
                                       "", -1, -1, "", (int)Wrench_Shared.CEnumerator.LogTypes.eErrorLog);
            }
            finally
            {
                // The finally block runs on every return path above, so the method-end diagnosis
                // is always logged before the result is returned.
                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.eMethodEnd);
                oDiagnosis = null;
                oDbManager = null;
                strDetails = null;
                oParameterValues = null;
                Query = string.Empty;

                strSqlQueries = null;
                strWrenchDriveQueryPath = string.Empty;
                strWrenchDrivePath = string.Empty;
                strTempPath = string.Empty;
                

                strXmlPath = string.Empty;

                oDsDocsCheckOut = null;
                oDsWrenchDrive = null;
                oDsReturn = null;
                
                oDsCheckOutXml = null;

                oDrArray = null;

                oParamValues = null;
                strWrenchDriveSqlQueries = null;
            }
            return eReturnCode;
        }



        /// <summary>
        /// Builds an empty ATOM_LINKS table keyed on PROCESS_ID, with OBJECT_ID and a set of text
        /// link columns chosen by object type. Called with no argument, it gives the WEBPAGES
        /// layout.
        /// </summary>
        private DataTable CreateWebLinksTable(Wrench_Shared.CEnumerator.Objects eObject = Wrench_Shared.CEnumerator.Objects.WEBPAGES)
        {

            Wrench_Utilities.CDiagnostics oDiagnosis = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CTools oTools = null;
            DataTable oDtbReturn;
            try
            {

                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.eMethodStart);
                oTools = new Wrench_Utilities.CTools(ref moBaton);

                oDtbReturn = new DataTable();
                oDtbReturn.TableName = "ATOM_LINKS";

                // PROCESS_ID and OBJECT_ID are added for every object type, before the switch.
                // PROCESS_ID becomes the key at the end.
                oTools.AddInputDataColumn(ref oDtbReturn, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.eInteger,
                                        true, true, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtbReturn, "OBJECT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.eInteger,
                                        true, false, null, null, null, false, false, 0);

                // Object types with no case here get a table with only PROCESS_ID and OBJECT_ID,
                // since the switch has no default branch.
                switch (eObject)
                {
                    case Wrench_Shared.CEnumerator.Objects.E_AUCTIONS: // Reverse Bidding
                        oTools.AddInputDataColumn(ref oDtbReturn, "INTERNAL_ATOM_URL", Wrench_Shared.CEnumerator.DBManager.DataTypes.eText,
                                        true, false, null, null, null, false, false, 0);
                        oTools.AddInputDataColumn(ref oDtbReturn, "EXTERNAL_ATOM_URL", Wrench_Shared.CEnumerator.DBManager.DataTypes.eText,
                                        true, false, null, null, null, false, false, 0);
                        break;

                    // CLARIFICATIONS adds the two ATOM URL columns plus the meeting attachment
                    // links and an external email URL, five text columns in all.
                    case Wrench_Shared.CEnumerator.Objects.CLARIFICATIONS:
                        oTools.AddInputDataColumn(ref oDtbReturn, "INTERNAL_ATOM_URL", Wrench_Shared.CEnumerator.DBManager.DataTypes.eText,
                                        true, false, null, null, null, false, false, 0);
                        oTools.AddInputDataColumn(ref oDtbReturn, "EXTERNAL_ATOM_URL", Wrench_Shared.CEnumerator.DBManager.DataTypes.eText,
                                        true, false, null, null, null, false, false, 0);
                        oTools.AddInputDataColumn(ref oDtbReturn, "MEETING_ATTACHMENTS_LINK_INTERNAL", Wrench_Shared.CEnumerator.DBManager.DataTypes.eText,
                                        true, false, null, null, null, false, false, 0);
                        oTools.AddInputDataColumn(ref oDtbReturn, "MEETING_ATTACHMENTS_LINK_EXTERNAL", Wrench_Shared.CEnumerator.DBManager.DataTypes.eText,
                                        true, false, null, null, null, false, false, 0);
                        oTools.AddInputDataColumn(ref oDtbReturn, "EXTERNAL_EMAIL_URL", Wrench_Shared.CEnumerator.DBManager.DataTypes.eText,
                                        true, false, null, null, null, false, false, 0);

                        break;

                    case Wrench_Shared.CEnumerator.Objects.None:     // the general links, as the callers ask for them
                    case Wrench_Shared.CEnumerator.Objects.NotSet:
                    case Wrench_Shared.CEnumerator.Objects.WEBPAGES:
                        oTools.AddInputDataColumn(ref oDtbReturn, "INTERNAL_ATOM_URL", Wrench_Shared.CEnumerator.DBManager.DataTypes.eText,
                                      true, false, null, null, null, false, false, 0);
                        oTools.AddInputDataColumn(ref oDtbReturn, "EXTERNAL_ATOM_URL", Wrench_Shared.CEnumerator.DBManager.DataTypes.eText,
                                      true, false, null, null, null, false, false, 0);
                        oTools.AddInputDataColumn(ref oDtbReturn, "INTERNAL_SPECTOR_URL", Wrench_Shared.CEnumerator.DBManager.DataTypes.eText,
                                      true, false, null, null, null, false, false, 0);
                        oTools.AddInputDataColumn(ref oDtbReturn, "EXTERNAL_SPECTOR_URL", Wrench_Shared.CEnumerator.DBManager.DataTypes.eText,
                                      true, false, null, null, null, false, false, 0);
                        oTools.AddInputDataColumn(ref oDtbReturn, "INTERNAL_TRANS_URL", Wrench_Shared.CEnumerator.DBManager.DataTypes.eText,
                                      true, false, null, null, null, false, false, 0);
                        oTools.AddInputDataColumn(ref oDtbReturn, "EXTERNAL_TRANS_URL", Wrench_Shared.CEnumerator.DBManager.DataTypes.eText,
                                      true, false, null, null, null, false, false, 0);
                        oTools.AddInputDataColumn(ref oDtbReturn, "WF_SEND_OPERATIONS_URL", Wrench_Shared.CEnumerator.DBManager.DataTypes.eText,
                                      true, false, null, null, null, false, false, 0);
                        oTools.AddInputDataColumn(ref oDtbReturn, "TSHT_APP_REJ_ATOM_INTERNAL_URL", Wrench_Shared.CEnumerator.DBManager.DataTypes.eText,
                                      true, false, null, null, null, false, false, 0);
                        oTools.AddInputDataColumn(ref oDtbReturn, "TSHT_APP_REJ_ATOM_EXTERNAL_URL", Wrench_Shared.CEnumerator.DBManager.DataTypes.eText,
                                      true, false, null, null, null, false, false, 0);
                        oTools.AddInputDataColumn(ref oDtbReturn, "VIEW_LINK_ATOM_URL", Wrench_Shared.CEnumerator.DBManager.DataTypes.eText,
                                        true, false, null, null, null, false, false, 0);
                        break;
                    // COI shares no columns with the other cases. It gets only a view-request
                    // hyperlink and a vendor registration URL.
                    case Wrench_Shared.CEnumerator.Objects.COI:
                        oTools.AddInputDataColumn(ref oDtbReturn, "HYPER_LINK_VIEW_REQUEST", Wrench_Shared.CEnumerator.DBManager.DataTypes.eText,
                                        true, false, null, null, null, false, false, 0);
                        oTools.AddInputDataColumn(ref oDtbReturn, "VENDOR_REG_TEMP_URL", Wrench_Shared.CEnumerator.DBManager.DataTypes.eText,
                                        true, false, null, null, null, false, false, 0);
                        break;
                    case Wrench_Shared.CEnumerator.Objects.PQ_CRITERIA_CHANGE_REQUEST: //CQP
                        oTools.AddInputDataColumn(ref oDtbReturn, "EXTERNAL_PRE_QUALIFICATION_LINK", Wrench_Shared.CEnumerator.DBManager.DataTypes.eText,
                                        true, false, null, null, null, false, false, 0);
                        break;
                    // ORDERS and CONTRACTS share their first five columns. ORDERS adds the
                    // reverse-bidding and bid-room external links, for seven text columns in all.
                    case Wrench_Shared.CEnumerator.Objects.ORDERS:
                        oTools.AddInputDataColumn(ref oDtbReturn, "INTERNAL_ATOM_URL", Wrench_Shared.CEnumerator.DBManager.DataTypes.eText,
                                        true, false, null, null, null, false, false, 0);
                        oTools.AddInputDataColumn(ref oDtbReturn, "EXTERNAL_ATOM_URL", Wrench_Shared.CEnumerator.DBManager.DataTypes.eText,
                                        true, false, null, null, null, false, false, 0);
                        oTools.AddInputDataColumn(ref oDtbReturn, "TENDER_ATTACHMENTS_LINK_EXTERNAL", Wrench_Shared.CEnumerator.DBManager.DataTypes.eText,
                                        true, false, null, null, null, false, false, 0);
                        oTools.AddInputDataColumn(ref oDtbReturn, "VENDOR_APPROVE_WEB_LINK", Wrench_Shared.CEnumerator.DBManager.DataTypes.eText,
                                        true, false, null, null, null, false, false, 0);
                        oTools.AddInputDataColumn(ref oDtbReturn, "VENDOR_REJECT_WEB_LINK", Wrench_Shared.CEnumerator.DBManager.DataTypes.eText,
                                        true, false, null, null, null, false, false, 0);
                        oTools.AddInputDataColumn(ref oDtbReturn, "REVERSE_BIDDING_EXTERNAL_WEB_LINK", Wrench_Shared.CEnumerator.DBManager.DataTypes.eText,
                                        true, false, null, null, null, false, false, 0);
                        oTools.AddInputDataColumn(ref oDtbReturn, "BID_ROOM_EXTERNAL_WEB_LINK", Wrench_Shared.CEnumerator.DBManager.DataTypes.eText,
                                        true, false, null, null, null, false, false, 0);
                        break;
                    case Wrench_Shared.CEnumerator.Objects.CONTRACTS: // CAPA
                        oTools.AddInputDataColumn(ref oDtbReturn, "INTERNAL_ATOM_URL", Wrench_Shared.CEnumerator.DBManager.DataTypes.eText,
                                        true, false, null, null, null, false, false, 0);
                        oTools.AddInputDataColumn(ref oDtbReturn, "EXTERNAL_ATOM_URL", Wrench_Shared.CEnumerator.DBManager.DataTypes.eText,
                                        true, false, null, null, null, false, false, 0);
                        oTools.AddInputDataColumn(ref oDtbReturn, "TENDER_ATTACHMENTS_LINK_EXTERNAL", Wrench_Shared.CEnumerator.DBManager.DataTypes.eText,
                                        true, false, null, null, null, false, false, 0);
                        oTools.AddInputDataColumn(ref oDtbReturn, "VENDOR_APPROVE_WEB_LINK", Wrench_Shared.CEnumerator.DBManager.DataTypes.eText,
                                        true, false, null, null, null, false, false, 0);
                        oTools.AddInputDataColumn(ref oDtbReturn, "VENDOR_REJECT_WEB_LINK", Wrench_Shared.CEnumerator.DBManager.DataTypes.eText,
                                        true, false, null, null, null, false, false, 0);
                        break;
                    case Wrench_Shared.CEnumerator.Objects.SESSIONS:
                        oTools.AddInputDataColumn(ref oDtbReturn, "SESSION_INTERNAL_WEB_LINK", Wrench_Shared.CEnumerator.DBManager.DataTypes.eText,
                                        true, false, null, null, null, false, false, 0);
                        oTools.AddInputDataColumn(ref oDtbReturn, "SESSION_EXTERNAL_WEB_LINK", Wrench_Shared.CEnumerator.DBManager.DataTypes.eText,
                                        true, false, null, null, null, false, false, 0);
                        break;
                    // PQ_QUESTIONNAIRE adds only the external ATOM URL, so its table has three
                    // columns.
                    case Wrench_Shared.CEnumerator.Objects.PQ_QUESTIONNAIRE:
                        oTools.AddInputDataColumn(ref oDtbReturn, "EXTERNAL_ATOM_URL", Wrench_Shared.CEnumerator.DBManager.DataTypes.eText,
                                        true, false, null, null, null, false, false, 0);
                        break;
                }

                // Setting PROCESS_ID as the key means each PROCESS_ID can appear in only one row
                // of the table.
                DataColumn[] oDclPrimaryKey = new DataColumn[1];
                oDclPrimaryKey[0] = oDtbReturn.Columns["PROCESS_ID"];
                oDtbReturn.PrimaryKey = oDclPrimaryKey;
            }
            finally
            {
                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.eMethodEnd);
                oTools = null;
                oDiagnosis = null;
            }
            // If column creation throws, the exception leaves the method after the finally block,
            // so no partly built table is returned.
            return oDtbReturn;
        }

    }
}
