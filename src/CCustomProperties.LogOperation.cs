/*
 * Writes one audit-log entry for a change to an object, choosing the log table, its column names
 * and the id sequence from the object type passed in. Each branch takes a new log id from the
 * owning module's id generator. It then adds one named value per column to a DataSet through
 * CSQLManager.MakeParm and has CSQLManager.GetSQL build the statement for that table, which
 * CDBManager runs. The PRO_TYPE and SYSTEM branches first read their parent order's row, so their
 * entries are filed under that order at its revision, and BOQ_ITEM first looks up its parent
 * BOQ_ID. Failures are not thrown: they are added to moBaton.Messages and show up in the return
 * code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CCustomProperties
    {
        /// <summary>
        /// Returns SUCCESS once the log statement has run, and also when eObjectType matches no
        /// case, because sSQL then stays empty and nothing runs. It returns VALIDATION_FAILED when
        /// the statement fails or anything throws. iObjectId and iRevisionNo are used as given,
        /// except in PRO_TYPE and SYSTEM, where they can be replaced by the parent order's values.
        /// </summary>
        private CEnumerator.ReturnCode LogOperation(CEnumerator.Objects eObjectType, int iObjectId, int iRevisionNo, string sDescription)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);

            // This value starts pessimistic and changes only on the success line after the
            // statement runs. The early return on a failed statement and the catch block both
            // return it unchanged.
            CEnumerator.ReturnCode eFunctionReturnCode = CEnumerator.ReturnCode.VALIDATION_FAILED;
            List<string> arrErrorMessage = null;
            List<string> oParameters = null;

            DataSet oLogDS = null;
            DataSet oDataSet = null;
            string sSQL = string.Empty;
            // Keeps -1 until a matching case takes a real id from its module's generator.
            int iLoggedId = -1;

            try
            {
                // Starts a timing measurement. The finally block closes it with TIMINGS_COMPLETED,
                // so the pair matches on every exit, including the early return and the exception
                // path.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TIMINGS);
                oDBManager = new CDBManager(ref moBaton);

                // The log tables differ in shape. The id column is ID, OPERATION_ID or
                // OPERATION_LOG_ID, and the user is recorded either as LOGIN_NAME or as the
                // numeric USER_ID. Check the target table before copying parameters from one case
                // to another.
                switch(eObjectType)
                {
                    case CEnumerator.Objects.DOC:
                        CDocument oDocument = new CDocument(ref moBaton);
                        // The new log row's id comes from the document module's own sequence, so
                        // it is independent of the ids in the other log tables.
                        iLoggedId = oDocument.GetNextId(CEnumerator.Document.Identifiers.DOC_OPERATION_LOG_ID, 1);

                        oLogDS = new DataSet();
                        CSQLManager.MakeParm(ref oLogDS, "ID", CEnumerator.DBManager.DataTypes.INT, iLoggedId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        // Document entries are always recorded as EDIT, whatever the caller
                        // changed.
                        CSQLManager.MakeParm(ref oLogDS, "OPERATION_TYPE", CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.DataOperationTypes.EDIT).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        // Only a positive id is written to IDOC_ID. For example, iObjectId 0 or -1
                        // makes MakeParm receive null, so no meaningless id is stored.
                        if (iObjectId > 0)
                        {
                            CSQLManager.MakeParm(ref oLogDS, "IDOC_ID", CEnumerator.DBManager.DataTypes.INT, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        }
                        else
                        {
                            CSQLManager.MakeParm(ref oLogDS, "IDOC_ID", CEnumerator.DBManager.DataTypes.INT, null, CEnumerator.DBManager.DBOperators.EQUALTO);
                        }
                        CSQLManager.MakeParm(ref oLogDS, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUALTO);
                        // The timestamp is taken at second accuracy, so two entries made within
                        // the same second carry equal LOG_TIME values.
                        CSQLManager.MakeParm(ref oLogDS, "LOG_TIME", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.SECOND_ACCURACY), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING, sDescription, CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "INT_REV_NO", CEnumerator.DBManager.DataTypes.INT, iRevisionNo.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        // The IP_ADDRESS column is filled from the workstation id held on moBaton,
                        // not from a separately resolved address.
                        CSQLManager.MakeParm(ref oLogDS, "IP_ADDRESS", CEnumerator.DBManager.DataTypes.STRING, moBaton.msWorkStationID, CEnumerator.DBManager.DBOperators.EQUALTO);

                        // Builds the statement from the table name and every parameter added
                        // above. Each column value must therefore be in oLogDS before this call.
                        sSQL = CSQLManager.GetSQL("DOC_OPERATION_LOG", oLogDS);
                        break;

                    // WBS entries record the caller's object type and id directly, and iObjectId
                    // is written unconditionally, with no positive check as in the DOC case.
                    case CEnumerator.Objects.WBS:
                        oLogDS = new DataSet();

                        CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref moBaton);
                        iLoggedId = oWBS.GetNextId(CEnumerator.WorkBreakdownStructure.Identifiers.WBS_OPERATION_LOG_ID, 1);
                        CSQLManager.MakeParm(ref oLogDS, "OPERATION_ID", CEnumerator.DBManager.DataTypes.INT, iLoggedId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "OPERATION_TYPE", CEnumerator.DBManager.DataTypes.INT, Convert.ToString((int)CEnumerator.DataOperationTypes.EDIT), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.INT, Convert.ToString((int)eObjectType), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INT, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "LOG_TIME", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.SECOND_ACCURACY), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING, sDescription, CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "REVISION_NO", CEnumerator.DBManager.DataTypes.INT, iRevisionNo.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "IP_ADDRESS", CEnumerator.DBManager.DataTypes.STRING, moBaton.msWorkStationID, CEnumerator.DBManager.DBOperators.EQUALTO);

                        sSQL = CSQLManager.GetSQL("WBS_OPERATION_LOG", oLogDS);
                        break;

                    case CEnumerator.Objects.ORDER:     //PROJECT

                        oLogDS = new DataSet();

                        // Prefixes "Project " and removes every trailing semicolon: "Name
                        // changed;;" becomes "Project Name changed". A null sDescription throws
                        // here and ends in the catch block.
                        sDescription = "Project " + sDescription.TrimEnd(';');

                        CProjects oOrder = new CProjects(ref moBaton);
                        iLoggedId = oOrder.GetNextId(CEnumerator.Project.Identifiers.ORDER_OPERATION_LOG_ID, 1);
                        CSQLManager.MakeParm(ref oLogDS, "OPERATION_ID", CEnumerator.DBManager.DataTypes.INT, iLoggedId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        // Order entries are recorded as ADD, unlike the EDIT used for documents,
                        // WBS and BOQ items.
                        CSQLManager.MakeParm(ref oLogDS, "OPERATION_TYPE", CEnumerator.DBManager.DataTypes.INT, Convert.ToString((int)CEnumerator.DataOperationTypes.ADD), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.INT, Convert.ToString((int)eObjectType), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INT, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "LOG_TIME", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.SECOND_ACCURACY), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING, sDescription, CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "REVISION_NO", CEnumerator.DBManager.DataTypes.INT, iRevisionNo.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "IP_ADDRESS", CEnumerator.DBManager.DataTypes.STRING, moBaton.msWorkStationID, CEnumerator.DBManager.DBOperators.EQUALTO);

                        sSQL = CSQLManager.GetSQL("ORDER_OPERATION_LOG", oLogDS);
                        break;

                    // On entry iObjectId identifies the project type row. Query 11 of the LIBR
                    // module is run with that id as its only parameter, to find the order it
                    // belongs to.
                    case CEnumerator.Objects.PRO_TYPE:      // PROJECT

                        // GET ORDER DETAILS

                        oDataSet = new DataSet();
                        oParameters = new List<string>();
                        oParameters.Add(iObjectId.ToString());
                        oDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.LIBR, 11, oParameters), false);

                        // If no row comes back, iObjectId, iRevisionNo and sDescription keep the
                        // caller's values. The description then gets neither the prefix nor the
                        // semicolon trimming.
                        if(oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                        {
                            // int.TryParse sets the out value to 0 when parsing fails, so a null
                            // or non-numeric ORDER_ID or INT_REV_NO overwrites the caller's value
                            // with 0 rather than keeping it.
                            int.TryParse(oDataSet.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iObjectId);
                            int.TryParse(oDataSet.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iRevisionNo);
                            // Example: ORDER_TYPE_DESC "Civil" with sDescription "Updated;" gives
                            // "Project Type 'Civil' Updated".
                            sDescription = "Project Type '" + oDataSet.Tables[0].Rows[0]["ORDER_TYPE_DESC"].ToString() + "' " + sDescription.TrimEnd(';');
                        }

                        // LOG OPERATION
                        oLogDS = new DataSet();

                        CProjects oProType = new CProjects(ref moBaton);
                        iLoggedId = oProType.GetNextId(CEnumerator.Project.Identifiers.ORDER_OPERATION_LOG_ID, 1);
                        CSQLManager.MakeParm(ref oLogDS, "OPERATION_ID", CEnumerator.DBManager.DataTypes.INT, iLoggedId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        // Recorded as REFERENCE_ADD with OBJECT_TYPE set to ORDER rather than
                        // PRO_TYPE. Together with the order id read above, this files the entry in
                        // the owning order's history.
                        CSQLManager.MakeParm(ref oLogDS, "OPERATION_TYPE", CEnumerator.DBManager.DataTypes.INT, Convert.ToString((int)CEnumerator.DataOperationTypes.REFERENCE_ADD), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.Objects.ORDER).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INT, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "LOG_TIME", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.SECOND_ACCURACY), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING, sDescription, CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "REVISION_NO", CEnumerator.DBManager.DataTypes.INT, iRevisionNo.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "IP_ADDRESS", CEnumerator.DBManager.DataTypes.STRING, moBaton.msWorkStationID, CEnumerator.DBManager.DBOperators.EQUALTO);

                        sSQL = CSQLManager.GetSQL("ORDER_OPERATION_LOG", oLogDS);
                        break;

                    // Same shape as PRO_TYPE, but it reads the parent order through LIBR query 16
                    // and describes the entry by SYSTEM_CODE.
                    case CEnumerator.Objects.SYSTEM:

                        // GET ORDER DETAILS

                        oDataSet = new DataSet();
                        oParameters = new List<string>();
                        oParameters.Add(iObjectId.ToString());
                        oDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.LIBR, 16, oParameters), false);

                        if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDataSet.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iObjectId);
                            int.TryParse(oDataSet.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iRevisionNo);
                            // Example: SYSTEM_CODE "S-01" with sDescription "Renamed;" gives
                            // "System 'S-01' Renamed".
                            sDescription = "System '" + oDataSet.Tables[0].Rows[0]["SYSTEM_CODE"].ToString() + "' " + sDescription.TrimEnd(';');
                        }

                        // LOG OPERATION
                        oLogDS = new DataSet();

                        CProjects oSystem = new CProjects(ref moBaton);
                        iLoggedId = oSystem.GetNextId(CEnumerator.Project.Identifiers.ORDER_OPERATION_LOG_ID, 1);
                        CSQLManager.MakeParm(ref oLogDS, "OPERATION_ID", CEnumerator.DBManager.DataTypes.INT, iLoggedId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        // System entries are recorded as ADD, while project type entries use
                        // REFERENCE_ADD. Both go to the order log with OBJECT_TYPE set to ORDER.
                        CSQLManager.MakeParm(ref oLogDS, "OPERATION_TYPE", CEnumerator.DBManager.DataTypes.INT, Convert.ToString((int)CEnumerator.DataOperationTypes.ADD), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.Objects.ORDER).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INT, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "LOG_TIME", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.SECOND_ACCURACY), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING, sDescription, CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "REVISION_NO", CEnumerator.DBManager.DataTypes.INT, iRevisionNo.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "IP_ADDRESS", CEnumerator.DBManager.DataTypes.STRING, moBaton.msWorkStationID, CEnumerator.DBManager.DBOperators.EQUALTO);

                        sSQL = CSQLManager.GetSQL("ORDER_OPERATION_LOG", oLogDS);
                        break;

                    case CEnumerator.Objects.BOQ_ITEM:
                        // The -1 here is what gets logged as BOQ_ID if GetFieldValue leaves the
                        // variable unchanged.
                        int iBOQId = -1;

                        oLogDS = new DataSet();

                        // Here oLogDS holds only the lookup condition, BOQ_ITEM_ID equal to the
                        // item id, and not log columns.
                        CSQLManager.MakeParm(ref oLogDS, "BOQ_ITEM_ID", CEnumerator.DBManager.DataTypes.INT, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);

                        // Reads the parent BOQ_ID of the item from BOQ_ITEM_DTL, so the entry can
                        // be filed under the bill of quantity as well as the item.
                        oDBManager.GetFieldValue<Int32>("BOQ_ITEM_DTL", "BOQ_ID", ref iBOQId, oLogDS);
                        CBillOfQuantity oBOQ = new CBillOfQuantity(ref moBaton);
                        iLoggedId = oBOQ.GetNextId(CEnumerator.BillOfQuantity.Identifiers.BOQ_OPERATION_LOG_ID, 1);

                        // A fresh DataSet is required here. Reusing the lookup set would carry its
                        // BOQ_ITEM_ID condition into the log statement a second time.
                        oLogDS = new DataSet();
                        CSQLManager.MakeParm(ref oLogDS, "OPERATION_LOG_ID", CEnumerator.DBManager.DataTypes.INT, iLoggedId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "OPERATION_TYPE", CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.DataOperationTypes.EDIT).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "BOQ_ID", CEnumerator.DBManager.DataTypes.INT, iBOQId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "BOQ_ITEM_ID", CEnumerator.DBManager.DataTypes.INT, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "INT_REV_NO", CEnumerator.DBManager.DataTypes.INT, iRevisionNo.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        // The BOQ log identifies the user by numeric USER_ID from moBaton, not by
                        // login name.
                        CSQLManager.MakeParm(ref oLogDS, "USER_ID", CEnumerator.DBManager.DataTypes.INT, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "LOG_TIME", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.SECOND_ACCURACY), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "LOG_DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING, sDescription, CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "IP_ADDRESS", CEnumerator.DBManager.DataTypes.STRING, moBaton.msWorkStationID.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);

                        sSQL = CSQLManager.GetSQL("BOQ_OPERATION_LOG", oLogDS);

                        break;

                    case CEnumerator.Objects.REGION:

                        CMaster oMaster = new CMaster(ref moBaton);
                        // Region entries use the masters module's log sequence and are written to
                        // MASTER_OPERATION_LOG.
                        iLoggedId = oMaster.GetNextId(CEnumerator.Masters.Identifiers.MAS_OPERATION_LOG_ID, 1);

                        oLogDS = new DataSet();
                        CSQLManager.MakeParm(ref oLogDS, "OPERATION_LOG_ID", CEnumerator.DBManager.DataTypes.INT, iLoggedId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "OPERATION_TYPE", CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.DataOperationTypes.EDIT).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        // MASTER_ID is fixed to MODULE_LOOKUP, and OBJECT_ID carries the caller's
                        // id within that master.
                        CSQLManager.MakeParm(ref oLogDS, "MASTER_ID", CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.Masters.MODULE_LOOKUP).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INT, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "USER_ID", CEnumerator.DBManager.DataTypes.INT, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "LOG_TIME", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.SECOND_ACCURACY), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING, sDescription, CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oLogDS, "IP_ADDRESS", CEnumerator.DBManager.DataTypes.STRING, moBaton.msWorkStationID.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);

                        sSQL = CSQLManager.GetSQL("MASTER_OPERATION_LOG", oLogDS);
                        break;
                }

                // An empty or whitespace-only sSQL, which happens when no case matched, skips
                // execution. The method still falls through to SUCCESS.
                if (sSQL.Trim().Length > 0)
                {
                    // When the statement does not return SUCCESS, the method records
                    // ADD_OPERATION_LOG_FAILED and returns VALIDATION_FAILED straight away. The
                    // finally block still runs before the return completes.
                    if (oDBManager.ExecuteSQL(sSQL) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        // The message has no substitution arguments. The empty strings and -1
                        // values are passed as-is to the message collection.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUST, ((int)CEnumerator.CustErr.ADD_OPERATION_LOG_FAILED), null), "", -1, -1, "");
                        return eFunctionReturnCode;
                    }
                }

                eFunctionReturnCode = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception ex)
            {
                // The exception's message becomes the only substitution argument of
                // EXCEPTION_OCCURED. The exception is not rethrown, so callers learn of it only
                // from the return code and moBaton.Messages.
                arrErrorMessage = new List<string>();
                arrErrorMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUST, ((int)CEnumerator.CustErr.EXCEPTION_OCCURED), arrErrorMessage), "", -1, -1, "");
            }
            finally
            {
                // Runs on every exit path, closing the timing started at the top of the try block
                // and releasing the local helpers.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TIMINGS_COMPLETED);
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                oLogDS = null;
                oDataSet = null;
                arrErrorMessage = null;
                oParameters = null;
            }
            // Reached after the catch block or a normal finish. It returns SUCCESS only if the
            // success line ran, and otherwise VALIDATION_FAILED.
            return eFunctionReturnCode;
        }
    }
}
