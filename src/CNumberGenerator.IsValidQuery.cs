/*
 * Validates a numbering-template request held in a three-table DataSet before a template is
 * created. ValidateCreateNumberingTemplate runs its checks in order: input shape, a separate data
 * check, create permission, a unique template code, and then ValidateNumberingTemplate.
 * ValidateNumberingTemplate walks each block row, looks up the block's type in the database, and
 * checks fields by type: number ranges for auto-generate blocks, the dependent query for wrench
 * blocks, and mapped field data types for manual blocks. IsValidQuery fills placeholder blocks in
 * a wrench block's query with sample values, confirms that the block links exist, and runs the
 * query as a trial. Failures add error messages to the shared moBaton message list, and the
 * methods return a failure code or false.
 */
#region "Using..."
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
#endregion

namespace PelvaNix
{
    /// <summary>
    /// Number Generator Class
    /// </summary>
    public partial class CNumberGenerator
    {
        /// <summary>
        /// Checks every row of INPUT_BLOCK_DETAILS against its block type and the block links, and
        /// returns SUCCESS only if no check fails. Most checks set iRetVal to UNHANDLED_EXCEPTION,
        /// add a message and carry on, so one call can report several problems. The input-shape
        /// check and a failed IsValidQuery return at once instead. Any exception is turned into a
        /// generic error message with the exception text.
        /// </summary>
        private CEnumerator.ReturnCode ValidateNumberingTemplate(ref DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.SUCCESS;
            CDBManager oDbManager = null;
            DataSet oResultDataSet = null;
            DataSet oFieldInfo = null;

            string sSQL = string.Empty;
            List<string> lstFields = null;
            List<string> lstParameters = null;
            int iModuleId = -1;
            int iObjIdOfModule = -1;
            int iBlockId = -1;
            CTools oTools = new CTools(ref moBaton);
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTER);

                #region "Validate input dataset"
                // Requires exactly three tables, and both INPUT_MAIN and INPUT_BLOCK_DETAILS must
                // have at least one row. The third table is later read by the name
                // INPUT_BLOCK_LINKS.
                if ((null == oDsInput) ||
                    (!oDsInput.Tables.Count.Equals(3)) ||
                    (!oDsInput.Tables.Contains("INPUT_MAIN") ||
                    (oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)) ||
                    (!oDsInput.Tables.Contains("INPUT_BLOCK_DETAILS"))
                    || (oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows.Count < 1))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NEUTRINO, NEUTRINO_MESSAGES.INVALID_INPUT_SET), "", -1, -1, "", 1, null,
                            CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.UNHANDLED_EXCEPTION);
                    iRetVal = CEnumerator.ReturnCode.UNHANDLED_EXCEPTION;
                    return iRetVal;
                }
                CUtility oUtility = new CUtility(ref moBaton);
                // Only the first INPUT_MAIN row is read. When the text does not parse, TryParse
                // sets iModuleId to 0, so only a parsed negative number leads to the
                // invalid-module message.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0][NEUTRINO_NGEN_TEMPLATE_MASTER.MODULE_ID].ToString(), out iModuleId);
                if (iModuleId < 0)
                {
                    iRetVal = CEnumerator.ReturnCode.UNHANDLED_EXCEPTION;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NEUTRINO, NEUTRINO_MESSAGES.INVALID_INPUT_MODULE), "", -1, -1, "", 1, null,
                            CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.UNHANDLED_EXCEPTION);
                }
                // SMARTORG is mapped to object id 0 and every other module uses its own id. The
                // result is passed through GetCustomFieldObjectType and later used as a parameter
                // in the mapping-field type lookups.
                if (iModuleId == (int)CEnumerator.Modules.SMARTORG)
                {
                    iObjIdOfModule = 0;
                }
                else
                {
                    iObjIdOfModule = iModuleId;
                }
                CCustomProperties oCustomProperties = new CCustomProperties(ref moBaton);
                iObjIdOfModule = oCustomProperties.GetCustomFieldObjectType(iObjIdOfModule);

                // ToTable(true, ...) keeps only distinct DISPLAY_ORDER values. With display orders
                // 1, 2, 2 the distinct table has 2 rows against 3 input rows, which flags a
                // duplicate.
                DataView dv = new DataView(oDsInput.Tables["INPUT_BLOCK_DETAILS"]);
                DataTable dt = dv.ToTable(true, NEUTRINO_NGEN_BLOCK_MASTER.DISPLAY_ORDER);
                if (dt.Rows.Count != oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows.Count)
                {
                    iRetVal = CEnumerator.ReturnCode.UNHANDLED_EXCEPTION;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NEUTRINO, NEUTRINO_MESSAGES.DUPLICATE_DISPLAY_ORDER), "", -1, -1, "", 1, null,
                            CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.UNHANDLED_EXCEPTION);
                }
                if (dt.Rows.Count == 0)
                {
                    iRetVal = CEnumerator.ReturnCode.UNHANDLED_EXCEPTION;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NEUTRINO, NEUTRINO_MESSAGES.INVALID_TEMPLATE_BLOCK), "", -1, -1, "", 1, null,
                            CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.UNHANDLED_EXCEPTION);
                }
                #endregion

                // One database manager is shared by every block lookup in the loop below.
                oDbManager = new CDBManager(ref moBaton);

                // Each block row is checked on its own. The block-type checks run only when the
                // master lookup finds a type, but the link-count check at the end of the loop runs
                // for every row.
                for (int i = 0; i < oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows.Count; i++)
                {
                    lstFields = new List<string>();
                    lstFields.Add(oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i]["BLOCK_ID"].ToString());
                    sSQL = string.Empty;
                    // Looks up the block's master record by its BLOCK_ID. The column list
                    // BLOCK_TYPE, DATA_TYPE, BLOCK_CODE is passed to FilterFields. Row 0 of the
                    // result supplies the type used to choose a branch below and the data type
                    // used for manual blocks.
                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.NEUTRINO, NEUTRINO_REQUESTS.NGEN_GET_BLKTYPE_FROM_BLOCK_MASTER, lstFields), "BLOCK_TYPE, DATA_TYPE, BLOCK_CODE");
                    oResultDataSet = new DataSet();
                    oResultDataSet = oDbManager.GetData(sSQL);
                    // A missing result, no rows, or an empty BLOCK_TYPE skips all type-specific
                    // checks for this row.
                    if ((null != oResultDataSet) && (oResultDataSet.Tables[0].Rows.Count > 0) &&
                        (oResultDataSet.Tables[0].Rows[0][NEUTRINO_NGEN_BLOCK_MASTER.BLOCK_TYPE].ToString().Length > 0))
                    {
                        #region Auto Generate Block

                        // The third argument makes the block-type comparison ignore case, in this
                        // branch and in the ones below.
                        if (string.Compare(oResultDataSet.Tables[0].Rows[0][NEUTRINO_NGEN_BLOCK_MASTER.BLOCK_TYPE].ToString(),
                                        CEnumerator.BlockType.AUTOGENERATE.ToString(),
                                        true) == 0)
                        {
                            // An auto-generate block needs START_NO, END_NO and NEXT_NO. A DBNull
                            // or empty value each adds its own message.
                            if ((DBNull.Value.Equals(oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i][NEUTRINO_NGEN_TEMPLATE_BLOCK_DETAILS.START_NO]))
                                || (oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i][NEUTRINO_NGEN_TEMPLATE_BLOCK_DETAILS.START_NO].ToString().Length.Equals(0)))
                            {
                                iRetVal = CEnumerator.ReturnCode.UNHANDLED_EXCEPTION;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NEUTRINO, NEUTRINO_MESSAGES.INVALID_AUTOGENERATE_STARTNO), "", -1, -1, "", 1, null,
                                        CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.UNHANDLED_EXCEPTION);
                            }

                            if ((DBNull.Value.Equals(oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i][NEUTRINO_NGEN_TEMPLATE_BLOCK_DETAILS.END_NO])) ||
                                (oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i][NEUTRINO_NGEN_TEMPLATE_BLOCK_DETAILS.END_NO].ToString().Length.Equals(0)))
                            {
                                iRetVal = CEnumerator.ReturnCode.UNHANDLED_EXCEPTION;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NEUTRINO, NEUTRINO_MESSAGES.INVALID_AUTOGENERATE_ENDNO), "", -1, -1, "", 1, null,
                                        CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.UNHANDLED_EXCEPTION);
                            }

                            if ((DBNull.Value.Equals(oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i][NEUTRINO_NGEN_TEMPLATE_BLOCK_DETAILS.NEXT_NO])) ||
                                (oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i][NEUTRINO_NGEN_TEMPLATE_BLOCK_DETAILS.NEXT_NO].ToString().Length.Equals(0)))
                            {
                                iRetVal = CEnumerator.ReturnCode.UNHANDLED_EXCEPTION;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NEUTRINO, NEUTRINO_MESSAGES.INVALID_AUTOGENERATE_NEXTNO), "", -1, -1, "", 1, null,
                                        CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.UNHANDLED_EXCEPTION);
                            }

                            // If a value was missing, Convert.ToDecimal throws here and the catch
                            // records a generic error. Together the three comparisons require
                            // START_NO <= NEXT_NO <= END_NO. For example, start 1, next 5, end 3
                            // passes the first two tests but fails NEXT_NO > END_NO.
                            if ((Convert.ToDecimal(oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i][NEUTRINO_NGEN_TEMPLATE_BLOCK_DETAILS.START_NO]))
                                > Convert.ToDecimal(oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i][NEUTRINO_NGEN_TEMPLATE_BLOCK_DETAILS.END_NO]))
                            {
                                iRetVal = CEnumerator.ReturnCode.UNHANDLED_EXCEPTION;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NEUTRINO, NEUTRINO_MESSAGES.INVALID_START_NO), "", -1, -1, "", 1, null,
                                        CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.UNHANDLED_EXCEPTION);
                            }

                            if ((Convert.ToDecimal(oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i][NEUTRINO_NGEN_TEMPLATE_BLOCK_DETAILS.START_NO]))
                                > Convert.ToDecimal(oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i][NEUTRINO_NGEN_TEMPLATE_BLOCK_DETAILS.NEXT_NO]))
                            {
                                iRetVal = CEnumerator.ReturnCode.UNHANDLED_EXCEPTION;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NEUTRINO, NEUTRINO_MESSAGES.START_NO_GREATER_THAN_NEXT_NO), "", -1, -1, "", 1, null,
                                        CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.UNHANDLED_EXCEPTION);
                            }

                            if ((Convert.ToDecimal(oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i][NEUTRINO_NGEN_TEMPLATE_BLOCK_DETAILS.NEXT_NO]))
                                > Convert.ToDecimal(oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i][NEUTRINO_NGEN_TEMPLATE_BLOCK_DETAILS.END_NO]))
                            {
                                iRetVal = CEnumerator.ReturnCode.UNHANDLED_EXCEPTION;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NEUTRINO, NEUTRINO_MESSAGES.NEXTNO_GREATER_THAN_END_NO), "", -1, -1, "", 1, null,
                                        CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.UNHANDLED_EXCEPTION);
                            }
                        }
                        #endregion
                        #region Wrench Block
                        else if (string.Compare(oResultDataSet.Tables[0].Rows[0][NEUTRINO_NGEN_BLOCK_MASTER.BLOCK_TYPE].ToString(),
                                         CEnumerator.BlockType.WRENCH.ToString(), true) == 0)
                        {
                            // A wrench block must have a non-empty DEPENDENT_QUERY. The query is
                            // passed to IsValidQuery even when this message has already been
                            // added.
                            if ((DBNull.Value.Equals(oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i][NEUTRINO_NGEN_TEMPLATE_BLOCK_DETAILS.DEPENDENT_QUERY])) ||
                                (oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i][NEUTRINO_NGEN_TEMPLATE_BLOCK_DETAILS.DEPENDENT_QUERY].ToString().Length.Equals(0)))
                            {
                                iRetVal = CEnumerator.ReturnCode.UNHANDLED_EXCEPTION;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NEUTRINO, NEUTRINO_MESSAGES.INVALID_WRENCH_QUERY), "", -1, -1, "", 1, null,
                                        CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.UNHANDLED_EXCEPTION);
                            }

                            // The (int) cast unboxes BLOCK_ID, so a value of another type throws
                            // and ends in the catch. A false result returns at once and skips the
                            // remaining rows, relying on the messages IsValidQuery has already
                            // added.
                            if (!IsValidQuery((int)oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i][NEUTRINO_NGEN_TEMPLATE_BLOCK_DETAILS.BLOCK_ID],
                                                          oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i][NEUTRINO_NGEN_TEMPLATE_BLOCK_DETAILS.DEPENDENT_QUERY].ToString(),
                                                          oDsInput))
                            {
                                iRetVal = CEnumerator.ReturnCode.UNHANDLED_EXCEPTION;
                                return iRetVal;
                            }
                        }
                        #endregion
                        #region Manual Block Check
                        else if (string.Compare(oResultDataSet.Tables[0].Rows[0][NEUTRINO_NGEN_BLOCK_MASTER.BLOCK_TYPE].ToString(),
                                            CEnumerator.BlockType.MANUAL.ToString(), true) == 0)
                        {
                            #region "MAPPING FIELD Validation for Manual Block"
                            // The mapping field is optional. It is only checked when it is neither
                            // DBNull nor empty.
                            if (!(DBNull.Value.Equals(oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i][NEUTRINO_NGEN_TEMPLATE_BLOCK_DETAILS.MAPPING_FIELD]) ||
                                        (oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i][NEUTRINO_NGEN_TEMPLATE_BLOCK_DETAILS.MAPPING_FIELD].ToString().Length.Equals(0))))
                            {
                                lstFields = new List<string>();
                                lstFields.Add(iModuleId.ToString());
                                lstFields.Add(oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i][NEUTRINO_NGEN_TEMPLATE_BLOCK_DETAILS.MAPPING_FIELD].ToString());
                                // The four parameters of the field-type request are, in order:
                                // module id, mapping field name, the language-specific description
                                // column, and the custom-field object type worked out above.
                                lstFields.Add(oTools.GetLanguageSpecificField(SECURITY_FIELDS.FIELD_DESCR));
                                lstFields.Add(iObjIdOfModule.ToString());
                                sSQL = string.Empty;
                                sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.NEUTRINO, NEUTRINO_REQUESTS.NGEN_GET_FIELD_TYPE, lstFields), "DATA_TYPE");
                                oFieldInfo = new DataSet();
                                oFieldInfo = oDbManager.GetData(sSQL);
                                // No row means the named field is unknown for this module and
                                // object type. The data-type comparison is only reached when a row
                                // exists.
                                if ((null == oFieldInfo) || (oFieldInfo.Tables[0].Rows.Count < 1))
                                {
                                    iRetVal = CEnumerator.ReturnCode.UNHANDLED_EXCEPTION;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NEUTRINO, NEUTRINO_MESSAGES.INVALID_MAPPING_FIELD), "", -1, -1, "", 1, null,
                                            CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.UNHANDLED_EXCEPTION);
                                }

                                /*CHECK FOR DATATYPE MATCH BETWEEN BLOCK TYPE AND MAPPING FIELD*/
                                else if ((oResultDataSet.Tables[0].Rows[0][NEUTRINO_NGEN_BLOCK_MASTER.DATA_TYPE].ToString() == "NUMERIC") &&
                                        (oFieldInfo.Tables[0].Rows[0][SECURITY_SYSTEM_FIELDS.DATA_TYPE].ToString() != "INT"))
                                {
                                    // A NUMERIC block can only map to a field whose DATA_TYPE is
                                    // exactly "INT". Blocks of any other data type skip this
                                    // comparison.
                                    iRetVal = CEnumerator.ReturnCode.UNHANDLED_EXCEPTION;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NEUTRINO, NEUTRINO_MESSAGES.MANUAL_FIELD_DATATYPE_MISMATCH), "", -1, -1, "", 1, null,
                                            CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.UNHANDLED_EXCEPTION);
                                }
                            }
                            #endregion
                            #region "Reverse Mapping FIELD Validation for Manual Block"
                            // The reverse mapping field goes through the same optional lookup and
                            // the same NUMERIC-to-INT rule as the mapping field above.
                            if (!(DBNull.Value.Equals(oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i][NEUTRINO_NGEN_TEMPLATE_BLOCK_DETAILS.REVERSE_MAPPING_FIELD]) ||
                                        (oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i][NEUTRINO_NGEN_TEMPLATE_BLOCK_DETAILS.REVERSE_MAPPING_FIELD].ToString().Length.Equals(0))))
                            {
                                lstFields = new List<string>();
                                lstFields.Add(iModuleId.ToString());
                                lstFields.Add(oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i][NEUTRINO_NGEN_TEMPLATE_BLOCK_DETAILS.REVERSE_MAPPING_FIELD].ToString());
                                lstFields.Add(oTools.GetLanguageSpecificField(SECURITY_FIELDS.FIELD_DESCR));
                                lstFields.Add(iObjIdOfModule.ToString());
                                sSQL = string.Empty;
                                sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.NEUTRINO, NEUTRINO_REQUESTS.NGEN_GET_FIELD_TYPE, lstFields), "DATA_TYPE");
                                oFieldInfo = new DataSet();
                                oFieldInfo = oDbManager.GetData(sSQL);
                                // An unknown reverse mapping field reports the same
                                // INVALID_MAPPING_FIELD message as the forward mapping.
                                if ((null == oFieldInfo) || (oFieldInfo.Tables[0].Rows.Count < 1))
                                {
                                    iRetVal = CEnumerator.ReturnCode.UNHANDLED_EXCEPTION;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NEUTRINO, NEUTRINO_MESSAGES.INVALID_MAPPING_FIELD), "", -1, -1, "", 1, null,
                                            CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.UNHANDLED_EXCEPTION);
                                }

                                /*CHECK FOR DATATYPE MATCH BETWEEN BLOCK TYPE AND MAPPING FIELD*/
                                else if ((oResultDataSet.Tables[0].Rows[0][NEUTRINO_NGEN_BLOCK_MASTER.DATA_TYPE].ToString() == "NUMERIC") &&
                                        (oFieldInfo.Tables[0].Rows[0][SECURITY_SYSTEM_FIELDS.DATA_TYPE].ToString() != "INT"))
                                {
                                    iRetVal = CEnumerator.ReturnCode.UNHANDLED_EXCEPTION;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NEUTRINO, NEUTRINO_MESSAGES.MANUAL_FIELD_DATATYPE_MISMATCH), "", -1, -1, "", 1, null,
                                            CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.UNHANDLED_EXCEPTION);
                                }
                            }
                            #endregion
                        }
                        #endregion
                    }
                    iBlockId = -1;
                    // TryParse leaves 0 if the detail row's BLOCK_ID does not parse. The id is
                    // then compared as text against the BLOCK_ID of each link row.
                    int.TryParse(oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i][NEUTRINO_NGEN_TEMPLATE_BLOCK_LINKS.BLOCK_ID].ToString(), out iBlockId);

                    // Counts link rows whose BLOCK_ID equals this block's id. More than 15 adds an
                    // EXTRA_BLOCK_LINKS message.
                    if (oDsInput.Tables["INPUT_BLOCK_LINKS"].AsEnumerable().Where(x => x[NEUTRINO_NGEN_TEMPLATE_BLOCK_LINKS.BLOCK_ID].ToString() == iBlockId.ToString()).ToList().Count > 15) //16 blocks, if block 1 can link to remaining 15 blocks
                    {
                        iRetVal = CEnumerator.ReturnCode.UNHANDLED_EXCEPTION;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NEUTRINO, NEUTRINO_MESSAGES.EXTRA_BLOCK_LINKS), "", -1, -1, "", 1, null,
                                CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.UNHANDLED_EXCEPTION);
                    }
                    iBlockId = -1; /*RESETING THE ID TO -1*/
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a failed cast or conversion above, becomes
                // UNHANDLED_EXCEPTION with the exception message as the message parameter.
                iRetVal = CEnumerator.ReturnCode.UNHANDLED_EXCEPTION;
                lstParameters = new List<string>();
                lstParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NEUTRINO, NEUTRINO_MESSAGES.UNHANDLED_EXCEPTION, lstParameters), "", -1, -1, "", 1, null,
                                CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.UNHANDLED_EXCEPTION);
            }
            finally
            {
                // The EXIT diagnosis runs on every path, including the early returns inside the
                // try.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiagnostics = null;
                oDbManager = null;
                oResultDataSet = null;
                oFieldInfo = null;
                lstFields = null;
                lstParameters = null;
            }
            return iRetVal;
        }

        /// <summary>
        /// Returns true when a wrench block's dependent query passes the keyword checks, every
        /// &lt;&lt;code&gt;&gt; placeholder has a matching block link, and the query with sample
        /// values substituted returns a non-null DataSet. Most failures are thrown as
        /// NucleusException and turned into an UNHANDLED_EXCEPTION message in the catch. A missing
        /// block link adds INVALID_BLOCK_LINK and returns false directly.
        /// </summary>
        public bool IsValidQuery(int iBlkId, string sDependentQuery, DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDbManager = new CDBManager(ref moBaton);
            DataSet oResultSet = null;
            DataRow[] oRowCount = null;
            bool bQueryRetVal = true;
            bool bContinueLoop = true;
            string sBlkCode = string.Empty;
            string sTempQry = string.Empty;
            string sBlkType = string.Empty;
            string sBlkDescrip = string.Empty;
            List<string> lstFields = null;
            List<string> lstParameters = null;
            int iQueryStartPos = -1;
            int iQueryStopPos = -1;
            int iDependentBlockId = -1; /*Id of the block on which the current Block is dependent*/

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTER);

                #region "Validate input dataset"
                // Same shape check as the callers, but here it throws, so the catch reports the
                // problem and the method returns false.
                if ((null == oDsInput) ||
                    (!oDsInput.Tables.Count.Equals(3)) ||
                    (!oDsInput.Tables.Contains("INPUT_MAIN") ||
                    (oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)) ||
                    (!oDsInput.Tables.Contains("INPUT_BLOCK_DETAILS"))
                    || (oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows.Count < 1))
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.NEUTRINO, NEUTRINO_MESSAGES.INVALID_INPUT_SET));
                }
                #endregion

                // Collapses doubled single quotes, so WHERE CODE = ''X'' becomes WHERE CODE = 'X'
                // before the query is checked and run.
                sDependentQuery = sDependentQuery.Replace("''", "'");

                // A null query throws NullReferenceException here, and the catch handles it like
                // the thrown invalid-input error.
                if ((iBlkId < 0) || (sDependentQuery.Length <= 0))
                {
                    //Invalid Parameters
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.NEUTRINO, NEUTRINO_MESSAGES.INVALID_INPUT_SET));
                }

                //Check for DDL and DML statement keywords
                if ((Regex.IsMatch(sDependentQuery.ToUpper(), @"INSERT\s")) && (sDependentQuery.ToUpper().Contains("INTO")))
                {
                    // Each keyword must be followed by whitespace, with its partner word appearing
                    // anywhere in the upper-cased text. For example, SELECT UPDATED_ON FROM T does
                    // not match UPDATE\s, because D follows UPDATE.
                    bQueryRetVal = false;
                }

                if ((Regex.IsMatch(sDependentQuery.ToUpper(), @"UPDATE\s")) && (sDependentQuery.ToUpper().Contains("SET")))
                {
                    bQueryRetVal = false;
                }

                if ((Regex.IsMatch(sDependentQuery.ToUpper(), @"DELETE\s")) && (sDependentQuery.ToUpper().Contains("FROM")))
                {
                    bQueryRetVal = false;
                }

                // DROP followed by whitespace only rejects the query when the text also contains
                // INDEX, TABLE, DATABASE, VIEW or TRIGGER.
                if (Regex.IsMatch(sDependentQuery.ToUpper(), @"DROP\s"))
                {
                    if (sDependentQuery.ToUpper().Contains("INDEX"))
                    {
                        bQueryRetVal = false;
                    }
                    else if (sDependentQuery.ToUpper().Contains("TABLE"))
                    {
                        bQueryRetVal = false;
                    }
                    else if (sDependentQuery.ToUpper().Contains("DATABASE"))
                    {
                        bQueryRetVal = false;
                    }
                    else if (sDependentQuery.ToUpper().Contains("VIEW"))
                    {
                        bQueryRetVal = false;
                    }
                    else if (sDependentQuery.ToUpper().Contains("TRIGGER"))
                    {
                        bQueryRetVal = false;
                    }
                }
                // All keyword checks run first, then a single throw reports any that failed.
                if (!bQueryRetVal)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.NEUTRINO, NEUTRINO_MESSAGES.INVALID_WRENCH_QUERY));
                }

                /*Dependent query for this block comes from SmartArrow, which in-turn is from EditFormat of wrench fields
                DePendent Query can have a block (input box) in between the query.
                The SQL query may look like -
                SELECT LOCATION_LNK_ID FROM LIC_LOCATION_LNK WHERE LOCATION_ID = <<RLBlockId>>
                In the above dependent query it refers to a block (RegularBlock) to take input from the user.
                So do validate this type of query, block details have been appened into the dependent query within angular braces <<>>*/
                /*For checking such queries exclude angular brackets from the query and append APLHABET or NUMERIC blocks*/
                #region "Query Parsing for < > Characters"

                iQueryStartPos = sDependentQuery.IndexOf("<<");    /*"<" In "<" "<" Character Set*/
                // Only the first "<<" and first ">>" are compared, and they are found again after
                // each substitution.
                iQueryStopPos = sDependentQuery.IndexOf(">>");     /*">" In ">" ">" Character Set*/

                // The loop runs if either marker is present. If "<<" is present without ">>", the
                // stop position is -1, so the start is greater and the check below throws the
                // unmatched-bracket error.
                if ((iQueryStartPos != -1) || (iQueryStopPos != -1))
                {
                    while (bContinueLoop)
                    {

                        /*If "<<" is found without “>>“ in the SQL Query Text String, throw an error*/
                        if (iQueryStartPos > iQueryStopPos)
                        {
                            throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.NEUTRINO, NEUTRINO_MESSAGES.UNMATCHED_WRENCH_QUERY_ANGULAR_BRACKETS));
                        }

                        /*Between "<<" and ">>" in the SQL Query Text String is the Block Name*/
                        sBlkCode = sDependentQuery.Substring((iQueryStartPos + 2), (iQueryStopPos - iQueryStartPos - 2));

                        // The block code is the text between the markers. With "<<" at index 10
                        // and ">>" at index 15, Substring(12, 15 - 10 - 2) returns the three
                        // characters at 12 to 14.
                        lstFields = new List<string>();
                        lstFields.Add(sBlkCode);
                        sTempQry = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.NEUTRINO, NEUTRINO_REQUESTS.NGEN_GET_BLOCK_TYPE, lstFields),
                                            "BLOCK_TYPE, DATA_TYPE, BLOCK_CODE, BLOCK_ID");
                        oResultSet = new DataSet();
                        // Looks up the placeholder's block by code to get its BLOCK_ID and
                        // DATA_TYPE. BLOCK_ID becomes the dependent id for the link check, and
                        // DATA_TYPE chooses the sample value.
                        oResultSet = oDbManager.GetData(sTempQry);
                        if ((null != oResultSet) && (oResultSet.Tables[0].Rows.Count > 0))
                        {
                            int.TryParse(oResultSet.Tables[0].Rows[0][NEUTRINO_NGEN_BLOCK_MASTER.BLOCK_ID].ToString(), out iDependentBlockId);
                            sBlkDescrip = oResultSet.Tables[0].Rows[0][NEUTRINO_NGEN_BLOCK_MASTER.DATA_TYPE].ToString();
                        }
                        /*Validate Dependency of the Block on another block form Links DataTable
                         Get the Count of the rows from the Links which has Block Id = iBlkId and DependentBlockId = iDependentBlockId*/
                        oRowCount = oDsInput.Tables["INPUT_BLOCK_LINKS"].Select(NEUTRINO_NGEN_TEMPLATE_BLOCK_LINKS.BLOCK_ID + " =" + iBlkId + " AND " + NEUTRINO_NGEN_TEMPLATE_BLOCK_LINKS.DEPENDENT_BLOCK_ID + " =" + iDependentBlockId);

                        // Requires a row in INPUT_BLOCK_LINKS that ties this block (BLOCK_ID) to
                        // the placeholder block (DEPENDENT_BLOCK_ID). This return still runs the
                        // finally block.
                        if ((null == oRowCount) || (0 == oRowCount.Length))
                        {/*If a block has a dependency on another block, then the Block Link has to be ttaken*/
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NEUTRINO, NEUTRINO_MESSAGES.INVALID_BLOCK_LINK), "", -1, -1, "", 1, null,
                                    CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.UNHANDLED_EXCEPTION);
                            return false;
                        }

                        /*Substitute NUMERIC for integer and Alphabet for alphabets in the Dependent Query*/
                        if (sBlkDescrip.ToUpper() == "NUMERIC")
                        {
                            // A NUMERIC placeholder becomes 0 and an ALPHABET one becomes 'A', so
                            // the query can run. For example, LOCATION_ID = <<RL1>> with a NUMERIC
                            // block becomes LOCATION_ID = 0.
                            sBlkType = "0";
                        }
                        else if (sBlkDescrip.ToUpper() == CEnumerator.WRENCHBLOCK.ALPHABET.ToString())
                        {
                            sBlkType = "'A'";
                        }

                        // Replaces every occurrence of this block code at once, so a placeholder
                        // repeated in the query needs only one pass.
                        sDependentQuery = sDependentQuery.Replace("<<" + sBlkCode + ">>", sBlkType);

                        iQueryStartPos = sDependentQuery.IndexOf("<<");    /*"<" In "<" "<" Character Set*/
                        // The loop ends when no "<<" remains. If one remains, the next pass
                        // compares it with the next ">>".
                        if (iQueryStartPos == -1)
                        {
                            break;
                        }
                        iQueryStopPos = sDependentQuery.IndexOf(">>");     /*">" In ">" ">" Character Set*/
                        if (iQueryStopPos == -1)
                        {
                            break;
                        }
                    }
                }
                #endregion
                oResultSet = new DataSet();
                // Runs the fully substituted query as a trial. Only a null DataSet counts as
                // failure here, and the rows returned are not inspected.
                oResultSet = oDbManager.GetData(sDependentQuery);

                if (null == oResultSet)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.NEUTRINO, NEUTRINO_MESSAGES.UNHANDLED_EXCEPTION));
                }
                bQueryRetVal = true;
            }
            catch (Exception ex)
            {
                // Every thrown error, both NucleusException and runtime exceptions, ends here as
                // false with the exception text added to the messages.
                bQueryRetVal = false;
                lstParameters = new List<string>();
                lstParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NEUTRINO, NEUTRINO_MESSAGES.UNHANDLED_EXCEPTION, lstParameters), "", -1, -1, "", 1, null,
                                CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.UNHANDLED_EXCEPTION);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiagnostics = null;
                oDbManager = null;
                oResultSet = null;
                oRowCount = null;
                lstFields = null;
                lstParameters = null;
            }
            return bQueryRetVal;
        }

        /// <summary>
        /// Entry-point validation before a template is created. The checks run in a fixed order,
        /// and each one returns on its first failure: input shape,
        /// ValidateDataCreateNumberingTemplate, create permission, unique template code, and
        /// finally the block-level ValidateNumberingTemplate.
        /// </summary>
        private CEnumerator.ReturnCode ValidateCreateNumberingTemplate(ref DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            // Starts as a failure and becomes SUCCESS only after every check below has passed.
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.UNHANDLED_EXCEPTION;
            DataSet oParamDataSet = null;
            List<string> lstParameters = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTER);
                // Same three-table shape rule as ValidateNumberingTemplate, checked here so that a
                // bad input set is reported before any security or database call is made.
                if ((null == oDsInput) ||
                    (!oDsInput.Tables.Count.Equals(3)) ||
                    (!oDsInput.Tables.Contains("INPUT_MAIN") ||
                    (oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)) ||
                    (!oDsInput.Tables.Contains("INPUT_BLOCK_DETAILS"))
                    || (oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows.Count < 1)
                    )
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NEUTRINO, NEUTRINO_MESSAGES.INVALID_INPUT_SET), "", -1, -1, "", 1, null,
                            CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.UNHANDLED_EXCEPTION);
                    iRetVal = CEnumerator.ReturnCode.UNHANDLED_EXCEPTION;
                    return iRetVal;
                }

                /*Validate Numbering Template Information*/
                if (CEnumerator.ReturnCode.UNHANDLED_EXCEPTION == ValidateDataCreateNumberingTemplate(oDsInput))
                {
                    // Any UNHANDLED_EXCEPTION from the data check stops validation. This method
                    // adds no message of its own at this point.
                    iRetVal = CEnumerator.ReturnCode.UNHANDLED_EXCEPTION;
                    return iRetVal;
                }

                /*Check for required access*/
                if (CEnumerator.SecurityAccess.DENIED == oSecurity.CheckSecurity<CEnumerator.Masters.Security>(CEnumerator.Objects.NEUTRINO, (int)CEnumerator.Masters.Security.CREATE_NUMBER_TEMPLATE, CEnumerator.Masters.Security.ALL_OPERATIONS, moBaton.msLoginName))
                {
                    // A DENIED result for CREATE_NUMBER_TEMPLATE under the current login adds a
                    // security-module message and stops validation.
                    iRetVal = CEnumerator.ReturnCode.UNHANDLED_EXCEPTION;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY, SECURITY_MESSAGES.SECURITY_ACCESS_DENIED), "", -1, -1, "", 1, null,
                            CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.UNHANDLED_EXCEPTION);
                    return iRetVal;
                }
                oParamDataSet = new DataSet();
                CDBManager oDbManager = new CDBManager(ref moBaton);
                // Builds one equality parameter on TEMPLATE_CODE, taken from the first INPUT_MAIN
                // row.
                CSQLManager.MakeParm(ref oParamDataSet, NEUTRINO_NGEN_TEMPLATE_MASTER.TEMPLATE_CODE, CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables["INPUT_MAIN"].Rows[0][NEUTRINO_NGEN_TEMPLATE_MASTER.TEMPLATE_CODE].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                /*Check for duplicate template code. Repetition not allowed */
                if (oDbManager.GetRowCount(NEUTRINO_TABLES.NGEN_TEMPLATE_MASTER, NEUTRINO_NGEN_TEMPLATE_MASTER.MODULE_ID, oParamDataSet) > 0)
                {
                    // A count above zero from NGEN_TEMPLATE_MASTER for this code is treated as an
                    // existing template, and validation stops.
                    iRetVal = CEnumerator.ReturnCode.UNHANDLED_EXCEPTION;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NEUTRINO, NEUTRINO_MESSAGES.DUPLICATE_TEMPLATE_CODE), "", -1, -1, "", 1, null,
                            CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.UNHANDLED_EXCEPTION);
                    return iRetVal;
                }

                /*Validate the rest of the Numbering Template*/
                if (CEnumerator.ReturnCode.UNHANDLED_EXCEPTION == ValidateNumberingTemplate(ref oDsInput))
                {
                    // The block-level checks run last, after permission and code uniqueness have
                    // passed. They add their own messages.
                    iRetVal = CEnumerator.ReturnCode.UNHANDLED_EXCEPTION;
                    return iRetVal;
                }
                else
                {
                    iRetVal = CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the checks above is reported with its message text, and the
                // result stays UNHANDLED_EXCEPTION.
                iRetVal = CEnumerator.ReturnCode.UNHANDLED_EXCEPTION;
                lstParameters = new List<string>();
                lstParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NEUTRINO, NEUTRINO_MESSAGES.UNHANDLED_EXCEPTION, lstParameters), "", -1, -1, "", 1, null,
                                CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.UNHANDLED_EXCEPTION);
            }
            finally
            {
                // The EXIT diagnosis is recorded on every path, including each early return in the
                // try block.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiagnostics = null;
                oParamDataSet = null;
                oSecurity = null;
                lstParameters = null;
            }
            return iRetVal;
        }
    }
}
