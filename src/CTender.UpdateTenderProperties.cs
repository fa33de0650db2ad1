/*
 * Applies an edit to an existing tender. It takes the header fields supplied in a Tender object
 * and the specialisation and location entries to add or drop, and turns them into one list of SQL
 * statements sent to the database in a single ExecuteSQL call. Alongside each statement it queues
 * an audit entry in logDetails, stamped with the tender's revision number, which is read first
 * from TENDER_DTL. Only after that call succeeds does it write the audit entries, update the
 * reference number's generation status and request scheduling for the task. It reports the outcome
 * through ReturnCode and through messages added to the shared moBaton context, not by throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_SQLBank;
using Wrench_DataContract.Mail;
using Wrench_DataContract.Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.Utilities;
using Wrench_DataContract.Tender;
using Tender = Wrench_DataContract.Tender.Tender;


namespace PelvaNix
{
    /// <summary>
    /// Tender Class to handle the Tender Functionality
    /// </summary>
    public partial class CTender
    {
        #region Public Functions

        /// <summary>
        /// UpdateTenderProperties
        /// </summary>
        /// <returns></returns>
        public ReturnCode UpdateTenderProperties(Tender oUpdateTenderProperties)
        {
            #region Variables
            // Starts as Failure, so every early return, failed execution or caught exception
            // reports failure unless the success branch at the end overwrites it.
            ReturnCode eReturnCode = ReturnCode.Failure;

            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            CDBManager oDBManager = null;
            // Only filled in the catch block, to carry the exception text into the error message.
            List<string> lstMessageData = null;
            List<string> lstUpdateSQL = null;
            CTools oTools = null;

            // iTenderID stays -1 when the incoming TENDER_ID is null; both values are reused in
            // every generated statement and audit entry.
            int iTenderID = -1;
            int iRevNo = -1;
            DataSet oDataSet = null;
            List<string> lstCriteria = null;
            string oSetStatement = string.Empty;
            List<TenderSpecialisation> lstCreateTenderSpecialisation = null;
            List<TenderSpecialisation> lstDeleteTenderSpecialisation = null;

            List<TenderLocation> lstCreateTenderLocation = null;
            List<TenderLocation> lstDeleteTenderLocation = null;

            DataSet existingTenderDataSet = new DataSet();
            List<LogDetails> logDetails = new List<LogDetails>();
            CUtility utility = new CUtility(ref moBaton);

            #endregion Variables

            try
            {
                // Paired with the Return trigger in the finally block, which runs on every exit
                // path including the early returns below.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Enter);

                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                // A null request is rejected with a critical message before anything touches the
                // database.
                if (oUpdateTenderProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, 0002), "", -1, -1, "", 1, null, MessageType.Critical, null);
                    return eReturnCode;
                }

                // When validation fails this method adds no message of its own and simply returns
                // Failure.
                if (ValidateUpdateTenderProperties(oUpdateTenderProperties) == ReturnCode.Failure)
                    return eReturnCode;

                // The cast value keys the revision lookup, the update criteria and every audit
                // entry.
                if (oUpdateTenderProperties.tenderDetails.TENDER_ID != null)
                    iTenderID = (int)oUpdateTenderProperties.tenderDetails.TENDER_ID;

                //Begin read existing Tender Details
                existingTenderDataSet = new DataSet();
                CSQLManager.MakeParm(ref existingTenderDataSet, Tender_DTL.TENDER_ID, DBManager.DataTypes.BigInt, iTenderID.ToString(), DBManager.DBOperators.Equal);
                // Reads INT_REV_NO of the TENDER_DTL row matching the TENDER_ID parameter. That
                // revision is passed to every AuditChange call, so the audit records the revision
                // current before this edit.
                oDBManager.GetFieldValue<int>("TENDER_DTL", "INT_REV_NO", ref iRevNo, existingTenderDataSet);
                //End read existing Tender Details

                lstUpdateSQL = new List<string>();
                oDataSet = new DataSet();

                // Only fields the caller supplied are added as parameters; null or empty ones are
                // left out of oDataSet. REMARKS below is tested for null only, so an empty string
                // is still added.
                if (!string.IsNullOrEmpty(oUpdateTenderProperties.tenderDetails.TENDER_REF_NO))
                {
                    CSQLManager.MakeParm(ref oDataSet, Tender_DTL.TENDER_REF_NO, DBManager.DataTypes.NVarChar, oUpdateTenderProperties.tenderDetails.TENDER_REF_NO.ToString(), DBManager.DBOperators.Equal);
                }
                if (!string.IsNullOrEmpty(oUpdateTenderProperties.tenderDetails.TENDER_DESCRIPTION))
                {
                    CSQLManager.MakeParm(ref oDataSet, Tender_DTL.TENDER_DESCRIPTION, DBManager.DataTypes.NVarChar, oUpdateTenderProperties.tenderDetails.TENDER_DESCRIPTION.ToString(), DBManager.DBOperators.Equal);
                }
                if (oUpdateTenderProperties.tenderDetails.BID_SUBMISSION_DATE != null)
                {
                    CSQLManager.MakeParm(ref oDataSet, Tender_DTL.BID_SUBMISSION_DATE, DBManager.DataTypes.SQLDate, oUpdateTenderProperties.tenderDetails.BID_SUBMISSION_DATE.ToString(), DBManager.DBOperators.Equal);
                }
                if (oUpdateTenderProperties.tenderDetails.BID_OPENING_DATE != null)
                {
                    CSQLManager.MakeParm(ref oDataSet, Tender_DTL.BID_OPENING_DATE, DBManager.DataTypes.SQLDate, oUpdateTenderProperties.tenderDetails.BID_OPENING_DATE.ToString(), DBManager.DBOperators.Equal);
                }
                if (oUpdateTenderProperties.tenderDetails.TASK_ID != null)
                    CSQLManager.MakeParm(ref oDataSet, Tender_DTL.TASK_ID, DBManager.DataTypes.BigInt, oUpdateTenderProperties.tenderDetails.TASK_ID.Value.ToString(), DBManager.DBOperators.Equal);

                if (oUpdateTenderProperties.tenderDetails.CURRENCY_ID != null)
                    CSQLManager.MakeParm(ref oDataSet, Tender_DTL.CURRENCY_ID, DBManager.DataTypes.BigInt, oUpdateTenderProperties.tenderDetails.CURRENCY_ID.Value.ToString(), DBManager.DBOperators.Equal);

                if (oUpdateTenderProperties.tenderDetails.COST_CODE_ID != null)
                    CSQLManager.MakeParm(ref oDataSet, Tender_DTL.COST_CODE_ID, DBManager.DataTypes.BigInt, oUpdateTenderProperties.tenderDetails.COST_CODE_ID.ToString(), DBManager.DBOperators.Equal);

                if (oUpdateTenderProperties.tenderDetails.REMARKS != null)
                {
                    CSQLManager.MakeParm(ref oDataSet, Tender_DTL.REMARKS, DBManager.DataTypes.NVarChar, oUpdateTenderProperties.tenderDetails.REMARKS.ToString(), DBManager.DBOperators.Equal);
                }
                if (oUpdateTenderProperties.tenderDetails.SESSION_TIME != null)
                    CSQLManager.MakeParm(ref oDataSet, Tender_DTL.SESSION_TIME, DBManager.DataTypes.BigInt, oUpdateTenderProperties.tenderDetails.SESSION_TIME.ToString(), DBManager.DBOperators.Equal);
                if(oUpdateTenderProperties.tenderDetails.MIN_BID_DECREMENT != null)
                    CSQLManager.MakeParm(ref oDataSet, Tender_DTL.MIN_BID_DECREMENT, DBManager.DataTypes.Money, oUpdateTenderProperties.tenderDetails.MIN_BID_DECREMENT.ToString(), DBManager.DBOperators.Equal);
                if (oUpdateTenderProperties.tenderDetails.MAX_BID_DECREMENT != null)
                    CSQLManager.MakeParm(ref oDataSet, Tender_DTL.MAX_BID_DECREMENT, DBManager.DataTypes.Money, oUpdateTenderProperties.tenderDetails.MAX_BID_DECREMENT.ToString(), DBManager.DBOperators.Equal);
                // Start and end dates are also skipped when they hold default(DateTime), so an
                // unset date is not added as a parameter.
                if (oUpdateTenderProperties.tenderDetails.BID_START_DATE != null && oUpdateTenderProperties.tenderDetails.BID_START_DATE != null && oUpdateTenderProperties.tenderDetails.BID_START_DATE != default(DateTime))
                    CSQLManager.MakeParm(ref oDataSet, Tender_DTL.BID_START_DATE, DBManager.DataTypes.SQLDate, oUpdateTenderProperties.tenderDetails.BID_START_DATE.ToString(), DBManager.DBOperators.Equal);
                if (oUpdateTenderProperties.tenderDetails.BID_END_DATE != null && oUpdateTenderProperties.tenderDetails.BID_END_DATE != null && oUpdateTenderProperties.tenderDetails.BID_END_DATE != default(DateTime))
                    CSQLManager.MakeParm(ref oDataSet, Tender_DTL.BID_END_DATE, DBManager.DataTypes.SQLDate, oUpdateTenderProperties.tenderDetails.BID_END_DATE.ToString(), DBManager.DBOperators.Equal);
                // The editor and edit time are always added, so oDataSet holds at least these two
                // parameters when the SET statement is built.
                CSQLManager.MakeParm(ref oDataSet, Tender_DTL.LAST_EDITED_BY, DBManager.DataTypes.BigInt, moBaton.iUserId.ToString(), DBManager.DBOperators.Equal);
                // The timestamp comes from oTools at second accuracy in the yyyy_MM_dd custom
                // format.
                CSQLManager.MakeParm(ref oDataSet, Tender_DTL.LAST_EDITED_ON, DBManager.DataTypes.SQLDate, oTools.GetDate(TimeAccuracy.Second, false, CustomDateFormat.yyyy_MM_dd), DBManager.DBOperators.Equal);

                //Start data for Change on Audit Trail
                oTools.AuditChange(logDetails, Objects.Tender, iTenderID, iRevNo, (int)AuditActions.Modified, Objects.Undefined, -1, -1, Tender_DTL.TABLE_NAME, Tender_DTL.TENDER_ID,"",oDataSet,string.Empty, false);
                //End data for Change on Audit Trail

                oSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet);
                // The audit call above reads oDataSet before it is turned into a SET clause.
                // Template 1001 receives that clause first and the tender ID second, and this
                // header statement is always the first entry of lstUpdateSQL.
                lstCriteria = new List<string>();
                lstCriteria.Add(oSetStatement);
                lstCriteria.Add(iTenderID.ToString());
                lstUpdateSQL.Add(CSQLManager.GetSQL(Modules.BizLogic, 1001, lstCriteria));

                #region Tender Specialisations
                // A null or empty collection skips specialisations entirely, and entries whose
                // OPERATION_ID is neither 12 nor 11 are ignored.
                if (oUpdateTenderProperties.tenderSpecialisation != null && oUpdateTenderProperties.tenderSpecialisation.Count > 0)
                {
                    // Entries marked 12 are queued before those marked 11, so both kinds for the
                    // same specialisation run in that order inside the batch.
                    lstDeleteTenderSpecialisation = oUpdateTenderProperties.tenderSpecialisation.Where(x => x.OPERATION_ID == 12).ToList();
                    if (lstDeleteTenderSpecialisation != null && lstDeleteTenderSpecialisation.Count > 0)
                    {
                        // Each entry becomes a template-2012 statement keyed by tender ID, then
                        // specialisation ID, plus an audit entry carrying operation 12 and a text
                        // condition. A null SPECIALISATION_ID throws at .Value and lands in the
                        // catch block before any SQL runs.
                        for (int iIteratorSpecialisation = 0; iIteratorSpecialisation < lstDeleteTenderSpecialisation.Count(); iIteratorSpecialisation++)
                        {
                            lstCriteria = new List<string>();
                            lstCriteria.Add(iTenderID.ToString());
                            lstCriteria.Add(lstDeleteTenderSpecialisation[iIteratorSpecialisation].SPECIALISATION_ID.Value.ToString());
                            lstUpdateSQL.Add(CSQLManager.GetSQL(Modules.BizLogic, 2012, lstCriteria));
                            // logDetails start
                            oTools.AuditChange(logDetails, Objects.Tender, iTenderID, iRevNo, (int)AuditActions.Modified, Objects.Undefined, -1, 12, "TENDER_SPECIALISATION", "", "TENDER_ID = " + iTenderID.ToString() + " AND SPECIALISATION_ID = " + lstDeleteTenderSpecialisation[iIteratorSpecialisation].SPECIALISATION_ID.Value.ToString(), null, "", false);
                            // logDetails End

                        }
                    }
                    // Example: three entries, one marked 12 for ID 5 and two marked 11 for IDs 7
                    // and 9, give one template-2012 statement and two TENDER_SPECIALISATION
                    // statements. lstUpdateSQL grows from 1 to 4 entries, with three more audit
                    // calls.
                    lstCreateTenderSpecialisation = oUpdateTenderProperties.tenderSpecialisation.Where(x => x.OPERATION_ID == 11).ToList();
                    if (lstCreateTenderSpecialisation != null && lstCreateTenderSpecialisation.Count > 0)
                    {
                        for (int iIteratorSpecialisation = 0; iIteratorSpecialisation < lstCreateTenderSpecialisation.Count(); iIteratorSpecialisation++)
                        {
                            // Each added specialisation starts from a new DataSet holding only
                            // this row's tender ID and specialisation ID.
                            oDataSet = new DataSet();
                            CSQLManager.MakeParm(ref oDataSet, Tender_SPECIALISATION_DTL.TENDER_ID, DBManager.DataTypes.BigInt, iTenderID.ToString(), DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDataSet, Tender_SPECIALISATION_DTL.SPECIALISATION_ID, DBManager.DataTypes.BigInt, lstCreateTenderSpecialisation[iIteratorSpecialisation].SPECIALISATION_ID.Value.ToString(), DBManager.DBOperators.Equal);
                            lstUpdateSQL.Add(CSQLManager.GetSQL("TENDER_SPECIALISATION", oDataSet));
                            // logDetails start
                            oTools.AuditChange(logDetails, Objects.Tender, iTenderID, iRevNo, (int)AuditActions.Modified, Objects.Undefined, -1, 11, "TENDER_SPECIALISATION", "", "TENDER_ID = " + iTenderID.ToString() + " AND SPECIALISATION_ID = " + lstCreateTenderSpecialisation[iIteratorSpecialisation].SPECIALISATION_ID.Value.ToString(), null, "", false);
                            // logDetails End
                        }

                    }
                }
                #endregion Tender Specialilsations


                #region Tender Locations
                // Locations follow the same pattern as specialisations: 14 uses template 2013 and
                // 13 builds TENDER_LOCATION statements, and the 14 entries again come first.
                if (oUpdateTenderProperties.tenderLocation != null && oUpdateTenderProperties.tenderLocation.Count > 0)
                {
                    lstDeleteTenderLocation = oUpdateTenderProperties.tenderLocation.Where(x => x.OPERATION_ID == 14).ToList();
                    if (lstDeleteTenderLocation != null && lstDeleteTenderLocation.Count > 0)
                    {
                        for (int iIteratorLocation = 0; iIteratorLocation < lstDeleteTenderLocation.Count(); iIteratorLocation++)
                        {
                            lstCriteria = new List<string>();
                            lstCriteria.Add(iTenderID.ToString());
                            lstCriteria.Add(lstDeleteTenderLocation[iIteratorLocation].LOCATION_ID.Value.ToString());
                            lstUpdateSQL.Add(CSQLManager.GetSQL(Modules.BizLogic, 2013, lstCriteria));
                            // logDetails start
                            oTools.AuditChange(logDetails, Objects.Tender, iTenderID, iRevNo, (int)AuditActions.Modified, Objects.Undefined, -1, 14, "TENDER_LOCATION", "", "TENDER_ID = " + iTenderID.ToString() + " AND LOCATION_ID = " + lstDeleteTenderLocation[iIteratorLocation].LOCATION_ID.Value.ToString(),null, "", false);
                            // logDetails End

                        }
                    }
                    lstCreateTenderLocation = oUpdateTenderProperties.tenderLocation.Where(x => x.OPERATION_ID == 13).ToList();
                    if (lstCreateTenderLocation != null && lstCreateTenderLocation.Count > 0)
                    {
                        for (int iIteratorLocation = 0; iIteratorLocation < lstCreateTenderLocation.Count(); iIteratorLocation++)
                        {
                            oDataSet = new DataSet();
                            CSQLManager.MakeParm(ref oDataSet, Tender_LOCATION_DTL.TENDER_ID, DBManager.DataTypes.BigInt, iTenderID.ToString(), DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDataSet, Tender_LOCATION_DTL.LOCATION_ID, DBManager.DataTypes.BigInt, lstCreateTenderLocation[iIteratorLocation].LOCATION_ID.Value.ToString(), DBManager.DBOperators.Equal);
                            lstUpdateSQL.Add(CSQLManager.GetSQL("TENDER_LOCATION", oDataSet));

                            // logDetails start
                            oTools.AuditChange(logDetails, Objects.Tender, iTenderID, iRevNo, (int)AuditActions.Modified, Objects.Undefined, -1, 13, "TENDER_LOCATION", "", "TENDER_ID = " + iTenderID.ToString() + " AND LOCATION_ID = " + lstCreateTenderLocation[iIteratorLocation].LOCATION_ID.Value.ToString(), null, "", false);
                            // logDetails End
                        }

                    }
                }
                #endregion Tender Locations

                // The count check always passes because the header statement is queued first. If
                // ExecuteSQL fails, eReturnCode stays Failure and none of the follow-up steps run.
                if (lstUpdateSQL.Count > 0 && oDBManager.ExecuteSQL(lstUpdateSQL) == ReturnCode.Success)
                {
                    utility = new CUtility(ref moBaton);
                    // Audit entries are written only after the batch executed successfully, so a
                    // failed batch leaves no audit trail.
                    utility.LogOperation(logDetails);
                    // Runs only when a reference number was supplied. If updating its generation
                    // status fails, the edit stands but the result becomes
                    // SuccesswithNotification.
                    if (oUpdateTenderProperties.tenderDetails.TENDER_REF_NO != null && new CNumberGenerator(ref moBaton).UpdateNumberGenerationStatus(oUpdateTenderProperties.tenderDetails.TENDER_REF_NO, (int)Objects.Tender, iTenderID, false) != ReturnCode.Success)
                    {
                        eReturnCode = ReturnCode.SuccesswithNotification;
                    }
                    if (oUpdateTenderProperties.tenderDetails != null)
                    {
                        // int.MinValue is treated like null, so no scheduling request is made for
                        // it.
                        if (oUpdateTenderProperties.tenderDetails.TASK_ID != null && oUpdateTenderProperties.tenderDetails.TASK_ID != int.MinValue)
                        {
                            
                            // The task ID is sent as an Objects.Task request with the AddBooking
                            // action and Regular source.
                            utility.ScheduledProcessRequest((int)oUpdateTenderProperties.tenderDetails.TASK_ID.Value, Objects.Task, (int)ScheuleProcessAction.AddBooking, (int)ScheuleProcessSource.Regular);
                        }
                    }
                    // Keeps the notification result from the reference-number step; otherwise the
                    // whole edit reports Success.
                    if (eReturnCode != ReturnCode.SuccesswithNotification)
                        eReturnCode = ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from a null ID in a specialisation or location
                // entry, becomes a critical message carrying the exception text, and the method
                // returns Failure.
                lstMessageData = new List<string>();
                lstMessageData.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, 1, lstMessageData, 1), "", -1, -1, "", 1, null, MessageType.Critical, null);

            }
            finally
            {
                // Runs on every path, including the early returns after the null check and
                // validation.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Return);

                oDiagnostics = null;
                oDBManager = null;
                lstUpdateSQL = null;
                oTools = null;
                lstMessageData = null;
                oDataSet = null;
                lstCriteria = null;
                lstCreateTenderSpecialisation = null;
                lstDeleteTenderSpecialisation = null;
                lstCreateTenderLocation = null;
                lstDeleteTenderLocation = null;
                existingTenderDataSet = new DataSet();
                existingTenderDataSet = null;
            }

            return eReturnCode;
        }
        #endregion Public Functions
    }

}
