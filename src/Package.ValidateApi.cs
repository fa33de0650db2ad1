/*
 * Validates three package requests before they are carried out: responding to package documents,
 * completing a package and deleting a package. Each public method follows the same path. It checks
 * that the input DataSet holds a non-empty INPUT_MAIN table and runs the matching ValidateData
 * method. It then reads the package id and loads the package status through CDBManager. Last, it
 * applies rules tied to that status and to the login name held in moBaton. Every rejection adds an
 * error to moBaton.Messages and returns FAILURE, and two of the methods write results back into
 * oDsInput.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_FileManager;
using System.Data.SqlTypes;
using System.Net.Security;
using Newtonsoft.Json;

namespace PelvaNix
{
    public partial class CPackage
    {
        /// <summary>
        /// Decides whether the logged-in user may record responses on a package's documents. It
        /// first confirms that the user is an accepted member of the current package version. It
        /// then checks that the user is the next processor or a temporary user, and that the
        /// package status and user type allow a response. After that it checks every row of
        /// INPUT_RESPONSE. A bad row does not stop the loop: it adds a message and a
        /// PROCESS_DETAILS log row. The method returns SUCCESS only when all rows pass.
        /// </summary>
        public CEnumerator.ReturnCode ValidateManagePackageDocsResponse(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            // Starts as FAILURE so that each early return and the catch path report failure; only
            // the end of the try block sets SUCCESS.
            CEnumerator.ReturnCode ReturnVal = CEnumerator.ReturnCode.FAILURE;

            List<string> lsErrParam = null;
            List<string> saValues;
            List<string> saTables = null;
            DataSet dsResult;
            DataSet dsValidate;

            CDBManager oDB = null;

            // These start at -1, but int.TryParse sets its out argument to 0 when parsing fails,
            // so an unreadable field ends up as 0, not -1.
            int iPackageId = -1;
            int iStatus = -1;
            int iVersionNo = -1;
            int iPackageCategory = -1;
            int iSequence = -1;
            int iNextSequence = -1;
            int iType = -1;
            int iResponse = -1;
            int iProcessId = -1;
            int iIdocId = -1;

            CTools oTools;
            DataTable dtPackageProcLog = null;
            // Cleared by any rejected response row; it decides the final result only after all
            // rows have been checked.
            Boolean bProcessItem = true;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStrt);

                // Requires at least two tables and an INPUT_MAIN table with at least one row,
                // otherwise message 2 is raised; only row 0 of INPUT_MAIN is read below.
                if ((oDsInput == null || oDsInput.Tables.Count < 2 || oDsInput.Tables.Contains(Enum.GetName(typeof(CEnumerator.Package.InputDocument), CEnumerator.Package.InputDocument.INPUT_MAIN)) == false || oDsInput.Tables[Enum.GetName(typeof(CEnumerator.Package.InputDocument), CEnumerator.Package.InputDocument.INPUT_MAIN)].Rows.Count < 1))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Package, 2, lsErrParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERR, null, CEnumerator.ReturnCode.FAILURE, null);
                    return ReturnVal;
                }

                //Data Validation
                if (ValidateDataManagePackageDocsResponse(oDsInput) == CEnumerator.ReturnCode.FAILURE)
                {
                    return ReturnVal;
                }

                // PACKAGE_ID selects the package; PROCESS_ID is used only to tag the process log
                // rows written for rejected responses.
                int.TryParse(oDsInput.Tables[Enum.GetName(typeof(CEnumerator.Package.InputDocument), CEnumerator.Package.InputDocument.INPUT_MAIN)].Rows[0][CEnumerator.Package.TableSchema.INPUT_MAIN.PACKAGE_ID.ToString()].ToString(), out iPackageId);
                int.TryParse(oDsInput.Tables[Enum.GetName(typeof(CEnumerator.Package.InputDocument), CEnumerator.Package.InputDocument.INPUT_MAIN)].Rows[0][CEnumerator.Package.TableSchema.INPUT_MAIN.PROCESS_ID.ToString()].ToString(), out iProcessId);

                // The database manager receives moBaton by reference, so it works with the same
                // request context as this method.
                oDB = new CDBManager(ref moBaton);

                //Creation of saTables, saValues and dsResult objects.
                saTables = new List<string>();
                dsResult = new DataSet();

                //Get the Package Status and Version No.
                saTables.Add(iPackageId.ToString());
                saValues = new List<string>();
                // GET_PACKAGE_DETAILS takes the package id as its only substitution value and is
                // narrowed to STATUS, VERSION_NO and PACKAGE_CATEGORY, which are read back by
                // column name below.
                saValues.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Package, CEnumerator.Package.SQL.GET_PACKAGE_DETAILS, saTables), "STATUS, VERSION_NO,PACKAGE_CATEGORY"));

                dsResult = oDB.GetData(saValues);

                oTools = new CTools(ref moBaton);

                //Prepare dtPackageProcLog to store error records
                dtPackageProcLog = new DataTable();
                // The log table is created before the package lookup so that rejected response
                // rows can be added to it during the loop; the empty DataTable made on the line
                // above is replaced.
                dtPackageProcLog = oTools.CreateTableProcessDetails();

                //Data not found in PACKAGE table
                if (dsResult == null || dsResult.Tables.Count <= 0 || dsResult.Tables[0].Rows.Count <= 0)
                {
                    // No package row for the id gives message 69.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Package, 69, lsErrParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERR, null, CEnumerator.ReturnCode.FAILURE, null);
                    return ReturnVal;
                }

                // The version number read here limits the membership and next-processor checks to
                // the current version of the package.
                int.TryParse(dsResult.Tables[0].Rows[0][CEnumerator.Package.TableSchema.PACKAGE.STATUS.ToString()].ToString(), out iStatus);
                int.TryParse(dsResult.Tables[0].Rows[0][CEnumerator.Package.TableSchema.PACKAGE.VERSION_NO.ToString()].ToString(), out iVersionNo);
                int.TryParse(dsResult.Tables[0].Rows[0][CEnumerator.Package.TableSchema.PACKAGE.PACKAGE_CATEGORY.ToString()].ToString(), out iPackageCategory);

                //Get if the user is a part of PACKAGE USERS
                dsValidate = new DataSet();
                // These four parameters, each compared with EQUALS, describe an ACCEPTED
                // PACKAGE_USERS_HISTORY entry for this package, this version and the current login
                // name.
                CSQLManager.MakeParm(ref dsValidate, CEnumerator.Package.TableSchema.PACKAGE_USERS_HISTORY.PACKAGE_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, iPackageId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref dsValidate, CEnumerator.Package.TableSchema.PACKAGE_USERS_HISTORY.VERSION_NO.ToString(), CEnumerator.DBManager.DataTypes.INT, iVersionNo.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref dsValidate, CEnumerator.Package.TableSchema.PACKAGE_USERS_HISTORY.LOGIN_NAME.ToString(), CEnumerator.DBManager.DataTypes.STR, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref dsValidate, CEnumerator.Package.TableSchema.PACKAGE_USERS_HISTORY.STATUS.ToString(), CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.Package.UserStatusHistory.ACCEPTED).ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                //No records found
                if (oDB.GetRowCount(CEnumerator.Package.TableName.PACKAGE_USERS_HISTORY.ToString(), CEnumerator.Package.TableSchema.PACKAGE_USERS_HISTORY.STATUS.ToString(), dsValidate) <= 0)
                {
                    // Zero matching rows gives message 29 and stops the check before any
                    // next-processor lookup.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Package, 29, lsErrParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERR, null, CEnumerator.ReturnCode.FAILURE, null);
                    return ReturnVal;
                }

                //Creation of saTables, saValues and dsResult objects.
                saTables = new List<string>();
                dsResult = new DataSet();

                //Check if the next processor is allowed to respond
                saTables.Add(iPackageId.ToString());
                // IS_NEXT_PROCESSOR receives the package id, the version number and the login
                // name, in that order.
                saTables.Add(iVersionNo.ToString());
                saTables.Add(moBaton.msLoginName);
                saValues = new List<string>();
                saValues.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Package, CEnumerator.Package.SQL.IS_NEXT_PROCESSOR, saTables), "PACKAGE_SUB_ID, TYPE, SEQUENCE, NEXT_SEQUENCE"));

                // Only the first returned row is read; an empty result gives message 70.
                dsResult = oDB.GetData(saValues);

                //No records found
                if (dsResult == null || dsResult.Tables.Count <= 0 || dsResult.Tables[0].Rows.Count <= 0)
                {                    
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Package, 70, lsErrParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERR, null, CEnumerator.ReturnCode.FAILURE, null);                    
                    return ReturnVal;
                }

                // SEQUENCE, NEXT_SEQUENCE and TYPE are read using the PACKAGE_USERS column names;
                // iType is reused in the status checks that follow.
                int.TryParse(dsResult.Tables[0].Rows[0][CEnumerator.Package.TableSchema.PACKAGE_USERS.SEQUENCE.ToString()].ToString(), out iSequence);
                int.TryParse(dsResult.Tables[0].Rows[0][CEnumerator.Package.TableSchema.PACKAGE_USERS.NEXT_SEQUENCE.ToString()].ToString(), out iNextSequence);
                int.TryParse(dsResult.Tables[0].Rows[0][CEnumerator.Package.TableSchema.PACKAGE_USERS.TYPE.ToString()].ToString(), out iType);

                //Check if the user is a part of Package Users.
                if (iSequence != iNextSequence && iType!=(int)CEnumerator.Package.UserStatus.TEMPORARY)
                {
                    // Rejects the user when SEQUENCE differs from NEXT_SEQUENCE, unless TYPE
                    // equals the TEMPORARY value. For example, sequence 2 with next sequence 3
                    // fails for a non-temporary type but passes for a temporary one.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Package, 32, lsErrParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERR, null, CEnumerator.ReturnCode.FAILURE, null);                    
                    return ReturnVal;
                }

                //Check if the current status is LIVE and the role is not the Originator
                if (iStatus == (int)CEnumerator.Package.Status.LIVE)
                {
                    //for Response and Packaging Project, Originator needs to Respond
                    //for others, response is restricted for Originator
                    if (iType == (int)CEnumerator.Package.UserType.ORIGINATOR || (iPackageCategory == (int)CEnumerator.Package.ProductType.PACKAGING && iType == (int)CEnumerator.Package.UserStatus.TEMPORARY))
                    {
                        //Chck if the user has not Responded to the package.
                        saTables = new List<string>();
                        // For a LIVE package, only an ORIGINATOR, or a TEMPORARY user on a
                        // PACKAGING category package, reaches this point; every other type falls
                        // to the else branch and message 30.
                        saTables.Add(iPackageId.ToString());
                        saTables.Add(iVersionNo.ToString());
                        // The count query takes the package id, the version number and a fixed
                        // third value.
                        saTables.Add("3");
                        dsResult = new DataSet();
                        saValues = new List<string>();
                        saValues.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Package, CEnumerator.Package.SQL.GET_LOGIN_RESPONSE_COUNT, saTables), "CNT"));

                        dsResult = oDB.GetData(saValues);

                        // iSequence is reused here to hold the CNT result; resetting it to -1
                        // makes an empty result fail the check below in the same way as a zero
                        // count.
                        iSequence = -1;

                        if (dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count >0)
                        {
                            // Only a positive CNT lets the response go on. A CNT of 0, or no row
                            // at all, both lead to message 33.
                            int.TryParse(dsResult.Tables[0].Rows[0]["CNT"].ToString(), out iSequence);
                        }

                        //No records found
                        if (iSequence <= 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Package, 33, lsErrParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERR, null, CEnumerator.ReturnCode.FAILURE, null);
                            return ReturnVal;
                        }
                    }
                    else
                    {
                        // Message 30 covers every user type on a LIVE package other than the two
                        // allowed above.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Package, 30, lsErrParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERR, null, CEnumerator.ReturnCode.FAILURE, null);
                        return ReturnVal;
                    }
                }
                else if (iStatus == (int)CEnumerator.Package.Status.CLARIFICATIONREQUESTED)
                {
                    //Check if the next UNIQUE id Processor is the changer or not
                    if (iType != (int)CEnumerator.Package.UserType.CHANGER)
                    {
                            // In CLARIFICATIONREQUESTED status, only a user whose TYPE is CHANGER
                            // may respond; everyone else gets message 31.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Package, 31, lsErrParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERR, null, CEnumerator.ReturnCode.FAILURE, null);
                            return ReturnVal;
                    }
                }
                else
                {
                    // Any status other than LIVE or CLARIFICATIONREQUESTED blocks responses with
                    // message 27.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Package, 27, lsErrParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERR, null, CEnumerator.ReturnCode.FAILURE, null);
                    return ReturnVal;
                }

                // Each response row is checked on its own; a rejected row uses continue, so later
                // rows are still checked and logged.
                for (int iRow = 0; iRow < oDsInput.Tables[Enum.GetName(typeof(CEnumerator.Package.InputDocument), CEnumerator.Package.InputDocument.INPUT_RESPONSE)].Rows.Count; iRow++)
                {
                    // Both values come from the same row; an unparseable RESPONSE becomes 0 and is
                    // then judged by Enum.IsDefined like any other number.
                    int.TryParse(oDsInput.Tables[Enum.GetName(typeof(CEnumerator.Package.InputDocument), CEnumerator.Package.InputDocument.INPUT_RESPONSE)].Rows[iRow][CEnumerator.Package.TableSchema.INPUT_RESPONSE.IDOC_ID.ToString()].ToString(), out iIdocId);
                    int.TryParse(oDsInput.Tables[Enum.GetName(typeof(CEnumerator.Package.InputDocument), CEnumerator.Package.InputDocument.INPUT_RESPONSE)].Rows[iRow][CEnumerator.Package.TableSchema.INPUT_RESPONSE.RESPONSE.ToString()].ToString(), out iResponse);

                    // Enum.IsDefined with an int is true only when the number equals a declared
                    // DocResponse member, so any other number is rejected with message 42.
                    if (!Enum.IsDefined(typeof(CEnumerator.Package.DocResponse), iResponse))
                    {
                        // The message must be added before FillProcessDetails runs, because the
                        // log row copies the text of the last entry in moBaton.Messages.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Package, 42, lsErrParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERR, null, CEnumerator.ReturnCode.FAILURE, null);

                        // fill DocUpdate process log entry
                        oTools.FillProcessDetails(dtPackageProcLog, iProcessId, "Manage Package Doc response", CEnumerator.Objects.PROCESS_ITEM, iIdocId, "", CEnumerator.ReturnCode.FAILURE, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.ERROR);
                        // Marks the whole request as failed while letting the loop go on to the
                        // remaining rows.
                        bProcessItem = false;
                        continue;
                    }
                    else if (iResponse == (int)CEnumerator.Package.DocResponse.BRIEF_TO_OTHERS && iPackageCategory == (int)CEnumerator.Package.ProductType.PACKAGING)
                    {
                        //Brief to Others response is Not allowed for Packaging project
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Package, 37, lsErrParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERR, null, CEnumerator.ReturnCode.FAILURE, null);

                        // fill DocUpdate process log entry
                        oTools.FillProcessDetails(dtPackageProcLog, iProcessId, "Manage Package Doc response", CEnumerator.Objects.PROCESS_ITEM, iIdocId, "", CEnumerator.ReturnCode.FAILURE, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.ERROR);
                        // Same logging path as an undefined response: message 37 is added, its
                        // text is copied into a log row for this IDOC_ID, and the request is
                        // marked failed.
                        bProcessItem = false;
                        continue;
                    }
                }

                // Log rows are attached to oDsInput even when the method goes on to return
                // FAILURE, so each rejected IDOC_ID is recorded there.
                if (dtPackageProcLog != null && dtPackageProcLog.Rows.Count > 0)
                {
                    // The log table is named PROCESS_DETAILS. If a table with that name already
                    // exists, the rows are merged into it, because adding a second table with the
                    // same name would throw DuplicateNameException.
                    dtPackageProcLog.TableName = CEnumerator.Tables.PROCESS_DETAILS.ToString();
                    if (oDsInput.Tables.Contains(CEnumerator.Tables.PROCESS_DETAILS.ToString()))
                    {
                        oDsInput.Tables[CEnumerator.Tables.PROCESS_DETAILS.ToString()].Merge(dtPackageProcLog);
                    }
                    else
                    {
                        oDsInput.Tables.Add(dtPackageProcLog);
                    }
                }

                // SUCCESS requires that no row cleared bProcessItem; an empty INPUT_RESPONSE table
                // leaves it true.
                if (bProcessItem)
                {
                    ReturnVal = CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception Ex)
            {
                // Any exception, whether from the database calls or from a missing table or
                // column, is reported as message 1 with the exception text as its parameter;
                // ReturnVal stays FAILURE.
                lsErrParam = new List<string>();
                lsErrParam.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Package, 1, lsErrParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERR, null, CEnumerator.ReturnCode.FAILURE, null);
            }
            finally
            {
                // The finally block also runs on every early return, so the MethodEnd diagnosis
                // pairs with the MethodStrt entry on all paths.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oDiag = null;
                lsErrParam = null;
                oTools = null;
                dtPackageProcLog = null;
                oDB = null;
                saValues = null;
                saTables = null;
                dsResult = null;
                dsValidate = null;
            }
            return ReturnVal;
        }

        /// <summary>
        /// Checks that a package can be completed. It must be CLOSED, and a transaction id must be
        /// found for the date on which it was completed. On success, that TRANS_ID is written into
        /// row 0 of INPUT_MAIN, and the column is added first if needed.
        /// </summary>
        public CEnumerator.ReturnCode ValidateCompletePackage(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            CEnumerator.ReturnCode ReturnVal = CEnumerator.ReturnCode.FAILURE;

            List<string> lsErrParam = null;
            List<string> saValues;
            List<string> saTables = null;
            DataSet dsResult;

            CDBManager oDB = null;

            int iPackageId = -1;
            int iStatus = -1;
            int iVersionNo = -1;
            int iTransId = -1;

            string sDate = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStrt);

                // Unlike the document-response check, one table is enough here, as long as it is a
                // non-empty INPUT_MAIN.
                if ((oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables.Contains(Enum.GetName(typeof(CEnumerator.Package.InputDocument), CEnumerator.Package.InputDocument.INPUT_MAIN)) == false || oDsInput.Tables[Enum.GetName(typeof(CEnumerator.Package.InputDocument), CEnumerator.Package.InputDocument.INPUT_MAIN)].Rows.Count < 1))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Package, 2, lsErrParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERR, null, CEnumerator.ReturnCode.FAILURE, null);
                    return ReturnVal;
                }

                //Data Validation
                if (ValidateDataCompletePackage(oDsInput) == CEnumerator.ReturnCode.FAILURE)
                {
                    return ReturnVal;
                }

                int.TryParse(oDsInput.Tables[Enum.GetName(typeof(CEnumerator.Package.InputDocument), CEnumerator.Package.InputDocument.INPUT_MAIN)].Rows[0][CEnumerator.Package.TableSchema.INPUT_MAIN.PACKAGE_ID.ToString()].ToString(), out iPackageId);

                oDB = new CDBManager(ref moBaton);

                //Creation of saTables, saValues and dsResult objects.
                saTables = new List<string>();
                dsResult = new DataSet();

                //Get the Package Status and Version No.
                saTables.Add(iPackageId.ToString());
                saValues = new List<string>();
                // Only STATUS and VERSION_NO are needed; the version number limits the
                // completed-date lookup below.
                saValues.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Package, CEnumerator.Package.SQL.GET_PACKAGE_DETAILS, saTables), "STATUS, VERSION_NO"));

                dsResult = oDB.GetData(saValues);

                //Data not found in PACKAGE table
                if (dsResult == null || dsResult.Tables.Count <= 0 || dsResult.Tables[0].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Package, 69, lsErrParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERR, null, CEnumerator.ReturnCode.FAILURE, null);
                    return ReturnVal;
                }

                // A missing package has already been rejected with message 69 above, so row 0
                // exists here.
                int.TryParse(dsResult.Tables[0].Rows[0][CEnumerator.Package.TableSchema.PACKAGE.STATUS.ToString()].ToString(), out iStatus);
                int.TryParse(dsResult.Tables[0].Rows[0][CEnumerator.Package.TableSchema.PACKAGE.VERSION_NO.ToString()].ToString(), out iVersionNo);

                //Check if the current status is CLOSED
                if (iStatus != (int)CEnumerator.Package.Status.CLOSED)
                {
                    // Any status other than CLOSED is rejected with message 34.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Package, 34, lsErrParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERR, null, CEnumerator.ReturnCode.FAILURE, null);
                    return ReturnVal;
                }

                //Get the Completed Date of the Package
                saTables = new List<string>();
                saTables.Add(iPackageId.ToString());
                saTables.Add(iVersionNo.ToString());
                // The four substitution values go in this order: package id, version, the
                // RESPONDED history status and the COMPLETE response type.
                saTables.Add(((int)CEnumerator.Package.UserStatusHistory.RESPONDED).ToString());//Closed By
                saTables.Add(((int)CEnumerator.Package.ResponseType.COMPLETE).ToString());//Response Type
                saValues = new List<string>();
                saValues.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Package, CEnumerator.Package.SQL.GET_PACKAGE_COMPLETED_DATE, saTables), "COMPLETED_ON"));

                dsResult = oDB.GetData(saValues);

                // A null result, an empty table or a blank COMPLETED_ON all leave sDate unchanged;
                // the Trim check keeps whitespace-only values away from Convert.ToDateTime.
                if(dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0 && dsResult.Tables[0].Rows[0][CEnumerator.Package.TableSchema.BATON.COMPLETED_ON.ToString()].ToString().Trim().Length >0)
                {
                    // The stored value is parsed with Convert.ToDateTime and rewritten as
                    // yyyy/MM/dd using the invariant culture, so the time part is dropped and
                    // slashes are used whatever the server culture. A value that cannot be parsed
                    // throws and is handled by the catch block.
                    sDate = Convert.ToDateTime(dsResult.Tables[0].Rows[0][CEnumerator.Package.TableSchema.BATON.COMPLETED_ON.ToString()].ToString()).ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture);
                }

                dsResult = new DataSet();
                saTables = new List<string>();
                saTables.Add(iPackageId.ToString());
                // GET_IDOC_TRANS_ID receives the package id and the formatted completion date,
                // which may be empty.
                saTables.Add(sDate);
                saValues = new List<string>();
                saValues.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Package, CEnumerator.Package.SQL.GET_IDOC_TRANS_ID, saTables), "TRANS_ID"));

                dsResult = oDB.GetData(saValues);
                
                if (dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
                {
                    // Only the first row's TRANS_ID is used; no row leaves iTransId at -1, and an
                    // unparseable value sets it to 0.
                    int.TryParse(dsResult.Tables[0].Rows[0][CEnumerator.Package.TableSchema.TRANSACTIONS.TRANS_ID.ToString()].ToString(), out iTransId);
                }

                //check if TransId is zero
                if (iTransId <= 0)
                {
                    // Both -1 and 0 fail here with message 36, so completion is accepted only with
                    // a positive transaction id.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Package, 36, lsErrParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERR, null, CEnumerator.ReturnCode.FAILURE, null);
                    return ReturnVal;
                }
                else
                {
                    //add column trans id in main table id does not already exist
                    if (!(oDsInput.Tables[Enum.GetName(typeof(CEnumerator.Package.InputDocument), CEnumerator.Package.InputDocument.INPUT_MAIN)].Columns.Contains(CEnumerator.Package.TableSchema.INPUT_MAIN.TRANS_ID.ToString())))
                    {
                        // The column is typed int and added only when absent, so repeated calls on
                        // the same DataSet reuse the existing column.
                        oDsInput.Tables[Enum.GetName(typeof(CEnumerator.Package.InputDocument), CEnumerator.Package.InputDocument.INPUT_MAIN)].Columns.Add(CEnumerator.Package.TableSchema.INPUT_MAIN.TRANS_ID.ToString(), typeof(int));
                    }
                    //add transid in main table
                    oDsInput.Tables[Enum.GetName(typeof(CEnumerator.Package.InputDocument), CEnumerator.Package.InputDocument.INPUT_MAIN)].Rows[0][CEnumerator.Package.TableSchema.INPUT_MAIN.TRANS_ID.ToString()] = iTransId;
                }

                // Reached only after the positive-id branch has written TRANS_ID into oDsInput.
                ReturnVal = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception Ex)
            {
                lsErrParam = new List<string>();
                lsErrParam.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Package, 1, lsErrParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERR, null, CEnumerator.ReturnCode.FAILURE, null);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oDiag = null;
                lsErrParam = null;
                oDB = null;
                dsResult = null;
                saValues = null;
                saTables = null;
            }
            return ReturnVal;
        }

        /// <summary>
        /// Checks whether the logged-in user may delete a package. A DRAFT package may be deleted
        /// by a user who passes the EDIT security check on PACKAGE objects. A package in any other
        /// status may be deleted only by the login whose upper-cased name equals the ADMIN member's
        /// name.
        /// </summary>
        public CEnumerator.ReturnCode ValidateDeletePackage(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            CEnumerator.ReturnCode ReturnVal = CEnumerator.ReturnCode.FAILURE;

            List<string> lsErrParam = null;
            List<string> saValues;
            List<string> saTables = null;
            DataSet dsResult;            

            int iPackageId = -1;
            int iStatus = -1;       
            string sPackageNumber = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStrt);

                if ((oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables.Contains(Enum.GetName(typeof(CEnumerator.Package.InputDocument), CEnumerator.Package.InputDocument.INPUT_MAIN)) == false || oDsInput.Tables[Enum.GetName(typeof(CEnumerator.Package.InputDocument), CEnumerator.Package.InputDocument.INPUT_MAIN)].Rows.Count < 1))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Package, 2, lsErrParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERR, null, CEnumerator.ReturnCode.FAILURE, null);
                    return ReturnVal;
                }

                //Data Validation
                if (ValidateDataDeletePackage(oDsInput) == CEnumerator.ReturnCode.FAILURE)
                {
                    return ReturnVal;
                }

                int.TryParse(oDsInput.Tables[Enum.GetName(typeof(CEnumerator.Package.InputDocument), CEnumerator.Package.InputDocument.INPUT_MAIN)].Rows[0][CEnumerator.Package.TableSchema.INPUT_MAIN.PACKAGE_ID.ToString()].ToString(), out iPackageId);

                // Here the database manager is declared inside the try block, so the finally block
                // has no reference to clear.
                CDBManager oDB = new CDBManager(ref moBaton);

                //Creation of saTables, saValues and dsResult objects.
                saTables = new List<string>();
                dsResult = new DataSet();

                //Get the Package Status and Version No.
                saTables.Add(iPackageId.ToString());
                saValues = new List<string>();
                // STATUS drives the decision below; PACKAGE_NUMBER is also read, into
                // sPackageNumber.
                saValues.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Package, CEnumerator.Package.SQL.GET_PACKAGE_DETAILS, saTables), "STATUS, PACKAGE_NUMBER"));

                dsResult = oDB.GetData(saValues);

                //Data not found in PACKAGE table
                if (dsResult == null || dsResult.Tables.Count <= 0 || dsResult.Tables[0].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Package, 69, lsErrParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERR, null, CEnumerator.ReturnCode.FAILURE, null);
                    return ReturnVal;
                }

                int.TryParse(dsResult.Tables[0].Rows[0][CEnumerator.Package.TableSchema.PACKAGE.STATUS.ToString()].ToString(), out iStatus);
                sPackageNumber = dsResult.Tables[0].Rows[0][CEnumerator.Package.TableSchema.PACKAGE.PACKAGE_NUMBER.ToString()].ToString();

                //Check if the current package is in DRAFT
                if (iStatus == (int)CEnumerator.Package.Status.DRAFT)
                {
                    // CheckSecurity is asked for EDIT rights on PACKAGE for the current login; a
                    // FAIL result returns FAILURE without this method adding a message.
                    CSecurity oSec = new CSecurity(ref moBaton);
                    //Check If the I am Logged in For Edit Package, If not Return False
                    if (oSec.CheckSecurity<CEnumerator.Package.Security>(CEnumerator.Objects.PACKAGE, (int)CEnumerator.Objects.PACKAGE, CEnumerator.Package.Security.EDIT, moBaton.msLoginName, false) == CEnumerator.SecurityAccess.FAIL)
                    {  //You do not have the permission to access this page
                        return ReturnVal;
                    }
                }
                else if (moBaton.msLoginName.ToUpper() != CEnumerator.Login.ADMIN.ToString())
                {
                    // The login name is upper-cased before the comparison, so "admin" and "Admin"
                    // both match the ADMIN name; any other login gets message 24 for a non-draft
                    // package.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Package, 24, lsErrParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERR, null, CEnumerator.ReturnCode.FAILURE, null);
                    return ReturnVal;
                }
                // Reached by a draft package that passed the security check, or by the admin login
                // for a package in any status.
                ReturnVal = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception Ex)
            {
                lsErrParam = new List<string>();
                lsErrParam.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Package, 1, lsErrParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERR, null, CEnumerator.ReturnCode.FAILURE, null);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oDiag = null;
                lsErrParam = null;
                dsResult = null;
                saValues = null;
                saTables = null;
            }
            return ReturnVal;
        }   
    }
}
