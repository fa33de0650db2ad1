/*
 * Three risk register operations share moBaton, which carries the user id, the client time zone
 * and the message list. ReopenRiskRegister validates the register, then runs SQL 1001 with a SET
 * clause for status, completion and edit fields. It then reads the register's reference number and
 * writes an audit log entry that names it. GetRiskRegisterDetails and GetRiskRegisterList each
 * fill one SQL template, SQL 4 with the register id and SQL 5 with an optional filter, and return
 * whatever CDBManager.GetData produces. The two read methods also set ProcessStatus, while
 * ReopenRiskRegister reports only through its return code and messages.
 */
using System;
using System.Collections.Generic;
using Wrench_DataContract.RiskManagement;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using System.Data;

namespace PelvaNix
{
    public partial class CRiskManagement
    {
        public CEnumerator.ReturnCode ReopenRiskRegister(RiskRegister oReopenRiskRegister)
        {
            // Stays GeneralFailure unless the update and the reference lookup both succeed. If
            // ExecuteSQL does not return Success, the method falls through and returns
            // GeneralFailure without adding a message here.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.GeneralFailure;

            CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);

            // DB transaction variables.
            CDBManager moCDBManager = null;

            // Create the parameter collection.			
            DataSet moDS = null;
            CTools moCTools = null;

            List<string> moMessageParameters = null;
            List<string> moSQLParameters = null;
            List<string> moSQLs = null;
            string sRiskRegisterRefNo = string.Empty;
            string sUpdatedSQL = string.Empty;
            List<LogDetails> poLogDetailsList = new List<LogDetails>();
            string poMessageTitle = string.Empty;

            try
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceIn);

                // A null register is rejected with message 2 before any database object is
                // created.
                if (oReopenRiskRegister == null)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, 2), "", -1, -1, "");
                    return eReturnCode;
                }

                // Validation runs before any SQL is built, so a rejected register is never
                // written.
                if (ValidateReopenRiskRegister(oReopenRiskRegister) == CEnumerator.ReturnCode.GeneralFailure)
                {
                    return eReturnCode;
                }

                moCDBManager = new CDBManager(ref moBaton);

                moCTools = new Wrench_Utilities.CTools(ref moBaton);

                // The five parameters build up in moDS, and GetSetStatement turns them into SET
                // text using the client's time zone. Status is passed as the string "1".
                CSQLManager.MakeParm(ref moDS, "RISK_REGISTER_STATUS", CEnumerator.DBManager.DataTypes.STRING, 1.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref moDS, "COMPLETED_BY", CEnumerator.DBManager.DataTypes.INTEGER, int.MinValue.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // DateTime.MinValue.ToString() and GetDate() are passed as text, so the format of
                // these values follows the current culture.
                CSQLManager.MakeParm(ref moDS, "COMPLETED_ON", CEnumerator.DBManager.DataTypes.TIMESTAMP, DateTime.MinValue.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref moDS, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.INTEGER, this.moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref moDS, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.TIMESTAMP, moCTools.GetDate(), CEnumerator.DBManager.DBOperators.EqualTo);
                sUpdatedSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, moDS);

                // Order matters: the SET text comes first and the register id second, in the order
                // the SQL 1001 template receives them.
                moSQLParameters = new List<string> { sUpdatedSQL };
                moSQLParameters.Add(oReopenRiskRegister.RISK_REGISTER_ID.Value.ToString());

                moSQLs = new List<string>();
                moSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.RiskManagement, 1001, moSQLParameters));

                moCDBManager = new CDBManager(ref moBaton);
                if (moCDBManager.ExecuteSQL(moSQLs) == CEnumerator.ReturnCode.Success)
                {
                    // moDS is replaced so the lookup filters only on the register id and does not
                    // carry the SET parameters.
                    moDS = new DataSet();
                    CSQLManager.MakeParm(ref moDS, "RISK_REGISTER_ID", CEnumerator.DBManager.DataTypes.INTEGER, oReopenRiskRegister.RISK_REGISTER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    // If the reference number cannot be read, message 23 is added and
                    // GeneralFailure is returned, even though the UPDATE has already run.
                    if (moCDBManager.GetFieldValue<string>("RISK_REGISTER", "RISK_REGISTER_REF_NO", ref sRiskRegisterRefNo, moDS) == CEnumerator.ReturnCode.GeneralFailure)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, 23), "", -1, -1, "");
                        return eReturnCode;
                    }
                    else
                    {
                        // With reference number RR-7 the title reads "Risk Breakdown Structure
                        // has been reopened (Name: RR-7)", with two spaces before "has".
                        poMessageTitle = "Risk Breakdown Structure " + " has been reopened " + "(Name: " + sRiskRegisterRefNo + ")";

                        // The audit call receives poLogDetailsList, and that same list is then
                        // handed to LogOperation, so auditing must come before logging. No dataset
                        // is passed, and the last argument is false.
                        moCTools.AuditChange(poLogDetailsList, CEnumerator.Objects.CRUM_RISK, oReopenRiskRegister.RISK_REGISTER_ID.Value, 0, 5, CEnumerator.Objects.CRUM_RISK, oReopenRiskRegister.RISK_REGISTER_ID.Value, 1, "", "", "", null, poMessageTitle, false);
                        CUtility moUtility = new CUtility(ref moBaton);
                        moUtility.LogOperation(poLogDetailsList);

                        // Success is set only after logging, so an exception thrown by AuditChange
                        // or LogOperation leaves the result as GeneralFailure.
                        eReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the parameter of message 1, and the return code stays
                // GeneralFailure.
                moMessageParameters = new List<string>();
                moMessageParameters.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, 1, moMessageParameters), "", -1, -1, "");
            }
            finally
            {
                // The finally block runs on every exit, including the early returns, so each
                // TraceIn is matched by a TraceOut.
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceOut);
                moDiagnostics = null;
                moCDBManager = null;
                moDS = null;
                moMessageParameters = null;
                moCTools = null;
                moSQLParameters = null;
                moSQLs = null;
                poLogDetailsList = null;
            }

            return eReturnCode;
        }

        public DataResponse GetRiskRegisterDetails(DataRequest oRiskRegisterDetailsRequest)
        {
            CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
            List<string> moMessageParameters = null;
            List<string> pSQLParameters = null;
            Dictionary<string, string> pSQLs = null;
            Int64 iRiskRegisterId = -1;
            // moResult is returned as null on the input failures. If GetData throws, moResult
            // already holds the empty DataResponse from the earlier line, so the caller gets that
            // object instead of null.
            DataResponse moResult = null;

            try
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceIn);

                // A missing request or property list adds message 2, sets ProcessStatus to -1 and
                // returns null.
                if (oRiskRegisterDetailsRequest == null || oRiskRegisterDetailsRequest.objectProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, 2), "", -1, -1, "");
                    this.moBaton.Messages.ProcessStatus = -1;
                    return moResult;
                }

                // The first property whose name, upper-cased, equals RISK_REGISTER_ID and whose
                // value is a boxed Int64 wins. For example, "risk_register_id" with 42L gives 42,
                // but an int 42 is skipped and leaves -1.
                for (int iIndex = 0; iIndex < oRiskRegisterDetailsRequest.objectProperties.Count; iIndex++)
                {
                    if (oRiskRegisterDetailsRequest.objectProperties[iIndex].PROPERTY is string && ((string)oRiskRegisterDetailsRequest.objectProperties[iIndex].PROPERTY).ToUpper() == "RISK_REGISTER_ID" && oRiskRegisterDetailsRequest.objectProperties[iIndex].PROPERTY_VALUE is Int64)
                    {
                        iRiskRegisterId = (Int64)oRiskRegisterDetailsRequest.objectProperties[iIndex].PROPERTY_VALUE;
                        break;
                    }
                }

                // Any id below 1, including the -1 left when no property matched, adds Utilities
                // message 2 and sets ProcessStatus to -1.
                if (iRiskRegisterId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 2), "", -1, -1, "");
                    this.moBaton.Messages.ProcessStatus = -1;
                    return moResult;
                }
                pSQLParameters = new List<string> { iRiskRegisterId.ToString() };

                // The dictionary key names the result set that GetData returns for SQL 4.
                pSQLs = new Dictionary<string, string> { { "RISK_REGISTER_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.RiskManagement, 4, pSQLParameters) } };
                CDBManager moCDBManager = new CDBManager(ref moBaton);
                moResult = new DataResponse();
                moResult = moCDBManager.GetData(pSQLs);
                // ProcessStatus is set only on the normal path; the catch block adds a message but
                // leaves ProcessStatus unchanged.
                this.moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Success;

            }
            catch (Exception ex)
            {
                moMessageParameters = new List<string>();
                moMessageParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, 1, moMessageParameters), "", -1, -1, "");
            }
            finally
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceOut);
                moDiagnostics = null;
                moMessageParameters = null;
                pSQLParameters = null;
                pSQLs = null;
            }

            return moResult;
        }

        public DataResponse GetRiskRegisterList(DataRequest getRiskRegisterListRequest)
        {
            CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
            CUtility moUtility = null;
            List<string> moMessageParameters = null;
            List<string> moSQLParameters = null;
            Dictionary<string, string> moSQLs = null;
            string sWhereSQL = string.Empty;
            DataResponse moResult = null;

            try
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceIn);

                // A null request is rejected like the details call: message 2, ProcessStatus -1
                // and a null result.
                if (getRiskRegisterListRequest == null)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, 2), "", -1, -1, "");
                    this.moBaton.Messages.ProcessStatus = -1;
                    return moResult;
                }

                moUtility = new CUtility(ref moBaton);

                // Filter text is built only when criteria exist. For example, a condition "A = 1"
                // becomes " AND ( A = 1 )", so it can be appended to the template's existing WHERE
                // clause.
                if (getRiskRegisterListRequest.filterCriteria != null && getRiskRegisterListRequest.filterCriteria.Count > 0)
                {
                    sWhereSQL = moUtility.MakeFilterCondition(getRiskRegisterListRequest.filterCriteria);

                    // MakeFilterCondition may return empty text, and then nothing is appended.
                    if (sWhereSQL.Length > 0)
                    {
                        sWhereSQL = " AND " + "( " + sWhereSQL + " )";
                    }
                }

                moSQLs = new Dictionary<string, string>();
                moSQLParameters = new List<string>();

                // Exactly one parameter is always passed, an empty string when there is no filter,
                // so the SQL 5 placeholder is always filled and the list is returned unfiltered.
                if (sWhereSQL.Length > 0)
                {
                    moSQLParameters.Add(sWhereSQL);
                }
                else
                {
                    moSQLParameters.Add(string.Empty);
                }
                // The key RISK_REGISTER_LIST names the result set returned by GetData.
                moSQLs.Add("RISK_REGISTER_LIST", CSQLManager.GetSQL(CEnumerator.Modules.RiskManagement, 5, moSQLParameters));
                moResult = new DataResponse();
                CDBManager moCDBManager = new CDBManager(ref moBaton);
                // This replaces the DataResponse created just above. If GetData throws, that empty
                // object is what the method returns.
                moResult = moCDBManager.GetData(moSQLs);
                this.moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // The exception text goes into message 1 and ProcessStatus is left as it was, so
                // callers must check the messages as well as the result.
                moMessageParameters = new List<string>();
                moMessageParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, 1, moMessageParameters), "", -1, -1, "");
            }
            finally
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceOut);
                moDiagnostics = null;
                moMessageParameters = null;
                moSQLParameters = null;
                moSQLs = null;
                moUtility = null;
            }

            return moResult;
        }
    }
}
