/*
 * Updates a stored numbering template from a three-table input DataSet. It builds an ordered list
 * of SQL statements: an update of the template row, deletes of its old block details and block
 * links, and then one statement per new block row and per link row. The whole list is handed to
 * CDBManager.ExecuteSQL in a single call. The same partial class also maps a block separator enum
 * value to its literal text, builds an empty two-table input schema for wrench values, and
 * validates a DataSet against that schema. Every method uses the shared moBaton for messages,
 * login name and client time zone, and brackets its work with CDiagnostics start and end calls.
 */
using System.Data;
using System;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Radar;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PelvaNix
{
    public partial class CNumberGenerator
    {

        #region Functions
        /// <summary>
        /// Needs exactly three tables, with INPUT_MAIN and INPUT_BLOCK_DETAILS each holding at
        /// least one row. Only the first INPUT_MAIN row is read, and its TEMPLATE_ID keys every
        /// statement. The third table is read by the name INPUT_BLOCK_LINKS. That name is not
        /// checked here, so an exception raised there ends up in the catch below. Returns SUCCESS
        /// only when ExecuteSQL succeeds; every other path returns ERR_GENERIC with a message added
        /// to moBaton.
        /// </summary>
        public CEnumerator.ReturnCode UpdateNumberingTemplate(ref DataSet oDsInput)
        {
            // The MethodStart call inside the try is paired with the MethodEnd call in finally, so
            // the end is logged on every return path, including the early returns.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eFnRetCode = CEnumerator.ReturnCode.SUCCESS;
            DataSet oDsParm = null;
            string sNow = string.Empty;
            string sql = string.Empty;
            System.Collections.Generic.List<string> sqlList = null;
            List<string> s_params = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);

                //Check if input dataset contains template
                if (oDsInput == null || oDsInput.Tables.Count != 3 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1
                    || !oDsInput.Tables.Contains("INPUT_BLOCK_DETAILS") || oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows.Count < 1)
                {
                    // Message 2 of the number generator module reports a missing or wrongly shaped
                    // input DataSet; nothing is written to the database on this path.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NUMBERGENERATOR, 2), string.Empty, -1, -1, string.Empty);
                    eFnRetCode = CEnumerator.ReturnCode.ERR_GENERIC;
                    return eFnRetCode;
                }

                //Validate Data in Input Dataset.
                if (ValidateUpdateNumberingTemplate(ref oDsInput) == CEnumerator.ReturnCode.ERR_GENERIC)
                {
                    // Only an ERR_GENERIC result from the validator stops the update, and this
                    // branch adds no message of its own. Any other return code lets the update go
                    // ahead.
                    eFnRetCode = CEnumerator.ReturnCode.ERR_GENERIC;
                    return eFnRetCode;
                }
                oDsParm = new DataSet();

                // Date-only text for the current time, later passed as the LAST_EDITED_ON value.
                sNow = new CTools(ref moBaton).GetDate(CEnumerator.TimeAccuracy.Years, true, CEnumerator.Utilities.CustomDateFormat.DateOnly);

                // Each optional main column becomes a parameter only when it is not DBNull, so a
                // null column is simply absent from the SET clause built below. If a column is
                // missing from the table, the indexer throws and the catch reports it.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_CODE"] != System.DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDsParm, "TEMPLATE_CODE", CEnumerator.DBManager.DataTypes.TEXT, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.NOCHECK);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_DESC"] != System.DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDsParm, "TEMPLATE_DESC", CEnumerator.DBManager.DataTypes.TEXT, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_DESC"].ToString(), CEnumerator.DBManager.DBOperators.NOCHECK);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["MODULE_ID"] != System.DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDsParm, "MODULE_ID", CEnumerator.DBManager.DataTypes.NUMERIC, oDsInput.Tables["INPUT_MAIN"].Rows[0]["MODULE_ID"].ToString(), CEnumerator.DBManager.DBOperators.NOCHECK);
                }
                // The guard above already requires at least one block row, so this always runs
                // here. NO_OF_BLOCKS is the row count as text: three block rows give "3".
                if (oDsInput.Tables.Contains("INPUT_BLOCK_DETAILS") && oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows.Count > 0)
                {
                    CSQLManager.MakeParm(ref oDsParm, "NO_OF_BLOCKS", CEnumerator.DBManager.DataTypes.NUMERIC, oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows.Count.ToString(), CEnumerator.DBManager.DBOperators.NOCHECK);
                }
                // The editor and edit date are always added, whichever optional columns were
                // skipped.
                CSQLManager.MakeParm(ref oDsParm, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.TEXT, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.NOCHECK);
                CSQLManager.MakeParm(ref oDsParm, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, sNow, CEnumerator.DBManager.DBOperators.NOCHECK);
                // Turns the collected parameters into a SET clause, using the client time zone for
                // the date value.
                sql = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParm);

                // Statement order matters: update the template, delete its old detail rows and
                // links, then add the new detail rows and links. Adding before deleting would
                // remove the new rows as well.
                sqlList = new System.Collections.Generic.List<string>();


                //EDIT Task_Template
                s_params = new List<string>();
                s_params.Add(sql);
                s_params.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_ID"].ToString());   
                // The UpdateTemplateDetails statement takes the SET clause first and the template
                // id second, matching the order of s_params.
                sqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.NUMBERGENERATOR, (int)CEnumerator.NumberGenerator.SQL.UpdateTemplateDetails, s_params));
                
                //DELETE old blocks linked to template
                if (oDsInput.Tables.Contains("INPUT_BLOCK_DETAILS") && oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows.Count > 0)
                {
                    s_params = new List<string>();
                    s_params.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_ID"].ToString());          
                    // Clears every existing detail row for the template, so afterwards the
                    // template holds only the blocks sent in this call.
                    sqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.NUMBERGENERATOR, (int)CEnumerator.NumberGenerator.SQL.DeleteTemplateDetail, s_params));
                }
                //DELETE old block links linked to template
                if (oDsInput.Tables.Contains("INPUT_BLOCK_DETAILS") && oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows.Count > 0)
                {
                    s_params = new List<string>();
                    s_params.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_ID"].ToString());          
                    // Old links are cleared as well, even when the input holds no link rows. An
                    // empty link table therefore leaves the template with no links.
                    sqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.NUMBERGENERATOR, (int)CEnumerator.NumberGenerator.SQL.DeleteBlockLink, s_params));
                }           

                for (int i = 0; i < oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows.Count; i++)
                {
                    // A fresh DataSet for each row keeps one row's parameters from carrying over
                    // into the next statement.
                    oDsParm = new DataSet();
                    // Values go through ToString, so a DBNull block column becomes an empty string
                    // rather than being skipped as the main columns were.
                    CSQLManager.MakeParm(ref oDsParm, "TEMPLATE_ID", CEnumerator.DBManager.DataTypes.NUMERIC, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_ID"].ToString(), CEnumerator.DBManager.DBOperators.NOCHECK);
                    CSQLManager.MakeParm(ref oDsParm, "BLOCK_ID", CEnumerator.DBManager.DataTypes.NUMERIC, oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i]["BLOCK_ID"].ToString(), CEnumerator.DBManager.DBOperators.NOCHECK);
                    CSQLManager.MakeParm(ref oDsParm, "POSITION", CEnumerator.DBManager.DataTypes.NUMERIC, oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i]["POSITION"].ToString(), CEnumerator.DBManager.DBOperators.NOCHECK);
                    CSQLManager.MakeParm(ref oDsParm, "IS_INDEPENDENT", CEnumerator.DBManager.DataTypes.NUMERIC, oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i]["IS_INDEPENDENT"].ToString(), CEnumerator.DBManager.DBOperators.NOCHECK);
                    CSQLManager.MakeParm(ref oDsParm, "START_NO", CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i]["START_NO"].ToString(), CEnumerator.DBManager.DBOperators.NOCHECK);
                    CSQLManager.MakeParm(ref oDsParm, "END_NO", CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i]["END_NO"].ToString(), CEnumerator.DBManager.DBOperators.NOCHECK);
                    CSQLManager.MakeParm(ref oDsParm, "SEPERATOR", CEnumerator.DBManager.DataTypes.NUMERIC, oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i]["SEPERATOR"].ToString(), CEnumerator.DBManager.DBOperators.NOCHECK);
                    CSQLManager.MakeParm(ref oDsParm, "DISPLAY_ORDER", CEnumerator.DBManager.DataTypes.NUMERIC, oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i]["DISPLAY_ORDER"].ToString(), CEnumerator.DBManager.DBOperators.NOCHECK);
                    CSQLManager.MakeParm(ref oDsParm, "DEPENDENT_QUERY", CEnumerator.DBManager.DataTypes.TEXT, oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i]["DEPENDENT_QUERY"].ToString(), CEnumerator.DBManager.DBOperators.NOCHECK);
                    CSQLManager.MakeParm(ref oDsParm, "MAPPING_FIELD", CEnumerator.DBManager.DataTypes.TEXT, oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i]["MAPPING_FIELD"].ToString(), CEnumerator.DBManager.DBOperators.NOCHECK);
                    CSQLManager.MakeParm(ref oDsParm, "NEXT_NO", CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i]["NEXT_NO"].ToString(), CEnumerator.DBManager.DBOperators.NOCHECK);
                    CSQLManager.MakeParm(ref oDsParm, "REVERSE_MAPPING_FIELD", CEnumerator.DBManager.DataTypes.TEXT, oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[i]["REVERSE_MAPPING_FIELD"].ToString(), CEnumerator.DBManager.DBOperators.NOCHECK);
                    // This GetSQL overload builds one statement from a table name and the
                    // parameter set.
                    sqlList.Add(CSQLManager.GetSQL("NGEN_TEMPLATE_DETAILS", oDsParm));
                }

                //Insert to block_links
                for (int i = 0; i < oDsInput.Tables["INPUT_BLOCK_LINKS"].Rows.Count; i++)
                {
                    // Each link row pairs a BLOCK_ID with a DEPENDENT_BLOCK_ID under the same
                    // template id.
                    oDsParm = new DataSet();
                    CSQLManager.MakeParm(ref oDsParm, "TEMPLATE_ID", CEnumerator.DBManager.DataTypes.NUMERIC, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_ID"].ToString(), CEnumerator.DBManager.DBOperators.NOCHECK);
                    CSQLManager.MakeParm(ref oDsParm, "BLOCK_ID", CEnumerator.DBManager.DataTypes.NUMERIC, oDsInput.Tables["INPUT_BLOCK_LINKS"].Rows[i]["BLOCK_ID"].ToString(), CEnumerator.DBManager.DBOperators.NOCHECK);
                    CSQLManager.MakeParm(ref oDsParm, "DEPENDENT_BLOCK_ID", CEnumerator.DBManager.DataTypes.NUMERIC, oDsInput.Tables["INPUT_BLOCK_LINKS"].Rows[i]["DEPENDENT_BLOCK_ID"].ToString(), CEnumerator.DBManager.DBOperators.NOCHECK);
                    sqlList.Add(CSQLManager.GetSQL("NGEN_BLOCK_LINKS", oDsParm));
                }
                
                //Execute SQL In Secured Transaction
                if (new CDBManager(ref moBaton).ExecuteSQL(sqlList) != CEnumerator.ReturnCode.SUCCESS)
                {
                    // A failed batch is reported with the template module's EditFailed message;
                    // the finally block still runs before the return.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TEMPLATE, (int)CEnumerator.Template.Messages.EditFailed), string.Empty, -1, -1, string.Empty);
                    eFnRetCode = CEnumerator.ReturnCode.ERR_GENERIC;
                    return eFnRetCode;
                }
                else
                {
                    eFnRetCode = CEnumerator.ReturnCode.SUCCESS;
                }

            }
            catch (Exception oException)
            {
                // Any exception, including a missing table or column, becomes ERR_GENERIC, with
                // its message text passed into the UnHandledError text.
                eFnRetCode = CEnumerator.ReturnCode.ERR_GENERIC;
                List<string> s_Params = new List<string>();
                s_Params.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NUMBERGENERATOR, (Int32)CEnumerator.NumberGenerator.Messages.UnHandledError, s_Params), "", -1, -1, "");
            }
            finally
            {
                // Runs on every exit and logs the method end before the local references are
                // cleared.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oDiag = null;
                oDsParm = null;
                s_params = null;
                sqlList = null;
            }
            return eFnRetCode;
        }

        /// <summary>
        /// Writes the literal text for a separator value into sSeparator and returns SUCCESS. For a
        /// value matching no case, sSeparator keeps whatever the caller passed in, and the result
        /// is ERR_GENERIC.
        /// </summary>
        public CEnumerator.ReturnCode GetBlockSeparator(CEnumerator.NumberGenerator.BlockSeparator eSeparator, ref string sSeparator)
        {
            CDiagnostics oCDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eFnRetCode = CEnumerator.ReturnCode.ERR_GENERIC;

            List<string> s_params;
            try
            {

                oCDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);


                // A negative value adds message 2 but does not return. Execution continues into
                // the switch, where a value matching no case falls to default.
                if (eSeparator < 0)
                {
                    eFnRetCode = CEnumerator.ReturnCode.ERR_GENERIC;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NUMBERGENERATOR, 2), string.Empty, -1, -1, string.Empty);
                }

                switch (eSeparator)
                {
                    case CEnumerator.NumberGenerator.BlockSeparator.FWDSLASH:
                        {
                            sSeparator = "/";
                            eFnRetCode = CEnumerator.ReturnCode.SUCCESS;
                            break;
                        }
                    case CEnumerator.NumberGenerator.BlockSeparator.BWDSLASH:
                        {
                            sSeparator = @"\";
                            eFnRetCode = CEnumerator.ReturnCode.SUCCESS;
                            break;
                        }
                    case CEnumerator.NumberGenerator.BlockSeparator.SPACE:
                        {
                            sSeparator = " ";
                            eFnRetCode = CEnumerator.ReturnCode.SUCCESS;
                            break;
                        }
                    case CEnumerator.NumberGenerator.BlockSeparator.HYPHEN:
                        {
                            sSeparator = "-";
                            eFnRetCode = CEnumerator.ReturnCode.SUCCESS;
                            break;
                        }
                    case CEnumerator.NumberGenerator.BlockSeparator.DOT:
                        {
                            sSeparator = ".";
                            eFnRetCode = CEnumerator.ReturnCode.SUCCESS;
                            break;
                        }
                    case CEnumerator.NumberGenerator.BlockSeparator.NONE:
                        {
                            // NONE gives an empty string with SUCCESS, so joining blocks with it
                            // puts no character between them.
                            sSeparator = "";
                            eFnRetCode = CEnumerator.ReturnCode.SUCCESS;
                            break;
                        }
                    default:
                        {
                            // The default case adds no message; apart from a negative value, an
                            // unknown separator is reported only through the return code.
                            eFnRetCode = CEnumerator.ReturnCode.ERR_GENERIC;
                            break;
                        }
                }

            }
            catch (Exception oException)
            {
                eFnRetCode = CEnumerator.ReturnCode.ERR_GENERIC;
                s_params = new List<string>();
                s_params.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NUMBERGENERATOR, (Int32)CEnumerator.NumberGenerator.Messages.UnHandledError, s_params), "", -1, -1, "");
            }
            finally
            {
                oCDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oCDiag = null;
                s_params = null;
            }
            return eFnRetCode;
        }
        
        /// <summary>
        /// Returns an empty DataSet with INPUT_MAIN and INPUT_BLOCK_DETAILS, for callers to fill
        /// and then check with ValidateDataWrenchValues. There is no catch block, so an exception
        /// propagates to the caller after the finally block logs the method end.
        /// </summary>
        public DataSet GetSchemaWrenchValues()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDsRetVal = new DataSet();
            DataTable oDtTemp = null;

            try
            {

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);
                CTools oTools = new CTools(ref moBaton);

                oDtTemp = new DataTable();
                oDtTemp.TableName = "INPUT_MAIN";

                oTools.AddInputDataColumn(ref oDtTemp, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NUMERIC, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTemp, "TEMPLATE_ID", CEnumerator.DBManager.DataTypes.NUMERIC, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTemp, "BLOCK_ID", CEnumerator.DBManager.DataTypes.NUMERIC, true, false, null, null, null, false, false, 0);

                oDsRetVal.Tables.Add(oDtTemp);


                oDtTemp = new DataTable();
                oDtTemp.TableName = "INPUT_BLOCK_DETAILS";

                // INPUT_BLOCK_DETAILS repeats PROCESS_ID and BLOCK_ID, which tie each block value
                // to a row in INPUT_MAIN, and adds BLOCK_VALUE as text.
                oTools.AddInputDataColumn(ref oDtTemp, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NUMERIC, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTemp, "BLOCK_ID", CEnumerator.DBManager.DataTypes.NUMERIC, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTemp, "BLOCK_VALUE", CEnumerator.DBManager.DataTypes.TEXT, true, false, null, null, null, false, false, 0);

                oDsRetVal.Tables.Add(oDtTemp); 

                // PROCESS_ID is the key of INPUT_MAIN, so the DataTable rejects a second row with
                // the same PROCESS_ID.
                oDsRetVal.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsRetVal.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oDiag = null;
                oDtTemp = null;
            }
            return oDsRetVal;
        }

        /// <summary>
        /// Checks a DataSet shaped like the one from GetSchemaWrenchValues. Both tables are
        /// validated even when the first fails, so all of their messages are collected. SUCCESS
        /// requires both checks to pass; anything else is ERR_GENERIC.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataWrenchValues(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eFnRetCode = CEnumerator.ReturnCode.ERR_GENERIC;
            string sTable = string.Empty;
            string sMandatoryFields = string.Empty;
            string sIntegerFields = string.Empty;
            System.Collections.Generic.List<CMessage> oMessageList = null;
            System.Collections.Generic.List<string> s_Params = null;
            bool bValidMainTable = false;
            bool bValidOwnerStatesTable = false;
          
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);

                if (oDsInput == null)
                {
                    // The null check and the table-count check throw, and the catch below turns
                    // each into an UnHandledError message that carries this text.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.NUMBERGENERATOR, 2));
                }

                //check if there are 2 tables 
                if (oDsInput.Tables.Count != 2)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.NUMBERGENERATOR, (Int32)CEnumerator.NumberGenerator.Messages.InvalidColumnCount));
                }

                oMessageList = new System.Collections.Generic.List<CMessage>();
                CTools oTools = new CTools(ref moBaton);

                //Check if mandatory input columns are passed in INPUT_MAIN
                sTable = "INPUT_MAIN";
                sMandatoryFields = "PROCESS_ID, TEMPLATE_ID, BLOCK_ID";                
                sIntegerFields = "PROCESS_ID, TEMPLATE_ID, BLOCK_ID";
                // INPUT_MAIN is checked for both presence and integer form of its three id
                // columns, with messages gathered in oMessageList.
                bValidMainTable = oTools.ValidateInputDataTable(CEnumerator.Modules.NUMBERGENERATOR, ref oMessageList, ref oDsInput, sTable, sMandatoryFields, sIntegerFields, null);

                //Check if mandatory input columns are passed in INPUT_BLOCK_DETAILS
                sTable = "INPUT_BLOCK_DETAILS";
                sMandatoryFields = "PROCESS_ID, BLOCK_ID, BLOCK_VALUE";
                // BLOCK_VALUE is text, so no integer list is passed for this table; its PROCESS_ID
                // and BLOCK_ID are checked only for presence.
                bValidOwnerStatesTable = oTools.ValidateInputDataTable(CEnumerator.Modules.NUMBERGENERATOR, ref oMessageList, ref oDsInput, sTable, sMandatoryFields, null, null);

                // Only true from both table checks gives SUCCESS; otherwise the starting
                // ERR_GENERIC value stays.
                if (bValidMainTable == true)
                {
                    if (bValidOwnerStatesTable == true)
                    {
                        eFnRetCode = CEnumerator.ReturnCode.SUCCESS;
                    }
                }


            }
            catch (Exception oException)
            {
                s_Params = new List<string>();
                s_Params.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NUMBERGENERATOR, (Int32)CEnumerator.NumberGenerator.Messages.UnHandledError, s_Params), string.Empty, -1, -1, string.Empty);
                eFnRetCode = CEnumerator.ReturnCode.ERR_GENERIC;
            }
            finally
            {
                if (oMessageList != null && oMessageList.Count > 0)
                {
                    // Collected validation messages are copied to moBaton in finally, so they
                    // reach the caller even when an exception cut the checks short.
                    moBaton.Messages.AddRange(oMessageList);
                }
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oDiag = null;
                sTable = null;                            
                sMandatoryFields = null;
                sIntegerFields = null;
                oMessageList = null;

                s_Params = null;

            }
            return eFnRetCode;
        }

        #endregion
    }
}
