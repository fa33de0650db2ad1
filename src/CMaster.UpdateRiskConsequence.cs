/*
 * Updates and removes rows of the risk consequence master for the ADM module. Each public method
 * follows the same path: a null check, a validation step, SQL fetched from the SQL bank by enum id
 * and run through CDBManager, and an operation-log entry on success. Exceptions are caught and
 * reported through the shared moBaton message list, and the method answers NoResult; Successful is
 * returned only once the database call reports success. UpdateRiskConsequence reads the stored row
 * to fill in values the request leaves out, while RemoveRiskConsequence depends on
 * ValidateRemoveRiskConsequence for delete rights and reference checks. Every method brackets its
 * work with start and end diagnostics in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Message = Wrench_Shared.CEnumerator.Message;
using Sql = Wrench_SQLBank.SQLConstants;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_DataContract.Master;

namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary>
        /// Applies a partial update to one risk consequence row: only the fields the request
        /// carries become SET items, plus the editor and edit time. Null input, failed validation,
        /// a missing row, a failed execution or an exception all leave the result at NoResult.
        /// </summary>
        public CEnumerator.ReturnCode UpdateRiskConsequence(RiskConsequenceMaster oUpdateRiskConsequence)
        {
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.NoResult;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = null;
            DataSet oLogParams = null;
            DataSet dsExisting = null;
            List<SQL> oSQL = null;
            List<string> oStringList = null;           
            List<string> sSqlPara = null;
            string sWhereClauses = string.Empty;
            string sConsequenceCode = string.Empty;
            string sXmlSetStatement = string.Empty;   
            int iNoOfLevels = -1;
            int iRiskConsequenceType = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);

                if (oUpdateRiskConsequence is null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADM, (Int32)Message.Common.InvalidParameters),
                        "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NoResult);
                    return iReturnCode;
                }
                
                // Any answer other than ExecutionPass stops the update here, and this method adds
                // no message of its own for that case.
                if (ValidateUpdateRiskConsequence(oUpdateRiskConsequence) != CEnumerator.ReturnCode.ExecutionPass)
                {
                    return iReturnCode;
                }
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);              
                sSqlPara = new List<string>();
                
                // RISK_CONSEQUENCE_ID is nullable, and .Value throws when it holds no value; the
                // catch below turns that into an ApplicationError message.
                sSqlPara.Add(oUpdateRiskConsequence.RISK_CONSEQUENCE_ID.Value.ToString());
                // Reads the stored row but keeps only the type, code and level-number columns. The
                // stored type and code stand in for any the request omits.
                oSQL = new List<SQL> { new SQL() { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ADM, (Int32)Sql.MasterSql.GetRiskConsequenceDetails), "RISK_CONSEQUENCE_TYPE,RISK_CONSEQUENCE_CODE,CONSEQUENCE_LEVEL_NUMBER"),
                            Parameter = sSqlPara } };
                dsExisting = new DataSet();
                dsExisting = oDBManager.GetData(oSQL, false);
                // A missing row is reported as NoDataFound before anything is written.
                if (dsExisting is null || dsExisting.Tables.Count < 1 || dsExisting.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADM, (Int32)Message.Common.NoDataFound), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NoResult);
                    return iReturnCode;
                }             
                // The effective type is the request's type when it is positive, otherwise the
                // stored one. For example, a request type of null or 0 with a stored "2" gives 2,
                // and a stored value that does not parse gives 0.
                if (oUpdateRiskConsequence.RISK_CONSEQUENCE_TYPE != null && oUpdateRiskConsequence.RISK_CONSEQUENCE_TYPE > 0)
                {
                    iRiskConsequenceType = (Int32)oUpdateRiskConsequence.RISK_CONSEQUENCE_TYPE;
                }
                else
                {
                    Int32.TryParse(dsExisting.Tables[0].Rows[0]["RISK_CONSEQUENCE_TYPE"].ToString(), out iRiskConsequenceType);
                    
                }
                // Each optional field becomes a SET item only when it is supplied, so columns the
                // request leaves null or empty keep their stored values.
                oLogParams = new DataSet(); 
                
                if (!string.IsNullOrEmpty(oUpdateRiskConsequence.RISK_CONSEQUENCE_CODE))
                {
                    CSQLManager.MakeParm(ref oLogParams, "RISK_CONSEQUENCE_CODE", CEnumerator.DBManager.DataTypes.NVARCHAR, oUpdateRiskConsequence.RISK_CONSEQUENCE_CODE, CEnumerator.DBManager.DBOperators.EqualTo);
                }
                if (!string.IsNullOrEmpty(oUpdateRiskConsequence.RISK_CONSEQUENCE_DESC))
                {
                    CSQLManager.MakeParm(ref oLogParams, "RISK_CONSEQUENCE_DESC", CEnumerator.DBManager.DataTypes.NVARCHAR, oUpdateRiskConsequence.RISK_CONSEQUENCE_DESC, CEnumerator.DBManager.DBOperators.EqualTo);
                }
                if (oUpdateRiskConsequence.SL_NO != null)
                {
                    CSQLManager.MakeParm(ref oLogParams, "SL_NO", CEnumerator.DBManager.DataTypes.INT, oUpdateRiskConsequence.SL_NO.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                }
                // The type column is written only when the request names a type, but the value
                // written is the effective type. A request type of 0 therefore writes back the
                // stored type.
                if (oUpdateRiskConsequence.RISK_CONSEQUENCE_TYPE != null)
                {
                    CSQLManager.MakeParm(ref oLogParams, "RISK_CONSEQUENCE_TYPE", CEnumerator.DBManager.DataTypes.INT, iRiskConsequenceType.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                }
                // A qualitative effective type forces FINANCIAL_VALUE to "0", whatever the request
                // holds. This also happens when the type comes from the stored row, so an update
                // that omits the type can still reset the financial value.
                if (iRiskConsequenceType == (Int32)CEnumerator.Masters.RiskConsequenceType.QualTive)
                {
                    CSQLManager.MakeParm(ref oLogParams, "FINANCIAL_VALUE", CEnumerator.DBManager.DataTypes.NVARCHAR, "0", CEnumerator.DBManager.DBOperators.EqualTo);
                }
                else if(!string.IsNullOrEmpty(oUpdateRiskConsequence.FINANCIAL_VALUE))
                {
                    CSQLManager.MakeParm(ref oLogParams, "FINANCIAL_VALUE", CEnumerator.DBManager.DataTypes.NVARCHAR, oUpdateRiskConsequence.FINANCIAL_VALUE, CEnumerator.DBManager.DBOperators.EqualTo);
                }
                if (oUpdateRiskConsequence.CONSEQUENCE_VALUE != null)
                {
                    CSQLManager.MakeParm(ref oLogParams, "CONSEQUENCE_VALUE", CEnumerator.DBManager.DataTypes.NVARCHAR, oUpdateRiskConsequence.CONSEQUENCE_VALUE, CEnumerator.DBManager.DBOperators.EqualTo);
                }
                if (oUpdateRiskConsequence.IS_LEAF_LEVEL != null)
                {
                    CSQLManager.MakeParm(ref oLogParams, "IS_LEAF_LEVEL", CEnumerator.DBManager.DataTypes.INT, oUpdateRiskConsequence.IS_LEAF_LEVEL.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                }
     
                // The editor and edit time are always added, so the set statement is never empty,
                // even when no optional field is supplied.
                CSQLManager.MakeParm(ref oLogParams, "LAST_EDITED_BY ", CEnumerator.DBManager.DataTypes.INT, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oLogParams, "LAST_EDITED_ON ", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.Secondly,false) , CEnumerator.DBManager.DBOperators.EqualTo);

                
                // The SET text is built from every collected parameter, and the client's time zone
                // is passed for the date value.
                sXmlSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone,oLogParams);
               
                // A fresh list is needed because the earlier one held only the ID for the read.
                // The update SQL takes the set statement first and the ID second.
                sSqlPara = new List<string>();
                sSqlPara.Add(sXmlSetStatement);
                sSqlPara.Add(oUpdateRiskConsequence.RISK_CONSEQUENCE_ID.Value.ToString());
                sWhereClauses = CSQLManager.GetSQL(CEnumerator.Modules.ADM, (Int32)Sql.MasterSql.UpdateRiskConsequence, sSqlPara);
                // Only a Successful execution counts; any other result returns NoResult with no
                // message added here.
                if (oDBManager.ExecuteSQL(sWhereClauses) == CEnumerator.ReturnCode.Successful)
                {
                    Int32.TryParse(dsExisting.Tables[0].Rows[0]["CONSEQUENCE_LEVEL_NUMBER"].ToString(), out iNoOfLevels);
                    // The log text names the code from the request when one was supplied.
                    // Otherwise it uses the code read from the stored row before the update.
                    if (!string.IsNullOrEmpty(oUpdateRiskConsequence.RISK_CONSEQUENCE_CODE))
                    {
                        LogOperation(CEnumerator.Masters.Operations.Update, 108, (Int32)oUpdateRiskConsequence.RISK_CONSEQUENCE_ID, "Risk consequence" + oUpdateRiskConsequence.RISK_CONSEQUENCE_CODE + "has been updated");
                    }
                    else
                    {
                        sConsequenceCode = dsExisting.Tables[0].Rows[0]["RISK_CONSEQUENCE_CODE"].ToString();
                        LogOperation(CEnumerator.Masters.Operations.Update, (Int32)CEnumerator.Masters.ObjectsOfOpLog.RiskConsequenceMaster, (Int32)oUpdateRiskConsequence.RISK_CONSEQUENCE_ID, "Risk consequence" + sConsequenceCode + "has been updated");
                    }
                    iReturnCode = CEnumerator.ReturnCode.Successful;
                }
            }
            catch (Exception ex)
            {
                // Any exception is reported as an ApplicationError carrying the exception message,
                // and the method returns NoResult.
                oStringList = new List<string>();
                oStringList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADM, (Int32)Message.System.ApplicationError, oStringList), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NoResult);
            }
            finally
            {
                // Runs on every exit, early returns included, so each MethodStart diagnosis is
                // paired with a MethodEnd.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                oLogParams = null;
                dsExisting = null;
                oSQL = null;
                oStringList = null;                
                sSqlPara = null;
            }
            return iReturnCode;
        }


        /// <summary>
        /// Decides whether a risk consequence may be deleted. The caller needs delete rights, and
        /// neither count query may find a reference to the ID. It answers Successful when both
        /// conditions hold and NoResult otherwise.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRemoveRiskConsequence(RiskConsequenceMaster oRemoveRiskConsequence)
        {
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.NoResult;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);           
            List<SQL> oSQL = null;
            DataSet oDataSet = null;
            List<string> oStringList = null;                      
            List<string> sSqlPara = null;            
            Int32 iCnt = -1;
            Int32 iErrorCount = -1;
            try
            {               
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);
                if (oRemoveRiskConsequence is null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADM, (Int32)Message.Common.InvalidParameters),
                        "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NoResult);
                    return iReturnCode;
                }

                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Any answer other than Yes ends validation with NoResult, and no message is added
                // in this method for a denied check.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.RiskConsequenceMaster, 112, CEnumerator.Masters.Security.Delete, moBaton.msLoginName,false)
                   != CEnumerator.SecurityAccess.Yes)
                {
                    return iReturnCode;
                }
                CDBManager oDBManager = new CDBManager(ref moBaton);              
                sSqlPara = new List<string>();
                oSQL = new List<SQL>();
                // Both count queries share one parameter list holding only the ID and run in a
                // single GetData call. The code reads the first query's count from table 0 and the
                // second's from table 1.
                sSqlPara.Add(oRemoveRiskConsequence.RISK_CONSEQUENCE_ID.Value.ToString());
                oSQL.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.ADM, (Int32)Sql.MasterSql.CheckExistsRiskConsequenceInLibRiskDetails), Parameter = sSqlPara });
                oSQL.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.ADM, (Int32)Sql.MasterSql.CheckExistsRiskConsequenceInRefValTab), Parameter = sSqlPara });

                oDataSet = new DataSet();
                oDataSet = oDBManager.GetData(oSQL, false);
                // When no data comes back, or the first table has no row, the checks are skipped
                // and validation passes. The second table is looked at only when the first has a
                // row.
                if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                {
                    // A CNT that does not parse becomes 0 and counts as no reference. For example,
                    // CNT 0 in table 0 and 3 in table 1 sets iErrorCount to 1, which blocks the
                    // delete.
                    Int32.TryParse(oDataSet.Tables[0].Rows[0]["CNT"].ToString(), out iCnt);
                    if (iCnt > 0)
                    {
                        iErrorCount = 1;
                    }
                    if (oDataSet.Tables.Count > 1 && oDataSet.Tables[1].Rows.Count > 0)
                    {
                        iCnt = -1;
                        Int32.TryParse(oDataSet.Tables[1].Rows[0]["CNT"].ToString(), out iCnt);
                        if (iCnt > 0)
                        {
                            iErrorCount = 1;
                        }
                    }                                      
                    if (iErrorCount > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADM, (Int32)Message.Master.ExistInAnotherMaster),
                            "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NoResult);
                        return iReturnCode;
                    }
                }

                // Reached only when no reference count was positive, or when no counts came back
                // at all.
                iReturnCode = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception ex)
            {
                oStringList = new List<string>();
                oStringList.Add(ex.Message);
                // Exceptions during validation become an ApplicationError message and leave
                // NoResult, which RemoveRiskConsequence treats as a refusal.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADM, (Int32)Message.System.ApplicationError, oStringList), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NoResult);
            }
            finally
            {
                // Runs on every exit, including the early returns for null input, denied security
                // and found references.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oDiagnostics = null;                                
                oSQL = null;
                oDataSet = null;
                oStringList = null;                              
                sSqlPara = null;
            }
            return iReturnCode;
        }
        /// <summary>
        /// Deletes one risk consequence after validation. It reads the record's code first so the
        /// operation log can name it. It answers Successful only when the delete statements execute
        /// successfully.
        /// </summary>
        public CEnumerator.ReturnCode RemoveRiskConsequence(RiskConsequenceMaster oRemoveRiskConsequence)
        {
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.NoResult;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            DataSet oNodeinforce = null;            
            List<string> oStringList = null;            
            List<string> sSqlPara = null;
            List<string> sWhereClauses = null;
            string sConsequenceCode = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);

                if (oRemoveRiskConsequence is null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADM, (Int32)Message.Common.InvalidParameters),
                        "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NoResult);
                    return iReturnCode;
                }

                // Proceeds on any validation result except NoResult; the validator shown answers
                // only NoResult or Successful.
                if (ValidateRemoveRiskConsequence(oRemoveRiskConsequence) == CEnumerator.ReturnCode.NoResult)
                {
                    return iReturnCode;
                }
                oDBManager = new CDBManager(ref moBaton);                
                sWhereClauses = new List<string>();
                oNodeinforce = new DataSet();
                // The ID is passed as an NVARCHAR equality parameter for the code lookup. The code
                // comes back through the ref argument and is used only in the log text.
                CSQLManager.MakeParm(ref oNodeinforce, "RISK_CONSEQUENCE_ID", CEnumerator.DBManager.DataTypes.NVARCHAR, oRemoveRiskConsequence.RISK_CONSEQUENCE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // A record with no code found ends the removal with NoResult before anything is
                // deleted. No message is added here.
                // GetFieldValue answers Failure for no row (RemoveRiskCategory, CMaster.RemoveRiskCategory, compares Faulted), never NoResult.
                if (oDBManager.GetFieldValue("RISK_CONSEQUENCE_MASTER", "RISK_CONSEQUENCE_CODE", ref sConsequenceCode, oNodeinforce) == CEnumerator.ReturnCode.Failure)
                {
                    return iReturnCode;
                }

                // Both statements take the same ID parameter and go to ExecuteSQL together as one
                // list, with the linking rows listed before the master row.
                sSqlPara = new List<string>();
                sSqlPara.Add(oRemoveRiskConsequence.RISK_CONSEQUENCE_ID.Value.ToString());
                sWhereClauses.Add(CSQLManager.GetSQL(CEnumerator.Modules.ADM, (Int32)Sql.MasterSql.RemoveRiskConsequenceFromLnkCompRisk, sSqlPara));
                sWhereClauses.Add(CSQLManager.GetSQL(CEnumerator.Modules.ADM, (Int32)Sql.MasterSql.RemoveRiskConsequence, sSqlPara));
                // A result other than Successful leaves NoResult and writes no log entry.
                if (oDBManager.ExecuteSQL(sWhereClauses) == CEnumerator.ReturnCode.Successful)
                {
                    LogOperation(CEnumerator.Masters.Operations.Delete, (Int32)CEnumerator.Masters.ObjectsOfOpLog.RiskConsequenceMaster, (Int32)oRemoveRiskConsequence.RISK_CONSEQUENCE_ID, "Risk Consequence" + sConsequenceCode + "has been removed");
                    iReturnCode = CEnumerator.ReturnCode.Successful;
                }
            }
            catch (Exception ex)
            {
                oStringList = new List<string>();
                oStringList.Add(ex.Message);
                // Exceptions, including one from reading a missing ID value, are reported as an
                // ApplicationError, and the method returns NoResult.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADM, (Int32)Message.System.ApplicationError, oStringList), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NoResult);
            }
            finally
            {
                // Runs on every exit, early returns included, so the diagnostics end marker is
                // always recorded.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oDiagnostics = null;
                oDBManager = null;
                oNodeinforce = null;                
                oStringList = null;
                sSqlPara = null;
                sWhereClauses = null;
            }
            return iReturnCode;
        }
    }
}
