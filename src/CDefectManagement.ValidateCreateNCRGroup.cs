/*
 * Checks a request to create an NCR group before it is saved, and returns NoError only when every
 * check passes. It first checks that the order exists and that the caller may create the requested
 * NCR type. It then rejects a group name already used for that order and type. Optional header
 * fields and user lists are looked up one by one, and their errors are gathered so several can be
 * reported in one pass. Every failure adds a message to the shared moBaton, except a denied
 * security check or an invalid user, where this method adds none of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web;


using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;

using Wrench_DataContract.DefectManagement;

namespace PelvaNix
{
    public partial class CDefectManagement
    {

        public CEnumerator.ReturnCode ValidateCreateNCRGroup(NCRGroup oCreateNCRGroup)
        {
            // Starting at GenericError means each early return and the catch path report failure
            // without setting rc again; only the last step can change it to NoError.
            CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.GenericError;

            // The diagnostics object logs entry here and exit in the finally block, so both are
            // logged on every path, early returns included.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager DB = null;
            string lsSQLError = string.Empty;
            List<string> loReplacements = null;
            CUtility oUtil = new CUtility(ref moBaton);
            DataSetMapper oMapper = new DataSetMapper();

            // A new DataSet is built before each lookup, so parameters from one query never carry
            // over into the next filter.
            DataSet poData = null;

            try
            {

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BIZ_Entry);
                DB = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);

                // isTempRowRequested records whether any optional header field or user list was
                // supplied, and isSaveOK records whether any of those gathered checks failed.
                bool isTempRowRequested = false;
                bool isSaveOK = true;

                // A null request stops here with message 2; the finally block still runs because
                // the return is inside the try.
                if (oCreateNCRGroup == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError);
                    return rc;
                }

                poData = new DataSet();
                // ORDER_ID.Value throws when the order id is missing, and the catch below turns
                // that exception into message 1.
                CSQLManager.MakeParm(ref poData, "ORDER_ID", CEnumerator.DBManager.DataTypes.gci_Number, oCreateNCRGroup.nCRGroupHeader.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.gci_IsEqual);
                // A row count of zero or less means the order was not found, which is a hard stop
                // with no further checks.
                if (DB.GetRowCount("ORDER_MASTER", "ORDER_ID", poData) <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDER, 11, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError);
                    return rc;
                }

                // Only types 1 and 2 get a security check: 1 against NCR_SAFETY and 2 against
                // NCR_QUALITY. Any other value goes on to the enum check below.
                if (oCreateNCRGroup.nCRGroupHeader.NCR_TYPE_ID.HasValue)
                {
                    if (oCreateNCRGroup.nCRGroupHeader.NCR_TYPE_ID == 1)
                    {
                        CSecurity oSecurity = new CSecurity(ref moBaton);
                        // A denied check returns GenericError without adding a message in this
                        // method.
                        if (oSecurity.CheckSecurity(CEnumerator.Objects.NCR_SAFETY, oCreateNCRGroup.nCRGroupHeader.ORDER_ID.Value, CEnumerator.NCRSafety.Security.NEW, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allowed)						
						{
							return rc;
						}
                    }
                    if (oCreateNCRGroup.nCRGroupHeader.NCR_TYPE_ID == 2)
                    {
                        CSecurity oSecurity = new CSecurity(ref moBaton);
                        if (oSecurity.CheckSecurity(CEnumerator.Objects.NCR_QUALITY, oCreateNCRGroup.nCRGroupHeader.ORDER_ID.Value, CEnumerator.NCRQuality.Security.NEW, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allowed)
                        {
                            return rc;
                        }
                    }
                }

                // Runs after the security checks. An id with no member in NCRType adds message 77
                // but does not stop, so the later checks still report their own errors.
                if (oCreateNCRGroup.nCRGroupHeader.NCR_TYPE_ID.HasValue && !Enum.IsDefined(typeof(CEnumerator.NonConformanceList.NCRType), oCreateNCRGroup.nCRGroupHeader.NCR_TYPE_ID))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, 77, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError);
                    isSaveOK = false;
                }

                // Checks for a duplicate: an existing group header with the same name on the same
                // order. When NCR_TYPE_ID is absent, the type filter is left out, so a match of
                // any type counts.
                poData = new DataSet();
                CSQLManager.MakeParm(ref poData, "GROUP_NAME", CEnumerator.DBManager.DataTypes.gci_String, oCreateNCRGroup.nCRGroupHeader.GROUP_NAME.ToString(), CEnumerator.DBManager.DBOperators.gci_IsEqual);
                CSQLManager.MakeParm(ref poData, "ORDER_ID", CEnumerator.DBManager.DataTypes.gci_Number, oCreateNCRGroup.nCRGroupHeader.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.gci_IsEqual);
                if (oCreateNCRGroup.nCRGroupHeader.NCR_TYPE_ID.HasValue)
                    CSQLManager.MakeParm(ref poData, "NCR_TYPE_ID", CEnumerator.DBManager.DataTypes.gci_Number, oCreateNCRGroup.nCRGroupHeader.NCR_TYPE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.gci_IsEqual);
                // A duplicate name returns at once, before any optional field is checked.
                if (DB.GetRowCount("NCR_GROUP_HDR", "NCR_GROUP_ID", poData) > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, 11, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError);
                    return rc;
                }
                
                // From here on, each supplied optional field sets isTempRowRequested and, if it is
                // invalid, clears isSaveOK instead of returning.
                if (oCreateNCRGroup.nCRGroupHeader.ORIGIN_ID != null)
                {
                    isTempRowRequested = true;

                    poData = new DataSet();
                    CSQLManager.MakeParm(ref poData, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.gci_Number, oCreateNCRGroup.nCRGroupHeader.ORIGIN_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.gci_IsEqual);
                    if (DB.GetRowCount("ORIGIN", "ORIGIN_ID", poData) <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, 14, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError);
                        isSaveOK = false;

                    }
                }

                // The area must exist under this same order, so both ORD_AREA_ID and ORDER_ID are
                // part of the filter.
                if (oCreateNCRGroup.nCRGroupHeader.ORD_AREA_ID != null)
                {
                    isTempRowRequested = true;

                    poData = new DataSet();
                    CSQLManager.MakeParm(ref poData, "ORD_AREA_ID", CEnumerator.DBManager.DataTypes.gci_Number, oCreateNCRGroup.nCRGroupHeader.ORD_AREA_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.gci_IsEqual);
                    CSQLManager.MakeParm(ref poData, "ORDER_ID", CEnumerator.DBManager.DataTypes.gci_Number, oCreateNCRGroup.nCRGroupHeader.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.gci_IsEqual);
                    if (DB.GetRowCount("ORDER_AREA", "ORD_AREA_ID", poData) <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, 15, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError);
                        isSaveOK = false;
                    }
                }

                if (oCreateNCRGroup.nCRGroupHeader.APPROVER != null)
                {
                    isTempRowRequested = true;

                    if (!oUtil.IsValidUser(oCreateNCRGroup.nCRGroupHeader.APPROVER.Value))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, 21, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError);
                        isSaveOK = false;
                    }
                }

                // int.MinValue is treated the same as null, meaning no specialisation was given,
                // so neither case is looked up.
                if (oCreateNCRGroup.nCRGroupHeader.SPECIALISATION_ID != null && oCreateNCRGroup.nCRGroupHeader.SPECIALISATION_ID != int.MinValue)
                {
                    isTempRowRequested = true;

                    poData = new DataSet();
                    CSQLManager.MakeParm(ref poData, "SPECIALISATION_ID", CEnumerator.DBManager.DataTypes.gci_Number, oCreateNCRGroup.nCRGroupHeader.SPECIALISATION_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.gci_IsEqual);
                    if (DB.GetRowCount("SPECIALISATION_MASTER", "SPECIALISATION_ID", poData) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, 123, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError);
                        isSaveOK = false;
                    }
                }

                // The vendor id is looked up as an ORIGIN_ID in the ORIGIN table, with the same
                // int.MinValue treatment as specialisation.
                if (oCreateNCRGroup.nCRGroupHeader.VENDOR_ID != null && oCreateNCRGroup.nCRGroupHeader.VENDOR_ID != int.MinValue)
                {
                    isTempRowRequested = true;

                    poData = new DataSet();
                    CSQLManager.MakeParm(ref poData, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.gci_Number, oCreateNCRGroup.nCRGroupHeader.VENDOR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.gci_IsEqual);
                    if (DB.GetRowCount("ORIGIN", "ORIGIN_ID", poData) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, 124, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError);
                        isSaveOK = false;
                    }
                }

                // An empty list counts as not supplied, the same as null.
                if (oCreateNCRGroup.nCRGroupResolveUsers != null && oCreateNCRGroup.nCRGroupResolveUsers.Count > 0)
                {
                    isTempRowRequested = true;

                    // More than one resolve user adds message 121, but the loop still checks each
                    // user.
                    if (oCreateNCRGroup.nCRGroupResolveUsers.Count > 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, 121, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError);
                        isSaveOK = false;
                    }

                    for (int i = 0; i < oCreateNCRGroup.nCRGroupResolveUsers.Count; i++)
                    {
                        // Entries with a null USER_ID are not checked here, though they still
                        // count in the duplicate test below.
                        if (oCreateNCRGroup.nCRGroupResolveUsers[i].USER_ID != null)
                        {
                            if (!oUtil.IsValidUser(oCreateNCRGroup.nCRGroupResolveUsers[i].USER_ID.Value))
                            {
                                // An invalid user clears isSaveOK without adding a message in this
                                // method.
                                isSaveOK = false;
                            }
                        }
                    }

                    // Compares the list size with the number of distinct USER_ID values, nulls
                    // included. For example, ids [5, 5] give 2 against 1, and [null, null] also
                    // give 2 against 1, so both add message 26.
                    if(oCreateNCRGroup.nCRGroupResolveUsers.Count != oCreateNCRGroup.nCRGroupResolveUsers.Select(x => x.USER_ID).Distinct().Count())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, 26, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError);
                        isSaveOK = false;
                    }
                
                }

                // Notification users follow the same rules as resolve users, but with no limit on
                // how many; a duplicate adds message 27.
                if (oCreateNCRGroup.nCRGroupNotificationUsers != null && oCreateNCRGroup.nCRGroupNotificationUsers.Count > 0)
                {
                    isTempRowRequested = true;

                    for (int i = 0; i < oCreateNCRGroup.nCRGroupNotificationUsers.Count; i++)
                    {
                        if (oCreateNCRGroup.nCRGroupNotificationUsers[i].USER_ID != null)
                        {
                            if (!oUtil.IsValidUser(oCreateNCRGroup.nCRGroupNotificationUsers[i].USER_ID.Value))
                            {
                                isSaveOK = false;
                            }
                        }
                    }

                    if (oCreateNCRGroup.nCRGroupNotificationUsers.Count != oCreateNCRGroup.nCRGroupNotificationUsers.Select(x => x.USER_ID).Distinct().Count())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, 27, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError);
                        isSaveOK = false;
                    }
                }

                // Closure users follow the same rules; a duplicate adds message 28.
                if (oCreateNCRGroup.nCRGroupClosureUsers != null && oCreateNCRGroup.nCRGroupClosureUsers.Count > 0)
                {
                    isTempRowRequested = true;

                    for (int i = 0; i < oCreateNCRGroup.nCRGroupClosureUsers.Count; i++)
                    {
                        if (oCreateNCRGroup.nCRGroupClosureUsers[i].USER_ID != null)
                        {
                            if (!oUtil.IsValidUser(oCreateNCRGroup.nCRGroupClosureUsers[i].USER_ID.Value))
                            {
                                isSaveOK = false;
                            }
                        }
                    }

                    if (oCreateNCRGroup.nCRGroupClosureUsers.Count != oCreateNCRGroup.nCRGroupClosureUsers.Select(x => x.USER_ID).Distinct().Count())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, 28, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError);
                        isSaveOK = false;
                    }
                }

                // A request with no optional field and no user list adds message 35 and returns,
                // even if earlier gathered checks already failed.
                if (isTempRowRequested == false)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, 35, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError);
                    return rc;
                }

                // Any gathered failure leaves rc at GenericError, while the messages added above
                // stay in moBaton for the caller.
                if (isSaveOK == true)
                {
                    rc = CEnumerator.ReturnCode.NoError;
                }

            }
            catch (Exception oException)
            {
                // The exception text is passed as the replacement value for message 1. rc keeps
                // its value from the try block, which is always GenericError when control gets
                // here, so any exception reports failure.
                loReplacements = new List<string>();
                loReplacements.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, 1, loReplacements, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError);
            }
            finally
            {

                // Logs the exit for every path, including early returns and caught exceptions, and
                // then releases the local helpers.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BIZ_Exit);
                oDiagnostics = null;
                DB = null;

                loReplacements = null;
                oUtil = null;


            }
            // Gives GenericError on any failure and NoError only when every check passed.
            return rc;
        }
    }
}
