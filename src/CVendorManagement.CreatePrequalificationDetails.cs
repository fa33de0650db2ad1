/*
 * Validates and then creates a vendor prequalification, which is a header row plus one detail row
 * per vendor. ValidateCreatePrequalificationDetails checks the request against the database and
 * security: the order, the template and its standard file, a duplicate reference number, and that
 * each vendor exists. It records every problem as a warning in moBaton.Messages.
 * CreatePrequalificationDetails calls that validation first, then builds insert statements through
 * CSQLManager and passes them all to a single ExecuteSQL call. Only after that call succeeds does
 * it write the new ID back into the header, log the creation and update the number generator. Both
 * methods report the outcome through a ReturnCode, and the detail sits in the shared moBaton
 * message list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using Wrench_DataContract.VendorManagement;
using Wrench_Utilities;
using Wrench_FileManager;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using System.Linq;
using Newtonsoft.Json;

namespace PelvaNix
{
    /// <summary>
    /// Class is used to have Vendor management Module Specific functionality.
    /// </summary>
    public partial class CVendorManagement
    {

        /// <summary>
        /// Validates the details prior to CreatePrequalificationDetails
        /// </summary>
        /// <param name="oCreateVendorPrequalificationInfo"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode ValidateCreatePrequalificationDetails(Wrench_DataContract.VendorManagement.VendorPrequalificationInfo oCreateVendorPrequalificationInfo)
        {
            // Stays FAILED unless the final blnValid check passes, so every early jump to
            // ExitFunction and every caught exception returns FAILED.
            CEnumerator.ReturnCode oStatus = CEnumerator.ReturnCode.FAILED;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);


            try
            {
                // Paired with the FunctionEnd call in finally, which runs even when a goto leaves
                // the try block.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionStart);

                CDBManager oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);

                DataSet oDataSet;
                DataSetMapper oDataSetMapper = new DataSetMapper();
                // Collects soft failures (past due date, duplicate vendors) that let later checks
                // keep adding warnings. Hard failures jump straight to ExitFunction instead.
                Boolean blnValid = true;
                string sqlText = string.Empty;
                List<string> arrParams = null;
                CUtility oUtility = new CUtility(ref moBaton);

                if (oCreateVendorPrequalificationInfo == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MANAGEMENT, (int)CEnumerator.VendorManagement.Messages.OBJECTS_NULL, null, 0), "", -1, -1, "", 1, null, CEnumerator.MessageType.Warning, null);
                  
                    goto ExitFunction;
                }

                // Defaults a missing OPERATION_ID to 0, so that field is never null when
                // ValidateInputData checks the header.
                if (oCreateVendorPrequalificationInfo.vendorPrequalificationHeader.OPERATION_ID == null)
                {
                    oCreateVendorPrequalificationInfo.vendorPrequalificationHeader.OPERATION_ID = 0;
                }

                // A FAILED result exits without this method adding a message of its own.
                CEnumerator.ReturnCode createVendorHeader = oUtility.ValidateInputData(oCreateVendorPrequalificationInfo.vendorPrequalificationHeader);
                if (createVendorHeader == CEnumerator.ReturnCode.FAILED)
                {
                    goto ExitFunction;
                }


                oDataSet = new DataSet();
                // ORDER_ID.Value is read directly. If it has no value, it throws, and the catch
                // block reports a general exception rather than an invalid ID.
                CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.NUMBER, oCreateVendorPrequalificationInfo.vendorPrequalificationHeader.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);
                // The order must already exist in ORDER_MASTER. A row count of zero gives the
                // Orders module's INVALID_ID warning.
                if (oDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", oDataSet) <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDERS, (int)CEnumerator.Orders.Messages.INVALID_ID, null, 0), "", -1, -1, "", 1, null, CEnumerator.MessageType.Warning, null);
                    
                    goto ExitFunction;
                }

                // Define Security Handle
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Access is checked against the order ID for the create-prequalification right of
                // the logged-in user. Any answer other than ALLOW exits with FAILED and no message
                // is added here.
                if (oSecurity.CheckSecurity<CEnumerator.VendorManagement.Security>(CEnumerator.Objects.VENDOR_MANAGEMENT, oCreateVendorPrequalificationInfo.vendorPrequalificationHeader.ORDER_ID.Value, CEnumerator.VendorManagement.Security.CREATE_VENDOR_PREQUALIFICATION, moBaton.msLoginName) != CEnumerator.SecurityAccess.ALLOW)
                {
                    goto ExitFunction;
                }
               

                // Each lookup builds its filter parameters in a new DataSet, separate from the
                // earlier query's parameters.
                oDataSet = new DataSet();

                CSQLManager.MakeParm(ref oDataSet, "TEMPLATE_ID", CEnumerator.DBManager.DataTypes.NUMBER, oCreateVendorPrequalificationInfo.vendorPrequalificationHeader.TEMPLATE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);
                CSQLManager.MakeParm(ref oDataSet, "TEMPLATE_OBJECT_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, ((int)(CEnumerator.Objects.VENDOR_MANAGEMENT)).ToString(), CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);
                // The template must exist and be registered for the vendor management object type.
                // A template belonging to another object type counts as missing.
                if (oDBManager.GetRowCount("TEMPLATE_HEADER", "TEMPLATE_ID", oDataSet) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MANAGEMENT, (int)CEnumerator.VendorManagement.Messages.TEMPLATE_NOT_EXIST, null, 0), "", -1, -1, "", 1, null, CEnumerator.MessageType.Warning, null);
                    goto ExitFunction;

                }

                oDataSet = new DataSet();

                CSQLManager.MakeParm(ref oDataSet, "TEMPLATE_ID", CEnumerator.DBManager.DataTypes.NUMBER, oCreateVendorPrequalificationInfo.vendorPrequalificationHeader.TEMPLATE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);
                CSQLManager.MakeParm(ref oDataSet, "TEMPLATE_OBJECT_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, ((int)(CEnumerator.Objects.VENDOR_MANAGEMENT)).ToString(), CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);

                // Uses the same filter as the template check; only the column passed to
                // GetRowCount differs. A result below 1 is reported as the template's standard
                // file not having been uploaded.
                if (oDBManager.GetRowCount("TEMPLATE_HEADER", "FILE_ID", oDataSet) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MANAGEMENT, (int)CEnumerator.VendorManagement.Messages.TEMPLATE_STANDARD_FILE_NOT_UPLOADED, null, 0), "", -1, -1, "", 1, null, CEnumerator.MessageType.Warning, null);
                    goto ExitFunction;

                }


                oDataSet = new DataSet();
                // The reference number only has to be unique within this order. The same number
                // under a different ORDER_ID passes this check.
                CSQLManager.MakeParm(ref oDataSet, "PREQUALIFICATION_REF_NO", CEnumerator.DBManager.DataTypes.STRING, oCreateVendorPrequalificationInfo.vendorPrequalificationHeader.PREQUALIFICATION_REF_NO.ToString(), CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);
                CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.NUMBER, oCreateVendorPrequalificationInfo.vendorPrequalificationHeader.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);
                if (oDBManager.GetRowCount("VENDOR_PREQUALIFICATION_HDR", "PREQUALIFICATION_REF_NO", oDataSet) > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MANAGEMENT, (int)CEnumerator.VendorManagement.Messages.PREQUALIFICATION_NUMBER_ALREADY_EXIST, null, 0), "", -1, -1, "", 1, null, CEnumerator.MessageType.Warning, null);
                    goto ExitFunction;
                }

                // Compares the due date with the current time at minute accuracy. A due date with
                // no value converts to DateTime.MinValue and is reported as a past date. This
                // failure only clears blnValid, so the vendor checks below still run.
                if (Convert.ToDateTime(oCreateVendorPrequalificationInfo.vendorPrequalificationHeader.SUBMISSION_DUE_DATE) < Convert.ToDateTime(oTools.GetDate(CEnumerator.TimeAccuracy.MINUTE, false, CEnumerator.Utilities.CustomDateFormat.NONE)))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MANAGEMENT, (int)CEnumerator.VendorManagement.Messages.PAST_DATES_NOT_ALLOWED, arrParams, 0), "", -1, -1, "", 1, null, CEnumerator.MessageType.Warning, null);
                    blnValid = false;
                }


                // The vendor list is optional. A null or empty list skips every vendor check, and
                // the create step then inserts only the header.
                if (oCreateVendorPrequalificationInfo.vendorPrequalificationDetails != null && oCreateVendorPrequalificationInfo.vendorPrequalificationDetails.Count > 0)
                {
                    for (int i = 0; i < oCreateVendorPrequalificationInfo.vendorPrequalificationDetails.Count; i++)
                    {
                        // Each row needs a VENDOR_ID that exists in ORIGIN with the VENDOR origin
                        // type. The first missing or unknown vendor stops validation with
                        // VENDOR_NOT_EXIST.
                        if (oCreateVendorPrequalificationInfo.vendorPrequalificationDetails[i].VENDOR_ID.HasValue)
                        {
                            oDataSet = new DataSet();
                            CSQLManager.MakeParm(ref oDataSet, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.NUMBER, oCreateVendorPrequalificationInfo.vendorPrequalificationDetails[i].VENDOR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);
                            CSQLManager.MakeParm(ref oDataSet, "ORIGIN", CEnumerator.DBManager.DataTypes.NUMBER, ((int)CEnumerator.Origin.VENDOR).ToString(), CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);

                            if (oDBManager.GetRowCount("ORIGIN", "ORIGIN_ID", oDataSet) <= 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MANAGEMENT, (int)CEnumerator.VendorManagement.Messages.VENDOR_NOT_EXIST, null, 0), "", -1, -1, null, 1, null, CEnumerator.MessageType.Warning, null);

                                goto ExitFunction;
                            }
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MANAGEMENT, (int)CEnumerator.VendorManagement.Messages.VENDOR_NOT_EXIST, null, 0), "", -1, -1, null, 1, null, CEnumerator.MessageType.Warning, null);

                            goto ExitFunction;
                        }
                       
                    }

                    // Reached only after every row passed the existence check, so no null IDs are
                    // compared. For vendors 5, 7, 5, the count is 3 and the distinct count is 2,
                    // so a duplicate warning is added.
                    int vendorIdCount = oCreateVendorPrequalificationInfo.vendorPrequalificationDetails.Count;
                    int distinctvendorIdCount = oCreateVendorPrequalificationInfo.vendorPrequalificationDetails.Select(x => x.VENDOR_ID).Distinct().Count();

                    if (vendorIdCount != distinctvendorIdCount)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MANAGEMENT, (int)CEnumerator.VendorManagement.Messages.DUPLICATE_VENDOR_NOT_ALLOWED, null, 0), "", -1, -1, "", 1, null, CEnumerator.MessageType.Warning, null);
                        blnValid = false;

                    }

                }

                // SUCCESS requires that no hard check jumped out and that neither soft check
                // cleared the flag.
                if (blnValid)
                {
                    oStatus = CEnumerator.ReturnCode.SUCCESS;
                }



            }

            catch (Exception caughtException)
            {
                // The exception text becomes the message parameter. oStatus is left at FAILED.
                List<string> arrParams = new List<string>();
                arrParams.Add(caughtException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MANAGEMENT, (int)CEnumerator.VendorManagement.Messages.GENERAL_EXCEPTION, arrParams, 0), "", -1, -1, null, 1, null, CEnumerator.MessageType.Error, null);

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEnd);
                oDiagnostics = null;
            }
         ExitFunction:
            return oStatus;
        }



        /// <summary>
        /// Used to create a new Prequalification
        /// </summary>
        /// <param name="oCreateVendorPrequalificationInfo"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode CreatePrequalificationDetails(Wrench_DataContract.VendorManagement.VendorPrequalificationInfo oCreateVendorPrequalificationInfo)
        {
            // Stays FAILED on every path except a fully successful insert. It becomes
            // DB_COMPLETED_WITH_ERROR when the rows were written but the number generator update
            // failed.
            CEnumerator.ReturnCode oStatus = CEnumerator.ReturnCode.FAILED;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            List<string> arrParams = null;
            List<string> arrSQL = null;
            CTools oTools = null;
            // Both IDs hold -1 until GetNextId assigns them.
            int iPrequalificationID = -1;
            int iPrequalificationDtlID = -1;

            try
            {
                DataSet oDataSet;
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionStart);
                CDBManager oDBMgr = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                if (oCreateVendorPrequalificationInfo == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MANAGEMENT, (int)CEnumerator.VendorManagement.Messages.OBJECTS_NULL, null, 0), "", -1, -1, "", 1, null, CEnumerator.MessageType.Warning, null);

                    goto ExitFunction;
                }

                // All validation runs before any ID is requested or any SQL is built. A FAILED
                // result leaves the database untouched, and the warnings are already in
                // moBaton.Messages.
                if (ValidateCreatePrequalificationDetails(oCreateVendorPrequalificationInfo) == CEnumerator.ReturnCode.FAILED)
                {
                    goto ExitFunction;
                }


                // Collects every insert statement so that they are all sent to the database in one
                // ExecuteSQL call.
                arrSQL = new List<string>();


                // A single header ID is shared by the header row and every detail row.
                iPrequalificationID = GetNextId(CEnumerator.VendorManagement.Identifiers.PREQUALIFICATION_ID, 1);


                oDataSet = new DataSet();
                CSQLManager.MakeParm(ref oDataSet, "PREQUALIFICATION_ID", CEnumerator.DBManager.DataTypes.NUMBER, iPrequalificationID.ToString(), CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);
                CSQLManager.MakeParm(ref oDataSet, "PREQUALIFICATION_REF_NO", CEnumerator.DBManager.DataTypes.STRING, oCreateVendorPrequalificationInfo.vendorPrequalificationHeader.PREQUALIFICATION_REF_NO.ToString(), CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);
                // The description parameter is added only when it is non-null, so a missing
                // description leaves that column out of the header insert.
                if (oCreateVendorPrequalificationInfo.vendorPrequalificationHeader.PREQUALIFICATION_DESCR != null)
                {
                    CSQLManager.MakeParm(ref oDataSet, "PREQUALIFICATION_DESCR", CEnumerator.DBManager.DataTypes.STRING, oCreateVendorPrequalificationInfo.vendorPrequalificationHeader.PREQUALIFICATION_DESCR.ToString(), CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);

                }
                CSQLManager.MakeParm(ref oDataSet, "TEMPLATE_ID", CEnumerator.DBManager.DataTypes.NUMBER, oCreateVendorPrequalificationInfo.vendorPrequalificationHeader.TEMPLATE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);
                // The due date is passed as text. Validation already rejected a missing value, so
                // .Value is safe to read here.
                CSQLManager.MakeParm(ref oDataSet, "SUBMISSION_DUE_DATE", CEnumerator.DBManager.DataTypes.DATE, oCreateVendorPrequalificationInfo.vendorPrequalificationHeader.SUBMISSION_DUE_DATE.Value.ToString(), CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);
                CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.NUMBER, oCreateVendorPrequalificationInfo.vendorPrequalificationHeader.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);
                CSQLManager.MakeParm(ref oDataSet, "CREATED_BY", CEnumerator.DBManager.DataTypes.NUMBER, (this.moBaton.iUserId).ToString(), CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);
                CSQLManager.MakeParm(ref oDataSet, "CREATED_ON", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.MINUTE, false, CEnumerator.Utilities.CustomDateFormat.NONE), CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);
                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.NUMBER, this.moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);
                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.MINUTE, false, CEnumerator.Utilities.CustomDateFormat.NONE), CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);
                // A new prequalification always starts with the header status OPEN.
                CSQLManager.MakeParm(ref oDataSet, "STATUS", CEnumerator.DBManager.DataTypes.NUMBER, ((int)CEnumerator.VendorManagement.VENDOR_PREQUALIFICATION_STATUS.OPEN).ToString(), CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);

                // GetSQL only builds the statement text from the table name and parameters.
                // Nothing reaches the database until ExecuteSQL runs.
                arrSQL.Add(CSQLManager.GetSQL("VENDOR_PREQUALIFICATION_HDR", oDataSet));


                if (oCreateVendorPrequalificationInfo.vendorPrequalificationDetails != null && oCreateVendorPrequalificationInfo.vendorPrequalificationDetails.Count > 0)
                {
                    for (int i = 0; i < oCreateVendorPrequalificationInfo.vendorPrequalificationDetails.Count; i++)
                    {
                        // Each vendor gets its own detail ID. Its PREQUALIFICATION_ID column links
                        // it back to the header created above. For three vendors, this makes three
                        // GetNextId calls and three inserts.
                        iPrequalificationDtlID = GetNextId(CEnumerator.VendorManagement.Identifiers.PREQUALIFICATION_DTL_ID, 1);

                        oDataSet = new DataSet();
                        CSQLManager.MakeParm(ref oDataSet, "PREQUALIFICATION_DTL_ID", CEnumerator.DBManager.DataTypes.NUMBER, iPrequalificationDtlID.ToString(), CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);
                        CSQLManager.MakeParm(ref oDataSet, "PREQUALIFICATION_ID", CEnumerator.DBManager.DataTypes.NUMBER, iPrequalificationID.ToString(), CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);
                        CSQLManager.MakeParm(ref oDataSet, "VENDOR_ID", CEnumerator.DBManager.DataTypes.NUMBER, oCreateVendorPrequalificationInfo.vendorPrequalificationDetails[i].VENDOR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);
                        // Every detail row starts with the detail status OPEN, set independently
                        // of the header's status enum.
                        CSQLManager.MakeParm(ref oDataSet, "STATUS", CEnumerator.DBManager.DataTypes.NUMBER, ((int)CEnumerator.VendorManagement.VENDOR_PREQUALIFICATION_DTL_STATUS.OPEN).ToString(), CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);
                        CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.NUMBER, (this.moBaton.iUserId).ToString(), CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);
                        CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.MINUTE, false, CEnumerator.Utilities.CustomDateFormat.NONE), CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);

                        arrSQL.Add(CSQLManager.GetSQL("VENDOR_PREQUALIFICATION_DTL", oDataSet));

                    }
                }


                // The list already holds the header insert at this point, so this branch is
                // entered whenever the code gets this far.
                if (arrSQL.Count > 0)
                {
                    // If ExecuteSQL does not return SUCCESS, oStatus stays FAILED. The header then
                    // gets no ID, no log entry is written and the number generator is not touched.
                    if (oDBMgr.ExecuteSQL(arrSQL) == CEnumerator.ReturnCode.SUCCESS)
                    {
                        // Writes the new ID back into the caller's header object, so the caller
                        // can read it after a successful return.
                        oCreateVendorPrequalificationInfo.vendorPrequalificationHeader.PREQUALIFICATION_ID = iPrequalificationID;
                      

                        // The log entry is written only after ExecuteSQL succeeds, and includes
                        // the reference number in its text.
                        LogOperation(CEnumerator.VendorManagement.Operations.CREATE, iPrequalificationID, "Vendor prequalification '" + oCreateVendorPrequalificationInfo.vendorPrequalificationHeader.PREQUALIFICATION_REF_NO.ToString() + "' created successfully.", true);
                        // Update Status in Number Generator Table
                        CNumberGenerator oCNumberGenerator = new CNumberGenerator(ref moBaton);
                        // Updates the number generation status for this reference number under the
                        // vendor management object type, passing the new prequalification ID. The
                        // rows already exist by now, so a failure here returns
                        // DB_COMPLETED_WITH_ERROR rather than FAILED.
                        if (oCNumberGenerator.UpdateNumberGenerationStatus(oCreateVendorPrequalificationInfo.vendorPrequalificationHeader.PREQUALIFICATION_REF_NO, (int)CEnumerator.ObjectType.VENDOR_MANAGEMENT, iPrequalificationID, false) != CEnumerator.ReturnCode.SUCCESS)
                        {
                            oStatus = CEnumerator.ReturnCode.DB_COMPLETED_WITH_ERROR;
                            goto ExitFunction;
                        }

                        // Reached only when the inserts and the number generator update both
                        // succeeded.
                        oStatus = CEnumerator.ReturnCode.SUCCESS;
                    }
                }

            }
            catch (Exception caughtException)
            {
                // Reports the exception text as a general exception. oStatus keeps whatever value
                // it had before the exception was thrown.
                arrParams = new List<string>();
                arrParams.Add(caughtException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MANAGEMENT, (int)CEnumerator.VendorManagement.Messages.GENERAL_EXCEPTION, arrParams, 0), "", -1, -1, null, 1, null, CEnumerator.MessageType.Error, null);

            }
            finally
            {
                // Runs on normal completion, on a goto out of the try block and after the catch
                // block. It closes the diagnostics started at the top and releases the local
                // references.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEnd);
                oDiagnostics = null;
                arrSQL = null;
                oTools = null;
                arrParams = null;
            }
        ExitFunction:
            return oStatus;


        }
    }
}
