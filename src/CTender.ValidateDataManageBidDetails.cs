/*
 * Checks a bid before it is managed and reports the result through a return code and the shared
 * moBaton message list. A null bid adds a Tender error message and fails at once; otherwise
 * CUtility.ValidateInputData decides, and only a non-Fail result from it yields Success. Any
 * exception becomes a Utility error message carrying the exception text, and a diagnostics end
 * marker is written in the finally block on every exit path.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;

namespace PelvaNix
{
    public partial class CTender
    {


        private Wrench_Shared.CEnumerator.ReturnCode ValidateDataManageBidDetails(Wrench_DataContract.Tender.Bid oBid)
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);

            // Starts as Fail so both early returns report failure without setting it again; only
            // the last step of the try block changes it to Success.
            Wrench_Shared.CEnumerator.ReturnCode JobReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Fail;
            List<string> sParameters = null;
            PelvaNix.CUtility oUtility = null;

            try
            {
                oUtility = new PelvaNix.CUtility(ref moBaton);

                // Added to check the validity of oBid
                if (oBid == null)
                {
                    moBaton.Messages.Add(
                        Wrench_MessageBank.CMsgManager.GetMessage(
                            Wrench_Shared.CEnumerator.Modules.Tender,
                            2,
                            null,
                            1),
                        "",
                        -1,
                        -1,
                        "",
                        1,
                        null,
                        Wrench_Shared.CEnumerator.MessageType.Error,
                        null,
                        Wrench_Shared.CEnumerator.ReturnCode.Fail,
                        null);
                    // Returning from inside the try block still runs the finally block, so the
                    // diagnostics end marker is logged on this path too.
                    return JobReturnCode;
                }

                // Check validity of inputs for Function Parameter
                if (oUtility.ValidateInputData(oBid) == Wrench_Shared.CEnumerator.ReturnCode.Fail)
                {
                    // This method adds no message of its own here; the result is the initial Fail.
                    return JobReturnCode;
                }
                JobReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Success;
            }
            catch (Exception oEx)
            {
                // The exception text is the only parameter passed to the message template.
                sParameters = new List<string>();
                sParameters.Add(oEx.Message);

                moBaton.Messages.Add(
                    Wrench_MessageBank.CMsgManager.GetMessage(
                        Wrench_Shared.CEnumerator.Modules.Utility,
                        1,
                        sParameters,
                        1),
                    "",
                    -1,
                    -1,
                    "",
                    1,
                    null,
                    Wrench_Shared.CEnumerator.MessageType.Error,
                    null,
                    Wrench_Shared.CEnumerator.ReturnCode.Fail,
                    null);

                JobReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Fail;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(
                    Wrench_Shared.CEnumerator.DiagnosisTrigger.End);

                oDiagnostics = null;

                sParameters = null;
                oUtility = null;
            }
            return JobReturnCode;
        }

    }
}
