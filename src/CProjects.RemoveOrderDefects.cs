/*
 * Order cleanup and input-schema helpers for the projects module, all sharing the class field
 * moBaton, which is passed by ref to every helper object and collects error messages. Each method
 * brackets its work with a CDiagnostics Start call and an End call in its finally block, so End
 * runs on every exit path, including early returns. RemoveOrderDefects and RemovePreQualification
 * look up records linked to an order and delete each one through the defect or vendor management
 * classes, stopping at the first failure. GetSchemaManageResourceActualDuration builds the
 * four-table input DataSet. ValidateDataManageResourceActualDuration checks a DataSet shaped like
 * that one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_DataContract;
using System.Data;
using Wrench_MessageBank;
using System.Resources;
using Wrench_SQLBank;
using CEnumerator = Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CProjects
    {

        /// <summary>
        /// Used to remove the defects linked to the order
        /// </summary>
        /// <param name="iOrderId"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode RemoveOrderDefects(int iOrderId)
        {
            // Created before the try so the finally block can always call End on it, even when an
            // exception is thrown early.
            CDiagnostics Obj = new CDiagnostics(ref moBaton);            

            CDBManager dbManager = null;
            // Starts as ERROR, so every early return and every caught exception reports failure
            // unless a success branch below overwrites it.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.ERROR;
            List<string> _listMessages = null;
            
            List<string> _parameter = null;
            List<string> _queryList = null;            
            string _strQueryKey = String.Empty;            
            DataSet _datasetActivity = null;
            string _strQuery = string.Empty;

            Wrench_DataContract.DefectManagement.NCRList nrcListObj = null;
            Wrench_DataContract.DefectManagement.IssueList issueListObj = null;
            Wrench_DataContract.DefectManagement.Snaglist snagListObj = null;
            CDefectManagement objDefectManagement = null;
            
            try
            {
                Obj.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Ids below 1 go to the else branch, which throws. The catch below then wraps that
                // message in a SystemError entry, and the method returns ERROR.
                if (iOrderId >= 1)
                {
                    _queryList = new List<string>();                   

                    dbManager = new CDBManager(ref moBaton);
                    _parameter = new List<string>();

                    _parameter.Add(iOrderId.ToString());
                    // Loads the order's linked defects with the order id as the only query
                    // parameter. Each returned row is expected to carry OBJECT_TYPE and OBJECT_ID
                    // columns.
                    _datasetActivity = dbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, global::Wrench_Shared.CEnumerator.ProjectsSQL.GetOrderDefects, _parameter), false);

                    // With no dataset, no table or no rows, the loop is skipped and the method
                    // falls through to the success branches below. An order without defects
                    // therefore returns SUCCESS.
                    if (_datasetActivity != null && _datasetActivity.Tables.Count > 0 && _datasetActivity.Tables[0].Rows.Count > 0)
                    {
                        // One defect manager instance is shared by every row in the loop.
                        objDefectManagement = new CDefectManagement(ref moBaton);
                        for (int icount = 0; icount < _datasetActivity.Tables[0].Rows.Count; icount++)
                        {
                            // OBJECT_TYPE is matched by exact, case-sensitive string comparison. A
                            // row whose type is not SNAG, ISSUE or NCR matches no branch and is
                            // skipped without a message.
                            if (_datasetActivity.Tables[0].Rows[icount]["OBJECT_TYPE"].ToString() == "SNAG")
                            {
                                snagListObj = new Wrench_DataContract.DefectManagement.Snaglist();
                                snagListObj.snagHeader = new global::Wrench_DataContract.DefectManagement.SnagHeader();
                                // Convert.ToInt32 throws on a DBNull or non-numeric OBJECT_ID. The
                                // exception lands in the catch block, which ends the whole method
                                // with ERROR.
                                snagListObj.snagHeader.SNAG_ID = Convert.ToInt32(_datasetActivity.Tables[0].Rows[icount]["OBJECT_ID"]);
                                // Set to 1 on every snag, issue and NCR header built here, so each
                                // removal goes through this flag rather than a bare id.
                                snagListObj.snagHeader.SKIP_EDIT_SECURITY = 1;

                                if (objDefectManagement.RemoveSnag(snagListObj) != CEnumerator.ReturnCode.SUCCESS)
                                {
                                    // The first failed removal returns ERROR at once and leaves
                                    // the remaining rows unprocessed. The finally block still runs
                                    // before the return.
                                    return eReturnCode;
                                }

                                // Moves to the next row once the snag is handled, so the ISSUE and
                                // NCR checks are not evaluated for it.
                                continue;
                            }

                            if (_datasetActivity.Tables[0].Rows[icount]["OBJECT_TYPE"].ToString() == "ISSUE")
                            {
                                issueListObj = new Wrench_DataContract.DefectManagement.IssueList();
                                issueListObj.issueHeader = new global::Wrench_DataContract.DefectManagement.IssueHeader();
                                issueListObj.issueHeader.ISSUE_ID = Convert.ToInt32(_datasetActivity.Tables[0].Rows[icount]["OBJECT_ID"]);
                                issueListObj.issueHeader.SKIP_EDIT_SECURITY = 1;

                                if (objDefectManagement.RemoveIssue(issueListObj) != CEnumerator.ReturnCode.SUCCESS)
                                {
                                    return eReturnCode;
                                }
                                continue;
                            }

                            if (_datasetActivity.Tables[0].Rows[icount]["OBJECT_TYPE"].ToString() == "NCR")
                            {
                                nrcListObj = new Wrench_DataContract.DefectManagement.NCRList();
                                nrcListObj.nCRHeader = new global::Wrench_DataContract.DefectManagement.NCRHeader();
                                nrcListObj.nCRHeader.NCR_ID = Convert.ToInt32(_datasetActivity.Tables[0].Rows[icount]["OBJECT_ID"]);
                                nrcListObj.nCRHeader.SKIP_EDIT_SECURITY = 1;

                                // NCR is the last type checked, so no continue is needed after
                                // this branch.
                                if (objDefectManagement.RemoveNCR(nrcListObj) != CEnumerator.ReturnCode.SUCCESS)
                                {
                                    return eReturnCode;
                                }
                            }
                        }
                    }

                    // When statements are queued they run in one ExecuteSQL call, and only a
                    // SUCCESS result from it sets success. When nothing is queued, the per-item
                    // removals above are the whole job and the else branch reports success.
                    if (_queryList.Count > 0)
                    {
                        if (dbManager.ExecuteSQL(_queryList) == CEnumerator.ReturnCode.SUCCESS)
                        {
                            eReturnCode =  CEnumerator.ReturnCode.SUCCESS;                            
                        }
                    }
                    else
                    {
                        eReturnCode = CEnumerator.ReturnCode.SUCCESS;
                    }
                }
                else
                {
                    throw new Exception(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, (int)CEnumerator.ProjectsMessage.InputParameterInvalid, null));
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the single parameter of the projects SystemError
                // message added to moBaton.Messages. The return code stays ERROR.
                _listMessages = new List<string>();
                _listMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, (int)CEnumerator.ProjectsMessage.SystemError, _listMessages, (int)CEnumerator.OrderBy.ByKey));
            }
            finally
            {
                Obj.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                Obj = null;                
                dbManager = null;                
                _listMessages = null;
                _parameter = null;
                _queryList = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Used to remove prequalification for order
        /// </summary>
        /// <param name="iOrderID"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode RemovePreQualification(int iOrderID)
        {
            CDiagnostics Obj = new CDiagnostics(ref moBaton);
            // Starts as SUCCESS, so an order with no prequalification rows returns SUCCESS without
            // deleting anything.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.SUCCESS;
            Wrench_DataContract.VendorManagement.VendorPrequalificationInfo oVendorPrequalificationInfo = null;
            int PrequalificationId = -1;
            List<Wrench_DataContract.Utilities.SQL> _lstsql = null;
            DataSet oDspreQuliInfo = null;
            List<string> _listMessages = null;
            string _strQuery = string.Empty;
            List<string> _parameter = null;

            try
            {
                Obj.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                CDBManager dbManager = new CDBManager(ref moBaton);
                _parameter = new List<string>();
                _lstsql = new List<Wrench_DataContract.Utilities.SQL>();

                _parameter.Add(iOrderID.ToString());
                // The SQL text is fetched without parameters. The order id travels separately in
                // the SQL object's Parameter list below.
                _strQuery = CSQLManager.GetSQL(CEnumerator.Modules.VENDORMANAGEMENT, global::Wrench_Shared.CEnumerator.VendorManagementSQL.GetVendorPrequalificationDetailsByOrderId);
                // TableName names the result table. The lookups below index Tables by the same
                // string, so the two must stay identical.
                _lstsql.Add(new Wrench_DataContract.Utilities.SQL { Query = _strQuery, Parameter = _parameter, TableName = "VENDOR_PREQUALIFICATION_HDR" });

                oDspreQuliInfo = new DataSet();
                // This replaces the empty DataSet created on the line above with the result of
                // GetData.
                oDspreQuliInfo = dbManager.GetData(_lstsql, false);

                if (oDspreQuliInfo != null && oDspreQuliInfo.Tables.Count > 0 && oDspreQuliInfo.Tables["VENDOR_PREQUALIFICATION_HDR"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDspreQuliInfo.Tables["VENDOR_PREQUALIFICATION_HDR"].Rows.Count; i++)
                    {
                        // Reads the row's PREQUALIFICATION_ID as text and parses it into
                        // PrequalificationId, which is reused for every row.
                        Int32.TryParse(oDspreQuliInfo.Tables["VENDOR_PREQUALIFICATION_HDR"].Rows[i]["PREQUALIFICATION_ID"].ToString(), out PrequalificationId);

                        oVendorPrequalificationInfo = new Wrench_DataContract.VendorManagement.VendorPrequalificationInfo();
                        oVendorPrequalificationInfo.vendorPrequalificationHeader = new Wrench_DataContract.VendorManagement.VendorPrequalificationHeader();
                        oVendorPrequalificationInfo.vendorPrequalificationHeader.PREQUALIFICATION_ID = PrequalificationId;

                        // A new vendor management instance is created for each row, each sharing
                        // moBaton.
                        CVendorManagement objVendorManagement = new CVendorManagement(ref moBaton);
                        // The result is cast to int and compared with -1. Only that value counts
                        // as failure and ends the loop with ERROR. Any other result moves on to
                        // the next row.
                        if ((int)objVendorManagement.RemovePrequalificationDetails(oVendorPrequalificationInfo) == -1)
                        {
                            eReturnCode = CEnumerator.ReturnCode.ERROR;
                            return eReturnCode;
                        }
                    }
                }              
            }
            catch (Exception ex)
            {
                // Exceptions are logged as a projects SystemError message carrying the exception
                // text. eReturnCode keeps whatever value it had when the exception was thrown.
                _listMessages = new List<string>();
                _listMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, (int)CEnumerator.ProjectsMessage.SystemError, _listMessages, (int)CEnumerator.OrderBy.ByKey));
            }
            finally
            {
                Obj.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                Obj = null;
                _listMessages = null;
                _parameter = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Used to get ds format for update, add, remove resource actual duration
        /// </summary>
        /// <returns></returns>
        public DataSet GetSchemaManageResourceActualDuration()
        {
            // This method has no catch block, so exceptions reach the caller. The finally block
            // still closes diagnostics.
            CDiagnostics Obj = new CDiagnostics(ref moBaton);
            DataSet dsManageResrouceActualDuration = null;
            DataTable _dtMain = null;

            try
            {
                Obj.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                CTools _tool = new CTools(ref moBaton);

                #region Input Columns

                // The DataSet carries four tables: INPUT_MAIN, then the add, update and remove
                // tables. ValidateDataManageResourceActualDuration looks each one up by these
                // exact names and requires at least four tables.
                dsManageResrouceActualDuration = new DataSet();

                #region INPUT_MAIN

                // The same _dtMain variable is reused for each table. Each table is added to the
                // DataSet before the variable is pointed at a new DataTable.
                _dtMain = new DataTable();
                _dtMain.TableName = "INPUT_MAIN";

                _tool.AddInputDataColumn(ref _dtMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, false);
                _tool.AddInputDataColumn(ref _dtMain, "ORDER_ID", CEnumerator.DBManager.DataTypes.INT, false);
                // PROCESS_ID and ORDER_ID pass false as the last argument, while BULK_OPERATION_ID
                // passes true.
                _tool.AddInputDataColumn(ref _dtMain, "BULK_OPERATION_ID", CEnumerator.DBManager.DataTypes.INT, true);

                dsManageResrouceActualDuration.Tables.Add(_dtMain);

                #endregion INPUT_MAIN

                #region INPUT_ADD_RESOURCE_ACTUAL_DURATION

                _dtMain = new DataTable();
                _dtMain.TableName = "INPUT_ADD_RESOURCE_ACTUAL_DURATION";

                // PROCESS_ID appears in every table, with false as the last argument in each one.
                // INPUT_MAIN's PROCESS_ID is the primary key set at the end.
                _tool.AddInputDataColumn(ref _dtMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, false);
                _tool.AddInputDataColumn(ref _dtMain, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, true);
                _tool.AddInputDataColumn(ref _dtMain, "GROUP_ID", CEnumerator.DBManager.DataTypes.INT, true);
                _tool.AddInputDataColumn(ref _dtMain, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.INT, true);
                _tool.AddInputDataColumn(ref _dtMain, "DISCIPLINE_CODE", CEnumerator.DBManager.DataTypes.STRING, true);
                _tool.AddInputDataColumn(ref _dtMain, "ACTUAL_DATE", CEnumerator.DBManager.DataTypes.DATETIME, true);
                _tool.AddInputDataColumn(ref _dtMain, "ACTUAL_DURATION", CEnumerator.DBManager.DataTypes.DECIMAL, true);
                _tool.AddInputDataColumn(ref _dtMain, "BOOKING_CODE_ID", CEnumerator.DBManager.DataTypes.INT, true);

                dsManageResrouceActualDuration.Tables.Add(_dtMain);

                #endregion INPUT_ADD_RESOURCE_ACTUAL_DURATION

                #region INPUT_UPDATE_RESOURCE_ACTUAL_DURATION

                _dtMain = new DataTable();
                _dtMain.TableName = "INPUT_UPDATE_RESOURCE_ACTUAL_DURATION";

                // Unlike the add table, the update table declares ACTIVITY_ID, ACTUAL_DATE,
                // ACTUAL_DURATION and BOOKING_CODE_ID as STRING. Values for them are therefore
                // supplied as text.
                _tool.AddInputDataColumn(ref _dtMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, false);
                _tool.AddInputDataColumn(ref _dtMain, "ORDER_RESOURCE_ACTUAL_ID", CEnumerator.DBManager.DataTypes.INT, true);
                _tool.AddInputDataColumn(ref _dtMain, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.STRING, true);
                _tool.AddInputDataColumn(ref _dtMain, "DISCIPLINE_CODE", CEnumerator.DBManager.DataTypes.STRING, true);
                _tool.AddInputDataColumn(ref _dtMain, "ACTUAL_DATE", CEnumerator.DBManager.DataTypes.STRING, true);
                _tool.AddInputDataColumn(ref _dtMain, "ACTUAL_DURATION", CEnumerator.DBManager.DataTypes.STRING, true);
                _tool.AddInputDataColumn(ref _dtMain, "BOOKING_CODE_ID", CEnumerator.DBManager.DataTypes.STRING, true);

                dsManageResrouceActualDuration.Tables.Add(_dtMain);

                #endregion INPUT_UPDATE_RESOURCE_ACTUAL_DURATION

                #region INPUT_REMOVE_RESOURCE_ACTUAL_DURATION

                _dtMain = new DataTable();
                _dtMain.TableName = "INPUT_REMOVE_RESOURCE_ACTUAL_DURATION";

                // A removal row needs only PROCESS_ID and the ORDER_RESOURCE_ACTUAL_ID of the
                // record to remove.
                _tool.AddInputDataColumn(ref _dtMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, false);
                _tool.AddInputDataColumn(ref _dtMain, "ORDER_RESOURCE_ACTUAL_ID", CEnumerator.DBManager.DataTypes.INT, true);


                dsManageResrouceActualDuration.Tables.Add(_dtMain);

                #endregion INPUT_REMOVE_RESOURCE_ACTUAL_DURATION

                #endregion Input Columns

                // PRIMARY KEY FOR DATATABLE
                dsManageResrouceActualDuration.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { dsManageResrouceActualDuration.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                Obj.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                Obj = null;
                _dtMain = null;
            }

            return dsManageResrouceActualDuration;
        }

        private CEnumerator.ReturnCode ValidateDataManageResourceActualDuration(DataSet oDsInput)
        {
            CDiagnostics Obj = new CDiagnostics(ref moBaton);
            // Starts as ERROR and becomes SUCCESS only when all four table checks pass.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.ERROR;
            String _Key = string.Empty;
            String _Required = string.Empty;
            String _AssumeDefaultIfNull = string.Empty;

            List<CMessage> _listoValidationMessages = null;
            List<string> _listMessages = null;

            bool _bIsMainOK = false;
            bool _bIsInputAddResourceOk = false;
            bool _bIsInputUpdateResourceOk = false;
            bool _bIsInputRemoveResourceOk = false;

            try
            {
                Obj.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (oDsInput != null)
                {
                    // Collects messages from all four table checks. The finally block copies them
                    // into moBaton.Messages, even if an exception cut the checks short.
                    _listoValidationMessages = new List<CMessage>();

                    // Fewer than four tables fails at once with the DTSCHEDULE module's
                    // count-mismatch message. The validation list is still empty at that point, so
                    // the finally block adds nothing more.
                    if (oDsInput.Tables.Count < 4)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DTSCHEDULE, (int)CEnumerator.DTScheduleMessage.InputParameterCountMismatch, null));
                        return eReturnCode;
                    }

                    CTools _Tool = new CTools(ref moBaton);

                    // INPUT_MAIN
                    _Key = "INPUT_MAIN";
                    _Required = "PROCESS_ID,ORDER_ID,BULK_OPERATION_ID";
                    _AssumeDefaultIfNull = "PROCESS_ID,ORDER_ID";

                    // Each call takes a table key, a comma-separated list of required columns and
                    // a comma-separated list of columns to default when null. The DataSet is
                    // passed by ref, along with the shared message list.
                    _bIsMainOK = _Tool.ValidateInputDataTable(CEnumerator.Modules.PROJECTS, ref _listoValidationMessages, ref oDsInput, _Key, _Required, _AssumeDefaultIfNull);

                    // INPUT_ADD_RESOURCE_ACTUAL_DURATION
                    _Key = "INPUT_ADD_RESOURCE_ACTUAL_DURATION";
                    _Required = "PROCESS_ID,LOGIN_NAME,ACTIVITY_ID,DISCIPLINE_CODE,ACTUAL_DATE,ACTUAL_DURATION,BOOKING_CODE_ID";

                    // For the child tables, the default-if-null list is filled only when the table
                    // exists and has rows. An empty table is checked with an empty list, so an
                    // empty add table still reaches the validator with only its required columns.
                    if (oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"] != null && oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows.Count > 0)
                    {
                        // BOOKING_CODE_ID is required here but is not in the default-if-null list.
                        _AssumeDefaultIfNull = "PROCESS_ID,LOGIN_NAME,ACTIVITY_ID,DISCIPLINE_CODE,ACTUAL_DATE,ACTUAL_DURATION";
                    }
                    else
                    {
                        _AssumeDefaultIfNull = string.Empty;
                    }

                    _bIsInputAddResourceOk = _Tool.ValidateInputDataTable(CEnumerator.Modules.PROJECTS, ref _listoValidationMessages, ref oDsInput, _Key, _Required, _AssumeDefaultIfNull);

                    // INPUT_UPDATE_RESOURCE_ACTUAL_DURATION
                    _Key = "INPUT_UPDATE_RESOURCE_ACTUAL_DURATION";
                    _Required = "PROCESS_ID,ORDER_RESOURCE_ACTUAL_ID,ACTIVITY_ID,DISCIPLINE_CODE,ACTUAL_DATE,ACTUAL_DURATION,BOOKING_CODE_ID";

                    if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"] != null && oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows.Count > 0)
                    {
                        // Only the two id columns get defaults for the update table. The other
                        // five required columns get no default.
                        _AssumeDefaultIfNull = "PROCESS_ID,ORDER_RESOURCE_ACTUAL_ID";
                    }
                    else
                    {
                        _AssumeDefaultIfNull = string.Empty;
                    }

                    _bIsInputUpdateResourceOk = _Tool.ValidateInputDataTable(CEnumerator.Modules.PROJECTS, ref _listoValidationMessages, ref oDsInput, _Key, _Required, _AssumeDefaultIfNull);

                    // INPUT_REMOVE_RESOURCE_ACTUAL_DURATION
                    _Key = "INPUT_REMOVE_RESOURCE_ACTUAL_DURATION";
                    _Required = "PROCESS_ID,ORDER_RESOURCE_ACTUAL_ID";

                    if (oDsInput.Tables["INPUT_REMOVE_RESOURCE_ACTUAL_DURATION"] != null && oDsInput.Tables["INPUT_REMOVE_RESOURCE_ACTUAL_DURATION"].Rows.Count > 0)
                    {
                        _AssumeDefaultIfNull = "PROCESS_ID,ORDER_RESOURCE_ACTUAL_ID";
                    }
                    else
                    {
                        _AssumeDefaultIfNull = string.Empty;
                    }

                    // All four checks run regardless of earlier results, so a single call reports
                    // problems from every table at once.
                    _bIsInputRemoveResourceOk = _Tool.ValidateInputDataTable(CEnumerator.Modules.PROJECTS, ref _listoValidationMessages, ref oDsInput, _Key, _Required, _AssumeDefaultIfNull);

                    // Success needs every table to pass. For example, a valid INPUT_MAIN with a
                    // failing remove table still returns ERROR.
                    if (_bIsMainOK && _bIsInputAddResourceOk && _bIsInputUpdateResourceOk&& _bIsInputRemoveResourceOk)
                    {
                        eReturnCode = CEnumerator.ReturnCode.SUCCESS;
                    }
                }
                else
                {
                    // A null DataSet adds the projects InputParameterInvalid message and returns
                    // ERROR without any table being checked.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, (int)CEnumerator.ProjectsMessage.InputParameterInvalid, null));
                }
            }
            catch (Exception ex)
            {
                _listMessages = new List<string>();
                _listMessages.Add(ex.Message);
                // An exception during validation becomes a projects SystemError message carrying
                // the exception text, and the method returns ERROR.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, (int)CEnumerator.ProjectsMessage.SystemError, _listMessages, (int)CEnumerator.OrderBy.ByKey));
            }
            finally
            {
                if (_listoValidationMessages != null && _listoValidationMessages.Count > 0)
                {
                    // Validation messages are appended after any SystemError message added in the
                    // catch block, so they follow it in moBaton.Messages.
                    moBaton.Messages.AddRange(_listoValidationMessages);
                }
                Obj.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                _listMessages = null;
                _listoValidationMessages = null;
                Obj = null;
            }
            return eReturnCode;
        }
    }
}
