/*
 * Applies a batch of link changes to an existing request for information. Changes to objects and
 * recipients are applied only while the request's stored status is Initiated or
 * WaitingForClarification, and changes to references are applied in any status. Each item's
 * OPERATION_ID picks the statement: 0 builds an insert, 2 builds a delete, and any other value is
 * skipped. All statements go into one list that is passed to ExecuteSQL in a single call. Each
 * statement is also audited into the caller's log list as it is built, before that call runs.
 */
using System;
using System.Collections.Generic;
using System.Data;

using PelvaNix;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_DataContract;
using RequestForInformation = Wrench_DataContract.RequestForInformation;
using Utilities = Wrench_DataContract.Utilities;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CRequestForInformation
    {
        /// <summary>
        /// Returns Successful only when validation passes, the status lookup succeeds, and the
        /// collected statements execute (or there are none). It appends audit entries to olstLogs
        /// as a side effect and reports messages through moBaton.Messages.
        /// </summary>
        private CEnumerator.ReturnCode ManageRFI(  RequestForInformation.RFI orfi, List<Utilities.LogDetails> olstLogs)
        {
             // Starts as Failure so every early return and the catch path report failure without
             // setting it again.
             CEnumerator.ReturnCode eReturnCode= CEnumerator.ReturnCode.Failure;
             CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
             CDBManager loDBManager = null;
            CTools loTools = new CTools(ref moBaton);
            DataSet lodtsParms;
             List<string> lostrParms = null;
            List<string> lolstSql = null;
            List<string> lolstParms = null;
            int liOID = -1;
            int liStatus = -1;
            int liObjectVersion = -1;
            

            try
            {
                // The matching Exit call sits in finally, so it is recorded on every path,
                // including the early returns.
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entrance);
                loDBManager = new CDBManager(ref moBaton);

                // A rejected request returns Failure here without adding a message of its own.
                if (ValidateManageRFI(orfi) != CEnumerator.ReturnCode.Successful)
                {
                    return eReturnCode;
                }

                // Statements are only collected here. Nothing is written to the database until the
                // single ExecuteSQL call near the end.
                lolstSql = new List<string>();

                // The request id keys every statement, audit entry and lookup below.
                liOID = orfi.rfiDetails.RFI_ID.Value;
                lodtsParms = new DataSet();
                CSQLManager.MakeParm(ref lodtsParms, "RFI_ID", CEnumerator.DBManager.DataTypes.Number, liOID.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                // Reads RFI_STATUS from RFI_HDR where RFI_ID equals the id. If the read fails, the
                // error message names the RFI_STATUS field and the method returns Failure.
                if (loDBManager.GetFieldValue<int>("RFI_HDR", "RFI_STATUS", ref liStatus, lodtsParms) != CEnumerator.ReturnCode.Successful)
                {
                    lostrParms = new List<string>();
                    lostrParms.Add("RFI_STATUS");
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, (int)CEnumerator.RFIs.UpdateRFIError, lostrParms, CEnumerator.MsgType.Message), "", -1, -1, "", (int)CEnumerator.MsgState.Information);
                    return eReturnCode;
                }

                // Status gate. For example, if the stored status is Initiated, objects and
                // recipients are processed. If it is any other state, both lists are ignored and
                // only references are handled below.
                if (liStatus == (int)CEnumerator.RFIStates.Initiated || liStatus == (int)CEnumerator.RFIStates.WaitingForClarification)
                {
                    if (orfi.rfiObjects != null && orfi.rfiObjects.Count > 0)
                    {
                        for (int i = 0; i < orfi.rfiObjects.Count; i++)
                        {
                            // Object insert. Only OPERATION_ID 0 and 2 are handled, so items with
                            // other values produce no statement and no audit entry.
                            if (orfi.rfiObjects[i].OPERATION_ID == 0) // insert
                            {
                                // A linked document or tender is stored with its current revision
                                // (INT_REV_NO, a tender's latest); any other object keeps -1.
                                liObjectVersion = -1;
                                if (orfi.rfiObjects[i].OBJECT_TYPE == (int)CEnumerator.Objects.DOCUMENT || orfi.rfiObjects[i].OBJECT_TYPE == (int)CEnumerator.Objects.TENDER)
                                {
                                    lodtsParms = new DataSet();
                                    // For a document the key column is IDOC_ID and the table is
                                    // DOC_INFO. For a tender they are TENDER_ID and TENDER_DTL.
                                    // MAX(INT_REV_NO) is read into liObjectVersion.
                                    CSQLManager.MakeParm(ref lodtsParms, orfi.rfiObjects[i].OBJECT_TYPE == (int)CEnumerator.Objects.DOCUMENT ? "IDOC_ID" : "TENDER_ID", CEnumerator.DBManager.DataTypes.Number, orfi.rfiObjects[i].OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                                    loDBManager.GetFieldValue<int>(orfi.rfiObjects[i].OBJECT_TYPE == (int)CEnumerator.Objects.DOCUMENT ? "DOC_INFO" : "TENDER_DTL", "MAX(INT_REV_NO)", ref liObjectVersion, lodtsParms);
                                }
                                // A new parameter set holds the insert's columns, so the revision
                                // lookup key is not carried into the insert.
                                lodtsParms = new DataSet();
                                CSQLManager.MakeParm(ref lodtsParms, "RFI_ID", CEnumerator.DBManager.DataTypes.Number, liOID.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                                CSQLManager.MakeParm(ref lodtsParms, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Number, orfi.rfiObjects[i].OBJECT_TYPE.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                                CSQLManager.MakeParm(ref lodtsParms, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Number, orfi.rfiObjects[i].OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                                CSQLManager.MakeParm(ref lodtsParms, "OBJECT_REV_NO", CEnumerator.DBManager.DataTypes.Number, liObjectVersion.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                                CSQLManager.MakeParm(ref lodtsParms, "CREATED_BY", CEnumerator.DBManager.DataTypes.Number, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                                // The creation timestamp comes from loTools at minute accuracy.
                                CSQLManager.MakeParm(ref lodtsParms, "CREATED_ON", CEnumerator.DBManager.DataTypes.DateTime, loTools.GetDate(CEnumerator.TimeAccuracy.Minute), CEnumerator.DBManager.DBOperators.EqualsTo);
                                // The external link columns are added only when a value is
                                // present, so an absent link leaves those columns out of the
                                // insert.
                                if (orfi.rfiObjects[i].EXT_LINK_ID != null)
                                    CSQLManager.MakeParm(ref lodtsParms, "EXT_LINK_ID", CEnumerator.DBManager.DataTypes.Number, orfi.rfiObjects[i].EXT_LINK_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                                if (orfi.rfiObjects[i].EXT_LINK_TYPE != null)
                                    CSQLManager.MakeParm(ref lodtsParms, "EXT_LINK_TYPE", CEnumerator.DBManager.DataTypes.Number, orfi.rfiObjects[i].EXT_LINK_TYPE.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);

                                // Builds an insert into RFI_OBJECTS from the column parameters
                                // gathered above.
                                lolstSql.Add(CSQLManager.GetSQL("RFI_OBJECTS", lodtsParms));
                                // The insert is audited as operation 0 against the RFI itself,
                                // with the same parameter set that built the statement.
                                loTools.AuditChange(olstLogs, CEnumerator.Objects.RFI, liOID, -1, 1, CEnumerator.Objects.RFI, -1, 0, "RFI_OBJECTS", "RFI_ID", "", lodtsParms, "");
                            }
                            else if (orfi.rfiObjects[i].OPERATION_ID == 2)// delete
                            {
                                // Delete parameters are positional: request id, object id, then
                                // object type. This order must match the DeleteRFIObjects
                                // statement they fill.
                                lolstParms = new List<string>();
                                lolstParms.Add(liOID.ToString());
                                lolstParms.Add(orfi.rfiObjects[i].OBJECT_ID.Value.ToString());
                                lolstParms.Add(orfi.rfiObjects[i].OBJECT_TYPE.Value.ToString());
                                lolstSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.RFI, (int)CEnumerator.SQL.DeleteRFIObjects, lolstParms));
                                // Unlike the insert audit, the delete audit records the linked
                                // object's own type and id, and describes the removed row with a
                                // condition text instead of a parameter set.
                                loTools.AuditChange(olstLogs, CEnumerator.Objects.RFI, liOID, -1, 1, (CEnumerator.Objects)orfi.rfiObjects[i].OBJECT_TYPE.Value, orfi.rfiObjects[i].OBJECT_ID.Value, 2, "RFI_OBJECTS", "",
                                    "RFI_ID = " + liOID.ToString() + " AND OBJECT_ID = " + orfi.rfiObjects[i].OBJECT_ID.ToString() + " AND OBJECT_TYPE = " + orfi.rfiObjects[i].OBJECT_TYPE.ToString(), null, "");
                            }
                        }
                    }

                    // Recipients follow the same insert and delete pattern, keyed by user and
                    // recipient type.
                    if (orfi.rfiRecipients != null && orfi.rfiRecipients.Count > 0)
                    {
                        for (int i = 0; i < orfi.rfiRecipients.Count; i++)
                        {
                            if (orfi.rfiRecipients[i].OPERATION_ID == 0) // insert
                            {
                                lodtsParms = new DataSet();
                                CSQLManager.MakeParm(ref lodtsParms, "RFI_ID", CEnumerator.DBManager.DataTypes.Number, liOID.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                                CSQLManager.MakeParm(ref lodtsParms, "USER_ID", CEnumerator.DBManager.DataTypes.Number, orfi.rfiRecipients[i].USER_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                                CSQLManager.MakeParm(ref lodtsParms, "RECIPIENT_TYPE", CEnumerator.DBManager.DataTypes.Number, orfi.rfiRecipients[i].RECIPIENT_TYPE.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);

                                // The recipient insert is audited with both its parameter set and
                                // a condition text naming the row.
                                lolstSql.Add(CSQLManager.GetSQL("RFI_RECIPIENTS", lodtsParms));
                                loTools.AuditChange(olstLogs, CEnumerator.Objects.RFI, liOID, -1, 1, CEnumerator.Objects.None, -1, 0, "RFI_RECIPIENTS", "",
                                    "RFI_ID = " + liOID.ToString() + " AND USER_ID = " + orfi.rfiRecipients[i].USER_ID.ToString() + " AND RECIPIENT_TYPE = " + orfi.rfiRecipients[i].RECIPIENT_TYPE.ToString(), lodtsParms, "");
                            }
                            else if (orfi.rfiRecipients[i].OPERATION_ID == 2)// delete
                            {
                                // Positional order for DeleteRFIRecipients: request id, user id,
                                // recipient type.
                                lolstParms = new List<string>();
                                lolstParms.Add(liOID.ToString());
                                lolstParms.Add(orfi.rfiRecipients[i].USER_ID.Value.ToString());
                                lolstParms.Add(orfi.rfiRecipients[i].RECIPIENT_TYPE.Value.ToString());
                                lolstSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.RFI, (int)CEnumerator.SQL.DeleteRFIRecipients, lolstParms));
                                loTools.AuditChange(olstLogs, CEnumerator.Objects.RFI, liOID, -1, 1, CEnumerator.Objects.None, -1, 2, "RFI_RECIPIENTS", "",
                                    "RFI_ID = " + liOID.ToString() + " AND USER_ID = " + orfi.rfiRecipients[i].USER_ID.ToString() + " AND RECIPIENT_TYPE = " + orfi.rfiRecipients[i].RECIPIENT_TYPE.ToString(), null, "");
                            }
                        }
                    }
                }


                // References sit outside the status gate, so they can be added or removed whatever
                // the request's status.
                if (orfi.rfiReferences != null && orfi.rfiReferences.Count > 0)
                {
                    for (int i = 0; i < orfi.rfiReferences.Count; i++)
                    {
                        if (orfi.rfiReferences[i].OPERATION_ID == 0) // insert
                        {
                            lodtsParms = new DataSet();
                            CSQLManager.MakeParm(ref lodtsParms, "RFI_ID", CEnumerator.DBManager.DataTypes.Number, liOID.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                            CSQLManager.MakeParm(ref lodtsParms, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Number, orfi.rfiReferences[i].OBJECT_TYPE.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                            CSQLManager.MakeParm(ref lodtsParms, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Number, orfi.rfiReferences[i].OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                            CSQLManager.MakeParm(ref lodtsParms, "CREATED_BY", CEnumerator.DBManager.DataTypes.Number, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                            CSQLManager.MakeParm(ref lodtsParms, "CREATED_ON", CEnumerator.DBManager.DataTypes.DateTime, loTools.GetDate(CEnumerator.TimeAccuracy.Minute), CEnumerator.DBManager.DBOperators.EqualsTo);

                            // The table name is used exactly as spelled here. The audit entry
                            // below uses the same name.
                            lolstSql.Add(CSQLManager.GetSQL("RFI_REFFERENCES", lodtsParms));
                            loTools.AuditChange(olstLogs, CEnumerator.Objects.RFI, liOID, -1, 1, CEnumerator.Objects.None, -1, 0, "RFI_REFFERENCES", "",
                                "RFI_ID = " + liOID.ToString() + " AND OBJECT_ID = " + orfi.rfiReferences[i].OBJECT_ID.ToString() + " AND OBJECT_TYPE = " + orfi.rfiReferences[i].OBJECT_TYPE.ToString(), lodtsParms, "");
                        }
                        else if(orfi.rfiReferences[i].OPERATION_ID == 2)// delete
                        {
                            // Positional order for DeleteRFIReferences: request id, object id,
                            // object type. This matches the object delete.
                            lolstParms = new List<string>();
                            lolstParms.Add(liOID.ToString());
                            lolstParms.Add(orfi.rfiReferences[i].OBJECT_ID.Value.ToString());
                            lolstParms.Add(orfi.rfiReferences[i].OBJECT_TYPE.Value.ToString());
                            lolstSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.RFI, (int)CEnumerator.SQL.DeleteRFIReferences, lolstParms));
                            loTools.AuditChange(olstLogs, CEnumerator.Objects.RFI, liOID, -1, 1, CEnumerator.Objects.None, -1, 2, "RFI_REFFERENCES", "",
                                "RFI_ID = " + liOID.ToString() + " AND OBJECT_ID = " + orfi.rfiReferences[i].OBJECT_ID.ToString() + " AND OBJECT_TYPE = " + orfi.rfiReferences[i].OBJECT_TYPE.ToString(), null, "");
                        }
                    }
                }

                // The database is called only when a statement was built. For example, if the
                // status is not open and there are no references, the method succeeds without
                // touching the database.
                if (lolstSql.Count > 0)
                {
                    // All statements are passed in one call. If it fails, the method returns
                    // Failure without adding a message here, while the audit entries already added
                    // to olstLogs stay in the list.
                    if (loDBManager.ExecuteSQL(lolstSql) != CEnumerator.ReturnCode.Successful)
                    {
                        return eReturnCode;
                    }
                }

                // Success is set only after every earlier check and the execution have passed.
                eReturnCode = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception err)
            {
                // The exception text is put into the UpdateRFIError message. The return value
                // stays Failure.
                lostrParms = new List<string>();
                lostrParms.Add(err.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, (int)CEnumerator.RFIs.UpdateRFIError, lostrParms, CEnumerator.MsgType.Message), "", -1, -1, "", (int)CEnumerator.MsgState.Information);
            }
            finally
            {
                
                // Records the exit diagnosis and releases the helpers on every path, after either
                // a return or the catch.
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                loDiagnostics = null;
                loDBManager = null;
                loTools = null;
                lostrParms = null;
            }

            return eReturnCode;
        }
    }
}
