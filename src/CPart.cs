/*
 * Handles part business requests and records their outcome on a shared CBaton message object. Both
 * constructors attach a baton, either a new one or the caller's, and then load the plant id from
 * GetUserLoggedInPlant. GetStatus reads PART_STATUS from PART_MASTER for one part id and throws
 * when the id, the read or the value is not usable. ManagePart walks a batch of part requests and
 * dispatches each one to its handler by operation id. It collects the ids of parts that were
 * created and sets the baton's ProcessStatus from each handler's return code; its errors become
 * baton messages rather than exceptions.
 */
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_DataContract.Part;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;

using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CPart
    {
        #region Module Wide Variable
        /// <summary>
        /// Every helper built in this class receives this baton by ref, so all diagnostics and
        /// messages gather on one object.
        /// </summary>
        CBaton moBaton;
        /// <summary>
        /// Stays -1 when GetUserLoggedInPlant throws during construction.
        /// </summary>
        int miPlantId = -1;
        #endregion Module Wide Variable

        #region CPart

        /// <summary>
        /// Constructor of Part business controller class
        /// </summary>
        public CPart()
        {
            List<string> olstParameterCollection = null;

            try
            {
                // The baton is created first so that the catch block has somewhere to record a
                // failure.
                moBaton = new CBaton();

                miPlantId = GetUserLoggedInPlant();

            }
            catch (Exception poException)
            {
                olstParameterCollection = new List<string>();
                olstParameterCollection.Add(poException.Message);   // Pass Exception message as a parameter

                // The exception is not rethrown, so construction still succeeds with miPlantId at
                // -1; callers must check the baton's messages to detect this.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 1, olstParameterCollection));
            }

        }


        /// <summary>
        /// Constructor of Part business controller class
        /// </summary>
        /// <param name="roBaton">CBaton object reference</param>
        public CPart(ref CBaton roBaton)
        {
            List<string> olstParameterCollection = null;

            try
            {
                // Sharing the caller's baton sends this controller's messages to the caller's
                // collection.
                moBaton = roBaton;

                miPlantId = GetUserLoggedInPlant();

            }
            catch (Exception poException)
            {
                olstParameterCollection = new List<string>();
                olstParameterCollection.Add(poException.Message);   // Pass Exception message as a parameter

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 1, olstParameterCollection));
            }

        }


        /// <summary>
        /// To Get Part Status
        /// </summary>

        public Wrench_Shared.CEnumerator.Part.Status GetStatus(int iPartId)
        {
            const string METHOD_NAME = NAMESPACE_CONTROLLER + "." + nameof(CPart) + "." + nameof(GetStatus);
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager db = new CDBManager(ref moBaton);
            Wrench_Shared.CEnumerator.Part.Status Status = Wrench_Shared.CEnumerator.Part.Status.NOT_APPLICABLE;
            DataSet dsDataSet = null;

            // A value of -1 means no status was read; after the lookup it decides whether to throw
            // message 11.
            int StatusNullable = -1;

            try
            {
                // DIAGNOSTICS START
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTERING);
                // DIAGNOSTICS END

                // 1. Validate incoming parameters
                if (iPartId <= 0)
                    throw new Exception((string)CMsgManager.GetMessage(Modules.PART, 2));

                // The DataSet only carries filter parameters for the lookup; it holds no result
                // rows.
                dsDataSet = new DataSet();

                // Builds the filter PART_ID = iPartId, so for example part 42 selects the
                // PART_MASTER row whose PART_ID is 42.
                CSQLManager.MakeParm(ref dsDataSet, "PART_ID", CEnumerator.DBManager.DataTypes.INT, iPartId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);

                // A return code other than SUCCESS from the read is turned into an exception with
                // message 57.
                if (db.GetFieldValue("PART_MASTER", "PART_STATUS", ref StatusNullable, dsDataSet) != CEnumerator.ReturnCode.SUCCESS)
                    throw new Exception((string)CMsgManager.GetMessage(Modules.PART, 57));

                if (StatusNullable != -1)
                {
                    // The integer is cast directly with no range check; a stored value of 2
                    // becomes the Status member whose value is 2.
                    Status = (Wrench_Shared.CEnumerator.Part.Status)StatusNullable;
                }

                else
                {
                    throw new Exception((string)CMsgManager.GetMessage(Modules.PART, 11));
                }


            }

            finally
            {
                // DIAGNOSTICS START
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXITING);
                // DIAGNOSTICS END

                dsDataSet = null;


                // Clean up
                db = null;
                oDiagnostics = null;
            }


            // This line is reached only when no exception occurred. GetStatus has no catch, so
            // failures reach the caller after the finally block logs the exit.
            return Status;
        }



        /// <summary>
        /// Manages Part business calls.
        /// </summary>
        /// <param name="oParts">PartRequests object containing calling part(s).</param>
        /// <returns>PartResponse object with details of execution</returns>
        /// <sourcefile>CPart_188_339</sourcefile>
        public PartResponse ManagePart(PartRequests oParts)
        {
            const string METHOD_NAME = NAMESPACE_CONTROLLER + "." + nameof(CPart) + "." + nameof(ManagePart);

            // Every switch branch assigns this value, so no result carries over from the previous
            // part.
            CEnumerator.ReturnCode ReturnCode = CEnumerator.ReturnCode.UNKNOWN;
            CAccessControl access = new CAccessControl(ref moBaton);
            PartResponse oResponse = new PartResponse();
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools tool = new CTools(ref moBaton);

            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            List<string> oParameterCollection = new List<string>();
            int i;

            try
            {
                // DIAGNOSTICS START
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTERING);
                //--  DIAGNOSTICS END

                moBaton.Messages.ProcessStatus = -1;

                // The token is echoed before validation, so even a rejected request returns the
                // caller's token.
                if (oParts != null) oResponse.Token = oParts.Token;

                #region Verify Incoming Parameters

                // A null request, a null list or an empty list adds message 2 and returns a
                // response holding only the token, with ProcessStatus left at -1.
                if (oParts == null || oParts.Part == null || oParts.Part.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PART, 2));
                    return oResponse;
                }

                #endregion Verify Incoming Parameters

                // Iterate over the list, calling the appropriate function
                for (i = 0; i < oParts.Part.Count; i++)
                {
                    // CreatePart takes its argument by ref, which requires a local variable. The
                    // created id is later read from the list entry, which sees field changes made
                    // to the same object but not a reassignment of poPart.
                    Wrench_DataContract.Part.Part poPart = oParts.Part[i];


                    // A null PROCESS_ID throws here. The outer catch then stops the loop, so the
                    // remaining parts are not processed.
                    moBaton.Messages.ProcessId = oParts.Part[i].PROCESS_ID.Value;

                    // The operation id selects exactly one handler. A null PartInfo throws and is
                    // handled by the outer catch in the same way.
                    switch (oParts.Part[i].PartInfo.OPERATION_ID)
                    {
                        case (int)CEnumerator.PartOperation.CREATE:
                            {
                                ReturnCode = CreatePart(ref poPart);

                                // Only successful creates are reported; the list is created on
                                // first use, so OutputCreatePart stays null when no create
                                // succeeds.
                                if (ReturnCode == CEnumerator.ReturnCode.SUCCESS)
                                {
                                    if (oResponse.OutputCreatePart == null)
                                    {
                                        oResponse.OutputCreatePart = new List<OutputCreatePart>();
                                    }
                                    // PROCESS_ID is copied into a new int? so that the output does
                                    // not share the request's nullable field.
                                    oResponse.OutputCreatePart.Add(new OutputCreatePart
                                    {
                                        PART_ID = oParts.Part[i].PartInfo.PART_ID.Value,
                                        PROCESS_ID = new int?(oParts.Part[i].PROCESS_ID.Value)
                                    });
                                }

                                break;
                            }
                        case (int)CEnumerator.PartOperation.UPDATE:
                            {
                                ReturnCode = UpdatePart(poPart);
                                break;
                            }
                        case (int)CEnumerator.PartOperation.DELETE:
                            {
                                ReturnCode = DeletePart(poPart);
                                break;
                            }
                        case (int)CEnumerator.PartOperation.APPROVE:
                            {
                                ReturnCode = ApprovePart(poPart);
                                break;
                            }
                        case (int)CEnumerator.PartOperation.RELEASE:
                            {
                                ReturnCode = ReleasePart(poPart);
                                break;
                            }
                        case (int)CEnumerator.PartOperation.OBSOLETE:
                            {
                                ReturnCode = ObsoletePart(poPart);
                                break;
                            }
                        case (int)CEnumerator.PartOperation.REJECT:
                            {
                                ReturnCode = RejectPart(poPart);
                                break;
                            }
                        case (int)CEnumerator.PartOperation.REVOKE:
                            {
                                ReturnCode = RevokePart(poPart);
                                break;
                            }
                        case (int)CEnumerator.PartOperation.REVISE:
                            {
                                ReturnCode = RevisePart(poPart);
                                break;
                            }
                        case (int)CEnumerator.PartOperation.REPLACE:
                            {
                                ReturnCode = ReplacePart(poPart);
                                break;
                            }
                        case (int)CEnumerator.PartOperation.ATTACH_DOCUMENT:
                            {
                                ReturnCode = AttachDocument(poPart);
                                break;
                            }
                        case (int)CEnumerator.PartOperation.DETACH_DOCUMENT:
                            {
                                ReturnCode = DetachDocument(poPart);
                                break;
                            }
                        // An unrecognised operation id calls no handler and sets ReturnCode
                        // to UNKNOWN.
                        default:
                            {
                                ReturnCode = CEnumerator.ReturnCode.UNKNOWN;
                                break;
                            }
                    }
                    // ProcessStatus is overwritten on each pass, so after the loop it reflects
                    // only the last part: 1 for success, 2 for failed validation, -1 for anything
                    // else.
                    if (ReturnCode == CEnumerator.ReturnCode.SUCCESS)
                    {
                        moBaton.Messages.ProcessStatus = 1;//SUCCESS
                    }
                    else if (ReturnCode == CEnumerator.ReturnCode.FAILED_VALIDATION)
                    {
                        moBaton.Messages.ProcessStatus = 2;//VALIDATION_FAILED
                    }
                    else
                    {
                        moBaton.Messages.ProcessStatus = -1;//UNKNOWN
                    }
                }
            }
            catch (Exception poException)
            {
                // An exception in the middle of the batch ends the loop, but entries already added
                // to the response are kept and returned.
                oParameterCollection = new List<string>();
                oParameterCollection.Add(poException.Message);   // Pass Exception message as a parameter

                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PART, 1, oParameterCollection));

            }

            finally
            {
                // DIAGNOSTICS START
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXITING);
                //--  DIAGNOSTICS END
                oParameterCollection = null;
                oDiagnostics = null;

            }

            // The response is returned in every case; success or failure per part is carried on
            // the baton rather than in the response.
            return oResponse;
        }

        #endregion CPart
    }
}
