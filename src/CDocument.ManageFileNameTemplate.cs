/*
 * Saves file name templates: a header row with a name, a type and generated rule text, plus
 * numbered detail rows that each point to a property, a table column or a separator.
 * ManageFileNameTemplate first calls ValidateManageFileNameTemplate, then builds one ordered list
 * of SQL statements based on the header's OPERATION_ID, and runs that list with a single
 * ExecuteSQL call at the end. For Delete it queues two statements keyed by the template id; for
 * Add it takes a new id from GetNextId and queues a header insert; for any operation, detail rows
 * marked Persist are queued after these. Both methods share moBaton, which they pass by ref to
 * every helper and use to collect error messages. Both return a ReturnCode that starts as Failed
 * and is set to Success only after every step has passed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Steps run in a fixed order: argument check, validation, SQL building, then execution.
        /// Every early return leaves rc at Failed, and no queued statement runs unless execution is
        /// reached. Each statement is added to laSql, so header and delete statements always come
        /// before the detail statements in the list handed to ExecuteSQL.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode ManageFileNameTemplate(Wrench_DataContract.Document.FileTemplate oFileTemplate)
        {
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDB;
            Wrench_FileManager.CFileManager oFileMgr;
            Wrench_Utilities.CTools oTools;
            // Starting at Failed means each early return and each caught exception report failure
            // without setting rc again; only the last step of the try block sets Success.
            Wrench_Shared.CEnumerator.ReturnCode rc = Wrench_Shared.CEnumerator.ReturnCode.Failed;

            DataSet oDataSet = new DataSet();
            DataSet loDataSet = null;
            List<string> laColumnNames = new List<string>();
            string lsSqlId = string.Empty;
            string lsSql = string.Empty;
            List<string> laSql = null;
            string lsRule_text = string.Empty;
            int liFile_Name_Template_Id = 0;
            List<Wrench_DataContract.Document.fileTemplateDetails> liFileTemplateDetails = null;
            string loFilterCriteria = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);
                oDB = new Wrench_Utilities.CDBManager(ref moBaton);
                oFileMgr = new Wrench_FileManager.CFileManager(ref moBaton);
                oTools = new Wrench_Utilities.CTools(ref moBaton);
                // laSql collects statements across the delete, add and detail branches in the
                // order they are built, so the database sees them in that same order.
                laSql = new List<string>();

                //validate data passed
                if (oFileTemplate == null)
                {
                    // A null request is rejected here with an invalid parameter message, before
                    // validation runs.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Document_BizLogic, (int)Wrench_Shared.CEnumerator.MessageCode.E_InvalidFunctionParameter,
                                null, (int)Wrench_Shared.CEnumerator.LanguageTypes.English), "", -1, -1, "",
                                (int)Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failed, null);
                    return rc;
                }

                //validate based on operation
                if (ValidateManageFileNameTemplate(oFileTemplate) == Wrench_Shared.CEnumerator.ReturnCode.Failed)
                {
                    // ValidateManageFileNameTemplate has already put its own message on moBaton,
                    // so only Failed is returned here.
                    return rc;
                }

                //generate SQLs
                //delete file name template config
                if (oFileTemplate.fileTemplateHeader.OPERATION_ID.Value == (int)Wrench_Shared.CEnumerator.Document.Operations.Delete)
                {
                    if (oFileTemplate.fileTemplateHeader != null)
                    {
                        laColumnNames = new List<string>();
                        laColumnNames.Add(oFileTemplate.fileTemplateHeader.FILE_NAME_TEMPLATE_ID.ToString());
                        // Both bank statements take the template id as their only substitution
                        // value and are queued in this order; any detail rows marked Persist are
                        // still appended after them further down.
                        laSql.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Document_BizLogic, 2085, laColumnNames));
                        laSql.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Document_BizLogic, 2084, laColumnNames));
                    }
                }

                //add file name template config
                if (oFileTemplate.fileTemplateHeader.OPERATION_ID.Value == (int)Wrench_Shared.CEnumerator.Document.Operations.Add)
                {
                    if (oFileTemplate.fileTemplateHeader != null)
                    {
                        // A new id is drawn only for Add; every other operation reuses the id sent
                        // in the header, read further down. The same value is then used by the
                        // header insert and by every detail row.
                        liFile_Name_Template_Id = GetNextId(Wrench_Shared.CEnumerator.Document.Identifiers.File_Name_Template_Id, 1);

                        //generate the rule text based on the details
                        if (oFileTemplate.fileTemplateDetails != null && GenerateRuleTextForFileTemplate(oFileTemplate, ref lsRule_text) == Wrench_Shared.CEnumerator.ReturnCode.Failed)
                        {
                            // GenerateRuleTextForFileTemplate is called only when details are
                            // non-null, so a template without details gets no rule text. If it
                            // fails, the method returns before the header statement is queued, so
                            // no statement is executed.
                            return rc;
                        }

                        //file template header
                        oDataSet = new DataSet();
                        // The header row is described as a DataSet of column parameters; each
                        // MakeParm call adds one column with its type and value, and GetSQL then
                        // builds the statement for FILE_NAME_TEMPLATE_HEADER from that set.
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSet, "FILE_NAME_TEMPLATE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Numeric, liFile_Name_Template_Id.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSet, "FILE_NAME_TEMPLATE_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.Char, oFileTemplate.fileTemplateHeader.FILE_NAME_TEMPLATE_NAME, Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSet, "FILE_NAME_TEMPLATE_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Numeric, oFileTemplate.fileTemplateHeader.FILE_NAME_TEMPLATE_TYPE.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                        // RULE_TEXT is added only when text was produced. With null details
                        // lsRule_text stays empty, so the column is left out of the statement.
                        if (lsRule_text.Length > 0)
                        {
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSet, "RULE_TEXT", Wrench_Shared.CEnumerator.DBManager.DataTypes.Char, lsRule_text.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                        }
                        // The header statement is queued before any detail statement, so in the
                        // executed list the header row comes ahead of the rows that carry its id.
                        laSql.Add(Wrench_SQLBank.CSQLManager.GetSQL("FILE_NAME_TEMPLATE_HEADER", oDataSet));
                    }
                }
                if (oFileTemplate.fileTemplateHeader.OPERATION_ID.Value != (int)Wrench_Shared.CEnumerator.Document.Operations.Add)
                {
                    // For Delete and any other non-Add operation, detail rows are keyed by the id
                    // already on the header.
                    liFile_Name_Template_Id = Convert.ToInt32(oFileTemplate.fileTemplateHeader.FILE_NAME_TEMPLATE_ID);
                }
                //file template details
                if (oFileTemplate.fileTemplateDetails != null && oFileTemplate.fileTemplateDetails.Count > 0)
                {
                    //get only rows which are meant for persist
                    liFileTemplateDetails = new List<Wrench_DataContract.Document.fileTemplateDetails>();
                    // Only details whose OPERATION_ID equals Persist become rows; a detail with
                    // any other operation value is dropped and produces no statement.
                    liFileTemplateDetails = (from x in oFileTemplate.fileTemplateDetails where x.OPERATION_ID.Value == (int)Wrench_Shared.CEnumerator.Document.Operations.Persist select x).ToList();
                    if (liFileTemplateDetails != null && liFileTemplateDetails.Count > 0)
                    {
                        for (int i = 0; i < liFileTemplateDetails.Count; i++)
                        {
                            //file template details           
                            oDataSet = new DataSet();
                            // Every detail row uses liFile_Name_Template_Id, which is assigned in
                            // the Add branch above. For any other operation it holds the header's
                            // existing template id.
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSet, "FILE_NAME_TEMPLATE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Numeric, liFile_Name_Template_Id.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                            // SL_NO is always written. Validation has already rejected a request
                            // in which two Persist rows share the same SL_NO.
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSet, "SL_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.Numeric, liFileTemplateDetails[i].SL_NO.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                            // PROPERTY_ID, PROPERTY_TYPE, PROPERTY_LENGTH and SEPARATOR are added
                            // only when they are non-null, so, for example, a separator row
                            // without a property id produces a statement with no PROPERTY_ID
                            // column.
                            if (liFileTemplateDetails[i].PROPERTY_ID != null)
                            {
                                Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSet, "PROPERTY_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Numeric, liFileTemplateDetails[i].PROPERTY_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                            }
                            if (liFileTemplateDetails[i].PROPERTY_TYPE != null)
                            {
                                Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSet, "PROPERTY_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Numeric, liFileTemplateDetails[i].PROPERTY_TYPE.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                            }
                            if (liFileTemplateDetails[i].PROPERTY_LENGTH != null)
                            {
                                Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSet, "PROPERTY_LENGTH", Wrench_Shared.CEnumerator.DBManager.DataTypes.Numeric, liFileTemplateDetails[i].PROPERTY_LENGTH.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                            }
                            if (liFileTemplateDetails[i].SEPARATOR != null)
                            {
                                Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSet, "SEPARATOR", Wrench_Shared.CEnumerator.DBManager.DataTypes.Char, liFileTemplateDetails[i].SEPARATOR.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                            }
                            // Each Persist detail adds one FILE_NAME_TEMPLATE_DTL statement; three
                            // Persist rows give three statements after the header.
                            laSql.Add(Wrench_SQLBank.CSQLManager.GetSQL("FILE_NAME_TEMPLATE_DTL", oDataSet));
                        };
                    }
                }

                //execute SQLs
                if (laSql.Count > 0)
                {
                    // A failed execution returns Failed without adding a message in this method.
                    if (oDB.ExecuteSQL(laSql) == Wrench_Shared.CEnumerator.ReturnCode.Failed)
                    {
                        return rc;
                    }
                }

                rc = Wrench_Shared.CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // Only the raw exception text is added here, unlike the validation method, which
                // wraps it in an E_Exception message.
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                // The finally block writes the Exit diagnosis on every path, including early
                // returns and caught exceptions, matching the Entry call at the top of the try.
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDB = null;
                laColumnNames = null;
            }
            return rc;
        }


        /// <summary>
        /// Returns Success only when every check that applies passes, and adds one error message to
        /// moBaton for the first check that fails. For Add, the name must not already exist; for
        /// other operations, the stored template type is looked up by id. Persist detail rows then
        /// need unique serial numbers and either a property id or a separator, and every referenced
        /// table-column id and property id must be found in the database.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateManageFileNameTemplate(Wrench_DataContract.Document.FileTemplate oFileTemplate)
        {
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode rc = Wrench_Shared.CEnumerator.ReturnCode.Failed;
            Wrench_Utilities.CDBManager oDB = null;
            DataSet loDataSet = null;
            DataSet oDataSet = null;
            List<string> loErrors = null;
            List<string> loFilterCriteria = null;
            Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton); ;
            List<string> laSql = null;
            int liCount = -1;
            List<Wrench_DataContract.Document.fileTemplateDetails> loFileTemplateDetails = null;
            int loPROPERTY_ID = -1;
            string lsPropertyColumns = string.Empty;
            string lsTableColumns = string.Empty;
            string lsConstantText = string.Empty;

            int loFileTemplateType = -1;
            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);
                oDB = new Wrench_Utilities.CDBManager(ref moBaton);
                laSql = new List<string>();

                //validate data passed
                if (oFileTemplate == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Document_BizLogic, (int)Wrench_Shared.CEnumerator.MessageCode.E_InvalidFunctionParameter,
                                null, (int)Wrench_Shared.CEnumerator.LanguageTypes.English), "", -1, -1, "",
                                (int)Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failed, null);
                    return rc;
                }

                // The type taken here, either from the request for Add or from the stored header
                // otherwise, is used only to decide whether the detail checks below run: if it
                // stays -1 they are skipped.
                if (oFileTemplate.fileTemplateHeader.OPERATION_ID.Value == (int)Wrench_Shared.CEnumerator.Document.Operations.Add)
                {
                    loFileTemplateType = oFileTemplate.fileTemplateHeader.FILE_NAME_TEMPLATE_TYPE;

                    //validate duplicate file name template name
                    if (oFileTemplate.fileTemplateHeader.FILE_NAME_TEMPLATE_NAME != null && oFileTemplate.fileTemplateHeader.FILE_NAME_TEMPLATE_NAME.Length > 0)
                    {
                        loDataSet = new DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref loDataSet, "FILE_NAME_TEMPLATE_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.Char, oFileTemplate.fileTemplateHeader.FILE_NAME_TEMPLATE_NAME, Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                        // Any existing header row with the same name, counted by GetRowCount,
                        // rejects the request with E_FILE_TMPLT_ALR_EXIST.
                        if (oDB.GetRowCount("FILE_NAME_TEMPLATE_HEADER", "FILE_NAME_TEMPLATE_NAME", loDataSet) > 0)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.FILE_MANAGER_BizLogic, (int)Wrench_Shared.CEnumerator.MessageCode.E_FILE_TMPLT_ALR_EXIST,
                                       null, (int)Wrench_Shared.CEnumerator.LanguageTypes.English), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageType.Error, null,
                                       Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failed, null);
                            return rc;
                        }
                    }
                }
                else
                {
                    //get the file name template type
                    loDataSet = new DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref loDataSet, "FILE_NAME_TEMPLATE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Numeric, oFileTemplate.fileTemplateHeader.FILE_NAME_TEMPLATE_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                    // GetFieldValue fills loFileTemplateType by ref from the stored header that
                    // matches the given id; a Failed result is reported as invalid data.
                    if (oDB.GetFieldValue<int>("FILE_NAME_TEMPLATE_HEADER", "FILE_NAME_TEMPLATE_TYPE", ref loFileTemplateType, loDataSet) == Wrench_Shared.CEnumerator.ReturnCode.Failed)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Document_BizLogic, (int)Wrench_Shared.CEnumerator.MessageCode.E_INVALID_DATA,
                                null, (int)Wrench_Shared.CEnumerator.LanguageTypes.English), "", -1, -1, "",
                                (int)Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failed, null);
                        return rc;
                    }
                }

                //get only rows which are meant for persist
                loFileTemplateDetails = new List<Wrench_DataContract.Document.fileTemplateDetails>();
                // Detail checks run only when details exist and a template type was found. Without
                // details, the method goes straight to Success.
                if (oFileTemplate != null && oFileTemplate.fileTemplateDetails != null && oFileTemplate.fileTemplateDetails.Count > 0 &&
                    loFileTemplateType != -1)
                {
                    //get only rows which are meant for persist
                    loFileTemplateDetails = (from x in oFileTemplate.fileTemplateDetails where x.OPERATION_ID.Value == (int)Wrench_Shared.CEnumerator.Document.Operations.Persist select x).ToList();
                    if (loFileTemplateDetails != null && loFileTemplateDetails.Count > 0)
                    {
                        //check for duplicate serial number
                        liCount = (from x in loFileTemplateDetails select x.SL_NO).Distinct().Count();
                        if (liCount != loFileTemplateDetails.Count)
                        {
                            loErrors = new List<string>();
                            loErrors.Add("Serial Number");
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DocType_BizLogic, (int)Wrench_Shared.CEnumerator.MessageCode.E_DUPLICATE_ROW_EXISTS,
                                    loErrors, (int)Wrench_Shared.CEnumerator.LanguageTypes.English), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageType.Error, null,
                                    Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failed, null);
                            return rc;
                        }

                        //constructing the string of query fields
                        List<Wrench_DataContract.Document.fileTemplateDetails> loProperties = (from x in loFileTemplateDetails where x.PROPERTY_TYPE.HasValue && x.PROPERTY_TYPE.Value == (int)Wrench_Shared.CEnumerator.Document.FileTemplatePropertyType.Property select x).ToList();
                        if (loProperties != null && loProperties.Count > 0)
                        {
                            // string.Join writes the PROPERTY_ID values separated by commas, and a
                            // null id becomes empty text; for example, 5, null, 7 gives "5,,7".
                            lsPropertyColumns = string.Join<int?>(",", (from x in loProperties select x.PROPERTY_ID));
                        }
                        List<Wrench_DataContract.Document.fileTemplateDetails> loTables = (from x in loFileTemplateDetails where x.PROPERTY_TYPE.HasValue && x.PROPERTY_TYPE.Value == (int)Wrench_Shared.CEnumerator.Document.FileTemplatePropertyType.DbTableColumn select x).ToList();
                        if (loTables != null && loTables.Count > 0)
                        {
                            lsTableColumns = string.Join<int?>(",", (from x in loTables select x.PROPERTY_ID));
                        }

                        //validate only valid data is being submitted
                        for (int i = 0; i < loFileTemplateDetails.Count; i++)
                        {
                            // Both values are reset for each row so that a PROPERTY_ID from an
                            // earlier row cannot carry over.
                            liCount = -1;
                            loPROPERTY_ID = -1;
                            if (loFileTemplateDetails[i].PROPERTY_ID != null)
                            {
                                loPROPERTY_ID = Convert.ToInt32(loFileTemplateDetails[i].PROPERTY_ID);
                            }

                            // A row must carry a property id or a separator. A row with neither is
                            // rejected with S_Invalid_Object, and so is a row whose PROPERTY_ID is
                            // -1 with no separator, since -1 also means the id is absent.
                            if (loPROPERTY_ID == -1 && loFileTemplateDetails[i].SEPARATOR == null)
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.SCCTRL_BIZ_LOGIC_Core, (int)Wrench_Shared.CEnumerator.MessageCode.S_Invalid_Object,
                                               null, (int)Wrench_Shared.CEnumerator.LanguageTypes.English), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageType.Error, null,
                                               Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failed, null);
                                return rc;
                            }
                        }

                        //Go to database to get Details
                        if (lsTableColumns.Length > 0)
                        {
                            laSql = new List<string>();
                            loFilterCriteria = new List<string>();
                            loFilterCriteria.Add(lsTableColumns);
                            // The joined id list is the only filter value for the bank statement,
                            // and the first row of its result is read for a COUNT column.
                            laSql.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CTRL_Services, 87, loFilterCriteria));
                            oDataSet = oDB.GetData(laSql, false);
                            if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                            {
                                // The stored count must equal the number of distinct requested
                                // ids. For example, for ids 3, 3, 8 there are 2 distinct ids, so a
                                // COUNT of 1 means one id was not found. If the text is not a
                                // number, TryParse sets liCount to 0. If the query returns no
                                // rows, the check is skipped.
                                int.TryParse(oDataSet.Tables[0].Rows[0]["COUNT"].ToString(), out liCount);
                                if (liCount != loTables.Select(x => x.PROPERTY_ID).Distinct().ToList().Count)
                                {
                                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CTRL_Biz_Logic, (int)Wrench_Shared.CEnumerator.MessageCode.E_DATA_NOT_AVAILABLE,
                                               null, (int)Wrench_Shared.CEnumerator.LanguageTypes.English), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageType.Error, null,
                                               Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failed, null);
                                    return rc;
                                }
                            }
                        }

                        // Property ids go through the same count check against a different bank
                        // statement, comparing the returned COUNT with the distinct PROPERTY_ID
                        // values of the property rows.
                        if (lsPropertyColumns.Length > 0)
                        {
                            laSql = new List<string>();
                            loFilterCriteria = new List<string>();
                            loFilterCriteria.Add(lsPropertyColumns);
                            laSql.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Document_BizLogic, 412, loFilterCriteria));
                            oDataSet = oDB.GetData(laSql, false);
                            if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDataSet.Tables[0].Rows[0]["COUNT"].ToString(), out liCount);
                                if (liCount != loProperties.Select(x => x.PROPERTY_ID).Distinct().ToList().Count)
                                {
                                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CTRL_Biz_Logic, (int)Wrench_Shared.CEnumerator.MessageCode.E_DATA_NOT_AVAILABLE,
                                                   null, (int)Wrench_Shared.CEnumerator.LanguageTypes.English), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageType.Error, null,
                                                   Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failed, null);
                                    return rc;
                                }
                            }
                        }
                    }
                }
                // Success is reached when all applicable checks pass, including the cases where no
                // detail checks ran at all.
                rc = Wrench_Shared.CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // The exception text is passed as the parameter of an E_Exception message instead
                // of being added as a bare string.
                loErrors = new List<string>();
                loErrors.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Document_BizLogic, (int)Wrench_Shared.CEnumerator.MessageCode.E_Exception,
                        loErrors, (int)Wrench_Shared.CEnumerator.LanguageTypes.English), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageType.Error, null,
                        Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failed, null);
            }
            finally
            {
                // The Exit diagnosis runs on every path, including early returns and exceptions,
                // and releases the helper references.
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDB = null;
                loErrors = null;
                loDataSet = null;
                loFilterCriteria = null;
            }
            return rc;
        }
    }
}
