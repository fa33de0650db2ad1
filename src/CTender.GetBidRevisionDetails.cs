/*
 * Looks up revision details for one tender as a method of the partial CTender class. It reads the
 * tender id, revision number and an optional origin id from the request's property list. A
 * positive tender id is required; without it an error message is queued on the shared moBaton and
 * null is returned. The request's filter criteria become an extra AND clause, and the origin id
 * decides which of two stored SQL statements is placed under the REVISION_DETAILS key. Results,
 * status and messages travel through moBaton and the DataResponse that CDBManager.GetData returns.
 */
namespace PelvaNix
{
    #region NameSpaces

    using System;
    using System.Collections.Generic ;
    using System.Data;
    using System.Data.SqlClient ;
    using Wrench_DataContract;
    using Wrench_DataContract.Utilities;

    #endregion NameSpaces
    /// <summary>
    /// Tender module to process request and response
    /// </summary>
    public partial class CTender
    {
        #region Member Variables
        #endregion Member Variables

        #region Methods
        #region GetBidRevisionDetails
        /// <summary>
        /// This method is to get tender revision details.
        /// </summary>
        /// <param name="oGetBidRevisionDetailsRequest">ObjectProperties of current tender revision details</param>
        public DataResponse GetBidRevisionDetails( DataRequest oGetBidRevisionDetailsRequest )
        {
            // Diagnostics are created before the try so the finally block can log the function end
            // on every exit path, including the early returns below.
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics( ref moBaton ) ;
            List<string> loParams = null ;
            List<string> loSQLParams = null ;
            Dictionary<string, string> loSQLs = null; 
            DataResponse loResponse = null ;
            string lsSQL = string.Empty ;
            string lsFilter = string.Empty ;
            // The three ids start at -1 so a missing or non-long property leaves a value the later
            // checks treat as absent. Only the tender id is checked afterwards, so an absent
            // revision number still reaches the query as "-1".
            long lnTenderId = -1 ;
            long lnBidRevNo = -1 ;
            long lnOriginId = -1 ;
            // Holds the tender id as text only when it is positive; an empty string here is the
            // test that rejects the request further down.
            string loTendBidRevisonId = string.Empty ;
            CUtility loUtility = null ;
            Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools( ref moBaton ) ;
            try
            {
                oDiag.WrenchDiagnosis( Wrench_Shared.CEnumerator.DiagnosisTrigger.FUNCTION_START ) ;
                
                List<int> loSearchFields = new List<int>() ;
                // A null request or property list stops here with an error message, status -1 and
                // a null response; the finally block still runs.
                if( oGetBidRevisionDetailsRequest == null || oGetBidRevisionDetailsRequest.objectProperties == null )
                {
                    moBaton.Messages.Add( Wrench_MessageBank.CMsgManager.GetMessage( Wrench_Shared.CEnumerator.Modules.TENDER, 2, null, 1 ), "", - 1, - 1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.FAILURE, null ) ;
                    moBaton.Messages.ProcessStatus = -1 ;
                    return loResponse ;
                }
                
                // Property names are compared upper-cased, so "tender_id" matches too. If a name
                // repeats, the last long value wins, and values of any other type are ignored.
                for (int lnCnt = 0; lnCnt < oGetBidRevisionDetailsRequest.objectProperties.Count; lnCnt++ )
                {
                    if( oGetBidRevisionDetailsRequest.objectProperties[lnCnt].PROPERTY is string && oGetBidRevisionDetailsRequest.objectProperties[lnCnt].PROPERTY.ToUpper() == "TENDER_ID" )
                    {
                        if( oGetBidRevisionDetailsRequest.objectProperties[lnCnt].PROPERTY_VALUE is long )//condition to check tender id
                        {
                            lnTenderId = (long)oGetBidRevisionDetailsRequest.objectProperties[lnCnt].PROPERTY_VALUE ;
                        }
                    }
                    else if( oGetBidRevisionDetailsRequest.objectProperties[lnCnt].PROPERTY is string && oGetBidRevisionDetailsRequest.objectProperties[lnCnt].PROPERTY.ToUpper() == "INT_REV_NO" )
                    {
                        if( oGetBidRevisionDetailsRequest.objectProperties[lnCnt].PROPERTY_VALUE is long )//condition to check Revision No.
                        {
                            lnBidRevNo = (long)oGetBidRevisionDetailsRequest.objectProperties[lnCnt].PROPERTY_VALUE ;
                        }
                    }
                    else if ( oGetBidRevisionDetailsRequest.objectProperties[lnCnt].PROPERTY is string && oGetBidRevisionDetailsRequest.objectProperties[lnCnt].PROPERTY.ToUpper() == "ORIGIN_ID" )
                    {
                        if (oGetBidRevisionDetailsRequest.objectProperties[lnCnt].PROPERTY_VALUE is long )//condition to check Origin Id
                        {
                            lnOriginId = (long)oGetBidRevisionDetailsRequest.objectProperties[lnCnt].PROPERTY_VALUE ;
                        }
                    }
                }

                // For example, TENDER_ID 0 or a missing TENDER_ID leaves the string empty, which
                // triggers the rejection below.
                if( lnTenderId > 0 )
                {
                    loTendBidRevisonId = lnTenderId.ToString() ;
                }
                loUtility = new CUtility( ref moBaton ) ;
                if( oGetBidRevisionDetailsRequest.filterCriteria != null && oGetBidRevisionDetailsRequest.filterCriteria.Count > 0 )
                {
                    
                    // add filter condition for the fetch data for the mentioned filter condition.
                    lsFilter = loUtility.MakeFilterCondition( oGetBidRevisionDetailsRequest.filterCriteria ) ;
                    // An empty result from MakeFilterCondition keeps lsFilter empty. Otherwise a
                    // condition such as "STATUS = 1" becomes " AND ( STATUS = 1 )" so the stored
                    // SQL can append it to its WHERE clause.
                    if( lsFilter.Length > 0 )
                    {
                        lsFilter = " AND " + "( " + lsFilter + " )" ;
                    }
                }
                // Reached with an empty id string when no positive TENDER_ID was found. The same
                // message and failure status as for a null request are queued, and null is
                // returned.
                if( String.IsNullOrEmpty( loTendBidRevisonId ) )
                {
                    moBaton.Messages.Add( Wrench_MessageBank.CMsgManager.GetMessage( Wrench_Shared.CEnumerator.Modules.TENDER, 2, null, 1 ), "", - 1, - 1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.FAILURE, null ) ;
                    moBaton.Messages.ProcessStatus = -1 ;
                    return loResponse ;
                }
                
                loSQLs = new Dictionary<string ,string >() ;
                Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager( ref moBaton ) ;
                // This condition and the next one are complementary, so exactly one statement is
                // added and the REVISION_DETAILS key is never added twice.
                if( lnOriginId > 0 ) //condition to check if Origin id present then fetch revision details for that origin id
                {
                    // Statement 52 takes four positional parameters in this order: tender id,
                    // revision number, origin id, then the filter clause or an empty string. For
                    // example, ids 42, 3 and 7 with no filter give ["42","3","7",""].
                    loSQLParams = new List<string>() ;
                    loSQLParams.Add( lnTenderId.ToString() ) ;
                    loSQLParams.Add( lnBidRevNo.ToString() ) ;
                    loSQLParams.Add( lnOriginId.ToString() ) ;
                    if ( lsFilter.Length > 0 )
                    {
                        loSQLParams.Add( lsFilter ) ;
                    }
                    else
                    {
                        loSQLParams.Add( string.Empty ) ;
                    }
                    loSQLs.Add( "REVISION_DETAILS", Wrench_SQLBank.CSQLManager.GetSQL( Wrench_Shared.CEnumerator.Modules.TENDER, 52, loSQLParams ) ) ;
                }
                // Without a positive origin id, statement 53 gets the same list minus the origin
                // id: tender id, revision number, then the filter clause or an empty string, e.g.
                // ["42","3",""].
                if( lnOriginId <= 0 ) // condition to call query to fetch revision details normally with the based on tender id and bidrevision no
                {
                    loSQLParams = new List<string>() ;
                    loSQLParams.Add( lnTenderId.ToString() ) ;
                    loSQLParams.Add( lnBidRevNo.ToString() ) ;
                    if ( lsFilter.Length > 0 )
                    {
                        loSQLParams.Add( lsFilter ) ;
                    }
                    else
                    {
                        loSQLParams.Add( string.Empty ) ;
                    }
                    loSQLs.Add( "REVISION_DETAILS", Wrench_SQLBank.CSQLManager.GetSQL( Wrench_Shared.CEnumerator.Modules.TENDER, 53, loSQLParams ) ) ;
                }
                // GetData runs every statement in the dictionary, and its response is what the
                // caller gets. Status 1 is set only after it returns without throwing.
                loResponse = oDBManager.GetData( loSQLs, false, null ) ;
                moBaton.Messages.ProcessStatus = 1 ;
            }
            catch( Exception ex )
            {
                // Any exception becomes message 1 carrying the exception text. loResponse keeps
                // whatever it held (null when the failure came before GetData), and ProcessStatus
                // is not changed here.
                loParams = new List<string>() ;
                loParams.Add( ex.Message ) ;
                moBaton.Messages.Add( Wrench_MessageBank.CMsgManager.GetMessage( Wrench_Shared.CEnumerator.Modules.TENDER, 1, loParams, 1 ), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.FAILURE, null ) ;
            }
            finally
            {
                // Runs on every exit, early returns included, so the end of the function is always
                // logged.
                oDiag.WrenchDiagnosis( Wrench_Shared.CEnumerator.DiagnosisTrigger.FUNCTION_ENDS ) ;
                oDiag = null ;
                loParams = null ;
                loSQLParams = null ;
                loSQLs = null ;
                loUtility = null ;
            }
            return loResponse ;
        }
        #endregion GetBidRevisionDetails
        #endregion Methods
    }
}
