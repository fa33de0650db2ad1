/*
 * Decides whether a tender-properties update may proceed and returns Success or Failure, reporting
 * reasons through messages added to moBaton. It rejects a null or invalid request, then reads the
 * stored tender's project, status and category by tender ID. It applies an Update permission check
 * to non-draft tenders and a security check chosen by category. NoProject tenders that are
 * Submitted, Withdrawn or Cancelled get a status message and cannot yield Success.
 * ValidateTenderProperties from the same class then checks the properties themselves, and any
 * exception becomes a diagnostics message with a Failure result.
 */
using System.Data;
using System;
using System.Collections.Generic;
using System.Data.Common;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
    public partial class CTender
    {

        public Wrench_Shared.CEnumerator.ReturnCode ValidateUpdateTenderProperties(
            Wrench_DataContract.Tender.Tender oTenderUpdateTenderProperties)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = new CTools(ref moBaton);
            // Starts as Failure so every early return below reports Failure; only the final
            // success branch changes it.
            Wrench_Shared.CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Failure;
            List<string> lstInputParameters = null;
            CUtility oUtility = null;
            // These -1 defaults survive only when no tender row is found; int.TryParse writes 0
            // when a column fails to parse, so a DBNull TENDER_STATUS becomes an empty string and
            // yields 0, not -1.
            int iTenderStatus = -1;
            int iManageTender = -1;
            int iTenderID = -1;
            int iProjectID = -1;
            List<string> lstParameter = null;
            List<SQL> lstSQL = null;
            DataSet dsDataSet = null;
            bool isSavingDisabled = true;

            try
            {
                oDiagnostics.WrenchDiagnosis(
                    CEnumerator.DiagnosisTrigger.EnterMethod);

                oDBManager = new CDBManager(ref moBaton);
                oUtility = new CUtility(ref moBaton);

                // Check Parameter initialization.
                if (oTenderUpdateTenderProperties == null)
                {
                    // A null request adds a user message and returns Failure without touching the
                    // database.
                    moBaton.Messages.Add(
                        Wrench_MessageBank.CMsgManager
                        .GetMessage(Wrench_Shared.CEnumerator.Modules.Tender, 2, null, 1), 
                        "", 
                        -1,
                        -1, 
                        "", 
                        1, 
                        null,
                        Wrench_Shared.CEnumerator.MessageType.InformUser, 
                        null,
                        Wrench_Shared.CEnumerator.ReturnCode.Failure, 
                        null);
                    return iReturn;
                }

                // Check input data validity.
                if (oUtility.ValidateInputData(oTenderUpdateTenderProperties) == CEnumerator.ReturnCode.Failure)
                {
                    return iReturn;
                }

                // A null TENDER_ID leaves iTenderID at -1, and that value is still sent as the
                // query parameter.
                if (oTenderUpdateTenderProperties.tenderDetails.TENDER_ID != null)
                {
                    iTenderID = (int)
                        oTenderUpdateTenderProperties.tenderDetails.TENDER_ID;
                }

                lstParameter = new List<string>();
                lstParameter.Add(iTenderID.ToString());

                lstSQL = new List<SQL>();
                // GetTenderInfo receives a single parameter, the tender ID as a string.
                lstSQL.Add(new SQL()
                {
                    Query = Wrench_SQLBank.CSQLManager.GetSQL(
                        CEnumerator.Modules.Tender,
                        (int)CEnumerator.Tender.SQL.GetTenderInfo),
                    Parameter = lstParameter
                });

                dsDataSet = new DataSet();
                dsDataSet = oDBManager.GetData(lstSQL,false);

                // Only the first row of the first table is read; with a null DataSet or no rows,
                // project, status and category all keep -1.
                if (dsDataSet != null
                    && dsDataSet.Tables.Count > 0
                    && dsDataSet.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(dsDataSet.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iProjectID);
                    int.TryParse(dsDataSet.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out iTenderStatus);
                    int.TryParse(dsDataSet.Tables[0].Rows[0]["CATEGORY"].ToString(), out iManageTender);
                }


                // Draft tenders skip the Update permission check; every other status value must
                // pass CanUserDoThisOperation.
                if (iTenderStatus != (int)CEnumerator.Tender.eTenderSubmission.Draft)
                {
                    // Checking for UPDATE Permission
                    if (CanUserDoThisOperation(iTenderID,
                        Wrench_Shared.CEnumerator.Tender.TeamOperationsPermission.Update) == CEnumerator.ReturnCode.Failure)
                    {
                        return iReturn;
                    }
                }

                // Checking For Manage Tender & manage Projects Securities
                if (iManageTender == (int)CEnumerator.Tender.eManageTender.NoProject)
                {
                    CSecurity oSecurity = new CSecurity(ref moBaton);
                    if (oSecurity.CheckSecurity<Wrench_Shared.CEnumerator.Tender.Security>(CEnumerator.Objects.Tender,
                        iTenderID, CEnumerator.Tender.Security.Full, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Granted)
                    {
                        return iReturn;
                    }

                    // to check for Submitted or Withdrawn or Cancelled tender status than not to allow to update the any values
                    if (iTenderStatus == (int)CEnumerator.Tender.eTenderSubmission.Submitted
                        || iTenderStatus == (int)CEnumerator.Tender.eTenderSubmission.Withdrawn
                        || iTenderStatus == (int)CEnumerator.Tender.eTenderSubmission.Cancelled)
                    {
                        lstInputParameters = new List<string>();
                        // The status description fills the placeholder in the business-rule
                        // message.
                        lstInputParameters.Add(GetTenderStatusDescription(iTenderStatus));

                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(
                            Wrench_Shared.CEnumerator.Modules.Tender, (int)
                            CEnumerator.Tender.Message.BusinessRuleValidationForTenderStatus, lstInputParameters, 1),
                            "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.InformUser, null,
                            Wrench_Shared.CEnumerator.ReturnCode.Failure, null);

                        // Clearing this flag does not stop the method; ValidateTenderProperties
                        // still runs and may add its own messages, but the result stays Failure.
                        isSavingDisabled = false;
                    }
                }
                else if (iManageTender == (int)CEnumerator.Tender.eManageTender.Project)
                {
                     // Checking whether user is having the security to update the project detail tab.
                    CSecurity oSecurity = new CSecurity(ref moBaton);
                    if (oSecurity.CheckSecurity<Wrench_Shared.CEnumerator.Project.Security>(CEnumerator.Objects.Project,
                        iProjectID, CEnumerator.Project.Security.ProjectDetailsTab, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Granted)
                    {
                        return iReturn;
                    }
                }

                // Property validation runs only after every access check has passed.
                if (ValidateTenderProperties(oTenderUpdateTenderProperties) == CEnumerator.ReturnCode.Failure)
                {
                    return iReturn;
                }
                else
                {
                    // Success needs both passing property validation and a flag left true by the
                    // status block above; for example, a Submitted NoProject tender with valid
                    // properties still returns Failure.
                    if (isSavingDisabled)
                    {
                        iReturn = CEnumerator.ReturnCode.Success;
                    }
                }
            }
            catch (Exception exc)
            {
                // The exception text becomes the message parameter; since nothing after Success is
                // set can throw, the method returns Failure here.
                List<string> oParameters = new List<string>();
                oParameters.Add(exc.Message);
                moBaton.Messages.Add(
                    Wrench_MessageBank.CMsgManager
                    .GetMessage(Wrench_Shared.CEnumerator.Modules.Diagnostics, 1,
                      oParameters, 1), "", -1, -1, "", 1, null,
                    Wrench_Shared.CEnumerator.MessageType.InformUser, null,
                    Wrench_Shared.CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                // Exit diagnosis runs on every path, including the early returns inside try.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitMethod);
                oDiagnostics = null;
                lstInputParameters = null;
            }

            return iReturn;
        }


    }

}
