/*
 * Reads search-criteria and display-field definitions from the database, and builds and checks the
 * input DataSet for a log search. The three GetSearchCriteria overloads and
 * GetSearchDisplayDetails each turn their enum arguments into a list of string values.
 * CSQLManager.GetSQL fills a stored statement with those values, CDBManager.GetData runs it, and
 * the result goes back through a ref DataSet; failures come back as a ReturnCode with text in
 * moBaton.Messages. GetSchemaLogSearch builds the empty INPUT_MAIN and INPUT_CRITERIA_DETAILS
 * tables that a caller fills in. ValidateLogSearch checks such a DataSet, first through
 * ValidateDataLogSearch for table and column structure, then against the criteria stored for the
 * object type. Every method wraps its work in TraceStart and TraceEnd diagnosis calls on the
 * shared moBaton.
 */
using Wrench_Shared;
using System;
using System.Data;
using Wrench_Utilities;
using Wrench_FileManager;
using System.Collections.Generic;
using Wrench_Radar;
using Wrench_SQLBank;
using System.Text;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CSearch
    {

        /// <summary>
        /// Get Search Criteria
        /// </summary>
        /// <param name="eObjectType">Object type</param>
        /// <param name="eSearchType">Search type </param>
        /// <param name="oDsSearchCriteria">Search fields details</param>
        /// <returns>ReturnCode</returns>        
        public CEnumerator.ReturnCode GetSearchCriteria(CEnumerator.Search.SearchableObject eObjectType, CEnumerator.Search.SearchType eSearchType, ref DataSet oDsSearchCriteria)
        {
            // Created before the try so that the finally block can log TraceEnd even when the
            // lookup throws.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Starts as GENERAL_ERROR and becomes OK only as the last step of the try, so any
            // exception leaves the caller with GENERAL_ERROR.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.GENERAL_ERROR;
            CDBManager oDBManager = null;
            DataRow[] drIntegratePart = null;
            CEnumerator.Objects eSearchObjectType;
            List<string> asValue = null;
            List<string> asStatement = null;
            int IntegratePart = 0;


            CUtility oUtility = new CUtility(ref moBaton);
            CTools oTools = new CTools(ref moBaton);

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceStart);

                // Item-master searches read the criteria defined for parts, so
                // TEAMCENTER_ITEM_SEARCH maps to PART. Any other searchable object is cast
                // straight across, keeping its numeric value.
                if (eObjectType == CEnumerator.Search.SearchableObject.TEAMCENTER_ITEM_SEARCH)
                {
                    eSearchObjectType = CEnumerator.Objects.PART;
                }
                else
                {
                    eSearchObjectType = (CEnumerator.Objects)eObjectType;
                }

                // A branch search overrides both mappings above. For example, a PART object
                // searched with BRANCH_SEARCH queries BRANCH criteria, while the first value below
                // still carries PART's own number.
                if (eSearchType == CEnumerator.Search.SearchType.BRANCH_SEARCH)
                {
                    eSearchObjectType = CEnumerator.Objects.BRANCH;
                }

                asValue = new List<string>();
                asStatement = new List<string>();

                // Statement 62 is filled from these values in this order: requested object type,
                // mapped object type, language-specific criteria column name, and an IN-clause
                // fragment. The second overload fills the same statement with a different second
                // and fourth value.
                asValue.Add(((int)eObjectType).ToString());
                asValue.Add(((int)eSearchObjectType).ToString());
                asValue.Add(oTools.GetLanguageSpecificField("CRITERIA_NAME"));

                // The IN-clause fragment is itself stored SQL, chosen by search type, and is
                // passed as a value so that it becomes part of statement 62.
                if (eSearchType == CEnumerator.Search.SearchType.BRANCH_SEARCH)
                {
                    asValue.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_WEBUI, (int)CEnumerator.SQL.FLT_GET_SEARCH_BRANCH_IN_CLAUSE));
                }
                else
                {
                    asValue.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_WEBUI, (int)CEnumerator.SQL.FLT_GET_SEARCH_OBJECT_IN_CLAUSE));
                }

                // Statement 62 of the WRENCH_WEBUI module is the first entry in the list, so its
                // rows arrive as table 0 of the result.
                asStatement.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_WEBUI, 62, asValue));

                // For Part default search we need to fetch INTEGRATE_PART to show or hide PART number
                if (eObjectType == CEnumerator.Search.SearchableObject.PART)
                {
                    // Only PART queues a second statement. The block below reads its result as
                    // table 1 to get the INTEGRATE_PART preference.
                    asStatement.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_APPSERVER, (int)CEnumerator.SQL.SYS_GET_TABLE_COLS_AND_PREF));
                }

                if (oDBManager == null)
                {
                    // A new CDBManager is created for each call and released in the finally block.
                    oDBManager = new CDBManager(ref moBaton);
                }

                // GetData runs every statement in asStatement. The result is assigned to the ref
                // parameter before the PART filtering, so if a later step throws, the caller still
                // holds the unfiltered DataSet alongside GENERAL_ERROR.
                oDsSearchCriteria = oDBManager.GetData(asStatement);

                // Hiding the part number
                if (eObjectType == CEnumerator.Search.SearchableObject.PART)
                {
                    // The preference is read only when a second table exists and has at least one
                    // row; otherwise the criteria are returned unchanged, PART_NO included.
                    if ((oDsSearchCriteria != null)
                         && (oDsSearchCriteria.Tables.Count > 1)
                          && (oDsSearchCriteria.Tables[1].Rows.Count > 0))
                    {
                        // An empty or non-numeric preference leaves IntegratePart at 0 after
                        // TryParse, which counts as not 1 and hides the part number. For example,
                        // '1' keeps the PART_NO criterion, while '0', '' or 'Y' remove it.
                        int.TryParse(oDsSearchCriteria.Tables[1].Rows[0][CEnumerator.Preferences.INTEGRATE_PART.ToString()].ToString(), out IntegratePart);
                        if (IntegratePart != 1)
                        {
                            // Finds criteria rows whose CRITERIA_FIELD_NAME equals PART_NO. If
                            // several match, only the first is removed.
                            drIntegratePart = oDsSearchCriteria.Tables[0].Select("CRITERIA_FIELD_NAME= '" + CEnumerator.DatabaseColumn.PART_NO.ToString() + "'");
                            if (drIntegratePart != null && drIntegratePart.Length > 0)
                            {
                                oDsSearchCriteria.Tables[0].Rows.Remove(drIntegratePart[0]);
                            }

                            // Resets the RowState of every remaining row to Unchanged. It runs
                            // whenever the part number is hidden, even when no PART_NO row was
                            // found.
                            oDsSearchCriteria.AcceptChanges();
                        }
                    }
                }

                eReturnCode = CEnumerator.ReturnCode.OK;
            }
            catch (System.Exception Ex)
            {
                // Only the exception text is recorded and nothing is rethrown, so callers must
                // check the returned code to detect failure.
                moBaton.Messages.Add(Ex.Message);
            }
            finally
            {
                // Runs on both success and failure, so each TraceStart is paired with a TraceEnd.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceEnd);
                oDiag = null;
                oDBManager = null;
                asValue = null;
                asStatement = null;
            }

            return eReturnCode;
        }


        /// <summary>
        /// Get Search Criteria
        /// </summary>
        /// <param name="eObjectType">Object type</param>
        /// <param name="oDsSearchCriteria">Search fields details</param>
        /// <returns>ReturnCode</returns>
        public CEnumerator.ReturnCode GetSearchCriteria(CEnumerator.Search.SearchableObject eObjectType,
                                                        ref DataSet oDsSearchCriteria,
                                                        CEnumerator.Search.SearchableObjectSubType eSearchableObjectSubType = (CEnumerator.Search.SearchableObjectSubType)(int)CEnumerator.ReturnCode.GENERAL_ERROR)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.GENERAL_ERROR;
            CDBManager oDBManager = null;

            CUtility oUtility = new CUtility(ref moBaton);
            CTools oTools = new CTools(ref moBaton);

            List<string> asValue = null;
            List<string> asStatement = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceStart);

                //Search on ITEM_MASTER
                asValue = new List<string>();
                asStatement = new List<string>();

                asValue.Add(((int)eObjectType).ToString());
                // The second value is a flag: '1' for ITEM_MASTER and '0' otherwise. It sits in
                // the slot where the first overload passes the mapped object type. When the
                // subtype is omitted, the default is the number of ReturnCode.GENERAL_ERROR cast
                // to the subtype enum, which sends '0' unless that number equals ITEM_MASTER.
                if (eSearchableObjectSubType == CEnumerator.Search.SearchableObjectSubType.ITEM_MASTER)
                {
                    asValue.Add("1");
                }
                else
                {
                    asValue.Add("0");
                }
                asValue.Add(oTools.GetLanguageSpecificField("CRITERIA_NAME"));
                // The fourth slot, which the first overload fills with an IN-clause fragment, is
                // sent empty here.
                asValue.Add(string.Empty); //FIELD_DATA_TYPE
                asStatement.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_WEBUI, 62, asValue));

                if (oDBManager == null)
                {
                    oDBManager = new CDBManager(ref moBaton);
                }

                // Only one statement runs, so the result holds the criteria as table 0 with no
                // preference-based removal of PART_NO.
                oDsSearchCriteria = oDBManager.GetData(asStatement);

                eReturnCode = CEnumerator.ReturnCode.OK;
            }
            catch (System.Exception Ex)
            {
                // As in the first overload, failure is reported only through the message list and
                // the GENERAL_ERROR return.
                moBaton.Messages.Add(Ex.Message);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceEnd);
                oDiag = null;
                oDBManager = null;
                asValue = null;
                asStatement = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// Fetches criteria for a search mode through statement 101 and writes the result into
        /// oDsSearchCriteria. On any exception the return code stays GENERAL_ERROR and the
        /// exception text is added to moBaton.Messages.
        /// </summary>
        public CEnumerator.ReturnCode GetSearchCriteria(CEnumerator.Search.SearchMode eSearchMode, CEnumerator.Search.SearchableObject eObjectType, CEnumerator.Search.SearchType eSearchType, ref DataSet oDsSearchCriteria)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.GENERAL_ERROR;
            CDBManager oDBManager = null;

            CCustomProperties oCustomProperties;
            CTools oTools = new CTools(ref moBaton);

            List<string> asValue = null;
            List<string> asOperation = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceStart);
                // Created inside the try, so a failure while constructing it is caught and
                // reported like any other.
                oCustomProperties = new CCustomProperties(ref moBaton);

                asValue = new List<string>();
                asOperation = new List<string>();

                // Statement 101 takes four values in order: object type number, search mode
                // number, language-specific display column name, and the custom-field object type.
                asValue.Add(((int)eObjectType).ToString());
                asValue.Add(((int)eSearchMode).ToString());
                asValue.Add(oTools.GetLanguageSpecificField("DISPLAY_FIELD_NAME"));
                // GetCustomFieldObjectType receives the search mode number, not the object type.
                asValue.Add(oCustomProperties.GetCustomFieldObjectType((int)eSearchMode).ToString());

                asOperation.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_WEBUI, 101, asValue));

                if (oDBManager == null)
                {
                    oDBManager = new CDBManager(ref moBaton);
                }

                oDsSearchCriteria = oDBManager.GetData(asOperation);

                eReturnCode = CEnumerator.ReturnCode.OK;
            }
            catch (System.Exception Ex)
            {
                moBaton.Messages.Add(Ex.Message);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceEnd);
                oDiag = null;
                oDBManager = null;
                asValue = null;
                asOperation = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// Get Search Display Details
        /// </summary>
        /// <param name="eObjectType">Object type</param>
        /// <param name="eSearchType">Search type </param>
        /// <param name="oDsSearchDisplayDetails">Search Display Details</param>
        /// <returns>ReturnCode</returns>
        public CEnumerator.ReturnCode GetSearchDisplayDetails(CEnumerator.Search.SearchableObject eObjectType, CEnumerator.Search.SearchType eSearchType, ref DataSet oDsSearchDisplayDetails)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.GENERAL_ERROR;
            CDBManager oDBManager = null;
            CUtility oUtility;            

            CEnumerator.Objects eSearchObjectType;
            List<string> asValue = null;
            List<string> asStatement = null;
            CTools oTools = new CTools(ref moBaton);

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceStart);
                oUtility = new CUtility(ref moBaton);

                // If Item Master search
                if (eObjectType == CEnumerator.Search.SearchableObject.TEAMCENTER_ITEM_SEARCH)
                {
                    eSearchObjectType = CEnumerator.Objects.PART;
                }
                else
                {
                    eSearchObjectType = (CEnumerator.Objects)eObjectType;
                }

                // If Branch search
                if (eSearchType == CEnumerator.Search.SearchType.BRANCH_SEARCH)
                {
                    eSearchObjectType = CEnumerator.Objects.BRANCH;
                }

                asValue = new List<string>();
                asStatement = new List<string>();

                // Uses the same object-type and branch mapping and the same value order as the
                // first GetSearchCriteria overload. The third value names the display-field column
                // instead of the criteria column.
                asValue.Add(((int)eObjectType).ToString());
                asValue.Add(((int)eSearchObjectType).ToString());
                asValue.Add(oTools.GetLanguageSpecificField("DISPLAY_FIELD_NAME"));

                if (eSearchType == CEnumerator.Search.SearchType.BRANCH_SEARCH)
                {
                    asValue.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_WEBUI, (int)CEnumerator.SQL.FLT_GET_SEARCH_BRANCH_IN_CLAUSE));
                }
                else
                {
                    asValue.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_WEBUI, (int)CEnumerator.SQL.FLT_GET_SEARCH_OBJECT_IN_CLAUSE));
                }

                // Fills FLT_GET_SEARCH_DISPLAY_DETAILS instead of statement 62, so the result
                // describes display columns rather than criteria.
                asStatement.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_WEBUI, (int)CEnumerator.SQL.FLT_GET_SEARCH_DISPLAY_DETAILS, asValue));

                if (oDBManager == null)
                {
                    oDBManager = new CDBManager(ref moBaton);
                }

                // The ref argument is overwritten only if GetData returns without throwing;
                // otherwise it keeps whatever the caller passed in.
                oDsSearchDisplayDetails = oDBManager.GetData(asStatement);

                eReturnCode = CEnumerator.ReturnCode.OK;
            }
            catch (System.Exception Ex)
            {
                moBaton.Messages.Add(Ex.Message);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceEnd);
                oDiag = null;
                oDBManager = null;
                asValue = null;
                asStatement = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// Create structure for Search process input DataSet 
        /// </summary>
        /// <param name="eObjectType">Object type</param>
        /// <returns>Input DataSet structure</returns>
        public DataSet GetSchemaLogSearch(CEnumerator.Search.SearchableObject eObjectType)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDsSchema = new DataSet();
            DataTable oDtInputMain = null;

            // This method has no catch block: an exception propagates to the caller after TraceEnd
            // is logged, and no DataSet is returned in that case.
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceStart);

                CTools oUtilities = new CTools(ref moBaton);

                #region "INPUT_MAIN"

                // INPUT_MAIN carries PROCESS_ID and OBJECT_TYPE, both typed as strings.
                // ValidateDataLogSearch later requires both to be supplied.
                oDtInputMain = new DataTable();

                oDtInputMain.TableName = "INPUT_MAIN";

                oUtilities.AddInputDataColumn(ref oDtInputMain,
                                                    "PROCESS_ID",
                                                     CEnumerator.DBManager.DataTypes.STRING,
                                                     true,
                                                     true);

                oUtilities.AddInputDataColumn(ref oDtInputMain,
                                                     "OBJECT_TYPE",
                                                     CEnumerator.DBManager.DataTypes.STRING);

                oDsSchema.Tables.Add(oDtInputMain);

                #endregion

                #region "INPUT_CRITERIA_DETAILS"

                // The same variable is reused for the second table. The first table is already
                // held by oDsSchema, so reassigning the variable does not drop it.
                oDtInputMain = new DataTable();

                oDtInputMain.TableName = "INPUT_CRITERIA_DETAILS";

                oUtilities.AddInputDataColumn(ref oDtInputMain,
                                                    "PROCESS_ID",
                                                     CEnumerator.DBManager.DataTypes.STRING);

                // FIELD_NAME and FIELD_VALUE use UPPERSTRING, while PROCESS_ID, OPERATOR and
                // RANGE_ID use STRING. ValidateLogSearch matches FIELD_NAME against stored
                // criteria names and parses FIELD_VALUE by each criterion's data type.
                oUtilities.AddInputDataColumn(ref oDtInputMain,
                                                    "FIELD_NAME",
                                                    CEnumerator.DBManager.DataTypes.UPPERSTRING);

                oUtilities.AddInputDataColumn(ref oDtInputMain,
                                                    "FIELD_VALUE",
                                                    CEnumerator.DBManager.DataTypes.UPPERSTRING);

                oUtilities.AddInputDataColumn(ref oDtInputMain,
                                                       "OPERATOR",
                                                        CEnumerator.DBManager.DataTypes.STRING,
                                                        true);

                oUtilities.AddInputDataColumn(ref oDtInputMain,
                                                       "RANGE_ID",
                                                        CEnumerator.DBManager.DataTypes.STRING,
                                                        true);

                oDsSchema.Tables.Add(oDtInputMain);

                #endregion

                // Makes PROCESS_ID the primary key of INPUT_MAIN, so adding a second row with the
                // same PROCESS_ID, or a null one, throws a constraint exception. The key is set
                // after both tables are added, and INPUT_MAIN is looked up by name.
                oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceEnd);
                oDiag = null;
                oDtInputMain = null;
            }

            return oDsSchema;
        }

        /// <summary>
        /// Validation during ValidateDataRequest
        /// if validations fail return CEnumerator.ReturnCode.GENERAL_ERROR if success return CEnumerator.ReturnCode.OK
        /// </summary>        
        /// <param name="oDsInput">Input DataSet</param>
        /// <param name="eObjectType">Object Type</param>
        private CEnumerator.ReturnCode ValidateDataLogSearch(DataSet oDsInput, CEnumerator.Search.SearchableObject eObjectType)
        {
            // Starts as OK. It drops to GENERAL_ERROR when a table check fails or an exception is
            // caught.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.OK;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            String sInputColumnsList = String.Empty;
            String sUserInputColumns = String.Empty;
            List<CMessage> oMessagesList = null;
            List<string> asValue = null;
            string sTableName = string.Empty;
            bool bValid = false;
            bool bDataValid = false;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceStart);

                // The two guard checks throw instead of returning. Their message reaches
                // moBaton.Messages only through the catch block, wrapped as a
                // ZERO_PARAM_DESCRIPTION error with the exception's Message as its parameter.
                if (oDsInput == null)
                {
                    throw new NucleusException(
                      CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_WEBUI,
                                                (int)CEnumerator.Message.INPUT_DATASET_NOT_INITIALISED, null, (int)CEnumerator.MessageType.Error
                                             ));
                }

                // At least two tables are required, matching the INPUT_MAIN and
                // INPUT_CRITERIA_DETAILS pair that GetSchemaLogSearch builds. Here only the count
                // is checked; the tables are looked up by name below.
                if (oDsInput.Tables.Count < 2)
                {
                    throw new NucleusException(
                      CMsgManager.GetMessage(CEnumerator.Modules.PELVANIX,
                                                (int)CEnumerator.Message.NO_INPUT_DATA,
                                                null, (int)CEnumerator.MessageType.Error
                                             ));
                }

                CTools oTools = new CTools(ref moBaton);
                oMessagesList = new List<CMessage>();

                sTableName = "INPUT_MAIN";
                StringBuilder sbColumnsName = new StringBuilder();
                // For INPUT_MAIN, the full column list and the list of columns the user must
                // supply are the same two names, PROCESS_ID and OBJECT_TYPE.
                sbColumnsName.Append(CEnumerator.MasterColumn.PROCESS_ID.ToString() + "," + CEnumerator.DatabaseColumn.OBJECT_TYPE.ToString());
                sInputColumnsList = sbColumnsName.ToString();
                sUserInputColumns = CEnumerator.MasterColumn.PROCESS_ID.ToString() + "," + CEnumerator.DatabaseColumn.OBJECT_TYPE.ToString();
                // Problems are collected in oMessagesList rather than moBaton, and the result is
                // kept in bValid instead of returning. That way the criteria table is still
                // checked, and messages for both tables are reported together.
                bValid = oTools.ValidateInputDataTable(CEnumerator.Modules.WRENCH_WEBUI,
                                                             ref oMessagesList,
                                                            ref oDsInput,
                                                            sTableName,
                                                            sInputColumnsList,
                                                            sUserInputColumns);

                sTableName = "INPUT_CRITERIA_DETAILS";
                StringBuilder sbColumnsName1 = new StringBuilder();
                sbColumnsName1.Append(CEnumerator.MasterColumn.PROCESS_ID.ToString() + ", " +
                                        CEnumerator.DatabaseColumn.FIELD_NAME.ToString() + "," +
                                        CEnumerator.DatabaseColumn.FIELD_VALUE.ToString() + "," +
                                        CEnumerator.DatabaseColumn.OPERATOR.ToString() + "," +
                                        CEnumerator.DatabaseColumn.RANGE_ID.ToString());
                sInputColumnsList = sbColumnsName1.ToString();


                // NEW LOGS: User can select logs without criteria
                if (oDsInput.Tables.Contains("INPUT_CRITERIA_DETAILS") && oDsInput.Tables["INPUT_CRITERIA_DETAILS"].Rows.Count > 0)
                {
                    // When the criteria table exists and has rows, PROCESS_ID, FIELD_NAME and
                    // FIELD_VALUE become required, while OPERATOR and RANGE_ID stay optional. With
                    // no criteria rows, or no such table, the required list is empty, which lets a
                    // log search run with no criteria.
                    sUserInputColumns = CEnumerator.MasterColumn.PROCESS_ID.ToString() + ", " +
                   CEnumerator.DatabaseColumn.FIELD_NAME.ToString() + "," +
                   CEnumerator.DatabaseColumn.FIELD_VALUE.ToString();
                }
                else
                {
                    sUserInputColumns = string.Empty;
                }

                // The criteria table is validated even when INPUT_MAIN has already failed.
                bDataValid = oTools.ValidateInputDataTable(CEnumerator.Modules.WRENCH_WEBUI,
                                                             ref oMessagesList,
                                                             ref oDsInput,
                                                             sTableName,
                                                            sInputColumnsList,
                                                            sUserInputColumns);
                // A failure in either table turns the overall result into GENERAL_ERROR.
                if (!bValid || !bDataValid)
                {
                    eReturnCode = CEnumerator.ReturnCode.GENERAL_ERROR;
                }
            }
            catch (System.Exception Ex)
            {
                eReturnCode = CEnumerator.ReturnCode.GENERAL_ERROR;
                asValue = new List<string>();
                asValue.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_WEBUI, (int)CEnumerator.Message.ZERO_PARAM_DESCRIPTION, asValue, (int)CEnumerator.MessageType.Error));
            }
            finally
            {
                // Collected validation messages are copied to moBaton in the finally block, so
                // they are kept even when an exception message is also added.
                if (oMessagesList != null && oMessagesList.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessagesList);
                }
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceEnd);
                oDiag = null;
                sInputColumnsList = null;
                sUserInputColumns = null;
                oMessagesList = null;
                asValue = null;
                sTableName = null;
            }

            return eReturnCode;
        }


        /// <summary>
        /// Validate the log search inputs
        /// </summary>
        /// <param name="oDsInput">Input DataSet</param>
        /// <param name="eObjectType">Object Type</param>
        /// <returns>ReturnCode</returns>
        private CEnumerator.ReturnCode ValidateLogSearch(DataSet oDsInput, CEnumerator.Search.SearchableObject eObjectType)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Starts as GENERAL_ERROR, and every early return below hands back that value. Only a
            // run that finishes with bIsValid still true reaches OK.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.GENERAL_ERROR;
            CDBManager oDBMangaer = null;
            CTools oTools = null;

            List<string> asValue = null;
            bool bIsValid = true;
            DataTable oDt = null;
            DataRow[] oRows = null;
            DataSet oDSCriteria = null;
            string sData = string.Empty;
            string sSQL = string.Empty;
            int nCriteriaSelected = 0;
            int nCriteriaDataType = 0;
            int nCriteriaOperator = 0;
            decimal dDecimal;
            bool bDataValid = false;
            bool bDateRangeNull = false;
            int nNullValue = 0;
            DateTime dtDateTime;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceStart);

                oDBMangaer = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                // Validate - Is input data passed to us by the user
                if (oDsInput == null || oDsInput.Tables.Count == 0)
                {
                    // A null or table-less DataSet is reported here and returns before
                    // ValidateDataLogSearch runs. The finally block still logs TraceEnd.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_WEBUI, (int)CEnumerator.Message.INPUT_DATASET_NOT_INITIALISED,
                                                                      null, (int)CEnumerator.MessageType.Error));
                    return eReturnCode;
                }

                // Validate the DataTables in DataSet 
                if (ValidateDataLogSearch(oDsInput, eObjectType) == CEnumerator.ReturnCode.GENERAL_ERROR)
                {
                    // ValidateDataLogSearch has already put its own messages into moBaton, so
                    // nothing is added here.
                    return eReturnCode;
                }

                //  Add Default columns
                if (!oDsInput.Tables[CEnumerator.StructTables.INPUT_CRITERIA_DETAILS.ToString()].Columns.Contains(CEnumerator.MasterColumn.DATA_TYPE.ToString()))
                {
                    // DATA_TYPE is added as Int32 when absent because the stored data type is
                    // written into each matched criteria row below. The caller's DataSet is
                    // changed in place and keeps this column afterwards.
                    oDsInput.Tables[CEnumerator.StructTables.INPUT_CRITERIA_DETAILS.ToString()].Columns.Add(CEnumerator.MasterColumn.DATA_TYPE.ToString(),
                                                                                                                  typeof(Int32));
                }

                // Only the INPUT_CRITERIA_DETAILS table is checked, and only when it has rows. A
                // search with no criteria falls through with bIsValid true and returns OK.
                for (int indx = 0; indx < oDsInput.Tables.Count; indx++)
                {
                    sData = string.Empty;

                    if (oDsInput.Tables[indx].TableName == CEnumerator.StructTables.INPUT_CRITERIA_DETAILS.ToString() && oDsInput.Tables[indx].Rows.Count > 0)
                    {
                        oDt = null;
                        oDt = new DataTable();
                        // DataView.ToTable with distinct set to true yields each FIELD_NAME once,
                        // so several input rows for the same field produce a single condition.
                        oDt = new DataView(oDsInput.Tables[indx]).ToTable(true, CEnumerator.DatabaseColumn.FIELD_NAME.ToString());

                        if (oDt != null && oDt.Rows.Count > 0)
                        {
                            for (int indxD = 0; indxD < oDt.Rows.Count; indxD++)
                            {
                                // Builds an OR chain of CRITERIA_FIELD_NAME conditions, one per
                                // distinct name after CompileSQL, with each name enclosed in the
                                // *_NCS_SINGLE_QUOTES_* marker. For names A and B the chain reads
                                // CRITERIA_FIELD_NAME =marker A marker OR CRITERIA_FIELD_NAME
                                // =marker B marker.
                                if (sData.Length == 0)
                                {
                                    sData = CEnumerator.DatabaseColumn.CRITERIA_FIELD_NAME.ToString() + " =*_NCS_SINGLE_QUOTES_*" + oTools.CompileSQL(oDt.Rows[indxD][CEnumerator.DatabaseColumn.FIELD_NAME.ToString()].ToString()) + "*_NCS_SINGLE_QUOTES_*";
                                }
                                else
                                {
                                    sData += " " + "OR"+ " " + CEnumerator.DatabaseColumn.CRITERIA_FIELD_NAME.ToString() + " =*_NCS_SINGLE_QUOTES_*" + oTools.CompileSQL(oDt.Rows[indxD][CEnumerator.DatabaseColumn.FIELD_NAME.ToString()].ToString()) + "*_NCS_SINGLE_QUOTES_*";
                                }
                            }

                            bDataValid = false;

                            if (sData.Length > 0)
                            {
                                oDSCriteria = null;
                                sSQL = string.Empty;
                                oDSCriteria = new DataSet();

                                asValue = new List<string>();
                                // GET_LOG_SELECTED_CRITERIA is filled with the object type number
                                // and that OR chain. The code then reads CRITERIA_FIELD_NAME,
                                // CRITERIA_DATA_TYPE and CRITERIA_NAME from the rows it returns.
                                asValue.Add(((int)eObjectType).ToString());
                                asValue.Add(sData.ToString());

                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_WEBUI,
                                                          (int)CEnumerator.SQL.GET_LOG_SELECTED_CRITERIA,
                                                          asValue);

                                oDSCriteria = oDBMangaer.GetData(sSQL);

                                // No stored criteria for any of the given names means none of the
                                // supplied fields is known for this object type, so the request is
                                // rejected at once.
                                if (oDSCriteria == null || oDSCriteria.Tables.Count == 0 || oDSCriteria.Tables[0].Rows.Count == 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_WEBUI, 
                                                                                    (int)CEnumerator.Message.INVALID_LOG_DETAILS,
                                                                                      null, (int)CEnumerator.MessageType.Error));
                                    return eReturnCode;
                                }

                                // Validation 1 - Whether the value passed is valid or not.
                                sData = null;
                                // sData is reused as a comma-separated list of the returned names,
                                // each in single quotes, for example 'A','B'.
                                sData = string.Join(",",
                                                  oDSCriteria.Tables[0].AsEnumerable()
                                                  .Select(row => "'" + row.Field<string>(CEnumerator.DatabaseColumn.CRITERIA_FIELD_NAME.ToString()) + "'"));

                                // Every input row must have a FIELD_NAME in that list. With input
                                // rows A, A, B and only A found, the IN filter matches 2 of 3
                                // rows; the counts differ, so bDataValid is set true and the whole
                                // request is rejected with INVALID_LOG_DETAILS.
                                if (oDsInput.Tables[indx].Select(CEnumerator.DatabaseColumn.FIELD_NAME.ToString() + " IN(" + sData + ")").Length != oDsInput.Tables[indx].Rows.Count)
                                {
                                    bDataValid = true;
                                }

                                if (bDataValid)
                                {
                                    bIsValid = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_WEBUI,
                                                                                (int)CEnumerator.Message.INVALID_LOG_DETAILS,
                                                                                  null, (int)CEnumerator.MessageType.Error));
                                    return eReturnCode;
                                }

                                // Each stored criterion is matched to all input rows with that
                                // FIELD_NAME, and several rows can share one name.
                                for (int indx2 = 0; indx2 < oDSCriteria.Tables[0].Rows.Count; indx2++)
                                {
                                    oRows = oDsInput.Tables[indx].Select("FIELD_NAME='" + oTools.CompileSQL(oDSCriteria.Tables[0].Rows[indx2][CEnumerator.DatabaseColumn.CRITERIA_FIELD_NAME.ToString()].ToString()) + "'");

                                    if (oRows != null && oRows.Length > 0)
                                    {
                                        // Reset for each stored criterion. As a result, only the
                                        // first row of a field whose date year is below First_Year
                                        // is reported and marked invalid; later rows of the same
                                        // field pass that year check.
                                        bDateRangeNull = false;
                                        for (int indx3 = 0; indx3 < oRows.Length; indx3++)
                                        {

                                            // Copies the stored data type into the input row; the
                                            // type check below reads it back from this column.
                                            oRows[indx3][CEnumerator.DatabaseColumn.DATA_TYPE.ToString()] = oDSCriteria.Tables[0].Rows[indx2][CEnumerator.DatabaseColumn.CRITERIA_DATA_TYPE.ToString()];

                                            //  Validation 2 - Validate the operator fields if passed in the input by the user or not.
                                            if (oRows[indx3][CEnumerator.MasterColumn.OPERATOR.ToString()].ToString().Length > 0)
                                            {
                                                // An empty OPERATOR skips this check. Otherwise the
                                                // text is parsed as an integer, with non-numeric
                                                // text leaving 0, and the number must be a defined
                                                // Search.Operator value.
                                                int.TryParse(oRows[indx3][CEnumerator.DatabaseColumn.OPERATOR.ToString()].ToString(),
                                                                                                    out nCriteriaOperator);

                                                if (!Enum.IsDefined(typeof(CEnumerator.Search.Operator), nCriteriaOperator))
                                                {
                                                    asValue = new List<string>();
                                                    asValue.Add(oDSCriteria.Tables[0].Rows[indx2][CEnumerator.DatabaseColumn.CRITERIA_NAME.ToString()].ToString());
                                                    bIsValid = false;

                                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_WEBUI,
                                                                                                (int)CEnumerator.Message.INVALID_LOG_SEARCH_OPERATOR,
                                                                                                  asValue, (int)CEnumerator.MessageType.Error));
                                                    // continue moves to the next row of the same field,
                                                    // so a row with a bad operator gets no type check.
                                                    // The remaining rows are still checked, and each
                                                    // failure adds its own message.
                                                    continue;
                                                }
                                            }

                                            // Validation 3 - Whether the data type for the fields for the specified criteria id is valid or not.
                                            int.TryParse(oRows[indx3][CEnumerator.MasterColumn.DATA_TYPE.ToString()].ToString(),
                                                                                            out nCriteriaDataType);

                                            // FIELD_VALUE is checked against the stored type:
                                            // INTEGER must parse as int, DATE as DateTime, and
                                            // DECIMAL as decimal; other type codes are not
                                            // checked. For example, '12.5' fails for INTEGER but
                                            // passes for DECIMAL.
                                            if (nCriteriaDataType == (int)CEnumerator.Search.DataType.INTEGER && nCriteriaSelected != 1)
                                            {
                                                if (!int.TryParse(oRows[indx3][CEnumerator.DatabaseColumn.FIELD_VALUE.ToString()].ToString(), out nNullValue))
                                                {
                                                    asValue = new List<string>();
                                                    asValue.Add(oDSCriteria.Tables[0].Rows[indx2][CEnumerator.DatabaseColumn.CRITERIA_NAME.ToString()].ToString());
                                                    bIsValid = false;
                                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_WEBUI,
                                                                                                (int)CEnumerator.Message.INVALID_LOG_NUMERIC_FIELD,
                                                                                                  asValue, (int)CEnumerator.MessageType.Error));
                                                    continue;
                                                }
                                            }
                                            else if (nCriteriaDataType == (int)CEnumerator.Search.DataType.DATE)
                                            {
                                                // DateTime.TryParse uses the current culture, so the
                                                // same text can parse differently under different
                                                // regional settings.
                                                if (!DateTime.TryParse(oRows[indx3][CEnumerator.DatabaseColumn.FIELD_VALUE.ToString()].ToString(), out dtDateTime))
                                                {
                                                    asValue = new List<string>();
                                                    asValue.Add(oDSCriteria.Tables[0].Rows[indx2][CEnumerator.DatabaseColumn.CRITERIA_NAME.ToString()].ToString());
                                                    bIsValid = false;
                                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_WEBUI,
                                                                                                (int)CEnumerator.Message.INVALID_LOG_DATE_FIELD,
                                                                                                  asValue, (int)CEnumerator.MessageType.Error));
                                                    continue;
                                                }
                                                else if(!bDateRangeNull && dtDateTime.Year < (int)CEnumerator.Constants.First_Year)
                                                {
                                                    // A date that parses but whose year is below
                                                    // CEnumerator.Constants.First_Year is reported with
                                                    // INVALID_LOG_DATE_APPSERV. bDateRangeNull is then
                                                    // set so later rows of this field skip this test.
                                                    asValue = new List<string>();
                                                    asValue.Add(oDSCriteria.Tables[0].Rows[indx2][CEnumerator.DatabaseColumn.CRITERIA_NAME.ToString()].ToString());
                                                    bIsValid = false;
                                                    bDateRangeNull = true;
                                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_WEBUI,
                                                                                                (int)CEnumerator.Message.INVALID_LOG_DATE_APPSERV,
                                                                                                  asValue, (int)CEnumerator.MessageType.Error));
                                                    continue;
                                                }
                                            }
                                            else if (nCriteriaDataType == (int)CEnumerator.Search.DataType.DECIMAL && nCriteriaSelected != 1)
                                            {
                                                // decimal.TryParse also uses the current culture, so
                                                // the decimal separator in FIELD_VALUE is read
                                                // according to that setting.
                                                if (!decimal.TryParse(oRows[indx3][CEnumerator.DatabaseColumn.FIELD_VALUE.ToString()].ToString(), out dDecimal))
                                                {
                                                    asValue = new List<string>();
                                                    asValue.Add(oDSCriteria.Tables[0].Rows[indx2][CEnumerator.DatabaseColumn.CRITERIA_NAME.ToString()].ToString());
                                                    bIsValid = false;
                                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_WEBUI,
                                                                                                (int)CEnumerator.Message.INVALID_LOG_DECIMAL_FIELD,
                                                                                                  asValue, (int)CEnumerator.MessageType.Error));
                                                    continue;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                              
                // Row-level failures do not return early; they clear bIsValid, so every such
                // message is collected before the single GENERAL_ERROR result.
                if (bIsValid)
                {
                    eReturnCode = CEnumerator.ReturnCode.OK;
                }
            }
            catch (System.Exception Ex)
            {
                // An exception leaves eReturnCode at GENERAL_ERROR and reports the exception text
                // as a ZERO_PARAM_DESCRIPTION error.
                asValue = new List<string>();
                asValue.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_WEBUI, (int)CEnumerator.Message.ZERO_PARAM_DESCRIPTION, asValue, (int)CEnumerator.MessageType.Error));
            }
            finally
            {
                // Also runs after each early return inside the try, so TraceEnd is always logged.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceEnd);
                oDiag = null;
                oDBMangaer = null;
                asValue = null;
                oDt = null;
                oRows = null;
                oDSCriteria = null;
                oTools = null;
            }

            return eReturnCode;
        }
    }
}
