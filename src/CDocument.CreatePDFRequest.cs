/*
 * Queues a PDF conversion request for a stored file, and builds the input layouts that callers
 * fill in before calling into this class. CreatePDFRequest reads the first INPUT_MAIN row and
 * checks the object type and association type. When FORCE_CREATE is 1 it resets the file's PDF
 * creation status, then looks up the file and checks the PDF generation licence. Finally it builds
 * a parameter set and runs the statement generated for "PDF_CONVERSION_REQUEST".
 * GetSchemaCreatePDFRequest builds the INPUT_MAIN table that CreatePDFRequest reads, and
 * GetSchemaDeleteFile builds a two-table layout, INPUT_MAIN plus INPUT_FILE_INFO. All three
 * methods log Enter and Leave through diagnostics bound to the shared moBaton, and
 * CreatePDFRequest reports problems by adding messages to moBaton.Messages and returning Failure
 * rather than throwing.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;

using Wrench_Shared;
using Wrench_Utilities;
using PelvaNix;
using MessageBank = Wrench_MessageBank.CMsgManager;
using SQLManager = Wrench_SQLBank.CSQLManager;
using Wrench_SQLBank;
using Wrench_MessageBank;
using FileManagement = Wrench_FileManager.CFileManager;

#endregion

namespace PelvaNix
{
  /// <summary>
  /// Summary description for CDocument.
  /// </summary>
  /// 
  public partial class CDocument
  {
    /// <summary>
    /// Returns Success in two cases: after the queue row is inserted, or when the file lookup finds
    /// no row, in which case nothing is inserted. Every validation, licence or database failure
    /// returns Failure, and all of them except the licence checks add a message first. A missing
    /// input column or any other exception is caught and reported as DataContracts message 1, and
    /// the method still returns Failure.
    /// </summary>
    public Wrench_Shared.CEnumerator.ReturnCode CreatePDFRequest(DataSet oDsInput)
    {
      //========================================================================
      // Diagnosis
      //................................
      CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);

      //========================================================================
      CEnumerator.ReturnCode nRetVal = CEnumerator.ReturnCode.Failure;
      // Created only after the input passes its first check, so the early return for bad input
      // never opens a database manager.
      CDBManager oDB = null;
      CTools oTools = null;

      //................................
      System.Data.DataSet oDsParm = null;
      System.Data.DataSet oDsParent = null;
      System.Data.DataSet oDsFileInfo = null;
      System.Data.DataSet oDsFileInfoJoined = null;

      List<string> lstStrings = null;
      List<string> lstQueries = null;

      //................................
      int nFileID = -1;
      // int.TryParse writes 0 to its out value when parsing fails. A blank or non-numeric
      // FORCE_CREATE therefore ends up as 0, not -1, and only a value that parses to 1 triggers
      // the status reset.
      int nForceCreate = -1;
      int nServerID = -1;
      int nObjectType = -1;
      int nObjectAssoType = -1;
      // Never assigned in this method, so PUBLISH_SERV_ID is always written as "-1".
      int nPubServId = -1;

      //................................
      string sQuery = string.Empty;
      string sUserLogin = string.Empty;
      string sStatus = string.Empty;
      string sNextID = string.Empty;
      string sOriginalFileName = string.Empty;
      string sSQLs = string.Empty;
      string sViewerFileNm = string.Empty;

      // Filled from GetNextId just before the insert and written as QUEUE_ID.
      int nNextID = -1;

      // Set through the ref argument of ValidatePdfGenerationLicence. A successful call that
      // leaves it false still stops the request.
      bool blIsExchangeSqlLicence = false;

      //========================================================================
      try
      {
        //................................
        oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

        //----------------------------------------------------
        if (oDsInput == null || oDsInput.Tables.Count < 1 ||
          !oDsInput.Tables.Contains("INPUT_MAIN") ||
          oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 ||
          !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out nFileID))
        {
          // The || chain short-circuits, so the INPUT_MAIN table and its first row are indexed
          // only after their presence is confirmed. A FILE_ID that does not parse as an int lands
          // here as well, with DataContracts message 2.
          moBaton.Messages.Add(MessageBank.GetMessage(CEnumerator.Modules.DataContracts, 2), "", -1, -1, "",
            1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
          return nRetVal;
        }

        // Example: "1" gives 1 and resets the status; "Y" or "" fails the parse and gives 0, so
        // the reset is skipped.
        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FORCE_CREATE"].ToString(), out nForceCreate);

        oDB = new CDBManager(ref moBaton);

        // Validate object type and association type.
        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString().Trim().Length > 0)
        {
          // A non-blank OBJECT_TYPE that does not parse becomes 0 and is then compared against the
          // Document and Output values like any other number.
          int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(),
            out nObjectType);

          // For documents, a blank OBJECT_ASSO_TYPE skips the association check entirely and the
          // request goes ahead.
          if (nObjectType == (int)CEnumerator.Vault.ObjectType.Document)
          {
            if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ASSO_TYPE"].ToString().Trim().Length > 0)
            {
              int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ASSO_TYPE"].ToString(),
                out nObjectAssoType);

              // A document accepts six association types. Any other value, including 0 from a
              // failed parse, is rejected with message 350.
              if ((nObjectAssoType != (int)CEnumerator.VUApp.MinorDocType) &&
                (nObjectAssoType != (int)CEnumerator.VUApp.MajorDocType) &&
                (nObjectAssoType != (int)CEnumerator.VUApp.DrawingDocType) &&
                (nObjectAssoType != (int)CEnumerator.VUApp.OBSType) &&
                (nObjectAssoType != (int)CEnumerator.VUApp.OtherInputDocumentType) &&
                (nObjectAssoType != (int)CEnumerator.VUApp.WordExcelDocType))
              {
                moBaton.Messages.Add(MessageBank.GetMessage(CEnumerator.Modules.DataContracts, 350), "", -1, -1, "",
                  1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                return nRetVal;
              }
            }
          }
          else if (nObjectType == (int)CEnumerator.Vault.ObjectType.Output)
          {
            if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ASSO_TYPE"].ToString().Trim().Length > 0)
            {
              int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ASSO_TYPE"].ToString(),
                out nObjectAssoType);

              // Output objects accept only two association types, WordExcelDocType and
              // OtherInputDocumentType. Anything else is rejected with message 351.
              if ((nObjectAssoType != (int)CEnumerator.VUApp.WordExcelDocType) &&
                (nObjectAssoType != (int)CEnumerator.VUApp.OtherInputDocumentType))
              {
                moBaton.Messages.Add(MessageBank.GetMessage(CEnumerator.Modules.DataContracts, 351), "", -1, -1, "",
                  1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                return nRetVal;
              }
            }
          }
          else
          {
            // An object type that is neither Document nor Output gets message 11, the same message
            // used below for a blank OBJECT_TYPE.
            moBaton.Messages.Add(MessageBank.GetMessage(CEnumerator.Modules.DataContracts, 11), "", -1, -1, "",
              1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
            return nRetVal;
          }
        }
        else
        {
          moBaton.Messages.Add(MessageBank.GetMessage(CEnumerator.Modules.DataContracts, 11), "", -1, -1, "",
            1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
          return nRetVal;
        }

        // Set PDF status before pdf_conversion_request insertion.
        if (nForceCreate == 1)
        {
          // Set the Flag PDF_CREATION_STATUS to 0
          sStatus = string.Empty;

          oDsParm = null;
          // Builds a one-parameter set that sets PDF_CREATION_STATUS to 0 for the file.
          CSQLManager.MakeParm(ref oDsParm, "PDF_CREATION_STATUS", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.Equalto);

          lstQueries = new List<string>();
          sStatus = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParm);
          // Query template 1007 takes two arguments in this order: the status text from
          // GetSetStatement, then the file id.
          lstQueries.Add(sStatus.ToString());

          lstQueries.Add(nFileID.ToString());

          // This failure returns before any queue row is written. The status reset has already
          // been attempted at that point, but the file lookup has not run yet.
          if (oDB.ExecuteSQL(CSQLManager.GetSQL(CEnumerator.Modules.DataContracts, 1007, lstQueries)) != CEnumerator.ReturnCode.Success)
          {
            moBaton.Messages.Add(MessageBank.GetMessage(CEnumerator.Modules.FileManager, 26), "", -1, -1, "",
              1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
            return nRetVal;
          }
        }

        // Get file details.
        lstQueries = new List<string>();
        lstQueries.Add(nFileID.ToString());

        // Query template 96 takes only the file id. Its first row supplies SERVER_ID and
        // LOGIN_NAME.
        oDsFileInfo = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DataContracts, 96, lstQueries), false);

        // When the lookup returns no rows, this whole block is skipped and execution falls through
        // to the Success assignment, so no request is queued.
        if (oDsFileInfo != null && oDsFileInfo.Tables.Count > 0 && oDsFileInfo.Tables[0].Rows.Count > 0)
        {
          int.TryParse(oDsFileInfo.Tables[0].Rows[0]["SERVER_ID"].ToString(), out nServerID);
          // The login name from the file record is used for both LOGIN_NAME and CREATED_BY in the
          // queue row.
          sUserLogin = oDsFileInfo.Tables[0].Rows[0]["LOGIN_NAME"].ToString();

          // Validate PDF Generation License
          if (ValidatePdfGenerationLicence(ref blIsExchangeSqlLicence) != CEnumerator.ReturnCode.Success)
          {
            // The licence check runs only after the file is found. A failing check returns Failure
            // without adding a message here.
            return nRetVal;
          }

          if (!blIsExchangeSqlLicence)
          {
            return nRetVal;
          }

          // Get File Details
          lstQueries = new List<string>();
          lstQueries.Add(nFileID.ToString());

          // Query template 97 also takes the file id. When it returns a row, that row supplies the
          // original file name and the revision and version numbers.
          oDsFileInfoJoined = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DataContracts, 97, lstQueries), false);

          // The id is taken from the PDFConversionQueueCollection identifier before the insert is
          // built. If the insert later fails, the id is not given back here.
          nNextID = GetNextId(CEnumerator.Document.Identifiers.PDFConversionQueueCollection, 1);
          oTools = new CTools(ref moBaton);

          oDsParent = new DataSet();

          // Both branches write the same parameters, except that this one also adds DOC_REV_NO and
          // DOC_VER_NO. The else branch leaves those two out, and its ORIGINAL_FILENAME stays the
          // empty string.
          if (oDsFileInfoJoined != null && oDsFileInfoJoined.Tables.Count > 0 && oDsFileInfoJoined.Tables[0].Rows.Count > 0)
          {
            sOriginalFileName = oDsFileInfoJoined.Tables[0].Rows[0]["ORIGINAL_F_NAME"].ToString();

            CSQLManager.MakeParm(ref oDsParent, "QUEUE_ID", CEnumerator.DBManager.DataTypes.Integer, nNextID.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
            // PROCESS_QUEUE is written as -1, IS_MAIN as 1, STATUS as 0 and PARENT_ID as -1 for
            // every request made here.
            CSQLManager.MakeParm(ref oDsParent, "PROCESS_QUEUE", CEnumerator.DBManager.DataTypes.Integer, "-1", CEnumerator.DBManager.DBOperators.Equalto);
            CSQLManager.MakeParm(ref oDsParent, "FILE_ID", CEnumerator.DBManager.DataTypes.Integer, nFileID.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
            CSQLManager.MakeParm(ref oDsParent, "IS_MAIN", CEnumerator.DBManager.DataTypes.Integer, "1", CEnumerator.DBManager.DBOperators.Equalto);
            CSQLManager.MakeParm(ref oDsParent, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.Text, sUserLogin, CEnumerator.DBManager.DBOperators.Equalto);
            CSQLManager.MakeParm(ref oDsParent, "STATUS", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.Equalto);
            CSQLManager.MakeParm(ref oDsParent, "CREATED_BY", CEnumerator.DBManager.DataTypes.Text, sUserLogin, CEnumerator.DBManager.DBOperators.Equalto);
            // The timestamp text comes from CTools.GetDate with millisecond accuracy.
            CSQLManager.MakeParm(ref oDsParent, "CREATED_ON", CEnumerator.DBManager.DataTypes.TimeStamp, oTools.GetDate(CEnumerator.TimeAccuracy.Millisecond, false), CEnumerator.DBManager.DBOperators.Equalto);
            CSQLManager.MakeParm(ref oDsParent, "ORIGINAL_FILENAME", CEnumerator.DBManager.DataTypes.Text, sOriginalFileName, CEnumerator.DBManager.DBOperators.Equalto);
            CSQLManager.MakeParm(ref oDsParent, "PUBLISH_SERV_ID", CEnumerator.DBManager.DataTypes.Integer, nPubServId.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
            // OBJECT_TYPE, OBJECT_ID, OBJECT_ASSO_TYPE and PRIORITY are copied from the input row
            // as raw text. The validated integers are not used, and OBJECT_ID is not checked
            // anywhere above.
            CSQLManager.MakeParm(ref oDsParent, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equalto);

            CSQLManager.MakeParm(ref oDsParent, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equalto);

            CSQLManager.MakeParm(ref oDsParent, "OBJECT_ASSO_TYPE", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ASSO_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equalto);

            CSQLManager.MakeParm(ref oDsParent, "PARENT_ID", CEnumerator.DBManager.DataTypes.Integer, "-1", CEnumerator.DBManager.DBOperators.Equalto);
            // The revision and version come from the joined lookup row, not from the caller's
            // input.
            CSQLManager.MakeParm(ref oDsParent, "DOC_REV_NO", CEnumerator.DBManager.DataTypes.Integer, oDsFileInfoJoined.Tables[0].Rows[0]["INT_REV_NO"].ToString(), CEnumerator.DBManager.DBOperators.Equalto);
            CSQLManager.MakeParm(ref oDsParent, "DOC_VER_NO", CEnumerator.DBManager.DataTypes.Integer, oDsFileInfoJoined.Tables[0].Rows[0]["VERSION_NO"].ToString(), CEnumerator.DBManager.DBOperators.Equalto);
            CSQLManager.MakeParm(ref oDsParent, "PRIORITY", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PRIORITY"].ToString(), CEnumerator.DBManager.DBOperators.Equalto);
          }
          else
          {
            // Reached when query 97 returns nothing. The request is still queued, but without the
            // revision, the version or the original file name.
            CSQLManager.MakeParm(ref oDsParent, "QUEUE_ID", CEnumerator.DBManager.DataTypes.Integer, nNextID.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
            CSQLManager.MakeParm(ref oDsParent, "PROCESS_QUEUE", CEnumerator.DBManager.DataTypes.Integer, "-1", CEnumerator.DBManager.DBOperators.Equalto);
            CSQLManager.MakeParm(ref oDsParent, "FILE_ID", CEnumerator.DBManager.DataTypes.Integer, nFileID.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
            CSQLManager.MakeParm(ref oDsParent, "IS_MAIN", CEnumerator.DBManager.DataTypes.Integer, "1", CEnumerator.DBManager.DBOperators.Equalto);
            CSQLManager.MakeParm(ref oDsParent, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.Text, sUserLogin, CEnumerator.DBManager.DBOperators.Equalto);
            CSQLManager.MakeParm(ref oDsParent, "STATUS", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.Equalto);
            CSQLManager.MakeParm(ref oDsParent, "CREATED_BY", CEnumerator.DBManager.DataTypes.Text, sUserLogin, CEnumerator.DBManager.DBOperators.Equalto);
            CSQLManager.MakeParm(ref oDsParent, "CREATED_ON", CEnumerator.DBManager.DataTypes.TimeStamp, oTools.GetDate(CEnumerator.TimeAccuracy.Millisecond, false), CEnumerator.DBManager.DBOperators.Equalto);
            CSQLManager.MakeParm(ref oDsParent, "ORIGINAL_FILENAME", CEnumerator.DBManager.DataTypes.Text, sOriginalFileName, CEnumerator.DBManager.DBOperators.Equalto);
            CSQLManager.MakeParm(ref oDsParent, "PUBLISH_SERV_ID", CEnumerator.DBManager.DataTypes.Integer, nPubServId.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
            CSQLManager.MakeParm(ref oDsParent, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equalto);

            CSQLManager.MakeParm(ref oDsParent, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equalto);

            CSQLManager.MakeParm(ref oDsParent, "OBJECT_ASSO_TYPE", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ASSO_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equalto);

            CSQLManager.MakeParm(ref oDsParent, "PARENT_ID", CEnumerator.DBManager.DataTypes.Integer, "-1", CEnumerator.DBManager.DBOperators.Equalto);
            CSQLManager.MakeParm(ref oDsParent, "PRIORITY", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PRIORITY"].ToString(), CEnumerator.DBManager.DBOperators.Equalto);
          }

          sViewerFileNm = string.Empty;

          // The statement text is generated from the target name "PDF_CONVERSION_REQUEST" and the
          // parameter set assembled above.
          sViewerFileNm = CSQLManager.GetSQL("PDF_CONVERSION_REQUEST", oDsParent);

          if (oDB.ExecuteSQL(sViewerFileNm) != CEnumerator.ReturnCode.Success)
          {
            // Uses the same FileManager message 26 as the status-reset failure, so the message
            // alone does not show which step failed.
            moBaton.Messages.Add(MessageBank.GetMessage(CEnumerator.Modules.FileManager, 26), "", -1, -1, "",
              1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
            nRetVal = CEnumerator.ReturnCode.Failure;
            return nRetVal;
          }
        }

        // Also reached when the file lookup found nothing, as noted above.
        nRetVal = CEnumerator.ReturnCode.Success;
      }
      catch (System.Exception exc)
      {
        lstStrings = new List<string>();
        // The exception text becomes the argument of DataContracts message 1. nRetVal is still
        // Failure at this point, so the method reports failure.
        lstStrings.Add(exc.Message);
        moBaton.Messages.Add(MessageBank.GetMessage(CEnumerator.Modules.DataContracts, 1, lstStrings, 1), "", -1, -1, "",
          1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
      }
      finally
      {
        //................................
        oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Leave);

        //................................
        // delete objects
        oDiagnosis = null;
        // These references are cleared in every exit path, including the early returns inside the
        // try block.
        oDB = null;
        lstStrings = null;
        oDsParent = null;
        lstQueries = null;
        oTools = null;
        oDsFileInfoJoined = null;
        oDsParm = null;
        oDsFileInfo = null;
      }

      //........................
      return nRetVal;
    }

    /// <summary>
    /// Builds a DataSet holding one INPUT_MAIN table, whose columns are the ones CreatePDFRequest
    /// reads: FILE_ID, FORCE_CREATE, OBJECT_TYPE, OBJECT_ID, OBJECT_ASSO_TYPE and PRIORITY, plus
    /// PROCESS_ID as the primary key. The method has no catch, so an exception escapes to the
    /// caller after the Leave diagnosis runs in finally.
    /// </summary>
    public DataSet GetSchemaCreatePDFRequest()
    {
      //========================================================================
      // Diagnosis
      //................................
      CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);

      //========================================================================
      System.Data.DataSet oRetDS = null;
      System.Data.DataTable oTable = null;

      //========================================================================
      try
      {
        //................................
        oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

        //----------------------------------------------------
        oTable = new DataTable();

        CTools oTools = new CTools(ref moBaton);

        oRetDS = new DataSet();

        oTable.TableName = "INPUT_MAIN";

        // add to table -> table 0
        oTools.AddInputDataColumn(ref oTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, true, true, null, null, null);
        // FILE_ID must parse as an int in CreatePDFRequest, otherwise the whole request is
        // rejected with message 2.
        oTools.AddInputDataColumn(ref oTable, "FILE_ID", CEnumerator.DBManager.DataTypes.Integer);
        // Declared as Text but parsed as an int by CreatePDFRequest, and only a value equal to 1
        // forces the status reset.
        oTools.AddInputDataColumn(ref oTable, "FORCE_CREATE", CEnumerator.DBManager.DataTypes.Text);
        
        // Must hold the Document or Output type value, or CreatePDFRequest rejects the request
        // with message 11.
        oTools.AddInputDataColumn(ref oTable, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Integer);
        oTools.AddInputDataColumn(ref oTable, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Integer);
        oTools.AddInputDataColumn(ref oTable, "OBJECT_ASSO_TYPE", CEnumerator.DBManager.DataTypes.Integer, true);
        // PRIORITY is passed to the queue row unparsed, so whatever this column holds reaches the
        // insert as text.
        oTools.AddInputDataColumn(ref oTable, "PRIORITY", CEnumerator.DBManager.DataTypes.Integer, true, false, "0");

        oRetDS.Tables.Add(oTable);

        // Makes PROCESS_ID the key, so two rows in this table cannot share a PROCESS_ID.
        // CreatePDFRequest reads only the first row in any case.
        oRetDS.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oRetDS.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
      }
      finally
      {
        //................................
        oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Leave);

        //................................
        oDiagnosis = null;
        oTable = null;
      }

      //........................
      return oRetDS;
    }

    /// <summary>
    /// Builds a two-table input layout. INPUT_MAIN holds PROCESS_ID and FILE_ID, and
    /// INPUT_FILE_INFO holds per-object rows with ids, type, remarks, revision and version. Only
    /// INPUT_MAIN gets a primary key. As in the other schema method, there is no catch, and
    /// exceptions reach the caller after the Leave diagnosis runs.
    /// </summary>
    public DataSet GetSchemaDeleteFile()
    {
      //========================================================================
      // Diagnosis
      //................................
      CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);

      //========================================================================
      System.Data.DataTable oTable = null;
      // Created before the try block, but the method only returns it when the build completes.
      System.Data.DataSet oRetDS = new DataSet();

      //========================================================================
      try
      {
        //................................
        oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

        //----------------------------------------------------
        CTools oTools = new CTools(ref moBaton);

        // The same oTable variable is reused for both tables, so each table must be added to
        // oRetDS before the variable is pointed at a new DataTable.
        oTable = new DataTable();

        //....................
        // add to table 0
        oTable.TableName = "INPUT_MAIN";

        oTools.AddInputDataColumn(ref oTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, true, true, null, null, null);
        oTools.AddInputDataColumn(ref oTable, "FILE_ID", CEnumerator.DBManager.DataTypes.Integer);

        oRetDS.Tables.Add(oTable);

        //....................
        // add to table 1
        oTable = new DataTable();

        // This table also carries PROCESS_ID but gets no primary key or relation to INPUT_MAIN in
        // this method.
        oTable.TableName = "INPUT_FILE_INFO";

        oTools.AddInputDataColumn(ref oTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer);
        oTools.AddInputDataColumn(ref oTable, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Integer, true);
        oTools.AddInputDataColumn(ref oTable, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Integer, true);
        oTools.AddInputDataColumn(ref oTable, "REMARKS", CEnumerator.DBManager.DataTypes.Text, true);
        oTools.AddInputDataColumn(ref oTable, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Integer, true);
        oTools.AddInputDataColumn(ref oTable, "VERSION_NO", CEnumerator.DBManager.DataTypes.Integer, true);

        oRetDS.Tables.Add(oTable);

        //....................
        // Set primary key
        oRetDS.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oRetDS.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
      }
      finally
      {
        //................................
        oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Leave);

        //................................
        oDiagnosis = null;
        // Clearing the local does not affect the tables, which are still held by the returned
        // DataSet.
        oTable = null;
      }

      //........................
      return oRetDS;
    }
  }
}
