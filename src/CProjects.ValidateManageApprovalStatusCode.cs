/*
 * Validates a request to add, update or remove approval status codes on an order before any change
 * is made. It reads the order id from INPUT_MAIN, runs a separate validator, works out the order's
 * customer, and then checks each of the optional ADD, UPDATE and REMOVE tables against counts
 * returned by banked SQL queries. Most failures add a message to moBaton.Messages and clear one
 * shared flag, so later checks still run and every problem is reported together. Missing or empty
 * query results and exceptions end the call at once. The result is OK only when no check has
 * cleared the flag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PelvaNix;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix{
    public partial class CProjects{
        /// <summary>
        /// Any failed check gives Error, with one or more messages left on moBaton. The caller
        /// reads those messages to learn the reasons.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageApprovalStatusCode(DataSet oDsInput) {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCMS_DBManager = null;
            CEnumerator.ReturnCode enmReturnCode = CEnumerator.ReturnCode.Error;
            DataSet oDataSet = null;
            DataSet oCustomerDetails = null;
            DataSet oDsCustomer = null;
            DataSet oDsCount = null;
            List<string> alParams = null;
            List<string> alAppStatCodes = null;
            List<string> alSQL = null;
            string strUniversalQuery = string.Empty;
            string sCustomerCode = string.Empty;
            int iOrderID = -1;
            int iDMS_CMS_YN = -1;
            int iProjEnq = -1;
            bool bValidFlag = true;
            try
            {
                // Enter is paired with the Exit call in the finally block, so both are logged on
                // every path.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                // Validating Request
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderID))
                {
                    // Thrown when the input has no INPUT_MAIN table, the table has no rows, or
                    // ORDER_ID does not parse as an integer. Every thrown type derives from
                    // Exception, so the catch below turns this into a generic message carrying
                    // this text, and the method returns Error.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.ORDMGT, (int)CEnumerator.MsgLabel.TAG_ORGE_010401_002));
                }

                // Validate Universal Part of the Request
                if (ValidateDataManageApprovalStatusCode(oDsInput) == CEnumerator.ReturnCode.Error)
                {
                    // Returns before any database work is done. The finally block still runs and
                    // logs the exit.
                    return CEnumerator.ReturnCode.Error;
                }

                oCMS_DBManager = new CDBManager(ref moBaton);
                oDataSet = new DataSet();
                // Filters ORDER_MASTER by order id for the PROJECT_ENQUIRY lookup.
                CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.INT, iOrderID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // Check whether the order is a project enquiry
                if (oCMS_DBManager.GetFieldValue("ORDER_MASTER", "PROJECT_ENQUIRY", ref iProjEnq, oDataSet) == CEnumerator.ReturnCode.Error)
                {
                    // A failed read of the project enquiry value stops validation, because the
                    // customer lookup depends on it.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDMGT, (int)CEnumerator.MsgLabel.TAG_ORGE_010401_221), "", -1, -1);
                    return CEnumerator.ReturnCode.Error;
                }
                // Getting customer details
                if (iProjEnq == 0)
                {
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.INT, iOrderID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // The return code is ignored here. An empty customer is caught by the check
                    // further down.
                    oCMS_DBManager.GetFieldValue("ORDER_MASTER", "CUSTOMER", ref sCustomerCode, oDataSet);
                }
                else
                {
                    oCustomerDetails = new DataSet();
                    alParams = new List<string>();
                    alParams.Add(iOrderID.ToString());
                    // FilterFields keeps only the CUSTOMER and CUSTOMER_NAME columns of the banked
                    // query's result.
                    oCustomerDetails = oCMS_DBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ORDMGT, (int)CEnumerator.SQLBankTags.BT_CMN_EN_67, alParams), "CUSTOMER,CUSTOMER_NAME"), false);
                    if (oCustomerDetails != null && oCustomerDetails.Tables.Count > 0 && oCustomerDetails.Tables[0].Rows.Count > 0)
                    {
                        // Prefers the customer code and falls back to the name when the code is
                        // empty. For example, CUSTOMER "" and CUSTOMER_NAME "X" give "X".
                        if (oCustomerDetails.Tables[0].Rows[0]["CUSTOMER"].ToString().Length > 0)
                        {
                            sCustomerCode = oCustomerDetails.Tables[0].Rows[0]["CUSTOMER"].ToString();
                        }
                        else
                        {
                            sCustomerCode = oCustomerDetails.Tables[0].Rows[0]["CUSTOMER_NAME"].ToString();
                        }
                    }
                }

                // A missing customer is recorded but does not stop validation. The status code
                // checks below still run, using the empty value.
                if (sCustomerCode == null || sCustomerCode.Length == 0)
                {
                    alParams = new List<string>();
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDMGT, (int)CEnumerator.MsgLabel.TAG_ORGE_010401_050), "", -1, -1);
                    bValidFlag = false;
                }

                // A non-empty CUSTOMER in the input replaces the resolved value for the queries
                // below. This runs after the empty check, so that check looks only at the customer
                // from the database.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("CUSTOMER") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUSTOMER"].ToString().Length > 0 && !oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUSTOMER"].ToString().Equals(sCustomerCode))
                {
                    sCustomerCode = oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUSTOMER"].ToString();
                }

                // Validating Add part of the Request
                if (oDsInput.Tables.Contains("ADD_APP_STATUS_CODE") && oDsInput.Tables["ADD_APP_STATUS_CODE"].Rows.Count > 0)
                {
                    // Validate if the Status Codes are configured for the Customer and it is Active
                    string[] sApprovalStatusCode = oDsInput.Tables["ADD_APP_STATUS_CODE"].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>("APP_STAT_CODE") + "*_NCS_SINGLE_QUOTES_*").ToArray();
                    // Each requested code is wrapped in the fixed marker strings and the items are
                    // joined with commas into one list parameter. For example, codes A and B give
                    // two wrapped items with a single comma between them. Both queries below take
                    // this list as their first parameter.
                    strUniversalQuery = string.Join(",", sApprovalStatusCode);
                    alParams = new List<string>();
                    alParams.Add(strUniversalQuery);
                    alParams.Add(sCustomerCode);
                    alSQL = new List<string>();
                    alSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PMGMT, (int)CEnumerator.SQLBankTags.BT_PM_IN_38, alParams));
                    alParams = new List<string>();
                    alParams.Add(strUniversalQuery);
                    alParams.Add(iOrderID.ToString());
                    alParams.Add(sCustomerCode);
                    alSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.ORDMGT, (int)CEnumerator.SQLBankTags.BT_CMN_IN_94, alParams));
                    oDataSet = new DataSet();
                    // Both queries go in one call. The result is expected to hold one table per
                    // query, in the order they were added.
                    oDataSet = oCMS_DBManager.GetData(alSQL, false);
                    // Fewer than two tables, or no row in the first table, is treated as a lookup
                    // failure and stops validation at once.
                    if (oDataSet == null || oDataSet.Tables.Count < 2 || oDataSet.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDENQ, (int)CEnumerator.MsgLabel.TAG_ORGE_060201_026), "", -1, -1);
                        return CEnumerator.ReturnCode.Error;
                    }
                    // Compares, as strings, the number of distinct requested codes with the COUNT
                    // from the first query. For example, codes A, B, A give 2 distinct; a COUNT of
                    // 2 passes and any other value adds the message.
                    if (!oDsInput.Tables["ADD_APP_STATUS_CODE"].AsEnumerable().Select(row => row.Field<string>("APP_STAT_CODE")).Distinct().ToArray().Length.ToString().Equals(oDataSet.Tables[0].Rows[0]["COUNT"].ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDMGT, (int)CEnumerator.MsgLabel.TAG_ORGE_010401_297), "", -1, -1);
                        bValidFlag = false;
                    }

                    // If the second query's COUNT does not parse, TryParse sets the value to 0, so
                    // no message is added.
                    Int32.TryParse(oDataSet.Tables[1].Rows[0]["COUNT"].ToString(), out iDMS_CMS_YN);
                    if (iDMS_CMS_YN > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDMGT, (int)CEnumerator.MsgLabel.TAG_ORGE_010401_342), "", -1, -1);
                        bValidFlag = false;
                    }

                    // Validate duplicate Status code
                    if (!oDsInput.Tables["ADD_APP_STATUS_CODE"].AsEnumerable().Select(row => row.Field<string>("APP_STAT_CODE")).Distinct().ToArray().Length.ToString().Equals(oDsInput.Tables["ADD_APP_STATUS_CODE"].Rows.Count.ToString()))
                    {
                        // Compares the distinct count with the row count. Codes A, B, A give 2
                        // against 3, so a repeated code is flagged here even when the check
                        // against COUNT above passed.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDMGT, (int)CEnumerator.MsgLabel.TAG_ORGE_010401_342), "", -1, -1);
                        bValidFlag = false;
                    }
                }

                // Validating Update part of the Request
                if (oDsInput.Tables.Contains("UPDATE_APP_STATUS_CODE") && oDsInput.Tables["UPDATE_APP_STATUS_CODE"].Rows.Count > 0)
                {
                    // Validate if the Status Codes are configured for the Customer and it is Active
                    string[] sApprovalStatusCode = oDsInput.Tables["UPDATE_APP_STATUS_CODE"].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>("APP_STAT_CODE") + "*_NCS_SINGLE_QUOTES_*").ToArray();
                    // Unlike the add check, this query takes only the code list and the order id,
                    // with no customer.
                    strUniversalQuery = string.Join(",", sApprovalStatusCode);
                    alParams = new List<string>();
                    alParams.Add(strUniversalQuery);
                    alParams.Add(iOrderID.ToString());
                    alSQL = new List<string>();
                    // The remove part below uses this same banked query with the same two
                    // parameters.
                    alSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.ORDMGT, (int)CEnumerator.SQLBankTags.BT_CMN_IN_35, alParams));
                    oDataSet = new DataSet();
                    oDataSet = oCMS_DBManager.GetData(alSQL, false);
                    // A missing table or an empty result stops validation, as in the add part.
                    if (oDataSet == null || oDataSet.Tables.Count < 1 || oDataSet.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDENQ, (int)CEnumerator.MsgLabel.TAG_ORGE_060201_026), "", -1, -1);
                        return CEnumerator.ReturnCode.Error;
                    }
                    // As in the add part, the number of distinct requested codes must equal the
                    // returned COUNT.
                    if (!oDsInput.Tables["UPDATE_APP_STATUS_CODE"].AsEnumerable().Select(row => row.Field<string>("APP_STAT_CODE")).Distinct().ToArray().Length.ToString().Equals(oDataSet.Tables[0].Rows[0]["COUNT"].ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDMGT, (int)CEnumerator.MsgLabel.TAG_ORGE_010401_297), "", -1, -1);
                        bValidFlag = false;
                    }
                }

                // Validating Remove part of the Request
                if (oDsInput.Tables.Contains("REMOVE_APP_STATUS_CODE") && oDsInput.Tables["REMOVE_APP_STATUS_CODE"].Rows.Count > 0)
                {
                    // Validate if the Status Codes are configured for the Customer and it is Active
                    string[] sApprovalStatusCode = oDsInput.Tables["REMOVE_APP_STATUS_CODE"].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>("APP_STAT_CODE") + "*_NCS_SINGLE_QUOTES_*").ToArray();
                    // This list is built from the REMOVE rows. The latest-status query below
                    // reuses it.
                    strUniversalQuery = string.Join(",", sApprovalStatusCode);
                    alParams = new List<string>();
                    alParams.Add(strUniversalQuery);
                    alParams.Add(iOrderID.ToString());
                    alSQL = new List<string>();
                    alSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.ORDMGT, (int)CEnumerator.SQLBankTags.BT_CMN_IN_35, alParams));
                    oDataSet = new DataSet();
                    oDataSet = oCMS_DBManager.GetData(alSQL, false);
                    if (oDataSet == null || oDataSet.Tables.Count < 1 || oDataSet.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDENQ, (int)CEnumerator.MsgLabel.TAG_ORGE_060201_026), "", -1, -1);
                        return CEnumerator.ReturnCode.Error;
                    }
                    // A mismatch between the distinct codes and COUNT is flagged, but the
                    // latest-status check below still runs.
                    if (!oDsInput.Tables["REMOVE_APP_STATUS_CODE"].AsEnumerable().Select(row => row.Field<string>("APP_STAT_CODE")).Distinct().ToArray().Length.ToString().Equals(oDataSet.Tables[0].Rows[0]["COUNT"].ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDMGT, (int)CEnumerator.MsgLabel.TAG_ORGE_010401_297), "", -1, -1);
                        bValidFlag = false;
                    }

                    // Validate for Latest Status for Remove Approval Status
                    alParams = new List<string>();
                    // Same list and order id as the query above, sent to a different banked query.
                    alParams.Add(strUniversalQuery);
                    alParams.Add(iOrderID.ToString());
                    alSQL = new List<string>();
                    alSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.ORDMGT, (int)CEnumerator.SQLBankTags.BT_CMN_EN_164, alParams));
                    oDsCount = new DataSet();
                    oDsCount = oCMS_DBManager.GetData(alSQL, false);

                    // Only a COUNT of exactly "1" adds the message. A null or empty result, or any
                    // other count, passes without a message.
                    if (oDsCount != null && oDsCount.Tables.Count > 0 && oDsCount.Tables[0].Rows.Count > 0 && 
                        oDsCount.Tables[0].Rows[0]["COUNT"].ToString().Equals("1"))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDMGT, (int)CEnumerator.MsgLabel.TAG_ORGE_010401_381), "", -1, -1);
                        bValidFlag = false;
                    }
                }

                // enmReturnCode starts as Error and is changed only here. A cleared flag or a
                // caught exception therefore leaves Error.
                if(bValidFlag)
                {
                    enmReturnCode = CEnumerator.ReturnCode.OK;
                }
            }
            catch (Exception err)
            {
                // Any exception, including the one thrown for bad input above, is reported with
                // its message text as a parameter of a generic message. The method then returns
                // the initial Error.
                alParams = new List<string>();
                alParams.Add(err.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDMGT, (int)CEnumerator.MsgLabel.TAG_ORGE_010401_001, alParams), "", -1, -1);
            }
            finally
            {
                // Runs on every path, including the early returns inside the try block.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oCMS_DBManager = null;
                oDataSet = null;
                oDsCustomer = null;
                alParams = null;
                alAppStatCodes = null;
                alSQL = null;
                oDsCount = null;
                oCustomerDetails = null;
            }
            // Returns OK only after every check has run without clearing the flag.
            return enmReturnCode;
        }
    }
}
