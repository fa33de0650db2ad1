/*
 * Exposes personal-folder reads and writes as service calls: each checks the caller's token, hands
 * the request, or each batch item in list order, to the business-layer PelvaNix.CPersonalFolder,
 * and packs the result into a response. Every public method puts a fresh CBaton in moBaton and
 * gives it to each helper it builds, so messages, process ids and statuses collect together. Read
 * methods return a DataList under process id 1; batch methods set ProcessId before, and
 * ProcessStatus after, each item's call. Each finally block logs the exit, runs scheduled
 * processing and fills ProcessDetails, even after login rejection or a caught exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using System.Linq;
using Wrench_DataContract.PersonalFolder;


namespace PelvaNix.GateWay
{
    /// <summary>
    /// Inside namespace PelvaNix.GateWay the simple name CPersonalFolder resolves to this class,
    /// which is why the business class is always written out as PelvaNix.CPersonalFolder. Every
    /// public method follows one template: build helpers on a new baton, log entry, check the
    /// token, do the work, then in finally log exit, run scheduled processing and collect process
    /// details. The steps are written out in each method rather than in a shared helper, so a
    /// change to the template has to be made in every method.
    /// </summary>
    public class CPersonalFolder
    {

        /// <summary>
        /// Set to a new CBaton at the start of each public method and passed by ref to every helper
        /// built during that call, including the CTools and CUtility created in finally; the CTools
        /// that produces ProcessDetails is built on this field, so it has to hold the same baton
        /// from the start of a call to its end.
        /// </summary>
        private CBaton moBaton;

        #region CONSTRUCTOR

        /// <summary>
        /// Holds no setup; an instance can serve calls one after another because each method
        /// rebuilds moBaton and every helper it uses.
        /// </summary>
        public CPersonalFolder()
        {
          
        }
        #endregion
        #region Wrench_UI  Services Methods

        #region Get Personal Folder Details Services
         /// <summary>
         /// Fetches folder details for the request's objectProperties from the business layer and
         /// returns its DataList together with the caller's token. If ManageLogin rejects the
         /// token, DataList is left unset and the token is blanked when blnResult came back true.
         /// An exception is turned into an error message rather than rethrown, and the response's
         /// ProcessDetails report what happened.
         /// </summary>
         public DataResponse GetPersonalFolderDetails(DataRequest oDataRequest)
        {
            //variable declaration for baton , used to log message status.
            moBaton = new CBaton();

            // Filled by ManageLogin through ref; only consulted when the login is rejected, to
            // decide whether the returned token is cleared.
            bool blnResult = false;
            //variable declaration for diagnosis. To log the diagnosis.
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            // Created before the try so the catch and finally can fill it and every exit path,
            // including the early return, hands back this same object.
            DataResponse oDataResponse = new DataResponse();
            // Business-layer worker that does the lookup; it is built on the same baton, so its
            // messages go to the same place as this method's.
            PelvaNix.CPersonalFolder oCPersonalFolder = new PelvaNix.CPersonalFolder(ref moBaton);
            // Stays null unless an exception is caught; then it carries the exception text as the
            // single argument for message 1 of the PersonalFolder module.
            List<string> lstErrors = null;
            // Passed by ref to ExitHandler in finally; whatever list it holds afterwards becomes
            // the response's ProcessDetails.
            List<ProcessDetail> oProcessDetailsList = new List<ProcessDetail>();
            string strTransType = string.Empty;

            // Token checker; it shares the baton, so login messages are recorded with the rest of
            // the call.
            CAccessControl oCAccessControl = new CAccessControl(ref moBaton);
            try
            {
                //To Log Trigger Information
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // The token is echoed before the check so an accepted call returns it unchanged
                // and a rejected one can have it blanked.
                oDataResponse.Token = oDataRequest.Token;
                // A result of -1 ends the call here; the return still passes through finally, so
                // exit diagnosis, scheduled processing and ProcessDetails happen for rejected
                // tokens too. Every method of this class calls ManageLogin with the same trailing
                // arguments: true, BizLogic, SubModules.None and false.
                if ((int)oCAccessControl.ManageLogin(oDataResponse.Token, ref blnResult, true, CEnumerator.Modules.BizLogic, CEnumerator.SubModules.None, false) == -1)
                {
                    // Only a true blnResult clears the token; a rejection with false keeps the
                    // original token in the response.
                    if (blnResult == true)
                        oDataResponse.Token = string.Empty;
                    return oDataResponse;
                }

                // A read is treated as one process, so the business call runs under the fixed
                // process id 1.
                moBaton.Messages.ProcessId = 1;

                // Only DataList is copied from the business result; anything else it carries is
                // not passed on. If the business call throws, DataList stays unset and the catch
                // below records the error.
                oDataResponse.DataList = oCPersonalFolder.GetPersonalFolderDetails(oDataRequest.objectProperties).DataList;
            }
            catch (Exception oEx)
            {
                // The exception text is wrapped in message 1 of the PersonalFolder module and
                // logged as an intermediate error; no ProcessStatus is set here, whereas the batch
                // methods record Failure.
                lstErrors = new List<string>();
                lstErrors.Add(oEx.Message);
                moBaton.Messages.Add(
                    Wrench_MessageBank.CMsgManager.GetMessage
                        (CEnumerator.Modules.PersonalFolder,
                            1, lstErrors,
                            Convert.ToInt32(CEnumerator.MessageType.Error)), "", -1, -1, "", (int)CEnumerator.MessageCondition.Intermediate, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                //  Diagnosis End
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                // Built in finally on the same baton, so ExitHandler works from the baton the
                // whole call used.
                CTools oCTools = new CTools(ref moBaton);
                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);
                // Runs on every exit path, including login rejection and caught exceptions; an
                // exception thrown here or in ExitHandler is not caught and leaves the method.
                oCUtility.ManageScheduledProcess();
                 
                 
                    //  Process Details
                    oCTools.ExitHandler(null, ref oProcessDetailsList);
                    // Assigned after ExitHandler so the response holds the list as ExitHandler
                    // left it.
                    oDataResponse.ProcessDetails = oProcessDetailsList;
                  
                

                // Nulling these locals does not touch the response, which keeps its own reference
                // to the process-detail list set just above.
                oCDiagnostics = null;
                oProcessDetailsList = null;
                oCAccessControl = null;
                oCPersonalFolder = null;
                lstErrors = null;
            }
            // Reached after finally on the normal and the caught-exception paths; a rejected login
            // returns the same object from inside the try.
            return oDataResponse;
        }

        #endregion


        #region Get Personal Folder Criteria Services
        /// <summary>
        /// Same flow as GetPersonalFolderDetails, but the DataList comes from the business layer's
        /// GetPersonalFolderCriteria for the request's objectProperties. A rejected token leaves
        /// DataList unset, and a caught exception is logged as message 1 of the PersonalFolder
        /// module without any ProcessStatus.
        /// </summary>
        public DataResponse GetPersonalFolderCriteria(DataRequest oDataRequest)
        {
            //variable declaration for baton , used to log message status.
            moBaton = new CBaton();

            // Set by ManageLogin through ref; when it is true on a rejected login, the response
            // token is emptied.
            bool blnResult = false;
            //variable declaration for diagnosis. To log the diagnosis.
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            // Exists before the try so the early return, the catch and the final return all deal
            // with this one object.
            DataResponse oDataResponse = new DataResponse();
            PelvaNix.CPersonalFolder oCPersonalFolder = new PelvaNix.CPersonalFolder(ref moBaton);
            List<string> lstErrors = null;
            List<ProcessDetail> oProcessDetailsList = new List<ProcessDetail>();
            string strTransType = string.Empty;

            CAccessControl oCAccessControl = new CAccessControl(ref moBaton);
            try
            {
                //To Log Trigger Information
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDataResponse.Token = oDataRequest.Token;
                // Returning here still runs finally, so a rejected call also gets exit diagnosis
                // and ProcessDetails.
                if ((int)oCAccessControl.ManageLogin(oDataResponse.Token, ref blnResult, true, CEnumerator.Modules.BizLogic, CEnumerator.SubModules.None, false) == -1)
                {
                    if (blnResult == true)
                        oDataResponse.Token = string.Empty;
                    return oDataResponse;
                }

                // Fixed process id 1, as in the other read methods, because the request is a
                // single lookup.
                moBaton.Messages.ProcessId = 1;

                // Only the DataList of the business result reaches the caller.
                oDataResponse.DataList = oCPersonalFolder.GetPersonalFolderCriteria(oDataRequest.objectProperties).DataList;
            }
            catch (Exception oEx)
            {
                // The exception message becomes the single argument of the PersonalFolder error
                // text.
                lstErrors = new List<string>();
                lstErrors.Add(oEx.Message);
                moBaton.Messages.Add(
                    Wrench_MessageBank.CMsgManager.GetMessage
                        (CEnumerator.Modules.PersonalFolder,
                            1, lstErrors,
                            Convert.ToInt32(CEnumerator.MessageType.Error)), "", -1, -1, "", (int)CEnumerator.MessageCondition.Intermediate, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                //  Diagnosis End
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                CTools oCTools = new CTools(ref moBaton);

                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);
                // Scheduled processing runs whether the lookup succeeded, was refused at login or
                // threw.
                oCUtility.ManageScheduledProcess();


                //  Process Details
                oCTools.ExitHandler(null, ref oProcessDetailsList);
                // Set after ExitHandler returns, with the list it left in oProcessDetailsList.
                oDataResponse.ProcessDetails = oProcessDetailsList;



                oCDiagnostics = null;
                oProcessDetailsList = null;
                oCAccessControl = null;
                oCPersonalFolder = null;

            }
            return oDataResponse;
        }

        #endregion


        #region Get Personal Folder Structure Services
        /// <summary>
        /// Same flow as GetPersonalFolderDetails, with the DataList taken from the business layer's
        /// GetPersonalFolderStructure for the request's objectProperties; rejection and error
        /// handling are identical.
        /// </summary>
        public DataResponse GetPersonalFolderStructure(DataRequest oDataRequest)
        {
            //variable declaration for baton , used to log message status.
            moBaton = new CBaton();

            bool blnResult = false;
            //variable declaration for diagnosis. To log the diagnosis.
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            // Built before the try on the same baton as the access check and the diagnostics, so
            // all three log to one place.
            PelvaNix.CPersonalFolder oCPersonalFolder = new PelvaNix.CPersonalFolder(ref moBaton);
            List<string> lstErrors = null;
            List<ProcessDetail> oProcessDetailsList = new List<ProcessDetail>();
            string strTransType = string.Empty;

            CAccessControl oCAccessControl = new CAccessControl(ref moBaton);
            try
            {
                //To Log Trigger Information
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDataResponse.Token = oDataRequest.Token;
                // A -1 from ManageLogin returns early; finally still runs and fills
                // ProcessDetails.
                if ((int)oCAccessControl.ManageLogin(oDataResponse.Token, ref blnResult, true, CEnumerator.Modules.BizLogic, CEnumerator.SubModules.None, false) == -1)
                {
                    if (blnResult == true)
                        oDataResponse.Token = string.Empty;
                    return oDataResponse;
                }

                // Single lookup, so process id 1.
                moBaton.Messages.ProcessId = 1;

                // Any exception from the business call is caught below and logged as an error
                // message instead of reaching the caller.
                oDataResponse.DataList = oCPersonalFolder.GetPersonalFolderStructure(oDataRequest.objectProperties).DataList;
            }
            catch (Exception oEx)
            {
                lstErrors = new List<string>();
                lstErrors.Add(oEx.Message);
                moBaton.Messages.Add(
                    Wrench_MessageBank.CMsgManager.GetMessage
                        (CEnumerator.Modules.PersonalFolder,
                            1, lstErrors,
                            Convert.ToInt32(CEnumerator.MessageType.Error)), "", -1, -1, "", (int)CEnumerator.MessageCondition.Intermediate, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                //  Diagnosis End
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                CTools oCTools = new CTools(ref moBaton);

                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);
                // Scheduled processing runs on every exit, as in the other methods.
                oCUtility.ManageScheduledProcess();


                //  Process Details
                oCTools.ExitHandler(null, ref oProcessDetailsList);
                // Filled from the list ExitHandler left behind.
                oDataResponse.ProcessDetails = oProcessDetailsList;



                oCDiagnostics = null;
                oProcessDetailsList = null;
                oCAccessControl = null;
                oCPersonalFolder = null;
                lstErrors = null;
            }
            return oDataResponse;
        }


        #endregion


        #region Manage Personal Folder Services
        /// <summary>
        /// Runs a mixed batch: each item's OPERATION_ID picks create, update, remove, object link,
        /// object delink, copy or publish, and the matching business call runs with that item.
        /// Items run in list order on one baton, each setting ProcessId before its call and
        /// ProcessStatus after. Created and copied folders are reported in
        /// OutputCreatePersonalFolder; other operations report only their status. An exception ends
        /// the batch with Failure on the item that was running.
        /// </summary>
        public PersonalFolderReponse ManagePersonalFolder(PersonalFolderRequest PersonalFolderRequest)
        {
            moBaton = new CBaton();
            bool blnResult = false;
            string strTransType = string.Empty;
            string strMessage = string.Empty;
            string strMessageCode = string.Empty;
            // Returned on every path; its OutputCreatePersonalFolder list is only created when a
            // Create or Copy is reported.
            PersonalFolderReponse objPersonalFolderReponse = new PersonalFolderReponse();
            CAccessControl oAccCtrl = new CAccessControl(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CPersonalFolder oCPersonalFolder = new PelvaNix.CPersonalFolder(ref moBaton);
            List<ProcessDetail> oProcessDtls = new List<ProcessDetail>();
            // Overwritten by Enum.TryParse for every item before the switch reads it, so its
            // initial value never selects a case.
            CEnumerator.PersonalFolder.Operations eOperations = CEnumerator.PersonalFolder.Operations.Create;
            // Starts as SystemError, which is the status recorded when the login check rejects the
            // token; afterwards it holds the latest item's return code.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.SystemError;
            List<string> strLabelData = new List<string>();

            // Holds each item's OPERATION_ID, which is parsed into eOperations below.
            int iFolderId = 0;
            int iCount;
            // Receives the copied folder's id from PersonalFolderCopy through ref; -1 is what gets
            // reported if the call leaves it unchanged.
            int ilinkId = -1;
            DataSet dsOutput = new DataSet();

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                objPersonalFolderReponse.Token = PersonalFolderRequest.Token;

                // A -1 from ManageLogin ends the call before any item runs; unlike the read
                // methods, this path also sets ProcessStatus.
                if ((int)oAccCtrl.ManageLogin(objPersonalFolderReponse.Token, ref blnResult, true, CEnumerator.Modules.BizLogic,
                                                CEnumerator.SubModules.None, false) == -1)
                {
                    if (blnResult == true)
                        objPersonalFolderReponse.Token = string.Empty;
                    // Records SystemError, the initial eReturnCode, as the status of the rejected
                    // call.
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    return objPersonalFolderReponse;
                }

                CTools oTools = new CTools(ref moBaton);

                // Items run strictly in list order. A null personalfolder list, or a null
                // PROCESS_ID or OPERATION_ID on an item, throws when Count or .Value is read; the
                // catch then records Failure and no later item runs. An empty list runs nothing
                // and this method sets no ProcessStatus.
                for (iCount = 0; iCount < PersonalFolderRequest.personalfolder.Count; iCount++)
                {
                    // Reset for each item so a Copy that does not set the ref value reports -1
                    // rather than the previous item's id.
                    ilinkId = -1;

                    //Process Id
                    moBaton.Messages.ProcessId = PersonalFolderRequest.personalfolder[iCount].PROCESS_ID.Value;

                    //Operation Id
                    iFolderId = PersonalFolderRequest.personalfolder[iCount].personalFolderHeader.OPERATION_ID.Value;
                    // An OPERATION_ID that cannot be parsed, or that names no defined operation,
                    // ends the batch at once. Items already processed keep their statuses, and
                    // later items are not run.
                    if (!Enum.TryParse(iFolderId.ToString(), out eOperations) || !Enum.IsDefined(typeof(CEnumerator.PersonalFolder.Operations), eOperations))
                    {
                        // TryParse on the text of an int succeeds for any number, so an
                        // OPERATION_ID of 99 parses into an Operations value of 99; IsDefined is
                        // the check that actually rejects it. The message is logged as an
                        // intermediate error under the current item's process id.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RapidContract, 2, null, (int)CEnumerator.MessageType.Error), "", -1, -1, "", (int)CEnumerator.MessageCondition.Intermediate, null, CEnumerator.MessageType.Error);
                        // Failure is recorded for the rejected item, and the return below skips
                        // the status line at the end of the loop; finally still runs.
                        moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
                        // Returns the response as built so far, so output rows from earlier Create
                        // or Copy items stay in it.
                        return objPersonalFolderReponse;
                    }


                    // Each case passes the whole item to one business method and stores its return
                    // code; only Create and Copy add an output row.
                    switch (eOperations)
                    {
                        #region case Create
                        // Only Success adds an output row here; AlreadyChild does not, whereas the
                        // Copy case and the standalone PersonalFolderCreate accept both codes.
                        case CEnumerator.PersonalFolder.Operations.Create:
                            {
                                // Create Personal Folder Services (Single )
                                eReturnCode = oCPersonalFolder.PersonalFolderCreate(PersonalFolderRequest.personalfolder[iCount]);

                                // End

                                if (eReturnCode == CEnumerator.ReturnCode.Success)
                                {

                                    // The list is created on the first reported item, so a batch
                                    // with nothing reported returns OutputCreatePersonalFolder as
                                    // null rather than empty.
                                    if (objPersonalFolderReponse.OutputCreatePersonalFolder == null)
                                        objPersonalFolderReponse.OutputCreatePersonalFolder = new List<OutputCreatePersonalFolder>();

                                    // FOLDER_ID is read from the request item after
                                    // PersonalFolderCreate has run, so the row carries whatever
                                    // value the item holds at that point; PROCESS_ID is the one
                                    // already used for ProcessId.
                                    objPersonalFolderReponse.OutputCreatePersonalFolder.Add(new OutputCreatePersonalFolder
                                    {
                                        FOLDER_ID = Convert.ToInt32(PersonalFolderRequest.personalfolder[iCount].personalFolderHeader.FOLDER_ID),
                                        PROCESS_ID = Convert.ToInt32(PersonalFolderRequest.personalfolder[iCount].PROCESS_ID)
                                    });

                                }

                                break;
                            }
                        #endregion

                        #region case Update
                        // Status only; no output row is added for updates.
                        case CEnumerator.PersonalFolder.Operations.Update:
                            {
                                // Update Personal Folder Services (Single )
                                eReturnCode = oCPersonalFolder.PersonalFolderUpdate(PersonalFolderRequest.personalfolder[iCount]);

                                // End
                                break;
                            }
                        #endregion

                        #region case Remove
                        // Status only; the removed folder is not echoed back.
                        case CEnumerator.PersonalFolder.Operations.Remove:
                            {
                                // Remove Personal Folder Services (Single )
                                eReturnCode = oCPersonalFolder.PersonalFolderDelete(PersonalFolderRequest.personalfolder[iCount]);

                                // End
                                break;
                            }
                        #endregion

                        #region case ObjectLink
                        // Links an object to the folder described by the item; the return code is
                        // the only result.
                        case CEnumerator.PersonalFolder.Operations.ObjectLink:
                            {
                                // objectlink Personal Folder Services (Single )
                                eReturnCode = oCPersonalFolder.PersonalFolderObjectLink(PersonalFolderRequest.personalfolder[iCount]);

                                // End
                                break;
                            }
                        #endregion

                        #region case ObjectDeLink
                        // Removes an object link; status only.
                        case CEnumerator.PersonalFolder.Operations.ObjectDeLink:
                            {
                                // objectdelink Personal Folder Services (Single )
                                eReturnCode = oCPersonalFolder.PersonalFolderObjectDeLink(PersonalFolderRequest.personalfolder[iCount]);

                                // End
                                break;
                            }
                        #endregion

                        #region case Copy
                        // The copy's id comes back through ilinkId, not through the request item;
                        // both Success and AlreadyChild report it.
                        case CEnumerator.PersonalFolder.Operations.Copy:
                            {
                                // Copy Personal Folder Services (Single )
                                eReturnCode = oCPersonalFolder.PersonalFolderCopy(PersonalFolderRequest.personalfolder[iCount], ref ilinkId);

                                // End
                                if ((eReturnCode == CEnumerator.ReturnCode.Success) || (eReturnCode == CEnumerator.ReturnCode.AlreadyChild))
                                {
                                    // Shares the lazily created list with the Create case, so
                                    // creates and copies appear together in item order.
                                    if (objPersonalFolderReponse.OutputCreatePersonalFolder == null)
                                        objPersonalFolderReponse.OutputCreatePersonalFolder = new List<OutputCreatePersonalFolder>();

                                    // Because of the reset at the top of the loop, a reported copy
                                    // that leaves ilinkId alone shows FOLDER_ID -1.
                                    objPersonalFolderReponse.OutputCreatePersonalFolder.Add(new OutputCreatePersonalFolder
                                    {
                                        FOLDER_ID = ilinkId,
                                        PROCESS_ID = Convert.ToInt32(PersonalFolderRequest.personalfolder[iCount].PROCESS_ID)
                                    });

                                }
                                break;
                            }
                        #endregion

                        #region case Publish
                        // Always passes false as the second argument, so a publish through this
                        // batch never uses an extentToChild setting; the standalone
                        // PersonalFoldePublish reads that flag from its request.
                        case CEnumerator.PersonalFolder.Operations.Publish:
                            {
                                // Update Personal Folder Publish Services (Single )
                                eReturnCode = oCPersonalFolder.PersonalFoldePublish(PersonalFolderRequest.personalfolder[iCount], false);

                                // End
                                break;
                            }
                            #endregion
                    }

                    // Written after the switch for every item that reaches it, so the last status
                    // set by the loop belongs to the last item run.
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                }

            }
            catch (Exception oEx)
            {

                // Unlike the read methods, the raw exception text is added as the message; Failure
                // is set while ProcessId still names the item that was running, and later items
                // are skipped.
                moBaton.Messages.Add(oEx.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                // Exit diagnosis, scheduled processing and process details run for every exit:
                // success, login rejection, unknown operation and exception.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                // A new CTools, separate from the one built in the try, but on the same baton.
                CTools oTools = new CTools(ref moBaton);

                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);
                oCUtility.ManageScheduledProcess();

                // Process Details
                oTools.ExitHandler(null, ref oProcessDtls);
                // Carries the list ExitHandler left in oProcessDtls.
                objPersonalFolderReponse.ProcessDetails = oProcessDtls;



                oAccCtrl = null;
                oDiag = null;
                oCPersonalFolder = null;
                oProcessDtls = null;

            }
            return objPersonalFolderReponse;
        }

        /// <summary>
        /// Creates one folder per item in list order and reports each item that returns Success or
        /// AlreadyChild as an ObjectInfo holding the item's FOLDER_ID and PROCESS_ID. Other codes
        /// add no ObjectInfo but are still recorded as that item's ProcessStatus. A rejected token
        /// stops the call with SystemError before any item runs; an exception records Failure and
        /// skips the remaining items.
        /// </summary>
        public ProcessResponse PersonalFolderCreate(PersonalFolderCreateRequest createPersonalFolderRequest)
       {
           moBaton = new CBaton();
           bool blnResult = false;
           string strTransType = string.Empty;
           string strMessage = string.Empty;
           string strMessageCode = string.Empty;
           ProcessResponse processResponse = new ProcessResponse();
           CAccessControl oAccCtrl = new CAccessControl(ref moBaton);
           CDiagnostics oDiag = new CDiagnostics(ref moBaton);
           PelvaNix.CPersonalFolder oCPersonalFolder = new PelvaNix.CPersonalFolder(ref moBaton);
           List<ProcessDetail> oProcessDtls = new List<ProcessDetail>();
           // SystemError is what a rejected login reports; each item then overwrites it with its
           // own code.
           CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.SystemError;
           List<string> strLabelData = new List<string>();

           int iCount;

           try
           {
               oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

               processResponse.Token = createPersonalFolderRequest.Token;

               // A -1 result returns before the loop; finally still fills ProcessDetails.
               if ((int)oAccCtrl.ManageLogin(processResponse.Token, ref blnResult, true, CEnumerator.Modules.BizLogic,
                                               CEnumerator.SubModules.None, false) == -1)
               {
                   if (blnResult == true)
                       processResponse.Token = string.Empty;
                   moBaton.Messages.ProcessStatus = (int)eReturnCode;
                   return processResponse;
               }

               CTools oTools = new CTools(ref moBaton);

               // Get process status
               for (iCount = 0; iCount < createPersonalFolderRequest.personalfolder.Count; iCount++)
               {

                   //Process Id
                   moBaton.Messages.ProcessId = createPersonalFolderRequest.personalfolder[iCount].PROCESS_ID.Value;

                   // Create Personal Folder Services (Single )
                   eReturnCode = oCPersonalFolder.PersonalFolderCreate(createPersonalFolderRequest.personalfolder[iCount]);

                   // End

                   if (eReturnCode == CEnumerator.ReturnCode.Success || eReturnCode == CEnumerator.ReturnCode.AlreadyChild)
                   {
                       // ObjectInfo is created on the first reported item, so it stays null if
                       // nothing is reported.
                       if (processResponse.ObjectInfo == null)
                           processResponse.ObjectInfo = new List<ObjectInfo>();

                       // Three items returning Success, Failure and AlreadyChild give two
                       // ObjectInfo entries, for the first and third items, each with the
                       // FOLDER_ID read from its item after the call.
                       processResponse.ObjectInfo.Add(new ObjectInfo
                       {
                           ObjectId = Convert.ToInt32(createPersonalFolderRequest.personalfolder[iCount].personalFolderHeader.FOLDER_ID),
                           ProcessId = Convert.ToInt32(createPersonalFolderRequest.personalfolder[iCount].PROCESS_ID)
                       });

                   }
                   // Set for every item, reported or not, right after ProcessId was set for the
                   // same item.
                   moBaton.Messages.ProcessStatus = (int)eReturnCode;
               }

           }
           catch (Exception oEx)
           {

               // The raw exception message is added and Failure is recorded for the item whose
               // ProcessId was last set.
               moBaton.Messages.Add(oEx.Message);
               moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
           }
           finally
           {
               // Runs even after the early return for a rejected token.
               oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
               CTools oTools = new CTools(ref moBaton);

               PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);
               oCUtility.ManageScheduledProcess();
               // Process Details
               oTools.ExitHandler(null, ref oProcessDtls);
               // Filled after ExitHandler has returned.
               processResponse.ProcessDetails = oProcessDtls;



               oAccCtrl = null;
               oDiag = null;
               oCPersonalFolder = null;
               oProcessDtls = null;

           }
           return processResponse;
       }

        /// <summary>
        /// Updates one folder per item in list order; the only per-item result is the return code
        /// stored as ProcessStatus, and no ObjectInfo is produced. Login rejection and exceptions
        /// are handled as in PersonalFolderCreate.
        /// </summary>
        public ProcessResponse PersonalFolderUpdate(PersonalFolderUpdateRequest updatePersonalFolderRequest)
        {
            moBaton = new CBaton();
            bool blnResult = false;
            string strTransType = string.Empty;
            string strMessage = string.Empty;
            string strMessageCode = string.Empty;
            ProcessResponse processResponse = new ProcessResponse();
            CAccessControl oAccCtrl = new CAccessControl(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CPersonalFolder oCPersonalFolder = new PelvaNix.CPersonalFolder(ref moBaton);
            List<ProcessDetail> oProcessDtls = new List<ProcessDetail>();
            // Reported as the status if the login check fails; otherwise replaced by each item's
            // code.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.SystemError;
            List<string> strLabelData = new List<string>();

            int iCount;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                processResponse.Token = updatePersonalFolderRequest.Token;

                // A -1 result returns before any item is touched.
                if ((int)oAccCtrl.ManageLogin(processResponse.Token, ref blnResult, true, CEnumerator.Modules.BizLogic,
                                                CEnumerator.SubModules.None, false) == -1)
                {
                    if (blnResult == true)
                        processResponse.Token = string.Empty;
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    return processResponse;
                }

                CTools oTools = new CTools(ref moBaton);

                // Get process status
                for (iCount = 0; iCount < updatePersonalFolderRequest.personalfolder.Count; iCount++)
                {

                    //Process Id
                    moBaton.Messages.ProcessId = updatePersonalFolderRequest.personalfolder[iCount].PROCESS_ID.Value;

                    // Update Personal Folder Services (Single )
                    eReturnCode = oCPersonalFolder.PersonalFolderUpdate(updatePersonalFolderRequest.personalfolder[iCount]);

                    // End
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                }

            }
            catch (Exception oEx)
            {

                // A null item list or a null PROCESS_ID throws into this catch; items after the
                // failing one are not updated.
                moBaton.Messages.Add(oEx.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                CTools oTools = new CTools(ref moBaton);

                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);
                // Scheduled processing and ExitHandler run on every exit, in that order.
                oCUtility.ManageScheduledProcess();
                // Process Details
                oTools.ExitHandler(null, ref oProcessDtls);
                processResponse.ProcessDetails = oProcessDtls;



                oAccCtrl = null;
                oDiag = null;
                oCPersonalFolder = null;
                oProcessDtls = null;

            }
            return processResponse;
        }

        /// <summary>
        /// Removes one folder per item in list order through PersonalFolderDelete and records each
        /// return code as that item's status; only statuses and ProcessDetails come back.
        /// </summary>
        public ProcessResponse PersonalFolderDelete(PersonalFolderRemoveRequest deletePersonalFolderRequest)
        {
            moBaton = new CBaton();
            bool blnResult = false;
            string strTransType = string.Empty;
            string strMessage = string.Empty;
            string strMessageCode = string.Empty;
            ProcessResponse processResponse = new ProcessResponse();
            CAccessControl oAccCtrl = new CAccessControl(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CPersonalFolder oCPersonalFolder = new PelvaNix.CPersonalFolder(ref moBaton);
            List<ProcessDetail> oProcessDtls = new List<ProcessDetail>();
            // SystemError is reported for a rejected login; each item replaces it with its own
            // code.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.SystemError;
            List<string> strLabelData = new List<string>();

            int iCount;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                processResponse.Token = deletePersonalFolderRequest.Token;

                // A -1 from ManageLogin returns before any removal is attempted.
                if ((int)oAccCtrl.ManageLogin(processResponse.Token, ref blnResult, true, CEnumerator.Modules.BizLogic,
                                                CEnumerator.SubModules.None, false) == -1)
                {
                    if (blnResult == true)
                        processResponse.Token = string.Empty;
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    return processResponse;
                }

                CTools oTools = new CTools(ref moBaton);

                // Get process status
                for (iCount = 0; iCount < deletePersonalFolderRequest.personalfolder.Count; iCount++)
                {

                    //Process Id
                    moBaton.Messages.ProcessId = deletePersonalFolderRequest.personalfolder[iCount].PROCESS_ID.Value;

                    // Remove Personal Folder Services (Single )
                    eReturnCode = oCPersonalFolder.PersonalFolderDelete(deletePersonalFolderRequest.personalfolder[iCount]);

                    // End
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                }

            }
            catch (Exception oEx)
            {

                // An exception stops the batch: earlier items keep their recorded statuses and
                // later ones are not attempted.
                moBaton.Messages.Add(oEx.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                CTools oTools = new CTools(ref moBaton);

                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);
                // Runs on every exit, as in the other batch methods.
                oCUtility.ManageScheduledProcess();
                // Process Details
                oTools.ExitHandler(null, ref oProcessDtls);
                processResponse.ProcessDetails = oProcessDtls;



                oAccCtrl = null;
                oDiag = null;
                oCPersonalFolder = null;
                oProcessDtls = null;

            }
            return processResponse;
        }

        /// <summary>
        /// Links objects to personal folders, one business call per item in list order; each item's
        /// code becomes its ProcessStatus and no ObjectInfo is returned.
        /// </summary>
        public ProcessResponse PersonalFolderObjectLink(PersonalFolderCreateLinkeRequest objectLinkPersonalFolderRequest)
        {
            moBaton = new CBaton();
            bool blnResult = false;
            string strTransType = string.Empty;
            string strMessage = string.Empty;
            string strMessageCode = string.Empty;
            ProcessResponse processResponse = new ProcessResponse();
            CAccessControl oAccCtrl = new CAccessControl(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CPersonalFolder oCPersonalFolder = new PelvaNix.CPersonalFolder(ref moBaton);
            List<ProcessDetail> oProcessDtls = new List<ProcessDetail>();
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.SystemError;
            List<string> strLabelData = new List<string>();

            int iCount;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                processResponse.Token = objectLinkPersonalFolderRequest.Token;

                // A -1 result returns early with SystemError as the status.
                if ((int)oAccCtrl.ManageLogin(processResponse.Token, ref blnResult, true, CEnumerator.Modules.BizLogic,
                                                CEnumerator.SubModules.None, false) == -1)
                {
                    if (blnResult == true)
                        processResponse.Token = string.Empty;
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    return processResponse;
                }

                CTools oTools = new CTools(ref moBaton);

                // Get process status
                for (iCount = 0; iCount < objectLinkPersonalFolderRequest.personalfolder.Count; iCount++)
                {

                    //Process Id
                    moBaton.Messages.ProcessId = objectLinkPersonalFolderRequest.personalfolder[iCount].PROCESS_ID.Value;

                    // ObjectLink Personal Folder Services (Single )
                    eReturnCode = oCPersonalFolder.PersonalFolderObjectLink(objectLinkPersonalFolderRequest.personalfolder[iCount]);

                    // End
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                }

            }
            catch (Exception oEx)
            {

                // The raw exception text is recorded, with Failure on the item that was running.
                moBaton.Messages.Add(oEx.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                CTools oTools = new CTools(ref moBaton);

                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);
                oCUtility.ManageScheduledProcess();
                // Process Details
                oTools.ExitHandler(null, ref oProcessDtls);
                processResponse.ProcessDetails = oProcessDtls;



                oAccCtrl = null;
                oDiag = null;
                oCPersonalFolder = null;
                oProcessDtls = null;

            }
            return processResponse;
        }

        /// <summary>
        /// Removes object links from personal folders, one business call per item in list order;
        /// the statuses are the only per-item result.
        /// </summary>
        public ProcessResponse PersonalFolderObjectDeLink(PersonalFolderRemoveLinkRequest removeLinkPersonalFolderRequest)
        {
            moBaton = new CBaton();
            bool blnResult = false;
            string strTransType = string.Empty;
            string strMessage = string.Empty;
            string strMessageCode = string.Empty;
            ProcessResponse processResponse = new ProcessResponse();
            CAccessControl oAccCtrl = new CAccessControl(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CPersonalFolder oCPersonalFolder = new PelvaNix.CPersonalFolder(ref moBaton);
            List<ProcessDetail> oProcessDtls = new List<ProcessDetail>();
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.SystemError;
            List<string> strLabelData = new List<string>();

            int iCount;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                processResponse.Token = removeLinkPersonalFolderRequest.Token;

                // A rejected token returns before any item, with SystemError as the status.
                if ((int)oAccCtrl.ManageLogin(processResponse.Token, ref blnResult, true, CEnumerator.Modules.BizLogic,
                                                CEnumerator.SubModules.None, false) == -1)
                {
                    if (blnResult == true)
                        processResponse.Token = string.Empty;
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    return processResponse;
                }

                CTools oTools = new CTools(ref moBaton);

                // Get process status
                for (iCount = 0; iCount < removeLinkPersonalFolderRequest.personalfolder.Count; iCount++)
                {

                    //Process Id
                    moBaton.Messages.ProcessId = removeLinkPersonalFolderRequest.personalfolder[iCount].PROCESS_ID.Value;

                    // ObjectDeLink Personal Folder Services (Single )
                    eReturnCode = oCPersonalFolder.PersonalFolderObjectDeLink(removeLinkPersonalFolderRequest.personalfolder[iCount]);

                    // End
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                }

            }
            catch (Exception oEx)
            {

                // The exception ends the loop; items not yet reached are not delinked.
                moBaton.Messages.Add(oEx.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                CTools oTools = new CTools(ref moBaton);

                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);
                oCUtility.ManageScheduledProcess();
                // Process Details
                oTools.ExitHandler(null, ref oProcessDtls);
                processResponse.ProcessDetails = oProcessDtls;



                oAccCtrl = null;
                oDiag = null;
                oCPersonalFolder = null;
                oProcessDtls = null;

            }
            return processResponse;
        }


        /// <summary>
        /// Copies folders one item at a time and reports each Success or AlreadyChild as an
        /// ObjectInfo whose ObjectId is the id returned through ilinkId. Other outcomes give no
        /// ObjectInfo. Rejection and exceptions follow PersonalFolderCreate.
        /// </summary>
        public ProcessResponse PersonalFolderCopy(PersonalFolderCopyRequest copyPersonalFolderRequest)
        {
            moBaton = new CBaton();
            bool blnResult = false;
            string strTransType = string.Empty;
            string strMessage = string.Empty;
            string strMessageCode = string.Empty;
            ProcessResponse processResponse = new ProcessResponse();
            CAccessControl oAccCtrl = new CAccessControl(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CPersonalFolder oCPersonalFolder = new PelvaNix.CPersonalFolder(ref moBaton);
            List<ProcessDetail> oProcessDtls = new List<ProcessDetail>();
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.SystemError;
            List<string> strLabelData = new List<string>();

            int iCount;
            // Ref output of each copy call; reset to -1 before every item.
            int ilinkId = -1;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                processResponse.Token = copyPersonalFolderRequest.Token;

                if ((int)oAccCtrl.ManageLogin(processResponse.Token, ref blnResult, true, CEnumerator.Modules.BizLogic,
                                                CEnumerator.SubModules.None, false) == -1)
                {
                    if (blnResult == true)
                        processResponse.Token = string.Empty;
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    return processResponse;
                }

                CTools oTools = new CTools(ref moBaton);

                // Get process status
                for (iCount = 0; iCount < copyPersonalFolderRequest.personalfolder.Count; iCount++)
                {
                    // Without this reset a copy that does not set ilinkId would report the
                    // previous item's id; with it, such an item reports -1.
                    ilinkId = -1;
                    //Process Id
                    moBaton.Messages.ProcessId = copyPersonalFolderRequest.personalfolder[iCount].PROCESS_ID.Value;

                    // Copy Personal Folder Services (Single )
                    eReturnCode = oCPersonalFolder.PersonalFolderCopy(copyPersonalFolderRequest.personalfolder[iCount], ref ilinkId);

                    // End
                    if((eReturnCode == CEnumerator.ReturnCode.Success) || (eReturnCode == CEnumerator.ReturnCode.AlreadyChild))
                    {
                        // Created on the first reported copy, so it stays null when none is
                        // reported.
                        if (processResponse.ObjectInfo == null)
                            processResponse.ObjectInfo = new List<ObjectInfo>();

                        // ObjectId is ilinkId, not a value from the request item, so the caller
                        // receives the id the copy call handed back.
                        processResponse.ObjectInfo.Add(new ObjectInfo
                        {
                            ObjectId = ilinkId,
                            ProcessId = Convert.ToInt32(copyPersonalFolderRequest.personalfolder[iCount].PROCESS_ID)
                        });

                    }
                    // Each item's status is set whether or not it was reported.
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                }

            }
            catch (Exception oEx)
            {

                moBaton.Messages.Add(oEx.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                CTools oTools = new CTools(ref moBaton);

                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);
                oCUtility.ManageScheduledProcess();
                // Process Details
                oTools.ExitHandler(null, ref oProcessDtls);
                processResponse.ProcessDetails = oProcessDtls;



                oAccCtrl = null;
                oDiag = null;
                oCPersonalFolder = null;
                oProcessDtls = null;

            }
            return processResponse;
        }

        /// <summary>
        /// Publishes folders item by item, passing the request-wide extentToChild flag to every
        /// call, so one setting applies to the whole batch. Each item's return code becomes its
        /// status; no ObjectInfo is returned.
        /// </summary>
        public ProcessResponse PersonalFoldePublish(PersonalFolderPublishRequest publishPersonalFolderRequest)
        {
            moBaton = new CBaton();
            bool blnResult = false;
            string strTransType = string.Empty;
            string strMessage = string.Empty;
            string strMessageCode = string.Empty;
            ProcessResponse processResponse = new ProcessResponse();
            CAccessControl oAccCtrl = new CAccessControl(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CPersonalFolder oCPersonalFolder = new PelvaNix.CPersonalFolder(ref moBaton);
            List<ProcessDetail> oProcessDtls = new List<ProcessDetail>();
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.SystemError;
            List<string> strLabelData = new List<string>();

            int iCount;
            // Taken from extentToChild once per request and passed unchanged to every item.
            bool blnExtentToChild = false;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                processResponse.Token = publishPersonalFolderRequest.Token;

                if ((int)oAccCtrl.ManageLogin(processResponse.Token, ref blnResult, true, CEnumerator.Modules.BizLogic,
                                                CEnumerator.SubModules.None, false) == -1)
                {
                    if (blnResult == true)
                        processResponse.Token = string.Empty;
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    return processResponse;
                }

                CTools oTools = new CTools(ref moBaton);
                // Only an explicit true sets the flag; any other value leaves it false.
                if (publishPersonalFolderRequest.extentToChild == true)
                {
                    blnExtentToChild = true;
                }
                else
                {
                    blnExtentToChild = false;
                }

                // Get process status
                for (iCount = 0; iCount < publishPersonalFolderRequest.personalfolder.Count; iCount++)
                {

                    //Process Id
                    moBaton.Messages.ProcessId = publishPersonalFolderRequest.personalfolder[iCount].PROCESS_ID.Value;

                    // Update Personal Folder Publish Services (Single )
                    eReturnCode = oCPersonalFolder.PersonalFoldePublish(publishPersonalFolderRequest.personalfolder[iCount], blnExtentToChild);

                    // End
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                }

            }
            catch (Exception oEx)
            {

                // Failure is recorded for the item that was running, and later items are not
                // published.
                moBaton.Messages.Add(oEx.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                CTools oTools = new CTools(ref moBaton);

                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);
                oCUtility.ManageScheduledProcess();
                // Process Details
                oTools.ExitHandler(null, ref oProcessDtls);
                processResponse.ProcessDetails = oProcessDtls;



                oAccCtrl = null;
                oDiag = null;
                oCPersonalFolder = null;
                oProcessDtls = null;

            }
            return processResponse;
        }

        /// <summary>
        /// Counterpart of PersonalFoldePublish that calls PersonalFolderUnPublish, with the same
        /// request-wide extentToChild flag for every item and only statuses as results.
        /// </summary>
        public ProcessResponse PersonalFolderUnPublish(PersonalFolderUnPublishRequest unPublishPersonalFolderRequest)
        {
            moBaton = new CBaton();
            bool blnResult = false;
            string strTransType = string.Empty;
            string strMessage = string.Empty;
            string strMessageCode = string.Empty;
            ProcessResponse processResponse = new ProcessResponse();
            CAccessControl oAccCtrl = new CAccessControl(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CPersonalFolder oCPersonalFolder = new PelvaNix.CPersonalFolder(ref moBaton);
            List<ProcessDetail> oProcessDtls = new List<ProcessDetail>();
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.SystemError;
            List<string> strLabelData = new List<string>();

            int iCount;
            // Read once from the request and applied to every item.
            bool blnExtentToChild = false;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                processResponse.Token = unPublishPersonalFolderRequest.Token;

                if ((int)oAccCtrl.ManageLogin(processResponse.Token, ref blnResult, true, CEnumerator.Modules.BizLogic,
                                                CEnumerator.SubModules.None, false) == -1)
                {
                    if (blnResult == true)
                        processResponse.Token = string.Empty;
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    return processResponse;
                }

                CTools oTools = new CTools(ref moBaton);
                // Anything other than true leaves the flag false.
                if (unPublishPersonalFolderRequest.extentToChild == true)
                {
                    blnExtentToChild = true;
                }
                else
                {
                    blnExtentToChild = false;
                }

                // Get process status
                for (iCount = 0; iCount < unPublishPersonalFolderRequest.personalfolder.Count; iCount++)
                {

                    //Process Id
                    moBaton.Messages.ProcessId = unPublishPersonalFolderRequest.personalfolder[iCount].PROCESS_ID.Value;

                    // UnPublish Personal Folder Services (Single )
                    eReturnCode = oCPersonalFolder.PersonalFolderUnPublish(unPublishPersonalFolderRequest.personalfolder[iCount], blnExtentToChild);

                    // End
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                }

            }
            catch (Exception oEx)
            {

                // The exception ends the batch with Failure on the current item.
                moBaton.Messages.Add(oEx.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                CTools oTools = new CTools(ref moBaton);

                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);
                oCUtility.ManageScheduledProcess();
                // Process Details
                oTools.ExitHandler(null, ref oProcessDtls);
                processResponse.ProcessDetails = oProcessDtls;



                oAccCtrl = null;
                oDiag = null;
                oCPersonalFolder = null;
                oProcessDtls = null;

            }
            return processResponse;
        }


        /// <summary>
        /// Creates a folder tree from a flat list: an item with neither parent id nor PARENT_SL_NO
        /// goes under parent id 16, and an item with a PARENT_SL_NO goes under the folder created
        /// earlier for the item with that SL_NO. When BULK_OPERATION_ID is above zero, progress is
        /// written through UpdateBulkOperation: the total before the loop, a running count after
        /// each item and an overall status at the end. Success and AlreadyChild items come back as
        /// ObjectInfo.
        /// </summary>
        public ProcessResponse PersonalFolderBulkImport(PersonalFolderBulkImportRequest PersonalFolderBulkImportRequest)
        {
            moBaton = new CBaton();
            bool blnResult = false;
            string strTransType = string.Empty;
            string strMessage = string.Empty;
            string strMessageCode = string.Empty;
            ProcessResponse objPersonalFolderReponse = new ProcessResponse();
            CAccessControl oAccCtrl = new CAccessControl(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CPersonalFolder oCPersonalFolder = new PelvaNix.CPersonalFolder(ref moBaton);
            List<ProcessDetail> oProcessDtls = new List<ProcessDetail>();
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.SystemError;
            List<string> strLabelData = new List<string>();

            int i;
            // Stays -1 when the request has no BULK_OPERATION_ID, which turns off every progress
            // update below; only values above zero enable them.
            int iBulkOpId = -1;
            // Number of items in the request, written as TOTAL_COUNT and compared with the success
            // count at the end.
            int iTotalProcessCount;
            int iTotalSuccessProcessCount;
            int iBulkOperationStatus;
            DataSet ods = null;
            DataRow odr = null;
            PelvaNix.CUtility oCUtility = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                objPersonalFolderReponse.Token = PersonalFolderBulkImportRequest.Token;

                CTools oTools = new CTools(ref moBaton);
                // Created before the login check because the progress updates inside the try use
                // it; finally replaces it with a new instance.
                oCUtility = new PelvaNix.CUtility(ref moBaton);

                if ((int)oAccCtrl.ManageLogin(objPersonalFolderReponse.Token, ref blnResult, true, CEnumerator.Modules.BizLogic,
                                                CEnumerator.SubModules.None, false) == -1)
                {
                    if (blnResult == true)
                        objPersonalFolderReponse.Token = string.Empty;
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    return objPersonalFolderReponse;
                }

                // A null item list returns early with message 2 of the PersonalFolder module and
                // the SystemError status; an empty list passes this check and runs no items.
                if(PersonalFolderBulkImportRequest.personalfolder == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, 2, null, (int)CEnumerator.MessageType.Error), "", -1, -1, "", (int)CEnumerator.MessageCondition.Intermediate, null, CEnumerator.MessageType.Error);
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    return objPersonalFolderReponse;
                }

                // A null BULK_OPERATION_ID leaves iBulkOpId at -1, so no progress rows are
                // written.
                if (PersonalFolderBulkImportRequest.BULK_OPERATION_ID != null)
                    iBulkOpId = PersonalFolderBulkImportRequest.BULK_OPERATION_ID.Value;

                iTotalProcessCount = PersonalFolderBulkImportRequest.personalfolder.Count;

                // Before any item runs, the total item count is written for this bulk operation.
                if (iBulkOpId > 0)
                {
                    ods = new DataSet();
                    // Each update uses a fresh schema DataSet from GetSchemaBulkOperation and
                    // sends one INPUT_MAIN row in which only the columns set here have values; the
                    // row's PROCESS_ID is 1 in every update.
                    ods = oCUtility.GetSchemaBulkOperation();

                    odr = ods.Tables["INPUT_MAIN"].NewRow();
                    odr["PROCESS_ID"] = 1;
                    odr["BULK_OPERATION_ID"] = iBulkOpId;
                    odr["TOTAL_COUNT"] = iTotalProcessCount;
                    ods.Tables["INPUT_MAIN"].Rows.Add(odr);
                    oCUtility.UpdateBulkOperation(ods);
                }
                List<PersonalFolder> lstPersonalFolder = new List<PersonalFolder>();
                var model = PersonalFolderBulkImportRequest.personalfolder.OrderBy(x => x.personalFolderHeader.SL_NO).ToList();
                // Get process status
                for (i = 0; i < PersonalFolderBulkImportRequest.personalfolder.Count; i++)
                {
                    //Process Id
                    moBaton.Messages.ProcessId = PersonalFolderBulkImportRequest.personalfolder[i].PROCESS_ID.Value;

                    // An item with neither PARENT_FOLDER_ID nor PARENT_SL_NO gets the fixed parent
                    // id 16; an item with a PARENT_SL_NO keeps a null parent id until an earlier
                    // item with that SL_NO has been created.
                    if (PersonalFolderBulkImportRequest.personalfolder[i].personalFolderHeader.PARENT_FOLDER_ID == null)
                    {
                        if (PersonalFolderBulkImportRequest.personalfolder[i].personalFolderHeader.PARENT_SL_NO == null)
                        {
                            // Written into the request item itself, so PersonalFolderCreate and
                            // the caller's request object both see the value.
                            PersonalFolderBulkImportRequest.personalfolder[i].personalFolderHeader.PARENT_FOLDER_ID = 16;
                        }
                    }

                    // Reset per item so an item skipped below reports SystemError rather than the
                    // previous item's code.
                    eReturnCode = CEnumerator.ReturnCode.SystemError;
                    // Still null only when the item names a PARENT_SL_NO whose folder has not been
                    // created, because that parent comes later in the list, failed or matches no
                    // item; such an item is not created.
                    if (PersonalFolderBulkImportRequest.personalfolder[i].personalFolderHeader.PARENT_FOLDER_ID != null)
                    {
                        // Create Personal Folder Services (Single )
                        eReturnCode = oCPersonalFolder.PersonalFolderCreate(PersonalFolderBulkImportRequest.personalfolder[i]);
                    }                    

                    // End

                    if (eReturnCode == CEnumerator.ReturnCode.Success || eReturnCode == CEnumerator.ReturnCode.AlreadyChild)
                    {
                        // Created on the first reported item, so it stays null if every item fails
                        // or is skipped.
                        if (objPersonalFolderReponse.ObjectInfo == null)
                            objPersonalFolderReponse.ObjectInfo = new List<ObjectInfo>();

                        // ObjectId is the item's FOLDER_ID read after the create call.
                        objPersonalFolderReponse.ObjectInfo.Add(new ObjectInfo
                        {
                            ObjectId = Convert.ToInt32(PersonalFolderBulkImportRequest.personalfolder[i].personalFolderHeader.FOLDER_ID),
                            ProcessId = Convert.ToInt32(PersonalFolderBulkImportRequest.personalfolder[i].PROCESS_ID)
                        });

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        // Hands this item's FOLDER_ID to its children: every item whose
                        // PARENT_SL_NO equals this SL_NO gets it as PARENT_FOLDER_ID, even one
                        // that already had a parent id. The assignment sits inside Select and
                        // ToList forces it to run; the list itself is not used. If item A with
                        // SL_NO 1 is created as folder 500, each item with PARENT_SL_NO 1 gets
                        // parent 500 and can be created when the loop reaches it, provided it
                        // comes after A.
                        var ent = PersonalFolderBulkImportRequest.personalfolder.Where(x => x.personalFolderHeader.PARENT_SL_NO == PersonalFolderBulkImportRequest.personalfolder[i].personalFolderHeader.SL_NO).Select(y => y.personalFolderHeader.PARENT_FOLDER_ID =
                                                                        PersonalFolderBulkImportRequest.personalfolder[i].personalFolderHeader.FOLDER_ID).ToList();
                    }
                    else
                    {
                        // Failed and skipped items still get a status, and their children keep a
                        // null PARENT_FOLDER_ID, so they are skipped in turn.
                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    }

                    if (iBulkOpId > 0)
                    {
                        ods = new DataSet();
                        ods = oCUtility.GetSchemaBulkOperation();

                        odr = ods.Tables["INPUT_MAIN"].NewRow();
                        odr["PROCESS_ID"] = 1;
                        odr["BULK_OPERATION_ID"] = iBulkOpId;
                        // Running count written after every item, whatever its outcome; the third
                        // item writes 3.
                        odr["PROCESS_COUNT"] = i + 1; 
                        ods.Tables["INPUT_MAIN"].Rows.Add(odr);
                        oCUtility.UpdateBulkOperation(ods);
                    }

                }

                // The final status compares successes with the total. With 5 items, 5
                // ResponseProcessStatus entries of -1 give -1, 2 give -3 and 0 give 1.
                if (iBulkOpId > 0)
                {
                    // Counts the baton's recorded statuses rather than eReturnCode, so it depends
                    // on the per-item ProcessStatus writes made in the loop.
                    iTotalSuccessProcessCount = moBaton.Messages.ResponseProcessStatus.Where(x => x.Value == -1).Count();
                    if (iTotalSuccessProcessCount > 0)
                    {
                        if (iTotalSuccessProcessCount == iTotalProcessCount)
                        {
                            iBulkOperationStatus = -1; //All Success
                        }
                        else
                        {
                            iBulkOperationStatus = -3; // partialy success
                        }
                    }
                    else
                    {
                        iBulkOperationStatus = 1; //All Fail
                    }

                    // Sent only when the loop finishes; an exception in the loop goes to the catch
                    // and this final status row is not written.
                    ods = new DataSet();
                    ods = oCUtility.GetSchemaBulkOperation();

                    odr = ods.Tables["INPUT_MAIN"].NewRow();
                    odr["PROCESS_ID"] = 1;
                    odr["BULK_OPERATION_ID"] = iBulkOpId;
                    odr["PROCESS_STATUS"] = iBulkOperationStatus;
                    ods.Tables["INPUT_MAIN"].Rows.Add(odr);
                    oCUtility.UpdateBulkOperation(ods);
                }

            }
            catch (Exception oEx)
            {

                // The raw exception text is recorded and Failure is set for the item that was
                // current; no final bulk status is written on this path.
                moBaton.Messages.Add(oEx.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                CTools oTools = new CTools(ref moBaton);

                // Replaces the CUtility from the try with a new one on the same baton before
                // scheduled processing.
                oCUtility = new PelvaNix.CUtility(ref moBaton);
                oCUtility.ManageScheduledProcess();
                // Process Details
                oTools.ExitHandler(null, ref oProcessDtls);
                objPersonalFolderReponse.ProcessDetails = oProcessDtls;



                oAccCtrl = null;
                oDiag = null;
                oCPersonalFolder = null;
                oProcessDtls = null;
                ods = null;

            }
            return objPersonalFolderReponse;
        }

        /// <summary>
        /// Runs ValidatePublishPersonalFolder on each item in list order and records each return
        /// code as that item's status. The request's extentToChild field is not read here, although
        /// the request type carries it.
        /// </summary>
        public ProcessResponse ValidatePersonalFolderPublish(PersonalFolderPublishRequest publishPersonalFolderRequest)
        {
            moBaton = new CBaton();
            bool blnResult = false;
            string strTransType = string.Empty;
            string strMessage = string.Empty;
            string strMessageCode = string.Empty;
            ProcessResponse objPersonalFolderReponse = new ProcessResponse();
            CAccessControl oAccCtrl = new CAccessControl(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CPersonalFolder oCPersonalFolder = new PelvaNix.CPersonalFolder(ref moBaton);
            List<ProcessDetail> oProcessDtls = new List<ProcessDetail>();
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.SystemError;
            List<string> strLabelData = new List<string>();

            int iCount;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                objPersonalFolderReponse.Token = publishPersonalFolderRequest.Token;

                // A rejected token returns before any item with SystemError as the status.
                if ((int)oAccCtrl.ManageLogin(objPersonalFolderReponse.Token, ref blnResult, true, CEnumerator.Modules.BizLogic,
                                                CEnumerator.SubModules.None, false) == -1)
                {
                    if (blnResult == true)
                        objPersonalFolderReponse.Token = string.Empty;
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    return objPersonalFolderReponse;
                }

                CTools oTools = new CTools(ref moBaton);

                // Get process status
                for (iCount = 0; iCount < publishPersonalFolderRequest.personalfolder.Count; iCount++)
                {

                    //Process Id
                    moBaton.Messages.ProcessId = publishPersonalFolderRequest.personalfolder[iCount].PROCESS_ID.Value;

                    // Validate Personal Folder Publish Services (Single )
                    eReturnCode = oCPersonalFolder.ValidatePublishPersonalFolder(publishPersonalFolderRequest.personalfolder[iCount]);

                    // End
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                }

            }
            catch (Exception oEx)
            {

                // Failure is recorded for the item being validated, and later items are not
                // validated.
                moBaton.Messages.Add(oEx.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                CTools oTools = new CTools(ref moBaton);

                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);
                oCUtility.ManageScheduledProcess();
                // Process Details
                oTools.ExitHandler(null, ref oProcessDtls);
                objPersonalFolderReponse.ProcessDetails = oProcessDtls;



                oAccCtrl = null;
                oDiag = null;
                oCPersonalFolder = null;
                oProcessDtls = null;

            }
            return objPersonalFolderReponse;
        }


        /// <summary>
        /// Checks each copy item with ValidateCopyPersonalFolder and reports only statuses; unlike
        /// PersonalFolderCopy it uses no ilinkId and returns no ObjectInfo.
        /// </summary>
        public ProcessResponse ValidatePersonalFolderCopy(PersonalFolderCopyRequest copyPersonalFolderRequest)
        {
            moBaton = new CBaton();
            bool blnResult = false;
            string strTransType = string.Empty;
            string strMessage = string.Empty;
            string strMessageCode = string.Empty;
            ProcessResponse objPersonalFolderReponse = new ProcessResponse();
            CAccessControl oAccCtrl = new CAccessControl(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CPersonalFolder oCPersonalFolder = new PelvaNix.CPersonalFolder(ref moBaton);
            List<ProcessDetail> oProcessDtls = new List<ProcessDetail>();
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.SystemError;
            List<string> strLabelData = new List<string>();

            int iCount;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                objPersonalFolderReponse.Token = copyPersonalFolderRequest.Token;

                // A -1 from ManageLogin ends the call before validation starts.
                if ((int)oAccCtrl.ManageLogin(objPersonalFolderReponse.Token, ref blnResult, true, CEnumerator.Modules.BizLogic,
                                                CEnumerator.SubModules.None, false) == -1)
                {
                    if (blnResult == true)
                        objPersonalFolderReponse.Token = string.Empty;
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    return objPersonalFolderReponse;
                }

                CTools oTools = new CTools(ref moBaton);

                // Get process status
                for (iCount = 0; iCount < copyPersonalFolderRequest.personalfolder.Count; iCount++)
                {
                    //Process Id
                    moBaton.Messages.ProcessId = copyPersonalFolderRequest.personalfolder[iCount].PROCESS_ID.Value;

                    // Validate Personal Folder Copy Services (Single )
                    eReturnCode = oCPersonalFolder.ValidateCopyPersonalFolder(copyPersonalFolderRequest.personalfolder[iCount]);

                    // End
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                }

            }
            catch (Exception oEx)
            {

                // The exception message is recorded and the remaining items are not checked.
                moBaton.Messages.Add(oEx.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                CTools oTools = new CTools(ref moBaton);

                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);
                oCUtility.ManageScheduledProcess();
                // Process Details
                oTools.ExitHandler(null, ref oProcessDtls);
                objPersonalFolderReponse.ProcessDetails = oProcessDtls;



                oAccCtrl = null;
                oDiag = null;
                oCPersonalFolder = null;
                oProcessDtls = null;

            }
            return objPersonalFolderReponse;
        }

        /// <summary>
        /// Links custom characteristics to folders per item through the business layer's
        /// PersonalFolderLinkCustomCharacteristic; each return code becomes that item's status.
        /// </summary>
        public ProcessResponse PersonalFolderLinkCustomCharacteristic(PersonalFolderLinkCustomCharacteristicRequest linkPersonalFolderCustomCharRequest)
        {
            moBaton = new CBaton();
            bool blnResult = false;
            string strTransType = string.Empty;
            string strMessage = string.Empty;
            string strMessageCode = string.Empty;
            ProcessResponse processResponse = new ProcessResponse();
            CAccessControl oAccCtrl = new CAccessControl(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CPersonalFolder oCPersonalFolder = new PelvaNix.CPersonalFolder(ref moBaton);
            List<ProcessDetail> oProcessDtls = new List<ProcessDetail>();
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.SystemError;
            List<string> strLabelData = new List<string>();

            int iCount;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                processResponse.Token = linkPersonalFolderCustomCharRequest.Token;

                // A rejected token returns with SystemError before any item runs.
                if ((int)oAccCtrl.ManageLogin(processResponse.Token, ref blnResult, true, CEnumerator.Modules.BizLogic,
                                                CEnumerator.SubModules.None, false) == -1)
                {
                    if (blnResult == true)
                        processResponse.Token = string.Empty;
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    return processResponse;
                }

                CTools oTools = new CTools(ref moBaton);

                // Get process status
                for (iCount = 0; iCount < linkPersonalFolderCustomCharRequest.personalfolder.Count; iCount++)
                {

                    //Process Id
                    moBaton.Messages.ProcessId = linkPersonalFolderCustomCharRequest.personalfolder[iCount].PROCESS_ID.Value;

                    // Link Personal Folder Custom Characteristic Services (Single )
                    eReturnCode = oCPersonalFolder.PersonalFolderLinkCustomCharacteristic(linkPersonalFolderCustomCharRequest.personalfolder[iCount]);

                    // End
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                }

            }
            catch (Exception oEx)
            {

                // The batch ends here on an exception, with Failure on the current item.
                moBaton.Messages.Add(oEx.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                CTools oTools = new CTools(ref moBaton);

                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);
                oCUtility.ManageScheduledProcess();
                // Process Details
                oTools.ExitHandler(null, ref oProcessDtls);
                processResponse.ProcessDetails = oProcessDtls;



                oAccCtrl = null;
                oDiag = null;
                oCPersonalFolder = null;
                oProcessDtls = null;

            }
            return processResponse;
        }

        /// <summary>
        /// Removes custom-characteristic links per item through
        /// PersonalFolderDeLinkCustomCharacteristic; statuses are the only per-item result.
        /// </summary>
        public ProcessResponse PersonalFolderDeLinkCustomCharacteristic(PersonalFolderDeLinkCustomCharacteristicRequest deLinkPersonalFolderCustomCharRequest)
        {
            moBaton = new CBaton();
            bool blnResult = false;
            string strTransType = string.Empty;
            string strMessage = string.Empty;
            string strMessageCode = string.Empty;
            ProcessResponse processResponse = new ProcessResponse();
            CAccessControl oAccCtrl = new CAccessControl(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CPersonalFolder oCPersonalFolder = new PelvaNix.CPersonalFolder(ref moBaton);
            List<ProcessDetail> oProcessDtls = new List<ProcessDetail>();
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.SystemError;
            List<string> strLabelData = new List<string>();

            int iCount;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                processResponse.Token = deLinkPersonalFolderCustomCharRequest.Token;

                // A -1 result returns early, with finally still collecting process details.
                if ((int)oAccCtrl.ManageLogin(processResponse.Token, ref blnResult, true, CEnumerator.Modules.BizLogic,
                                                CEnumerator.SubModules.None, false) == -1)
                {
                    if (blnResult == true)
                        processResponse.Token = string.Empty;
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    return processResponse;
                }

                CTools oTools = new CTools(ref moBaton);

                // Get process status
                for (iCount = 0; iCount < deLinkPersonalFolderCustomCharRequest.personalfolder.Count; iCount++)
                {

                    //Process Id
                    moBaton.Messages.ProcessId = deLinkPersonalFolderCustomCharRequest.personalfolder[iCount].PROCESS_ID.Value;

                    // DeLink Personal Folder Custom Characteristic Services (Single )
                    eReturnCode = oCPersonalFolder.PersonalFolderDeLinkCustomCharacteristic(deLinkPersonalFolderCustomCharRequest.personalfolder[iCount]);

                    // End
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                }

            }
            catch (Exception oEx)
            {

                // Failure for the current item; later items are not processed.
                moBaton.Messages.Add(oEx.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                CTools oTools = new CTools(ref moBaton);

                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);
                oCUtility.ManageScheduledProcess();
                // Process Details
                oTools.ExitHandler(null, ref oProcessDtls);
                processResponse.ProcessDetails = oProcessDtls;



                oAccCtrl = null;
                oDiag = null;
                oCPersonalFolder = null;
                oProcessDtls = null;

            }
            return processResponse;
        }

        /// <summary>
        /// Hides folders one item at a time through PersonalFolderHide, recording each item's
        /// return code as its status.
        /// </summary>
        public ProcessResponse PersonalFolderHide(PersonalFolderHideRequest personalFolderHide)
        {
            moBaton = new CBaton();
            bool blnResult = false;
            string strTransType = string.Empty;
            string strMessage = string.Empty;
            string strMessageCode = string.Empty;
            ProcessResponse processResponse = new ProcessResponse();
            CAccessControl oAccCtrl = new CAccessControl(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CPersonalFolder oCPersonalFolder = new PelvaNix.CPersonalFolder(ref moBaton);
            List<ProcessDetail> oProcessDtls = new List<ProcessDetail>();
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.SystemError;
            List<string> strLabelData = new List<string>();

            int iCount;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                processResponse.Token = personalFolderHide.Token;

                // A rejected token returns before any folder is hidden.
                if ((int)oAccCtrl.ManageLogin(processResponse.Token, ref blnResult, true, CEnumerator.Modules.BizLogic,
                                                CEnumerator.SubModules.None, false) == -1)
                {
                    if (blnResult == true)
                        processResponse.Token = string.Empty;
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    return processResponse;
                }

                CTools oTools = new CTools(ref moBaton);

                // Get process status
                for (iCount = 0; iCount < personalFolderHide.personalfolder.Count; iCount++)
                {

                    //Process Id
                    moBaton.Messages.ProcessId = personalFolderHide.personalfolder[iCount].PROCESS_ID.Value;

                    // Hide Personal Folder Services (Single )
                    eReturnCode = oCPersonalFolder.PersonalFolderHide(personalFolderHide.personalfolder[iCount]);

                    // End
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                }

            }
            catch (Exception oEx)
            {

                // The raw exception text is recorded and the loop stops.
                moBaton.Messages.Add(oEx.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                CTools oTools = new CTools(ref moBaton);

                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);
                oCUtility.ManageScheduledProcess();
                // Process Details
                oTools.ExitHandler(null, ref oProcessDtls);
                processResponse.ProcessDetails = oProcessDtls;



                oAccCtrl = null;
                oDiag = null;
                oCPersonalFolder = null;
                oProcessDtls = null;

            }
            return processResponse;
        }

        /// <summary>
        /// Counterpart of PersonalFolderHide that calls PersonalFolderUnHide per item and returns
        /// only statuses.
        /// </summary>
        public ProcessResponse PersonalFolderUnHide(PersonalFolderUnHideRequest personalFolderUnHide)
        {
            moBaton = new CBaton();
            bool blnResult = false;
            string strTransType = string.Empty;
            string strMessage = string.Empty;
            string strMessageCode = string.Empty;
            ProcessResponse processResponse = new ProcessResponse();
            CAccessControl oAccCtrl = new CAccessControl(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CPersonalFolder oCPersonalFolder = new PelvaNix.CPersonalFolder(ref moBaton);
            List<ProcessDetail> oProcessDtls = new List<ProcessDetail>();
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.SystemError;
            List<string> strLabelData = new List<string>();

            int iCount;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                processResponse.Token = personalFolderUnHide.Token;

                // Login rejection returns with SystemError before the loop.
                if ((int)oAccCtrl.ManageLogin(processResponse.Token, ref blnResult, true, CEnumerator.Modules.BizLogic,
                                                CEnumerator.SubModules.None, false) == -1)
                {
                    if (blnResult == true)
                        processResponse.Token = string.Empty;
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    return processResponse;
                }

                CTools oTools = new CTools(ref moBaton);

                // Get process status
                for (iCount = 0; iCount < personalFolderUnHide.personalfolder.Count; iCount++)
                {

                    //Process Id
                    moBaton.Messages.ProcessId = personalFolderUnHide.personalfolder[iCount].PROCESS_ID.Value;

                    // UnHide Personal Folder Services (Single )
                    eReturnCode = oCPersonalFolder.PersonalFolderUnHide(personalFolderUnHide.personalfolder[iCount]);

                    // End
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                }

            }
            catch (Exception oEx)
            {

                // Failure is recorded for the item that was running when the exception occurred.
                moBaton.Messages.Add(oEx.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                CTools oTools = new CTools(ref moBaton);

                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);
                oCUtility.ManageScheduledProcess();
                // Process Details
                oTools.ExitHandler(null, ref oProcessDtls);
                processResponse.ProcessDetails = oProcessDtls;



                oAccCtrl = null;
                oDiag = null;
                oCPersonalFolder = null;
                oProcessDtls = null;

            }
            return processResponse;
        }

        /// <summary>
        /// Applies folder rules per entry of extentPersonalFolderRules rather than personalfolder;
        /// each entry's PROCESS_ID and return code are recorded as in the other batch methods.
        /// </summary>
        public ProcessResponse ExtentPersonalFolderRule(ExtentPersonalFolderRuleRequest extentPersonalFolderRule)
        {
            moBaton = new CBaton();
            bool blnResult = false;
            string strTransType = string.Empty;
            string strMessage = string.Empty;
            string strMessageCode = string.Empty;
            ProcessResponse processResponse = new ProcessResponse();
            CAccessControl oAccCtrl = new CAccessControl(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CPersonalFolder oCPersonalFolder = new PelvaNix.CPersonalFolder(ref moBaton);
            List<ProcessDetail> oProcessDtls = new List<ProcessDetail>();
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.SystemError;
            List<string> strLabelData = new List<string>();

            int iCount;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                processResponse.Token = extentPersonalFolderRule.Token;

                // A -1 result returns before any rule is applied.
                if ((int)oAccCtrl.ManageLogin(processResponse.Token, ref blnResult, true, CEnumerator.Modules.BizLogic,
                                                CEnumerator.SubModules.None, false) == -1)
                {
                    if (blnResult == true)
                        processResponse.Token = string.Empty;
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    return processResponse;
                }

                CTools oTools = new CTools(ref moBaton);

                // Get process status
                for (iCount = 0; iCount < extentPersonalFolderRule.extentPersonalFolderRules.Count; iCount++)
                {

                    //Process Id
                    moBaton.Messages.ProcessId = extentPersonalFolderRule.extentPersonalFolderRules[iCount].PROCESS_ID.Value;

                    // Extent Personal Folder Rule Services (Single )
                    eReturnCode = oCPersonalFolder.ExtentPersonalFolderRule(extentPersonalFolderRule.extentPersonalFolderRules[iCount]);

                    // End
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                }

            }
            catch (Exception oEx)
            {

                // A null extentPersonalFolderRules list or a null PROCESS_ID lands here and
                // records Failure.
                moBaton.Messages.Add(oEx.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                CTools oTools = new CTools(ref moBaton);

                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);
                oCUtility.ManageScheduledProcess();
                // Process Details
                oTools.ExitHandler(null, ref oProcessDtls);
                processResponse.ProcessDetails = oProcessDtls;



                oAccCtrl = null;
                oDiag = null;
                oCPersonalFolder = null;
                oProcessDtls = null;

            }
            return processResponse;
        }

        /// <summary>
        /// Takes the same request type as PersonalFolderCreate and runs
        /// ValidateMangePersonalFolderRule on each item with false as the second argument; only
        /// statuses come back, no ObjectInfo.
        /// </summary>
        public ProcessResponse ValidateMangePersonalFolderRule(PersonalFolderCreateRequest createPersonalFolderRequest)
        {
            moBaton = new CBaton();
            bool blnResult = false;
            string strTransType = string.Empty;
            string strMessage = string.Empty;
            string strMessageCode = string.Empty;
            ProcessResponse processResponse = new ProcessResponse();
            CAccessControl oAccCtrl = new CAccessControl(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CPersonalFolder oCPersonalFolder = new PelvaNix.CPersonalFolder(ref moBaton);
            List<ProcessDetail> oProcessDtls = new List<ProcessDetail>();
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.SystemError;
            List<string> strLabelData = new List<string>();

            int iCount;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                processResponse.Token = createPersonalFolderRequest.Token;

                // A rejected token returns with SystemError before validation.
                if ((int)oAccCtrl.ManageLogin(processResponse.Token, ref blnResult, true, CEnumerator.Modules.BizLogic,
                                                CEnumerator.SubModules.None, false) == -1)
                {
                    if (blnResult == true)
                        processResponse.Token = string.Empty;
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    return processResponse;
                }

                CTools oTools = new CTools(ref moBaton);

                // Get process status
                for (iCount = 0; iCount < createPersonalFolderRequest.personalfolder.Count; iCount++)
                {

                    //Process Id
                    moBaton.Messages.ProcessId = createPersonalFolderRequest.personalfolder[iCount].PROCESS_ID.Value;

                    // Validate Manage Personal Folder Rule Services (Single )
                    eReturnCode = oCPersonalFolder.ValidateMangePersonalFolderRule(createPersonalFolderRequest.personalfolder[iCount], false);

                    // End
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                }

            }
            catch (Exception oEx)
            {

                // An exception stops validation, with Failure on the current item.
                moBaton.Messages.Add(oEx.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                CTools oTools = new CTools(ref moBaton);

                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);
                oCUtility.ManageScheduledProcess();
                // Process Details
                oTools.ExitHandler(null, ref oProcessDtls);
                processResponse.ProcessDetails = oProcessDtls;



                oAccCtrl = null;
                oDiag = null;
                oCPersonalFolder = null;

            }
            return processResponse;
        }

        /// <summary>
        /// Read method with the same flow as GetPersonalFolderDetails; the DataList comes from the
        /// business layer's GetPersonalFolderInfo for the request's objectProperties.
        /// </summary>
        public DataResponse GetPersonalFolderInfo(DataRequest oDataRequest)
        {
            //variable declaration for baton , used to log message status.
            moBaton = new CBaton();

            bool blnResult = false;
            //variable declaration for diagnosis. To log the diagnosis.
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            PelvaNix.CPersonalFolder oCPersonalFolder = new PelvaNix.CPersonalFolder(ref moBaton);
            List<string> lstErrors = null;
            List<ProcessDetail> oProcessDetailsList = new List<ProcessDetail>();
            string strTransType = string.Empty;

            CAccessControl oCAccessControl = new CAccessControl(ref moBaton);
            try
            {
                //To Log Trigger Information
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDataResponse.Token = oDataRequest.Token;
                // A -1 result returns early; finally still runs, and no ProcessStatus is set on
                // this read path.
                if ((int)oCAccessControl.ManageLogin(oDataResponse.Token, ref blnResult, true, CEnumerator.Modules.BizLogic, CEnumerator.SubModules.None, false) == -1)
                {
                    if (blnResult == true)
                        oDataResponse.Token = string.Empty;
                    return oDataResponse;
                }

                // Single lookup, run under process id 1 like the other reads.
                moBaton.Messages.ProcessId = 1;

                // Only the DataList of the business result is passed back.
                oDataResponse.DataList = oCPersonalFolder.GetPersonalFolderInfo(oDataRequest.objectProperties).DataList;
            }
            catch (Exception oEx)
            {
                // The exception text is the single argument to message 1 of the PersonalFolder
                // module.
                lstErrors = new List<string>();
                lstErrors.Add(oEx.Message);
                moBaton.Messages.Add(
                    Wrench_MessageBank.CMsgManager.GetMessage
                        (CEnumerator.Modules.PersonalFolder,
                            1, lstErrors,
                            Convert.ToInt32(CEnumerator.MessageType.Error)), "", -1, -1, "", (int)CEnumerator.MessageCondition.Intermediate, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                //  Diagnosis End
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                CTools oCTools = new CTools(ref moBaton);

                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);
                oCUtility.ManageScheduledProcess();


                //  Process Details
                oCTools.ExitHandler(null, ref oProcessDetailsList);
                oDataResponse.ProcessDetails = oProcessDetailsList;



                oCDiagnostics = null;
                oProcessDetailsList = null;
                oCAccessControl = null;
                oCPersonalFolder = null;
                lstErrors = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Clears cached folder structure for users, one business call per entry of
        /// PersonalFolderUserChache, each recorded under its own PROCESS_ID.
        /// </summary>
        public ProcessResponse RemovePersonalFolderUserCache(PersonalFolderUserChacheRequest personalFolderUserChacheRequest)
        {
            moBaton = new CBaton();
            bool blnResult = false;
            string strTransType = string.Empty;
            string strMessage = string.Empty;
            string strMessageCode = string.Empty;
            ProcessResponse processResponse = new ProcessResponse();
            CAccessControl oAccCtrl = new CAccessControl(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CPersonalFolder oCPersonalFolder = new PelvaNix.CPersonalFolder(ref moBaton);
            List<ProcessDetail> oProcessDtls = new List<ProcessDetail>();
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.SystemError;
            List<string> strLabelData = new List<string>();

            int iCount;
            List<int> lstUserId = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                processResponse.Token = personalFolderUserChacheRequest.Token;

                // A rejected token returns before any cache is cleared, with SystemError as the
                // status.
                if ((int)oAccCtrl.ManageLogin(processResponse.Token, ref blnResult, true, CEnumerator.Modules.BizLogic,
                                                CEnumerator.SubModules.None, false) == -1)
                {
                    if (blnResult == true)
                        processResponse.Token = string.Empty;
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    return processResponse;
                }

                CTools oTools = new CTools(ref moBaton);

                // Get process status
                for (iCount = 0; iCount < personalFolderUserChacheRequest.PersonalFolderUserChache.Count; iCount++)
                {

                    //Process Id
                    moBaton.Messages.ProcessId = personalFolderUserChacheRequest.PersonalFolderUserChache[iCount].PROCESS_ID.Value;

                    // A new single-element list per entry means each user is cleared in its own
                    // call: entries with userIds 7 and 9 call the business layer twice, with [7]
                    // and then [9].
                    lstUserId = new List<int>();
                    lstUserId.Add(personalFolderUserChacheRequest.PersonalFolderUserChache[iCount].userId);
                    // Clear Personal Folder Structure User Cache (Single )
                    eReturnCode = oCPersonalFolder.ClearPersonalFolderStructureUserCache(lstUserId);

                    // End
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                }

            }
            catch (Exception oEx)
            {

                // The exception ends the loop, so users in later entries are not cleared.
                moBaton.Messages.Add(oEx.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                CTools oTools = new CTools(ref moBaton);

                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);
                // Scheduled processing and ExitHandler run here on every exit path, as in the rest
                // of the class.
                oCUtility.ManageScheduledProcess();
                // Process Details
                oTools.ExitHandler(null, ref oProcessDtls);
                processResponse.ProcessDetails = oProcessDtls;



                oAccCtrl = null;
                oDiag = null;
                oCPersonalFolder = null;

            }
            return processResponse;
        }
        #endregion

        #endregion
    }
}
