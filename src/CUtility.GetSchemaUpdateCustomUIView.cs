/*
 * Builds and checks the input for updating a custom UI view. GetSchemaUpdateCustomUIView hands
 * callers three empty tables to fill: the view row, the properties to add and the properties to
 * remove. ValidateUpdateCustomUIView first checks the input's shape. It then calls
 * ValidateDataUpdateCustomUIView for column and key checks. After that it queries the database to
 * check that the view exists, that a new name is unique, that the user is an admin, and that each
 * added or removed property is allowed. Failures are added to moBaton.Messages, and most are also
 * recorded as rows in a process-details table. Each method writes an entry trace, and its finally
 * block writes the exit trace.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_MessageBank.CMsgManager;
using static Wrench_SQLBank.CSQLManager;

namespace PelvaNix
{
    public partial class CUtility
    {
        #region Update Custom UI View

        /// <summary>
        /// <para>Returns the schema of the input ds thats needed as parameter for Update Custom View operation</para>
        /// </summary>
        /// <returns>
        /// <para>  Returns:</para>
        /// <para> DataSet- DataSet with Schema of Update Custom View</para>
        /// </returns>
        public System.Data.DataSet GetSchemaUpdateCustomUIView()
        {
            // The exit trace in the finally block runs even when adding a column throws. There is
            // no catch here, so the exception then reaches the caller.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet odsUpdateCustomUIView = null;
            DataTable oDtMain = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                CTools oTools = new CTools(ref moBaton);
                oDtMain = new DataTable();
                odsUpdateCustomUIView = new DataSet();

                oDtMain.TableName = "INPUT_MAIN";
                // The last argument is false for the ID and number columns and true only for the
                // name columns. Its effect is decided inside AddInputDataColumn.
                oTools.AddInputDataColumn(ref oDtMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Number, false);
                oTools.AddInputDataColumn(ref oDtMain, "CUST_UI_VIEW_ID", CEnumerator.DBManager.DataTypes.Number, false);
                oTools.AddInputDataColumn(ref oDtMain, "CUST_UI_VIEW_NAME", CEnumerator.DBManager.DataTypes.Varchar, true);
                odsUpdateCustomUIView.Tables.Add(oDtMain);

                // oDtMain is reused for each new table. Each table is added to the DataSet before
                // the variable is replaced, so the name must be set and the columns added in this
                // order.
                oDtMain = new DataTable();
                oDtMain.TableName = "INPUT_ADD_PROPERTY_DTL";
                oTools.AddInputDataColumn(ref oDtMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Number, false);
                oTools.AddInputDataColumn(ref oDtMain, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.Number, false);
                oTools.AddInputDataColumn(ref oDtMain, "PROPERTY_NAME", CEnumerator.DBManager.DataTypes.Varchar, true);
                oTools.AddInputDataColumn(ref oDtMain, "PROPERTY_TYPE", CEnumerator.DBManager.DataTypes.Number, false);
                oTools.AddInputDataColumn(ref oDtMain, "MANDATORY", CEnumerator.DBManager.DataTypes.Number, false);
                oTools.AddInputDataColumn(ref oDtMain, "PROPERTY_GROUP_ID", CEnumerator.DBManager.DataTypes.Number, false);
                oTools.AddInputDataColumn(ref oDtMain, "DISPLAY_ORDER", CEnumerator.DBManager.DataTypes.Number, false);
                odsUpdateCustomUIView.Tables.Add(oDtMain);

                oDtMain = new DataTable();
                oDtMain.TableName = "INPUT_REMOVE_PROPERTY_DTL";
                oTools.AddInputDataColumn(ref oDtMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Number, false);
                oTools.AddInputDataColumn(ref oDtMain, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.Number, false);
                oTools.AddInputDataColumn(ref oDtMain, "PROPERTY_TYPE", CEnumerator.DBManager.DataTypes.Number, false);
                odsUpdateCustomUIView.Tables.Add(oDtMain);

                // Setting PROCESS_ID as the primary key makes the DataTable reject null and
                // duplicate values in it. So a second INPUT_MAIN row with the same PROCESS_ID
                // throws when it is added, even though validation lists CUST_UI_VIEW_ID as a key
                // as well.
                odsUpdateCustomUIView.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { odsUpdateCustomUIView.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDtMain = null;
            }
            return odsUpdateCustomUIView;
        }


         /// <summary>
        /// <para>Validates the input provided for Update Custom UI View Operation</para>
        /// </summary>
        /// <param name="oDsInput">
        /// <para>Type: DataSet</para>
        /// <para> oDsInput as DataSet, the dataset with Properties provided as DataTable parameters</para>
        /// <para>Details: The details is as follows</para>
        /// <para>Table Name:INPUT_MAIN</para>
        /// <para>Column Name | Type    | Is Nullabe | Is Key | Details</para>
        /// <para>PROCESS_ID    | Integer | FALSE      | TRUE       | Process ID</para>
        /// <para>CUST_UI_VIEW_ID    | Integer | FALSE      | TRUE       | Property ID of the folder</para>
        /// <para>CUST_UI_VIEW_NAME    | Varchar | FALSE      | FALSE       | Property Name of the folder</para>        
        /// <para>Table Name:INPUT_ADD_PROPERTY_DTL - Optional</para>
        /// <para>Column Name | Type    | Is Nullabe | Is Key | Details</para>
        /// <para>PROCESS_ID    | Integer | FALSE      | TRUE       | Process ID</para>
        /// <para>PROPERTY_ID    | Integer | FALSE      | TRUE       | Property ID</para>
        /// <para>PROPERTY_NAME    | Varchar | TRUE      | FALSE       | Property Name</para>
        /// <para>PROPERTY_TYPE    | Integer | FALSE      | FALSE       | 1 for Chracteristic, 2 for Attribute</para>       
        /// <para>MANDATORY    | Integer | FALSE      | FALSE       | 1 for Yes, -1 for No</para>       
        /// <para>PROPERTY_GROUP_ID    | Integer | FALSE      | FALSE       | Property Group ID</para>       
        /// <para>DISPLAY_ORDER    | Integer | FALSE      | FALSE       | Display order of the property</para> 
        /// <para>Table Name:INPUT_REMOVE_PROPERTY_DTL - Optional</para>
        /// <para>Column Name | Type    | Is Nullabe | Is Key | Details</para>
        /// <para>PROCESS_ID    | Integer | FALSE      | TRUE       | Process ID</para>
        /// <para>PROPERTY_ID    | Integer | FALSE      | TRUE       | Property ID</para>
        /// <para>PROPERTY_TYPE    | Integer | FALSE      | FALSE       | 1 for Chracteristic, 2 for Attribute</para>       
        /// </param>
        /// <returns>
        /// <para>Type: CEnumerator.ReturnCode</para>
        /// <para>optValidateDataUpdateCustomUIView as CEnumerator.ReturnCode, 1 for successful return and -1 for failed return</para>
        /// </returns>
        private CEnumerator.ReturnCode ValidateDataUpdateCustomUIView(DataSet oDsInput)
        {
            // This checks only the tables' columns and keys through CTools. Database rules are
            // checked by ValidateUpdateCustomUIView.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode optValidateDataUpdateCustomUIView = CEnumerator.ReturnCode.Failed;
            // The three strings below are reused for each table in turn. Each assignment must come
            // before its ValidateInputDataTable call, or one table would be checked against
            // another table's column list.
            string mstrInputMainColumns = string.Empty;
            string mstrInputMainKeyColumns = string.Empty;
            string mstrInputMainTable = string.Empty;
            // Messages from the table checks are collected here and flushed to moBaton.Messages in
            // the finally block. So they follow any exception message that the catch block adds.
            List<CMessage> mstrMessages = null;
            List<string> mstrTokens = null;
            bool vInputMainValidated = false;
            bool vInputAddPropertyValidated = false;
            bool vInputRemovePropertyValidated = false;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                if (oDsInput != null)
                {
                    mstrMessages = new List<CMessage>();
                    // A DataSet with no tables gets message 36 and returns Failed at once. The
                    // finally block still writes the exit trace.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(GetMessage(CEnumerator.Modules.Utility, 36, null));
                        return optValidateDataUpdateCustomUIView;
                    }

                    CTools oTools = new CTools(ref moBaton);
                    mstrInputMainTable = "INPUT_MAIN";
                    mstrInputMainColumns = "PROCESS_ID,CUST_UI_VIEW_ID,CUST_UI_VIEW_NAME";
                    mstrInputMainKeyColumns = "PROCESS_ID,CUST_UI_VIEW_ID";
                    // All three checks run even when an earlier one fails, so the caller gets
                    // every table's messages in one pass.
                    vInputMainValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.Utility, ref mstrMessages, ref oDsInput, mstrInputMainTable, mstrInputMainColumns, mstrInputMainKeyColumns);

                    mstrInputMainTable = "INPUT_ADD_PROPERTY_DTL";
                    mstrInputMainColumns = "PROCESS_ID,PROPERTY_ID,PROPERTY_NAME,PROPERTY_TYPE,MANDATORY,PROPERTY_GROUP_ID,DISPLAY_ORDER";
                    // The two optional tables get key columns only when they exist and hold rows.
                    // Otherwise an empty key list is passed, so no key check is asked for.
                    if (oDsInput.Tables["INPUT_ADD_PROPERTY_DTL"] != null && oDsInput.Tables["INPUT_ADD_PROPERTY_DTL"].Rows.Count > 0)
                    {
                        mstrInputMainKeyColumns = "PROCESS_ID,PROPERTY_ID,PROPERTY_TYPE";
                    }
                    else
                    {
                        mstrInputMainKeyColumns = string.Empty;
                    }
                    vInputAddPropertyValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.Utility, ref mstrMessages, ref oDsInput, mstrInputMainTable, mstrInputMainColumns, mstrInputMainKeyColumns);

                    mstrInputMainTable = "INPUT_REMOVE_PROPERTY_DTL";
                    mstrInputMainColumns = "PROCESS_ID,PROPERTY_ID,PROPERTY_TYPE";
                    if (oDsInput.Tables["INPUT_REMOVE_PROPERTY_DTL"] != null && oDsInput.Tables["INPUT_REMOVE_PROPERTY_DTL"].Rows.Count > 0)
                    {
                        mstrInputMainKeyColumns = "PROCESS_ID,PROPERTY_ID,PROPERTY_TYPE";
                    }
                    else
                    {
                        mstrInputMainKeyColumns = string.Empty;
                    }
                    vInputRemovePropertyValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.Utility, ref mstrMessages, ref oDsInput, mstrInputMainTable, mstrInputMainColumns, mstrInputMainKeyColumns);

                    // Success needs all three tables to pass. One false flag leaves the result at
                    // Failed.
                    if (vInputMainValidated && vInputAddPropertyValidated && vInputRemovePropertyValidated)
                    {
                        optValidateDataUpdateCustomUIView = CEnumerator.ReturnCode.Successful;
                    }
                }
                else
                {
                    // A null DataSet gets message 2 and returns Failed.
                    moBaton.Messages.Add(GetMessage(CEnumerator.Modules.Utility, 2, null));
                }

            }
            catch (Exception ex)
            {
                // An exception is turned into message 1 with its text as the only token, and the
                // result stays Failed.
                mstrTokens = new List<string>();
                mstrTokens.Add(ex.Message);
                moBaton.Messages.Add(GetMessage(CEnumerator.Modules.Utility, 1, mstrTokens));

            }
            finally
            {
                if (mstrMessages != null && mstrMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(mstrMessages);
                }
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                mstrTokens = null;
                mstrMessages = null;
                oDiag = null;
            }
            return optValidateDataUpdateCustomUIView;
        }
        /// <summary>
        /// <para>Performs Update Custom UI View</para>
        /// </summary>
        /// <param name="oDsInput">
        /// <para>Type: DataSet</para>
        /// <para> oDsInput as DataSet, the dataset with Properties provided as DataTable parameters</para>
        /// <para>Details: The details is as follows</para>
        /// <para>Table Name:INPUT_MAIN</para>
        /// <para>Column Name | Type    | Is Nullabe | Is Key | Details</para>
        /// <para>PROCESS_ID    | Integer | FALSE      | TRUE       | Process ID</para>
        /// <para>CUST_UI_VIEW_ID    | Integer | FALSE      | TRUE       | Property ID of the folder</para>
        /// <para>CUST_UI_VIEW_NAME    | Varchar | FALSE      | FALSE       | Property Name of the folder</para>        
        /// <para>Table Name:INPUT_ADD_PROPERTY_DTL - Optional</para>
        /// <para>Column Name | Type    | Is Nullabe | Is Key | Details</para>
        /// <para>PROCESS_ID    | Integer | FALSE      | TRUE       | Process ID</para>
        /// <para>PROPERTY_ID    | Integer | FALSE      | TRUE       | Property ID</para>
        /// <para>PROPERTY_NAME    | Varchar | TRUE      | FALSE       | Property Name</para>
        /// <para>PROPERTY_TYPE    | Integer | FALSE      | FALSE       | 1 for Chracteristic, 2 for Attribute</para>       
        /// <para>MANDATORY    | Integer | FALSE      | FALSE       | 1 for Yes, -1 for No</para>       
        /// <para>PROPERTY_GROUP_ID    | Integer | FALSE      | FALSE       | Property Group ID</para>       
        /// <para>DISPLAY_ORDER    | Integer | FALSE      | FALSE       | Display order of the property</para> 
        /// <para>Table Name:INPUT_REMOVE_PROPERTY_DTL - Optional</para>
        /// <para>Column Name | Type    | Is Nullabe | Is Key | Details</para>
        /// <para>PROCESS_ID    | Integer | FALSE      | TRUE       | Process ID</para>
        /// <para>PROPERTY_ID    | Integer | FALSE      | TRUE       | Property ID</para>
        /// <para>PROPERTY_TYPE    | Integer | FALSE      | FALSE       | 1 for Chracteristic, 2 for Attribute</para>       
        /// </param>
        /// <returns>
        /// <para>Type: CEnumerator.ReturnCode</para>
        /// <para>optValidateUpdateCustomUIView as CEnumerator.ReturnCode, 1 for successful return and -1 for failed return</para>
        /// </returns>
        private CEnumerator.ReturnCode ValidateUpdateCustomUIView(DataSet oDsInput)
        {
            // This runs every rule check, even after an earlier one has failed, so one call
            // reports as many problems as it finds. viValidate starts true and any failed check
            // sets it to false. Success is returned only if it is still true at the end. On
            // failure the process-details rows are merged into oDsInput for the caller to read.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode optValidateUpdateCustomUIView = CEnumerator.ReturnCode.Failed;
            CDBManager oDBManager = null;
            CTools oTools = null;

            DataSet oDsSQL = null;
            DataSet oDsData = null;
            DataTable oDtProcessDetails = null;
            DataRow[] oDrRows = null;
            DataSet odsData = null;
            List<string> oSQLs = null;
            List<string> mstrChars = null;
            List<string> mstrTokens = null;

            int viCustUIViewId = -1;
            int viExists = 0;
            int viUiId = -1;
            int viObjType = -1;
            int viNodeTypeId = -1;
            int viProcessId = -1;
            int viCntr = 0;
            bool viValidate = true;
            bool vbExists = false;
            bool vbAlreadyExists = false;
            bool vbUpdated = false;
            string vsDeletedAttributes = string.Empty;
            string vsDeletedChars = string.Empty;
            string vsHierarchyNames = string.Empty;
            string vsError = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDBManager = new CDBManager(ref moBaton);
                #region Validate Input Data
                // The input must have at least three tables and an INPUT_MAIN with a row. Only row
                // 0 of INPUT_MAIN is read below, so any further rows are ignored.
                if (oDsInput == null || oDsInput.Tables.Count < 3 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(GetMessage(CEnumerator.Modules.Utility, 2, null));
                    return optValidateUpdateCustomUIView;
                }

                #endregion
                #region Start Process
                // Column and key failures are reported by ValidateDataUpdateCustomUIView itself,
                // so this early return adds no message of its own.
                if (ValidateDataUpdateCustomUIView(oDsInput) != CEnumerator.ReturnCode.Successful)
                {
                    return optValidateUpdateCustomUIView;
                }
                oTools = new CTools(ref moBaton);
                oDBManager = new CDBManager(ref moBaton);

                // When the input has no PROCESS_DETAILS table, a new one is added to oDsInput, so
                // FillProcessDetails rows land in the input directly. Otherwise a separate fresh
                // table is filled and merged into oDsInput on failure.
                oDtProcessDetails = new DataTable();
                if (!oDsInput.Tables.Contains("PROCESS_DETAILS"))
                {
                    oDtProcessDetails = oTools.CreateTableProcessDetails();
                    oDsInput.Tables.Add(oDtProcessDetails);
                }
                else
                {
                    oDtProcessDetails = oTools.CreateTableProcessDetails();

                }

                // TryParse sets its out value to 0 when parsing fails. So an empty or non-numeric
                // CUST_UI_VIEW_ID becomes 0, not the -1 set at declaration.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUST_UI_VIEW_ID"].ToString(), out viCustUIViewId);
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out viProcessId);

                // The code reads query 128, which looks up the view by ID, as Tables[0]. It reads
                // query 131, which is added only when a new name is given, as Tables[1]. The name
                // has its quotes doubled before it goes into the SQL.
                oSQLs = new List<string>();
                mstrChars = new List<string>();
                mstrChars.Add(viCustUIViewId.ToString());
                oSQLs.Add(GetSQL(CEnumerator.Modules.Utility, 128, mstrChars));
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUST_UI_VIEW_NAME"].ToString().Length > 0)
                {
                    mstrChars = new List<string>();
                    mstrChars.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUST_UI_VIEW_NAME"].ToString().Replace("'", "''"));
                    oSQLs.Add(GetSQL(CEnumerator.Modules.Utility, 131, mstrChars));
                }
                odsData = new DataSet();
                odsData = oDBManager.GetData(oSQLs);
                // vsError is the view name put in the process-details rows. It is the new name
                // when one is given, and otherwise the stored name from Tables[0].
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUST_UI_VIEW_NAME"].ToString().Length > 0)
                {
                    vsError = oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUST_UI_VIEW_NAME"].ToString();
                }
                else if (odsData != null && odsData.Tables[0].Rows.Count > 0)
                {
                    vsError = odsData.Tables[0].Rows[0]["CUST_UI_VIEW_NAME"].ToString();
                }
                //Check if the view exists
                if (odsData == null || odsData.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(GetMessage(CEnumerator.Modules.Utility, 88, null));
                    oTools.FillProcessDetails(oDtProcessDetails, viProcessId, "View Updation", CEnumerator.Objects.UserView, viCustUIViewId, vsError, CEnumerator.ReturnCode.Failed, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.Logical);
                    viValidate = false;
                }
                else
                {

                    //Check if the View name Already Exists
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUST_UI_VIEW_NAME"].ToString().Length > 0 && odsData != null && odsData.Tables[1].Rows.Count > 0)
                    {
                        // The filter leaves out the view's own ID, so keeping the current name is
                        // not a clash. For example, if view 7 is renamed to "Sales", a stored row
                        // 7 named "Sales" is ignored, but a row 9 named "Sales" gives message 83.
                        // Quotes are doubled for the DataTable filter expression.
                        oDrRows = odsData.Tables[1].Select("CUST_UI_VIEW_ID <>" + viCustUIViewId + " AND CUST_UI_VIEW_NAME='" + oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUST_UI_VIEW_NAME"].ToString().Replace("'", "''") + "'");
                        if (oDrRows.Length > 0)
                        {
                            moBaton.Messages.Add(GetMessage(CEnumerator.Modules.Utility, 83, null));
                            oTools.FillProcessDetails(oDtProcessDetails, viProcessId, "View Updation", CEnumerator.Objects.UserView, viCustUIViewId, vsError, CEnumerator.ReturnCode.Failed, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.Logical);
                            viValidate = false;
                        }
                    }
                    #region Validate if user is admin or not
                    // UI_ID comes from the stored view row. It is used below to look up the view's
                    // OBJECT_TYPE. The rename and admin checks run only when the view was found.
                    Int32.TryParse(odsData.Tables[0].Rows[0]["UI_ID"].ToString(), out viUiId);
                    if (!oTools.IsAdminUser(moBaton.msLoginName))
                    {
                        moBaton.Messages.Add(GetMessage(CEnumerator.Modules.Utility, 314, mstrTokens));
                        oTools.FillProcessDetails(oDtProcessDetails, viProcessId, "View Updation", CEnumerator.Objects.UserView, viCustUIViewId, vsError, CEnumerator.ReturnCode.Failed, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.Logical);
                        viValidate = false;
                    }
                    #endregion

                }

                #region Validate bulk data
                //Binding all the characterstic ids,attribute ids
                if (oDsInput.Tables.Contains("INPUT_ADD_PROPERTY_DTL") && oDsInput.Tables["INPUT_ADD_PROPERTY_DTL"].Rows.Count > 0)
                {
                    oDsSQL = new DataSet();
                    // The view's OBJECT_TYPE is read from UI_MASTER by UI_ID. It then chooses
                    // which attributes, characteristics and property groups the added properties
                    // are checked against.
                    MakeParm(ref oDsSQL, "UI_ID", CEnumerator.DBManager.DataTypes.Number, viUiId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    oDBManager.GetFieldValue("UI_MASTER", "OBJECT_TYPE", ref viObjType, oDsSQL);
                    // The order of these four queries sets the table indexes used in the loop.
                    // Tables[0] holds attributes with MANDATORY, Tables[1] characteristics with
                    // LOV_TYPE, Tables[2] property groups, and Tables[3] properties already in
                    // this view. Reordering them would break every lookup below.
                    oSQLs = new List<string>();
                    mstrChars = new List<string>();
                    mstrChars.Add(viObjType.ToString());
                    oSQLs.Add(FilterFields(GetSQL(CEnumerator.Modules.Utility, 129, mstrChars), "PROPERTY_ID,MANDATORY"));
                    oSQLs.Add(FilterFields(GetSQL(CEnumerator.Modules.Admin, 44, mstrChars), "CHAR_ID,LOV_TYPE"));
                    oSQLs.Add(FilterFields(GetSQL(CEnumerator.Modules.Utility, 130, mstrChars), "PROPERTY_GROUP_ID"));
                    mstrChars = new List<string>();
                    mstrChars.Add(viCustUIViewId.ToString());
                    oSQLs.Add(FilterFields(GetSQL(CEnumerator.Modules.Utility, 132, mstrChars), "PROPERTY_ID,CUST_UI_VIEW_ID,PROPERTY_TYPE,PROPERTY_DISPLAY_NAME"));
                    oDsData = new DataSet();
                    oDsData = oDBManager.GetData(oSQLs);
                    // LOV_TYPE is added to the caller's add table so that each characteristic row
                    // carries the LOV type found for it.
                    if (!oDsInput.Tables["INPUT_ADD_PROPERTY_DTL"].Columns.Contains("LOV_TYPE"))
                    {
                        oDsInput.Tables["INPUT_ADD_PROPERTY_DTL"].Columns.Add("LOV_TYPE", typeof(Int32));
                    }
                    for (int viCnt = 0; viCnt < oDsInput.Tables["INPUT_ADD_PROPERTY_DTL"].Rows.Count; viCnt++)
                    {
                        // viCntr is reset for each row and set to 1 once the property is found for
                        // the view's object type.
                        viCntr = 0;
                        Int32.TryParse(oDsInput.Tables["INPUT_ADD_PROPERTY_DTL"].Rows[viCnt]["PROPERTY_TYPE"].ToString(), out viNodeTypeId);
                        // PROPERTY_TYPE 1 means a characteristic. Any other value, including 0
                        // from text that will not parse, is looked up as an attribute.
                        if (viNodeTypeId == 1)//Characterstic
                        {

                            oDrRows = oDsData.Tables[1].Select("CHAR_ID=" + oDsInput.Tables["INPUT_ADD_PROPERTY_DTL"].Rows[viCnt]["PROPERTY_ID"].ToString());
                            if (oDrRows != null && oDrRows.Length > 0)
                            {
                                viCntr = 1;
                                oDsInput.Tables["INPUT_ADD_PROPERTY_DTL"].Rows[viCnt]["LOV_TYPE"] = oDrRows[0]["LOV_TYPE"];
                            }
                        }
                        else//Attribute
                        {
                            oDrRows = oDsData.Tables[0].Select("PROPERTY_ID=" + oDsInput.Tables["INPUT_ADD_PROPERTY_DTL"].Rows[viCnt]["PROPERTY_ID"].ToString());
                            if (oDrRows != null && oDrRows.Length > 0)
                            {
                                // An attribute stored as mandatory ("1") must stay mandatory in
                                // the view. For example, stored 1 with input -1 gives message 85.
                                // When the stored value is not "1", any input value is accepted.
                                if (oDrRows[0]["MANDATORY"].ToString() == "1" && oDrRows[0]["MANDATORY"].ToString() != oDsInput.Tables["INPUT_ADD_PROPERTY_DTL"].Rows[viCnt]["MANDATORY"].ToString())
                                {
                                    moBaton.Messages.Add(GetMessage(CEnumerator.Modules.Utility, 85, null));
                                    oTools.FillProcessDetails(oDtProcessDetails, viProcessId, "View Updation", CEnumerator.Objects.UserView, viCustUIViewId, oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUST_UI_VIEW_NAME"].ToString(), CEnumerator.ReturnCode.Failed, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.Logical);
                                    viValidate = false;

                                }
                                viCntr = 1;
                            }
                        }

                        // vbExists makes an unknown property fail with message 85 only once. Later
                        // unknown rows still fail but add no further message.
                        if (viCntr == 0 && !vbExists)
                        {
                            moBaton.Messages.Add(GetMessage(CEnumerator.Modules.Utility, 85, null));
                            oTools.FillProcessDetails(oDtProcessDetails, viProcessId, "View Updation", CEnumerator.Objects.UserView, viCustUIViewId, vsError, CEnumerator.ReturnCode.Failed, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.Logical);
                            viValidate = false;
                            vbExists = true;
                        }
                        // A property listed for both removal and addition in the same request
                        // skips the next check. Otherwise a property already in the view
                        // (Tables[3]) fails with message 90, which names the property.
                        oDrRows = oDsInput.Tables["INPUT_REMOVE_PROPERTY_DTL"].Select("PROPERTY_ID=" + oDsInput.Tables["INPUT_ADD_PROPERTY_DTL"].Rows[viCnt]["PROPERTY_ID"].ToString() + "AND PROPERTY_TYPE=" + oDsInput.Tables["INPUT_ADD_PROPERTY_DTL"].Rows[viCnt]["PROPERTY_TYPE"].ToString());
                        if (oDrRows == null || oDrRows.Length == 0)
                        {
                            oDrRows = oDsData.Tables[3].Select("PROPERTY_ID=" + oDsInput.Tables["INPUT_ADD_PROPERTY_DTL"].Rows[viCnt]["PROPERTY_ID"].ToString() + "AND PROPERTY_TYPE=" + oDsInput.Tables["INPUT_ADD_PROPERTY_DTL"].Rows[viCnt]["PROPERTY_TYPE"].ToString());
                            if (oDrRows != null && oDrRows.Length > 0)
                            {
                                mstrTokens = new List<string>();
                                mstrTokens.Add(oDrRows[0]["PROPERTY_DISPLAY_NAME"].ToString());
                                moBaton.Messages.Add(GetMessage(CEnumerator.Modules.Utility, 90, mstrTokens));
                                oTools.FillProcessDetails(oDtProcessDetails, viProcessId, "View Updation", CEnumerator.Objects.UserView, viCustUIViewId, vsError, CEnumerator.ReturnCode.Failed, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.Logical);
                                viValidate = false;
                            }
                        }

                        //Validation for PROPERTY_GROUP_ID
                        oDrRows = oDsData.Tables[2].Select("PROPERTY_GROUP_ID=" + oDsInput.Tables["INPUT_ADD_PROPERTY_DTL"].Rows[viCnt]["PROPERTY_GROUP_ID"].ToString());
                        if (oDrRows == null || oDrRows.Length == 0)
                        {
                            if (!vbAlreadyExists)
                            {
                                moBaton.Messages.Add(GetMessage(CEnumerator.Modules.Utility, 86, null));
                                oTools.FillProcessDetails(oDtProcessDetails, viProcessId, "View Updation", CEnumerator.Objects.UserView, viCustUIViewId, vsError, CEnumerator.ReturnCode.Failed, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.Logical);
                                viValidate = false;
                                vbAlreadyExists = true;
                            }
                        }
                        // The row always matches itself, so a count above 1 means the same ID and
                        // type appear twice in the add table. For example, two rows with
                        // PROPERTY_ID 5 and type 2 give 2 matches and message 87, which is
                        // reported only once.
                        oDrRows = oDsInput.Tables["INPUT_ADD_PROPERTY_DTL"].Select("PROPERTY_ID=" + oDsInput.Tables["INPUT_ADD_PROPERTY_DTL"].Rows[viCnt]["PROPERTY_ID"].ToString() + "AND PROPERTY_TYPE=" + oDsInput.Tables["INPUT_ADD_PROPERTY_DTL"].Rows[viCnt]["PROPERTY_TYPE"].ToString());
                        if (oDrRows != null && oDrRows.Length > 1 && !vbUpdated)
                        {
                            moBaton.Messages.Add(GetMessage(CEnumerator.Modules.Utility, 87, null));
                            oTools.FillProcessDetails(oDtProcessDetails, viProcessId, "View Updation", CEnumerator.Objects.UserView, viCustUIViewId, vsError, CEnumerator.ReturnCode.Failed, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.Logical);
                            viValidate = false;
                            vbUpdated = true;
                        }
                    }
                }
                //Binding all the AttributeId & CharacteristicId for deletion
                if (oDsInput.Tables.Contains("INPUT_REMOVE_PROPERTY_DTL") && oDsInput.Tables["INPUT_REMOVE_PROPERTY_DTL"].Rows.Count > 0)
                {
                    // IDs are gathered into comma lists by type, with type 1 for characteristics
                    // and every other type for attributes. For example, rows (5,1), (8,2) and
                    // (9,1) give vsDeletedChars "5,9," and vsDeletedAttributes "8,". The trailing
                    // comma is trimmed when each list goes into its query.
                    for (int viCnt = 0; viCnt < oDsInput.Tables["INPUT_REMOVE_PROPERTY_DTL"].Rows.Count; viCnt++)
                    {
                        Int32.TryParse(oDsInput.Tables["INPUT_REMOVE_PROPERTY_DTL"].Rows[viCnt]["PROPERTY_TYPE"].ToString(), out viNodeTypeId);
                        if (viNodeTypeId == 1) //Characteristics
                        {
                            vsDeletedChars = vsDeletedChars + oDsInput.Tables["INPUT_REMOVE_PROPERTY_DTL"].Rows[viCnt]["PROPERTY_ID"].ToString() + ",";
                        }
                        else
                        {
                            vsDeletedAttributes = vsDeletedAttributes + oDsInput.Tables["INPUT_REMOVE_PROPERTY_DTL"].Rows[viCnt]["PROPERTY_ID"].ToString() + ",";
                        }
                    }
                }
                // Query 170 checks the attributes and query 171 the characteristics, each with the
                // view ID. A query is added only when its list is not empty, so the number and
                // order of the result tables depend on what is being removed.
                oSQLs = new List<string>();
                if (vsDeletedAttributes.Length > 0)
                {
                    mstrChars = new List<string>();
                    mstrChars.Add(viCustUIViewId.ToString());
                    mstrChars.Add(vsDeletedAttributes.TrimEnd(','));
                    oSQLs.Add(GetSQL(CEnumerator.Modules.Utility, 170, mstrChars));
                    viExists = viExists + 1;
                }
                if (vsDeletedChars.Length > 0)
                {
                    mstrChars = new List<string>();
                    mstrChars.Add(viCustUIViewId.ToString());
                    mstrChars.Add(vsDeletedChars.TrimEnd(','));
                    oSQLs.Add(GetSQL(CEnumerator.Modules.Utility, 171, mstrChars));
                    viExists = viExists + 1;
                }
                oDsData = new DataSet();
                oDsData = oDBManager.GetData(oSQLs);
                // viCntr now serves as the result-table index. The attribute result is Tables[0]
                // when present, and the characteristic result follows it. When only
                // characteristics are removed, their result is Tables[0].
                viCntr = 0;

                if (vsDeletedAttributes.Length > 0)
                {
                    // Each row returned means that property cannot be removed. Each row becomes
                    // message 133, built from its display name and genealogy string. All of them
                    // are joined with commas into one process-details row, and they are not added
                    // to moBaton.Messages.
                    for (int viCnt = 0; viCnt < oDsData.Tables[viCntr].Rows.Count; viCnt++)
                    {
                        mstrTokens = new List<string>();
                        mstrTokens.Add(oDsData.Tables[viCntr].Rows[viCnt]["PROPERTY_DISPLAY_NAME"].ToString());
                        mstrTokens.Add(oDsData.Tables[viCntr].Rows[viCnt]["GENEALOGY_STRING"].ToString());
                        vsHierarchyNames += (string)GetMessage(CEnumerator.Modules.Utility, 133, mstrTokens) + ",";
                        viValidate = false;
                        vbUpdated = true;
                    }
                    if (vsHierarchyNames != string.Empty)
                    {
                        oTools.FillProcessDetails(oDtProcessDetails, viProcessId, "View Updation", CEnumerator.Objects.UserView, viCustUIViewId, vsError, CEnumerator.ReturnCode.Failed, vsHierarchyNames, -1, CEnumerator.ErrorType.Logical);
                    }
                    viCntr = viCntr + 1;
                }
                if (vsDeletedChars.Length > 0)
                {
                    // The text is cleared so that the characteristic row does not repeat the
                    // attribute messages.
                    vsHierarchyNames = string.Empty;
                    for (int viCnt = 0; viCnt < oDsData.Tables[viCntr].Rows.Count; viCnt++)
                    {
                        mstrTokens = new List<string>();
                        mstrTokens.Add(oDsData.Tables[viCntr].Rows[viCnt]["PROPERTY_DISPLAY_NAME"].ToString());
                        mstrTokens.Add(oDsData.Tables[viCntr].Rows[viCnt]["GENEALOGY_STRING"].ToString());
                        vsHierarchyNames += (string)GetMessage(CEnumerator.Modules.Utility, 133, mstrTokens) + ",";
                        viValidate = false;
                        vbUpdated = true;
                    }

                    if (vsHierarchyNames != string.Empty)
                    {
                        oTools.FillProcessDetails(oDtProcessDetails, viProcessId, "View Updation", CEnumerator.Objects.UserView, viCustUIViewId, vsError, CEnumerator.ReturnCode.Failed, vsHierarchyNames, -1, CEnumerator.ErrorType.Logical);
                    }
                    viCntr = viCntr + 1;
                }
                #endregion


                #endregion
                #region Send Return Code
                // On failure the process-details rows are merged into oDsInput. This is how the
                // caller sees each failure with its view ID and name.
                if (viValidate == true)
                {
                    optValidateUpdateCustomUIView = CEnumerator.ReturnCode.Successful;
                }
                else
                {
                    optValidateUpdateCustomUIView = CEnumerator.ReturnCode.Failed;
                    oDsInput.Merge(oDtProcessDetails);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // An exception gives message 1 with its text. The result stays Failed, because
                // Successful is only set as the last step of the try block.
                mstrTokens = new List<string>();
                mstrTokens.Add(ex.Message);
                moBaton.Messages.Add(GetMessage(CEnumerator.Modules.Utility, 1, mstrTokens));
            }
            finally
            {
                // The exit trace runs on every path, including the early returns after the input
                // and column checks.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDBManager = null;
                oDsSQL = null;
                mstrTokens = null;
                oTools = null;
                oSQLs = null;
                mstrChars = null;
                oDsData = null;
                oDtProcessDetails = null;
                oDrRows = null;
                odsData = null;
            }
            return optValidateUpdateCustomUIView;
        }
        #endregion


    }
}
