using Wrench_Shared;
using System;
using System.Data;
using System.Collections.Generic;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CNumberGenerator
    {

        #region Variables

        /// <summary>
        /// Shared context passed in by reference; its message list collects errors from every
        /// method, and its clientTimeZone is used when building UPDATE statements.
        /// </summary>
        private CBaton moBaton;        

        private int iRecursiveCount;
        #endregion

        #region Constructor
        /// <summary>
        /// The baton is stored as given, so messages added here land in the caller's own baton.
        /// </summary>
        public CNumberGenerator(ref CBaton roBaton)
        {
            this.moBaton = roBaton;
        }
        #endregion

        #region Public Functions

        /// <summary>
        /// Cross validation of auto generated number with document number fields in table.
        /// </summary>
        public CEnumerator.ReturnCode CheckAndSaveAutoGenNoForReuse(string sObjectNo, NumberGen_ObjectType objType)
        {
            // The diagnostic sub-section is opened inside the try and closed in finally, so it is
            // closed on early returns too.
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            CDBManager oDBMan = null;
            // Starts as error and is set to success only after every check and any status update
            // has passed.
            CEnumerator.ReturnCode enmRetVal = CEnumerator.ReturnCode.ReturnCodeError;
            DataSet oDs = null;
            DataSet odsDeletedRecord = null;
            List<string> lstString = null;
            List<string> lstParam = null;
            string sSQL = string.Empty;
            string sDocFieldId = string.Empty;
            bool blnIsDeleted = false;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartSubSection);
                oDBMan = new CDBManager(ref this.moBaton);

                // Maps the object type to the column name placed into SQL template 1; the document
                // number types pad the name with spaces so it can be spliced into the query text.
                if (objType == NumberGen_ObjectType.DOC_NUMBER)
                {
                    sDocFieldId = " DOC_NO ";
                }
                else if (objType == NumberGen_ObjectType.CLIENT_DOC_NUMBER)
                {
                    sDocFieldId = " CLIENT_DOC_NO ";
                }
                else if (objType == NumberGen_ObjectType.VENDOR_DOC_NUMBER)
                {
                    sDocFieldId = " VENDOR_DOC_NO ";
                }
                else if (objType == NumberGen_ObjectType.TRANSMITTAL)
                {
                    // Transmittals are not looked up by field: the transmittal master table alone
                    // decides whether the number is unused.
                    sDocFieldId = "TRANSMITTAL";

                    // check transmittal master
                    odsDeletedRecord = new DataSet();
                    // Matches TRANS_REF_NO with the LIKE operator on the number as given.
                    CSQLManager.MakeParm(ref odsDeletedRecord, "TRANS_REF_NO", CEnumerator.DBManager.DataTypes.DBTypeText, sObjectNo, CEnumerator.DBManager.DBOperators.DBOperatorLIKE);
                    // A count below 1 means no transmittal carries this number, so it is marked
                    // for release.
                    if (oDBMan.GetRowCount("TRANSMITTAL_MST", "TRANS_REF_NO", odsDeletedRecord) < 1)
                    {
                        blnIsDeleted = true;
                    }

                    // Clearing the field name skips the field-based queries below, so the
                    // master-table count is the whole decision for transmittals.
                    sDocFieldId = "";
                }
                else if (objType == NumberGen_ObjectType.PROJECT)
                {
                    sDocFieldId = "PROJECT";

                    // check project master
                    odsDeletedRecord = new DataSet();
                    CSQLManager.MakeParm(ref odsDeletedRecord, "ORDER_NO", CEnumerator.DBManager.DataTypes.DBTypeText, sObjectNo, CEnumerator.DBManager.DBOperators.DBOperatorLIKE);
                    // Same as the transmittal case, but checks ORDER_MASTER by ORDER_NO.
                    if (oDBMan.GetRowCount("ORDER_MASTER", "ORDER_NO", odsDeletedRecord) < 1)
                    {
                        blnIsDeleted = true;
                    }

                    sDocFieldId = "";
                }

                // Only the three document number types reach this block; any other object type
                // leaves the name empty and only acts on the flag set above.
                if (sDocFieldId.Length > 0)
                {
                    lstString = new List<string>();
                    lstString.Add(sDocFieldId.ToString());
                    lstString.Add(sObjectNo.ToString());

                    // Template 1 gets the column name and the number, and is read through an
                    // OBJ_COUNT column in its first row.
                    oDs = oDBMan.GetData(CSQLManager.GetSQL(CEnumerator.Modules.ModuleNumberGenerator, 1, lstString));

                    // An empty result is treated as a failure, not as "unused": common message 26
                    // is added and error is returned without touching the number's status.
                    if (oDs == null || oDs.Tables.Count == 0 || oDs.Tables[0].Rows.Count == 0)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ModuleCommon, 26));
                        return enmRetVal;
                    }
                    else if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0 && oDs.Tables[0].Rows[0]["OBJ_COUNT"].ToString().Equals("0"))
                    {
                        blnIsDeleted = true;
                    }

                    if (blnIsDeleted)
                    {
                        // if document does not exist in above fields, needs to check if should be deleted.
                        blnIsDeleted = false;
                        // A second query, template 2, must confirm the zero count. The flag is
                        // reset first, so if this query returns no rows the number stays in use.
                        oDs = null;
                        lstString = new List<string>();
                        lstString.Add(sDocFieldId.ToString());
                        lstString.Add(sObjectNo.ToString());

                        oDs = oDBMan.GetData(CSQLManager.GetSQL(CEnumerator.Modules.ModuleNumberGenerator, 2, lstString));
                        
                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0 && oDs.Tables[0].Rows[0]["OBJ_COUNT"].ToString().Equals("0"))
                        {
                            blnIsDeleted = true;
                        }
                    }
                }

                if (blnIsDeleted)
                {
                    // Status 1 is written as IS_DELETED; if the update fails the method returns
                    // error, and the update's own message is already in the baton.
                    if (UpdateDeletedStatusOfGeneratedNumber(objType, sObjectNo, 1) != CEnumerator.ReturnCode.RetCodeSuccessful)
                    {
                        return enmRetVal;
                    }
                }

                // Success also covers the case where the number is still in use, so a successful
                // return does not mean the number was released.
                enmRetVal = CEnumerator.ReturnCode.RetCodeSuccessful;
            }
            catch (Exception ex)
            {
                // The exception text is inserted into number-generator message 1, and the return
                // value stays error.
                lstString = new List<string>();
                lstString.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ModuleNumberGenerator, 1, lstString));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndSubSection);
                oDiag = null;
                oDBMan = null;
                oDs = null;
                lstString = null;
                odsDeletedRecord = null;
                lstParam = null;
            }
            return enmRetVal;
        }

        /// <summary>
        /// Builds a SET clause for IS_DELETED and runs update template 1001 keyed by object type
        /// and number.
        /// </summary>
        private CEnumerator.ReturnCode UpdateDeletedStatusOfGeneratedNumber(NumberGen_ObjectType eGenNumberType, string sGenNumber, int iStatus)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMan = new CDBManager(ref moBaton);
            CEnumerator.ReturnCode enmRetVal = CEnumerator.ReturnCode.ReturnCodeError;
            DataSet odsUpdStmt = null;
            List<string> lstString = null;
            string sUpdStmt = string.Empty;
            string sSql = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartSubSection);

                // The status is passed as text and typed as an integer for the SET clause.
                CSQLManager.MakeParm(ref odsUpdStmt, "IS_DELETED", CEnumerator.DBManager.DataTypes.DBTypeInteger, iStatus.ToString(), CEnumerator.DBManager.DBOperators.DBOperatorLIKE);
                // The client time zone from the baton is handed to the SET-clause builder.
                sUpdStmt = CSQLManager.GetSetStatement(moBaton.clientTimeZone, odsUpdStmt);
                lstString = new List<string>();
                lstString.Add(sUpdStmt);
                // The enum is stored as its integer value, so the template matches on the numeric
                // object type. For example, an enum value of 3 is passed as "3".
                lstString.Add(((int)eGenNumberType).ToString());
                lstString.Add(sGenNumber);

                sSql = CSQLManager.GetSQL(CEnumerator.Modules.ModuleNumberGenerator, 1001, lstString);

                if (oDBMan.ExecuteSQL(sSql) != CEnumerator.ReturnCode.RetCodeSuccessful)
                {
                    // The failure message is plain text rather than one from the message bank.
                    this.moBaton.Messages.Add("Failed to update generated number status");
                    return enmRetVal;
                }

                enmRetVal = CEnumerator.ReturnCode.RetCodeSuccessful;
            }
            catch (Exception ex)
            {
                lstString = new List<string>();
                lstString.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ModuleNumberGenerator, 1, lstString));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndSubSection);
                oDiag = null;
                oDBMan = null;
                odsUpdStmt = null;
                lstString = null;
            }
            return enmRetVal;
        }
        /// <summary>
        /// To return the DataSet schema required for CreateNumberingTemplate. This includes
        /// INPUT_MAIN, INPUT_BLOCK_DETAILS and INPUT_BLOCK_LINKS tables.
        /// </summary>
        public DataSet GetSchemaCreateNumberingTemplate()
        {
            // Builds an empty DataSet with the three tables that
            // ValidateDataCreateNumberingTemplate expects, and adds the tables in main, details,
            // links order.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet odsInput = new DataSet();
            DataTable otbl = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartSubSection);

                CTools objTools = new CTools(ref this.moBaton);

                // #################### main table ####################
                otbl = new DataTable();
                otbl.TableName = "INPUT_MAIN";
                // PROCESS_ID is the first column of all three tables and is what ties block rows
                // to their template row.
                objTools.AddInputDataColumn(ref otbl, "PROCESS_ID", CEnumerator.DBManager.DataTypes.DBTypeInteger, false, false);
                objTools.AddInputDataColumn(ref otbl, "TEMPLATE_CODE", CEnumerator.DBManager.DataTypes.DBTypeText, true);
                objTools.AddInputDataColumn(ref otbl, "TEMPLATE_DESC", CEnumerator.DBManager.DataTypes.DBTypeText, true);
                objTools.AddInputDataColumn(ref otbl, "MODULE_ID", CEnumerator.DBManager.DataTypes.DBTypeInteger, true);

                odsInput.Tables.Add(otbl);
                //#################### main table ####################



                //#################### block details table ####################
                otbl = new DataTable();
                otbl.TableName = "INPUT_BLOCK_DETAILS";
                objTools.AddInputDataColumn(ref otbl, "PROCESS_ID", CEnumerator.DBManager.DataTypes.DBTypeInteger, false, false);
                objTools.AddInputDataColumn(ref otbl, "BLOCK_ID", CEnumerator.DBManager.DataTypes.DBTypeInteger, true);
                objTools.AddInputDataColumn(ref otbl, "POSITION", CEnumerator.DBManager.DataTypes.DBTypeInteger, true);
                objTools.AddInputDataColumn(ref otbl, "IS_INDEPENDENT", CEnumerator.DBManager.DataTypes.DBTypeInteger, true);
                // START_NO, END_NO and NEXT_NO use the Number type, while the other numeric block
                // columns are Integer.
                objTools.AddInputDataColumn(ref otbl, "START_NO", CEnumerator.DBManager.DataTypes.DBTypeNumber, true);
                objTools.AddInputDataColumn(ref otbl, "END_NO", CEnumerator.DBManager.DataTypes.DBTypeNumber, true);
                objTools.AddInputDataColumn(ref otbl, "SEPERATOR", CEnumerator.DBManager.DataTypes.DBTypeInteger, true);
                objTools.AddInputDataColumn(ref otbl, "DISPLAY_ORDER", CEnumerator.DBManager.DataTypes.DBTypeInteger, true);
                objTools.AddInputDataColumn(ref otbl, "DEPENDENT_QUERY", CEnumerator.DBManager.DataTypes.DBTypeText, true);
                objTools.AddInputDataColumn(ref otbl, "MAPPING_FIELD", CEnumerator.DBManager.DataTypes.DBTypeText, true);
                objTools.AddInputDataColumn(ref otbl, "NEXT_NO", CEnumerator.DBManager.DataTypes.DBTypeNumber, true);
                objTools.AddInputDataColumn(ref otbl, "REVERSE_MAPPING_FIELD", CEnumerator.DBManager.DataTypes.DBTypeText, true);

                odsInput.Tables.Add(otbl);
                //#################### block details table ####################

                //#################### block links table ####################
                otbl = new DataTable();
                otbl.TableName = "INPUT_BLOCK_LINKS";
                // Each row here pairs BLOCK_ID with DEPENDENT_BLOCK_ID, both within one
                // PROCESS_ID.
                objTools.AddInputDataColumn(ref otbl, "PROCESS_ID", CEnumerator.DBManager.DataTypes.DBTypeInteger, false, false);
                objTools.AddInputDataColumn(ref otbl, "BLOCK_ID", CEnumerator.DBManager.DataTypes.DBTypeInteger, true);
                objTools.AddInputDataColumn(ref otbl, "DEPENDENT_BLOCK_ID", CEnumerator.DBManager.DataTypes.DBTypeInteger, true);
                odsInput.Tables.Add(otbl);
                //#################### block links table ####################


                // set primary key
                odsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { odsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                // There is no catch block here, so errors from building the schema reach the
                // caller; this block still closes the diagnostic sub-section.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndSubSection);
                otbl = null;
                oDiag = null;
            }
            return odsInput;
        }

        private CEnumerator.ReturnCode ValidateDataCreateNumberingTemplate(DataSet oDsInput)
        {
            // Checks the input against the table layout from GetSchemaCreateNumberingTemplate and
            // succeeds only if all three tables pass.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode enmRetVal = CEnumerator.ReturnCode.ReturnCodeError;
            string sTableName = string.Empty;
            string sColumns = string.Empty;
            string sMandatory = string.Empty;
            List<CMessage> outValidateError = null;
            List<string> lstString = null;
            bool blnRetVal = false;
            bool blnExtraRulesRetVal = false;
            bool blnValidateBlockLinksRetVal = false;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartSubSection);

                if (oDsInput == null)
                {
                    // The exceptions thrown for null or malformed input are caught by this
                    // method's own catch and turned into a baton message, so they do not reach the
                    // caller.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.ModuleNumberGenerator, 2));
                }
                // Only the number of tables is checked here; their names and columns are checked
                // below by ValidateInputDataTable.
                if (oDsInput.Tables.Count != 3)
                {
                    // expects exactly 3 tables
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.ModuleCommon, 36));
                }

                outValidateError = new List<CMessage>();
                CTools objTools = new CTools(ref this.moBaton);

                // #################### main table ####################
                sTableName = "INPUT_MAIN";
                sColumns = "PROCESS_ID, TEMPLATE_CODE, TEMPLATE_DESC, MODULE_ID";
                sMandatory = "PROCESS_ID, TEMPLATE_CODE, TEMPLATE_DESC, MODULE_ID";
                // All three tables are validated even when an earlier one fails, so every error
                // collected in outValidateError is reported together.
                blnRetVal = objTools.ValidateInputDataTable(CEnumerator.Modules.ModuleNumberGenerator, ref outValidateError, ref oDsInput, sTableName, sColumns, sMandatory);
                // #################### main table ####################

                // #################### block details table ####################
                sTableName = "INPUT_BLOCK_DETAILS";
                sColumns = "PROCESS_ID, BLOCK_ID, POSITION, IS_INDEPENDENT, START_NO, END_NO, SEPERATOR, DISPLAY_ORDER, DEPENDENT_QUERY, MAPPING_FIELD, NEXT_NO, REVERSE_MAPPING_FIELD ";
                // START_NO, END_NO, DEPENDENT_QUERY, MAPPING_FIELD, NEXT_NO and
                // REVERSE_MAPPING_FIELD are allowed but not required.
                sMandatory = "PROCESS_ID, BLOCK_ID, POSITION, IS_INDEPENDENT, SEPERATOR, DISPLAY_ORDER";
                blnExtraRulesRetVal = objTools.ValidateInputDataTable(CEnumerator.Modules.ModuleNumberGenerator, ref outValidateError, ref oDsInput, sTableName, sColumns, sMandatory);
                // #################### block details table ####################

                // #################### block links table ####################
                sTableName = "INPUT_BLOCK_LINKS";
                sColumns = "PROCESS_ID, BLOCK_ID, DEPENDENT_BLOCK_ID";
                // A null mandatory list is passed for the links table.
                blnValidateBlockLinksRetVal = objTools.ValidateInputDataTable(CEnumerator.Modules.ModuleNumberGenerator, ref outValidateError, ref oDsInput, sTableName, sColumns, null);
                // #################### block links table ####################

                if (blnRetVal)
                {
                    // The nested checks amount to requiring all three table validations to be
                    // true; any single false leaves the result as error.
                    if (blnExtraRulesRetVal)
                    {
                        if (blnValidateBlockLinksRetVal)
                        {
                            enmRetVal = CEnumerator.ReturnCode.RetCodeSuccessful;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                lstString = new List<string>();
                lstString.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ModuleNumberGenerator, 1, lstString));
            }
            finally
            {
                // The validation messages are copied into the baton in finally, so they are
                // reported even when an exception stopped the checks early.
                if (outValidateError != null)
                {
                    if (outValidateError.Count > 0)
                    {
                        this.moBaton.Messages.AddRange(outValidateError);
                    }
                }
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndSubSection);
                oDiag = null;
                sTableName = null;
                sColumns = null;
                sMandatory = null;
                outValidateError = null;
                lstString = null;
            }
            return enmRetVal;
        }
        #endregion
    }
}
