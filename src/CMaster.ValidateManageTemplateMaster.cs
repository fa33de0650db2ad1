/*
 * Validates a template master request before it is saved, and returns Success only when every
 * check passes. Each failed check adds an error message to moBaton.Messages and clears IsSuccess,
 * so the caller gets all the errors from one call. Three cases return early with UnExpectedResult:
 * a missing or unknown category, and a failed security check for a non-admin user. For edit
 * operations, the header checks fill in the stored category and the template ID, which the later
 * checks depend on. The detail checks match each row against property lists loaded once from the
 * database, plus lookups for workflow, team and group references.
 */
using System;
using System.Linq;
using Wrench_MessageBank;
using Wrench_Shared;

namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary>
        /// Checks the header first (category, ID, access rights, name, file details), then each
        /// detail row, then rules that apply only to delete or modify. Returns Success or
        /// UnExpectedResult; a thrown exception is reported as message 1 and ends in
        /// UnExpectedResult.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageTemplateMaster(Wrench_DataContract.Master.TemplateMaster oTemplateMaster)
        {
            // Starts as the failure code, so any path that does not reach the IsSuccess test
            // returns UnExpectedResult: the early returns, the security returns and the catch
            // block.
            CEnumerator.ReturnCode returnCode = CEnumerator.ReturnCode.UnExpectedResult;
            // Every helper gets the same moBaton by ref, so the messages they add go to the
            // collection this method fills.
            Wrench_Utilities.CDiagnostics oWrenchDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
            Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            CDocument oDocument = new CDocument(ref moBaton);
            System.Data.DataTable dLayoutTable = null;
            System.Data.DataSet oParams = new System.Data.DataSet();
            System.Data.DataSet oPropertiesDS = new System.Data.DataSet();
            System.Data.DataSet oCustomPropertiesDS = new System.Data.DataSet();
            System.Data.DataSet oData = new System.Data.DataSet();
            System.Data.DataRow[] oPropertyRows = null;
            System.Collections.Generic.List<string> oParamArray = null;
            System.Collections.Generic.List<string> oParam = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<string> sLayoutParams = null;
            // Collects the result of all the checks. Checks keep running after a failure so that
            // every error is reported, not just the first.
            bool IsSuccess = true;
            // Stays -1 for Add requests. The duplicate-name query below uses it with NotEqualto,
            // so on Add no existing row is excluded.
            int iTemplateID = -1;
            int iCategoryID = -1;

            try
            {
                // Opens the diagnosis scope. The finally block closes it with the UnAuthorized
                // trigger, so it is closed on every exit path, including the early returns.
                oWrenchDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Authorized);
                //now validate categogory as null
                if (oTemplateMaster.templateHeader == null || oTemplateMaster.templateHeader.TEMPLATE_CATEGORY_ID == null || !Enum.IsDefined(typeof(CEnumerator.Masters.TemplateCategories), (int)oTemplateMaster.templateHeader.TEMPLATE_CATEGORY_ID))
                {
                    // Covers a null header, a null category or a category value that is not
                    // defined in TemplateCategories. This return skips every other check, since
                    // the checks below read the header without guarding against null.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 2, null), CMsgManager.EMPTY_SPACE, CMsgManager.INVALID_INT, CMsgManager.INVALID_INT, CMsgManager.NULL_STR, 1, null, CEnumerator.MessageType.Error, null);
                    return CEnumerator.ReturnCode.UnExpectedResult;
                }

                // Every operation except Add needs an existing template ID, because the stored row
                // is looked up by that ID.
                if (oTemplateMaster.templateHeader.OPERATION_ID != (int)CEnumerator.DBOperation.Add)
                {
                    // Null and 0 are both treated as missing. This check does not return, so the
                    // later checks still run, with iTemplateID left at -1.
                    if (oTemplateMaster.templateHeader.TEMPLATE_ID == null || oTemplateMaster.templateHeader.TEMPLATE_ID == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 413, null), CMsgManager.EMPTY_SPACE, CMsgManager.INVALID_INT, CMsgManager.INVALID_INT, CMsgManager.NULL_STR, 1, null, CEnumerator.MessageType.Error, null);
                        IsSuccess = false;
                    }
                    else
                    {
                        oParams = new System.Data.DataSet();
                        // Builds a TEMPLATE_ID equality filter, so the category can be read from
                        // the stored header row.
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oParams, "TEMPLATE_ID", CEnumerator.DBManager.DataTypes.Int, oTemplateMaster.templateHeader.TEMPLATE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                        if (oDBManager.GetFieldValue("TEMPLATE_HEADER", "TEMPLATE_CATEGORY_ID", ref iCategoryID, oParams) != CEnumerator.ReturnCode.Success)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 413, null), CMsgManager.EMPTY_SPACE, CMsgManager.INVALID_INT, CMsgManager.INVALID_INT, CMsgManager.NULL_STR, 1, null, CEnumerator.MessageType.Error, null);
                            IsSuccess = false;
                        }
                        // Replaces the category sent by the caller with the value read from
                        // TEMPLATE_HEADER. The security and category checks below then go by the
                        // stored category, not by what the request claims.
                        oTemplateMaster.templateHeader.TEMPLATE_CATEGORY_ID = iCategoryID;
                        // Saved for the duplicate-name check, so the template's own row is not
                        // counted as a duplicate of itself.
                        iTemplateID = oTemplateMaster.templateHeader.TEMPLATE_ID.Value;
                    }
                }

                // now check to see if only system admin is trying to update this particular type of template  
                if (!oTools.IsAdminUser(moBaton.msLoginName))
                {
                    // Business process templates require the Admin level of
                    // ManageBusinessProcessTemplate, whatever the operation.
                    if (oTemplateMaster.templateHeader.TEMPLATE_CATEGORY_ID == (int)CEnumerator.Masters.TemplateCategories.Bizprocess)
                    {
                        if (oSecurity.CheckSecurity(CEnumerator.Objects.Master, (int)CEnumerator.Masters.Security.ManageBusinessProcessTemplate, CEnumerator.Masters.Security.Admin, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Yes)
                        {
                            // Returns UnExpectedResult at once, without adding a message in this
                            // method and without running the remaining checks.
                            return returnCode;
                        }
                    }
                    else if (oTemplateMaster.templateHeader.TEMPLATE_CATEGORY_ID == (int)CEnumerator.Masters.TemplateCategories.Report)
                    {
                        // For report templates, the OPERATION_ID value is cast to the Security
                        // enum and used as the access level to check. The access needed therefore
                        // follows the requested operation. A null OPERATION_ID throws at .Value
                        // and ends in the catch block.
                        if (oSecurity.CheckSecurity(CEnumerator.Objects.Master, (int)CEnumerator.Masters.Security.ManageReportTemplate, (CEnumerator.Masters.Security)oTemplateMaster.templateHeader.OPERATION_ID.Value, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Yes)
                        {
                            return returnCode;
                        }
                    }
                }

                // check for template name while adding//
                if (oTemplateMaster.templateHeader.OPERATION_ID == (int)CEnumerator.DBOperation.Add)
                {
                    // On Add, a template name is required; both null and an empty string are
                    // rejected with message 348.
                    if (oTemplateMaster.templateHeader.TEMPLATE_NAME == null || oTemplateMaster.templateHeader.TEMPLATE_NAME.Length == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 348, null), CMsgManager.EMPTY_SPACE, CMsgManager.INVALID_INT, CMsgManager.INVALID_INT, CMsgManager.NULL_STR, 1, null, CEnumerator.MessageType.Error, null);
                        IsSuccess = false;
                    }
                }
                // On Modify, only an explicitly empty name is rejected. A null name passes this
                // check and also skips the duplicate-name check below.
                if (oTemplateMaster.templateHeader.OPERATION_ID == (int)CEnumerator.DBOperation.Modify && oTemplateMaster.templateHeader.TEMPLATE_NAME == string.Empty)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 348, null), CMsgManager.EMPTY_SPACE, CMsgManager.INVALID_INT, CMsgManager.INVALID_INT, CMsgManager.NULL_STR, 1, null, CEnumerator.MessageType.Error, null);
                    IsSuccess = false;
                }


                // Checks any non-empty name for uniqueness, whatever the operation.
                if (oTemplateMaster.templateHeader.TEMPLATE_NAME != null && oTemplateMaster.templateHeader.TEMPLATE_NAME.Length > 0)
                {
                    oParams = new System.Data.DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oParams, "TEMPLATE_NAME", CEnumerator.DBManager.DataTypes.Text, oTemplateMaster.templateHeader.TEMPLATE_NAME, CEnumerator.DBManager.DBOperators.Equalto);
                    // Excludes the template's own row. For example, modifying template 15 to a
                    // name it already has counts 0 other rows; on Add, iTemplateID is -1, so every
                    // row with that name is counted.
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oParams, "TEMPLATE_ID", CEnumerator.DBManager.DataTypes.Int, iTemplateID.ToString(), CEnumerator.DBManager.DBOperators.NotEqualto);
                    // One or more other templates with this name is a duplicate, reported as
                    // message 370.
                    if (oDBManager.GetRowCount("TEMPLATE_HEADER", "TEMPLATE_ID", oParams) > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 370, null), CMsgManager.EMPTY_SPACE, CMsgManager.INVALID_INT, CMsgManager.INVALID_INT, CMsgManager.NULL_STR, 1, null, CEnumerator.MessageType.Error, null);
                        IsSuccess = false;
                    }
                }
                // The file and naming-logic checks apply only to Add and Modify, not to Delete or
                // other operations.
                if (oTemplateMaster.templateHeader.OPERATION_ID == (int)CEnumerator.DBOperation.Add || oTemplateMaster.templateHeader.OPERATION_ID == (int)CEnumerator.DBOperation.Modify)
                {
                    //validate Payload file name and other details //
                    if (oTemplateMaster.templateHeader.SAVE_WITHOUT_PHYSICALFILE == null || oTemplateMaster.templateHeader.SAVE_WITHOUT_PHYSICALFILE == 0)
                    {
                        if (oTemplateMaster.templateHeader.TEMPLATE_FILE_TYPE != null && oTemplateMaster.templateHeader.TEMPLATE_FILE_TYPE.Length > 0)
                        {
                            oParams = new System.Data.DataSet();
                            // The file type must appear in FILE_EXTETION of
                            // MAPPING_FILE_EXTENTIONS. The column and table names are spelled as
                            // they are in the database.
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oParams, "FILE_EXTETION", CEnumerator.DBManager.DataTypes.Text, oTemplateMaster.templateHeader.TEMPLATE_FILE_TYPE, CEnumerator.DBManager.DBOperators.Equalto);
                            if (oDBManager.GetRowCount("MAPPING_FILE_EXTENTIONS", "FILE_EXTETION", oParams) < 1)
                            {
                                oParam = new System.Collections.Generic.List<string>();
                                oParam.Add(oTemplateMaster.templateHeader.TEMPLATE_FILE_TYPE);
                                // Message 96 is given the rejected extension as its parameter, so
                                // the error names the type the caller sent.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 96, oParam), CMsgManager.EMPTY_SPACE, CMsgManager.INVALID_INT, CMsgManager.INVALID_INT, CMsgManager.NULL_STR, 1, null, CEnumerator.MessageType.Error, null);
                                IsSuccess = false;
                            }
                        }
                        else
                        {
                            // A missing file type is reported as message 227, separately from an
                            // unknown one.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 227, null), CMsgManager.EMPTY_SPACE, CMsgManager.INVALID_INT, CMsgManager.INVALID_INT, CMsgManager.NULL_STR, 1, null, CEnumerator.MessageType.Error, null);
                            IsSuccess = false;
                        }

                        if (oTemplateMaster.templateHeader.TEMPLATE_FILE_URL != null && oTemplateMaster.templateHeader.TEMPLATE_FILE_URL.Length > 0)
                        {
                            // A file URL without a file name is rejected with message 349. A
                            // missing URL is not checked here.
                            if (oTemplateMaster.templateHeader.TEMPLATE_FILE_NAME == null || oTemplateMaster.templateHeader.TEMPLATE_FILE_NAME.Length == 0)
                            {
                                IsSuccess = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 349, null), CMsgManager.EMPTY_SPACE, CMsgManager.INVALID_INT, CMsgManager.INVALID_INT, CMsgManager.NULL_STR, 1, null, CEnumerator.MessageType.Error, null);

                            }
                        }
                        if (oTemplateMaster.templateHeader.HTML_FILE_ID != null)
                        {
                            // The layout file must resolve to at least one row of file properties;
                            // a null table or an empty table both count as not found.
                            dLayoutTable = oDocument.GetFileProperties((int)oTemplateMaster.templateHeader.HTML_FILE_ID);
                            if (dLayoutTable == null || dLayoutTable.Rows.Count == 0)
                            {
                                IsSuccess = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 419, null), CMsgManager.EMPTY_SPACE, CMsgManager.INVALID_INT, CMsgManager.INVALID_INT, CMsgManager.NULL_STR, 1, null, CEnumerator.MessageType.Error, null);

                            }
                        }
                    }

                    // Only null, 0 and 1 are accepted. For example, a value of 2 is reported as
                    // message 307.
                    if (oTemplateMaster.templateHeader.FILE_NAMING_LOGIC != null && oTemplateMaster.templateHeader.FILE_NAMING_LOGIC != 0 && oTemplateMaster.templateHeader.FILE_NAMING_LOGIC != 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 307, null), CMsgManager.EMPTY_SPACE, CMsgManager.INVALID_INT, CMsgManager.INVALID_INT, CMsgManager.NULL_STR, 1, null, CEnumerator.MessageType.Error, null);
                        IsSuccess = false;
                    }
                }
                //Validate TEMPLATE_DETAILS properties 
                if (oTemplateMaster.templateDetails != null && oTemplateMaster.templateDetails.Count > 0)
                {
                    sLayoutParams = new System.Collections.Generic.List<string>();
                    CUtility oUtility = new CUtility(ref moBaton);
                    sLayoutParams.Add(oTools.GetLanguageSpecificField("DISPLAY_FIELD_NAME"));
                    // Loads the search property list once for the whole detail loop. The
                    // language-specific display field name is passed into SQL 150 as its
                    // parameter.
                    oPropertiesDS = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.Master, 150, sLayoutParams), false);
                    if (oPropertiesDS == null)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 420, null), CMsgManager.EMPTY_SPACE, CMsgManager.INVALID_INT, CMsgManager.INVALID_INT, CMsgManager.NULL_STR, 1, null, CEnumerator.MessageType.Error, null);
                        IsSuccess = false;
                    }
                    // Loads the custom property list once, so the loop can match CHAR_ID and
                    // CLASS_ID pairs in memory.
                    oCustomPropertiesDS = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.Master, 151), false);
                    if (oCustomPropertiesDS == null)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 421, null), CMsgManager.EMPTY_SPACE, CMsgManager.INVALID_INT, CMsgManager.INVALID_INT, CMsgManager.NULL_STR, 1, null, CEnumerator.MessageType.Error, null);
                        IsSuccess = false;
                    }


                    for (int iCount = 0; iCount < oTemplateMaster.templateDetails.Count; iCount++)
                    {
                        // Rows marked for deletion skip the property and reference checks, since
                        // they will not remain in the template.
                        if (oTemplateMaster.templateDetails[iCount].OPERATION_ID != (int)CEnumerator.DBOperation.Delete)
                        {
                            if (oTemplateMaster.templateDetails[iCount].PROPERTY_TYPE == (int)Wrench_Shared.CEnumerator.PropertyTypes.SEARCH)
                            {
                                // Builds a DataTable filter expression. For example, PROPERTY_ID
                                // 42 gives "PROPERTY_ID = 42", which is matched against the loaded
                                // search properties.
                                oPropertyRows = oPropertiesDS.Tables[0].Select("PROPERTY_ID = " + oTemplateMaster.templateDetails[iCount].PROPERTY_ID.ToString());
                                if (oPropertyRows.Length < 1)
                                {
                                    oParamArray = new System.Collections.Generic.List<string>();
                                    // The parameter names the property ID that was not found, such
                                    // as "Property Field (42)".
                                    oParamArray.Add("Property Field (" + oTemplateMaster.templateDetails[iCount].PROPERTY_ID.ToString() + ")");
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 18, oParamArray), CMsgManager.EMPTY_SPACE, CMsgManager.INVALID_INT, CMsgManager.INVALID_INT, CMsgManager.NULL_STR, 1, null, CEnumerator.MessageType.Error, null);
                                    IsSuccess = false;
                                }
                                if (oTemplateMaster.templateDetails[iCount].templateMoreInfo != null)
                                {
                                    // A workflow ID needs a stage ID, and the WF_ID and STAGE_ID
                                    // pair must exist together in WF_STAGE_DET. A missing stage is
                                    // reported as message 486.
                                    if (oTemplateMaster.templateDetails[iCount].templateMoreInfo.WF_ID != null)
                                    {
                                        if (oTemplateMaster.templateDetails[iCount].templateMoreInfo.STAGE_ID != null)
                                        {
                                            oParams = new System.Data.DataSet();
                                            Wrench_SQLBank.CSQLManager.MakeParm(ref oParams, "WF_ID", CEnumerator.DBManager.DataTypes.Int, oTemplateMaster.templateDetails[iCount].templateMoreInfo.WF_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                                            Wrench_SQLBank.CSQLManager.MakeParm(ref oParams, "STAGE_ID", CEnumerator.DBManager.DataTypes.Int, oTemplateMaster.templateDetails[iCount].templateMoreInfo.STAGE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                                            if (oDBManager.GetRowCount("WF_STAGE_DET", "WF_ID", oParams) < 1)
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 422, null), CMsgManager.EMPTY_SPACE, CMsgManager.INVALID_INT, CMsgManager.INVALID_INT, CMsgManager.NULL_STR, 1, null, CEnumerator.MessageType.Error, null);
                                                IsSuccess = false;
                                            }
                                        }
                                        else
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 486, null), CMsgManager.EMPTY_SPACE, CMsgManager.INVALID_INT, CMsgManager.INVALID_INT, CMsgManager.NULL_STR, 1, null, CEnumerator.MessageType.Error, null);
                                            IsSuccess = false;
                                        }
                                    }
                                    // The same pairing rule for teams: WF_TEAM_ID with STAGE_ID
                                    // must exist in WF_TEAM_STAGE_DET, and a missing stage is
                                    // again message 486.
                                    if (oTemplateMaster.templateDetails[iCount].templateMoreInfo.WF_TEAM_ID != null)
                                    {
                                        if (oTemplateMaster.templateDetails[iCount].templateMoreInfo.STAGE_ID != null)
                                        {
                                            oParams = new System.Data.DataSet();
                                            Wrench_SQLBank.CSQLManager.MakeParm(ref oParams, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Int, oTemplateMaster.templateDetails[iCount].templateMoreInfo.WF_TEAM_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                                            Wrench_SQLBank.CSQLManager.MakeParm(ref oParams, "STAGE_ID", CEnumerator.DBManager.DataTypes.Int, oTemplateMaster.templateDetails[iCount].templateMoreInfo.STAGE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                                            if (oDBManager.GetRowCount("WF_TEAM_STAGE_DET", "WF_TEAM_ID", oParams) < 1)
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 422, null), CMsgManager.EMPTY_SPACE, CMsgManager.INVALID_INT, CMsgManager.INVALID_INT, CMsgManager.NULL_STR, 1, null, CEnumerator.MessageType.Error, null);
                                                IsSuccess = false;
                                            }
                                        }
                                        else
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 486, null), CMsgManager.EMPTY_SPACE, CMsgManager.INVALID_INT, CMsgManager.INVALID_INT, CMsgManager.NULL_STR, 1, null, CEnumerator.MessageType.Error, null);
                                            IsSuccess = false;
                                        }
                                    }
                                    // A group code, if given, must exist in USER_GROUP_MSTR. This
                                    // check does not depend on the stage.
                                    if (oTemplateMaster.templateDetails[iCount].templateMoreInfo.GROUP_CODE != null)
                                    {
                                        oParams = new System.Data.DataSet();
                                        Wrench_SQLBank.CSQLManager.MakeParm(ref oParams, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Int, oTemplateMaster.templateDetails[iCount].templateMoreInfo.GROUP_CODE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                                        if (oDBManager.GetRowCount("USER_GROUP_MSTR", "GROUP_CODE", oParams) < 1)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 250, null), CMsgManager.EMPTY_SPACE, CMsgManager.INVALID_INT, CMsgManager.INVALID_INT, CMsgManager.NULL_STR, 1, null, CEnumerator.MessageType.Error, null);
                                            IsSuccess = false;
                                        }
                                    }
                                }
                                else if (oPropertyRows != null && oPropertyRows.Length > 0 && Convert.ToInt32(oPropertyRows[0]["OBJECT"].ToString()) == (int)CEnumerator.Objects.Vendor)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 486, null), CMsgManager.EMPTY_SPACE, CMsgManager.INVALID_INT, CMsgManager.INVALID_INT, CMsgManager.NULL_STR, 1, null, CEnumerator.MessageType.Error, null);
                                    IsSuccess = false;
                                }
                            }
                            else if (oTemplateMaster.templateDetails[iCount].PROPERTY_TYPE == (int)Wrench_Shared.CEnumerator.PropertyTypes.CUSTOM)
                            {
                                // A custom property must match both its ID and the class in its
                                // details. For example, PROPERTY_ID 7 with CLASS_ID 3 gives the
                                // filter "CHAR_ID = 7 AND CLASS_ID = 3".
                                if (oCustomPropertiesDS.Tables[0].Select("CHAR_ID = " + oTemplateMaster.templateDetails[iCount].PROPERTY_ID.ToString() + " AND CLASS_ID = " + oTemplateMaster.templateDetails[iCount].templateMoreInfo.CLASS_ID.ToString()).Length < 1)
                                {
                                    oParamArray = new System.Collections.Generic.List<string>();
                                    oParamArray.Add("Custom Property Field (" + oTemplateMaster.templateDetails[iCount].PROPERTY_ID.ToString() + ")");
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 18, oParamArray), CMsgManager.EMPTY_SPACE, CMsgManager.INVALID_INT, CMsgManager.INVALID_INT, CMsgManager.NULL_STR, 1, null, CEnumerator.MessageType.Error, null);
                                    IsSuccess = false;
                                }
                            }
                        }
                    }

                    // Templates of any category other than business process need a placement for
                    // every detail row that is kept.
                    if (oTemplateMaster.templateHeader.TEMPLATE_CATEGORY_ID != (int)CEnumerator.Masters.TemplateCategories.Bizprocess)
                    {
                        if (oTemplateMaster.templateDetails != null && oTemplateMaster.templateDetails.Count > 0)
                        {
                            // Counts the non-deleted rows missing a CONTAINER or a LOCATION. One
                            // such row is enough to report message 351 once for the whole
                            // template.
                            if (oTemplateMaster.templateDetails.Where(x => x.OPERATION_ID != (int)CEnumerator.DBOperation.Delete && (x.CONTAINER == null || x.LOCATION == null)).Count() > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 351, null), CMsgManager.EMPTY_SPACE, CMsgManager.INVALID_INT, CMsgManager.INVALID_INT, CMsgManager.NULL_STR, 1, null, CEnumerator.MessageType.Error, null);
                                IsSuccess = false;
                            }
                        }
                    }
                }
                // A business process template cannot be deleted while SQL 272, run with this
                // template ID, still returns rows. Message 226 is reported in that case.
                if (oTemplateMaster.templateHeader.TEMPLATE_CATEGORY_ID == (int)CEnumerator.Masters.TemplateCategories.Bizprocess && oTemplateMaster.templateHeader.OPERATION_ID == (int)CEnumerator.DBOperation.Delete)
                {
                    sLayoutParams = new System.Collections.Generic.List<string>();
                    sLayoutParams.Add(oTemplateMaster.templateHeader.TEMPLATE_ID.ToString());
                    oData = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.Master, 272, sLayoutParams), false);
                    if (oData != null && oData.Tables.Count > 0 && oData.Tables[0].Rows.Count > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 226, null), CMsgManager.EMPTY_SPACE, CMsgManager.INVALID_INT, CMsgManager.INVALID_INT, CMsgManager.NULL_STR, 1, null, CEnumerator.MessageType.Error, null);
                        IsSuccess = false;
                    }

                }
                // Applies only when a pre-qualification business process template is modified.
                if (oTemplateMaster.templateHeader.TEMPLATE_CATEGORY_ID == (int)CEnumerator.Masters.TemplateCategories.Bizprocess && oTemplateMaster.templateHeader.OBJECT_TYPE == (int)CEnumerator.Objects.PreQualificaton && oTemplateMaster.templateHeader.OPERATION_ID == (int)CEnumerator.DBOperation.Modify)
                {
                    oParams = new System.Data.DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oParams, "TEMPLATE_ID", CEnumerator.DBManager.DataTypes.Int, oTemplateMaster.templateHeader.TEMPLATE_ID.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                    // Counts VENDOR_PREQUALIFICATION_HDR rows for this template whose STATUS is
                    // not Active. Any such row blocks the change with message 236.
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oParams, "STATUS", CEnumerator.DBManager.DataTypes.Int, ((int)Wrench_Shared.CEnumerator.PreQualificationStatus.Active).ToString(), CEnumerator.DBManager.DBOperators.NotEqualto);
                    if (oDBManager.GetRowCount("VENDOR_PREQUALIFICATION_HDR", "PREQUALIFICATION_ID", oParams) > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 236, null), CMsgManager.EMPTY_SPACE, CMsgManager.INVALID_INT, CMsgManager.INVALID_INT, CMsgManager.NULL_STR, 1, null, CEnumerator.MessageType.Error, null);
                        IsSuccess = false;
                    }
                }
                // Success is set only when none of the checks above cleared IsSuccess; otherwise
                // the initial UnExpectedResult is returned.
                if(IsSuccess)
                {
                    returnCode = CEnumerator.ReturnCode.Success;
                }
                return returnCode;
            }
            catch (Exception ex)
            {
                oParam = new System.Collections.Generic.List<string>();
                oParam.Add(ex.Message);
                // The exception text is passed as the parameter of message 1. returnCode keeps its
                // failure value, so the method returns UnExpectedResult after the finally block
                // runs.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 1, oParam), CMsgManager.EMPTY_SPACE, CMsgManager.INVALID_INT, CMsgManager.INVALID_INT, CMsgManager.NULL_STR, 1, null, CEnumerator.MessageType.Error, null);
            }
            finally
            {
                // Closes the diagnosis scope opened at the start. This runs on every exit: normal
                // returns, early returns and exceptions.
                oWrenchDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.UnAuthorized);
                oWrenchDiag = null;
                oDBManager = null;
                oTools = null;
                oParam = null;
                oCustomPropertiesDS = null;
                oPropertiesDS = null;
                oParams = null;
                oDocument = null;
                oData = null;
                sLayoutParams = null;
            }
            // Reached only after the catch block handles an exception; every path through the try
            // block returns before this line.
            return returnCode;
        }
    }
}
