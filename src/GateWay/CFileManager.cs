/*
 * Gateway call that hands an authenticated caller the temporary file path reported by
 * Wrench_FileManager.CFileManager. After ManageLogin accepts the token, the path is wrapped as a
 * one-row, one-field table under the key TEMP_PATH in the response's DataList. The CBaton in
 * moBaton is shared with every helper and records process id, status and messages. On every path
 * the finally block closes diagnostics, runs the scheduled-process step and copies the exit
 * handler's process details into the response.
 */
using System;
using System.Collections.Generic;
using Wrench_DataContract.Utilities;
using Wrench_Utilities;
using Wrench_FileManager;

using Wrench_Shared;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix.GateWay
{
     public class CFileManager
   
     {
         #region Data Members

         /// <summary>
         /// Shared by reference with the helpers and replaced with a new CBaton at the start of
         /// each GetTempFilePath call.
         /// </summary>
         private CBaton moBaton;

         #endregion Data Members

         #region Temp Files

         public DataResponse GetTempFilePath(DataRequest oDataRequest)
         {
             ReturnCode enmReturnCode = ReturnCode.GENERIC_ERROR;
             moBaton = new CBaton();
             CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
             CAccessControl oAccessControl = new CAccessControl(ref moBaton);
             Wrench_FileManager.CFileManager oCFileManager = new Wrench_FileManager.CFileManager(ref moBaton);
             DataResponse oDataResponse = new DataResponse();
             List<ProcessDetail> ProcessDetails = new List<ProcessDetail>();
             List<List<BaseDataType>> oFilesList = new List<List<BaseDataType>>();
             bool blnTokenFlag = false;
             string strTempPath = string.Empty;

             try
             {
                 oDiagnostic.WrenchDiagnosis(DiagnosisTrigger.BEGIN);

                 oDataResponse.Token = oDataRequest.Token;
                 // The last argument is true here, unlike the document and mail gateways. On
                 // failure the token is blanked if blnTokenFlag was set, the status becomes
                 // GENERIC_ERROR, and the return still passes through finally.
                 if (oAccessControl.ManageLogin(oDataResponse.Token, ref blnTokenFlag, true, Modules.NONE, SubModules.NONE, true) == ReturnCode.GENERIC_ERROR)
                 {
                     if (blnTokenFlag)
                     {
                         oDataResponse.Token = string.Empty;
                     }
                     moBaton.Messages.ProcessStatus = (int)enmReturnCode;
                     return oDataResponse;
                 }
                 new CTools(ref moBaton);

                 // The request is a single unit of work, so the process id is fixed at 1.
                 moBaton.Messages.ProcessId = 1;

                 strTempPath = oCFileManager.GetTempFilePath();
                                

                 // DataList values are lists of rows, each row a list of fields; here one row
                 // holds one STRING field named TEMP_PATH carrying the path.
                 oFilesList.Add(new List<BaseDataType>{new BaseDataType{FieldName="TEMP_PATH",ValueType=(int)BaseDataType.DataType.STRING,Value=strTempPath}});
    
                 oDataResponse.DataList.Add("TEMP_PATH", oFilesList);

                
                 // Reached only when the path was fetched and stored; the catch below records the
                 // message but sets no status of its own.
                 moBaton.Messages.ProcessStatus = (int)ReturnCode.SUCCESS;

               
             }
             catch (Exception oException)
             {
                 moBaton.Messages.Add(oException.Message);
             }
             finally
             {
                 oDiagnostic.WrenchDiagnosis(DiagnosisTrigger.END);
                 CTools oTools = new CTools(ref moBaton);
                 PelvaNix.CUtility oUtility1 = new PelvaNix.CUtility(ref moBaton);

                 oUtility1.ManageScheduledProcess(false);
         
                 oTools.ExitHandler(null, ref ProcessDetails);
                 oDataResponse.ProcessDetails = ProcessDetails;
                 oAccessControl = null;
                 oDiagnostic = null;
                 // Clearing the locals does not affect the details already assigned to the
                 // response.
                 ProcessDetails = null;                
             }

             return oDataResponse;
         }


         #endregion

     }
    }
