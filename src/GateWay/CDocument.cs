/*
 * Gateway entry point for thumbnail requests. It checks the request token through access control,
 * then hands each thumbnail header in turn to the PelvaNix.CDocument worker and records selected
 * per-header results in the response. All helpers are built around one CBaton held in moBaton,
 * which carries the current process id, status and messages between them. Whatever path is taken,
 * the finally block closes diagnostics, runs the scheduled-process step and copies the exit
 * handler's process details into the response.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using Wrench_DataContract.Document;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using ProcessResponse = Wrench_DataContract.Utilities.ProcessResponse;

namespace PelvaNix.GateWay
{
    public class CDocument
    {
        #region Data Members

        /// <summary>
        /// Baton shared by reference with every helper that ManageThumbnail creates; it is replaced
        /// with a fresh CBaton on each call, so baton state does not carry over from one request to
        /// the next.
        /// </summary>
        private CBaton moBaton;

        #endregion Data Members

        public ProcessResponse ManageThumbnail(ThumbnailRequest oThumbnailRequest)
        {
            moBaton = new CBaton();
            bool blnTokenFlag = false;
            string strFileType = string.Empty;
            string strModuleType = string.Empty;
            string strModuleId = string.Empty;

            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            ProcessResponse oProcessResponse = new ProcessResponse();
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            PelvaNix.CDocument objCDocument = new PelvaNix.CDocument(ref moBaton);
            List<ProcessDetail> ProcessDetails = new List<ProcessDetail>();
            // Starts as GENERIC_ERROR so the login-failure branch reports that status before any
            // header is processed.
            ReturnCode enmReturnCode = ReturnCode.GENERIC_ERROR;
            List<string> strFilePath = new List<string>();
            int index = 0;
            string strInfo = string.Empty;

            try
            {
                oDiagnostic.WrenchDiagnosis(DiagnosisTrigger.BEGIN);

                oProcessResponse.Token = oThumbnailRequest.Token;
                // On login failure the token is blanked only when ManageLogin raised blnTokenFlag;
                // the early return still runs the finally block, so the response carries process
                // details.
                if (oAccessControl.ManageLogin(oProcessResponse.Token, ref blnTokenFlag, true, Modules.NONE, SubModules.NONE, false) == ReturnCode.GENERIC_ERROR)
                {
                    if (blnTokenFlag)
                    {
                        oProcessResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)enmReturnCode;
                    return oProcessResponse;
                }

                // The instance is discarded at once; only whatever its constructor does with the
                // baton remains.
                new CTools(ref moBaton);

                for (index = 0; index < oThumbnailRequest.thumbnailHeaders.Count; index++)
                {
                   // Cleared for each header so that info from an earlier header is not reported
                   // for one whose call leaves strInfo unchanged.
                   strInfo = string.Empty;
                   // PROCESS_ID.Value throws when the id is null, which jumps to the catch and
                   // skips the remaining headers.
                   moBaton.Messages.ProcessId = oThumbnailRequest.thumbnailHeaders[index].PROCESS_ID.Value;
                   enmReturnCode = objCDocument.ManageThumbnail(oThumbnailRequest.thumbnailHeaders[index],ref strInfo);

                    // Only GENERIC_OUTPUT and INVALID_USER results add an ObjectInfo entry, and
                    // ObjectInfo stays null when no header qualifies. Example: three headers
                    // returning SUCCESS, INVALID_USER and GENERIC_OUTPUT give a list of two
                    // entries.
                    if (enmReturnCode == ReturnCode.GENERIC_OUTPUT || enmReturnCode == ReturnCode.INVALID_USER)
                    {
                        if (oProcessResponse.ObjectInfo == null)
                        {
                            oProcessResponse.ObjectInfo = new List<ObjectInfo>();
                        }
                        oProcessResponse.ObjectInfo.Add(new ObjectInfo {
                            ObjectId = Convert.ToInt32(oThumbnailRequest.thumbnailHeaders[index].FILE_ID),
                            ProcessId = Convert.ToInt32(oThumbnailRequest.thumbnailHeaders[index].PROCESS_ID),
                            Info = strInfo 
                        });
                    }


                    // Overwritten for each header, so after the loop the status holds the last
                    // header's result.
                    moBaton.Messages.ProcessStatus = (int)enmReturnCode;
               }

            }
            catch (Exception oException)
            {
                // Entries already added to ObjectInfo stay in the response when a later header
                // throws.
                moBaton.Messages.Add(oException.Message);
                moBaton.Messages.ProcessStatus = (int)ReturnCode.GENERIC_ERROR;
            }
            finally
            {
                oDiagnostic.WrenchDiagnosis(DiagnosisTrigger.END);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility1 = new PelvaNix.CUtility(ref moBaton);



                oUtility1.ManageScheduledProcess(false);
              
                oTools.ExitHandler(null, ref ProcessDetails);
                oProcessResponse.ProcessDetails = ProcessDetails;

                oAccessControl = null;
                oDiagnostic = null;
                objCDocument = null;
                // Clearing the local after the assignment does not clear the response's
                // ProcessDetails.
                ProcessDetails = null;
            }

            return oProcessResponse;
        }
    }


}
