/*
 * Creates a numbering template and checks whether one can be removed. CreateNumberingTemplate
 * validates the input DataSet and reserves a template id through GetNextId. It then builds one
 * insert statement for the master row, one per block row and one per block link, and passes the
 * whole list to a single ExecuteSQL call. On success it writes the new id back into INPUT_MAIN.
 * For removal, GetSchemaRemoveNumberingTemplate builds the expected input shape, and
 * ValidateRemoveNumberingTemplate runs ValidateDataRemoveNumberingTemplate, a security check and a
 * usage check, with every step reporting through moBaton.Messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.Utilities;
using static Wrench_Shared.CEnumerator.Objects;
using static Wrench_Shared.CEnumerator.Masters;
using static Wrench_Shared.CEnumerator.NumberGenerator;
using Security = Wrench_Shared.CEnumerator.Masters.Security;

namespace PelvaNix
{
    public partial class CNumberGenerator
    {
        /// <summary>
        /// This function is used to create a numbering Template
        /// </summary>
        /// <param name="oDsInput">Input details{
        /// Table Name will be INPUT_MAIN with the following columns:
        ///    TEMPLATE_CODE       : string
        ///    TEMPLATE_DESC       : string
        ///    MODULE_ID           : int
        /// 
        /// Table Name will be INPUT_BLOCK_DETAILS with the following columns:
        ///    BLOCK_ID            : int
        ///    POSITION            : int
        ///    IS_INDEPENDENT      : int
        ///    START_NO            : long
        ///    END_NO              : long
        ///    SEPERATOR           : int
        ///    DISPLAY_ORDER       : int
        ///    DEPENDENT_QUERY     : string
        ///    MAPPING_FIELD       : string
        ///    NEXT_NO             : long
        ///    REVERSE_MAPPING_FIELD: string
        ///
        /// Table Name will be INPUT_BLOCK_LINKS with the following columns:
        ///    BLOCK_ID            : int
        ///    DEPENDENT_BLOCK_ID  : int
        ///}
        /// </param>
        /// <returns>
        /// Success : Successfull
        /// Failure : Failure
        /// </returns>   
        public ReturnCode CreateNumberingTemplate(ref DataSet oDsInput)
        {
            // Each method pairs a Method diagnosis on entry with a MethodExit diagnosis in its
            // finally block, so the exit trace also runs on the early returns below.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            ReturnCode eReturnCode = ReturnCode.Successfull;
            CTools oTools = new CTools(ref moBaton);
            DataSet oDsDBAccess = null;
            List<string> sParamList = null;
            List<string> sDBAccessList = null;
            string sSysDate = string.Empty;
            // Stays -1 until GetNextId returns; on success it is used both as the key of every
            // generated statement and as the value written back to the caller.
            int iTemplId = -1;

            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Method);

                // The table count must be exactly three, so a DataSet with an extra table is
                // rejected here. Only INPUT_MAIN and INPUT_BLOCK_DETAILS are checked by name and
                // must each have at least one row; INPUT_BLOCK_LINKS may be empty.
                if (oDsInput == null || oDsInput.Tables.Count != 3 ||
                    !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1
                    || !oDsInput.Tables.Contains("INPUT_BLOCK_DETAILS")
                    || oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage
                        (Modules.Masters, 2, null));

                    eReturnCode = ReturnCode.Failure;
                    return eReturnCode;
                }

                // Deeper validation is delegated, and any result other than SUCCESS fails without
                // this method adding a message of its own.
                if (ValidateCreateNumberingTemplate(ref oDsInput) != ReturnCode.SUCCESS)
                {
                    eReturnCode = ReturnCode.Failure;
                    return eReturnCode;
                }

                // The id is reserved before any SQL is built; if GetNextId throws, the catch below
                // turns it into Failure with the generic message carrying the exception text.
                iTemplId = GetNextId(CEnumerator.NumberGenerator.Identifiers.Template);
                oDsDBAccess = new DataSet();
                // Millisecond timestamp used as LAST_EDITED_ON for the master row.
                sSysDate = oTools.GetDate(TimeAccuracy.Milliseconds, false, CustomDateFormat.Default);

                // Parameters accumulate in oDsDBAccess and GetSQL renders them into the named
                // statement. Only row 0 of INPUT_MAIN is read, and NO_OF_BLOCKS is the block row
                // count, so three block rows give 3.
                CSQLManager.MakeParm(ref oDsDBAccess, "TEMPLATE_ID", DBManager.DataTypes.Integer, iTemplId.ToString());
                CSQLManager.MakeParm(ref oDsDBAccess, "TEMPLATE_CODE", DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_CODE"].ToString());
                CSQLManager.MakeParm(ref oDsDBAccess, "TEMPLATE_DESC", DBManager.DataTypes.String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_DESC"].ToString());
                CSQLManager.MakeParm(ref oDsDBAccess, "MODULE_ID", DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["MODULE_ID"].ToString());
                CSQLManager.MakeParm(ref oDsDBAccess, "NO_OF_BLOCKS", DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows.Count.ToString());
                CSQLManager.MakeParm(ref oDsDBAccess, "LAST_EDITED_BY", DBManager.DataTypes.String, moBaton.msLoginName);
                CSQLManager.MakeParm(ref oDsDBAccess, "LAST_EDITED_ON", DBManager.DataTypes.DateTime, sSysDate);


                // The master statement goes first, then the block details, then the links; this is
                // the order in which the list is handed to ExecuteSQL.
                sDBAccessList = new List<string>();
                sDBAccessList.Add(CSQLManager.GetSQL("NGEN_TEMPLATE_MASTER", oDsDBAccess));

                for (int i = 0; i < oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows.Count; i++)
                {
                    // A fresh DataSet per row makes each statement carry only that row's
                    // parameters.
                    oDsDBAccess = new DataSet();

                    CSQLManager.MakeParm(ref oDsDBAccess, "TEMPLATE_ID", DBManager.DataTypes.Integer, iTemplId.ToString());
                    CSQLManager.MakeParm(ref oDsDBAccess, "BLOCK_ID", DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i]["BLOCK_ID"].ToString());
                    CSQLManager.MakeParm(ref oDsDBAccess, "POSITION", DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i]["POSITION"].ToString());
                    CSQLManager.MakeParm(ref oDsDBAccess, "IS_INDEPENDENT", DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i]["IS_INDEPENDENT"].ToString());
                    CSQLManager.MakeParm(ref oDsDBAccess, "START_NO", DBManager.DataTypes.Long, oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i]["START_NO"].ToString());
                    CSQLManager.MakeParm(ref oDsDBAccess, "END_NO", DBManager.DataTypes.Long, oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i]["END_NO"].ToString());
                    CSQLManager.MakeParm(ref oDsDBAccess, "SEPERATOR", DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i]["SEPERATOR"].ToString());
                    CSQLManager.MakeParm(ref oDsDBAccess, "DISPLAY_ORDER", DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i]["DISPLAY_ORDER"].ToString());
                    // Values are taken with ToString, so a DBNull cell becomes an empty string
                    // rather than raising an error.
                    CSQLManager.MakeParm(ref oDsDBAccess, "DEPENDENT_QUERY", DBManager.DataTypes.String, oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i]["DEPENDENT_QUERY"].ToString());
                    CSQLManager.MakeParm(ref oDsDBAccess, "MAPPING_FIELD", DBManager.DataTypes.String, oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i]["MAPPING_FIELD"].ToString());
                    CSQLManager.MakeParm(ref oDsDBAccess, "NEXT_NO", DBManager.DataTypes.Long, oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i]["NEXT_NO"].ToString());
                    CSQLManager.MakeParm(ref oDsDBAccess, "REVERSE_MAPPING_FIELD", DBManager.DataTypes.String, oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i]["REVERSE_MAPPING_FIELD"].ToString());

                    sDBAccessList.Add(CSQLManager.GetSQL("NGEN_TEMPLATE_DETAILS", oDsDBAccess));
                }

                // Read by name without a separate check; when it has zero rows no link statements
                // are added and only master and details are executed.
                for (int i = 0; i < oDsInput.Tables["INPUT_BLOCK_LINKS"].Rows.Count; i++)
                {
                    oDsDBAccess = new DataSet();

                    CSQLManager.MakeParm(ref oDsDBAccess, "TEMPLATE_ID", DBManager.DataTypes.Integer, iTemplId.ToString());
                    CSQLManager.MakeParm(ref oDsDBAccess, "BLOCK_ID", DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_BLOCK_LINKS"].Rows[i]["BLOCK_ID"].ToString());
                    CSQLManager.MakeParm(ref oDsDBAccess, "DEPENDENT_BLOCK_ID", DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_BLOCK_LINKS"].Rows[i]["DEPENDENT_BLOCK_ID"].ToString());

                    sDBAccessList.Add(CSQLManager.GetSQL("NGEN_BLOCK_LINKS", oDsDBAccess));
                }

                // All statements go in one call; if it does not report Successfull, message 26 is
                // added and INPUT_MAIN is left without the new id.
                if (new CDBManager(ref moBaton).ExecuteSQL(sDBAccessList) != ReturnCode.Successfull)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage
                        (Modules.NumberGenerator, 26, null));

                    eReturnCode = ReturnCode.Failure;
                }
                else
                {
                    // The TEMPLATE_ID column is added only when absent, so the caller can read the
                    // new id through the ref DataSet; only row 0 receives the value.
                    if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("TEMPLATE_ID"))
                    {
                        oDsInput.Tables["INPUT_MAIN"].Columns.Add("TEMPLATE_ID");
                    }
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_ID"] = iTemplId;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including the ones GetNextId throws, ends here as Failure with
                // message 1 holding the exception text.
                eReturnCode = ReturnCode.Failure;
                sParamList = new List<string>();
                sParamList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage
                    (Modules.Masters, 1, sParamList));
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.MethodExit);
                oDiag = null;
                oTools = null;
                oDsDBAccess = null;
                sParamList = null;
                sDBAccessList = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// This function returns the next identifier number of defined type stored in CONFIG_NGEN table in database
        /// </summary>
        /// <param name="eIdentifierType">Identifier for which the id is required</param>
        /// <param name="iIdentifierCount">Optional, pass the count of identifers that you want. For example, if two identifiers are required, pass 2</param>
        /// <returns>Success: Identifier No
        /// Failure: throws an exception</returns>
        private int GetNextId(NumberGenerator.Identifiers eIdentifierType, int iIdentifierCount = 1)
        {
            // There is no catch here, so every failure reaches the caller as an exception after
            // the finally block has released the lock.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataTable oIdentifierNo = null;
            string sQuery = string.Empty;
            string sQueryTable = string.Empty;
            string sQueryColumn = string.Empty;
            List<string> sParamList = null;
            int iIdentifierNo = -1;
            int iNativeServerId = -1;
            int iIdentifierNumber = -1;

            try
            {
                // oLock is taken before the counter is read and the id is composed, so callers
                // sharing it are serialised; it is released in finally even when a throw occurs.
                oLock.WaitOne();
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Method);

                sQueryTable = "CONFIG_NGEN";

                // A zero or negative count is treated as a request for one id.
                if (iIdentifierCount <= 0)
                {
                    iIdentifierCount = 1;
                }


                // Set the column name on which depending to fetch the ID
                if (eIdentifierType == CEnumerator.NumberGenerator.Identifiers.Template)
                {
                    sQueryColumn = "NEXT_NGEN_TEMPLATE_ID";
                }
                else if (eIdentifierType == CEnumerator.NumberGenerator.Identifiers.ListIds)
                {
                    sQueryColumn = "NGEN_LIST_ID";
                }
                else if (eIdentifierType == CEnumerator.NumberGenerator.Identifiers.AutomaticNumber)
                {
                    sQueryColumn = "NGEN_AUTO_ID";
                }
                

                // Query 1035 receives its arguments in this order: table, column, count.
                sParamList = new List<string>();
                sParamList.Add(sQueryTable);
                sParamList.Add(sQueryColumn);
                sParamList.Add(iIdentifierCount.ToString());

                sQuery = CSQLManager.GetSQL(Modules.NumberGenerator, 1035, sParamList);

                CDBManager oDB = new CDBManager(ref moBaton);
                oIdentifierNo = new DataTable();

                // A Failure from the query throws message 26, and an empty result throws message
                // 32.
                if (oDB.SQLOutOfTrans(sQuery, ref oIdentifierNo) == ReturnCode.Failure)
                {
                    throw (new NucleusException(CMsgManager.GetMessage
                        (Modules.NumberGenerator, 26, null)));
                }

                if (oIdentifierNo == null || oIdentifierNo.Rows.Count <= 0)
                {
                    throw (new NucleusException(CMsgManager.GetMessage
                        (Modules.NumberGenerator, 32, null)));
                }

                // If the first cell does not parse, TryParse leaves 0. The count is then
                // subtracted: a returned 108 with a count of 1 gives 107, and an unparsable cell
                // gives -1.
                int.TryParse(oIdentifierNo.Rows[0][0].ToString(), out iIdentifierNo);
                iIdentifierNo -= iIdentifierCount;

                // Fetch the Native Server Id
                if (oDB.GetFieldValue("SYS_CONFIG", "NATIVE_SERVER_ID",
                    ref iNativeServerId) == ReturnCode.Failure
                    || iNativeServerId <= 0)
                {
                    throw (new NucleusException(CMsgManager.GetMessage
                        (Modules.NumberGenerator, 41, null)));
                }

                // Prefix the identifier with NATIVE_SERVER_ID and a zero
                int.TryParse(iNativeServerId + "0" + iIdentifierNo, out iIdentifierNumber);

                // Catches the zero left by a failed parse, as well as any non-positive result, and
                // throws message 200.
                if (iIdentifierNumber < 1)
                {
                    throw (new NucleusException(CMsgManager.GetMessage
                        (Modules.NumberGenerator, 200, null)));
                }
            }
            finally
            {
                oLock.ReleaseMutex();
                oDiag.WrenchDiagnosis(DiagnosisTrigger.MethodExit);
                oDiag = null;
                oIdentifierNo = null;
                sParamList = null;
            }

            // Only one composed number is returned even when iIdentifierCount is greater than one.
            return iIdentifierNumber;
        }


        /// <summary>
        /// This function gets Schema of Remove Numbering Template
        /// </summary>
        /// INPUT_MAIN
        /// Column Details:
        ///  PROCESS_ID	: int
        ///  TMPL_ID      : int

        public DataSet GetSchemaRemoveNumberingTemplate()
        {
            // There is no catch here; an exception while building the schema propagates after the
            // exit diagnosis runs.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDsInput = new DataSet();
            DataTable oDtTable = null;

            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Method);
                CTools oTools = new CTools(ref moBaton);

                // Creating the Table "INPUT_MAIN"
                oDtTable = new DataTable();
                oDtTable.TableName = "INPUT_MAIN";

                // Both columns are created as integer input columns through the shared tool, and
                // the remove validators read them by these names.
                oTools.AddInputDataColumn(ref oDtTable, "PROCESS_ID", DBManager.DataTypes.Integer, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTable, "TMPL_ID", DBManager.DataTypes.Integer, true, false, null, null, null, false, false, 0);

                // Add the Table to the Dataset
                oDsInput.Tables.Add(oDtTable);

                // PROCESS_ID is the primary key, so the same PROCESS_ID cannot appear twice in
                // INPUT_MAIN.
                oDsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.MethodExit);
                oDiag = null;
                oDtTable = null;
            }

            return oDsInput;
        }
        /// <summary>
        /// This function validate the INPUT Data for Remove Numbering Template
        /// </summary>
        /// <param name="oDsInput">Input details{
        /// Refer  /// INPUT_MAIN
        /// Column Details:
        ///  PROCESS_ID	: int
        ///  TMPL_ID      : int
        /// </param>
        /// <returns>Success : Successfull
        /// Failure : Failure
        /// </returns>
        private ReturnCode ValidateDataRemoveNumberingTemplate(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Starts as Failure; only a true result from ValidateInputDataTable turns it into
            // Successfull.
            ReturnCode eReturnCode = ReturnCode.Failure;
            string sTableName = string.Empty;
            string sColumnName = string.Empty;
            string sMandatoryColumns = string.Empty;
            List<CMessage> oLcMessage = null;
            List<string> sParamList = null;

            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Method);
                // If INPUT_MAIN is absent, the string indexer yields null and the Rows access
                // throws; the catch reports that like any other exception.
                if (oDsInput == null ||
                            oDsInput.Tables.Count < 1 ||
                            oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw (new NucleusException(CMsgManager.GetMessage(Modules.Masters, 2, null)));
                }

                sTableName = "INPUT_MAIN";

                // Both columns are listed, and both are mandatory, as comma-separated names in the
                // form the tool expects.
                sColumnName = "PROCESS_ID, TMPL_ID";

                sMandatoryColumns = "PROCESS_ID, TMPL_ID";

                CTools oTools = new CTools(ref moBaton);

                oLcMessage = new List<CMessage>();

                // Validate 
                if (oTools.ValidateInputDataTable(Modules.Masters, ref oLcMessage, ref oDsInput,
                    sTableName, sColumnName, sMandatoryColumns) == true)
                {
                    eReturnCode = ReturnCode.Successfull;
                }

            }
            catch (Exception ex)
            {
                sParamList = new List<string>();
                sParamList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage
                    (Modules.Masters, 1, sParamList));
            }
            finally
            {
                // Runs on every exit path, appending validation messages after any exception
                // message added by the catch.
                if (oLcMessage != null && oLcMessage.Count > 0)
                {
                    moBaton.Messages.AddRange(oLcMessage);
                }
                oDiag.WrenchDiagnosis(DiagnosisTrigger.MethodExit);
                oDiag = null;
                oLcMessage = null;
                sParamList = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// This function validates the removal of a Numbering Template
        /// </summary>
        /// <param name="oDsInput">Input details{
        /// Refer  /// INPUT_MAIN
        /// Column Details:
        ///  PROCESS_ID	: int
        ///  TMPL_ID      : int
        /// </param>
        /// <returns>Success : Successfull
        /// Failure : Failure
        /// </returns>
        private ReturnCode ValidateRemoveNumberingTemplate(ref DataSet oDsInput)
        {
            // Diagonos the method
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Starts as Failure; only the final usage check sets Successfull, so every early
            // return and every exception reports Failure.
            CSecurity oSecurity = new CSecurity(ref moBaton);
            // Set th return code to failure
            ReturnCode eReturnCode = ReturnCode.Failure;
            DataSet oInputDsLocal = null;
            List<string> sParamList = null;

            try
            {
                //Diagnos the method
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Method);

                //Check Input Empty condition
                if (oDsInput == null ||
                    oDsInput.Tables.Count < 1 ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw (new NucleusException(CMsgManager.GetMessage
                         (Modules.Masters, 2, null)));
                }

                // Validate the input data
                if (ValidateDataRemoveNumberingTemplate(oDsInput) == ReturnCode.Failure)
                {
                    eReturnCode = ReturnCode.Failure;
                    return eReturnCode;
                }

                // Check security
                if (oSecurity.CheckSecurity<Security>(Objects.NumberGenerator, 45, Security.Remove, moBaton.msLoginName
                    ) != SecurityAccess.Allowed)
                {
                    eReturnCode = ReturnCode.Failure;

                    // Add user message
                    moBaton.Messages.Add(CMsgManager.GetMessage
                        (Modules.Common, 172, null));
                    return eReturnCode;
                }

                CDBManager oDB = new CDBManager(ref moBaton);

                oInputDsLocal = new DataSet();

                // TMPL_ID from row 0 is passed as the DOC_NUM_TEMPLATE_ID parameter; other rows of
                // INPUT_MAIN are not checked.
                CSQLManager.MakeParm(ref oInputDsLocal, "DOC_NUM_TEMPLATE_ID", DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TMPL_ID"].ToString());

                // A count above zero from ORDER_DOC_NUM_TEMPLATE for this template blocks removal
                // with message 24; zero lets removal proceed.
                if (oDB.GetRowCount("ORDER_DOC_NUM_TEMPLATE", "ORDER_ID", oInputDsLocal) > 0)
                {
                    eReturnCode = ReturnCode.Failure;
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Masters, 24,
                      null));
                }
                else
                {
                    eReturnCode = ReturnCode.Successfull;
                }
            }
            catch (Exception ex)
            {
                // Reached by the empty-input throw and by errors from the security or database
                // calls; eReturnCode is still Failure.
                sParamList = new List<string>();
                sParamList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Masters, 1, sParamList));
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.MethodExit);
                oDiag = null;
                oSecurity = null;
                oInputDsLocal = null;
                sParamList = null;
            }

            // Return the flag
            return eReturnCode;
        }
    }
}
