/*
 * Keeps the links between an order and its document numbering templates, and separately deletes an
 * order's employee, material and equipment booking rows. GetSchemaManageNumberingTemplate builds
 * the empty input DataSet that a caller fills: one INPUT_MAIN row naming the order, rows to link
 * in ADD_DOC_NUM_TEMPLATE and rows to unlink in REMOVE_DOC_NUM_TEMPLATE. ManageNumberingTemplate
 * is the entry point. It calls ValidateManageNumberingTemplate, which first calls
 * ValidateDataManageNumberingTemplate to check the table shape and then checks the order and
 * template IDs against the database. Only when both pass are the delete and insert statements
 * queued and sent in one ExecuteSQL call. Failures are reported as messages on the shared moBaton
 * plus a CEnumerator.ReturnCode; GetSchemaManageNumberingTemplate has no catch, so its exceptions
 * reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_DataContract;
using Wrench_MessageBank;

namespace PelvaNix
{
    /// <summary>
    /// This class handles all the  project related activities
    /// </summary>
    public partial class CProjects
    {		
		#region Project related Methods
		
		
        /// <summary>
        /// Removes loading details data of resources
        /// </summary>
        /// <param name="iOrderID">Order Identifier</param>
        /// <param name="iTimeBookingMode">Time booking mode</param>
        /// <returns>Return 1 if success and -1 if failed</returns>
        public CEnumerator.ReturnCode RemoveResourceLoadingDetails(int iOrderID, int iTimeBookingMode)
        {
            System.Collections.Generic.List<string> asMessage = null;
            // The result starts as business error, so every path that does not reach a successful
            // ExecuteSQL returns GNRTL_BUSINESS_ERROR, including a booking mode that matches
            // neither branch below.
            CEnumerator.ReturnCode enmReturn = CEnumerator.ReturnCode.GNRTL_BUSINESS_ERROR;
            // The diagnostics object works on the shared baton. The OnEntry call below is paired
            // with the OnExit call in finally, so the exit is logged on every path, including the
            // early return on bad arguments.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            List<string> sParamValues = null;
            System.Collections.Generic.List<string> asQueries = new System.Collections.Generic.List<string>();
            string sQuery = string.Empty;
            string sFldsToUpdate = string.Empty;
            string sWhereFields = string.Empty;


            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OnEntry);

                // An order ID below 1 or a negative booking mode adds common message 2 and returns
                // before any SQL is built.
                if (iOrderID < 1 || iTimeBookingMode < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, -1, CEnumerator.ReturnCode.GNRTL_BUSINESS_ERROR);
                    return enmReturn;
                }

                // The order ID is the only parameter, and the three delete queries chosen below
                // share it.
                sParamValues = new System.Collections.Generic.List<string>();
                sParamValues.Add(iOrderID.ToString());

                // Mode 0 picks the plain delete queries and mode 1 picks the _MS variants. A mode
                // above 1 passes the guard but adds no query, so asQueries stays empty and the
                // method returns business error without adding a message.
                if(iTimeBookingMode == 0) // Duration
                {
                    asQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.QueryIndex.DELETE_EMPLOYEE_BOOKING, sParamValues));
                    asQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.QueryIndex.DELETE_MATERIAL_BOOKING, sParamValues));
                    asQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.QueryIndex.DELETE_EQUIPMENT_BOOKING, sParamValues));
                }
                else if(iTimeBookingMode == 1) // MileStone
                {
                    asQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.QueryIndex.DELETE_EMPLOYEE_BOOKING_MS, sParamValues));
                    asQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.QueryIndex.DELETE_MATERIAL_BOOKING_MS, sParamValues));
                    asQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.QueryIndex.DELETE_EQUIPMENT_BOOKING_MS, sParamValues));
                }                

                // All three deletes go to ExecuteSQL as one list. Only GNRTL_SUCCESS from that
                // call turns the result into success; any other code leaves business error.
                if (asQueries.Count > 0)
                {
                    CDBManager oDBManager = new CDBManager(ref moBaton);
                    if (oDBManager.ExecuteSQL(asQueries) == CEnumerator.ReturnCode.GNRTL_SUCCESS)
                    {
                        enmReturn = CEnumerator.ReturnCode.GNRTL_SUCCESS;
                    }
                }

            }
            catch (Exception ex)
            {
                // The exception text becomes the parameter of common message 1, so the caller
                // learns the cause through the baton and not through a thrown exception.
                asMessage = new System.Collections.Generic.List<string>();
                asMessage.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 1, asMessage), "", -1, -1, "", 1, null,
                    CEnumerator.MessageType.ERROR, -1, CEnumerator.ReturnCode.GNRTL_BUSINESS_ERROR);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OnExit);

                //Housekeeping code
                oDiagnostics = null;
                asMessage = null;
                sParamValues = null;
                asQueries = null;
            }
            return enmReturn;
        }

        

        #endregion

        /// <summary>
        /// Builds the empty input DataSet that the caller fills before calling
        /// ManageNumberingTemplate. The table and column names set here must match the names read
        /// by ValidateDataManageNumberingTemplate, ValidateManageNumberingTemplate and
        /// ManageNumberingTemplate. There is no catch block, so a failure inside CTools propagates
        /// to the caller after the exit diagnostic in finally.
        /// </summary>
        public DataSet GetSchemaManageNumberingTemplate()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsInput = null;
            DataTable oDTReference = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OnEntry);

                CTools oTools = new CTools(ref moBaton);
                oDsInput = new DataSet();

                #region Main
                // INPUT_MAIN carries the process and the single order being changed. Later code
                // reads ORDER_ID only from its first row.
                oDTReference = new DataTable();
                oDTReference.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDTReference, "PROCESS_ID",
                                            CEnumerator.DBManager.DataTypes.Integer,
                                            bIsNullable: false);
                oTools.AddInputDataColumn(ref oDTReference, "ORDER_ID",
                                            CEnumerator.DBManager.DataTypes.Integer,
                                            bIsNullable: false);                
                oDsInput.Tables.Add(oDTReference);
                #endregion

                #region Add
                // Each add row names one template plus three optional type flags.
                // ManageNumberingTemplate stores a null flag as YesOrNo.Yes, and
                // ValidateManageNumberingTemplate accepts only Yes or No for a flag that is set.
                oDTReference = new DataTable();
                oDTReference.TableName = "ADD_DOC_NUM_TEMPLATE";
                oTools.AddInputDataColumn(ref oDTReference, "PROCESS_ID",
                                            CEnumerator.DBManager.DataTypes.Integer,
                                            bIsNullable: false);

                oTools.AddInputDataColumn(ref oDTReference, "DOC_NUM_TEMPLATE_ID",
                                            CEnumerator.DBManager.DataTypes.Integer,
                                            bIsNullable: true);

                oTools.AddInputDataColumn(ref oDTReference, "IS_INTERNAL_TYPE",
                                            CEnumerator.DBManager.DataTypes.Integer,
                                            bIsNullable: true);

                oTools.AddInputDataColumn(ref oDTReference, "IS_CLIENT_TYPE",
                                            CEnumerator.DBManager.DataTypes.Integer,
                                            bIsNullable: true);

                oTools.AddInputDataColumn(ref oDTReference, "IS_VENDOR_TYPE",
                                            CEnumerator.DBManager.DataTypes.Integer,
                                            bIsNullable: true);

                oDsInput.Tables.Add(oDTReference);
                #endregion

                #region Remove
                // A remove row needs only the template ID. ManageNumberingTemplate turns each row
                // into one DELETE_DOC_NUM_TEMPLATE statement for the order.
                oDTReference = new DataTable();
                oDTReference.TableName = "REMOVE_DOC_NUM_TEMPLATE";
                oTools.AddInputDataColumn(ref oDTReference, "PROCESS_ID",
                                            CEnumerator.DBManager.DataTypes.Integer,
                                            bIsNullable: false);

                oTools.AddInputDataColumn(ref oDTReference, "DOC_NUM_TEMPLATE_ID",
                                            CEnumerator.DBManager.DataTypes.Integer,
                                            bIsNullable: true);
                
                oDsInput.Tables.Add(oDTReference);
                #endregion

                // Making PROCESS_ID the key of INPUT_MAIN adds a unique constraint, so adding a
                // second main row with the same process ID throws a constraint exception.
                oDsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OnExit);

                //Housekeeping code
                oDiagnostics = null;
                oDTReference = null;
            }

            return oDsInput;
        }

        /// <summary>
        /// Checks only the shape of the input: that at least three tables are present and that each
        /// table's columns, and its mandatory columns, pass CTools.ValidateInputDataTable. It does
        /// not query the database. ValidateManageNumberingTemplate calls it before its own database
        /// checks.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataManageNumberingTemplate(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode enmReturn = CEnumerator.ReturnCode.GNRTL_BUSINESS_ERROR;
            string sTableName = string.Empty;
            string sInputCols = string.Empty;
            string sMendatoryCols = string.Empty;
            List<CMessage> oTableMessages = null;
            System.Collections.Generic.List<string> asDiagMessages = null;
            bool bMainValidated = false;
            bool bAddValidated = false;
            bool bRemoveValidated = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OnEntry);

                if (oDsInput != null)
                {
                    oTableMessages = new List<CMessage>();

                    // Fewer than three tables means the DataSet from
                    // GetSchemaManageNumberingTemplate was not used as built. Common message 36 is
                    // added and the method stops before checking any table.
                    if (oDsInput.Tables.Count < 3)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 36), "", -1, -1, "", 1, null,
                                            CEnumerator.MessageType.ERROR, -1, CEnumerator.ReturnCode.GNRTL_BUSINESS_ERROR);

                        return enmReturn;

                    }

                    CTools oTools = new CTools(ref moBaton);

                    // In INPUT_MAIN, PROCESS_ID and ORDER_ID are both mandatory, however many rows
                    // the table has.
                    sTableName = "INPUT_MAIN";
                    sInputCols = "PROCESS_ID,ORDER_ID";
                    sMendatoryCols = "PROCESS_ID,ORDER_ID";

                    bMainValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oTableMessages,
                                                    ref oDsInput, sTableName, sInputCols, sMendatoryCols,
                                                    sParentTable: null);


                    //ADD
                    bAddValidated = false;
                    sTableName = "ADD_DOC_NUM_TEMPLATE";
                    sInputCols = "PROCESS_ID,DOC_NUM_TEMPLATE_ID,IS_INTERNAL_TYPE,IS_CLIENT_TYPE,IS_VENDOR_TYPE";
                    // The mandatory list starts empty so that an empty add table passes.
                    // PROCESS_ID and DOC_NUM_TEMPLATE_ID become mandatory only when the table has
                    // rows; for example, a request with no add rows and two remove rows still
                    // passes this table.
                    sMendatoryCols = string.Empty;

                    if (oDsInput.Tables.Contains("ADD_DOC_NUM_TEMPLATE") && oDsInput.Tables["ADD_DOC_NUM_TEMPLATE"] != null && oDsInput.Tables["ADD_DOC_NUM_TEMPLATE"].Rows.Count > 0)
                    {
                        sMendatoryCols = "PROCESS_ID,DOC_NUM_TEMPLATE_ID";
                    }

                    bAddValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oTableMessages,
                                                            ref oDsInput, sTableName, sInputCols, sMendatoryCols,
                                                            sParentTable: null);

                    //REMOVE
                    bRemoveValidated = false;
                    sTableName = "REMOVE_DOC_NUM_TEMPLATE";
                    sInputCols = "PROCESS_ID,DOC_NUM_TEMPLATE_ID";
                    // The remove table follows the same rule: empty is allowed, so a request may
                    // only add, only remove, or do both.
                    sMendatoryCols = string.Empty;

                    if (oDsInput.Tables.Contains("REMOVE_DOC_NUM_TEMPLATE") && oDsInput.Tables["REMOVE_DOC_NUM_TEMPLATE"] != null && oDsInput.Tables["REMOVE_DOC_NUM_TEMPLATE"].Rows.Count > 0)
                    {
                        sMendatoryCols = "PROCESS_ID,DOC_NUM_TEMPLATE_ID";
                    }

                    bRemoveValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oTableMessages,
                                                            ref oDsInput, sTableName, sInputCols, sMendatoryCols,
                                                            sParentTable: null);


                    // Success needs all three flags. Every table was validated above before the
                    // flags are combined, so messages for every faulty table have already been
                    // collected, not just those for the first one.
                    if (bMainValidated)
                    {
                        if (bAddValidated)
                        {
                            if (bRemoveValidated)
                            {
                                enmReturn = CEnumerator.ReturnCode.GNRTL_SUCCESS;

                            }

                        }
                    }



                }
                else
                {
                    // A null DataSet adds BizLogic message 2, and enmReturn stays business error.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2), "", -1, -1, "", 1, null,
                    CEnumerator.MessageType.ERROR, -1, CEnumerator.ReturnCode.GNRTL_BUSINESS_ERROR);
                }

            }
            catch (Exception ex)
            {
                asDiagMessages = new System.Collections.Generic.List<string>();
                asDiagMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, asDiagMessages), "", -1, -1,
                    "", 1, null,
                    CEnumerator.MessageType.ERROR, -1, CEnumerator.ReturnCode.GNRTL_BUSINESS_ERROR);

            }
            finally
            {
                // Table messages are held in a local list and moved to the baton here, so they
                // reach the caller even when an exception is caught after some tables were
                // checked.
                if (oTableMessages != null && oTableMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oTableMessages);
                }

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OnExit);

                //Housekeeping code
                oDiagnostics = null;
                oTableMessages = null;
                sInputCols = null;
                asDiagMessages = null;
            }
            return enmReturn;

        }

        /// <summary>
        /// Checks the request against the database. It looks at the order's status, confirms that
        /// each template to remove is among the order's template rows, and confirms that each
        /// template to add is not already there, is given once and has valid flags. It also checks
        /// that a count query finds as many templates as the distinct IDs requested. Every failure
        /// adds a message and clears bValidated, and only a request that passes every check returns
        /// GNRTL_SUCCESS.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageNumberingTemplate(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode enmReturn = CEnumerator.ReturnCode.GNRTL_BUSINESS_ERROR;

            System.Collections.Generic.List<string> asSQL = null;
            System.Collections.Generic.List<string> asParamValues = null;
            System.Collections.Generic.List<string> asDiagMessages = null;
            string sFieldNames = string.Empty;

            System.Collections.Generic.List<string> asIds = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<string> asQryIds = new System.Collections.Generic.List<string>();
            DataSet odsparam = new DataSet();
            DataSet oDsQryIds = null;
            DataSet odsTemp = new DataSet();
            DataRow[] oRows;

            int iOrderID = -1;
            int iDocNumTemplateID = -1;            
            int iCountQryIds = -1;

            int iProjectEnquiry = -1;
            // This starts true and is only ever cleared. Most checks below keep running after an
            // earlier one fails, but each ID loop breaks at its first bad row, and the count query
            // is skipped once anything has failed.
            bool bValidated = true;
            int iOrderStatus = 0;
            int iProject_Enquriy = 0;
            string sQry = string.Empty;
            DataSet odsData = null;

            int iParamVal = 0;
            int iFlagVal = 0;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OnEntry);
                oDBManager = new CDBManager(ref moBaton);

                // The NucleusException is caught by this method's own catch. That catch wraps the
                // exception text in BizLogic message 1 and returns business error.
                if (oDsInput == null || oDsInput.Tables.Count < 3 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2));
                }

                // The shape check has already added its own messages to the baton, so this only
                // returns.
                if (ValidateDataManageNumberingTemplate(oDsInput) == CEnumerator.ReturnCode.GNRTL_BUSINESS_ERROR)
                {
                    return enmReturn;
                }

                odsparam = new DataSet();

                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderID);
                CSQLManager.MakeParm(ref odsparam, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer, iOrderID.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                // PROJECT_ENQUIRY is read from ORDER_MASTER for this order. A business error from
                // that read marks the request invalid, but no message is added for it in this
                // method.
                if (oDBManager.GetFieldValue("ORDER_MASTER", "PROJECT_ENQUIRY", ref iProjectEnquiry, odsparam) == CEnumerator.ReturnCode.GNRTL_BUSINESS_ERROR)
                {
                    bValidated = false;
                }

                asSQL = new System.Collections.Generic.List<string>();
                asParamValues = new System.Collections.Generic.List<string>();
                asParamValues.Add(iOrderID.ToString());
                // The rows this query returns for the order form the working list in the first
                // table of oDsQryIds. The remove loop shrinks this list, and the add loop searches
                // it for duplicates.
                asSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.QueryIndex.GET_NUMBERING_TEMPLATE_LIST_IDS, asParamValues));

                oDsQryIds = oDBManager.GetData(asSQL, false);

                asSQL = new System.Collections.Generic.List<string>();

                if (oDBManager  == null)
                {
                    oDBManager = new CDBManager(ref moBaton);
                }

                asParamValues = new System.Collections.Generic.List<string>();
                asParamValues.Add(iOrderID.ToString());

                DataSet oDStatus = new DataSet();
                sFieldNames = "PROJECT_ENQUIRY,ORDER_STATUS";
                // FilterFields narrows GET_ORDER_INFO to PROJECT_ENQUIRY and ORDER_STATUS, the two
                // values read below.
                oDStatus = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.QueryIndex.GET_ORDER_INFO, asParamValues), sFieldNames), false);

                if (oDStatus != null && oDStatus.Tables.Count > 0)
                {

                    if (oDStatus != null && oDStatus.Tables.Count > 0 && oDStatus.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oDStatus.Tables[0].Rows[0]["ORDER_STATUS"].ToString(), out iOrderStatus);
                        int.TryParse(oDStatus.Tables[0].Rows[0]["PROJECT_ENQUIRY"].ToString(), out iProject_Enquriy);
                        // An order status of 1 blocks every change in the request. The message
                        // depends on the enquiry flag: 379 when PROJECT_ENQUIRY is 1, and 380
                        // otherwise.
                        if (iOrderStatus == 1)
                        {
                            asDiagMessages = new System.Collections.Generic.List<string>();

                            if (iProject_Enquriy == 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 379), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, -1, CEnumerator.ReturnCode.GNRTL_BUSINESS_ERROR);
                            }
                            else
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 380), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, -1, CEnumerator.ReturnCode.GNRTL_BUSINESS_ERROR);
                            }
                            
                            bValidated = false;

                        }
                    }
                }


                // Removes are checked before adds because each matched row is deleted from the
                // in-memory list, and the add loop then searches that shortened list.
                if (oDsInput.Tables["REMOVE_DOC_NUM_TEMPLATE"] != null && oDsInput.Tables["REMOVE_DOC_NUM_TEMPLATE"].Rows.Count > 0)
                {
                    sQry = string.Empty;
                    iCountQryIds = -1;

                    odsData = new DataSet();

                    asParamValues = new System.Collections.Generic.List<string>();
                    asSQL = new System.Collections.Generic.List<string>();                    

                    for (int i = 0; i < oDsInput.Tables["REMOVE_DOC_NUM_TEMPLATE"].Rows.Count; i++)
                    {
                        oRows = null;
                        iDocNumTemplateID = -1;
                        int.TryParse(oDsInput.Tables["REMOVE_DOC_NUM_TEMPLATE"].Rows[i]["DOC_NUM_TEMPLATE_ID"].ToString(), out iDocNumTemplateID);

                        // The filter text is built from the parsed integer, so it is always a
                        // plain numeric comparison on DOC_NUM_TEMPLATE_ID.
                        oRows = oDsQryIds.Tables[0].Select("DOC_NUM_TEMPLATE_ID = " + iDocNumTemplateID);
                        if (oRows != null && oRows.Length > 0)
                        {
                            // Only the first matching row is dropped. If the same ID is given
                            // twice in the remove table, the second lookup finds nothing and fails
                            // with message 131.
                            oDsQryIds.Tables[0].Rows.Remove(oRows[0]);
                            asQryIds.Add(iDocNumTemplateID.ToString());
                        }
                        else
                        {
                            // A template not found among the order's rows adds message 131, clears
                            // bValidated and stops the loop at the first such ID.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 131), "", -1, -1,
                                "", 1, null, CEnumerator.MessageType.ERROR, -1,
                                CEnumerator.ReturnCode.GNRTL_BUSINESS_ERROR);

                            bValidated = false;
                            break;
                        }

                    }
                }



                if (oDsInput.Tables["ADD_DOC_NUM_TEMPLATE"] != null && oDsInput.Tables["ADD_DOC_NUM_TEMPLATE"].Rows.Count > 0)
                {
                    sQry = string.Empty;
                    iCountQryIds = -1;

                    odsData = new DataSet();

                    asParamValues = new System.Collections.Generic.List<string>();
                    asSQL = new System.Collections.Generic.List<string>();

                    for (int i = 0; i < oDsInput.Tables["ADD_DOC_NUM_TEMPLATE"].Rows.Count; i++)
                    {
                        iDocNumTemplateID = -1;
                        int.TryParse(oDsInput.Tables["ADD_DOC_NUM_TEMPLATE"].Rows[i]["DOC_NUM_TEMPLATE_ID"].ToString(), out iDocNumTemplateID);

                        
                        oRows = null;
                        // A template that is already linked to the order, and not removed earlier
                        // in this request, cannot be added a second time; nor can one given twice
                        // in the add table.
                        oRows = oDsQryIds.Tables[0].Select("DOC_NUM_TEMPLATE_ID = " + iDocNumTemplateID);
                        if ((oRows != null && oRows.Length > 0) || asIds.Contains(iDocNumTemplateID.ToString()))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 130), "", -1, -1,
                                "", 1, null, CEnumerator.MessageType.ERROR, -1,
                                CEnumerator.ReturnCode.GNRTL_BUSINESS_ERROR);

                            bValidated = false;
                            break;
                        }

                        // asIds keeps the add IDs in row order. It is used for the duplicate check
                        // above and, after the loop, for the count query.
                        asIds.Add(iDocNumTemplateID.ToString());

                        // Each flag is checked only when it is set and numeric, so a null or
                        // non-numeric value skips the range check. ManageNumberingTemplate later
                        // stores a null flag as YesOrNo.Yes.
                        if (oDsInput.Tables["ADD_DOC_NUM_TEMPLATE"].Rows[i]["IS_INTERNAL_TYPE"] != DBNull.Value && int.TryParse(oDsInput.Tables["ADD_DOC_NUM_TEMPLATE"].Rows[i]["IS_INTERNAL_TYPE"].ToString(), out iFlagVal))
                        {
                            // Any value other than YesOrNo.No or YesOrNo.Yes sets iParamVal to -1.
                            // For example, a client flag of 2 marks the row invalid.
                            if (iFlagVal != (int)CEnumerator.YesOrNo.No && iFlagVal != (int)CEnumerator.YesOrNo.Yes)
                            {
                                iParamVal = -1;
                            }
                        }

                        if (oDsInput.Tables["ADD_DOC_NUM_TEMPLATE"].Rows[i]["IS_CLIENT_TYPE"] != DBNull.Value && int.TryParse(oDsInput.Tables["ADD_DOC_NUM_TEMPLATE"].Rows[i]["IS_CLIENT_TYPE"].ToString(), out iFlagVal))
                        {
                            if (iFlagVal != (int)CEnumerator.YesOrNo.No && iFlagVal != (int)CEnumerator.YesOrNo.Yes)
                            {
                                iParamVal = -1;
                            }
                        }

                        if (oDsInput.Tables["ADD_DOC_NUM_TEMPLATE"].Rows[i]["IS_VENDOR_TYPE"] != DBNull.Value && int.TryParse(oDsInput.Tables["ADD_DOC_NUM_TEMPLATE"].Rows[i]["IS_VENDOR_TYPE"].ToString(), out iFlagVal))
                        {
                            if (iFlagVal != (int)CEnumerator.YesOrNo.No && iFlagVal != (int)CEnumerator.YesOrNo.Yes)
                            {
                                iParamVal = -1;
                            }
                        }

                        // Message 288 is added at most once per request. The Contains check skips
                        // it when the baton already reports holding that message, so several rows
                        // with bad flags produce one message.
                        if (iParamVal == -1)
                        {
                            if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 288)))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 288), "", -1, -1,
                                    "", 1, null, CEnumerator.MessageType.ERROR, -1,
                                    CEnumerator.ReturnCode.GNRTL_BUSINESS_ERROR);

                                bValidated = false;
                            }
                        }
                    }

                    // The count query runs only when every earlier check passed. Its result
                    // replaces oDsQryIds, so the working list is no longer needed after this
                    // point.
                    if (bValidated)
                    {
                        // The IDs are joined into a comma-separated list for the count query, for
                        // example "5,7".
                        sQry = string.Join(",", asIds);
                        asParamValues.Add(sQry);

                        // asParamValues was emptied at the start of this block, so the joined ID
                        // string is its only parameter. The query text comes from the Invoice
                        // module, not from BizLogic.
                        asSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Invoice, (int)CEnumerator.QueryIndex.GET_DOC_NUM_TEMPLATE_COUNT, asParamValues));

                        oDsQryIds = oDBManager.GetData(asSQL, false);

                        if (oDsQryIds != null && oDsQryIds.Tables.Count > 0 && oDsQryIds.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDsQryIds.Tables[0].Rows[0]["COUNT"].ToString(), out iCountQryIds);

                            DataTable oDt = new DataTable();
                            // The count is compared with the distinct requested IDs. Example:
                            // "5,7" gives 2 distinct IDs, so COUNT must be 2, and any other
                            // result raises message 131.
                            oDt = oDsInput.Tables["ADD_DOC_NUM_TEMPLATE"].DefaultView.ToTable(true, new string[] { "DOC_NUM_TEMPLATE_ID" });
                            if (oDt.Rows.Count != iCountQryIds)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 131), "", -1, -1,
                                    "", 1, null, CEnumerator.MessageType.ERROR, -1,
                                    CEnumerator.ReturnCode.GNRTL_BUSINESS_ERROR);
                                bValidated = false;
                            }


                        }
                    }
                }


                

                // Success requires bValidated to have stayed true through every check above.
                if (bValidated)
                {
                    enmReturn = CEnumerator.ReturnCode.GNRTL_SUCCESS;

                }



            }
            catch (Exception ex)
            {
                asDiagMessages = new System.Collections.Generic.List<string>();
                asDiagMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, asDiagMessages), "", -1, -1,
                    "", 1, null, CEnumerator.MessageType.ERROR, -1,
                    CEnumerator.ReturnCode.GNRTL_BUSINESS_ERROR);

                return enmReturn;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OnExit);

                //Housekeeping code
                oDiagnostics = null;
                oDsQryIds = null;
                asParamValues = null;
                odsparam = null;
                asQryIds = null;
                asIds = null;
                odsData = null;
                asQryIds = null;
                odsTemp = null;
                oRows = null;
                oDBManager = null;
                asSQL = null;
                asDiagMessages = null;
            }
            return enmReturn;
        }

        /// <summary>
        /// Entry point for linking and unlinking templates. It validates the request through
        /// ValidateManageNumberingTemplate, queues one delete per remove row and one insert per add
        /// row, and runs them all in a single ExecuteSQL call. It returns GNRTL_SUCCESS when that
        /// call succeeds, GNRTL_NO_DATA_FOUND when both tables are empty, and business error
        /// otherwise.
        /// </summary>
        public CEnumerator.ReturnCode ManageNumberingTemplate(DataSet oDsInput)
        {
            CEnumerator.ReturnCode enmReturn = CEnumerator.ReturnCode.GNRTL_BUSINESS_ERROR;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            CDBManager oDBManager = null;

            System.Collections.Generic.List<string> asMessage = null;
            System.Collections.Generic.List<string> asSQL = null;
            System.Collections.Generic.List<string> asParamValues = null;
            string sFieldNames = string.Empty;
            DataSet odsparam = new DataSet();
            DataSet odstemp = new DataSet();

            int iOrderID = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OnEntry);
                oDBManager = new CDBManager(ref moBaton);

                // This guard accepts two tables, but ValidateManageNumberingTemplate below rejects
                // fewer than three, so a request passes only when all three tables are present.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2));
                }

                // Validation has already added its own messages, so a failure here only returns
                // business error.
                if (ValidateManageNumberingTemplate(oDsInput) == CEnumerator.ReturnCode.GNRTL_BUSINESS_ERROR)
                {
                    return enmReturn;
                }

                #region Get Templete Ids

                // The order ID is read again from the first main row. It is the second parameter
                // of each delete and the ORDER_ID value of each insert.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderID);

                asSQL = new System.Collections.Generic.List<string>();                

                #endregion

                // Deletes are queued before inserts. A template that is removed and added back in
                // the same request therefore has its delete ahead of its insert in the list.
                if (oDsInput.Tables.Contains("REMOVE_DOC_NUM_TEMPLATE") && oDsInput.Tables["REMOVE_DOC_NUM_TEMPLATE"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["REMOVE_DOC_NUM_TEMPLATE"].Rows.Count; i++)
                    {

                        asParamValues = new System.Collections.Generic.List<string>();
                        // The template ID is passed first, as the raw column text, followed by the
                        // order ID. DELETE_DOC_NUM_TEMPLATE receives them in that order.
                        asParamValues.Add(oDsInput.Tables["REMOVE_DOC_NUM_TEMPLATE"].Rows[i]["DOC_NUM_TEMPLATE_ID"].ToString());
                        asParamValues.Add(iOrderID.ToString());

                        asSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.QueryIndex.DELETE_DOC_NUM_TEMPLATE, asParamValues));



                    }
                }

                // One insert is built per row. Duplicate template IDs in the add table are
                // rejected during validation.
                if (oDsInput.Tables.Contains("ADD_DOC_NUM_TEMPLATE") && oDsInput.Tables["ADD_DOC_NUM_TEMPLATE"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["ADD_DOC_NUM_TEMPLATE"].Rows.Count; i++)
                    {
                        // A fresh parameter set for each row keeps one row's values from carrying
                        // into the next insert.
                        odsparam = new DataSet();
                        CSQLManager.MakeParm(ref odsparam, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer, iOrderID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref odsparam, "DOC_NUM_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["ADD_DOC_NUM_TEMPLATE"].Rows[i]["DOC_NUM_TEMPLATE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        if (oDsInput.Tables["ADD_DOC_NUM_TEMPLATE"].Rows[i]["IS_INTERNAL_TYPE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref odsparam, "IS_INTERNAL_TYPE", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["ADD_DOC_NUM_TEMPLATE"].Rows[i]["IS_INTERNAL_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }
                        else
                        {
                            // A null flag is stored as YesOrNo.Yes, and the client and vendor
                            // flags below use the same default. For example, a row with only
                            // DOC_NUM_TEMPLATE_ID set is inserted with all three flags as Yes.
                            CSQLManager.MakeParm(ref odsparam, "IS_INTERNAL_TYPE", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.YesOrNo.Yes).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }

                        if (oDsInput.Tables["ADD_DOC_NUM_TEMPLATE"].Rows[i]["IS_CLIENT_TYPE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref odsparam, "IS_CLIENT_TYPE", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["ADD_DOC_NUM_TEMPLATE"].Rows[i]["IS_CLIENT_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }
                        else
                        {
                            CSQLManager.MakeParm(ref odsparam, "IS_CLIENT_TYPE", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.YesOrNo.Yes).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }

                        if (oDsInput.Tables["ADD_DOC_NUM_TEMPLATE"].Rows[i]["IS_VENDOR_TYPE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref odsparam, "IS_VENDOR_TYPE", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["ADD_DOC_NUM_TEMPLATE"].Rows[i]["IS_VENDOR_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }
                        else
                        {
                            CSQLManager.MakeParm(ref odsparam, "IS_VENDOR_TYPE", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.YesOrNo.Yes).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }


                        

                        // GetSQL with the table name ORDER_DOC_NUM_TEMPLATE and this row's
                        // parameter set builds the insert for the row.
                        asSQL.Add(CSQLManager.GetSQL("ORDER_DOC_NUM_TEMPLATE", odsparam));                        
                    }

                }

                if (asSQL.Count > 0)
                {
                    // All deletes and inserts go in one call. Any result other than GNRTL_SUCCESS
                    // leaves business error.
                    if (oDBManager.ExecuteSQL(asSQL) == CEnumerator.ReturnCode.GNRTL_SUCCESS)
                    {
                        enmReturn = CEnumerator.ReturnCode.GNRTL_SUCCESS;
                    }
                }
                else
                {
                    // A request with nothing to add or remove is reported as GNRTL_NO_DATA_FOUND,
                    // not as an error.
                    enmReturn = CEnumerator.ReturnCode.GNRTL_NO_DATA_FOUND;


                }



            }
            catch (Exception ex)
            {
                asMessage = new System.Collections.Generic.List<string>();
                asMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, asMessage), "", -1, -1,
                    "", 1, null,
                    CEnumerator.MessageType.ERROR, -1, CEnumerator.ReturnCode.GNRTL_BUSINESS_ERROR);

                return enmReturn;
            }
            finally
            {
                // The exit diagnostic sits in finally, so it runs on every return, including the
                // early return after failed validation and the return from the catch block.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OnExit);

                //Housekeeping code
                oDiagnostics = null;
                asMessage = null;
                odsparam = null;
                odstemp = null;
                oDBManager = null;
                asSQL = null;
                asParamValues = null;
            }
            return enmReturn;

        }


    }
}
