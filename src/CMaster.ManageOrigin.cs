/*
 * Adds, updates or removes an origin record together with its specialisation links, location links
 * and exchange connection details. It collects SQL statements in one list and runs them with a
 * single ExecuteSQL call at the end. ManageOrigin validates the input, then branches on
 * OPERATION_ID: Remove queues deletes for the origin, its links and, for origin type 1, its vendor
 * registration data; Insert looks up the origin type, takes the next id and queues an insert;
 * Update queues a SET-based update plus optional licence counter changes. The link and exchange
 * sections then append their own statements for any operation, keyed by ORIGIN_ID, which Insert
 * must already have replaced with the new id. After a successful run an audit entry is written for
 * the operation, and the finally block closes the diagnosis bracket on every exit path.
 */
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using Error = Wrench_Shared.CEnumerator.Masters.Error;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary>
        /// Returns eRCSuccess only once the batched statements have run successfully. A failed
        /// validation, an early return, an empty statement list or a failing ExecuteSQL all leave
        /// the result at eRCError. The passed object is changed in place: Insert overwrites
        /// ORIGIN_ID and, when GENERATE_CODE is 1, ORIGIN_CODE, so the caller can read the new key
        /// and code after the call.
        /// </summary>
        public CEnumerator.ReturnCode ManageOrigin(Wrench_DataContract.Master.OriginMaster oOriginMaster)
        {
            // Receives the vendor registration id in the Remove path for origin type 1; it stays
            // -1 unless GetFieldValue fills it.
            int iEntityID = -1;

            // Starts as the failure code and is switched to success only after ExecuteSQL
            // succeeds, so every return before that point reports an error.
            Wrench_Shared.CEnumerator.ReturnCode rc = Wrench_Shared.CEnumerator.ReturnCode.eRCError;
            // The diagnostics, database and tool helpers are all built over the same moBaton
            // instance. This method also reads messages, login name, server id, time zone and
            // audit changes from that instance.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);

            // Holds the single USER_ID filter used in Update to read a default user's external
            // mail address.
            DataSet oDS = null;
            // Reused as the parameter set for the vendor lookup, the insert, the update SET clause
            // and the exchange details. It is recreated before each of those uses, so parameters
            // from one statement never carry into the next.
            DataSet oParams = new DataSet();
            // Receives the origin type lookup in Insert; only its first row is read.
            DataSet dsOriginType = new DataSet();
            // dsNew and dsOld hold the after and before images of the origin row, which ManageLog
            // receives together in the Update audit step.
            DataSet dsNew = new DataSet();
            DataSet dsOld = new DataSet();

            List<string> sMsgParams = null;
            List<string> cVarValues = null;
            // Accumulates every write statement of the request in the order they are to run. None
            // of these statements reaches the database until the whole list is passed to
            // ExecuteSQL.
            List<string> cColValue = new List<string>();
            List<string> cProcedures = new List<string>();
            List<string> cAuditChanges = new List<string>();

            // Code and description of the origin type, filled in Insert from the type lookup; the
            // description also forms the start of the creation log text.
            string sOriginString = string.Empty;
            string sTypeString = string.Empty;
            // Joined text of the audit changes collected during an Update; it is logged only when
            // non-empty.
            string auditChanges = String.Empty;
            string sUserEmail = String.Empty;

            // New key taken from GetNextId in Insert; it stays -1 for Remove and Update.
            int iMaxOriginID = -1;

            try
            {
                //Diagnosis snippet is an automated process run against every entry function to startoff with

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eStartH);
                //Validation. Returns -1 on error
                if (ValidateManageOrigin(oOriginMaster) == Wrench_Shared.CEnumerator.ReturnCode.eRCError)
                {
                    // A failed validation returns before any statement is built. The finally block
                    // still runs, so the diagnosis end trigger is recorded on this path too.
                    return rc;
                }

                // Remove path: the origin id is the only template argument for the origin-level
                // statements. They are queued as links, then exchange details, then the origin row
                // itself.
                if (oOriginMaster.OPERATION_ID == (int)MasterOpsCode.Remove)
                {
                    cColValue = new List<string>();
                    cVarValues = new System.Collections.Generic.List<string>();
                    cVarValues.Add(Convert.ToString(oOriginMaster.ORIGIN_ID));
                    // Origin type 1 gets one extra statement from the vendor portal SQL bank,
                    // queued ahead of the deletes.
                    if (oOriginMaster.ORIGIN_TYPE == 1)
                    {
                        cColValue.Add(CSQLManager.GetSQL(Modules.eVendorPortal, (int)(CSQLBank.eVendorPortal.eGetOriginLocationLinkedData), cVarValues));
                    }
                    cColValue.Add(CSQLManager.GetSQL(Modules.eMaster, (int)(CSQLBank.eMaster.eDeleteOriginSpecialisationLinkAll), cVarValues));
                    cColValue.Add(CSQLManager.GetSQL(Modules.eMaster, (int)(CSQLBank.eMaster.eDeleteOriginLocationLinkAll), cVarValues));
                    cColValue.Add(CSQLManager.GetSQL(Modules.eMaster, (int)(CSQLBank.eMaster.eDeleteOriginWrenchXchangeDetails), cVarValues));
                    cColValue.Add(CSQLManager.GetSQL(Modules.eMaster, (int)(CSQLBank.eMaster.eDeleteOrigin), cVarValues));

                    // For origin type 1, the origin id doubles as VENDOR_ID to find the
                    // registration row. All vendor data keyed by that registration id is then
                    // queued after the origin statements.
                    if (oOriginMaster.ORIGIN_TYPE == 1)
                    {
                        oParams = new DataSet();
                        CSQLManager.MakeParm(ref oParams, "VENDOR_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.eInteger, Convert.ToString(oOriginMaster.ORIGIN_ID), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                        // If the registration lookup fails, the whole Remove stops here with an
                        // invalid-registration message. None of the deletes queued above run,
                        // because ExecuteSQL has not been called yet.
                        if (oDBManager.GetFieldValue<int>("VENDOR_REGISTRATION", "VENDOR_REGISTRATION_ID", ref iEntityID, oParams) == Wrench_Shared.CEnumerator.ReturnCode.eRCError)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.eVendor, (int)CMsgBank.eVendor.eInvalidVendorRegID, null, 1), "", -1, -1, "", 1);
                            return rc;
                        }
                        // From here the template argument switches from the origin id to the
                        // registration id found above. For example, origin 42 whose registration
                        // is 7 queues the following vendor and finance deletes with 7.
                        cVarValues = new System.Collections.Generic.List<string>();
                        cVarValues.Add(Convert.ToString(iEntityID));
                        cColValue.Add(CSQLManager.GetSQL(Modules.eVendor, (int)(CSQLBank.eVendor.eDeleteVendorDocPrinting), cVarValues));
                        cColValue.Add(CSQLManager.GetSQL(Modules.eVendor, (int)CSQLBank.eVendor.eDeleteVendorDoctype, cVarValues));
                        cColValue.Add(CSQLManager.GetSQL(Modules.eVendor, (int)CSQLBank.eVendor.eDeleteVendorServices, cVarValues));
                        cColValue.Add(CSQLManager.GetSQL(Modules.eVendor, (int)(CSQLBank.eVendor.eDeleteVendorCoverageArea), cVarValues));
                        cColValue.Add(CSQLManager.GetSQL(Modules.eVendor, (int)(CSQLBank.eVendor.eDeleteVendorContactPerson), cVarValues));
                        cColValue.Add(CSQLManager.GetSQL(Modules.eVendor, (int)(CSQLBank.eVendor.eDeleteVendorBankDetails), cVarValues));
                        cColValue.Add(CSQLManager.GetSQL(Modules.eFinance, (int)(CSQLBank.eFinance.eDeleteVendorApproveAuth), cVarValues));
                        cColValue.Add(CSQLManager.GetSQL(Modules.eFinance, (int)(CSQLBank.eFinance.eDeleteVendorPaymentTerms), cVarValues));
                        // The registration row itself is queued last, after the other statements
                        // keyed by the same registration id.
                        cColValue.Add(CSQLManager.GetSQL(Modules.eVendor, (int)(CSQLBank.eVendor.eDeleteVendorRegistration), cVarValues));
                    }
                }
                else if (oOriginMaster.OPERATION_ID == (int)MasterOpsCode.Insert)
                {
                    // Insert path: the origin type must resolve to a row in the type lookup.
                    // Otherwise the request is rejected before a new id is taken.
                    cColValue = new List<string>();
                    cVarValues = new System.Collections.Generic.List<string>();
                    cVarValues.Add(Convert.ToString(oOriginMaster.ORIGIN_TYPE));
                    dsOriginType = oDBManager.GetData(CSQLManager.GetSQL(Modules.eMaster, (int)(CSQLBank.eMaster.eGetOriginTypeDetails), cVarValues), false);
                    if (dsOriginType != null && dsOriginType.Tables.Count > 0 && dsOriginType.Tables[0].Rows.Count > 0)
                    {
                        // Only the first row of the lookup is used; ORIGIN_CODE and
                        // ORIGIN_DESCRIPTION are stored as text for the insert parameters and the
                        // log message.
                        sOriginString = dsOriginType.Tables[0].Rows[0]["ORIGIN_CODE"].ToString();
                        sTypeString = dsOriginType.Tables[0].Rows[0]["ORIGIN_DESCRIPTION"].ToString();
                    }
                    else
                    {
                        // An unknown origin type ends the call with an invalid-type message and
                        // eRCError, with nothing queued or run.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.eMaster, (int)CMsgBank.eMaster.eInvalidOriginType, null, 1), "", -1, -1, "", 1);
                        return rc;
                    }

                    // The next origin key is taken before the insert is built, because it feeds
                    // the generated code, the ORIGIN_ID column and every later link and exchange
                    // statement.
                    iMaxOriginID = GetNextId((int)Maxkeytype.Origin);
                    oParams = new DataSet();
                    // Only GENERATE_CODE equal to 1 replaces the caller's code; null or any other
                    // value keeps ORIGIN_CODE as sent. With a new id of 57, the code becomes V-57.
                    if (oOriginMaster.GENERATE_CODE != null)
                    {
                        if (oOriginMaster.GENERATE_CODE == 1)
                        {
                            oOriginMaster.ORIGIN_CODE = "V-" + Convert.ToString(iMaxOriginID);
                        }
                    }
                    // ORIGIN_ID is overwritten before the link and exchange sections run, so their
                    // statements carry the new id instead of whatever the caller sent.
                    oOriginMaster.ORIGIN_ID = iMaxOriginID;
                    //parameters for auto generate-start

                    CSQLManager.MakeParm(ref oParams, "ORIGIN_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.eInteger, Convert.ToString(iMaxOriginID), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                    // ORIGIN carries the numeric type, while ORIGIN_STR and ORIGIN_TYPE carry the
                    // code and description read from the type lookup, so the inserted row stores
                    // the type in both forms.
                    CSQLManager.MakeParm(ref oParams, "ORIGIN", Wrench_Shared.CEnumerator.DBManager.DataTypes.eInteger, Convert.ToString(oOriginMaster.ORIGIN_TYPE), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                    CSQLManager.MakeParm(ref oParams, "ORIGIN_STR", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, sOriginString, Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                    CSQLManager.MakeParm(ref oParams, "ORIGIN_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, sTypeString, Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                    CSQLManager.MakeParm(ref oParams, "ORIGIN_CODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, Convert.ToString(oOriginMaster.ORIGIN_CODE), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                    CSQLManager.MakeParm(ref oParams, "ORIGIN_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, Convert.ToString(oOriginMaster.ORIGIN_NAME), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);

                    // The address and contact fields are always added to the insert, unlike the
                    // optional columns below, which are added only when their property is not
                    // null.
                    CSQLManager.MakeParm(ref oParams, "ADDR1", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, Convert.ToString(oOriginMaster.ADDRESS1), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                    CSQLManager.MakeParm(ref oParams, "ADDR2", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, Convert.ToString(oOriginMaster.ADDRESS2), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                    CSQLManager.MakeParm(ref oParams, "ADDR3", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, Convert.ToString(oOriginMaster.ADDRESS3), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                    CSQLManager.MakeParm(ref oParams, "CITY", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, Convert.ToString(oOriginMaster.CITY), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                    CSQLManager.MakeParm(ref oParams, "PHONE", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, Convert.ToString(oOriginMaster.PHONE), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                    CSQLManager.MakeParm(ref oParams, "MOBILE", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, Convert.ToString(oOriginMaster.MOBILE), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                    CSQLManager.MakeParm(ref oParams, "FAX", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, Convert.ToString(oOriginMaster.FAX), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                    CSQLManager.MakeParm(ref oParams, "EMAIL", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, Convert.ToString(oOriginMaster.EMAIL), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                    // An optional property that is null is simply not part of the insert column
                    // list.
                    if (oOriginMaster.ADDL_CONTACT_DETAILS != null)
                    {
                        CSQLManager.MakeParm(ref oParams, "ADDL_CONTACT_DETAILS", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, Convert.ToString(oOriginMaster.ADDL_CONTACT_DETAILS), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                    }
                    if (oOriginMaster.DOC_ORIGIN != null)
                    {
                        CSQLManager.MakeParm(ref oParams, "DOC_ORIGIN", Wrench_Shared.CEnumerator.DBManager.DataTypes.eInteger, Convert.ToString(oOriginMaster.DOC_ORIGIN), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                    }
                    if (oOriginMaster.USED_IN_DOCCAT != null)
                    {
                        CSQLManager.MakeParm(ref oParams, "USED_IN_DOCCAT", Wrench_Shared.CEnumerator.DBManager.DataTypes.eInteger, Convert.ToString(oOriginMaster.USED_IN_DOCCAT), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                    }
                    if (oOriginMaster.MAXIMUM_ALLOWED_FILE_SIZE != null)
                    {
                        CSQLManager.MakeParm(ref oParams, "MAXIMUM_ALLOWED_FILE_SIZE", Wrench_Shared.CEnumerator.DBManager.DataTypes.eInteger, Convert.ToString(oOriginMaster.MAXIMUM_ALLOWED_FILE_SIZE), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                    }
                    // A default user is written on insert only for origin type 1 and only when its
                    // id is positive. Zero or a negative id is left out, as is a null one.
                    if (oOriginMaster.ORIGIN_TYPE == 1)
                    {
                        if (oOriginMaster.DEFAULT_USER_ID != null)
                        {
                            if (oOriginMaster.DEFAULT_USER_ID > 0)
                            {
                                CSQLManager.MakeParm(ref oParams, "DEFAULT_USER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.eInteger, Convert.ToString(oOriginMaster.DEFAULT_USER_ID), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                            }
                        }
                    }

                    // Server id, login name and a second-precision timestamp from oTools record
                    // where, by whom and when the row was written.
                    CSQLManager.MakeParm(ref oParams, "SRV_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.eInteger, Convert.ToString(moBaton.iServerId), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                    CSQLManager.MakeParm(ref oParams, "LAST_EDITED_BY", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, moBaton.msLoginName.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                    CSQLManager.MakeParm(ref oParams, "LAST_EDITED_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.eDate, oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.eSecondPrecsision), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                    //parameters for auto generate-end
                    cColValue.Add(CSQLManager.GetSQL("ORIGIN", oParams));
                }
                else
                {
                    // Update path. Any other OPERATION_ID skips the origin row entirely, leaving
                    // only the link and exchange sections below to add statements.
                    if (oOriginMaster.OPERATION_ID == (int)MasterOpsCode.Update)
                    {
                        oParams = new DataSet();
                        cColValue = new List<string>();
                        // Only non-null properties become SET columns, so a null property keeps
                        // its stored value while an empty string is written as a new value.
                        if (oOriginMaster.ORIGIN_CODE != null)
                        {
                            CSQLManager.MakeParm(ref oParams, "ORIGIN_CODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, Convert.ToString(oOriginMaster.ORIGIN_CODE), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                        }
                        if (oOriginMaster.ORIGIN_NAME != null)
                        {
                            CSQLManager.MakeParm(ref oParams, "ORIGIN_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, Convert.ToString(oOriginMaster.ORIGIN_NAME), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                        }
                        if (oOriginMaster.ADDRESS1 != null)
                        {
                            CSQLManager.MakeParm(ref oParams, "ADDR1", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, Convert.ToString(oOriginMaster.ADDRESS1), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                        }
                        if (oOriginMaster.ADDRESS2 != null)
                        {
                            CSQLManager.MakeParm(ref oParams, "ADDR2", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, Convert.ToString(oOriginMaster.ADDRESS2), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                        }
                        if (oOriginMaster.ADDRESS3 != null)
                        {
                            CSQLManager.MakeParm(ref oParams, "ADDR3", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, Convert.ToString(oOriginMaster.ADDRESS3), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                        }
                        if (oOriginMaster.CITY != null)
                        {
                            CSQLManager.MakeParm(ref oParams, "CITY", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, Convert.ToString(oOriginMaster.CITY), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                        }
                        if (oOriginMaster.PHONE != null)
                        {
                            CSQLManager.MakeParm(ref oParams, "PHONE", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, Convert.ToString(oOriginMaster.PHONE), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                        }
                        if (oOriginMaster.MOBILE != null)
                        {
                            CSQLManager.MakeParm(ref oParams, "MOBILE", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, Convert.ToString(oOriginMaster.MOBILE), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                        }
                        if (oOriginMaster.FAX != null)
                        {
                            CSQLManager.MakeParm(ref oParams, "FAX", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, Convert.ToString(oOriginMaster.FAX), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                        }
                        if (oOriginMaster.DOC_ORIGIN != null)
                        {
                            CSQLManager.MakeParm(ref oParams, "DOC_ORIGIN", Wrench_Shared.CEnumerator.DBManager.DataTypes.eInteger, Convert.ToString(oOriginMaster.DOC_ORIGIN), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                        }
                        if (oOriginMaster.USED_IN_DOCCAT != null)
                        {
                            CSQLManager.MakeParm(ref oParams, "USED_IN_DOCCAT", Wrench_Shared.CEnumerator.DBManager.DataTypes.eInteger, Convert.ToString(oOriginMaster.USED_IN_DOCCAT), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                        }
                        if (oOriginMaster.MAXIMUM_ALLOWED_FILE_SIZE != null)
                        {
                            CSQLManager.MakeParm(ref oParams, "MAXIMUM_ALLOWED_FILE_SIZE", Wrench_Shared.CEnumerator.DBManager.DataTypes.eInteger, Convert.ToString(oOriginMaster.MAXIMUM_ALLOWED_FILE_SIZE), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                        }
                        // For origin type 1, EMAIL follows the default user: a positive
                        // DEFAULT_USER_ID takes that user's external mail address instead of
                        // EMAIL, and zero or negative falls back to EMAIL. Unlike Insert,
                        // DEFAULT_USER_ID itself is written whenever it is not null, zero
                        // included.
                        if (oOriginMaster.ORIGIN_TYPE == 1)
                        {
                            if (oOriginMaster.DEFAULT_USER_ID != null)
                            {
                                CSQLManager.MakeParm(ref oParams, "DEFAULT_USER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.eInteger, Convert.ToString(oOriginMaster.DEFAULT_USER_ID), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                                if (oOriginMaster.DEFAULT_USER_ID > 0)
                                {
                                    oDS = new DataSet();
                                    CSQLManager.MakeParm(ref oDS, "USER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.eInteger, Convert.ToString(oOriginMaster.DEFAULT_USER_ID), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);

                                    oDBManager.GetFieldValue<string>("USER_MSTR", "EXT_MAIL_ID", ref sUserEmail, oDS);

                                    // sUserEmail starts empty, so when the lookup yields no
                                    // address this test fails and EMAIL is left out of the SET
                                    // clause. In that case the stored address stays as it was, and
                                    // the caller's EMAIL is not used either.
                                    if (sUserEmail.Length > 0)
                                    {
                                        CSQLManager.MakeParm(ref oParams, "EMAIL", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, sUserEmail, Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                                    }
                                }
                                else if (oOriginMaster.EMAIL != null)
                                {
                                    CSQLManager.MakeParm(ref oParams, "EMAIL", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, Convert.ToString(oOriginMaster.EMAIL), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                                }

                            }
                            else if (oOriginMaster.EMAIL != null)
                            {
                                CSQLManager.MakeParm(ref oParams, "EMAIL", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, Convert.ToString(oOriginMaster.EMAIL), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                            }

                        }
                        else if (oOriginMaster.EMAIL != null)
                        {
                            // Origin types other than 1 use EMAIL directly whenever it is
                            // supplied.
                            CSQLManager.MakeParm(ref oParams, "EMAIL", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, Convert.ToString(oOriginMaster.EMAIL), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                        }
                        if (oOriginMaster.ADDL_CONTACT_DETAILS != null)
                        {
                            CSQLManager.MakeParm(ref oParams, "ADDL_CONTACT_DETAILS", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, Convert.ToString(oOriginMaster.ADDL_CONTACT_DETAILS), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                        }

                        // Editor and timestamp are always set, so the SET clause is never empty
                        // even when no other property was supplied.
                        CSQLManager.MakeParm(ref oParams, "LAST_EDITED_BY", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, moBaton.msLoginName.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                        CSQLManager.MakeParm(ref oParams, "LAST_EDITED_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.eDate, oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.eSecondPrecsision), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);

                        cVarValues = new System.Collections.Generic.List<string>();
                        // GetSetStatement turns the collected parameters into SET text using the
                        // client's time zone. The origin id follows it as the second template
                        // argument, identifying the row to update.
                        cVarValues.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParams));
                        cVarValues.Add(Convert.ToString(oOriginMaster.ORIGIN_ID));

                        cColValue.Add(CSQLManager.GetSQL(Modules.eMaster, (int)(CSQLBank.eMaster.eUpdateMastersMaster), cVarValues));
                        // The old row is read now, before ExecuteSQL runs, so dsOld holds the
                        // values as they were before this update. ORIGIN_ID must have a value
                        // here; a null one throws and ends in the catch block with no statement
                        // run.
                        dsOld = GetMasterOldData("ORIGIN", oOriginMaster.ORIGIN_ID.Value, "", "");

                        //update no.of license for wrench xchange counter if the user need to remove added counter
                        if (oOriginMaster.NO_OF_LICENSE != null)
                        {
                            // int.MinValue selects a separate template that takes only the origin
                            // id. Any other value is passed on as the new licence count; for
                            // example, 5 gives the arguments origin id and 5.
                            if (oOriginMaster.NO_OF_LICENSE == int.MinValue)
                            {
                                cVarValues = new System.Collections.Generic.List<string>();
                                cVarValues.Add(Convert.ToString(oOriginMaster.ORIGIN_ID));
                                cColValue.Add(CSQLManager.GetSQL(Modules.eMaster, (int)(CSQLBank.eMaster.e_added_wrench_xchange_counter), cVarValues));
                            }
                            else
                            {
                                cVarValues = new System.Collections.Generic.List<string>();
                                cVarValues.Add(Convert.ToString(oOriginMaster.ORIGIN_ID));
                                cVarValues.Add(Convert.ToString(oOriginMaster.NO_OF_LICENSE));
                                cColValue.Add(CSQLManager.GetSQL(Modules.eMaster, (int)(CSQLBank.eMaster.e_update_wrench_xchange_counter), cVarValues));
                            }
                        }
                    }
                }


                // The link sections run for every operation, including Remove and Insert. Each
                // entry is handled by its own OPERATION_ID, and entries carrying Update or any
                // other code add nothing.
                if (oOriginMaster.originSpecialistaionLink != null)
                {
                    for (int iIndex = 0; iIndex < oOriginMaster.originSpecialistaionLink.Count; iIndex++)
                    {
                        // Each new specialisation link is one insert, with the origin id and
                        // SPECIALISATION_ID as template arguments.
                        if (oOriginMaster.originSpecialistaionLink[iIndex].OPERATION_ID == (int)MasterOpsCode.Insert)
                        {
                            cVarValues = new System.Collections.Generic.List<string>();
                            cVarValues.Add(Convert.ToString(oOriginMaster.ORIGIN_ID));
                            cVarValues.Add(Convert.ToString(oOriginMaster.originSpecialistaionLink[iIndex].SPECIALISATION_ID));

                            cColValue.Add(CSQLManager.GetSQL(Modules.eMaster, (int)(CSQLBank.eMaster.eInsertOriginSpecialisationLink), cVarValues));
                        }
                        else if (oOriginMaster.originSpecialistaionLink[iIndex].OPERATION_ID == (int)MasterOpsCode.Remove)
                        {
                            cVarValues = new System.Collections.Generic.List<string>();
                            cVarValues.Add(Convert.ToString(oOriginMaster.ORIGIN_ID));
                            cVarValues.Add(Convert.ToString(oOriginMaster.originSpecialistaionLink[iIndex].SPECIALISATION_ID));

                            cColValue.Add(CSQLManager.GetSQL(Modules.eMaster, (int)(CSQLBank.eMaster.eDeleteOriginSpecialisationLink), cVarValues));
                        }
                    }
                }

                // Location links follow the same rules as specialisation links: one insert or one
                // delete per entry, with the origin id and LOCATION_ID as arguments.
                if (oOriginMaster.originLocationLink != null)
                {
                    for (int iIndex = 0; iIndex < oOriginMaster.originLocationLink.Count; iIndex++)
                    {
                        if (oOriginMaster.originLocationLink[iIndex].OPERATION_ID == (int)MasterOpsCode.Insert)
                        {
                            cVarValues = new System.Collections.Generic.List<string>();
                            cVarValues.Add(Convert.ToString(oOriginMaster.ORIGIN_ID));
                            cVarValues.Add(Convert.ToString(oOriginMaster.originLocationLink[iIndex].LOCATION_ID));

                            cColValue.Add(CSQLManager.GetSQL(Modules.eMaster, (int)(CSQLBank.eMaster.eInsertOriginLocationLink), cVarValues));
                        }
                        else if (oOriginMaster.originLocationLink[iIndex].OPERATION_ID == (int)MasterOpsCode.Remove)
                        {
                            cVarValues = new System.Collections.Generic.List<string>();
                            cVarValues.Add(Convert.ToString(oOriginMaster.ORIGIN_ID));
                            cVarValues.Add(Convert.ToString(oOriginMaster.originLocationLink[iIndex].LOCATION_ID));

                            cColValue.Add(CSQLManager.GetSQL(Modules.eMaster, (int)(CSQLBank.eMaster.eDeleteOriginLocationLink), cVarValues));
                        }
                    }
                }
                // Wrech Xchange Binding

                if (oOriginMaster.originWrenchXchangeDetails != null)
                {
                    // The exchange details are deleted when the request says Remove, or when
                    // SYSTEM_ID is sent as an empty string; a null SYSTEM_ID does not trigger the
                    // delete. For example, an Update carrying an empty SYSTEM_ID removes the row
                    // instead of updating it.
                    if (oOriginMaster.originWrenchXchangeDetails.OPERATION_ID == (int)MasterOpsCode.Remove ||
                        (oOriginMaster.originWrenchXchangeDetails.SYSTEM_ID != null && oOriginMaster.originWrenchXchangeDetails.SYSTEM_ID == string.Empty))
                    {
                        cVarValues = new System.Collections.Generic.List<string>();
                        cVarValues.Add(Convert.ToString(oOriginMaster.ORIGIN_ID));

                        cColValue.Add(CSQLManager.GetSQL(Modules.eMaster, (int)(CSQLBank.eMaster.eDeleteOriginWrenchXchangeDetails), cVarValues));
                    }
                    else
                    if (oOriginMaster.originWrenchXchangeDetails.OPERATION_ID == (int)MasterOpsCode.Insert)
                    {
                        // Insert builds a new details row from the non-null values only. When the
                        // origin itself was inserted in this call, ORIGIN_ID is already the new
                        // id.
                        oParams = new DataSet();
                        if (oOriginMaster.ORIGIN_ID != null)
                        {
                            CSQLManager.MakeParm(ref oParams, "ORIGIN_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.eInteger, Convert.ToString(oOriginMaster.ORIGIN_ID), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                        }
                        if (oOriginMaster.originWrenchXchangeDetails.SYSTEM_ID != null)
                        {
                            CSQLManager.MakeParm(ref oParams, "SYSTEM_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, Convert.ToString(oOriginMaster.originWrenchXchangeDetails.SYSTEM_ID), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                        }
                        if (oOriginMaster.originWrenchXchangeDetails.STATUS != null)
                        {
                            CSQLManager.MakeParm(ref oParams, "STATUS", Wrench_Shared.CEnumerator.DBManager.DataTypes.eInteger, Convert.ToString(oOriginMaster.originWrenchXchangeDetails.STATUS), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                        }
                        if (oOriginMaster.originWrenchXchangeDetails.CONNECTION_TYPE != null)
                        {
                            CSQLManager.MakeParm(ref oParams, "CONNECTION_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.eInteger, Convert.ToString(oOriginMaster.originWrenchXchangeDetails.CONNECTION_TYPE), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                        }
                        if (oOriginMaster.originWrenchXchangeDetails.SERVER_URL != null)
                        {
                            CSQLManager.MakeParm(ref oParams, "SERVER_URL", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, Convert.ToString(oOriginMaster.originWrenchXchangeDetails.SERVER_URL), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                        }
                        cColValue.Add(CSQLManager.GetSQL("WRENCH_XCHANGE_ORIGIN_DETAILS", oParams));
                    }
                    else
                    {
                        if (oOriginMaster.originWrenchXchangeDetails.OPERATION_ID == (int)MasterOpsCode.Update)
                        {
                            // An update is queued only when SYSTEM_ID is non-null. By this point
                            // it is also non-empty, because the empty case was handled by the
                            // delete branch above.
                            if (oOriginMaster.originWrenchXchangeDetails.SYSTEM_ID != null)
                            {
                                oParams = new DataSet();
                                if (oOriginMaster.originWrenchXchangeDetails.SYSTEM_ID != null)
                                {
                                    CSQLManager.MakeParm(ref oParams, "SYSTEM_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, Convert.ToString(oOriginMaster.originWrenchXchangeDetails.SYSTEM_ID), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                                }
                                if (oOriginMaster.originWrenchXchangeDetails.STATUS != null)
                                {
                                    CSQLManager.MakeParm(ref oParams, "STATUS", Wrench_Shared.CEnumerator.DBManager.DataTypes.eInteger, Convert.ToString(oOriginMaster.originWrenchXchangeDetails.STATUS), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                                }
                                if (oOriginMaster.originWrenchXchangeDetails.CONNECTION_TYPE != null)
                                {
                                    CSQLManager.MakeParm(ref oParams, "CONNECTION_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.eInteger, Convert.ToString(oOriginMaster.originWrenchXchangeDetails.CONNECTION_TYPE), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                                }
                                if (oOriginMaster.originWrenchXchangeDetails.SERVER_URL != null)
                                {
                                    CSQLManager.MakeParm(ref oParams, "SERVER_URL", Wrench_Shared.CEnumerator.DBManager.DataTypes.eString, Convert.ToString(oOriginMaster.originWrenchXchangeDetails.SERVER_URL), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                                }
                                // The update is queued only if at least one parameter row was
                                // produced.
                                if (oParams != null && oParams.Tables.Count > 0 && oParams.Tables[0].Rows.Count > 0)
                                {
                                    cVarValues = new System.Collections.Generic.List<string>();
                                    cVarValues.Add(Convert.ToString(oOriginMaster.ORIGIN_ID));
                                    // The SET text is generated before ORIGIN_ID is added, so
                                    // ORIGIN_ID acts only as the key and is not part of the SET
                                    // clause. The insert text built next does include it.
                                    cVarValues.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParams));
                                    if (oOriginMaster.ORIGIN_ID != null)
                                    {
                                        CSQLManager.MakeParm(ref oParams, "ORIGIN_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.eInteger, Convert.ToString(oOriginMaster.ORIGIN_ID), Wrench_Shared.CEnumerator.DBManager.DBOperators.eOpEqual);
                                    }
                                    // A full insert statement is passed as a third template
                                    // argument, with each single quote replaced by a marker
                                    // string, so the outer update template receives it without raw
                                    // quotes. The outer template comes from the finance SQL bank.
                                    cVarValues.Add(CSQLManager.GetSQL("WRENCH_XCHANGE_ORIGIN_DETAILS", oParams).Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                                    cColValue.Add(CSQLManager.GetSQL(Modules.eFinance, (int)CSQLBank.eFinance.eUpdateOriginWrenchXchangeDetails, cVarValues));
                                }
                            }
                        }
                    }
                }

                // With nothing queued the database is not called and rc stays eRCError. This also
                // happens for an operation code outside Remove, Insert and Update when no link or
                // exchange work was sent.
                if (cColValue.Count > 0)
                {
                    // All queued statements go to ExecuteSQL in one call. Any result other than
                    // eRCSuccess leaves rc at eRCError and writes no audit entry.
                    if (oDBManager.ExecuteSQL(cColValue) == Wrench_Shared.CEnumerator.ReturnCode.eRCSuccess)
                    {
                        if (oOriginMaster.OPERATION_ID == (int)MasterOpsCode.Insert)
                        {
                            oOriginMaster.ORIGIN_ID = iMaxOriginID;
                        }
                        // Success is set before the logging below, so an exception thrown while
                        // logging is caught with rc already eRCSuccess, while the catch block
                        // still adds an error message.
                        rc = Wrench_Shared.CEnumerator.ReturnCode.eRCSuccess;
                        if (oOriginMaster.OPERATION_ID == (int)MasterOpsCode.Update)
                        {
                            System.Data.DataTable dtManageOrigin = null;
                            // The updated request object is turned into a table named ORIGIN,
                            // which serves as the new image alongside dsOld. ManageLog receives
                            // both sets together with the procedure name sUpdateORIGIN.
                            dtManageOrigin = CUtility.CreateDataTable<Wrench_DataContract.Master.OriginMaster>(oOriginMaster);
                            dtManageOrigin.TableName = "ORIGIN";
                            dsNew.Tables.Add(dtManageOrigin);
                            cProcedures = new List<string>();
                            cProcedures.Add("sUpdateORIGIN");

                            ManageLog(dsNew, dsOld, cProcedures, null);

                            // The change list is read from moBaton.AuditChange after ManageLog has
                            // run, joined with spaces, and stripped of one trailing semicolon. For
                            // example, 'Name changed;' and 'City changed;' become 'Name changed;
                            // City changed'.
                            cAuditChanges = moBaton.AuditChange;
                            auditChanges = String.Join(" ", cAuditChanges);
                            if (auditChanges.EndsWith(";"))
                            {
                                auditChanges = auditChanges.Remove(auditChanges.Length - 1, 1);
                            }
                            // When the joined text is empty, no update entry is logged.
                            if (auditChanges.Length > 0)
                            {
                                LogOperation(Wrench_Shared.CEnumerator.Masters.Operations.eUpdate, (int)(Wrench_Shared.CEnumerator.Masters.Dictionary.Masters.ORIGIN), (int)oOriginMaster.ORIGIN_ID, auditChanges);
                            }
                        }
                        else
                        {
                            if (oOriginMaster.OPERATION_ID == (int)MasterOpsCode.Remove)
                            {
                                // A removal is logged with fixed text, keyed by the removed origin
                                // id.
                                LogOperation(Wrench_Shared.CEnumerator.Masters.Operations.eDelete, (int)(Wrench_Shared.CEnumerator.Masters.Dictionary.Masters.ORIGIN), (int)oOriginMaster.ORIGIN_ID, ("Has been Removed"));
                            }
                            else
                            {
                                if (oOriginMaster.OPERATION_ID == (int)MasterOpsCode.Insert)
                                {
                                    // The creation text joins the type description and the code
                                    // with two spaces. For example, type 'TypeA' and code 'V-57'
                                    // give 'TypeA  V-57 has been Created.'
                                    LogOperation(Wrench_Shared.CEnumerator.Masters.Operations.eCreate, (int)(Wrench_Shared.CEnumerator.Masters.Dictionary.Masters.ORIGIN), (int)oOriginMaster.ORIGIN_ID, (sTypeString + "  " + oOriginMaster.ORIGIN_CODE + " has been Created."));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception becomes a general-exception message carrying e.Message and is not
                // rethrown, so callers learn of it only through the return code and
                // moBaton.Messages.
                sMsgParams = new List<string> { e.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.eMaster, (int)Error.eGeneralException, sMsgParams, 1));
            }
            finally
            {
                //diagnosis code to be added at the end of the entry function

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eEnd);

                // This block runs after every return inside try as well, so the diagnosis end
                // trigger just above pairs with the start trigger on each path before the helpers
                // and collections are released.
                oDiag = null;
                oDBManager = null;
                oTools = null;

                cColValue = null;
                sMsgParams = null;

                oParams = null;
                dsNew = null;
                dsOld = null;
                cProcedures = null;
                cAuditChanges = null;
            }

            // Returns rc as left by the try block, or eRCError if an exception came before success
            // was set.
            return rc;
        }
    }
}
