/*
 * Validates a manage-area request dataset against the stored order and area data, returning
 * Success only when no check fails. Control runs from a structural check and
 * ValidateDataManageArea to order-level checks (existence, release state, package-based-progress
 * flag, closed status), then through the ADD_AREA, UPDATE_AREA, REMOVE_AREA and ADD_AREA_RESOURCES
 * tables in that order. Most failed checks add a message to moBaton.Messages and clear bIsValid,
 * so later checks still run and one call can report several problems. A few conditions return
 * Failure at once instead. The method also removes some rows from the caller's ADD_AREA_RESOURCES
 * table, so the dataset passed in can come back changed.
 */
#region Namespace Referrals

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_Radar;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_FileManager;
using System.Data.SqlClient;
using System.Security.Policy;
using System.Linq.Expressions;
using static Wrench_Shared.CEnumerator;
#endregion Namespace Referrals

namespace PelvaNix
{
    public partial class CProjects
    {
        #region Area Management

        /// <summary>
        /// Works through the checks in a fixed order and reports each problem through
        /// moBaton.Messages. Only one result, bIsValid, decides the return code at the end. The
        /// early returns skip that decision, so they always leave Failure as the result.
        /// </summary>
        private ReturnCode ValidateManageArea(DataSet oDsInput)
        {
            CDiagnostics oDia = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = new CTools(ref moBaton);
            // Starts as Failure, so early returns, the catch block and any cleared bIsValid all
            // return Failure without setting it again.
            ReturnCode iRetCode = ReturnCode.Failure;
            DataSet oDSData = null;
            DataSet oDsParms = null;
            DataRow[] drSelect = null;
            DataTable oDtAreas = null;
            string sAreaCode = string.Empty;
            string sSQL = string.Empty;
            string sAreaCodes = string.Empty;
            string sFields = string.Empty;
            string sCnt = string.Empty;

            List<string> oArrSQLParams;
            List<string> oSQLs;
            List<string> lstMsgParms = null;
            // Every failed check sets this to false. Nothing sets it back to true, so a single
            // failure anywhere decides the result.
            bool bIsValid = true;
            // Limits the team check to one INVALID_TEAM_ID message per table. Once a bad team id
            // is found, the remaining rows of that table skip the team lookup.
            bool bLookExists = false;
            int iCount = 0;
            int iTmp = -1;
            // Becomes false only when one of the area-usage counts in the REMOVE_AREA block is
            // above zero. It then triggers the usage summary message.
            bool bIsGood = true;

            int iWFTeamId;
            decimal dWeightage;
            int iOrderStatus;
            // Stays 0 when the order has no ORDER_ID or the read fails. Any positive area
            // weightage is then rejected by the PBP checks further down.
            int iIsPBP = 0;
            int iProjEnq = 0;
            int iOrderAreaId = 0;
            int iCalcCnt = 0;
            // Holds the weightage of the parent area read for an ADD_AREA row. The
            // zero-parent-weightage check compares against it.
            decimal dParentWeightage = 0;
            try
            {
                // Paired with the END call in the finally block, which also runs on every early
                // return and on exceptions.
                oDia.WrenchDiagnosis(DiagnosisTrigger.START);

                oDBManager = new CDBManager(ref moBaton);

                // The throw is caught by the catch block below. It is reported there as
                // ERR_MANAGE_AREA_VALIDATION using this message's text, and the method returns
                // Failure. From here on at least six tables and one INPUT_MAIN row are assumed.
                if (oDsInput == null || oDsInput.Tables.Count < 6 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.Projects, (int)ExceptionMessage.INVALIDINPUTPARMS));
                }
                // Column-level validation happens in ValidateDataManageArea. Its Failure ends this
                // method straight away, so none of the database checks below run on structurally
                // bad input.
                if (ValidateDataManageArea(oDsInput) == ReturnCode.Failure)
                {
                    return iRetCode;
                }

                // Each ORDER_ID block builds a fresh oDsParms because MakeParm adds to the dataset
                // passed by ref. Reusing the same set would stack conditions. An empty ORDER_ID
                // skips all the order-level checks.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString().Length > 0)
                {
                    oDsParms = new DataSet();
                    CSQLManager.MakeParm(ref oDsParms, DBFields.ORDER_ID, CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    // A row count below one means the order does not exist. Validation continues
                    // so the table-level problems are reported as well.
                    if (oDBManager.GetRowCount(Tables.ORDER_MASTER, DBFields.ORDER_ID, oDsParms) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, (int)ProjectMessages.ORDER_NOT_FOUND), string.Empty);
                        bIsValid = false;
                    }
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString().Length > 0)
                {
                    oDsParms = new DataSet();
                    CSQLManager.MakeParm(ref oDsParms, DBFields.ORDER_ID, CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    // Reads AREA_RELEASED into iTmp, which starts at -1. The released comparison
                    // below runs even when the read fails.
                    if (oDBManager.GetFieldValue(Tables.ORDER_MASTER, DBFields.AREA_RELEASED, ref iTmp, oDsParms) != ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, (int)ProjectMessages.FAILED_RELEASE_STATUS), string.Empty);
                        bIsValid = false;
                    }
                    // GetHashCode on the enum value gives its underlying integer, which is
                    // compared with the stored field. Areas of an order whose areas are already
                    // released cannot be managed.
                    if (iTmp == CEnumerator.ReleaseStatus.RELEASED.GetHashCode())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, (int)ProjectMessages.ORDER_ALREADY_RELEASED), string.Empty);
                        bIsValid = false;
                    }

                    oDsParms = new DataSet();
                    CSQLManager.MakeParm(ref oDsParms, DBFields.ORDER_ID, CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    // Reads the package-based-progress flag into iIsPBP. Only the value 1 later
                    // allows positive area weightage.
                    if (oDBManager.GetFieldValue(Tables.ORDER_MASTER, "IS_PACKAGE_BASED_PROGRESS", ref iIsPBP, oDsParms) != ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, (int)ProjectMessages.PBP_RETRIVE_FAILED), string.Empty);
                        bIsValid = false;
                    }
                }
                // Validating the Project Enquiry and Closed Status
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString().Length > 0)
                {
                    if (oDBManager == null)
                    {
                        oDBManager = new CDBManager(ref moBaton);
                    }

                    oArrSQLParams = new List<string>();
                    oArrSQLParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());

                    oDSData = new DataSet();

                    // Limits the GET_ORDER_STATUS result to the two columns read below.
                    sFields = CEnumerator.Fields.PROJECT_ENQUIRY + CConstants.COMMA + CEnumerator.Fields.ORDER_STATUS;

                    oDSData = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Projects, (int)ProjectSQL.GET_ORDER_STATUS, oArrSQLParams), sFields), false);

                    if (oDSData != null && oDSData.Tables.Count > 0 && oDSData.Tables[0].Rows.Count > 0)
                    {
                        // TryParse leaves 0 in the out variable when the text does not parse. A
                        // missing or non-numeric status therefore never matches CLOSED.
                        Int32.TryParse(oDSData.Tables[0].Rows[0]["ORDER_STATUS"].ToString(), out iOrderStatus);
                        Int32.TryParse(oDSData.Tables[0].Rows[0]["PROJECT_ENQUIRY"].ToString(), out iProjEnq);
                        // A closed order blocks the request. The message wording depends on
                        // whether the project is an enquiry or an order.
                        if (iOrderStatus == CEnumerator.OrderStatus.CLOSED.GetHashCode())
                        {
                            lstMsgParms = new List<string>();
                            if (iProjEnq == CEnumerator.ProjectType.ENQUIRY.GetHashCode())
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, (int)ProjectMessages.CLOSED_STATUS_ENQUIRY), string.Empty);
                            }
                            else
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, (int)ProjectMessages.CLOSED_STATUS_ORDER), string.Empty);
                            }
                            bIsValid = false;
                        }
                    }
                }

                //Duplicate Area Code Validation
                if (oDsInput.Tables["ADD_AREA"] != null && oDsInput.Tables["ADD_AREA"].Rows.Count > 0)
                {
                    bLookExists = false;
                    // Runs one database query per row to count existing areas of the order that
                    // carry the row's AREA_CODE.
                    for (int i = 0; i < oDsInput.Tables["ADD_AREA"].Rows.Count; i++)
                    {
                        sAreaCode = oDsInput.Tables["ADD_AREA"].Rows[i]["AREA_CODE"].ToString();

                        oArrSQLParams = new List<string>();
                        oSQLs = new List<string>();

                        oArrSQLParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());
                        // The area code goes into the SQL parameter list wrapped in the marker
                        // string that the UPDATE_AREA conditions below also use.
                        oArrSQLParams.Add("N*_NCS_SINGLE_QUOTES_*" + sAreaCode + "*_NCS_SINGLE_QUOTES_*");
                        oSQLs.Add(CSQLManager.GetSQL(Modules.Projects, ((int)ProjectSQL.GET_AREA_COUNT_BY_CODE), oArrSQLParams));

                        oDSData = new DataSet();
                        oDSData = oDBManager.GetData(oSQLs, false);
                        // An empty or missing result returns Failure at once with the
                        // ACCESSNOTALLOWED message from the UploadReports module. Rows not yet
                        // checked are not examined.
                        if (oDSData == null || oDSData.Tables.Count < 1 || oDSData.Tables[0].Rows.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.UploadReports, (int)reportUploadMessages.ACCESSNOTALLOWED), string.Empty);
                            return iRetCode;
                        }

                        Int32.TryParse(oDSData.Tables[0].Rows[0]["COUNT"].ToString(), out iCount);
                        // A COUNT above zero means the code is already used in this order. The
                        // message takes the area code as its parameter, so each duplicate code is
                        // named.
                        if (oDSData.Tables[0].Rows[0]["COUNT"] != null && iCount > 0)
                        {
                            oArrSQLParams = new List<string>();
                            oArrSQLParams.Add(sAreaCode);
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, (int)ProjectMessages.DUPLICATE_AREA_CODE, oArrSQLParams), string.Empty);
                            bIsValid = false;
                        }

                        // Blank or non-positive team ids are not looked up. Only ids above zero
                        // must exist in WF_TEAM_MST.
                        if (oDsInput.Tables["ADD_AREA"].Rows[i][DBFields.WF_TEAM_ID].ToString().Length > 0 && bLookExists == false)
                        {
                            Int32.TryParse(oDsInput.Tables["ADD_AREA"].Rows[i][DBFields.WF_TEAM_ID].ToString(), out iWFTeamId);
                            if (iWFTeamId > 0)
                            {
                                oDsParms = new DataSet();
                                CSQLManager.MakeParm(ref oDsParms, DBFields.WF_TEAM_ID, CEnumerator.DBManager.DataTypes.NUMBER, iWFTeamId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                if (oDBManager.GetRowCount(CEnumerator.Tables.WF_TEAM_MST, DBFields.WF_TEAM_ID, oDsParms) <= 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, (int)ProjectMessages.INVALID_TEAM_ID), string.Empty);
                                    bLookExists = true;
                                    bIsValid = false;
                                }
                            }
                        }

                        // When a parent area id is given, it must exist in ORDER_AREA. Its
                        // weightage is then read into dParentWeightage for the zero-parent check
                        // below.
                        if (oDsInput.Tables["ADD_AREA"].Rows[i][DBFields.PARENT_ORD_AREA_ID].ToString().Length > 0)
                        {
                            Int32.TryParse(oDsInput.Tables["ADD_AREA"].Rows[i][DBFields.PARENT_ORD_AREA_ID].ToString(), out iOrderAreaId);
                            oDsParms = new DataSet();
                            CSQLManager.MakeParm(ref oDsParms, DBFields.ORD_AREA_ID, CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_AREA"].Rows[i][DBFields.PARENT_ORD_AREA_ID].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oDBManager.GetRowCount(Tables.ORDER_AREA, DBFields.ORD_AREA_ID, oDsParms) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, (int)ProjectMessages.PARENT_AREA_INVALID, oArrSQLParams, 1), string.Empty);
                                bIsValid = false;
                            }

                            oDsParms = new DataSet();
                            CSQLManager.MakeParm(ref oDsParms, DBFields.ORD_AREA_ID, CEnumerator.DBManager.DataTypes.NUMBER, iOrderAreaId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            oDBManager.GetFieldValue(Tables.ORDER_AREA, DBFields.WEIGHTAGE, ref dParentWeightage, oDsParms);
                        }

                        // Three rules apply to a given weightage. For example, 150 fails the 0 to
                        // 100 range, 40 fails when iIsPBP is not 1, and 40 under a parent whose
                        // weightage is 0 fails the parent check. Text that does not parse becomes
                        // 0 and passes all three.
                        if (oDsInput.Tables["ADD_AREA"].Rows[i][DBFields.WEIGHTAGE].ToString().Length > 0)
                        {
                            Decimal.TryParse(oDsInput.Tables["ADD_AREA"].Rows[i][DBFields.WEIGHTAGE].ToString(), out dWeightage);
                            if (dWeightage < 0 || dWeightage > 100)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, (int)ProjectMessages.INVALID_AREA_WEIGHTAGE, oArrSQLParams, 1), string.Empty);
                                bIsValid = false;
                            }
                            if (dWeightage > 0 && iIsPBP != 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, (int)ProjectMessages.INVALID_AREA_WEIGHTAGE_PBP, oArrSQLParams, 1), string.Empty);
                                bIsValid = false;
                            }
                            if (iOrderAreaId > 0 && dWeightage > 0 && dParentWeightage <= 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, (int)ProjectMessages.ZERO_PARENT_WEIGHTAGE, oArrSQLParams, 1), string.Empty);
                                bIsValid = false;
                            }
                        }
                    }
                }
                //Update Validations
                if (oDsInput.Tables["UPDATE_AREA"] != null && oDsInput.Tables["UPDATE_AREA"].Rows.Count > 0)
                {
                    // Comma-joins the ORD_AREA_ID of every update row, for example 11,12,13, for
                    // the id count query. Field<int> throws on a DBNull or non-int value, and the
                    // catch block reports that.
                    sAreaCodes = string.Join(CConstants.COMMA, oDsInput.Tables["UPDATE_AREA"].AsEnumerable().Select(row => row.Field<int>(DBFields.ORD_AREA_ID)));

                    // Builds one condition per row that matches the same AREA_CODE under a
                    // different ORD_AREA_ID. A row with code A1 and id 11 gives a condition for A1
                    // with ORD_AREA_ID other than 11.
                    var sTmpString = oDsInput.Tables["UPDATE_AREA"].AsEnumerable().Select(row => "(AREA_CODE=" + "*_NCS_SINGLE_QUOTES_*"
                              + row.Field<string>(DBFields.AREA_CODE) + "*_NCS_SINGLE_QUOTES_*" + "AND ORD_AREA_ID !=" + row.Field<int>(DBFields.ORD_AREA_ID) + ")").ToArray();
                    sTmpString = sTmpString.Where(removeValue => removeValue != "*_NCS_SINGLE_QUOTES_**_NCS_SINGLE_QUOTES_*").ToArray();
                    if (sTmpString.Length > 0)
                    {
                        // ORs the per-row conditions together. Any other area of the order that
                        // already uses one of the new codes is then counted by the second query.
                        sAreaCode = string.Join(" OR ", sTmpString);
                    }


                    oArrSQLParams = new List<string>();
                    oSQLs = new List<string>();

                    oArrSQLParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());
                    oArrSQLParams.Add(sAreaCodes);
                    // Queries go to GetData in one list, and their result tables come back in the
                    // same order. Tables[0] is the id count and Tables[1], when present, is the
                    // duplicate-code count.
                    oSQLs.Add(CSQLManager.GetSQL(Modules.Projects, ((int)ProjectSQL.GET_AREA_COUNT_BY_ID), oArrSQLParams));

                    // The duplicate-code query is added only when there are conditions. Tables[1]
                    // is read under the same test below.
                    if (sTmpString.Length > 0)
                    {
                        oArrSQLParams = new List<string>();
                        oArrSQLParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());
                        oArrSQLParams.Add(CConstants.OPEN_BRACKET + sAreaCode + CConstants.CLOSE_BRACKET);
                        oSQLs.Add(CSQLManager.GetSQL(Modules.Projects, ((int)ProjectSQL.GET_AREA_COUNT_BY_ORDERID), oArrSQLParams));
                    }
                    oDSData = new DataSet();
                    oDSData = oDBManager.GetData(oSQLs, false);
                    if (oDSData == null)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.UploadReports, (int)reportUploadMessages.ACCESSNOTALLOWED), string.Empty);
                        return iRetCode;
                    }
                    sCnt = oDSData.Tables[0].Rows[0]["COUNT"].ToString();

                    // Compares the row count as text with the COUNT returned for the listed ids.
                    // For example, three update rows with COUNT 2 means at least one id is not an
                    // area of this order.
                    if (!oDsInput.Tables["UPDATE_AREA"].Rows.Count.ToString().Equals(sCnt))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, (int)ProjectMessages.INVALID_AREA_ID), string.Empty);
                        bIsValid = false;
                    }

                    if (sTmpString.Length > 0)
                    {
                        Int32.TryParse(oDSData.Tables[1].Rows[0]["COUNT"].ToString(), out iCount);
                        if (iCount > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, (int)ProjectMessages.DUPLICATE_AREA_CODE_UPDATE), string.Empty);
                            bIsValid = false;
                        }
                    }
                    #region weightage
                    // Reset so the update rows get their own team check even if an ADD_AREA row
                    // already failed.
                    bLookExists = false;
                    for (int i = 0; i < oDsInput.Tables["UPDATE_AREA"].Rows.Count; i++)
                    {
                        //Validate WF_TEAM_ID
                        if (oDsInput.Tables["UPDATE_AREA"].Rows[i][DBFields.WF_TEAM_ID].ToString().Length > 0 && !bLookExists)
                        {
                            Int32.TryParse(oDsInput.Tables["UPDATE_AREA"].Rows[i][DBFields.WF_TEAM_ID].ToString(), out iWFTeamId);
                            if (iWFTeamId > 0)
                            {
                                oDsParms = new DataSet();
                                CSQLManager.MakeParm(ref oDsParms, DBFields.WF_TEAM_ID, CEnumerator.DBManager.DataTypes.NUMBER, iWFTeamId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                if (oDBManager.GetRowCount(CEnumerator.Tables.WF_TEAM_MST, DBFields.WF_TEAM_ID, oDsParms) <= 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, (int)ProjectMessages.INVALID_TEAM_ID), string.Empty);
                                    bLookExists = true;
                                    bIsValid = false;
                                }
                            }
                        }

                        //Area Weightage Validations
                        if (oDsInput.Tables["UPDATE_AREA"].Rows[i][DBFields.WEIGHTAGE].ToString().Length > 0)
                        {
                            Decimal.TryParse(oDsInput.Tables["UPDATE_AREA"].Rows[i][DBFields.WEIGHTAGE].ToString(), out dWeightage);
                            if (dWeightage < 0 || dWeightage > 100)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, (int)ProjectMessages.INVALID_AREA_WEIGHTAGE, oArrSQLParams, 1), string.Empty);
                                bIsValid = false;
                            }
                            if (dWeightage > 0 && iIsPBP != 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, (int)ProjectMessages.INVALID_AREA_WEIGHTAGE_PBP, oArrSQLParams, 1), string.Empty);
                                bIsValid = false;
                            }
                        }

                        // Runs for every non-null weightage. A value of zero or below and a
                        // positive value each go to a different parent-child query keyed by the
                        // area id.
                        if (oDsInput.Tables["UPDATE_AREA"].Rows[i][DBFields.WEIGHTAGE] != DBNull.Value)
                        {
                            Decimal.TryParse(oDsInput.Tables["UPDATE_AREA"].Rows[i][DBFields.WEIGHTAGE].ToString(), out dWeightage);
                            Int32.TryParse(oDsInput.Tables["UPDATE_AREA"].Rows[i][DBFields.ORD_AREA_ID].ToString(), out iOrderAreaId);

                            // A CNT of exactly 1 from GET_AREAS_WEIGHTAGE_SUM_UPDATE reports
                            // PARENT_CHILD_DERIVED_ERROR. Counts of 0 or 2 pass.
                            if (dWeightage <= 0)
                            {
                                oArrSQLParams = new List<string>();
                                oArrSQLParams.Add(iOrderAreaId.ToString());

                                oSQLs = new List<string>();
                                oSQLs.Add(CSQLManager.GetSQL(Modules.Projects, (int)ProjectSQL.GET_AREAS_WEIGHTAGE_SUM_UPDATE, oArrSQLParams));
                                oDSData = new DataSet();
                                oDSData = oDBManager.GetData(oSQLs, false);
                                if (oDSData != null && oDSData.Tables.Count > 0 && oDSData.Tables[0].Rows.Count > 0)
                                {
                                    Int32.TryParse(oDSData.Tables[0].Rows[0]["CNT"].ToString(), out iCalcCnt);
                                    if (iCalcCnt == 1)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, (int)ProjectMessages.PARENT_CHILD_DERIVED_ERROR, oArrSQLParams, 1), string.Empty);
                                        bIsValid = false;
                                    }
                                }

                            }
                            // For positive weightage, a CNT of exactly 1 from
                            // GET_AREAS_WEIGHTAGE_SUM_CREATE reports PARENT_CHILD_WEIGHTAGE_ERROR.
                            if (dWeightage > 0)
                            {
                                oArrSQLParams = new List<string>();
                                oArrSQLParams.Add(iOrderAreaId.ToString());

                                oSQLs = new List<string>();
                                oSQLs.Add(CSQLManager.GetSQL(Modules.Projects, (int)ProjectSQL.GET_AREAS_WEIGHTAGE_SUM_CREATE, oArrSQLParams));
                                oDSData = new DataSet();
                                oDSData = oDBManager.GetData(oSQLs, false);
                                if (oDSData != null && oDSData.Tables.Count > 0 && oDSData.Tables[0].Rows.Count > 0)
                                {
                                    Int32.TryParse(oDSData.Tables[0].Rows[0]["CNT"].ToString(), out iCalcCnt);
                                    if (iCalcCnt == 1)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, (int)ProjectMessages.PARENT_CHILD_WEIGHTAGE_ERROR, oArrSQLParams, 1), string.Empty);
                                        bIsValid = false;
                                    }
                                }
                            }
                        }
                    }
                    #endregion
                }

                // Checks that every listed id is an area of the order and finds any sub-areas
                // under the listed ids. Both queries run in one GetData call.
                if (oDsInput.Tables["REMOVE_AREA"] != null && oDsInput.Tables["REMOVE_AREA"].Rows.Count > 0)
                {
                    sAreaCodes = string.Join(CConstants.COMMA, oDsInput.Tables["REMOVE_AREA"].AsEnumerable().Select(row => row.Field<int>(DBFields.ORD_AREA_ID)));

                    oArrSQLParams = new List<string>();
                    oSQLs = new List<string>();

                    oArrSQLParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());
                    oArrSQLParams.Add(sAreaCodes);
                    oSQLs.Add(CSQLManager.GetSQL(Modules.Projects, ((int)ProjectSQL.GET_AREA_COUNT_BY_ID), oArrSQLParams));

                    oArrSQLParams = new List<string>();
                    oArrSQLParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());
                    oArrSQLParams.Add(sAreaCodes);
                    oSQLs.Add(CSQLManager.GetSQL(Modules.Projects, ((int)ProjectSQL.SELECT_SUB_AREA), oArrSQLParams));

                    oDSData = new DataSet();
                    oDSData = oDBManager.GetData(oSQLs, false);
                    if (oDSData == null || oDSData.Tables.Count < 1 || oDSData.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.UploadReports, (int)reportUploadMessages.ACCESSNOTALLOWED), string.Empty);
                        return iRetCode;
                    }
                    sCnt = oDSData.Tables[0].Rows[0]["COUNT"].ToString();

                    // Same text comparison as in the update block. A mismatch between the row
                    // count and COUNT flags at least one id that is not an area of this order.
                    if (!oDsInput.Tables["REMOVE_AREA"].Rows.Count.ToString().Equals(sCnt))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, (int)ProjectMessages.INVALID_AREA_ID), string.Empty);
                        bIsValid = false;
                    }

                    // When sub-areas exist, the DELETE_SUB_AREA flag must be "1". Only the first
                    // row's flag is read, so it governs the whole batch. Without it the method
                    // returns Failure at once.
                    if (oDSData.Tables[1].Rows.Count > 0)
                    {
                        if (oDsInput.Tables["REMOVE_AREA"].Rows[0]["DELETE_SUB_AREA"] == DBNull.Value || !oDsInput.Tables["REMOVE_AREA"].Rows[0]["DELETE_SUB_AREA"].ToString().Equals("1"))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, (int)ProjectMessages.SUBAREA_DELETE), string.Empty);
                            return iRetCode;
                        }
                    }

                    // Submits DELETE_AREA_RESOURCE, DELETE_AREA and AREA_USAGE_CHECK together with
                    // the same id list, then reads a CNT from each of the three result tables.
                    oArrSQLParams = new List<string>();
                    oSQLs = new List<string>();

                    oArrSQLParams.Add(sAreaCodes);
                    oSQLs.Add(CSQLManager.GetSQL(Modules.Projects, ((int)ProjectSQL.DELETE_AREA_RESOURCE), oArrSQLParams));

                    oArrSQLParams = new List<string>();
                    oArrSQLParams.Add(sAreaCodes);
                    oSQLs.Add(CSQLManager.GetSQL(Modules.Projects, ((int)ProjectSQL.DELETE_AREA), oArrSQLParams));

                    oArrSQLParams = new List<string>();
                    oArrSQLParams.Add(sAreaCodes);
                    oSQLs.Add(CSQLManager.GetSQL(Modules.Projects, ((int)ProjectSQL.AREA_USAGE_CHECK), oArrSQLParams));
                    oDSData = new DataSet();
                    oDSData = oDBManager.GetData(oSQLs, false);
                    if (oDSData != null && oDSData.Tables.Count > 1)
                    {
                        // Any CNT above zero clears both bIsValid and bIsGood. A CNT that does not
                        // parse counts as no usage.
                        if (oDSData.Tables[0] != null && oDSData.Tables[0].Rows.Count > 0 && Int32.TryParse(oDSData.Tables[0].Rows[0]["CNT"].ToString(), out iCount) && iCount > 0)
                        {
                            bIsValid = false;
                            bIsGood = false;
                        }

                        if (oDSData.Tables[1] != null && oDSData.Tables[1].Rows.Count > 0 && Int32.TryParse(oDSData.Tables[1].Rows[0]["CNT"].ToString(), out iCount) && iCount > 0)
                        {
                            bIsValid = false;
                            bIsGood = false;
                        }
                        if (oDSData.Tables.Count > 1 && oDSData.Tables[2] != null && oDSData.Tables[2].Rows.Count > 0 && Int32.TryParse(oDSData.Tables[2].Rows[0]["CNT"].ToString(), out iCount) && iCount > 0)
                        {
                            bIsValid = false;
                            bIsGood = false;
                        }
                        // Adds one IS_USED_ANALYSIS summary and then one detail message for each
                        // result table. The first two details follow whether the table has rows,
                        // and the third only when its CNT is not "0".
                        if (!bIsGood)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, (int)ProjectMessages.IS_USED_ANALYSIS), string.Empty);
                            if (oDSData.Tables[0] != null && oDSData.Tables[0].Rows.Count > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, (int)ProjectMessages.AREA_USAGE_CHECK_TIMELILNE), string.Empty);
                            }

                            if (oDSData.Tables[1] != null && oDSData.Tables[1].Rows.Count > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, (int)ProjectMessages.AREA_USAGE_CHECK_REVISION), string.Empty);
                            }

                            if (oDSData.Tables.Count > 1 && oDSData.Tables[2] != null && oDSData.Tables[2].Rows.Count > 0 && !oDSData.Tables[2].Rows[0]["CNT"].ToString().Equals("0"))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, (int)ProjectMessages.AREA_USAGE_CHECK_RESPONSIBILITY_LOG), string.Empty);
                            }
                        }

                    }
                }

                if (oDsInput.Tables["ADD_AREA_RESOURCES"] != null && oDsInput.Tables["ADD_AREA_RESOURCES"].Rows.Count > 0)
                {
                    // Builds one condition per distinct (LOGIN_NAME, USER_GROUP_ID) pair.
                    // Anonymous types compare by value, so repeated pairs collapse. For example,
                    // rows (u1,5), (u1,5) and (u2,7) give two conditions joined by OR.
                    sSQL = string.Join(" OR", oDsInput.Tables["ADD_AREA_RESOURCES"].AsEnumerable().Select(row =>
                            new { LOGIN_NAME = row.Field<string>(DBFields.LOGIN_NAME), USER_GROUP_ID = row.Field<int>(DBFields.USER_GROUP_ID) }).ToList().Distinct().Select(rowJoin =>
                              "(LOGIN_NAME=" + "*_NCS_SINGLE_QUOTES_*"
                              + rowJoin.LOGIN_NAME + "*_NCS_SINGLE_QUOTES_*" + "AND USER_GROUP_ID =" + rowJoin.USER_GROUP_ID + ")"));


                    // Distinct area ids of the resource rows, comma-joined for the area count
                    // query.
                    sAreaCodes = string.Join(CConstants.COMMA, oDsInput.Tables["ADD_AREA_RESOURCES"].AsEnumerable().Select(row => row.Field<int>(DBFields.ORD_AREA_ID)).Distinct());

                    oArrSQLParams = new List<string>();
                    oSQLs = new List<string>();

                    // Three queries run together. They return Tables[0] for matching users,
                    // Tables[1] for areas found and Tables[2] for resource rows that already
                    // exist.
                    oArrSQLParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());
                    oArrSQLParams.Add(sSQL);
                    oSQLs.Add(CSQLManager.GetSQL(Modules.Projects, ((int)ProjectSQL.GET_USER_COUNT_BY_LOGIN), oArrSQLParams));

                    oArrSQLParams = new List<string>();
                    oArrSQLParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());
                    oArrSQLParams.Add(sAreaCodes);
                    oSQLs.Add(CSQLManager.GetSQL(Modules.Projects, ((int)ProjectSQL.GET_AREA_COUNT_BY_ID), oArrSQLParams));

                    oArrSQLParams = new List<string>();
                    oArrSQLParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());
                    oArrSQLParams.Add(sSQL);
                    oSQLs.Add(CSQLManager.GetSQL(Modules.Projects, ((int)ProjectSQL.GET_USER_COUNT_RESOURCE), oArrSQLParams));

                    oDSData = new DataSet();
                    oDSData = oDBManager.GetData(oSQLs, false);
                    // Requires all three result tables and a count row in the first two. Otherwise
                    // the method returns Failure at once with the ACCESSNOTALLOWED message.
                    if (oDSData == null || oDSData.Tables.Count < 3 || oDSData.Tables[0].Rows.Count < 1 || oDSData.Tables[1].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.UploadReports, (int)reportUploadMessages.ACCESSNOTALLOWED), string.Empty);
                        return iRetCode;
                    }
                    // Counts the distinct pairs the same way the conditions were built. For
                    // example, 3 rows holding 2 distinct pairs expect a COUNT of 2.
                    sCnt = oDsInput.Tables["ADD_AREA_RESOURCES"].AsEnumerable().Select(row =>
                            new { LOGIN_NAME = row.Field<string>(DBFields.LOGIN_NAME), USER_GROUP_ID = row.Field<int>(DBFields.USER_GROUP_ID) }).ToList().Distinct().Count().ToString();

                    if (!oDSData.Tables[0].Rows[0]["COUNT"].ToString().Equals(sCnt))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, (int)ProjectMessages.INVALID_USER), string.Empty);
                        bIsValid = false;
                    }

                    oDtAreas = new DataTable();
                    // ToTable with distinct set to true keeps one row per ORD_AREA_ID. Its row
                    // count must equal the area count found in the database.
                    oDtAreas = oDsInput.Tables["ADD_AREA_RESOURCES"].DefaultView.ToTable(true, DBFields.ORD_AREA_ID);
                    Int32.TryParse(oDSData.Tables[1].Rows[0]["COUNT"].ToString(), out iCount);
                    if (iCount != oDtAreas.Rows.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, (int)ProjectMessages.INVALID_RESOURCE_AREA_ID), string.Empty);
                        bIsValid = false;
                    }

                    // Runs only when some requested resources already exist. GET_ROLE_COUNT is
                    // keyed on the first row's ORD_AREA_ID only.
                    if (oDSData.Tables[2] != null && oDSData.Tables[2].Rows.Count > 0)
                    {
                        oArrSQLParams = new List<string>();
                        oSQLs = new List<string>();

                        oArrSQLParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());
                        oArrSQLParams.Add(oDsInput.Tables["ADD_AREA_RESOURCES"].Rows[0]["ORD_AREA_ID"].ToString());
                        oArrSQLParams.Add(sSQL);

                        oSQLs.Add(CSQLManager.GetSQL(Modules.Projects, ((int)ProjectSQL.GET_ROLE_COUNT), oArrSQLParams));

                        oDsParms = new DataSet();
                        oDsParms = oDBManager.GetData(oSQLs, false);

                        if (oDsParms != null && oDsParms.Tables.Count > 0)
                        {
                            for (int iRow = 0; iRow < oDsParms.Tables[0].Rows.Count; iRow++)
                            {
                                // Finds input rows that match a returned row on group, login and
                                // resource type. CompileSQL is applied to the login name before it
                                // goes into the filter.
                                drSelect = oDsInput.Tables["ADD_AREA_RESOURCES"].Select("USER_GROUP_ID=" + oDsParms.Tables[0].Rows[iRow]["USER_GROUP_ID"].ToString() +
                                    " AND LOGIN_NAME='" + oTools.CompileSQL(oDsParms.Tables[0].Rows[iRow]["LOGIN_NAME"].ToString()) +
                                    "' AND RESOURCE_TYPE=" + oDsParms.Tables[0].Rows[iRow]["RESOURCE_TYPE"].ToString());
                                if (drSelect != null && drSelect.Length > 0)
                                {
                                    for (int iCnt = 0; iCnt < drSelect.Length; iCnt++)
                                    {
                                        // Removing matched rows changes the caller's
                                        // ADD_AREA_RESOURCES table. The removals do not clear
                                        // bIsValid, so matching rows are dropped without a
                                        // message.
                                        oDsInput.Tables["ADD_AREA_RESOURCES"].Rows.Remove(drSelect[iCnt]);
                                    }
                                }
                            }
                        }
                    }
                }

                // Reached only when no early return happened. Success requires that no check above
                // cleared bIsValid.
                if (bIsValid)
                {
                    iRetCode = ReturnCode.Success;
                }
            }
            catch (Exception exc)
            {
                // Reports any exception, including the invalid-input exception thrown at the start
                // and casting errors from Field<int>. The exception message fills the
                // ERR_MANAGE_AREA_VALIDATION text, and the result stays Failure.
                lstMsgParms = new List<string>();
                lstMsgParms.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, (int)ProjectMessages.ERR_MANAGE_AREA_VALIDATION, lstMsgParms), string.Empty);
            }
            finally
            {
                // Closes the diagnosis opened at the start. It runs after success, every early
                // return and every exception.
                oDia.WrenchDiagnosis(DiagnosisTrigger.END);
                oDia = null;
                oDBManager = null;
                oDSData = null;
                lstMsgParms = null;
                sAreaCodes = null;
                sSQL = null;
                sAreaCode = null;
                oArrSQLParams = null;
                oSQLs = null;
                sCnt = null;
                oTools = null;
                oDsParms = null;
                oDtAreas = null;
                oDsParms = null;
            }
            return iRetCode;
        }
        #endregion Area Management
    }
}
