/*
 * Records one report operation as a new row in a log table. ReportLogOperation takes a fresh
 * report id from the utility id generator and builds a parameter set from the caller's log record.
 * It asks the SQL manager for the insert text and runs it through the database manager. Failures
 * add a message to the baton's message list and return Fail instead of throwing. The baton given
 * to the second constructor is passed by reference to every helper the method creates.
 */
using System;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_SQLBank;
using System.Data;
using Wrench_MessageBank;

namespace PelvaNix
{
    public class CReport
    {
        /// <summary>
        /// Shared context whose Messages list collects every error this class reports.
        /// </summary>
        private Wrench_Shared.CBaton moBaton;

        public CReport()
        {
        }

        public CReport(ref Wrench_Shared.CBaton roBaton)
        {
            moBaton = roBaton;
        }
        #region "Log Operation"
        public Wrench_Shared.CEnumerator.ReturnCode ReportLogOperation(Wrench_DataContract.Report.ReportOperationLog oReportOperationLog)
        {
            CDiagnostics oDgn = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode oRtnCode = CEnumerator.ReturnCode.Fail;
            DataSet oParms = null;
            List<string> oExceptionList = null;
            string sSQLQuery = string.Empty;
            int iReportId = 0;
            CUtility oUtility = new CUtility(ref moBaton);
            DataSet sGetParms = null;
            string sUserName = string.Empty;

            try
            {
                // A null record adds module message 2 and returns Fail before the entry diagnosis
                // runs, but the finally block still records the exit.
                if (oReportOperationLog == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Report, 2, null, 1));
                    return oRtnCode;
                }
                oDgn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);

                // The id is reserved before the insert runs, so a failed insert leaves the id
                // consumed and not copied onto the record.
                iReportId = oUtility.GetNextId(CEnumerator.Utilities.Identifiers.Report, 1);
                CSQLManager.MakeParm(ref oParms, "REPORT_ID", CEnumerator.DBManager.DataTypes.@int, iReportId.ToString());
                CSQLManager.MakeParm(ref oParms, "OPERATION_TYPE", CEnumerator.DBManager.DataTypes.@int, oReportOperationLog.OPERATION_TYPE.ToString());
                CSQLManager.MakeParm(ref oParms, "OBJECT_ID", CEnumerator.DBManager.DataTypes.@varchar, oReportOperationLog.OBJECT_ID.ToString());
                CSQLManager.MakeParm(ref oParms, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.@int, oReportOperationLog.OBJECT_TYPE.ToString());
                // With a USER_ID, the name comes from USER_MSTR and the record's own USER_NAME is
                // ignored. Without one, no USER_ID parameter is added and the record's USER_NAME
                // is stored as given.
                if (oReportOperationLog.USER_ID != null)
                {
                    CSQLManager.MakeParm(ref oParms, "USER_ID", CEnumerator.DBManager.DataTypes.@int, oReportOperationLog.USER_ID.ToString());
                    // The lookup uses its own parameter set, cleared first, so its only parameter
                    // is USER_ID and the insert parameters stay apart from it.
                    sGetParms = null;
                    CSQLManager.MakeParm(ref sGetParms, "USER_ID", CEnumerator.DBManager.DataTypes.@int, oReportOperationLog.USER_ID.ToString());
                    oDBManager.GetFieldValue(CSQLManager.TABLE.USER_MSTR, "USER_NAME", ref sUserName, sGetParms);
                    CSQLManager.MakeParm(ref oParms, "USER_NAME", CEnumerator.DBManager.DataTypes.@varchar, sUserName);
                }
                else
                {
                    CSQLManager.MakeParm(ref oParms, "USER_NAME", CEnumerator.DBManager.DataTypes.@varchar, oReportOperationLog.USER_NAME);
                }
                CSQLManager.MakeParm(ref oParms, "LOG_TIME", CEnumerator.DBManager.DataTypes.DateTime, oReportOperationLog.LOG_TIME.ToString());
                CSQLManager.MakeParm(ref oParms, "DESCRIPTION", CEnumerator.DBManager.DataTypes.@varchar, oReportOperationLog.DESCRIPTION);
                CSQLManager.MakeParm(ref oParms, "IP_ADDRESS", CEnumerator.DBManager.DataTypes.@varchar, oReportOperationLog.IP_ADDRESS);
                CSQLManager.MakeParm(ref oParms, "REPORT_NAME", CEnumerator.DBManager.DataTypes.@varchar, oReportOperationLog.REPORT_NAME);
                sSQLQuery = CSQLManager.GetSQL(CSQLManager.TABLE.REPORT_OPERATION_LOG, oParms);
                // Any return code other than Success counts as a failed save.
                if (oDBManager.ExecuteSQL(sSQLQuery) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Report, (int)CEnumerator.Messages.ERR_DATA_SAVE_LOG_OPERATION, null, 1));
                    return oRtnCode;
                }
                // The id is written back only after a successful insert, so a caller can find the
                // logged row through REPORT_ID.
                oReportOperationLog.REPORT_ID = iReportId;
                oRtnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // The exception text is wrapped in a list and passed as the message arguments for
                // the generic save error.
                oExceptionList = new List<string>();
                oExceptionList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Report, (int)CEnumerator.Messages.ERR_DATA_SAVE, oExceptionList, 1));
                oRtnCode = CEnumerator.ReturnCode.Fail;
                return oRtnCode;
            }
            finally
            {
                // Runs on every return path, including the early returns, and pairs with the entry
                // diagnosis above.
                oDgn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDgn = null;
                oDBManager = null;
                oParms = null;
                oExceptionList = null;
                oUtility = null;
                sGetParms = null;
            }

            return oRtnCode;
        }
        #endregion
    }
}
