/*
 * Checks a batch of attachment changes for a vendor prequalification detail and returns SUCCESS or
 * FAILED, adding a message to moBaton.Messages on each failure. It first checks the input and that
 * the detail row exists, then checks the files being added by OPERATION_ID 8: linked file ids must
 * all be found, and new uploads need a name and URL. It then loads the detail's stored
 * attachments, drops those marked for deletion by OPERATION_ID 9, and adds the sizes of the new
 * files, read from the temp folder or from FILE_INDEX. The result must stay within 2147483648
 * bytes (2^31) and at most 5 attachments in total.
 */
using Wrench_DataContract.VendorManagement;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.DBManager;

#nullable disable
namespace PelvaNix
{
  public partial class CVendorManagement
  {
    private CEnumerator.ReturnCode ValidateManagePrequalificationAttachments(
      VendorPrequalification oVendorPrequalification)
    {
      CEnumerator.ReturnCode returnCode = CEnumerator.ReturnCode.FAILED;
      // The diagnostics object is created outside the try so that the finally block can always log
      // FunctionEnd to match the FunctionStart logged below.
      CDiagnostics diagnostics = new CDiagnostics(ref this.moBaton);
      CDBManager dbManager = null;
      List<string> pStrDetail = null;
      DataSet pODSParam = null;
      CUtility utility = null;
      string linkedFileIds = string.Empty;
      DataSet data = null;
      List<string> sqlArgs = null;
      // Starts at -1, but int.TryParse sets it to 0 when the COUNT value cannot be parsed.
      int cnt = -1;
      List<VendorPrequalificationAttachment> addedAttachments = null;
      List<VendorPrequalificationAttachment> deletedAttachments = null;
      DataRow[] deletedRows = null;
      int attachmentCount = 0;
      // Sum of FILE_SIZE_B over the stored attachments that remain after deletions, in bytes. It
      // stays 0 when the detail has no stored rows.
      long existingSize = 0;
      CFileManager fileManager = new CFileManager(ref this.moBaton);
      string tempFolderPath = string.Empty;
      string fileName = string.Empty;
      // Shared by reference with GetFileInfo and GetFieldValue, so on each loop pass it holds the
      // size of the current added file.
      long piSize = -1;
      List<string> strTempFolderFiles = null;
      string pStrFileName = string.Empty;
      string pStrFileExt = string.Empty;
      long totalSize = 0;
      string path = string.Empty;
      DataSet attachmentData = null;
      List<string> strDetail = null;
      try
      {
        diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionStart);
        dbManager = new CDBManager(ref this.moBaton);
        utility = new CUtility(ref this.moBaton);
        CTools tools = new CTools(ref this.moBaton);
        // A null request or a null attachment list fails at once, before any database call is
        // made.
        if (oVendorPrequalification == null || oVendorPrequalification.vendorPrequalificationAttachments == null)
        {
          this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MANAGEMENT, 2), "", subObjectID: -1, subObjectCode: -1, inserts: "", returnCode: CEnumerator.ReturnCode.FAILED, subObjects: (List<SubObject>) null);
          return returnCode;
        }
        if (utility.ValidateInputData<List<VendorPrequalificationAttachment>>(oVendorPrequalification.vendorPrequalificationAttachments) == CEnumerator.ReturnCode.FAILED)
          return returnCode;
        pODSParam = new DataSet();
        // The detail id is turned into a string parameter, and the row count below must be at
        // least 1 for the detail to exist.
        CSQLManager.MakeParm(ref pODSParam, "PREQUALIFICATION_DTL_ID", CEnumerator.DBManager.DataTypes.INT, oVendorPrequalification.vendorPrequalificationDetail.PREQUALIFICATION_DTL_ID.ToString());
        if (dbManager.GetRowCount("VENDOR_PREQUALIFICATION_DTL", "PREQUALIFICATION_DTL_ID", pODSParam) < 1)
        {
          this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MANAGEMENT, 34), "", subObjectID: -1, subObjectCode: -1, inserts: "", returnCode: CEnumerator.ReturnCode.FAILED, subObjects: (List<SubObject>) null);
          return returnCode;
        }
        // Builds a comma-separated list of FILE_IDs from added entries that carry one. For
        // example, ids 12 and 40 give "12,40", which is passed as the only argument to the COMMON
        // query 301.
        linkedFileIds = string.Join<int?>(",", oVendorPrequalification.vendorPrequalificationAttachments.Where<VendorPrequalificationAttachment>((Func<VendorPrequalificationAttachment, bool>) (x =>
        {
          int? operationId = x.OPERATION_ID;
          int operation = 8;
          if (!(operationId.GetValueOrDefault() == operation & operationId.HasValue))
            return false;
          int? fileId = x.FILE_ID;
          return fileId.HasValue;
        })).Select<VendorPrequalificationAttachment, int?>((Func<VendorPrequalificationAttachment, int?>) (x => x.FILE_ID)));
        if (!string.IsNullOrEmpty(linkedFileIds))
        {
          data = new DataSet();
          sqlArgs = new List<string>();
          sqlArgs.Add(linkedFileIds);
          data = dbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.COMMON, 301, sqlArgs));
          // The check needs a first row with a COUNT column. When the query returns no table or no
          // rows, the comparison is skipped and validation goes on.
          if (data != null && data.Tables.Count > 0 && data.Tables[0].Rows.Count > 0)
          {
            int.TryParse(data.Tables[0].Rows[0]["COUNT"].ToString(), out cnt);
            // COUNT must equal the number of added entries that have a FILE_ID. With "12,40" and
            // only 12 found, COUNT is 1 against 2, so validation fails.
            if (cnt != oVendorPrequalification.vendorPrequalificationAttachments.Where<VendorPrequalificationAttachment>((Func<VendorPrequalificationAttachment, bool>) (x =>
            {
              int? operationId = x.OPERATION_ID;
              int operation = 8;
              if (!(operationId.GetValueOrDefault() == operation & operationId.HasValue))
                return false;
              int? fileId = x.FILE_ID;
              return fileId.HasValue;
            })).Select<VendorPrequalificationAttachment, int?>((Func<VendorPrequalificationAttachment, int?>) (x => x.FILE_ID)).Count<int?>())
            {
              this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MANAGEMENT, 35), "", subObjectID: -1, subObjectCode: -1, inserts: "", returnCode: CEnumerator.ReturnCode.FAILED, subObjects: (List<SubObject>) null);
              return returnCode;
            }
          }
        }
        // An added entry without a FILE_ID is treated as a new upload and must have both FILE_NAME
        // and FILE_URL. One missing value rejects the whole batch.
        if (oVendorPrequalification.vendorPrequalificationAttachments.Any<VendorPrequalificationAttachment>((Func<VendorPrequalificationAttachment, bool>) (x =>
        {
          int? operationId = x.OPERATION_ID;
          int operation = 8;
          return operationId.GetValueOrDefault() == operation & operationId.HasValue && (!x.FILE_ID.HasValue && (string.IsNullOrEmpty(x.FILE_NAME) || string.IsNullOrEmpty(x.FILE_URL)));
        })))
        {
          this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MANAGEMENT, 36), "", subObjectID: -1, subObjectCode: -1, inserts: "", returnCode: CEnumerator.ReturnCode.FAILED, subObjects: (List<SubObject>) null);
          return returnCode;
        }
        addedAttachments = new List<VendorPrequalificationAttachment>();
        deletedAttachments = new List<VendorPrequalificationAttachment>();
        // Entries with any other OPERATION_ID, or none, go into neither list and count toward
        // neither the size limit nor the attachment limit.
        addedAttachments = oVendorPrequalification.vendorPrequalificationAttachments.Where<VendorPrequalificationAttachment>((Func<VendorPrequalificationAttachment, bool>) (x =>
        {
          int? operationId = x.OPERATION_ID;
          int operation = 8;
          return operationId.GetValueOrDefault() == operation & operationId.HasValue;
        })).ToList<VendorPrequalificationAttachment>();
        deletedAttachments = oVendorPrequalification.vendorPrequalificationAttachments.Where<VendorPrequalificationAttachment>((Func<VendorPrequalificationAttachment, bool>) (x =>
        {
          int? operationId = x.OPERATION_ID;
          int operation = 9;
          return operationId.GetValueOrDefault() == operation & operationId.HasValue;
        })).ToList<VendorPrequalificationAttachment>();
        sqlArgs = new List<string>();
        int? prequalificationDtlId = oVendorPrequalification.vendorPrequalificationDetail.PREQUALIFICATION_DTL_ID;
        sqlArgs.Add(prequalificationDtlId.Value.ToString());
        strDetail = new List<string>();
        // VENDOR_MANAGEMENT query 45 takes the detail id as its only argument. The FILE_ID and
        // FILE_SIZE_B columns used below come from its first table.
        strDetail.Add(CSQLManager.GetSQL(CEnumerator.Modules.VENDOR_MANAGEMENT, 45, sqlArgs));
        attachmentData = new DataSet();
        attachmentData = dbManager.GetData(strDetail);
        if (attachmentData != null && attachmentData.Tables.Count > 0 && attachmentData.Tables[0].Rows.Count > 0)
        {
          if (deletedAttachments != null && deletedAttachments.Count<VendorPrequalificationAttachment>() > 0)
          {
            // Builds a DataTable.Select filter such as "FILE_ID IN ( 7,9 )". Deleted ids not found
            // among the stored rows simply match nothing.
            deletedRows = attachmentData.Tables[0].Select("FILE_ID IN ( " + string.Join<int?>(",", deletedAttachments.Select<VendorPrequalificationAttachment, int?>((Func<VendorPrequalificationAttachment, int?>) (x => x.FILE_ID))) + " )");
            if (deletedRows != null && deletedRows.Length != 0)
            {
              // Matching rows are removed from the in-memory table only, so that the count and
              // size below describe what would remain.
              for (int index = 0; index < deletedRows.Length; ++index)
                attachmentData.Tables[0].Rows.Remove(deletedRows[index]);
            }
          }
          attachmentCount = attachmentData.Tables[0].Rows.Count;
          // Field<long> needs FILE_SIZE_B to be a non-null 64-bit column. Any other value throws,
          // and the exception is reported through the catch block.
          if (attachmentData.Tables[0].Rows.Count > 0)
            existingSize = ((IEnumerable<long>) attachmentData.Tables[0].AsEnumerable().Select<DataRow, long>((Func<DataRow, long>) (row => row.Field<long>("FILE_SIZE_B")))).Sum();
        }
        if (addedAttachments.Count > 0)
        {
          // The temp folder is looked up once and reused for every added file that has a URL.
          tempFolderPath = fileManager.GetTempFilePath();
          for (int index = 0; index < addedAttachments.Count; ++index)
          {
            if (string.IsNullOrEmpty(addedAttachments[index].FILE_URL))
            {
              int? fileId = addedAttachments[index].FILE_ID;
              if (!fileId.HasValue)
              {
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MANAGEMENT, 56), "", subObjectID: -1, subObjectCode: -1, inserts: "", returnCode: CEnumerator.ReturnCode.FAILED, subObjects: (List<SubObject>) null);
                return returnCode;
              }
            }
            if (!string.IsNullOrEmpty(addedAttachments[index].FILE_URL))
            {
              // Only the file-name part of FILE_URL is used, so the file is looked for directly in
              // the temp folder whatever directory the URL names.
              fileName = Path.GetFileName(addedAttachments[index].FILE_URL);
              path = Path.Combine(tempFolderPath, fileName);
              strTempFolderFiles = new List<string>();
              // A return of -1 ends validation with FAILED. No message is added here.
              if (fileManager.GetFileInfo(path, ref pStrFileName, ref pStrFileExt, ref piSize, ref strTempFolderFiles) == -1)
                return returnCode;
            }
            else
            {
              pODSParam = new DataSet();
              CSQLManager.MakeParm(ref pODSParam, "FILE_ID", CEnumerator.DBManager.DataTypes.INT, addedAttachments[index].FILE_ID.ToString());
              // For an existing file, the size is read from FILE_SIZE_B in FILE_INDEX for the
              // matching FILE_ID.
              if (dbManager.GetFieldValue<long>("FILE_INDEX", "FILE_SIZE_B", ref piSize, pODSParam) == CEnumerator.ReturnCode.FAILED)
              {
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FILE_MANAGEMENT, 215), "", subObjectID: -1, subObjectCode: -1, inserts: "", returnCode: CEnumerator.ReturnCode.FAILED, subObjects: (List<SubObject>) null);
                return returnCode;
              }
            }
            // Each single file must be at most 2147483648 bytes. A file of exactly that size
            // passes this check.
            if (piSize > 2147483648L)
            {
              this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MANAGEMENT, 54), "", subObjectID: -1, subObjectCode: -1, inserts: "", returnCode: CEnumerator.ReturnCode.FAILED, subObjects: (List<SubObject>) null);
              return returnCode;
            }
            // Summed as a long, so several files near the limit do not overflow before the total
            // check below.
            totalSize += piSize;
          }
        }
        attachmentCount += addedAttachments.Count;
        // The total limit covers stored plus added files. For example, 1,600,000,000 bytes
        // remaining and a 600,000,000-byte upload give 2,200,000,000, which is over 2147483648 and
        // fails.
        totalSize += existingSize;
        if (totalSize > 0L && totalSize > 2147483648L)
        {
          this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MANAGEMENT, 54), "", subObjectID: -1, subObjectCode: -1, inserts: "", returnCode: CEnumerator.ReturnCode.FAILED, subObjects: (List<SubObject>) null);
          return returnCode;
        }
        // Counts remaining stored rows plus added entries. For example, 3 stored, 1 deleted and 4
        // added gives 2 + 4 = 6, which fails. Adding only 3 gives 5, which passes.
        if (attachmentCount > 5)
        {
          this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MANAGEMENT, 55), "", subObjectID: -1, subObjectCode: -1, inserts: "", returnCode: CEnumerator.ReturnCode.FAILED, subObjects: (List<SubObject>) null);
          return returnCode;
        }
        return CEnumerator.ReturnCode.SUCCESS;
      }
      catch (Exception ex)
      {
        // Any exception becomes a GENERAL message that includes the exception text. Execution then
        // falls through to return FAILED after the finally block.
        pStrDetail = new List<string>();
        pStrDetail.Add(ex.Message);
        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENERAL, 1, pStrDetail), "", subObjectID: -1, subObjectCode: -1, inserts: "", returnCode: CEnumerator.ReturnCode.FAILED, subObjects: (List<SubObject>) null);
      }
      finally
      {
        // Runs on every path, including early returns, so each call logs a matching FunctionEnd.
        diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEnd);
        diagnostics = (CDiagnostics) null;
        dbManager = (CDBManager) null;
        pODSParam = (DataSet) null;
        pStrDetail = (List<string>) null;
        utility = (CUtility) null;
        data = (DataSet) null;
        sqlArgs = (List<string>) null;
      }
      // Reached only after an exception. returnCode is never changed from FAILED, and successful
      // runs return earlier.
      return returnCode;
    }
  }
}
