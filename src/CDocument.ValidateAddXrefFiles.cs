/*
 * Validates a request to link a "from" file to a "to" (parent) file, using only the first row of
 * the INPUT_MAIN table. ValidateAddXrefFiles checks the input's shape, calls
 * ValidateDataAddXrefFiles for column checks, and then resolves each side by file id (preferred)
 * or by file name. It then runs a count query per side, checks that linking is enabled for the
 * order and to-file type, fetches each side's latest version and looks for an existing link row.
 * Both methods add messages to moBaton.Messages and return Success or Failure. Some problems
 * return at once, while others only clear a flag so that later checks still add their messages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract;

namespace PelvaNix
{
    public partial class CDocument
    {
        #region Private Methods       
        /// <summary>
        /// Returns Success only when CTools.ValidateInputDataTable accepts the INPUT_MAIN table
        /// with the listed columns. A null dataset adds MISSING_INPUT_VALUES. A dataset with no
        /// tables adds RBASED_INVALID_PROCESS_ID, which, unlike the other messages here, is taken
        /// from the BIZ_LOGIC module.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataAddXrefFiles(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref this.moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            string strTableName = string.Empty;
            string strRequired = string.Empty;
            string strRequiredNotEmpty = string.Empty;

            List<CMessage> oReturnMessages = null;
            List<string> lstMessageParms = null;

            try
            {
                // Diagnostics are switched on here and switched off in the finally block, so every
                // exit path, including the early return, turns them off.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.On);

                if (oDsInput != null)
                {
                    // The list is created before the table-count check, but it stays empty on that
                    // early return, so the finally block adds nothing extra in that case.
                    oReturnMessages = new List<CMessage>();
                    if (oDsInput.Tables.Count < 1)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, (int)CMsgManager.MsgRetriverReg.RBASED_INVALID_PROCESS_ID));
                        return eReturnCode;
                    }
                    CTools oTools = new CTools(ref this.moBaton);

                    strTableName = "INPUT_MAIN";
                    // These are comma-separated column lists: the columns INPUT_MAIN must have,
                    // and the subset (only PROCESS_ID) that must also hold a value.
                    strRequired = "PROCESS_ID,FILE_ID,FILE_NAME,FILE_LOCATION,ORDER_ID,PARENT_FILE_ID,PARENT_FILE_NAME,QUANTITY,MATERIAL,RESET_XREF_PATH";
                    strRequiredNotEmpty = "PROCESS_ID";
                    // The message list is passed by ref so the helper can fill it. The messages
                    // are copied to the baton in the finally block, whatever the outcome.
                    if (oTools.ValidateInputDataTable(CEnumerator.Modules.COMMON_WEBAPI, ref oReturnMessages,
                        ref oDsInput, strTableName, strRequired, strRequiredNotEmpty))
                    {
                        eReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON_WEBAPI, (int)CEnumerator.CMN_WEBAPI_MsgRetriverReg.MISSING_INPUT_VALUES));
                }
            }
            catch (Exception ex)
            {
                lstMessageParms = new List<string>();
                lstMessageParms.Add(ex.Message);
                // On an exception, eReturnCode is still Failure, and the exception text becomes
                // the single parameter of the UNEXPECTED_ERROR message.
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON_WEBAPI,
                                          (int)CEnumerator.CMN_WEBAPI_MsgRetriverReg.UNEXPECTED_ERROR, lstMessageParms));
            }
            finally
            {
                // Validation Errors
                if (oReturnMessages != null && oReturnMessages.Count > 0)
                {
                    // Copying here rather than inside the try means that validation messages reach
                    // the baton even when an exception interrupts the method after
                    // ValidateInputDataTable.
                    this.moBaton.Messages.AddRange(oReturnMessages);
                }

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Off);

                lstMessageParms = null;
                oReturnMessages = null;
                oDiagnostics = null;
            }
            return eReturnCode;
        }
        /// <summary>
        /// Returns Success only when every check passes and no check cleared blnRowValid. Missing
        /// files, an exception or an existing identical link all return Failure. A from or to file
        /// that cannot be found by name does not fail; it only skips the later version lookups and
        /// the duplicate-link check.
        /// </summary>
        private CEnumerator.ReturnCode ValidateAddXrefFiles(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref this.moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;

            DataSet oDs = null;
            DataTable oDt = null;
            DataSet oDsVers = null;
            DataSet oDsMaxVer = null;
            DataSet oDsPropRow = null;
            List<string> lstMessageParms = null;
            List<string> oParms = null;

            string strSQL = string.Empty;
            string strFileName = string.Empty;
            string strFileType = string.Empty;
            string strExt = string.Empty;
            string strXFileName = string.Empty;
            string strXFileType = string.Empty;
            int intFileId = 0;
            int intIDOCId = -1;
            int intOrderId = 0;
            int intXFileId = 0;
            int intXIDOCId = 0;

            int intCount = -1;
            bool blnMap = true;
            bool blnRowValid = true;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.On);

                // The order of the conditions matters: the null check and Contains must run before
                // INPUT_MAIN is indexed, or the indexing would throw instead of adding
                // MISSING_INPUT_VALUES.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN")
                     || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON_WEBAPI, (int)CEnumerator.CMN_WEBAPI_MsgRetriverReg.MISSING_INPUT_VALUES));
                    return eReturnCode;
                }

                // No message is added on this path, because ValidateDataAddXrefFiles has already
                // placed its own messages on the baton.
                if (ValidateDataAddXrefFiles(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    return eReturnCode;
                }

                oDBManager = new CDBManager(ref this.moBaton);

                // Only row 0 of INPUT_MAIN is read, and any further rows are ignored. Because
                // int.TryParse sets its out value to 0 on failure, an empty or non-numeric id
                // counts as "no id". For example, ORDER_ID "abc" gives intOrderId 0.
                strFileName = oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_NAME"].ToString();
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out intOrderId);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_FILE_ID"].ToString(), out intXFileId);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out intFileId);
                strXFileName = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_FILE_NAME"].ToString();

                // Each side needs an id or a name. For example, FILE_ID "" together with FILE_NAME
                // "" fails here, while FILE_ID "0" together with FILE_NAME "a.dwg" passes and uses
                // the name.
                if (intFileId < 1 && strFileName.Length == 0)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON_WEBAPI, (int)CEnumerator.CMN_WEBAPI_MsgRetriverReg.MISSING_MAP_FROM_FILE_ID_OR_FILE_NAME));
                    return eReturnCode;
                }
                if (intXFileId < 1 && strXFileName.Length == 0)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON_WEBAPI, (int)CEnumerator.CMN_WEBAPI_MsgRetriverReg.MISSING_MAP_TO_FILE_ID_OR_FILE_NAME));
                    return eReturnCode;
                }

                // Order ID = -2 will look in all orders. Otherwise, if the file id is 0 then we we either look in all files if the file name is length of zero 
                // and look in the sent order for comparison and if the order id > 0 then we use it.

                if (intFileId > 0) // File ID > 0, it has priority over the filename with extension
                {
                    oDt = new DataTable();
                    // The table returned by GetFileProperties replaces the one created on the line
                    // above. A null result or an empty table ends validation at once.
                    oDt = this.GetFileProperties(intFileId);

                    if (oDt == null || oDt.Rows.Count < 1)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON_WEBAPI, (int)CEnumerator.CMN_WEBAPI_MsgRetriverReg.UNABLE_TO_FIND_MATCHING_FILE));
                        return eReturnCode;
                    }

                    // If IDOC_ID does not parse, TryParse sets intIDOCId to 0, so the initial
                    // value of -1 does not survive.
                    int.TryParse(oDt.Rows[0]["IDOC_ID"].ToString(), out intIDOCId);

                    strFileType = oDt.Rows[0]["FILE_TYPE"].ToString();
                    // An empty file type is recorded but is not fatal. Clearing blnRowValid lets
                    // the remaining checks run and add their own messages before Failure is
                    // returned.
                    if (strFileType.Length == 0)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON_WEBAPI, (int)CEnumerator.CMN_WEBAPI_MsgRetriverReg.FILE_TYPE_IS_INVALID));
                        blnRowValid = false;
                    }
                }
                else
                {
                    strExt = Path.GetExtension(strFileName);
                }

                // Validate the file we are mapping from:
                if (intFileId > 0)
                {
                    // The query parameters, in order, are the order id, the file name and the IDOC
                    // id. An order id that is not positive is sent as "-2". For example, ORDER_ID
                    // 0 gives the parameters "-2", FILE_NAME and IDOC_ID.
                    oParms = new List<string>();
                    if (intOrderId > 0)
                    {
                        oParms.Add(intOrderId.ToString());
                    }
                    else
                    {
                        oParms.Add("-2");
                    }
                    oParms.Add(strFileName);
                    oParms.Add(intIDOCId.ToString());

                    strSQL = CSQLManager.GetSQL(CEnumerator.Modules.COMMON_WEBAPI, (int)CEnumerator.CMN_WEBAPI_SQLBankReg.PR_TO_FROM_FILE_ID_EXISTS_IN_OTHER_PROJECTS_FOR_FILE_NAME, oParms);

                    oDs = new DataSet();
                    oDs = oDBManager.GetData(strSQL, false);

                    if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                    {
                        // The first column of the first row is read as a count. Any value above
                        // zero adds FILE_ID_EXISTS_IN_OTHER_PROJECTS_FOR_FILE_NAME and marks the
                        // row invalid, but it does not stop validation.
                        int.TryParse(oDs.Tables[0].Rows[0][0].ToString(), out intCount);
                        if (intCount > 0)
                        {
                            lstMessageParms = new List<string>();
                            lstMessageParms.Add(strFileName);
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON_WEBAPI, (int)CEnumerator.CMN_WEBAPI_MsgRetriverReg.FILE_ID_EXISTS_IN_OTHER_PROJECTS_FOR_FILE_NAME, lstMessageParms));
                            blnRowValid = false;
                        }
                    }
                }

                // Now check the links file just like above
                if (intXFileId > 0) // File ID > 0, it has priority over the filename with extension
                {
                    // The to-file side repeats the from-file lookup with PARENT_FILE_ID, and a
                    // missing file is again fatal.
                    oDt = null;
                    oDt = new DataTable();
                    oDt = this.GetFileProperties(intXFileId);

                    if (oDt == null || oDt.Rows.Count < 1)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON_WEBAPI, (int)CEnumerator.CMN_WEBAPI_MsgRetriverReg.UNABLE_TO_FIND_MATCHING_FILE));
                        return eReturnCode;
                    }

                    int.TryParse(oDt.Rows[0]["IDOC_ID"].ToString(), out intXIDOCId);

                    strXFileType = oDt.Rows[0]["FILE_TYPE"].ToString();
                    if (strXFileType.Length == 0)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON_WEBAPI, (int)CEnumerator.CMN_WEBAPI_MsgRetriverReg.FILE_TYPE_IS_INVALID));
                        blnRowValid = false;
                    }
                }
                else
                {
                    // When there is no to-file id, the type passed to IsFileLinkingEnabled is the
                    // extension of PARENT_FILE_NAME, with its leading dot. For example, "part.dwg"
                    // gives ".dwg", and a name without an extension gives an empty string.
                    strXFileType = Path.GetExtension(strXFileName);
                }

                // Linking must be enabled for this order and to-file type. Otherwise
                // NO_LINK_FILE_TYPES_FOR_ORDER is added with the type as its parameter, and the
                // row is marked invalid but validation continues.
                if (IsFileLinkingEnabled(intOrderId, strXFileType))
                {
                    if (intXFileId > 0)
                    {
                        // This is the same count query as for the from-file, now with the to-file
                        // name and its IDOC id. The to-side check runs only when linking is
                        // enabled.
                        oParms = new List<string>();
                        if (intOrderId > 0)
                        {
                            oParms.Add(intOrderId.ToString());
                        }
                        else
                        {
                            oParms.Add("-2");
                        }
                        oParms.Add(strXFileName);
                        oParms.Add(intXIDOCId.ToString());

                        strSQL = CSQLManager.GetSQL(CEnumerator.Modules.COMMON_WEBAPI, (int)CEnumerator.CMN_WEBAPI_SQLBankReg.PR_TO_FROM_FILE_ID_EXISTS_IN_OTHER_PROJECTS_FOR_FILE_NAME, oParms);

                        oDs = new DataSet();
                        oDs = oDBManager.GetData(strSQL, false);

                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDs.Tables[0].Rows[0][0].ToString(), out intCount);
                            if (intCount > 0)
                            {
                                lstMessageParms = new List<string>();
                                lstMessageParms.Add(strXFileName);
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON_WEBAPI, (int)CEnumerator.CMN_WEBAPI_MsgRetriverReg.FILE_ID_EXISTS_IN_OTHER_PROJECTS_FOR_FILE_NAME, lstMessageParms));
                                blnRowValid = false;
                            }
                        }
                    }
                }
                else
                {
                    lstMessageParms = new List<string>();
                    lstMessageParms.Add(strXFileType);
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON_WEBAPI, (int)CEnumerator.CMN_WEBAPI_MsgRetriverReg.NO_LINK_FILE_TYPES_FOR_ORDER, lstMessageParms));
                    blnRowValid = false;
                }


                // From file checks
                if (intFileId > 0)
                {
                    // The from-file's latest version is looked up by id, and FilterFields limits
                    // the selected columns to the four named. Because an id was supplied, finding
                    // no row here is fatal.
                    oParms = new List<string>();
                    oParms.Add(intFileId.ToString());

                    strSQL = CSQLManager.GetSQL(CEnumerator.Modules.COMMON_WEBAPI, (int)CEnumerator.CMN_WEBAPI_SQLBankReg.LATEST_INT_VERSION_GET_PROPERTIES_BY_FILEID, oParms);
                    strSQL = CSQLManager.FilterFields(strSQL, "IDOC_ID,INT_REV_NO,VERSION_NO,ORIGINAL_F_NAME");

                    oDsVers = new DataSet();
                    oDsVers = oDBManager.GetData(strSQL, false);

                    if (oDsVers == null || oDsVers.Tables.Count < 1 || oDsVers.Tables[0].Rows.Count < 1)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON_WEBAPI, (int)CEnumerator.CMN_WEBAPI_MsgRetriverReg.UNABLE_TO_FIND_MATCHING_FILE));
                        return eReturnCode;
                    }
                }
                else
                {
                    // When looking up by name, the parameters are the file name and then the order
                    // id (or "-2"), which is the reverse of the order used by the count query.
                    // Finding no row clears blnMap instead of failing.
                    oParms = new List<string>();
                    oParms.Add(strFileName);
                    if (intOrderId > 0)
                    {
                        oParms.Add(intOrderId.ToString());
                    }
                    else
                    {
                        oParms.Add("-2");
                    }

                    strSQL = CSQLManager.GetSQL(CEnumerator.Modules.COMMON_WEBAPI, (int)CEnumerator.CMN_WEBAPI_SQLBankReg.LATEST_INT_VERSION_GET_PROPERTIES_BY_FILENAME, oParms);
                    strSQL = CSQLManager.FilterFields(strSQL, "IDOC_ID,INT_REV_NO,VERSION_NO,ORIGINAL_F_NAME");

                    oDsVers = new DataSet();
                    oDsVers = oDBManager.GetData(strSQL, false);

                    if (oDsVers == null || oDsVers.Tables.Count < 1 || oDsVers.Tables[0].Rows.Count < 1)
                    {
                        blnMap = false;
                    }
                }

                // TO File Checks
                if (blnMap)
                {
                    // This block is reached only when the from-file's version row was found, so
                    // oDsVers is known to hold a row by the time the duplicate check reads it.
                    if (intXFileId > 0)
                    {
                        oParms = new List<string>();
                        oParms.Add(intXFileId.ToString());

                        strSQL = CSQLManager.GetSQL(CEnumerator.Modules.COMMON_WEBAPI, (int)CEnumerator.CMN_WEBAPI_SQLBankReg.LATEST_INT_VERSION_GET_PROPERTIES_BY_FILEID, oParms);
                        strSQL = CSQLManager.FilterFields(strSQL, "IDOC_ID,INT_REV_NO,VERSION_NO,ORIGINAL_F_NAME");

                        oDsMaxVer = new DataSet();
                        oDsMaxVer = oDBManager.GetData(strSQL, false);

                        if (oDsMaxVer == null || oDsMaxVer.Tables.Count < 1 || oDsMaxVer.Tables[0].Rows.Count < 1)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON_WEBAPI, (int)CEnumerator.CMN_WEBAPI_MsgRetriverReg.UNABLE_TO_FIND_MATCHING_FILE));
                            return eReturnCode;
                        }
                    }
                    else
                    {
                        oParms = new List<string>();
                        oParms.Add(strXFileName);
                        if (intOrderId > 0)
                        {
                            oParms.Add(intOrderId.ToString());
                        }
                        else
                        {
                            oParms.Add("-2");
                        }

                        strSQL = CSQLManager.GetSQL(CEnumerator.Modules.COMMON_WEBAPI, (int)CEnumerator.CMN_WEBAPI_SQLBankReg.LATEST_INT_VERSION_GET_PROPERTIES_BY_FILENAME, oParms);
                        // This field list omits ORIGINAL_F_NAME, which is harmless here because
                        // the duplicate check reads only IDOC_ID, INT_REV_NO and VERSION_NO from
                        // oDsMaxVer.
                        strSQL = CSQLManager.FilterFields(strSQL, "IDOC_ID,INT_REV_NO,VERSION_NO");

                        oDsMaxVer = new DataSet();
                        oDsMaxVer = oDBManager.GetData(strSQL, false);

                        if (oDsMaxVer == null || oDsMaxVer.Tables.Count < 1 || oDsMaxVer.Tables[0].Rows.Count < 1)
                        {
                            blnMap = false;
                        }
                    }
                }

                // Check for pre-existence of combination
                if (blnMap)
                {
                    // Six equality filters are built: the from-file's IDOC_ID, INT_REV_NO and
                    // VERSION_NO, and the to-file's values under the X_ names. These filters
                    // identify one exact version-to-version link.
                    oDsPropRow = new DataSet();
                    CSQLManager.MakeParm(ref oDsPropRow, "IDOC_ID", CEnumerator.DBManager.DataTypes.Number, oDsVers.Tables[0].Rows[0]["IDOC_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDsPropRow, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Number, oDsVers.Tables[0].Rows[0]["INT_REV_NO"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDsPropRow, "VERSION_NO", CEnumerator.DBManager.DataTypes.Number, oDsVers.Tables[0].Rows[0]["VERSION_NO"].ToString(), CEnumerator.DBManager.DBOperators.Equals);

                    CSQLManager.MakeParm(ref oDsPropRow, "X_IDOC_ID", CEnumerator.DBManager.DataTypes.Number, oDsMaxVer.Tables[0].Rows[0]["IDOC_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDsPropRow, "X_INT_REV_NO", CEnumerator.DBManager.DataTypes.Number, oDsMaxVer.Tables[0].Rows[0]["INT_REV_NO"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDsPropRow, "X_VERSION_NO", CEnumerator.DBManager.DataTypes.Number, oDsMaxVer.Tables[0].Rows[0]["VERSION_NO"].ToString(), CEnumerator.DBManager.DBOperators.Equals);

                    // A count above zero means this exact pair of versions is already linked.
                    // FILE_LINKAGE_EXISTS is then added with both file names, and validation fails
                    // at once.
                    if (oDBManager.GetRowCount("DOC_INFO_LINKS_VERSIONS", "IDOC_ID", oDsPropRow) > 0)
                    {
                        lstMessageParms = new List<string>();
                        lstMessageParms.Add(strFileName);
                        lstMessageParms.Add(strXFileName);
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON_WEBAPI, (int)CEnumerator.CMN_WEBAPI_MsgRetriverReg.FILE_LINKAGE_EXISTS, lstMessageParms));
                        return eReturnCode;
                    }
                }

                // This line is reached when no fatal check returned early. Success then depends
                // only on blnRowValid, so a cleared blnMap alone does not cause Failure.
                if (blnRowValid)
                {
                    eReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                lstMessageParms = new List<string>();
                lstMessageParms.Add(ex.Message);
                // An exception anywhere in the try block leaves eReturnCode as Failure, and the
                // exception text is reported as the only parameter of UNEXPECTED_ERROR.
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON_WEBAPI,
                                           (int)CEnumerator.CMN_WEBAPI_MsgRetriverReg.UNEXPECTED_ERROR, lstMessageParms));
            }
            finally
            {
                //Stop Diagnostics
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Off);
                // The locals are released after diagnostics are switched off. Nothing in this
                // method is disposed, and no results are handed back except the return code and
                // the baton's messages.
                oDiagnostics = null;
                oDBManager = null;
                oDt = null;
                lstMessageParms = null;
                oParms = null;
                oDsVers = null;
                oDsMaxVer = null;
                oDsPropRow = null;
            }
            return eReturnCode;
        }
        #endregion Private Methods
    }
}
