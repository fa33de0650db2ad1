/*
 * Maps client object types to nucleus object types and reduces the per-row process statuses of an
 * input dataset to one client return code. It also runs the login-name SQL updates, reads a
 * login's origin, and builds and checks the personal-settings input dataset. Most methods pair an
 * entry and an exit diagnosis on a CDiagnostics built over the shared moBaton, with the exit call
 * in a finally block. Most turn exceptions into entries in moBaton.Messages and a failure code,
 * but GetNucleusObjectAgainstClientObject and GetSchemaManagePersonalSettings have no catch, so
 * their exceptions reach the caller. GetSchemaManagePersonalSettings builds the same thirty
 * columns, in the same order, that ValidateDataManagePersonalSettings lists for checking.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;

namespace PelvaNix
{
  public partial class CUtility
  {
    #region Methods

    /// <summary>
    /// Gets the nucleus object type corresponding to a client object type
    /// </summary>
    /// <param name="iClientObjectType">Client object type as number</param>
    /// <param name="sClientObjectType">Client object type as code, "DEFAULT" when not used</param>
    /// <returns>Nucleus object type, 100 when the client object type is unknown</returns>
    public int GetNucleusObjectAgainstClientObject(int iClientObjectType, string sClientObjectType = "DEFAULT")
    {
      // Starts at -1 and stays -1 when the number is negative and the code is empty or "DEFAULT",
      // so callers can get -1 as well as 100.
      int iNucleusObjectType = -1;
      CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

      // There is no catch here, so an exception from either mapping block reaches the caller after
      // the exit diagnosis in finally.
      try
      {
        oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

        //Map the numeric client object type
        if (iClientObjectType >= 0)
        {
          // Numeric mapping for 0 to 9, for example 6 gives 24 and 9 gives 25; any value from 10
          // upward gives 100.
          switch (iClientObjectType)
          {
            case 0:
              iNucleusObjectType = 5;
              break;
            case 1:
              iNucleusObjectType = 0;
              break;
            case 2:
              iNucleusObjectType = 3;
              break;
            case 3:
              iNucleusObjectType = 4;
              break;
            case 4:
              iNucleusObjectType = 1;
              break;
            case 5:
              iNucleusObjectType = 9;
              break;
            case 6:
              iNucleusObjectType = 24;
              break;
            case 7:
              iNucleusObjectType = 2;
              break;
            case 8:
              iNucleusObjectType = 8;
              break;
            case 9:
              iNucleusObjectType = 25;
              break;
            default:
              iNucleusObjectType = 100;
              break;
          }
        }

        //Map the client object type code
        if (sClientObjectType.Length > 0 && !sClientObjectType.Equals("DEFAULT"))
        {
          // Runs after the numeric mapping and overwrites it, so a code other than "DEFAULT"
          // decides the result: (2, "BOM") gives 8, not 3, and (2, "XYZ") gives 100. Matching is
          // case-sensitive, so "doc" also gives 100.
          switch (sClientObjectType)
          {
            case "DOC":
              iNucleusObjectType = 0;
              break;
            case "TSK":
              iNucleusObjectType = 1;
              break;
            case "DCR":
              iNucleusObjectType = 3;
              break;
            case "PRT":
              iNucleusObjectType = 2;
              break;
            case "BOM":
              iNucleusObjectType = 8;
              break;
            case "TRANS":
              iNucleusObjectType = 13;
              break;
            case "FO":
              iNucleusObjectType = 26;
              break;
            case "TSKRULE":
              iNucleusObjectType = 44;
              break;
            default:
              iNucleusObjectType = 100;
              break;
          }
        }
      }

      #region Garbage Collection
      finally
      {
        // Runs on every path, including exceptions, so each entry diagnosis is matched by an exit
        // diagnosis.
        oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
        oDiagnostics = null;
      }
      #endregion
      return iNucleusObjectType;
    }

    /// <summary>
    /// Gets process return value
    /// </summary>
    /// <param name="oDsInput">Dataset consisting of inputs passed for validations</param>
    /// <param name="iRetValue">On successful completion of the process, the process return value will be passed in this parameter</param>
    public void GetProcessReturnValue(DataSet oDsInput, ref int iRetValue)
    {
      // STEP 1 - INITIALIZE VARIABLES
      #region Step 1
      CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
      // Built only in the catch block, to carry the exception text into the error message.
      List<string> oMessageParamList = null;
      // Starts as Success, but every one of the eight success/resubmission/failure flag
      // combinations below assigns it again before it is written out.
      CEnumerator.ReturnCode_Client oRetValue = CEnumerator.ReturnCode_Client.Success;

      // Reused for each status query; only its length is checked. DataTable.Select returns an
      // empty array, not null, when no row matches.
      DataRow[] oDrSelectArray = null;
      // Each flag is -1 when no row has that status and 1 when at least one row does; it never
      // counts rows.
      int iProcessSuccessStatus = -1;
      int iProcessFailedStatus = -1;
      int iProcessResubmissionRequiredStatus = -1;
      int iProcessPendingStatus = -1;
      #endregion Step 1

      // When the input table has no _PROCESS_STATUS_ column, no flag is set and iRetValue keeps
      // the value the caller passed in.
      try
      {
        oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

        // STEP 2 - VALIDATE INPUTS
        #region Step 2

        //Check if Input dataset is available
        if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables[CObjects.Tables.INPUT_MAIN].Rows.Count < 1)
        {
          // Caught by this method's own catch, so the caller sees only a message on moBaton and an
          // unchanged iRetValue. A dataset that has tables but none named INPUT_MAIN fails on the
          // Rows lookup and ends in the same catch.
          throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2, null));
        }

        //Check if _PROCESS_STATUS_ column is present
        if (oDsInput.Tables[CObjects.Tables.INPUT_MAIN].Columns.Contains("_PROCESS_STATUS_"))
        {
          //Check if any row is marked success status(=1)
          oDrSelectArray = oDsInput.Tables[CObjects.Tables.INPUT_MAIN].Select("_PROCESS_STATUS_ ='" + CResult.ProcessStatus.SUCCESS + "'");
          // Each filter quotes the status value, so the column is compared against the status as a
          // string literal.
          if (oDrSelectArray != null && oDrSelectArray.Length > 0)
          {
            iProcessSuccessStatus = 1;
          }

          //Check if any row is marked failed status(=-1)
          oDrSelectArray = oDsInput.Tables[CObjects.Tables.INPUT_MAIN].Select("_PROCESS_STATUS_ = '" + CResult.ProcessStatus.FAILURE + "'");
          if (oDrSelectArray != null && oDrSelectArray.Length > 0)
          {
            iProcessFailedStatus = 1;
          }

          //Check if any row is marked resubmission required status(=2)
          oDrSelectArray = oDsInput.Tables[CObjects.Tables.INPUT_MAIN].Select("_PROCESS_STATUS_ ='" + CResult.ProcessStatus.RESUBMISSION_REQUIRED + "'");
          if (oDrSelectArray != null && oDrSelectArray.Length > 0)
          {
            iProcessResubmissionRequiredStatus = 1;
          }

          //Check if any row is marked pending status(=0)
          oDrSelectArray = oDsInput.Tables[CObjects.Tables.INPUT_MAIN].Select("_PROCESS_STATUS_ ='" + CResult.ProcessStatus.PENDING + "'");
          if (oDrSelectArray != null && oDrSelectArray.Length > 0)
          {
            iProcessPendingStatus = 1;
          }

          //Check if no row has a status
          oDrSelectArray = oDsInput.Tables[CObjects.Tables.INPUT_MAIN].Select("_PROCESS_STATUS_  IS NULL");
          // Rows with a null status count as pending only when every row in the table is null; a
          // mix of null and set statuses leaves the pending flag unchanged.
          if (oDrSelectArray != null && oDrSelectArray.Length > 0
              && oDrSelectArray.Length == oDsInput.Tables[CObjects.Tables.INPUT_MAIN].Rows.Count)
          {
            iProcessPendingStatus = 1;
          }

          //Check  return combinations
          if (iProcessSuccessStatus == 1 && iProcessResubmissionRequiredStatus == -1 && iProcessFailedStatus == -1)
          {
            // Pending rows play no part in choosing the code; only the success, resubmission and
            // failure flags do. For example, success and failure rows with no resubmission row
            // give SuccessWithException, and rows that are only pending or only null give Pending.
            oRetValue = CEnumerator.ReturnCode_Client.Success;
          }
          else if (iProcessSuccessStatus == -1 && iProcessResubmissionRequiredStatus == -1 && iProcessFailedStatus == 1)
          {
            oRetValue = CEnumerator.ReturnCode_Client.Failure;
          }
          else if (iProcessSuccessStatus == -1 && iProcessResubmissionRequiredStatus == 1 && iProcessFailedStatus == -1)
          {
            oRetValue = CEnumerator.ReturnCode_Client.ResubmissionRequired;
          }
          else if (iProcessSuccessStatus == -1 && iProcessResubmissionRequiredStatus == -1 && iProcessFailedStatus == -1)
          {
            oRetValue = CEnumerator.ReturnCode_Client.Pending;
          }
          else if (iProcessSuccessStatus == 1 && iProcessResubmissionRequiredStatus == -1 && iProcessFailedStatus == 1)
          {
            oRetValue = CEnumerator.ReturnCode_Client.SuccessWithException;
          }
          else if (iProcessSuccessStatus == 1 && iProcessResubmissionRequiredStatus == 1 && iProcessFailedStatus == -1)
          {
            // Success plus resubmission, with no failure, still asks for resubmission.
            oRetValue = CEnumerator.ReturnCode_Client.ResubmissionRequired;
          }
          else if (iProcessSuccessStatus == 1 && iProcessResubmissionRequiredStatus == 1 && iProcessFailedStatus == 1)
          {
            // Any mix of resubmission and failure, with or without success, gives
            // OperationNotPerformed.
            oRetValue = CEnumerator.ReturnCode_Client.OperationNotPerformed;
          }
          else if (iProcessSuccessStatus == -1 && iProcessResubmissionRequiredStatus == 1 && iProcessFailedStatus == 1)
          {
            oRetValue = CEnumerator.ReturnCode_Client.OperationNotPerformed;
          }
          // The client enum is written out as its integer value.
          iRetValue = (int)oRetValue;
        }
        #endregion
      }

      #region Error Handling
      catch (Exception oExp)
      {
        // Adds BIZLOGIC message 1 with the exception text to moBaton; iRetValue is not written on
        // this path.
        oMessageParamList = new List<string>();
        oMessageParamList.Add(oExp.Message);
        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, oMessageParamList), "", -1, -1, "", Convert.ToInt32(CEnumerator.MessageDisplayMode.ValidationSummary), null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
      }
      #endregion

      #region Garbage Collection
      finally
      {
        oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
        oDiagnostics = null;

      }
      #endregion
    }

    /// <summary>
    ///  This method is used to update the full name, e-mail configuration and user name of a login in the database
    /// </summary>
    public CEnumerator.ReturnCode ResolveUserNames(string sLoginName)
    {
      CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
      // An empty login name returns this Pending value without touching the database.
      CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Pending;
      List<string> oParamList = null;
      List<string> oSQLList = null;
      string sSQL = string.Empty;
      try
      {
        oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

        // A null login name throws here, and the catch turns that into Failure.
        if (sLoginName.Length == 0)
        {
          return eRetVal;
        }

        //Initialize the database manager
        CDBManager oDBManager = new CDBManager(ref moBaton);

        //Initialize the list object.
        oSQLList = new List<string>();

        //Build the update statements.
        oParamList = new List<string>();
        // Each of the three statements is built from the login name alone and queued in this
        // order. All three are handed to ExecuteSQL in a single call.
        oParamList.Add(sLoginName);
        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.NUCLEUS_CORE_BIZLOGIC, CResult.SQLIndex.NEW_UPDATE_FULL_NAME_EMP, oParamList);
        oSQLList.Add(sSQL);

        oParamList = new List<string>();
        oParamList.Add(sLoginName);
        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.NUCLEUS_CORE_BIZLOGIC, CResult.SQLIndex.NEW_UPDATE_EMAIL_CONFIG_EMP, oParamList);
        oSQLList.Add(sSQL);

        oParamList = new List<string>();
        oParamList.Add(sLoginName);
        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.NUCLEUS_CORE_BIZLOGIC, CResult.SQLIndex.NEW_UPDATE_USERNAME_EMP_DP, oParamList);
        oSQLList.Add(sSQL);

        //check if failure occured while updating into database.
        if (oDBManager.ExecuteSQL(oSQLList) != CEnumerator.ReturnCode.Success)
        {
          eRetVal = CEnumerator.ReturnCode.Failure;
          return eRetVal;
        }
        eRetVal = CEnumerator.ReturnCode.Success;
      }

      #region Error Handling
      catch (Exception oExp)
      {
        // An exception sets the result to Failure, with the exception text added to the baton
        // messages.
        eRetVal = CEnumerator.ReturnCode.Failure;
        moBaton.Messages.Add(oExp.Message);
      }
      #endregion

      #region Garbage Collection
      finally
      {
        oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
        oDiagnostics = null;

        // The finally also runs after the early returns above, so the exit diagnosis is always
        // logged.
        oParamList = null;
        oSQLList = null;
      }
      #endregion
      return eRetVal;
    }

    /// <summary>
    /// Reads the origin type, code and name of a login and returns Success only when a row is
    /// found. The ref outputs are written only in that case; otherwise they keep the caller's
    /// values.
    /// </summary>
    public CEnumerator.ReturnCode GetUserOrigin(string sLoginName, ref int iOriginType, ref string sOriginCode, ref string sOriginName)
    {
      CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
      // Stays Failure for an empty login name, for no matching row and for an exception.
      CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failure;
      List<string> oParamList = null;
      string sSQL = string.Empty;
      DataSet oUserOriginDS = new DataSet();

      try
      {
        oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

        //Check if login name is null or empty string
        if (sLoginName.Trim().Length == 0)
        {
          // A login name that is blank after trimming adds BIZLOGIC message 65 and returns
          // Failure. A null login name throws instead and reaches the catch.
          moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 65, null), "", -1, -1, "", Convert.ToInt32(CEnumerator.MessageDisplayMode.ValidationSummary), null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
          return eRetVal;
        }

        //Initialize the database manager
        CDBManager oDBManager = new CDBManager(ref moBaton);

        //Read the user origin from the database.
        oParamList = new List<string>();
        oParamList.Add(sLoginName);
        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, CResult.SQLIndex.GET_ORIGIN_TYPE, oParamList);
        // Only the first row of the first table is read; any other rows are ignored.
        oUserOriginDS = oDBManager.GetData(sSQL, false);
        if (oUserOriginDS != null && oUserOriginDS.Tables.Count > 0 && oUserOriginDS.Tables[0].Rows.Count > 0)
        {
          // Parse user origin type and assign
          Int32.TryParse(oUserOriginDS.Tables[0].Rows[0]["ORIGIN"].ToString(), out iOriginType);
          // A DBNull value converts to an empty string here, not null.
          sOriginCode = oUserOriginDS.Tables[0].Rows[0]["ORIGIN_CODE"].ToString();
          sOriginName = oUserOriginDS.Tables[0].Rows[0]["ORIGIN_NAME"].ToString();
          eRetVal = CEnumerator.ReturnCode.Success;
        }
      }

      #region Error Handling
      catch (Exception oExp)
      {
        // Only the raw exception text is added to moBaton, and the result stays Failure.
        moBaton.Messages.Add(oExp.Message);
      }
      #endregion

      #region Garbage Collection
      finally
      {
        oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
        oDiagnostics = null;
        oParamList = null;
        oUserOriginDS = null;
      }
      #endregion
      return eRetVal;
    }
    #region Schema and Validation
    /// <summary>
    /// Gets dataset to save employee personal settings
    /// </summary>
    /// <returns>Dataset with schema for save employee personal settings</returns>
    public DataSet GetSchemaManagePersonalSettings()
    {
      // There is no catch, so an exception while building the schema reaches the caller after the
      // finally block.
      CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
      DataSet oInputDS = null;
      DataTable oDataTable = null;
      try
      {
        oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

        //Create Tools object to use Tools library methods	
        CTools oTools = new CTools(ref moBaton);

        //Create datatable to hold input table structure	
        oDataTable = new DataTable();
        // The table gets the name INPUT_MAIN before it is added to the dataset, so the later
        // lookup by that name finds it. That lookup makes PROCESS_ID the primary key, so adding a
        // second row with the same PROCESS_ID is rejected by the DataTable.
        oInputDS = new DataSet();

        //MAIN INPUT TABLE
        //Name of the table
        oDataTable.TableName = CObjects.Tables.INPUT_MAIN;

        //Add required columns to hold input data
        oTools.AddInputDataColumn(ref oDataTable, CObjects.Columns.PROCESS_ID,
                                  CEnumerator.DBManager.DataTypes.Numeric, true, true, null);

        // From here to DEFAULT_SERVER_ID the column order matches the list in
        // ValidateDataManagePersonalSettings. A column added here must also be added there, or it
        // will not be checked.
        oTools.AddInputDataColumn(ref oDataTable, CObjects.Columns.LOGIN_NAME,
                                  CEnumerator.DBManager.DataTypes.String, false, false, null);

        oTools.AddInputDataColumn(ref oDataTable, CObjects.Columns.IMAGE_FILE_ID, CEnumerator.DBManager.DataTypes.Numeric);

        oTools.AddInputDataColumn(ref oDataTable, CObjects.Columns.EXT_MAIL_ID, CEnumerator.DBManager.DataTypes.String);

        oTools.AddInputDataColumn(ref oDataTable, CObjects.Columns.EXT_MAIL_PWD,
                                  CEnumerator.DBManager.DataTypes.String);

        oTools.AddInputDataColumn(ref oDataTable, CObjects.Columns.ASSIGNED_DOC_CHECK_OUT_MODE,
                                  CEnumerator.DBManager.DataTypes.Numeric);

        oTools.AddInputDataColumn(ref oDataTable, CObjects.Columns.DEFAULT_CHECK_OUT_PATH,  CEnumerator.DBManager.DataTypes.String);

        oTools.AddInputDataColumn(ref oDataTable, CObjects.Columns.DEFAULT_COPY_OUT_PATH,  CEnumerator.DBManager.DataTypes.String);

        oTools.AddInputDataColumn(ref oDataTable, CObjects.Columns.PERSONALFOLDER_SETTINGS,  CEnumerator.DBManager.DataTypes.Numeric);

        oTools.AddInputDataColumn(ref oDataTable, CObjects.Columns.XREF_GENO_KEY,  CEnumerator.DBManager.DataTypes.Numeric);

        oTools.AddInputDataColumn(ref oDataTable, CObjects.Columns.XREF_SHT_SIZE,  CEnumerator.DBManager.DataTypes.String);

        oTools.AddInputDataColumn(ref oDataTable, CObjects.Columns.LOCAL_FILE_DELETION,  CEnumerator.DBManager.DataTypes.Numeric);

        oTools.AddInputDataColumn(ref oDataTable, CObjects.Columns.ON_ADDING_DELETE_LOCAL_FILE,  CEnumerator.DBManager.DataTypes.Numeric);

        oTools.AddInputDataColumn(ref oDataTable, CObjects.Columns.ATTACH_TRANSMITTAL_REPORT,  CEnumerator.DBManager.DataTypes.Numeric);

        oTools.AddInputDataColumn(ref oDataTable, CObjects.Columns.NO_TIME_LOGS,  CEnumerator.DBManager.DataTypes.Numeric);

        oTools.AddInputDataColumn(ref oDataTable, CObjects.Columns.MYDOC_DISPLAY_COUNT,  CEnumerator.DBManager.DataTypes.Numeric);

        oTools.AddInputDataColumn(ref oDataTable, CObjects.Columns.AUTO_ARCHIVAL_DAYS,  CEnumerator.DBManager.DataTypes.Numeric);

        oTools.AddInputDataColumn(ref oDataTable, CObjects.Columns.AUTO_REFRESH_WS,  CEnumerator.DBManager.DataTypes.Numeric);

        oTools.AddInputDataColumn(ref oDataTable, CObjects.Columns.EXT_MAIL_EXPIRY_DAYS,  CEnumerator.DBManager.DataTypes.Numeric);

        oTools.AddInputDataColumn(ref oDataTable, CObjects.Columns.AUTO_MAIL_DEL_DAYS,  CEnumerator.DBManager.DataTypes.Numeric);

        oTools.AddInputDataColumn(ref oDataTable, CObjects.Columns.TRACK_MAIL,  CEnumerator.DBManager.DataTypes.Numeric);

        oTools.AddInputDataColumn(ref oDataTable, CObjects.Columns.STARTUP_MODULE,  CEnumerator.DBManager.DataTypes.Numeric);

        oTools.AddInputDataColumn(ref oDataTable, CObjects.Columns.PASSWORD,  CEnumerator.DBManager.DataTypes.String);

        oTools.AddInputDataColumn(ref oDataTable, CObjects.Columns.EXISTING_PASSWORD,  CEnumerator.DBManager.DataTypes.String);

        oTools.AddInputDataColumn(ref oDataTable, CObjects.Columns.STAMP_PASSWORD,  CEnumerator.DBManager.DataTypes.String);

        oTools.AddInputDataColumn(ref oDataTable, CObjects.Columns.EXISTING_STAMP_PASSWORD,  CEnumerator.DBManager.DataTypes.String);

        oTools.AddInputDataColumn(ref oDataTable, CObjects.Columns.ALERT_INTERVAL,  CEnumerator.DBManager.DataTypes.Numeric);

        oTools.AddInputDataColumn(ref oDataTable, CObjects.Columns.WIND_ENABLED,  CEnumerator.DBManager.DataTypes.Numeric);

        oTools.AddInputDataColumn(ref oDataTable, CObjects.Columns.PROMPT_TRACK_MAIL,  CEnumerator.DBManager.DataTypes.Numeric);

        oTools.AddInputDataColumn(ref oDataTable, CObjects.Columns.DEFAULT_SERVER_ID,  CEnumerator.DBManager.DataTypes.Numeric);

        //Add the datatable to the dataset
        oInputDS.Tables.Add(oDataTable);


        //Add primary keys
        oInputDS.Tables[CObjects.Tables.INPUT_MAIN].PrimaryKey = new DataColumn[] { oInputDS.Tables[CObjects.Tables.INPUT_MAIN].Columns[CObjects.Columns.PROCESS_ID] };
        //END OF MAIN INPUT TABLE
      }
      finally
      {
        oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
        oDiagnostics = null;
        // Clearing the local reference does not affect the returned dataset, which still holds the
        // table.
        oDataTable = null;
      }
      return oInputDS;
    }

    /// <summary>
    /// Validates dataset to save employee personal settings
    /// </summary>
    /// <param name="oDsInput">Input Dataset</param>
    /// <returns>Returns the validation status in terms of CEnumerator.ReturnCode </returns>
    private CEnumerator.ReturnCode ValidateDataManagePersonalSettings(DataSet oDsInput)
    {
      // Stays Success unless the table validator fails or an exception is caught.
      CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Success;
      CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
      List<CMessage> oInputMessageList = null;
      List<string> oMessageParamList = null;
      string sTableName = string.Empty;
      string sColumnsToValidate = string.Empty;
      string sColumnsToOmit = string.Empty;

      try
      {
        oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

        //check for null input
        if (oDsInput == null)
        {
          // Both throws below land in this method's catch, which returns Failure and adds message
          // 1 with the exception text.
          throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.NUCLEUS_CORE_BIZLOGIC, 2, null));
        }

        //check for empty input
        if (oDsInput.Tables.Count < 1)
        {
          throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 36, null));
        }

        //local variables
        oInputMessageList = new List<CMessage>();
        CTools oTools = new CTools(ref moBaton);

        sTableName = CObjects.Tables.INPUT_MAIN;

        // Builds a comma-separated list of the same thirty column names, in the same order, as
        // GetSchemaManagePersonalSettings.
        StringBuilder oExpectedColumns = new StringBuilder();
        oExpectedColumns.Append(CObjects.Columns.PROCESS_ID);
        oExpectedColumns.Append(",");
        oExpectedColumns.Append(CObjects.Columns.LOGIN_NAME);
        oExpectedColumns.Append(",");
        oExpectedColumns.Append(CObjects.Columns.IMAGE_FILE_ID);
        oExpectedColumns.Append(",");
        oExpectedColumns.Append(CObjects.Columns.EXT_MAIL_ID);
        oExpectedColumns.Append(",");
        oExpectedColumns.Append(CObjects.Columns.EXT_MAIL_PWD);
        oExpectedColumns.Append(",");
        oExpectedColumns.Append(CObjects.Columns.ASSIGNED_DOC_CHECK_OUT_MODE);
        oExpectedColumns.Append(",");
        oExpectedColumns.Append(CObjects.Columns.DEFAULT_CHECK_OUT_PATH);
        oExpectedColumns.Append(",");
        oExpectedColumns.Append(CObjects.Columns.DEFAULT_COPY_OUT_PATH);
        oExpectedColumns.Append(",");
        oExpectedColumns.Append(CObjects.Columns.PERSONALFOLDER_SETTINGS);
        oExpectedColumns.Append(",");
        oExpectedColumns.Append(CObjects.Columns.XREF_GENO_KEY);
        oExpectedColumns.Append(",");
        oExpectedColumns.Append(CObjects.Columns.XREF_SHT_SIZE);
        oExpectedColumns.Append(",");
        oExpectedColumns.Append(CObjects.Columns.LOCAL_FILE_DELETION);
        oExpectedColumns.Append(",");
        oExpectedColumns.Append(CObjects.Columns.ON_ADDING_DELETE_LOCAL_FILE);
        oExpectedColumns.Append(",");
        oExpectedColumns.Append(CObjects.Columns.ATTACH_TRANSMITTAL_REPORT);
        oExpectedColumns.Append(",");
        oExpectedColumns.Append(CObjects.Columns.NO_TIME_LOGS);
        oExpectedColumns.Append(",");
        oExpectedColumns.Append(CObjects.Columns.MYDOC_DISPLAY_COUNT);
        oExpectedColumns.Append(",");
        oExpectedColumns.Append(CObjects.Columns.AUTO_ARCHIVAL_DAYS);
        oExpectedColumns.Append(",");
        oExpectedColumns.Append(CObjects.Columns.AUTO_REFRESH_WS);
        oExpectedColumns.Append(",");
        oExpectedColumns.Append(CObjects.Columns.EXT_MAIL_EXPIRY_DAYS);
        oExpectedColumns.Append(",");
        oExpectedColumns.Append(CObjects.Columns.AUTO_MAIL_DEL_DAYS);
        oExpectedColumns.Append(",");
        oExpectedColumns.Append(CObjects.Columns.TRACK_MAIL);
        oExpectedColumns.Append(",");
        oExpectedColumns.Append(CObjects.Columns.STARTUP_MODULE);
        oExpectedColumns.Append(",");
        oExpectedColumns.Append(CObjects.Columns.PASSWORD);
        oExpectedColumns.Append(",");
        oExpectedColumns.Append(CObjects.Columns.EXISTING_PASSWORD);
        oExpectedColumns.Append(",");
        oExpectedColumns.Append(CObjects.Columns.STAMP_PASSWORD);
        oExpectedColumns.Append(",");
        oExpectedColumns.Append(CObjects.Columns.EXISTING_STAMP_PASSWORD);
        oExpectedColumns.Append(",");
        oExpectedColumns.Append(CObjects.Columns.ALERT_INTERVAL);
        oExpectedColumns.Append(",");
        oExpectedColumns.Append(CObjects.Columns.WIND_ENABLED);
        oExpectedColumns.Append(",");
        oExpectedColumns.Append(CObjects.Columns.PROMPT_TRACK_MAIL);
        oExpectedColumns.Append(",");
        oExpectedColumns.Append(CObjects.Columns.DEFAULT_SERVER_ID);
        sColumnsToValidate = oExpectedColumns.ToString();

        // PROCESS_ID and LOGIN_NAME appear both in the list of columns to validate and in this
        // list of columns to omit.
        sColumnsToOmit = CObjects.Columns.PROCESS_ID + "," + CObjects.Columns.LOGIN_NAME;

        //Input table validation
        if (!oTools.ValidateInputDataTable(CEnumerator.Modules.MAIL, ref oInputMessageList, ref oDsInput, sTableName, sColumnsToValidate, sColumnsToOmit, null))
        {
          // Messages that the validator collects in oInputMessageList are not added here; the
          // finally block adds them.
          eRetVal = CEnumerator.ReturnCode.Failure;
        }
      }
      #region ErrorHandling
      catch (Exception oExp)
      {
        eRetVal = CEnumerator.ReturnCode.Failure;
        oMessageParamList = new List<string>();
        oMessageParamList.Add(oExp.Message);
        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NUCLEUS_CORE_BIZLOGIC, 1, oMessageParamList), "", -1, -1, "", Convert.ToInt32(CEnumerator.MessageDisplayMode.ValidationSummary), null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
      }
      #endregion

      #region Garbage Collection
      finally
      {
        // Placed in finally so the collected validation messages reach moBaton even if validation
        // threw partway through.
        if (oInputMessageList != null && oInputMessageList.Count > 0)
          moBaton.Messages.AddRange(oInputMessageList);

        oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
        oDiagnostics = null;
        sTableName = null;
        sColumnsToValidate = null;
        sColumnsToOmit = null;
        oInputMessageList = null;
        oMessageParamList = null;
      }
      #endregion
      return eRetVal;
    }
    #endregion

    #region Validation methods
    
    /// <summary>
    /// Validates Email ID using MailBee
    /// </summary>
    /// <param name="sEmailId">EmailID to be verified</param>
    /// <returns>CEnumerator.ReturnCode</returns>
    public CEnumerator.ReturnCode ValidateEmailID(string sEmailId)
    {
      // Has no diagnostics pair, unlike the other methods.
      CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failure;
      List<string> oMessageParamList = null;
      try
      {
        CMail oMail = new CMail(ref moBaton);
        // The integer result from CMail is cast straight to ReturnCode, which depends on the two
        // sets of numeric values matching.
        eRetVal =(CEnumerator.ReturnCode) oMail.ValidateEmailID(sEmailId);
        return eRetVal;
      }
      #region ErrorHandling
      catch (Exception oExp)
      {
        oMessageParamList = new List<string>();
        oMessageParamList.Add(oExp.Message);
        // Adds MAIL message 1 with the exception text to moBaton and returns Failure.
        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, 1, oMessageParamList), "", -1, -1, "", Convert.ToInt32(CEnumerator.MessageDisplayMode.ValidationSummary), null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
        eRetVal = CEnumerator.ReturnCode.Failure;
        return eRetVal;
      }
      #endregion

      #region Garbage Collection
      finally
      {
        // Runs after either return above and only clears the message list.
        oMessageParamList = null;
      }
      #endregion


    }


    #endregion

    #endregion
  }
}
