/*
 * Validates and writes a part's source-vendor rows and records its part orders, with each path
 * picking entries from the part's detail lists by an OPERATION_ID value. AddPartSourceVendor and
 * DeletePartSourceVendor each call their validator first and build SQL only when it returns
 * GSSSuccess. Every generated statement goes into one list, which is handed to a single
 * DBMgr.ExecuteSQL call. A LogOperation entry is written only after that call succeeds. Problems
 * are reported by adding messages to moBaton.Messages and returning GSSFailure, and every method
 * pairs a WrenchDiagnosis entry call with an Exit call in its finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using PelvaNix;
using Wrench_MessageBank;
using Wrench_DataContract.Part;
using Wrench_DataContract.Utilities;
using Wrench_Radar;

namespace PelvaNix
{
    public partial class CPart
    {
        /*
        ' Includes CPart Purpose, Syntax, Constructor, Public methods.
        ' Also includes functionality that is common for part master process and part italian process for accessories, extra charges, other attributes, part  vendor, documents, Process Plan, assembly procedure and hso and sop.
        ' In case of changing any thing in this file, check and update other co-related files.
        '*/
        ///  <PURPOSE>
        ///  public methods for all part operation.
        ///  Accessories
        ///  EFC
        ///  PartVendor
        ///  PartDoc
        ///  PartProcess
        ///  ProcessPlans
        ///  HSOs AND SOPS 
        ///  </PURPOSE>
        ///  <SYNTAX>
        ///  Private methods 
        ///  AddPartSourceVendor(Part)
        ///  ValidateAddPartSourceVendorDetails(Part)
        ///  
        ///  DeletePartSourceVendor(Part)
        ///  ValidateDeletePartSourceVendor(Part)
        ///  
        ///  AddPartOrders(Part)
        ///  
        ///  </SYNTAX>

        #region "CPart"

        #region "ValidateAddPartSourceVendorDetails"
        /*
        '<SUMMARY>
        '   Validates part source vendor details.
        '</SUMMARY>
        */
        private CEnumerator.ReturnCode ValidateAddPartSourceVendorDetails(Part oPart)
        {
            // Each helper receives moBaton by reference, and validation results are added to that
            // object's Messages collection, which the caller can read afterwards.
            CDiagnostics Diag;
            Diag = new CDiagnostics(ref moBaton);
            CTools Tools;
            CDBManager DBMgr;
            List<string> lstMessageParameters;
            CEnumerator.ReturnCode eReturnCode;
            CMessages oMessages;
            DataSet dsData;
            List<string> oParmList;
            List<PartSourceVendorDetails> oAddPartSourceVendorDetails;
            bool bFlag;
            string strSQL;
            string strVendorIds;
            int iPID;
            Tools = new CTools(ref moBaton);

            DBMgr = new CDBManager(ref moBaton);
            // The return code starts as failure and is set to success only at the very end, so an
            // exception or any cleared check leaves GSSFailure.
            eReturnCode = CEnumerator.ReturnCode.GSSFailure;
            dsData = null;
            lstMessageParameters = null;
            oParmList = null;
            oAddPartSourceVendorDetails = null;
            // bFlag collects the outcome of all checks. A failing check clears it, but the later
            // checks still run, so one call can report several messages together.
            bFlag = true;
            strSQL = string.Empty;
            strVendorIds = string.Empty;
            iPID = -1;
            try
            {
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WrenchClient);

                // Only entries whose OPERATION_ID is 14 are validated, and AddPartSourceVendor
                // filters with the same predicate, so both methods work on the same set.
                oAddPartSourceVendorDetails = oPart.PartSourceVendorDetails.Where(a => a.OPERATION_ID == 14).ToList();


                //1. API Checks
                if (oPart == null || oAddPartSourceVendorDetails.Count < 0)
                {
                    //ValidateAddPartSourceVendorDetails.MSG0002': 'Null parameter.',
                    oMessages = moBaton.Messages;
                    oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PARTI, 2, null, 1));
                }
                else
                {
                    // PART_ID is nullable (it is read with .Value below). Casting a null value
                    // throws InvalidOperationException, which the catch block reports as message
                    // 1.
                    iPID = (int)oPart.PartInfo.PART_ID;
                    // Builds a comma-separated list of distinct vendor ids. For example, vendors
                    // 7, 9 and 7 give "7,9". The list is reused both as the SQL parameter and
                    // inside the DataTable IN filter.
                    strVendorIds = string.Join(",", oAddPartSourceVendorDetails.Select(a => a.VENDOR_ID).Distinct());
                    //2. Unique Records Check
                    if (oAddPartSourceVendorDetails.Select(a => a.VENDOR_ID).Distinct().Count() != oAddPartSourceVendorDetails.Count)
                    {
                        //ValidateAddPartSourceVendorDetails.InternalMSG0010': 'Duplicate records not allowed.',
                        bFlag = false;
                        // For vendors 7, 9 and 7, the distinct count is 2 and the entry count is
                        // 3, so message 75 is added and bFlag is cleared.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PARTI, 75, null, 1));
                    }

                    //3. Valid Vendor Cehcks
                    oParmList = new List<string>();
                    // Template 16 of the PARTI module takes the vendor id list as its only
                    // positional parameter.
                    oParmList.Add(strVendorIds);
                    strSQL = CSQLManager.GetSQL(CEnumerator.Modules.PARTI, 16, oParmList);
                    dsData = DBMgr.GetData(strSQL, false);
                    // The first table must contain exactly one row per submitted entry, and a null
                    // result also fails. Because the list holds distinct ids, a duplicate also
                    // fails here: with "7,9" the query returns at most 2 rows against 3 entries,
                    // so message 3 is added as well as message 75.
                    if (dsData == null || (dsData != null && dsData.Tables.Count > 0 && dsData.Tables[0].Rows.Count != oAddPartSourceVendorDetails.Count))
                    {
                        bFlag = false;
                        lstMessageParameters = new List<string>();
                        lstMessageParameters.Add("Vendor");
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PARTI, 3, null, 1));
                        //ValidateAddPartSourceVendorDetails.MSG0011': 'Invalid {0}.'
                    }

                    //4. Duplicate Records check
                    if (!(oPart.PartInfo.OPERATION_ID == 1))
                    {
                        // Get modfiable records from db
                        dsData = new DataSet();
                        // This check runs only when PartInfo.OPERATION_ID is not 1. It fetches the
                        // part's existing vendor rows using template 24, keyed by PART_ID.
                        oParmList = new List<string>();
                        oParmList.Add(oPart.PartInfo.PART_ID.Value.ToString());
                        strSQL = CSQLManager.GetSQL(CEnumerator.Modules.PARTI, 24, oParmList);
                        dsData = DBMgr.GetData(strSQL, false);
                        //invalid record (tempered record)
                        if (dsData == null || (dsData != null && dsData.Tables.Count > 0 && (dsData.Tables[0].Select("VENDOR_ID IN(" + strVendorIds + ")").Length > 0)))
                        {
                            // DataTable.Select evaluates a filter such as "VENDOR_ID IN(7,9)"
                            // against the fetched rows. Any match means a vendor is already stored
                            // for this part, and a null result also fails.
                            bFlag = false;
                            //"Vendor already added for this part." 
                            //"Part-Vendor details are already updated. Please refresh the screen"
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PARTI, 77, null, 1));
                        }
                    }


                }


                //Returns
                if (bFlag)
                {
                    //'Successful
                    eReturnCode = CEnumerator.ReturnCode.GSSSuccess;

                }
            }
            catch (Exception objException)
            {
                // The full exception text becomes the {0} argument of message 1. Because
                // eReturnCode was never changed, the method still returns GSSFailure.
                lstMessageParameters = new List<string>();
                lstMessageParameters.Add(objException.ToString());
                //'ValidateAddPartSourceVendorDetails.MSG0001': 'Error occurred while executing {0}.'
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PARTI, 1, lstMessageParameters, 1));
            }
            finally
            {
                // The Exit diagnosis runs on every path, including after an exception has been
                // turned into a message.
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                Diag = null;
                lstMessageParameters = null;
                Tools = null;
                DBMgr = null;
            }
            return eReturnCode;
        }
        #endregion

        #region "AddPartSourceVendor"
        /*
        '<SUMMARY>
        'The AddPartSourceVendor 
        '</SUMMARY>
        '<PURPOSE>
        'To insert those vendor codes that were sources for a particular part for a particular  
        'operation in PART_SOURCE_VENDOR_DETAILS.
        '</PURPOSE>
        '<PARAMETERS>
        '   <NAME></NAME>    <TYPE>TYPE</TYPE>   <PURPOSE> PURPOSE == SUCESS/FAIURE</PURPOSE> <OUT/ IN></OUT>
        '   <NAME></NAME>    <TYPE>TYPE</TYPE>   <PURPOSE> PURPOSE == SUCESS/FAIURE</PURPOSE> <OUT/ IN></OUT> 
        '   <NAME></NAME>    <TYPE>TYPE</TYPE>   <PURPOSE> PURPOSE == SUCESS/FAIURE</PURPOSE> <OUT/ IN></OUT>
        '  <RETURNS>Success / Failure</RETURNS>
        '</PARAMETERS>
        */
        private CEnumerator.ReturnCode AddPartSourceVendor(Part oPart)
        {
            CDiagnostics Diag;
            Diag = new CDiagnostics(ref moBaton);
            CTools Tools;
            Tools = new CTools(ref moBaton);
            CDBManager DBMgr;
            DBMgr = new CDBManager(ref moBaton);
            ProcessDetail stPartDetail;
            stPartDetail = new ProcessDetail();
            
            CEnumerator.ReturnCode eReturnCode;
            // This stays GSSFailure when validation fails, so the caller finds the reasons in
            // moBaton.Messages rather than in an exception.
            eReturnCode = CEnumerator.ReturnCode.GSSFailure;

            DataSet dsParms;
            DataSet dsData;
            dsParms = new DataSet();
            dsData = new DataSet();

            List<string> oParmList;
            List<string> oSQL;
            string sPartNo;
            int iPID;

            oParmList = new List<string>();
            oSQL = new List<string>();

            sPartNo = string.Empty;
            iPID = -1;


            try
            {
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WrenchClient);

                //don't proceed if API Checks give negative results
                if (ValidateAddPartSourceVendorDetails(oPart) == CEnumerator.ReturnCode.GSSSuccess)
                {
                    // This line is reached only after ValidateAddPartSourceVendorDetails has
                    // returned GSSSuccess. The list is filtered again with the same OPERATION_ID
                    // 14 predicate, so exactly the validated entries are inserted.
                    iPID = (int)oPart.PartInfo.PART_ID;

                    //for add
                    List<PartSourceVendorDetails> oAddPartSourceVendorDetails = oPart.PartSourceVendorDetails.Where(a => a.OPERATION_ID == 14).ToList();


                    //Add Source Vendors
                    for (int i = 0; i < oAddPartSourceVendorDetails.Count; ++i)
                    {
                        // dsParms is cleared before each vendor, so each generated statement is
                        // built only from that vendor's PART_ID, VENDOR_ID, PRIORITY and
                        // VENDOR_REMARKS parameters.
                        dsParms = null;
                        CSQLManager.MakeParm(ref dsParms, "PART_ID", CEnumerator.DBManager.DataTypes.DMNumber, iPID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref dsParms, "VENDOR_ID", CEnumerator.DBManager.DataTypes.DMNumber, oAddPartSourceVendorDetails[i].VENDOR_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref dsParms, "PRIORITY", CEnumerator.DBManager.DataTypes.DMNumber, oAddPartSourceVendorDetails[i].PRIORITY.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        // ToString is called on REMARKS, so each entry needs a non-null REMARKS
                        // value. A null value throws, and the catch block rethrows it.
                        CSQLManager.MakeParm(ref dsParms, "VENDOR_REMARKS", CEnumerator.DBManager.DataTypes.DMString, oAddPartSourceVendorDetails[i].REMARKS.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        // Produces one statement for the PART_SOURCE_VENDOR_DETAILS table per
                        // vendor. Statements are only collected here; nothing runs until
                        // ExecuteSQL.
                        oSQL.Add(CSQLManager.GetSQL("PART_SOURCE_VENDOR_DETAILS", dsParms));
                    }
                    // All inserts go through one ExecuteSQL call. If it fails, COMMON message 26
                    // is added and the method returns GSSFailure straight away, and the finally
                    // block still runs.
                    if (DBMgr.ExecuteSQL(oSQL) != CEnumerator.ReturnCode.GSSSuccess)
                    {
                        //AddPartSourceVendor.MSG0007': 'Error occurred while updating {0}.'
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 26, null, 1));
                        return eReturnCode;
                    }

                    //Log Info
                    LogOperation(CEnumerator.Part.LogOperations.Updated_Part, iPID, 0, "Part Source Vendor Updated.");

                    //Return Success
                    eReturnCode = CEnumerator.ReturnCode.GSSSuccess;
                }
            }
            catch (Exception ex)
            {
                // Rethrowing as a new Exception keeps only the message text. Callers see a plain
                // Exception without the original type, inner exception or stack trace.
                throw new Exception(ex.Message);
            }
            finally
            {
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                Diag = null;
                sPartNo = string.Empty;

                DBMgr = null;

            }
            return eReturnCode;
        }
        #endregion

        #region "DeletePartSourceVendor"
        /*
        '<SUMMARY>
        'Remove Vendor code that was source for the part.
        'Removes code from PART_source_vendor_details
        '</SUMMARY>
        '<PURPOSE>
        'Part source vendor code Remove.
        '</PURPOSE>
        '<PARAMETERS>
        '   <NAME></NAME>    <TYPE>TYPE</TYPE>   <PURPOSE> PURPOSE == SUCESS/FAIURE</PURPOSE> <OUT/ IN></OUT>
        '   <NAME></NAME>    <TYPE>TYPE</TYPE>   <PURPOSE> PURPOSE == SUCESS/FAIURE</PURPOSE> <OUT/ IN></OUT> 
        '   <NAME></NAME>    <TYPE>TYPE</TYPE>   <PURPOSE> PURPOSE == SUCESS/FAIURE</PURPOSE> <OUT/ IN></OUT>
        '  <RETURNS>Success / Failure</RETURNS>
        '</PARAMETERS>
        */
        private CEnumerator.ReturnCode DeletePartSourceVendor(Part oPart)
        {
            CDiagnostics Diag;
            Diag = new CDiagnostics(ref moBaton);
            CTools Tools;
            Tools = new CTools(ref moBaton);
            CDBManager DBMgr;
            DBMgr = new CDBManager(ref moBaton);
            ProcessDetail stPartDetail;
            stPartDetail = new ProcessDetail();

            CEnumerator.ReturnCode eReturnCode;
            eReturnCode = CEnumerator.ReturnCode.GSSFailure;

            DataSet dsParms;
            DataSet dsData;
            dsParms = new DataSet();
            dsData = new DataSet();

            List<string> oParmList;
            List<string> oSQL;
            string sPartNo;
            int iPID;


            oParmList = new List<string>();
            oSQL = new List<string>();

            List<PartSourceVendorDetails> oDeletePartSourceVendorDetails;

            sPartNo = string.Empty;
            iPID = -1;


            try
            {
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WrenchClient);

                //don't proceed if API Checks give negative results
                if (ValidateDeletePartSourceVendor(oPart) == CEnumerator.ReturnCode.GSSSuccess)
                {
                    iPID = (int)oPart.PartInfo.PART_ID;
                    // Uses the same OPERATION_ID 15 predicate as the validator, so the rows
                    // removed are the ones that were checked.
                    oDeletePartSourceVendorDetails = oPart.PartSourceVendorDetails.Where(a => a.OPERATION_ID == 15).ToList();


                    //Remove Source Vendors
                    for (int i = 0; i < oDeletePartSourceVendorDetails.Count; ++i)
                    {
                        // A fresh positional list is built for each vendor: PART_ID first, then
                        // VENDOR_ID. Template 2007 of the PARTI module relies on that order.
                        oParmList = new List<string>();
                        oParmList.Add(iPID.ToString());
                        oParmList.Add(oDeletePartSourceVendorDetails[i].VENDOR_ID.ToString());
                        oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PARTI, 2007, oParmList));
                    }
                    // As in the add path, all deletes are sent in one ExecuteSQL call. A failure
                    // adds COMMON message 26 and returns GSSFailure without writing a log entry.
                    if (DBMgr.ExecuteSQL(oSQL) != CEnumerator.ReturnCode.GSSSuccess)
                    {
                        //DeletePartSourceVendor.MSG0007': 'Error occurred while updating {0}.'
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 26, null, 1));
                        return eReturnCode;
                    }

                    //Log Info
                    LogOperation(CEnumerator.Part.LogOperations.Updated_Part, iPID, 0, "Part source vendor removed");

                    //Return Success
                    eReturnCode = CEnumerator.ReturnCode.GSSSuccess;
                }
            }
            catch (Exception ex)
            {
                // Only the message text of the original exception is kept when it is passed on to
                // the caller.
                throw new Exception(ex.Message);
            }
            finally
            {
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                Diag = null;

                sPartNo = string.Empty;
                oParmList = null;
                oSQL = null;
                DBMgr = null;
                DBMgr = null;

            }
            return eReturnCode;
        }
        #endregion

        #region "ValidateDeletePartSourceVendor"
        /*
        '<SUMMARY>
        '   Validates delete part source vendor.
        '</SUMMARY>
        */
        private CEnumerator.ReturnCode ValidateDeletePartSourceVendor(Part oPart)
        {
            CDiagnostics Diag;
            Diag = new CDiagnostics(ref moBaton);
            CTools Tools;
            Tools = new CTools(ref moBaton);
            CDBManager DBMgr;
            DBMgr = new CDBManager(ref moBaton);
            ProcessDetail objProcessDetail;
            objProcessDetail = new ProcessDetail();

            CEnumerator.ReturnCode eReturnCode;
            eReturnCode = CEnumerator.ReturnCode.GSSFailure;

            DataSet dsData;
            dsData = new DataSet();

            List<PartSourceVendorDetails> oDeletePartSourceVendorDetails;

            string sPartNo;
            int iPID;
            bool bFlag;


            sPartNo = string.Empty;
            iPID = -1;
            bFlag = true;


            try
            {
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WrenchClient);

                // The part id is cast here, before any check. A null PartInfo or PART_ID throws at
                // this point, and the catch block rethrows it.
                iPID = (int)oPart.PartInfo.PART_ID;
                // Picks the entries whose OPERATION_ID is 15, which DeletePartSourceVendor later
                // removes with the same filter.
                oDeletePartSourceVendorDetails = oPart.PartSourceVendorDetails.Where(a => a.OPERATION_ID == 15).ToList();

                //1. API Checks
                if (oPart == null || oDeletePartSourceVendorDetails.Count < 0)
                {
                    //ValidateDeletePartSourceVendor.MSG0002': 'Null parameter.',
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PARTI, 2, null, 1));
                }

                // Each entry to be deleted is checked on its own, so a request with three vendors
                // makes three row-count queries.
                for (int i = 0; i < oDeletePartSourceVendorDetails.Count; ++i)
                {
                    //delete is not allowed if vendor is already part of operations
                    dsData = new DataSet();
                    // A new DataSet is created for each vendor, so every query filters only on
                    // this part's PART_ID and the current VENDOR_ID, both passed as equality
                    // parameters.
                    CSQLManager.MakeParm(ref dsData, "PART_ID", CEnumerator.DBManager.DataTypes.DMString, oPart.PartInfo.PART_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref dsData, "VENDOR_ID", CEnumerator.DBManager.DataTypes.DMString, oDeletePartSourceVendorDetails[i].VENDOR_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    // GetRowCount is called on PART_SOURCE_VENDOR_DETAILS with the VENDOR_ID
                    // column and the two equality filters. A count above zero adds message 80 for
                    // this vendor.
                    if (DBMgr.GetRowCount("PART_SOURCE_VENDOR_DETAILS", "VENDOR_ID", dsData) > 0)
                    {
                        //Deletion failed as already added for an operation
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PARTI,
                                                                    80,
                                                                    null,
                                                                    subId: 1));
                        // The loop carries on after a match, so each vendor that matches adds its
                        // own message 80 before the method returns failure.
                        bFlag = false;
                    }
                }

                //Returns
                if (bFlag)
                {
                    //'Successful
                    eReturnCode = CEnumerator.ReturnCode.GSSSuccess;

                }
            }
            catch (Exception ex)
            {
                // Unlike ValidateAddPartSourceVendorDetails, this validator rethrows exceptions
                // instead of adding message 1, so a database error reaches the caller as an
                // exception.
                throw new Exception(ex.Message);
            }
            finally
            {
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                Diag = null;

                sPartNo = string.Empty;
                DBMgr = null;

                dsData = null;
            }
            return eReturnCode;
        }
        #endregion

        #region "AddPartOrders"
        /*
        '<SUMMARY>
        'The purpose of AddPartOrders is to add the orders that have been made for a particular part.
        '</SUMMARY>
        '<PARAMETERS>
        '   <NAME></NAME>    <TYPE>TYPE</TYPE>   <PURPOSE> PURPOSE == SUCESS/FAIURE</PURPOSE> <OUT/ IN></OUT>
        '   <NAME></NAME>    <TYPE>TYPE</TYPE>   <PURPOSE> PURPOSE == SUCESS/FAIURE</PURPOSE> <OUT/ IN></OUT> 
        '   <NAME></NAME>    <TYPE>TYPE</TYPE>   <PURPOSE> PURPOSE == SUCESS/FAIURE</PURPOSE> <OUT/ IN></OUT>
        '  <RETURNS>Success / Failure</RETURNS>
        '</PARAMETERS>
        */
        private CEnumerator.ReturnCode AddPartOrders(Part oPart)
        {
            CDiagnostics Diag;
            Diag = new CDiagnostics(ref moBaton);
            CTools Tools;
            Tools = new CTools(ref moBaton);
            CDBManager DBMgr;
            DBMgr = new CDBManager(ref moBaton);
            ProcessDetail stPartDetail;
            stPartDetail = new ProcessDetail();

            CEnumerator.ReturnCode eReturnCode;
            eReturnCode = CEnumerator.ReturnCode.GSSFailure;

            DataSet dsParms;
            DataSet dsData;
            dsParms = new DataSet();
            dsData = new DataSet();

            List<string> oParmList;
            List<string> oSQL;
            string sPartNo;
            int iPID;

            oParmList = new List<string>();
            oSQL = new List<string>();

            List<PartOrders> oPartOrders;

            sPartNo = string.Empty;
            iPID = -1;


            try
            {
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WrenchClient);
                
                //for add
                oPartOrders = oPart.PartOrders.Where(a => a.OPERATION_ID == 20).ToList();

                dsParms = new DataSet();
                dsData = new DataSet();

                if (oPartOrders == null)
                {
                    //AddPartOrders.MSG0002': 'Null parameter.',
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PARTI, 2, null, 1));
                }
                else
                {
                    // The part id is read only in this branch. An empty order list still reaches
                    // ExecuteSQL with no statements and then writes the log entry.
                    iPID = (int)oPart.PartInfo.PART_ID;
                    for (int i = 0; i < oPartOrders.Count; ++i)
                    {
                        //Add Order Id
                        dsParms = new DataSet();
                        // Each order row carries the part id, the part's INT_REV_NO and the
                        // ORDER_ID. Every row in one call shares the same revision number taken
                        // from PartInfo.
                        CSQLManager.MakeParm(ref dsParms, "PART_ID", CEnumerator.DBManager.DataTypes.DMNumber, iPID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref dsParms, "INT_REV_NO", CEnumerator.DBManager.DataTypes.DMNumber, oPart.PartInfo.INT_REV_NO.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref dsParms, "ORDER_ID", CEnumerator.DBManager.DataTypes.DMNumber, oPartOrders[i].ORDER_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        // Produces one statement for the PART_ORDER table per order, and the whole
                        // list runs together below.
                        oSQL.Add(CSQLManager.GetSQL("PART_ORDER", dsParms));

                    }

                    // All order statements go through one ExecuteSQL call. A failure adds COMMON
                    // message 26 and returns GSSFailure before any logging.
                    if (DBMgr.ExecuteSQL(oSQL) != CEnumerator.ReturnCode.GSSSuccess)
                    {
                        //AddPartOrders.MSG0007': 'Error occurred while updating {0}.'
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 26, null, 1));
                        return eReturnCode;
                    }

                    //Log Info
                    LogOperation(CEnumerator.Part.LogOperations.Updated_Part, iPID, 0, "Part Order Updated");

                    //Return Success
                    eReturnCode = CEnumerator.ReturnCode.GSSSuccess;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are passed on as a new Exception holding only the message, so callers
                // lose the original type and stack trace.
                throw new Exception(ex.Message);
            }
            finally
            {
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                Diag = null;
                sPartNo = string.Empty;

                DBMgr = null;

            }
            return eReturnCode;
        }
        #endregion 
        #endregion
    }
}
