/*
 * Reads paging, login and search values from a property list in the request, runs the
 * paged-mailbox statements for that login, then reads the user's mail items into a table named
 * MY_MAIL_INFO and returns it. The paging statements always run before the read, and their own
 * results are not kept. Errors never propagate: they are added to moBaton.Messages, and the caller
 * gets a null response.
 */
namespace PelvaNix
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using Wrench_Shared;
    using Wrench_Utilities;
    using Wrench_DataContract;
	using Wrench_DataContract.Utilities;
    using Wrench_MessageBank;
    using Wrench_SQLBank;

    public partial class CMail
    {
        public DataResponse GetMyMailInfo(DataRequest oDataRequest)
        {
            CDiagnostics utlDiagnosis = new CDiagnostics(ref moBaton);
            CDBManager dbManager = null;
            List<string> param = null;
            List<string> sqlParam = null;
            DataResponse oDataResponse = null;
            List<ProcessDetail> processList = new List<ProcessDetail>();
            CUtility utl = new CUtility(ref moBaton);
            string jsonRequest = string.Empty;

            List<SQLClass> lstSQL = null;
            List<string> sqlList = null;

            // These defaults stay in place when the request omits a property or gives it with the
            // wrong type, and they are then passed to the queries as they are: 0 for the page
            // values and an empty string for the text values.
            Int64 PAGE_NO = 0;
            Int64 PAGE_COUNT = 0;
            string LOGIN_NAME = "";
            string SEARCH_VALUE = "";

            try
            {

                utlDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartCheck);

                dbManager = new CDBManager(ref moBaton);
                lstSQL = new List<SQLClass>();

                // A null or empty property list stops before any query runs. A message is added,
                // ProcessStatus is set to -1, and null is returned, while the finally block still
                // records the exit.
                if (oDataRequest.objectProperties == null || oDataRequest.objectProperties.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADMSETTNG, 2));
                    moBaton.Messages.ProcessStatus = -1;
                    return oDataResponse;
                }

                // Names are compared after upper-casing, so "page_no" also matches. An entry whose
                // PROPERTY is not a string, null included, is skipped. If a name appears twice,
                // the later value overwrites the earlier one.
                for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                {
                    if (oDataRequest.objectProperties[i].PROPERTY is string)
                    {
                        if (oDataRequest.objectProperties[i].PROPERTY.ToUpper().ToString() == "PAGE_COUNT")
                        {
                            var val = oDataRequest.objectProperties[i].PROPERTY_VALUE;

                            // Only a boxed long passes this test. A value of 3L gives PAGE_COUNT
                            // 3, but a boxed int 3 fails the test and leaves PAGE_COUNT at 0.
                            if (val != null && (val is long ))
                            {
                                PAGE_COUNT = (long)val;
                            }
                           
                        }

                        if (oDataRequest.objectProperties[i].PROPERTY.ToUpper().ToString() == "LOGIN_NAME")
                        {
                            var val = oDataRequest.objectProperties[i].PROPERTY_VALUE;

                            if (val != null && (val is string))
                            {
                                // Single quotes are doubled, so "it's" becomes "it''s", the form a
                                // quote takes inside a quoted SQL literal.
                                LOGIN_NAME = ((string)val).Replace("'", "''");
                            }

                        }

                        if (oDataRequest.objectProperties[i].PROPERTY.ToUpper().ToString() == "SEARCH_VALUE")
                        {
                            var val = oDataRequest.objectProperties[i].PROPERTY_VALUE;

                            if (val != null && (val is string))
                            {
                                SEARCH_VALUE = ((string)val).Replace("'", "''");
                            }
                        }

                        if (oDataRequest.objectProperties[i].PROPERTY.ToUpper().ToString() == "PAGE_NO")
                        {
                            var val = oDataRequest.objectProperties[i].PROPERTY_VALUE;

                            if (val != null && (val is long))
                            {
                                PAGE_NO = (long)val;
                            }
                        }
                    }
                   
                }

                sqlList = new List<string>();

                // A non-empty search value selects the search variant, which takes the value as a
                // fourth token. Both branches then add the total-pages statement, which takes the
                // login name alone.
                if (SEARCH_VALUE.Length>0)
				{
                    sqlParam = new List<string>();
                    sqlParam.Add(LOGIN_NAME);
                    sqlParam.Add(PAGE_COUNT.ToString());
                    sqlParam.Add(PAGE_NO.ToString());
                    sqlParam.Add(SEARCH_VALUE);

                    sqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.PRC, (Int32)CEnumerator.PRCSQL.PRC_GET_USER_PAGED_BOX_SEARCH, sqlParam));

                    sqlParam = new List<string>();
                    sqlParam.Add(LOGIN_NAME);

                    sqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.PRC, (Int32)CEnumerator.PRCSQL.PRC_GET_USER_PAGED_BOX_TOT_PAGES, sqlParam));
                }
                else
				{
                    sqlParam = new List<string>();
                    sqlParam.Add(LOGIN_NAME);
                    sqlParam.Add(PAGE_COUNT.ToString());
                    sqlParam.Add(PAGE_NO.ToString());

                    sqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.PRC, (Int32)CEnumerator.PRCSQL.PRC_GET_USER_PAGED_BOX, sqlParam));

                    sqlParam = new List<string>();
                    sqlParam.Add(LOGIN_NAME);

                    sqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.PRC, (Int32)CEnumerator.PRCSQL.PRC_GET_USER_PAGED_BOX_TOT_PAGES, sqlParam));
                }

                if (sqlList.Count > 0)
                {
                    // The two statements run here, and nothing they return is read by this method.
                    // The mail-item read below comes after them.
                    dbManager.ExecuteSQL(sqlList);
                }
                

                // The login name is the only real value here. The other three tokens are passed as
                // empty strings.
                sqlParam = new List<string>();
                sqlParam.Add(LOGIN_NAME);
                sqlParam.Add(string.Empty);
                sqlParam.Add(string.Empty);
                sqlParam.Add(string.Empty);

                lstSQL.Add(new SQLClass()
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.PRC, (Int32)CEnumerator.PRCSQL.PRC_GET_MY_MAIL_ITEMS, sqlParam),
                    TableName = "MY_MAIL_INFO"
                });

                if (lstSQL.Count > 0)
                {
                    // This response, holding the MY_MAIL_INFO table, is what the method returns.
                    oDataResponse = dbManager.GetData(lstSQL);
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes a message. The method then returns oDataResponse,
                // which is still null unless GetData had already returned.
                param = new List<string>();
                param.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADMSETTNG, 1, param));
            }
            finally
            {
                // This runs on every exit, the early return for a missing property list included.
                utlDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndingCheck);
                utlDiagnosis = null;
                dbManager = null;
                param = null;
                sqlParam = null;
                lstSQL = null;
                sqlList = null;
            }

            return oDataResponse;
        }
			
	}
}
