/*
 * Loads the header and attachment data for one commitment invoice. GetCommitmentInvoiceDetails
 * reads an invoice id and optional section selectors from the request's property list and checks
 * the id. It then queues one SQL command per requested section and runs them together through
 * CDBManager.GetData. Outcome is reported through moBaton's message list and ProcessStatus, and
 * the method returns null when validation fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_Utilities;
using Microsoft.Exchange.WebServices.Data;
using static Wrench_Shared.CEnumerator;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract.Utilities;
using PelvaNix;

namespace PelvaNix
{
    public partial class CCost
    {
        public DataResponse GetCommitmentInvoiceDetails(DataRequest oCommitmentInvoice)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            List<string> oMessageArgs = null;
            DataResponse oResponse = null;
            List<string> oData = null;
            List<long> userIDs = null;
            long UserID = -1;
            List<SQLClass> oSQLCommands = null;
            bool isEmpty = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);

                // A missing request or property list adds fatal message 2, marks the process
                // failed and returns null.
                if (oCommitmentInvoice == null || oCommitmentInvoice.objectProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COST, 2, null), string.Empty, -1, -1, "", (int)MessageRank.FATAL_ERROR, null, MessageType.ERROR, null, ReturnCode.FATAL_ERROR, null);
                    moBaton.Messages.ProcessStatus = (int)ProcessStatus.Failure;
                    return oResponse;
                }

                userIDs = new List<long>();
                // Names are compared after ToUpper, so matching ignores case. For INVOICE_ID a
                // later long value overwrites an earlier one. Values that are not longs, such as
                // boxed ints, are silently skipped for both names.
                for (int i = 0; i < oCommitmentInvoice.objectProperties.Count; i++)
                {
                    if (oCommitmentInvoice.objectProperties[i].PROPERTY is string && oCommitmentInvoice.objectProperties[i].PROPERTY.ToUpper() == "INVOICE_ID")
                    {
                        if (oCommitmentInvoice.objectProperties[i].PROPERTY_VALUE is long)
                        {
                            UserID = oCommitmentInvoice.objectProperties[i].PROPERTY_VALUE;
                        }
                    }
                    else if (oCommitmentInvoice.objectProperties[i].PROPERTY is string && oCommitmentInvoice.objectProperties[i].PROPERTY.ToUpper() == "INVOICE_PROPERTIES")
                    {
                        if (oCommitmentInvoice.objectProperties[i].PROPERTY_VALUE is long)
                        {
                            userIDs.Add(oCommitmentInvoice.objectProperties[i].PROPERTY_VALUE);
                        }
                    }
                }
                // UserID starts at -1, so a request without a usable INVOICE_ID lands here too and
                // gets the same fatal message as a null request.
                if (UserID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COST, 2, null), string.Empty, -1, -1, "", (int)MessageRank.FATAL_ERROR, null, MessageType.ERROR, null, ReturnCode.FATAL_ERROR, null);
                    moBaton.Messages.ProcessStatus = (int)ProcessStatus.Failure;
                    return oResponse;
                }

                oSQLCommands = new List<SQLClass>();
                oCDBManager = new CDBManager(ref moBaton);
                oResponse = new DataResponse();

                // An empty selector list requests every section. For example, selectors [] queue
                // both queries, while [1] queues only the attachments query.
                if (userIDs == null || userIDs.Count < 1)
                {
                    isEmpty = true;
                }
                // Selector 0 picks the header section, built from COST query 56 with the invoice
                // id as its only parameter.
                if (userIDs.Contains(0) || isEmpty)
                {
                    oData = new List<string>();
                    oData.Add(UserID.ToString());
                    oSQLCommands.Add(new SQLClass()
                    {
                        Query = CSQLManager.GetSQL(enModule: Modules.COST, i: 56, forParams: oData),
                        TableName = "COMMITMENT_INVOICE_HDR"
                    });
                }
                // Selector 1 picks the attachments section from query 57. A fresh parameter list
                // is built rather than reusing the header's.
                if (userIDs.Contains(1) || isEmpty)
                {
                    oData = new List<string>();
                    oData.Add(UserID.ToString());
                    oSQLCommands.Add(new SQLClass()
                    {
                        Query = CSQLManager.GetSQL(enModule: Modules.COST, i: 57, forParams: oData),
                        TableName = "COMMITMENT_INVOICE_ATTACHMENTS"
                    });
                }
                // Selectors that match no section, such as [2], queue nothing. The empty
                // DataResponse created above is then returned, still marked as success.
                if (oSQLCommands.Count > 0)
                {
                    oResponse = oCDBManager.GetData(oSQLCommands, bDistinct: false);
                }
                moBaton.Messages.ProcessStatus = (int)(ProcessStatus.Success);
            }
            catch (Exception e)
            {
                // The exception text becomes the argument of message 1. The returned response is
                // whatever was assigned before the throw: null or an empty DataResponse.
                oMessageArgs = new List<string>();
                oMessageArgs.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COST, 1, oMessageArgs), string.Empty, -1, -1, "", (int)MessageRank.FATAL_ERROR, null, MessageType.ERROR, null, ReturnCode.FATAL_ERROR, null);
                moBaton.Messages.ProcessStatus = (int)ProcessStatus.Failure;
            }
            finally
            {
                // Because this runs in finally, the exit diagnosis is recorded on early returns
                // and exceptions as well.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oCDBManager = null;
                oMessageArgs = null;
                oData = null;
                oSQLCommands = null;
                userIDs = null;
            }
            return oResponse;
        }
    }
}
