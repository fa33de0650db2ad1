/*
 * Holds two tender operations on the partial CTender class. AutoCloseBid can first confirm the
 * tender through one stored query, then reads the session id to close through another. It builds a
 * SET clause that writes a fixed tender status, adding the session id when a positive one was
 * found, and runs one update for the tender. GetReverseBidLog reads a tender id and a list of
 * section numbers from the request and checks that the logged-in user may view bidding on the
 * order that owns the tender. It then loads the chosen bid log result sets in one
 * CDBManager.GetData call. Both report errors as messages on the shared moBaton.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
namespace PelvaNix
{
    public partial class CTender
    {        
        /// <summary>
        /// Auto close the bid if the try to close time has passed.
        /// </summary>
        public ReturnCode AutoCloseBid(bool bSkipValidation = true, int iTenderId = -1)
        {
            // Starts as Failed and becomes Success only after the update statement runs without
            // returning -1. Every early return and any exception leave it Failed.
            var eReturnCode = ReturnCode.Failed;
            var oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> oParams = null;
            List<string> oSQLs = null;
            List<string> oPropertyCriteria = null;
            DataSet oTenderDS = null;


            // For closing the bid sessions
            DataSet oSetSessionDS = null;
            List<string> oGetSessionIdSQL = null;
            DataSet oGetSessionIdDS = null;
            int iSessionToCloseId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis();
                oDBManager = new CDBManager(ref moBaton);
                _ = new CTools(ref moBaton);
                
                // With validation on, statement 114 must return at least one row for the tender,
                // or the method returns Failed before anything is updated.
                if (!bSkipValidation)
                {
                    oParams = new List<string>
                    {
                        iTenderId.ToString()
                    };

                    oPropertyCriteria = new List<string>
                    {
                        CSQLManager.GetSQL(CEnumerator.Modules.BIZ_TENDER, 114, oParams)
                    };

                    oTenderDS = new DataSet();
                    oTenderDS = oDBManager.GetData(oPropertyCriteria);

                    if (oTenderDS is null || oTenderDS.Tables.Count <= 0 || oTenderDS.Tables[0].Rows.Count <= 0)
                    {
                        return eReturnCode;
                    }
                }

                oSQLs = new List<string>();

                // get closing session date to identify current session as well
                oParams = new List<string>
                {
                    iTenderId.ToString()
                };

                // Statement 115 supplies NEW_SESSION_ID; only the first row of the first table is
                // read.
                oGetSessionIdSQL = new List<string>
                {
                    CSQLManager.GetSQL(CEnumerator.Modules.BIZ_TENDER, 115, oParams)
                };

                oGetSessionIdDS = new DataSet();
                oGetSessionIdDS = oDBManager.GetData(oGetSessionIdSQL);
                if (oGetSessionIdDS != null && oGetSessionIdDS.Tables.Count > 0 && oGetSessionIdDS.Tables[0].Rows.Count > 0)
                {
                    // If no row comes back, the id stays -1; if the value does not parse, TryParse
                    // sets it to 0. In either case it is not positive, so SESSION_ID is left out
                    // of the update.
                    int.TryParse(oGetSessionIdDS.Tables[0].Rows[0]["NEW_SESSION_ID"].ToString(), out iSessionToCloseId);
                }

                oSetSessionDS = new DataSet();
                // MakeParm adds each column to the same DataSet, which GetSetStatement later turns
                // into one SET clause using the client's time zone.
                CSQLManager.MakeParm(ref oSetSessionDS, "TENDER_STATUS", DBManager.DataTypes.INT, 13.ToString(), DBManager.DBOperators.EQUAL);
                if (iSessionToCloseId > 0)
                {
                    CSQLManager.MakeParm(ref oSetSessionDS, "SESSION_ID", DBManager.DataTypes.INT, iSessionToCloseId.ToString(), DBManager.DBOperators.EQUAL);
                }

                string sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oSetSessionDS);

                // Statement 1001 takes the SET clause first and the tender id second.
                oParams = new List<string>
                {
                    sSetStatement,
                    iTenderId.ToString()
                };

                oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_TENDER, 1001, oParams));

                if (oSQLs.Count > 0)
                {
                    // A result of -1 from ExecuteSQL counts as failure; any other result counts as
                    // success.
                    if ((int)oDBManager.ExecuteSQL(oSQLs) == -1)
                    {
                        return eReturnCode;
                    }
                    else
                    {
                        eReturnCode = ReturnCode.Success;
                    }
                }
            }

            catch (Exception oException)
            {
                // The exception text is queued as message 1. No ProcessStatus is set, and the
                // method returns Failed.
                oParams = new List<string>
                {
                    oException.Message
                };

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_TENDER, 1, oParams));

            }
            finally
            {
                // Runs on every exit, including the early returns.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eFinally);
                oDiagnostics = null;

                oDBManager = null;
                oParams = null;
                oSQLs = null;
                oTenderDS = null;
                oSetSessionDS = null;
                
            }

            return eReturnCode;

        }

        /// <summary>
        /// Returns the bid log result sets for a tender. Unlike the other readers in this class,
        /// its early exits hand back an empty DataResponse instance rather than null.
        /// </summary>
        public DataResponse GetReverseBidLog(DataRequest oDataRequest)
        {
            var oDiagnostics = new CDiagnostics(ref moBaton);

            long lBidId = -1;            
            int iOrderId = -1;

            CDBManager oDBManager = null;
            List<string> oParams = null;
            Dictionary<string, string> oClassSQLs = null;
            List<string> oPropertyCriteria = null;
            // Created up front, so the early returns and a failure before GetData return this
            // empty object, not null.
            DataResponse oDataResponse = new DataResponse();
            DataSet oBidIdDS = null;

            string sCriteria = string.Empty;
            CUtility oUtility = null;

            List<int> aPreferences = null;
            var oTools = new CTools(ref moBaton);

            try
            {
                oDiagnostics.WrenchDiagnosis();
                if (oDataRequest is null || oDataRequest.objectProperties is null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_TENDER, 2, null));
                    moBaton.Messages.ProcessStatus = -1;

                    return oDataResponse;
                }

                for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                {
                    // Section numbers accumulate: if TENDER_PROPERTIES appears twice, both lists
                    // are added to the same list because of the ?? assignment below.
                    if (oDataRequest.objectProperties[i].PROPERTY is string && ((string)oDataRequest.objectProperties[i].PROPERTY).ToUpper() == "TENDER_PROPERTIES")// If it is Tender properties, contains value of prameters reterive 
                    {
                        // The conversion to a list of longs serves only as the type test; the ints
                        // actually added come from the second conversion.
                        if (oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                        {
                            aPreferences = aPreferences ?? new List<int>();
                            aPreferences.AddRange(oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<int>>());
                        }
                    }
                    else if (oDataRequest.objectProperties[i].PROPERTY is string && ((string)oDataRequest.objectProperties[i].PROPERTY).ToUpper() == "TENDER_ID" && oDataRequest.objectProperties[i].PROPERTY_VALUE is long) // use property 'TENDER_ID' to look up to the bidding ID
                    {
                        // TENDER_ID is taken only when its value is a long. Otherwise lBidId stays
                        // -1, and that value is used for the permission lookup and for every
                        // query.
                        lBidId = (long)oDataRequest.objectProperties[i].PROPERTY_VALUE;
                    }
                }

                oUtility = new CUtility(ref moBaton);

                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    // A non-empty clause is wrapped as " AND ( ... )" for the stored statements;
                    // with no criteria, sCriteria stays an empty string.
                    sCriteria = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (sCriteria.Length > 0)
                    {
                        sCriteria = " AND " + "( " + sCriteria + " )";
                    }
                }

                oClassSQLs = new Dictionary<string, string>();
                oPropertyCriteria = new List<string>();

                oDBManager = new CDBManager(ref moBaton);
                oBidIdDS = new DataSet();

                // check permission first

                CSQLManager.MakeParm(ref oBidIdDS, "TENDER_ID", DBManager.DataTypes.INT, lBidId.ToString(), DBManager.DBOperators.EQUAL);
                // Reads ORDER_ID from TENDER_DTL for the row whose TENDER_ID equals lBidId; the
                // permission check below is made against that order.
                oDBManager.GetFieldValue<int>("TENDER_DTL", "ORDER_ID", ref iOrderId, oBidIdDS);
                var oSecurity = new CSecurity(ref moBaton);
                // The user must hold CAN_VIEW_BIDDING on the project object identified by the
                // order id. Any other answer sets status -1 and returns the empty response without
                // queueing a message.
                if (oSecurity.CheckSecurity<CEnumerator.Project.Security>(CEnumerator.Objects.PROJECT, iOrderId, CEnumerator.Project.Security.CAN_VIEW_BIDDING, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allowed)
                {
                    moBaton.Messages.ProcessStatus = -1;

                    return oDataResponse;
                }


                // With no section list, all three sets load; otherwise sections 2, 8 and 9 each
                // add one statement. For example, [8] loads only BID_VENDOR_DETAILS.
                if (aPreferences is null || aPreferences.Contains(2))
                {
                    // Statement 93 also receives the language-specific name of the DESCRIPTION
                    // field as its third parameter, after the tender id and the filter clause.
                    oParams = new List<string>
                    {
                        lBidId.ToString(),
                        sCriteria,
                        oTools.GetLanguageSpecificField("DESCRIPTION")
                    };

                    oClassSQLs.Add("BID_LOG_HEADER", CSQLManager.GetSQL(CEnumerator.Modules.BIZ_TENDER, 93, oParams));
                }

                if (aPreferences is null || aPreferences.Contains(8))
                {
                    // Statements 94 and 96 take only the tender id and the filter clause, which is
                    // an empty string when no criteria were given.
                    oParams = new List<string>
                    {
                        lBidId.ToString(),
                        sCriteria
                    };

                    oClassSQLs.Add("BID_VENDOR_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.BIZ_TENDER, 94, oParams));

                }

                if (aPreferences is null || aPreferences.Contains(9))
                {
                    oParams = new List<string>
                    {
                        lBidId.ToString(),
                        sCriteria
                    };  

                    oClassSQLs.Add("BID_VENDOR_STATUS", CSQLManager.GetSQL(CEnumerator.Modules.BIZ_TENDER, 96, oParams));
                }

                // Runs every selected statement. A selection containing none of 2, 8 or 9 still
                // calls GetData, with an empty dictionary.
                oDataResponse = oDBManager.GetData(oClassSQLs);
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception oException)
            {
                // The exception text is queued as message 1. oDataResponse keeps the empty
                // instance if the failure came before GetData.
                oParams = new List<string>
                {
                    oException.Message
                };

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_TENDER, 1, oParams));

            }
            finally
            {

                // Logs the end of the method on every exit path.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eFinally);
                oDiagnostics = null;
                oDBManager = null;
                oParams = null;
                oClassSQLs = null;
                oUtility = null;
                aPreferences = null;
            }

            return oDataResponse;
        }
    }
}
