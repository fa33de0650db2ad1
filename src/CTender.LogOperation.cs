/*
 * Records tender operations in an operation log and looks up display text for tender and vendor
 * status codes. LogOperation checks the tender id, takes a new log id, adds each column value to a
 * parameter DataSet, turns it into the TENDER_OPERATION_LOG statement and runs it, reporting
 * failure through moBaton.Messages and a ReturnCode. The two status lookups pass the status and a
 * language-specific field name to a numbered TENDER query and return the first row's DESCRIPTION.
 * All three write an entry diagnosis through a CDiagnostics built on moBaton, and on an exception
 * they add message 1 with the exception text.
 */
using Wrench_Shared;

namespace PelvaNix
{
  public partial class CTender
  {

    /// <summary>
    /// Writes one log row and returns NoError only after the insert succeeds. eReturnCode starts as
    /// Error, so every early return reports Error. iTenderID's default of -1 fails the check below,
    /// so callers must pass a real tender id. iIntRevNo is written as given, so leaving it out
    /// stores -1.
    /// </summary>
    public CEnumerator.ReturnCode LogOperation(CEnumerator.Tender.Operations eOperation, string sDescription, int iTenderID = -1, int iIntRevNo = -1)
    {
      Wrench_Utilities.CDiagnostics objDiagnostician = new Wrench_Utilities.CDiagnostics(ref moBaton);
      Wrench_Utilities.CTools cTools = null;
      CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Error;
      System.Data.DataSet dsParms = null;
      System.Collections.Generic.List<string> colParms = null;

      string sSQL = string.Empty;
      int iOperLogID = 0;
      try
      {
        objDiagnostician.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

        // Ids of 0 or less, including the default, add message 2 and return Error without touching
        // the database.
        if (iTenderID < 1)
        {
          moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorMessage, null, CEnumerator.ReturnCode.Error, null);

          return eReturnCode;
        }

        Wrench_Utilities.CDBManager objDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
        cTools = new Wrench_Utilities.CTools(ref moBaton);

        // Logg the update in the user operation log
        iOperLogID = GetNextId(CEnumerator.Tender.Identifiers.OperationLogId);
        // Each MakeParm call adds one column value to dsParms through the ref argument. The log id
        // comes from GetNextId before any parameter is added, so the new row gets its own id. For
        // example, operation value 3 and tender 42 become the strings "3" and "42".
        Wrench_SQLBank.CSQLManager.MakeParm(ref dsParms, "OPERATION_LOG_ID", CEnumerator.DBManager.DataTypes.Integer, iOperLogID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
        Wrench_SQLBank.CSQLManager.MakeParm(ref dsParms, "OPERATION_TYPE", CEnumerator.DBManager.DataTypes.Integer, ((int)eOperation).ToString(), CEnumerator.DBManager.DBOperators.Equal);
        Wrench_SQLBank.CSQLManager.MakeParm(ref dsParms, "TENDER_ID", CEnumerator.DBManager.DataTypes.Integer, iTenderID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
        Wrench_SQLBank.CSQLManager.MakeParm(ref dsParms, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Integer, iIntRevNo.ToString(), CEnumerator.DBManager.DBOperators.Equal);
        Wrench_SQLBank.CSQLManager.MakeParm(ref dsParms, "USER_ID", CEnumerator.DBManager.DataTypes.Integer, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
        // The log time is taken to the second, so each entry keeps the time of its operation.
        Wrench_SQLBank.CSQLManager.MakeParm(ref dsParms, "LOG_TIME", CEnumerator.DBManager.DataTypes.DDateTime, cTools.GetDate(CEnumerator.TimeAccuracy.Second, false, CEnumerator.Utilities.CustomDateFormat.Default), CEnumerator.DBManager.DBOperators.Equal);
        Wrench_SQLBank.CSQLManager.MakeParm(ref dsParms, "LOG_DESCRIPTION", CEnumerator.DBManager.DataTypes.String, sDescription, CEnumerator.DBManager.DBOperators.Equal);
        // The IP_ADDRESS column receives the workstation ID held by moBaton, not a value read from
        // the network.
        Wrench_SQLBank.CSQLManager.MakeParm(ref dsParms, "IP_ADDRESS", CEnumerator.DBManager.DataTypes.String, moBaton.msWorkStationID.ToString(), CEnumerator.DBManager.DBOperators.Equal);

        sSQL = Wrench_SQLBank.CSQLManager.GetSQL("TENDER_OPERATION_LOG", dsParms);

        // Any result other than NoError adds message 26 and returns Error. Because the return is
        // inside try, finally still logs the exit diagnosis.
        if (objDBManager.ExecuteSQL(sSQL) != CEnumerator.ReturnCode.NoError)
        {
          moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 26, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorMessage, null, CEnumerator.ReturnCode.Error, null);

          return eReturnCode;
        }

        eReturnCode = CEnumerator.ReturnCode.NoError;
      }
      catch (System.Exception ex)
      {
        // An exception from any step, including GetNextId or GetSQL, is reported here and the
        // method returns Error.
        colParms = new System.Collections.Generic.List<string>();
        colParms.Add(ex.Message);
        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 1, colParms), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorMessage, null, CEnumerator.ReturnCode.Error, null);
        eReturnCode = CEnumerator.ReturnCode.Error;
      }
      finally
      {
        // Runs on every path, including both early returns, so each call logs an exit diagnosis.
        objDiagnostician.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
        objDiagnostician = null;
        dsParms = null;
        cTools = null;
        colParms = null;
      }

      return eReturnCode;
    }

    /// <summary>
    /// Returns the description of a tender status, or an empty string when the query gives no table
    /// or no row, or when it throws. Callers can tell a missing status from an error only by
    /// checking moBaton.Messages.
    /// </summary>
    public string GetTenderStatusDescription(int iStatus)
    {
      Wrench_Utilities.CDiagnostics objDiagnostician = new Wrench_Utilities.CDiagnostics(ref moBaton);
      System.Collections.Generic.List<string> colMessageParms = null;
      System.Collections.Generic.List<string> colParms = null;
      System.Data.DataSet dsDateTime = null;
      Wrench_Utilities.CTools cTools = new Wrench_Utilities.CTools(ref moBaton);

      string sStatus = string.Empty;
      try
      {
        objDiagnostician.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

        Wrench_Utilities.CDBManager objDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
        colParms = new System.Collections.Generic.List<string>();
        colParms.Add(iStatus.ToString());
        // Query 17 receives the status first and the language-specific DESCRIPTION field name
        // second, so the order of these Add calls matters.
        colParms.Add(cTools.GetLanguageSpecificField("DESCRIPTION"));

        dsDateTime = new System.Data.DataSet();
        dsDateTime = objDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.TENDER, 17, colParms));

        // Only the first row is read, and any further rows are ignored. A null result or a result
        // with no table leaves sStatus empty.
        if (dsDateTime != null && dsDateTime.Tables.Count > 0)
        {
          if (dsDateTime.Tables[0].Rows.Count > 0)
            sStatus = dsDateTime.Tables[0].Rows[0]["DESCRIPTION"].ToString();
        }
      }
      catch (System.Exception ex)
      {
        colMessageParms = new System.Collections.Generic.List<string>();
        colMessageParms.Add(ex.Message);
        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 1, colMessageParms), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorMessage, null, CEnumerator.ReturnCode.Error, null);
      }

      return sStatus;
    }

    /// <summary>
    /// Works the same way as GetTenderStatusDescription but runs query 34. It returns an empty
    /// string when there is no row or an exception occurs.
    /// </summary>
    public string GetVendorStatusDescription(int iStatus)
    {
      Wrench_Utilities.CDiagnostics objDiagnostician = new Wrench_Utilities.CDiagnostics(ref moBaton);
      System.Collections.Generic.List<string> colMessageParms = null;
      System.Collections.Generic.List<string> colParms = null;
      System.Data.DataSet dsDateTime = null;
      Wrench_Utilities.CTools cTools = new Wrench_Utilities.CTools(ref moBaton);
      string sStatus = string.Empty;

      try
      {
        objDiagnostician.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

        Wrench_Utilities.CDBManager objDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
        colParms = new System.Collections.Generic.List<string>();
        colParms.Add(iStatus.ToString());
        colParms.Add(cTools.GetLanguageSpecificField("DESCRIPTION"));

        dsDateTime = new System.Data.DataSet();
        // Query 34 receives the status first and the language-specific DESCRIPTION field name
        // second.
        dsDateTime = objDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.TENDER, 34, colParms));

        if (dsDateTime != null && dsDateTime.Tables.Count > 0)
        {
          if (dsDateTime.Tables[0].Rows.Count > 0)
            sStatus = dsDateTime.Tables[0].Rows[0]["DESCRIPTION"].ToString();
        }
      }
      catch (System.Exception ex)
      {
        colMessageParms = new System.Collections.Generic.List<string>();
        colMessageParms.Add(ex.Message);
        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 1, colMessageParms), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorMessage, null, CEnumerator.ReturnCode.Error, null);
      }

      return sStatus;
    }
  }
}
