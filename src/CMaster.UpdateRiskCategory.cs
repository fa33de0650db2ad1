/*
 * Updates a risk category, reads one category's details or a filtered category list, and checks
 * whether a category may be removed. Every method shares the moBaton context, which holds the
 * message list, ProcessStatus, the user id and the client time zone. The update validates its
 * input and builds a parameter DataSet from the supplied fields plus edit-audit fields. That set
 * becomes a SET clause for the update template, after which the category level is read back to
 * drive the matrix and severity statements before an audit entry is logged. The read methods fill
 * SQL templates through CSQLManager.GetSQL and run them through CDBManager.GetData. Each method
 * wraps its work in entry and exit diagnosis and turns exceptions into error messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Wrench_DataContract;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.Masters;
using Masters = Wrench_Shared.CEnumerator.Masters;
using Task = System.Threading.Tasks.Task;
using Utilities = Wrench_Shared.CEnumerator.Utilities;
using static Wrench_Shared.SubObjects;

namespace PelvaNix
{
 public partial class CMaster
 {
        /// <summary>
        /// UpdateRiskCategory
        /// </summary>
        /// <param name="oUpdateRiskCategory"></param>
        /// <returns></returns>
        public ReturnCode UpdateRiskCategory(RiskCategoryMaster oUpdateRiskCategory)
        {
            // Starts as UNSUCCESSFUL so that every early return reports failure; only the end of
            // the full success path changes it.
            ReturnCode oReturnCode = ReturnCode.UNSUCCESSFUL;
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = null;
            System.Data.DataSet oDataSet = null;
            List<string> oParser = null;
            List<string> oSetStatement = null;
            List<string> oInsertStatements = null;

            string sSQL = string.Empty;
            string sSetStatement = string.Empty;
            string sRiskCategoryName = string.Empty;
            int iCategoryLevelNumber = -1;

            try
            {
                // Wrench diagnosis
                oDiagnostic.WrenchDiagnosis(DiagnosisTrigger.Entry);

                // verify that oUpdateRiskCategory is not null
                if (oUpdateRiskCategory == null)
                {
                    // A null input adds an error to moBaton.Messages and returns before any
                    // database object is created.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SE_RISK, 2), string.Empty,
                        -1, -1, string.Empty, 1, null, MessageType.ERR);
                    return oReturnCode;
                }
                //Validation
                if (ValidateUpdateRiskCategory(oUpdateRiskCategory) == ReturnCode.UNSUCCESSFUL)
                {
                    // Returns at once on failed validation, before any parameters are built or SQL
                    // runs.
                    return oReturnCode;
                }

                // Create DBManager instance
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                oDataSet = new System.Data.DataSet();

                // Code and description become parameters only when non-empty, so an empty field
                // adds nothing to the set that feeds the SET clause below.
                if (!string.IsNullOrEmpty(oUpdateRiskCategory.RISK_CATEGORY_CODE))
                {
                    CSQLManager.MakeParm(ref oDataSet, "RISK_CATEGORY_CODE", DBManager.DataTypes.TEXT,
                    oUpdateRiskCategory.RISK_CATEGORY_CODE);
                }
                if (!string.IsNullOrEmpty(oUpdateRiskCategory.RISK_CATEGORY_DESC))
                {
                    CSQLManager.MakeParm(ref oDataSet, "RISK_CATEGORY_DESC", DBManager.DataTypes.TEXT,
                    oUpdateRiskCategory.RISK_CATEGORY_DESC);
                }
                // SL_NO becomes a parameter only when it has a value greater than zero; null, 0 or
                // -5 all leave it out.
                if (oUpdateRiskCategory.SL_NO != null)
                {
                    if (oUpdateRiskCategory.SL_NO > 0)
                    {
                        CSQLManager.MakeParm(ref oDataSet, "SL_NO", DBManager.DataTypes.NUMERIC, oUpdateRiskCategory.SL_NO.Value.ToString());
                    }
                }
                // The two edit-audit parameters are added unconditionally, so the parameter set is
                // never empty even when code, description and SL_NO are all omitted.
                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_BY ", DBManager.DataTypes.NUMERIC, moBaton.iUserId.ToString());
                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_ON ", DBManager.DataTypes.DATETIME, oTools.GetDate(TimeAccuracy.DAY));

                // The SET clause is built from the collected parameters using the client time
                // zone. The template receives the SET clause first and the id second, so this list
                // order must match the template.
                sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet);
                oSetStatement = new List<string>();
                oSetStatement.Add(sSetStatement);
                // If RISK_CATEGORY_ID has no value, .Value throws InvalidOperationException, which
                // the catch block reports as an error message.
                oSetStatement.Add(oUpdateRiskCategory.RISK_CATEGORY_ID.Value.ToString());
                sSQL = CSQLManager.GetSQL(Modules.SE_MASTERS, (int)RiskCategorySQLs.UPDATE_RISK_CATEGORY, oSetStatement);

                // A failed update returns UNSUCCESSFUL without adding a message of its own here.
                if (oDBManager.ExecuteSQL(sSQL) == ReturnCode.SUCCESSFUL)
                {
                    // A fresh DataSet keeps the lookup filter to RISK_CATEGORY_ID alone, without
                    // the update parameters built above.
                    oDataSet = new System.Data.DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "RISK_CATEGORY_ID", DBManager.DataTypes.TEXT, oUpdateRiskCategory.RISK_CATEGORY_ID.Value.ToString());

                    // Reads CATEGORY_LEVEL_NUMBER of the row just updated into
                    // iCategoryLevelNumber. A -1 result is treated as a failed read and reported
                    // with message 186.
                    if ((int)oDBManager.GetFieldValue<int>("RISK_CATEGORY_MASTER", "CATEGORY_LEVEL_NUMBER", ref iCategoryLevelNumber, oDataSet) == -1)
                    {
                        moBaton.Messages.Add((CMsgManager.GetMessage(Modules.SE_MESSAGES, 186)),
                        string.Empty, -1, -1, string.Empty, 1, null, MessageType.ERR);
                        return oReturnCode;
                    }

                    // Both follow-up templates receive this same list, in the order id then level,
                    // for example ["42", "3"].
                    oParser = new List<string>();
                    oParser.Add(oUpdateRiskCategory.RISK_CATEGORY_ID.Value.ToString());
                    oParser.Add(iCategoryLevelNumber.ToString());

                    oInsertStatements = new List<string>();
                    // Both statements are passed together in one ExecuteSQL call, matrix first and
                    // severity second.
                    oInsertStatements.Add(CSQLManager.GetSQL(Modules.SE_MASTERS, (int)RiskCategorySQLs.UPDATE_RISK_CATEGORY_MATRIX, oParser));
                    oInsertStatements.Add(CSQLManager.GetSQL(Modules.SE_MASTERS, (int)RiskCategorySQLs.UPDATE_RISK_CATEGORY_SEVERITY, oParser));

                    // A -1 here returns failure after the master update has already been issued,
                    // and no message is added in this branch.
                    if ((int)oDBManager.ExecuteSQL(oInsertStatements) == -1)
                    {
                        return oReturnCode;
                    }
                    // Audit Maintanence
                    if (!string.IsNullOrEmpty(oUpdateRiskCategory.RISK_CATEGORY_CODE))
                    {
                        LogOperation(Masters.Operations.EDITED, 108, (int)oUpdateRiskCategory.RISK_CATEGORY_ID,
                        "Risk category " + oUpdateRiskCategory.RISK_CATEGORY_CODE + " has been updated");
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref oDataSet, "RISK_CATEGORY_ID", DBManager.DataTypes.TEXT, oUpdateRiskCategory.RISK_CATEGORY_ID.Value.ToString());
                        // If reading the stored code fails, the method returns UNSUCCESSFUL with
                        // message 186 and logs no audit entry.
                        if ((int)oDBManager.GetFieldValue<string>("RISK_CATEGORY_MASTER", "RISK_CATEGORY_CODE", ref sRiskCategoryName, oDataSet) == -1)
                        {
                            moBaton.Messages.Add((CMsgManager.GetMessage(Modules.SE_MESSAGES, 186)),
                            string.Empty, -1, -1, string.Empty, 1, null, MessageType.ERR);
                            return oReturnCode;
                        }
                        LogOperation(Masters.Operations.EDITED, 108, (int)oUpdateRiskCategory.RISK_CATEGORY_ID,
                        "Risk category " + sRiskCategoryName + " has been updated");
                    }
                }
                else
                {
                    return oReturnCode;
                }
                // Reached only after the update, the level read, the matrix and severity
                // statements and the audit logging have all completed.
                oReturnCode = ReturnCode.SUCCESSFUL;
                return oReturnCode;
            }
            catch (Exception Ex)
            {
                // Any exception becomes an SE_RISK message with the exception text as its single
                // argument, and the method returns UNSUCCESSFUL.
                oParser = new List<string>();
                oParser.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SE_RISK, 1, oParser), string.Empty,
                            -1, -1, string.Empty, 1, null, MessageType.ERR);
                return oReturnCode;
            }
            finally
            {
                // Wrench diagnosis
                oDiagnostic.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiagnostic = null;
                oDBManager = null;
                oTools = null;
                oDataSet = null;
                oParser = null;
                oInsertStatements = null;
                oSetStatement = null;
            }
        }

     /// <summary>
     /// Returns a DataResponse holding a RISK_CATEGORY_DETAILS result for the id found in the
     /// request's objectProperties. On rejected input it returns null and sets ProcessStatus to -1.
     /// </summary>
     public DataResponse GetRiskCategoryDetails(DataRequest oRiskCategoryDetailsRequest)
     {
      CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
      List<string> oParser = null;
      List<string> oWhereClause = null;
      Dictionary<string, string> odataDictionary = null;
      DataResponse oResponse = null;

      long lRiskCategoryId = -1;
      try
      {
       // Wrench diagnosis
       oDiagnostic.WrenchDiagnosis(DiagnosisTrigger.Entry);

       // verify that oRiskCategoryDetailsRequest is not null
       if (oRiskCategoryDetailsRequest == null || oRiskCategoryDetailsRequest.objectProperties == null)
       {
        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SE_RISK, 2), string.Empty, -1, -1,
        string.Empty, 1, null, MessageType.ERR);
        // ProcessStatus -1 together with the null return tells the caller that the request was
        // rejected.
        moBaton.Messages.ProcessStatus = -1;
        return oResponse;
       }
       // Wrench diagnosis
       oDiagnostic.WrenchDiagnosis(DiagnosisTrigger.Entry);

       // Scans for the first property whose name, ignoring case, is RISK_CATEGORY_ID and whose
       // value is a long. For example, "risk_category_id" with 42L yields 42, while a boxed int 42
       // fails the long test and leaves the id at -1.
       for (int iIndex = 0; iIndex < oRiskCategoryDetailsRequest.objectProperties.Count; iIndex++)
       {
        if (oRiskCategoryDetailsRequest.objectProperties[iIndex].PROPERTY is string && (oRiskCategoryDetailsRequest.objectProperties[iIndex].PROPERTY).ToUpper() == "RISK_CATEGORY_ID" &&
        oRiskCategoryDetailsRequest.objectProperties[iIndex].PROPERTY_VALUE is long)
        {
         lRiskCategoryId = oRiskCategoryDetailsRequest.objectProperties[iIndex].PROPERTY_VALUE;
         break;
        }
       }
       //  if Risk Category Id is not valid
       if (lRiskCategoryId < 1)
       {
        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SE_RISK, 2), string.Empty, -1, -1,
        string.Empty, 1, null, MessageType.ERR);
        moBaton.Messages.ProcessStatus = -1;
        return oResponse;
       }

       oWhereClause = new List<string>();
       oWhereClause.Add(lRiskCategoryId.ToString());
       odataDictionary = new Dictionary<string, string>();
       // The id is substituted into the details template, and the result is keyed
       // RISK_CATEGORY_DETAILS in the dictionary passed to GetData.
       odataDictionary.Add("RISK_CATEGORY_DETAILS", CSQLManager.GetSQL(Modules.SE_MASTERS, (int)RiskCategorySQLs.GET_RISK_CATEGORY_DETAILS, oWhereClause));

       CDBManager oDBManager = new CDBManager(ref moBaton);
       oResponse = new DataResponse();
       oResponse = oDBManager.GetData(odataDictionary);

       // return success
       moBaton.Messages.ProcessStatus = 1;
       return oResponse;
      }
      catch (Exception Ex)
      {
       // ProcessStatus is not set on exceptions. The response is null or the empty DataResponse,
       // depending on whether the exception came before or after it was created.
       oParser = new List<string>();
       oParser.Add(Ex.Message);
       moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SE_RISK, 1, oParser), string.Empty,
                   -1, -1, string.Empty, 1, null, MessageType.ERR);
       return oResponse;
      }
      finally
      {
       // Wrench diagnosis
       oDiagnostic.WrenchDiagnosis(DiagnosisTrigger.Exit);
       oDiagnostic = null;
       oParser = null;
       oWhereClause = null;
       odataDictionary = null;
      }
     }

        /// <summary>
        /// Returns a RISK_CATEGORY result, narrowed by the request's filterCriteria when any are
        /// given.
        /// </summary>
        public DataResponse GetRiskCategoryList(DataRequest getRiskCategoryListRequest)
        {
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            List<string> oParser = null;
            List<string> oWhereClause = null;
            Dictionary<string, string> odataDictionary = null;
            DataResponse oResponse = null;

            string sCondition = string.Empty;
            CUtility oCUtility = null;
            try
            {
                // Wrench diagnosis
                oDiagnostic.WrenchDiagnosis(DiagnosisTrigger.Entry);

                // verify that Request object is not null
                if (getRiskCategoryListRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SE_RISK, 2), string.Empty, -1, -1,
                    string.Empty, 1, null, MessageType.ERR);
                    moBaton.Messages.ProcessStatus = -1;
                    return oResponse;
                }

                oCUtility = new CUtility(ref moBaton);

                // Filter criteria are turned into one condition string by CUtility. A non-empty
                // result is wrapped so that it can follow with AND, so "X = 1" becomes " AND ( X =
                // 1 )".
                if (getRiskCategoryListRequest.filterCriteria != null && getRiskCategoryListRequest.filterCriteria.Count > 0)
                {
                    sCondition = oCUtility.MakeFilterCondition(getRiskCategoryListRequest.filterCriteria);
                    if (sCondition.Length > 0)
                    {
                        sCondition = " AND " + "( " + sCondition + " )";
                    }
                }

                odataDictionary = new Dictionary<string, string>();
                oWhereClause = new List<string>();
                // The template always receives exactly one argument, an empty string when there is
                // no filter, so its placeholder is filled either way.
                if (sCondition.Length > 0)
                {
                    oWhereClause.Add(sCondition);
                }
                else
                {
                    oWhereClause.Add(string.Empty);
                }
                odataDictionary.Add("RISK_CATEGORY", CSQLManager.GetSQL(Modules.SE_MASTERS, (int)RiskCategorySQLs.GET_RISK_CATEGORY, oWhereClause));

                oResponse = new DataResponse();
                CDBManager oDBManager = new CDBManager(ref moBaton);
                oResponse = oDBManager.GetData(odataDictionary);

                // Success is reported as ProcessStatus 1 regardless of how many rows came back.
                moBaton.Messages.ProcessStatus = 1;
                return oResponse;
            }
            catch (Exception Ex)
            {
                // After an exception, control falls through to the final return, yielding null or
                // the empty response created before GetData.
                oParser = new List<string>();
                oParser.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SE_RISK, 1, oParser), string.Empty,
                            -1, -1, string.Empty, 1, null, MessageType.ERR);
            }
            finally
            {
                // Wrench diagnosis
                oDiagnostic.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiagnostic = null;
                oParser = null;
                oWhereClause = null;
                odataDictionary = null;
                oCUtility = null;
            }
            return oResponse;
        }

        /// <summary>
        /// ValidateRemoveRiskCategory
        /// </summary>
        /// <param name="oRemoveRiskCategory"></param>
        /// <returns></returns>
        private ReturnCode ValidateRemoveRiskCategory(RiskCategoryMaster oRemoveRiskCategory)
        {
            // Result stays UNSUCCESSFUL unless the security check passes and no risk records
            // reference the category.
            ReturnCode oReturnCode = ReturnCode.UNSUCCESSFUL;
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            List<Wrench_DataContract.Utilities.SQL> sqls = null;
            System.Data.DataSet oDataSet = null;
            List<string> oParser = null;
            List<string> oWhereClause = null;
            int iCount = -1;

            try
            {
                // Wrench diagnosis
                oDiagnostic.WrenchDiagnosis(DiagnosisTrigger.Entry);

                // verify that oRemoveRiskCategory is not null
                if (oRemoveRiskCategory == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SE_RISK, 2), string.Empty,
                    -1, -1, string.Empty, 1, null, MessageType.ERR);
                    return oReturnCode;
                }
                // Security validation
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Removal requires DELETE access on the SEVERITY_MATRIX object. Any answer other
                // than GRANTED returns failure without a message added here.
                if (oSecurity.CheckSecurity(Objects.SEVERITY_MATRIX, 108,
                Masters.Security.DELETE, moBaton.msLoginName) != SecurityAccess.GRANTED)
                {
                    return oReturnCode;
                }

                CDBManager oDBManager = new CDBManager(ref moBaton);
                oWhereClause = new List<string>();

                sqls = new List<Wrench_DataContract.Utilities.SQL>();
                oWhereClause.Add(oRemoveRiskCategory.RISK_CATEGORY_ID.Value.ToString());

                // The count template is fetched without arguments, and the category id travels
                // separately as the SQL object's Parameter list.
                sqls.Add(new Wrench_DataContract.Utilities.SQL() { Query = CSQLManager.GetSQL(Modules.SE_MASTERS, (int)RiskCategorySQLs.RISK_RECORDS_COUNT_FOR_RISK_CATEGORY), Parameter = oWhereClause });

                oDataSet = new DataSet();
                oDataSet = oDBManager.GetData(sqls);

                // If no table or row comes back, the count check is skipped and validation
                // succeeds.
                if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                {
                    // int.TryParse sets iCount to 0 when CNT cannot be parsed, so that case also
                    // passes. A CNT of 3 blocks removal with message 168, while 0 allows it.
                    int.TryParse(oDataSet.Tables[0].Rows[0]["CNT"].ToString(), out iCount);
                    if (iCount > 0)
                    {
                        // Risk category is still used by risk records
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SE_MASTERS, 168), string.Empty,
                        -1, -1, string.Empty, 1, null, MessageType.ERR);
                        return oReturnCode;
                    }
                }
                oReturnCode = ReturnCode.SUCCESSFUL;
                return oReturnCode;

            }

            catch (Exception Ex)
            {
                // The exception text goes into an SE_RISK message, and control falls through to
                // return UNSUCCESSFUL after the finally block.
                oParser = new List<string>();
                oParser.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SE_RISK, 1, oParser), string.Empty,
                            -1, -1, string.Empty, 1, null, MessageType.ERR);
            }
            finally
            {
                // Wrench diagnosis
                oDiagnostic.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiagnostic = null;
                sqls = null;
                oDataSet = null;
                oParser = null;
                oWhereClause = null;
            }
            return oReturnCode;
        }
    }
}
