/*
 * Returns the details of one commitment. It reads a commitment id, and optionally which kinds of
 * commitment data are wanted, from the request's property list. It then looks up the commitment's
 * tender and checks that the user may view commitment cost on that tender. After that it builds a
 * dictionary of named SQL queries and runs them as one batch through oDB.GetData. Every failure
 * path sets the baton's process status to Error and returns the empty response created at the
 * start, and exceptions are caught and turned into a baton message. Diagnostics are started on
 * entry and closed in finally.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace PelvaNix
{
    public partial class CCost
    {
        public Wrench_DataContract.Utilities.DataResponse GetCommitmentDetails(Wrench_DataContract.Utilities.DataRequest oCommitmentRequest)
        {
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDB = null;
            List<string> sTemp = null;
            List<string> lsTemp = null;
            Dictionary<string, string> loSqL = null;
            Wrench_DataContract.Utilities.DataResponse loResult = null;
            List<Wrench_DataContract.Utilities.ProcessDetail> loDataItems = new List<Wrench_DataContract.Utilities.ProcessDetail>();
            // Stays at -1 when no usable COMMITMENT_ID property arrives, which the check after the
            // loop then rejects.
            long lnCommitmentId = -1;
            // A null list means no property filter was sent, so every section below is queried.
            List<int> lnCompType = null;
            PelvaNix.CTender oTeamPermissions = new PelvaNix.CTender(ref moBaton);
            DataSet oDS = null;
            int lnTenderId = -1;
            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.WrenchAPI);
                oDB = new Wrench_Utilities.CDBManager(ref moBaton);
                loResult = new Wrench_DataContract.Utilities.DataResponse();
                // A missing or empty property list adds message 2 of the CostPCM module and
                // returns the empty response.
                if (oCommitmentRequest.objectProperties == null || oCommitmentRequest.objectProperties.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CostPCM, 2, null, 1),"");
                    moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ReturnCode.Error;
                    return loResult;
                }
                for (int I=0; I < oCommitmentRequest.objectProperties.Count; I++)
                {
                   if (oCommitmentRequest.objectProperties[I].PROPERTY is string)
                    {
                        // The property name is matched without regard to case, but the value must
                        // be a boxed int or long. A value such as the string "5" is ignored and
                        // leaves the id at -1. If the id appears more than once, the last match
                        // wins.
                        if (oCommitmentRequest.objectProperties[I].PROPERTY.ToString().ToUpper().Equals("COMMITMENT_ID") && (oCommitmentRequest.objectProperties[I].PROPERTY_VALUE is long || oCommitmentRequest.objectProperties[I].PROPERTY_VALUE is int))
                        {
                            lnCommitmentId = Convert.ToInt64(oCommitmentRequest.objectProperties[I].PROPERTY_VALUE);
                        }
                        else if (oCommitmentRequest.objectProperties[I].PROPERTY is string && ((string)oCommitmentRequest.objectProperties[I].PROPERTY).ToUpper().ToString()== "COMMITMENT_PROPERTIES")
                        {

                            // A single numeric value becomes a one-element filter list.
                            if (oCommitmentRequest.objectProperties[I].PROPERTY_VALUE is long || oCommitmentRequest.objectProperties[I].PROPERTY_VALUE is int)
                            {
                                lnCompType = new List<int>();
                                lnCompType.Add((int)oCommitmentRequest.objectProperties[I].PROPERTY_VALUE);
                            }
                            else if(oCommitmentRequest.objectProperties[I].PROPERTY_VALUE is List<int>)
                            {
                                lnCompType = new List<int>();
                                // PROPERTY_VALUE is dynamic, so a List<int> is assigned as is and
                                // replaces the empty list made on the line above.
                                lnCompType = oCommitmentRequest.objectProperties[I].PROPERTY_VALUE;
                            }
                            else if (oCommitmentRequest.objectProperties[I].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                            {
                                lnCompType = new List<int>();
                                lnCompType.AddRange(oCommitmentRequest.objectProperties[I].PROPERTY_VALUE.ToObject<List<int>>());
                            }    
                           
                        }
                    }
                }

                // Zero and negative ids are rejected as well as the -1 default, with the same
                // message as an empty request.
                if (lnCommitmentId < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CostPCM, 2, null, 1),"");

                    moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ReturnCode.Error;
                    return loResult;
                }


                oDS = new DataSet();
                // Builds a one-parameter filter, COMMITMENT_ID equal to the requested id, for the
                // single-field lookup below.
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDS, "COMMITMENT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int64, lnCommitmentId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                // Fails both when the lookup does not return Success (for example, no matching
                // row) and when the stored tender id is below 1. Only the status is set here; no
                // message is added.
                if (oDB.GetFieldValue("COST_COMMITMENT", "TENDER_ID", ref lnTenderId, oDS) != Wrench_Shared.CEnumerator.ReturnCode.Success || lnTenderId < 1)
                {
                    moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ReturnCode.Error;
                    return loResult; //tender not found
                }
                // Only an Error result stops the call; any other return code counts as permission
                // granted.
                if ((int)oTeamPermissions.CanUserDoThisOperation(lnTenderId, Wrench_Shared.CEnumerator.Tender.TeamOperationsPermission.ViewCommitmentCost) == (int)Wrench_Shared.CEnumerator.ReturnCode.Error)
                {
                    moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ReturnCode.Error;
                    return loResult; //not authorized
                }


                loSqL = new Dictionary<string, string>();
                // Each of the four blocks adds one keyed query, passing the commitment id as its
                // only parameter, and only when no filter was sent or the filter names that
                // section. For example, a filter of {Boq} yields just BOQ_DETAILS, and a null
                // filter yields all four keys.
                if (lnCompType == null || lnCompType.Contains((int)Wrench_Shared.CEnumerator.CommitmentProperties.Commitment))
                {
                    lsTemp = new List<string>();
                    lsTemp.Add(lnCommitmentId.ToString());
                    loSqL.Add("COMMITMENT_DETAILS", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CostPCM, 16, lsTemp));
                }
                if (lnCompType == null || lnCompType.Contains((int)Wrench_Shared.CEnumerator.CommitmentProperties.Boq))
                {
                    lsTemp = new List<string>();
                    lsTemp.Add(lnCommitmentId.ToString());
                    loSqL.Add("BOQ_DETAILS", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CostPCM, 64, lsTemp));
                }
                if (lnCompType == null || lnCompType.Contains((int)Wrench_Shared.CEnumerator.CommitmentProperties.Attachments))
                {
                    lsTemp = new List<string>();
                    lsTemp.Add(lnCommitmentId.ToString());
                    loSqL.Add("COMMITMENT_ATTACHMENTS", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CostPCM, 78, lsTemp));
                }
                if (lnCompType == null || lnCompType.Contains((int)Wrench_Shared.CEnumerator.CommitmentProperties.CommitmentAmountSummary))
                {
                    lsTemp = new List<string>();
                    lsTemp.Add(lnCommitmentId.ToString());
                    loSqL.Add("CALCULATED_COMMITMENT_AMOUNT", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CostPCM, 82, lsTemp));
                }
                // A filter that names none of the four sections leaves the dictionary empty. The
                // call then returns the empty response without setting an error status.
                if (loSqL.Count > 0)
                {
                    loResult = oDB.GetData(loSqL);
                }
            }
            catch (Exception ex)
            {
                // The exception text is passed as the only argument of message 1, and the
                // exception is not rethrown.
                sTemp = new List<string>();
                sTemp.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CostPCM, 1, sTemp, 1),"");
                moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ReturnCode.Error;
            }
            finally
            {
                // Closes the diagnosis begun at the top of the try block. This runs on every exit,
                // including the early returns.
                oDiag.WrenchDiagnosis();
                oDiag = null;
                oDB = null;
                sTemp = null;
                lsTemp = null;
                loSqL = null;

            }
            return loResult;
        }

    }
}
