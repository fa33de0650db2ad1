/*
 * Saves one order specialisation and its child areas, attachments and resources, where each
 * record's OPERATION_ID picks what is queued: for children 0 adds a new row, 1 updates set fields
 * and 2 queues a removal statement, while on the parent 0 creates, 2 removes and 1 only reloads
 * the stored row. ManageOrderSpecialisation first validates, resolves the order-specialisation id
 * and builds every statement into one list before any transaction starts. It then opens a
 * transaction, removes the bill of quantity for a removed specialisation, runs the list, creates a
 * bill of quantity for a new one, commits and logs. moBaton carries the user id, client time zone
 * and the message list that failures report into, and eDBReturnCode tells the finally block
 * whether a rollback is still owed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_DataContract.Projects;
using Wrench_FileManager;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

using C = Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Returns SUCCESS only after the queued SQL ran, any bill-of-quantity step succeeded and
        /// the commit went through. Every other path returns FAILURE or the unchanged initial
        /// value, with a reason added to moBaton.Messages on some paths. For a new specialisation
        /// the generated id is written back into
        /// oSpecialisation.specialisationDetails.ORDER_SPECIALISATION_ID. For an existing one,
        /// ORDER_ID is overwritten with the stored value.
        /// </summary>
        public C.ReturnCode ManageOrderSpecialisation(Specialisation oSpecialisation)
        {
            #region <Initialisation>

            #region <Variables>

            CDiagnostics diagnose = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = new CTools(ref moBaton);
            CDocument oDocument = null;
            CBillOfQuantity oBillOfQuantity = null;

            Wrench_DataContract.BillOfQuantity.BOQHdr BOQHdr;

            DataSet DataSet = null;

            // Starts as FAILURE so that every early return and the catch path report failure
            // unless the success branch near the end is reached.
            C.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.FAILURE;
            // Stays DB_TRANSACTION_NULL until Begin succeeds; the finally block rolls back only
            // while this holds SUCCESS, so returns taken before Begin never attempt a rollback.
            C.ReturnCode eDBReturnCode = Wrench_Shared.CEnumerator.ReturnCode.DB_TRANSACTION_NULL;
            List<string> asParameters = new List<string>();
            List<string> asOperationParameters = new List<string>();
            // Collects every statement for one ExecuteSQL batch, in the order specialisation row,
            // areas, attachments, resources.
            List<string> lsSQL = new List<string>();

            // Shared key for every child statement; set once in the Insert region below and read
            // by all later regions.
            int iORDER_SPECIALISATION_ID = -1;
            int iORDER_ID = -1;
            int iBOQ_ID = -1;
            string sSPECIALISATION_NAME = string.Empty;
            string sLogMessage = string.Empty;
            #endregion

            #endregion <Initialisation>

            try
            {
                diagnose.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Initialisation);
                oDBManager = new CDBManager(ref moBaton);

                #region <Validate>

                // Validation failure returns before any id is drawn or any SQL is built, and no
                // transaction exists yet to undo.
                if (ValidateManageOrderSpecialisation(oSpecialisation) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                {
                    return eReturnCode;
                }

                #endregion </Validate>

                #region <Insert>

                // Parent OPERATION_ID 0 means a new specialisation, so a fresh id is drawn here
                // instead of being read from the input.
                if (oSpecialisation.specialisationDetails.OPERATION_ID == 0)
                {
                    // Draws one id for the ORDER_SPECIALISATION_ID sequence; the child rows below
                    // reuse the same value as their foreign key.
                    iORDER_SPECIALISATION_ID = GetNextId(Wrench_Shared.CEnumerator.Project.Identifiers.ORDER_SPECIALISATION_ID, 1);
                    DataSet = new DataSet();

                    // Each MakeParm appends one column name, type, value and operator to the
                    // DataSet, and GetSQL below turns the set for the ORDER_SPECIALISATION table
                    // into one statement. ORDER_ID.Value throws if the caller sent no order id,
                    // and the catch block reports it.
                    CSQLManager.MakeParm(ref DataSet, "ORDER_SPECIALISATION_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, iORDER_SPECIALISATION_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref DataSet, "ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oSpecialisation.specialisationDetails.ORDER_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref DataSet, "SPECIALISATION_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oSpecialisation.specialisationDetails.SPECIALISATION_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref DataSet, "CREATED_BY", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, moBaton.iUserId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                    // CREATED_ON comes from oTools.GetDate, so the same source dates every row
                    // this call adds.
                    CSQLManager.MakeParm(ref DataSet, "CREATED_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);

                    lsSQL.Add(CSQLManager.GetSQL("ORDER_SPECIALISATION", DataSet));

                    #region <Get Specialisation Name>

                    // A fresh DataSet is needed so the insert columns above are not carried into
                    // the lookup filter; only SPECIALISATION_ID filters the master table.
                    DataSet = new DataSet();

                    CSQLManager.MakeParm(ref DataSet, "SPECIALISATION_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oSpecialisation.specialisationDetails.SPECIALISATION_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);

                    // The name is used only in the log message after commit, but a failed lookup
                    // still aborts the whole call with message 389 before any transaction starts.
                    if (oDBManager.GetFieldValue("SPECIALISATION_MASTER", "SPECIALISATION_NAME", ref sSPECIALISATION_NAME, DataSet) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PROJECT_MANAGEMENT, 389, null));

                        return eReturnCode;
                    }

                    #endregion
                }
                else
                {
                    // The explicit cast of the nullable id throws when it is null; the catch block
                    // turns that into a message and the method returns FAILURE.
                    iORDER_SPECIALISATION_ID = (int)oSpecialisation.specialisationDetails.ORDER_SPECIALISATION_ID;

                    asOperationParameters = new List<string>();
                    asOperationParameters.Add(iORDER_SPECIALISATION_ID.ToString());
                    // Query 260 takes the order-specialisation id as its only parameter, and its
                    // first row supplies SPECIALISATION_NAME and ORDER_ID.
                    DataSet = oDBManager.GetData(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.PROJECT_MANAGEMENT, 260, asOperationParameters));

                    // A missing DataSet, no tables or no rows all count as an unknown
                    // specialisation and report the same message 389 as the name lookup in the
                    // new-record branch.
                    if (DataSet == null || DataSet.Tables.Count == 0 || DataSet.Tables[0].Rows.Count == 0)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PROJECT_MANAGEMENT, 389, null));

                        return eReturnCode;
                    }

                    sSPECIALISATION_NAME = DataSet.Tables[0].Rows[0]["SPECIALISATION_NAME"].ToString();
                    // TryParse leaves iORDER_ID at 0 when the stored value is not an integer, and
                    // that 0 is then written back as the order id.
                    int.TryParse(DataSet.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iORDER_ID);
                    // Writing the stored ORDER_ID back lets the log call after commit read
                    // ORDER_ID.Value even when the caller sent only the order-specialisation id.
                    oSpecialisation.specialisationDetails.ORDER_ID = iORDER_ID;

                    // Parent removal queues four statements, each taking only the
                    // order-specialisation id; they run in this order, ahead of any child
                    // statements added below.
                    if (oSpecialisation.specialisationDetails.OPERATION_ID == 2)
                    {
                        asOperationParameters = new List<string>();
                        asOperationParameters.Add(iORDER_SPECIALISATION_ID.ToString());
                        lsSQL.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.PROJECT_MANAGEMENT, 2155, asOperationParameters));
                        lsSQL.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.PROJECT_MANAGEMENT, 2156, asOperationParameters));
                        lsSQL.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.PROJECT_MANAGEMENT, 2157, asOperationParameters));
                        lsSQL.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.PROJECT_MANAGEMENT, 2158, asOperationParameters));
                    }
                }

                #endregion

                #region <Areas>

                // A null or empty area list adds nothing. Only OPERATION_ID 0 and 2 are handled
                // here, so an area marked 1 or any other value is ignored.
                if (oSpecialisation.specialisationAreas != null && oSpecialisation.specialisationAreas.Count > 0)
                {
                    for (int i = 0; i < oSpecialisation.specialisationAreas.Count; i++)
                    {
                        if (oSpecialisation.specialisationAreas[i].OPERATION_ID == 0)
                        {
                            DataSet = new DataSet();

                            CSQLManager.MakeParm(ref DataSet, "ORDER_SPECIALISATION_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, iORDER_SPECIALISATION_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                            // ORD_AREA_ID.Value throws when the area has no id, which aborts the
                            // whole call through the catch block.
                            CSQLManager.MakeParm(ref DataSet, "ORD_AREA_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oSpecialisation.specialisationAreas[i].ORD_AREA_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref DataSet, "CREATED_BY", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, moBaton.iUserId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref DataSet, "CREATED_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);

                            lsSQL.Add(CSQLManager.GetSQL("ORDER_SPECIALISATION_AREA", DataSet));
                        }
                        else if (oSpecialisation.specialisationAreas[i].OPERATION_ID == 2)
                        {
                            asOperationParameters = new List<string>();
                            asOperationParameters.Add(iORDER_SPECIALISATION_ID.ToString());
                            // Removal of an area is keyed by the pair (order-specialisation id,
                            // area id), passed to statement 2159 in that order.
                            asOperationParameters.Add(oSpecialisation.specialisationAreas[i].ORD_AREA_ID.Value.ToString());
                            lsSQL.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.PROJECT_MANAGEMENT, 2159, asOperationParameters));
                        }
                    }
                }

                #endregion

                #region <Attachments>

                // Attachments marked 0 are added, 1 updated and 2 removed; other OPERATION_ID
                // values are skipped.
                if (oSpecialisation.specialisationAttachments != null && oSpecialisation.specialisationAttachments.Count > 0)
                {
                    // One CDocument instance and one id slot serve every attachment in the loop.
                    oDocument = new CDocument(ref moBaton);
                    int iOBJECT_ID = -1;

                    for (int i = 0; i < oSpecialisation.specialisationAttachments.Count; i++)
                    {

                        if (oSpecialisation.specialisationAttachments[i].OPERATION_ID == 0)
                        {
                            // Only attachments with OBJECT_TYPE 49 go through file storage. Any
                            // other type must already carry its OBJECT_ID, because the insert
                            // below reads OBJECT_ID.Value.
                            if (oSpecialisation.specialisationAttachments[i].OBJECT_TYPE.Value == 49)
                            {
                                // Reset for each attachment so an id returned for an earlier file
                                // can never be recorded against this one.
                                iOBJECT_ID = -1;

                                // With OBJECT_TYPE 49 but no FILE_URL, no file is stored and the
                                // caller's OBJECT_ID is used unchanged.
                                if (oSpecialisation.specialisationAttachments[i].FILE_URL != null && oSpecialisation.specialisationAttachments[i].FILE_URL.Length > 0)
                                {
                                    // ManageFile stores the file under REF_SPECIALISATION_FILES
                                    // and returns its new id through the ref argument. On failure
                                    // the call returns before the transaction begins, and this
                                    // method does nothing about files stored for earlier
                                    // attachments in the loop.
                                    if (oDocument.ManageFile(Wrench_Shared.CEnumerator.Document.DocumentType.REF_SPECIALISATION_FILES, oSpecialisation.specialisationAttachments[i].FILE_NAME, oSpecialisation.specialisationAttachments[i].FILE_URL, "", 0, ref iOBJECT_ID, "", -1, "", "", 0, 0, 0.0f, null, -1, -1) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                                    {
                                        return eReturnCode;
                                    }

                                    // The new file id is written back into the attachment so the
                                    // OBJECT_ID parameter built just below picks it up.
                                    oSpecialisation.specialisationAttachments[i].OBJECT_ID = iOBJECT_ID;
                                }
                            }

                            DataSet = new DataSet();

                            CSQLManager.MakeParm(ref DataSet, "ORDER_SPECIALISATION_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, iORDER_SPECIALISATION_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref DataSet, "OBJECT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oSpecialisation.specialisationAttachments[i].OBJECT_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref DataSet, "OBJECT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oSpecialisation.specialisationAttachments[i].OBJECT_TYPE.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);                            
                            CSQLManager.MakeParm(ref DataSet, "ATTACHMENT_DESCRIPTION", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, oSpecialisation.specialisationAttachments[i].ATTACHMENT_DESCRIPTION, Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                            // ATTACHMENT_TYPE is optional, so when it is null the column is simply
                            // absent from the new row's statement. ATTACHMENT_DESCRIPTION, by
                            // contrast, is always passed.
                            if(oSpecialisation.specialisationAttachments[i].ATTACHMENT_TYPE != null)
                            {
                                CSQLManager.MakeParm(ref DataSet, "ATTACHMENT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oSpecialisation.specialisationAttachments[i].ATTACHMENT_TYPE.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                            }
                            CSQLManager.MakeParm(ref DataSet, "CREATED_BY", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, moBaton.iUserId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref DataSet, "CREATED_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);

                            lsSQL.Add(CSQLManager.GetSQL("ORDER_SPECIALISATION_ATTACHMENTS", DataSet));

                        }
                        else if (oSpecialisation.specialisationAttachments[i].OPERATION_ID == 1)
                        {
                            // Update path: only fields the caller set become part of the SET
                            // clause, so null fields keep their stored values.
                            DataSet = new DataSet();

                            if (oSpecialisation.specialisationAttachments[i].ATTACHMENT_DESCRIPTION != null)
                            {
                                CSQLManager.MakeParm(ref DataSet, "ATTACHMENT_DESCRIPTION", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, oSpecialisation.specialisationAttachments[i].ATTACHMENT_DESCRIPTION, Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                            }
                            if (oSpecialisation.specialisationAttachments[i].ATTACHMENT_TYPE != null)
                            {
                                CSQLManager.MakeParm(ref DataSet, "ATTACHMENT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oSpecialisation.specialisationAttachments[i].ATTACHMENT_TYPE.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                            }

                            // A fresh DataSet has no tables, so when neither field was set this
                            // check fails and no update is queued at all, instead of one with an
                            // empty SET clause.
                            if (DataSet != null && DataSet.Tables.Count > 0 && DataSet.Tables[0].Rows.Count > 0)
                            {
                                asOperationParameters = new List<string>();

                                // Statement 1047 takes four ordered parameters: the SET clause
                                // built for the client time zone, then the order-specialisation
                                // id, object id and object type that identify the row. For
                                // example, setting only ATTACHMENT_TYPE to 3 yields a SET clause
                                // for that column alone, followed by the three ids.
                                asOperationParameters.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, DataSet));
                                asOperationParameters.Add(iORDER_SPECIALISATION_ID.ToString());
                                asOperationParameters.Add(oSpecialisation.specialisationAttachments[i].OBJECT_ID.Value.ToString());
                                asOperationParameters.Add(oSpecialisation.specialisationAttachments[i].OBJECT_TYPE.Value.ToString());

                                lsSQL.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.PROJECT_MANAGEMENT, 1047, asOperationParameters));
                            }
                        }
                        else if (oSpecialisation.specialisationAttachments[i].OPERATION_ID == 2)
                        {
                            asOperationParameters = new List<string>();
                            asOperationParameters.Add(iORDER_SPECIALISATION_ID.ToString());
                            asOperationParameters.Add(oSpecialisation.specialisationAttachments[i].OBJECT_ID.Value.ToString());
                            asOperationParameters.Add(oSpecialisation.specialisationAttachments[i].OBJECT_TYPE.Value.ToString());

                            // Removal is keyed by order-specialisation id, object id and object
                            // type, so it assumes the caller sends the attachment's existing
                            // OBJECT_ID.
                            lsSQL.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.PROJECT_MANAGEMENT, 2160, asOperationParameters));
                        }
                    }
                }

                #endregion

                #region <Resources>

                // Resources follow the same 0/1/2 pattern as attachments and are keyed by USER_ID
                // within the order specialisation.
                if (oSpecialisation.specialisationResources != null && oSpecialisation.specialisationResources.Count > 0)
                {
                    for (int i = 0; i < oSpecialisation.specialisationResources.Count; i++)
                    {
                        if (oSpecialisation.specialisationResources[i].OPERATION_ID == 0)
                        {
                            DataSet = new DataSet();

                            CSQLManager.MakeParm(ref DataSet, "ORDER_SPECIALISATION_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, iORDER_SPECIALISATION_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref DataSet, "USER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oSpecialisation.specialisationResources[i].USER_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);

                            // Each BOQ permission flag is added only when set, so a new resource
                            // row leaves unset flags out of the statement.
                            if (oSpecialisation.specialisationResources[i].CAN_ADD_BOQ != null)
                            {
                                CSQLManager.MakeParm(ref DataSet, "CAN_ADD_BOQ", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oSpecialisation.specialisationResources[i].CAN_ADD_BOQ.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                            }
                            if (oSpecialisation.specialisationResources[i].CAN_EDIT_BOQ != null)
                            {
                                CSQLManager.MakeParm(ref DataSet, "CAN_EDIT_BOQ", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oSpecialisation.specialisationResources[i].CAN_EDIT_BOQ.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                            }
                            if (oSpecialisation.specialisationResources[i].CAN_REMOVE_BOQ != null)
                            {
                                CSQLManager.MakeParm(ref DataSet, "CAN_REMOVE_BOQ", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oSpecialisation.specialisationResources[i].CAN_REMOVE_BOQ.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                            }
                            if (oSpecialisation.specialisationResources[i].CAN_VIEW_BOQ != null)
                            {
                                CSQLManager.MakeParm(ref DataSet, "CAN_VIEW_BOQ", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oSpecialisation.specialisationResources[i].CAN_VIEW_BOQ.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                            }

                            lsSQL.Add(CSQLManager.GetSQL("ORDER_SPECIALISATION_RESOURCES", DataSet));
                        }
                        else if (oSpecialisation.specialisationResources[i].OPERATION_ID == 1)
                        {
                            DataSet = new DataSet();

                            if (oSpecialisation.specialisationResources[i].CAN_ADD_BOQ != null)
                            {
                                CSQLManager.MakeParm(ref DataSet, "CAN_ADD_BOQ", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oSpecialisation.specialisationResources[i].CAN_ADD_BOQ.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                            }
                            if (oSpecialisation.specialisationResources[i].CAN_EDIT_BOQ != null)
                            {
                                CSQLManager.MakeParm(ref DataSet, "CAN_EDIT_BOQ", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oSpecialisation.specialisationResources[i].CAN_EDIT_BOQ.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                            }
                            if (oSpecialisation.specialisationResources[i].CAN_REMOVE_BOQ != null)
                            {
                                CSQLManager.MakeParm(ref DataSet, "CAN_REMOVE_BOQ", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oSpecialisation.specialisationResources[i].CAN_REMOVE_BOQ.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                            }
                            if (oSpecialisation.specialisationResources[i].CAN_VIEW_BOQ != null)
                            {
                                CSQLManager.MakeParm(ref DataSet, "CAN_VIEW_BOQ", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oSpecialisation.specialisationResources[i].CAN_VIEW_BOQ.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                            }

                            // As with attachments, an update where all four flags are null leaves
                            // the DataSet without tables and queues nothing for this resource.
                            if (DataSet != null && DataSet.Tables.Count > 0 && DataSet.Tables[0].Rows.Count > 0)
                            {
                                asOperationParameters = new List<string>();

                                // Statement 1048 receives the SET clause first, then the
                                // order-specialisation id and user id that pick the row.
                                asOperationParameters.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, DataSet));
                                asOperationParameters.Add(iORDER_SPECIALISATION_ID.ToString());
                                asOperationParameters.Add(oSpecialisation.specialisationResources[i].USER_ID.Value.ToString());

                                lsSQL.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.PROJECT_MANAGEMENT, 1048, asOperationParameters));
                            }
                        }
                        else if (oSpecialisation.specialisationResources[i].OPERATION_ID == 2)
                        {
                            asOperationParameters = new List<string>();
                            asOperationParameters.Add(iORDER_SPECIALISATION_ID.ToString());
                            asOperationParameters.Add(oSpecialisation.specialisationResources[i].USER_ID.Value.ToString());

                            // Removal by statement 2161 takes only the order-specialisation id and
                            // user id; any flag values sent with it are not used.
                            lsSQL.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.PROJECT_MANAGEMENT, 2161, asOperationParameters));
                        }
                    }
                }

                #endregion

                #region <Execute Queries>

                // The transaction starts only after every statement is built. From here on, while
                // eDBReturnCode is SUCCESS, any return or exception ends with a rollback in the
                // finally block.
                eDBReturnCode = oDBManager.DBTransaction(Wrench_Shared.CEnumerator.DBManager.DBTransactionCode.Begin);

                // Only an explicit FAILURE aborts; any other non-SUCCESS code lets the method
                // continue, and then the finally block will not roll back.
                if (eDBReturnCode == Wrench_Shared.CEnumerator.ReturnCode.FAILURE)
                {
                    return Wrench_Shared.CEnumerator.ReturnCode.FAILURE;
                }

                // For a removed specialisation, its bill of quantity is looked up and removed
                // before the queued statements run.
                if (oSpecialisation.specialisationDetails.OPERATION_ID == 2)
                {
                    #region <Delete BOQ>

                    DataSet = new DataSet();
                    CSQLManager.MakeParm(ref DataSet, "ORDER_SPECIALISATION_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, iORDER_SPECIALISATION_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);

                    // The BOQ_HDR row is found by ORDER_SPECIALISATION_ID; if none is found, the
                    // method returns FAILURE and the open transaction is rolled back in the
                    // finally block.
                    if (oDBManager.GetFieldValue("BOQ_HDR", "BOQ_ID", ref iBOQ_ID, DataSet) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                    {
                        return Wrench_Shared.CEnumerator.ReturnCode.FAILURE;
                    }

                    oBillOfQuantity = new CBillOfQuantity(ref moBaton);

                    BOQHdr = new Wrench_DataContract.BillOfQuantity.BOQHdr();
                    BOQHdr.BOQ_ID = iBOQ_ID;
                    // PROCESS_ID is passed through from the input unchanged for CBillOfQuantity to
                    // use.
                    BOQHdr.PROCESS_ID = oSpecialisation.PROCESS_ID;

                    if (oBillOfQuantity.RemoveBOQ(BOQHdr) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                    {
                        return Wrench_Shared.CEnumerator.ReturnCode.FAILURE;
                    }

                    #endregion
                }

                // An empty list skips ExecuteSQL, so eReturnCode keeps its initial FAILURE and the
                // method goes on to the finally block without the create, commit or log steps.
                if (lsSQL.Count > 0)
                {
                    eReturnCode = oDBManager.ExecuteSQL(lsSQL);
                }

                // Only a successful batch leads to the commit; otherwise control falls through to
                // the finally block, which rolls back.
                if (eReturnCode == Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                {
                    // A new specialisation gets its bill of quantity only after its statements ran
                    // successfully inside the same open transaction, linked by ORDER_ID and the
                    // new order-specialisation id.
                    if (oSpecialisation.specialisationDetails.OPERATION_ID == 0)
                    {
                        #region <Create BOQ>

                        oBillOfQuantity = new CBillOfQuantity(ref moBaton);

                        BOQHdr = new Wrench_DataContract.BillOfQuantity.BOQHdr();
                        BOQHdr.ORDER_ID = oSpecialisation.specialisationDetails.ORDER_ID;
                        BOQHdr.ORDER_SPECIALISATION_ID = iORDER_SPECIALISATION_ID;
                        BOQHdr.PROCESS_ID = oSpecialisation.PROCESS_ID;

                        // A failure here returns FAILURE while eDBReturnCode is still SUCCESS, so
                        // the finally block rolls back the rows just written.
                        if (oBillOfQuantity.CreateBOQ(BOQHdr) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                        {
                            return Wrench_Shared.CEnumerator.ReturnCode.FAILURE;
                        }

                        // The id is handed back to the caller only once the bill of quantity
                        // exists, so a failed call never exposes a generated id.
                        oSpecialisation.specialisationDetails.ORDER_SPECIALISATION_ID = iORDER_SPECIALISATION_ID;

                        #endregion
                    }

                    // Cleared before the commit attempt so the finally block never issues a
                    // rollback after a commit, whether or not the commit succeeded.
                    eDBReturnCode = Wrench_Shared.CEnumerator.ReturnCode.DB_TRANSACTION_NULL;

                    if (oDBManager.DBTransaction(Wrench_Shared.CEnumerator.DBManager.DBTransactionCode.Commit) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                    {
                        // A failed commit is written to the transaction error log and reported as
                        // FAILURE; no rollback follows because eDBReturnCode was already cleared.
                        oTools.TransactionErrorLogger("Method Name : ManageBOQ" + "\t" + " Transaction Commit Failed");

                        return Wrench_Shared.CEnumerator.ReturnCode.FAILURE;
                    }

                    #region <Log Operation>

                    // The parent OPERATION_ID picks the log text. A value other than 0, 1 or 2
                    // leaves sLogMessage empty, but LogOperation is still called with it.
                    if (oSpecialisation.specialisationDetails.OPERATION_ID == 0)
                    {
                        sLogMessage = "Specialisation '" + sSPECIALISATION_NAME + "' added to the project.";
                    }
                    else if (oSpecialisation.specialisationDetails.OPERATION_ID == 1)
                    {
                        sLogMessage = "Specialisation '" + sSPECIALISATION_NAME + "' details updated.";
                    }
                    else if (oSpecialisation.specialisationDetails.OPERATION_ID == 2)
                    {
                        sLogMessage = "Specialisation '" + sSPECIALISATION_NAME + "' removed from the project.";
                    }

                    // The log entry is recorded against the ORDER_MASTER object for this order,
                    // using the name from whichever branch read SPECIALISATION_NAME, and only
                    // after the commit succeeded.
                    LogOperation(Wrench_Shared.CEnumerator.Project.Operations.PROJECT_ORDER_SPECIALISATION_MANAGEMENT, Wrench_Shared.CEnumerator.Objects.ORDER_MASTER, oSpecialisation.specialisationDetails.ORDER_ID.Value, 0, sLogMessage);

                    #endregion

                    // The only place SUCCESS is assigned as the result after a committed change.
                    eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;
                }

                #endregion
            }
            catch (Exception e)
            {
                #region Catch

                // The exception text becomes the single parameter of message 1. eReturnCode is
                // left as it was, and the finally block still decides on the rollback.
                asParameters = new List<string>();
                asParameters.Add(e.Message);

                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PROJECT_MANAGEMENT, 1, asParameters));

                #endregion
            }
            finally
            {
                #region <Finally>

                // Short-circuit evaluation means Rollback is called only when a transaction was
                // begun and not yet handed to Commit. A failed rollback is logged but does not
                // change the return value.
                if (eDBReturnCode == Wrench_Shared.CEnumerator.ReturnCode.SUCCESS && oDBManager.DBTransaction(Wrench_Shared.CEnumerator.DBManager.DBTransactionCode.Rollback) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                {
                    oTools.TransactionErrorLogger("Method Name : ManageBOQ" + "\t" + " Transaction Rollback Failed");
                }

                // The finalisation diagnosis runs on every path, including early returns and
                // exceptions, pairing with the initialisation call at the start of the try block.
                diagnose.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Finalisation);
                diagnose = null;
                oDBManager = null;
                oTools = null;
                asParameters = null;
                asOperationParameters = null;
                lsSQL = null;
                DataSet = null;

                #endregion
            }

            // Reached after the catch block or a failed batch; every successful path also ends
            // here, with eReturnCode set to SUCCESS.
            return eReturnCode;
        }
    }
}
