/*
 * Builds certificate-of-payment identifiers and returns the certificate-of-payment list for a work
 * order, sharing one baton across every helper it creates. GetNextId maps an identifier kind to a
 * counter name, reads a value through a configured SQL statement, and prefixes it with the native
 * server id. GetCOPList checks the request, the caller's view rights on the work order and the
 * user's default origin, then fills the response from one named SQL query. Both methods bracket
 * their work with start and end diagnosis calls, and GetCOPList reports its outcome through the
 * baton's messages and process status.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using PelvaNix;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CCertificateOfPayment
    {
        /// <summary>
        /// Baton passed by reference to every diagnostics, database, utility, security and tools
        /// helper created below, so they all work on the same instance.
        /// </summary>
        private CBaton moBaton;

        public CCertificateOfPayment(ref CBaton roBaton)
        {
            moBaton = roBaton;
        }

        /// <summary>
        /// Returns a server-qualified identifier, or throws a NucleusException when the query
        /// fails, returns no row, the server id is missing or not positive, or the composed value
        /// is below 1.
        /// </summary>
        public int GetNextId(CEnumerator.CertificateOfPayment.Identifiers eIdentifiers, int iIdentifierCount = 1)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataTable oDataTable = new DataTable();
            List<string> olstParams = null;
            string sSQLKey = string.Empty;
            string sSection = string.Empty;
            string sProperty = string.Empty;
            int iLastResourceID = -1;
            int iResourceServerID = -1;
            int iFinalResourceID = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                CDBManager oDBMgr = new CDBManager(ref moBaton);

                // A zero or negative count is treated as 1, so the subtraction below always
                // removes at least one.
                if (iIdentifierCount <= 0)
                {
                    iIdentifierCount = 1;
                }

                // The counter section is fixed. Only the property depends on the identifier kind,
                // and a kind not listed leaves the property empty.
                sSection = "COUNTERS_COP";
                if (eIdentifiers == CEnumerator.CertificateOfPayment.Identifiers.COP_NEXT_ID)
                {
                    sProperty = "NEXT_COP_ID";
                }
                else if (eIdentifiers == CEnumerator.CertificateOfPayment.Identifiers.COP_NEXT_ITEM_ID)
                {
                    sProperty = "NEXT_COP_ITEM_ID";
                }
                else if (eIdentifiers == CEnumerator.CertificateOfPayment.Identifiers.COP_NEXT_OTHER_PAYMENT_ITEM_ID)
                {
                    sProperty = "NEXT_COP_OTHER_PAYMENT_ITEM_ID";
                }
                else if (eIdentifiers == CEnumerator.CertificateOfPayment.Identifiers.COP_NEXT_BANK_INSTRUMENT_DTL_ID)
                {
                    sProperty = "NEXT_COP_BANK_INSTRUMENT_DTL_ID";
                }
                else if (eIdentifiers == CEnumerator.CertificateOfPayment.Identifiers.COP_NEXT_OPERATION_LOG_ID)
                {
                    sProperty = "NEXT_OPERATION_LOG_ID";
                }

                // Order matters here: section, property, then count, matching the placeholders of
                // the identifier SQL template.
                olstParams = new List<string>{
                    sSection,
                    sProperty,
                    iIdentifierCount.ToString()
                };
                sSQLKey = CSQLManager.GetSQL(CEnumerator.Modules.CERTIFICATE_OF_PAYMENT, CEnumerator.CertificateOfPaymentSQL.CERTCOP_GET_NEXT_IDENTIFIER, olstParams);
                oDataTable = new DataTable();
                if (oDBMgr.SQLOutOfTrans(sSQLKey, ref oDataTable) != CEnumerator.ReturnCode.SUCCESSFUL)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.CERTIFICATE_OF_PAYMENT, CEnumerator.CertificateOfPaymentMsgCd.CERTCOP_ERR_INVALID_QUERY));
                }

                if (oDataTable == null || (oDataTable.Rows.Count <= 0))
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.CERTIFICATE_OF_PAYMENT, CEnumerator.CertificateOfPaymentMsgCd.CERTCOP_ERR_NO_ROW_RETURN));
                }

                // A cell that does not parse leaves the value at 0. Subtracting the count turns
                // the value read into the number placed in the result, e.g. 105 read with a count
                // of 5 gives 100.
                int.TryParse(oDataTable.Rows[0][0].ToString(), out iLastResourceID);
                iLastResourceID -= iIdentifierCount;

                // The server id comes from the system configuration. A lookup result of -1 or a
                // non-positive id stops generation.
                if ((int)oDBMgr.GetFieldValue("SYS_CONFIG", "NATIVE_SERVER_ID", ref iResourceServerID) == -1 || iResourceServerID <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.CERTIFICATE_OF_PAYMENT, CEnumerator.CertificateOfPaymentMsgCd.CERTCOP_ERR_NATIVE_SERVER_ID_NOT_VALID));
                }

                // Server id, a literal "0" and the counter are joined as text, e.g. server 3 and
                // counter 100 give "30100", i.e. 30100. A negative counter ("30-5") or a result
                // too large for int fails to parse and leaves 0.
                int.TryParse(string.Concat(iResourceServerID, "0", iLastResourceID), out iFinalResourceID);

                // This rejects the 0 left by a failed parse, along with any other value below 1.
                if (iFinalResourceID < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.CERTIFICATE_OF_PAYMENT, CEnumerator.CertificateOfPaymentMsgCd.CERTCOP_ERR_NEWLY_GENERATED_RESOURCE_ID_INVALID));
                }
            }
            finally
            {
                // This runs whether or not an exception was thrown. Exceptions are not caught
                // here, so they reach the caller.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDataTable = null;
                olstParams = null;
            }

            return iFinalResourceID;
        }

        /// <summary>
        /// Fills DataList with the certificate-of-payment list for one order and returns
        /// SUCCESSFUL. Any check that fails returns UI_ERROR, usually after adding a message to the
        /// baton.
        /// </summary>
        public CEnumerator.ReturnCode GetCOPList(DataRequest oDataRequest, ref DataResponse oDataResponse)
        {
            CEnumerator.ReturnCode nRet = CEnumerator.ReturnCode.UI_ERROR;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            DataSet oRetDataSet = null;
            List<string> olstParams = new List<string>();
            List<string> olstExtParams = null;
            Dictionary<string, string> oMultiSQLs = null;
            string sAdditionalConditions = string.Empty;
            string sFilterProperties = string.Empty;
            int iResourceId = -1;
            int iOriginId = -1;
            int iOriginType = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (oDataRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ENTRY_MGR, CEnumerator.EntryManagerMsgCd.ENTRYMGR_ERR_INVALID_DATA_REQUEST));
                    return nRet;
                }

                // The property name is compared in upper case, so "order_id" also matches. Only
                // int or long values are taken, and if ORDER_ID appears more than once the last
                // one wins.
                for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                {
                    if (oDataRequest.objectProperties[i].PROPERTY is string &&
                        oDataRequest.objectProperties[i].PROPERTY.ToUpper() == "ORDER_ID")
                    {
                        if (oDataRequest.objectProperties[i].PROPERTY_VALUE is Int64 || oDataRequest.objectProperties[i].PROPERTY_VALUE is int)
                        {
                            // A long outside the int range makes Convert.ToInt32 throw. The catch
                            // below reports that as an SQL execution error.
                            iResourceId = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                    }
                }

                // An order id that is missing, of another type, or below 1 is rejected before any
                // database access.
                if (iResourceId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ENTRY_MGR, CEnumerator.EntryManagerMsgCd.ENTRYMGR_ERR_INVALID_DATA_REQUEST));
                    return nRet;
                }

                CSecurity oSecurity1 = new CSecurity(ref moBaton);
                // Without view permission on the work order the method returns UI_ERROR, and this
                // branch adds no message of its own.
                if (oSecurity1.CheckSecurity(CEnumerator.Objects.WO, iResourceId, CEnumerator.Project.Security.WO_SEC_View, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.ALLOW)
                {
                    return nRet;
                }

                if ((oDataRequest.filterCriteria != null) && (oDataRequest.filterCriteria.Count > 0))
                {
                    sAdditionalConditions = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (sAdditionalConditions.Length > 0)
                    {
                        // The condition is wrapped as " AND ( ... )" so the SQL template can
                        // append it directly after its own WHERE clause.
                        sAdditionalConditions = " AND " + "( " + sAdditionalConditions + " )";
                    }
                }

                olstExtParams = new List<string>();
                olstExtParams.Add(moBaton.iUserId.ToString());
                // The user's default origin row supplies the origin id used as a query parameter.
                // No row means the request is rejected.
                oRetDataSet = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.USER_MANAGER, CEnumerator.UserManagerSQL.USRMGR_GET_USER_DEFAULT_ORG, olstExtParams), false);
                if ((oRetDataSet != null) && (oRetDataSet.Tables.Count > 0) && (oRetDataSet.Tables[0].Rows.Count > 0))
                {
                    int.TryParse(oRetDataSet.Tables[0].Rows[0]["ORIGIN"].ToString(), out iOriginType);
                    int.TryParse(oRetDataSet.Tables[0].Rows[0]["ORIGIN_ID"].ToString(), out iOriginId);
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ENTRY_MGR, CEnumerator.EntryManagerMsgCd.ENTRYMGR_ERR_INVALID_DATA_REQUEST));
                    return nRet;
                }

                if (oDataRequest.filterProperties != null && oDataRequest.filterProperties.Count > 0)
                {
                    List<string> olstSafeProperties = new List<string>();
                    foreach (var oProperty in oDataRequest.filterProperties)
                    {
                        string sPropertyName = Convert.ToString(oProperty);
                        // Only names made of letters, digits, underscores and dots that start with
                        // a letter or underscore are kept. Others are dropped without a message.
                        if (!string.IsNullOrEmpty(sPropertyName) && Regex.IsMatch(sPropertyName, @"^[A-Za-z_][A-Za-z0-9_\.]*$"))
                        {
                            olstSafeProperties.Add(sPropertyName);
                        }
                    }

                    // The kept names are joined and prefixed with a comma so they can be appended
                    // to a column list, e.g. ["NAME", "bad;x", "A.B"] gives ",NAME,A.B". If none
                    // is kept the value stays empty.
                    sFilterProperties = String.Join(",", olstSafeProperties.ToArray());
                    if (sFilterProperties != null && sFilterProperties.Length > 0)
                    {
                        sFilterProperties = "," + sFilterProperties;
                    }
                }

                oMultiSQLs = new Dictionary<string, string>();

                // The parameter order is order id, origin id, extra conditions, language-specific
                // description column, then extra columns. It must match the placeholders of the
                // COP list SQL.
                olstExtParams = new List<string>();
                olstExtParams.Add(iResourceId.ToString());
                olstExtParams.Add(iOriginId.ToString());
                olstExtParams.Add(sAdditionalConditions);
                olstExtParams.Add(oTools.GetLanguageSpecificField("DESCRIPTION"));
                olstExtParams.Add(sFilterProperties);
                oMultiSQLs.Add("COP_LIST", CSQLManager.GetSQL(CEnumerator.Modules.ENTRY_MGR, CEnumerator.EntryManagerSQL.ENTRYMGR_GET_COP_LIST, olstExtParams));
                // The single query is keyed "COP_LIST", and the resulting DataList replaces
                // whatever the response held before.
                oDataResponse.DataList = oDBMgr.GetData(oMultiSQLs, false).DataList;
                nRet = CEnumerator.ReturnCode.SUCCESSFUL;
            }
            catch (Exception exc)
            {
                // Any exception, including a null response object, becomes an execution error
                // message carrying the exception text, and the return value stays UI_ERROR.
                List<string> olstParameters = new List<string>();
                olstParameters.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ENTRY_MGR, CEnumerator.EntryManagerMsgCd.ENTRYMGR_ERR_EXEC_SQL, olstParameters));
            }
            finally
            {
                // Because finally also runs after the early returns, the process status always
                // reflects the value returned, whether that is SUCCESSFUL or UI_ERROR.
                moBaton.Messages.ProcessStatus = (int)nRet;

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBMgr = null;
                olstParams = null;
                olstExtParams = null;
                oMultiSQLs = null;
                oUtility = null;
                oTools = null;
                sAdditionalConditions = string.Empty;
                sFilterProperties = string.Empty;
            }

            return nRet;
        }
    }
}
