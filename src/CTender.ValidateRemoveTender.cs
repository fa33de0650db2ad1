/*
 * Checks whether the current user may act on a tender and returns Success only when every check
 * for its category passes. ValidateRemoveTender reads the tender's status, order id and category
 * with header query 15, then requires the team CanRemove permission. BQ tenders also need the
 * project ObsoleteTender right and a Live or Approved status. E-form tenders need the ManageEform
 * right, a row in the order's resources, an order that is not Completed, and a Live or Approved
 * status.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;

using Wrench_DataContract.Utilities;

using Wrench_MessageBank;

using Wrench_Shared;

using Wrench_SQLBank;

using Wrench_Utilities;
using Tender = Wrench_Shared.CEnumerator.Tender;

namespace PelvaNix
{
    public partial class CTender
    {
        /// <summary>
        /// Tenders of any other category pass as soon as the team permission check succeeds.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRemoveTender(
            Wrench_DataContract.Tender.Tender oRemoveTender)
        {
            #region Variable Declaration
            // Starts at Failure, so every early return reports failure.
            CEnumerator.ReturnCode ReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            CDBManager oDBManager = null;
            string sParameters = string.Empty;
            List<string> sMessageParam = null;
            CUtility oUtility = new CUtility(ref moBaton);
            DataSetMapper DSMapper = new DataSetMapper();
            int iTenderID = -1;
            string sTenderRefNo = string.Empty;

            DataSet oDS = null;
            int iTenderStatus = -1;
            int OrderId = -1;
            int Category = -1;
            int orderStatus = -1;
            List<string> sParam = null;
            List<SQL> oSQL = null;

            DataSet oDSResultSet = null;
            #endregion
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);

                #region Validate Parameter - NULL
                // A null tender adds message 2 and returns Failure.
                if (oRemoveTender == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(
                            CEnumerator.Modules.TENDER, 2));
                    return ReturnCode;
                }

                #endregion
                // TENDER_ID.Value throws when the id is null, and the catch turns that into
                // message 1 and Failure.
                iTenderID = oRemoveTender.tenderDetails.TENDER_ID.Value;

                sParam = new List<string>();
                sParam.Add(iTenderID.ToString());
                oSQL = new List<SQL>();
                oSQL.Add(new SQL
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.TENDER, 15),
                    Parameter = sParam
                });
                oDSResultSet = new DataSet();
                // Query 15 supplies status, order id and category. With no row they stay -1, and
                // an unparsable column becomes 0.
                oDSResultSet = oDBManager.GetData(oSQL, false);

                if (oDSResultSet != null && oDSResultSet.Tables.Count > 0 && oDSResultSet.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(oDSResultSet.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out iTenderStatus);

                    int.TryParse(oDSResultSet.Tables[0].Rows[0]["ORDER_ID"].ToString(), out OrderId);
                    int.TryParse(oDSResultSet.Tables[0].Rows[0]["CATEGORY"].ToString(), out Category);

                }
                #region Validate Tender Team Operation Permission
                // The team permission check runs for every category before any module check. On
                // failure no message is added here.
                if (CanUserDoThisOperation(iTenderID,
                    CEnumerator.Tender.TeamOperationsPermission.CanRemove) == CEnumerator.ReturnCode.Failure)
                {
                    return ReturnCode;
                }
                #endregion

                #region Validate Tender Module Permission
                if (Category == (int)Tender.TenderCategory.BQTender)
                {
                    var oSecurity = new CSecurity(ref moBaton);
                    // The right is checked on the project identified by OrderId, not on the tender
                    // itself.
                    if (oSecurity.CheckSecurity(CEnumerator.Objects.PROJECT, OrderId,
                        CEnumerator.Project.Security.ObsoleteTender, moBaton.msLoginName, false) !=
                        CEnumerator.SecurityAccess.Allowed)
                    {
                        return ReturnCode;
                    }

                    // BQ tenders can be acted on only while Live or Approved; any other status
                    // adds message 20.
                    if (iTenderStatus != (int)Tender.TenderStatus.Live && iTenderStatus != (int)Tender.TenderStatus.Approved)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(
                            CEnumerator.Modules.TENDER, 20));
                        return ReturnCode;
                    }
                       
                }
                else if (Category == (int)Tender.TenderCategory.EForm)
                {
                    CSecurity oSecurity = new CSecurity(ref moBaton);
                    if (oSecurity.CheckSecurity(CEnumerator.Objects.PROJECT, OrderId,
                        CEnumerator.Project.Security.ManageEform, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allowed)
                    {
                        return ReturnCode;
                    }


                    oDS = new DataSet();
                    CSQLManager.MakeParm(ref oDS, CConstants.DISPLAY_COLUMN_ORDER_ID,
                                    CEnumerator.DBManager.DataTypes.Integer,
                                   OrderId.ToString(), CEnumerator.DBManager.DBOperators.Is);
                    // Counts ORDER_RESOURCES rows for this order and the caller's login name. Zero
                    // rows adds message 118.
                    CSQLManager.MakeParm(ref oDS, CConstants.DISPLAY_COLUMN_LOGIN_NAME,
                                    CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Is);

                    if (oDBManager.GetRowCount(CConstants.TABLE_NAME_ORDER_RESOURCES,
                        CConstants.DISPLAY_COLUMN_LOGIN_NAME, oDS) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(
                        CEnumerator.Modules.TENDER, 118));
                        return ReturnCode;
                    }

                    oDS = new DataSet();
                    CSQLManager.MakeParm(ref oDS, CConstants.DISPLAY_COLUMN_ORDER_ID,
                                    CEnumerator.DBManager.DataTypes.Integer,
                                   OrderId.ToString(), CEnumerator.DBManager.DBOperators.Is);


                    // Reads the order's status to stop work on a Completed project, which adds
                    // message 119.
                    oDBManager.GetFieldValue<int>(CConstants.TABLE_NAME_ORDER_MASTER,
                     CConstants.DISPLAY_COLUMN_ORDER_STATUS, ref orderStatus, oDS);
                    if (orderStatus == (int)CEnumerator.Project.ProjectStatus.Completed)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(
                        CEnumerator.Modules.TENDER, 119));
                        return ReturnCode;
                    }

                    // E-form tenders must also be Live or Approved; any other status adds message
                    // 132.
                    if (iTenderStatus != (int)Tender.TenderStatus.Live && iTenderStatus != (int)Tender.TenderStatus.Approved)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(
                            CEnumerator.Modules.TENDER, 132));
                        return ReturnCode;
                    }

                }


                #endregion
                // Reached only after every check for the category has passed.
                ReturnCode = CEnumerator.ReturnCode.Success;
            }
            #region Catch
            catch (Exception ex)
            {
                // The exception text becomes the parameter of message 1, and ReturnCode stays
                // Failure.
                List<string> Params = new List<string>();
                Params.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(
                    CEnumerator.Modules.TENDER, 1, Params));

            }
            #endregion
            finally
            {
                // The exit diagnosis also runs for the early returns above, since they pass
                // through finally.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oUtility = null;
                DSMapper = null;
                sMessageParam = null;
            }

            return ReturnCode;
        }
    }
}
