/*
 * Gateway entry points that write and read mail settings in a system variant and a user variant.
 * Each public method starts a fresh CBaton in moBaton and validates the request token with
 * ManageLogin. It then delegates to a PelvaNix.CMail worker that shares the baton, passing false
 * in the System methods and true in the User methods. Configure methods call the worker once per
 * setting and record each result as the process status; Get methods return the worker's DataList.
 * Exceptions become a MAIL or MAIL_SETTINGS message, and every finally block closes diagnostics,
 * runs the scheduled-process step and attaches process details.
 */
using System;
using System.Collections.Generic;
using Wrench_DataContract.Mail;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using ProcessResponse = Wrench_DataContract.Utilities.ProcessResponse;

namespace PelvaNix.GateWay
{
    public class CMail
    {
        #region Data Members

        /// <summary>
        /// Shared by reference with the helpers. Every public method below replaces it with a new
        /// CBaton on entry, so a baton given to the ref constructor is not the one those methods
        /// use.
        /// </summary>
        private CBaton moBaton;

        #endregion Data Members

        #region Constructors

        /// <summary>
        /// Leaves moBaton null until a method assigns it.
        /// </summary>
        public CMail()
        {
        }

        /// <summary>
        /// Keeps the caller's baton object in moBaton.
        /// </summary>
        public CMail(ref CBaton roBaton)
        {
            moBaton = roBaton;
        }

        #endregion Constructors

        #region Settings

        public ProcessResponse ConfigureMailSettings_System(ConfigMailSettingRequest oConfigMailSettingRequest)
        {
            moBaton = new CBaton();
            ReturnCode enmReturnCode = ReturnCode.GENERIC_ERROR;
            ProcessResponse oProcessResponse = new ProcessResponse();
            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            PelvaNix.CMail objCMail = null;
            List<string> strMessageArgs = null;
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            string strAck = string.Empty;
            bool blnTokenFlag = false;
            int index = -1;

            try
            {
                oDiagnostic.WrenchDiagnosis(DiagnosisTrigger.BEGIN);

                oProcessResponse.Token = oConfigMailSettingRequest.Token;
                // Preset before login so that the early return on a failed login reports
                // GENERIC_ERROR; an empty configMailSettings list also leaves this value
                // unchanged.
                moBaton.Messages.ProcessStatus = (int)ReturnCode.GENERIC_ERROR;
                // On failure the token is blanked only when ManageLogin set blnTokenFlag; the
                // return still passes through finally, so process details are attached.
                if (oAccessControl.ManageLogin(oProcessResponse.Token, ref blnTokenFlag, true, Modules.NONE, SubModules.NONE, false) == ReturnCode.GENERIC_ERROR)
                {
                    if (blnTokenFlag)
                    {
                        oProcessResponse.Token = string.Empty;
                    }
                    return oProcessResponse;
                }

                objCMail = new PelvaNix.CMail(ref moBaton);
                // One worker call per setting. The status after the loop is the last setting's
                // result; for example, results SUCCESS then Failure leave Failure.
                for (index = 0; index < oConfigMailSettingRequest.configMailSettings.Count; index++)
                {
                    // PROCESS_ID.Value throws on a null id. The catch then records a MAIL message
                    // and Failure, and the later settings are skipped.
                    moBaton.Messages.ProcessId = oConfigMailSettingRequest.configMailSettings[index].PROCESS_ID.Value;
                    // The false flag is the only difference in this call from
                    // ConfigureMailSettings_User, which passes true.
                    enmReturnCode = objCMail.ConfigureMailSettings(oConfigMailSettingRequest.configMailSettings[index], false);
                    moBaton.Messages.ProcessStatus = (int)enmReturnCode;
                }
            }
            catch (Exception oException)
            {
                strMessageArgs = new List<string>();
                strMessageArgs.Add(oException.Message);
                // Message 1 of the MAIL module wraps the exception text; the user variant uses the
                // MAIL_SETTINGS module instead.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MAIL, 1, strMessageArgs));
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                oDiagnostic.WrenchDiagnosis(DiagnosisTrigger.END);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility1 = new PelvaNix.CUtility(ref moBaton);


                oUtility1.ManageScheduledProcess(false);
               
                oTools.ExitHandler(null, ref oProcessDetails);
                oProcessResponse.ProcessDetails = oProcessDetails;

                oDiagnostic = null;
                // Nulling the parameter clears only this method's copy of the reference; the
                // caller's request object is untouched.
                oConfigMailSettingRequest = null;
                oAccessControl = null;
                oProcessDetails = null;             
            }
            return oProcessResponse;
        }

        /// <summary>
        /// Same flow as ConfigureMailSettings_System, differing only in the true flag passed to the
        /// worker and the MAIL_SETTINGS module used for the error message.
        /// </summary>
        public ProcessResponse ConfigureMailSettings_User(ConfigMailSettingRequest oConfigMailSettingRequest)
        {
            moBaton = new CBaton();
            ReturnCode enmReturnCode = ReturnCode.GENERIC_ERROR;
            ProcessResponse oProcessResponse = new ProcessResponse();
            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            PelvaNix.CMail objCMail = null;
            List<string> strMessageArgs = null;
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            string strAck = string.Empty;
            bool blnTokenFlag = false;
            int index = -1;

            try
            {
                oDiagnostic.WrenchDiagnosis(DiagnosisTrigger.BEGIN);

                oProcessResponse.Token = oConfigMailSettingRequest.Token;
                moBaton.Messages.ProcessStatus = (int)ReturnCode.GENERIC_ERROR;
                if (oAccessControl.ManageLogin(oProcessResponse.Token, ref blnTokenFlag, true, Modules.NONE, SubModules.NONE, false) == ReturnCode.GENERIC_ERROR)
                {
                    if (blnTokenFlag)
                    {
                        oProcessResponse.Token = string.Empty;
                    }
                    return oProcessResponse;
                }

                objCMail = new PelvaNix.CMail(ref moBaton);                
                for (index = 0; index < oConfigMailSettingRequest.configMailSettings.Count; index++)
                {
                    moBaton.Messages.ProcessId = oConfigMailSettingRequest.configMailSettings[index].PROCESS_ID.Value;
                    enmReturnCode = objCMail.ConfigureMailSettings(oConfigMailSettingRequest.configMailSettings[index], true);
                    moBaton.Messages.ProcessStatus = (int)enmReturnCode;
                }
            }
            catch (Exception oException)
            {
                strMessageArgs = new List<string>();
                strMessageArgs.Add(oException.Message);
                // On error the status becomes Failure, replacing any per-setting result already
                // written.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MAIL_SETTINGS, 1, strMessageArgs));
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                oDiagnostic.WrenchDiagnosis(DiagnosisTrigger.END);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility1 = new PelvaNix.CUtility(ref moBaton);

       

                oUtility1.ManageScheduledProcess(false);
            
      
                oTools.ExitHandler(null, ref oProcessDetails);
                oProcessResponse.ProcessDetails = oProcessDetails;

                oDiagnostic = null;
                oConfigMailSettingRequest = null;
                oAccessControl = null;
                oProcessDetails = null;               
            }
            return oProcessResponse;
        }

        #endregion Settings

        #region Get Settings

        /// <summary>
        /// Reads settings through the worker with the false flag and keeps only the DataList of the
        /// worker's response; the process details come from the exit handler in finally.
        /// </summary>
        public DataResponse GetMailSettings_System(DataRequest oDataRequest)
        {
            moBaton = new CBaton();
            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            PelvaNix.CMail objCMail = null;
            List<string> strMessageArgs = null;
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            string strAck = string.Empty;
            bool blnTokenFlag = false;

            try
            {
                oDiagnostic.WrenchDiagnosis(DiagnosisTrigger.BEGIN);

                oDataResponse.Token = oDataRequest.Token;
                // A failed login returns without this method setting any status, unlike the
                // configure methods, which preset GENERIC_ERROR first.
                if (oAccessControl.ManageLogin(oDataResponse.Token, ref blnTokenFlag, true, Modules.NONE, SubModules.NONE, false) == ReturnCode.GENERIC_ERROR)
                {
                    if (blnTokenFlag)
                    {
                        oDataResponse.Token = string.Empty;
                    }
                    return oDataResponse;
                }

                objCMail = new PelvaNix.CMail(ref moBaton);
                // Reading is a single unit of work, so the process id is fixed at 1.
                moBaton.Messages.ProcessId = 1;
                // Preset before the worker call. This method writes no success status, so any
                // later value comes from code sharing moBaton, and the catch sets no status of its
                // own.
                moBaton.Messages.ProcessStatus = (int)ReturnCode.GENERIC_ERROR;
                oDataResponse.DataList = objCMail.GetMailSettings(oDataRequest, false).DataList;

            }
            catch (Exception oException)
            {
                strMessageArgs = new List<string>();
                strMessageArgs.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MAIL_SETTINGS, 1, strMessageArgs));
            }
            finally
            {
                oDiagnostic.WrenchDiagnosis(DiagnosisTrigger.END);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility1 = new PelvaNix.CUtility(ref moBaton);


                oUtility1.ManageScheduledProcess(false);
               
                oTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                // Nulling the parameter does not affect the caller's request.
                oDataRequest = null;
                oAccessControl = null;
                oDiagnostic = null;
                oProcessDetails = null;
             
            }
            return oDataResponse;
        }

        /// <summary>
        /// Same as GetMailSettings_System except that the worker receives true.
        /// </summary>
        public DataResponse GetMailSettings_User(DataRequest oDataRequest)
        {
            moBaton = new CBaton();
            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            PelvaNix.CMail objCMail = null;
            List<string> strMessageArgs = null;
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            string strAck = string.Empty;
            bool blnTokenFlag = false;

            try
            {
                oDiagnostic.WrenchDiagnosis(DiagnosisTrigger.BEGIN);

                oDataResponse.Token = oDataRequest.Token;
                if (oAccessControl.ManageLogin(oDataResponse.Token, ref blnTokenFlag, true, Modules.NONE, SubModules.NONE, false) == ReturnCode.GENERIC_ERROR)
                {
                    if (blnTokenFlag)
                    {
                        oDataResponse.Token = string.Empty;
                    }
                    return oDataResponse;
                }

                objCMail = new PelvaNix.CMail(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                moBaton.Messages.ProcessStatus = (int)ReturnCode.GENERIC_ERROR;
                // Only the DataList of the worker's response is kept.
                oDataResponse.DataList = objCMail.GetMailSettings(oDataRequest, true).DataList;

            }
            catch (Exception oException)
            {
                strMessageArgs = new List<string>();
                strMessageArgs.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MAIL_SETTINGS, 1, strMessageArgs));
            }
            finally
            {
                oDiagnostic.WrenchDiagnosis(DiagnosisTrigger.END);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility1 = new PelvaNix.CUtility(ref moBaton);
             

                oUtility1.ManageScheduledProcess(false);
           
                // ExitHandler receives the list by reference, and whatever it leaves there is what
                // the response carries.
                oTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                oDataRequest = null;
                oAccessControl = null;
                oDiagnostic = null;
                oProcessDetails = null;
              
            }
            return oDataResponse;
        }

        #endregion Get Settings
    }
}
