/*
 * Decides whether a login may act on a tender, a bill of quantities or an order specialisation,
 * and returns a CEnumerator.SecurityAccess value in which EXCLUDE means refusal. Each check first
 * resolves the given id to its parent record through single-field database lookups. It then asks
 * GetSecurityAccess or CheckProjectObjectSecurity for the matching permission.
 * CheckBOQObjectSecurity climbs from a BOQ item or header to its specialisation and hands off to
 * CheckSpecialisationObjectSecurity. CheckTenderObjectSecurity resolves the order and checks at
 * project level through the order's genealogy key. Denials and lookup failures add a message to
 * moBaton.Messages, which all three methods share.
 */
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CSecurity
    {    
        /// <summary>
        /// Checks access to an order specialisation. It first tests consultant-admin permission on
        /// the owning order, then tests permissions at ORDER level keyed by the specialisation id.
        /// Two requested types are first tried through other permissions: VALUE_ADDED_ADJUSTMENTS
        /// passes with BILL_OF_QUANTITY or ALLOWANCES, and INCIDENTAL_WORKS passes with REPORTS. A
        /// failed ORDER_ID lookup returns EXCLUDE with INVALID_FILTER_CRITERIA.
        /// </summary>
        private CEnumerator.SecurityAccess CheckSpecialisationObjectSecurity(int iObjectId, CEnumerator.Specialisation.Security eSecurityType, string sLoginName)
        {
            CDiagnostics oDiagnosis;
            CDBManager oDBManager;
            DataSet oDataSet = null;
            // Returned at the end only when the last GetSecurityAccess result is none of INCLUDE,
            // EXCLUDE or DOES_NOT_EXIST.
            CEnumerator.SecurityAccess eTempAccess = CEnumerator.SecurityAccess.DOES_NOT_EXIST;
            List<string> oParameters;
            // Stays -1 until the lookup below fills it by ref with the specialisation's ORDER_ID.
            int iOrderId = -1;
            string sErrorList;
            string sSQLQuery = string.Empty;
            int iTempMsgCount = 0;

            // Created before the try so that it is definitely assigned when the finally block uses
            // it.
            oDiagnosis = new CDiagnostics(ref moBaton);


            try
            {
                //Diagnostics
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                //Validation
                if ((iObjectId < 1 || sLoginName.Trim().Length == 0))
                {
                    // An id below 1 or a blank login is thrown as a caller error, not turned into
                    // EXCLUDE. sLoginName must not be null, since Trim is called on it.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, (int)CEnumerator.CommonMsg.INSUFFICIENT_PARAMETERS));
                }

                //Variable initialisations                
                oDBManager = new CDBManager(ref moBaton);
                oDataSet = new DataSet();

                //Check for hybrid consultant security                
                CSQLManager.MakeParm(ref oDataSet, "ORDER_SPECIALISATION_ID", CEnumerator.DBManager.DataTypes.INTEGER, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // Filters ORDER_SPECIALISATION on ORDER_SPECIALISATION_ID = iObjectId and reads
                // ORDER_ID into iOrderId. A -1 return is treated as no matching row.
                if ((int)oDBManager.GetFieldValue<int>("ORDER_SPECIALISATION", "ORDER_ID", ref iOrderId, oDataSet) == -1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.BizLogicMsg.INVALID_FILTER_CRITERIA), "");
                    eTempAccess = CEnumerator.SecurityAccess.EXCLUDE;
                    return eTempAccess;
                }
                CTools oTools;
                oTools = new CTools(ref moBaton);
                // The count is saved so that a message CheckProjectObjectSecurity adds on refusal
                // can be taken back. A consultant-admin miss is not a final denial here, because
                // the ORDER-level checks below still run.
                iTempMsgCount = moBaton.Messages.Count;
                eTempAccess = CheckProjectObjectSecurity(iOrderId, CEnumerator.Project.Security.CONSULTANT_ADMIN, sLoginName);
                if (moBaton.Messages.Count > iTempMsgCount)
                {
                    // Removes the entry at the saved index, which is the first one the call added.
                    // For example, with 3 messages before the call and 4 after, index 3 is
                    // removed. Any further messages the call added remain.
                    moBaton.Messages.RemoveAt(iTempMsgCount);
                }

                // Consultant-admin access on the owning order grants every specialisation security
                // type without the checks below.
                if (eTempAccess == CEnumerator.SecurityAccess.INCLUDE)
                {
                    return eTempAccess;
                }

                // Each GetSecurityAccess call receives sSQLQuery by ref. Its final content becomes
                // the parameter of the SPEC_NOT_ALLOWED_ERROR message further down.
                if (eSecurityType == CEnumerator.Specialisation.Security.VALUE_ADDED_ADJUSTMENTS)
                {
                    //Check for BOQ Type Access
                    eTempAccess = GetSecurityAccess(CEnumerator.SecurityLevel.ORDER, CEnumerator.Specialisation.Security.BILL_OF_QUANTITY, sLoginName, ref sSQLQuery, iObjectId, 0);
                    if (eTempAccess == CEnumerator.SecurityAccess.INCLUDE)
                    {
                        return eTempAccess;
                    }
                    //Check for BOQ Specialisation Access
                    eTempAccess = GetSecurityAccess(CEnumerator.SecurityLevel.ORDER, CEnumerator.Specialisation.Security.ALLOWANCES, sLoginName, ref sSQLQuery, iObjectId, 0);
                    if (eTempAccess == CEnumerator.SecurityAccess.INCLUDE)
                    {
                        return eTempAccess;
                    }
                    //No access
                    if (eTempAccess == CEnumerator.SecurityAccess.EXCLUDE || eTempAccess == CEnumerator.SecurityAccess.DOES_NOT_EXIST)
                    {
                        // Both BILL_OF_QUANTITY and ALLOWANCES failed, so the caller gets EXCLUDE
                        // with the BQA message and the default check is skipped. If ALLOWANCES
                        // returned any other value, this branch is not taken and the default check
                        // runs for VALUE_ADDED_ADJUSTMENTS itself.
                        eTempAccess = CEnumerator.SecurityAccess.EXCLUDE;
                        oParameters = new List<string>
                        {
                            sSQLQuery,
                        };
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, (int)CEnumerator.CommonMsg.BQA_ID_NOT_ALLOWED_ERROR), "");
                        return eTempAccess;
                    }
                }

                // INCIDENTAL_WORKS is granted by REPORTS access. A refusal returns EXCLUDE with
                // its own message instead of the generic specialisation message.
                if (eSecurityType == CEnumerator.Specialisation.Security.INCIDENTAL_WORKS)
                {
                    //Check for BOQ Type Access
                    eTempAccess = GetSecurityAccess(CEnumerator.SecurityLevel.ORDER, CEnumerator.Specialisation.Security.REPORTS, sLoginName, ref sSQLQuery, iObjectId, 0);
                    if (eTempAccess == CEnumerator.SecurityAccess.INCLUDE)
                    {
                        return eTempAccess;
                    }
                    //No access
                    if (eTempAccess == CEnumerator.SecurityAccess.EXCLUDE || eTempAccess == CEnumerator.SecurityAccess.DOES_NOT_EXIST)
                    {
                        eTempAccess = CEnumerator.SecurityAccess.EXCLUDE;
                        oParameters = new List<string>
                        {
                            sSQLQuery,
                        };
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, (int)CEnumerator.CommonMsg.INCIDENTAL_WORKS_NOT_ALLOWED_ERROR), "");
                        return eTempAccess;
                    }
                }
                //Default access
                eTempAccess = GetSecurityAccess(CEnumerator.SecurityLevel.ORDER, eSecurityType, sLoginName, ref sSQLQuery, iObjectId, 0);
                // Every other type is checked here under its own permission at ORDER level, keyed
                // by the specialisation id. The two types above also reach this check when their
                // branch falls through.
                if (eTempAccess == CEnumerator.SecurityAccess.INCLUDE)
                {
                    return eTempAccess;
                }
                if (eTempAccess == CEnumerator.SecurityAccess.EXCLUDE || eTempAccess == CEnumerator.SecurityAccess.DOES_NOT_EXIST)
                {
                    oParameters = new List<string>
                    {
                        sSQLQuery,
                    };
                    // Unlike the two branches above, this message carries sSQLQuery as its
                    // parameter.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, (int)CEnumerator.CommonMsg.SPEC_NOT_ALLOWED_ERROR, oParameters), "");
                    return CEnumerator.SecurityAccess.EXCLUDE;
                }
            }
            finally
            {
                //Diagnostics
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);

                // Finish is logged on every exit, including early returns and exceptions. The
                // nulling only drops local references.
                oDiagnosis = null;
                oDBManager = null;
                oDataSet = null;
                oParameters = null;
            }
            // Reached only when GetSecurityAccess returns a value other than INCLUDE, EXCLUDE or
            // DOES_NOT_EXIST, and that value is passed back unchanged.
            return eTempAccess;
        }

        /// <summary>
        /// Checks access to a BOQ item or BOQ header. It finds the BOQ_HDR's
        /// ORDER_SPECIALISATION_ID and runs CheckSpecialisationObjectSecurity with the matching
        /// specialisation security type. eObject says what iObjectId is: a BOQ_ITEM id is first
        /// converted to its BOQ_ID, while a BOQ_HDR id is used as the BOQ_ID directly.
        /// </summary>
        private CEnumerator.SecurityAccess CheckBOQObjectSecurity(int iObjectId, CEnumerator.BillOfQuantity.Security eSecurityType, string sLoginName, CEnumerator.Objects eObject)
        {
            CDiagnostics oDiagnosis;
            CDBManager oDBManager;
            DataSet oDataSet = null;
            CEnumerator.SecurityAccess eTempAccess = CEnumerator.SecurityAccess.DOES_NOT_EXIST;
            // In this method it holds a BOQ_ID, the key of BOQ_HDR.
            int iOrderId = -1;
            int iSpecialisationId = -1;
            string sSQLQuery = string.Empty;
            string sErrorList = string.Empty;
            // Kept when eSecurityType matches none of the mapped values below.
            CEnumerator.Specialisation.Security eSpecialisationSecurityType = CEnumerator.Specialisation.Security.EDIT_REDUCTION;
            

            oDiagnosis = new CDiagnostics(ref moBaton);


            try
            {
                //Diagnostics
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                //Validation
                if ((iObjectId < 1 || sLoginName.Trim().Length == 0))
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, (int)CEnumerator.CommonMsg.INSUFFICIENT_PARAMETERS));
                }

                //Variable initialisations                
                oDBManager = new CDBManager(ref moBaton);
                oDataSet = new DataSet();

                //compute specialisation id
                if (eObject == CEnumerator.Objects.BOQ_ITEM)
                {
                    CSQLManager.MakeParm(ref oDataSet, "BOQ_ITEM_ID", CEnumerator.DBManager.DataTypes.INTEGER, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    if ((int)oDBManager.GetFieldValue<int>("BOQ_ITEM_DTL", "BOQ_ID", ref iOrderId, oDataSet) == -1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.BizLogicMsg.INVALID_FILTER_CRITERIA), "");
                        eTempAccess = CEnumerator.SecurityAccess.EXCLUDE;
                        return eTempAccess;
                    }
                }
                else if (eObject == CEnumerator.Objects.BOQ_HDR)
                {
                    // For any eObject other than BOQ_ITEM or BOQ_HDR, iOrderId stays -1 and the
                    // BOQ_HDR lookup below filters on BOQ_ID = -1.
                    iOrderId = iObjectId;
                }

                // A fresh DataSet keeps the BOQ_ITEM_ID filter added above out of this BOQ_HDR
                // query.
                oDataSet = new DataSet();
                CSQLManager.MakeParm(ref oDataSet, "BOQ_ID", CEnumerator.DBManager.DataTypes.INTEGER, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // Reads the header's ORDER_SPECIALISATION_ID. A -1 return means no header matched,
                // so access is refused with INVALID_FILTER_CRITERIA.
                if ((int)oDBManager.GetFieldValue<int>("BOQ_HDR", "ORDER_SPECIALISATION_ID", ref iSpecialisationId, oDataSet) == -1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.BizLogicMsg.INVALID_FILTER_CRITERIA), "");
                    eTempAccess = CEnumerator.SecurityAccess.EXCLUDE;
                    return eTempAccess;
                }

                //Compute Specialisation Security Type                
                if (eSecurityType == CEnumerator.BillOfQuantity.Security.BOQ_UPDATE)
                {
                    // Each BOQ security value maps to the specialisation value of the same name,
                    // except BOQ_UPDATE, which maps to BILL_OF_QUANTITY.
                    eSpecialisationSecurityType = CEnumerator.Specialisation.Security.BILL_OF_QUANTITY;
                }

                else if (eSecurityType == CEnumerator.BillOfQuantity.Security.VALUE_ADDED_ADJUSTMENTS)
                {
                    eSpecialisationSecurityType = CEnumerator.Specialisation.Security.VALUE_ADDED_ADJUSTMENTS;
                }

                else if (eSecurityType == CEnumerator.BillOfQuantity.Security.REPORTS)
                {
                    eSpecialisationSecurityType = CEnumerator.Specialisation.Security.REPORTS;
                }

                else if (eSecurityType == CEnumerator.BillOfQuantity.Security.ALLOWANCES)
                {
                    eSpecialisationSecurityType = CEnumerator.Specialisation.Security.ALLOWANCES;
                }

                else if (eSecurityType == CEnumerator.BillOfQuantity.Security.EDIT_REDUCTION)
                {
                    eSpecialisationSecurityType = CEnumerator.Specialisation.Security.EDIT_REDUCTION;
                }
                else if (eSecurityType == CEnumerator.BillOfQuantity.Security.INCIDENTAL_WORKS)
                {
                    eSpecialisationSecurityType = CEnumerator.Specialisation.Security.INCIDENTAL_WORKS;
                }
                // The specialisation check may add its own denial message to moBaton.Messages.
                // This method adds none of its own for that outcome.
                eTempAccess = CheckSpecialisationObjectSecurity(iSpecialisationId, eSpecialisationSecurityType, sLoginName);
                if (eTempAccess == CEnumerator.SecurityAccess.EXCLUDE || eTempAccess == CEnumerator.SecurityAccess.DOES_NOT_EXIST)
                {
                    // DOES_NOT_EXIST is reported to callers as EXCLUDE, while INCLUDE and any
                    // other value pass through.
                    eTempAccess = CEnumerator.SecurityAccess.EXCLUDE;
                }

            }
            finally
            {
                //Diagnostics
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);

                oDiagnosis = null;
                oDBManager = null;
                oDataSet = null;
            }
            return eTempAccess;
        }

        /// <summary>
        /// Public entry for tender actions. It maps the tender action to a project permission and
        /// checks that permission at PROJECT level against the owning order's genealogy key. Before
        /// that, it confirms the login is listed in ORDER_RESOURCES for the order. For
        /// TENDER_ACTIONS, iObjectID is taken as the order id, and for every other action it is a
        /// TENDER_ID. Tender lookup failures throw INVALID_TENDER instead of returning EXCLUDE.
        /// </summary>
        public CEnumerator.SecurityAccess CheckTenderObjectSecurity(int iObjectID, CEnumerator.Tender.Security eSecurityType, string sLoginName)
        {
            CDiagnostics oDiagnosis;
            CDBManager oDBManager;
            // Starts as EXCLUDE so that the ORDER_RESOURCES early return refuses without a further
            // assignment.
            CEnumerator.SecurityAccess eTempAccess = CEnumerator.SecurityAccess.EXCLUDE;
            DataSet oDataSet = null;
            string sSQLQuery = string.Empty;
            string sErrorList = string.Empty;
            int iOrderId = -1;
            int iCreatedBy = -1;
            CEnumerator.Project.Security eProjectSecurityType = CEnumerator.Project.Security.TENDERER;
            int iGenoKey = -1;


            oDiagnosis = new CDiagnostics(ref moBaton);

            try
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);

                //Validation
                if ((iObjectID < 1 || sLoginName.Trim().Length == 0))
                {
                    // Validation runs after CDBManager is created. An id below 1 or a blank login
                    // throws.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, (int)CEnumerator.CommonMsg.INSUFFICIENT_PARAMETERS));
                }

                //Variable initialisations
                if (eSecurityType == CEnumerator.Tender.Security.TENDER_ACTIONS)
                {
                    iOrderId = iObjectID;
                }
                else
                {
                   oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "TENDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, iObjectID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    // Resolves the tender's ORDER_ID. A -1 result means the tender id matched
                    // nothing.
                    if ((int)oDBManager.GetFieldValue<int>("TENDER_DTL", "ORDER_ID", ref iOrderId, oDataSet) == -1)
                    {
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.TENDERING, (int)CEnumerator.TenderingMsg.INVALID_TENDER));
                    }
                }

                // A new DataSet keeps the TENDER_ID filter out of the ORDER_RESOURCES query, which
                // filters on ORDER_ID and LOGIN_NAME together.
                oDataSet = new DataSet();
                CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDataSet, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, sLoginName, CEnumerator.DBManager.DBOperators.EqualTo);
                // The login must appear as a resource of the order before any permission is looked
                // up. This also applies to the creator shortcut below.
                if (oDBManager.GetRowCount("ORDER_RESOURCES", "LOGIN_NAME", oDataSet) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, (int)CEnumerator.CommonMsg.NO_SPEC_MATCH), "");
                    return eTempAccess;
                }

                // Actions not listed keep the TENDERER default from the declaration.
                switch (eSecurityType) 
                {
                    case CEnumerator.Tender.Security.TENDER_ACTIONS:
                        eProjectSecurityType = CEnumerator.Project.Security.TENDERER;
                        break;
                    case CEnumerator.Tender.Security.TENDER_ACTIONS_PUBLISHER:
                        eProjectSecurityType = CEnumerator.Project.Security.TENDERING_INITIATE_TENDER;
                        break;
                    case CEnumerator.Tender.Security.TENDER_ACTIONS_REOPEN:
                        eProjectSecurityType = CEnumerator.Project.Security.TENDERING_REOPEN_CLOSED_TENDER;
                        break;
                    case CEnumerator.Tender.Security.TENDER_ACTIONS_AWARD:
                        eProjectSecurityType = CEnumerator.Project.Security.TENDERING_ACCEPT_TENDERER;
                        break;
                    case CEnumerator.Tender.Security.TENDER_ACTIONS_ROLLBACK:
                        eProjectSecurityType = CEnumerator.Project.Security.TENDERING_ROLLBACK_STATUS;
                        break;
                    case CEnumerator.Tender.Security.TENDER_ACTIONS_QUALIFICATION:
                        eProjectSecurityType = CEnumerator.Project.Security.TENDERING_PROCEED_QUALIFICATION;
                        break;
                    case CEnumerator.Tender.Security.TENDER_ACTIONS_REJECT:
                        eProjectSecurityType = CEnumerator.Project.Security.TENDERING_CANCEL_TENDER;
                        break;
                }
                //check if creator of tender then grant access
                if (eSecurityType == CEnumerator.Tender.Security.TENDER_ACTIONS_REOPEN)
                {
                    // Here iObjectID is a TENDER_ID, since only TENDER_ACTIONS treats it as an
                    // order id.
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "TENDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, iObjectID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    if ((int)oDBManager.GetFieldValue<int>("TENDER_DTL", "CREATED_BY", ref iCreatedBy, oDataSet) == -1)
                    {
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.TENDERING, (int)CEnumerator.TenderingMsg.INVALID_TENDER));
                    }
                    // The tender's creator may reopen it without TENDERING_REOPEN_CLOSED_TENDER,
                    // and the genealogy and GetSecurityAccess steps are skipped. The creator is
                    // matched by the numeric user id in moBaton, not by sLoginName.
                    if (iCreatedBy == moBaton.iUserId)
                    {
                        eTempAccess = CEnumerator.SecurityAccess.INCLUDE;
                        return eTempAccess;
                    }
                }

                //Get Genokey
                CGenealogy oGeno;
                oGeno = new CGenealogy(ref moBaton);
                // Project-level permissions are keyed by the order's genealogy key rather than the
                // order id, unlike the ORDER-level checks in CheckSpecialisationObjectSecurity.
                iGenoKey = oGeno.GetObjectGenokey(CEnumerator.Objects.ORDERS, iOrderId);
                // A key below 1 is taken to mean the order has no genealogy record.
                if (iGenoKey < 1)
                {
                    eTempAccess = CEnumerator.SecurityAccess.EXCLUDE;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENEALOGY, (int)CEnumerator.GenealogyMsg.INVALID_GENOKEY), "");
                    return eTempAccess;
                }
                
                //Check Security Access
                eTempAccess = GetSecurityAccess(CEnumerator.SecurityLevel.PROJECT, eProjectSecurityType, sLoginName, ref sSQLQuery, iGenoKey, 0); 

                //Access Not Allowed 
                if (eTempAccess == CEnumerator.SecurityAccess.EXCLUDE || eTempAccess == CEnumerator.SecurityAccess.DOES_NOT_EXIST)
                {
                    // DOES_NOT_EXIST is folded into EXCLUDE with the generic ACCESS_NOT_ALLOWED
                    // message.
                    eTempAccess = CEnumerator.SecurityAccess.EXCLUDE;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, (int)CEnumerator.CommonMsg.ACCESS_NOT_ALLOWED), "");
                    return eTempAccess;
                }
                
                //Access Allowed
                if (eTempAccess == CEnumerator.SecurityAccess.INCLUDE)
                {
                    eTempAccess = CEnumerator.SecurityAccess.INCLUDE;
                    return eTempAccess;
                }
            }
            finally
            {
                //Diagnostics
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnosis = null;
                oDBManager = null;
            }
            // Reached only when GetSecurityAccess returns something other than INCLUDE, EXCLUDE or
            // DOES_NOT_EXIST, and that value is returned as is.
            return eTempAccess;

        }
    }
}
