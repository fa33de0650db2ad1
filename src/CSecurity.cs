/*
 * Decides what access a login has to one object. CheckSecurity takes an object type, an object id,
 * a right of any enum type and a login name, hands the check to a type-specific method of this
 * class, and returns a SecurityAccess value. A login of SYSTEM is given Write with no lookup.
 * Every method shares the baton given to the constructor, whose Messages list collects validation
 * and check messages, and each logs Start and Finish diagnosis around its work.
 * GetSchemaCheckSecurity builds the blank INPUT_MAIN table for a check request, and
 * ValidateDataCheckSecurity checks a filled copy of that table before it is used.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CSecurity
    {

        /// <summary>
        /// Shared baton: every method here reads and appends to its Messages list and hands it to
        /// the diagnostics and tools objects it creates.
        /// </summary>
        private CBaton moBaton;

        /// <summary>
        /// Keeps the baton for all later calls; the class holds no other state.
        /// </summary>
        public CSecurity(ref CBaton roBaton)
        {
            moBaton = roBaton;
        }

        /// <summary>
        /// Generic function to check security
        /// </summary>
        /// <param name="eObjectType">Pre-defined object type as per enumerator(Wrench_Shared.CEnumerator.Objects)</param>
        /// <param name="iObjectId">The id of the object for which security needs to be checked</param>
        /// <param name="eSecurityType">Pre-defined security type either system defined or as a part of security templates (system/custom)</param>
        /// <param name="sLoginName">Login name of user for which security needs to be checked</param>
        /// <returns>Returns an enum value indicating read,write or no access for that user and for given object</returns>
        public CEnumerator.SecurityAccess CheckSecurity<T>(CEnumerator.Objects eObjectType, int iObjectId, T eSecurityType, string sLoginName, bool bAvoidMessages = false)
        {
            // One diagnostics object per call; Start is logged first and Finish in the finally
            // block, so Finish is logged on a normal return, the early SYSTEM return and a thrown
            // exception alike.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.SecurityAccess eSecurityAccess = CEnumerator.SecurityAccess.NoAccess;
            // Message count taken before the dispatch when bAvoidMessages is set, so the finally
            // block can drop whatever the checks added.
            int iMessageListCount = 0;
            int iMessageListCount_New = 0;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // The empty-login test runs only inside this condition. A null login always
                // throws, because it makes the outer test true; a blank login throws only when the
                // id is below 1. For example, id 5 with login "  " passes on to the checks, while
                // id 0 with the same login throws.
                if (iObjectId < 1 || sLoginName == null)
                {
                    if (sLoginName == null || string.IsNullOrEmpty(sLoginName) || sLoginName.Trim().Length == 0)
                    {
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Exception, 2));
                    }
                }

                // Trimmed and upper-cased before comparing, so " system " also matches; the return
                // still passes through the finally block.
                if (sLoginName.ToUpper().Trim() == "SYSTEM")
                {
                    eSecurityAccess = CEnumerator.SecurityAccess.Write;
                    return eSecurityAccess;
                }

                if (bAvoidMessages == true)
                {
                    iMessageListCount = moBaton.Messages.Count;
                }

                // Rights are matched by their ToString names because T can be any enum type.
                // Rights tied to an object's place in the genealogy go to CheckGenealogySecurity
                // with T unchanged. Other rights are converted to the object type's own Security
                // enum by Convert.ChangeType and go to that type's own check.
                switch (eObjectType)
                {
                    case CEnumerator.Objects.File:
                        // Only the download and view rights go to the file's sharing check.
                        if ((eSecurityType.ToString() == CEnumerator.Document.Security.DownloadFile.ToString()) || (eSecurityType.ToString() == CEnumerator.Document.Security.ViewFile.ToString()))
                        {
                            eSecurityAccess = IsFileSharedCheck(iObjectId, sLoginName);
                        }
                        else
                        {
                            // A file holds only its sharing rights; any other right of a file is no rule here
                            // (None), and the caller decides by the file's document.
                            eSecurityAccess = CEnumerator.SecurityAccess.None;
                        }
                        break;
                    case CEnumerator.Objects.Document:
                        // The match is by member name only, so a value of any enum that prints as
                        // ViewChildren or AddDocumentWithParent takes the genealogy path here,
                        // whatever its enum type.
                        if ((eSecurityType.ToString() == CEnumerator.Document.Security.ViewChildren.ToString()) || (eSecurityType.ToString() == CEnumerator.Document.Security.AddDocumentWithParent.ToString()))
                        {
                            eSecurityAccess = CheckGenealogySecurity(iObjectId, eSecurityType, sLoginName);
                        }
                        else
                        {
                            eSecurityAccess = CheckDocumentObjectSecurity(iObjectId, (CEnumerator.Document.Security)Convert.ChangeType(eSecurityType, typeof(CEnumerator.Document.Security)), sLoginName);
                        }
                        break;
                    case CEnumerator.Objects.Task:
                        // A task is made on a genealogy node (its key is the id checked): Create is a right of the node.
                        if ((eSecurityType.ToString() == CEnumerator.Task.Security.ViewActivities.ToString()) || (eSecurityType.ToString() == CEnumerator.Task.Security.AddTaskWithParent.ToString())
                            || (eSecurityType.ToString() == CEnumerator.Task.Security.Create.ToString()))
                        {
                            eSecurityAccess = CheckGenealogySecurity(iObjectId, eSecurityType, sLoginName);
                        }
                        else
                        {
                            eSecurityAccess = CheckTaskObjectSecurity(iObjectId, (CEnumerator.Task.Security)Convert.ChangeType(eSecurityType, typeof(CEnumerator.Task.Security)), sLoginName);
                        }
                        break;
                    case CEnumerator.Objects.Project:
                        // Milestone, progress and add-project rights are decided on the genealogy;
                        // any other project right goes to the project's own check.
                        if ((eSecurityType.ToString() == CEnumerator.Project.Security.SetMilestone.ToString()) || (eSecurityType.ToString() == CEnumerator.Project.Security.UpdateProgress.ToString())
                            || (eSecurityType.ToString() == CEnumerator.Project.Security.AddProject.ToString()))
                        {
                            eSecurityAccess = CheckGenealogySecurity(iObjectId, eSecurityType, sLoginName);
                        }
                        else
                        {
                            eSecurityAccess = CheckProjectObjectSecurity(iObjectId, (CEnumerator.Project.Security)Convert.ChangeType(eSecurityType, typeof(CEnumerator.Project.Security)), sLoginName);
                        }
                        break;
                    case CEnumerator.Objects.BreakdownStructure:
                        // Both rights are decided by the ManageSecurity right on the object type,
                        // with no object id, so a ManageTemplate request gets the same answer as a
                        // ManageSecurity one.
                        if ((eSecurityType.ToString() == CEnumerator.WorkBreakdownStructure.Security.ManageSecurity.ToString()) || (eSecurityType.ToString() == CEnumerator.WorkBreakdownStructure.Security.ManageTemplate.ToString()))
                        {
                            eSecurityAccess = CheckObjectTypeSecurity((CEnumerator.WorkBreakdownStructure.Security.ManageSecurity), sLoginName);
                        }
                        else
                        {
                            eSecurityAccess = CheckWBSObjectSecurity(iObjectId, (CEnumerator.WorkBreakdownStructure.Security)Convert.ChangeType(eSecurityType, typeof(CEnumerator.WorkBreakdownStructure.Security)), sLoginName, false);
                        }
                        break;
                    case CEnumerator.Objects.Part:
                        if ((eSecurityType.ToString() == CEnumerator.Part.Security.ViewChildren.ToString()) || (eSecurityType.ToString() == CEnumerator.Part.Security.AddPartWithParent.ToString()))
                        {
                            eSecurityAccess = CheckGenealogySecurity(iObjectId, eSecurityType, sLoginName);
                        }
                        else
                        {
                            eSecurityAccess = CheckPartObjectSecurity(iObjectId, (CEnumerator.Part.Security)Convert.ChangeType(eSecurityType, typeof(CEnumerator.Part.Security)), sLoginName);
                        }
                        break;
                    case CEnumerator.Objects.ProductStructure:
                        if ((eSecurityType.ToString() == CEnumerator.ProductStructure.Security.ManageStructure.ToString()) || (eSecurityType.ToString() == CEnumerator.ProductStructure.Security.ViewStructure.ToString()))
                        {
                            eSecurityAccess = CheckGenealogySecurity(iObjectId, eSecurityType, sLoginName);
                        }
                        else
                        {
                            eSecurityAccess = CheckBOMObjectSecurity(iObjectId, (CEnumerator.ProductStructure.Security)Convert.ChangeType(eSecurityType, typeof(CEnumerator.ProductStructure.Security)), sLoginName);
                        }
                        break;
                    case CEnumerator.Objects.Workflow:
                        // These five workflow rights are checked on the object through the
                        // genealogy first, and only a NoAccess result falls back to the
                        // object-type right of the same name.
                        if ((eSecurityType.ToString() == Wrench_Shared.CEnumerator.Workflow.Security.StartWorkFlow.ToString())
                            || (eSecurityType.ToString() == CEnumerator.Workflow.Security.ByPass.ToString())
                            || (eSecurityType.ToString() == CEnumerator.Workflow.Security.ReassignResource.ToString())
                            || (eSecurityType.ToString() == CEnumerator.Workflow.Security.ReDirect.ToString())
                            || (eSecurityType.ToString() == CEnumerator.Workflow.Security.ManageSecurity.ToString()))
                        {
                            eSecurityAccess = CheckGenealogySecurity(iObjectId, eSecurityType, sLoginName, true);
                            // Each branch covers one right and runs only on NoAccess. A genealogy
                            // result of None, Read or Write is kept. For example, a ByPass check
                            // that gives NoAccess on the node is answered by the ByPass type right
                            // instead.
                            if (eSecurityAccess == CEnumerator.SecurityAccess.NoAccess && eSecurityType.ToString() == CEnumerator.Workflow.Security.StartWorkFlow.ToString())
                            {
                                eSecurityAccess = CheckObjectTypeSecurity((CEnumerator.Workflow.Security.StartWorkFlow), sLoginName);
                            }
                            else if (eSecurityAccess == CEnumerator.SecurityAccess.NoAccess && eSecurityType.ToString() == CEnumerator.Workflow.Security.ByPass.ToString())
                            {
                                eSecurityAccess = CheckObjectTypeSecurity((CEnumerator.Workflow.Security.ByPass), sLoginName);
                            }
                            else if (eSecurityAccess == CEnumerator.SecurityAccess.NoAccess && eSecurityType.ToString() == CEnumerator.Workflow.Security.ReassignResource.ToString())
                            {
                                eSecurityAccess = CheckObjectTypeSecurity((CEnumerator.Workflow.Security.ReassignResource), sLoginName);
                            }
                            else if (eSecurityAccess == CEnumerator.SecurityAccess.NoAccess && eSecurityType.ToString() == CEnumerator.Workflow.Security.ReDirect.ToString())
                            {
                                eSecurityAccess = CheckObjectTypeSecurity((CEnumerator.Workflow.Security.ReDirect), sLoginName);
                            }
                            else if (eSecurityAccess == CEnumerator.SecurityAccess.NoAccess && eSecurityType.ToString() == CEnumerator.Workflow.Security.ManageSecurity.ToString())
                            {
                                eSecurityAccess = CheckObjectTypeSecurity((CEnumerator.Workflow.Security.ManageSecurity), sLoginName);
                            }

                        }
                        else if (iObjectId < 1)
                        {
                            // No workflow object (a design is checked with -1): the rights on the object type.
                            eSecurityAccess = CheckObjectTypeSecurity(eSecurityType, sLoginName);
                        }
                        else
                        {
                            // Any other workflow right with a real object id is decided on the
                            // genealogy alone, without the fallback above.
                            eSecurityAccess = CheckGenealogySecurity(iObjectId, eSecurityType, sLoginName);
                        }
                        break;
                    case CEnumerator.Objects.Masters:
                        // For masters the object id is cast to MasterItems, so it names a master
                        // list and not a single record.
                        eSecurityAccess = CheckMasterSecurity((CEnumerator.Masters.MasterItems)iObjectId, (CEnumerator.Masters.Security)Convert.ChangeType(eSecurityType, typeof(CEnumerator.Masters.Security)), sLoginName);
                        break;

                    // The five cost object types share one check; the object type is passed on so
                    // that check can tell them apart.
                    case CEnumerator.Objects.CostInformation:
                    case CEnumerator.Objects.CostTask:
                    case CEnumerator.Objects.CostPurchaseRequest:
                    case CEnumerator.Objects.CostPurchaseOrder:
                    case CEnumerator.Objects.CostGoodsReturnNote:
                        eSecurityAccess = CheckCostObjectSecurity(iObjectId, (CEnumerator.Cost.Security)Convert.ChangeType(eSecurityType, typeof(CEnumerator.Cost.Security)), sLoginName, eObjectType);
                        break;

                    // Snag lists and their items share one check, told apart by the object type
                    // passed on, as are the issue, quality, risk and safety pairs below.
                    case CEnumerator.Objects.SnagList:
                    case CEnumerator.Objects.SnagListItem:
                        eSecurityAccess = CheckSnagListObjectSecurity(iObjectId, (CEnumerator.SnagList.Security)Convert.ChangeType(eSecurityType, typeof(CEnumerator.SnagList.Security)), sLoginName, eObjectType);
                        break;
                    case CEnumerator.Objects.IssueList:
                    case CEnumerator.Objects.IssueListItem:
                        eSecurityAccess = CheckIssueListObjectSecurity(iObjectId, (CEnumerator.IssueList.Security)Convert.ChangeType(eSecurityType, typeof(CEnumerator.IssueList.Security)), sLoginName, eObjectType);
                        break;
                    case CEnumerator.Objects.NonConformanceQuality:
                    case CEnumerator.Objects.NonConformanceQualityClosure:
                        eSecurityAccess = CheckNonConformanceQualityObjectSecurity(iObjectId, (CEnumerator.NCRQuality.Security)Convert.ChangeType(eSecurityType, typeof(CEnumerator.NCRQuality.Security)), sLoginName, eObjectType);
                        break;
                    case CEnumerator.Objects.Risk:
                    case CEnumerator.Objects.RiskClose:
                        eSecurityAccess = CheckRiskObjectSecurity(iObjectId, (CEnumerator.Risk.Security)Convert.ChangeType(eSecurityType, typeof(CEnumerator.Risk.Security)), sLoginName, eObjectType);
                        break;
                    case CEnumerator.Objects.NonConformanceSafety:
                    case CEnumerator.Objects.NonConformanceSafetyClosure:
                        eSecurityAccess = CheckNonConformanceSafetyObjectSecurity(iObjectId, (CEnumerator.NCRSafety.Security)Convert.ChangeType(eSecurityType, typeof(CEnumerator.NCRSafety.Security)), sLoginName, eObjectType);
                        break;
                    // Vendor management and bid evaluation share one check, and unlike the pairs
                    // above the object type is not passed on.
                    case CEnumerator.Objects.VendorManagement:
                    case CEnumerator.Objects.BidEvaluation:
                        eSecurityAccess = CheckVendorManagementSecurity(iObjectId, (CEnumerator.VendorManagement.Security)Convert.ChangeType(eSecurityType, typeof(CEnumerator.VendorManagement.Security)), sLoginName);
                        break;
                    // Each of the following object types has its own check and converts the right
                    // to its own Security enum.
                    case CEnumerator.Objects.Specialisation:
                        eSecurityAccess = CheckSpecialisationObjectSecurity(iObjectId, (CEnumerator.Specialisation.Security)Convert.ChangeType(eSecurityType, typeof(CEnumerator.Specialisation.Security)), sLoginName);
                        break;
                    case CEnumerator.Objects.BillOfQuantity:
                    case CEnumerator.Objects.BillOfQuantityProject:
                        eSecurityAccess = CheckBOQObjectSecurity(iObjectId, (CEnumerator.BillOfQuantity.Security)Convert.ChangeType(eSecurityType, typeof(CEnumerator.BillOfQuantity.Security)), sLoginName, eObjectType);
                        break;
                    case CEnumerator.Objects.Tender:
                        eSecurityAccess = CheckTenderObjectSecurity(iObjectId, (CEnumerator.Tender.Security)Convert.ChangeType(eSecurityType, typeof(CEnumerator.Tender.Security)), sLoginName);
                        break;
                    case CEnumerator.Objects.JointMeasurementSheet:
                        eSecurityAccess = CheckJointMeasurementSheetObjectSecurity(iObjectId, (CEnumerator.JointMeasurementSheet.Security)Convert.ChangeType(eSecurityType, typeof(CEnumerator.JointMeasurementSheet.Security)), sLoginName);
                        break;
                    case CEnumerator.Objects.RequestForInformation:
                        eSecurityAccess = CheckRequestForInformationObjectSecurity(iObjectId, (CEnumerator.RequestForInformation.Security)Convert.ChangeType(eSecurityType, typeof(CEnumerator.RequestForInformation.Security)), sLoginName);
                        break;
                    case CEnumerator.Objects.CertificateOfPayment:
                        eSecurityAccess = CheckCertificateOfPaymentObjectSecurity(iObjectId, (CEnumerator.CertificateOfPayment.Security)Convert.ChangeType(eSecurityType, typeof(CEnumerator.CertificateOfPayment.Security)), sLoginName);
                        break;
                    case CEnumerator.Objects.Admin:
                        // Admin rights are type rights; the object id is passed as a third
                        // argument.
                        eSecurityAccess = CheckObjectTypeSecurity(eSecurityType, sLoginName, iObjectId);
                        break;
                    default:
                        // A masters check that names its right in the object id and passes None as the right
                        // (UpdateCustomCharMaster's EDIT_RIGHT, CMaster.RemoveRiskCategory's CreateRiskConsequence) is a check of that right.
                        if (eSecurityType is CEnumerator.Masters.Security eMasterRight && eMasterRight == CEnumerator.Masters.Security.None && iObjectId > 0)
                        {
                            eSecurityAccess = CheckObjectTypeSecurity((CEnumerator.Masters.Security)iObjectId, sLoginName);
                            break;
                        }
                        // Any other object type is decided by the right alone, and the object id
                        // is ignored. A masters right of None with id 0 also lands here.
                        eSecurityAccess = CheckObjectTypeSecurity(eSecurityType, sLoginName);
                        break;
                }

            }
            finally
            {
                // Runs whether the switch finished, returned early or threw.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiag = null;

                // Removing at the saved index again and again drops the messages added during the
                // check. For example, 3 messages before and 5 after gives two passes, each
                // removing index 3, which leaves the first 3. The caller's earlier messages are
                // kept only if the checks appended and did not reorder.
                if (bAvoidMessages == true)
                {
                    iMessageListCount_New = moBaton.Messages.Count;

                    for (int i = 0; i < (iMessageListCount_New - iMessageListCount); i++)
                    {
                        moBaton.Messages.RemoveAt(iMessageListCount);
                    }
                }
            }
            // Every switch branch assigns the result, so the NoAccess starting value is returned
            // only if no branch changed it.
            return eSecurityAccess;
        }

        /// <summary>
        /// Returns the schema of CheckSecurity XML block
        /// </summary>
        /// <returns>Dataset representing the blank XML block with all necessary tables and columns</returns>
        public DataSet GetSchemaCheckSecurity()
        {
            // Diagnostics logs Start and Finish around the schema build, as in the other methods.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet dsSchema = null;
            DataTable dtBlank = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                CTools oTools = new CTools(ref moBaton);
                // The table is named INPUT_MAIN, the same name the validation below expects as its
                // primary table.
                dtBlank = new DataTable();
                dsSchema = new DataSet();

                dtBlank.TableName = "INPUT_MAIN";
                // Four integer columns and a varchar login make up one check request: a process
                // id, object type, object id, right and login name.
                oTools.AddInputDataColumn(ref dtBlank, "PROCESS_ID", CEnumerator.DBManager.DataTypes.lInteger);
                oTools.AddInputDataColumn(ref dtBlank, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.lInteger);
                oTools.AddInputDataColumn(ref dtBlank, "OBJECT_ID", CEnumerator.DBManager.DataTypes.lInteger);
                oTools.AddInputDataColumn(ref dtBlank, "SECURITY_TYPE", CEnumerator.DBManager.DataTypes.lInteger);
                oTools.AddInputDataColumn(ref dtBlank, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.sVarchar, true);
                dsSchema.Tables.Add(dtBlank);
                // PROCESS_ID is the primary key, so a second row with the same process id is
                // refused by the DataTable when added.
                dsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { dsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiag = null;
                // Clearing the local reference leaves the table inside dsSchema, which is what is
                // returned.
                dtBlank = null;
            }
            return dsSchema;
        }

        #region *** Data Validations ***
        /// <summary>
        /// Check list of user created plug-in security templates(of CheckSecurity) for validity
        /// </summary>
        /// <param name="oDsInput">Dataset object containing CheckSecurity input blocks</param>
        /// <returns>
        /// Returns CEnumerator.ReturnCode.DataValidationSuccess for successful blocks;
        /// Returns CEnumerator.ReturnCode.DataValidationFailure for unsuccessful blocks
        /// </returns>
        public CEnumerator.ReturnCode ValidateDataCheckSecurity(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Stays at DataprovidedIsNull unless ValidateInputDataTable returns true, so a null
            // dataset, a failed validation and a caught exception all return this value.
            CEnumerator.ReturnCode eValidationResult = CEnumerator.ReturnCode.DataprovidedIsNull;
            List<CMessage> oMessages = null;
            List<string> arrMessageArguments = null;
            string sPrimaryKey = string.Empty;
            string sRequiredColumns = string.Empty;
            string sSQL = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (oDsInput != null)
                {
                    // Messages found during validation are gathered in this local list and moved
                    // to the baton only in the finally block.
                    oMessages = new List<CMessage>();

                    // An empty dataset adds a message but does not stop the run; the table
                    // validation below still runs and reports too.
                    if (oDsInput.Tables.Count < 1)
                    {
                        oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Task, 36));
                    }
                    CTools oTool = new CTools(ref moBaton);

                    //Sets the value for Primary key, Required Columns and Data Column
                    sPrimaryKey = "INPUT_MAIN";
                    // The five required columns match the schema from GetSchemaCheckSecurity.
                    sRequiredColumns = "PROCESS_ID,OBJECT_TYPE,OBJECT_ID,SECURITY_TYPE,LOGIN_NAME";
                    // This list holds the four integer columns of the schema and leaves out
                    // LOGIN_NAME.
                    sSQL = "PROCESS_ID,OBJECT_TYPE,OBJECT_ID,SECURITY_TYPE";

                    // Messages are passed by ref so the validator adds to the local list; only a
                    // true result sets success.
                    if (oTool.ValidateInputDataTable(CEnumerator.Modules.Issue, ref oMessages, ref oDsInput, sPrimaryKey, sRequiredColumns, sSQL))
                    {
                        eValidationResult = CEnumerator.ReturnCode.DataValidationSuccess;
                    }
                }
                else
                {
                    // A null dataset skips the local list and posts its message straight to the
                    // baton.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Issue, 2));
                }

            }
            catch (Exception ex)
            {
                // Any exception is turned into message 1 of the Exception module, with the
                // exception text as its one argument, and is not rethrown.
                arrMessageArguments = new List<string>();
                arrMessageArguments.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Exception, 1, arrMessageArguments));
            }
            finally
            {
                // Runs after the catch, so on an exception the baton gets the exception message
                // first and the collected validation messages after it.
                if (oMessages != null)
                {
                    if (oMessages.Count > 0)
                        moBaton.Messages.AddRange(oMessages);
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiag = null;
                oMessages = null;
                arrMessageArguments = null;
            }
            // The result is read only after the finally block has moved all messages to the baton.
            return eValidationResult;
        }

        #endregion
    }

}
