/*
 * Validates an update request for a vendor prequalification before it is applied. Each problem is
 * added as a fatal message to the shared moBaton message list, and the method returns Success or
 * Failure. It loads the stored prequalification by ID to get its order, reference number and
 * status, then chooses a path by status: status 4 stops the update, a Saved prequalification needs
 * only its ID and operation ID, and any other status must also pass template, reference number,
 * description and due date checks. After a permission check, vendors marked as added are checked
 * for existence, duplicates and prior prequalification.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.VendorManagement;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CVendorManagement
    {
        /// <summary>
        /// Some checks return at once. Others only clear isValidationCompleted, so the later checks
        /// still run and add their own messages before the method returns Failure. The caller reads
        /// moBaton.Messages to learn why validation failed.
        /// </summary>
        public CEnumerator.ReturnCode ValidateUpdatePrequalificationDetails(VendorPrequalificationInfo oUpdateVendorPrequalificationInfo)
        {

            // The return code starts as Failure, so every early return reports Failure without
            // setting it again. Only the last step, reached with no flagged problem, changes it to
            // Success.
            CEnumerator.ReturnCode oRC = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            string sQuery = string.Empty;
            List<string> sInputList = null;
            CUtility oUtility = new CUtility(ref moBaton);
            DataSetMapper oDataSetMapper = new DataSetMapper();
            DataSet oDataSet = null;
            CTools oTools = null;

            bool isValidationCompleted = true;
            List<string> _inputList = null;
            List<SQL> _args = null;
            DataSet dstSource = null;
            DataSet oChkDataSet = null;
            int _OrderID = -1;

            List<VendorPrequalificationDetail> oQualifiedVendorPrequalificationDetails = null;
            string vendorIDs = string.Empty;
            string _PrequalificationRefNo = string.Empty;
            int _PrequalificationStatus = -1;
            List<string> _messageSubjects = null;

            try
            {
                // Pairs with the Leave call in the finally block, which also runs on every early
                // return.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);


                #region Validate input

                // Without a request nothing else can be checked, so this is reported at once with
                // message 2.
                if (oUpdateVendorPrequalificationInfo == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Fatal);
                    return oRC;
                }

                // If OPERATION ID is null, set it as 1.
                if (oUpdateVendorPrequalificationInfo.vendorPrequalificationHeader.OPERATION_ID == null)
                    oUpdateVendorPrequalificationInfo.vendorPrequalificationHeader.OPERATION_ID = 1;


                // Runs after OPERATION_ID has been defaulted to 1, so a missing operation ID
                // cannot fail this generic header check.
                if (oUtility.ValidateInputData<VendorPrequalificationHeader>(oUpdateVendorPrequalificationInfo.vendorPrequalificationHeader) == CEnumerator.ReturnCode.Failure)
                    return oRC;

                #endregion

                #region Validate prequalification by its ID and get header info

                // Generate the input list
                _inputList = new List<string>();
                // The stored row is looked up by the requested PREQUALIFICATION_ID. This ID also
                // feeds the security check and the reference number and vendor checks further
                // down.
                _inputList.Add(oUpdateVendorPrequalificationInfo.vendorPrequalificationHeader.PREQUALIFICATION_ID.ToString());

                // Generate sql to get the Prequalification info
                sQuery = CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, (int)CEnumerator.VendorManagement.SQLBank.VALIDATE_PREQUALIFICATION_DETAIL);


                // Create the SQL object
                _args = new List<SQL>();
                // This first lookup passes the ID as a parameter list with the query. The
                // prequalified-vendor check below instead gives its values to GetSQL.
                _args.Add(new SQL() { Query = sQuery, Parameter = _inputList });


                // Create an empty dataset
                dstSource = new DataSet();

                // Get the result in dataset
                dstSource = oDBManager.GetData(_args);

                // Validate the result
                if (dstSource == null || dstSource.Tables.Count < 1 || dstSource.Tables[0].Rows.Count < 1)
                {
                    // No stored row means there is nothing to update, so the method stops here
                    // with message 48.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, 48), "", -1, -1, "", 1, null, CEnumerator.MessageType.Fatal);
                    return oRC;
                }

                // Get the Order ID
                int.TryParse(dstSource.Tables[0].Rows[0]["ORDER_ID"].ToString(), out _OrderID);


                // Get the PREQUALIFICATION_REF_NO
                _PrequalificationRefNo = dstSource.Tables[0].Rows[0]["PREQUALIFICATION_REF_NO"].ToString();

                // Get the Prequalification status
                int.TryParse(dstSource.Tables[0].Rows[0]["STATUS"].ToString(), out _PrequalificationStatus);

                // If prequalification is already accepted then display message that the prequalification
                // cannot be updated
                if (_PrequalificationStatus == 4)
                {
                    // A stored STATUS of 4 blocks any update. This check runs before the Saved
                    // branch and before the permission check.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, 52), "", -1, -1, "", 1, null, CEnumerator.MessageType.Fatal);
                    return oRC;
                }

                // If the prequalification status is saved, just validate if the PREQUALIFICATION_ID
                // and OPERATION_ID are provided.
                if (_PrequalificationStatus == (int)CEnumerator.VendorManagement.PrequalificationStatus.Saved)
                {
                    // Initialize the List
                    _messageSubjects = new List<string>();

                    // Applies only while the stored status is Saved. Here only PREQUALIFICATION_ID
                    // and OPERATION_ID are checked, and a failure stops the method with message
                    // 57.
                    if (oUtility.ValidateMandatoryAndNonMandatoryFields(oUpdateVendorPrequalificationInfo.vendorPrequalificationHeader,
                                                                        new List<string>() { "PREQUALIFICATION_ID", "OPERATION_ID" },
                                                                        true,
                                                                        _messageSubjects) == false)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, 57), "", -1, -1, "", 1, null, CEnumerator.MessageType.Fatal);
                        return oRC;
                    }
                }

                #endregion

                // Check if user has permission to update the prequalification
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // The permission check runs only after the stored row exists and its status allows
                // an update. Any result other than OK returns Failure without adding a message
                // here.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.Prequalifications, oUpdateVendorPrequalificationInfo.vendorPrequalificationHeader.PREQUALIFICATION_ID.Value, CEnumerator.VendorManagement.Security.UpdatePrequalificationInfo, moBaton.msLoginName) != CEnumerator.SecurityAccess.OK)
                    return oRC;


                #region Validate template info

                // All template, reference number, description and due date rules are skipped for a
                // Saved prequalification, so a saved draft can be updated with these fields
                // incomplete.
                if (_PrequalificationStatus != (int)CEnumerator.VendorManagement.PrequalificationStatus.Saved)
                {
                    #region TEMPLATE_ID

                    // If TEMPLATE_ID is provided, validate that the
                    // TEMPLATE_ID is valid and its TEMPLATE_OBJECT_TYPE is 84
                    if (oUpdateVendorPrequalificationInfo.vendorPrequalificationHeader.TEMPLATE_ID != null)
                    {
                        // Each row-count query gets its own new parameter DataSet, so the template
                        // filters are kept apart from the reference number filters built later.
                        oDataSet = new DataSet();

                        // Create the parameters
                        CSQLManager.MakeParm(ref oDataSet, "TEMPLATE_ID", CEnumerator.DBManager.DataTypes.DBINT, oUpdateVendorPrequalificationInfo.vendorPrequalificationHeader.TEMPLATE_ID.ToString(), CEnumerator.DBManager.DBOperators.DBEquals);
                        // The template must exist and also have the object type of
                        // prequalifications. A template ID that exists under another object type
                        // counts as zero rows.
                        CSQLManager.MakeParm(ref oDataSet, "TEMPLATE_OBJECT_TYPE", CEnumerator.DBManager.DataTypes.DBINT, ((int)CEnumerator.Objects.Prequalifications).ToString(), CEnumerator.DBManager.DBOperators.DBEquals);


                        // Fewer than one matching TEMPLATE_HEADER row stops the method with
                        // message 26.
                        if (oDBManager.GetRowCount("TEMPLATE_HEADER", "TEMPLATE_ID", oDataSet) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, 26), "", -1, -1, "", 1, null, CEnumerator.MessageType.Fatal);
                            return oRC;
                        }

                    }

                    #endregion

                    #region PREQUALIFICATION_REF_NO

                    // If PREQUALIFICATION_REF_NO is blank, then throw an error
                    if (oUpdateVendorPrequalificationInfo.vendorPrequalificationHeader.PREQUALIFICATION_REF_NO == string.Empty)
                    {
                        // The test compares against string.Empty only, so a null reference number
                        // does not raise message 61. Validation continues so that other problems
                        // are also reported.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, 61), "", -1, -1, "", 1, null, CEnumerator.MessageType.Fatal);
                        isValidationCompleted = false;
                    }

                    #endregion

                    #region PREQUALIFICATION_DESCR

                    // If PREQUALIFICATION_DESCR is blank, then throw an error
                    if (oUpdateVendorPrequalificationInfo.vendorPrequalificationHeader.PREQUALIFICATION_DESCR == string.Empty)
                    {
                        // As with the reference number, only an empty string is flagged here. The
                        // flag is cleared, but checking continues.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, 62), "", -1, -1, "", 1, null, CEnumerator.MessageType.Fatal);
                        isValidationCompleted = false;
                    }

                    #endregion

                    #region Validate Prequalification Ref No already exists for order

                    // Create the parameters
                    oDataSet = new DataSet();
                    // The three filters together count other prequalifications in the same order
                    // with the same reference number. For example, if prequalification 10 in order
                    // 5 is being renamed to a number already used by prequalification 11 in order
                    // 5, the count is 1 and message 31 is raised.
                    CSQLManager.MakeParm(ref oDataSet, "PREQUALIFICATION_REF_NO", CEnumerator.DBManager.DataTypes.DBSTRING, oUpdateVendorPrequalificationInfo.vendorPrequalificationHeader.PREQUALIFICATION_REF_NO, CEnumerator.DBManager.DBOperators.DBEquals);
                    // DBNotEquals on the prequalification's own ID keeps it from matching itself.
                    // Without it, resubmitting an unchanged reference number would always count as
                    // a duplicate.
                    CSQLManager.MakeParm(ref oDataSet, "PREQUALIFICATION_ID", CEnumerator.DBManager.DataTypes.DBINT, oUpdateVendorPrequalificationInfo.vendorPrequalificationHeader.PREQUALIFICATION_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.DBNotEquals);
                    CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.DBINT, _OrderID.ToString(), CEnumerator.DBManager.DBOperators.DBEquals);

                    // A reference number clash returns at once, so any later due-date or vendor
                    // problems are not reported.
                    if (oDBManager.GetRowCount("VENDOR_PREQUALIFICATION_HDR", "PREQUALIFICATION_REF_NO", oDataSet) > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, 31), "", -1, -1, "", 1, null, CEnumerator.MessageType.Fatal);
                        return oRC;
                    }

                    #endregion

                    #region Validate submission due date

                    // Both sides go through Convert.ToDateTime, and GetDate is asked for date
                    // accuracy. A due date earlier than the current date fails, while a due date
                    // of today passes.
                    if (Convert.ToDateTime(oUpdateVendorPrequalificationInfo.vendorPrequalificationHeader.SUBMISSION_DUE_DATE) < Convert.ToDateTime(oTools.GetDate(CEnumerator.TimeAccuracy.Date)))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, 53, sInputList), "", -1, -1, "", 1, null, CEnumerator.MessageType.Fatal);
                        isValidationCompleted = false;
                    }

                    #endregion
                }

                #endregion


                #region Validate Vendors

                if (oUpdateVendorPrequalificationInfo.vendorPrequalificationDetails != null && oUpdateVendorPrequalificationInfo.vendorPrequalificationDetails.Count > 0)
                {
                    // Only detail rows marked PrequalifyingVendorAdded are validated. Rows with
                    // other operation IDs, such as deletions, are not checked here.
                    oQualifiedVendorPrequalificationDetails = (from e in oUpdateVendorPrequalificationInfo.vendorPrequalificationDetails where e.OPERATION_ID == (int)CEnumerator.VendorManagement.OperationID.PrequalifyingVendorAdded select e).ToList();

                    if (oQualifiedVendorPrequalificationDetails != null && oQualifiedVendorPrequalificationDetails.Count > 0)
                    {
                        // Vendors are checked in list order. The first added vendor with no ID, or
                        // one that is not a vendor in ORIGIN, ends the method, so later vendors
                        // are not checked.
                        for (int i = 0; i < oQualifiedVendorPrequalificationDetails.Count; i++)
                        {

                            if (oQualifiedVendorPrequalificationDetails[i].VENDOR_ID != null)
                            {
                                // Start: To validate whether the VENDOR_ID exists in the ORIGIN table 

                                // Create the parameters
                                oDataSet = new DataSet();
                                // The vendor must exist in ORIGIN with the vendor origin type, as CreatePrequalificationDetails'
                                // check reads it (ManageOrigin writes vendors as type 1). An ORIGIN_ID of another origin type does not count.
                                CSQLManager.MakeParm(ref oDataSet, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.DBINT, oQualifiedVendorPrequalificationDetails[i].VENDOR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.DBEquals);
                                CSQLManager.MakeParm(ref oDataSet, "ORIGIN", CEnumerator.DBManager.DataTypes.DBINT, ((int)CEnumerator.Origin.VENDOR).ToString(), CEnumerator.DBManager.DBOperators.DBEquals);

                                // If Vendor does not exists, throw an error
                                if (oDBManager.GetRowCount("ORIGIN", "ORIGIN_ID", oDataSet) <= 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, 32), "", -1, -1, "", 1, null, CEnumerator.MessageType.Fatal);
                                    return oRC;
                                }

                                // End: To validate whether the VENDOR_ID exists in the ORIGIN table 
                            }
                            else // If VENDOR is blank, throw error
                            {
                                // An added row with no VENDOR_ID stops the method with message 49.
                                // Because of this, no null vendor ID reaches the duplicate or
                                // prequalified-vendor checks.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, 49), "", -1, -1, "", 1, null, CEnumerator.MessageType.Fatal);
                                return oRC;
                            }
                        }

                        #region Validate Duplicate Vendors

                        // Validating the passed vendor list have duplicate vendors
                        if (oUpdateVendorPrequalificationInfo.vendorPrequalificationDetails.Where(x => x.OPERATION_ID == (int)CEnumerator.VendorManagement.OperationID.PrequalifyingVendorAdded).Count() != oUpdateVendorPrequalificationInfo.vendorPrequalificationDetails.Where(x => x.OPERATION_ID == (int)CEnumerator.VendorManagement.OperationID.PrequalifyingVendorAdded).Select(x => x.VENDOR_ID).
                            Distinct().Count())
                        {
                            // If duplicate vendor exists, throw an error
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, 27), "", -1, -1, "", 1, null, CEnumerator.MessageType.Fatal);
                            // Duplicates are found by comparing the count of added rows with the
                            // count of their distinct vendor IDs. For example, added vendors 7, 9,
                            // 7 give 3 against 2 and raise message 27. This only clears the flag,
                            // so the prequalified-vendor check still runs.
                            isValidationCompleted = false;
                        }

                        #endregion

                        #region Validate Already Prequalified Vendors

                        // Check the added vendors
                        if (oUpdateVendorPrequalificationInfo.vendorPrequalificationDetails.Any(x => x.OPERATION_ID == (int)CEnumerator.VendorManagement.OperationID.PrequalifyingVendorAdded))
                        {
                            // The list is the added vendor IDs minus any vendor ID that also
                            // appears in a deleted row, joined with commas. Except also removes
                            // repeats. For example, added 7, 9, 12, 7 with deleted 9 gives "7,12".
                            // If every added vendor is also deleted, the string is empty and the
                            // database check is skipped.
                            vendorIDs = string.Empty;

                            // Add all the added Vendor Ids that are not deleted
                            vendorIDs = string.Join(",", oUpdateVendorPrequalificationInfo.vendorPrequalificationDetails.Where(x => x.OPERATION_ID == (int)CEnumerator.VendorManagement.OperationID.PrequalifyingVendorAdded).
                                        Select(x => x.VENDOR_ID).ToList().Except(oUpdateVendorPrequalificationInfo.vendorPrequalificationDetails.Where(x => x.OPERATION_ID == (int)CEnumerator.VendorManagement.OperationID.PrequalifyingVendorDeleted).Select(x => x.VENDOR_ID).ToList()).ToArray());

                            // Validate if there are any vendors to check
                            if (vendorIDs.Length > 0)
                            {
                                // Create the DB Manager
                                oDBManager = new CDBManager(ref moBaton);
                                // Initialize the tools
                                oTools = new CTools(ref moBaton);


                                // Create the new dataset
                                oChkDataSet = new DataSet();

                                // Initialize the input list
                                _inputList = new List<string>();
                                // The first value is the whole comma-separated vendor list as one
                                // string, and the second is the prequalification ID.
                                _inputList.Add(vendorIDs);
                                _inputList.Add(oUpdateVendorPrequalificationInfo.vendorPrequalificationHeader.PREQUALIFICATION_ID.ToString());

                                // Get the query for input validation
                                sQuery = CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, (int)CEnumerator.VendorManagement.SQLBank.VALIDATE_PREQUALIFIED_VENDORS, _inputList);

                                // Create SQL Object
                                _args = new List<SQL>();
                                // Here the values are passed to GetSQL when the query text is
                                // built, and the SQL object carries no Parameter list.
                                _args.Add(new SQL() { Query = sQuery });

                                // Create new dataset
                                oChkDataSet = new DataSet();
                                // Fetch the vendors
                                oChkDataSet = oDBManager.GetData(_args);
                                // Check if dataset is not empty and it has atleast one row
                                if (oChkDataSet != null && oChkDataSet.Tables.Count > 0 && oChkDataSet.Tables[0].Rows.Count > 0)
                                {
                                    // Vendor Exists.. Cannot proceed further. Throw error
                                    if (!oChkDataSet.Tables[0].Rows[0]["COUNT"].ToString().Equals("0"))
                                    {
                                        // Any COUNT value other than "0" in the first row, such as
                                        // "2", raises message 39. An empty result or an empty
                                        // table raises nothing.
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, 39), "", -1, -1, "", 1, null, CEnumerator.MessageType.Fatal);
                                        isValidationCompleted = false;
                                    }
                                }
                            }
                        }

                        #endregion
                    }
                }

                #endregion
                // Everything went well since we reached here
                // So mark the return code as success
                // Check if the validate flag is set to false
                if (isValidationCompleted)
                    oRC = CEnumerator.ReturnCode.Success;
            }
            catch (Exception e)
            {
                // The exception text is passed as the argument of message 1. oRC is still Failure,
                // because Success is set only as the try block's last statement.
                sInputList = new List<string>();
                sInputList.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, 1, sInputList), "", -1, -1, "", 1, null, CEnumerator.MessageType.Fatal);
            }
            finally
            {
                // Runs on every exit path, including the early returns, so every Enter diagnosis
                // has a matching Leave.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Leave);
                oDiagnostics = null;

                oDBManager = null;

                sInputList = null;

                oUtility = null;
            }
            // Reached after a completed try or after the catch. Early returns inside the try never
            // get here.
            return oRC;
        }
    }
}
