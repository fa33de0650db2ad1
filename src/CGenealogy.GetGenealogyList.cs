/*
 * Reads genealogy rows for the ReceiptTrayWeb module: GetGenealogyDetails fetches one record by
 * key, and GetGenealogyList fetches a filtered, sorted list. Both methods read typed values from
 * the request's objectProperties and turn them into string parameters for a CSQLManager template.
 * They then pass a name-to-SQL dictionary to CDBManager.GetData, whose DataList becomes the
 * response's DataList. Results are reported through moBaton: a null request or an exception adds a
 * message and the method returns Failure. The finally block records the exit diagnosis on every
 * path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
    public partial class CGenealogy
    {
        public CEnumerator.ReturnCode GetGenealogyDetails(DataRequest oDataRequest, ref DataResponse odataResponse)
        {
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            

            List<String> lsMessageReplacement = new List<string>();
            List<String> lsParams = new List<string>();
            Dictionary<string, string> sqlList = null;
            // The query receives -1 when no numeric GENO_KEY property is supplied.
            int lnGenealogyKey = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                oDBManager = new CDBManager(ref moBaton);
                // A null request is reported as a message and a Failure ProcessStatus rather than
                // thrown, and the return code stays Failure. The finally block still runs after
                // this return.
                if (oDataRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ReceiptTrayWeb, CMsgManager.cnMSG_NEED_VALID_INPUT_ID, null));
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
                    return oReturnCode;
                }

                // Property names are matched case-insensitively. If GENO_KEY appears more than
                // once, the last numeric value wins, and values that are not Int32 or Int64 are
                // skipped.
                for (Int32 lnCtr = 0; lnCtr < oDataRequest.objectProperties.Count; lnCtr++)
                {
                    if (oDataRequest.objectProperties[lnCtr].PROPERTY is string && oDataRequest.objectProperties[lnCtr].PROPERTY.ToUpper() == "GENO_KEY")
                    {
                        if (oDataRequest.objectProperties[lnCtr].PROPERTY_VALUE is Int64 || oDataRequest.objectProperties[lnCtr].PROPERTY_VALUE is Int32)
                        {
                            // An Int64 outside the Int32 range makes Convert.ToInt32 throw an
                            // OverflowException, which the catch block turns into an error
                            // message.
                            lnGenealogyKey = Convert.ToInt32(oDataRequest.objectProperties[lnCtr].PROPERTY_VALUE);
                        }
                    }
                }

                sqlList = new Dictionary<string, string>();
                lsParams = new List<string>();
                lsParams.Add(lnGenealogyKey.ToString());

                // The dictionary key is the name under which the rows come back in DataList.
                sqlList.Add("GENEALOGY_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.ReceiptTrayWeb, CSQLManager.cnGET_GENEALOGY_DETAILS, lsParams));

                odataResponse.DataList = oDBManager.GetData(sqlList).DataList;
                oReturnCode = CEnumerator.ReturnCode.Success;

            }
            catch (Exception oEx)
            {
                // The exception text fills the processing-error message, and the exception is not
                // rethrown, so oReturnCode stays Failure and ProcessStatus is left unchanged.
                lsMessageReplacement = new List<string>();
                lsMessageReplacement.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ReceiptTrayWeb, CMsgManager.cnMSG_PROCESSING_ERROR, lsMessageReplacement), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;

                lsMessageReplacement = null;
                lsParams = null;
                sqlList = null;
            }

            return oReturnCode;

        }

        public CEnumerator.ReturnCode GetGenealogyList(DataRequest oDataRequest, ref DataResponse odataResponse)
        {
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CUtility oUtility = null;

            List<String> lsMessageReplacement = new List<string>();
            List<String> lsParams = new List<string>();
            Dictionary<string, string> sqlList = null;
            // This is filled from the OBJECT_TYPE property, not from GENO_KEY, and is passed as
            // the first query parameter. It stays -1 when that property is absent.
            int lnGenealogyKey = -1;
            // Only the value 1 selects the user-restricted query. Any other value, including -1
            // when WITH_VIEW_RIGHT is absent, uses the plain list query.
            int lnWithRight = -1;
            String lsWhereClause = String.Empty;
            String lsOrderBy = String.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                oDBManager = new CDBManager(ref moBaton);
                if (oDataRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ReceiptTrayWeb, CMsgManager.cnMSG_NEED_VALID_INPUT_ID, null));
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
                    return oReturnCode;
                }

                for (Int32 lnCtr = 0; lnCtr < oDataRequest.objectProperties.Count; lnCtr++)
                {
                    if (oDataRequest.objectProperties[lnCtr].PROPERTY is string && oDataRequest.objectProperties[lnCtr].PROPERTY.ToUpper() == "OBJECT_TYPE")
                    {
                        if (oDataRequest.objectProperties[lnCtr].PROPERTY_VALUE is Int64 || oDataRequest.objectProperties[lnCtr].PROPERTY_VALUE is Int32)
                        {
                            lnGenealogyKey = Convert.ToInt32(oDataRequest.objectProperties[lnCtr].PROPERTY_VALUE);
                        }
                    }

                    if (oDataRequest.objectProperties[lnCtr].PROPERTY is string && oDataRequest.objectProperties[lnCtr].PROPERTY.ToUpper() == "WITH_VIEW_RIGHT")
                    {
                        if (oDataRequest.objectProperties[lnCtr].PROPERTY_VALUE is Int64 || oDataRequest.objectProperties[lnCtr].PROPERTY_VALUE is Int32)
                        {
                            lnWithRight = Convert.ToInt32(oDataRequest.objectProperties[lnCtr].PROPERTY_VALUE);
                        }
                    }
                }

                oUtility = new CUtility(ref moBaton);
                oDBManager = new CDBManager(ref moBaton);

                 
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    // The condition is wrapped so that it appends to the template's own WHERE
                    // clause. For example, A = 1 becomes " AND ( A = 1 )". An empty condition
                    // leaves the clause empty, so no filter is added.
                    lsWhereClause = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (lsWhereClause.Length > 0)
                    {
                        lsWhereClause = " AND " + "( " + lsWhereClause + " )";
                    }
                }

                if (oDataRequest.sortByProperties != null && oDataRequest.sortByProperties.Count > 0)
                {
                    // The properties are joined in the order given, so NAME and CODE give
                    // "NAME,CODE". MakeOrder then applies ascending order to the whole list.
                    lsOrderBy = String.Join(",", oDataRequest.sortByProperties);

                }
                else
                {
                    lsOrderBy = "DISP_ORDER,LEVEL_NUMBER,LEVEL_CODE";
                }

                sqlList = new Dictionary<string, string>();
                lsParams = new List<string>();
                // The templates expect this order: the key first, then the where clause, then the
                // login name when the user query is used.
                lsParams.Add(lnGenealogyKey.ToString());
                lsParams.Add(lsWhereClause);

                // The user query takes a third parameter, the caller's login name, and the result
                // keeps the same GENEALOGY_LIST name in either branch.
                if(lnWithRight == 1)
                {
                    lsParams.Add(moBaton.msLoginName.ToString());
                    sqlList.Add("GENEALOGY_LIST", CSQLManager.MakeOrder(CSQLManager.GetSQL(CEnumerator.Modules.ReceiptTrayWeb, CSQLManager.cnGET_GENEALOGY_LIST_WITH_USER, lsParams), lsOrderBy, CEnumerator.DBManager.OrderBy.Ascending));

                }
                else
                {
                    sqlList.Add("GENEALOGY_LIST", CSQLManager.MakeOrder(CSQLManager.GetSQL(CEnumerator.Modules.ReceiptTrayWeb, CSQLManager.cnGET_GENEALOGY_LIST, lsParams), lsOrderBy, CEnumerator.DBManager.OrderBy.Ascending));

                }

                odataResponse.DataList = oDBManager.GetData(sqlList).DataList;
                // ProcessStatus is set to Success only on this path, after the data has been read.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Success;
                oReturnCode = CEnumerator.ReturnCode.Success;

            }
            catch (Exception oEx)
            {
                lsMessageReplacement = new List<string>();
                lsMessageReplacement.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ReceiptTrayWeb, CMsgManager.cnMSG_PROCESSING_ERROR, lsMessageReplacement), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                // This also runs after the early return for a null request, so every entry
                // diagnosis gets a matching exit.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;

                lsMessageReplacement = null;
                lsParams = null;
                oDBManager = null;
                sqlList = null;
            }

            return oReturnCode;

        }



       
    }
}
