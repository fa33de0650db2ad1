/*
 * Holds the class constructor, which keeps the caller's CBaton, and two lookups that report
 * through it. GetRegistrationDetailsVendor first checks the caller's AUTHENTICATION_ID and
 * PASSWORD. It looks up the OBJECT_ID in GUEST_USER_AUTHENTICATION that matches both values and
 * the ADAPTER object type. That id becomes the single token of up to four stored SQL templates,
 * chosen by the VENDOR_REGISTRATION_PROPERTIES numbers 2 to 5, and all four run when no number is
 * given. GetVendorRegisterIndexInfo takes a VENDOR_REGISTER_INDEX_ID and runs one template for it.
 * Each method runs its queries in one CDBManager call and sets SUCCESS on moBaton. A failed check
 * records a message, sets -1 and returns null.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_DataContract.Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CVendorManagement
    {
        /// <summary>
        /// The baton is kept in moBaton. Every method in these files writes its messages and
        /// ProcessStatus there, and passes it to its diagnostics, utility and database helpers.
        /// </summary>
        public CVendorManagement(ref CBaton roBaton)
        {
            moBaton = roBaton;
        }

        public DataResponse GetRegistrationDetailsVendor(DataAuthenticationRequest oVendorRegistrationDetailsVendorRequest)
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager = null;
            DataSet oDS = null;
            List<string> loMsgs = null;
            List<string> loParms = null;
            Dictionary<string, string> loSQLSet = null;
            DataResponse oResponse = null;

            string oAuthenticationID = string.Empty;
            string oPassword = string.Empty;
            // This stays -1 unless GetFieldValue writes a value through its ref argument. Any
            // value below 1 is rejected before the queries are built.
            int loGuestUserAuthenticationObjectID = -1;

            List<long> llVendorPropertiesToGet;
            bool isEmpty = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ColdSpot);

                // Both the request and its property list must be present, because the loop below
                // reads objectProperties.Count.
                if (oVendorRegistrationDetailsVendorRequest is null || oVendorRegistrationDetailsVendorRequest.objectProperties is null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDORMANAGEMENT, Convert.ToInt32(CEnumerator.VendorManagementMessage.InvalidRequest)), "", -1, -1, "", 1);
                    moBaton.Messages.ProcessStatus = -1;
                    return oResponse;
                }
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ColdSpot);

                llVendorPropertiesToGet = new List<long>(); //what are we getting?

                // Every matching entry is added, so duplicates are possible. They do no harm,
                // because the selection below only uses Contains. For example, entries 2 and 4
                // produce two queries.
                for (int i = 0; i < oVendorRegistrationDetailsVendorRequest.objectProperties.Count; i++)
                {
                    if (oVendorRegistrationDetailsVendorRequest.objectProperties[i].PROPERTY is String && "VENDOR_REGISTRATION_PROPERTIES".Equals(((String)oVendorRegistrationDetailsVendorRequest.objectProperties[i].PROPERTY).ToUpper()) && oVendorRegistrationDetailsVendorRequest.objectProperties[i].PROPERTY_VALUE is Int64)
                        llVendorPropertiesToGet.Add((Int64)oVendorRegistrationDetailsVendorRequest.objectProperties[i].PROPERTY_VALUE);
                }

                oAuthenticationID = oVendorRegistrationDetailsVendorRequest.AUTHENTICATION_ID;
                oPassword = oVendorRegistrationDetailsVendorRequest.PASSWORD;
                // An empty id or password is rejected here. A null value would throw on .Length
                // instead, and the catch block reports it with the
                // RegistrationDetailsRequestVendorFail message.
                if (oAuthenticationID.Length < 1 || oPassword.Length < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDORMANAGEMENT, Convert.ToInt32(CEnumerator.VendorManagementMessage.InvalidRequest)), "", -1, -1, "", 1);
                    moBaton.Messages.ProcessStatus = -1;
                    return oResponse;
                }

                // The DataSet carries three equality conditions built by MakeParm, and the lookup
                // matches a row only when all three hold. The object type is sent as the integer
                // value of ADAPTER, converted to text.
                oDS = new DataSet();
                CSQLManager.MakeParm(ref oDS, "AUTHENTICATION_ID", CEnumerator.DBManager.DataTypes.VARCHAR, oAuthenticationID, CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref oDS, "PASSWORD", CEnumerator.DBManager.DataTypes.VARCHAR, oPassword, CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref oDS, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, Convert.ToInt32(CEnumerator.AuthenticatedObjectType.ADAPTER).ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                // The code treats a -1 return from GetFieldValue as a failed lookup. A successful
                // call can still leave the id below 1 (for example, at its initial -1), so that
                // case is checked separately below.
                if (-1 == (int)oDBManager.GetFieldValue<int>("GUEST_USER_AUTHENTICATION", "OBJECT_ID", ref loGuestUserAuthenticationObjectID, oDS))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDORMANAGEMENT, Convert.ToInt32(CEnumerator.VendorManagementMessage.InvalidRequest)), "", -1, -1, "", 1);
                    moBaton.Messages.ProcessStatus = -1;
                    return oResponse;
                }

                if (loGuestUserAuthenticationObjectID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDORMANAGEMENT, Convert.ToInt32(CEnumerator.VendorManagementMessage.InvalidRequest)), "", -1, -1, "", 1);
                    moBaton.Messages.ProcessStatus = -1;
                    return oResponse;
                }

                loSQLSet = new Dictionary<string, string>();
                oResponse = new DataResponse();

                // With no numbers requested, isEmpty makes all four blocks below run. Numbers
                // outside 2 to 5, such as {1}, leave isEmpty false and add no query, so GetData
                // receives an empty dictionary.
                if (llVendorPropertiesToGet is null || llVendorPropertiesToGet.Count < 1) isEmpty = true;

                // Each block adds one keyed query. For example, a request for {3} runs only
                // VENDOR_REGISTRATION_ATTACHMENT, while {2, 5} runs the properties query and the
                // template-property LOV query.
                if (llVendorPropertiesToGet.Contains(2) || isEmpty)
                {
                    // Each block builds its own token list, whose only token is the authenticated
                    // object id.
                    loParms = new List<string>();
                    loParms.Add(loGuestUserAuthenticationObjectID.ToString());
                    loSQLSet.Add("VENDOR_REGISTRATION_PROPERTIES", CSQLManager.GetSQL(CEnumerator.Modules.VENDORMANAGEMENT, Convert.ToInt32(CEnumerator.VendorManagementSQL.GetVendorRegisterProperties), loParms));
                }
                if (llVendorPropertiesToGet.Contains(3) || isEmpty)
                {
                    loParms = new List<string>();
                    loParms.Add(loGuestUserAuthenticationObjectID.ToString());
                    loSQLSet.Add("VENDOR_REGISTRATION_ATTACHMENT", CSQLManager.GetSQL(CEnumerator.Modules.VENDORMANAGEMENT, Convert.ToInt32(CEnumerator.VendorManagementSQL.GetVendorRegisterAttachment), loParms));
                }
                if (llVendorPropertiesToGet.Contains(4) || isEmpty)
                {
                    loParms = new List<string>();
                    loParms.Add(loGuestUserAuthenticationObjectID.ToString());
                    loSQLSet.Add("VENDOR_REGISRATION_TEMPLATE_PROPERTIES", CSQLManager.GetSQL(CEnumerator.Modules.VENDORMANAGEMENT, Convert.ToInt32(CEnumerator.VendorManagementSQL.GetVendorRegisTemplateProperties), loParms));
                }
                if (llVendorPropertiesToGet.Contains(5) || isEmpty)
                {
                    loParms = new List<string>();
                    loParms.Add(loGuestUserAuthenticationObjectID.ToString());
                    loSQLSet.Add("VENDOR_REGISTRATION_TEMPLATE_PROPERTY_LOV", CSQLManager.GetSQL(CEnumerator.Modules.VENDORMANAGEMENT, Convert.ToInt32(CEnumerator.VendorManagementSQL.GetVendorRegisTemplatePropertiesLOV), loParms));
                }

                // The CDBManager that did the authentication lookup also runs every selected
                // query, in one call.
                oResponse = oDBManager.GetData(loSQLSet, false, null);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.MessageStatus.SUCCESS;
            }
            catch (Exception ex)
            {
                // The exception text is the replacement token for the
                // RegistrationDetailsRequestVendorFail message.
                loMsgs = new List<string>();
                loMsgs.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDORMANAGEMENT, Convert.ToInt32(CEnumerator.VendorManagementMessage.RegistrationDetailsRequestVendorFail), loMsgs), "", -1, -1, "", 1);
                moBaton.Messages.ProcessStatus = -1;
            }
            finally
            {
                // The HotSpot diagnosis closes the ColdSpot diagnosis made at entry, and runs on
                // every exit path.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.HotSpot);
                oDiagnostics = null;
                oDBManager = null;
                loMsgs = null;
                loParms = null;
                loSQLSet = null;
            }
            return oResponse;
        }

        /// <summary>
        /// Returns the information for one vendor register index entry. The id comes from the last
        /// VENDOR_REGISTER_INDEX_ID property whose value is boxed as Int64. A missing or
        /// non-positive id returns null with the InvalidRequest message and status -1.
        /// </summary>
        public DataResponse GetVendorRegisterIndexInfo(DataRequest oVendorRegisterIndexRequest)
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            List<string> loMsgs = null;
            List<string> loParms = null;
            Dictionary<string, string> loSQLSet = null;
            DataResponse oResponse = null;

            long lnVendorRegisterIndexObjectId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ColdSpot);

                if (oVendorRegisterIndexRequest is null || oVendorRegisterIndexRequest.objectProperties is null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDORMANAGEMENT, Convert.ToInt32(CEnumerator.VendorManagementMessage.InvalidRequest)), "", -1, -1, "", 1);
                    moBaton.Messages.ProcessStatus = -1;
                    return oResponse;
                }

                for (int i = 0; i < oVendorRegisterIndexRequest.objectProperties.Count; i++)
                {
                    if (oVendorRegisterIndexRequest.objectProperties[i].PROPERTY is String && "VENDOR_REGISTER_INDEX_ID".Equals(((String)oVendorRegisterIndexRequest.objectProperties[i].PROPERTY).ToUpper()) && oVendorRegisterIndexRequest.objectProperties[i].PROPERTY_VALUE is Int64)
                        lnVendorRegisterIndexObjectId = (Int64)oVendorRegisterIndexRequest.objectProperties[i].PROPERTY_VALUE;
                }

                // The -1 default means a missing property fails here, the same way as an explicit
                // 0 or a negative id.
                if (lnVendorRegisterIndexObjectId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDORMANAGEMENT, Convert.ToInt32(CEnumerator.VendorManagementMessage.InvalidRequest)), "", -1, -1, "", 1);
                    moBaton.Messages.ProcessStatus = -1;
                    return oResponse;
                }
                loSQLSet = new Dictionary<string, string>();

                // This CDBManager is created only after validation, so invalid requests never
                // build SQL.
                Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                oResponse = new DataResponse();

                loParms = new List<string>();
                loParms.Add(lnVendorRegisterIndexObjectId.ToString());
                loSQLSet.Add("VENDOR_REGISTER_INDEX_INFO", CSQLManager.GetSQL(CEnumerator.Modules.VENDORMANAGEMENT, Convert.ToInt32(CEnumerator.VendorManagementSQL.GetVendorRegisterIndexInfo), loParms));

                // The result has a single keyed query, VENDOR_REGISTER_INDEX_INFO, whose only
                // token is the index id.
                oResponse = oDBManager.GetData(loSQLSet, false, null);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.MessageStatus.SUCCESS;
            }
            catch (Exception ex)
            {
                // Failures here are reported with the same message id as
                // GetRegistrationDetailsVendor, and the exception text is the token.
                loMsgs = new List<string>();
                loMsgs.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDORMANAGEMENT, Convert.ToInt32(CEnumerator.VendorManagementMessage.RegistrationDetailsRequestVendorFail), loMsgs), "", -1, -1, "", 1);
                moBaton.Messages.ProcessStatus = -1;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.HotSpot);
                oDiagnostics = null;
                loMsgs = null;
                loParms = null;
                loSQLSet = null;
            }
            return oResponse;
        }
    }
}
