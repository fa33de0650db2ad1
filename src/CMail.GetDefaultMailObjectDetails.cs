/*
 * Builds and runs SQL that loads default mail configuration, handing the resulting DataSet back
 * through a ref parameter and reporting Success or Failure as a ReturnCode.
 * GetDefaultMailStructure runs one query keyed by the header's operation, sub-operation and
 * content type. GetDefaultMailObjectDetails first decides which queries to run from the content
 * type, mail operation, sub-operation and object type, collects them in a list and runs that list
 * in one GetData call only when it is non-empty. Both methods pass the shared moBaton by ref to
 * every helper and record diagnostics Begin and End around their work. They report exceptions as
 * message 1 of the Mail module on moBaton.Messages instead of rethrowing, and return Failure
 * unless the first returned table has at least one row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.Workflow;
using MailType = Wrench_Shared.CEnumerator.Workflow.MailType;

namespace PelvaNix
{
    public partial class CMail
    {
        /// <summary>
        /// Looks up the default mail layout for one operation, sub-operation and content type taken
        /// from oMailHeader, and returns the raw rows in oDsMailConfig for the caller to read.
        /// </summary>
        public CEnumerator.ReturnCode GetDefaultMailStructure(Wrench_DataContract.Mail.MailHeader oMailHeader, ref DataSet oDsMailConfig, int iMailType = (int)MailType.Register)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            // Stays Failure unless the query returns a non-empty first table, so an exception or
            // an empty result both give Failure.
            CEnumerator.ReturnCode eResult = CEnumerator.ReturnCode.Failure;
            List<string> li_columnLabel = new List<string>();
            List<string> li_columnValue = new List<string>();
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                oDBManager = new CDBManager(ref moBaton);
                // Assigned before the query so that, if GetData throws, the caller still gets an
                // empty DataSet rather than whatever it passed in.
                oDsMailConfig = new DataSet();

                li_columnValue = new List<string>();
                // The values are positional: operation id, then sub-operation id, then content
                // type, in the order GetSQL substitutes them into the procedure.
                li_columnValue.Add(oMailHeader.OPERATION_ID.ToString());
                li_columnValue.Add(oMailHeader.SUB_OPERATION_ID.ToString());
                li_columnValue.Add(oMailHeader.CONTENT_TYPE.Value.ToString());
                // The content type comes from the header, so the lookup is driven entirely by
                // oMailHeader.
                oDsMailConfig = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Mail, (int)CEnumerator.Procedure.Get_Default_Mail_WithoutObject, li_columnValue));
                // The null and table-count checks come before Tables[0] is indexed, so a null
                // result or one with no tables gives Failure instead of an exception.
                if (oDsMailConfig != null && oDsMailConfig.Tables.Count > 0 && oDsMailConfig.Tables[0].Rows.Count > 0)
                {
                    eResult = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // The exception text is the only substitution value for Mail message 1, and
                // eResult keeps its initial Failure.
                li_columnLabel = new List<string>();
                li_columnLabel.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Mail, 1, li_columnLabel));
            }
            finally
            {
                // Runs in finally so every Begin recorded at the top of the try has a matching
                // End, even when the query throws.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                oDiagnostics = null;
                li_columnLabel = null;
                li_columnValue = null;
            }
            return eResult;
        }

        /// <summary>
        /// Chooses and runs the default mail matrix queries for the objects named in liObjectIds.
        /// iMailSubObjectType is cast to a different sub-operation enum depending on eMailObjects,
        /// and only specific combinations of content type, operation, sub-operation and object type
        /// produce any query. Any other combination leaves the query list empty and returns Failure
        /// with an empty DataSet.
        /// </summary>
        public CEnumerator.ReturnCode GetDefaultMailObjectDetails(Mail.MailOperationList eMailObjects, int iContentType, List<int> liObjectIds, CEnumerator.Objects eObjectType, ref DataSet oDsMailConfig, int iMailSubObjectType = -1)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = null;
            CUtility oUtllity = null;
            CEnumerator.ReturnCode eResult = CEnumerator.ReturnCode.Failure;
            List<string> li_columnLabel = new List<string>();
            List<string> li_column = new List<string>();
            List<string> li_columnValue = new List<string>();
            // Holds the single object id that the Register branch passes as its key; the
            // Escalation and material/item branches pass a comma-joined list instead.
            int matrixKey = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                oDBManager = new CDBManager(ref moBaton);
                oUtllity = new CUtility(ref moBaton);
                oTools = new CTools(ref moBaton);
                // Gives the caller an empty DataSet when no query is chosen or an exception occurs
                // before GetData runs.
                oDsMailConfig = new DataSet();
                // The Register and Escalation checks are separate ifs; a content type that matches
                // neither adds no query, and the method returns Failure.
                if (iContentType == (int)MailType.Register)
                {
                    // This switch has no default, so operations that are not listed add nothing to
                    // li_column.
                    switch (eMailObjects)
                    {
                        case Mail.MailOperationList.Quotation:
                        case Mail.MailOperationList.PurchaseOrder:
                        case Mail.MailOperationList.Invoice:
                        case Mail.MailOperationList.Receipt:
                        case Mail.MailOperationList.WorkOrder:
                        case Mail.MailOperationList.ProformaInvoice:
                        case Mail.MailOperationList.DebitNote:
                        case Mail.MailOperationList.ScrapSalesNote:
                        case Mail.MailOperationList.TaskOrder:
                            //get object details
                            switch ((MailSubOperations)iMailSubObjectType)
                            {
                                case MailSubOperations.WorkOrderSent:
                                case MailSubOperations.WorkOrder_Updated:
                                case MailSubOperations.WorkOrder_Completed:
                                case MailSubOperations.WorkOrder_Closed:
                                case MailSubOperations.WorkOrder_Received:
                                case MailSubOperations.POSent:
                                    matrixKey = -1;
                                    // Only the first id is used. For example, ids [42, 43] give
                                    // matrixKey 42 and 43 is ignored. An empty list throws
                                    // ArgumentOutOfRangeException, which the catch below turns
                                    // into a logged message and Failure.
                                    matrixKey = Convert.ToInt32(liObjectIds[0]);
                                    // Reset so that each branch starts its own query list.
                                    li_column = new List<string>();
                                    switch (eObjectType)
                                    {
                                        case CEnumerator.Objects.WorkOrder:
                                            // The key is followed by empty strings because each
                                            // procedure expects its own number of values.
                                            // WorkOrder and Customer take the key plus three
                                            // blanks, Project and Supplier take the key plus one
                                            // blank, and Contact and Employee take the key alone.
                                            li_columnValue = new List<string>();
                                            li_columnValue.Add(matrixKey.ToString());
                                            li_columnValue.Add("");
                                            li_columnValue.Add("");
                                            li_columnValue.Add("");
                                            // The matrix query is added ahead of the object's
                                            // details query, and both are built from the same
                                            // value list.
                                            li_column.Add(CSQLManager.GetSQL(CEnumerator.Modules.Mail, (int)CEnumerator.Procedure.Get_Default_WorkOrder_Matrix, li_columnValue));
                                            li_column.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workorder, (int)CEnumerator.Procedure.Get_WorkOrder_Details_by_WO_ID, li_columnValue));
                                            break;
                                        case CEnumerator.Objects.Project:
                                            li_columnValue = new List<string>();
                                            li_columnValue.Add(matrixKey.ToString());
                                            li_columnValue.Add("");

                                            li_column.Add(CSQLManager.GetSQL(CEnumerator.Modules.Mail, (int)CEnumerator.Procedure.Get_Default_Project_Matrix, li_columnValue));
                                            li_column.Add(CSQLManager.GetSQL(CEnumerator.Modules.Project, (int)CEnumerator.Procedure.Get_Project_details_by_proj_ID, li_columnValue));
                                            break;
                                        case CEnumerator.Objects.Contact:
                                            li_columnValue = new List<string>();
                                            li_columnValue.Add(matrixKey.ToString());

                                            li_column.Add(CSQLManager.GetSQL(CEnumerator.Modules.Mail, (int)CEnumerator.Procedure.Get_Default_Contact_Matrix, li_columnValue));
                                            li_column.Add(CSQLManager.GetSQL(CEnumerator.Modules.Project, (int)CEnumerator.Procedure.Get_Contact_Detail, li_columnValue));
                                            break;
                                        case CEnumerator.Objects.Customer:
                                            li_columnValue = new List<string>();
                                            li_columnValue.Add(matrixKey.ToString());
                                            li_columnValue.Add("");
                                            li_columnValue.Add("");
                                            li_columnValue.Add("");

                                            li_column.Add(CSQLManager.GetSQL(CEnumerator.Modules.Mail, (int)CEnumerator.Procedure.Get_Default_Customer_Matrix, li_columnValue));
                                            li_column.Add(CSQLManager.GetSQL(CEnumerator.Modules.Customer, (int)CEnumerator.Procedure.Get_Customer_Details, li_columnValue));
                                            break;
                                        case CEnumerator.Objects.Supplier:
                                            li_columnValue = new List<string>();
                                            li_columnValue.Add(matrixKey.ToString());
                                            li_columnValue.Add("");

                                            li_column.Add(CSQLManager.GetSQL(CEnumerator.Modules.Mail, (int)CEnumerator.Procedure.Get_Default_Supplier_Matrix, li_columnValue));
                                            li_column.Add(CSQLManager.GetSQL(CEnumerator.Modules.Vendor, (int)CEnumerator.Procedure.Get_Supplier_Details, li_columnValue));
                                            break;
                                        case CEnumerator.Objects.Employee:
                                            li_columnValue = new List<string>();
                                            li_columnValue.Add(matrixKey.ToString());

                                            li_column.Add(CSQLManager.GetSQL(CEnumerator.Modules.Mail, (int)CEnumerator.Procedure.Get_Default_Employee_Matrix, li_columnValue));
                                            li_column.Add(CSQLManager.GetSQL(CEnumerator.Modules.Employee, (int)CEnumerator.Procedure.Get_Employee_Details, li_columnValue));
                                            break;
                                        // An unlisted object type adds no query, so the final
                                        // check sees an empty list and returns Failure.
                                        default:
                                            break;
                                    }
                                    break;
                                // Task sub-operations build only the matrix query for the object,
                                // without the second details query that the work-order
                                // sub-operations add.
                                case MailSubOperations.Task_Allocated:
                                case MailSubOperations.TaskTransfered:
                                case MailSubOperations.TaskHold:
                                case MailSubOperations.TaskCompleted:
                                    // As above, only liObjectIds[0] is used, and an empty list
                                    // ends in the catch block with Failure.
                                    matrixKey = -1;
                                    matrixKey = Convert.ToInt32(liObjectIds[0]);
                                    li_column = new List<string>();
                                    switch (eObjectType)
                                    {
                                        case CEnumerator.Objects.WorkOrder:
                                            li_columnValue = new List<string>();
                                            li_columnValue.Add(matrixKey.ToString());
                                            li_columnValue.Add("");
                                            li_columnValue.Add("");
                                            li_columnValue.Add("");
                                            li_column.Add(CSQLManager.GetSQL(CEnumerator.Modules.Mail, (int)CEnumerator.Procedure.Get_Default_WorkOrder_Matrix, li_columnValue));
                                            break;
                                        case CEnumerator.Objects.Project:
                                            li_columnValue = new List<string>();
                                            li_columnValue.Add(matrixKey.ToString());
                                            li_columnValue.Add("");

                                            li_column.Add(CSQLManager.GetSQL(CEnumerator.Modules.Mail, (int)CEnumerator.Procedure.Get_Default_Project_Matrix, li_columnValue));
                                            break;
                                        case CEnumerator.Objects.Contact:
                                            li_columnValue = new List<string>();
                                            li_columnValue.Add(matrixKey.ToString());

                                            li_column.Add(CSQLManager.GetSQL(CEnumerator.Modules.Mail, (int)CEnumerator.Procedure.Get_Default_Contact_Matrix, li_columnValue));
                                            break;
                                        case CEnumerator.Objects.Customer:
                                            li_columnValue = new List<string>();
                                            li_columnValue.Add(matrixKey.ToString());
                                            li_columnValue.Add("");
                                            li_columnValue.Add("");
                                            li_columnValue.Add("");

                                            li_column.Add(CSQLManager.GetSQL(CEnumerator.Modules.Mail, (int)CEnumerator.Procedure.Get_Default_Customer_Matrix, li_columnValue));
                                            break;
                                        case CEnumerator.Objects.Supplier:
                                            li_columnValue = new List<string>();
                                            li_columnValue.Add(matrixKey.ToString());
                                            li_columnValue.Add("");

                                            li_column.Add(CSQLManager.GetSQL(CEnumerator.Modules.Mail, (int)CEnumerator.Procedure.Get_Default_Supplier_Matrix, li_columnValue));

                                            break;
                                        case CEnumerator.Objects.Employee:
                                            li_columnValue = new List<string>();
                                            li_columnValue.Add(matrixKey.ToString());

                                            li_column.Add(CSQLManager.GetSQL(CEnumerator.Modules.Mail, (int)CEnumerator.Procedure.Get_Default_Employee_Matrix, li_columnValue));
                                            break;
                                        // An unlisted object type leaves li_column empty.
                                        default:
                                            break;
                                    }
                                    break;
                                // Other sub-operations of these document operations add no query.
                                default:
                                    break;
                            }
                            break;

                        case Mail.MailOperationList.MaterialRequest:
                        case Mail.MailOperationList.MaterialIssue:
                        case Mail.MailOperationList.MaterialReturn:
                            // For material documents, the sub-operation value is read as a Tender
                            // mail sub-operation, not as a MailSubOperations value.
                            switch ((Tender.TenderMailSubOperation)iMailSubObjectType)
                            {
                                case Tender.TenderMailSubOperation.MatReqSubmitForVerification:
                                case Tender.TenderMailSubOperation.MatReqApproved:
                                case Tender.TenderMailSubOperation.MatReqRejected:
                                    li_columnValue = new List<string>();
                                    // All ids are sent as one comma-separated value. For example,
                                    // [12, 15, 20] becomes the single string "12,15,20". li_column
                                    // is not reset here, but it is still the empty list created at
                                    // declaration.
                                    li_columnValue.Add(string.Join(",",liObjectIds));
                                    li_column.Add(CSQLManager.GetSQL(CEnumerator.Modules.Mail, (int)CEnumerator.Procedure.Get_Default_MaterialRequest_and_Object_Matrix, li_columnValue));

                                    break;
                                default:
                                    break;
                            }
                            break;
                        // Item mails only produce a query when the item was created; the break
                        // inside the if exits the switch with no query.
                        case Mail.MailOperationList.Item:
                            {
                                if ((ItemMailSubOperations)iMailSubObjectType != ItemMailSubOperations.Itemcreated)
                                {
                                    break;
                                }
                                li_columnValue = new List<string>();
                                // Like the material branch, every id goes into one comma-joined
                                // value, so several items can be looked up in one query.
                                li_columnValue.Add(string.Join(",", liObjectIds));
                                li_column.Add(CSQLManager.GetSQL(CEnumerator.Modules.Mail, (int)CEnumerator.Procedure.Get_Default_Item_Object_Matrix, li_columnValue));
                                break;
                            }
                    }
                }
                // Escalation mails use every id in liObjectIds joined by commas, not just the
                // first one. They build a single escalation matrix query and no details query.
                if (iContentType == (int)MailType.Escalation)
                {
                    switch (eMailObjects)
                    {
                        case Mail.MailOperationList.Quotation:
                        case Mail.MailOperationList.PurchaseOrder:
                        case Mail.MailOperationList.Invoice:
                        case Mail.MailOperationList.Receipt:
                        case Mail.MailOperationList.WorkOrder:
                        case Mail.MailOperationList.ProformaInvoice:
                        case Mail.MailOperationList.DebitNote:
                        case Mail.MailOperationList.ScrapSalesNote:
                        case Mail.MailOperationList.TaskOrder:
                            // WorkOrder_Received is not listed here, unlike the Register branch,
                            // so escalations for that sub-operation add no query.
                            switch ((MailSubOperations)iMailSubObjectType)
                            {
                                case MailSubOperations.WorkOrderSent:
                                case MailSubOperations.WorkOrder_Updated:
                                case MailSubOperations.WorkOrder_Completed:
                                case MailSubOperations.WorkOrder_Closed:
                                case MailSubOperations.Task_Allocated:
                                case MailSubOperations.TaskTransfered:
                                case MailSubOperations.TaskHold:
                                case MailSubOperations.POSent:
                                case MailSubOperations.TaskCompleted:
                                    // Only WorkOrder, Contact and Customer objects have escalation
                                    // queries; Project, Supplier and Employee fall to the default
                                    // and add nothing.
                                    switch (eObjectType)
                                    {
                                        case CEnumerator.Objects.WorkOrder:
                                            // li_column is recreated per case so that the list
                                            // holds exactly one escalation query.
                                            li_column = new List<string>();
                                            li_columnValue = new List<string>();
                                            li_columnValue.Add(string.Join(",", liObjectIds));
                                            li_column.Add(CSQLManager.GetSQL(CEnumerator.Modules.Mail, (int)CEnumerator.Procedure.Get_Default_Escalation_WorkOrder_Matrix, li_columnValue));
                                            break;
                                        case CEnumerator.Objects.Contact:
                                            li_column = new List<string>();
                                            li_columnValue = new List<string>();
                                            li_columnValue.Add(string.Join(",", liObjectIds));
                                            li_column.Add(CSQLManager.GetSQL(CEnumerator.Modules.Mail, (int)CEnumerator.Procedure.Get_Default_Escalation_Contact_Matrix, li_columnValue));
                                            break;
                                        case CEnumerator.Objects.Customer:
                                            li_column = new List<string>();
                                            li_columnValue = new List<string>();
                                            li_columnValue.Add(string.Join(",", liObjectIds));
                                            li_column.Add(CSQLManager.GetSQL(CEnumerator.Modules.Mail, (int)CEnumerator.Procedure.Get_Default_Escalation_Customer_Matrix, li_columnValue));
                                            break;
                                        default:
                                            break;
                                    }
                                    break;
                                default:
                                    break;
                            }
                            break;
                        // Operations other than the document-style ones add no escalation query.
                        default:
                            break;
                    }
                }
                // The database is only called when at least one query was chosen; otherwise
                // eResult stays Failure and the caller keeps the empty DataSet from above.
                if (li_column.Count > 0)
                {
                    oDsMailConfig = new DataSet();
                    // The new DataSet on the line before is replaced right away by GetData's
                    // result. If GetData returns null, the caller receives null, and the check
                    // below returns Failure.
                    oDsMailConfig = oDBManager.GetData(li_column);
                    // Success depends only on the first table having rows, even when two queries
                    // were sent. The caller must check for itself whether any later table is
                    // empty.
                    if (oDsMailConfig != null && oDsMailConfig.Tables.Count > 0 && oDsMailConfig.Tables[0].Rows.Count > 0)
                    {
                        eResult = CEnumerator.ReturnCode.Success;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a missing first id, is reported as Mail message 1 with
                // the exception text, and the method returns Failure instead of throwing.
                li_columnLabel = new List<string>();
                li_columnLabel.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Mail, 1, li_columnLabel));
            }
            finally
            {
                // Closes the diagnostics pair opened at the start of the try, whether or not a
                // query ran or an exception was caught.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                li_columnLabel = null;
                li_column = null;
                li_columnValue = null;
            }
            return eResult;
        }
    }
}
