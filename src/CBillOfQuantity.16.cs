/*
 * Prepares and checks bill-of-quantity requests, mainly the rate split-up rows that hold a rate,
 * tax percentage, tax amount and rate total. Every method that recomputes a total uses the same
 * rule: rate plus tax amount when the tax amount is above zero, otherwise the rate alone. Requests
 * are passed in and changed in place, so callers see the cleaned rows, copied identifiers and
 * flags afterwards. The three getters read only the first split-up row, so what they return
 * depends on whether that row has already been normalised. The Set methods log any exception; most
 * of them return false only when its message mentions a deadlock.
 */
using System;
using System.Data;
using System.Linq;
using System.Transactions;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_Shared;
using Wrench_DataContract.BillOfQuantity;
using System.Security.Cryptography;
using System.Web.Services.Description;
using Newtonsoft.Json;

namespace PelvaNix
{
    public partial class CBillOfQuantity
    {
        /// <summary>
        /// Negative tax values become 0 and the total is recomputed, e.g. rate 100 with tax amount
        /// 18 gives 118, while rate 100 with tax amount -5 gives tax 0 and total 100. A null value
        /// compares false, so it stays null and the total falls back to the rate. Every update row
        /// has its four amounts reset to 0. Other exceptions are logged but still return true.
        /// </summary>
        public bool SetBOQItemRateSplitupSearchCriteria(ref BOQItemRequest oBOQItemRequest)
        {
            bool bReturnStatus = true;
            try
            {
                oBOQItemRequest.boqItemRateSplitUp = oBOQItemRequest.boqItemRateSplitUp.Select(u =>
                {
                    u.BOQ_ITEM_TAX_AMOUNT = u.BOQ_ITEM_TAX_AMOUNT < 0 ? 0 : u.BOQ_ITEM_TAX_AMOUNT;
                    u.BOQ_ITEM_TAX_PERCENTAGE = u.BOQ_ITEM_TAX_PERCENTAGE < 0 ? 0 : u.BOQ_ITEM_TAX_PERCENTAGE;
                    u.BOQ_ITEM_RATE_TOTAL = u.BOQ_ITEM_TAX_AMOUNT > 0 ? u.BOQ_ITEM_RATE + u.BOQ_ITEM_TAX_AMOUNT : u.BOQ_ITEM_RATE;
                    return u;
                }).ToList();

                oBOQItemRequest.boqItemUpdateRateSplelup = oBOQItemRequest.boqItemUpdateRateSplelup.Select(u =>
                {
                    u.BOQ_ITEM_RATE = 0;
                    u.BOQ_ITEM_TAX_PERCENTAGE = 0;
                    u.BOQ_ITEM_TAX_AMOUNT = 0;
                    u.BOQ_ITEM_RATE_TOTAL = 0;
                    return u;
                }).ToList();
            }
            catch (Exception ex)
            {
                UtilityMethods.ProcessException(ex, "SetBOQItemRateSplitupSearchCriteria", DateTime.Now);
                if (ex.Message.Contains("DeadLock") == true)
                {
                    bReturnStatus = false;
                }
            }
            return bReturnStatus;
        }

        /// <summary>
        /// Rounds the first row's total to 2 places using Decimal.Round's default to-even rounding,
        /// so 2.345 becomes 2.34. An empty list gives 0, but a first row with a null total throws.
        /// </summary>
        public decimal GetBOQItemRateTotalAmount(BOQItemRequest oBOQItemRequest)
        {
            return oBOQItemRequest.boqItemRateSplitUp.Select(x => Decimal.Round(x.BOQ_ITEM_RATE_TOTAL.Value, 2)).FirstOrDefault();
        }

        /// <summary>
        /// Unlike the total getter, an empty list makes FirstOrDefault return null here, so .Value
        /// throws; a null rate on the first row does the same.
        /// </summary>
        public decimal GetBOQItemRateAmount(BOQItemRequest oBOQItemRequest)
        {
            return Decimal.Round(oBOQItemRequest.boqItemRateSplitUp.Select(x => x.BOQ_ITEM_RATE).FirstOrDefault().Value, 2);
        }

        public decimal GetBOQItemRateTaxAmount(BOQItemRequest oBOQItemRequest)
        {
            return Decimal.Round(oBOQItemRequest.boqItemRateSplitUp.Select(x => x.BOQ_ITEM_TAX_AMOUNT).FirstOrDefault().Value, 2);
        }

        /// <summary>
        /// The two tests each look across all rows, not row by row. Any row with positive tax plus
        /// no row anywhere with a positive rate fails, but tax on one row and a rate on another
        /// passes. The message is set both in sErrorDesc and as an ERROR result.
        /// </summary>
        public bool ValidateTenderCostEntry(ref BOQItemRequest oBOQItemRequest, ref string sErrorDesc, ref CResult oResult)
        {
            bool bReturnStatus = true;
            UtilityMethods oUtilityMethods = new UtilityMethods();
            if (oBOQItemRequest.boqItemRateSplitUp.Any(x => x.BOQ_ITEM_TAX_PERCENTAGE > 0 || x.BOQ_ITEM_TAX_AMOUNT > 0) && oBOQItemRequest.boqItemRateSplitUp.Any(x => x.BOQ_ITEM_RATE > 0) == false)
            {
                bReturnStatus = false;
                sErrorDesc = "Item Rate should be greater than 0.";
                oUtilityMethods.SetErrorResult(ref oResult, "ERROR", sErrorDesc);
            }
            return bReturnStatus;
        }

        /// <summary>
        /// Derives each row's rate from its rate type, working down the list in order.
        /// </summary>
        public void ValidateDiffrentInputType(BOQItem oBOQItem)
        {
            decimal valueOfArea = new decimal();
            decimal valueOfTotalRate = 0;
            // Each type 13 row reads the other rows as they stand at that point in the loop, so
            // rows changed earlier in the loop count with their new values.
            for (int i = 0; i < oBOQItem.boqItemRateSplitUp.Count; i++)
            {
                if (oBOQItem.boqItemRateSplitUp[i].RATE_TYPE_ID == 12)
                {
                    // The Where matches only row i, so row i's own rate, tax and total are
                    // normalised in place. Decimal.MinValue and null are both read as 0.
                    oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_RATE = oBOQItem.boqItemRateSplitUp.Where(x => ReferenceEquals(x, oBOQItem.boqItemRateSplitUp[i])).Select(x =>
                    {
                        x.BOQ_ITEM_RATE = oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_RATE.HasValue && oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_RATE.Value != Decimal.MinValue ? oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_RATE.Value : Convert.ToDecimal("0");
                        x.BOQ_ITEM_TAX_PERCENTAGE = oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_TAX_PERCENTAGE.HasValue && oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_TAX_PERCENTAGE.Value != Decimal.MinValue ? oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_TAX_PERCENTAGE.Value : Convert.ToDecimal("0");
                        x.BOQ_ITEM_TAX_AMOUNT = oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_TAX_AMOUNT.HasValue && oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_TAX_AMOUNT.Value != Decimal.MinValue ? oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_TAX_AMOUNT.Value : Convert.ToDecimal("0");
                        x.BOQ_ITEM_RATE_TOTAL = x.BOQ_ITEM_TAX_AMOUNT > 0 ? x.BOQ_ITEM_RATE + x.BOQ_ITEM_TAX_AMOUNT : x.BOQ_ITEM_RATE;
                        return x;
                    }).Select(y => y.BOQ_ITEM_RATE).FirstOrDefault();
                }
                else if (oBOQItem.boqItemRateSplitUp[i].RATE_TYPE_ID == 13)
                {
                    // Nullable Sum skips nulls and returns 0 for no matches, so .Value does not
                    // throw; a row with a null rate adds nothing even if it has tax. Example:
                    // rates 10 and 20, with tax 2 on the second, give 32.
                    valueOfTotalRate = oBOQItem.boqItemRateSplitUp.Where(x => x.RATE_TYPE_ID == (byte)Wrench_DataContract.BillOfQuantity.BOQ_ITEM_RATE_INPUT_TYPE_DETAILS_e.SIMPLE_RATE ||
                     x.RATE_TYPE_ID == (byte)Wrench_DataContract.BillOfQuantity.BOQ_ITEM_RATE_INPUT_TYPE_DETAILS_e.SEED_RATE ||
                     x.RATE_TYPE_ID == (byte)Wrench_DataContract.BillOfQuantity.BOQ_ITEM_RATE_INPUT_TYPE_DETAILS_e.SOIL_FILL_RATE ||
                     x.RATE_TYPE_ID == (byte)Wrench_DataContract.BillOfQuantity.BOQ_ITEM_RATE_INPUT_TYPE_DETAILS_e.WOOD_RATE ||
                     x.RATE_TYPE_ID == (byte)Wrench_DataContract.BillOfQuantity.BOQ_ITEM_RATE_INPUT_TYPE_DETAILS_e.STONE_RATE ||
                     x.RATE_TYPE_ID == (byte)Wrench_DataContract.BillOfQuantity.BOQ_ITEM_RATE_INPUT_TYPE_DETAILS_e.BRICK_EYE_WELL_RATE
                    ).Sum(x => x.BOQ_ITEM_TAX_AMOUNT > 0 ? x.BOQ_ITEM_RATE + x.BOQ_ITEM_TAX_AMOUNT : x.BOQ_ITEM_RATE).Value;

                    // Adds the rates of all area rows; with the sum of 32 above and an area of 5,
                    // the row's rate becomes 160.
                    valueOfArea = oBOQItem.boqItemRateSplitUp.Where(x => x.RATE_TYPE_ID == (byte)Wrench_DataContract.BillOfQuantity.BOQ_ITEM_RATE_INPUT_TYPE_DETAILS_e.AREA_CALCULATION).Sum(x => x.BOQ_ITEM_RATE).Value;

                    {
                        oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_RATE = (valueOfTotalRate * valueOfArea);
                        // The tax percentage is kept only when it is exactly -0.01; any other
                        // value becomes 0.
                        oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_TAX_PERCENTAGE = oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_TAX_PERCENTAGE == Convert.ToDecimal("-0.01") ? oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_TAX_PERCENTAGE : Convert.ToDecimal("0");

                        oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_TAX_AMOUNT = Convert.ToDecimal("0");

                        // The tax amount was just set to 0, so the total always equals the derived
                        // rate here.
                        oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_RATE_TOTAL = oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_TAX_AMOUNT > 0 ? oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_RATE + oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_TAX_AMOUNT : oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_RATE;
                    }

                }
                else if (oBOQItem.boqItemRateSplitUp[i].RATE_TYPE_ID == 14 || oBOQItem.boqItemRateSplitUp[i].RATE_TYPE_ID == 15)
                {
                    // A type 14 row takes its tax amount as its rate, while a type 15 row gets a
                    // rate of 0; their other fields are left unchanged.
                    oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_RATE = (oBOQItem.boqItemRateSplitUp[i].RATE_TYPE_ID == 14) ? oBOQItem.boqItemRateSplitUp[i].BOQ_ITEM_TAX_AMOUNT : 0;
                }
            }
        }

        #region SiteBillOfQuantity

        public bool SetBOQItemCreationValidationSearchCriteria(ref BOQCategoryRequest oBOQCategoryRequest, ref string sErrorDesc, ref CResult oResult)
        {
            bool bReturnStatus = true;

            try
            {
                UtilityMethods oUtilityMethods = new UtilityMethods();
                // The list is indexed here before the Count check below, so an empty category list
                // or a bad CATEGORY_INDEX throws and the method returns false.
                oBOQCategoryRequest.From_Boq_Id = oBOQCategoryRequest.boqCategory[oBOQCategoryRequest.CATEGORY_INDEX].FROM_BOQ_ITEM_ID == null ? 0 : oBOQCategoryRequest.boqCategory[oBOQCategoryRequest.CATEGORY_INDEX].FROM_BOQ_ITEM_ID;

                if (oBOQCategoryRequest.boqCategory.Count > 0 && oBOQCategoryRequest.boqCategory[oBOQCategoryRequest.CATEGORY_INDEX].CATEGORY_ID == (byte)Wrench_DataContract.BillOfQuantity.BOQ_CATEGORY_LEVEL_e.LEVEL_ITEM_CODE)
                {
                    // Cuts the parent number at its first dot and adds ".0", so "3.7.2" becomes
                    // "3.0". A number with no dot makes IndexOf return -1 and Substring throw,
                    // which also ends in false.
                    oBOQCategoryRequest.boqCategory[oBOQCategoryRequest.CATEGORY_INDEX].PARENT_CATEGORY_NO = oBOQCategoryRequest.boqCategory[oBOQCategoryRequest.CATEGORY_INDEX].PARENT_CATEGORY_NO.Substring(0, oBOQCategoryRequest.boqCategory[oBOQCategoryRequest.CATEGORY_INDEX].PARENT_CATEGORY_NO.IndexOf(".")) + ".0";
                }

                // An existing partially posted item blocks the request with a WARN result rather
                // than an ERROR.
                if (CheckIsPartiallyPostedBOQItemExists((int)oBOQCategoryRequest.ORGANISATION_ID, oBOQCategoryRequest.REQUEST_ID) == true)
                {
                    bReturnStatus = false;
                    sErrorDesc = Constants.BOQ_PARTIALY_ENTERED_ITEM_EXISTS;
                    oUtilityMethods.SetErrorResult(ref oResult, "WARN", sErrorDesc);
                }
            }
            catch (Exception ex)
            {
                // This catch sets false for every exception and logs it under a name other than
                // the method's own.
                UtilityMethods.ProcessException(ex, "ValidateBOQItemCategoryInformation", DateTime.Now);
                bReturnStatus = false;
                if (ex.Message.Contains("DeadLock") == true)
                {
                    bReturnStatus = false;
                }
            }

            return bReturnStatus;
        }

        #endregion

        #region SiteBillOfQuantity

        /// <summary>
        /// Always works from the first item, index 0, and copies its id, start date (as a string)
        /// and construction period onto the request.
        /// </summary>
        public bool SetBOQItemCreationSearchCriteria(ref BOQItemRequest oBOQItemRequest)
        {
            bool bReturnStatus = true;
            try
            {
                int iCount = 0;

                oBOQItemRequest.Boq_Item_Id = oBOQItemRequest.boqItem[iCount].boqItemDetails.BOQ_ITEM_ID;
                oBOQItemRequest.ITEM_INDEX = iCount;
                oBOQItemRequest.TENDER_TO_SITE_COPY = false;
                oBOQItemRequest.BOQ_EXECUTION_START_DATE = oBOQItemRequest.boqItem[iCount].boqItemDetails.BOQ_EXECUTION_START_DATE.ToString();
                oBOQItemRequest.BOQ_CONSTRUCTION_PERIOD = oBOQItemRequest.boqItem[iCount].boqItemDetails.BOQ_CONSTRUCTION_PERIOD;

                if (oBOQItemRequest.boqItem[iCount].boqItemDetails.OPERATION_ID == (byte)Wrench_DataContract.BillOfQuantity.BOQ_OPERATION_TYPE_e.CHANGE_PARENT)
                {
                    // The Where and Select run inside ToList before the assignment, so
                    // boqItem[iCount] still refers to the original first item. The list becomes
                    // only the items with OPERATION_ID 0 whose parent is that item's PROCESS_ID,
                    // each moved under its BOQ_ITEM_ID. The first item itself stays only if it
                    // passes that filter.
                    oBOQItemRequest.boqItem = oBOQItemRequest.boqItem.Where(p => p.boqItemDetails.OPERATION_ID == 0 && p.boqItemDetails.BOQ_PARENT_ITEM_ID == oBOQItemRequest.boqItem[iCount].PROCESS_ID).Select(u =>
                    {
                        u.boqItemDetails.BOQ_PARENT_ITEM_ID = oBOQItemRequest.boqItem[iCount].boqItemDetails.BOQ_ITEM_ID;
                        return u;
                    }).ToList();
                    oBOQItemRequest.boqItemDetails.RETURN_BACK_FLAG = 1;
                    oBOQItemRequest.TENDER_TO_SITE_COPY = true;
                }
                else
                {
                    oBOQItemRequest.boqItemDetails.RETURN_BACK_FLAG = 0;
                }

                oBOQItemRequest.boqItemRateSplitUp = oBOQItemRequest.boqItemRateSplitUp.Select(u =>
                {
                    // Values of exactly -0.01 become 0 before the total is recomputed, so a rate
                    // of 50 with tax -0.01 ends with tax 0 and total 50.
                    u.BOQ_ITEM_RATE = u.BOQ_ITEM_RATE == -0.01M ? 0 : u.BOQ_ITEM_RATE;
                    u.BOQ_ITEM_TAX_PERCENTAGE = u.BOQ_ITEM_TAX_PERCENTAGE == -0.01M ? 0 : u.BOQ_ITEM_TAX_PERCENTAGE;
                    u.BOQ_ITEM_TAX_AMOUNT = u.BOQ_ITEM_TAX_AMOUNT == -0.01M ? 0 : u.BOQ_ITEM_TAX_AMOUNT;
                    u.BOQ_ITEM_RATE_TOTAL = u.BOQ_ITEM_TAX_AMOUNT > 0 ? u.BOQ_ITEM_RATE + u.BOQ_ITEM_TAX_AMOUNT : u.BOQ_ITEM_RATE;
                    return u;
                }).ToList();
            }
            catch (Exception ex)
            {
                // As in the first method, only a message containing "DeadLock" turns the result to
                // false; other failures are logged and still return true.
                UtilityMethods.ProcessException(ex, "SetBOQItemCreationSearchCriteria", DateTime.Now);
                if (ex.Message.Contains("DeadLock") == true)
                {
                    bReturnStatus = false;
                }
            }
            return bReturnStatus;
        }
        #endregion
    }
}
