/*
 * Reads revision series, numbering template fields and the server list for the master module. Each
 * method follows the same path: it logs module entry through CDiagnostics, checks the request,
 * builds a list of replace tokens, fetches a stored SQL template with CSQLManager.GetSQL, runs it
 * through CDBManager.GetData and sets moBaton.Messages.ProcessStatus to Success. Every helper
 * receives moBaton by reference, so messages and the login name are shared through it. Failures
 * add a message to moBaton.Messages instead of throwing, and the finally block logs module exit on
 * every path, early returns included.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Microsoft.VisualBasic;
using System.Transactions;
using System.Reflection;

using Wrench_Shared ;
using Wrench_Utilities ;
using Wrench_SQLBank ;
using Wrench_MessageBank ;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
    // Master Module Processes

    public partial class CMaster
    {
        #region Revision Series

        public DataResponse GetRevisonSeriesListRequest(GetRevisionSeriesListRequest oGetRevisionSeriesList)
        {

            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oUtil = new CUtility(ref moBaton);
            CSecurity oSecurity = new CSecurity (ref moBaton);

            DataResponse oResponse = new DataResponse();
            List<string> saReplaceTokens = null;
            List<string> saNotifyDetails = null;
            Dictionary<string, string> oSQLBank = null;
            int nInternalRevNo = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis (CEnumerator.DiagnosisTrigger.ModuleEntry);

                oDBManager = new CDBManager (ref moBaton);
                oSecurity = new CSecurity (ref moBaton);
                // A denied check returns the empty response without adding a message of its own.
                if (oSecurity.CheckSecurity<CEnumerator.Masters.Security> (CEnumerator.Objects.User, 53, CEnumerator.Masters.Security.VIEW, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
                    return oResponse;

                // A missing, zero or negative series id stops with message 429 before any SQL is
                // built.
                if (!oGetRevisionSeriesList.REV_SERIES_ID.HasValue ||
                    oGetRevisionSeriesList.REV_SERIES_ID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 429));
                    return oResponse;
                }

                // nInternalRevNo keeps its default of -1 when no revision number is given.
                if (oGetRevisionSeriesList.INTERNAL_REV_NO.HasValue )
                    nInternalRevNo = oGetRevisionSeriesList.INTERNAL_REV_NO.Value ;

                oSQLBank = new Dictionary<string, string>();
                saReplaceTokens = new List<string>();
                saReplaceTokens.Add (oGetRevisionSeriesList.REV_SERIES_ID.ToString() );
                // Template 163 receives the series id, a comparison operator and the revision
                // number in this order. A positive revision selects it with "=", for example 3
                // gives "= 3". Any other value uses ">", so a null revision gives "> -1" and 0
                // gives "> 0".
                saReplaceTokens.Add (oGetRevisionSeriesList.INTERNAL_REV_NO > 0? "=":">"); 
                saReplaceTokens.Add (nInternalRevNo.ToString() );

                // The key labels this query in the batch passed to GetData.
                oSQLBank.Add ("RevisionSeriesList", CSQLManager.GetSQL(CEnumerator.Modules.Master, 163, saReplaceTokens));

                oResponse = oDBManager.GetData (oSQLBank);

                // When GetData returns null, message 431 is added and null is returned to the
                // caller instead of an empty response.
                if (oResponse == null)
                {
                    moBaton.Messages.Add (CMsgManager.GetMessage(CEnumerator.Modules.Master, 431));                     

                    return oResponse;
                }
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ProcessStatus.Success;
            }
            catch (Exception oException)
            {
                // Any exception is reported as message 1 carrying the exception text, and the
                // response as it stood is returned.
                saNotifyDetails = new List<string>();
                saNotifyDetails.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 1, saNotifyDetails));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ModuleExit);

                oDiagnostics = null;
                oDBManager = null;
                saReplaceTokens = null;
                saNotifyDetails = null;
                oSQLBank = null;
            }
            return oResponse;
        }

       
        #endregion

        #region Numbering Service

        public DataResponse GetNumberingTemplateFieldsToMap(GetNumberingTemplateFieldsToMap oGetNumberingTemplateFieldsToMap)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            CUtility oUtil = new CUtility(ref moBaton);

            DataResponse oResponse = new DataResponse();
            DataSet oFieldsSet = null;
            DataSet oCopy = null;
            List<string> saReplaceTokens = null;
            List<string> sNotifyDetails = null;
            List<string> saSQLBank = null;
            string sFilterCondition = string.Empty;

            Wrench_Utilities.CTools oTools = new CTools(ref moBaton);

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ModuleEntry);

                oDBManager = new CDBManager(ref moBaton);

                // A null or negative ModuleID stops with message 2. Zero passes this check.
                if (!oGetNumberingTemplateFieldsToMap.ModuleID.HasValue || oGetNumberingTemplateFieldsToMap.ModuleID < 0 )
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 2));
                    return oResponse;
                }
                saReplaceTokens = new List<string>();


                // Each case supplies two module ids for template 175, the module and a related
                // one, such as Document with DocumentRevision or Outgoing with File. File and
                // StandardForms repeat their own id. Any other module pairs its id with -1, so for
                // example module 12 gives "12" and "-1".
                switch (oGetNumberingTemplateFieldsToMap.ModuleID)
                {
                    case (int)CEnumerator.Modules.File:
                        saReplaceTokens.Add ( ((int)CEnumerator.Modules.File).ToString() );
                        saReplaceTokens.Add ( ((int)CEnumerator.Modules.File).ToString() );
                        break;
                    case (int)CEnumerator.Modules.StandardForms:
                        saReplaceTokens.Add ( ((int)CEnumerator.Modules.StandardForms).ToString() );
                        saReplaceTokens.Add ( ((int)CEnumerator.Modules.StandardForms).ToString() );
                        break;
                    case (int)CEnumerator.Modules.Document:
                        saReplaceTokens.Add ( ((int)CEnumerator.Modules.Document).ToString() );
                        saReplaceTokens.Add ( ((int)CEnumerator.Modules.DocumentRevision).ToString() );
                        break;
                    case (int)CEnumerator.Modules.Incoming:
                        saReplaceTokens.Add ( ((int)CEnumerator.Modules.Incoming).ToString() );
                        saReplaceTokens.Add ( ((int)CEnumerator.Modules.IncomingReply).ToString() );
                        break;
                    case (int)CEnumerator.Modules.Outgoing:
                        saReplaceTokens.Add ( ((int)CEnumerator.Modules.Outgoing).ToString() );
                        saReplaceTokens.Add ( ((int)CEnumerator.Modules.File).ToString() );
                        break;
                    default:
                        saReplaceTokens.Add( oGetNumberingTemplateFieldsToMap.ModuleID.Value.ToString() );
                        saReplaceTokens.Add("-1");
                        break;
                }

                saSQLBank = new List<string>();
                // The language-specific description column goes in as the third token, after the
                // two module ids.
                saReplaceTokens.Add (oTools.GetLanguageSpecificField ("FIELD_DESCR"));               
                saSQLBank.Add ( CSQLManager.GetSQL(CEnumerator.Modules.Master, 175, saReplaceTokens) );

                oFieldsSet = oDBManager.GetData (saSQLBank);

                // A missing dataset, no tables or an empty first table all count as no fields and
                // report message 432.
                if (oFieldsSet == null
                   || oFieldsSet.Tables.Count == 0
                   || oFieldsSet.Tables[0].Rows.Count == 0)
                {
                   moBaton.Messages.Add (CMsgManager.GetMessage(CEnumerator.Modules.Master, 432)); 
                   return oResponse;
                }


                // Only the File module gets a second table of the fields to save.
                if (oGetNumberingTemplateFieldsToMap.ModuleID == (int)CEnumerator.Modules.File)
                {
                    // The filter runs on a copy, so the first table keeps every row and its own
                    // default view stays unfiltered.
                    oCopy = oFieldsSet.Copy();
                    // Six named fields and every DATETIME field are excluded.
                    sFilterCondition = "FIELD_NAME <> 'EXT_AGENCY_TRN_RCPT_DATE' AND FIELD_NAME <> 'LEAF_LEVEL' AND FIELD_NAME <> 'LOGIN_NAME' AND FIELD_NAME <> 'PARENT_DOC_NO' AND FIELD_NAME <> 'REVISION_NO' AND FIELD_NAME <> 'USER_REV_NO' AND DATA_TYPE <> 'DATETIME'";
                    oCopy.Tables[0].DefaultView.RowFilter = sFilterCondition;
                    // ToTable gives the new table this name, so the added table is called ToSave.
                    // Without the rename it would share the first table's name, and Tables.Add
                    // would throw a duplicate-name exception. ToTable builds a table that belongs
                    // to no DataSet, which is why it can be added here.
                    oCopy.Tables[0].TableName = "ToSave";
                    oFieldsSet.Tables.Add (oCopy.Tables[0].DefaultView.ToTable());
                }

                // The full field list is always named ToMap, and for File it is accompanied by
                // ToSave.
                oFieldsSet.Tables[0].TableName = "ToMap";

                oResponse = oUtil.ConvertDataSetToDataResponse(oFieldsSet);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ProcessStatus.Success;
            }
            catch (Exception oException)
            {
                sNotifyDetails = new List<string>();
                sNotifyDetails.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 1, sNotifyDetails));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ModuleExit);

                oDiagnostics = null;
                oDBManager = null;
                oUtil = null;
                saReplaceTokens = null;
                sNotifyDetails = null;
            }
            return oResponse;
        }

        public DataResponse GetServerList(DataRequest oDataRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            CUtility oUtil = new CUtility(ref moBaton);

            DataResponse oResponse = new DataResponse();
            List<string> saReplaceTokens = null;
            List<string> sNotifyDetails = null;
            Dictionary<string, string> oSQLBank = null;
            string sFilterCondition = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ModuleEntry);
                CDBManager oManager = new CDBManager(ref moBaton);

                //CUtility
                oUtil = new CUtility(ref moBaton);
                // Filter criteria become one condition, prefixed with AND and wrapped in
                // parentheses so that any OR terms inside stay grouped. For example, "X = 1"
                // becomes " AND ( X = 1 )".
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    sFilterCondition = oUtil.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (sFilterCondition.Length > 0)
                        sFilterCondition = " AND " + "( " + sFilterCondition + " )";
                }

                oSQLBank = new Dictionary<string, string>();
                saReplaceTokens = new List<string>();

                // Template 237 always receives exactly one token, which is an empty string when
                // there is no filter.
                if (sFilterCondition.Length > 0)
                    saReplaceTokens.Add (sFilterCondition);
                else
                    saReplaceTokens.Add ( string.Empty);

                oSQLBank.Add ("ServerList", CSQLManager.GetSQL(CEnumerator.Modules.Master, 237, saReplaceTokens));

                oResponse = oManager.GetData (oSQLBank);
                // A null result adds message 433 and returns null rather than an empty response.
                if (oResponse == null)
                {
                    moBaton.Messages.Add (CMsgManager.GetMessage(CEnumerator.Modules.Master, 433));

                    return oResponse;
                }
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ProcessStatus.Success;
            }
            catch (Exception oException)
            {
                sNotifyDetails = new List<string> ();
                sNotifyDetails.Add(oException.Message);
                moBaton.Messages.Add (CMsgManager.GetMessage(CEnumerator.Modules.Master, 1, sNotifyDetails));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ModuleExit);

                oDiagnostics = null;
                saReplaceTokens = null;
                sNotifyDetails = null;
                oUtil = null;
            }
            return oResponse;
        }
        #endregion

    }

}
