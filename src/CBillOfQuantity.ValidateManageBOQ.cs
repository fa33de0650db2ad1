/*
 * Validates a bill-of-quantity item request before it is saved. It returns Complete only when
 * every check passes and Error otherwise, adding each failure as a message to moBaton.Messages.
 * Add requests are resolved through their parent BOQ, and edit or delete requests through the
 * stored item row; both paths fill the order, specialisation, revision and item-type locals that
 * the later checks use. After the order's precision and status are loaded, delete requests are
 * checked for dependants, while add and edit requests get field, master-data and parent checks,
 * plus attachment, image, area quantity, rate split-up and custom property checks for component
 * items. Most checks record a message and carry on, so one call can report several problems, and
 * the method also writes derived values such as quantity, tax amounts, rate and estimated rate
 * back into the request.
 */
#region NameSpaces

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.BillOfQuantity;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using CEnum = Wrench_Shared.CEnumerator;
#endregion
namespace PelvaNix
{
    public partial class CBillOfQuantity
    {
        #region Methods

        #region Save Operation

        #region ManageBOQ
        /// <summary>
        /// To Validate the BOQ Data Basic Validation
        /// </summary>
        /// <param name="oBOQItem">Object of the BillOfQuantity(Type Of BOQ Added)</param>
        /// <returns>COMPLETE or ERROR</returns>
        private ReturnCode ValidateManageBOQ(Wrench_DataContract.BillOfQuantity.BOQItem oBOQItem)
        {
            // Starts as Error and is switched to Complete only after the last check, when
            // bValidInput is still true. Every early return and any exception caught below
            // therefore leave the result as Error.
            ReturnCode enmReturnCode = ReturnCode.Error;
            CEnum.BillOfQuantity.Security enmSecurity = CEnum.BillOfQuantity.Security.Insert;
            // The diagnostics, utility and database helpers all receive moBaton by reference, the
            // same object whose Messages list every failed check below appends to.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            DataSet dsTempData = new DataSet();
            List<string> strParameters = null;
            List<string> lstrMsgParameters = null;
            // Maps order area ID to quantity for this item. It is seeded from the stored area
            // rows, then changed by the request's area entries (added, removed or overwritten),
            // and its total becomes the item QTY when that total is positive.
            Dictionary<int, decimal> dictAreas = new Dictionary<int, decimal>();
            DataSet dsBOQ;
            DataSet dsDataSet;
            DataSet dsCheckDependency;
            DataSet dsCheckUOM;
            DataSet dsCheckCUR;
            DataSet dsCheckBudLI;
            DataSet dsCheckTYP;
            DataSet dsCheckChildItems;
            // Working copy of the item's rate split-up. Stored rows are loaded into it, request
            // entries are merged over it entry by entry, and its sums then set the item RATE and
            // TAX_AMOUNT.
            List<BOQItemRateSplitup> lstRateSplitup = new List<BOQItemRateSplitup>();
            // Cleared by any non-fatal check that fails. Validation keeps going after it is
            // cleared, so the caller gets every message at once instead of only the first one.
            bool bValidInput = true;
            // Default precision for every decimal.Round in this method. The order lookup replaces
            // it through int.TryParse, and TryParse writes 0 when parsing fails, so an unparsable
            // DECIMAL_PRECISION_GENERAL rounds to whole numbers rather than keeping 2.
            int iDigits = 2;
            int iOrderID = -1;
            int iOrderSpecializationID = -1;
            int iSpecializationID = -1;
            int iBoqId = -1;
            int iBOQItemId = -1;
            int iOrderStatus = -1;
            int iRevNo = 0;
            int iParentID = -1;
            // Despite its name this holds the item type (grouping or component). On ADD it comes
            // from the request's BOQ_ITEM_TYPE; on EDIT and DELETE it comes from the stored
            // BOQ_ITEM_TYPE column.
            int iOperType = -1;
            int iProjectEnquiry = -1;
            // Stays -1 on ADD. On the stored-item path it is 1 when the stored QTY is DBNull and 0
            // otherwise, and for component items it is then replaced by the request's
            // IS_RATE_ONLY.
            int iIsRateOnly = -1;
            // dRate, dTaxPer, dTaxAmt and dItemQty hold the stored item's values. They are loaded
            // only on the EDIT and DELETE path, so on ADD they stay zero and the tax fallbacks
            // further down find nothing to reuse.
            decimal dRate = decimal.Zero;
            decimal dTaxPer = decimal.Zero;
            decimal dTaxAmt = decimal.Zero;
            decimal dItemQty = decimal.Zero;
            decimal dTotAllocatedQty = decimal.Zero;
            // Nullable because summing the nullable BOQ_ITEM_RATE values yields decimal?. It stays
            // zero when no split-up entries exist, which skips the RATE and TAX_AMOUNT overwrite.
            decimal? dTotalRate = decimal.Zero;

            #region Methods

            try
            {
                // Profile is paired with the Dispose call in the finally block, so profiling is
                // closed on every exit path, early returns included.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Profile);



                #region Check BOQ basic Data is null

                // A null request cannot be inspected further, so message 2 is added and the method
                // returns before any database work.
                if (oBOQItem == null)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 2), "", -1, -1, "");

                    return ReturnCode.Error;

                }

                // ValidateInputData reports its own problems. Any result other than Complete ends
                // validation here without adding another message.
                if (oUtility.ValidateInputData(oBOQItem) != ReturnCode.Complete)
                    return ReturnCode.Error;

                #endregion

                /// <summary>
                /// Type Of OPeration 
                /// 0 to Add Operation
                /// 1 to Edit Operation
                /// 2 to Delete Operation
                /// </summary>

                #region Add Operation

                #region Check the BOQ ID is exists

                if (oBOQItem.boqItemDetails.OPERATION_ID == (int)CEnum.BillOfQuantity.Operations.ADD)
                {
                    // ADD needs the parent BOQ: a missing BOQ_ID, a non-positive BOQ_ID and a
                    // BOQ_ID with no matching row all produce the same message 3.
                    if (oBOQItem.boqItemDetails.BOQ_ID.HasValue)
                    {
                        if (oBOQItem.boqItemDetails.BOQ_ID.Value > 0)
                        {
                            iBoqId = oBOQItem.boqItemDetails.BOQ_ID.Value;
                            strParameters = new List<string>();
                            strParameters.Add(oBOQItem.boqItemDetails.BOQ_ID.Value.ToString());
                            // GetBoqDetails returns the BOQ header row. A null result, a result
                            // with no tables and an empty first table are all treated as "not
                            // found".
                            dsDataSet = oDBManager.GetData(CSQLManager.GetSQL(Modules.BillOfQuantity, Operation.GetBoqDetails, strParameters), false);

                            if (dsDataSet == null || dsDataSet.Tables.Count == 0 || dsDataSet.Tables[0].Rows.Count <= 0)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 3), "", -1, -1, "");
                                return ReturnCode.Error;
                            }

                            // Adding an item is authorised as an Insert on the parent BOQ
                            // (Objects.Description). A refusal returns Error without adding a
                            // message in this method.
                            CSecurity oSecurity = new CSecurity(ref moBaton);
                            enmSecurity = CEnum.BillOfQuantity.Security.Insert;
                            if (oSecurity.CheckSecurity<CEnum.BillOfQuantity.Security>(Objects.Description, iBoqId, enmSecurity, moBaton.msLoginName) != SecurityAccess.Allowed)
                                return ReturnCode.Error;

                            // The order, specialisation and revision come from the parent BOQ row.
                            // TryParse leaves 0 in any field that does not parse, and those zeros
                            // then flow into the order lookup and the custom property row.
                            int.TryParse(dsDataSet.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderID);
                            int.TryParse(dsDataSet.Tables[0].Rows[0]["ORDER_SPECIALISATION_ID"].ToString(), out iOrderSpecializationID);
                            int.TryParse(dsDataSet.Tables[0].Rows[0]["SPECIALISATION_ID"].ToString(), out iSpecializationID);
                            int.TryParse(dsDataSet.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iRevNo);
                            // On ADD the item type is taken from the request itself, because no
                            // stored item row exists yet.
                            iOperType = (int)(oBOQItem.boqItemDetails.BOQ_ITEM_TYPE);
                        }
                        else
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 3), "", -1, -1, "");
                            return ReturnCode.Error;
                        }

                    }
                    else
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 3), "", -1, -1, "");
                        return ReturnCode.Error;
                    }

                }
                #endregion

                else
                {
                    #region Check the BOQ Item ID is exists

                    // EDIT, DELETE and any other OPERATION_ID take this path and require a
                    // positive BOQ_ITEM_ID. A missing or non-positive ID gives message 4, and an
                    // ID with no stored row gives message 45.
                    if (oBOQItem.boqItemDetails.BOQ_ITEM_ID.HasValue)
                    {
                        if (oBOQItem.boqItemDetails.BOQ_ITEM_ID.Value > 0)
                        {
                            iBOQItemId = oBOQItem.boqItemDetails.BOQ_ITEM_ID.Value;
                            strParameters = new List<string>();
                            strParameters.Add(oBOQItem.boqItemDetails.BOQ_ITEM_ID.Value.ToString());
                            dsDataSet = oDBManager.GetData(CSQLManager.GetSQL(Modules.BillOfQuantity, Operation.GetBoqItemDetails, strParameters), false);

                            if (dsDataSet == null || dsDataSet.Tables.Count == 0 || dsDataSet.Tables[0].Rows.Count <= 0)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 45), "", -1, -1, "");
                                return ReturnCode.Error;
                            }
                            CSecurity oSecurity = new CSecurity(ref moBaton);

                            // The security action follows the operation: Delete for DELETE and
                            // Update for EDIT. Any other OPERATION_ID keeps the Insert value set
                            // when the local was declared, and the check runs on the item itself
                            // (Objects.Attributes).
                            if (oBOQItem.boqItemDetails.OPERATION_ID.Value == (int)CEnum.BillOfQuantity.Operations.DELETE)
                            {
                                enmSecurity = CEnum.BillOfQuantity.Security.Delete;
                            }
                            else if (oBOQItem.boqItemDetails.OPERATION_ID.Value == (int)CEnum.BillOfQuantity.Operations.EDIT)
                            {
                                enmSecurity = CEnum.BillOfQuantity.Security.Update;
                            }
                            if (oSecurity.CheckSecurity<CEnum.BillOfQuantity.Security>(Objects.Attributes, iBOQItemId, enmSecurity, moBaton.msLoginName) != SecurityAccess.Allowed)
                                return ReturnCode.Error;

                            int.TryParse(dsDataSet.Tables[0].Rows[0]["BOQ_ID"].ToString(), out iBoqId);
                            int.TryParse(dsDataSet.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderID);
                            int.TryParse(dsDataSet.Tables[0].Rows[0]["ORDER_SPECIALISATION_ID"].ToString(), out iOrderSpecializationID);
                            int.TryParse(dsDataSet.Tables[0].Rows[0]["SPECIALISATION_ID"].ToString(), out iSpecializationID);
                            // From here on, the stored row supplies the item type, parent,
                            // revision and the current quantity, rate and tax figures that the
                            // later checks compare against or fall back to.
                            int.TryParse(dsDataSet.Tables[0].Rows[0]["BOQ_ITEM_TYPE"].ToString(), out iOperType);
                            int.TryParse(dsDataSet.Tables[0].Rows[0]["BOQ_PARENT_ITEM_ID"].ToString(), out iParentID);
                            int.TryParse(dsDataSet.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iRevNo);
                            decimal.TryParse(dsDataSet.Tables[0].Rows[0]["QTY"].ToString(), out dItemQty);
                            // A DBNull QTY marks the stored item as rate-only (1). In that case
                            // the TryParse just above fails on the empty string and leaves
                            // dItemQty at 0.
                            iIsRateOnly = dsDataSet.Tables[0].Rows[0]["QTY"] == DBNull.Value ? 1 : 0;
                            decimal.TryParse(dsDataSet.Tables[0].Rows[0]["RATE"].ToString(), out dRate);
                            decimal.TryParse(dsDataSet.Tables[0].Rows[0]["TAX_PERCENTAGE"].ToString(), out dTaxPer);
                            decimal.TryParse(dsDataSet.Tables[0].Rows[0]["TAX_AMOUNT"].ToString(), out dTaxAmt);

                            //boqItem.BOQ_PARENT_ITEM_ID should be accepted only when it is null and the db has some value for parent is existing
                            if (oBOQItem.boqItemDetails.BOQ_PARENT_ITEM_ID == null && iParentID > 0)
                            {
                                // A null parent in the request inherits the stored parent. This
                                // lets the duplicate-code and parent checks below run against the
                                // item's real position when the caller leaves the parent out.
                                oBOQItem.boqItemDetails.BOQ_PARENT_ITEM_ID = iParentID;
                            }
                            // For stored component items, empty request fields are filled from the
                            // stored row. For example, with IS_RATE_ONLY null, a stored QTY of 12
                            // and a stored RATE of 40, the request gets IS_RATE_ONLY 0, QTY 12 and
                            // RATE 40. QTY is filled only when the resulting flag is 0.
                            if (iOperType == (int)CEnum.BOQItem.Component)
                            {
                                if (oBOQItem.boqItemDetails.IS_RATE_ONLY == null)
                                {
                                    oBOQItem.boqItemDetails.IS_RATE_ONLY = iIsRateOnly;
                                }
                                iIsRateOnly = oBOQItem.boqItemDetails.IS_RATE_ONLY.Value;
                                if (iIsRateOnly == 0)
                                {
                                    if (oBOQItem.boqItemDetails.QTY == null)
                                    {
                                        oBOQItem.boqItemDetails.QTY = dItemQty;
                                    }
                                }
                                // RATE is defaulted only from a positive stored rate, so a stored
                                // zero never overwrites a null in the request.
                                if (oBOQItem.boqItemDetails.RATE == null && dRate > 0)
                                {
                                    oBOQItem.boqItemDetails.RATE = dRate;
                                }
                            }
                        }
                        else
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 4), "", -1, -1, "");
                            return ReturnCode.Error;
                        }
                    }
                    else
                    {

                        this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 4), "", -1, -1, "");
                        return ReturnCode.Error;
                    }
                    #endregion
                }

                #endregion

                #region map order id

                dsBOQ = new DataSet();
                strParameters = new List<string>();
                strParameters.Add(iOrderID.ToString());
                // Loads the order row with only the fields listed in FilterFields. If no row comes
                // back, the method stops with ProjectEnquiry message 221, because precision and
                // status are needed by every check after this.
                dsBOQ = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.ProjectEnquiry, ProjectEnquiry.Operation.CheckIfTheOrderIsParentOrder, strParameters), "PROJECT_ENQUIRY, START_DATE, END_DATE, ORDER_STATUS,DECIMAL_PRECISION_GENERAL"), false);
                if (dsBOQ == null || dsBOQ.Tables.Count < 1 || dsBOQ.Tables[0].Rows.Count < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ProjectEnquiry, 221), "", -1, -1, "");
                    return ReturnCode.Error;
                }
                int.TryParse(dsBOQ.Tables[0].Rows[0]["PROJECT_ENQUIRY"].ToString(), out iProjectEnquiry);
                int.TryParse(dsBOQ.Tables[0].Rows[0]["ORDER_STATUS"].ToString(), out iOrderStatus);
                // iDigits is set here and later drives the rounding of quantities, tax amounts,
                // rates and the estimated rate.
                int.TryParse(dsBOQ.Tables[0].Rows[0]["DECIMAL_PRECISION_GENERAL"].ToString(), out iDigits);
                // An order with ORDER_STATUS 1 rejects the item with message 42. That message is
                // filled with text 264 when PROJECT_ENQUIRY is 0 and 265 otherwise. Validation
                // continues so that other messages are still gathered.
                if (iOrderStatus == 1)
                {
                    string sOrderType = CMsgManager.GetMessage(Modules.ProjectEnquiry, iProjectEnquiry == 0 ? 264 : 265).ToString();
                    lstrMsgParameters = new List<string>();
                    lstrMsgParameters.Add(sOrderType);
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 42, lstrMsgParameters), "", -1, -1, "");
                    bValidInput = false;
                }

                #endregion

                #region Delete Operation

                // DELETE only checks dependants. The add/edit branch below is skipped, and an
                // OPERATION_ID that matches none of the three operations passes through both
                // branches without further checks.
                if (oBOQItem.boqItemDetails.OPERATION_ID == (int)CEnum.BillOfQuantity.Operations.DELETE)
                {
                    #region Check for the dependency
                    // A grouping item cannot be deleted while GetChildBoqDetails returns any row
                    // for it (message 49).
                    if (iOperType == (int)CEnum.BOQItem.Grouping)
                    {
                        strParameters = new List<string>();
                        strParameters.Add(oBOQItem.boqItemDetails.BOQ_ITEM_ID.ToString());
                        dsTempData = oDBManager.GetData(CSQLManager.GetSQL(Modules.BillOfQuantity, Operation.GetChildBoqDetails, strParameters), false);
                        if (dsTempData != null && dsTempData.Tables.Count > 0 && dsTempData.Tables[0].Rows.Count > 0)
                        {
                            bValidInput = false;
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 49), "", -1, -1, "");
                        }
                    }
                    else
                    {
                        dsCheckDependency = new DataSet();
                        // For other items, any BOQ_ITEM_DTL row with this ID and a BOQ_ITEM_STATUS
                        // other than 0 blocks the delete with message 48. Only when no such row
                        // exists is the GetBoqItemDependencies query run, and any row from it
                        // gives message 52.
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckDependency, "BOQ_ITEM_ID", CEnum.DBManager.DataTypes.Int, oBOQItem.boqItemDetails.BOQ_ITEM_ID.Value.ToString(), CEnum.DBManager.DBOperators.Equals);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckDependency, "BOQ_ITEM_STATUS", CEnum.DBManager.DataTypes.Int, "0", CEnum.DBManager.DBOperators.NotEqual);
                        if (oDBManager.GetRowCount("BOQ_ITEM_DTL", "BOQ_ITEM_ID", dsCheckDependency) > 0)
                        {
                            bValidInput = false;
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 48), "", -1, -1, "");
                        }
                        else
                        {
                            strParameters = new List<string>();
                            strParameters.Add(oBOQItem.boqItemDetails.BOQ_ITEM_ID.ToString());
                            dsTempData = oDBManager.GetData(CSQLManager.GetSQL(Modules.BillOfQuantity, Operation.GetBoqItemDependencies, strParameters), false);
                            if (dsTempData != null && dsTempData.Tables.Count > 0 && dsTempData.Tables[0].Rows.Count > 0)
                            {
                                bValidInput = false;
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 52), "", -1, -1, "");
                            }
                        }
                    }
                    #endregion
                }

                #endregion

                #region Common for Add and Update Operations

                else if (oBOQItem.boqItemDetails.OPERATION_ID == (int)CEnum.BillOfQuantity.Operations.ADD || oBOQItem.boqItemDetails.OPERATION_ID == (int)CEnum.BillOfQuantity.Operations.EDIT)
                {
                    #region Add BOQ Item Code

                    if (oBOQItem.boqItemDetails.OPERATION_ID == (int)CEnum.BillOfQuantity.Operations.ADD)
                    {
                        dsCheckDependency = new DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckDependency, "BOQ_ID", CEnum.DBManager.DataTypes.Int, iBoqId.ToString(), CEnum.DBManager.DBOperators.Equals);
                        // Duplicate check for a new item: same BOQ, code, type and parent. A
                        // missing or non-positive parent is matched as NULL, so top-level items
                        // are compared only with other top-level items.
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckDependency, "BOQ_ITEM_CODE", CEnum.DBManager.DataTypes.String, oBOQItem.boqItemDetails.BOQ_ITEM_CODE, CEnum.DBManager.DBOperators.Equals);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckDependency, "BOQ_ITEM_TYPE", CEnum.DBManager.DataTypes.Int, oBOQItem.boqItemDetails.BOQ_ITEM_TYPE.ToString(), CEnum.DBManager.DBOperators.Equals);
                        if (oBOQItem.boqItemDetails.BOQ_PARENT_ITEM_ID != null && oBOQItem.boqItemDetails.BOQ_PARENT_ITEM_ID > 0)
                            Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckDependency, "BOQ_PARENT_ITEM_ID", CEnum.DBManager.DataTypes.Int, oBOQItem.boqItemDetails.BOQ_PARENT_ITEM_ID.ToString(), CEnum.DBManager.DBOperators.Equals);
                        else
                            Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckDependency, "BOQ_PARENT_ITEM_ID", CEnum.DBManager.DataTypes.Int, "NULL", CEnum.DBManager.DBOperators.Equals);
                        if (oDBManager.GetRowCount("BOQ_ITEM_DTL", "BOQ_ITEM_ID", dsCheckDependency) > 0)
                        {
                            // The message depends on the requested type: 5 for a grouping item and
                            // 6 for anything else.
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, oBOQItem.boqItemDetails.BOQ_ITEM_TYPE == (int)CEnum.BOQItem.Grouping ? 5 : 6), "", -1, -1, "");
                            bValidInput = false;
                        }
                        // The code and description are mandatory on ADD. These checks run after
                        // the duplicate query, so a null code has already been passed to MakeParm
                        // by this point.
                        if (oBOQItem.boqItemDetails.BOQ_ITEM_CODE == null || oBOQItem.boqItemDetails.BOQ_ITEM_CODE.Length < 1)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 17), "", -1, -1, "");
                            bValidInput = false;
                        }
                        if (oBOQItem.boqItemDetails.BOQ_ITEM_DESCRIPTION == null || oBOQItem.boqItemDetails.BOQ_ITEM_DESCRIPTION.Length < 1)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 18), "", -1, -1, "");
                            bValidInput = false;
                        }
                        // New component items need a BOQ_TYPE_ID that exists in BOQ_TYPE_MASTER
                        // (message 51 for either failure), plus a positive UOM_ID (15) and a
                        // positive CURRENCY_ID (37).
                        if (oBOQItem.boqItemDetails.BOQ_ITEM_TYPE == (int)CEnum.BOQItem.Component)
                        {
                            if (oBOQItem.boqItemDetails.BOQ_TYPE_ID == null)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 51), "", -1, -1, "");
                                bValidInput = false;
                            }
                            else
                            {
                                dsCheckTYP = new DataSet();
                                Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckTYP, "BOQ_TYPE_ID", CEnum.DBManager.DataTypes.Int, oBOQItem.boqItemDetails.BOQ_TYPE_ID.ToString(), CEnum.DBManager.DBOperators.Equals);
                                if (oDBManager.GetRowCount("BOQ_TYPE_MASTER", "BOQ_TYPE_ID", dsCheckTYP) < 1)
                                {
                                    this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 51), "", -1, -1, "");
                                    bValidInput = false;
                                }
                            }
                            if ((oBOQItem.boqItemDetails.UOM_ID == null) || oBOQItem.boqItemDetails.UOM_ID < 1)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 15), "", -1, -1, "");
                                bValidInput = false;
                            }
                            if ((oBOQItem.boqItemDetails.CURRENCY_ID == null) || oBOQItem.boqItemDetails.CURRENCY_ID < 1)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 37), "", -1, -1, "");
                                bValidInput = false;
                            }

                        }
                    }
                    #endregion

                    #region Edit Operation

                    else
                    {
                        #region Item Validations
                        // On EDIT the item type cannot change. A supplied BOQ_ITEM_TYPE that
                        // differs from the stored type gives message 36.
                        if (oBOQItem.boqItemDetails.BOQ_ITEM_TYPE != null && (oBOQItem.boqItemDetails.BOQ_ITEM_TYPE != iOperType))
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 36), "", -1, -1, "");
                            bValidInput = false;
                        }
                        // Unlike ADD, a null BOQ_TYPE_ID is accepted on EDIT. Only a supplied
                        // value is checked against BOQ_TYPE_MASTER.
                        if (oBOQItem.boqItemDetails.BOQ_TYPE_ID != null)
                        {
                            dsCheckTYP = new DataSet();
                            Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckTYP, "BOQ_TYPE_ID", CEnum.DBManager.DataTypes.Int, oBOQItem.boqItemDetails.BOQ_TYPE_ID.ToString(), CEnum.DBManager.DBOperators.Equals);
                            if (oDBManager.GetRowCount("BOQ_TYPE_MASTER", "BOQ_TYPE_ID", dsCheckTYP) < 1)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 51), "", -1, -1, "");
                                bValidInput = false;
                            }
                        }

                        // On EDIT a null code or description skips these checks. Only a supplied
                        // empty string is rejected (17 or 18).
                        if (oBOQItem.boqItemDetails.BOQ_ITEM_CODE != null && oBOQItem.boqItemDetails.BOQ_ITEM_CODE.Length < 1)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 17), "", -1, -1, "");
                            bValidInput = false;
                        }
                        if (oBOQItem.boqItemDetails.BOQ_ITEM_DESCRIPTION != null && oBOQItem.boqItemDetails.BOQ_ITEM_DESCRIPTION.Length < 1)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 18), "", -1, -1, "");
                            bValidInput = false;
                        }
                        if (oBOQItem.boqItemDetails.BOQ_ITEM_CODE != null)
                        {
                            // The EDIT duplicate check uses the same keys as ADD, but uses the
                            // stored type and excludes the item itself with BOQ_ITEM_ID NotEqual,
                            // so saving an item under its own code does not count as a duplicate.
                            dsCheckDependency = new DataSet();
                            Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckDependency, "BOQ_ID", CEnum.DBManager.DataTypes.Int, iBoqId.ToString(), CEnum.DBManager.DBOperators.Equals);
                            Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckDependency, "BOQ_ITEM_CODE", CEnum.DBManager.DataTypes.String, oBOQItem.boqItemDetails.BOQ_ITEM_CODE, CEnum.DBManager.DBOperators.Equals);
                            Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckDependency, "BOQ_ITEM_TYPE", CEnum.DBManager.DataTypes.String, iOperType.ToString(), CEnum.DBManager.DBOperators.Equals);
                            if (oBOQItem.boqItemDetails.BOQ_PARENT_ITEM_ID != null && oBOQItem.boqItemDetails.BOQ_PARENT_ITEM_ID > 0)
                                Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckDependency, "BOQ_PARENT_ITEM_ID", CEnum.DBManager.DataTypes.Int, oBOQItem.boqItemDetails.BOQ_PARENT_ITEM_ID.ToString(), CEnum.DBManager.DBOperators.Equals);
                            else
                                Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckDependency, "BOQ_PARENT_ITEM_ID", CEnum.DBManager.DataTypes.Int, "NULL", CEnum.DBManager.DBOperators.Equals);
                            Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckDependency, "BOQ_ITEM_ID", CEnum.DBManager.DataTypes.Int, oBOQItem.boqItemDetails.BOQ_ITEM_ID.Value.ToString(), CEnum.DBManager.DBOperators.NotEqual);
                            if (oDBManager.GetRowCount("BOQ_ITEM_DTL", "BOQ_ITEM_ID", dsCheckDependency) > 0)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, iOperType == (int)CEnum.BOQItem.Grouping ? 5 : 6), "", -1, -1, "");
                                bValidInput = false;
                            }
                        }
                        // For stored component items, UOM_ID and CURRENCY_ID are rejected only
                        // when supplied and below 1. Null leaves them out of the check.
                        if (iOperType == (int)CEnum.BOQItem.Component)
                        {
                            if (oBOQItem.boqItemDetails.UOM_ID != null && oBOQItem.boqItemDetails.UOM_ID < 1)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 15), "", -1, -1, "");
                                bValidInput = false;
                            }
                            if (oBOQItem.boqItemDetails.CURRENCY_ID != null && oBOQItem.boqItemDetails.CURRENCY_ID < 1)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 37), "", -1, -1, "");
                                bValidInput = false;
                            }
                        }
                        #endregion
                    }

                    #endregion

                    #region Check Parent Item
                    // int.MinValue is excluded along with null. Any other parent value, including
                    // 0 or a negative number, must match a grouping item in the same BOQ,
                    // otherwise message 27 is added.
                    if (oBOQItem.boqItemDetails.BOQ_PARENT_ITEM_ID != null && oBOQItem.boqItemDetails.BOQ_PARENT_ITEM_ID != int.MinValue)
                    {
                        dsCheckChildItems = new DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckChildItems, "BOQ_ID", CEnum.DBManager.DataTypes.Int, iBoqId.ToString(), CEnum.DBManager.DBOperators.Equals);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckChildItems, "BOQ_ITEM_TYPE", CEnum.DBManager.DataTypes.Int, ((int)CEnum.BOQItem.Grouping).ToString(), CEnum.DBManager.DBOperators.Equals);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckChildItems, "BOQ_ITEM_ID", CEnum.DBManager.DataTypes.Int, oBOQItem.boqItemDetails.BOQ_PARENT_ITEM_ID.ToString(), CEnum.DBManager.DBOperators.Equals);

                        if (oDBManager.GetRowCount("BOQ_ITEM_DTL", "BOQ_ITEM_ID", dsCheckChildItems) < 1)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 27), "", -1, -1, "");
                            bValidInput = false;
                        }
                        else if (oBOQItem.boqItemDetails.OPERATION_ID == (int)CEnum.BillOfQuantity.Operations.EDIT)
                        {
                            // On EDIT, CheckForGroupingDependency is run with the item ID and the
                            // new parent ID, and any row it returns rejects the move with message
                            // 44.
                            strParameters = new List<string> { iBOQItemId.ToString(), oBOQItem.boqItemDetails.BOQ_PARENT_ITEM_ID.Value.ToString() };
                            dsTempData = oDBManager.GetData(CSQLManager.GetSQL(Modules.BillOfQuantity, Operation.CheckForGroupingDependency, strParameters), false);
                            if (dsTempData != null && dsTempData.Tables.Count > 0 && dsTempData.Tables[0].Rows.Count > 0)
                            {
                                bValidInput = false;
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 44), "", -1, -1, "");
                            }
                        }
                    }
                    #endregion

                    // All remaining checks apply only to component items. Grouping items instead
                    // go to the final else, which rejects component-only data.
                    if (iOperType == (int)CEnum.BOQItem.Component)
                    {
                        #region Check Master Data
                        // A positive budget line item must belong to this order. The UOM check
                        // uses the same message 13, while an unknown currency uses 14.
                        if (oBOQItem.boqItemDetails.BUDGET_LINEITEM_ID != null && oBOQItem.boqItemDetails.BUDGET_LINEITEM_ID > 0)
                        {
                            dsCheckBudLI = new DataSet();
                            Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckBudLI, "BUDGET_LINEITEM_ID", CEnum.DBManager.DataTypes.Int, oBOQItem.boqItemDetails.BUDGET_LINEITEM_ID.Value.ToString(), CEnum.DBManager.DBOperators.Equals);
                            Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckBudLI, "ORDER_ID", CEnum.DBManager.DataTypes.Int, iOrderID.ToString(), CEnum.DBManager.DBOperators.Equals);
                            if (oDBManager.GetRowCount("COST_BUDGET_LINEITEM", "BUDGET_LINEITEM_ID", dsCheckBudLI) < 1)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 13), "", -1, -1, "");
                                bValidInput = false;
                            }
                        }
                        if (oBOQItem.boqItemDetails.UOM_ID != null && oBOQItem.boqItemDetails.UOM_ID > 0)
                        {
                            dsCheckUOM = new DataSet();
                            Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckUOM, "UOM_ID", CEnum.DBManager.DataTypes.Int, oBOQItem.boqItemDetails.UOM_ID.Value.ToString(), CEnum.DBManager.DBOperators.Equals);
                            if (oDBManager.GetRowCount("UOM_MSTR", "UOM_ID", dsCheckUOM) < 1)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 13), "", -1, -1, "");
                                bValidInput = false;
                            }
                        }
                        if (oBOQItem.boqItemDetails.CURRENCY_ID != null && oBOQItem.boqItemDetails.CURRENCY_ID > 0)
                        {
                            dsCheckCUR = new DataSet();
                            Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckCUR, "CURRENCY_ID", CEnum.DBManager.DataTypes.Int, oBOQItem.boqItemDetails.CURRENCY_ID.Value.ToString(), CEnum.DBManager.DBOperators.Equals);
                            if (oDBManager.GetRowCount("CURRENCY_MASTER", "CURRENCY_ID", dsCheckCUR) < 1)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 14), "", -1, -1, "");
                                bValidInput = false;
                            }
                        }
                        #endregion

                        #region Check Related Objects
                        // Attachments repeated with the same object, type, file name, URL and
                        // operation give message 7. Because OPERATION_ID is part of the key, the
                        // same file sent once as ADD and once as DELETE is not a duplicate.
                        if ((oBOQItem.boqItemAttachments != null && oBOQItem.boqItemAttachments.Count > 0))
                        {
                            var grouped = oBOQItem.boqItemAttachments
                            .GroupBy(u => new { u.OBJECT_ID, u.OBJECT_TYPE, u.FILE_NAME, u.FILE_URL, u.OPERATION_ID })
                            .Where(g => g.Count() > 1)
                            .Select(g => g.Key);
                            if (grouped != null && grouped.Count() > 0)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 7), "", -1, -1, "");

                                bValidInput = false;
                            }
                            // Only ADD entries are checked further. Entries with other operations
                            // pass without database lookups.
                            for (int iCounter = 0; iCounter < oBOQItem.boqItemAttachments.Count; iCounter++)
                            {
                                if (oBOQItem.boqItemAttachments[iCounter].OPERATION_ID == (int)CEnum.BillOfQuantity.Operations.ADD)
                                {
                                    dsCheckDependency = new DataSet();
                                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckDependency, "BOQ_ITEM_ID", CEnum.DBManager.DataTypes.Int, iBOQItemId.ToString(), CEnum.DBManager.DBOperators.Equals);
                                    // OBJECT_ID.Value and OBJECT_TYPE.Value are read before any
                                    // per-type null test, so a null in either throws here and ends
                                    // the method through the catch block. On ADD, iBOQItemId is
                                    // still -1 in this filter.
                                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckDependency, "OBJECT_ID", CEnum.DBManager.DataTypes.Int, oBOQItem.boqItemAttachments[iCounter].OBJECT_ID.Value.ToString(), CEnum.DBManager.DBOperators.Equals);
                                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckDependency, "OBJECT_TYPE", CEnum.DBManager.DataTypes.Int, oBOQItem.boqItemAttachments[iCounter].OBJECT_TYPE.Value.ToString(), CEnum.DBManager.DBOperators.Equals);
                                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckDependency, "LINK_TYPE", CEnum.DBManager.DataTypes.Int, ((int)CEnum.BOQAttachmentLinkType.Attachment).ToString(), CEnum.DBManager.DBOperators.Equals);

                                    // An object already linked to this item with the Attachment
                                    // link type cannot be added again (message 8).
                                    if (oDBManager.GetRowCount("BOQ_ITEM_RELATED_OBJECTS", "BOQ_ITEM_ID", dsCheckDependency) > 0)
                                    {
                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 8), "", -1, -1, "");

                                        bValidInput = false;
                                    }
                                    //Checks are updations strictly DOCUMENT
                                    if (oBOQItem.boqItemAttachments[iCounter].OBJECT_TYPE != null && oBOQItem.boqItemAttachments[iCounter].OBJECT_TYPE == (int)CEnum.CoreModules.DOCUMENTS)
                                    {
                                        CDocument oDocument = new CDocument(ref moBaton);

                                        if (!oDocument.IsDocumentExists(oBOQItem.boqItemAttachments[iCounter].OBJECT_ID.Value))
                                        {
                                            this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 9), "", -1, -1, "");
                                            bValidInput = false;
                                        }
                                    }
                                    else if (oBOQItem.boqItemAttachments[iCounter].OBJECT_TYPE != null && oBOQItem.boqItemAttachments[iCounter].OBJECT_TYPE == (int)CEnum.CoreModules.LINK)
                                    {
                                        //Link file
                                        if (oBOQItem.boqItemAttachments[iCounter].OBJECT_ID != null && oBOQItem.boqItemAttachments[iCounter].OBJECT_ID > 0)
                                        {
                                            dsCheckDependency = new DataSet();
                                            Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckDependency, "FILE_ID", CEnum.DBManager.DataTypes.Int, oBOQItem.boqItemAttachments[iCounter].OBJECT_ID.Value.ToString(), CEnum.DBManager.DBOperators.Equals);
                                            if (oDBManager.GetRowCount("FILE_INDEX", "FILE_ID", dsCheckDependency) < 1)
                                            {
                                                this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 10), "", -1, -1, "");
                                                bValidInput = false;
                                            }

                                        }
                                        else if (oBOQItem.boqItemAttachments[iCounter].FILE_NAME == null || oBOQItem.boqItemAttachments[iCounter].FILE_URL == null || oBOQItem.boqItemAttachments[iCounter].FILE_NAME.Length <= 0 || oBOQItem.boqItemAttachments[iCounter].FILE_URL.Length <= 0)
                                        {

                                            this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 10), "", -1, -1, "");
                                            bValidInput = false;
                                        }

                                    }
                                }
                            }
                        }

                        // Images are grouped for duplicates on file ID, name, URL and operation
                        // (message 11). As with attachments, only ADD entries are checked against
                        // the database.
                        if (oBOQItem.boqItemImages != null && oBOQItem.boqItemImages.Count > 0)
                        {
                            var grouped = oBOQItem.boqItemImages
                            .GroupBy(u => new { u.FILE_ID, u.FILE_NAME, u.FILE_URL, u.OPERATION_ID })
                            .Where(g => g.Count() > 1)
                            .Select(g => g.Key);
                            if (grouped != null && grouped.Count() > 0)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 11), "", -1, -1, "");

                                bValidInput = false;
                            }
                            for (int iCounter = 0; iCounter < oBOQItem.boqItemImages.Count; iCounter++)
                            {
                                if (oBOQItem.boqItemImages[iCounter].OPERATION_ID == (int)CEnum.BillOfQuantity.Operations.ADD)
                                {
                                    // An image with a positive FILE_ID must not already be linked
                                    // to this item as an Image of type LINK (12) and must exist in
                                    // FILE_INDEX (10). An image without an ID needs a non-empty
                                    // file name and URL instead (10).
                                    if (oBOQItem.boqItemImages[iCounter].FILE_ID != null && oBOQItem.boqItemImages[iCounter].FILE_ID > 0)
                                    {
                                        dsCheckDependency = new DataSet();
                                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckDependency, "BOQ_ITEM_ID", CEnum.DBManager.DataTypes.Int, iBOQItemId.ToString(), CEnum.DBManager.DBOperators.Equals);
                                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckDependency, "OBJECT_ID", CEnum.DBManager.DataTypes.Int, oBOQItem.boqItemImages[iCounter].FILE_ID.Value.ToString(), CEnum.DBManager.DBOperators.Equals);
                                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckDependency, "OBJECT_TYPE", CEnum.DBManager.DataTypes.Int, ((int)CEnum.CoreModules.LINK).ToString(), CEnum.DBManager.DBOperators.Equals);
                                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckDependency, "LINK_TYPE", CEnum.DBManager.DataTypes.Int, ((int)CEnum.BOQAttachmentLinkType.Image).ToString(), CEnum.DBManager.DBOperators.Equals);
                                        if (oDBManager.GetRowCount("BOQ_ITEM_RELATED_OBJECTS", "BOQ_ITEM_ID", dsCheckDependency) > 0)
                                        {
                                            this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 12), "", -1, -1, "");

                                            bValidInput = false;
                                        }

                                        //check for the existence of the file id

                                        dsCheckDependency = new DataSet();
                                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckDependency, "FILE_ID", CEnum.DBManager.DataTypes.Int, oBOQItem.boqItemImages[iCounter].FILE_ID.Value.ToString(), CEnum.DBManager.DBOperators.Equals);
                                        if (oDBManager.GetRowCount("FILE_INDEX", "FILE_ID", dsCheckDependency) < 1)
                                        {
                                            this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 10), "", -1, -1, "");
                                            bValidInput = false;
                                        }
                                    }
                                    else if (oBOQItem.boqItemImages[iCounter].FILE_NAME == null || oBOQItem.boqItemImages[iCounter].FILE_URL == null || oBOQItem.boqItemImages[iCounter].FILE_NAME.Length <= 0 || oBOQItem.boqItemImages[iCounter].FILE_URL.Length <= 0)
                                    {

                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 10), "", -1, -1, "");
                                        bValidInput = false;
                                    }


                                }
                            }
                        }
                        #endregion


                        #region Check Area Quantities
                        // The item filter is passed to GetSQL as a text fragment containing the
                        // numeric item ID. On ADD the ID is -1, so the query is filtered on -1.
                        // The same list is reused later by the allocated-quantity query.
                        strParameters = new List<string> { " AND BID.BOQ_ITEM_ID IN( " + iBOQItemId.ToString() + " )" };
                        DataSet dsBOQQty = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.BillOfQuantity, Operation.GetBoqItemLinkedAreaWiseQty, strParameters), "ORD_AREA_ID,QTY"), false);
                        if (dsBOQQty != null && dsBOQQty.Tables.Count > 0 && dsBOQQty.Tables[0].Rows.Count > 0)
                        {
                            // ToDictionary reads column 0 as int and column 1 as decimal, in the
                            // order FilterFields requested. A DBNull quantity or a repeated area
                            // ID throws and ends the method through the catch block.
                            dictAreas = dsBOQQty.Tables[0].AsEnumerable().ToDictionary(row => row.Field<int>(0), row => row.Field<decimal>(1));
                        }
                        if (oBOQItem.boqItemAreaQuantity != null && oBOQItem.boqItemAreaQuantity.Count > 0)
                        {
                            // The same area with the same operation twice gives message 20. Pairs
                            // that differ only in operation, such as ADD and DELETE for one area,
                            // are allowed and applied in list order.
                            var grouped = oBOQItem.boqItemAreaQuantity
                            .GroupBy(u => new { u.ORD_AREA_ID, u.OPERATION_ID })
                            .Where(g => g.Count() > 1)
                            .Select(g => g.Key);
                            if (grouped != null && grouped.Count() > 0)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 20), "", -1, -1, "");

                                bValidInput = false;
                            }
                            for (int iCounter = 0; iCounter < oBOQItem.boqItemAreaQuantity.Count; iCounter++)
                            {
                                // A new area must belong to this order (21) and must not already
                                // carry a quantity for this item (22). Its QTY then joins
                                // dictAreas only if the area is not already there.
                                if (oBOQItem.boqItemAreaQuantity[iCounter].OPERATION_ID == (int)CEnum.BillOfQuantity.Operations.ADD)
                                {
                                    dsCheckDependency = new DataSet();
                                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckDependency, "ORDER_ID", CEnum.DBManager.DataTypes.Int, iOrderID.ToString(), CEnum.DBManager.DBOperators.Equals);
                                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckDependency, "ORD_AREA_ID", CEnum.DBManager.DataTypes.Int, oBOQItem.boqItemAreaQuantity[iCounter].ORD_AREA_ID.Value.ToString(), CEnum.DBManager.DBOperators.Equals);
                                    if (oDBManager.GetRowCount("ORDER_AREA", "ORD_AREA_ID", dsCheckDependency) < 1)
                                    {
                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 21), "", -1, -1, "");
                                        bValidInput = false;
                                    }
                                    //Check for duplicate for specs and areas which already exist.
                                    dsCheckDependency = new DataSet();
                                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckDependency, "BOQ_ITEM_ID", CEnum.DBManager.DataTypes.Int, iBOQItemId.ToString(), CEnum.DBManager.DBOperators.Equals);
                                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsCheckDependency, "ORD_AREA_ID", CEnum.DBManager.DataTypes.Int, oBOQItem.boqItemAreaQuantity[iCounter].ORD_AREA_ID.Value.ToString(), CEnum.DBManager.DBOperators.Equals);
                                    if (oDBManager.GetRowCount("BOQ_ITEM_AREA_QTY", "ORD_AREA_ID", dsCheckDependency) > 0)
                                    {
                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 22), "", -1, -1, "");
                                        bValidInput = false;
                                    }
                                    if (dictAreas != null)
                                    {
                                        if (!dictAreas.ContainsKey(oBOQItem.boqItemAreaQuantity[iCounter].ORD_AREA_ID.Value))
                                        {
                                            // QTY.Value throws on a null quantity, and that
                                            // exception ends validation through the catch block.
                                            dictAreas.Add(oBOQItem.boqItemAreaQuantity[iCounter].ORD_AREA_ID.Value, oBOQItem.boqItemAreaQuantity[iCounter].QTY.Value);
                                        }
                                    }
                                }
                                else if (oBOQItem.boqItemAreaQuantity[iCounter].OPERATION_ID == (int)CEnum.BillOfQuantity.Operations.DELETE)
                                {
                                    //Need not check for order id and area id existence becasue this operation should happen when deleting an order.
                                    if (dictAreas != null)
                                    {
                                        // No order or area existence check is done for removals.
                                        // The area's quantity simply leaves the total when it is
                                        // present.
                                        if (dictAreas.ContainsKey(oBOQItem.boqItemAreaQuantity[iCounter].ORD_AREA_ID.Value))
                                        {
                                            dictAreas.Remove(oBOQItem.boqItemAreaQuantity[iCounter].ORD_AREA_ID.Value);
                                        }
                                    }
                                }
                                else if (oBOQItem.boqItemAreaQuantity[iCounter].OPERATION_ID == (int)CEnum.BillOfQuantity.Operations.EDIT)
                                {
                                    if (dictAreas != null)
                                    {
                                        // An edit changes only areas already in dictAreas, and
                                        // edits for unknown areas are ignored. A null QTY leaves
                                        // the stored value, while decimal.MinValue is turned into
                                        // zero both in the dictionary and in the request entry.
                                        if (dictAreas.ContainsKey(oBOQItem.boqItemAreaQuantity[iCounter].ORD_AREA_ID.Value))
                                        {
                                            if (oBOQItem.boqItemAreaQuantity[iCounter].QTY != null && oBOQItem.boqItemAreaQuantity[iCounter].QTY != decimal.MinValue)
                                            {
                                                dictAreas[oBOQItem.boqItemAreaQuantity[iCounter].ORD_AREA_ID.Value] = oBOQItem.boqItemAreaQuantity[iCounter].QTY.Value;
                                            }
                                            else if (oBOQItem.boqItemAreaQuantity[iCounter].QTY != null && oBOQItem.boqItemAreaQuantity[iCounter].QTY == decimal.MinValue)
                                            {
                                                dictAreas[oBOQItem.boqItemAreaQuantity[iCounter].ORD_AREA_ID.Value] = 0;
                                                oBOQItem.boqItemAreaQuantity[iCounter].QTY = 0;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        //Overall Qty is the sum of the area quantities
                        if (dictAreas.Sum(x => x.Value) > decimal.Zero)
                        {
                            // QTY becomes the rounded total of all area quantities, and only when
                            // that total is positive. For example, areas of 2.345 and 1.5 with
                            // iDigits 2 give 3.845, which decimal.Round's default to-even rounding
                            // turns into 3.84.
                            oBOQItem.boqItemDetails.QTY = decimal.Round(dictAreas.Sum(x => x.Value), iDigits);
                        }
                        #endregion

                        //Will get executed only for menu component
                        #region Check Quantity=0 But Not Is Rate Only
                        if (oBOQItem.boqItemDetails.IS_RATE_ONLY != null && oBOQItem.boqItemDetails.IS_RATE_ONLY == 1)
                        {
                            // Rate-only items must not carry a quantity. Since QTY may just have
                            // been set from the area total, positive area quantities on a
                            // rate-only item also trigger message 30.
                            if (oBOQItem.boqItemDetails.QTY != null && oBOQItem.boqItemDetails.QTY > 0)
                            {
                                //Then qty should always be zero
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 30), "", -1, -1, "");
                                bValidInput = false;
                            }
                        }
                        #endregion

                        #region Check Qty = 0 for not Israte only
                        // Items that are not rate-only need a positive QTY after the area total is
                        // applied. Both null and zero give message 23.
                        if (oBOQItem.boqItemDetails.IS_RATE_ONLY != null && oBOQItem.boqItemDetails.IS_RATE_ONLY == 0)
                        {
                            if (oBOQItem.boqItemDetails.QTY == null || oBOQItem.boqItemDetails.QTY <= 0)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 23), "", -1, -1, "");
                                bValidInput = false;
                            }


                        }
                        #endregion

                        #region Check if reducing Qty is possible
                        if (oBOQItem.boqItemDetails.IS_RATE_ONLY != null && oBOQItem.boqItemDetails.IS_RATE_ONLY == 0)
                        {
                            // TOTAL_ALLOCATED_QTY is read from the BOQQuantity query, using the
                            // item filter built for the area quantities. A new QTY below a
                            // positive allocated amount gives message 50. A null QTY makes the
                            // comparison false, but message 23 has already been added in that
                            // case.
                            DataSet dsViewBOQ = oDBManager.GetData(CSQLManager.GetSQL(Modules.BillOfQuantity, Operation.BOQQuantity, strParameters), false);

                            if (dsViewBOQ != null && dsViewBOQ.Tables.Count > 0 && dsViewBOQ.Tables[0].Rows.Count > 0)
                            {
                                decimal.TryParse(dsViewBOQ.Tables[0].Rows[0]["TOTAL_ALLOCATED_QTY"].ToString(), out dTotAllocatedQty);

                                if (dTotAllocatedQty > decimal.Zero && (oBOQItem.boqItemDetails.QTY < dTotAllocatedQty))
                                {
                                    this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 50), "", -1, -1, "");
                                    bValidInput = false;
                                }
                            }
                        }
                        #endregion

                        #region Load Existing Rate Splitup
                        strParameters = new List<string>();
                        strParameters.Add(" AND BID.BOQ_ITEM_ID IN( " + iBOQItemId.ToString() + " ) AND BID.LAST_EDITED_BY IS NOT NULL");
                        // Only stored split-up rows with LAST_EDITED_BY set are loaded. The five
                        // filtered columns are mapped by position, so their order in FilterFields
                        // must match the property mapping below.
                        DataSet dsRateSplitup = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.BillOfQuantity, Operation.GetBoqItemRateSplitup, strParameters), "RATE_TYPE_ID,BOQ_ITEM_RATE,BOQ_ITEM_TAX_PERCENTAGE,BOQ_ITEM_TAX_AMOUNT,RATE_WITH_TAX"), false);
                        if (dsRateSplitup != null && dsRateSplitup.Tables.Count > 0 && dsRateSplitup.Tables[0].Rows.Count > 0)
                        {
                            lstRateSplitup.AddRange(dsRateSplitup.Tables[0].AsEnumerable().Select(row => new BOQItemRateSplitup()
                            {
                                RATE_TYPE_ID = row.Field<int>(0),
                                BOQ_ITEM_RATE = row.Field<decimal?>(1),
                                BOQ_ITEM_TAX_PERCENTAGE = row.Field<decimal?>(2),
                                BOQ_ITEM_TAX_AMOUNT = row.Field<decimal?>(3),
                                BOQ_ITEM_RATE_TOTAL = row.Field<decimal?>(4)
                            }));
                        }
                        #endregion

                        #region Check TaxAmount < 0 and No Tax Percentage
                        // Rate split-up entries repeated with the same rate type and operation
                        // give message 19. The loop below still processes them one after another.
                        if (oBOQItem.boqItemRateSplitUp != null && oBOQItem.boqItemRateSplitUp.Count > 0)
                        {
                            var grouped = oBOQItem.boqItemRateSplitUp
                            .GroupBy(u => new { u.RATE_TYPE_ID, u.OPERATION_ID })
                            .Where(g => g.Count() > 1)
                            .Select(g => g.Key);
                            if (grouped != null && grouped.Count() > 0)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 19), "", -1, -1, "");

                                bValidInput = false;
                            }
                            for (int iCounter = 0; iCounter < oBOQItem.boqItemRateSplitUp.Count; iCounter++)
                            {
                                if (oBOQItem.boqItemRateSplitUp[iCounter].OPERATION_ID == (int)CEnum.BillOfQuantity.Operations.ADD || oBOQItem.boqItemRateSplitUp[iCounter].OPERATION_ID == (int)CEnum.BillOfQuantity.Operations.EDIT)
                                {
                                    // A split-up entry whose rate is missing or not positive may
                                    // not carry tax: a positive percentage, or a positive amount
                                    // without a percentage, gives message 34. For example, rate 0
                                    // with percentage 5 fails, and so does rate null with amount
                                    // 10.
                                    if (((oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_RATE != null && oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_RATE <= decimal.Zero) || oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_RATE == null) && ((oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_TAX_PERCENTAGE != null && oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_TAX_PERCENTAGE > decimal.Zero) || ((oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_TAX_PERCENTAGE == null || oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_TAX_PERCENTAGE <= decimal.Zero) && (oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_TAX_AMOUNT != null && oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_TAX_AMOUNT > decimal.Zero))))
                                    {
                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 34), "", -1, -1, "");

                                        bValidInput = false;
                                        // The break stops processing all later split-up entries,
                                        // so they are neither merged into lstRateSplitup nor
                                        // counted in the totals.
                                        break;
                                    }
                                    else if (oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_RATE == null || oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_RATE <= decimal.Zero)
                                    {
                                        // A rate of decimal.MinValue clears this rate type: the
                                        // stored entry is zeroed, the request's tax fields are set
                                        // to MinValue, and the rest of the handling for this entry
                                        // is skipped.
                                        if (oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_RATE != null && oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_RATE == decimal.MinValue)
                                        {
                                            lstRateSplitup.Where(x => x.RATE_TYPE_ID == oBOQItem.boqItemRateSplitUp[iCounter].RATE_TYPE_ID).ToList().ForEach(u => { u.BOQ_ITEM_RATE = decimal.Zero; u.BOQ_ITEM_TAX_PERCENTAGE = decimal.Zero; u.BOQ_ITEM_TAX_AMOUNT = decimal.Zero; u.BOQ_ITEM_RATE_TOTAL = decimal.Zero; });
                                            oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_TAX_PERCENTAGE = decimal.MinValue;
                                            oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_TAX_AMOUNT = decimal.MinValue;
                                            continue;
                                        }

                                        // Any other missing or non-positive rate is replaced by
                                        // the stored rate for the same type, if one exists. For
                                        // example, rate null with a stored rate of 80 becomes 80
                                        // and then goes through the positive-rate checks below.
                                        if (lstRateSplitup != null && lstRateSplitup.Count > 0)
                                        {
                                            if (lstRateSplitup.Where(x => x.RATE_TYPE_ID == oBOQItem.boqItemRateSplitUp[iCounter].RATE_TYPE_ID).Count() > 0)
                                            {
                                                oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_RATE = lstRateSplitup.Where(x => x.RATE_TYPE_ID == oBOQItem.boqItemRateSplitUp[iCounter].RATE_TYPE_ID).Select(x => x.BOQ_ITEM_RATE).FirstOrDefault();
                                            }
                                        }

                                    }

                                    if (oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_RATE != null && oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_RATE > decimal.Zero)
                                    {
                                        dsTempData = new DataSet();
                                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsTempData, "RATE_TYPE_ID", CEnum.DBManager.DataTypes.Int, oBOQItem.boqItemRateSplitUp[iCounter].RATE_TYPE_ID.Value.ToString(), CEnum.DBManager.DBOperators.Equals);
                                        // A positive rate needs a rate type in RATE_TYPE_MASTER
                                        // (38). On ADD, the rate type must not already exist in
                                        // BOQ_ITEM_RATE_SPLITUP for this item (39).
                                        if (oDBManager.GetRowCount("RATE_TYPE_MASTER", "RATE_TYPE_ID", dsTempData) < 1)
                                        {
                                            this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 38), "", -1, -1, "");
                                            bValidInput = false;
                                        }
                                        if (oBOQItem.boqItemRateSplitUp[iCounter].OPERATION_ID == (int)CEnum.BillOfQuantity.Operations.ADD)
                                        {
                                            dsTempData = new DataSet();
                                            Wrench_SQLBank.CSQLManager.MakeParm(ref dsTempData, "BOQ_ITEM_ID", CEnum.DBManager.DataTypes.Int, iBOQItemId.ToString(), CEnum.DBManager.DBOperators.Equals);
                                            Wrench_SQLBank.CSQLManager.MakeParm(ref dsTempData, "RATE_TYPE_ID", CEnum.DBManager.DataTypes.Int, oBOQItem.boqItemRateSplitUp[iCounter].RATE_TYPE_ID.Value.ToString(), CEnum.DBManager.DBOperators.Equals);
                                            if (oDBManager.GetRowCount("BOQ_ITEM_RATE_SPLITUP", "BOQ_ITEM_ID", dsTempData) > 0)
                                            {
                                                this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 39), "", -1, -1, "");
                                                bValidInput = false;
                                            }
                                        }

                                        if (oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_TAX_AMOUNT != null && oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_TAX_PERCENTAGE != null && oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_TAX_AMOUNT != decimal.MinValue && oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_TAX_PERCENTAGE != decimal.MinValue)
                                        {
                                            // When both tax fields are supplied, the amount is
                                            // recomputed from the percentage whenever the rounded
                                            // values differ. For example, rate 200 at 18 percent
                                            // gives 36.00, so a supplied 35.5 becomes 36.00, while
                                            // 36.004 rounds to 36.00 and is kept as sent.
                                            if (decimal.Round(oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_TAX_AMOUNT.Value, iDigits) != (decimal.Round(((oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_RATE.Value * (oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_TAX_PERCENTAGE.Value)) / 100), iDigits)))
                                            {
                                                oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_TAX_AMOUNT = decimal.Round(((oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_RATE.Value * (oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_TAX_PERCENTAGE.Value)) / 100), iDigits);
                                            }
                                        }
                                        else if (oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_TAX_PERCENTAGE != null && oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_TAX_PERCENTAGE != decimal.MinValue)
                                        {
                                            // With only a percentage supplied, the amount is
                                            // always derived from it as rate times percentage over
                                            // 100, rounded to iDigits.
                                            oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_TAX_AMOUNT = decimal.Round(((oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_RATE.Value * oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_TAX_PERCENTAGE.Value) / 100), iDigits);
                                        }
                                        else if (oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_TAX_AMOUNT != null && oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_TAX_AMOUNT != decimal.MinValue)
                                        {
                                            if (lstRateSplitup != null && lstRateSplitup.Count > 0)
                                            {
                                                if (lstRateSplitup.Where(x => x.RATE_TYPE_ID == oBOQItem.boqItemRateSplitUp[iCounter].RATE_TYPE_ID).Count() > 0)
                                                {

                                                    // With only an amount supplied, a change from the
                                                    // stored amount zeroes the stored percentage so the
                                                    // two cannot contradict each other. A stored row
                                                    // with a null tax amount makes .Value throw here,
                                                    // which ends in the catch block.
                                                    if (decimal.Round(oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_TAX_AMOUNT.Value, iDigits) != decimal.Round(lstRateSplitup.Where(x => x.RATE_TYPE_ID == oBOQItem.boqItemRateSplitUp[iCounter].RATE_TYPE_ID).Select(x => x.BOQ_ITEM_TAX_AMOUNT).FirstOrDefault().Value, iDigits))
                                                    {
                                                        lstRateSplitup.Where(x => x.RATE_TYPE_ID == oBOQItem.boqItemRateSplitUp[iCounter].RATE_TYPE_ID).ToList().ForEach(u => { u.BOQ_ITEM_TAX_PERCENTAGE = decimal.Zero; });
                                                    }

                                                }

                                            }
                                            // The request's percentage is set to MinValue so that
                                            // the merge below writes 0 for it.
                                            oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_TAX_PERCENTAGE = decimal.MinValue;
                                        }

                                        // Existing rate types are overwritten from the request,
                                        // with null or MinValue becoming 0. For example, rate 120
                                        // and amount 15 over a stored 100, 10 percent and 10 give
                                        // rate 120, percentage 0, amount 15 and total 135.
                                        if (lstRateSplitup.Where(x => x.RATE_TYPE_ID == oBOQItem.boqItemRateSplitUp[iCounter].RATE_TYPE_ID).Count() > 0)
                                        {


                                            lstRateSplitup.Where(x => x.RATE_TYPE_ID == oBOQItem.boqItemRateSplitUp[iCounter].RATE_TYPE_ID).ToList().ForEach(u =>
                                            {


                                                u.BOQ_ITEM_RATE = oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_RATE == null || oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_RATE == decimal.MinValue ? decimal.Zero : oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_RATE.Value;
                                                u.BOQ_ITEM_TAX_PERCENTAGE = oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_TAX_PERCENTAGE == null || oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_TAX_PERCENTAGE == decimal.MinValue ? decimal.Zero : oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_TAX_PERCENTAGE.Value;
                                                u.BOQ_ITEM_TAX_AMOUNT = oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_TAX_AMOUNT == null || oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_TAX_AMOUNT == decimal.MinValue ? decimal.Zero : oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_TAX_AMOUNT.Value;
                                                // The total adds tax only when the tax amount is
                                                // positive; otherwise it equals the rate.
                                                u.BOQ_ITEM_RATE_TOTAL = (u.BOQ_ITEM_TAX_AMOUNT > 0 ? (u.BOQ_ITEM_RATE + u.BOQ_ITEM_TAX_AMOUNT) : u.BOQ_ITEM_RATE);

                                            });
                                            // The merged amount is copied back, so a null or
                                            // MinValue amount in the request becomes 0 there as
                                            // well.
                                            oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_TAX_AMOUNT = lstRateSplitup.Where(x => x.RATE_TYPE_ID == oBOQItem.boqItemRateSplitUp[iCounter].RATE_TYPE_ID).Select(x => x.BOQ_ITEM_TAX_AMOUNT).FirstOrDefault();
                                        }
                                        else
                                        {
                                            // A rate type with no stored row is added as sent.
                                            // Negative tax values, MinValue included, are then
                                            // clamped to zero in the list entry only. For example,
                                            // rate 50 with amount MinValue gives amount 0 and
                                            // total 50.
                                            lstRateSplitup.Add(new BOQItemRateSplitup()
                                            {
                                                RATE_TYPE_ID = oBOQItem.boqItemRateSplitUp[iCounter].RATE_TYPE_ID,
                                                BOQ_ITEM_RATE = oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_RATE,
                                                BOQ_ITEM_TAX_PERCENTAGE = oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_TAX_PERCENTAGE,
                                                BOQ_ITEM_TAX_AMOUNT = oBOQItem.boqItemRateSplitUp[iCounter].BOQ_ITEM_TAX_AMOUNT,

                                            });

                                            lstRateSplitup.Where(x => x.RATE_TYPE_ID == oBOQItem.boqItemRateSplitUp[iCounter].RATE_TYPE_ID).ToList().ForEach(u =>
                                            {
                                                u.BOQ_ITEM_TAX_AMOUNT = u.BOQ_ITEM_TAX_AMOUNT < 0 ? decimal.Zero : u.BOQ_ITEM_TAX_AMOUNT;
                                                u.BOQ_ITEM_TAX_PERCENTAGE = u.BOQ_ITEM_TAX_PERCENTAGE < 0 ? decimal.Zero : u.BOQ_ITEM_TAX_PERCENTAGE;
                                                u.BOQ_ITEM_RATE_TOTAL = (u.BOQ_ITEM_TAX_AMOUNT > 0 ? (u.BOQ_ITEM_RATE + u.BOQ_ITEM_TAX_AMOUNT) : u.BOQ_ITEM_RATE);

                                            });

                                        }


                                    }


                                }

                                else if (oBOQItem.boqItemRateSplitUp[iCounter].OPERATION_ID == (int)CEnum.BillOfQuantity.Operations.DELETE)
                                {
                                    // A deleted rate type stays in the working list with all
                                    // figures zeroed, so it adds nothing to the rate and tax
                                    // totals below.
                                    lstRateSplitup.Where(x => x.RATE_TYPE_ID == oBOQItem.boqItemRateSplitUp[iCounter].RATE_TYPE_ID).ToList().ForEach(u => { u.BOQ_ITEM_RATE = decimal.Zero; u.BOQ_ITEM_TAX_PERCENTAGE = decimal.Zero; u.BOQ_ITEM_TAX_AMOUNT = decimal.Zero; u.BOQ_ITEM_RATE_TOTAL = decimal.Zero; });

                                }
                            }
                        }
                        if (lstRateSplitup.Count > 0)
                        {
                            lstRateSplitup.Sum(x => decimal.Round(x.BOQ_ITEM_RATE_TOTAL.Value, 2));
                        }
                        if (lstRateSplitup.Count > 0)
                        {
                            // Sums the rates of every entry in the working list, including stored
                            // rate types the request did not mention. Null rates are skipped by
                            // Sum.
                            dTotalRate = lstRateSplitup.Sum(x => x.BOQ_ITEM_RATE);
                        }

                        // Tax may be set on the item or on its split-up, not on both. An item
                        // percentage above zero together with any positive-rate split-up entry
                        // that has tax gives message 33.
                        if (oBOQItem.boqItemDetails.TAX_PERCENTAGE != null && oBOQItem.boqItemDetails.TAX_PERCENTAGE > decimal.Zero)
                        {
                            if (lstRateSplitup.Where(x => ((x.BOQ_ITEM_TAX_PERCENTAGE != null && x.BOQ_ITEM_TAX_PERCENTAGE > decimal.Zero) || (x.BOQ_ITEM_TAX_AMOUNT != null && x.BOQ_ITEM_TAX_AMOUNT > decimal.Zero)) && x.BOQ_ITEM_RATE > decimal.Zero).ToList().Count > 0)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 33), "", -1, -1, "");
                                bValidInput = false;
                            }
                        }

                        if (dTotalRate > decimal.Zero)
                        {
                            // With split-up rates present, their rounded total replaces the item
                            // RATE. The tax sum is never null because Sum over nullable decimals
                            // returns 0 when there are no values, so .Value cannot fail here. For
                            // example, rates 100 and 50 with tax 12 and 0 give RATE 150 and
                            // TAX_AMOUNT 12.
                            oBOQItem.boqItemDetails.RATE = decimal.Round(dTotalRate.Value, iDigits);//Done here as these values are getting updated in the foreach above
                            if (lstRateSplitup.Sum(x => x.BOQ_ITEM_TAX_AMOUNT).Value > decimal.Zero)
                            {
                                oBOQItem.boqItemDetails.TAX_AMOUNT = decimal.Round(lstRateSplitup.Sum(x => x.BOQ_ITEM_TAX_AMOUNT).Value, iDigits);
                            }

                        }

                        // A TAX_PERCENTAGE of decimal.MinValue is handled separately from null. A
                        // positive TAX_AMOUNT equal to the stored amount, with a stored percentage
                        // above zero, turns both fields into MinValue. A null TAX_AMOUNT takes the
                        // stored amount when that amount is positive.
                        if (oBOQItem.boqItemDetails.TAX_PERCENTAGE != null && oBOQItem.boqItemDetails.TAX_PERCENTAGE == decimal.MinValue)
                        {
                            if (oBOQItem.boqItemDetails.TAX_AMOUNT != null && oBOQItem.boqItemDetails.TAX_AMOUNT > 0)
                            {
                                if (oBOQItem.boqItemDetails.TAX_AMOUNT == dTaxAmt && dTaxPer > 0)
                                {
                                    oBOQItem.boqItemDetails.TAX_PERCENTAGE = decimal.MinValue;
                                    oBOQItem.boqItemDetails.TAX_AMOUNT = decimal.MinValue;
                                }
                            }
                            else if (oBOQItem.boqItemDetails.TAX_AMOUNT == null && dTaxAmt > 0)
                                oBOQItem.boqItemDetails.TAX_AMOUNT = dTaxAmt;
                        }
                        else if (oBOQItem.boqItemDetails.TAX_PERCENTAGE == null)
                        {
                            // With no percentage sent, an amount that differs from the stored one
                            // marks the percentage as MinValue, and an equal amount restores the
                            // stored percentage. Without an amount, the stored percentage is
                            // preferred over the stored amount.
                            if (oBOQItem.boqItemDetails.TAX_AMOUNT != null && oBOQItem.boqItemDetails.TAX_AMOUNT > decimal.Zero)
                            {
                                if (oBOQItem.boqItemDetails.TAX_AMOUNT != dTaxAmt)
                                    oBOQItem.boqItemDetails.TAX_PERCENTAGE = decimal.MinValue;
                                else if (dTaxPer > decimal.Zero)
                                    oBOQItem.boqItemDetails.TAX_PERCENTAGE = dTaxPer;
                            }
                            else if (dTaxPer > decimal.Zero)
                                oBOQItem.boqItemDetails.TAX_PERCENTAGE = dTaxPer;
                            else if (oBOQItem.boqItemDetails.TAX_AMOUNT == null && dTaxAmt > 0)
                                oBOQItem.boqItemDetails.TAX_AMOUNT = dTaxAmt;
                        }
                        if (oBOQItem.boqItemDetails.TAX_PERCENTAGE != null && oBOQItem.boqItemDetails.TAX_PERCENTAGE > decimal.Zero)
                        {
                            // A positive percentage always re-derives the amount from RATE. For
                            // example, RATE 150 at 10 percent gives 15.00. RATE.Value throws if
                            // RATE is still null at this point, ending in the catch block.
                            oBOQItem.boqItemDetails.TAX_AMOUNT = decimal.Round(((oBOQItem.boqItemDetails.RATE.Value * oBOQItem.boqItemDetails.TAX_PERCENTAGE.Value) / 100), iDigits);
                        }
                        if (oBOQItem.boqItemDetails.RATE != null && oBOQItem.boqItemDetails.RATE > decimal.Zero)
                        {
                            if (oBOQItem.boqItemDetails.TAX_AMOUNT != null && oBOQItem.boqItemDetails.TAX_AMOUNT > decimal.Zero)
                            {
                                // ESTIMATED_RATE is the rounded rate plus tax when the tax is
                                // positive, for example 150 + 15 = 165.00. A MinValue or zero tax
                                // amount leaves it equal to the rounded rate.
                                oBOQItem.boqItemDetails.ESTIMATED_RATE = decimal.Round(oBOQItem.boqItemDetails.RATE.Value + oBOQItem.boqItemDetails.TAX_AMOUNT.Value, iDigits);
                            }
                            else
                            {
                                oBOQItem.boqItemDetails.ESTIMATED_RATE = decimal.Round(oBOQItem.boqItemDetails.RATE.Value, iDigits);
                            }
                        }
                        // A component item must end with a positive estimated rate, so a missing
                        // or non-positive RATE, after all the fallbacks above, gives message 16.
                        if (oBOQItem.boqItemDetails.ESTIMATED_RATE == null || oBOQItem.boqItemDetails.ESTIMATED_RATE <= decimal.Zero)
                        {
                            //Means this will be rate only
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 16), "", -1, -1, "");
                            bValidInput = false;
                        }
                        #endregion

                        #region Save Custom Properties

                        // Custom properties are validated for every ADD or EDIT component item,
                        // even when none are sent, because the main row is always added.
                        PelvaNix.CCustomProperties oCustomProperties = new PelvaNix.CCustomProperties(ref moBaton);
                        DataSet dsSaveCustomProperties = new DataSet();

                        dsSaveCustomProperties = oCustomProperties.GetSchemaSaveCustomProperties();

                        // The schema must contain at least two tables. Rows are then written into
                        // the tables named INPUT_MAIN and INPUT_PROPERTIES, and those names must
                        // exist in it.
                        if (dsSaveCustomProperties == null || dsSaveCustomProperties.Tables.Count < 2)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 2, strParameters), "", -1, -1, "");
                            bValidInput = false;
                        }
                        else
                        {

                            DataRow drDsSaveInputParameters = null;
                            DataRow drdsSaveCustomProperties = null;
                            drDsSaveInputParameters = dsSaveCustomProperties.Tables["INPUT_MAIN"].NewRow();
                            // PROCESS_ID.Value throws on a null process ID, which ends validation
                            // through the catch block.
                            drDsSaveInputParameters["PROCESS_ID"] = oBOQItem.PROCESS_ID.Value;
                            // On ADD the properties are keyed to the order specialisation, because
                            // no item ID exists yet. On EDIT they are keyed to the item as
                            // ORDER_OPERATIONS. OBJECT_REV_NO comes from the BOQ or item row in
                            // both cases.
                            drDsSaveInputParameters["OBJECT_ID"] = (oBOQItem.boqItemDetails.OPERATION_ID == (int)CEnum.BillOfQuantity.Operations.ADD ? iSpecializationID : iBOQItemId);
                            drDsSaveInputParameters["OBJECT_TYPE"] = (oBOQItem.boqItemDetails.OPERATION_ID == (int)CEnum.BillOfQuantity.Operations.ADD ? (int)CEnum.CoreModules.ORDER_SPECIALISATION : (int)CEnum.CoreModules.ORDER_OPERATIONS);
                            drDsSaveInputParameters["OBJECT_REV_NO"] = iRevNo;
                            dsSaveCustomProperties.Tables["INPUT_MAIN"].Rows.Add(drDsSaveInputParameters);

                            if (oBOQItem.boqItemCustomPropertyDetails != null && oBOQItem.boqItemCustomPropertyDetails.Count > 0)
                            {
                                for (int iCounter = 0; iCounter < oBOQItem.boqItemCustomPropertyDetails.Count; iCounter++)
                                {
                                    drdsSaveCustomProperties = dsSaveCustomProperties.Tables["INPUT_PROPERTIES"].NewRow();
                                    drdsSaveCustomProperties["PROCESS_ID"] = oBOQItem.PROCESS_ID.Value;
                                    drdsSaveCustomProperties["CHAR_FIELD"] = oBOQItem.boqItemCustomPropertyDetails[iCounter].CHAR_FIELD;
                                    drdsSaveCustomProperties["CHAR_VALUE"] = oBOQItem.boqItemCustomPropertyDetails[iCounter].CHAR_VALUE;
                                    // LOV_ID is written only when present, so the column keeps its
                                    // default for entries without one.
                                    if (oBOQItem.boqItemCustomPropertyDetails[iCounter].LOV_ID != null)
                                        drdsSaveCustomProperties["LOV_ID"] = oBOQItem.boqItemCustomPropertyDetails[iCounter].LOV_ID;
                                    dsSaveCustomProperties.Tables["INPUT_PROPERTIES"].Rows.Add(drdsSaveCustomProperties);
                                }
                            }

                            // AcceptChanges marks all the added rows as unchanged before the
                            // dataset is passed by reference to ValidateSaveCustomProperties. An
                            // Error result from that call clears bValidInput.
                            dsSaveCustomProperties.AcceptChanges();

                            if (oCustomProperties.ValidateSaveCustomProperties(ref dsSaveCustomProperties) == ReturnCode.Error)
                                bValidInput = false;
                        }

                        #endregion
                    }
                    else
                    {
                        // Items that are not components may not carry component-only data. Any
                        // rate split-up, area, attachment, image or custom property entry, or any
                        // non-null UOM, currency, rate, estimated rate, quantity, rate-only flag
                        // or tax field, gives message 43. MAKE and MODEL count only when
                        // non-empty.
                        if ((oBOQItem.boqItemRateSplitUp != null && oBOQItem.boqItemRateSplitUp.Count > 0) || (oBOQItem.boqItemAreaQuantity != null && oBOQItem.boqItemAreaQuantity.Count > 0) || (oBOQItem.boqItemAttachments != null && oBOQItem.boqItemAttachments.Count > 0) || (oBOQItem.boqItemImages != null && oBOQItem.boqItemImages.Count > 0) || (oBOQItem.boqItemCustomPropertyDetails != null && oBOQItem.boqItemCustomPropertyDetails.Count > 0) || oBOQItem.boqItemDetails.UOM_ID != null || oBOQItem.boqItemDetails.CURRENCY_ID != null || oBOQItem.boqItemDetails.RATE != null || oBOQItem.boqItemDetails.ESTIMATED_RATE != null || oBOQItem.boqItemDetails.QTY != null || oBOQItem.boqItemDetails.IS_RATE_ONLY != null || oBOQItem.boqItemDetails.TAX_AMOUNT != null || oBOQItem.boqItemDetails.TAX_PERCENTAGE != null || ((oBOQItem.boqItemDetails.MAKE != null && oBOQItem.boqItemDetails.MAKE.Length > 0) || (oBOQItem.boqItemDetails.MODEL != null && oBOQItem.boqItemDetails.MODEL.Length > 0)))
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 43), "", -1, -1, "");
                            bValidInput = false;
                        }
                    }
                }

                #endregion

                // Reaching this point means no early return and no exception occurred, so the
                // messages gathered along the way alone decide the result.
                if (bValidInput)
                    enmReturnCode = ReturnCode.Complete;
            }
            catch (Exception exc)
            {
                // Any exception is turned into message 1 carrying the exception text.
                // enmReturnCode was never set to Complete on that path, so the method returns
                // Error.
                strParameters = new List<string>();
                strParameters.Add(exc.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BillOfQuantity, 1, strParameters), "", -1, -1, "");
            }
            finally
            {
                // Runs on every exit, early returns included, and closes the diagnostics profile
                // started at the beginning of the try block.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Dispose);
                //Memory is precious. Set to null after use to make it available for Garbage Collector.
                oDiagnostics = null;
                strParameters = null;
                oUtility = null;
                oDBManager = null;
            }

            return enmReturnCode;
            #endregion
        }
        #endregion 
        #endregion 
        #endregion
    }
}
