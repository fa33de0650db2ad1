/*
 * Applies a batch of changes to the line items of one order, described by named tables in the
 * input DataSet: removals, additions, field updates, document links and detaches, and status
 * changes to completed, rejected or new. After validating the input, ManageLineItems walks the
 * change tables in a fixed order and turns each usable row into one SQL statement appended to a
 * single list. Nothing runs until every statement is built, and then the whole list goes to one
 * ExecuteSQL call. GetNumericIdText checks that an id's text parses as a number before the text
 * goes into a SQL template value list. IsLineItemOfOrder reads a line item's stored ORDER_ID so
 * that some steps act only on items of the order named in INPUT_MAIN.
 */
using System;
using System.Data;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CProjects
    {
        //---------------------------------------------------------------------
        public CEnumerator.ReturnCode ManageLineItems(DataSet oDsInput)
        {
            // Starts as FAILURE, so the early return, any caught exception or a failed execution
            // all report failure; only a successful ExecuteSQL or an empty batch changes it.
            CEnumerator.ReturnCode enRet = CEnumerator.ReturnCode.FAILURE;
            // Paired with the ENTER call in the try and the EXIT call in finally, so every exit
            // path is traced.
            Wrench_Utilities.CDiagnostics objDiag = new CDiagnostics(ref moBaton);
            CDBManager objDBManager = null;
            // Used only to stamp COMPLETED_ON with the current date in the accept and regret
            // steps.
            CTools objTools = new CTools(ref moBaton);

            //Lists...
            List<string> lsValues = null;
            // Holds the template values for one statement and is recreated per row, so values from
            // an earlier row never carry into the next statement.
            List<string> lsValues2 = null;
            // Collects statements in build order: link deletes, item deletes, inserts, updates,
            // links, detaches, then the accept, regret and open status changes.
            List<string> lsSQLs = null;

            //String variables...
            String strSetStatement = string.Empty;

            //DataSets...
            DataSet oDsParams = new DataSet();
            // Key set used only to look up a document's INT_REV_NO before a link is built.
            DataSet docParams = null;

            //Numbers...
            int iAssocParentId = -1;
            // Receives INT_REV_NO by ref and is reused for every link row. It is read only right
            // after a successful lookup.
            int iAssocParentRevNo = -1;

            try
            {
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTER);
                // Created inside the try, so a failing constructor is caught and reported like any
                // other error.
                objDBManager = new CDBManager(ref moBaton);

                // Validate input parameters
                if (oDsInput == null || oDsInput.Tables.Count < 9 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // ORDER_ID is read from row 0 of INPUT_MAIN throughout, so that row must
                    // exist. The thrown exception lands in the catch below and becomes a system
                    // error message, with the result left as FAILURE.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CMsg.STANDARD_PARAM_VALIDATION_FAIL));
                }

                // On FAILURE the method returns before any SQL is built; the finally block still
                // runs.
                if (ValidateManageLineItems(oDsInput) == CEnumerator.ReturnCode.FAILURE)
                {
                    return enRet;
                }

                //Generate SQL...

                lsSQLs = new List<string>();

                //-----------------------------------------------------------------
                //Remove Line Item(s)...

                //Child table(s)...
                if (oDsInput.Tables["REMOVE_LINE_ITEMS"] != null && oDsInput.Tables["REMOVE_LINE_ITEMS"].Rows.Count > 0)
                {
                    // Document links of each removed item are deleted first. A row is used only
                    // when the item belongs to this order; items of another order, or ids that
                    // cannot be found, add no statement.
                    for (int iRow = 0; iRow < oDsInput.Tables["REMOVE_LINE_ITEMS"].Rows.Count; iRow++)
                    {
                        lsValues2 = new List<string>();
                        // The id is checked before the ownership lookup, so a non-numeric
                        // ORD_LINE_ITEM_ID throws FormatException and abandons the whole batch,
                        // not just this row.
                        lsValues2.Add(GetNumericIdText(oDsInput.Tables["REMOVE_LINE_ITEMS"].Rows[iRow]["ORD_LINE_ITEM_ID"]));
                        if (IsLineItemOfOrder(objDBManager, oDsInput.Tables["REMOVE_LINE_ITEMS"].Rows[iRow]["ORD_LINE_ITEM_ID"], oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"]))
                        {
                            lsSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, CSQL.DELETE_LINE_ITEM_DOCUMENTS, lsValues2));
                        }
                    }
                }

                //Parent table...
                if (oDsInput.Tables["REMOVE_LINE_ITEMS"] != null && oDsInput.Tables["REMOVE_LINE_ITEMS"].Rows.Count > 0)
                {
                    // A second pass over the same rows builds the item deletes, so every link
                    // delete comes before every item delete in lsSQLs. The template receives
                    // ORDER_ID as well as the item id.
                    for (int iRow = 0; iRow < oDsInput.Tables["REMOVE_LINE_ITEMS"].Rows.Count; iRow++)
                    {
                        lsValues2 = new List<string>();
                        lsValues2.Add(GetNumericIdText(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"]));
                        lsValues2.Add(GetNumericIdText(oDsInput.Tables["REMOVE_LINE_ITEMS"].Rows[iRow]["ORD_LINE_ITEM_ID"]));
                        lsSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, CSQL.DELETE_LINE_ITEM, lsValues2));
                    }
                }

                //-----------------------------------------------------------------
                //Add Line Item(s)...
                if (oDsInput.Tables["ADD_LINE_ITEMS"] != null && oDsInput.Tables["ADD_LINE_ITEMS"].Rows.Count > 0)
                {
                    for (int iRow = 0; iRow < oDsInput.Tables["ADD_LINE_ITEMS"].Rows.Count; iRow++)
                    {
                        // Each added row gets a fresh id from GetNextId while the batch is being
                        // built.
                        iAssocParentId = GetNextId(CEnumerator.Project.Identifiers.ORDER_LINE_ITEMS);
                        oDsParams = new DataSet();
                        // ORDER_ID always comes from INPUT_MAIN, so every added item is attached
                        // to that order. LINE_ITEM_STATUS is always NEW, whatever the row holds.
                        CSQLManager.MakeParm(ref oDsParams, "ORDER_ID", CEnumerator.DBManager.DataTypes.Number, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());
                        CSQLManager.MakeParm(ref oDsParams, "ORD_LINE_ITEM_ID", CEnumerator.DBManager.DataTypes.Number, iAssocParentId.ToString());
                        CSQLManager.MakeParm(ref oDsParams, "LINE_ITEM_STATUS", CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.Project.StageStatus.NEW).ToString());
                        CSQLManager.MakeParm(ref oDsParams, "CUSTOMER_PART_NUMBER", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["ADD_LINE_ITEMS"].Rows[iRow]["CUSTOMER_PART_NUMBER"].ToString());
                        CSQLManager.MakeParm(ref oDsParams, "RESPONSE_DATE", CEnumerator.DBManager.DataTypes.Date, oDsInput.Tables["ADD_LINE_ITEMS"].Rows[iRow]["RESPONSE_DATE"].ToString());
                        CSQLManager.MakeParm(ref oDsParams, "REQUIRED_DELIVERY_DATE", CEnumerator.DBManager.DataTypes.Date, oDsInput.Tables["ADD_LINE_ITEMS"].Rows[iRow]["REQUIRED_DELIVERY_DATE"].ToString());
                        CSQLManager.MakeParm(ref oDsParams, "COMPLETED_BY", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["ADD_LINE_ITEMS"].Rows[iRow]["COMPLETED_BY"].ToString());
                        CSQLManager.MakeParm(ref oDsParams, "COMPLETED_ON", CEnumerator.DBManager.DataTypes.Date, oDsInput.Tables["ADD_LINE_ITEMS"].Rows[iRow]["COMPLETED_ON"].ToString());
                        CSQLManager.MakeParm(ref oDsParams, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Number, oDsInput.Tables["ADD_LINE_ITEMS"].Rows[iRow]["OBJECT_ID"].ToString());
                        CSQLManager.MakeParm(ref oDsParams, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Number, oDsInput.Tables["ADD_LINE_ITEMS"].Rows[iRow]["OBJECT_TYPE"].ToString());
                        CSQLManager.MakeParm(ref oDsParams, "DESCRIPTION", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["ADD_LINE_ITEMS"].Rows[iRow]["DESCRIPTION"].ToString());
                        CSQLManager.MakeParm(ref oDsParams, "UOM", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["ADD_LINE_ITEMS"].Rows[iRow]["UOM"].ToString());
                        CSQLManager.MakeParm(ref oDsParams, "QUANTITY", CEnumerator.DBManager.DataTypes.Number, oDsInput.Tables["ADD_LINE_ITEMS"].Rows[iRow]["QUANTITY"].ToString());

                        // Builds the statement for ORDER_LINE_ITEMS from the parameter set, one
                        // parameter per column named above.
                        lsSQLs.Add(CSQLManager.GetSQL("ORDER_LINE_ITEMS", oDsParams));
                    }
                }

                //-----------------------------------------------------------------
                //Modify Line Items(s)...
                if (oDsInput.Tables["UPDATE_LINE_ITEMS"] != null && oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows.Count > 0)
                {
                    // Each column below follows one pattern: empty cell text adds the column with
                    // no value, non-empty text adds it with that text. A DataRow cell holding
                    // DBNull gives empty text, so it takes the no-value branch. For example,
                    // CUSTOMER_PART_NUMBER "" adds a valueless parameter, and "AB-12" adds one
                    // carrying "AB-12".
                    for (int iRow = 0; iRow < oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows.Count; iRow++)
                    {
                        //Generate the UPDATE...
                        oDsParams = new DataSet();
                        if (oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows[iRow]["CUSTOMER_PART_NUMBER"] != null && oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows[iRow]["CUSTOMER_PART_NUMBER"].ToString().Length == 0)
                        {
                            // This overload has no value argument, which is how an empty cell is
                            // passed on differently from a filled one.
                            CSQLManager.MakeParm(ref oDsParams, "CUSTOMER_PART_NUMBER", CEnumerator.DBManager.DataTypes.String);
                        }
                        else if (oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows[iRow]["CUSTOMER_PART_NUMBER"] != null)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "CUSTOMER_PART_NUMBER", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows[iRow]["CUSTOMER_PART_NUMBER"].ToString());
                        }

                        if (oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows[iRow]["QUANTITY"] != null && oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows[iRow]["QUANTITY"].ToString().Length == 0)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "QUANTITY", CEnumerator.DBManager.DataTypes.String);
                        }
                        else if (oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows[iRow]["QUANTITY"] != null)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "QUANTITY", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows[iRow]["QUANTITY"].ToString());
                        }

                        if (oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows[iRow]["RESPONSE_DATE"] != null && oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows[iRow]["RESPONSE_DATE"].ToString().Length == 0)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "RESPONSE_DATE", CEnumerator.DBManager.DataTypes.String);
                        }
                        else if (oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows[iRow]["QUANTITY"] != null)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "RESPONSE_DATE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows[iRow]["RESPONSE_DATE"].ToString());
                        }

                        if (oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows[iRow]["REQUIRED_DELIVERY_DATE"] != null && oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows[iRow]["REQUIRED_DELIVERY_DATE"].ToString().Length == 0)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "REQUIRED_DELIVERY_DATE", CEnumerator.DBManager.DataTypes.String);
                        }
                        else if (oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows[iRow]["REQUIRED_DELIVERY_DATE"] != null)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "REQUIRED_DELIVERY_DATE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows[iRow]["REQUIRED_DELIVERY_DATE"].ToString());
                        }

                        if (oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows[iRow]["COMPLETED_BY"] != null && oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows[iRow]["COMPLETED_BY"].ToString().Length == 0)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "COMPLETED_BY", CEnumerator.DBManager.DataTypes.String);
                        }
                        else if (oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows[iRow]["COMPLETED_BY"] != null)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "COMPLETED_BY", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows[iRow]["COMPLETED_BY"].ToString());
                        }

                        if (oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows[iRow]["COMPLETED_ON"] != null && oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows[iRow]["COMPLETED_ON"].ToString().Length == 0)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "COMPLETED_ON", CEnumerator.DBManager.DataTypes.String);
                        }
                        else if (oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows[iRow]["COMPLETED_ON"] != null)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "COMPLETED_ON", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows[iRow]["COMPLETED_ON"].ToString());
                        }

                        if (oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows[iRow]["DESCRIPTION"] != null && oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows[iRow]["DESCRIPTION"].ToString().Length == 0)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "DESCRIPTION", CEnumerator.DBManager.DataTypes.String);
                        }
                        else if (oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows[iRow]["DESCRIPTION"] != null)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "DESCRIPTION", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows[iRow]["DESCRIPTION"].ToString());
                        }

                        if (oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows[iRow]["UOM"] != null && oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows[iRow]["UOM"].ToString().Length == 0)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "UOM", CEnumerator.DBManager.DataTypes.String);
                        }
                        else if (oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows[iRow]["UOM"] != null)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "UOM", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows[iRow]["UOM"].ToString());
                        }

                        // A statement is built only when at least one column parameter was added,
                        // so a row that yields no parameters produces no UPDATE.
                        if (oDsParams != null && oDsParams.Tables.Count > 0 && oDsParams.Tables[0].Rows.Count > 0)
                        {
                            lsValues2 = new List<string>();
                            // GetSetStatement turns the parameter set into SET text and is given
                            // the client time zone held on moBaton.
                            strSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParams);
                            // The values go in the order SET text, item id, order id, which is the
                            // order every SET_LINE_ITEM use in this method follows.
                            lsValues2.Add(strSetStatement.ToString());
                            lsValues2.Add(GetNumericIdText(oDsInput.Tables["UPDATE_LINE_ITEMS"].Rows[iRow]["ORD_LINE_ITEM_ID"]));
                            lsValues2.Add(GetNumericIdText(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"]));

                            lsSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, CSQL.SET_LINE_ITEM, lsValues2));
                        }
                    }
                }

                //-----------------------------------------------------------------
                //Link LINE_ITEM(s) To DOC(s)...
                if (oDsInput.Tables["LINK_LINE_ITEMS_DOCS"] != null && oDsInput.Tables["LINK_LINE_ITEMS_DOCS"].Rows.Count > 0)
                {
                    // A link row is used only when its item belongs to this order and the
                    // document's INT_REV_NO can be read by IDOC_ID; any other row is skipped
                    // without a message.
                    for (int iRow = 0; iRow < oDsInput.Tables["LINK_LINE_ITEMS_DOCS"].Rows.Count; iRow++)
                    {
                        docParams = new DataSet();
                        // IDOC_ID goes straight into a Number parameter and is not passed through
                        // GetNumericIdText.
                        CSQLManager.MakeParm(ref docParams, "IDOC_ID", CEnumerator.DBManager.DataTypes.Number, oDsInput.Tables["LINK_LINE_ITEMS_DOCS"].Rows[iRow]["IDOC_ID"].ToString());
                        // The && short-circuits, so the revision lookup runs only for items of
                        // this order.
                        if (IsLineItemOfOrder(objDBManager, oDsInput.Tables["LINK_LINE_ITEMS_DOCS"].Rows[iRow]["ORD_LINE_ITEM_ID"], oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"]) && objDBManager.GetFieldValue("DOC_INFO", "INT_REV_NO", ref iAssocParentRevNo, docParams) == CEnumerator.ReturnCode.SUCCESS)
                        {
                            oDsParams = new DataSet();
                            CSQLManager.MakeParm(ref oDsParams, "IDOC_ID", CEnumerator.DBManager.DataTypes.Number, oDsInput.Tables["LINK_LINE_ITEMS_DOCS"].Rows[iRow]["IDOC_ID"].ToString());
                            CSQLManager.MakeParm(ref oDsParams, "ORD_LINE_ITEM_ID", CEnumerator.DBManager.DataTypes.Number, oDsInput.Tables["LINK_LINE_ITEMS_DOCS"].Rows[iRow]["ORD_LINE_ITEM_ID"].ToString());
                            // The link stores the document revision read just above, not a value
                            // from the input row.
                            CSQLManager.MakeParm(ref oDsParams, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Number, iAssocParentRevNo.ToString());

                            lsSQLs.Add(CSQLManager.GetSQL("ORDER_LINE_ITEMS_DOCUMENTS", oDsParams));
                        }
                    }
                }

                //-----------------------------------------------------------------
                //Detach LINE_ITEM(s) From DOC(s)...
                if (oDsInput.Tables["DETACH_LINE_ITEMS_DOCS"] != null && oDsInput.Tables["DETACH_LINE_ITEMS_DOCS"].Rows.Count > 0)
                {
                    for (int iRow = 0; iRow < oDsInput.Tables["DETACH_LINE_ITEMS_DOCS"].Rows.Count; iRow++)
                    {
                        lsValues2 = new List<string>();
                        // Both ids are checked before the ownership test, so a malformed id throws
                        // even for a row that would be skipped.
                        lsValues2.Add(GetNumericIdText(oDsInput.Tables["DETACH_LINE_ITEMS_DOCS"].Rows[iRow]["ORD_LINE_ITEM_ID"]));
                        lsValues2.Add(GetNumericIdText(oDsInput.Tables["DETACH_LINE_ITEMS_DOCS"].Rows[iRow]["IDOC_ID"]));

                        if (IsLineItemOfOrder(objDBManager, oDsInput.Tables["DETACH_LINE_ITEMS_DOCS"].Rows[iRow]["ORD_LINE_ITEM_ID"], oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"]))
                        {
                            // For this template the values are item id first, then document id.
                            lsSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, CSQL.DELETE_LINE_ITEMS_DOCUMENT, lsValues2));
                        }
                    }
                }

                //-----------------------------------------------------------------
                //ACCEPT Line_Items...
                if (oDsInput.Tables["ACCEPT_LINE_ITEMS"] != null && oDsInput.Tables["ACCEPT_LINE_ITEMS"].Rows.Count > 0)
                {
                    // Accept rows are not passed through IsLineItemOfOrder; the order id is only
                    // supplied as a template value.
                    for (int iRow = 0; iRow < oDsInput.Tables["ACCEPT_LINE_ITEMS"].Rows.Count; iRow++)
                    {
                        //Generate the UPDATE...
                        oDsParams = new DataSet();
                        // Sets COMPLETED status, records the login name from moBaton as
                        // COMPLETED_BY, and stamps COMPLETED_ON with the current date from
                        // objTools.
                        CSQLManager.MakeParm(ref oDsParams, "LINE_ITEM_STATUS", CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.Project.StageStatus.COMPLETED).ToString());
                        CSQLManager.MakeParm(ref oDsParams, "COMPLETED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName);
                        CSQLManager.MakeParm(ref oDsParams, "COMPLETED_ON", CEnumerator.DBManager.DataTypes.Date, objTools.GetDate(CEnumerator.TimeAccuracy.ACCURATE, true, CEnumerator.Utilities.CustomDateFormat.NONE));

                        lsValues2 = new List<string>();
                        strSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParams);
                        lsValues2.Add(strSetStatement.ToString());
                        lsValues2.Add(GetNumericIdText(oDsInput.Tables["ACCEPT_LINE_ITEMS"].Rows[iRow]["ORD_LINE_ITEM_ID"]));
                        lsValues2.Add(GetNumericIdText(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"]));

                        lsSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, CSQL.SET_LINE_ITEM, lsValues2));
                    }
                }

                //-----------------------------------------------------------------
                //REGRET Line_Items...
                if (oDsInput.Tables["REGRET_LINE_ITEMS"] != null && oDsInput.Tables["REGRET_LINE_ITEMS"].Rows.Count > 0)
                {
                    // Same shape as accept, but with REJECTED status. An item listed in several
                    // status tables gets one statement per table, in the order accept, regret,
                    // open.
                    for (int iRow = 0; iRow < oDsInput.Tables["REGRET_LINE_ITEMS"].Rows.Count; iRow++)
                    {
                        //Generate the UPDATE...
                        oDsParams = new DataSet();
                        CSQLManager.MakeParm(ref oDsParams, "LINE_ITEM_STATUS", CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.Project.StageStatus.REJECTED).ToString());
                        CSQLManager.MakeParm(ref oDsParams, "COMPLETED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName);
                        CSQLManager.MakeParm(ref oDsParams, "COMPLETED_ON", CEnumerator.DBManager.DataTypes.Date, objTools.GetDate(CEnumerator.TimeAccuracy.ACCURATE, true, CEnumerator.Utilities.CustomDateFormat.NONE));

                        lsValues2 = new List<string>();
                        strSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParams);
                        lsValues2.Add(strSetStatement.ToString());
                        lsValues2.Add(GetNumericIdText(oDsInput.Tables["REGRET_LINE_ITEMS"].Rows[iRow]["ORD_LINE_ITEM_ID"]));
                        lsValues2.Add(GetNumericIdText(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"]));
                        
                        lsSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, CSQL.SET_LINE_ITEM, lsValues2));
                    }
                }

                //-----------------------------------------------------------------
                //OPEN Line_Items...
                if (oDsInput.Tables["OPEN_LINE_ITEMS"] != null && oDsInput.Tables["OPEN_LINE_ITEMS"].Rows.Count > 0)
                {
                    for (int iRow = 0; iRow < oDsInput.Tables["OPEN_LINE_ITEMS"].Rows.Count; iRow++)
                    {
                        //Generate the UPDATE...
                        oDsParams = new DataSet();
                        // Reopening sets status back to NEW and passes empty text for both
                        // completion fields.
                        CSQLManager.MakeParm(ref oDsParams, "LINE_ITEM_STATUS", CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.Project.StageStatus.NEW).ToString());
                        CSQLManager.MakeParm(ref oDsParams, "COMPLETED_BY", CEnumerator.DBManager.DataTypes.String, "");
                        CSQLManager.MakeParm(ref oDsParams, "COMPLETED_ON", CEnumerator.DBManager.DataTypes.Date, "");

                        lsValues2 = new List<string>();
                        strSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParams);
                        lsValues2.Add(strSetStatement.ToString());
                        lsValues2.Add(GetNumericIdText(oDsInput.Tables["OPEN_LINE_ITEMS"].Rows[iRow]["ORD_LINE_ITEM_ID"]));
                        lsValues2.Add(GetNumericIdText(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"]));

                        lsSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, CSQL.SET_LINE_ITEM, lsValues2));
                    }
                }

                //Execute SQL...
                if (lsSQLs.Count > 0)
                {
                    // One call runs the whole list. The result becomes SUCCESS only when
                    // ExecuteSQL reports SUCCESS; otherwise it stays FAILURE.
                    if (objDBManager.ExecuteSQL(lsSQLs) == CEnumerator.ReturnCode.SUCCESS)
                    {
                        enRet = CEnumerator.ReturnCode.SUCCESS;
                    }
                }
                else
                {
                    // NOT_ATTEMPTED means nothing was built, for example when every change table
                    // is empty or every row was skipped by an ownership or revision check.
                    enRet = CEnumerator.ReturnCode.NOT_ATTEMPTED;
                }
            }
            catch (Exception ex)
            {
                // The exception text, including FormatException from GetNumericIdText, is placed
                // into a SYSTEM_ERROR_OCCURRED message and added to moBaton.Messages as an ERROR.
                // The exception is not rethrown.
                lsValues = new List<String>();
                lsValues.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CMsg.SYSTEM_ERROR_OCCURRED, lsValues), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILURE);
            }
            finally
            {
                // Runs on every path, including the early return after ValidateManageLineItems.
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                objDiag = null;
                lsValues2 = null;
                lsSQLs = null;
                objDBManager = null;
                docParams = null;
                oDsParams = null;
                objTools = null;
                lsValues = null;
            }
            // Reached after normal completion or a caught exception; the early validation return
            // leaves through its own return.
            return enRet;
        }
        //---------------------------------------------------------------------
        private static string GetNumericIdText(object oValue)
        {
            // Null becomes empty text, and empty text fails to parse, so a null id throws. DBNull
            // also gives empty text and throws the same way.
            string strValue = oValue == null ? string.Empty : oValue.ToString();
            decimal dValue;
            // Only an optional leading sign and a decimal point are allowed, read in the current
            // culture. "12" passes and " 12" fails because leading whitespace is not allowed;
            // thousands separators and exponents fail too.
            if (!decimal.TryParse(strValue, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out dValue))
            {
                // Not caught here; in ManageLineItems it reaches the outer catch and ends the
                // whole batch.
                throw new FormatException("Invalid numeric identifier.");
            }
            // Returns the original text unchanged, not a reformatted number, so "007" stays "007".
            return strValue;
        }
        //---------------------------------------------------------------------
        private static bool IsLineItemOfOrder(CDBManager objDBManager, object oItemId, object oOrderId)
        {
            // Returns true only when the item's stored ORDER_ID equals the given order id.
            DataSet oDsKey = new DataSet();
            int iItemOrderId = -1;
            decimal dOrderId;
            // Convert.ToString turns a null item id into empty text rather than throwing.
            CSQLManager.MakeParm(ref oDsKey, "ORD_LINE_ITEM_ID", CEnumerator.DBManager.DataTypes.Number, Convert.ToString(oItemId));
            // A failed lookup, such as an unknown item id, counts as not belonging to the order.
            if (objDBManager.GetFieldValue("ORDER_LINE_ITEMS", "ORDER_ID", ref iItemOrderId, oDsKey) != CEnumerator.ReturnCode.SUCCESS)
            {
                return false;
            }
            // The order id is parsed as decimal and compared with the stored int. With a stored
            // value of 42, "42" and "42.0" both match, while "43" or non-numeric text give false.
            return decimal.TryParse(Convert.ToString(oOrderId), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out dOrderId) && dOrderId == iItemOrderId;
        }
        //---------------------------------------------------------------------
    }
}
