/*
 * Builds, validates and checks mail mapping input for a workflow team, and also loads mapping
 * fields and details from the database and URL-encodes text. Each public method opens and closes a
 * diagnostics span on the shared moBaton. Most methods report trouble by adding messages to
 * moBaton.Messages and returning a ReturnCode rather than throwing. ValidateMailMapping is the
 * main path: it runs ValidateDataMailMapping on a DataSet shaped like GetSchemaMailMapping, then
 * copies the first INPUT_MAIN row and the INPUT_PROPERTIES rows into a message-interpreter DataSet
 * and passes the subject and message texts to MessageInterpreter. Callers should build their input
 * from GetSchemaMailMapping so the table and column names these methods look up exist.
 */
using System;
using System.Data;
using System.Collections.Generic;

using Wrench_Shared;
using Wrench_MessageBank;
using Utilities = Wrench_Utilities;
using SQLBank = Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CUtility
    {
        /// <summary>
        /// Wraps a single object into the table shape expected by the DataSet overload of
        /// MessageInterpreter: one INPUT_MAIN row and one INPUT_OBJECTS row, both under PROCESS_ID
        /// 1. It then forwards sMsg and liAdditionalInfo. sMsg is passed by ref so the overload can
        /// rewrite the texts in place. Any exception, including a schema without the expected
        /// tables or columns, is caught and reported as BizLogic message 1 carrying the exception
        /// text, and Undefined is returned.
        /// </summary>
        public CEnumerator.ReturnCode MessageInterpreter(ref string[] sMsg, int iObjectType, int iObjectId, int iServerId = 0, int iRoutingId = 0,
                                                         int iRoutingSubId = 0, Dictionary<string, List<string>> liAdditionalInfo = null)
        {
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.Undefined;
            Utilities.CDiagnostics oDiagnostics = new Utilities.CDiagnostics(ref moBaton);
            List<string> liParams = new List<string>();
            DataSet oDs = null;
            DataRow oDr = null;

            string sSQL = string.Empty;
            string sInput = string.Empty;

            try
            {
                // Begin is paired with End in the finally block, so the diagnostics span closes on
                // every exit path.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                oDs = new DataSet();
                oDs = GetSchemaMessageInterpreter();
                oDr = oDs.Tables["INPUT_MAIN"].NewRow();
                oDr["PROCESS_ID"] = 1;
                oDr["OBJECT_TYPE"] = iObjectType;
                oDs.Tables["INPUT_MAIN"].Rows.Add(oDr);
                // The INPUT_OBJECTS row reuses PROCESS_ID 1 so it lines up with the INPUT_MAIN row
                // added above.
                oDr = oDs.Tables["INPUT_OBJECTS"].NewRow();
                oDr["PROCESS_ID"] = 1;
                oDr["OBJECT_ID"] = iObjectId;
                oDr["ROUTING_ID"] = iRoutingId;
                oDr["ROUTING_SUB_ID"] = iRoutingSubId;
                oDs.Tables["INPUT_OBJECTS"].Rows.Add(oDr);

                // The overload's return code is passed back unchanged.
                iRetVal = MessageInterpreter(ref sMsg, ref oDs, liAdditionalInfo);
            }
            catch (Exception ex)
            {
                iRetVal = CEnumerator.ReturnCode.Undefined;

                liParams = new List<string> { ex.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, liParams));

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                liParams = null;
            }

            return iRetVal;
        }

        /// <summary>
        /// Fills sEncodedString with the URL-encoded form of sInputString using
        /// HttpUtility.UrlEncode, so for example "a b&amp;c" becomes "a+b%26c". An empty input adds
        /// BizLogic message 2 and returns Undefined without touching sEncodedString. A null input
        /// throws on the Length check and is reported through the catch as message 1.
        /// </summary>
        public CEnumerator.ReturnCode EncodeURL(string sInputString, ref string sEncodedString)
        {
            Utilities.CDiagnostics oDiagnostics = new Utilities.CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.Undefined;
            List<string> liParams = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                if (sInputString.Length <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2));
                    // This early return still runs the finally block, so the diagnostics End is
                    // logged.
                    return iRetVal;
                }

                sEncodedString = System.Web.HttpUtility.UrlEncode(sInputString);

                iRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                iRetVal = CEnumerator.ReturnCode.Undefined;

                liParams = new List<string> { ex.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, liParams));

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                liParams = null;
            }

            return iRetVal;
        }

        /// <summary>
        /// Loads the display fields for a mail map of the given object type through the BizLogic
        /// SQL template 77. The result comes back in oDsMailMapFields with its first table renamed
        /// MAIL_MAP_FIELDS. sFields is inserted into the template as given.
        /// </summary>
        public CEnumerator.ReturnCode GetMailMapFields( string sFields, ref DataSet oDsMailMapFields, int iObjectType)
        {
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.Undefined;

            Utilities.CDiagnostics oDiagnostics = new Utilities.CDiagnostics(ref moBaton);
            Utilities.CDBManager oDBMgr = new Utilities.CDBManager(ref moBaton);
            List<string> liParams = null;
            List<string> liTokens = null;

            string sSQL = string.Empty;
            string sInput = string.Empty;
            Utilities.CTools oTools = new Utilities.CTools(ref moBaton);
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                CUtility oBizLogicUtility = new CUtility(ref moBaton);
                // Token order matters to the template: the object type, the literal column name
                // FIELD_NAME_DISPLAY, sFields, and then the language-specific variant of that
                // column from GetLanguageSpecificField.
                liTokens = new List<string>();
                liTokens.Add(iObjectType.ToString());
                liTokens.Add("FIELD_NAME_DISPLAY");
                liTokens.Add(sFields);
                liTokens.Add(oTools.GetLanguageSpecificField("FIELD_NAME_DISPLAY"));
                sSQL = SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 77, liTokens);
              

                oDsMailMapFields = oDBMgr.GetData(sSQL);

                // A null result, no tables, or an empty first table all return Undefined with no
                // message added. oDsMailMapFields keeps whatever GetData returned, which may be
                // null.
                if (oDsMailMapFields == null || oDsMailMapFields.Tables.Count <= 0 || oDsMailMapFields.Tables[0].Rows.Count <= 0)
                {
                    iRetVal = CEnumerator.ReturnCode.Undefined;
                    return iRetVal;
                }

                if (oDsMailMapFields.Tables.Count > 0) 
                {
                    oDsMailMapFields.Tables[0].TableName = "MAIL_MAP_FIELDS";
                }
                iRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                iRetVal = CEnumerator.ReturnCode.Undefined;

                liParams = new List<string> { ex.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, liParams));

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBMgr = null;
                liParams = null;
                liTokens = null;
            }

            return iRetVal;
        }

        /// <summary>
        /// Reads a workflow team's mail mapping rows for one object type, together with their
        /// fields, in a single GetData call, and returns them as MAIL_MAP_DETAILS and
        /// MAIL_MAP_FIELDS. Passing -999 for iSourcetStage, iDestinationStage or iResponse leaves
        /// that column unfiltered. iStageOrMail 1 selects rows whose source and destination stage
        /// are equal; any other value selects rows where they differ.
        /// </summary>
        public CEnumerator.ReturnCode GetMailMappingDetails(ref DataSet oDsMailMapDetails, int iWFTeamId, int iObjectType, int iSourcetStage, int iDestinationStage, int iResponse, int iStageOrMail)
        {
            Utilities.CDiagnostics oDiagnostics = new Utilities.CDiagnostics(ref moBaton);
            Utilities.CDBManager oDBMgr = new Utilities.CDBManager(ref moBaton);
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.Undefined;
            List<string> liParams = null;
            List<string> liCommands = null;
            List<string> liTokens = null;

            string sInput = string.Empty;
            Utilities.CTools oTools = new Utilities.CTools(ref moBaton);
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                CUtility oBizLogicUtility = new CUtility(ref moBaton);
                liTokens = new List<string>();
                // The filter is built as a SQL fragment from integers. For team 5, object type 2,
                // all three optional values -999 and iStageOrMail 0, it becomes " WF_TEAM_ID=5 AND
                // WFTMMD.OBJECT_TYPE=2 AND SOURCE_STAGE_ID<>DESTINATION_STAGE_ID".
                sInput = sInput + " WF_TEAM_ID=" + iWFTeamId.ToString();
                sInput = sInput + " AND WFTMMD.OBJECT_TYPE=" + iObjectType.ToString();
                if (iSourcetStage != -999)
                {
                    sInput = sInput + " AND SOURCE_STAGE_ID=" + iSourcetStage;
                }
                if (iDestinationStage != -999)
                {
                    sInput = sInput + " AND DESTINATION_STAGE_ID=" + iDestinationStage;
                }
                if (iResponse != -999)
                {
                    sInput = sInput + " AND RESPONSE=" + iResponse;
                }
                if (iStageOrMail == 1)
                {
                    sInput += " AND SOURCE_STAGE_ID=DESTINATION_STAGE_ID";
                }
                else
                {
                    sInput += " AND SOURCE_STAGE_ID<>DESTINATION_STAGE_ID";
                }
    
                liTokens.Add(sInput);

                liCommands = new List<string>();
                // Template 78 is built while liTokens still holds only the filter. The
                // language-specific display column is appended afterwards, so template 84 receives
                // the filter first and the column second. Moving the append above this line would
                // also hand 78 two tokens.
                liCommands.Add(SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 78, liTokens));
                liTokens.Add(oTools.GetLanguageSpecificField("FIELD_NAME_DISPLAY"));
                liCommands.Add(SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 84, liTokens));

                // Both commands go to GetData as one list, and their result sets arrive as tables
                // in the same order: 78 first, 84 second.
                oDsMailMapDetails = oDBMgr.GetData(liCommands);

                // A null result or a DataSet with no tables adds BizLogic message 57 and returns
                // Undefined.
                if (oDsMailMapDetails == null || oDsMailMapDetails.Tables.Count <= 0)
                {   
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 57));
                    return iRetVal;
                }
                // Tables are renamed only when both result sets came back. With a single table the
                // method still returns Success, and that table keeps the name GetData gave it.
                if (oDsMailMapDetails.Tables.Count > 1) 
                {
                    oDsMailMapDetails.Tables[0].TableName = "MAIL_MAP_DETAILS";
                    oDsMailMapDetails.Tables[1].TableName = "MAIL_MAP_FIELDS";
                }


                iRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // Every statement that can throw comes before the Success assignment, so an
                // exception always leaves iRetVal at Undefined.
                liParams = new List<string> { ex.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, liParams));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBMgr = null;
                liTokens = null;
                liParams = null;
            }

            return iRetVal;
        }

        /// <summary>
        /// Returns an empty DataSet defining the input that ValidateDataMailMapping and
        /// ValidateMailMapping read. INPUT_MAIN holds the team, object type, stage, response,
        /// content and mail-type columns plus four text columns. INPUT_PROPERTIES lists field ids
        /// by SL_NO. There is no catch block, so any failure reaches the caller after the
        /// diagnostics End is logged.
        /// </summary>
        public DataSet GetSchemaMailMapping()
        {
            Utilities.CDiagnostics oDiagnostics = new Utilities.CDiagnostics(ref moBaton);
            DataSet oDsSchema = null;
            DataTable oDtTable = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                Utilities.CTools oTools = new Utilities.CTools(ref moBaton);
                //-----------------------------------
                //  Build DataTable Structures
                //-----------------------------------
                oDtTable = new DataTable();
                oDsSchema = new DataSet();

                //-----------------------------------
                // Start with INPUT_MAIN
                //-----------------------------------
                oDtTable.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDtTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                oTools.AddInputDataColumn(ref oDtTable, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                oTools.AddInputDataColumn(ref oDtTable, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.INT, false, false);
                oTools.AddInputDataColumn(ref oDtTable, "SUBJECT", CEnumerator.DBManager.DataTypes.BLOB, true);
                oTools.AddInputDataColumn(ref oDtTable, "MESSAGE", CEnumerator.DBManager.DataTypes.BLOB, true);
                oTools.AddInputDataColumn(ref oDtTable, "SUBJECT_BULK", CEnumerator.DBManager.DataTypes.BLOB, true);
                oTools.AddInputDataColumn(ref oDtTable, "MESSAGE_BULK", CEnumerator.DBManager.DataTypes.BLOB, true);
                oTools.AddInputDataColumn(ref oDtTable, "SOURCE_STAGE_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                oTools.AddInputDataColumn(ref oDtTable, "DESTINATION_STAGE_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                oTools.AddInputDataColumn(ref oDtTable, "RESPONSE", CEnumerator.DBManager.DataTypes.INT, false, false);
                oTools.AddInputDataColumn(ref oDtTable, "CONTENT_TYPE", CEnumerator.DBManager.DataTypes.INT, false, false);
                oTools.AddInputDataColumn(ref oDtTable, "WF_MAIL_TYPE", CEnumerator.DBManager.DataTypes.INT, false, false);

                oDsSchema.Tables.Add(oDtTable);
                // Next, create the INPUT_PROPERTIES structure
                oDtTable = new DataTable();
                oDtTable.TableName = "INPUT_PROPERTIES";
                oTools.AddInputDataColumn(ref oDtTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                oTools.AddInputDataColumn(ref oDtTable, "SL_NO", CEnumerator.DBManager.DataTypes.INT, false, false);
                oTools.AddInputDataColumn(ref oDtTable, "FIELD_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                oDsSchema.Tables.Add(oDtTable);
                
                //-----------------------------------------
                //  Assign primary keys on the master tables
                //-----------------------------------------
                oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDtTable = null;
            }
            return oDsSchema;
        }

        /// <summary>
        /// Checks an input DataSet with CTools.ValidateInputDataTable, first INPUT_MAIN and then
        /// INPUT_PROPERTIES, and returns Success only when both pass. Both tables are checked even
        /// if the first fails, so messages for each are gathered. The finally block moves those
        /// messages into moBaton.Messages even when an exception ended the method.
        /// </summary>
        public CEnumerator.ReturnCode ValidateDataMailMapping(DataSet oDsInput)
        {
            Utilities.CDiagnostics oDiagnostics = new Utilities.CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.Undefined;
            string sTableName = string.Empty;
            string sColList = string.Empty;
            string sColListWithPK = string.Empty;

            List<CMessage> liMessages = null;
            List<string> liParams = null;
            bool bMainSuccess = false;
            bool bPropsSuccess = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                // The null and table-count checks throw so that the catch reports them as message
                // 1 with the exception text. At least two tables are required, though their names
                // are not checked here.
                if (oDsInput == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2));
                }

                if (oDsInput.Tables.Count < 2)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 36));
                }
                liMessages = new List<CMessage>();

                Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

                //----------------------
                // Validate INPUT_MAIN
                //----------------------
                sTableName = "INPUT_MAIN";
                // The first list leaves out SUBJECT_BULK and MESSAGE_BULK, so those schema columns
                // are not passed for checking. The second list also omits SUBJECT and MESSAGE.
                sColList =  "PROCESS_ID, WF_TEAM_ID, OBJECT_TYPE, SUBJECT, MESSAGE, SOURCE_STAGE_ID, DESTINATION_STAGE_ID, RESPONSE";
                sColList = sColList + " ,CONTENT_TYPE" + ",WF_MAIL_TYPE";
                sColListWithPK = "PROCESS_ID, WF_TEAM_ID, OBJECT_TYPE, SOURCE_STAGE_ID, DESTINATION_STAGE_ID, RESPONSE";
                sColListWithPK = sColListWithPK + " ,CONTENT_TYPE,WF_MAIL_TYPE";

                bMainSuccess = oTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref liMessages, ref oDsInput, sTableName, sColList, sColListWithPK, null);

                sTableName = "INPUT_PROPERTIES";
                sColList = "PROCESS_ID,FIELD_ID,SL_NO";

                // INPUT_PROPERTIES gets PROCESS_ID and FIELD_ID as its second list only when the
                // input carries a non-empty INPUT_WF_MAIL_TABLE_DTLS table. Otherwise an empty
                // string is passed.
                if(oDsInput.Tables.Contains("INPUT_WF_MAIL_TABLE_DTLS") && oDsInput.Tables["INPUT_WF_MAIL_TABLE_DTLS"].Rows.Count > 0)
                     sColListWithPK = "PROCESS_ID,FIELD_ID";
                else
                     sColListWithPK = string.Empty;

                // This check reports under the FrameWork module, while the INPUT_MAIN check above
                // uses BizLogic.
                bPropsSuccess = oTools.ValidateInputDataTable(CEnumerator.Modules.FrameWork, ref liMessages, ref oDsInput, sTableName, sColList, sColListWithPK, null);

                //----------------------
                // Bind it all togetrher
                //----------------------
                if (bMainSuccess)
                {
                    if (bPropsSuccess)
                    {
                        iRetVal = CEnumerator.ReturnCode.Success;
                    }
                }
            }
            catch (Exception ex)
            {
                liParams = new List<string> { ex.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, liParams));
                iRetVal = CEnumerator.ReturnCode.Undefined;
            }
            finally
            {
                // This runs on every exit, so messages collected before an exception are still
                // published.
                if (liMessages != null && liMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(liMessages);
                }

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;

                sTableName = null;
                sColList = null;
                sColListWithPK = null;
                liMessages = null;
                liParams = null;
            }

            return iRetVal;
        }

        /// <summary>
        /// Validates a mail mapping input and then checks its subject and message texts. The texts
        /// are run through MessageInterpreter against the first INPUT_MAIN row's team, object type,
        /// stages and response. Success means validation passed and the interpreter returned either
        /// Success or Failure. Anything else yields Undefined, with messages in moBaton.Messages.
        /// </summary>
        public CEnumerator.ReturnCode ValidateMailMapping(DataSet oDsInput)
        {
            Utilities.CDiagnostics oDiagnostics = new Utilities.CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.Undefined;
            CEnumerator.ReturnCode iMIReturn = CEnumerator.ReturnCode.Undefined;
            List<string> liParams = null;

            string[] sMsg = new string[4];
            int iObjectType = -1;
            DataRow oDr;
            DataSet oDsMessageInterpreter = new DataSet();

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                // If the INPUT_MAIN table is missing, the name indexer returns null and Rows
                // throws, which the catch reports as message 1.
                if ((oDsInput == null) || (oDsInput.Tables.Count < 2) || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2));
                }

                // ValidateDataMailMapping has already added its own messages, so none is added
                // here.
                if (ValidateDataMailMapping(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    iRetVal = CEnumerator.ReturnCode.Undefined;
                    return iRetVal;
                }

                // Only the first INPUT_MAIN row is used. Its texts fill sMsg slots 0 to 3 in the
                // order subject, message, bulk subject, bulk message, and a DBNull value becomes
                // an empty string through ToString.
                sMsg[0] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBJECT"].ToString();
                sMsg[1] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString();
                sMsg[2] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBJECT_BULK"].ToString();
                sMsg[3] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["MESSAGE_BULK"].ToString();

                // If OBJECT_TYPE does not parse, TryParse sets iObjectType to 0 rather than
                // leaving it at -1.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectType);

                oDsMessageInterpreter = GetSchemaMessageInterpreter();

                oDr = oDsMessageInterpreter.Tables["INPUT_MAIN"].NewRow();
                oDr["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"]; ;
                oDr["OBJECT_TYPE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"]; ;
                oDr["WF_TEAM_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["WF_TEAM_ID"]; ;
                oDr["SOURCE_STAGE_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["SOURCE_STAGE_ID"]; ;
                oDr["DESTINATION_STAGE_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["DESTINATION_STAGE_ID"]; ;
                oDr["RESPONSE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["RESPONSE"]; ;
                oDsMessageInterpreter.Tables["INPUT_MAIN"].Rows.Add(oDr);

                oDr = oDsMessageInterpreter.Tables["INPUT_OBJECTS"].NewRow();
                oDr["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"]; ;
                // The single INPUT_OBJECTS row carries OBJECT_ID -1 and the same PROCESS_ID as the
                // INPUT_MAIN row.
                oDr["OBJECT_ID"] = -1;
                oDsMessageInterpreter.Tables["INPUT_OBJECTS"].Rows.Add(oDr);

                if (oDsInput.Tables["INPUT_PROPERTIES"].Rows.Count > 0)
                {
                    // Every property row is copied, but only PROCESS_ID and FIELD_ID are carried
                    // over; SL_NO is not passed to the interpreter input.
                    for (int i = 0; i < oDsInput.Tables["INPUT_PROPERTIES"].Rows.Count; i++)
                    {
                        oDr = oDsMessageInterpreter.Tables["INPUT_PROPERTIES"].NewRow();
                        oDr["PROCESS_ID"] = oDsInput.Tables["INPUT_PROPERTIES"].Rows[i]["PROCESS_ID"];
                        oDr["FIELD_ID"] = oDsInput.Tables["INPUT_PROPERTIES"].Rows[i]["FIELD_ID"];
                        oDsMessageInterpreter.Tables["INPUT_PROPERTIES"].Rows.Add(oDr);
                    }
                }

                iMIReturn = MessageInterpreter(ref sMsg, ref oDsMessageInterpreter);
                    
                // Both Failure and Success from the interpreter count as a completed check and
                // lead to Success below. Any other code, such as Undefined, makes this method
                // return Undefined.
                if (iMIReturn != CEnumerator.ReturnCode.Failure && iMIReturn != CEnumerator.ReturnCode.Success)
                {
                    iRetVal = CEnumerator.ReturnCode.Undefined;
                    return iRetVal;
                }

                iRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                liParams = new List<string> { ex.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, liParams));
                iRetVal = CEnumerator.ReturnCode.Undefined;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                liParams = null;
                sMsg = null;
                oDsMessageInterpreter = null;
            }

            return iRetVal;
        }       
    }
}
