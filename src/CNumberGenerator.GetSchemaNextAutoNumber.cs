using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Wrench_Utilities;
using PelvaNix;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using static Wrench_Shared.CEnumerator;
using System.Globalization;

namespace PelvaNix
{
    public partial class CNumberGenerator
    {
        /// <summary>
        /// Appends to the three ref strings instead of replacing them, so callers normally pass
        /// them in empty. rsGeneratedNumber gets the formatted block values joined by each block's
        /// configured separator, rsWrenchNumber gets the raw input values, and rsWrenchBlocks gets
        /// the block ids, both joined by the internal marker. For blocks A and B with values X and
        /// Y and separator "-", the display number is "X-Y".
        /// </summary>
        private ReturnCode ConstructNumber(DataSet oDsBlockDetails, DataSet oDsInput, ref string rsGeneratedNumber, ref string rsWrenchNumber,ref string rsWrenchBlocks)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            ReturnCode oReturnCode = ReturnCode.Successful;
            NumberGenerator.BlockSeparator oBlockSeparator = NumberGenerator.BlockSeparator.None;
            string sBlockSeperator = null;
            string sDateFormat = string.Empty;
            string sBlockValue = null;
            DataTable oDtTemp = null;
            List<string> oSBMessageParam = null;
            string sBlockValue1 = string.Empty; 
            // Fixed internal delimiter of 20 characters, used for rsWrenchNumber and
            // rsWrenchBlocks; its length is subtracted at the end to drop the last copy.
            string sWrenchBlokSeperator = "_#WRENCH_SEPERATOR#_";

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);
                CDBManager oDBManager = new CDBManager(ref moBaton);
                // The early return inside try still runs the finally block, so the exit diagnosis
                // is logged on this path too.
                if (oDsBlockDetails == null || oDsInput == null || oDsBlockDetails.Tables.Count == 0 || oDsInput.Tables.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.NUCLEUS_BIZLOGIC, (int)CEnumerator.BizLogicMessages.OBJECT_REFERENCE_NOT_SET, null));
                    oReturnCode = ReturnCode.BaseFailed;
                    return oReturnCode;
                }

                //sort block details by DISPLAY ORDER column a value
                oDsBlockDetails.Tables["BLOCK_DETAILS"].DefaultView.Sort = "DISPLAY_ORDER";
                oDtTemp = new DataTable();
                // Setting Sort only orders the DefaultView, not the Rows collection, so ToTable is
                // needed to get a copy whose rows really come in DISPLAY_ORDER order.
                oDtTemp = oDsBlockDetails.Tables["BLOCK_DETAILS"].DefaultView.ToTable();



                // Values are reset for each block, so a block with no matching input row adds only
                // its separator to the display number and an empty value to the internal number.
                for (int iRow = 0; iRow < oDtTemp.Rows.Count; iRow++)
                {
                    sBlockValue = null;
                    sBlockValue1 = string.Empty;
                    // Linear search of the input rows by BLOCK_ID text; the break after a match
                    // means the first matching input row wins if an id repeats.
                    for (int iIndex = 0; iIndex < oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows.Count; iIndex++)
                    {
                        if (oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[iIndex]["BLOCK_ID"].ToString() == oDtTemp.Rows[iRow]["BLOCK_ID"].ToString())
                        {
                            

                            // BLOCK_TYPE is checked before DATA_TYPE, so a DATE block always goes
                            // through date formatting whatever its data type.
                            if (oDtTemp.Rows[iRow]["BLOCK_TYPE"].ToString().ToUpper()=="DATE")
                            {
                                sDateFormat = oDtTemp.Rows[iRow]["DATE_FORMAT"].ToString();
                                if (sDateFormat.Length > 0)                                   
                                {
                                    // Maps the configured upper-case patterns to .NET custom
                                    // format strings, where "yy" and "dd" must be lower case for
                                    // year and day. A pattern not listed here is passed to
                                    // ToString unchanged.
                                    switch (sDateFormat)  
                                    {
                                  case ("MM/YY"):  
                                            
                                        sDateFormat = "MM/yy";  
                                               break;  
     
                                  case ("MMM/YY"):  
                                                 sDateFormat = "MMM/yy";
                                               break;
                                       
                                  case ("MM/YYYY"):  
                                               sDateFormat = "MM/yyyy";
                                               break;
 
                                  case ("MMM/YYYY"):  
                                               sDateFormat = "MMM/yyyy";
                                               break;
                                       
                                  case ("DD/MM/YYYY"):  
                                              sDateFormat = "dd/MM/yyyy";
                                               break;
 
                                  case ("DD/MM/YY"):  
                                              sDateFormat = "dd/MM/yy";
                                               break;
                                   
                                  case ("DD/MMM/YYYY"):  
                                              sDateFormat = "dd/MMM/yyyy";
                                               break;
                                    }
  
                                }


                                try
                                {
                                    // The input text is parsed with the current culture but
                                    // written with en-US, so "/" in the pattern comes out as a
                                    // slash. Text that does not parse as a date falls into the
                                    // catch and is used as typed.
                                    sBlockValue = Convert.ToDateTime(oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[iIndex]["BLOCK_VALUE"].ToString()).ToString(sDateFormat, CultureInfo.CreateSpecificCulture("en-US"));
                                }
                                catch
                                {
                                    sBlockValue = oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[iIndex]["BLOCK_VALUE"].ToString();
                                }
                                // The internal number always keeps the unformatted input value, so
                                // it can differ from the display number for date blocks.
                                sBlockValue1 = oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[iIndex]["BLOCK_VALUE"].ToString();                                
                                    
                            }
                           

                            else if (oDtTemp.Rows[iRow]["DATA_TYPE"].ToString().ToUpper() == "PRE-DEFINED")
                            {
                                sBlockValue1 = sBlockValue = oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[iIndex]["BLOCK_VALUE"].ToString();
                            }

                            else
                            {
                                sBlockValue = oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[iIndex]["BLOCK_VALUE"].ToString();
                                sBlockValue1 = oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[iIndex]["BLOCK_VALUE"].ToString();
                            }
                            break;
                        }
                    }

                    // A non-numeric SEPERATOR makes Convert.ToInt32 throw, which the outer catch
                    // turns into BaseFailed. For a negative value sBlockSeperator keeps whatever
                    // the previous block resolved to, since it is declared outside the loop.
                    if (Convert.ToInt32(oDtTemp.Rows[iRow]["SEPERATOR"].ToString()) >= 0)
                    {
                        Enum.TryParse(oDtTemp.Rows[iRow]["SEPERATOR"].ToString(), out oBlockSeparator);
                        if (GetBlockSeparator(oBlockSeparator, ref sBlockSeperator) != ReturnCode.Successful)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.NUCLEUS_BIZLOGIC, (int)CEnumerator.BizLogicMessages.FAILED_TO_GET_BLOCK_SEPARATOR, null));
                            oReturnCode = ReturnCode.BaseFailed;
                            return oReturnCode;
                        }
                    }

                    // The separator is appended after every block, including the last; the
                    // trailing one is trimmed after the loop.
                    rsGeneratedNumber = rsGeneratedNumber + sBlockValue + sBlockSeperator;
                    rsWrenchNumber = rsWrenchNumber + sBlockValue1 + sWrenchBlokSeperator;
                    rsWrenchBlocks = rsWrenchBlocks + oDtTemp.Rows[iRow]["BLOCK_ID"].ToString() + sWrenchBlokSeperator;
                }

                // Uses the separator enum of the last block processed and removes exactly one
                // trailing character from the display number.
                if (oBlockSeparator != NumberGenerator.BlockSeparator.None)
                {
                    rsGeneratedNumber = rsGeneratedNumber.Substring(0, rsGeneratedNumber.Length - 1);
                }

                // With no block rows and empty ref strings, the length here goes negative and
                // Substring throws, which the catch reports as BaseFailed.
                rsWrenchNumber = rsWrenchNumber.Substring(0, rsWrenchNumber.Length - sWrenchBlokSeperator.Length);
                rsWrenchBlocks = rsWrenchBlocks.Substring(0, rsWrenchBlocks.Length - sWrenchBlokSeperator.Length);


            }
            catch (Exception ex)
            {
                // Any exception is reported as UNEXPECTED_ERROR with its message; the ref strings
                // may already hold partial text by then.
                oReturnCode = ReturnCode.BaseFailed;
                oSBMessageParam = new List<string>();
                oSBMessageParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.NUCLEUS_BIZLOGIC, (int)CEnumerator.BizLogicMessages.UNEXPECTED_ERROR, oSBMessageParam));
            }
            finally
            {
                // Runs on every path, including the early returns, so entry and exit diagnoses
                // stay paired.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDtTemp = null;
                oSBMessageParam = null;
            }
            return oReturnCode;
        }

        /// <summary>
        /// Function returns schema of the input data set of GetNextAutoNumber function.
        /// </summary>  
        /// <returns></returns>
        public DataSet GetSchemaNextAutoNumber()
        {
            // Returns an empty DataSet with INPUT_MAIN, INPUT_BLOCK_DETAILS and
            // INPUT_DEPENDENT_DETAILS, in the shape ValidateDataNextAutoNumber checks. There is no
            // catch, so an exception while building the tables reaches the caller after the exit
            // diagnosis is logged.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDSSchema = new DataSet();
            DataTable oDT = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);
                CTools oTools = new CTools(ref moBaton);

                //Main Input Details
                oDT = new DataTable();
                // PROCESS_ID is made this table's primary key after all tables are added, so each
                // process may appear only once in the main input.
                oDT.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDT, "PROCESS_ID", DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref oDT, "TEMPLATE_ID", DBManager.DataTypes.String, true);
                oTools.AddInputDataColumn(ref oDT, "BLOCK_ID", DBManager.DataTypes.String, true);
                oTools.AddInputDataColumn(ref oDT, "CONSIDER_UNUSED_NUMBER", DBManager.DataTypes.String, true);
                oDSSchema.Tables.Add(oDT);

                //Block Details
                oDT = new DataTable();
                oDT.TableName = "INPUT_BLOCK_DETAILS";
                oTools.AddInputDataColumn(ref oDT, "PROCESS_ID", DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref oDT, "BLOCK_ID", DBManager.DataTypes.String, true);
                oTools.AddInputDataColumn(ref oDT, "BLOCK_VALUE", DBManager.DataTypes.StringLongValue, true);
                oDSSchema.Tables.Add(oDT);

                //Dependent Details (Other than Independent Blocks)
                oDT = new DataTable();
                oDT.TableName = "INPUT_DEPENDENT_DETAILS"; 
                oTools.AddInputDataColumn(ref oDT, "PROCESS_ID", DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref oDT, "BLOCK_ID", DBManager.DataTypes.String, true);
                oTools.AddInputDataColumn(ref oDT, "ORDER_ID", DBManager.DataTypes.String, true);
                oTools.AddInputDataColumn(ref oDT, "TRANS_TYPE_CODE", DBManager.DataTypes.StringLongValue, true);
                oDSSchema.Tables.Add(oDT);

                // Set the primary key column in the Main table.
                oDSSchema.Tables["INPUT_MAIN"].PrimaryKey = new System.Data.DataColumn[] { oDSSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                // Runs even when building the schema throws, so the exit diagnosis is still
                // recorded before the exception propagates.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDT = null;
                oDiagnostics = null;
            }
            return oDSSchema;
        }

        /// <summary>
        /// Returns Successful only when all three input tables pass their checks; otherwise it
        /// returns BaseFailed with the collected messages added to moBaton.
        /// </summary>
        private ReturnCode ValidateDataNextAutoNumber(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            ReturnCode oRC = ReturnCode.BaseFailed;
            string sTableName = string.Empty;
            string sColumnNames = string.Empty;
            string sKeyColumns = string.Empty;
            List<CMessage> oMessages = null;
            List<string> oSBMessageParam = null;
            bool blnResultMain = false;
            bool blnResultBlkDetails = false;
            bool blnResultDepDetails = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);
                // Null or table-less input throws here and is caught below, so the caller gets
                // BaseFailed plus an UNEXPECTED_ERROR message carrying this text.
                if (oDsInput == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.NUCLEUS_BIZLOGIC, (int)BizLogicMessages.OBJECT_REFERENCE_NOT_SET));
                }
                if (oDsInput.Tables.Count <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.NUCLEUS_COMMON, (int)CommonMessages.INVALID_INPUT_TABLES));
                }


                oMessages = new List<CMessage>();
                CTools oTools = new CTools(ref moBaton);

                //Validate the Input Main data
                sTableName = "INPUT_MAIN";
                sColumnNames = "PROCESS_ID, TEMPLATE_ID, BLOCK_ID,CONSIDER_UNUSED_NUMBER";
                // Key columns are passed only for INPUT_MAIN; the two detail tables are checked
                // for their columns only.
                sKeyColumns = "PROCESS_ID, TEMPLATE_ID, BLOCK_ID";
                blnResultMain = oTools.ValidateInputDataTable(Modules.NUCLEUS_BIZLOGIC, ref oMessages, ref oDsInput, sTableName, sColumnNames, sKeyColumns);


                //Validate the block details input data
                sTableName = "INPUT_BLOCK_DETAILS";
                sColumnNames = "PROCESS_ID, BLOCK_ID, BLOCK_VALUE";
                // All three validations run even if an earlier one fails, so every table's
                // messages are gathered in one pass.
                blnResultBlkDetails = oTools.ValidateInputDataTable(Modules.NUCLEUS_BIZLOGIC, ref oMessages, ref oDsInput, sTableName, sColumnNames);


                //Validate the Dependent block details data
                sTableName = "INPUT_DEPENDENT_DETAILS";
                sColumnNames = "PROCESS_ID, BLOCK_ID, ORDER_ID, TRANS_TYPE_CODE";
                blnResultDepDetails = oTools.ValidateInputDataTable(Modules.NUCLEUS_BIZLOGIC, ref oMessages, ref oDsInput, sTableName, sColumnNames);


                // Nested checks act as a logical AND of the three results; oRC starts as
                // BaseFailed, so any false result leaves it failed.
                if (blnResultMain)
                {
                    if (blnResultBlkDetails)
                    {
                        if (blnResultDepDetails)
                        {
                            oRC = ReturnCode.Successful;
                        }
                    }
                    
                }

            }
            catch (Exception ex)
            {
                oSBMessageParam = new List<string>();
                oSBMessageParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.NUCLEUS_BIZLOGIC, (int)CEnumerator.BizLogicMessages.UNEXPECTED_ERROR, oSBMessageParam));
                oRC = ReturnCode.BaseFailed;

            }
            finally
            {
                // Flushes the collected validation messages into moBaton in finally, so they are
                // kept even when an exception ended validation early.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiagnostics = null;
                sTableName = null;
                sColumnNames = null;
                sKeyColumns = null;
                oMessages = null;
                oSBMessageParam = null;
            }
            return oRC;
        }        
        /// <summary>
        /// Picks the next serial for one block of a template and returns it in rsGenNo, left-padded
        /// with zeros to the block's LENGTH. iBlkReserveId and bIsAlreadyExists report the reserve
        /// used and whether the value already exists. rsGenNo must come in as an empty string,
        /// because the fallback lookups below run only while it equals string.Empty. An
        /// iStartSerialNo of 1 or more overrides the reserve's start serial.
        /// </summary>
        private ReturnCode GetNextAutoNumber(int iTemplateId, int iBlkId, int iBlkIsIndependent, DataRow[] oDrDepBlocks, ref string rsGenNo, DataSet oDsOtherDepDetails, ref int iBlkReserveId, ref bool bIsAlreadyExists, int iBulkCounter, int iConsiderUnusedNumber, int iStartSerialNo=-1)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;                        
            ReturnCode oReturnCode = ReturnCode.Successful;
            DataSet oDsTemp = null;
            DataSet oDsIndepFromDet = null;
            DataRow[] oDRTemp = null;
            List<string> oSBMessageParam = null;
            List<string> msSQLTables = null;
            string sWhereClause = string.Empty;
            string sSQL = string.Empty;
            string sDepWhereClause = string.Empty;
            string sResWhereClause = string.Empty;
            string sTemp = string.Empty;
            string sMaxLen = string.Empty;
            int iResOrderId = -1;
            int iColDepCounter = 1;
            int iStatic = 0;
            DataSet rs = null;
            int iNextNo = 0;
            DataRow[] rows = null;
            int idefLenno = 0;
            int inextblockid = 0;
            string s_row_no = string.Empty;            
            List<String> sTables = new List<String>();


            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);

                // Validation messages are already in moBaton; OBJECT_REFERENCE_NOT_SET is added on
                // top of them here.
                if (ValidateDataNextAutoNumber(oDsOtherDepDetails) != ReturnCode.Successful)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.NUCLEUS_BIZLOGIC, (int)CEnumerator.BizLogicMessages.OBJECT_REFERENCE_NOT_SET, null));
                    oReturnCode = ReturnCode.BaseFailed;
                    return oReturnCode;
                }

                if (iTemplateId < 0 || iBlkId < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.NUCLEUS_BIZLOGIC, (int)CEnumerator.BizLogicMessages.OBJECT_REFERENCE_NOT_SET, null));
                    oReturnCode = ReturnCode.BaseFailed;
                    return oReturnCode;
                }

                           
                oDBManager = new CDBManager(ref moBaton);

                
                if (oDsOtherDepDetails != null && oDsOtherDepDetails.Tables.Count > 0 && oDsOtherDepDetails.Tables["INPUT_DEPENDENT_DETAILS"].Rows.Count > 0)
                {
                    // Only the first dependent row for this block is used, and only when both
                    // ORDER_ID and TRANS_TYPE_CODE are present; these choose the reserve block for
                    // the template and block.
                    oDRTemp = oDsOtherDepDetails.Tables["INPUT_DEPENDENT_DETAILS"].Select("BLOCK_ID=" + iBlkId);
                    if (oDRTemp != null && oDRTemp.Length != 0 && (!System.DBNull.Value.Equals(oDRTemp[0]["ORDER_ID"])) && (!System.DBNull.Value.Equals(oDRTemp[0]["TRANS_TYPE_CODE"])))
                    {
                        iResOrderId = Convert.ToInt32(oDRTemp[0]["ORDER_ID"].ToString());
                        sWhereClause = oDRTemp[0]["TRANS_TYPE_CODE"].ToString();

                        msSQLTables = new List<string>();
                        msSQLTables.Add(iTemplateId.ToString());
                        msSQLTables.Add(iBlkId.ToString());
                        msSQLTables.Add(iResOrderId.ToString());
                        msSQLTables.Add(sWhereClause);
                        sSQL = CSQLManager.GetSQL(Modules.NUCLEUS_BIZLOGIC, (int)BizLogicSql.TRANSL_RESERVE_BLOCK_BY_KEY, msSQLTables);
                        oDsTemp = new DataSet();
                        oDsTemp = oDBManager.GetData(sSQL);
                        if (oDsTemp != null && oDsTemp.Tables.Count > 0 && oDsTemp.Tables[0].Rows.Count > 0)
                        {
                            // A non-numeric BLK_RESERVE_ID leaves iBlkReserveId at 0 through
                            // TryParse, which later selects unreserved rows.
                            int.TryParse(oDsTemp.Tables[0].Rows[0]["BLK_RESERVE_ID"].ToString(),out iBlkReserveId);

                            // The reserve's START_SERIAL_NO applies only when the caller gave no
                            // start of 1 or more; a reserve with no positive start defaults to 1.
                            // Example: START_SERIAL_NO 500 with the default -1 gives 500.
                            if (Convert.ToInt32(oDsTemp.Tables[0].Rows[0]["START_SERIAL_NO"].ToString()) > 0 && iStartSerialNo < 1)
                            {
                                iStartSerialNo = Convert.ToInt32(oDsTemp.Tables[0].Rows[0]["START_SERIAL_NO"].ToString());
                            }
                            else if (iStartSerialNo < 1)
                            {
                                iStartSerialNo = 1;
                            }
                        }
                    }
                }


                oDsIndepFromDet = new DataSet();
                sSQL = string.Empty;
                msSQLTables = new List<string>();
                msSQLTables.Add(iTemplateId.ToString());
                sSQL = CSQLManager.GetSQL(Modules.NUCLEUS_BIZLOGIC, (int)BizLogicSql.TRANSL_LOADPROCESSBLKSBYID, msSQLTables);
                // Loads every block of the template; this result supplies PRE-DEFINED detection,
                // NEXT_NO, END_NO and LENGTH below, so later code expects the block to be present
                // in it.
                oDsIndepFromDet = oDBManager.GetData(sSQL);

                if (oDsIndepFromDet != null && oDsIndepFromDet.Tables.Count > 0 && oDsIndepFromDet.Tables[0].Rows.Count > 0)
                {
                    // A block whose DATA_TYPE is PRE-DEFINED takes its values from master data
                    // rows rather than from counting, and the rest of the method branches on
                    // iStatic.
                    if (oDsIndepFromDet.Tables[0].AsEnumerable().Where(x => x.Field<int>("BLOCK_ID") == iBlkId && x.Field<string>("DATA_TYPE").ToUpper() == "PRE-DEFINED").ToList().Count > 0)
                    {
                        iStatic = 1;
                    }
                }

                // With no start from the caller or a reserve, the block's NEXT_NO is used and the
                // reserve id is reset to 0, so only rows with no reserve are considered.
                if (iStartSerialNo <= 0)
                {
                    oDRTemp = null;
                    oDRTemp = oDsIndepFromDet.Tables[0].Select("BLOCK_ID=" + iBlkId);
                    iStartSerialNo = Convert.ToInt32(oDRTemp[0]["NEXT_NO"].ToString());
                    iBlkReserveId = 0;
                }


                for (int iIndex = 0; iIndex < oDrDepBlocks.Length; iIndex++)
                {
                    // Builds one AND filter per dependent block, numbering columns from 1 and
                    // wrapping each trimmed value in the *_NCS_SINGLE_QUOTES_* token. Two rows
                    // with values X and Y give filters on DEPENDENT_BLOCK_VALUE_1 and
                    // DEPENDENT_BLOCK_VALUE_2.
                    sDepWhereClause = sDepWhereClause + " AND DEPENDENT_BLOCK_VALUE_" + iColDepCounter + "=*_NCS_SINGLE_QUOTES_*" + oDrDepBlocks[iIndex]["DEPENDENT_BLOCK_VALUE"].ToString().Trim() + "*_NCS_SINGLE_QUOTES_*";
                    iColDepCounter++;
                }

                // Adds either the specific reserve id or a filter for rows with no reserve (NULL
                // counted as 0); it is appended to the dependent filter for the searches below.
                if (iBlkReserveId > 0)
                {
                    sResWhereClause = sResWhereClause + " AND BLOCK_RESERVE_ID=" + iBlkReserveId + "";
                }
                else
                {
                    sResWhereClause = sResWhereClause + " AND ISNULL(BLOCK_RESERVE_ID,0)=0";
                }

                sSQL = string.Empty;
                oDsTemp = new DataSet();
                msSQLTables = new List<string>();
                msSQLTables.Add(iTemplateId.ToString());
                msSQLTables.Add(iBlkId.ToString());
                msSQLTables.Add(iStartSerialNo.ToString());
                msSQLTables.Add(sDepWhereClause + sResWhereClause);
                // A CONSIDER_UNUSED_NUMBER value of 1 selects the alternative statement; any other
                // value uses the standard last-number query, both with the same parameters.
                if (iConsiderUnusedNumber == 1)
                {
                    sSQL = CSQLManager.GetSQL(Modules.NUCLEUS_BIZLOGIC, (int)BizLogicSql.TRANSL_GETNEXTAUTONUMBERUNUSED, msSQLTables);
                }
                else
                {
                    sSQL = CSQLManager.GetSQL(Modules.NUCLEUS_BIZLOGIC, (int)BizLogicSql.TRANSL_GETNEXTAUTONUMBER, msSQLTables);
                }
                oDsTemp = oDBManager.GetData(sSQL);
                // A found value is incremented to give the candidate; text that does not parse
                // leaves iNextNo at 0, so the candidate becomes 1.
                if (oDsTemp != null && oDsTemp.Tables.Count > 0 && oDsTemp.Tables[0].Rows.Count > 0 && oDsTemp.Tables[0].Rows[0][0].ToString().Length > 0)
                {
                    int.TryParse(oDsTemp.Tables[0].Rows[0]["VALUE"].ToString(), out iNextNo);
                    iNextNo++;
                }
                else
                {
                    // With no earlier value the candidate is the start serial itself. Example:
                    // start 100 gives candidate 100 and idefLenno 99; PRE-DEFINED blocks use 0 and
                    // rely on idefLenno for row selection.
                    idefLenno = (iStartSerialNo > 0) ? iStartSerialNo - 1 : 0;
                    if (iStatic == 0)
                    {
                        iNextNo = iStartSerialNo;
                    }
                    else
                    {
                        iNextNo = 0;
                    }
                }

                // For counted blocks the candidate is just the number as text; PRE-DEFINED blocks
                // replace it with a master data id below.
                if (iStatic == 0)
                {
                    sTemp = iNextNo.ToString();
                }
                else
                {
                    sTables = new List<String>();
                    rs = new DataSet();
                    rows = null;

                    msSQLTables = new List<string>();
                    msSQLTables.Add(iBlkId.ToString());
                    msSQLTables.Add(iNextNo.ToString());
                    // Two master data queries run in one batch: the first with the candidate
                    // number, the second with "0"; both must return rows or the method fails with
                    // RECORD_NOT_FOUND.
                    sSQL = CSQLManager.GetSQL(Modules.NUCLEUS_BIZLOGIC, (int)BizLogicSql.IUD_GET_DEFAULT_MASTER_DATA, msSQLTables);

                    sTables.Add(sSQL);
                    msSQLTables = new List<string>();
                    msSQLTables.Add(iBlkId.ToString());
                    msSQLTables.Add("0");
                    sSQL = CSQLManager.GetSQL(Modules.NUCLEUS_BIZLOGIC, (int)BizLogicSql.IUD_GET_DEFAULT_MASTER_DATA, msSQLTables);
                    sTables.Add(sSQL);

                    rs = oDBManager.GetData(sTables);


                    if (rs != null && rs.Tables.Count > 1 && rs.Tables[0].Rows.Count > 0 && rs.Tables[1].Rows.Count > 0)
                    {
                        // Selects the row whose ROW_NO is idefLenno plus 1. With start 100 and no
                        // earlier value that is ROW_NO=100; when an earlier value was found
                        // idefLenno stays 0, giving ROW_NO=1.
                        s_row_no = (1 + idefLenno).ToString();
                        s_row_no = "ROW_NO=" + s_row_no;
                        rows = rs.Tables[0].Select(s_row_no);

                        if (rows != null && rows.Length != 0)
                        {
                            sTemp = rows[0]["BLOCK_LOV_ID"].ToString();
                            // Looks up the chosen BLOCK_LOV_ID in the second result to get its
                            // ROW_NO, which is compared with END_NO later in place of the
                            // generated value.
                            DataRow[] rowsn = rs.Tables[1].Select("BLOCK_LOV_ID=" + sTemp);
                            int.TryParse(rowsn[0]["ROW_NO"].ToString(), out inextblockid);

                            // For PRE-DEFINED blocks rsGenNo is already filled here, so the two
                            // string.Empty fallbacks below are skipped unless an existing value is
                            // found.
                            rsGenNo = sTemp;
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.NUCLEUS_BIZLOGIC, (int)CEnumerator.BizLogicMessages.RECORD_NOT_FOUND));
                            oReturnCode = ReturnCode.BaseFailed;
                            return oReturnCode;
                        }
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.NUCLEUS_BIZLOGIC, (int)CEnumerator.BizLogicMessages.RECORD_NOT_FOUND));
                        oReturnCode = ReturnCode.BaseFailed;
                        return oReturnCode;
                    }
                }

                sSQL = string.Empty;
                oDsTemp = new DataSet();
                msSQLTables = new List<string>();
                msSQLTables.Add(iTemplateId.ToString());
                msSQLTables.Add(iBlkId.ToString());
                msSQLTables.Add(sTemp);
                msSQLTables.Add(sDepWhereClause + sResWhereClause);
                sSQL = CSQLManager.GetSQL(Modules.NUCLEUS_BIZLOGIC, (int)BizLogicSql.TRANSL_GETNEXTAUTONUMBER_BY_VALUE, msSQLTables);
                oDsTemp = oDBManager.GetData(sSQL);
                if (oDsTemp != null && oDsTemp.Tables.Count > 0 && oDsTemp.Tables[0].Rows.Count > 0 && oDsTemp.Tables[0].Rows[0][0].ToString().Length > 0)
                {
                    rsGenNo = oDsTemp.Tables[0].Rows[0]["VALUE"].ToString();
                    // If the candidate already exists under the same dependent and reserve
                    // filters, that stored value is returned and bIsAlreadyExists tells the
                    // caller.
                    bIsAlreadyExists = true;
                }

                // Checks the candidate without the reserve filter; it is accepted only when no row
                // at all uses it for these dependent values.
                if (rsGenNo == string.Empty)
                {
                    sSQL = string.Empty;
                    oDsTemp = new DataSet();

                    msSQLTables = new List<string>();
                    msSQLTables.Add(iTemplateId.ToString());
                    msSQLTables.Add(iBlkId.ToString());
                    msSQLTables.Add(sTemp);
                    msSQLTables.Add(sDepWhereClause);
                    sSQL = CSQLManager.GetSQL(Modules.NUCLEUS_BIZLOGIC, (int)BizLogicSql.TRANSL_GETNEXTAUTONUMBER_BY_VALUE_NODEP, msSQLTables);
                    oDsTemp = oDBManager.GetData(sSQL);
                    if (oDsTemp != null && oDsTemp.Tables.Count > 0 && oDsTemp.Tables[0].Rows.Count == 0)
                    {
                        rsGenNo = sTemp;
                    }
                }

                // Last step: the fill query may return another value to use, and when it returns
                // nothing the candidate is taken as is.
                if (rsGenNo == string.Empty)
                {
                    sSQL = string.Empty;
                    oDsTemp = new DataSet();
                    msSQLTables = new List<string>();
                    msSQLTables.Add(iTemplateId.ToString());
                    msSQLTables.Add(iBlkId.ToString());
                    msSQLTables.Add(sTemp);
                    msSQLTables.Add(sDepWhereClause);
                    sSQL = CSQLManager.GetSQL(Modules.NUCLEUS_BIZLOGIC, (int)BizLogicSql.TRANSL_GETNEXTAUTONUMBER_BY_FILL_BLANK, msSQLTables);
                    oDsTemp = oDBManager.GetData(sSQL);
                    if (oDsTemp != null && oDsTemp.Tables.Count > 0 && oDsTemp.Tables[0].Rows.Count > 0 && oDsTemp.Tables[0].Rows[0][0].ToString().Length > 0)
                    {
                        rsGenNo = oDsTemp.Tables[0].Rows[0]["VALUE"].ToString();
                    }
                    else
                    {
                        rsGenNo = sTemp;
                    }
                }


                oDRTemp = null;
                oDRTemp = oDsIndepFromDet.Tables[0].Select("BLOCK_ID=" + iBlkId);

                // Counted blocks compare the numeric rsGenNo with END_NO; PRE-DEFINED blocks
                // compare the master data row number, and the short-circuit keeps their
                // non-numeric ids out of Convert.ToInt32. Example: END_NO 999 and value 1000 fail
                // with ALLOCATION_LIMIT_FROM_EXPIRED.
                if ((iStatic == 0 && Convert.ToInt32(rsGenNo) > Convert.ToInt32(oDRTemp[0]["END_NO"].ToString())) || (iStatic == 1 && inextblockid > Convert.ToInt32(oDRTemp[0]["END_NO"].ToString())))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.NUCLEUS_BIZLOGIC, (int)CEnumerator.BizLogicMessages.ALLOCATION_LIMIT_FROM_EXPIRED, null));
                    oReturnCode = ReturnCode.BaseFailed;
                    return oReturnCode;
                }


                sMaxLen = oDRTemp[0]["LENGTH"].ToString();
                // PadLeft never truncates: with LENGTH 5, "42" becomes "00042", while "123456"
                // stays as it is.
                rsGenNo = rsGenNo.PadLeft(Convert.ToInt32(sMaxLen), '0');

            }
            catch (Exception ex)
            {
                // Conversion or lookup errors anywhere above end here as UNEXPECTED_ERROR; rsGenNo
                // may still hold an intermediate value.
                oReturnCode = ReturnCode.BaseFailed;
                oSBMessageParam = new List<string>();
                oSBMessageParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.NUCLEUS_BIZLOGIC, (int)CEnumerator.BizLogicMessages.UNEXPECTED_ERROR, oSBMessageParam));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oDsTemp = null;
                oDsIndepFromDet = null;
                oDRTemp = null;
                oSBMessageParam = null;
                msSQLTables = null;
                rows = null;               
                sTables = null;
            }
            return oReturnCode;
        }
    }
}
