/*
 * Serves two master-data requests: reading a characteristic's list of values, and applying a batch
 * of add and delete edits to a revision series. Problems are reported by adding messages to
 * moBaton.Messages, and each method catches any exception and turns it into a message.
 * ManageRevisionSeriesList calls ValidateManageRevisionSeriesList first and stops if it returns
 * Error. Otherwise it builds every statement into one list: new detail rows, deletions, the
 * master's revision counter update and a module step. It passes that list to a single ExecuteSQL
 * call and logs the change if the call succeeds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_DataContract.Document;
using Microsoft.SqlServer.Server;
using System.DirectoryServices;

namespace PelvaNix
{
    public partial class CMaster
    {
        #region "Custom Properties"
        /// <summary>
        /// Returns the list-of-values rows for a characteristic within a class, optionally narrowed
        /// to one order. If access is denied or the ids are invalid, the caller gets the empty
        /// DataResponse created at the start. Only the invalid-id path adds a message of its own
        /// here.
        /// </summary>
        public DataResponse GetCustomCharLOVMaster(GetCustomCharLOVMasterRequest oGetCustomCharLOVMasterRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CCustomProperties oCustomProperties = new CCustomProperties(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            DataResponse dResponse = new DataResponse();
            List<string> oParameters = null;
            List<string> oParametersEx = null;
            Dictionary<string, string> dicSQL = null;
            int iCharId = -1;
            int iClassId = -1;
            int iOrderId = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                oDBManager = new CDBManager(ref moBaton);
                CSecurity o = new CSecurity(ref moBaton);
                // Checks the Access right on masters security object 30 for the logged-in user.
                // Any result other than Allowed ends the call.
                if (o.CheckSecurity<Wrench_Shared.CEnumerator.Masters.Security>(CEnumerator.Objects.Masters, 30, Wrench_Shared.CEnumerator.Masters.Security.Access, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allowed)
                {
                    return dResponse;
                }

                // Both ids must be present and above zero. For example, CHAR_ID 5 with CLASS_ID 0
                // fails, posts MASTERS_INVALID_PARAMETERS and returns.
                if (oGetCustomCharLOVMasterRequest.CHAR_ID != null &&
                    oGetCustomCharLOVMasterRequest.CHAR_ID > 0 &&
                    oGetCustomCharLOVMasterRequest.CLASS_ID != null &&
                    oGetCustomCharLOVMasterRequest.CLASS_ID > 0)
                {
                    iCharId = oGetCustomCharLOVMasterRequest.CHAR_ID.Value; iClassId = oGetCustomCharLOVMasterRequest.CLASS_ID.Value;
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, CGlobals.MASTERS_INVALID_PARAMETERS), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return dResponse;
                }

                // ORDER_ID is optional. A null, zero or negative value leaves iOrderId at -1,
                // which selects the query without an order further down.
                if (oGetCustomCharLOVMasterRequest.ORDER_ID != null && oGetCustomCharLOVMasterRequest.ORDER_ID > 0)
                {
                    iOrderId = oGetCustomCharLOVMasterRequest.ORDER_ID.Value;
                }

                // Parameters are positional: char id, then class id, then the order id for the
                // ordered query only. For example, CHAR_ID 7, CLASS_ID 3 and ORDER_ID 12 give
                // ["7","3","12"] with SQL_MASTERS_LOV_TABLE_SELECT_ORDER. Without an order the
                // list is ["7","3"] with SQL_MASTERS_LOV_TABLE_SELECT. Either way the result is
                // stored under the key "LOV".
                dicSQL = new Dictionary<string, string>();
                oParameters = new List<string>();
                oParameters.Add(iCharId.ToString());
                oParameters.Add(iClassId.ToString());
                if (iOrderId < 0)
                {
                    dicSQL.Add("LOV", CSQLManager.GetSQL(CEnumerator.Modules.Masters, CGlobals.SQL_MASTERS_LOV_TABLE_SELECT, oParameters));
                }
                else
                {
                    oParameters.Add(iOrderId.ToString());
                    dicSQL.Add("LOV", CSQLManager.GetSQL(CEnumerator.Modules.Masters, CGlobals.SQL_MASTERS_LOV_TABLE_SELECT_ORDER, oParameters));
                }

                // A null response from GetData is reported as no list being available. Any
                // non-null response marks the message status as Success, even if it holds no rows.
                dResponse = oDBManager.GetData(dicSQL);
                if (dResponse == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, CGlobals.MASTERS_LOV_NOT_AVAILABLE), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return dResponse;
                }
                else
                {
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Success;
                }

            }
            catch (Exception ex)
            {
                // The exception text becomes the single parameter of the EXCEPTION_CSERVER_MASTER
                // message. dResponse is returned as it stood when the exception was thrown.
                oParametersEx = new List<string>();
                oParametersEx.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, CGlobals.EXCEPTION_CSERVER_MASTER, oParametersEx, 1), "",
                        -1, -1, "", 1, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                // Runs on every path, including the early returns, so each Enter diagnosis is
                // paired with an Exit.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null; oDBManager = null;
                oParameters = null; oParametersEx = null;
            }
            return dResponse;
        }
        #endregion

        #region "Revision Series Master"
        /// <summary>
        /// Applies the add and delete items of one revision series. Returns Error unless validation
        /// passes and ExecuteSQL returns Success.
        /// </summary>
        public CEnumerator.ReturnCode ManageRevisionSeriesList(RevisionSeriesListMaster oRevisionSeriesListMaster)
        {
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Error; 
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            DataSet dsParm = new DataSet();
            DataSet dsTmp = null;
            List<string> oParameters = null;
            List<string> oParametersEx = null;
            List<string> oSQL = new List<string>();
            int iRev = -1, iCntr = -1;
            string sDescr = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                // Validation also rejects a null request or a null list, which is what allows
                // revisionSeriesList to be indexed in the loop below without a null check.
                if (ValidateManageRevisionSeriesList(oRevisionSeriesListMaster) == CEnumerator.ReturnCode.Error) return iReturn;

                oParameters = new List<string>();
                oParameters.Add(oRevisionSeriesListMaster.REV_SERIES_ID.ToString());
                // Re-reads the master row to get USE_MINOR and DESCR. A missing row is reported as
                // a series that does not exist.
                dsTmp = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Masters, CGlobals.SQL_MASTERS_REVSERIES_MASTER_SELECT, oParameters), false);
                if (dsTmp == null || dsTmp.Tables.Count == 0 || dsTmp.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, CGlobals.MASTERS_REVSERIESID_NOT_EXIST), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return iReturn;
                }

                dsParm = new DataSet();
                CSQLManager.MakeParm(ref dsParm, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Integer, oRevisionSeriesListMaster.REV_SERIES_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // iRev starts at the highest revision number already stored in the detail table
                // for this series. For example, if the maximum is 4 and two adds follow, they get
                // 5 and 6, and iRev ends at 6.
                if (oDBManager.GetFieldValue<int>(CDBCL.DB_REVSERIES_DTL_MSTR, CDBCL.DB_FIELD_MAX_REVNO, ref iRev, dsParm) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, CGlobals.MASTERS_REVSERIESID_NOT_EXIST), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return iReturn;
                }

                // A USE_MINOR value of 1 means the series uses minor numbers. Text that cannot be
                // converted throws here, and the catch block reports it.
                iCntr = System.Convert.ToInt32(dsTmp.Tables[0].Rows[0]["USE_MINOR"].ToString());
                sDescr = dsTmp.Tables[0].Rows[0]["DESCR"].ToString();

                // execute SQL in the list objRevisonSeriesListMaster.revisionSeriesList
                oSQL = new List<string>();
                // Statements are only collected here, not run. The order of the items decides
                // which internal number each add receives.
                for (int i = 0; i < oRevisionSeriesListMaster.revisionSeriesList.Count; i++)
                {
                    // A null OPERATION_ID throws at .Value. The catch block then reports it, and
                    // nothing is executed.
                    switch (oRevisionSeriesListMaster.revisionSeriesList[i].OPERATION_ID.Value)
                    {
                        case 0: // Add Op
                            dsParm = new DataSet();
                            // The increment happens before the parameters are built, so each add
                            // takes the next number after the previous one.
                            iRev++;
                            CSQLManager.MakeParm(ref dsParm, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Integer, oRevisionSeriesListMaster.REV_SERIES_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref dsParm, "INTERNAL_REV_NO", CEnumerator.DBManager.DataTypes.Integer, iRev.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref dsParm, "EXTERNAL_REV_NO", CEnumerator.DBManager.DataTypes.String, oRevisionSeriesListMaster.revisionSeriesList[i].EXTERNAL_REV_NO.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // When USE_MINOR is 1, the minor field takes the request's minor
                            // value. Otherwise it repeats the external number, so the column is
                            // filled in both cases.
                            if (iCntr == 1)
                            {
                                CSQLManager.MakeParm(ref dsParm, "EXTERNAL_REV_NO_MINOR", CEnumerator.DBManager.DataTypes.String, oRevisionSeriesListMaster.revisionSeriesList[i].EXTERNAL_REV_NO_MINOR.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            }
                            else
                            {
                                CSQLManager.MakeParm(ref dsParm, "EXTERNAL_REV_NO_MINOR", CEnumerator.DBManager.DataTypes.String, oRevisionSeriesListMaster.revisionSeriesList[i].EXTERNAL_REV_NO.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            }

                            // Builds the statement for the detail table from the parameter set
                            // assembled above.
                            oSQL.Add(CSQLManager.GetSQL(CDBCL.DB_REVSERIES_DTL_MSTR, dsParm));
                            break;

                        // Items already stored and left unchanged produce no statement.
                        case 1: // existing: no update - do nothing
                            break;

                        // Deletes by series id and internal number. iRev is not lowered, so later
                        // adds continue from the old maximum. For example, with a maximum of 6,
                        // deleting 6 and then adding one item gives the new item 7.
                        case 2: // Delete operation
                            oParameters = new List<string>();
                            oParameters.Add(oRevisionSeriesListMaster.REV_SERIES_ID.ToString());
                            oParameters.Add(oRevisionSeriesListMaster.revisionSeriesList[i].INTERNAL_REV_NO.ToString());
                            oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Masters, CGlobals.SQL_MASTERS_REVISIONSERIES_DTL_DELETE, oParameters));
                            break;

                        // Any other operation id is skipped without a statement or a message.
                        default:
                            continue;
                    }
                }

                // update revision no, etc.
                oParameters = new List<string>();
                // Writes the final iRev back to the series master. This statement is added even
                // when the batch contains no adds.
                oParameters.Add(oRevisionSeriesListMaster.REV_SERIES_ID.ToString());
                oParameters.Add(iRev.ToString());
                oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Masters, CGlobals.SQL_MASTERS_REVSERIESMASTER_UPDATE, oParameters));

                // The module step for the series is also always added. Because of these two
                // statements, oSQL is never empty by the time of the check below.
                oParameters = new List<string>();
                oParameters.Add(oRevisionSeriesListMaster.REV_SERIES_ID.ToString());
                oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Masters, CGlobals.SQL_MASTERS_REVISIONSERIESSETMODULE, oParameters));

                // execute SQL
                if (oSQL.Count > 0)
                {
                    // All inserts, deletes and both updates go through this one call. iReturn
                    // stays Error if it is skipped or fails.
                    iReturn = oDBManager.ExecuteSQL(oSQL);
                }

                if (iReturn == CEnumerator.ReturnCode.Success) 
                {
                    // Logs an Update on object 53, the same object whose right is checked during
                    // validation. The series description read earlier is included in the log text.
                    LogOperation(CEnumerator.Masters.Operations.Update, 53, (int)oRevisionSeriesListMaster.REV_SERIES_ID, 
                        sDescr + " Revision series updated");
                    iReturn = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // Same exception reporting as the other methods. iReturn keeps whatever value it
                // had when the exception was thrown.
                oParametersEx = new List<string>();
                oParametersEx.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, CGlobals.EXCEPTION_CSERVER_MASTER, oParametersEx, 1), "",
                        -1, -1, "", 1, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                // Runs on every path, including the early returns, so each Enter diagnosis is
                // paired with an Exit.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oParametersEx = null;
                dsTmp = null;
                dsParm = null;
                oSQL = null;
            }
            return iReturn;
        }

        /// <summary>
        /// Checks the whole batch before anything is written. Failures set bValidRun instead of
        /// returning, so one call reports every bad item. Returns Success only when no item failed.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageRevisionSeriesList(RevisionSeriesListMaster oRevisionSeriesListMaster)
        {
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Error;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            CDocument oDocument = new CDocument(ref moBaton);
            DataSet dsParm = new DataSet();
            DataSet dsTmp = null, dsChk = null, dsChk2 = null;
            List<string> oParameters = null;
            List<string> oParametersEx = null;
            List<string> oSQL = new List<string>();
            string sTmp = string.Empty;
            bool bValidRun = true;
            int iCntr = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                if (oRevisionSeriesListMaster == null || oRevisionSeriesListMaster.revisionSeriesList == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, CGlobals.MASTERS_INVALID_PARAMETERS), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return iReturn;
                }

                // Admin users skip the permission check. Everyone else needs the
                // RevisionSeries_Create right on object 53, even when the batch only deletes.
                if (!oTools.IsAdminUser(moBaton.msLoginName))
                {
                    if (oSecurity.CheckSecurity<Wrench_Shared.CEnumerator.Masters.Security>(CEnumerator.Objects.Masters, 53, Wrench_Shared.CEnumerator.Masters.Security.RevisionSeries_Create, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allowed)
                    {
                        return iReturn;
                    }
                }

                oParameters = new List<string>();
                oParameters.Add(oRevisionSeriesListMaster.REV_SERIES_ID.ToString());
                // Loads the master row and the existing detail rows. The operator and the bound
                // are passed as query parameters, so every internal number above -1 is included.
                dsTmp = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Masters, CGlobals.SQL_MASTERS_REVSERIES_MASTER_SELECT, oParameters), false);
                oParameters = new List<string>();
                oParameters.Add(oRevisionSeriesListMaster.REV_SERIES_ID.ToString());
                oParameters.Add(">");
                oParameters.Add("-1"); // ISOLATE RECORDS ON CERTAIN INTERVAL
                dsChk = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Masters, CGlobals.SQL_MASTERS_REVISONSERIESDETAIL_SELECTBYID_ORDERED, oParameters), false);
                // A missing master row or a missing detail table is rejected. An empty detail
                // table is allowed, which lets a new series receive its first adds.
                if (dsTmp == null || dsTmp.Tables.Count == 0 || dsTmp.Tables[0].Rows.Count == 0 ||
                    dsChk == null || dsChk.Tables.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, CGlobals.MASTERS_INVALID_REVSERIES_OR_REVISIONS), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return iReturn;
                }

                // Parsed the same way as in ManageRevisionSeriesList. A value of 1 turns on the
                // minor-number rule checked at the end of the loop.
                iCntr = System.Convert.ToInt32(dsTmp.Tables[0].Rows[0]["USE_MINOR"].ToString());

                for (int i = 0; i < oRevisionSeriesListMaster.revisionSeriesList.Count; i++)
                {
                    // The switch is on the nullable id. A null id or 1 matches no case and goes
                    // straight to the minor-number check.
                    switch (oRevisionSeriesListMaster.revisionSeriesList[i].OPERATION_ID)
                    {
                        case 0: // Add operation

                            // check if it already exists
                            if (dsChk.Tables[0].Rows.Count > 0)
                            {
                                // An add is a duplicate when its external number matches an
                                // existing row; the internal number is assigned on save. Single
                                // quotes are doubled because the value is placed inside a
                                // DataTable.Select filter string literal.
                                if (dsChk.Tables[0].Select("EXTERNAL_REV_NO = '" + (oRevisionSeriesListMaster.revisionSeriesList[i].EXTERNAL_REV_NO ?? string.Empty).Replace("'", "''") + "'").Length != 0)
                                {
                                    // The message parameter repeats the external number the user
                                    // submitted, so the error names the duplicate.
                                    oParameters = new List<string>();
                                    oParameters.Add("External Revision Number ("
                                        + oRevisionSeriesListMaster.revisionSeriesList[i].EXTERNAL_REV_NO);
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, CGlobals.MASTERS_ALREADY_EXISTS, oParameters, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                    // Marking the run invalid instead of returning lets the loop
                                    // report every other bad item in the same call.
                                    bValidRun = false;
                                }
                            }

                            break;

                        case 2: // Delete operation: check if revisions is available to delete: there should be no documents/template/revisionseries that refers this sequence

                            // check if it already exists
                            if (dsChk.Tables[0].Select("INTERNAL_REV_NO = " + oRevisionSeriesListMaster.revisionSeriesList[i].INTERNAL_REV_NO.Value).Length < 1)
                            {
                                // The number to delete must exist among the current detail rows. A
                                // null INTERNAL_REV_NO throws at .Value and ends in the catch
                                // block.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, CGlobals.MASTERS_REVISIONNO_NOT_AVAILABLE), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                bValidRun = false;
                            }

                            // check it in document revision / template revision table / module master
                            oParameters = new List<string>();
                            // Asks how many records in each module still refer to this series and
                            // internal number.
                            oParameters.Add(oRevisionSeriesListMaster.REV_SERIES_ID.Value.ToString());
                            oParameters.Add(oRevisionSeriesListMaster.revisionSeriesList[i].INTERNAL_REV_NO.Value.ToString());

                            dsChk2 = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Masters, CGlobals.SQL_MASTERS_REVISONSERIESDETAIL_USAGE_ALL, oParameters), false);
                            // An empty usage result is treated as a failed check, not as proof
                            // that the revision is unused.
                            if (dsChk2 == null || dsChk2.Tables.Count == 0 || dsChk2.Tables[0].Rows.Count < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, CGlobals.REVSERIESCHECK_FAILED), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                bValidRun = false;
                            }
                            else
                            {
                                // Each usage row gives a module name and a count. For example, the
                                // rows (Document, 2) and (Template, 0) produce the message
                                // parameter "Document". Duplicate module names are listed only
                                // once.
                                if (dsChk2.Tables[0].Select("ICOUNT > 0").Length > 0)
                                {
                                    // aggregate all modules with count more than 0:
                                    string[] docTypes = dsChk2.Tables[0].AsEnumerable().Where(x => x.Field<int>("ICOUNT") > 0).Select(s => s.Field<string>("Module")).Distinct().ToArray();

                                    oParameters = new List<string>();
                                    oParameters.Add(string.Join(",", docTypes));
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, CGlobals.MASTERS_REVSERIESDELETE_FAILED, oParameters, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                    bValidRun = false;
                                }
                            }

                            break;
                    }

                    // Applies to every item, including unchanged ones and deletes: when USE_MINOR
                    // is 1, a minor number must be supplied.
                    if (iCntr == 1 && oRevisionSeriesListMaster.revisionSeriesList[i].EXTERNAL_REV_NO_MINOR == null)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, CGlobals.USE_MINOR_UNDEFINED), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                        bValidRun = false;
                    }
                }

                // bValidRun stays true only if no check above failed.
                if (bValidRun) { iReturn = CEnumerator.ReturnCode.Success; }
            }
            catch (Exception ex)
            {
                // The exception text is posted as the single message parameter, and the method
                // returns Error.
                oParametersEx = new List<string>();
                oParametersEx.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, CGlobals.EXCEPTION_CSERVER_MASTER, oParametersEx, 1), "",
                        -1, -1, "", 1, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                // Runs on every path, including the early returns, so each Enter diagnosis is
                // paired with an Exit.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oParametersEx = null;
                dsTmp = null;
                dsChk = null;
                dsChk2 = null;
                dsParm = null;
                oSQL = null;
            }
            return iReturn;
        }
        #endregion "Revision Series Master"

    }
}
